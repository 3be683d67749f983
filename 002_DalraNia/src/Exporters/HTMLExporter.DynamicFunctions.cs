/*
 * Builds one string of browser script in which most lines have the form B+="...", so that running
 * it appends to B the declarations and functions that drive a movie's interactive sprites. For
 * each feature flag that is set, it walks every scene, layer and sprite. For each sprite whose
 * library item has the matching type, it writes a state variable named from the scene, layer and
 * sprite indices, such as C0L2S5Details or C0L2S5Checked. It then writes shared helpers and one
 * update function per distinct library item name; at run time these find a sprite's state through
 * window[Id+"Details"]. Image sequences and image viewers record in CommonD which SizeImg variants
 * they call, and the last pass writes just those sizing functions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.CustomValues;

namespace DalraNia.Exporters {
    internal partial class HTMLExporter
    {

        /// <summary>
        /// Returns the script text for the whole movie. MyMovie supplies the scenes and the
        /// library. For SoundsUsed only its Count is checked, and App only decides between embedded
        /// image data and file names. Every B+= statement ends with ER inside the quoted text and E
        /// after the closing quote, so a change to that pattern must be made on every line below.
        /// </summary>
        private static string DynamicFunctions(Movie MyMovie, string ImageFolderName, Dictionary<string, string> SoundsUsed, Dictionary<string, ExporterImageDetails> ImageDetails, WebAppExport App, string E, string ER)
        {
            // Output is built in a fixed order of sections: toggles, text boxes, checkboxes, video
            // and sound, timelines, image grids, image sequences, image viewers, then the sizing
            // helpers. Declarations must come before any function that reads them through window
            // lookups.
            StringBuilder MyStringBuilder = new StringBuilder();

            //State Things ---------------------------------------------
            Sprite MySprite;
            ILibraryItem MyLibraryItem;
            ImageViewer MyImageViewer;
            ImageSequence MyImageSequence;
            ImageGrid MyImageGrid;
            // Used as a set of sizing function keys such as "SizeImgFit". The bool value is never
            // read. Only keys added here get a function body in the final pass.
            Dictionary<string, bool> CommonD = new Dictionary<string, bool>();
            // These four maps are keyed by library item name, and the first item seen for a name
            // wins. Several sprites that share one item therefore share one generated update
            // function, each passing its own Id so the function can reach that sprite's Details.
            Dictionary<string, ImageViewer> ImageViewers = new Dictionary<string, ImageViewer>();
            Dictionary<string, ImageSequence> ImageSequences = new Dictionary<string, ImageSequence>();
            Dictionary<string, ImageGrid> ImageGrids = new Dictionary<string, ImageGrid>();
            Dictionary<string, Timeline> TimelineButtons = new Dictionary<string, Timeline>();
            // Scratch holder for the current sprite's item name while it is added to one of the
            // maps above.
            string ItemName = null;
            //State Things ---------------------------------------------

            if (HasToggle)
            {
                Scene MyScene;

                // Every section repeats this scan: scenes ascending, then layers and sprites
                // descending. The descending order decides the order of emitted lines and of the
                // ids collected into option groups.
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            // A sprite is considered only if it has at least one frame, a
                            // non-empty item name, and an item name the library contains. Sprites
                            // without frames produce no variables at all.
                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                // Every toggle button sprite gets its own flag, starting false,
                                // for example var C0L1S3Toggle=false.
                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.ToggleButton)) MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Toggle=false;" + ER + "\";" + E);
                            }
                        }
                    }
                }
            }
            // Text boxes get a per-sprite FontSize variable only when the class-level HasText flag
            // is set.
            if (HasText)
            {
                Scene MyScene;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.TextBox))
                                {
                                    // When ScaleFontSize is set, the box's font size is written as
                                    // the starting value, for example C1L0S2FontSize=14. Otherwise
                                    // the value is 0, so script code can tell the two cases apart.
                                    if (((TextBox)MyLibraryItem).ScaleFontSize)
                                    {
                                        MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "FontSize=" + ((TextBox)MyLibraryItem).Font.FontSize + ";" + ER + "\";" + E);
                                    }
                                    else
                                    {
                                        // The zero literal marks a text box whose font size is not
                                        // scaled.
                                        MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "FontSize=0;" + ER + "\";" + E);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (HasCheckbox)
            {
                Scene MyScene;
                InputCheckbox MyInputCheckbox;
                // Maps an option group name to the sprite ids in that group, in scan order. It is
                // reused for each scene.
                Dictionary<string, List<string>> MyOptionGroup = new Dictionary<string, List<string>>();
                List<string> MyOptionList = null;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];
                    // Cleared for each scene, so a group name used in two scenes yields two
                    // separate arrays, C0_Group_x and C1_Group_x, and options never uncheck across
                    // scenes.
                    MyOptionGroup.Clear();

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                // Both the checkbox and the option types are handled as
                                // InputCheckbox; the Option flag further down tells them apart.
                                if ((MyLibraryItem != null) && ((MyLibraryItem.Type == LibraryItemTypes.InputCheckbox) || (MyLibraryItem.Type == LibraryItemTypes.InputOption)))
                                {
                                    MyInputCheckbox = (InputCheckbox)MyLibraryItem;

                                    // Items drawn in native style get no Checked or Focused
                                    // variable and are left out of option groups.
                                    if (!MyInputCheckbox.UseNativeStyle)
                                    {
                                        // bool.ToString gives "True" or "False", and ToLower turns
                                        // that into the script literals true and false, for
                                        // example var C0L3S1Checked=true.
                                        MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Checked=" + MyInputCheckbox.Checked.ToString().ToLower() + ";" + ER + "\";" + E);

                                        // A Focused flag is written only for items that use focus,
                                        // and it always starts false.
                                        if (MyInputCheckbox.UseFocus) MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Focused=false;" + ER + "\";" + E);

                                        // Only options with a non-empty group name join a group.
                                        // An option without a group gets its Checked variable but
                                        // no uncheck function.
                                        if (MyInputCheckbox.Option && (!String.IsNullOrEmpty(MyInputCheckbox.OptionGroup)))
                                        {
                                            // The first member of a group creates its list. Later
                                            // members in the same scene append to that same list.
                                            if (MyOptionGroup.ContainsKey(MyInputCheckbox.OptionGroup))
                                            {
                                                MyOptionList = MyOptionGroup[MyInputCheckbox.OptionGroup];
                                            }
                                            else
                                            {
                                                MyOptionList = new List<string>();
                                                MyOptionGroup.Add(MyInputCheckbox.OptionGroup, MyOptionList);
                                            }

                                            // The stored id uses the same
                                            // C{scene}L{layer}S{sprite} form as the variables, so
                                            // the uncheck function can append "Checked" to rebuild
                                            // a variable name.
                                            MyOptionList.Add("C" + i + "L" + l + "S" + s);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Group output is written after the whole scene has been scanned, so each
                    // array holds every member of the group in that scene.
                    if (MyOptionGroup.Count > 0)
                    {
                        foreach (KeyValuePair<string, List<string>> MyGroup in MyOptionGroup)
                        {
                            // The array variable's name comes from GetVariableName applied to
                            // C{scene}_Group_{group}. For example, scene 1 with group Size and
                            // members C1L2S0 and C1L0S3 gives an array of those two strings in
                            // that order.
                            MyStringBuilder.Append("B+=\"var " + GetVariableName("C" + i + "_Group_" + MyGroup.Key) + "=new Array(");

                            for (int n = 0; n < MyGroup.Value.Count; n++)
                            {
                                if (n > 0) MyStringBuilder.Append(",");
                                // In C#, \\\" becomes \" in the output. Inside the outer quoted
                                // B+= string that becomes ", so each id ends up as a quoted string
                                // in the final script.
                                MyStringBuilder.Append("\\\"" + MyGroup.Value[n] + "\\\"");
                            }

                            MyStringBuilder.Append(");" + ER + "\";" + E);
                            // Generates the uncheck function for this group. Option is the id of
                            // the member just chosen, and every other member gets reset.
                            MyStringBuilder.Append("B+=\"function " + GetFunctionName("C" + i + "_UnCheck_" + MyGroup.Key) + "(Option){" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"var ID;" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"for(var i=0;i<" + GetVariableName("C" + i + "_Group_" + MyGroup.Key) + ".length;i++){" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"ID=" + GetVariableName("C" + i + "_Group_" + MyGroup.Key) + "[i];" + ER + "\";" + E);
                            // The chosen option itself is skipped, so it keeps both its image and
                            // its Checked state.
                            MyStringBuilder.Append("B+=\"if(ID!=Option){" + ER + "\";" + E);
                            // For every other member, the element's src is replaced by its alt
                            // value.
                            MyStringBuilder.Append("B+=\"var Div=" + GetFunctionName("GetElement") + "(ID);Div.src=Div.alt;" + ER + "\";" + E);
                            // Resets the other member's Checked variable by building its name from
                            // the id, for example window["C1L0S3Checked"]=false.
                            MyStringBuilder.Append("B+=\"window[ID+\\\"Checked\\\"]=false;" + ER + "\";" + E);
                            // The three braces close the if, the for loop and the function, in
                            // that order.
                            MyStringBuilder.Append("B+=\"}}}" + ER + "\";" + E);
                        }
                    }
                }
            }
            // This runs when the movie has video or uses any sound. With sounds but no video, no
            // Details are written, but UpdateVideoJS is still emitted.
            if (HasVideo || (SoundsUsed.Count > 0))
            {
                Scene MyScene;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                // Each video sprite gets a Details object created through a
                                // constructor named by GetFunctionName("CreateT"), starting at
                                // volume 100 with position, duration and buffer at 0.
                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.Video)) MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Details=new function " + GetFunctionName("CreateT") + "(){this.Volume=100;this.Position=0;this.Duration=0;this.Buffer=0;};" + ER + "\";" + E);
                            }
                        }
                    }
                }

                // This function keeps its literal name rather than going through GetFunctionName,
                // so anything calling it must use exactly UpdateVideoJS.
                MyStringBuilder.Append("B+=\"function UpdateVideoJS(Id,Position,Duration,Volume,Buffer){" + ER + "\";" + E);
                // window[Id+"Details"] finds C…Details only when its var declaration runs at
                // global scope, where var creates a window property.
                MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Position=Position;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Duration=Duration;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Volume=Volume;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
            }
            // Timelines get per-sprite playback state plus one update function per timeline item
            // name.
            if (HasTimeline)
            {
                Scene MyScene;
                Timeline MyTimeline;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.Timeline))
                                {
                                    MyTimeline = (Timeline)MyLibraryItem;

                                    // A timeline with no scenes gets no Details and is not added
                                    // to TimelineButtons, so no update function is generated for
                                    // it.
                                    if (MyTimeline.TimelineData.SceneCount > 0)
                                    {
                                        // Time and Speed drive playback, Playing starts from
                                        // AutoPlay, and LastTime is the end of the timeline's
                                        // current scene. InClip, InLoop, StartTime and EndTime
                                        // only start at false or 0 here. LastIntTime starts at -1
                                        // so that integer time 0 already counts as a change on the
                                        // first tick.
                                        MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Details=new function " + GetFunctionName("CreateT") + "(){this.Time=0;this.Speed=" + MyTimeline.Speed + ";this.Playing=" + Tools.StringToLower(MyTimeline.TimelineData.AutoPlay.ToString()) + ";this.Loop=" + Tools.StringToLower(MyTimeline.TimelineData.Loop.ToString()) + ";this.LastTime=" + MyTimeline.TimelineData.CurrentScene.LastTime + ";this.InClip=false;this.InLoop=false;this.StartTime=0;this.EndTime=0;this.LastIntTime=-1;};" + ER + "\";" + E);
                                        ItemName = MySprite.ItemName;
                                        // Only the first timeline found for an item name is kept,
                                        // and its settings shape the one shared update function.
                                        if (!TimelineButtons.ContainsKey(ItemName)) TimelineButtons.Add(ItemName, MyTimeline);
                                    }
                                }
                            }
                        }
                    }
                }

                // Writes one update function for each distinct timeline item name.
                foreach (KeyValuePair<string, Timeline> MyFunction in TimelineButtons)
                {
                    MyTimeline = MyFunction.Value;

                    // Span is the elapsed time passed in by the caller. Time moves only while
                    // Playing, by Span*Speed, so a negative Speed runs the timeline backwards.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("TUpdate" + MyFunction.Key) + "(Id,Span){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if(Details.Playing){Details.Time+=Span*Details.Speed;" + ER + "\";" + E);

                    // HasTimelineSounds is a class-wide flag. When it is set, every timeline
                    // function gets the integer-time block below, even if its own scene has no
                    // sound sprites.
                    if (HasTimelineSounds)
                    {
                        // Sound cues fire only when the integer part of Time changes. With Speed 1
                        // and Span 0.4, Time goes 0.4, 0.8, 1.2, giving IntTime 0 (differs from
                        // -1, so it fires), then 0 (skipped), then 1 (fires). Only the integer
                        // reached on a tick is tested, so a step that passes over an integer does
                        // not fire cues at it.
                        MyStringBuilder.Append("B+=\"var IntTime=parseInt(Details.Time);if(IntTime!=Details.LastIntTime){Details.LastIntTime=IntTime;" + ER + "\";" + E);
                        // The sprites scanned here belong to the timeline's own current scene, not
                        // the movie's scenes, while their items are still looked up in the movie's
                        // library.
                        MyScene = MyFunction.Value.TimelineData.CurrentScene;

                        for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                        {
                            for (int s = MyScene[l].Count - 1; s >= 0; s--)
                            {
                                MySprite = MyScene[l][s];

                                if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                                {
                                    ILibraryItem MyItem = MyMovie.Library[MySprite.ItemName];

                                    // Both embedded sounds and linked sounds produce cues.
                                    if ((MyItem != null) && ((MyItem.Type == LibraryItemTypes.Sound) || (MyItem.Type == LibraryItemTypes.SoundLink)))
                                    {
                                        // Every frame of the sound sprite becomes one time check,
                                        // using the frame's Time as the integer to match.
                                        for (int f = 0; f < MySprite.Count; f++)
                                        {
                                            Frame MyFrame = MySprite[f];

                                            if (MyFrame.Play)
                                            {
                                                // The frame's Loop flag is passed as SoundPlay's
                                                // second argument, true or false.
                                                if (MyFrame.Loop)
                                                {
                                                    MyStringBuilder.Append("B+=\"if(IntTime==" + MyFrame.Time + "){SoundPlay(\\\"" + MySprite.ItemName + "\\\",true);}" + ER + "\";" + E);
                                                }
                                                else
                                                {
                                                    MyStringBuilder.Append("B+=\"if(IntTime==" + MyFrame.Time + "){SoundPlay(\\\"" + MySprite.ItemName + "\\\",false);}" + ER + "\";" + E);
                                                }
                                            }
                                            else
                                            {
                                                // A frame that does not play becomes a SoundStop at
                                                // its time.
                                                MyStringBuilder.Append("B+=\"if(IntTime==" + MyFrame.Time + "){SoundStop(\\\"" + MySprite.ItemName + "\\\");}" + ER + "\";" + E);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Closes the integer-change block opened above.
                        MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                    }

                    // Decides what happens at the end of the range, only while playing. In a clip,
                    // reaching EndTime in the direction of Speed stops there. In a loop, it jumps
                    // back to StartTime. Otherwise, passing LastTime going forward (or 0 going
                    // backward) wraps when Loop is set and stops when it is not. Example: LastTime
                    // 100 with Loop true and Time 100.4 gives Time 0; with Loop false, Playing
                    // becomes false.
                    MyStringBuilder.Append("B+=\"if(Details.InClip){if(Details.Speed>0&&Details.Time>=Details.EndTime){Details.Time=Details.EndTime;Details.Playing=false;Details.InClip=false;Details.InLoop=false;}if(Details.Speed<0&&Details.Time<=Details.EndTime){Details.Time=Details.EndTime;Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}else{if(Details.InLoop){if(Details.Speed>0&&Details.Time>=Details.EndTime){Details.Time=Details.StartTime;}if(Details.Speed<0&&Details.Time<=Details.EndTime){Details.Time=Details.StartTime;}}else{if(Details.Speed>0&&Details.Time>Details.LastTime){if(Details.Loop){Details.Time=0;}else{Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}if(Details.Speed<0&&Details.Time<0){if(Details.Loop){Details.Time=Details.LastTime;}else{Details.Playing=false;Details.InClip=false;Details.InLoop=false;}}}}" + ER + "\";" + E);
                    // Closes the Playing block and the function, so none of the end checks run
                    // while paused.
                    MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                }
            }
            // Image grids store each listed image's pixel size so the layout code can scale images
            // into equal cells.
            if (HasImageGrid)
            {
                Scene MyScene;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.ImageGrid))
                                {
                                    MyImageGrid = (ImageGrid)MyLibraryItem;

                                    // Details holds two parallel arrays, ImgWidths and ImgHeights,
                                    // indexed the same way as the grid's ImageList.
                                    MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Details=new function " + GetFunctionName("CreateIG") + "(){this.ImgWidths=new Array(");

                                    for (int n = 0; n < MyImageGrid.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        // MyLibraryItem is reused for each listed image. This is
                                        // harmless because the code below works only with
                                        // MyImageGrid and MySprite. For a null result, "is
                                        // BitmapItem" is false, which writes "0".
                                        MyLibraryItem = MyMovie.Library[MyImageGrid.ImageList[n].Name];

                                        // Sizes are written as quoted strings. The script's
                                        // division and multiplication convert them back to
                                        // numbers.
                                        if (MyLibraryItem is BitmapItem)
                                            MyStringBuilder.Append("\\\"" + ((RenderImage)MyLibraryItem.Value).Width + "\\\"");
                                        else
                                            MyStringBuilder.Append("\\\"0\\\"");
                                    }

                                    // Heights are collected in the same order, so index i in both
                                    // arrays refers to the same image.
                                    MyStringBuilder.Append(");this.ImgHeights=new Array(");

                                    for (int n = 0; n < MyImageGrid.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        MyLibraryItem = MyMovie.Library[MyImageGrid.ImageList[n].Name];

                                        if (MyLibraryItem is BitmapItem)
                                            MyStringBuilder.Append("\\\"" + ((RenderImage)MyLibraryItem.Value).Height + "\\\"");
                                        else
                                            MyStringBuilder.Append("\\\"0\\\"");
                                    }

                                    MyStringBuilder.Append(");};" + ER + "\";" + E);

                                    ItemName = MySprite.ItemName;
                                    // Only the first grid for an item name is kept, and its
                                    // padding, cell size and spacing are baked into the shared
                                    // function.
                                    if (!ImageGrids.ContainsKey(ItemName)) ImageGrids.Add(ItemName, MyImageGrid);
                                }
                            }
                        }
                    }
                }

                foreach (KeyValuePair<string, ImageGrid> MyFunction in ImageGrids)
                {
                    MyImageGrid = MyFunction.Value;

                    // Lays out every cell each time it is called. The grid's numbers are written
                    // into the function as literals when it is generated.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("IGUpdate" + MyFunction.Key) + "(Div,Id,Span){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                    // The function expects the cells to be consecutive child nodes of Div, one per
                    // image in ImageList order, each with its image as the first child.
                    MyStringBuilder.Append("B+=\"var ImgH=Div.firstChild,Img;" + ER + "\";" + E);
                    // Layout starts at the top-left padding. Scale starts at 1 and keeps that
                    // value for ImageScale values the switch below does not handle.
                    MyStringBuilder.Append("B+=\"var PosX=" + MyImageGrid.Padding + ",PosY=" + MyImageGrid.Padding + ",ScaleX=1,ScaleY=1;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var InnerWidth=Div.clientWidth;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var InnerHeight=Div.clientHeight;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"for(var i=0;i<Details.ImgWidths.length;i++){" + ER + "\";" + E);

                    // All three handled modes write the same scale: cell size divided by the
                    // image's own size. Any other mode writes no scale lines at all.
                    switch (MyImageGrid.ImageScale)
                    {
                        case ImageViewScale.Center:

                            MyStringBuilder.Append("B+=\"ScaleX=" + MyImageGrid.ImageWidth + "/Details.ImgWidths[i]" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"ScaleY=" + MyImageGrid.ImageHeight + "/Details.ImgHeights[i]" + ER + "\";" + E);
                            break;

                        case ImageViewScale.Fit:

                            MyStringBuilder.Append("B+=\"ScaleX=" + MyImageGrid.ImageWidth + "/Details.ImgWidths[i]" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"ScaleY=" + MyImageGrid.ImageHeight + "/Details.ImgHeights[i]" + ER + "\";" + E);
                            break;

                        case ImageViewScale.Fill:

                            MyStringBuilder.Append("B+=\"ScaleX=" + MyImageGrid.ImageWidth + "/Details.ImgWidths[i]" + ER + "\";" + E);
                            MyStringBuilder.Append("B+=\"ScaleY=" + MyImageGrid.ImageHeight + "/Details.ImgHeights[i]" + ER + "\";" + E);
                            break;
                    }

                    // Each cell is placed at the current position and given the fixed cell size.
                    MyStringBuilder.Append("B+=\"ImgH.style.left=PosX+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"ImgH.style.top=PosY+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"ImgH.style.width=" + MyImageGrid.ImageWidth + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"ImgH.style.height=" + MyImageGrid.ImageHeight + "+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Img=ImgH.firstChild;" + ER + "\";" + E);
                    // Because the scale is cell size divided by image size, the image ends up
                    // exactly the cell size in the three handled modes. For example, a 400-wide
                    // image with ImageWidth 100 gets ScaleX 0.25, so its width becomes 100px.
                    MyStringBuilder.Append("B+=\"Img.style.width=(Details.ImgWidths[i]*ScaleX)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Img.style.height=(Details.ImgHeights[i]*ScaleY)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    // Moves right by one cell plus spacing. The test on the next line starts a new
                    // row once the next cell plus padding would pass the inner width.
                    MyStringBuilder.Append("B+=\"PosX+=" + MyImageGrid.ImageWidth + "+" + MyImageGrid.ImageSpacing + ";" + ER + "\";" + E);
                    // With Padding 10, ImageWidth 100, ImageSpacing 5 and InnerWidth 330, cells
                    // start at x 10, 115 and 220. After the third, PosX is 325, and
                    // 325+100+10=435>330, so the row wraps to x 10 and PosY grows by
                    // ImageHeight+5.
                    MyStringBuilder.Append("B+=\"if(PosX+" + MyImageGrid.ImageWidth + "+" + MyImageGrid.Padding + ">InnerWidth){PosX=" + MyImageGrid.Padding + ";PosY+=" + MyImageGrid.ImageHeight + "+" + MyImageGrid.ImageSpacing + ";}" + ER + "\";" + E);
                    // Moves on to the next sibling cell. If there are fewer cells than images,
                    // ImgH becomes null.
                    MyStringBuilder.Append("B+=\"var ImgH=ImgH.nextSibling;" + ER + "\";" + E);
                    // Closes the per-image loop.
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                    // Closes the generated function.
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                }
            }
            // Image sequences step through a list of images at a speed of Speed images per time
            // unit. Each change loads the next image before it is shown.
            if (HasImageSequence)
            {
                Scene MyScene;

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.ImageSequence))
                                {
                                    MyImageSequence = (ImageSequence)MyLibraryItem;

                                    // Img starts at -1, so the first forward step goes to index 0.
                                    // StateTime collects progress toward the next image, and
                                    // Playing and Loop come from the item's settings.
                                    MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Details=new function " + GetFunctionName("CreateIS") + "(){this.StateTime=0;this.Speed=" + MyImageSequence.Speed + ";this.Playing=" + Tools.StringToLower(MyImageSequence.AutoPlay.ToString()) + ";this.Img=-1;this.Loop=" + Tools.StringToLower(MyImageSequence.Loop.ToString()) + ";this.Imgs=new Array(");

                                    for (int n = 0; n < MyImageSequence.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");

                                        // With embedded images allowed, GetBase64Filename's result
                                        // is appended as is, without the quotes the other branch
                                        // adds. Otherwise each entry is a quoted file name from
                                        // GetImageFilename.
                                        if ((App != null) && (App.AllowEmbeddedImages))
                                        {
                                            MyStringBuilder.Append(GetBase64Filename(MyImageSequence.ImageList[n].Name));
                                        }
                                        else
                                        {
                                            // FindExport is given the movie and the image name,
                                            // and its result goes to GetImageFilename together
                                            // with the name.
                                            MyStringBuilder.Append("\\\"" + GetImageFilename(MyImageSequence.ImageList[n].Name, FindExport(MyMovie, MyImageSequence.ImageList[n].Name)) + "\\\"");
                                        }
                                    }

                                    MyStringBuilder.Append(");this.ImgNames=new Array(");

                                    for (int n = 0; n < MyImageSequence.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        // ImgNames keeps the library names alongside the image
                                        // sources, in the same order.
                                        MyStringBuilder.Append("\\\"" + MyImageSequence.ImageList[n].Name + "\\\"");
                                    }

                                    MyStringBuilder.Append(");this.ImgUrls=new Array(");

                                    for (int n = 0; n < MyImageSequence.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        // Every ImgUrls entry starts false. In the non-embedded
                                        // build of the set-image function, a false entry means Png
                                        // gets the MF prefix.
                                        MyStringBuilder.Append("false");
                                    }

                                    MyStringBuilder.Append(");};" + ER + "\";" + E);

                                    ItemName = MySprite.ItemName;
                                    if (!ImageSequences.ContainsKey(ItemName)) ImageSequences.Add(ItemName, MyImageSequence);
                                }
                            }
                        }
                    }
                }

                // Runs when the preloaded image has finished loading. It records the image's
                // natural size for the sizing call, shows it, and resets StateTime.
                MyStringBuilder.Append("B+=\"function " + GetFunctionName("ISImgLoaded") + "(Details,NewImg,Img,Id,Png){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.StateTime=0;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.ImgWidth=NewImg.width;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.ImgHeight=NewImg.height;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Img.src=Png;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Img.style.display=" + GetVariableName("DisplayBlock") + ";" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                // Switches the sequence to image Index. The element shown keeps its old picture
                // until the new one has loaded.
                MyStringBuilder.Append("B+=\"function " + GetFunctionName("ISSetImg") + "(Id,Div,Index){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"var Inner=Div.firstChild;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"var Img=Inner.firstChild;" + ER + "\";" + E);

                // Both branches take the source from Imgs. Only the file-name build adds the MF
                // prefix, for entries whose ImgUrls flag is false.
                if ((App != null) && (App.AllowEmbeddedImages))
                {
                    MyStringBuilder.Append("B+=\"var Png=Details.Imgs[Index];" + ER + "\";" + E);
                }
                else
                {
                    MyStringBuilder.Append("B+=\"var Png=Details.Imgs[Index];" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if(!Details.ImgUrls[Index]){Png=MF+Png;}" + ER + "\";" + E);
                }
                
                // Carries progress over into the next step. For example, a StateTime of 1.3
                // becomes 0.3 and one of -1.2 becomes -0.2. The onload handler then resets it to
                // 0.
                MyStringBuilder.Append("B+=\"if(Details.StateTime>0){Details.StateTime--;}else{Details.StateTime++;}" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Img=Index;" + ER + "\";" + E);
                // Loading into a separate Image object keeps the visible element unchanged until
                // onload copies the source across.
                MyStringBuilder.Append("B+=\"var NewImg=new Image();" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"NewImg.onload=function(){" + GetFunctionName("ISImgLoaded") + "(Details,NewImg,Img,Id,Png);};" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"NewImg.src=Png;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                // Shared stepping logic for all sequences. Each per-item update function calls it
                // with its own Div and Details.
                MyStringBuilder.Append("B+=\"function " + GetFunctionName("ISUpdateState") + "(Id,Div,Details,Span){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"if(Details.Playing&&Details.Imgs.length>0){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.StateTime+=Span*Details.Speed;" + ER + "\";" + E);
                // A step is allowed when looping, or when there is still an image ahead in the
                // direction of Speed. Without Loop, the sequence stops on the last image going
                // forward or the first going backward.
                MyStringBuilder.Append("B+=\"if (Details.Loop || (Details.Speed>0&&Details.Img < Details.Imgs.length-1)||(Details.Speed<0&&Details.Img >0)){" + ER + "\";" + E);
                // One step per whole unit of StateTime. With Speed 2 and Span 0.3, StateTime
                // reaches 0.6, then 1.2, which advances Img and carries 0.2 over.
                MyStringBuilder.Append("B+=\"if (Details.Speed>0&&Details.StateTime >= 1){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Img++;" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"" + GetFunctionName("ISSetImg") + "(Id,Div,Details.Img);" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"}else if (Details.Speed<0&&Details.StateTime <= -1){" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"Details.Img--;" + ER + "\";" + E);
                // Going backward from index 0, or from the starting -1, wraps to the last image.
                MyStringBuilder.Append("B+=\"if(Details.Img<0){Details.Img=Details.Imgs.length-1;}" + ER + "\";" + E);
                MyStringBuilder.Append("B+=\"" + GetFunctionName("ISSetImg") + "(Id,Div,Details.Img);" + ER + "\";" + E);
                // Closes the direction branch, the allowed-step check, the Playing check and the
                // function.
                MyStringBuilder.Append("B+=\"}}}}" + ER + "\";" + E);

                foreach (KeyValuePair<string, ImageSequence> MyFunction in ImageSequences)
                {
                    MyImageSequence = MyFunction.Value;

                    // One update function per sequence item name. It steps the state first and
                    // then lays out the current image.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("ISUpdate" + MyFunction.Key) + "(Div,Id,Span){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"" + GetFunctionName("ISUpdateState") + "(Id,Div,Details,Span);" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Inner=Div.firstChild;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Img=Inner.firstChild;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var InnerWidth=Div.clientWidth;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var InnerHeight=Div.clientHeight;" + ER + "\";" + E);
                    // The inner holder is reset to fill the whole Div every frame, so it follows
                    // size changes of Div.
                    MyStringBuilder.Append("B+=\"Inner.style.left=\\\"0px\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Inner.style.top=\\\"0px\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Inner.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Inner.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                    // The sizing function name comes from the ImageScale enum name, so Fit calls
                    // SizeImgFit. ImgWidth is undefined until the first image loads, and the
                    // sizing helpers do nothing then.
                    MyStringBuilder.Append("B+=\"" + GetFunctionName("SizeImg" + MyImageSequence.ImageScale) + "(Img,Details.ImgWidth,Details.ImgHeight,InnerWidth,InnerHeight);" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);

                    // Records the variant so the final pass writes its body. A variant with no
                    // case there is only logged.
                    if (!CommonD.ContainsKey("SizeImg" + MyImageSequence.ImageScale)) CommonD.Add("SizeImg" + MyImageSequence.ImageScale, true);
                }
            }
            // Image viewers show two stacked layers and animate between them. Each viewer moves
            // through Loading, Transition and Waiting states.
            if (HasImageViewer)
            {
                Scene MyScene;
                // Declared outside the scene loop, so swipe directions gather across all scenes
                // scanned so far.
                Dictionary<ImageViewTransitionDirection, bool> MyTransitionDirection = new Dictionary<ImageViewTransitionDirection, bool>();

                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    MyScene = MyMovie[i];

                    for (int l = MyScene.LayerCount - 1; l >= 0; l--)
                    {
                        for (int s = MyScene[l].Count - 1; s >= 0; s--)
                        {
                            MySprite = MyScene[l][s];

                            if ((MySprite.Count > 0) && (!String.IsNullOrEmpty(MySprite.ItemName)) && (MyMovie.Library.Contains(MySprite.ItemName)))
                            {
                                MyLibraryItem = MyMovie.Library[MySprite.ItemName];

                                if ((MyLibraryItem != null) && (MyLibraryItem.Type == LibraryItemTypes.ImageViewer))
                                {
                                    MyImageViewer = (ImageViewer)MyLibraryItem;

                                    // Viewers that allow swiping add their transition direction,
                                    // or RightToLeft when they have none, so that a handler exists
                                    // for each direction in use.
                                    if (MyImageViewer.AllowSwipe)
                                    {
                                        if (MyImageViewer.HasDirection)
                                        {
                                            if (!MyTransitionDirection.ContainsKey(MyImageViewer.TransitionDirection)) MyTransitionDirection.Add(MyImageViewer.TransitionDirection, true);
                                        }
                                        else
                                        {
                                            if (!MyTransitionDirection.ContainsKey(ImageViewTransitionDirection.RightToLeft)) MyTransitionDirection.Add(ImageViewTransitionDirection.RightToLeft, true);
                                        }
                                    }

                                    // State starts as Loading, Img as -1, and MoveNext as true,
                                    // which marks a forward move for the slide effects.
                                    MyStringBuilder.Append("B+=\"var C" + i + "L" + l + "S" + s + "Details=new function " + GetFunctionName("CreateIV") + "(){this.State=\\\"Loading\\\";this.StateTime=0;this.Playing=" + Tools.StringToLower(MyImageViewer.AutoPlay.ToString()) + ";this.Img=-1;this.MoveNext=true;this.Loop=" + Tools.StringToLower(MyImageViewer.Loop.ToString()) + ";this.Imgs=new Array(");
                                    // BodyId is set on the shared library item. When several
                                    // sprites use one viewer, it ends up holding the id of the
                                    // last sprite scanned, and the OnChange dispatch below matches
                                    // only that id.
                                    MyImageViewer.BodyId = "C" + i + "L" + l + "S" + s;

                                    for (int n = 0; n < MyImageViewer.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");

                                        // Image sources are chosen the same way as for image
                                        // sequences.
                                        if ((App != null) && (App.AllowEmbeddedImages))
                                        {
                                            MyStringBuilder.Append(GetBase64Filename(MyImageViewer.ImageList[n].Name));
                                        }
                                        else
                                        {
                                            MyStringBuilder.Append("\\\"" + GetImageFilename(MyImageViewer.ImageList[n].Name, FindExport(MyMovie, MyImageViewer.ImageList[n].Name)) + "\\\"");
                                        }
                                    }

                                    MyStringBuilder.Append(");this.ImgNames=new Array(");

                                    for (int n = 0; n < MyImageViewer.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        MyStringBuilder.Append("\\\"" + MyImageViewer.ImageList[n].Name + "\\\"");
                                    }

                                    MyStringBuilder.Append(");this.ImgUrls=new Array(");

                                    for (int n = 0; n < MyImageViewer.ImageList.Count; n++)
                                    {
                                        if (n > 0) MyStringBuilder.Append(",");
                                        MyStringBuilder.Append("false");
                                    }

                                    MyStringBuilder.Append(");};" + ER + "\";" + E);

                                    ItemName = MySprite.ItemName;
                                    // Only the first viewer for an item name gets an update
                                    // function and an OnChange entry.
                                    if (!ImageViewers.ContainsKey(ItemName)) ImageViewers.Add(ItemName, MyImageViewer);
                                }
                            }
                        }
                    }

                    // Everything from here to the end of the per-viewer functions sits inside the
                    // scene loop. It is appended again after each scene, each time with the
                    // directions and viewers collected up to that scene.
                    if (MyTransitionDirection.Count > 0)
                    {
                        // GrabX and GrabY hold the pointer position where a swipe began. A GrabX
                        // of 0 or less means there is no swipe to finish.
                        MyStringBuilder.Append("B+=\"var " + GetVariableName("GrabX") + "=0," + GetVariableName("GrabY") + "=0;" + ER + "\";" + E);
                        // Mouse start goes through the GetEvent helper and also copies the
                        // position into MoveX and MoveY, whose names are not passed through
                        // GetVariableName.
                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVStartSwipe") + "(e){e=" + GetFunctionName("GetEvent") + "(e);if(e!=null){" + GetVariableName("GrabX") + "=e.clientX;" + GetVariableName("GrabY") + "=e.clientY;MoveX=" + GetVariableName("GrabX") + ";MoveY=" + GetVariableName("GrabY") + ";}}" + ER + "\";" + E);
                        // Touch start reads the first touch point.
                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVStartSwipeT") + "(evnt){" + GetVariableName("GrabX") + "=evnt.touches[0].clientX;" + GetVariableName("GrabY") + "=evnt.touches[0].clientY;}" + ER + "\";" + E);

                        // Movement of 20 pixels or less along the tested axis is ignored.
                        int SwipeLength = 20;

                        foreach (KeyValuePair<ImageViewTransitionDirection, bool> MyDirection in MyTransitionDirection)
                        {
                            // Touch end measures the movement from the grab point to the current
                            // first touch. It returns false when no grab is active, so a touch
                            // that starts at clientX 0 never counts as a swipe.
                            MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVEndSwipe" + MyDirection.Key + "T") + "(Id,evnt){if(" + GetVariableName("GrabX") + ">0){return " + GetFunctionName("IVEndSwipe" + MyDirection.Key + "") + "(Id,evnt.touches[0].clientX-" + GetVariableName("GrabX") + ",evnt.touches[0].clientY-" + GetVariableName("GrabY") + ");}else{return false;}}" + ER + "\";" + E);
                            // Mouse end does the same with the event's position after GetEvent.
                            MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVEndSwipe" + MyDirection.Key + "M") + "(Id,e){e=" + GetFunctionName("GetEvent") + "(e);if(e!=null&&" + GetVariableName("GrabX") + ">0){return " + GetFunctionName("IVEndSwipe" + MyDirection.Key + "") + "(Id,e.clientX-" + GetVariableName("GrabX") + ",e.clientY-" + GetVariableName("GrabY") + ");}else{return false;}}" + ER + "\";" + E);

                            // Receives the movement as MX and MY. It returns true only when the
                            // swipe changed the image.
                            MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVEndSwipe" + MyDirection.Key + "") + "(Id,MX,MY){" + ER + "\";" + E);

                            switch (MyDirection.Key)
                            {
                                case ImageViewTransitionDirection.RightToLeft:

                                    // For RightToLeft, a leftward move goes forward: grabbing at x
                                    // 300 and releasing at 250 gives MX -50 < -20. The image
                                    // changes only in Waiting state and when looping or not yet at
                                    // the end. GrabX becomes -1 so the same swipe cannot fire
                                    // again.
                                    MyStringBuilder.Append("B+=\"if(MX<-" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    // A rightward move beyond the threshold goes back one image.
                                    // It wraps to the last image when looping, and MoveNext false
                                    // makes the slide effects run in reverse.
                                    MyStringBuilder.Append("B+=\"if(MX>" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    break;

                                case ImageViewTransitionDirection.LeftToRight:

                                    // LeftToRight mirrors RightToLeft: a rightward move goes
                                    // forward and a leftward one goes back.
                                    MyStringBuilder.Append("B+=\"if(MX>" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"if(MX<-" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    break;

                                case ImageViewTransitionDirection.BottomToTop:

                                    // BottomToTop tests the vertical movement MY: an upward move
                                    // goes forward and a downward one goes back.
                                    MyStringBuilder.Append("B+=\"if(MY<-" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"if(MY>" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    break;

                                case ImageViewTransitionDirection.TopToBottom:

                                    // TopToBottom: a downward move goes forward and an upward one
                                    // goes back.
                                    MyStringBuilder.Append("B+=\"if(MY>" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"if(MY<-" + SwipeLength + "){" + GetVariableName("GrabX") + "=-1;var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);return true;}}" + ER + "\";" + E);
                                    break;
                            }

                            // Reached when the movement is too small or the viewer cannot move
                            // yet.
                            MyStringBuilder.Append("B+=\"return false;}" + ER + "\";" + E);
                        }
                    }

                    // Called when the new image has loaded. The first image goes straight to
                    // Waiting, and any later one starts a Transition from the old layer.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVImgLoaded") + "(Details,NewImg,Img,Id,Png,First){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if(First){Details.State=\\\"Waiting\\\";}else{Details.State=\\\"Transition\\\";}" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.StateTime=0;" + ER + "\";" + E);
                    // The natural size is stored as the B size because the image was loaded into
                    // the back layer, InnerB.
                    MyStringBuilder.Append("B+=\"Details.ImgBWidth=NewImg.width;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.ImgBHeight=NewImg.height;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Img.src=Png;" + ER + "\";" + E);
                    // The size stays zero until the per-viewer update runs SizeImg, so the
                    // unscaled image never shows.
                    MyStringBuilder.Append("B+=\"Img.style.width=\\\"0px\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Img.style.height=\\\"0px\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Img.style.display=" + GetVariableName("DisplayBlock") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if(!First){" + ER + "\";" + E);
                    // Provides Index, one-based, and the image's library name to the OnChange code
                    // inserted below.
                    MyStringBuilder.Append("B+=\"var Index=Details.Img+1,Image=Details.ImgNames[Details.Img];" + ER + "\";" + E);

                    foreach (KeyValuePair<string, ImageViewer> MyFunction in ImageViewers)
                    {
                        MyImageViewer = MyFunction.Value;

                        if (!String.IsNullOrEmpty(MyImageViewer.OnChange))
                        {
                            // OnChange code runs only for the viewer whose BodyId matches Id. Its
                            // text comes from GetIndexImageButtonFunction, keyed by the item name
                            // plus _OnChange.
                            MyStringBuilder.Append("B+=\"if(Id==\\\"" + MyImageViewer.BodyId + "\\\"){" + GetIndexImageButtonFunction(MyFunction.Key + "_OnChange", MyImageViewer.OnChange, false) + "}" + ER + "\";" + E);
                        }
                    }

                    // Closes the not-first block and the function.
                    MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                    // Starts loading image Index into the back layer. First is true only for the
                    // initial image.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVSetImg") + "(Id,Div,Index,First){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var InnerA=Div.firstChild;" + ER + "\";" + E);
                    // Removing and re-adding the first child moves it to the end. The former back
                    // layer, which shows the current image, becomes InnerA, and the former front
                    // layer becomes the back layer that receives the new image.
                    MyStringBuilder.Append("B+=\"Div.removeChild(InnerA);" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Div.appendChild(InnerA);" + ER + "\";" + E);
                    // The size of the image now in front comes over with it, so sizing stays
                    // correct after the swap.
                    MyStringBuilder.Append("B+=\"Details.ImgAWidth=Details.ImgBWidth;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.ImgAHeight=Details.ImgBHeight;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var Img=InnerA.firstChild;" + ER + "\";" + E);
                    // The new back image is hidden until its onload shows it, so the previous
                    // picture never shows in the back layer.
                    MyStringBuilder.Append("B+=\"Img.style.display=" + GetVariableName("DisplayNone") + ";" + ER + "\";" + E);

                    if ((App != null) && (App.AllowEmbeddedImages))
                    {
                        MyStringBuilder.Append("B+=\"var Png=Details.Imgs[Index];" + ER + "\";" + E);
                    }
                    else
                    {
                        MyStringBuilder.Append("B+=\"var Png=Details.Imgs[Index];" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"if(!Details.ImgUrls[Index]){Png=MF+Png;}" + ER + "\";" + E);
                    }

                    // Loading has no case in the state switch below, so the viewer waits here
                    // until onload changes the state.
                    MyStringBuilder.Append("B+=\"Details.State=\\\"Loading\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.StateTime=0;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.Img=Index;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"var NewImg=new Image();" + ER + "\";" + E);
                    // The onload callback passes First along, so the loaded handler can choose
                    // between Waiting and Transition.
                    MyStringBuilder.Append("B+=\"NewImg.onload=function(){" + GetFunctionName("IVImgLoaded") + "(Details,NewImg,Img,Id,Png,First);};" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"NewImg.src=Png;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);

                    // Shared state machine for all viewers. WaitLength and TransitionLength come
                    // from each viewer's settings.
                    MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVUpdateState") + "(Id,Div,Details,Span,WaitLength,TransitionLength){" + ER + "\";" + E);
                    // Time runs while Playing, and also while a Transition is under way, so an
                    // animation already started finishes even when paused. StateTime grows by
                    // Span, and viewers have no speed factor.
                    MyStringBuilder.Append("B+=\"if((Details.Playing||Details.State==\\\"Transition\\\")&&Details.Imgs.length>0){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.StateTime+=Span;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"switch(Details.State){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"case \\\"Waiting\\\":" + ER + "\";" + E);
                    // Advances after WaitLength when looping or not yet on the last image. With
                    // WaitLength 3 and a Span of 0.5 per call, the seventh call in Waiting loads
                    // the next image.
                    MyStringBuilder.Append("B+=\"if (Details.Loop || Details.Img < Details.Imgs.length-1){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if (Details.StateTime > WaitLength){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.Img++;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"" + GetFunctionName("IVSetImg") + "(Id,Div,Details.Img,false);" + ER + "\";" + E);
                    // Closes the Waiting case and opens the Transition case.
                    MyStringBuilder.Append("B+=\"}}break;case \\\"Transition\\\":" + ER + "\";" + E);
                    // Once the transition time is used up, the viewer returns to Waiting, and
                    // MoveNext goes back to forward for the next automatic advance.
                    MyStringBuilder.Append("B+=\"if (Details.StateTime > TransitionLength){" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.StateTime=0;" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.State=\\\"Waiting\\\";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"Details.MoveNext=true;" + ER + "\";" + E);
                    // Hides the image in the front layer, which shows the previous picture, once
                    // the back layer fully covers the viewer.
                    MyStringBuilder.Append("B+=\"Div.firstChild.firstChild.style.display=" + GetVariableName("DisplayNone") + ";" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"}break;}" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);
                    MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);

                    foreach (KeyValuePair<string, ImageViewer> MyFunction in ImageViewers)
                    {
                        MyImageViewer = MyFunction.Value;

                        // One update function per viewer item name. It runs the state machine and
                        // then positions both layers for the current state.
                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("IVUpdate" + MyFunction.Key) + "(Div,Id,Span){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var Details=window[Id+\\\"Details\\\"];" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"" + GetFunctionName("IVUpdateState") + "(Id,Div,Details,Span," + MyImageViewer.WaitLength + "," + MyImageViewer.TransitionLength + ");" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var InnerA=Div.firstChild;" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var InnerB=Div.lastChild;" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var ImgA=InnerA.firstChild;" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var ImgB=InnerB.firstChild;" + ER + "\";" + E);
                        // Padding*2 is worked out when the script is generated. With Padding 8,
                        // the output is Div.clientWidth-16.
                        MyStringBuilder.Append("B+=\"var InnerWidth=Div.clientWidth-" + MyImageViewer.Padding * 2 + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var InnerHeight=Div.clientHeight-" + MyImageViewer.Padding * 2 + ";" + ER + "\";" + E);

                        // None has no animation, so none of the Tran code is emitted and only
                        // the final placement further down is used.
                        if (MyImageViewer.ImageTransition != ImageViewTransition.None)
                        {
                            // Tran is the transition's progress, from 0 at its start to 1 at
                            // TransitionLength.
                            MyStringBuilder.Append("B+=\"var Tran=Details.StateTime/" + MyImageViewer.TransitionLength + ";" + ER + "\";" + E);

                            // With strength 100, the named easing function, found through
                            // GetFunctionName, replaces Tran completely.
                            if ((MyImageViewer.EasingType != EasingTypes.Linear) && (MyImageViewer.EasingStrength == 100))
                            {
                                MyStringBuilder.Append("B+=\"Tran=" + GetFunctionName(MyImageViewer.EasingType.ToString()) + "(Tran);" + ER + "\";" + E);
                            }
                            else if ((MyImageViewer.EasingType != EasingTypes.Linear) && (MyImageViewer.EasingStrength > 0))
                            {
                                // Lower strengths blend linear and eased progress. With strength
                                // 40, the output is Tran=(0.6*Tran)+(0.4*ease(Tran)). Linear
                                // easing, or a strength of 0 or less, leaves Tran unchanged.
                                MyStringBuilder.Append("B+=\"Tran=(" + (1 - (0.01 * MyImageViewer.EasingStrength)) + "*Tran)+(" + (0.01 * MyImageViewer.EasingStrength) + "*" + GetFunctionName(MyImageViewer.EasingType.ToString()) + "(Tran));" + ER + "\";" + E);
                            }

                            // The animated positions apply only during Transition. Other states
                            // use the final placement in the else branch.
                            MyStringBuilder.Append("B+=\"if(Details.State==\\\"Transition\\\"){" + ER + "\";" + E);

                            switch (MyImageViewer.ImageTransition)
                            {
                                // Both layers fill the inner area while the front fades out and
                                // the back fades in. At Tran 0.25, the front is at opacity 0.75
                                // and the back at 0.25.
                                case ImageViewTransition.Fade:

                                    MyStringBuilder.Append("B+=\"InnerA.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    // These three lines are not wrapped in B+=, so this if/else
                                    // runs in the code that builds B. Only one of the two pairs of
                                    // opacity statements is added to B, chosen by the value of IE
                                    // at that time.
                                    MyStringBuilder.Append("if(IE>-1&&IE<9){" + E);
                                    // This branch sets opacity as a 0 to 100 Alpha filter through
                                    // AddFilter. At Tran 0.25, the front gets Alpha(opacity=75).
                                    MyStringBuilder.Append("B+=\"ImgA.style.cssText=" + GetFunctionName("AddFilter") + "(\\\"display:block;\\\",\\\"Alpha(opacity=\\\"+((1-Tran)*100)+\\\")\\\");" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"ImgB.style.cssText=" + GetFunctionName("AddFilter") + "(\\\"display:block;\\\",\\\"Alpha(opacity=\\\"+(Tran*100)+\\\")\\\");" + ER + "\";" + E);
                                    MyStringBuilder.Append("}else{" + E);
                                    MyStringBuilder.Append("B+=\"ImgA.style.opacity=1-Tran;" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"ImgB.style.opacity=Tran;" + ER + "\";" + E);
                                    MyStringBuilder.Append("}" + E);

                                    break;

                                // The front layer stays in place while the back layer slides over
                                // it from the side the direction implies.
                                case ImageViewTransition.SlideOver:

                                    MyStringBuilder.Append("B+=\"InnerA.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);

                                    switch (MyImageViewer.TransitionDirection)
                                    {
                                        case ImageViewTransitionDirection.LeftToRight:

                                            // Going forward, the back layer moves in from the
                                            // left: with Padding 8, width 400 and Tran 0.5, left
                                            // is 8-400+200 = -192. At Tran 1 it reaches 8.
                                            // MoveNext false brings it in from the right instead.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.left=(" + MyImageViewer.Padding + "-Div.clientWidth+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerB.style.left=(" + MyImageViewer.Padding + "+Div.clientWidth-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.RightToLeft:

                                            // RightToLeft brings the back layer in from the right
                                            // when going forward, and from the left when going
                                            // back.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.left=(" + MyImageViewer.Padding + "+Div.clientWidth-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerB.style.left=(" + MyImageViewer.Padding + "-Div.clientWidth+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.TopToBottom:

                                            MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            // TopToBottom slides in from above when going forward,
                                            // using the Div height instead of the width.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.top=(" + MyImageViewer.Padding + "-Div.clientHeight+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerB.style.top=(" + MyImageViewer.Padding + "+Div.clientHeight-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);

                                            break;

                                        case ImageViewTransitionDirection.BottomToTop:

                                            MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            // BottomToTop slides in from below when going forward.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.top=(" + MyImageViewer.Padding + "+Div.clientHeight-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerB.style.top=(" + MyImageViewer.Padding + "-Div.clientHeight+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            break;
                                    }

                                    MyStringBuilder.Append("B+=\"InnerB.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    break;

                                // Both layers move together: the front layer leaves on one side
                                // while the back layer enters from the other.
                                case ImageViewTransition.Slide:

                                    switch (MyImageViewer.TransitionDirection)
                                    {
                                        case ImageViewTransitionDirection.LeftToRight:

                                            // Going forward, the front layer moves right from the
                                            // padding position. At width 400 and Tran 0.5 with
                                            // Padding 8, its left is 208.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerA.style.left=(" + MyImageViewer.Padding + "+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerA.style.left=(" + MyImageViewer.Padding + "-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerA.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.RightToLeft:

                                            // RightToLeft moves the front layer left when going
                                            // forward and right when going back.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerA.style.left=(" + MyImageViewer.Padding + "-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerA.style.left=(" + MyImageViewer.Padding + "+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerA.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.TopToBottom:

                                            MyStringBuilder.Append("B+=\"InnerA.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            // TopToBottom pushes the front layer downward when
                                            // going forward.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerA.style.top=(" + MyImageViewer.Padding + "+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerA.style.top=(" + MyImageViewer.Padding + "-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.BottomToTop:

                                            MyStringBuilder.Append("B+=\"InnerA.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            // BottomToTop pushes the front layer upward when going
                                            // forward.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerA.style.top=(" + MyImageViewer.Padding + "-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerA.style.top=(" + MyImageViewer.Padding + "+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            break;
                                    }

                                    MyStringBuilder.Append("B+=\"InnerA.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerA.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);

                                    switch (MyImageViewer.TransitionDirection)
                                    {
                                        case ImageViewTransitionDirection.LeftToRight:

                                            // The back layer's entry matches SlideOver, so at
                                            // every Tran the two layers stay exactly one Div width
                                            // apart.
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.left=(" + MyImageViewer.Padding + "-Div.clientWidth+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerB.style.left=(" + MyImageViewer.Padding + "+Div.clientWidth-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.RightToLeft:

                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.left=(" + MyImageViewer.Padding + "+Div.clientWidth-(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}else{InnerB.style.left=(" + MyImageViewer.Padding + "-Div.clientWidth+(Tran*Div.clientWidth))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            break;

                                        case ImageViewTransitionDirection.TopToBottom:

                                            MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.top=(" + MyImageViewer.Padding + "-Div.clientHeight+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerB.style.top=(" + MyImageViewer.Padding + "+Div.clientHeight-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);

                                            break;

                                        case ImageViewTransitionDirection.BottomToTop:

                                            MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                                            MyStringBuilder.Append("B+=\"if(Details.MoveNext){InnerB.style.top=(" + MyImageViewer.Padding + "+Div.clientHeight-(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}else{InnerB.style.top=(" + MyImageViewer.Padding + "-Div.clientHeight+(Tran*Div.clientHeight))+" + GetVariableName("PX") + ";}" + ER + "\";" + E);
                                            break;
                                    }

                                    MyStringBuilder.Append("B+=\"InnerB.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                                    MyStringBuilder.Append("B+=\"InnerB.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);

                                    break;
                            }

                            // Outside Transition, only the placement below runs.
                            MyStringBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                        }

                        // The back layer is put at the padding position with the full inner size.
                        // The front layer keeps whatever position it last had.
                        MyStringBuilder.Append("B+=\"InnerB.style.left=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"InnerB.style.top=\\\"" + MyImageViewer.Padding + "px\\\";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"InnerB.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"InnerB.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);

                        // Closes the else branch, but only when one was opened above.
                        if (MyImageViewer.ImageTransition != ImageViewTransition.None) MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);

                        // Both layers' images are scaled to the inner area with the sizes stored
                        // for each layer. A layer with no known width is skipped by the ImgWidth>0
                        // guard.
                        MyStringBuilder.Append("B+=\"" + GetFunctionName("SizeImg" + MyImageViewer.ImageScale) + "(ImgA,Details.ImgAWidth,Details.ImgAHeight,InnerWidth,InnerHeight);" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"" + GetFunctionName("SizeImg" + MyImageViewer.ImageScale) + "(ImgB,Details.ImgBWidth,Details.ImgBHeight,InnerWidth,InnerHeight);" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"}" + ER + "\";" + E);

                        // Records this viewer's sizing variant for the final pass.
                        if (!CommonD.ContainsKey("SizeImg" + MyImageViewer.ImageScale)) CommonD.Add("SizeImg" + MyImageViewer.ImageScale, true);
                    }
                }
            }

            // Writes a progress line through Tools.WriteLine before the sizing functions are
            // written.
            Tools.WriteLine("Common D");

            // Each recorded variant gets exactly one function body, however many sequences or
            // viewers use it.
            foreach (KeyValuePair<string, bool> MyFunction in CommonD)
            {
                switch (MyFunction.Key)
                {
                    // Center shrinks the image to fit but never enlarges it, then centers it. With
                    // an inner area of 400x300 and an 800x400 image, Zoom is min(0.5, 0.75) = 0.5,
                    // giving 400x200 at left 0, top 50. A 200x100 image has Zoom capped from 2 to
                    // 1 and is placed at left 100, top 100.
                    case "SizeImgCenter":

                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("SizeImgCenter") + "(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){" + ER + "\";" + E);
                        // ImgWidth is undefined or 0 before an image has loaded, and undefined>0
                        // is false, so nothing is resized until a size is known.
                        MyStringBuilder.Append("B+=\"if(ImgWidth>0){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var Zoom = Math.min(InnerWidth / ImgWidth, InnerHeight / ImgHeight);" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"if(Zoom>1){Zoom=1;}" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.left=Math.round((InnerWidth - (Zoom * ImgWidth)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.top=Math.round((InnerHeight - (Zoom * ImgHeight)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.width=Math.round(Zoom * ImgWidth)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.height=Math.round(Zoom * ImgHeight)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                        break;

                    // Fit scales up or down until one side touches the edge. An 800x400 image in
                    // 400x300 gives the same 400x200 at top 50, but a 200x100 image grows to
                    // 400x200.
                    case "SizeImgFit":

                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("SizeImgFit") + "(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"if(ImgWidth>0){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var Zoom = Math.min(InnerWidth / ImgWidth, InnerHeight / ImgHeight);" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.left=Math.round((InnerWidth - (Zoom * ImgWidth)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.top=Math.round((InnerHeight - (Zoom * ImgHeight)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.width=Math.round(Zoom * ImgWidth)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.height=Math.round(Zoom * ImgHeight)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                        break;

                    // Fill uses the larger ratio so the image covers the whole area and may
                    // overflow it. An 800x400 image in 400x300 gets Zoom 0.75, giving 600x300 at
                    // left -100, top 0.
                    case "SizeImgFill":

                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("SizeImgFill") + "(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"if(ImgWidth>0){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"var Zoom = Math.max(InnerWidth / ImgWidth, InnerHeight / ImgHeight);" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.left=Math.round((InnerWidth - (Zoom * ImgWidth)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.top=Math.round((InnerHeight - (Zoom * ImgHeight)) / 2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.width=Math.round(Zoom * ImgWidth)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.height=Math.round(Zoom * ImgHeight)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                        break;

                    // Stretch sets the size to the inner area exactly and ignores the aspect
                    // ratio. It leaves the position unchanged.
                    case "SizeImgStretch":

                        MyStringBuilder.Append("B+=\"function " + GetFunctionName("SizeImgStretch") + "(Img,ImgWidth,ImgHeight,InnerWidth,InnerHeight){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"if(ImgWidth>0){" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.width=InnerWidth+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"Img.style.height=InnerHeight+" + GetVariableName("PX") + ";" + ER + "\";" + E);
                        MyStringBuilder.Append("B+=\"}}" + ER + "\";" + E);
                        break;

                    // A recorded name with no case here is only logged, and no function body is
                    // written for it.
                    default:

                        Tools.WriteLine("Common " + MyFunction.Key + " not found!");
                        break;
                }
            }

            // The caller receives all sections joined in the order they were appended.
            return MyStringBuilder.ToString();
        }
    }
}
