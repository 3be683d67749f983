/*
 * Writes each image-like library asset that the HTML export needs, either as files in the image
 * folder or as base64 JavaScript text collected into EmbeddedImages. Each ImageDetails entry is
 * resolved to a library item and dispatched on its type. Bitmaps are rescaled and saved as JPEG or
 * another format, while text, video, buttons, checkboxes, shapes and drawings are rendered through
 * PNGRender. Output file names go into Files. Buttons and checkboxes with matching looks are
 * rendered once, and later duplicates are recorded in RepeatButtons or RepeatCheckboxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ZalneMex;
using DalraNia.Animation;
using DalraNia.Controls;
using ZalneMex.Render;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        #region Media File Routines
        /// <summary>
        /// ImageFolder is joined to file names by plain concatenation, so it must already end with
        /// a path separator. Files, RepeatButtons, RepeatCheckboxes and the ExporterImageDetails
        /// values are changed in place. The repeat maps are filled with Add, so a key already
        /// present in either of them throws.
        /// </summary>
        private static void SaveMediaFiles(ISceneHolder SceneHolder, string ImageFolder, int ImageQuality, Dictionary<string, ExporterImageDetails> ImageDetails, Dictionary<string, bool> GoogleFonts, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> SoundsUsed, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, string AudioCompression, List<string> Files, WebAppExport App, ref string EmbeddedImages)
        {
            // The player resource is written once whenever the export has video or at least one
            // sound, independent of the images handled below.
            if (HasVideo || SoundsUsed.Count > 0) ZalneMex.Tools.SaveResourceContent("AudioVideo.FlashVideo.swf", ImageFolder + "AV.swf");

            // Holds the first button rendered for each distinct look, keyed by its ImageDetails
            // key, so later identical buttons can point at its images instead of being rendered
            // again.
            Dictionary<string, Button> ButtonGeneration = new Dictionary<string, Button>();
            // Same role as ButtonGeneration, for checkboxes and option inputs.
            Dictionary<string, InputCheckbox> CheckboxGeneration = new Dictionary<string, InputCheckbox>();

            ILibraryItem libraryItem;
            Button button = null;
            InputCheckbox checkbox = null;

            // Turns the percentage into a factor, e.g. 80 gives 0.8. The factor caps bitmap sizes
            // below and is passed to every PNGRender call.
            float quality = ((float)ImageQuality / 100f);
            StringBuilder sbImages = new StringBuilder();
            string newext=null;

            foreach (KeyValuePair<string, ExporterImageDetails> el in ImageDetails)
            {
                // A "_Thumb" key with no library item of its own falls back to the item named
                // without the suffix. Replace strips every occurrence of "_Thumb", not only the
                // trailing one.
                if (!SceneHolder.Library.Items.ContainsKey(el.Key) && el.Key.EndsWith("_Thumb")) libraryItem = SceneHolder.Library.Items[el.Key.Replace("_Thumb","")];
                else libraryItem = SceneHolder.Library.Items[el.Key];
		
                if (libraryItem.Type == LibraryItemTypes.Image)
                {
                    RenderImage img = (RenderImage)libraryItem.Value;

                    // Background images keep scale 1 and are exported at full size. Other bitmaps
                    // are shrunk to fit the pixel budget 100 * quality * MaxZoom.
                    float scale = 1;
                    if (el.Value.ImageExport == ImageExport.ImageExportJPEG)
                    {
                        if (!el.Value.BackgroundImage)
                        {
                            // Example: quality 0.8 and MaxZoom 5 give a budget of 400. An 800x600
                            // image gets scale 0.5, and the height check then sees 300, which
                            // fits, so 0.5 stays and the result is 400x300.
                            if (img.Width > 100 * quality * el.Value.MaxZoom) scale = (float)(100 * quality * el.Value.MaxZoom) / img.Width;
                            if (img.Height * scale > 100 * quality * el.Value.MaxZoom) scale = (float)(100 * quality * el.Value.MaxZoom) / img.Height;
                        }
                        Size newSize = new Size();

                        // Ceiling keeps fractional sizes from rounding down, e.g. 333.2 becomes
                        // 334.
                        newSize = new Size((int)Math.Ceiling((double)(img.Width * scale)), (int)Math.Ceiling((double)(img.Height * scale)));

                        // With MaxZoom 0 the budget is zero, so scale would be 0 and the size 0x0.
                        // A 1x1 placeholder image is written instead.
                        if (el.Value.MaxZoom == 0)
                        {
                            RenderImage tmp = new RenderImage(1, 1);
                            {
                                // Embedded data is written as JavaScript rather than a file, and
                                // Preload is cleared because nothing has to be fetched.
                                if (App.AllowEmbeddedImages)
                                {
                                    el.Value.Preload = false;
                                    if (el.Value.Loader)
                                    {
                                        // With Loader set, the data is declared as its own
                                        // variable, and B receives a statement that refers to that
                                        // variable. Without Loader, the data is put inline in the
                                        // text added to B.
                                        sbImages.Append("var " + GetBase64Filename(el.Key) + "=\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Jpeg(tmp, el.Value.ImageQuality / 100f)) + "\";" + E));
                                        sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"\"+" + (Base64ToString(GetBase64Filename(el.Key)) + "+\"\\\";" + ER + "\";" + E));
                                    }
                                    else sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Jpeg(tmp, el.Value.ImageQuality / 100f)) + "\\\";" + ER + "\";" + E));
                                }
                                else tmp.Save(ImageFolder + GetImageFilename(el.Key, el.Value.ImageExport), ImageFormat.Jpeg);
                                // The placeholder is disposed on both the embedded and the file
                                // path.
                                tmp.Dispose();
                            }
                        }
                        else
                        {
                            // The source bitmap is drawn stretched onto a new image of the
                            // computed size.
                            RenderImage tmp = new RenderImage(newSize.Width, newSize.Height);
                            RenderGraphics g = RenderGraphics.FromImage(tmp);
                            g.VerySmooth();
                            g.DrawImage(img, 0, 0, tmp.Width, tmp.Height);
                            g.Dispose();

                            if (App.AllowEmbeddedImages)
                            {
                                el.Value.Preload = false;
                                if (el.Value.Loader)
                                {
                                    sbImages.Append("var " + GetBase64Filename(el.Key) + "=\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Jpeg(tmp, el.Value.ImageQuality / 100f)) + "\";" + E));
                                    sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"\"+" + (Base64ToString(GetBase64Filename(el.Key)) + "+\"\\\";" + ER + "\";" + E));
                                }
                                else sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Jpeg(tmp, el.Value.ImageQuality / 100f)) + "\\\";" + ER + "\";" + E));
                            }
                            else
                            {
                                // JPEG has no alpha channel, so the scaled image is drawn over the
                                // scene's background colour before saving. Without this,
                                // transparent areas would not match the page.
                                RenderImage bk = new RenderImage(tmp.Width, tmp.Height);
                                RenderGraphics gb = RenderGraphics.FromImage(bk);
                                ISceneHolder parent = SceneHolder;
                                // When ChangeName is nonzero the holder is treated as a
                                // TimelineData, and the background colour is taken from its Parent
                                // instead.
                                if (parent.ChangeName != 0) parent = ((TimelineData)parent).Parent;
                                gb.Clear(parent.BackColor);
                                gb.DrawImage(tmp, 0, 0, tmp.Width, tmp.Height);
                                gb.Dispose();

                                // Uses the entry's own ImageQuality, not the method's ImageQuality
                                // parameter.
                                Controls.ImageCompress.SaveJpeg(bk, ImageFolder + GetImageFilename(el.Key, el.Value.ImageExport), el.Value.ImageQuality / 100f);
                                bk.Dispose();
                            }
                            tmp.Dispose();
                        }
                        // The file name is listed even when the image was embedded and no file was
                        // written.
                        Files.Add(GetImageFilename(el.Key, el.Value.ImageExport));
                    }
                    else
                    {
                        // Non-JPEG formats use the same size budget as the JPEG branch above.
                        if (!el.Value.BackgroundImage)
                        {
                            if (img.Width > 100 * quality * el.Value.MaxZoom) scale = (float)(100 * quality * el.Value.MaxZoom) / img.Width;
                            if (img.Height * scale > 100 * quality * el.Value.MaxZoom) scale = (float)(100 * quality * el.Value.MaxZoom) / img.Height;
                        }

                        Size newSize = new Size();
                        newSize = new Size((int)Math.Ceiling((double)(img.Width * scale)), (int)Math.Ceiling((double)(img.Height * scale)));
                        
                        // Same 1x1 placeholder rule as for JPEG, saved as PNG when not embedded.
                        if (el.Value.MaxZoom == 0)
                        {
                            RenderImage tmp = new RenderImage(1, 1);
                            {
                                if (App.AllowEmbeddedImages)
                                {
                                    el.Value.Preload = false;
                                    if (el.Value.Loader)
                                    {
                                        sbImages.Append("var " + GetBase64Filename(el.Key) + "=\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Image(tmp, el.Value.ImageExport)) + "\";" + E));
                                        sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"\"+" + (Base64ToString(GetBase64Filename(el.Key)) + "+\"\\\";" + ER + "\";" + E));
                                    }
                                    else sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Image(tmp, el.Value.ImageExport)) + "\\\";" + ER + "\";" + E));
                                }
                                else tmp.Save(ImageFolder + GetImageFilename(el.Key, el.Value.ImageExport), ImageFormat.Png);
                                tmp.Dispose();
                            }
                            
                        }
                        else
                        {
                            RenderImage tmp = new RenderImage(newSize.Width, newSize.Height);
                            RenderGraphics g = RenderGraphics.FromImage(tmp);
                            g.VerySmooth();
                            g.DrawImage(img, 0, 0, tmp.Width, tmp.Height);
                            g.Dispose();
                            
                            if (App.AllowEmbeddedImages)
                            {
                                el.Value.Preload = false;
                                if (el.Value.Loader)
                                {
                                    sbImages.Append("var " + GetBase64Filename(el.Key) + "=\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Image(tmp, el.Value.ImageExport)) + "\";" + E));
                                    sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"\"+" + (Base64ToString(GetBase64Filename(el.Key)) + "+\"\\\";" + ER + "\";" + E));
                                }
                                else sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + (Base64ToString(Controls.ImageCompress.SaveBase64Image(tmp, el.Value.ImageExport)) + "\\\";" + ER + "\";" + E));
                            }
                            else
                            {
                                // SaveRenderImage returns the extension it actually used. Any
                                // result other than "png" is recorded in MyChangeExtension against
                                // the key. Because Add is used, a key recorded twice would throw.
                                newext = Controls.ImageCompress.SaveRenderImage(tmp, ImageFolder + GetImageFilename(el.Key, el.Value.ImageExport), el.Value.ImageExport, true);
                                if (newext != "png") MyChangeExtension.Add(el.Key, newext);
                            }
                            tmp.Dispose();
                        }
                        // Files still gets the name from GetImageFilename, even when the extension
                        // changed.
                        Files.Add(GetImageFilename(el.Key, el.Value.ImageExport));

                    }
                }
                else if (libraryItem.Type == LibraryItemTypes.Text)
                {
                    // PNGRender writes the text image itself and returns a string that is used as
                    // the embedded data. The listed file name is prefixed with the item type.
                    string txtstr = PNGRender.Text(SceneHolder, (Text)libraryItem, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, quality, ImageFolder, App);
                    if (App.AllowEmbeddedImages)
                    {
                        el.Value.Preload = false;
                        sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(txtstr) + "\\\";" + ER + "\";" + E);
                    }
                    Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                }
                else if (libraryItem.Type == LibraryItemTypes.Video)
                {
                    // Video is rendered twice. This first call, with false as the last argument,
                    // produces the main image. The second call, with true, produces the variant
                    // stored under the key plus "_Play".
                    string videostr = PNGRender.Video(SceneHolder, (Video)libraryItem, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, quality, ImageFolder, App, false);
                    // Preload is cleared for video whether or not embedding is allowed.
                    el.Value.Preload = false;
                    if (App.AllowEmbeddedImages)
                    {
                        sbImages.Append("B+=\"var " + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(videostr) + "\\\";" + ER + "\";" + E);
                    }
                    Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));

                    string playstr = PNGRender.Video(SceneHolder, (Video)libraryItem, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, quality, ImageFolder, App, true);
                    el.Value.Preload = false;
                    if (App.AllowEmbeddedImages)
                    {
                        sbImages.Append("B+=\"var " + GetBase64Filename(el.Key + "_Play") + "=\\\"" + Base64ToString(playstr) + "\\\";" + ER + "\";" + E);
                    }
                    Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key + "_Play", ImageExport.ImageExportPNG32));
                }
                else if (libraryItem.Type == LibraryItemTypes.Button || libraryItem.Type == LibraryItemTypes.ToggleButton)
                {
                    // The same Button type covers both plain and toggle buttons.
                    button = (Button)libraryItem;

                    string foundKey = null;
                    foreach (KeyValuePair<string, Button> kv in ButtonGeneration)
                    {
                        // The nested ifs require content, normal style, over style and press style
                        // all to match. The first stored button that matches wins.
                        if (kv.Value.Content == button.Content)
                        if (kv.Value.MatchesStyle(button))
                        if (kv.Value.MatchesOverStyle(button))
                        if (kv.Value.MatchesPressStyle(button))
                        {
                            foundKey = kv.Key;
                            break;
                        }
                    }
                    
               
                    // A new look is rendered and remembered. A repeated look only maps this key to
                    // the first key, in RepeatButtons.
                    if (foundKey == null)
                    {
                        ButtonGeneration.Add(el.Key, button);
                        List<string> files = PNGRender.Button(SceneHolder, button, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, el.Value.AveRatio, quality, ImageFolder, App);

                        if (App.AllowEmbeddedImages)
                        {
                            el.Value.Preload = false;
                            // PNGRender.Button returns the images in a fixed order: index 0 is
                            // normal, 1 is pressed and 2 is mouse-over. Each is embedded only if
                            // the list is long enough.
                            if (files.Count > 0) sbImages.Append("B+=\"var Button_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[0]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 1) sbImages.Append("B+=\"var ButtonPress_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[1]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 2) sbImages.Append("B+=\"var ButtonOver_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[2]) + "\\\";" + ER + "\";" + E);
                        }
                        // The normal and pressed file names are always listed. The over name is
                        // listed only when UseMouseOver is set.
                        Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                        if (button.UseMouseOver) Files.Add(libraryItem.Type + "Over_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                        Files.Add(libraryItem.Type + "Press_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                    }
                    else RepeatButtons.Add(el.Key, foundKey);
                }
                else if (libraryItem.Type == LibraryItemTypes.InputCheckbox || libraryItem.Type == LibraryItemTypes.InputOption)
                {
                    // Checkbox and option inputs share the InputCheckbox type.
                    checkbox = (InputCheckbox)libraryItem;

                    string foundKey = null;
                    foreach (KeyValuePair<string, InputCheckbox> kv in CheckboxGeneration)
                    {
                        // Unlike buttons, content is not compared. Only the normal, over and focus
                        // styles decide whether a checkbox reuses an earlier one.
                        if (kv.Value.MatchesStyle(checkbox))
                        if (kv.Value.MatchesOverStyle(checkbox))
                        if (kv.Value.MatchesFocusStyle(checkbox))
                        {
                            foundKey = kv.Key;
                            break;
                        }
                    }

                    if (foundKey == null)
                    {
                        CheckboxGeneration.Add(el.Key, checkbox);
                        List<string> files = PNGRender.Checkbox(SceneHolder, checkbox, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, el.Value.AveRatio, quality, ImageFolder, App);
                        if (App.AllowEmbeddedImages)
                        {
                            el.Value.Preload = false;
                            // The order of PNGRender.Checkbox results is: 0 normal, 1 focus, 2
                            // over, 3 checked, 4 focus checked, 5 over checked. Focus and over
                            // variants are embedded only when UseFocus or UseMouseOver is set.
                            if (files.Count > 0) sbImages.Append("B+=\"var Checkbox_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[0]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 1 && checkbox.UseFocus) sbImages.Append("B+=\"var CheckboxFocus_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[1]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 2 && checkbox.UseMouseOver) sbImages.Append("B+=\"var CheckboxOver_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[2]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 3) sbImages.Append("B+=\"var CheckboxChecked_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[3]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 4 && checkbox.UseFocus) sbImages.Append("B+=\"var CheckboxFocusChecked_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[4]) + "\\\";" + ER + "\";" + E);
                            if (files.Count > 5 && checkbox.UseMouseOver) sbImages.Append("B+=\"var CheckboxOverChecked_" + GetBase64Filename(el.Key) + "=\\\"" + Base64ToString(files[5]) + "\\\";" + ER + "\";" + E);
                        }
                        // Only the unchecked normal, over and focus names are added to Files. Over
                        // and focus are added only when enabled.
                        Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                        if (checkbox.UseMouseOver) Files.Add(libraryItem.Type + "Over_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                        if (checkbox.UseFocus) Files.Add(libraryItem.Type + "Focus_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                    }
                    else RepeatCheckboxes.Add(el.Key, foundKey);
                }
                else if (libraryItem is Shape)
                {
                    // Shape is tested by runtime type, not by its Type value. Shapes are written
                    // only as files, and no embedded entry is produced for them.
                    PNGRender.Shape(SceneHolder, (Shape)libraryItem, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, el.Value.AveRatio, quality, ImageFolder);
                    Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                }
                else if (libraryItem.Type == LibraryItemTypes.Drawing)
                {
                    // Drawings, like shapes, are only written as files, with the type-prefixed PNG
                    // name.
                    PNGRender.Drawing(SceneHolder, (Drawing)libraryItem, el.Key, el.Value.MaxZoomX, el.Value.MaxZoomY, el.Value.MaxZoom, el.Value.AveRatio, quality, ImageFolder);
                    Files.Add(libraryItem.Type + "_" + GetImageFilename(el.Key, ImageExport.ImageExportPNG32));
                }
            }

            // The caller receives the collected JavaScript, which is an empty string when nothing
            // was embedded.
            EmbeddedImages = sbImages.ToString();
        }
        #endregion
    }
}
