/*
 * Turns the event scripts stored on a movie, its scene frames and the library items behind its
 * sprites into named JavaScript functions appended to an output body. Each non-empty handler goes
 * through the same two calls. AddScript receives the script text together with the shared
 * ScriptsUsed and SoundsUsed dictionaries. AddScriptToB then receives a function declaration whose
 * name comes from GetFunctionName and whose body is the handler text placed verbatim between
 * braces. Movie handlers are written first, then, scene by scene, the frame scripts and the
 * sprite-driven item handlers. The class-level flags HasMouseButton and HasFrameScripts are only
 * ever set to true here, never cleared.
 */
using DalraNia.Animation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

namespace DalraNia.Exporters {
    internal partial class HTMLExporter {


        /// <summary>
        /// Writes every handler function for the whole movie into Body in one pass. E and ER are
        /// not read here; they are only handed on to each AddScriptToB call. ScriptsUsed and
        /// SoundsUsed belong to the caller and are passed unchanged to every AddScript call.
        /// </summary>
        private static void AddButtonScripts(DalraNia.Animation.Movie MyMovie, StringBuilder Body, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> SoundsUsed, string E, string ER) {
            Scene MyScene;
            ILibraryItem MyLibraryItem;
            Sprite MySprite;
            Button MyButton;
            Link MyLink;
            InputText MyInputText;
            ImageViewer MyImageViewer;
            Video MyVideo;
            InputCheckbox MyInputCheckbox;
            InputSelect MyInputSelect;
            Dictionary<string, bool> AddedSprites;
            // Movie-wide mouse handlers are declared with X, Y and MouseButton parameters, so the
            // handler text may refer to those names. Each of the three mouse handlers sets
            // HasMouseButton when it is written.
            if (!string.IsNullOrEmpty(MyMovie.OnClick)) {
                AddScript(MyMovie, MyMovie.OnClick, ScriptsUsed, SoundsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnClick") + "(X,Y,MouseButton){" + MyMovie.OnClick + "}", E, ER);
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnMove)) {
                AddScript(MyMovie, MyMovie.OnMove, ScriptsUsed, SoundsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnMove") + "(X,Y,MouseButton){" + MyMovie.OnMove + "}", E, ER);
                HasMouseButton = true;
            }
            if (!string.IsNullOrEmpty(MyMovie.OnRelease)) {
                AddScript(MyMovie, MyMovie.OnRelease, ScriptsUsed, SoundsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnRelease") + "(X,Y,MouseButton){" + MyMovie.OnRelease + "}", E, ER);
                HasMouseButton = true;
            }
            // Movie-wide key handlers take a single Key parameter instead of the mouse arguments
            // and leave HasMouseButton untouched.
            if (!string.IsNullOrEmpty(MyMovie.OnKeyPress)) {
                AddScript(MyMovie, MyMovie.OnKeyPress, ScriptsUsed, SoundsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnKeyPress") + "(Key){" + MyMovie.OnKeyPress + "}", E, ER);
            }
            if (!string.IsNullOrEmpty(MyMovie.OnKeyRelease)) {
                AddScript(MyMovie, MyMovie.OnKeyRelease, ScriptsUsed, SoundsUsed);
                AddScriptToB(Body, "function " + GetFunctionName("Movie_OnKeyRelease") + "(Key){" + MyMovie.OnKeyRelease + "}", E, ER);
            }
            // This dictionary is created once, before the scene loop, so it tracks library item
            // names across all scenes. An item placed in several sprites or scenes gets its
            // handler functions written only once. That matters because the item function names
            // below are built from ItemName alone, so a second pass would emit the same function
            // name again.
            AddedSprites = new Dictionary<string, bool>();
            for (int s = 0; s < MyMovie.SceneCount; s++) {
                MyScene = MyMovie[s];
                for (int f = 0; f < MyScene.Scripts.Count; f++) {
                    ScriptFrame ss = MyScene.Scripts[f];
                    if (!string.IsNullOrEmpty(ss.Script)) {
                        AddScript(MyMovie, ss.Script, ScriptsUsed, SoundsUsed);
                        // The name encodes the scene index and the script index, so the fourth
                        // script (f = 3) of scene 2 yields GetFunctionName("Frame_2_3"). The line
                        // break before the closing brace keeps that brace out of a trailing //
                        // comment at the end of the script text.
                        AddScriptToB(Body, "function " + GetFunctionName("Frame_" + s + "_" + f) + "(){" + ss.Script + "\r\n}", E, ER);
                        HasFrameScripts = true;
                    }
                }
                // Layers are walked from the highest index down, and sprites from the last to the
                // first. Together with the AddedSprites check, this decides which sprite claims an
                // item name first. The emitted text depends only on the item and its name, so the
                // order affects only where the functions land in Body. Layers whose
                // HasVisibleSprites returns false are skipped entirely.
                for (int l = MyScene.LayerCount - 1; l >= 0; l--) {
                    if (MyScene[l].HasVisibleSprites()) {
                        for (int p = MyScene[l].Count - 1; p >= 0; p--) {
                            MySprite = MyScene[l][p];
                            // All four conditions must hold before the name is recorded. A sprite
                            // with a Count of 0, or whose name is missing from the library,
                            // therefore does not stop a later sprite with the same name from
                            // emitting the handlers.
                            if (!string.IsNullOrEmpty(MySprite.ItemName) && !AddedSprites.ContainsKey(MySprite.ItemName) && MySprite.Count > 0 && MyMovie.Library.Contains(MySprite.ItemName)) {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];
                                AddedSprites[MySprite.ItemName] = true;
                                // Each case casts to the class matching Type; an item whose
                                // runtime class did not match its Type would make the cast throw
                                // InvalidCastException. Types with no case, and the empty cases,
                                // emit nothing, but the name is still marked as added.
                                switch (MyLibraryItem.Type) {
                                    case LibraryItemTypes.Button:
                                    case LibraryItemTypes.ToggleButton:
                                        // Button and ToggleButton share the Button handler set.
                                        // OnRelease is written only when UseRelease is set, and
                                        // OnOver and OnOut only when UseMouseOver is set. Handler
                                        // text left on a button with those switches off is
                                        // ignored.
                                        MyButton = (Button)MyLibraryItem;
                                        if (!string.IsNullOrEmpty(MyButton.OnClick)) {
                                            AddScript(MyMovie, MyButton.OnClick, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnClick") + "(){" + MyButton.OnClick + "}", E, ER);
                                        }
                                        if (MyButton.UseRelease && !string.IsNullOrEmpty(MyButton.OnRelease)) {
                                            AddScript(MyMovie, MyButton.OnRelease, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnRelease") + "(){" + MyButton.OnRelease + "}", E, ER);
                                        }
                                        if (MyButton.UseMouseOver) {
                                            if (!string.IsNullOrEmpty(MyButton.OnOver)) {
                                                AddScript(MyMovie, MyButton.OnOver, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnOver") + "(){" + MyButton.OnOver + "}", E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(MyButton.OnOut)) {
                                                AddScript(MyMovie, MyButton.OnOut, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnOut") + "(){" + MyButton.OnOut + "}", E, ER);
                                            }
                                        }
                                        break;
                                    case LibraryItemTypes.Link:
                                        MyLink = (Link)MyLibraryItem;
                                        if (!string.IsNullOrEmpty(MyLink.OnClick)) {
                                            AddScript(MyMovie, MyLink.OnClick, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnClick") + "(){" + MyLink.OnClick + "}", E, ER);
                                        }
                                        break;
                                    case LibraryItemTypes.InputHidden:

                                        break;
                                    case LibraryItemTypes.InputCheckbox:
                                    case LibraryItemTypes.InputOption:
                                        // Checkbox and option items share InputCheckbox. Focus and
                                        // blur handlers require UseFocus on and UseNativeStyle
                                        // off, so a natively styled checkbox with UseFocus on
                                        // still gets no focus functions. OnChange and OnKeyPress
                                        // are written whatever those flags say.
                                        MyInputCheckbox = (InputCheckbox)MyLibraryItem;
                                        if (!string.IsNullOrEmpty(MyInputCheckbox.OnChange)) {
                                            AddScript(MyMovie, MyInputCheckbox.OnChange, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnChange") + "(){" + MyInputCheckbox.OnChange + "}", E, ER);
                                        }
                                        if (!MyInputCheckbox.UseNativeStyle && MyInputCheckbox.UseFocus) {
                                            if (!string.IsNullOrEmpty(MyInputCheckbox.OnFocus)) {
                                                AddScript(MyMovie, MyInputCheckbox.OnFocus, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnFocus") + "(){" + MyInputCheckbox.OnFocus + "}", E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(MyInputCheckbox.OnBlur)) {
                                                AddScript(MyMovie, MyInputCheckbox.OnBlur, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnBlur") + "(){" + MyInputCheckbox.OnBlur + "}", E, ER);
                                            }
                                        }
                                        // Key handlers on input items take a Key argument, unlike
                                        // the other item handlers, which take none.
                                        if (!string.IsNullOrEmpty(MyInputCheckbox.OnKeyPress)) {
                                            AddScript(MyMovie, MyInputCheckbox.OnKeyPress, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnKeyPress") + "(Key){" + MyInputCheckbox.OnKeyPress + "}", E, ER);
                                        }
                                        break;
                                    case LibraryItemTypes.InputSelect:
                                        MyInputSelect = (InputSelect)MyLibraryItem;
                                        // Unlike checkboxes, select items have no native-style
                                        // condition: UseFocus alone gates OnFocus and OnBlur.
                                        // OnKeyPress is written regardless of UseFocus.
                                        if (MyInputSelect.UseFocus) {
                                            if (!string.IsNullOrEmpty(MyInputSelect.OnFocus)) {
                                                AddScript(MyMovie, MyInputSelect.OnFocus, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnFocus") + "(){" + MyInputSelect.OnFocus + "}", E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(MyInputSelect.OnBlur)) {
                                                AddScript(MyMovie, MyInputSelect.OnBlur, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnBlur") + "(){" + MyInputSelect.OnBlur + "}", E, ER);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(MyInputSelect.OnKeyPress)) {
                                            AddScript(MyMovie, MyInputSelect.OnKeyPress, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnKeyPress") + "(Key){" + MyInputSelect.OnKeyPress + "}", E, ER);
                                        }
                                        break;
                                    case LibraryItemTypes.InputText:
                                    case LibraryItemTypes.InputPassword:
                                    case LibraryItemTypes.InputMultilineText:
                                        // Single-line, password and multiline text inputs all cast
                                        // to InputText and can produce the same three handlers:
                                        // focus and blur when UseFocus is set, plus key press.
                                        MyInputText = (InputText)MyLibraryItem;
                                        if (MyInputText.UseFocus) {
                                            if (!string.IsNullOrEmpty(MyInputText.OnFocus)) {
                                                AddScript(MyMovie, MyInputText.OnFocus, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnFocus") + "(){" + MyInputText.OnFocus + "}", E, ER);
                                            }
                                            if (!string.IsNullOrEmpty(MyInputText.OnBlur)) {
                                                AddScript(MyMovie, MyInputText.OnBlur, ScriptsUsed, SoundsUsed);
                                                AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnBlur") + "(){" + MyInputText.OnBlur + "}", E, ER);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(MyInputText.OnKeyPress)) {
                                            AddScript(MyMovie, MyInputText.OnKeyPress, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnKeyPress") + "(Key){" + MyInputText.OnKeyPress + "}", E, ER);
                                        }
                                        break;
                                    case LibraryItemTypes.ImageViewer:
                                        // Image viewer handlers are the only item handlers
                                        // declared with Index and Image parameters, so their
                                        // script text can use those names.
                                        MyImageViewer = (ImageViewer)MyLibraryItem;
                                        if (!string.IsNullOrEmpty(MyImageViewer.OnClick)) {
                                            AddScript(MyMovie, MyImageViewer.OnClick, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnClick") + "(Index,Image){" + MyImageViewer.OnClick + "}", E, ER);
                                        }
                                        if (!string.IsNullOrEmpty(MyImageViewer.OnChange)) {
                                            AddScript(MyMovie, MyImageViewer.OnChange, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnChange") + "(Index,Image){" + MyImageViewer.OnChange + "}", E, ER);
                                        }
                                        break;
                                    case LibraryItemTypes.ImageGrid:

                                        break;
                                    case LibraryItemTypes.ImageSequence:

                                        break;
                                    case LibraryItemTypes.Stamp:

                                        break;
                                    case LibraryItemTypes.TextBox:

                                        break;
                                    case LibraryItemTypes.Video:
                                        MyVideo = (Video)MyLibraryItem;
                                        // A looping video emits no end handlers at all, even when
                                        // OnEnd has text.
                                        if (!string.IsNullOrEmpty(MyVideo.OnEnd) && !MyVideo.Loop) {
                                            AddScript(MyMovie, MyVideo.OnEnd, ScriptsUsed, SoundsUsed);
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnEnd") + "(){" + MyVideo.OnEnd + "}", E, ER);
                                            // A second variant, named with the _OnEndUrl suffix,
                                            // first calls window.open with MP4Url placed between
                                            // single quotes in the generated code, then runs the
                                            // same OnEnd text. As a result, that handler body
                                            // appears twice in Body.
                                            AddScriptToB(Body, "function " + GetFunctionName(MySprite.ItemName + "_OnEndUrl") + "(){window.open('" + MyVideo.MP4Url + "');" + MyVideo.OnEnd + "}", E, ER);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
