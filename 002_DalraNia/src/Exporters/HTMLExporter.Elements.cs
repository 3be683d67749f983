/*
 * Generates the JavaScript text for an HTML export of a scene-based movie. GetElements walks
 * scenes, layers and sprites, recursing into timelines, to emit statements that cache page
 * elements in variables. GetFunctionName and GetVariableName share static dictionaries that hand
 * out short script names in the order they are first requested, so every generator here and
 * elsewhere must go through them to refer to the same function or variable. The Get*ButtonFunction
 * helpers build event-handler snippets from those names. LoaderLoop emits script that preloads
 * sounds and images, shows progress, and then starts the main loop.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using System.Windows.Forms;
using DalraNia.Animation;
namespace DalraNia.Exporters {
    partial class HTMLExporter {
        /// <summary>
        /// Returns one assignment per visible sprite, named ParentId plus
        /// "C{scene}L{layer}S{sprite}"; e.g. ParentId "" with scene 0, layer 2, sprite 1 gives
        /// C0L2S1, and a timeline there prefixes its own sprites, e.g. C0L2S1C0L0S0. The escaped
        /// quotes mean the output is meant to sit inside a quoted script string.
        /// </summary>
        static string GetElements(ISceneHolder MyMovie, string ParentId) {
            StringBuilder B = new StringBuilder();
            for(int C = 0; C < MyMovie.SceneCount; ++C) {
                Scene MyScene = MyMovie[C];
                // In movie mode each scene's container is also cached as C{n}, and the first scene
                // becomes the current scene.
                if(MyMovie.ChangeName == ISceneNames.Movie) {
                    B.Append("C" + C + "=" + GetFunctionName("GetElement") + "(\\\"C" + C + "\\\");");
                    if(C == 0) B.Append(GetVariableName("CurrentScene") + "=C" + C + ";");
                }

                // Layers and sprites are visited from the highest index down to zero.
                for(int L = MyScene.LayerCount - 1; L >= 0; --L) {
                    for(int S = MyScene[L].Count - 1; S >= 0; --S) {
                        DalraNia.Animation.Sprite MySprite = MyScene[L][S];
                        // Sprites with no frames, no item name, or an item missing from the
                        // library produce nothing.
                        if(MySprite.Count > 0 && !string.IsNullOrEmpty(MySprite.ItemName) && MyMovie.Library.Contains(MySprite.ItemName)) {
                            ILibraryItem MyItem = MyMovie.Library[MySprite.ItemName];
                            // A timeline gets no variable of its own; only the sprites inside it
                            // do, under the extended prefix. Sound items are skipped because they
                            // have no page element.
                            if(MyItem.Type == LibraryItemTypes.Timeline) {
                                B.Append(GetElements(((Timeline)MyItem).TimelineData, ParentId + "C" + C + "L" + L + "S" + S));
                            } else if(MyItem.Type != LibraryItemTypes.Sound && MyItem.Type != LibraryItemTypes.SoundLink) {
                                B.Append(ParentId + "C" + C + "L" + L + "S" + S + "=" + GetFunctionName("GetElement") + "(\\\"" + ParentId + "C" + C + "L" + L + "S" + S + "\\\");");
                            }
                        }
                    }
                }
            }
            return B.ToString();
        }

        /// <summary>
        /// Uses the export setting of a bitmap item; any other item type falls back to automatic
        /// export.
        /// </summary>
        static ImageExport FindExport(ISceneHolder MyMovie, string ItemName) {
            ILibraryItem MyItem = MyMovie.Library[ItemName];
            if(MyItem is BitmapItem) return ((BitmapItem)MyItem).Export;
            return ImageExport.ImageExportAuto;
        }
        /// <summary>
        /// With DebugNames on a debug PC the readable safe name is used; otherwise each distinct
        /// name maps to F1, F2, ... by order of first request and keeps that mapping on later
        /// calls.
        /// </summary>
        static string GetFunctionName(string FunctionName) {
            if(DebugNames && Tools.IsDebugPC) return GetSafeName(FunctionName);
            if(MyFuncNames.ContainsKey(FunctionName)) return MyFuncNames[FunctionName];
            string Value = "F" + (MyFuncNames.Count + 1);
            // The mapping is printed to the console so the short names can be traced back.
            System.Console.WriteLine(FunctionName + " = " + Value);
            MyFuncNames.Add(FunctionName, Value);
            return Value;
        }
        /// <summary>
        /// Same scheme as GetFunctionName with a V prefix; debug names only have spaces and hyphens
        /// removed, and nothing is printed.
        /// </summary>
        static string GetVariableName(string VarName) {
            if(DebugNames && Tools.IsDebugPC) return VarName.Replace(" ", "").Replace("-", "");
            if(MyVarNames.ContainsKey(VarName)) return MyVarNames[VarName];
            string Value = "V" + (MyVarNames.Count + 1);
            MyVarNames.Add(VarName, Value);
            return Value;
        }
        /// <summary>
        /// Builds an onclick-style snippet: with StopBubble the StopBubble call's result is
        /// returned, after the script's function when the script is not empty; without StopBubble
        /// an empty script yields null, otherwise just the call.
        /// </summary>
        static string GetButtonFunction(string FunctionName, Script NewScript, bool StopBubble) {
            if(StopBubble) {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return "return " + GetFunctionName("StopBubble") + "(event);";
                } else {
                    return GetFunctionName(FunctionName) + "();return " + GetFunctionName("StopBubble") + "(event);";
                }
            } else {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return null;
                } else {
                    return GetFunctionName(FunctionName) + "();";
                }
            }
        }
        /// <summary>
        /// Same four cases as GetButtonFunction, but the script function is passed the Key
        /// argument.
        /// </summary>
        static string GetKeyButtonFunction(string FunctionName, Script NewScript, bool StopBubble) {
            if(StopBubble) {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return "return " + GetFunctionName("StopBubble") + "(event);";
                } else {
                    return GetFunctionName(FunctionName) + "(Key);return " + GetFunctionName("StopBubble") + "(event);";
                }
            } else {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return null;
                } else {
                    return GetFunctionName(FunctionName) + "(Key);";
                }
            }
        }
        /// <summary>
        /// Mouse handlers have no StopBubble option: null for an empty script, else a call passing
        /// X, Y and MouseButton.
        /// </summary>
        static string GetMouseButtonFunction(string FunctionName, Script NewScript) {
            if(string.IsNullOrEmpty(NewScript.Value)) return null;
            return GetFunctionName(FunctionName) + "(X,Y,MouseButton);";
        }
        /// <summary>
        /// Unlike the other variants, the StopBubble call here is not preceded by return, and the
        /// script function receives Index and Image.
        /// </summary>
        static string GetIndexImageButtonFunction(string FunctionName, Script NewScript, bool StopBubble) {
            if(StopBubble) {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return GetFunctionName("StopBubble") + "(event);";
                } else {
                    return GetFunctionName(FunctionName) + "(Index,Image);" + GetFunctionName("StopBubble") + "(event);";
                }
            } else {
                if(string.IsNullOrEmpty(NewScript.Value)) {
                    return null;
                } else {
                    return GetFunctionName(FunctionName) + "(Index,Image);";
                }
            }
        }

        /// <summary>
        /// Each outer statement ends with E and each line added to the script string B ends with
        /// ER, so two layers of code are built: outer statements that run first and append the
        /// loader functions' text to B. Returns an empty string when the loader type is None.
        /// </summary>
        static string LoaderLoop(Movie MyMovie, string Name, string ImageFolderName, WebAppExport App, string E, string ER,
            Dictionary<string, ExporterImageDetails> ImageDetails, Dictionary<string, string> SoundsUsed,
            Dictionary<string, string> RepeatButtons) {
            bool ShowLoaderBasic, ShowLoaderText, ShowLoaderImage, ShowLoaderPercentage;
            // The bar shows for a Basic loader, or for a Custom loader whose bar is switched on
            // and at least 1 by 1 in size.
            ShowLoaderBasic = (MyMovie.Loader.ShowLoaderBar && MyMovie.Loader.LoaderType == LoaderTypes.Custom && MyMovie.Loader.LoaderBarSize.X >= 1 && MyMovie.Loader.LoaderBarSize.Y >= 1)
                || MyMovie.Loader.LoaderType == LoaderTypes.Basic;
            // Percentage, text and image are only available on Custom loaders; text also needs a
            // non-empty string and the image needs an item present in the library.
            ShowLoaderPercentage = MyMovie.Loader.ShowLoaderPercentage && (MyMovie.Loader.LoaderType == LoaderTypes.Custom);
            ShowLoaderText = MyMovie.Loader.ShowLoaderText && (MyMovie.Loader.LoaderType == LoaderTypes.Custom) && !string.IsNullOrEmpty(MyMovie.Loader.LoaderText);
            ShowLoaderImage = MyMovie.Loader.ShowLoaderImage && (MyMovie.Loader.LoaderType == LoaderTypes.Custom) && !string.IsNullOrEmpty(MyMovie.Loader.LoaderImage) && MyMovie.Library.Contains(MyMovie.Loader.LoaderImage);

            StringBuilder LoaderString = new StringBuilder();
            if(MyMovie.Loader.LoaderType != LoaderTypes.None) {
                // Everything emitted below sits inside the script's ShowLoader check.
                LoaderString.Append("if(ShowLoader){" + E);

                LoaderString.Append("B+=\"function " + GetFunctionName("LoaderLoop") + "(){" + ER + "\";" + E);
                Dictionary<string, ExporterImageDetails>.Enumerator I = ImageDetails.GetEnumerator();

                LoaderString.Append("T=0;" + E);			
                // Each sound found in the library is counted once. A null value loads the sound
                // with a wait of ValueLength/20 capped at 10000, e.g. 100000 gives 5000 and 300000
                // gives 10000; a non-empty value is passed as a second source with the full 10000.
                if(SoundsUsed.Count>0) {
                    Dictionary<string, string>.Enumerator Sounds = SoundsUsed.GetEnumerator();
                    while(Sounds.MoveNext()) {
                        if(MyMovie.Library.Contains(Sounds.Current.Key)) {
                            LoaderString.Append(GetVariableName("Total") + "++;" + E);                            
                            if(Sounds.Current.Value == null) {
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + Sounds.Current.Key + "\\\",null," + Math.Min(10000,((SoundItem)MyMovie.Library[Sounds.Current.Key]).ValueLength / 20) + ");" + ER + "\";" + E);
                            } else if(Sounds.Current.Value != "") {
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadSound") + "(\\\"" + Sounds.Current.Key + "\\\",\\\"" + Sounds.Current.Value + "\\\",10000);" + ER + "\";" + E);
                            }
                        }
                    }
                }
                bool FoundShapes = false;
                // First pass: every preloaded image that the loader waits for adds one to Total,
                // matching the one LoaderIndex step its load or error handler adds later.
                while(I.MoveNext()) {
                    if(I.Current.Value.Preload) {
                        // Reset for each item so the wrapping brace is only closed for a shape.
                        FoundShapes = false;
                        if(I.Current.Value.IsShape) {
                            FoundShapes = true;
                            // Shape images are only counted and fetched in the browser when the IE
                            // check is -1 and HasSVG is false.
                            LoaderString.Append("if(IE==-1&&!HasSVG){" + E);
                        }
                        ILibraryItem MyItem = MyMovie.Library[I.Current.Key];
                        // Non-bitmap buttons load their normal state with a Button_ prefix; names
                        // in RepeatButtons are neither counted nor loaded again.
                        if((I.Current.Value.ItemType == LibraryItemTypes.Button || I.Current.Value.ItemType == LibraryItemTypes.ToggleButton) && !(MyItem is BitmapItem)) {
                            if(!RepeatButtons.ContainsKey(I.Current.Key)) {
                                LoaderString.Append(GetVariableName("Total") + "++;" + E);
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"Button_" + GetImageFilename(I.Current.Key, I.Current.Value.ImageExport) + "\\\",true,false);" + ER + "\";" + E);
                            }
                        } else {
                            LoaderString.Append(GetVariableName("Total") + "++;" + E);
                            // Shapes and text use a filename prefixed with their item type.
                            if(FoundShapes || I.Current.Value.ItemType == LibraryItemTypes.Text) {
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"" + I.Current.Value.ItemType + "_" + GetImageFilename(I.Current.Key, I.Current.Value.ImageExport) + "\\\",true,false);" + ER + "\";" + E);
                            } else {
                                // Other images pass the background flag, which is true only when
                                // the loader shows a background image and the item is marked as
                                // one.
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"" + GetImageFilename(I.Current.Key, I.Current.Value.ImageExport) + "\\\",true," + Tools.StringToLower((MyMovie.Loader.ShowBackgroundImage ? I.Current.Value.BackgroundImage : false).ToString()) + ");" + ER + "\";" + E);
                            }
                        }
                        if(FoundShapes) LoaderString.Append("}" + E);
                    }
                }

                // Second pass: over and press states are loaded with Wait false, so they are not
                // counted in Total and do not delay the end of loading. The over state is loaded
                // only when the button has one.
                I = ImageDetails.GetEnumerator();
                while(I.MoveNext()) {
                    if(I.Current.Value.Preload) {
                        ILibraryItem MyItem = MyMovie.Library[I.Current.Key];
                        if(I.Current.Value.ItemType == LibraryItemTypes.Button || I.Current.Value.ItemType == LibraryItemTypes.ToggleButton) {
                            if(!(MyItem is BitmapItem) && !RepeatButtons.ContainsKey(I.Current.Key)) {
                                if(I.Current.Value.HasMouseOver) {
                                    LoaderString.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"ButtonOver_" + GetImageFilename(I.Current.Key, I.Current.Value.ImageExport) + "\\\",false,false);" + ER + "\";" + E);
                                }
                                LoaderString.Append("B+=\"" + GetFunctionName("LoadImage") + "(MF+\\\"ButtonPress_" + GetImageFilename(I.Current.Key, I.Current.Value.ImageExport) + "\\\",false,false);" + ER + "\";" + E);
                            }
                        }
                    }
                }

                // The generated LoaderLoop ends by scheduling LoaderWaitLoop after TimerGap.
                LoaderString.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderWaitLoop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);
                
                LoaderString.Append("B+=\"}" + ER + "\";" + E);
                
                LoaderString.Append("B+=\"function " + GetFunctionName("LoadImage") + "(Filename,Wait,BackgroundImage){" + ER + "\";" + E);
                // Browsers with IE above 8 get the image attached to the body as a 1-pixel element
                // placed just above the page.
                LoaderString.Append("B+=\"var I=document.createElement(\\\"img\\\");if(IE>8){I.style.cssText=\\\"position:absolute;top:-1px;width:1px;height:1px;\\\";document.getElementsByTagName(\\\"body\\\")[0].appendChild(I);}" + ER + "\";" + E);
                
                // When a background image is shown, LoadImage gets an extra branch: a waited image
                // flagged as background applies the movie background on load, in the style chosen
                // by its scale mode, calls ResizedBackground, then advances LoaderIndex.
                if(MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage)) { 
                    LoaderString.Append("B+=\"if(BackgroundImage){" + ER + "\";" + E);
                    switch(MyMovie.BackgroundImageScale) {
                        case BackImageScale.Repeat:
                            LoaderString.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;};}" + ER + "\";" + E);
                            break;
                        case BackImageScale.Repeat_Horizontal:
                            LoaderString.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-x;\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;};}" + ER + "\";" + E);
                            break;
                        case BackImageScale.Repeat_Vertical:
                            LoaderString.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".style.cssText=\\\"background-image:url('\\\"+MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "');background-repeat:repeat-y;\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;};}" + ER + "\";" + E);
                            break;
                        // Other scale modes set the background element's src instead of a CSS
                        // background.
                        default:
                            LoaderString.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("BackgroundImage") + ".src=MF+\\\"" + GetImageFilename(MyMovie.BackgroundImage, FindExport(MyMovie, MyMovie.BackgroundImage)) + "\\\";" + GetFunctionName("ResizedBackground") + "();" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;};}" + ER + "\";" + E);
                            break;
                    }
                    LoaderString.Append("B+=\"}else{" + ER + "\";" + E);
                }
                // Both onload and onerror advance LoaderIndex, so a failed image still lets
                // loading finish.
                LoaderString.Append("B+=\"if(Wait){I.onload=function(){" + GetVariableName("LoaderIndex") + "++;};I.onerror=function(){" + GetVariableName("LoaderIndex") + "++;};}" + ER + "\";" + E);
                // Closes the else branch opened above for background images.
                if(MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage)) LoaderString.Append("B+=\"}" + ER + "\";" + E);
                // The handlers are attached before src is set, so the load starts with them in
                // place.
                LoaderString.Append("B+=\"I.src=Filename;" + ER + "\";" + E);

                LoaderString.Append("B+=\"}" + ER + "\";" + E);

                LoaderString.Append("B+=\"function " + GetFunctionName("LoaderWaitLoop") + "(){" + ER + "\";" + E);
                // Evaluated while B is built, so the progress code is included only when at least
                // one item was counted.
                LoaderString.Append("if(" + GetVariableName("Total") + ">0){" + E);

                // Total's value is written into the script as a number. Example: 3 loaded of 8
                // gives round(37.5) = 38 percent, and the min keeps it at 100 or below.
                if(ShowLoaderBasic || ShowLoaderPercentage)
                    LoaderString.Append("B+=\"var Percent=Math.round(Math.min(100,(" + GetVariableName("LoaderIndex") + "*100)/\"+" + GetVariableName("Total") + "+\"));" + ER + "\";" + E);
                if(ShowLoaderBasic)
                    LoaderString.Append("B+=\"" + GetVariableName("LoaderBar") + ".style.width=Percent+\\\"%\\\";" + ER + "\";" + E);
                if(ShowLoaderPercentage)
                    LoaderString.Append("B+=\"" + GetVariableName("LoaderPercent") + ".innerHTML=Percent+\\\"%\\\";" + ER + "\";" + E);
                if(ShowLoaderBasic || ShowLoaderText || ShowLoaderPercentage || ShowLoaderImage) {
                    // The loader is shown and centred by halving the gap between the page size and
                    // its client size.
                    LoaderString.Append("B+=\"" + GetVariableName("Loader") + ".style.display=" + GetVariableName("DisplayBlock") + ";" + ER + "\";" + E);
                    LoaderString.Append("B+=\"" + GetVariableName("Loader") + ".style.left=Math.round((" + GetVariableName("PageWidth") + "-L.clientWidth)/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    LoaderString.Append("B+=\"" + GetVariableName("Loader") + ".style.top=Math.round((" + GetVariableName("PageHeight") + "-L.clientHeight)/2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                }
                LoaderString.Append("}" + E);
                // Keeps the background sized on every wait tick.
                if(MyMovie.Loader.ShowBackgroundImage && !string.IsNullOrEmpty(MyMovie.BackgroundImage)) LoaderString.Append("B+=\"" + GetFunctionName("ResizedBackground") + "();" + ER + "\";" + E);
                // Once every counted item has loaded or failed, the loader is hidden, images are
                // set, the start time is recorded, the movie's OnStart script runs and the main
                // Loop is scheduled.
                LoaderString.Append("B+=\"if(" + GetVariableName("LoaderIndex") + ">=\"+" + GetVariableName("Total") + "+\"){" + ER + "\";" + E);
                if(ShowLoaderBasic || ShowLoaderText || ShowLoaderPercentage || ShowLoaderImage) LoaderString.Append("B+=\"" + GetVariableName("Loader") + ".style.display=" + GetVariableName("DisplayNone") + ";" + ER + "\";" + E);
                LoaderString.Append("B+=\"" + GetFunctionName("SetImages") + "();" + ER + "\";" + E);
                LoaderString.Append("B+=\"" + GetVariableName("LTime") + "=new Date();" + ER + "\";" + E);
                if(!string.IsNullOrEmpty((string)MyMovie.OnStart)) AddScriptToB(LoaderString, (string)MyMovie.OnStart, E, ER);
                LoaderString.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);

                LoaderString.Append("B+=\"}else{" + ER + "\";" + E);
                // Otherwise the wait loop polls again after TimerGap.
                LoaderString.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("LoaderWaitLoop") + "();\\\"," + TimerGap + ");" + ER + "\";" + E);
                // Closes the else branch and the LoaderWaitLoop function.
                LoaderString.Append("B+=\"}}" + ER + "\";" + E);

                // Closes the ShowLoader check.
                LoaderString.Append("}" + E);
            }
            return LoaderString.ToString();
        }
    }
}
