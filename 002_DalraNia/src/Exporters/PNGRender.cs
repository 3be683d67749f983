/*
 * Rasterises scene items (shapes, vector drawings, text, video previews, buttons and checkboxes)
 * onto bitmaps with RenderGraphics. Each bitmap is then either written to ImageFolder as a PNG
 * named from the item kind and item name, or returned as a base64 string when the WebAppExport
 * allows embedded images. The export methods (Shape, Drawing, Text, Video, Button, Checkbox) turn
 * zoom factors, Quality and the scene size into a pixel size and fall back to a 1x1 placeholder
 * for zero zoom or an empty size. Otherwise Shape draws the item inline and the others call a
 * builder, which creates the bitmap and canvas, draws, disposes the canvas and returns the bitmap
 * for the caller to save and dispose. The three button builders share one set of helpers for face
 * layout, shadow, overlay, border and label, and every shadow is painted with the one static
 * ShadowBrush.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Animation;
using DalraNia.VectorDrawing;
using DalraNia.Controls;

namespace DalraNia.Exporters
{
    internal class PNGRender
    {
        /// <summary>
        /// Semi-transparent black (alpha 100 of 255) shared by every text, button, icon and symbol
        /// shadow and by the pressed-button indent. Being static, the same instance is passed to
        /// every fill that needs a shadow, and none of the methods in this class dispose it.
        /// </summary>
        static RenderBrush ShadowBrush = new RenderBrush(Color.FromArgb(100, RenderColors.Black));

        /// <summary>
        /// Builds an output file name from an item name: everything from the last dot on is
        /// replaced by ".png", and double quotes are removed from the part that is kept. Example:
        /// "logo.v2.gif" has its last dot at index 7 and becomes "logo.v2.png". "Title" has no dot
        /// and becomes "Title.png". The kind prefix, such as "Button_", and the folder are added by
        /// the callers.
        /// </summary>
        private static string GetPngFilename(string Filename)
        {
            int i = Filename.LastIndexOf('.');
            // LastIndexOf returns -1 when there is no dot, so the whole name is kept. A dot at
            // index 0, as in ".hidden", leaves only ".png". A null name throws at the LastIndexOf
            // call.
            if (i==-1)
                return Filename.Replace("\"", "") + ".png";

            return Filename.Substring(0, i).Replace("\"", "") + ".png";
        }

        /// <summary>
        /// Exports one shape as a PNG named from its Type and the item name. It derives a pixel
        /// size from the zooms, Quality and the scene size, lays out the shape outline inset by the
        /// border width, and fills the outline when the shape is closed. It then strokes the border
        /// on top and hands the bitmap to ImageCompress.SaveRenderImage. The drawing steps match
        /// ShapeImage, but here Quality scales the border and AveRatio is passed through to
        /// GetPath.
        /// </summary>
        public static void Shape(ISceneHolder MyMovie, Shape Item, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, float Quality, string ImageFolder)
        {
            RenderImage NewImage;

            // SizeRatio lowers the resolution when the item, at 100 pixels per zoom unit, would be
            // wider or taller than the scene. Example: scene 800x600 with MaxZoomX 10 and MaxZoomY
            // 3. The width test gives 800 / 1000 = 0.8, and since 300 is not above 600, 0.8 stays.
            double SizeRatio = 1.0;
            if (MaxZoomX * 100 > MyMovie.Width)
            {
                SizeRatio = MyMovie.Width / (MaxZoomX * 100);
            }
            // When both tests fire, the height ratio assigned here is the one that is kept.
            // Example: scene 800x600 with MaxZoomX 10 and MaxZoomY 8. The width test sets 0.8,
            // then 800 > 600 sets 600 / 800 = 0.75.
            if (MaxZoomY * 100 > MyMovie.Height)
            {
                SizeRatio = MyMovie.Height / (MaxZoomY * 100);
            }
            // Each side is Quality × SizeRatio × 100 × zoom, rounded up. Continuing the first
            // example with Quality 1: the width is ceil(0.8 × 1000) = 800 and the height is
            // ceil(0.8 × 300) = 240.
            Size DSize = new Size((int)Math.Ceiling(Quality * SizeRatio * 100 * MaxZoomX), (int)Math.Ceiling(Quality * SizeRatio * 100 * MaxZoomY));
            // A zoom or Quality of zero or below leaves a side under one pixel. In that case
            // nothing is drawn, and a 1x1 image is saved under the name a full render would use.
            // It goes through the plain Save call with the PNG format rather than through
            // ImageCompress.
            if (DSize.Width < 1 || DSize.Height < 1)
            {
                NewImage = new RenderImage(1, 1);
                NewImage.Save(ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName), ImageFormat.Png);
                NewImage.Dispose();
                return;
            }
            Shape MShape = Item;

            // Border width in output pixels: the shape's BorderWidth scaled by Quality. It is zero
            // when BorderType is None, which lets the outline span the whole bitmap.
            float BW = 0;

            if (MShape.BorderType != BorderTypes.None)
            {
                BW = Quality * MShape.BorderWidth;
            }

            // The outline is laid out in a rectangle inset by BW on every side, leaving room for
            // the border that DrawPathBorder strokes later with the same width. Example: a 200x100
            // bitmap with BW 4 gives the rectangle (4, 4, 192, 92).
            RenderPath Path = MShape.GetPath(new Rectangle(Tools.RoundDouble(BW), Tools.RoundDouble(BW), Tools.RoundDouble(DSize.Width - BW - BW), Tools.RoundDouble(DSize.Height - BW - BW)), AveRatio);
            NewImage = new RenderImage(DSize.Width, DSize.Height);
            RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);

            Canvas.VerySmooth();

            // Only closed shapes are filled. An open shape with a fill type set still gets just
            // its border.
            if (MShape.FillType != FillTypes.None && Item.IsClosed)
            {
                RenderBrush NewBrush = null;

                if (MShape.FillType == FillTypes.Solid)
                {
                    NewBrush = new RenderBrush(MShape.Color);
                }
                else if (MShape.FillType == FillTypes.RadialGradient)
                {
                    // The radial fill runs from Color to GradientColor around GradientCenterX and
                    // GradientCenterY. Its brush rectangle is one pixel larger than the bitmap in
                    // both directions, as is the linear gradient rectangle below.
                    NewBrush = Art.CreateRadialGradient(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, MShape.GradientCenterX.Value, MShape.GradientCenterY.Value);
                }
                else
                {
                    // Every fill type other than None, Solid and RadialGradient takes this linear
                    // gradient between the two colours, at GradientAngle plus 90 degrees.
                    NewBrush = new RenderBrush(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, 90 + (float)Item.GradientAngle);
                }
                Canvas.FillPath(NewBrush, Path);
                NewBrush.Dispose();
            }

            // The border is stroked after the fill so that it lies over the fill's edge. With
            // BorderType None, DrawPathBorder draws nothing.
            PNGRender.DrawPathBorder(Canvas, Path, MShape.BorderType, MShape.BorderColor, BW);

            // The canvas is disposed before the bitmap is handed to the saver, and the bitmap is
            // disposed right after saving, so this call returns nothing and keeps no image.
            Canvas.Dispose();
            ImageCompress.SaveRenderImage(NewImage, ImageFolder + MShape.Type.ToString() + "_" + GetPngFilename(ItemName));
            NewImage.Dispose();
        }

        /// <summary>
        /// Renders a shape into a square bitmap with side ceil(100 × Scale) and returns it for the
        /// caller to dispose; nothing is saved. The border width scales by Scale, and GetPath
        /// receives an aspect ratio of 1.0. Example: Scale 0.5 gives a 50x50 bitmap. A BorderWidth
        /// of 4 then becomes a 2-pixel border, with the outline laid out in (2, 2, 46, 46).
        /// </summary>
        public static RenderImage ShapeImage(Shape Item, float Scale)
        {
            RenderImage NewImage;

            // Both sides come from Scale alone, so the result is square whatever the shape's own
            // proportions.
            Size DSize = new Size((int)Math.Ceiling(100 * Scale), (int)Math.Ceiling(100 * Scale));

            Shape MShape = Item;

            float BW = 0;

            if (MShape.BorderType != BorderTypes.None)
            {
                BW = MShape.BorderWidth * Scale;
            }

            RenderPath Path = MShape.GetPath(new Rectangle(Tools.RoundDouble(BW), Tools.RoundDouble(BW), Tools.RoundDouble(DSize.Width - BW - BW), Tools.RoundDouble(DSize.Height - BW - BW)), 1.0);
            NewImage = new RenderImage(DSize.Width, DSize.Height);
            RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);

            Canvas.VerySmooth();

            if (MShape.FillType != FillTypes.None && Item.IsClosed)
            {
                RenderBrush NewBrush = null;

                if (MShape.FillType == FillTypes.Solid)
                {
                    NewBrush = new RenderBrush(MShape.Color);
                }
                else if (MShape.FillType == FillTypes.RadialGradient)
                {
                    NewBrush = Art.CreateRadialGradient(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, MShape.GradientCenterX.Value, MShape.GradientCenterY.Value);
                }
                else
                {
                    NewBrush = new RenderBrush(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, 90 + (float)Item.GradientAngle);
                }
                Canvas.FillPath(NewBrush, Path);
                NewBrush.Dispose();
            }

            PNGRender.DrawPathBorder(Canvas, Path, MShape.BorderType, MShape.BorderColor, BW);

            Canvas.Dispose();

            return NewImage;
        }


        /// <summary>
        /// Renders a shape into a Width x Height bitmap and returns it undisposed, without saving.
        /// The border is scaled by the shorter side divided by 100. Example: 300x150 with
        /// BorderWidth 4 gives 4 × 1.5 = 6 pixels and an outline rectangle of (6, 6, 288, 138).
        /// </summary>
        public static RenderImage ShapeImage(Shape Item, int Width , int Height)
        {
            RenderImage NewImage;

            Size DSize =new Size(Width,Height);

            Shape MShape = Item;

            float BW = 0;

            if (MShape.BorderType != BorderTypes.None)
            {
                // Dividing by 100f keeps the fraction of the scale. A 250x125 bitmap scales the
                // border by 1.25, so BorderWidth 4 becomes 5 pixels.
                BW = MShape.BorderWidth * (Math.Min(Width,Height) / 100f);
            }

            RenderPath Path = MShape.GetPath(new Rectangle(Tools.RoundDouble(BW), Tools.RoundDouble(BW), Tools.RoundDouble(DSize.Width - BW - BW), Tools.RoundDouble(DSize.Height - BW - BW)), 1.0);
            NewImage = new RenderImage(DSize.Width, DSize.Height);
            RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);

            Canvas.VerySmooth();

            if (MShape.FillType != FillTypes.None && Item.IsClosed)
            {
                RenderBrush NewBrush = null;

                if (MShape.FillType == FillTypes.Solid)
                {
                    NewBrush = new RenderBrush(MShape.Color);
                }
                else if (MShape.FillType == FillTypes.RadialGradient)
                {
                    NewBrush = Art.CreateRadialGradient(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, MShape.GradientCenterX.Value, MShape.GradientCenterY.Value);
                }
                else
                {
                    NewBrush = new RenderBrush(new Rectangle(0, 0, DSize.Width + 1, DSize.Height + 1), MShape.Color, MShape.GradientColor, 90 + (float)Item.GradientAngle);
                }
                Canvas.FillPath(NewBrush, Path);
                NewBrush.Dispose();
            }

            PNGRender.DrawPathBorder(Canvas, Path, MShape.BorderType, MShape.BorderColor, BW);

            Canvas.Dispose();

            return NewImage;
        }


        /// <summary>
        /// Exports a text item. When App.AllowEmbeddedImages is set, the bitmap is returned as
        /// base64 text. Otherwise it is written as a "Text_" PNG in ImageFolder and an empty string
        /// is returned. App is dereferenced here without a test, so it must not be null.
        /// </summary>
        public static string Text(ISceneHolder MyMovie, Text NewText, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, float Quality, string ImageFolder, WebAppExport App)
        {
            RenderImage NewImage;

            // The pixel size is Quality × 100 × zoom per axis, rounded up, and is then limited to
            // the scene size. Each limit scales both sides by the same factor, truncating to int,
            // and the height test runs on the result of the width test. Example: 1000x1000 in an
            // 800x600 scene becomes 800x800 after the width test, then 600x600 after the height
            // test. 1000x400 stops at 800x320.
            Size DSize = new Size((int)Math.Ceiling(Quality * 100 * MaxZoomX), (int)Math.Ceiling(Quality * 100 * MaxZoomY));
            float DSizeScale = 1.0f;
            if (DSize.Width > MyMovie.Width)
            {
                DSizeScale = (float)MyMovie.Width / (float)DSize.Width;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }
            if (DSize.Height > MyMovie.Height)
            {
                DSizeScale = (float)MyMovie.Height / (float)DSize.Height;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }

            StringBuilder OutputText = new StringBuilder();

            // A zoom of exactly zero skips rendering. A 1x1 image goes out in the same form,
            // base64 or file, and DSize is not used.
            if (MaxZoom == 0)
            {
                NewImage = new RenderImage(1, 1);
                if (App.AllowEmbeddedImages)
                {
                    OutputText.Append(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    NewImage.Save(ImageFolder + "Text_" + GetPngFilename(ItemName), ImageFormat.Png);
                }
                NewImage.Dispose();
            }
            else
            {
                // Quality is passed as both zoom factors. TextImage therefore scales shadow
                // offsets by Quality and draws plain text at scale Quality, whatever MaxZoomX and
                // MaxZoomY are.
                NewImage = PNGRender.TextImage(NewText, DSize, Quality, Quality);
                if (App.AllowEmbeddedImages)
                {
                    OutputText.Append(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "Text_" + GetPngFilename(ItemName));
                }
                NewImage.Dispose();
            }
            return OutputText.ToString();
        }


        /// <summary>
        /// Exports a video item's preview frame the same way Text exports text: a base64 string
        /// when embedding is allowed, otherwise a "Video_" PNG and an empty string. The pixel size
        /// here is not limited to the scene size. When AddPlayIcon is set, "_Play" is appended to
        /// the item name before GetPngFilename runs, so an item named "Intro" is saved as
        /// "Video_Intro_Play.png" instead of "Video_Intro.png".
        /// </summary>
        public static string Video( ISceneHolder MyMovie, Video NewVideo, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, float Quality, string ImageFolder, WebAppExport App, bool AddPlayIcon)
        {
            RenderImage NewImage;

            Size DSize = new Size((int)Math.Ceiling(Quality * 100 * MaxZoomX), (int)Math.Ceiling(Quality * 100 * MaxZoomY));
            StringBuilder OutputText = new StringBuilder();

            // Stays null when there is no play icon. Concatenating a null string adds nothing, so
            // the name is then unchanged.
            string addText = null;
            if (AddPlayIcon)
            {
                addText = "_Play";
            }

            // A zoom of exactly zero writes a 1x1 placeholder under the same name, with or without
            // the "_Play" suffix, and VideoImage is not called.
            if (MaxZoom == 0)
            {
                NewImage = new RenderImage(1, 1);
                if (App.AllowEmbeddedImages)
                {
                    OutputText.Append(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    NewImage.Save(ImageFolder + "Video_" + GetPngFilename(ItemName + addText), ImageFormat.Png);
                }
                NewImage.Dispose();
            }
            else
            {
                // Quality is passed as both zooms, and the play-icon flag is forwarded so that the
                // icon is drawn into the bitmap itself.
                NewImage = PNGRender.VideoImage(MyMovie.Library, NewVideo, DSize, Quality, Quality, AddPlayIcon);
                if (App.AllowEmbeddedImages)
                {
                    OutputText.Append(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "Video_" + GetPngFilename(ItemName + addText));
                }
                NewImage.Dispose();
            }
            return OutputText.ToString();
        }


        /// <summary>
        /// Builds a preview frame. It starts from a black bitmap of the requested size, and
        /// Art.DrawBackImageScale draws the library's preview image over it using
        /// PreviewImageScale. When asked, Art.DrawVideoPlay then draws a play symbol on top. The
        /// caller owns and disposes the returned bitmap.
        /// </summary>
        public static RenderImage VideoImage(Library Lib, Video NewVideo, Size NewSize, double ZoomX, double ZoomY, bool AddPlayIcon)
        {
            // Negative sizes are flipped to positive before the bitmap is created, so (-320, 180)
            // gives a 320x180 frame.
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            RenderImage TextImage = new RenderImage(NewSize.Width, NewSize.Height);
            RenderGraphics Canvas = RenderGraphics.FromImage(TextImage);

            // Cleared to black first, so any area the preview image does not draw stays black.
            Canvas.Clear(ZalneMex.RenderColors.Black);

            Canvas.Smooth();

            Rectangle Box = new Rectangle(0, 0, TextImage.Width, TextImage.Height);

            // The key must exist and its value must be a RenderImage before the cast. A missing
            // key, or a value of any other type, leaves the frame plain black.
            if (Lib.Contains(NewVideo.PreviewImage) && Lib[NewVideo.PreviewImage].Value is RenderImage)
            {
                RenderImage Img = ((RenderImage)Lib[NewVideo.PreviewImage].Value);
                Art.DrawBackImageScale(Canvas, Img, Box, Box.Width, Box.Height, Box, NewVideo.PreviewImageScale, false);
            }
            // The play symbol is drawn last so it sits over the preview.
            if (AddPlayIcon)
            {
            Art.DrawVideoPlay(Canvas, Box, true);
            }
            Canvas.Dispose();
            return TextImage;
        }


        /// <summary>
        /// Renders a text item into a bitmap of the given size in one of three looks: plain, drop
        /// shadow or cutout. Shadow offsets are ShadowWidth and ShadowHeight times the smaller of
        /// the two zooms, truncated to whole pixels. The font calls report a rectangle through
        /// their out parameter, and here it only decides whether the cutout fills run. The caller
        /// owns and disposes the returned bitmap.
        /// </summary>
        public static RenderImage TextImage(Text NewText, Size NewSize, double ZoomX, double ZoomY)
        {
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            double MaxZoom = Math.Min(ZoomX, ZoomY);

            //Setup canvas
            RenderImage TextImage = new RenderImage(NewSize.Width, NewSize.Height);
            RenderGraphics Canvas = RenderGraphics.FromImage(TextImage);

            Canvas.Smooth();

            RenderBrush FontBrush = new RenderBrush(NewText.Color);

            //Setup text render area
            Rectangle BoundsBox = new Rectangle(0, 0, NewSize.Width, NewSize.Height);
            // Receives the rectangle reported by each font call. Its starting value is replaced by
            // the out parameter of the first font call that runs.
            Rectangle BottomBox = new Rectangle();

            // Example: ShadowWidth 4 and ShadowHeight 3 with zooms 2 and 1.5 give MaxZoom 1.5, so
            // Sx is 6 and Sy is 4 (4.5 truncated).
            int Sx = (int)((double)NewText.ShadowWidth*MaxZoom);
            int Sy = (int)((double)NewText.ShadowHeight*MaxZoom);

            // Drop shadow: the text box shrinks by the offset so that both copies fit in the
            // bitmap. The shadow copy is drawn at (Sx, Sy) with ShadowBrush, and the text itself
            // is drawn afterwards in the shrunk box at the origin. Example: a 200x60 bitmap with
            // offsets 6 and 4 gives a 194x56 text box and a shadow box starting at (6, 4).
            if (NewText.TextEffect == TextEffects.Shadow)
            {
                BoundsBox = new Rectangle(0, 0, BoundsBox.Width - Sx, BoundsBox.Height - Sy);
                Rectangle NewBox = new Rectangle((int)(BoundsBox.Left + Sx), (int)(BoundsBox.Top + Sy), BoundsBox.Width, BoundsBox.Height);
                NewText.Font.RenderPath(Canvas, NewText.Content, ShadowBrush, NewBox, 1.0, false, NewText.ConvertToImage, out BottomBox);
            }

            // Cutout, first pass: the clip is narrowed to the box and then to the glyph outlines,
            // and that area is filled with the font colour. SaveState and RestoreState bracket the
            // clip so it does not limit any later drawing. The fill is skipped when ClipPath
            // reports a zero-width box.
            if (NewText.TextEffect == TextEffects.Cutout)
            {
                Canvas.SaveState();
                Canvas.ClipRectangle(BoundsBox, ZalneMex.Render.GraphicsClipTypes.Intersect);
                NewText.Font.ClipPath(Canvas, NewText.Content, BoundsBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, false, NewText.ConvertToImage, out BottomBox);
                if (BottomBox.Width > 0)
                {
                    Canvas.FillClip(FontBrush);
                }
                Canvas.RestoreState();
            }
            else
            {
                // Plain and drop-shadow looks both draw the text with FontBrush at scale ZoomY.
                // For the drop-shadow look this comes after its shadow copy.
                NewText.Font.RenderPath(Canvas, NewText.Content, FontBrush, BoundsBox, ZoomY, false, NewText.ConvertToImage, out BottomBox);
            }

            // Cutout, second pass over the first. The glyph area is darkened with ShadowBrush. The
            // clip is then narrowed to where the glyphs overlap a copy of themselves moved by half
            // the shadow offset, and that overlap is refilled with the font colour. The darkened
            // band therefore remains only where a glyph is not covered by its moved copy. Example:
            // ShadowWidth 4 and ShadowHeight 3 with MaxZoom 2 give a move of (4, 3).
            if (NewText.TextEffect == TextEffects.Cutout)
            {
                Sx = (int)((double)NewText.ShadowWidth * MaxZoom*0.5);
                Sy = (int)((double)NewText.ShadowHeight * MaxZoom*0.5);

                Canvas.SaveState();
                Canvas.ClipRectangle(BoundsBox, ZalneMex.Render.GraphicsClipTypes.Intersect);
                NewText.Font.ClipPath(Canvas, NewText.Content, BoundsBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, false, NewText.ConvertToImage, out BottomBox);
                if (BottomBox.Width > 0)
                {
                    Canvas.FillClip(ShadowBrush);
                }
                {
                    Rectangle NewBox = new Rectangle((int)(BoundsBox.Left + Sx), (int)(BoundsBox.Top + Sy), BoundsBox.Width, BoundsBox.Height);
                    Rectangle BottomBox2=new Rectangle();
                    NewText.Font.ClipPath(Canvas, NewText.Content, NewBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, false, NewText.ConvertToImage, out BottomBox2);
                    if (BottomBox.Width > 0)
                    {
                        Canvas.FillClip(FontBrush);
                    }
                }
                Canvas.RestoreState();
            }

            FontBrush.Dispose();

            //Dispose canvas
            Canvas.Dispose();

            return TextImage;
        }

        /// <summary>
        /// Renders the normal state of a button and returns the bitmap for the caller to dispose.
        /// Image buttons only stretch a library image over the bitmap. Every other fill type goes
        /// through face layout, outer shadow, base fill, overlay, border and label, in that order.
        /// ButtonOverImage and ButtonPressImage repeat these steps with their own colours, so a
        /// change made here is not picked up by them.
        /// </summary>
        public static RenderImage ButtonImage(Library Lib, Button NewButton, Size NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            // The smaller zoom scales the border width. Button passes 1.0 for both, so there the
            // border is BorderWidth pixels.
            double MaxZoom = Math.Min(ZoomX, ZoomY);

            //Setup canvas
            RenderImage NewImage = new RenderImage(NewSize.Width, NewSize.Height);

            // Image buttons stretch the library image named by Image over the whole bitmap and
            // draw nothing else: no border, shadow or label. An empty name, a missing key or a
            // null value returns the bitmap with nothing drawn.
            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if (!string.IsNullOrEmpty(NewButton.Image) && Lib.Contains(NewButton.Image))
                {
                    RenderImage Img = (RenderImage)Lib[NewButton.Image].Value;
                    if (Img != null)
                    {
                        RenderGraphics g = RenderGraphics.FromImage(NewImage);
                        g.DrawImage(Img, 0, 0, NewSize.Width, NewSize.Height);
                        g.Dispose();
                    }
                }
            }
            else
            {
                // Border width in pixels. It is zero when there is no border, in which case the
                // face box below loses only the one-pixel trim.
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                {
                    BWidth = MaxZoom * NewButton.BorderWidth;
                }

                //New box defines the bounds of shape (path)
                Rectangle NewBox = new Rectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth) - 1, Tools.RoundDouble(NewSize.Height - BWidth - BWidth) - 1);
                // The box above is inset by the border on each side and trimmed by one more pixel
                // in width and height; a 120x40 bitmap with BWidth 2 gives (2, 2, 115, 35).
                // GetButtonFaceRect then takes the shadow offset out of it, and the face outline
                // Path is built from the result. Fill, overlays, border and label all use this one
                // face box.
                Rectangle FaceBox = PNGRender.GetButtonFaceRect(NewButton, NewBox, ZoomX, ZoomY);
                RenderPath Path = NewButton.GetRenderPath(FaceBox);

                RenderBrush NewBrush = null;
                RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
                Canvas.Smooth();

                // The outer drop shadow is drawn before the face. FillButtonShadow clips away the
                // face outline, so the shadow only shows where it sticks out beyond the face.
                PNGRender.FillButtonShadow(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);

                // Face fill and overlays are skipped when the face has a width or height of 0 or
                // -1, which a small bitmap produces once the border and shadow are taken out.
                // Example: a 10-pixel-wide bitmap with BWidth 5 leaves 10 − 10 − 1 = −1. The
                // border and label after this block still run.
                if (FaceBox.Width!=0 && FaceBox.Height!=0 && FaceBox.Width!=-1 && FaceBox.Height!=-1)
                {

                // Solid, Smooth and HTML all start from a flat fill in Color. Smooth gets its
                // shading afterwards from FillSmoothButton.
                if (NewButton.FillType == ButtonFillTypes.Solid || NewButton.FillType == ButtonFillTypes.Smooth || NewButton.FillType == ButtonFillTypes.HTML)
                {
                    NewBrush = new RenderBrush(NewButton.Color);
                }
                else if (NewButton.FillType == ButtonFillTypes.None)
                {
                    NewBrush = new RenderBrush(RenderColors.Transparent);
                }
                else if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
                {
                    // Texture fills start with a transparent brush. They switch to an image brush
                    // of the library bitmap named by Image, scaled by the two zooms, only when
                    // that entry is a BitmapItem with a non-null value; otherwise the face is
                    // filled transparent.
                    NewBrush = new RenderBrush(RenderColors.Transparent);
                    if (!string.IsNullOrEmpty(NewButton.Image))
                    {
                        if (Lib[NewButton.Image] is BitmapItem)
                        {
                            RenderImage Img = (RenderImage)Lib[NewButton.Image].Value;
                            if (Img != null)
                            {
                                NewBrush = new RenderBrush(Img);
                                NewBrush.Scale = new SizeF((float)ZoomX, (float)ZoomY);
                            }
                        }
                    }
                }
                else if (NewButton.FillType == ButtonFillTypes.Glass)
                {
                    // The Glass base is a gradient at angle 90 between Color adjusted by −35 and
                    // Color adjusted by +35 through Art.Adjust. The gloss is added later by
                    // FillGlassButton.
                    NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.Color, -35), Art.Adjust(NewButton.Color, 35), 90);
                }
                else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                {
                    // The radial gradient covers the face rectangle grown by one pixel each way
                    // and is centred at GradientCenterX and GradientCenterY.
                    NewBrush = Art.CreateRadialGradient(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.Color, NewButton.GradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                }
                else
                {
                    // Every remaining fill type, Bevel among them, takes a linear gradient from
                    // Color to GradientColor. GradientAngle is converted to int before 90 is
                    // added.
                    NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.Color, NewButton.GradientColor, (float)((int)NewButton.GradientAngle + 90));
                }
                Canvas.FillPath(NewBrush, Path);
                NewBrush.Dispose();

                // Bevel lays a flat inner face over the gradient. The inner face is inset by
                // BevelWidth percent of the shorter face side and filled with Art.MixColors of the
                // two colours, so the gradient shows only as a rim. Example: a 100x40 face with
                // BevelWidth 10 gives min(10, 4) = 4, and an inner box of 92x32 offset by 4 on
                // each side.
                if (NewButton.FillType == ButtonFillTypes.Bevel)
                {
                    int NewMin = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));
                    Rectangle InsideBox = new Rectangle(FaceBox.Left + NewMin, FaceBox.Top + NewMin, FaceBox.Width - NewMin - NewMin, FaceBox.Height - NewMin - NewMin);
                    NewBrush = new RenderBrush(Art.MixColors(NewButton.Color, NewButton.GradientColor));
                    RenderPath InnerPath = NewButton.GetRenderPath(InsideBox);
                    Canvas.FillPath(NewBrush, InnerPath);
                    NewBrush.Dispose();
                }
                else if (NewButton.FillType == ButtonFillTypes.Glass || NewButton.FillType == ButtonFillTypes.TextureGlass)
                {
                    // Glass and TextureGlass share the gloss overlay, which is drawn over
                    // whichever base fill was chosen above.
                    PNGRender.FillGlassButton(Canvas, NewButton, FaceBox);
                }
                else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                {
                    PNGRender.FillBevelButton(Canvas, NewButton, FaceBox);
                }
                
                else if (NewButton.FillType == ButtonFillTypes.TextureSmooth || NewButton.FillType == ButtonFillTypes.Smooth)
                {
                    // Smooth and TextureSmooth share the shading overlay. TextureBevel alone uses
                    // FillBevelButton, while plain Bevel was handled by the inner face above.
                    PNGRender.FillSmoothButton(Canvas, NewButton, FaceBox);
                }
                }

                // The border is stroked around the face outline even when the fill was skipped,
                // and before the label, so the text lies on top of it.
                PNGRender.DrawPathBorder(Canvas, Path, NewButton.BorderType, NewButton.BorderColor, BWidth);

                // Label and icon are drawn last, with Pressed false, so a toggle button shows its
                // normal content and icon.
                PNGRender.DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontColor, ZoomX, ZoomY, false, NewShrink);
                
                //Dispose canvas
                Canvas.Dispose();
            }

            return NewImage;
        }


        /// <summary>
        /// Mouse-over state of a button, with the same layout and drawing order as ButtonImage,
        /// including the outer shadow. Every colour and image comes from the Over properties:
        /// OverImage, OverColor, OverGradientColor, BorderOverColor and FontOverColor.
        /// GradientCenterX, GradientCenterY, GradientAngle, BevelWidth, the shadow offset and the
        /// border width are shared with the normal state.
        /// </summary>
        public static RenderImage ButtonOverImage(Library Lib, Button NewButton, Size NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            double MaxZoom = Math.Min(ZoomX, ZoomY);

            //Setup canvas
            RenderImage NewImage = new RenderImage(NewSize.Width, NewSize.Height);
            
            // OverImage takes the place of Image for image buttons. An empty name, a missing key
            // or a null value again return an undrawn bitmap.
            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if (!string.IsNullOrEmpty(NewButton.OverImage) && Lib.Contains(NewButton.OverImage))
                {
                    RenderImage Img = (RenderImage)Lib[NewButton.OverImage].Value;
                    if (Img != null)
                    {
                        RenderGraphics g = RenderGraphics.FromImage(NewImage);
                        g.DrawImage(Img, 0, 0, NewSize.Width, NewSize.Height);
                        g.Dispose();
                    }
                }
            }
            else
            {
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                {
                    BWidth = MaxZoom * NewButton.BorderWidth;
                }

                //New box defines the bounds of shape (path)
                Rectangle NewBox = new Rectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth) - 1, Tools.RoundDouble(NewSize.Height - BWidth - BWidth) - 1);
                // The face box depends only on the size, border and shadow, so hover and normal
                // images line up pixel for pixel when given the same size.
                Rectangle FaceBox = PNGRender.GetButtonFaceRect(NewButton, NewBox, ZoomX, ZoomY);
                RenderPath Path = NewButton.GetRenderPath(FaceBox);

                RenderBrush NewBrush = null;
                RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
                Canvas.Smooth();

                PNGRender.FillButtonShadow(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);

                if (FaceBox.Width != 0 && FaceBox.Height != 0 && FaceBox.Width != -1 && FaceBox.Height != -1)
                {

                    if (NewButton.FillType == ButtonFillTypes.Solid || NewButton.FillType == ButtonFillTypes.Smooth || NewButton.FillType == ButtonFillTypes.HTML)
                    {
                        // OverColor and OverGradientColor take the place of Color and
                        // GradientColor in every fill branch below, including the Glass
                        // adjustments and the Bevel mix.
                        NewBrush = new RenderBrush(NewButton.OverColor);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.None)
                    {
                        NewBrush = new RenderBrush(RenderColors.Transparent);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
                    {
                        // Texture hover fills take their bitmap from OverImage, with the same
                        // BitmapItem and null tests as the normal state.
                        NewBrush = new RenderBrush(RenderColors.Transparent);
                        if (!string.IsNullOrEmpty(NewButton.OverImage))
                        {
                            if (Lib[NewButton.OverImage] is BitmapItem)
                            {
                                RenderImage Img = (RenderImage)Lib[NewButton.OverImage].Value;
                                if (Img != null)
                                {
                                    NewBrush = new RenderBrush(Img);
                                    NewBrush.Scale = new SizeF((float)ZoomX, (float)ZoomY);
                                }
                            }
                        }
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass)
                    {
                        NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.OverColor, -35), Art.Adjust(NewButton.OverColor, 35), 90);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                    {
                        NewBrush = Art.CreateRadialGradient(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.OverColor, NewButton.OverGradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                    }
                    else
                    {
                        NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.OverColor, NewButton.OverGradientColor, (float)((int)NewButton.GradientAngle + 90));
                    }
                    Canvas.FillPath(NewBrush, Path);
                    NewBrush.Dispose();

                    if (NewButton.FillType == ButtonFillTypes.Bevel)
                    {
                        int NewMin = (int)Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f));
                        Rectangle InsideBox = new Rectangle(FaceBox.Left + NewMin, FaceBox.Top + NewMin, FaceBox.Width - NewMin - NewMin, FaceBox.Height - NewMin - NewMin);
                        NewBrush = new RenderBrush(Art.MixColors(NewButton.OverColor, NewButton.OverGradientColor));
                        RenderPath InnerPath = NewButton.GetRenderPath(InsideBox);
                        Canvas.FillPath(NewBrush, InnerPath);
                        NewBrush.Dispose();
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass || NewButton.FillType == ButtonFillTypes.TextureGlass)
                    {
                        PNGRender.FillGlassButton(Canvas, NewButton, FaceBox);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                    {
                        PNGRender.FillBevelButton(Canvas, NewButton, FaceBox);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.TextureSmooth || NewButton.FillType == ButtonFillTypes.Smooth)
                    {
                        PNGRender.FillSmoothButton(Canvas, NewButton, FaceBox);
                    }
                }

                // BorderOverColor sets the hover border colour. The stroke width is the same as in
                // the normal state.
                PNGRender.DrawPathBorder(Canvas, Path, NewButton.BorderType, NewButton.BorderOverColor, BWidth);

                // FontOverColor colours the label and icon symbol. Pressed stays false, so toggle
                // buttons keep their normal content.
                PNGRender.DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontOverColor, ZoomX, ZoomY, false, NewShrink);

                //Dispose canvas
                Canvas.Dispose();
            }

            return NewImage;
        }


        /// <summary>
        /// Pressed state of a button, using the Press colours, PressImage and BorderPressColor. It
        /// differs from the other two builders in three ways. No outer drop shadow is drawn. The
        /// label is drawn with Pressed true, so toggle buttons switch content. FillButtonCutout
        /// runs last to lay an inner shadow over the face when the button indents on press.
        /// </summary>
        public static RenderImage ButtonPressImage(Library Lib, Button NewButton, Size NewSize, double ZoomX, double ZoomY, bool NewShrink)
        {
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            double MaxZoom = Math.Min(ZoomX, ZoomY);

            //Setup canvas
            RenderImage NewImage = new RenderImage(NewSize.Width, NewSize.Height);
            
            if (NewButton.FillType == ButtonFillTypes.Image)
            {
                if (!string.IsNullOrEmpty(NewButton.PressImage) && Lib.Contains(NewButton.PressImage))
                {
                    RenderImage Img = (RenderImage)Lib[NewButton.PressImage].Value;
                    if (Img != null)
                    {
                        RenderGraphics g = RenderGraphics.FromImage(NewImage);
                        g.DrawImage(Img, 0, 0, NewSize.Width, NewSize.Height);
                        g.Dispose();
                    }
                }
            }
            else
            {
                double BWidth = 0;

                if (NewButton.BorderType != BorderTypes.None)
                {
                    BWidth = MaxZoom * NewButton.BorderWidth;
                }

                //New box defines the bounds of shape (path)
                Rectangle NewBox = new Rectangle(Tools.RoundDouble(BWidth), Tools.RoundDouble(BWidth), Tools.RoundDouble(NewSize.Width - BWidth - BWidth) - 1, Tools.RoundDouble(NewSize.Height - BWidth - BWidth) - 1);
                Rectangle FaceBox = PNGRender.GetButtonFaceRect(NewButton, NewBox, ZoomX, ZoomY);
                RenderPath Path = NewButton.GetRenderPath(FaceBox);

                RenderBrush NewBrush = null;
                RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
                Canvas.Smooth();

                // No FillButtonShadow call is made before this block, so a pressed button has no
                // outer drop shadow. The face still keeps the room the shadow offset took in
                // GetButtonFaceRect.
                if (FaceBox.Width != 0 && FaceBox.Height != 0 && FaceBox.Width != -1 && FaceBox.Height != -1)
                {

                    if (NewButton.FillType == ButtonFillTypes.Solid || NewButton.FillType == ButtonFillTypes.Smooth || NewButton.FillType == ButtonFillTypes.HTML)
                    {
                        // PressColor and PressGradientColor are used in every fill branch, and the
                        // texture branch reads its bitmap from PressImage.
                        NewBrush = new RenderBrush(NewButton.PressColor);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.None)
                    {
                        NewBrush = new RenderBrush(RenderColors.Transparent);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
                    {
                        NewBrush = new RenderBrush(RenderColors.Transparent);
                        if (!string.IsNullOrEmpty(NewButton.PressImage))
                        {
                            if (Lib[NewButton.PressImage] is BitmapItem)
                            {
                                RenderImage Img = (RenderImage)Lib[NewButton.PressImage].Value;
                                if (Img != null)
                                {
                                    NewBrush = new RenderBrush(Img);
                                    NewBrush.Scale = new SizeF((float)ZoomX, (float)ZoomY);
                                }
                            }
                        }
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass)
                    {
                        NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), Art.Adjust(NewButton.PressColor, -35), Art.Adjust(NewButton.PressColor, 35), 90);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.RadialGradient)
                    {
                        NewBrush = Art.CreateRadialGradient(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.PressColor, NewButton.PressGradientColor, NewButton.GradientCenterX.Value, NewButton.GradientCenterY.Value);
                    }
                    else
                    {
                        NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), NewButton.PressColor, NewButton.PressGradientColor, (float)((int)NewButton.GradientAngle + 90));
                    }
                    Canvas.FillPath(NewBrush, Path);
                    NewBrush.Dispose();

                    if (NewButton.FillType == ButtonFillTypes.Bevel)
                    {
                        int NewMin = (int)(Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f)));
                        Rectangle InsideBox = new Rectangle(FaceBox.Left + NewMin, FaceBox.Top + NewMin, FaceBox.Width - NewMin - NewMin, FaceBox.Height - NewMin - NewMin);
                        NewBrush = new RenderBrush(Art.MixColors(NewButton.PressColor, NewButton.PressGradientColor));
                        RenderPath InnerPath = NewButton.GetRenderPath(InsideBox);
                        Canvas.FillPath(NewBrush, InnerPath);
                        NewBrush.Dispose();
                    }
                    else if (NewButton.FillType == ButtonFillTypes.Glass || NewButton.FillType == ButtonFillTypes.TextureGlass)
                    {
                        PNGRender.FillGlassButton(Canvas, NewButton, FaceBox);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.TextureBevel)
                    {
                        PNGRender.FillBevelButton(Canvas, NewButton, FaceBox);
                    }
                    else if (NewButton.FillType == ButtonFillTypes.TextureSmooth || NewButton.FillType == ButtonFillTypes.Smooth)
                    {
                        PNGRender.FillSmoothButton(Canvas, NewButton, FaceBox);
                    }
                }

                PNGRender.DrawPathBorder(Canvas, Path, NewButton.BorderType, NewButton.BorderPressColor, BWidth);

                // Pressed is true, so a toggle button draws PressContent, PressIconImage and
                // PressIconSymbol, all in FontPressColor.
                PNGRender.DrawText(Canvas, Lib, NewButton, FaceBox, NewButton.FontPressColor, ZoomX, ZoomY, true, NewShrink);

                // The indent is drawn last, over fill, border and label, so its shadow band
                // darkens all three.
                PNGRender.FillButtonCutout(Canvas, NewButton, FaceBox, ZoomX, ZoomY, BWidth);
                //Dispose canvas
                Canvas.Dispose();
            }

            return NewImage;
        }


        /// <summary>
        /// Draws the pressed-in look, but only when Shadows and IndentOnPress are both set and the
        /// fill is not Image. A copy of the face outline, moved by the shadow offset, is removed
        /// from the clip. The unmoved outline is then filled with ShadowBrush, so only a band along
        /// the edges the moved copy leaves uncovered gets darkened. Both outlines are widened by
        /// BWidth and shifted back by half of it so that they also cover the border stroke.
        /// </summary>
        private static void FillButtonCutout(RenderGraphics Canvas, Button NewButton, Rectangle FaceBox, double ZoomX, double ZoomY, double BWidth)
        {
            if (NewButton.Shadows)
            {
                if (NewButton.IndentOnPress)
                {
                    if (NewButton.FillType != ButtonFillTypes.Image)
                    {
                        //Draw Cutout..
                        Canvas.SaveState();
                        // Example: face (10, 10, 100, 40), shadow offset (3, 2) at zoom 1 and
                        // BWidth 4. The moved outline is (11, 10, 104, 44) and the filled outline
                        // is (8, 8, 104, 44). This leaves a 3-pixel dark band on the left and a
                        // 2-pixel band along the top.
                        RenderPath Path2 = NewButton.GetRenderPath(new Rectangle(FaceBox.X + (int)(NewButton.ShadowWidth * ZoomX) - (int)(BWidth / 2), FaceBox.Y + (int)(NewButton.ShadowHeight * ZoomY) - (int)(BWidth / 2), FaceBox.Width + (int)(BWidth), FaceBox.Height + (int)(BWidth)));
                        Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Difference);
                        RenderPath Path = NewButton.GetRenderPath(new Rectangle(FaceBox.X - (int)(BWidth / 2), FaceBox.Y - (int)(BWidth / 2), FaceBox.Width + (int)(BWidth), FaceBox.Height + (int)(BWidth)));
                        Canvas.FillPath(ShadowBrush, Path);
                        Canvas.RestoreState();
                    }
                }
            }
        }


        /// <summary>
        /// Draws a drop shadow under a non-image face when Shadows is set. The face outline is
        /// removed from the clip, and a copy moved by ShadowWidth and ShadowHeight times the zooms
        /// is filled with ShadowBrush. Only the part sticking out past the face is darkened, and a
        /// semi-transparent face fill shows no shadow under it. The clip change is bracketed by
        /// SaveState and RestoreState.
        /// </summary>
        private static void FillButtonShadow(RenderGraphics Canvas, Button NewButton, Rectangle FaceBox, double ZoomX, double ZoomY, double BWidth)
        {
            if (NewButton.Shadows)
            {
                if (NewButton.FillType != ButtonFillTypes.Image)
                {
                    Rectangle ShadowBox = new Rectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * ZoomX), FaceBox.Top + (int)(NewButton.ShadowHeight * ZoomY), FaceBox.Width, FaceBox.Height);
                    // With a border, the shadow outline grows by BWidth and moves back by half of
                    // it, to follow the outside of the stroke. Example: face (0, 0, 100, 40),
                    // offset (4, 4) at zoom 1 and BWidth 2 give a shadow box of (3, 3, 102, 42).
                    if (NewButton.BorderType != BorderTypes.None)
                    {
                        ShadowBox.X -= (int)(BWidth / 2.0);
                        ShadowBox.Y -= (int)(BWidth / 2.0);
                        ShadowBox.Width += (int)(BWidth);
                        ShadowBox.Height += (int)(BWidth);
                    }

                    Canvas.SaveState();
                    RenderPath Path = NewButton.GetRenderPath(FaceBox);
                    Canvas.ClipPath(Path, ZalneMex.Render.GraphicsClipTypes.Difference);
                    RenderPath Path2 = NewButton.GetRenderPath(ShadowBox);
                    Canvas.FillPath(ShadowBrush, Path2);
                    Canvas.RestoreState();
                }
            }
        }

        /// <summary>
        /// Makes room inside the box for the shadow. Each side shrinks by the absolute shadow
        /// offset, and a negative offset also moves the origin by that amount, so the shadow always
        /// has space on the side it is cast toward. Example: box (2, 2, 115, 35) with ShadowWidth 5
        /// and ShadowHeight −3 at zoom 1 gives (2, 5, 110, 32). Image buttons and buttons without
        /// shadows get the box back unchanged.
        /// </summary>
        private static Rectangle GetButtonFaceRect(Button NewButton, Rectangle Box, double ZoomX, double ZoomY)
        {
            Rectangle Box2 = new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height);
            if (NewButton.Shadows)
            {
                if (NewButton.FillType != ButtonFillTypes.Image)
                {
                    // Offsets are truncated to whole pixels after scaling, so an offset of 2.7
                    // pixels takes 2 pixels off the face.
                    Box2.X = Box2.X + (int)Math.Max(0, -NewButton.ShadowWidth * ZoomX);
                    Box2.Y = Box2.Y + (int)Math.Max(0, -NewButton.ShadowHeight * ZoomY);
                    Box2.Width -= (int)Math.Abs(NewButton.ShadowWidth * ZoomX);
                    Box2.Height -= (int)Math.Abs(NewButton.ShadowHeight * ZoomY);
                }
            }
            return Box2;
        }


        /// <summary>
        /// Exports the normal state, the pressed state and, when UseMouseOver is set, the hover
        /// state of a button. Embedded output returns the base64 strings in that order, two or
        /// three entries. File output writes "Button_", "ButtonPress_" and "ButtonOver_" PNGs and
        /// returns an empty list.
        /// </summary>
        public static List<string> Button(ISceneHolder MyMovie, Button NewButton, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, float Quality, string ImageFolder, WebAppExport App)
        {
            RenderImage NewImage;
            List<string> TextImages = new List<string>();

            // A null App counts as file output.
            bool AllowEmbedded = false;
            if (App != null && App.AllowEmbeddedImages)
            {
                AllowEmbedded = true;
            }

            // Same sizing as Text: Quality × 100 × zoom, rounded up, then scaled down on both
            // sides to fit the scene width and then the scene height.
            Size DSize = new Size((int)Math.Ceiling(Quality * 100 * MaxZoomX), (int)Math.Ceiling(Quality * 100 * MaxZoomY));
            float DSizeScale = 1.0f;
            if (DSize.Width > MyMovie.Width)
            {
                DSizeScale = (float)MyMovie.Width / (float)DSize.Width;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }
            if (DSize.Height > MyMovie.Height)
            {
                DSizeScale = (float)MyMovie.Height / (float)DSize.Height;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }

            // A zoom of exactly zero writes 1x1 placeholders for the same states a full render
            // would produce, in the same order and under the same names.
            if (MaxZoom == 0)
            {
                NewImage = new RenderImage(1, 1);
                if (AllowEmbedded)
                {
                    TextImages.Add(NewImage.SavePNGToBase64(8));
                    TextImages.Add(NewImage.SavePNGToBase64(8));
                    if (NewButton.UseMouseOver)
                    {
                        TextImages.Add(NewImage.SavePNGToBase64(8));
                    }
                }
                else
                {
                    NewImage.Save(ImageFolder + "Button_" + GetPngFilename(ItemName), ImageFormat.Png);
                    NewImage.Save(ImageFolder + "ButtonPress_" + GetPngFilename(ItemName), ImageFormat.Png);
                    if (NewButton.UseMouseOver)
                    {
                        NewImage.Save(ImageFolder + "ButtonOver_" + GetPngFilename(ItemName), ImageFormat.Png);
                    }
                }
                NewImage.Dispose();
            }
            else
            {
                // Each state is rendered at zoom 1.0 into the already-scaled DSize, so border
                // widths, shadow offsets and bevel insets are taken as pixels regardless of
                // Quality and MaxZoom. NewShrink is false for all three states.
                NewImage = ButtonImage(MyMovie.Library, NewButton, DSize, 1.0, 1.0, false);
                if (AllowEmbedded)
                {
                    TextImages.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "Button_" + GetPngFilename(ItemName));
                }
                // Each state bitmap is disposed before the next one is rendered, so only one is
                // alive at a time.
                NewImage.Dispose();

                NewImage = ButtonPressImage(MyMovie.Library, NewButton, DSize, 1.0, 1.0, false);
                if (AllowEmbedded)
                {
                    TextImages.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "ButtonPress_" + GetPngFilename(ItemName));
                }
                NewImage.Dispose();

                if (NewButton.UseMouseOver)
                {
                    NewImage = ButtonOverImage(MyMovie.Library, NewButton, DSize, 1.0, 1.0, false);
                    if (AllowEmbedded)
                    {
                        TextImages.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveRenderImage(NewImage, ImageFolder + "ButtonOver_" + GetPngFilename(ItemName));
                    }
                    NewImage.Dispose();
                }
            }
            return TextImages;
        }

        /// <summary>
        /// Draws the label and icon inside the face box. A toggle button in its pressed state takes
        /// its text, icon image and icon symbol from the Press properties. When there is text, the
        /// icon's side is taken off the face box on the icon's side, and the text is laid out in
        /// what remains. Each font call writes the laid-out rectangle into DrawBox through its out
        /// parameter, and the icon is then placed against the rectangle from the last call.
        /// </summary>
        private static void DrawText(RenderGraphics Canvas, Library Lib, Button NewButton, Rectangle FaceBox, Color FontColor, double MaxZoomX, double MaxZoomY, bool Pressed, bool NewShrink)
        {
            string Text = NewButton.Content;
            string NewIconImage = NewButton.IconImage;
            Symbols NewIconSymbol = NewButton.IconSymbol;
            if (NewButton.Toggle)
            {
                if (Pressed)
                {
                    Text = NewButton.PressContent;
                    NewIconImage = NewButton.PressIconImage;
                    NewIconSymbol = NewButton.PressIconSymbol;
                }
            }

            // The icon side is the numeric value of IconSize divided by 90, times the shorter face
            // side. Example: a 120x40 face with IconSize 45 gives min(60, 20) = 20 pixels.
            int IconWidth = 0;
            if (NewButton.IconType != IconTypes.None)
            {
                IconWidth = (int)Math.Min(FaceBox.Width * ((int)NewButton.IconSize / 90.0f), FaceBox.Height * ((int)NewButton.IconSize / 90.0f));
            }

            //Reduce face box for icon
            if (IconWidth > 0 && !string.IsNullOrEmpty(Text))
            {
                // Corner alignments take IconWidth off both axes and side alignments off one.
                // Example with a (0, 0, 120, 40) face and a 20-pixel icon: Left gives (20, 0, 100,
                // 40) and TopLeft gives (20, 20, 100, 20). Any other alignment leaves the face box
                // as it is.
                switch (NewButton.IconAlign)
                {
                    case IconAligns.TopRight:
                        FaceBox = new Rectangle(FaceBox.Left, FaceBox.Top + IconWidth, FaceBox.Width - IconWidth, FaceBox.Height - IconWidth);
                        break;
                    case IconAligns.BottomRight:
                        FaceBox = new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width - IconWidth, FaceBox.Height - IconWidth);
                        break;
                    case IconAligns.TopLeft:
                        FaceBox = new Rectangle(FaceBox.Left + IconWidth, FaceBox.Top + IconWidth, FaceBox.Width - IconWidth, FaceBox.Height - IconWidth);
                        break;
                    case IconAligns.BottomLeft:
                        FaceBox = new Rectangle(FaceBox.Left + IconWidth, FaceBox.Top, FaceBox.Width - IconWidth, FaceBox.Height - IconWidth);
                        break;
                    case IconAligns.Left:
                        FaceBox = new Rectangle(FaceBox.Left + IconWidth, FaceBox.Top, FaceBox.Width - IconWidth, FaceBox.Height);
                        break;
                    case IconAligns.Right:
                        FaceBox = new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width - IconWidth, FaceBox.Height);
                        break;
                    case IconAligns.Top:
                        FaceBox = new Rectangle(FaceBox.Left, FaceBox.Top + IconWidth, FaceBox.Width, FaceBox.Height - IconWidth);
                        break;
                    case IconAligns.Bottom:
                        FaceBox = new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width, FaceBox.Height - IconWidth);
                        break;
                }
            }

            // DrawBox starts as the middle third of the face box. With no text the font calls
            // never run, and the icon is placed against this box. Example: face (0, 0, 90, 30)
            // gives (30, 10, 30, 10). A 20-pixel icon with an alignment outside the eight listed
            // below then lands at (35, 5).
            Rectangle DrawBox = new Rectangle(FaceBox.Left + FaceBox.Width / 3, FaceBox.Top + FaceBox.Height / 3, FaceBox.Width / 3, FaceBox.Height / 3);

            // Text is drawn only when it is non-empty and the face box, after the icon reduction,
            // still has a positive width and height.
            if (!string.IsNullOrEmpty(Text) && FaceBox.Width > 0 && FaceBox.Height >0)
            {
                if (NewButton.TextEffect == TextEffects.Shadow)
                {
                    // The text shadow moves by half the button's shadow offset; ShadowWidth 4 and
                    // ShadowHeight 2 at zoom 1 give a shift of (2, 1). HTML-filled buttons pass
                    // false as the last font flag and every other fill type passes true.
                    Rectangle NewBox = new Rectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5), FaceBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5), FaceBox.Width, FaceBox.Height);
                    NewButton.Font.RenderPath(Canvas, Text, ShadowBrush, NewBox, 1.0, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out DrawBox);
                }

                RenderBrush FontBrush = new RenderBrush(FontColor);
                // Cutout, first pass: the clip is narrowed to the face box and the glyph outlines,
                // and the glyphs are filled in FontColor. The fill is skipped when the reported
                // rectangle has no width. SaveState and RestoreState keep the clip from reaching
                // later drawing.
                if (NewButton.TextEffect == TextEffects.Cutout)
                {
                    Canvas.SaveState();
                    Canvas.ClipRectangle(FaceBox, ZalneMex.Render.GraphicsClipTypes.Intersect);
                    NewButton.Font.ClipPath(Canvas, Text, FaceBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out DrawBox);
                    if (DrawBox.Width > 0)
                    {
                        Canvas.FillClip(FontBrush);
                    }
                    Canvas.RestoreState();
                }
                else
                {
                    // Plain and drop-shadow looks draw the text in FontColor over the face box, on
                    // top of any shadow copy drawn above.
                    NewButton.Font.RenderPath(Canvas, Text, FontBrush, FaceBox, 1.0, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out DrawBox);
                }

                // Cutout, second pass: the glyphs are darkened with ShadowBrush, and the clip is
                // then narrowed again to a copy of the glyphs moved by half the shadow offset.
                // That overlap is refilled in FontColor, so a dark band stays only where a glyph
                // is not covered by its moved copy.
                if (NewButton.TextEffect == TextEffects.Cutout)
                {
                    Canvas.SaveState();
                    Canvas.ClipRectangle(FaceBox, ZalneMex.Render.GraphicsClipTypes.Intersect);
                    NewButton.Font.ClipPath(Canvas, Text, FaceBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out DrawBox);
                    if (DrawBox.Width > 0)
                    {
                        Canvas.FillClip(ShadowBrush);
                    }
                    
                    Rectangle NewBox = new Rectangle(FaceBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5), FaceBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5), FaceBox.Width, FaceBox.Height);
                    Rectangle BottomBox;
                    NewButton.Font.ClipPath(Canvas, Text, NewBox, ZalneMex.Render.GraphicsClipTypes.Intersect, 1.0, NewShrink, (NewButton.FillType != ButtonFillTypes.HTML), out BottomBox);
                    if( DrawBox.Width > 0)
                    {
                        Canvas.FillClip(FontBrush);
                    }
                    Canvas.RestoreState();
                }
                FontBrush.Dispose();
            }


            //Draw Icon
            if (NewButton.IconType != IconTypes.None && IconWidth > 0)
            {
                // The default position centres the icon in DrawBox. Every listed alignment instead
                // sets the icon just outside DrawBox, separated by a gap of a tenth of the icon
                // size. Example: DrawBox (30, 10, 60, 20) and a 20-pixel icon put Right at (92,
                // 10) and Left at (8, 10).
                Rectangle NewBox = new Rectangle(DrawBox.Left + (DrawBox.Width - IconWidth) / 2, DrawBox.Top + (DrawBox.Height - IconWidth) / 2, IconWidth, IconWidth);
                switch (NewButton.IconAlign)
                {
                    case IconAligns.TopRight:
                        NewBox = new Rectangle(DrawBox.Right + (int)(IconWidth * 0.1), DrawBox.Top - (int)(IconWidth * 1.1), IconWidth, IconWidth);
                        break;
                    case IconAligns.BottomRight:
                        NewBox = new Rectangle(DrawBox.Right + (int)(IconWidth * 0.1), DrawBox.Bottom + (int)(IconWidth * 0.1), IconWidth, IconWidth);
                        break;
                    case IconAligns.TopLeft:
                        NewBox = new Rectangle(DrawBox.Left - (int)(IconWidth * 1.1), DrawBox.Top - (int)(IconWidth * 1.1), IconWidth, IconWidth);
                        break;
                    case IconAligns.BottomLeft:
                        NewBox = new Rectangle(DrawBox.Left - (int)(IconWidth * 1.1), DrawBox.Bottom + (int)(IconWidth * 0.1), IconWidth, IconWidth);
                        break;
                    case IconAligns.Left:
                        NewBox = new Rectangle(DrawBox.Left - (int)(IconWidth * 1.1), DrawBox.Top + (DrawBox.Height - IconWidth) / 2, IconWidth, IconWidth);
                        break;
                    case IconAligns.Right:
                        NewBox = new Rectangle(DrawBox.Right + (int)(IconWidth * 0.1), DrawBox.Top + (DrawBox.Height - IconWidth) / 2, IconWidth, IconWidth);
                        break;
                    case IconAligns.Top:
                        NewBox = new Rectangle(DrawBox.Left + (DrawBox.Width - IconWidth) / 2, DrawBox.Top - (int)(IconWidth * 1.1), IconWidth, IconWidth);
                        break;
                    case IconAligns.Bottom:
                        NewBox = new Rectangle(DrawBox.Left + (DrawBox.Width - IconWidth) / 2, (DrawBox.Bottom + (int)(IconWidth * 0.1)), IconWidth, IconWidth);
                        break;
                }

                // Image icons are drawn by Art.DrawImageInCentre inside the icon box when the
                // library holds a non-null value under the name. An empty or missing name draws no
                // icon.
                if (NewButton.IconType == IconTypes.Image)
                {
                    if (!string.IsNullOrEmpty(NewIconImage) && Lib.Contains(NewIconImage))
                    {
                        RenderImage Img = (RenderImage)Lib[NewIconImage].Value;
                        if (Img != null)
                        {
                            Art.DrawImageInCentre(Canvas, Img, NewBox);
                        }
                    }
                }
                else if (NewButton.IconType == IconTypes.Symbol)
                {
                    if (NewIconSymbol != Symbols.None)
                    {
                        // Symbol icons get the same half-offset shadow as the text, filled with
                        // ShadowBrush before the symbol itself.
                        if (NewButton.TextEffect == TextEffects.Shadow)
                        {
                            RectangleF NewBox2 = new RectangleF(NewBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5), NewBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5), NewBox.Width, NewBox.Height);
                            RenderPath Path2 = ArtSymbols.Get(NewIconSymbol, NewBox2);
                            Canvas.FillPath(ShadowBrush, Path2);
                        }

                        // The symbol path comes from ArtSymbols.Get for the icon box and is filled
                        // in the same FontColor as the text.
                        RenderPath Path = ArtSymbols.Get(NewIconSymbol, new RectangleF(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
                        RenderBrush SmallBrush = new RenderBrush(FontColor);
                        Canvas.FillPath(SmallBrush, Path);

                        // Cutout for symbols: the symbol is darkened, the clip is narrowed to a
                        // copy moved by half the shadow offset, and the symbol is refilled in
                        // FontColor. The dark band therefore stays only outside the moved copy.
                        // RestoreState then drops the clip.
                        if (NewButton.TextEffect == TextEffects.Cutout)
                        {
                            Canvas.SaveState();
                            RectangleF NewBox2 = new RectangleF(NewBox.Left + (int)(NewButton.ShadowWidth * MaxZoomX * 0.5), NewBox.Top + (int)(NewButton.ShadowHeight * MaxZoomY * 0.5), NewBox.Width, NewBox.Height);
                            Canvas.FillPath(ShadowBrush, Path);
                            
                            RenderPath Path2 = ArtSymbols.Get(NewIconSymbol, NewBox2);
                            Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                            
                            Canvas.FillPath(SmallBrush, Path);
                            Canvas.RestoreState();
                        }
                        SmallBrush.Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// Overlay for TextureBevel. Drawing is first limited to an inner outline inset by
        /// BevelWidth percent of the shorter face side. The whole face is then filled with a
        /// three-stop gradient along GradientAngle plus 90, so the shading appears only inside the
        /// inner outline and the texture rim stays untouched. Example: a 80x40 face with BevelWidth
        /// 25 gives min(20, 10) = 10, so the inner box is 60x20.
        /// </summary>
        private static void FillBevelButton(RenderGraphics Canvas, Button NewButton, Rectangle FaceBox)
        {
            RenderPath Path = NewButton.GetRenderPath(FaceBox);

            Canvas.SaveState();

            int NewMin = (int)(Math.Min(FaceBox.Width * ((int)NewButton.BevelWidth / 100.0f), FaceBox.Height * ((int)NewButton.BevelWidth / 100.0f)));
            Rectangle InsideBox = new Rectangle(FaceBox.Left + NewMin, FaceBox.Top + NewMin, FaceBox.Width - NewMin - NewMin, FaceBox.Height - NewMin - NewMin);
            RenderPath InnerPath = NewButton.GetRenderPath(InsideBox);
            Canvas.ClipPath(InnerPath, ZalneMex.Render.GraphicsClipTypes.Intersect);

            // The brush is created from white to black, and the ColorBlend assigned to LinearBlend
            // supplies its stops. These are white at alpha 150 at position 0, transparent at 0.5
            // and black at alpha 150 at 1, which lightens one side and darkens the other.
            RenderBrush NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), RenderColors.White, RenderColors.Black, (float)(90 + (int)NewButton.GradientAngle));
            ColorBlend c = new ColorBlend(3);
            c.Colors = new Color[3] { Color.FromArgb(150, RenderColors.White), RenderColors.Transparent, Color.FromArgb(150, RenderColors.Black) };
            c.Positions = new float[3] { 0, 0.5f, 1f };
            NewBrush.LinearBlend = c;
            Canvas.FillPath(NewBrush, Path);
            NewBrush.Dispose();
            Canvas.RestoreState();
        }

        /// <summary>
        /// Overlay for Smooth and TextureSmooth, drawn over the whole face without an inner clip.
        /// The first pass is the same three-stop blend as the bevel overlay, but at alpha 100. The
        /// second pass uses a brush built on the path bounds that runs from transparent to black at
        /// alpha 75, with RadialBlend factors 0, 1, 1 at positions 0, 0.15 and 1.
        /// </summary>
        private static void FillSmoothButton( RenderGraphics Canvas, Button NewButton, Rectangle FaceBox)
        {
            //Bevel
            RenderPath Path = NewButton.GetRenderPath(FaceBox);

            RenderBrush NewBrush = new RenderBrush(new Rectangle(FaceBox.Left, FaceBox.Top, FaceBox.Width + 1, FaceBox.Height + 1), RenderColors.White, RenderColors.Black, (float)(90 + (int)NewButton.GradientAngle));
            ColorBlend c = new ColorBlend(3);
            c.Colors = new Color[3] { Color.FromArgb(100, RenderColors.White), RenderColors.Transparent, Color.FromArgb(100, RenderColors.Black) };
            c.Positions = new float[3] { 0, 0.5f, 1f };
            NewBrush.LinearBlend = c;
            Canvas.FillPath(NewBrush, Path);
            NewBrush.Dispose();

            // The second pass is the same shading fill that FillGlassButton starts with.
            RenderBrush GlossBrush = new RenderBrush(Path.GetBounds(), RenderColors.Transparent, Color.FromArgb(75, 0, 0, 0));
            Blend b = new Blend();
            b.Factors = new float[3] { 0f, 1, 1f };
            b.Positions = new float[3] { 0f, 0.15f, 1f };
            GlossBrush.RadialBlend = b;
            Canvas.FillPath(GlossBrush, Path);
            GlossBrush.Dispose();
        }


        /// <summary>
        /// Gloss overlay for Glass and TextureGlass. It first darkens the face with the same
        /// radial-blend pass as FillSmoothButton. It then fills a smaller copy of the button
        /// outline in the upper half of the face with a white highlight, alpha 200 fading to
        /// transparent at angle 90. The highlight box depends on the button Shape.
        /// </summary>
        private static void FillGlassButton(RenderGraphics Canvas, Button NewButton, Rectangle FaceBox)
        {

            //Glossy shading
            RenderPath Path = NewButton.GetRenderPath(FaceBox);

            RenderBrush GlossBrush = new RenderBrush(Path.GetBounds(), RenderColors.Transparent, Color.FromArgb(75, 0, 0, 0));
            Blend b = new Blend();
            b.Factors = new float[3] { 0f, 1, 1f };
            b.Positions = new float[3] { 0f, 0.15f, 1f };
            GlossBrush.RadialBlend = b;
            Canvas.FillPath(GlossBrush, Path);
            GlossBrush.Dispose();

            // Insets are a tenth of the face. Example: a Box or RoundBox face of 100x40 gives
            // NewMin 4 and a highlight of (x+4, y+4, 92, 12). A 100x100 Circle face gives (x+20,
            // y+10, 60, 30), and a 100x100 Star gives (x+25, y+20, 50, 50).
            int NewMin = (int)Math.Min(FaceBox.Width * 0.1, FaceBox.Height * 0.1);
            int NewXMin = (int)(FaceBox.Width * 0.1);
            int NewYMin = (int)(FaceBox.Height * 0.1);
            Rectangle Box;
            if (NewButton.Shape == ButtonShapes.Box || NewButton.Shape == ButtonShapes.RoundBox)
            {
                Box = new Rectangle(FaceBox.Left + NewMin, FaceBox.Top + NewMin, FaceBox.Width - NewMin - NewMin, FaceBox.Height / 2 - NewMin - NewMin);
            }
            else if (NewButton.Shape == ButtonShapes.Circle)
            {
                Box = new Rectangle(FaceBox.Left + NewXMin * 2, FaceBox.Top + NewYMin, FaceBox.Width - NewXMin * 4, FaceBox.Height / 2 - NewYMin * 2);
                
            }
            else if (NewButton.Shape == ButtonShapes.Star)
            {
                Box = new Rectangle(FaceBox.Left + (int)(NewXMin * 2.5), FaceBox.Top + NewYMin*2, FaceBox.Width - NewXMin * 5, FaceBox.Height / 2);
            }
            else if (NewButton.Shape == ButtonShapes.RegularShape)
            {
                Box = new Rectangle(FaceBox.Left + (int)(NewXMin * 2.5), FaceBox.Top + NewYMin, FaceBox.Width - NewXMin * 5, FaceBox.Height / 2);
            }
            else //square
            {
                Box = new Rectangle(FaceBox.Left + (int)(NewXMin * 3.5), FaceBox.Top + NewYMin, FaceBox.Width - NewXMin * 7, FaceBox.Height / 2 - NewYMin * 2);
            }

            // The highlight is drawn only when its box has no negative side. A box of zero width
            // or height still passes this test.
            if (Box.Width > -1 && Box.Height > -1)
            {
                RenderPath Path2 = NewButton.GetRenderPath(Box);
                RenderBrush GlossBrush2 = new RenderBrush(new Rectangle(Box.Left, Box.Top, Box.Width + 1, Box.Height + 1), Color.FromArgb(200, 255, 255, 255), RenderColors.Transparent, 90);
                Canvas.FillPath(GlossBrush2, Path2);
                GlossBrush2.Dispose();
            }
        }

        /// <summary>
        /// Strokes a path with a pen of width BWidth in BorderColor. Dotted and Dashed set the dash
        /// style, and every other type except None draws a solid line. Joins are mitre-clipped at a
        /// mitre limit of 1, so sharp corners do not run out into long points.
        /// </summary>
        private static void DrawPathBorder(RenderGraphics Canvas, RenderPath Path, BorderTypes BorderType, Color BorderColor, double BWidth)
        {
            //Border
            if (BorderType != BorderTypes.None)
            {
                RenderPen BorderPen = new RenderPen(BorderColor, (float)BWidth);
                BorderPen.LineJoin = LineJoin.MiterClipped;
                BorderPen.MiterLimit = 1;
                switch (BorderType)
                {
                    case BorderTypes.Dotted:
                        BorderPen.DashStyle = DashStyle.Dot;
                        break;
                    case BorderTypes.Dashed:
                        BorderPen.DashStyle = DashStyle.Dash;
                        break;
                }
                Canvas.DrawPath(BorderPen, Path);
                BorderPen.Dispose();
            }
        }

        
        /// <summary>
        /// Exports a vector drawing as a PNG named from its Type and the item name. The pixel size
        /// is found exactly as in Shape, with SizeRatio against the scene and a 1x1 placeholder
        /// when a side is under one pixel. The rendering itself is done by the Drawing overload
        /// below, and the result is saved through ImageCompress.SaveRenderImage.
        /// </summary>
        public static void Drawing(ISceneHolder MyMovie, DalraNia.Animation.Drawing Item, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, float Quality, string ImageFolder)
        {
            RenderImage NewImage;

            double SizeRatio = 1.0;
            if (MaxZoomX * 100 > MyMovie.Width)
            {
                SizeRatio = MyMovie.Width / (MaxZoomX * 100);
            }
            if (MaxZoomY * 100 > MyMovie.Height)
            {
                SizeRatio = MyMovie.Height / (MaxZoomY * 100);
            }
            Size DSize = new Size((int)Math.Ceiling(Quality * SizeRatio * 100 * MaxZoomX), (int)Math.Ceiling(Quality * SizeRatio * 100 * MaxZoomY));
            if (DSize.Width < 1 || DSize.Height < 1)
            {
                NewImage = new RenderImage(1, 1);
                NewImage.Save(ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName), ImageFormat.Png);
                NewImage.Dispose();
                return;
            }

            // The returned bitmap is one pixel larger than DSize in each direction, because the
            // builder adds that pixel.
            NewImage = PNGRender.Drawing(MyMovie.Library, Item, DSize);
            ImageCompress.SaveRenderImage(NewImage, ImageFolder + Item.Type.ToString() + "_" + GetPngFilename(ItemName));
            NewImage.Dispose();
        }


        /// <summary>
        /// Rasterises a multi-layer vector drawing, stretching the drawing's bounds onto the bitmap
        /// with separate X and Y scales. Each layer becomes one path made of its polylines. The
        /// path is filled when the layer is closed and has a fill type, then stroked when it has a
        /// border. Layers are drawn in index order, so later layers cover earlier ones. The bitmap
        /// is created one pixel larger than NewSize, and the caller owns it.
        /// </summary>
        public static RenderImage Drawing(Library Lib, DalraNia.Animation.Drawing Item, Size NewSize)
        {
            if (NewSize.Width < 0)
            {
                NewSize.Width = -NewSize.Width;
            }
            if (NewSize.Height < 0)
            {
                NewSize.Height = -NewSize.Height;
            }

            //Setup canvas
            RenderImage NewImage = new RenderImage(NewSize.Width+1, NewSize.Height+1);
            RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);

            Canvas.Smooth();

            DrawingLayer Layer;
            IDrawingShape Poly;

            DrawingLine NewLine;
            PointF PP1;
            PointF PP2;
            RenderPen NewPen;

            // All coordinates are mapped relative to these bounds, so the drawing's own top-left
            // corner lands at (MyAdj, MyAdj) whatever its position in drawing space.
            Rectangle Bounds=Item.DrawingData.GetBounds();

            // MaxZoom2, the smaller of the two plain ratios, is used only for pen widths. Example:
            // bounds (50, 20, 200, 100), NewSize 400x300 and a widest border of 10 give MyAdj 5,
            // Zx = 390 / 200 = 1.95, Zy = 290 / 100 = 2.9 and MaxZoom2 = min(2, 3) = 2.
            double MaxZoom2 = Math.Min((double)NewSize.Width / (double)Bounds.Width, (double)NewSize.Height / (double)Bounds.Height);

            // Half the widest layer border is kept clear on every side. The division is on the
            // integer result, so a widest border of 7 gives an inset of 3.
            int MyAdj=Item.GetMaxBorderWidth()/2;

            // Zx and Zy stretch the bounds independently into the bitmap less MyAdj on each side,
            // so the drawing fills it even when its proportions differ from the bitmap's.
            double Zx=(double)(NewSize.Width - MyAdj - MyAdj) / (double)Bounds.Width;
            double Zy=(double)(NewSize.Height - MyAdj - MyAdj) / (double)Bounds.Height;

            RenderPath Path=null;

            for (int i = 0; i < Item.DrawingData.Count; i++)
            {
                Layer = Item.DrawingData[i];
                // A new path is made for each layer, so its fill and stroke cover only that
                // layer's polylines.
                Path = new RenderPath();

                for (int j = 0; j < Layer.Count; j++)
                {
                    Poly = Layer[j];
                    
                    // In an open layer every polyline after the first starts a new figure, so
                    // separate polylines are not joined by a connecting segment. Closed layers get
                    // the same separation from the CloseFigure call after each polyline.
                    if (!Layer.IsClosed && j > 0)
                    {
                        Path.StartFigure();
                    }

                    for (int k = 0; k < Poly.Count; k++)
                    {
                        NewLine = Poly[k];

                        // Adjust 0 marks a straight segment, whose endpoints map as MyAdj + scale
                        // × (coordinate − bounds origin). With the numbers above, the point (150,
                        // 70) maps to (5 + 1.95 × 100, 5 + 2.9 × 50) = (200, 150).
                        if (NewLine.Adjust == 0)
                        {
                            PP1 = new PointF((float)MyAdj +(float)(Zx*(NewLine.A.X-(float)Bounds.Left)), (float)MyAdj + (float)(Zy * (NewLine.A.Y - (float)Bounds.Top)));
                            PP2 = new PointF((float)MyAdj + (float)(Zx * (NewLine.B.X - (float)Bounds.Left)), (float)MyAdj + (float)(Zy * (NewLine.B.Y - (float)Bounds.Top)));
                            Path.AddLine(PP1.X, PP1.Y, PP2.X, PP2.Y);
                        } else
                        {
                            // Any other Adjust is an arc. Its bounding rectangle from GetArcBounds
                            // is mapped the same way as the points. Start and sweep angles are
                            // passed on unscaled, and the arc is added only when the mapped
                            // rectangle has a positive width and height.
                            RectangleF Rect=NewLine.GetArcBounds();
                            if (Rect.Width > 0 || Rect.Height>0)
                            {
                                RectangleF Rect2 = new RectangleF((float)MyAdj + (float)(Zx * (Rect.X - (float)Bounds.Left)),
                                    (float)MyAdj + (float)(Zy * (Rect.Y - (float)Bounds.Top)),
                                    (float)(Zx*Rect.Width), (float)(Zy*Rect.Height));
                                if (Rect2.Width > 0 && Rect2.Height>0)
                                    Path.AddArc(Rect2, NewLine.GetStartAngle(), NewLine.GetSweepAngle());
                            }
                        }
                    }

                    if (Layer.IsClosed)
                    {
                        Path.CloseFigure();
                    }
                }

                // Fill is applied only to closed layers whose fill type is not None. Gradient
                // brushes are sized to this layer's path bounds, truncated to whole pixels, so
                // each layer's gradient spans its own shape rather than the whole drawing.
                if (Layer.IsClosed && Layer.FillType!=FillTypes.None)
                {
                    RenderBrush NewBrush=null;

                    if (Layer.FillType == FillTypes.Solid)
                    {
                        NewBrush = new RenderBrush(Layer.Color);
                    }
                    else if (Layer.FillType == FillTypes.RadialGradient)
                    {
                        RectangleF Bounds2 = Path.GetBounds();
                        NewBrush = Art.CreateRadialGradient(new Rectangle((int)Bounds2.Left, (int)Bounds2.Top, (int)Bounds2.Width, (int)Bounds2.Height), Layer.Color, Layer.GradientColor, Layer.GradientCenterX.Value, Layer.GradientCenterY.Value);
                    }
                    else
                    {
                        RectangleF Bounds2 = Path.GetBounds();
                        NewBrush = new RenderBrush(new Rectangle((int)(Bounds2.Left), (int)(Bounds2.Top), (int)(Bounds2.Width), (int)(Bounds2.Height)), Layer.Color, Layer.GradientColor, 90 + (float)Layer.GradientAngle);
                    }
                    if (NewBrush!=null)
                    {
                        Canvas.FillPath(NewBrush, Path);
                        NewBrush.Dispose();
                    }
                }

                //Draw border & path
                if (Layer.BorderType != BorderTypes.None && Layer.BorderWidth > 0)
                {
                    // The pen width is the layer's BorderWidth times MaxZoom2, so BorderWidth 3
                    // with MaxZoom2 at 2 gives a 6-pixel stroke. The stroke follows the fill, so
                    // it lies over the fill's edge.
                    NewPen = new RenderPen(Layer.BorderColor, (float)(MaxZoom2 * Layer.BorderWidth));
                    NewPen.LineJoin = LineJoin.MiterClipped;
                    NewPen.MiterLimit = 1;
                    switch (Layer.BorderType)
                    {
                        case BorderTypes.Dotted:
                            NewPen.DashStyle = DashStyle.Dot;
                            break;
                        case BorderTypes.Dashed:
                            NewPen.DashStyle = DashStyle.Dash;
                            break;
                    }
                    Canvas.DrawPath(NewPen, Path);
                    NewPen.Dispose();
                }
            }
            Canvas.Dispose();

            return NewImage;
        }

        /// <summary>
        /// Draws one checkbox state into Box on an existing canvas. There are three layouts. The
        /// native style draws a fixed 15-pixel box from ArtColors. The slide styles, CircleSlide
        /// and SquareSlide, draw a track with a sliding knob. The remaining box styles draw a
        /// background with a tick, cross, square or dot. Colours follow one priority throughout:
        /// focus colours when Focused and UseFocus are set, else hover colours when Over and
        /// UseMouseOver are set, else the normal ones. Shrink suppresses shadows and snaps the
        /// border to 1–3 pixels.
        /// </summary>
        public static void DrawCheckbox(RenderGraphics Canvas, InputCheckbox Item, Rectangle Box, double ZoomX, double ZoomY, bool Checked, bool Over, bool Focused, bool Shrink)
        {
            double MaxZoom = Math.Min(ZoomX, ZoomY);

            // The native style ignores zoom, Shrink and the item's own colours and border, and
            // returns before any of them are read. When Option is set the box is an ellipse;
            // otherwise it is a square.
            if (Item.UseNativeStyle)
            {
                // The 15-pixel box is centred with integer division; Box (0, 0, 40, 30) places it
                // at (12, 7). A focus or hover edge is drawn one pixel inside the box, and the
                // normal edge is drawn on it.
                int h = 15;
                Rectangle NativeBox = new Rectangle(Box.Left + (Box.Width - h) / 2, Box.Top + (Box.Height - h) / 2, h, h);

                if (Item.Option)
                {
                    Canvas.FillEllipse(ArtColors.InputBrush, NativeBox);
                    if (Focused)
                    {
                        Canvas.DrawEllipse(ArtColors.InputFocusEdgePen, new Rectangle(NativeBox.Left + 1, NativeBox.Top + 1, NativeBox.Width - 2, NativeBox.Height - 2));
                    }
                    else if (Over)
                    {
                        Canvas.DrawEllipse(ArtColors.InputOverEdgePen, new Rectangle(NativeBox.Left + 1, NativeBox.Top + 1, NativeBox.Width - 2, NativeBox.Height - 2));
                    }
                    else
                    {
                        Canvas.DrawEllipse(ArtColors.InputEdgePen, NativeBox);
                    }

                    // The checked dot is inset by 3 on each side, leaving a 9x9 ellipse. The
                    // square variant draws a tick symbol in a 9x9 box one pixel lower.
                    if (Checked)
                    {
                        Canvas.FillEllipse(ArtColors.InputTextBrush, new RectangleF(NativeBox.Left + 3, NativeBox.Top + 3, NativeBox.Width - 6, NativeBox.Height - 6));
                    }
                }
                else
                {
                    Canvas.FillRectangle(ArtColors.InputBrush, NativeBox);
                    if (Focused)
                    {
                        Canvas.DrawRectangle(ArtColors.InputFocusEdgePen, new Rectangle(NativeBox.Left + 1, NativeBox.Top + 1, NativeBox.Width - 2, NativeBox.Height - 2));
                    }
                    else if (Over)
                    {
                        Canvas.DrawRectangle(ArtColors.InputOverEdgePen, new Rectangle(NativeBox.Left + 1, NativeBox.Top + 1, NativeBox.Width - 2, NativeBox.Height - 2));
                    }
                    else
                    {
                        Canvas.DrawRectangle(ArtColors.InputEdgePen, NativeBox);
                    }
                    if (Checked)
                    {
                        Canvas.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(Symbols.Tick, new RectangleF(NativeBox.Left + 3, NativeBox.Top + 4, NativeBox.Width - 6, NativeBox.Height - 6)));
                    }
                }
                return;
            }

            // The border width scales by ZoomY only and is truncated to whole pixels. With no
            // border type or a zero BorderWidth it stays 0, and no border pen is created later.
            int BorderWidth = 0;
            if (Item.BorderType != BorderTypes.None && Item.BorderWidth > 0)
            {
                BorderWidth = (int)(Item.BorderWidth * ZoomY);

                // Shrink snaps the scaled width into three steps: under 4 becomes 1, 4 to 7
                // becomes 2, and larger widths become 3. Example: 5 becomes 2 and 9 becomes 3.
                if (Shrink)
                {
                    if (BorderWidth > 0 && BorderWidth < 4)
                    {
                        BorderWidth = 1;
                    }
                    else if (BorderWidth >= 4 && BorderWidth < 8)
                    {
                        BorderWidth = 2;
                    }
                    else
                    {
                        BorderWidth = 3;
                    }
                }
                // The border may take at most a quarter of each side of Box. Example: Box 20x12
                // with a border of 5 passes the width cap of 5, then the height cap cuts it to 3.
                if (BorderWidth > Box.Width * 0.25)
                {
                    BorderWidth = (int)(Box.Width * 0.25);
                }
                if (BorderWidth > Box.Height * 0.25)
                {
                    BorderWidth = (int)(Box.Height * 0.25);
                }
            }

            // Background brush for the box styles and for the unchecked track, chosen by the
            // focus, hover, normal priority.
            RenderBrush CheckBrush = null;
            if (Focused && Item.UseFocus)
            {
                CheckBrush = new RenderBrush(Item.BackFocusColor);
            }
            else if (Over && Item.UseMouseOver)
            {
                CheckBrush = new RenderBrush(Item.BackOverColor);
            }
            else
            {
                CheckBrush = new RenderBrush(Item.BackColor);                
            }
            


            if (Item.CheckboxType == CheckboxTypes.CircleSlide || Item.CheckboxType == CheckboxTypes.SquareSlide)
            {
                // Slide padding is Padding percent of half the inner shorter side of Box, rounded.
                // Example: Box 100x30, border 2 and Padding 20 give (30 − 4) × 0.1 = 2.6, which
                // rounds to 3.
                int NewPadding = (int)Math.Round((Math.Min(Box.Width , Box.Height) - BorderWidth - BorderWidth) * (Item.Padding / 200.0));

                // The track is always twice as wide as it is tall and centred in Box. A box wider
                // than 2:1 sets the track height from its own height, otherwise from half its
                // width.
                float SlideRatio = 2.0f;
                float BoxRatio = (float)Box.Width / (float)Box.Height;
                int SlideSegment = 1;

                if (BoxRatio > SlideRatio)
                {
                    SlideSegment = Box.Height;
                }
                else
                {
                    SlideSegment = Box.Width / 2;
                }

                // Example: Box (0, 0, 100, 30) has a ratio of 3.33, so the segment is 30 and the
                // track is (20, 0, 60, 30). Box (0, 0, 40, 30) gives a segment of 20 and a track
                // of (0, 5, 40, 20).
                Rectangle NewBox = new Rectangle(Box.Left + (Box.Width - SlideSegment * 2) / 2, Box.Top + (Box.Height - SlideSegment) / 2, SlideSegment * 2, SlideSegment);

                // A checked track takes the Checked colour set, following the same focus, hover,
                // normal priority. An unchecked track uses the background brush. CircleSlide fills
                // a pill through Art.FillPill, and SquareSlide fills a rectangle.
                if (Checked)
                {
                    RenderBrush CheckedBrush=null;
                    if (Focused && Item.UseFocus)
                    {
                        CheckedBrush = new RenderBrush(Item.CheckedFocusColor);
                    }
                    else if (Over && Item.UseMouseOver)
                    {
                        CheckedBrush = new RenderBrush(Item.CheckedOverColor);
                    }
                    else
                    {
                        CheckedBrush = new RenderBrush(Item.CheckedColor);
                    }
                    if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                    {
                        Art.FillPill(Canvas, CheckedBrush, NewBox);
                    }
                    else
                    {
                        Canvas.FillRectangle(CheckedBrush, NewBox);
                    }
                    CheckedBrush.Dispose();                    
                }
                else
                {
                    if (Item.CheckboxType == CheckboxTypes.CircleSlide)
                    {
                        Art.FillPill(Canvas, CheckBrush, NewBox);
                    }
                    else
                    {
                        Canvas.FillRectangle(CheckBrush, NewBox);
                    }
                }

                // The inset shadow on the track is drawn only without Shrink, when the box is
                // larger than twice the border, and when Shadows is set. The clip is limited to
                // the track outline, and the cutout is drawn in a box inside the border grown by
                // one pixel each way.
                if (!Shrink && Box.Width - BorderWidth - BorderWidth > 0 && Box.Height - BorderWidth - BorderWidth > 0)
                {
                    if (Item.Shadows)
                    {

                        Canvas.SaveState();
                        RenderPath Path2 = new RenderPath();
                        if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                        {
                            Path2.AddRectangle(NewBox);
                        }
                        else
                        {
                            // The pill outline is two half circles, with the track height as their
                            // diameter: the left one sweeps 180 degrees from 90, the right one 180
                            // degrees from 270, and CloseFigure joins them into a stadium shape.
                            Path2.AddArc(NewBox.Left, NewBox.Top, NewBox.Height, NewBox.Height, 90, 180);
                            Path2.AddArc(NewBox.Right - NewBox.Height, NewBox.Top, NewBox.Height, NewBox.Height, 270, 180);
                            Path2.CloseFigure();
                        }
                        Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                        if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                        {
                            Art.FillCutout(Canvas, ArtColors.ShadowBrush, new Rectangle(NewBox.Left + BorderWidth - 1, NewBox.Top + BorderWidth - 1, NewBox.Width - BorderWidth - BorderWidth + 2, NewBox.Height - BorderWidth - BorderWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        }
                        else
                        {
                            Art.FillPillCutout(Canvas, ArtColors.ShadowBrush, new Rectangle(NewBox.Left + BorderWidth - 1, NewBox.Top + BorderWidth - 1, NewBox.Width - BorderWidth - BorderWidth + 2, NewBox.Height - BorderWidth - BorderWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        }
                        Canvas.RestoreState();
                    }
                }

                // The knob area is the track inset by padding and border, and the knob is a square
                // of side SlideBox.Height. It sits at the right end when checked and at the left
                // end when not. Example: track (20, 0, 60, 30), padding 3 and border 2 give a
                // SlideBox of (25, 5, 50, 20), with the knob at (55, 5, 20, 20) when checked and
                // at (25, 5, 20, 20) when not.
                Rectangle SlideBox = new Rectangle(NewBox.Left + NewPadding + BorderWidth, NewBox.Top + NewPadding + BorderWidth, NewBox.Width - NewPadding - NewPadding - BorderWidth - BorderWidth, NewBox.Height - NewPadding - NewPadding - BorderWidth - BorderWidth);
                RenderBrush ForeBrush = null;
                if (Focused && Item.UseFocus)
                {
                    ForeBrush = new RenderBrush(Item.ForeFocusColor);
                }
                else if (Over && Item.UseMouseOver)
                {
                    ForeBrush = new RenderBrush(Item.ForeOverColor);
                }
                else
                {
                    ForeBrush = new RenderBrush(Item.ForeColor);
                }
                
                Rectangle SlideBox2;
                if (Checked)
                {
                    SlideBox2 = new Rectangle(SlideBox.Right - SlideBox.Height, SlideBox.Top, SlideBox.Height,SlideBox.Height);
                }
                else
                {
                    SlideBox2 = new Rectangle(SlideBox.Left , SlideBox.Top, SlideBox.Height, SlideBox.Height);
                }

                // The knob shadow is the knob moved by the shadow offset times the zooms and
                // clipped to the track outline, so it cannot spill past the track. It is drawn
                // before the knob, so the knob covers its own part.
                if (!Shrink && Item.Shadows)
                {
                    Canvas.SaveState();
                    RenderPath Path2 = new RenderPath();
                    if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                    {
                        Path2.AddRectangle(NewBox);
                    }
                    else
                    {
                        Path2.AddArc(NewBox.Left, NewBox.Top, NewBox.Height, NewBox.Height, 90, 180);
                        Path2.AddArc(NewBox.Right - NewBox.Height, NewBox.Top, NewBox.Height, NewBox.Height, 270, 180);
                        Path2.CloseFigure();
                    }
                    Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                    if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                    {
                        Canvas.FillRectangle(ArtColors.ShadowBrush, new RectangleF(SlideBox2.Left + (int)(Item.ShadowWidth * ZoomX), SlideBox2.Top + (int)(Item.ShadowHeight * ZoomY), SlideBox2.Width, SlideBox2.Height));
                    }
                    else
                    {
                        Canvas.FillEllipse(ArtColors.ShadowBrush, new RectangleF(SlideBox2.Left + (int)(Item.ShadowWidth * ZoomX), SlideBox2.Top + (int)(Item.ShadowHeight * ZoomY), SlideBox2.Width, SlideBox2.Height));
                    }
                    Canvas.RestoreState();
                }
                // SquareSlide knobs are filled squares and CircleSlide knobs are filled circles,
                // in the Fore colour set.
                if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                {
                    Canvas.FillRectangle(ForeBrush, SlideBox2);
                }
                else
                {
                    Canvas.FillEllipse(ForeBrush, SlideBox2);
                }
                ForeBrush.Dispose();

                // The border pen colour follows the focus, hover, normal priority, and Dotted and
                // Dashed set the dash style. The border is drawn last, over track, shadow and
                // knob.
                if (BorderWidth > 0)
                {
                    RenderPen NewPen = null;
                    if (Focused && Item.UseFocus)
                    {
                        NewPen = new RenderPen(Item.BorderFocusColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    else if (Over && Item.UseMouseOver)
                    {
                        NewPen = new RenderPen(Item.BorderOverColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    else
                    {
                        NewPen = new RenderPen(Item.BorderColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    switch (Item.BorderType)
                    {
                        case BorderTypes.Dotted:
                            NewPen.DashStyle = DashStyle.Dot;
                            break;
                        case BorderTypes.Dashed:
                            NewPen.DashStyle = DashStyle.Dash;
                            break;
                    }
                    if (Item.CheckboxType != CheckboxTypes.CircleSlide)
                    {
                        // The outline is inset by half the pen width, truncated, and narrowed by
                        // the full width. Example: track (20, 0, 60, 30) with border 3 is stroked
                        // on (21, 1, 57, 27).
                        Canvas.DrawRectangle(NewPen, new Rectangle(NewBox.X + BorderWidth / 2, NewBox.Y + BorderWidth / 2, NewBox.Width - BorderWidth, NewBox.Height - BorderWidth));
                    }
                    else
                    {
                        Art.DrawPill(Canvas, NewPen, new Rectangle(NewBox.X + BorderWidth / 2, NewBox.Y + BorderWidth / 2, NewBox.Width - BorderWidth, NewBox.Height - BorderWidth));
                    }
                    NewPen.Dispose();
                }
            }
            else
            {
                // Box-style padding is Padding percent of the inner shorter side, so it is twice
                // as large as in the slide styles for the same Padding. Example: Box 30x30, border
                // 2 and Padding 10 give 26 × 0.1 = 2.6, rounded to 3. Math.Round rounds halves to
                // even, so 2.5 gives 2.
                int NewPadding = (int)Math.Round((Math.Min(Box.Width , Box.Height) - BorderWidth - BorderWidth) * (Item.Padding / 100.0));

                // Circle draws a round background. Every other box style, Tick and Cross included,
                // draws a rectangle.
                if (Item.CheckboxType == CheckboxTypes.Circle)  //Circles
                {
                    Canvas.FillEllipse(CheckBrush, Box);
                }
                else  //square
                {
                    Canvas.FillRectangle(CheckBrush, Box);
                }

                // As in the slide styles, the inset shadow needs no Shrink, room inside the border
                // and Shadows set. Art.FillEllipseCutout serves Circle, and Art.FillCutout serves
                // every other style.
                if (!Shrink && Box.Width - BorderWidth - BorderWidth > 0 && Box.Height - BorderWidth - BorderWidth > 0)
                {
                    if (Item.Shadows)
                    {
                        Canvas.SaveState();
                        RenderPath Path2 = new RenderPath();
                        switch (Item.CheckboxType)
                        {
                            case CheckboxTypes.Circle:
                                Path2.AddEllipse(Box);
                                break;
                            default:
                                Path2.AddRectangle(Box);
                                break;
                        }

                        Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                        if (Item.CheckboxType == CheckboxTypes.Circle)
                        {
                            Art.FillEllipseCutout(Canvas, ArtColors.ShadowBrush, new Rectangle(Box.Left + BorderWidth - 1, Box.Top + BorderWidth - 1, Box.Width - BorderWidth - BorderWidth + 2, Box.Height - BorderWidth - BorderWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        }
                        else
                        {
                            Art.FillCutout(Canvas, ArtColors.ShadowBrush, new Rectangle(Box.Left + BorderWidth - 1, Box.Top + BorderWidth - 1, Box.Width - BorderWidth - BorderWidth + 2, Box.Height - BorderWidth - BorderWidth + 2), (int)(Item.ShadowWidth * ZoomX), (int)(Item.ShadowHeight * ZoomY));
                        }
                        Canvas.RestoreState();
                    }
                }

                // The checked mark is clipped to the box outline and drawn inside it, inset by
                // padding and border. With no inner space left after the border, nothing is drawn.
                if (Checked)
                {
                    if (Box.Width - BorderWidth - BorderWidth > 0 && Box.Height - BorderWidth - BorderWidth > 0)
                    {
                        RenderBrush ForeBrush = null;
                        // For TickAndCross, the checked tick takes the Checked colour set, and its
                        // unchecked cross below uses the Fore colours. Every other style draws its
                        // checked mark in the Fore colours.
                        if (Item.CheckboxType == CheckboxTypes.TickAndCross)
                        {
                            if (Focused && Item.UseFocus)
                            {
                                ForeBrush = new RenderBrush(Item.CheckedFocusColor);
                            }
                            else if (Over && Item.UseMouseOver)
                            {
                                ForeBrush = new RenderBrush(Item.CheckedOverColor);
                            }
                            else
                            {
                                ForeBrush = new RenderBrush(Item.CheckedColor);
                            }
                        }
                        else
                        {
                            if (Focused && Item.UseFocus)
                            {
                                ForeBrush = new RenderBrush(Item.ForeFocusColor);
                            }
                            else if (Over && Item.UseMouseOver)
                            {
                                ForeBrush = new RenderBrush(Item.ForeOverColor);
                            }
                            else
                            {
                                ForeBrush = new RenderBrush(Item.ForeColor);
                            }
                        }

                        Canvas.SaveState();
                        RenderPath Path2 = new RenderPath();
                        switch (Item.CheckboxType)
                        {
                            case CheckboxTypes.Circle:
                                Path2.AddEllipse(Box);
                                break;
                            default:
                                Path2.AddRectangle(Box);
                                break;
                        }

                        Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                        // Example: Box (0, 0, 30, 30) with padding 3 and border 2 gives a mark box
                        // of (5, 5, 20, 20).
                        Rectangle NewBox = new Rectangle(Box.Left + NewPadding + BorderWidth, Box.Top + NewPadding + BorderWidth, Box.Width - NewPadding - NewPadding - BorderWidth - BorderWidth, Box.Height - NewPadding - NewPadding - BorderWidth - BorderWidth);
                        if (Item.CheckboxType == CheckboxTypes.Tick || Item.CheckboxType == CheckboxTypes.TickAndCross)
                        {
                            // The tick box is moved down by 4 percent of its height and scaled to
                            // 95 percent of its width and 103 percent of its height. A 20x20 box
                            // becomes (5, 5, 19, 20) in the example above. The shadow copy is
                            // moved by the shadow offset times the zooms.
                            NewBox = new Rectangle(NewBox.Left + (int)(NewBox.Width * 0), NewBox.Top + (int)(NewBox.Height * 0.04), (int)(NewBox.Width * 0.95), (int)(NewBox.Height * 1.03));
                            if (!Shrink)
                            {
                                if (Item.Shadows)
                                {
                                    Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Tick, new RectangleF(NewBox.Left + (int)(Item.ShadowWidth * ZoomX), NewBox.Top + (int)(Item.ShadowHeight * ZoomY), NewBox.Width, NewBox.Height)));
                                }
                            }
                            Canvas.FillPath(ForeBrush, ArtSymbols.Get(Symbols.Tick, NewBox));
                        }
                        else if (Item.CheckboxType == CheckboxTypes.Cross)
                        {
                            // The cross box is inset by 4 percent each way and scaled to 92
                            // percent, so the 20x20 example becomes (5, 5, 18, 18).
                            NewBox = new Rectangle(NewBox.Left + (int)(NewBox.Width * 0.04), NewBox.Top + (int)(NewBox.Height * 0.04), (int)(NewBox.Width * 0.92), (int)(NewBox.Height * 0.92));
                            if (!Shrink)
                            {
                                if (Item.Shadows)
                                {
                                    Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Cross, new RectangleF(NewBox.Left + (int)(Item.ShadowWidth * ZoomX), NewBox.Top + (int)(Item.ShadowHeight * ZoomY), NewBox.Width, NewBox.Height)));
                                }
                            }
                            Canvas.FillPath(ForeBrush, ArtSymbols.Get(Symbols.Cross, NewBox));
                        }
                        else if (Item.CheckboxType == CheckboxTypes.Square)
                        {
                            // The Square style fills the whole padded box, with FillFlatRectangle
                            // for both the shadow copy and the mark.
                            if (!Shrink)
                            {
                                if (Item.Shadows)
                                {
                                    Canvas.FillFlatRectangle(ArtColors.ShadowBrush, new Rectangle(NewBox.Left + (int)(Item.ShadowWidth * ZoomX), NewBox.Top + (int)(Item.ShadowHeight * ZoomY), NewBox.Width, NewBox.Height));
                                }
                            }
                            Canvas.FillFlatRectangle(ForeBrush, NewBox);
                        }
                        else if (Item.CheckboxType == CheckboxTypes.Circle)
                        {
                            if (!Shrink)
                            {
                                if (Item.Shadows)
                                {
                                    Canvas.FillEllipse(ArtColors.ShadowBrush, new RectangleF(NewBox.Left + (int)(Item.ShadowWidth * ZoomX), NewBox.Top + (int)(Item.ShadowHeight * ZoomY), NewBox.Width, NewBox.Height));
                                }
                            }
                            Canvas.FillEllipse(ForeBrush, NewBox);
                        }
                        Canvas.RestoreState();
                        ForeBrush.Dispose();
                    }
                }
                else
                {
                    // Unchecked, only TickAndCross draws a mark, which is a cross in the Fore
                    // colours. Every other style shows just its background, shadow and border.
                    if (Item.CheckboxType == CheckboxTypes.TickAndCross)
                    {
                        if (Box.Width - BorderWidth - BorderWidth > 0 && Box.Height - BorderWidth - BorderWidth > 0)
                        {
                            RenderBrush ForeBrush = null;
                            if (Focused && Item.UseFocus)
                            {
                                ForeBrush = new RenderBrush(Item.ForeFocusColor);
                            }
                            else if (Over && Item.UseMouseOver)
                            {
                                ForeBrush = new RenderBrush(Item.ForeOverColor);
                            }
                            else
                            {
                                ForeBrush = new RenderBrush(Item.ForeColor);
                            }

                            Canvas.SaveState();
                            RenderPath Path2 = new RenderPath();
                            switch (Item.CheckboxType)
                            {
                                case CheckboxTypes.Circle:
                                    Path2.AddEllipse(Box);
                                    break;
                                default:
                                    Path2.AddRectangle(Box);
                                    break;
                            }

                            Canvas.ClipPath(Path2, ZalneMex.Render.GraphicsClipTypes.Intersect);
                            Rectangle NewBox = new Rectangle(Box.Left + NewPadding + BorderWidth, Box.Top + NewPadding + BorderWidth, Box.Width - NewPadding - NewPadding - BorderWidth - BorderWidth, Box.Height - NewPadding - NewPadding - BorderWidth - BorderWidth);
                            if (Item.CheckboxType == CheckboxTypes.Circle || Item.CheckboxType == CheckboxTypes.TickAndCross)
                            {
                                NewBox = new Rectangle(NewBox.Left + (int)(NewBox.Width * 0.04), NewBox.Top + (int)(NewBox.Height * 0.04), (int)(NewBox.Width * 0.92), (int)(NewBox.Height * 0.92));
                                if (!Shrink)
                                {
                                    if (Item.Shadows)
                                    {
                                        Canvas.FillPath(ArtColors.ShadowBrush, ArtSymbols.Get(Symbols.Cross, new RectangleF(NewBox.Left + (int)(Item.ShadowWidth * ZoomX), NewBox.Top + (int)(Item.ShadowHeight * ZoomY), NewBox.Width, NewBox.Height)));
                                    }
                                }
                                Canvas.FillPath(ForeBrush, ArtSymbols.Get(Symbols.Cross, NewBox));
                            }
                            Canvas.RestoreState();
                            ForeBrush.Dispose();
                        }
                    }
                }

                // The border pen follows the same colour priority and dash rules as the slide
                // border. Circle strokes an ellipse and every other style a rectangle, both inset
                // by half the pen width.
                if (BorderWidth > 0)
                {
                    RenderPen NewPen = null;
                    if (Focused && Item.UseFocus)
                    {
                        NewPen = new RenderPen(Item.BorderFocusColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    else if (Over && Item.UseMouseOver)
                    {
                        NewPen = new RenderPen(Item.BorderOverColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    else
                    {
                        NewPen = new RenderPen(Item.BorderColor, (float)BorderWidth);
                        NewPen.LineJoin = LineJoin.MiterClipped;
                    }
                    switch (Item.BorderType)
                    {
                        case BorderTypes.Dotted:
                            NewPen.DashStyle = DashStyle.Dot;
                            break;
                        case BorderTypes.Dashed:
                            NewPen.DashStyle = DashStyle.Dash;
                            break;
                    }
                    if (Item.CheckboxType == CheckboxTypes.Circle)
                    {
                        Canvas.DrawEllipse(NewPen, new Rectangle(Box.X + BorderWidth / 2, Box.Y + BorderWidth / 2, Box.Width - BorderWidth, Box.Height - BorderWidth));
                    }
                    else
                    {
                        Canvas.DrawRectangle(NewPen, new Rectangle(Box.X + BorderWidth / 2, Box.Y + BorderWidth / 2, Box.Width - BorderWidth, Box.Height - BorderWidth));
                    }
                    NewPen.Dispose();
                }

                CheckBrush.Dispose();
            }
        }

        /// <summary>
        /// Renders one checkbox state into a new bitmap of the given size and returns it for the
        /// caller to dispose. The box covers the whole image, the canvas uses VerySmooth, and
        /// Shrink is false, so shadows follow Item.Shadows.
        /// </summary>
        public static RenderImage CheckboxImage(InputCheckbox Item, Size Size, double ZoomX, double ZoomY, bool Checked, bool Over, bool Focused)
        {
            RenderImage NewImage = new RenderImage(Size.Width, Size.Height);
            RenderGraphics g = RenderGraphics.FromImage(NewImage);
            g.VerySmooth();
            PNGRender.DrawCheckbox(g, Item, new Rectangle(0, 0, Size.Width, Size.Height), ZoomX, ZoomY, Checked, Over, Focused, false);
            g.Dispose();
            return NewImage;
        }

        /// <summary>
        /// Exports a checkbox as six state slots in a fixed order: unchecked normal, focus and
        /// hover, then checked normal, focus and hover. With embedded output the list always has
        /// six entries, with null in the focus slots when UseFocus is off and in the hover slots
        /// when UseMouseOver is off. File output writes "Checkbox_", "CheckboxFocus_",
        /// "CheckboxOver_", "CheckboxChecked_", "CheckboxFocusChecked_" and "CheckboxOverChecked_"
        /// PNGs for the enabled states, and the returned list then holds no image data.
        /// </summary>
        public static List<string> Checkbox(ISceneHolder MyMovie, InputCheckbox NewCheckbox, string ItemName, double MaxZoomX, double MaxZoomY, double MaxZoom, double AveRatio, float Quality, string ImageFolder, WebAppExport App)
        {
            RenderImage NewImage;
            List<string> Data = new List<string>();

            bool AllowEmbedded = false;
            if (App != null && App.AllowEmbeddedImages)
            {
                AllowEmbedded = true;
            }

            // Same sizing as Text and Button: Quality × 100 × zoom, rounded up, then scaled down
            // on both sides to fit the scene width and then the scene height.
            Size DSize = new Size((int)Math.Ceiling(Quality * 100 * MaxZoomX), (int)Math.Ceiling(Quality * 100 * MaxZoomY));
            float DSizeScale = 1.0f;
            if (DSize.Width > MyMovie.Width)
            {
                DSizeScale = (float)MyMovie.Width / (float)DSize.Width;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }
            if (DSize.Height > MyMovie.Height)
            {
                DSizeScale = (float)MyMovie.Height / (float)DSize.Height;
                DSize.Width = (int)(DSizeScale * DSize.Width);
                DSize.Height = (int)(DSizeScale * DSize.Height);
            }

            // A zoom of exactly zero writes the same slots and file names as a full render, each
            // holding a 1x1 placeholder.
            if (MaxZoom == 0)
            {
                NewImage = new RenderImage(1, 1);
                if (AllowEmbedded)
                {
                    Data.Add(NewImage.SavePNGToBase64(8));

                    if (NewCheckbox.UseFocus)
                    {
                        Data.Add(NewImage.SavePNGToBase64(8));
                    }
                    else
                    {
                        Data.Add(null);
                    }
                    if (NewCheckbox.UseMouseOver)
                    {
                        Data.Add(NewImage.SavePNGToBase64(8));
                    }
                    else
                    {
                        Data.Add(null);
                    }

                    //Checked
                    Data.Add(NewImage.SavePNGToBase64(8));

                    if (NewCheckbox.UseFocus)
                    {
                        Data.Add(NewImage.SavePNGToBase64(8));
                    }
                    else
                    {
                        Data.Add(null);
                    }
                    if (NewCheckbox.UseMouseOver)
                    {
                        Data.Add(NewImage.SavePNGToBase64(8));
                    }
                    else
                    {
                        Data.Add(null);
                    }
                }
                else
                {
                    NewImage.Save(ImageFolder + "Checkbox_" + GetPngFilename(ItemName), ImageFormat.Png);

                    if (NewCheckbox.UseFocus)
                    {
                        NewImage.Save(ImageFolder + "CheckboxFocus_" + GetPngFilename(ItemName), ImageFormat.Png);
                    }
                    if (NewCheckbox.UseMouseOver)
                    {
                        NewImage.Save(ImageFolder + "CheckboxOver_" + GetPngFilename(ItemName), ImageFormat.Png);
                    }

                    NewImage.Save(ImageFolder + "CheckboxChecked_" + GetPngFilename(ItemName), ImageFormat.Png);
                    if (NewCheckbox.UseFocus)
                    {
                        NewImage.Save(ImageFolder + "CheckboxFocusChecked_" + GetPngFilename(ItemName), ImageFormat.Png);
                    }
                    if (NewCheckbox.UseMouseOver)
                    {
                        NewImage.Save(ImageFolder + "CheckboxOverChecked_" + GetPngFilename(ItemName), ImageFormat.Png);
                    }
                }
                NewImage.Dispose();
            }
            else
            {
                // Every state is drawn at zoom 1.0 into DSize, so border widths and shadow offsets
                // are taken as pixels. The three flags are Checked, Over and Focused, in that
                // order.
                NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, false, false, false);
                if (AllowEmbedded)
                {
                    Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "Checkbox_" + GetPngFilename(ItemName));
                }
                NewImage.Dispose();

                // The focus state passes Focused true and Over false, so it shows the focus
                // colours even where hover colours exist.
                if (NewCheckbox.UseFocus)
                {
                    NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, false, false, true);
                    if (AllowEmbedded)
                    {
                        Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveRenderImage(NewImage, ImageFolder + "CheckboxFocus_" + GetPngFilename(ItemName));
                    }
                    NewImage.Dispose();
                }
                else
                {
                    // The null entry is added whether or not embedding is on, which keeps the slot
                    // positions fixed in the embedded list.
                    Data.Add(null);
                }         
                
                if (NewCheckbox.UseMouseOver)
                {
                    NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, false, true, false);
                    if (AllowEmbedded)
                    {
                        Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveRenderImage(NewImage, ImageFolder + "CheckboxOver_" + GetPngFilename(ItemName));
                    }
                    NewImage.Dispose();
                }
                else
                {
                    Data.Add(null);
                }

                //Checked
                NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, true, false, false);
                // The checked states repeat the unchecked sequence with Checked true, in the same
                // focus-then-hover order.
                if (AllowEmbedded)
                {
                    Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                }
                else
                {
                    ImageCompress.SaveRenderImage(NewImage, ImageFolder + "CheckboxChecked_" + GetPngFilename(ItemName));
                }
                NewImage.Dispose();

                if (NewCheckbox.UseFocus)
                {
                    NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, true, false, true);
                    if (AllowEmbedded)
                    {
                        Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveRenderImage(NewImage, ImageFolder + "CheckboxFocusChecked_" + GetPngFilename(ItemName));
                    }
                    NewImage.Dispose();
                }
                else
                {
                    Data.Add(null);
                }

                if (NewCheckbox.UseMouseOver)
                {
                    NewImage = PNGRender.CheckboxImage(NewCheckbox, DSize, 1.0, 1.0, true, true, false);
                    if (AllowEmbedded)
                    {
                        Data.Add(ImageCompress.SaveBase64Image(NewImage, DalraNia.Animation.ImageExport.ImageExportAuto));
                    }
                    else
                    {
                        ImageCompress.SaveRenderImage(NewImage, ImageFolder + "CheckboxOverChecked_" + GetPngFilename(ItemName));
                    }
                    NewImage.Dispose();
                }
                else
                {
                    Data.Add(null);
                }
            }
            // Every bitmap made above has already been disposed, so the list carries only strings
            // and nulls.
            return Data;
        }
    }
}
