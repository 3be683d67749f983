/*
 * Generates JavaScript source text that, when run, appends to a string B the text of a function
 * that assigns image, video and page sources to exported elements. SetImages opens that function
 * and adds the movie's background image. It then hands the movie to SetHolderImages, which walks
 * each scene, layer and sprite and recurses into timelines, passing down a growing element id.
 * Each image becomes either an embedded base64 reference or a file name joined to the runtime
 * variable MF, depending on App.AllowEmbeddedImages. GetShowHideType separately sorts a library
 * item into a ShowHideTypes value by a fixed order of tests.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using DalraNia.Animation;

using ZalneMex.Utilities;


namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        #region private static string SetImages(Movie MyMovie, string ImageFolderName, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, ExporterImageDetails> ImageDetails, WebAppExport App, string E, string ER)
        /// <summary>
        /// Returns the generated statements as one string. E ends each outer statement and ER is
        /// placed inside each quoted fragment, so the inner function text gets its own line ends.
        /// The result starts with the function header and ends with its closing brace, so anything
        /// added between must keep the braces balanced.
        /// </summary>
        private static string SetImages(Movie MyMovie, string ImageFolderName, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, ExporterImageDetails> ImageDetails, WebAppExport App, string E, string ER)
        {
            StringBuilder s = new StringBuilder();
            // Each appended piece has the form B+="...";, so the outer script builds the inner
            // function as text rather than running these assignments itself.
            s.Append("B+=\"function " + GetFunctionName("SetImages") + "(){" + ER + "\";" + E);

            // The background is set here only when the loader is not already showing it and a
            // background image name is given; otherwise the function goes straight to the sprites.
            if (!MyMovie.Loader.ShowBackgroundImage && !String.IsNullOrEmpty(MyMovie.BackgroundImage))
            {
                // With embedded images, GetBase64Filename's result is spliced in unquoted, as a
                // JavaScript expression, while the file branch below quotes a file name and
                // prefixes it with MF.
                if (App != null && App.AllowEmbeddedImages)
                {
                    // The three tile modes put the image into the element's CSS as a background,
                    // adding repeat-x or repeat-y for one-way tiling; any other scale sets the
                    // element's src instead.
                    switch(MyMovie.BackgroundImageScale)
                    {
                        case BackImageScale.Tile:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+"+GetBase64Filename(MyMovie.BackgroundImage)+"+\\\"');\\\";"+ER+"\";"+E);
                            break;
                        case BackImageScale.TileHorizontal:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+" + GetBase64Filename(MyMovie.BackgroundImage) + "+\\\"');background-repeat:repeat-x;\\\";" + ER + "\";" + E);
                            break;
                        case BackImageScale.TileVertical:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+" + GetBase64Filename(MyMovie.BackgroundImage) + "+\\\"');background-repeat:repeat-y;\\\";" + ER + "\";" + E);
                            break;
                        default:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".src="+GetBase64Filename(MyMovie.BackgroundImage)+";"+ER+"\";"+E);
                            break;
                    }
                }
                else
                {
                    switch (MyMovie.BackgroundImageScale)
                    {
                        case BackImageScale.Tile:
                            // For example, a tiled background in file mode makes the inner
                            // function set cssText to background-image:url(' followed by MF, the
                            // exported file name and '); joined at run time.
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');\\\";" + ER + "\";" + E);
                            break;
                        case BackImageScale.TileHorizontal:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-x;\\\";" + ER + "\";" + E);
                            break;
                        case BackImageScale.TileVertical:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-y;\\\";" + ER + "\";" + E);
                            break;
                        default:
                            s.Append("B+=\"" + GetVariableName("BackgroundImage") + ".src=MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "\\\";" + ER + "\";" + E);
                            break;
                    }
                }
            }
            // Movie sprites get a null parent id, and null joined with "C" yields "C", so
            // top-level ids look like C0L2S5 for scene 0, layer 2, sprite 5.
            s.Append(SetHolderImages(MyMovie, null, RepeatButtons, RepeatCheckboxes, App, E, ER));
            // When HasKeys is set, the inner function calls focus() after every source has been
            // assigned.
            if (HasKeys) s.Append("B+=\"focus();" + ER + "\";" + E);
            s.Append("B+=\"}" + ER + "\";" + E);
            return s.ToString();
        }
        #endregion

        #region private static string SetHolderImages(ISceneHolder Holder, string ParentId, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, WebAppExport App)
        /// <summary>
        /// Appends one source assignment per sprite whose library item needs one. ParentId prefixes
        /// every generated id so that elements inside nested timelines get ids distinct from the
        /// top level. E and ER are passed through unchanged, including into the recursion.
        /// </summary>
        private static string SetHolderImages(ISceneHolder Holder, string ParentId, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, WebAppExport App, string E, string ER)
        {
            StringBuilder s = new StringBuilder();
            Sprite Spr;
            Scene MyScene;
            ILibraryItem MyItem;
            // Vid is rebuilt for each YouTube or Vimeo sprite, and ShapeId is reassigned for each
            // sprite that passes the checks below.
            string Vid = null, ShapeId = null;

            // Scenes are visited in order, but layers and sprites from last to first, so within a
            // scene the emitted assignments come out in reverse layer and sprite order.
            for (int a = 0; a < Holder.SceneCount; a++)
            {
                MyScene = Holder[a];
                for (int b = MyScene.LayerCount - 1; b >= 0; b--)
                {
                    for (int c = MyScene[b].Count - 1; c >= 0; c--)
                    {
                        Spr = MyScene[b][c];
                        // A sprite is skipped when its Count is zero, when it has no item name, or
                        // when the name is not in the holder's library; a null library entry is
                        // also skipped below.
                        if (Spr.Count > 0 && !String.IsNullOrEmpty(Spr.ItemName) && Holder.Library.Contains(Spr.ItemName))
                        {
                            MyItem = Holder.Library[Spr.ItemName];
                            if (MyItem != null)
                            {
                                // The id joins the parent id with the scene, layer and sprite
                                // indices. It is written unquoted, so the inner function refers to
                                // it as a JavaScript identifier.
                                ShapeId = ParentId + "C" + a + "L" + b + "S" + c;
                                switch (MyItem.Type)
                                {
                                    #region Image
                                    case LibraryItemTypes.Image:
                                        if (App != null && App.AllowEmbeddedImages)
                                        {
                                            s.Append("B+=\"" + ShapeId + ".src=" + GetBase64Filename(Spr.ItemName) + ";" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            // MF is joined at run time before the quoted file
                                            // name, which GetImageFilename builds from the item
                                            // name and the export that FindExport returns for it.
                                            s.Append("B+=\"" + ShapeId + ".src=MF+\\\"" + GetImageFilename(Spr.ItemName, FindExport(Holder, Spr.ItemName)) + "\\\";" + ER + "\";" + E);
                                        }
                                        break;
                                    #endregion
                                    #region Text
                                    case LibraryItemTypes.Text:
                                        // Text only gets a source when it is converted to an
                                        // image; otherwise nothing is emitted. The Text_ prefix is
                                        // added only in file mode.
                                        Text MyText = (Text)MyItem;
                                        if(MyText.ConvertToImage)
                                        {
                                            if (App != null && App.AllowEmbeddedImages)
                                            {
                                                s.Append("B+=\"" + ShapeId + ".src=" + GetBase64Filename(Spr.ItemName) + ";" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                s.Append("B+=\"" + ShapeId + ".src=MF+\\\"Text_" + GetImageFilename(Spr.ItemName, FindExport(Holder, Spr.ItemName)) + "\\\";" + ER + "\";" + E);
                                            }
                                        }
                                        break;
                                    #endregion
                                    #region Button & ToggleButton
                                    case LibraryItemTypes.Button:
                                    case LibraryItemTypes.ToggleButton:
                                        // Buttons not filled with an image use the name that
                                        // GetRepeatButtonImage returns for this item, prefixed
                                        // Button_. Image-filled buttons use their own Image item.
                                        // When that is empty or not in the library, Src stays null
                                        // and no assignment is emitted.
                                        DalraNia.Animation.Button MyButton = (DalraNia.Animation.Button)MyItem;
                                        if (App != null && App.AllowEmbeddedImages)
                                        {
                                            string Src = null;
                                            if (MyButton.FillType != ButtonFillTypes.Image) Src = "Button_" + GetBase64Filename(GetRepeatButtonImage(RepeatButtons, Spr.ItemName));
                                            else if (!String.IsNullOrEmpty(MyButton.Image) && Holder.Library.Contains(MyButton.Image)) Src = GetBase64Filename(MyButton.Image);
                                            // AttEncode is applied to the whole source, prefix
                                            // included, before it is placed in the statement.
                                            if (Src != null) s.Append("B+=\"" + ShapeId + ".src=" + ZalneMex.Tools.AttEncode(Src) + ";" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            string Src = null;
                                            if (MyButton.FillType != ButtonFillTypes.Image) Src = "Button_" + GetImageFilename(GetRepeatButtonImage(RepeatButtons, Spr.ItemName), FindExport(Holder, GetRepeatButtonImage(RepeatButtons, Spr.ItemName)));
                                            else if (!String.IsNullOrEmpty(MyButton.Image) && Holder.Library.Contains(MyButton.Image)) Src = GetImageFilename(MyButton.Image, FindExport(Holder, MyButton.Image));
                                            if (Src != null) s.Append("B+=\"" + ShapeId + ".src=MF+\\\"" + ZalneMex.Tools.AttEncode(Src) + "\\\";" + ER + "\";" + E);
                                        }
                                        break;
                                    #endregion
                                    #region InputCheckbox
                                    case LibraryItemTypes.InputCheckbox:
                                    case LibraryItemTypes.InputOption:
                                        // InputOption items are cast to InputCheckbox too, so they
                                        // must be InputCheckbox instances or the cast throws
                                        // InvalidCastException. Natively styled boxes get no image
                                        // at all.
                                        InputCheckbox MyCheckbox = (InputCheckbox)MyItem;
                                        if (MyCheckbox.UseNativeStyle) break;
                                        if (App != null && App.AllowEmbeddedImages)
                                        {
                                            string Src = null;
                                            // Checked boxes use the CheckboxChecked_ name and
                                            // unchecked ones the Checkbox_ name, both built from
                                            // what GetRepeatCheckboxImage returns for this item.
                                            if (MyCheckbox.Checked) Src = "CheckboxChecked_" + GetBase64Filename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName));
                                            else Src = "Checkbox_" + GetBase64Filename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName));
                                            if (Src != null) s.Append("B+=\"" + ShapeId + ".src=" + ZalneMex.Tools.AttEncode(Src) + ";" + ER + "\";" + E);
                                            // Options that belong to a non-empty group also get
                                            // the unchecked image written to the element's alt, in
                                            // addition to the src set above.
                                            if (MyCheckbox.Option && !String.IsNullOrEmpty(MyCheckbox.OptionGroup))
                                            {
                                                Src = "Checkbox_" + GetBase64Filename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName));
                                                if (Src != null) s.Append("B+=\"" + ShapeId + ".alt=" + ZalneMex.Tools.AttEncode(Src) + ";" + ER + "\";" + E);
                                            }
                                        }
                                        else
                                        {
                                            string Src = null;
                                            if (MyCheckbox.Checked) Src = "CheckboxChecked_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName)));
                                            else Src = "Checkbox_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName)));
                                            if (Src != null) s.Append("B+=\"" + ShapeId + ".src=MF+\\\"" + ZalneMex.Tools.AttEncode(Src) + "\\\";" + ER + "\";" + E);
                                            if (MyCheckbox.Option && !String.IsNullOrEmpty(MyCheckbox.OptionGroup))
                                            {
                                                Src = "Checkbox_" + GetImageFilename(GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName), FindExport(Holder, GetRepeatCheckboxImage(RepeatCheckboxes, Spr.ItemName)));
                                                if (Src != null) s.Append("B+=\"" + ShapeId + ".alt=MF+\\\"" + ZalneMex.Tools.AttEncode(Src) + "\\\";" + ER + "\";" + E);
                                            }
                                        }
                                        break;
                                    #endregion
                                    #region YouTube
                                    case LibraryItemTypes.YouTube:
                                        YouTube YT = (YouTube)MyItem;
                                        // Because this continue is inside the sprite loop, it
                                        // moves on to the next sprite, so a video item without an
                                        // id emits nothing.
                                        if (String.IsNullOrEmpty(YT.VideoId)) continue;
                                        // The base URL fixes the player options. Looping also adds
                                        // a playlist set to the same id, which the YouTube player
                                        // needs to loop a single video. For id abc with loop and
                                        // autoplay on, the URL ends in
                                        // &loop=1&playlist=abc&autoplay=1.
                                        Vid = "http://www.youtube.com/embed/" + YT.VideoId + "?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1";
                                        if (YT.Loop) Vid += "&loop=1&playlist=" + YT.VideoId;
                                        if (YT.AutoPlay) Vid += "&autoplay=1";
                                        if (!YT.ShowControls) Vid += "&controls=0";
                                        s.Append("B+=\"" + ShapeId + ".src=\\\"" + Vid + "\\\";" + ER + "\";" + E);
                                        // The title is set to the same URL the element was just
                                        // given.
                                        s.Append("B+=\"" + ShapeId + ".title=" + ShapeId + ".src;" + ER + "\";" + E);
                                        break;
                                    #endregion
                                    #region Vimeo
                                    case LibraryItemTypes.Vimeo:
                                        Vimeo VM = (Vimeo)MyItem;
                                        if (String.IsNullOrEmpty(VM.VideoId)) continue;
                                        // Vimeo URLs take only loop and autoplay flags; no
                                        // controls option is added here.
                                        Vid = "http://player.vimeo.com/video/" + VM.VideoId + "?title=0&byline=0&portrait=0";
                                        if (VM.Loop) Vid += "&loop=1";
                                        if (VM.AutoPlay) Vid += "&autoplay=1";
                                        s.Append("B+=\"" + ShapeId + ".src=\\\"" + Vid + "\\\";" + ER + "\";" + E);
                                        s.Append("B+=\"" + ShapeId + ".title=" + ShapeId + ".src;" + ER + "\";" + E);
                                        break;
                                    #endregion
                                    #region Page
                                    case LibraryItemTypes.Page:
                                        Page Pg = (Page)MyItem;
                                        // Pages marked Preload, or with no URL, are skipped. Any
                                        // other URL is inserted as given, inside escaped quotes.
                                        if (Pg.Preload || String.IsNullOrEmpty(Pg.Url)) continue;
                                        s.Append("B+=\"" + ShapeId + ".src=\\\"" + Pg.Url + "\\\";" + ER + "\";" + E);
                                        s.Append("B+=\"" + ShapeId + ".title=" + ShapeId + ".src;" + ER + "\";" + E);
                                        break;
                                    #endregion
                                    #region ImageViewer
                                    case LibraryItemTypes.ImageViewer:
                                        // Image viewers get no src here. Instead, the inner
                                        // function calls the IVSetImg-named function with the id
                                        // as a string, the element itself, index 0 and true.
                                        s.Append("B+=\"" + GetFunctionName("IVSetImg") + "(\\\"" + ShapeId + "\\\"," + ShapeId + ",0,true);" + ER + "\";" + E);
                                        break;
                                    #endregion
                                    #region ImageSequence
                                    case LibraryItemTypes.ImageSequence:
                                        // Image sequences likewise call the ISSetImg-named
                                        // function with the id string, the element and index 0.
                                        s.Append("B+=\"" + GetFunctionName("ISSetImg") + "(\\\"" + ShapeId + "\\\"," + ShapeId + ",0);" + ER + "\";" + E);
                                        break;
                                    #endregion
                                    #region Timeline
                                    case LibraryItemTypes.Timeline:
                                        Timeline MyTimeline = (Timeline)MyItem;
                                        // Timelines recurse into their own scenes with this
                                        // sprite's id as the parent. A sprite at C1L0S3 inside
                                        // timeline sprite C0L2S5 therefore gets the id
                                        // C0L2S5C1L0S3.
                                        s.Append(SetHolderImages(MyTimeline.TimelineData, ShapeId, RepeatButtons, RepeatCheckboxes, App, E, ER));
                                        break;
                                    #endregion
                                    #region Shape & Shapes
                                    default:
                                        // Shapes is tested before Shape, and both emit the same
                                        // statement. They use the item's Type as a file-name
                                        // prefix and always take the MF file path, even when
                                        // embedded images are allowed.
                                        if (MyItem is Shapes)
                                        {
                                            Shapes sh = (Shapes)MyItem;
                                            // Unlike the other cases, this emits an if statement
                                            // around the B+= text. The IE and HasSVG test
                                            // therefore runs while the outer script builds the
                                            // function, and the assignment is only added when IE
                                            // is -1 and HasSVG is false.
                                            s.Append("if(IE==-1&&!HasSVG){B+=\"" + ShapeId + ".src=MF+\\\"" + sh.Type + "_" + GetImageFilename(Spr.ItemName, FindExport(Holder, Spr.ItemName)) + "\\\";" + ER + "\";}" + E);
                                        }
                                        else if (MyItem is Shape)
                                        {
                                            Shape sh = (Shape)MyItem;
                                            s.Append("if(IE==-1&&!HasSVG){B+=\"" + ShapeId + ".src=MF+\\\"" + sh.Type + "_" + GetImageFilename(Spr.ItemName, FindExport(Holder, Spr.ItemName)) + "\\\";" + ER + "\";}" + E);
                                        }
                                        break;
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
            return s.ToString();
        }
        #endregion

        #region private static ShowHideTypes GetShowHideType(ILibraryItem Item)
        /// <summary>
        /// Tests run in a fixed order and the first match is returned, so earlier tests win. Lines,
        /// Shape, Shapes, BitmapItem and buttons not filled with HTML are always Shape, whatever
        /// their rotation.
        /// </summary>
        private static ShowHideTypes GetShowHideType(ILibraryItem Item)
        {
            if (Item.Type == LibraryItemTypes.Line || Item is Shape || Item is Shapes || Item is BitmapItem || (Item is DalraNia.Animation.Button && ((DalraNia.Animation.Button)Item).FillType != ButtonFillTypes.HTML)) return ShowHideTypes.Shape;
            else if (Item.RotateDivision == 0 && Item.HasVerticalText) return ShowHideTypes.VText;
            else if (Item.RotateDivision == 90 && Item.HasOuterBorder && Item.HasVerticalText) return ShowHideTypes.Rotate90HasOuterBorderVText;
            else if (Item.RotateDivision == 90 && Item.HasVerticalText) return ShowHideTypes.Rotate90VText;
            else if (Item.RotateDivision == 90 && Item.HasOuterBorder) return ShowHideTypes.Rotate90HasOuterBorder;
            else if (Item.RotateDivision == 90) return ShowHideTypes.Rotate90;
            else if (Item.HasWebPage) return ShowHideTypes.WebPage;
            else return ShowHideTypes.Normal;
        }
        #endregion
    }
}
