/*
 * Walks a scene holder (a movie, or the scene data inside a timeline) and gathers what the HTML
 * export needs. Images go into the shared ImageDetails dictionary through AddImageEI and
 * AddGridImage, sprite entries through AddSpriteEI, and Google font names and sounds into their
 * own collections, while class-level Has… flags record which runtime features the output will use.
 * Timeline library items recurse into SaveMedia with the same collections, so nested content
 * builds up into one shared set. After the walk, embedded sounds found in this holder's library
 * are written out, compressed to MP3 with Lame, and their file names added to Files.
 */
using System;
using System.Collections.Generic;
using ZalneMex.CustomValues;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

using DalraNia.Animation;


namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
        #region SaveMedia

        /// <summary>
        /// ImageFolder is joined directly to file names, so it must already end with a path
        /// separator. GoogleFonts is used as a set whose values are always true. SoundsUsed maps a
        /// sound name to its MP3 URL for linked sounds, or to null for embedded ones. ImageQuality,
        /// ScriptsUsed, RepeatButtons and App are only passed on to the recursive call here.
        /// </summary>
        private static void SaveMedia(ISceneHolder SceneHolder, string ImageFolder, int ImageQuality,
            Dictionary<string, ExporterImageDetails> ImageDetails, Dictionary<string, bool> GoogleFonts,
            Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> SoundsUsed,
            Dictionary<string, string> RepeatButtons, string AudioCompression, List<string> Files, WebAppExport App)
        {
            ExporterImageDetails Details;
            Button BTN;
            InputCheckbox CHK;

            // Only a Movie root registers a background image, a loader image and key handlers;
            // timeline data reached by recursion skips this block.
            if (SceneHolder is Movie)
            {
                Movie Movie = (Movie)SceneHolder;

                if (!string.IsNullOrEmpty(SceneHolder.BackgroundImage))
                {
                    // AddImageEI can return null, so the background flag is set only when an entry
                    // came back.
                    Details = AddImageEI(Movie, null, Movie.BackgroundImage, ImageDetails, false, true);
                    if (Details != null)
                    {
                        Details.BackgroundImage = true;
                    }
                }

                // The loader image is added only for a custom loader that shows an image and has
                // an image name set.
                if (Movie.Loader.LoaderType == LoaderTypes.Custom && Movie.Loader.ShowLoaderImage &&
                    !string.IsNullOrEmpty(Movie.Loader.LoaderImage))
                {
                    Details = AddImageEI(SceneHolder, null, Movie.Loader.LoaderImage, ImageDetails, true, false);
                }

                // Either key handler being non-empty is enough to turn on key handling for the
                // whole export.
                if (!string.IsNullOrEmpty((string)Movie.OnKeyPress) || !string.IsNullOrEmpty((string)Movie.OnKeyRelease))
                {
                    HasKeys = true;
                }
            }

            Scene Scene;
            int SCI, LI, SI;
            Sprite Sprite;
            ILibraryItem LibraryItem;
            // Keyed by Timeline instance and local to this call, this stops a timeline used by
            // several sprites from being registered and recursed more than once within one holder.
            Dictionary<Timeline, bool> UsedTimelines = new Dictionary<Timeline, bool>();

            for (SCI = 0; SCI < SceneHolder.SceneCount; SCI++)
            {
                Scene = SceneHolder[SCI];

                // Layers and the sprites within each layer are visited from the last index down to
                // the first.
                for (LI = Scene.LayerCount - 1; LI >= 0; LI--)
                {
                    for (SI = Scene[LI].Count - 1; SI >= 0; SI--)
                    {
                        Sprite = Scene[LI][SI];
                        // Sprites whose Count is zero or below are skipped before the library
                        // lookup; sprites whose item name is not in the library are skipped after
                        // it.
                        if (Sprite.Count <= 0)
                            continue;

                        LibraryItem = SceneHolder.Library[Sprite.ItemName];

                        if (LibraryItem == null)
                            continue;

                        // A sprite that has a state frame and a script id but no timeline turns on
                        // state handling and every transform flag at once, whatever transforms its
                        // states actually use.
                        if (!Sprite.UseTimeline && Sprite.StateFrame != null && !string.IsNullOrEmpty(Sprite.ScriptId))
                        {
                            HasState = true;
                            HasFlipH = true;
                            HasFlipV = true;
                            HasRotate = true;
                            HasSkew = true;
                            HasOpacity = true;
                        }

                        // Exactly one branch runs per sprite, chosen mainly by the library item's
                        // Type; shapes are matched by class instead.
                        if (LibraryItem.Type == LibraryItemTypes.Image)
                        {
                            AddImageEI(SceneHolder, Sprite, Sprite.ItemName, ImageDetails, false, true);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.ImageViewer)
                        {
                            HasImageViewer = true;
                            ImageViewer IV = (ImageViewer)LibraryItem;
                            // Viewer images pass false as the last AddImageEI argument, while
                            // sequence images below pass true.
                            for (int IVI = 0; IVI < IV.ImageList.Count; IVI++)
                            {
                                AddImageEI(SceneHolder, Sprite, IV.ImageList[IVI].Name, ImageDetails, false, false);
                            }
                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.ImageSequence)
                        {
                            HasImageSequence = true;
                            ImageSequence IV = (ImageSequence)LibraryItem;
                            for (int IVI = 0; IVI < IV.ImageList.Count; IVI++)
                            {
                                AddImageEI(SceneHolder, Sprite, IV.ImageList[IVI].Name, ImageDetails, false, true);
                            }
                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.ImageGrid)
                        {
                            HasImageGrid = true;
                            ImageGrid IV = (ImageGrid)LibraryItem;
                            for (int IVI = 0; IVI < IV.ImageList.Count; IVI++)
                            {
                                // Grid images go through AddGridImage with the grid's cell width
                                // and height instead of AddImageEI.
                                AddGridImage(SceneHolder, Sprite, IV.ImageList[IVI].Name, ImageDetails, IV.ImageWidth,
                                             IV.ImageHeight);
                            }
                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Timeline)
                        {
                            Timeline Timeline = (Timeline)LibraryItem;

                            // A timeline with no scenes is still recorded as used, so it is
                            // neither flagged nor checked again in this call.
                            if (!UsedTimelines.ContainsKey(Timeline))
                            {
                                UsedTimelines.Add(Timeline, true);

                                if (Timeline.TimelineData.SceneCount > 0)
                                {
                                    HasTimeline = true;

                                    AddSpriteEI(Sprite);

                                    // The recursive call shares every collection, so images, fonts
                                    // and sounds from nested timelines merge into the caller's.
                                    // Its own sound loop runs before this call's loop does.
                                    SaveMedia(Timeline.TimelineData, ImageFolder, ImageQuality, ImageDetails, GoogleFonts,
                                              ScriptsUsed, SoundsUsed, RepeatButtons, AudioCompression, Files, App);
                                }
                            }
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Button ||
                            LibraryItem.Type == LibraryItemTypes.ToggleButton)
                        {
                            if (LibraryItem.Type == LibraryItemTypes.ToggleButton)
                            {
                                HasToggle = true;
                            }

                            HasButton = true;

                            BTN = (Button)LibraryItem;

                            // The default case registers the sprite's own library item. An Image
                            // fill registers the normal image, the over image when mouse-over is
                            // on, and always the press image. An HTML fill registers no image.
                            switch (BTN.FillType)
                            {
                                default:
                                    AddImageEI(SceneHolder, Sprite, Sprite.ItemName, ImageDetails, false, true);
                                    break;
                                case ButtonFillTypes.Image:
                                    AddImageEI(SceneHolder, Sprite, BTN.Image, ImageDetails, false, true);

                                    if (BTN.UseMouseOver)
                                    {
                                        AddImageEI(SceneHolder, Sprite, BTN.OverImage, ImageDetails, false, true);
                                    }
                                    AddImageEI(SceneHolder, Sprite, BTN.PressImage, ImageDetails, false, true);

                                    break;
                                case ButtonFillTypes.HTML:
                                    break;
                            }
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.InputCheckbox ||
                                 LibraryItem.Type == LibraryItemTypes.InputOption)
                        {
                            HasCheckbox = true;
                            HasKeys = true;
                            // Checkboxes and option inputs share this branch and are both read as
                            // InputCheckbox.
                            CHK = (InputCheckbox)LibraryItem;

                            // A checkbox drawn in native style needs no exported image.
                            if (!CHK.UseNativeStyle)
                            {
                                AddImageEI(SceneHolder, Sprite, Sprite.ItemName, ImageDetails, false, true);
                            }
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Link)
                        {
                            HasText = true;

                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Text)
                        {
                            Text TXT = (Text)LibraryItem;

                            // Each Google font name is stored once, however many text items use
                            // it.
                            if (TXT.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(TXT.Font.GoogleFont))
                            {
                                GoogleFonts.Add(TXT.Font.GoogleFont, true);
                            }

                            // Text converted to an image is registered as an image instead of a
                            // text sprite, so HasText stays unchanged in that case.
                            if (TXT.ConvertToImage)
                            {
                                AddImageEI(SceneHolder, Sprite, Sprite.ItemName, ImageDetails, false, true);
                            }
                            else
                            {
                                HasText = true;

                                AddSpriteEI(Sprite);
                            }
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.TextBox)
                        {
                            TextBox TXT = (TextBox)LibraryItem;

                            if (TXT.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(TXT.Font.GoogleFont))
                            {
                                GoogleFonts.Add(TXT.Font.GoogleFont, true);
                            }

                            HasText = true;

                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.InputText ||
                                 LibraryItem.Type == LibraryItemTypes.InputMultilineText ||
                                 LibraryItem.Type == LibraryItemTypes.InputPassword)
                        {
                            HasText = true;
                            HasKeys = true;

                            InputText TXT = (InputText)LibraryItem;

                            if (TXT.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(TXT.Font.GoogleFont))
                            {
                                GoogleFonts.Add(TXT.Font.GoogleFont, true);
                            }

                            // The placeholder feature is needed only when the field starts empty
                            // and has placeholder text.
                            if (string.IsNullOrEmpty(TXT.GetContent()) && !string.IsNullOrEmpty(TXT.PlaceHolder))
                            {
                                HasPlaceHolder = true;
                            }

                            if (TXT.UseFocus || TXT.UseMouseOver)
                            {
                                HasFocus = true;
                                HasOuterBorder = true;
                            }

                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.InputSelect)
                        {
                            HasText = true;
                            HasKeys = true;

                            InputSelect TXT = (InputSelect)LibraryItem;

                            if (TXT.Font.FontType == FontTypes.GoogleFont && !GoogleFonts.ContainsKey(TXT.Font.GoogleFont))
                            {
                                GoogleFonts.Add(TXT.Font.GoogleFont, true);
                            }

                            if (TXT.UseFocus || TXT.UseMouseOver)
                            {
                                HasFocus = true;
                                HasOuterBorder = true;
                            }

                            AddSpriteEI(Sprite);
                        }
                        else if (LibraryItem is Shape || LibraryItem is Shapes)
                        {
                            HasSVG = true;
                            // Shapes reuse an existing ImageDetails entry for the item name or
                            // create one, then fill it through the AddImageEI overload that takes
                            // the details object.
                            if (ImageDetails.ContainsKey(Sprite.ItemName))
                            {
                                Details = ImageDetails[Sprite.ItemName];
                            }
                            else
                            {
                                Details = new ExporterImageDetails();
                                ImageDetails.Add(Sprite.ItemName, Details);
                            }
                            AddImageEI(SceneHolder, Details, Sprite);
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.YouTube)
                        {
                            HasYouTube = true;
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Video)
                        {
                            HasVideo = true;

                            Video VID = (Video)LibraryItem;

                            // The preview must be named and present in the library; when it is,
                            // the video sprite's own item name is what gets registered as an
                            // image.
                            if (!string.IsNullOrEmpty(VID.PreviewImage) && SceneHolder.Library.Contains(VID.PreviewImage))
                            {
                                AddImageEI(SceneHolder, Sprite, Sprite.ItemName, ImageDetails, false, true);
                            }
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Vimeo)
                        {
                            HasVimeo = true;
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Page)
                        {
                            HasPage = true;
                        }
                        else if (LibraryItem.Type == LibraryItemTypes.Sound ||
                                 LibraryItem.Type == LibraryItemTypes.SoundLink)
                        {
                            // The ChangeName check decides whether sounds count as movie-level or
                            // timeline-level sounds.
                            if (SceneHolder.ChangeName == ISceneNames.Movie)
                            {
                                HasMovieTimelineSounds = true;
                            }
                            else
                            {
                                HasTimelineSounds = true;
                            }
                            // The first sprite using a sound records it. A linked sound stores its
                            // MP3 URL, and an embedded one stores null so the loop below writes
                            // out its bytes.
                            if (!SoundsUsed.ContainsKey(Sprite.ItemName))
                            {
                                if (((SoundItem)LibraryItem).IsLink)
                                {
                                    SoundsUsed.Add(Sprite.ItemName, ((SoundItem)LibraryItem).MP3Url);
                                }
                                else
                                {
                                    SoundsUsed.Add(Sprite.ItemName, null);
                                }
                            }
                        }
                        else
                        {
                            AddSpriteEI(Sprite);
                        }
                    }
                }
            }

            // SoundsUsed can hold names gathered from other holders, so only names found in this
            // holder's library are handled. Linked sounds are passed over because only the Sound
            // type is written.
            foreach (KeyValuePair<string, string> Item in SoundsUsed)
            {
                if (SceneHolder.Library.Contains(Item.Key))
                {
                    LibraryItem = (ILibraryItem)SceneHolder.Library.Items[Item.Key];
                    if (LibraryItem.Type == LibraryItemTypes.Sound)
                    {
                        // With ImageFolder "out/img/" and key "Click", the bytes go to
                        // "out/img/Sound_ClickTemp.mp3", are compressed to
                        // "out/img/Sound_Click.mp3", and "Sound_Click.mp3" is added to Files.
                        byte[] data = (byte[])((SoundItem)LibraryItem).Value;
                        string tempFile = ImageFolder + "Sound_" + Item.Key + "Temp.mp3";
                        // A failed write is swallowed, and the compression step below is still
                        // attempted.
                        try
                        {
                            ZalneMex.Tools.SaveBytes(tempFile, data);
                        }
                        catch
                        {}
                        try
                        {
                            string sampleName = ImageFolder + "Sound_" + Item.Key + ".mp3";
                            // The file name is added to Files only if compression and the
                            // temporary file deletion both succeed. Any exception leaves the name
                            // out, and the temporary file may remain.
                            Lame.CompressMP3(tempFile, sampleName, AudioCompression);
                            File.Delete(tempFile);
                            Files.Add("Sound_" + Item.Key + ".mp3");
                        }
                        catch
                        {}
                    }
                }
            }
        }

        #endregion
    }
}
