/*
 * Static drawing helpers for owner-drawn WinForms controls: rounded shapes, text fitted to a box,
 * cached fonts, centred images and buttons drawn by PushButtonState. Rounded shapes get their
 * corner size from the static Corner, capped by a fraction of the box's smaller side, and build
 * their outlines with GraphicsPath arcs. Text helpers shrink the font by 10% per step until the
 * text fits, and take fonts from per-size caches. DrawButton combines the fill, outline and cutout
 * helpers with a brush and pen from ArtColors. All settings are shared static fields, so changing
 * one affects every later drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Uninstall.Utilities
{
    internal class Art
    {
        #region Static Variables
        public static float TextHeight = 16;

        /// <summary>
        /// Font family for every font the caches create. Sizes already cached keep their old family
        /// after this changes, because the caches are keyed only by size.
        /// </summary>
        public static string FontName = "MS Sans Serif";

        /// <summary>
        /// Largest corner radius in pixels; each shape uses twice this as the arc diameter, before
        /// capping.
        /// </summary>
        public static int Corner = 15;

        /// <summary>
        /// Corner diameter is limited to Smallest * CornerFit * 2, so 0.2 allows at most 40% of the
        /// box's smaller side.
        /// </summary>
        private static float DefaultCornerFit = 0.2f;

        /// <summary>
        /// Shadow shift in pixels, used by FillRoundCutout.
        /// </summary>
        public static int ShadowOffset = 2;
        /// <summary>
        /// Shared translucent black shadow brush and pen; callers must not dispose them.
        /// </summary>
        public static Brush ShadowBrush = new SolidBrush(Color.FromArgb(75, 0, 0, 0));
        public static Pen ShadowPen = new Pen(Color.FromArgb(75, 0, 0, 0));
        #endregion

        #region Overall Art

        /// <summary>
        /// Adds the same amount to R, G and B, clamping each to 0..255 and keeping alpha. For
        /// example, (250,100,0) with +20 gives (255,120,20).
        /// </summary>
        public static Color Adjust(Color NewColor,int Adjustment)
        {
            int R = NewColor.R + Adjustment;
            int G = NewColor.G + Adjustment;
            int B = NewColor.B + Adjustment;
            if (R < 0) { R = 0; }
            if (G < 0) { G = 0; }
            if (B < 0) { B = 0; }
            if (R > 255) { R = 255; }
            if (G > 255) { G = 255; }
            if (B > 255) { B = 255; }
            return Color.FromArgb(NewColor.A,R,G,B);
        }

        public static void FillLeftRoundRectangle(Graphics Canvas, Brush B, Rectangle Box)
        {
            FillLeftRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }

        /// <summary>
        /// Fills a shape that is rounded on the left side only: a top-left arc, a straight right
        /// edge and a bottom-left arc. FillPath closes the open figure.
        /// </summary>
        public static void FillLeftRoundRectangle(Graphics Canvas, Brush B, Rectangle Box,float CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                // Example: with Corner 15 and a 100x40 box at CornerFit 0.2, 30 exceeds 40*0.2*2 =
                // 16, so the diameter becomes 16. The floor of 1 keeps tiny boxes from getting a
                // zero-sized arc.
                int RealC = Art.Corner * 2;
                int Smallest = Math.Min(Box.Width, Box.Height);
                if (RealC > Smallest * CornerFit * 2) { RealC = (int)(Smallest * CornerFit * 2); };
                if (RealC < 1) { RealC = 1; }
                GraphicsPath Path = new GraphicsPath();
                AddArc(Path, Box.Left, Box.Top, RealC, RealC, 180, 90);
                Path.AddLine(Box.Right, Box.Top, Box.Right, Box.Bottom);
                AddArc(Path, Box.Left, Box.Bottom - RealC, RealC, RealC, 90, 90);
                Canvas.FillPath(B, Path);
            }
        }

        public static void FillRoundCutout(Graphics Canvas, Brush B, Rectangle Box)
        {
            FillRoundCutout(Canvas, B, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Paints an inner shadow along the top and left edges. The path holds the rounded box and
        /// a copy shifted by ShadowOffset, and the path's default alternate fill mode leaves their
        /// overlap unfilled, so only a thin band remains.
        /// </summary>
        public static void FillRoundCutout(Graphics Canvas, Brush B, Rectangle Box, float CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int RealC = Art.Corner * 2;
                int Smallest = Math.Min(Box.Width, Box.Height);
                if (RealC > Smallest * CornerFit * 2) { RealC = (int)(Smallest * CornerFit * 2); };
                if (RealC < 1) { RealC = 1; }
                // Clipping to Box hides the parts of the shifted copy that extend past the right
                // and bottom edges. The caller's clip is restored afterwards.
                Region OldR = Canvas.Clip;
                Canvas.Clip = new Region(Box);
                GraphicsPath Path = new GraphicsPath();
                AddArc(Path, Box.Left, Box.Top, RealC, RealC, 180, 90);
                AddArc(Path, Box.Right - RealC, Box.Top, RealC, RealC, 270, 90);
                AddArc(Path, Box.Right - RealC, Box.Bottom - RealC, RealC, RealC, 0, 90);
                AddArc(Path, Box.Left, Box.Bottom - RealC, RealC, RealC, 90, 90);
                Path.CloseFigure();
                AddArc(Path, Box.Left + ShadowOffset, Box.Top + ShadowOffset, RealC, RealC, 180, 90);
                AddArc(Path, Box.Right - RealC + ShadowOffset, Box.Top + ShadowOffset, RealC, RealC, 270, 90);
                // The bottom-right arc is not shifted, so the band narrows toward that corner.
                AddArc(Path, Box.Right - RealC, Box.Bottom - RealC, RealC, RealC, 0, 90);
                AddArc(Path, Box.Left + ShadowOffset, Box.Bottom - RealC + ShadowOffset, RealC, RealC, 90, 90);
                Path.CloseFigure();
                Canvas.FillPath(B, Path);
                Canvas.Clip = OldR;
            }
        }

        public static void DrawRoundRectangle(Graphics Canvas, Pen P, Rectangle Box)
        {
            DrawRoundRectangle(Canvas, P, Box, DefaultCornerFit);
        }

        /// <summary>
        /// Outlines a rectangle with all four corners rounded, using the same corner capping as the
        /// fill helpers; CloseFigure joins the last arc back to the first.
        /// </summary>
        public static void DrawRoundRectangle(Graphics Canvas, Pen P, Rectangle Box,float CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int RealC = Art.Corner * 2;
                int Smallest = Math.Min(Box.Width, Box.Height);
                if (RealC > Smallest * CornerFit * 2)
                {
                    RealC = (int)(Smallest * CornerFit * 2);
                };
                if (RealC < 1) { RealC = 1; }
                int C = RealC / 2;
                GraphicsPath Path = new GraphicsPath();
                AddArc(Path, Box.Left, Box.Top, RealC, RealC, 180, 90);
                AddArc(Path, Box.Right - RealC, Box.Top, RealC, RealC, 270, 90);
                AddArc(Path, Box.Right - RealC, Box.Bottom - RealC, RealC, RealC, 0, 90);
                AddArc(Path, Box.Left, Box.Bottom - RealC, RealC, RealC, 90, 90);
                Path.CloseFigure();
                Canvas.DrawPath(P, Path);
            }
        }

        /// <summary>
        /// Adds an arc after turning a negative width or height into a positive one by moving the
        /// origin and mirroring the angles. The sweep passed on works out to T - Start. For
        /// example, Start 180 and Sweep 90 with a negative height become Start 180 and T 90, giving
        /// a sweep of -90.
        /// </summary>
        private static void AddArc(GraphicsPath Path,
            int Left, int Top, int Width, int Height,
            float Start, float Sweep)
        {
            float T = Start + Sweep;
            // Flipping vertically mirrors angles about the horizontal axis (a becomes 360 - a).
            if (Height < 0)
            {
                Top += Height;
                Height = -Height;
                Start = 360 - Start;
                T = 360 - T;
            }
            // Flipping horizontally mirrors angles about the vertical axis (a becomes 180 - a).
            if (Width < 0)
            {
                Left += Width;
                Width = -Width;
                Start = 180 - Start;
                T = 180 - T;
            };

            Path.AddArc(Left, Top, Width, Height, Start, T + 360 - (Start + 360));
        }

        public static void FillRoundRectangle(Graphics Canvas, Brush B, Rectangle Box)
        {
            FillRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }

        /// <summary>
        /// Fills a rectangle with all four corners rounded. The arcs go straight to GraphicsPath,
        /// and the open figure is closed by FillPath.
        /// </summary>
        public static void FillRoundRectangle(Graphics Canvas, Brush B, Rectangle Box,float CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int RealC = Art.Corner * 2;
                int Smallest = Math.Min(Box.Width, Box.Height);
                if (RealC > Smallest * CornerFit * 2) { RealC = (int)(Smallest * CornerFit * 2); };
                if (RealC < 1) { RealC = 1; }
                int C = RealC / 2;
                GraphicsPath Path = new GraphicsPath();
                Path.AddArc(Box.Left, Box.Top, RealC, RealC, 180, 90);
                Path.AddArc(Box.Right - RealC, Box.Top, RealC, RealC, 270, 90);
                Path.AddArc(Box.Right - RealC, Box.Bottom - RealC, RealC, RealC, 0, 90);
                Path.AddArc(Box.Left, Box.Bottom - RealC, RealC, RealC, 90, 90);
                Canvas.FillPath(B, Path);
            }
        }
        #endregion

        #region Text

        /// <summary>
        /// Shared typographic format: it measures trailing spaces, does not clip and trims at word
        /// boundaries. Left alignment is used by the left-aligned text helpers.
        /// </summary>
        public static StringFormat SFormat = LoadSFormat();
        private static StringFormat LoadSFormat()
        {
            StringFormat SF = new StringFormat(StringFormat.GenericTypographic);
            SF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
            SF.Trimming = StringTrimming.Word;
            return SF;
        }

        /// <summary>
        /// Same settings as SFormat, plus horizontal centring, for the centred text helpers.
        /// </summary>
        public static StringFormat SCFormat = LoadSCFormat();
        private static StringFormat LoadSCFormat()
        {
            StringFormat SF = new StringFormat(StringFormat.GenericTypographic);
            SF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
            SF.Alignment = StringAlignment.Center;
            SF.Trimming = StringTrimming.Word;
            return SF;
        }

        /// <summary>
        /// Draws text at the top-left of Box, shrinking the font until the text fits. Null text or
        /// a negative box size draws nothing.
        /// </summary>
        public static void DrawTextLeft(Graphics Canvas, string Text, float FontSize, Brush B, Rectangle Box)
        {
            if (Text != null && Box.Width >= 0 && Box.Height >= 0)
            {
                Font F = GetFont(FontSize);
                SizeF Size;
                // Text without a space cannot wrap, so its height limit is 1.3 times the font
                // size, about one line. Other text may wrap and is limited by the box height.
                if (Text.IndexOf(' ') == -1)
                {
                    float Max = FontSize * 1.3f;
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    // Each step cuts the size by 10% (16, 14.4, 12.96...) and stops once the size
                    // is 4 or less, even if the text still does not fit.
                    while (FontSize > 4 && (Size.Height > Max || Size.Width > Box.Width))
                    {
                        FontSize = FontSize * 0.9f;
                        F = GetFont(FontSize);
                        Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    }
                }
                else
                {
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    while (FontSize > 4 && (Size.Height > Box.Height || Size.Width > Box.Width))
                    {
                        FontSize = FontSize * 0.9f;
                        F = GetFont(FontSize);
                        Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    }
                }
                // The drawing rectangle is exactly as tall as the measured text plus one pixel, so
                // the text stays at the top of Box.
                Canvas.DrawString(Text, F, B, new Rectangle(Box.Left, Box.Top, Box.Width, (int)Math.Round(Size.Height) + 1), SFormat);
            }
        }

        /// <summary>
        /// Fits text the same way as DrawTextLeft, then centres it vertically while keeping it
        /// left-aligned.
        /// </summary>
        public static void DrawTextInCenterLeft(Graphics Canvas, string Text, float FontSize, Brush B, Rectangle Box)
        {
            if (Text != null && Box.Width >= 0 && Box.Height >= 0)
            {
                Font F = GetFont(FontSize);
                SizeF Size;
                if (Text.IndexOf(' ') == -1)
                {
                    float Max = FontSize * 1.3f;
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    while (FontSize > 4 && (Size.Height > Max || Size.Width > Box.Width))
                    {
                        FontSize = FontSize * 0.9f;
                        F = GetFont(FontSize);
                        Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    }
                }
                else
                {
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    while (FontSize > 4 && (Size.Height > Box.Height || Size.Width > Box.Width))
                    {
                        FontSize = FontSize * 0.9f;
                        F = GetFont(FontSize);
                        Size = Canvas.MeasureString(Text, F, (int)Box.Width, SFormat);
                    }
                }
                // Vertical centring offset: for a 40-pixel box and 16-pixel-high text, the text
                // starts 12 pixels down.
                Canvas.DrawString(Text, F, B, new Rectangle(Box.Left, Box.Top + (int)Math.Round((Box.Height - Size.Height) / 2), Box.Width, (int)Math.Round(Size.Height) + 1), SFormat);
            }
        }

        /// <summary>
        /// Font caches keyed by exact pixel size, one per style. Fonts are shared and never
        /// removed, so callers must not dispose them, and each distinct size from text shrinking
        /// adds an entry.
        /// </summary>
        private static Dictionary<float, Font> MySystemFonts = new Dictionary<float, Font>();

        private static Dictionary<float, Font> MySystemFontsBold = new Dictionary<float, Font>();

        /// <summary>
        /// Returns a cached bold font of FontName in pixel units, creating it on first use; sizes
        /// below 1 become 1.
        /// </summary>
        public static Font GetFontBold(float FSize)
        {
            float S = FSize;
            if (S < 1) { S = 1; }
            if (MySystemFontsBold.ContainsKey(S))
            {
                return MySystemFontsBold[S];
            }
            else
            {
                Font F = new Font(FontName, S, FontStyle.Bold, GraphicsUnit.Pixel);
                MySystemFontsBold.Add(S, F);
                return F;
            }
        }

        /// <summary>
        /// Regular-weight version of the cached font lookup; sizes below 1 become 1.
        /// </summary>
        public static Font GetFont(float FSize)
        {
            float S = FSize;
            if (S < 1) { S = 1; }
            if (MySystemFonts.ContainsKey(S))
            {
                return MySystemFonts[S];
            }
            else
            {
                Font F = new Font(FontName, S, FontStyle.Regular, GraphicsUnit.Pixel);
                MySystemFonts.Add(S, F);
                return F;
            }
        }

        /// <summary>
        /// Same lookup as GetFontBold and uses the same cache, so both return the same Font object
        /// for a given size.
        /// </summary>
        public static Font GetBoldFont(float FSize)
        {
            float S = FSize;
            if (S < 1) { S = 1; }
            if (MySystemFontsBold.ContainsKey(S))
            {
                return MySystemFontsBold[S];
            }
            else
            {
                Font F = new Font(FontName, S, FontStyle.Bold, GraphicsUnit.Pixel);
                MySystemFontsBold.Add(S, F);
                return F;
            }
        }
        #endregion

        #region Images

        /// <summary>
        /// Turns on anti-aliasing for shapes and text on the canvas.
        /// </summary>
        public static void Smooth(Graphics Canvas)
        {
            Canvas.SmoothingMode = SmoothingMode.AntiAlias;
            Canvas.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        public static void DrawImageInCentre(Graphics Canvas, Bitmap Img, Rectangle Box)
        {
            DrawImageInCentre(Canvas, Img, Box, 0);
        }
        /// <summary>
        /// Draws the image centred in Box, scaled down to fit while keeping its aspect ratio; it is
        /// never enlarged. A null image draws nothing.
        /// </summary>
        public static void DrawImageInCentre(Graphics Canvas, Bitmap Img, Rectangle Box, int Padding)
        {
            if (Img != null)
            {
                if (Padding > 0)
                {
                    // Padding is taken off all four sides.
                    Box = new Rectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);
                }
                float ZF = 1;
                // The scale is chosen to fit the height first and then reduced if the width still
                // overflows. For example, a 200x100 image in a 100x100 box gets ZF 0.5 and is
                // drawn 100x50, 25 pixels down.
                if (Img.Height > Box.Height)
                {
                    ZF = (float)Box.Height / (float)Img.Height;
                }
                if (Img.Width * ZF > Box.Width)
                {
                    ZF = (float)Box.Width / (float)Img.Width;
                }
                    Canvas.DrawImage(Img,Box.Left + (Box.Width - Img.Width * ZF)/2,Box.Top + (Box.Height - Img.Height * ZF)/2,Img.Width*ZF,Img.Height*ZF);

            }
        }
        #endregion

        #region Buttons

        /// <summary>
        /// Draws a push button background for the given state, using a face brush and edge pen from
        /// ArtColors with a corner fit of 0.1. A state not listed here draws nothing.
        /// </summary>
        public static void DrawButton(Graphics Canvas, Rectangle Box, PushButtonState State)
        {
            // The outline box is one pixel smaller so the pen stays inside Box, and the fill box
            // is inset one more pixel so the face sits inside the outline.
            Rectangle ButtonBox = new Rectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            Rectangle ButtonBox2 = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Width - 2, Box.Height - 2);

            // This method disposes the brush and pen after drawing, so ArtColors must hand out
            // objects that nothing else keeps.
            Brush Face = ArtColors.GetButtonFace(ButtonBox, State);
            Pen P = ArtColors.GetButtonEdge(ButtonBox, State);
            switch (State)
            {
                case PushButtonState.Normal:
                    FillRoundRectangle(Canvas, Face, ButtonBox2, 0.1f);
                    DrawRoundRectangle(Canvas, P, ButtonBox, 0.1f);
                    break;
                case PushButtonState.Hot:
                    FillRoundRectangle(Canvas, Face, ButtonBox2, 0.1f);
                    DrawRoundRectangle(Canvas, P, ButtonBox, 0.1f);
     
                    // Hot adds a glow on the upper half. Dif is 7% of the smaller side: an 80x30
                    // Box gives ButtonBox 79x29 and Dif 2, so GlowBox is (2,2,75,10).
                    int Dif = (int)(Math.Min(ButtonBox.Height, ButtonBox.Width) * 0.07);
                         Rectangle GlowBox = new Rectangle(ButtonBox.Left + Dif, ButtonBox.Top + Dif, ButtonBox.Width - Dif * 2, ButtonBox.Height / 2 - Dif - Dif);

                    // A white gradient from alpha 220 at the top to alpha 10 at the bottom (angle
                    // 90); its rectangle is one pixel taller than GlowBox.
                    Brush B = (Brush)new LinearGradientBrush(new Rectangle(GlowBox.Left,GlowBox.Top,GlowBox.Width,GlowBox.Height+1), Color.FromArgb(220, 255, 255, 255), Color.FromArgb(10, 255, 255, 255), 90);
                    FillRoundRectangle(Canvas, B, GlowBox, 0.1f);
                    B.Dispose();
                    break;
                // Pressed fills the whole box and lays the inner shadow cutout on top, so the
                // button looks sunken.
                case PushButtonState.Pressed:
                    FillRoundRectangle(Canvas, Face, ButtonBox, 0.1f);
                    FillRoundCutout(Canvas, ShadowBrush, ButtonBox, 0.1f);
                    break;
                // Disabled draws only a faint outline with the shared shadow pen.
                case PushButtonState.Disabled:
                    DrawRoundRectangle(Canvas, ShadowPen, ButtonBox, 0.1f);
                    break;
            }
            if (Face != null) { Face.Dispose(); };
            if (P != null) { P.Dispose(); };
        }

        #endregion

        /// <summary>
        /// Centres text both ways in Box, shrinking the font by 10% per step until the text fits
        /// the box or the size reaches 4.
        /// </summary>
        public static void DrawTextInCenter(Graphics Canvas, string Text, float FontSize, Brush B, Rectangle Box)
        {
            if (Text != null && Box.Width >= 0 && Box.Height >= 0)
            {
                Font F = GetFont(FontSize);
                SizeF Size = Canvas.MeasureString(Text, F, (int)Box.Width, SCFormat);
                while (FontSize > 4 && (Size.Height > Box.Height || Size.Width > Box.Width))
                {
                    FontSize = FontSize * 0.9f;
                    F = GetFont(FontSize);
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SCFormat);
                }
                Canvas.DrawString(Text, F, B, new Rectangle(Box.Left, Box.Top + (int)Math.Round((Box.Height - Size.Height) / 2), Box.Width, (int)Math.Round(Size.Height) + 1), SCFormat);
            }
        }

        /// <summary>
        /// Bold version of DrawTextInCenter; a font size of exactly 0 draws nothing.
        /// </summary>
        public static void DrawBoldTextInCenter(Graphics Canvas, string Text, float FontSize, Brush B, Rectangle Box)
        {
            if (Text != null && Box.Width >= 0 && Box.Height >= 0 && FontSize != 0)
            {
                Font F = GetFontBold(FontSize);
                SizeF Size = Canvas.MeasureString(Text, F, (int)Box.Width, SCFormat);
                while (FontSize > 4 && (Size.Height > Box.Height || Size.Width > Box.Width))
                {
                    FontSize = FontSize * 0.9f;
                    F = GetFontBold(FontSize);
                    Size = Canvas.MeasureString(Text, F, (int)Box.Width, SCFormat);
                }
                Canvas.DrawString(Text, F, B, new Rectangle(Box.Left, Box.Top + (int)Math.Round((Box.Height - Size.Height) / 2), Box.Width, (int)Math.Round(Size.Height) + 1), SCFormat);
            }
        }

        /// <summary>
        /// Shared translucent white brush; callers must not dispose it.
        /// </summary>
        public static Brush MenuBrush = new SolidBrush(Color.FromArgb(150, 255, 255, 255));
    }
}
