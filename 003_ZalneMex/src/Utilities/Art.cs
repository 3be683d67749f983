// The text, round rectangle, cutout, image and button helpers follow 004_Uninstall's Art, drawing on
// RenderGraphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;

namespace ZalneMex.Utilities
{
    /// <summary>
    /// Static drawing helpers and layout sizes shared by every control. All sizes grow with
    /// InterfaceSize (1..10); the shared pens, brushes and fonts are never disposed here.
    /// </summary>
    public class Art
    {
        #region Static Variables
        public static string FontName = "Segoe UI";

        /// <summary>
        /// Corner radius in pixels before fitting; the arc diameter used in drawing is twice this
        /// value.
        /// </summary>
        public static int Corner = 15;

        /// <summary>
        /// Fraction of the shorter box side that a corner radius may take, so small boxes keep
        /// visible straight edges.
        /// </summary>
        private static float DefaultCornerFit = 0.2f;

        /// <summary>
        /// Pixels the inner figure of a pressed-button cutout is shifted right and down.
        /// </summary>
        public static int ShadowOffset = 2;

        public const double FactorDegree2Radian = Math.PI / 180;

        public static RenderSFormat SFormat = new RenderSFormat(RenderSFormatTypes.Near, true);
        public static RenderSFormat SCFormat = new RenderSFormat(RenderSFormatTypes.Center, true);
        public static RenderSFormat SRFormat = new RenderSFormat(RenderSFormatTypes.Far, true);
        private static RenderSFormat[] MyNoWrapFormats = new RenderSFormat[] { new RenderSFormat(RenderSFormatTypes.Near, false), new RenderSFormat(RenderSFormatTypes.Center, false), new RenderSFormat(RenderSFormatTypes.Far, false) };

        /// <summary>
        /// Built on first use: ArtColors calls Adjust while it initialises, so nothing here may
        /// touch ArtColors before then.
        /// </summary>
        private static RenderPen MyDropPen;
        public static RenderPen DropPen
        {
            get
            {
                if (MyDropPen == null)
                {
                    MyDropPen = new RenderPen(ArtColors.Highlight, 2);
                    MyDropPen.DashStyle = DashStyle.Dash;
                }
                return MyDropPen;
            }
        }
        #endregion

        #region Interface Size
        /// <summary>
        /// Raised after InterfaceSize, the toolbar icons or the toolbar position change, so forms
        /// lay themselves out again with the new sizes.
        /// </summary>
        public static event VEmpty OnInterfaceSizeChanged;

        /// <summary>
        /// Lets the program paint the dialog background (logo, headline) and return the box left
        /// for the dialog's own content.
        /// </summary>
        public static event RectGraphicsRect OnDrawDialogBack;

        /// <summary>
        /// Returns the same content box as OnDrawDialogBack, without painting.
        /// </summary>
        public static event RectRect OnMeasureDialogMenu;

        /// <summary>
        /// Kept in the software settings; 3 until the user picks another size. Callers save the
        /// settings after setting it.
        /// </summary>
        public static int InterfaceSize
        {
            get { return Math.Max(1, Math.Min(10, SoftwareSettings.GetInteger("InterfaceSize", 3))); }
            set
            {
                int NewSize = Math.Max(1, Math.Min(10, value));
                if (NewSize != InterfaceSize)
                {
                    SoftwareSettings.SetInteger("InterfaceSize", NewSize);
                    ResizeInterface();
                }
            }
        }

        /// <summary>
        /// "Left", "Right", "Top" or "Bottom"; RenderForm treats any other value as "Top". Saved
        /// as soon as it is set.
        /// </summary>
        public static string ToolbarPosition
        {
            get { return SoftwareSettings.GetString("ToolbarPosition", "Top"); }
            set
            {
                SoftwareSettings.SetString("ToolbarPosition", value);
                SoftwareSettings.Save();
            }
        }

        /// <summary>
        /// The sizes are computed from InterfaceSize when read, so this only tells the listeners.
        /// </summary>
        public static void ResizeInterface()
        {
            if (OnInterfaceSizeChanged != null) { OnInterfaceSizeChanged(); }
        }

        /// <summary>
        /// Text size in pixels: 12.5 at size 1, 15.5 at the default 3, 26 at 10.
        /// </summary>
        public static float TextHeight { get { return 11 + InterfaceSize * 1.5f; } }
        public static int Gap { get { return 2 + InterfaceSize / 2; } }
        public static int SplitWidth { get { return 4 + InterfaceSize / 2; } }
        public static int DialogButtonHeight { get { return (int)(TextHeight * 2); } }
        public static int DialogButtonWidth { get { return (int)(TextHeight * 6); } }
        public static int ColorPotWidth { get { return (int)(TextHeight * 1.5f); } }
        public static int MenuItemHeight { get { return (int)(TextHeight * 1.6f); } }
        public static int NestItemHeight { get { return (int)(TextHeight * 1.6f); } }
        public static int NestFolderHeight { get { return (int)(TextHeight * 2); } }
        public static int PanelTitleHeight { get { return (int)(TextHeight * 1.8f); } }
        public static int PropertySmallHeight { get { return (int)(TextHeight * 1.6f); } }
        public static int PropertyMediumHeight { get { return (int)(TextHeight * 2.6f); } }
        public static int PropertyLargeHeight { get { return (int)(TextHeight * 4); } }
        public static int PropertyTitleHeight { get { return (int)(TextHeight * 2); } }
        public static int TextItemHeight { get { return (int)(TextHeight * 1.6f); } }
        public static int TimelineItemHeight { get { return (int)(TextHeight * 1.6f); } }
        public static int TimelineSmallItemHeight { get { return (int)(TextHeight * 1.1f); } }
        #endregion

        #region Colours

        /// <summary>
        /// Shifts R, G and B by the same amount and clamps each to 0..255, keeping alpha; e.g.
        /// (250,10,128) with +20 gives (255,30,148).
        /// </summary>
        public static Color Adjust(Color NewColor, int Adjustment)
        {
            int R = Math.Max(0, Math.Min(255, NewColor.R + Adjustment));
            int G = Math.Max(0, Math.Min(255, NewColor.G + Adjustment));
            int B = Math.Max(0, Math.Min(255, NewColor.B + Adjustment));
            return Color.FromArgb(NewColor.A, R, G, B);
        }

        /// <summary>
        /// The average of the two colours, alpha included.
        /// </summary>
        public static Color MixColors(Color A, Color B)
        {
            return Color.FromArgb((A.A + B.A) / 2, (A.R + B.R) / 2, (A.G + B.G) / 2, (A.B + B.B) / 2);
        }

        /// <summary>
        /// Radial gradient from CenterColor to EdgeColor; CenterX and CenterY move the centre by a
        /// percentage (-50..50) of the box's width and height.
        /// </summary>
        public static RenderBrush CreateRadialGradient(Rectangle Box, Color CenterColor, Color EdgeColor, double CenterX, double CenterY)
        {
            Point Center = new Point(Box.Left + Box.Width / 2 + (int)(Box.Width * CenterX / 100), Box.Top + Box.Height / 2 + (int)(Box.Height * CenterY / 100));
            return new RenderBrush(Box, Center, CenterColor, EdgeColor);
        }
        #endregion

        #region Shapes

        /// <summary>
        /// Arc diameter for a box: twice Corner, capped at CornerFit of the shorter side on each
        /// corner, and at least 1.
        /// </summary>
        private static int FitCorner(Rectangle Box, float CornerFit)
        {
            int RealC = Corner * 2;
            int Smallest = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height));
            if (RealC > Smallest * CornerFit * 2) { RealC = (int)(Smallest * CornerFit * 2); }
            if (RealC < 1) { RealC = 1; }
            return RealC;
        }

        /// <summary>
        /// Wraps RenderPath.AddArc so a negative width or height is turned into a positive box
        /// with mirrored angles instead of being passed through.
        /// </summary>
        private static void AddArc(RenderPath Path, float Left, float Top, float Width, float Height, float Start, float Sweep)
        {
            float T = Start + Sweep;
            if (Height < 0)
            {
                Top += Height;
                Height = -Height;
                Start = 360 - Start;
                T = 360 - T;
            }
            if (Width < 0)
            {
                Left += Width;
                Width = -Width;
                Start = 180 - Start;
                T = 180 - T;
            }
            Path.AddArc(Left, Top, Width, Height, Start, T - Start);
        }

        /// <summary>
        /// Adds one closed rounded figure with the given arc diameters per corner; a diameter of
        /// 0 leaves a square corner.
        /// </summary>
        private static void AddRound(RenderPath Path, float Left, float Top, float Width, float Height, float TL, float TR, float BL, float BR)
        {
            float Right = Left + Width;
            float Bottom = Top + Height;
            if (TL > 0) { AddArc(Path, Left, Top, TL, TL, 180, 90); } else { Path.AddLine(Left, Top, Left, Top); }
            if (TR > 0) { AddArc(Path, Right - TR, Top, TR, TR, 270, 90); } else { Path.AddLine(Right, Top, Right, Top); }
            if (BR > 0) { AddArc(Path, Right - BR, Bottom - BR, BR, BR, 0, 90); } else { Path.AddLine(Right, Bottom, Right, Bottom); }
            if (BL > 0) { AddArc(Path, Left, Bottom - BL, BL, BL, 90, 90); } else { Path.AddLine(Left, Bottom, Left, Bottom); }
            Path.CloseFigure();
        }

        public static RenderPath GetRoundRectanglePath(Rectangle Box, float CornerFit)
        {
            RenderPath Path = new RenderPath();
            int C = FitCorner(Box, CornerFit);
            AddRound(Path, Box.Left, Box.Top, Box.Width, Box.Height, C, C, C, C);
            return Path;
        }

        /// <summary>
        /// Each corner's radius is its percentage of the shorter side, so 50 on all four gives a
        /// circle or pill.
        /// </summary>
        public static RenderPath GetRoundRectanglePath(Rectangle Box, Percent TopLeft, Percent TopRight, Percent BottomLeft, Percent BottomRight)
        {
            RenderPath Path = new RenderPath();
            float Smallest = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height));
            AddRound(Path, Box.Left, Box.Top, Box.Width, Box.Height,
                Smallest * Math.Min(50, (int)TopLeft) / 50f, Smallest * Math.Min(50, (int)TopRight) / 50f,
                Smallest * Math.Min(50, (int)BottomLeft) / 50f, Smallest * Math.Min(50, (int)BottomRight) / 50f);
            return Path;
        }

        public static void FillRoundRectangle(RenderGraphics Canvas, RenderBrush B, Rectangle Box)
        {
            FillRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }

        public static void FillRoundRectangle(RenderGraphics Canvas, RenderBrush B, Rectangle Box, float CornerFit)
        {
            if (B != null && Box.Width > 0 && Box.Height > 0)
            {
                Canvas.FillPath(B, GetRoundRectanglePath(Box, CornerFit));
            }
        }

        /// <summary>
        /// A soft shadow: Inner at the middle of the box fading to Outer at its rounded edge.
        /// </summary>
        public static void FillRoundRectangle(RenderGraphics Canvas, Color Inner, Color Outer, Rectangle Box, float CornerFit)
        {
            if (Box.Width > 2 && Box.Height > 2)
            {
                RenderBrush B = new RenderBrush(Box, new Point(Box.Left + Box.Width / 2, Box.Top + Box.Height / 2), Inner, Outer);
                FillRoundRectangle(Canvas, B, Box, CornerFit);
                B.Dispose();
            }
        }

        public static void DrawRoundRectangle(RenderGraphics Canvas, RenderPen P, Rectangle Box)
        {
            DrawRoundRectangle(Canvas, P, Box, DefaultCornerFit);
        }

        public static void DrawRoundRectangle(RenderGraphics Canvas, RenderPen P, Rectangle Box, float CornerFit)
        {
            if (P != null && Box.Width > 0 && Box.Height > 0)
            {
                Canvas.DrawPath(P, GetRoundRectanglePath(Box, CornerFit));
            }
        }

        private static RenderPath GetPillPath(Rectangle Box)
        {
            RenderPath Path = new RenderPath();
            float D = Math.Min(Box.Width, Box.Height);
            AddRound(Path, Box.Left, Box.Top, Box.Width, Box.Height, D, D, D, D);
            return Path;
        }

        /// <summary>
        /// A box with fully round ends.
        /// </summary>
        public static void FillPill(RenderGraphics Canvas, RenderBrush B, Rectangle Box)
        {
            if (Box.Width > 0 && Box.Height > 0) { Canvas.FillPath(B, GetPillPath(Box)); }
        }

        public static void DrawPill(RenderGraphics Canvas, RenderPen P, Rectangle Box)
        {
            if (Box.Width > 0 && Box.Height > 0) { Canvas.DrawPath(P, GetPillPath(Box)); }
        }

        public static void FillCutout(RenderGraphics Canvas, RenderBrush B, Rectangle Box)
        {
            FillCutout(Canvas, B, Box, ShadowOffset, ShadowOffset);
        }

        /// <summary>
        /// Fills the ring between the rounded box and a copy shifted by ShadowX and ShadowY, giving
        /// an inset shadow along the top and left edges. Two closed figures in one path fill with
        /// the alternate rule, so only the band between them is painted; the clip keeps it in Box.
        /// </summary>
        public static void FillCutout(RenderGraphics Canvas, RenderBrush B, Rectangle Box, int ShadowX, int ShadowY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int C = FitCorner(Box, 0.1f);
                RenderPath Path = new RenderPath();
                AddRound(Path, Box.Left, Box.Top, Box.Width, Box.Height, C, C, C, C);
                AddRound(Path, Box.Left + ShadowX, Box.Top + ShadowY, Box.Width, Box.Height, C, C, C, C);
                FillClipped(Canvas, B, Box, Path);
            }
        }

        public static void FillEllipseCutout(RenderGraphics Canvas, RenderBrush B, Rectangle Box, int ShadowX, int ShadowY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                RenderPath Path = new RenderPath();
                Path.AddEllipse(Box.Left, Box.Top, Box.Width, Box.Height);
                Path.AddEllipse(Box.Left + ShadowX, Box.Top + ShadowY, Box.Width, Box.Height);
                FillClipped(Canvas, B, Box, Path);
            }
        }

        public static void FillPillCutout(RenderGraphics Canvas, RenderBrush B, Rectangle Box, int ShadowX, int ShadowY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                float D = Math.Min(Box.Width, Box.Height);
                RenderPath Path = new RenderPath();
                AddRound(Path, Box.Left, Box.Top, Box.Width, Box.Height, D, D, D, D);
                AddRound(Path, Box.Left + ShadowX, Box.Top + ShadowY, Box.Width, Box.Height, D, D, D, D);
                FillClipped(Canvas, B, Box, Path);
            }
        }

        private static void FillClipped(RenderGraphics Canvas, RenderBrush B, Rectangle Box, RenderPath Path)
        {
            Canvas.SaveState();
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
            Canvas.FillPath(B, Path);
            Canvas.RestoreState();
        }
        #endregion

        #region Text

        /// <summary>
        /// Fonts cached by exact pixel size; the 0.9 scaling produces many distinct sizes, and
        /// cached fonts are never released.
        /// </summary>
        private static Dictionary<float, RenderFont> MySystemFonts = new Dictionary<float, RenderFont>();
        private static Dictionary<float, RenderFont> MySystemFontsBold = new Dictionary<float, RenderFont>();

        public static RenderFont GetFont(float FSize)
        {
            return GetFont(MySystemFonts, FSize, FontStyle.Regular);
        }

        public static RenderFont GetFontBold(float FSize)
        {
            return GetFont(MySystemFontsBold, FSize, FontStyle.Bold);
        }

        /// <summary>
        /// Sizes below 1 are raised to 1 because a font cannot be created at zero or negative size.
        /// Locked, since exporters draw on their own threads.
        /// </summary>
        private static RenderFont GetFont(Dictionary<float, RenderFont> Fonts, float FSize, FontStyle Style)
        {
            float S = Math.Max(1, FSize);
            lock (Fonts)
            {
                RenderFont F;
                if (!Fonts.TryGetValue(S, out F))
                {
                    F = new RenderFont(FontName, S, Style, GraphicsUnit.Pixel);
                    Fonts.Add(S, F);
                }
                return F;
            }
        }

        private static RenderSFormat GetFormat(HAligns Align, bool AllowWrap)
        {
            if (AllowWrap)
            {
                return Align == HAligns.Center ? SCFormat : (Align == HAligns.Right ? SRFormat : SFormat);
            }
            return MyNoWrapFormats[(int)Align];
        }

        public static SizeF MeasureRenderText(RenderGraphics Canvas, string Text, RenderFont F, int Width)
        {
            if (string.IsNullOrEmpty(Text)) { return SizeF.Empty; }
            return Canvas.MeasureString(Text, F, Width, SFormat);
        }

        /// <summary>
        /// Draws the text from X,Y, aligned within Width; with AllowWrap false it stays on one line.
        /// </summary>
        public static void RenderText(RenderGraphics Canvas, string Text, RenderFont F, RenderBrush B, float X, float Y, int Width, HAligns Align, bool AllowWrap)
        {
            if (!string.IsNullOrEmpty(Text) && B != null)
            {
                RenderSFormat SF = GetFormat(Align, AllowWrap);
                SizeF Size = Canvas.MeasureString(Text, F, AllowWrap ? Width : 100000, SF);
                Canvas.DrawString(Text, F, B, new Rectangle((int)Math.Round(X), (int)Math.Round(Y), Width, (int)Math.Ceiling(Size.Height) + 1), SF);
            }
        }

        /// <summary>
        /// The text's outline as a path, laid out like RenderText with wrapping. RenderPath caches
        /// the native path it returns, so the string added to it stays in the path.
        /// </summary>
        private static RenderPath GetTextPath(string Text, RenderFont F, float X, float Y, int Width, HAligns Align)
        {
            RenderPath Path = new RenderPath();
            if (!string.IsNullOrEmpty(Text))
            {
                Font Native = F.GetNative();
                float EmSize = F.Unit == GraphicsUnit.Point ? F.Size * 96f / 72f : F.Size;
                Path.GetPath().AddString(Text, Native.FontFamily, (int)F.Style, EmSize, new RectangleF(X, Y, Width, 100000), GetFormat(Align, true).GetStringFormat());
            }
            return Path;
        }

        public static void RenderTextPath(RenderGraphics Canvas, string Text, RenderFont F, RenderBrush B, float X, float Y, int Width, HAligns Align)
        {
            Canvas.FillPath(B, GetTextPath(Text, F, X, Y, Width, Align));
        }

        public static void ClipRenderTextPath(RenderGraphics Canvas, string Text, RenderFont F, float X, float Y, int Width, HAligns Align, GraphicsClipTypes ClipType)
        {
            Canvas.ClipPath(GetTextPath(Text, F, X, Y, Width, Align), ClipType);
        }

        /// <summary>
        /// Shrinks the font by 10% per step, no lower than about 4 pixels, until the text fits Box.
        /// A single word cannot wrap, so it is shrunk until it fits on one line (height at most
        /// 1.3 times the font size) rather than to the box height.
        /// </summary>
        private static RenderFont FitText(RenderGraphics Canvas, string Text, float FontSize, bool Bold, Rectangle Box, RenderSFormat SF, bool SingleWordOneLine, out SizeF Size)
        {
            RenderFont F = Bold ? GetFontBold(FontSize) : GetFont(FontSize);
            bool OneLine = SingleWordOneLine && Text.IndexOfAny(new[] { ' ', '\n' }) == -1;
            float Max = OneLine ? Math.Min(Box.Height, FontSize * 1.3f) : Box.Height;
            Size = Canvas.MeasureString(Text, F, Box.Width, SF);
            while (FontSize > 4 && (Size.Height > Max || Size.Width > Box.Width))
            {
                FontSize = FontSize * 0.9f;
                if (OneLine) { Max = Math.Min(Box.Height, FontSize * 1.3f); }
                F = Bold ? GetFontBold(FontSize) : GetFont(FontSize);
                Size = Canvas.MeasureString(Text, F, Box.Width, SF);
            }
            return F;
        }

        /// <summary>
        /// Fits the text and draws it at the top of Box, or centred vertically when Middle is set.
        /// The drawing rectangle is one pixel taller than the measured height so rounding does not
        /// cut off the last line.
        /// </summary>
        private static void DrawFitText(RenderGraphics Canvas, string Text, float FontSize, bool Bold, RenderBrush B, Rectangle Box, RenderSFormat SF, bool Middle)
        {
            if (Text != null && B != null && Box.Width >= 0 && Box.Height >= 0 && FontSize > 0)
            {
                SizeF Size;
                RenderFont F = FitText(Canvas, Text, FontSize, Bold, Box, SF, SF == SFormat, out Size);
                int Top = Middle ? Box.Top + (int)Math.Round((Box.Height - Size.Height) / 2) : Box.Top;
                Canvas.DrawString(Text, F, B, new Rectangle(Box.Left, Top, Box.Width, (int)Math.Round(Size.Height) + 1), SF);
            }
        }

        public static void DrawTextLeft(RenderGraphics Canvas, string Text, float FontSize, RenderBrush B, Rectangle Box)
        {
            DrawFitText(Canvas, Text, FontSize, false, B, Box, SFormat, false);
        }

        public static void DrawTextInCenterLeft(RenderGraphics Canvas, string Text, float FontSize, RenderBrush B, Rectangle Box)
        {
            DrawFitText(Canvas, Text, FontSize, false, B, Box, SFormat, true);
        }

        public static void DrawBoldTextInCenterLeft(RenderGraphics Canvas, string Text, float FontSize, RenderBrush B, Rectangle Box)
        {
            DrawFitText(Canvas, Text, FontSize, true, B, Box, SFormat, true);
        }

        /// <summary>
        /// Horizontally and vertically centred text that wraps at spaces and shrinks until it fits
        /// the whole box.
        /// </summary>
        public static void DrawTextInCenter(RenderGraphics Canvas, string Text, float FontSize, RenderBrush B, Rectangle Box)
        {
            DrawFitText(Canvas, Text, FontSize, false, B, Box, SCFormat, true);
        }

        public static void DrawBoldTextInCenter(RenderGraphics Canvas, string Text, float FontSize, RenderBrush B, Rectangle Box)
        {
            DrawFitText(Canvas, Text, FontSize, true, B, Box, SCFormat, true);
        }

        /// <summary>
        /// A property row's label, greyed when the property is disabled.
        /// </summary>
        public static void DrawPropertyName(RenderGraphics Canvas, string Text, bool Enabled, Rectangle Box)
        {
            DrawTextInCenterLeft(Canvas, Text, TextHeight, Enabled ? ArtColors.TextBrush : ArtColors.DisabledTextBrush, Box);
        }

        /// <summary>
        /// Draws an item's name (bold) and script id in Box. Without a name only the id is drawn,
        /// in a strip at the top, and the rest of Box is returned for the item's own preview; with
        /// a name the whole box is used and an empty box below it is returned.
        /// </summary>
        public static Rectangle DrawScriptId(RenderGraphics Canvas, string Name, string ScriptId, float Size, RenderBrush B, Rectangle Box)
        {
            if (Name == null)
            {
                if (string.IsNullOrEmpty(ScriptId)) { return Box; }
                int Strip = Math.Min(Box.Height, (int)(Size * 1.3f));
                DrawTextInCenterLeft(Canvas, ScriptId, Size * 0.8f, B, new Rectangle(Box.Left, Box.Top, Box.Width, Strip));
                return new Rectangle(Box.Left, Box.Top + Strip, Box.Width, Box.Height - Strip);
            }
            if (string.IsNullOrEmpty(ScriptId))
            {
                DrawBoldTextInCenterLeft(Canvas, Name, Size, B, Box);
            }
            else
            {
                int Half = Box.Height / 2;
                DrawBoldTextInCenterLeft(Canvas, Name, Size, B, new Rectangle(Box.Left, Box.Top, Box.Width, Half));
                DrawTextInCenterLeft(Canvas, ScriptId, Size * 0.8f, B, new Rectangle(Box.Left, Box.Top + Half, Box.Width, Box.Height - Half));
            }
            return new Rectangle(Box.Left, Box.Bottom, Box.Width, 0);
        }

        /// <summary>
        /// A red bar across the top of the player with the script error count and the latest error.
        /// </summary>
        public static void DrawError(RenderGraphics Canvas, string LatestError, int ErrorCount, int Width)
        {
            Rectangle Bar = new Rectangle(0, 0, Width, DialogButtonHeight);
            RenderBrush Back = new RenderBrush(Color.FromArgb(200, IconColors.Red));
            Canvas.FillRectangle(Back, Bar);
            Back.Dispose();
            DrawTextInCenterLeft(Canvas, "(" + ErrorCount + ") " + LatestError, TextHeight, RenderBrush.White, new Rectangle(Gap, 0, Width - Gap - Gap, Bar.Height));
        }
        #endregion

        #region Images

        /// <summary>
        /// Scales the image down, never up, to fit inside Box after removing Padding on each side,
        /// keeping aspect ratio. Horizontal is 0 for left, 0.5 for centre.
        /// </summary>
        private static RectangleF FitImage(RenderImage Img, Rectangle Box, int Padding, float Horizontal)
        {
            if (Padding > 0)
            {
                Box = new Rectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);
            }
            float ZF = 1;
            if (Img.Height > Box.Height) { ZF = (float)Box.Height / (float)Img.Height; }
            if (Img.Width * ZF > Box.Width) { ZF = (float)Box.Width / (float)Img.Width; }
            return new RectangleF(Box.Left + (Box.Width - Img.Width * ZF) * Horizontal, Box.Top + (Box.Height - Img.Height * ZF) / 2, Img.Width * ZF, Img.Height * ZF);
        }

        public static void DrawImageInCentre(RenderGraphics Canvas, RenderImage Img, Rectangle Box)
        {
            DrawImageInCentre(Canvas, Img, Box, 0);
        }

        public static void DrawImageInCentre(RenderGraphics Canvas, RenderImage Img, Rectangle Box, int Padding)
        {
            if (Img != null && Box.Width > 0 && Box.Height > 0)
            {
                Canvas.DrawImage(Img, FitImage(Img, Box, Padding, 0.5f));
            }
        }

        public static void DrawImageInCentreLeft(RenderGraphics Canvas, RenderImage Img, Rectangle Box)
        {
            if (Img != null && Box.Width > 0 && Box.Height > 0)
            {
                Canvas.DrawImage(Img, FitImage(Img, Box, 0, 0));
            }
        }

        public static void DrawImageDisabled(RenderGraphics Canvas, RenderImage Img, Rectangle Box)
        {
            DrawImageDisabled(Canvas, Img, Box, 0.4f);
        }

        /// <summary>
        /// Like DrawImageInCentre, with every alpha value scaled by Alpha.
        /// </summary>
        public static void DrawImageDisabled(RenderGraphics Canvas, RenderImage Img, Rectangle Box, float Alpha)
        {
            if (Img != null && Box.Width > 0 && Box.Height > 0)
            {
                Rectangle Dest = Rectangle.Round(FitImage(Img, Box, 0, 0.5f));
                Canvas.DrawImage(Img, Dest, 0, 0, Img.Width, Img.Height, GraphicsUnit.Pixel, Alpha);
            }
        }

        /// <summary>
        /// Draws a background image in Bounds (the stage alone, RealBounds, while editing) by the
        /// scale mode, following Scene's quick render: the "AlwaysFit", "Actual" and "TopLeft"
        /// modes keep the movie's zoom (Bounds.Width / MovieWidth), "Fit" modes fit inside, "Full"
        /// and crop modes cover, "Stretch" fills, "Tile" and "Repeat" modes tile. The name's
        /// Left/Right/Top/Bottom part places the image; without one it is centred.
        /// </summary>
        public static void DrawBackImageScale(RenderGraphics Canvas, RenderImage Img, Rectangle RealBounds, int MovieWidth, int MovieHeight, Rectangle Bounds, BackImageScale Scale, bool Edit)
        {
            if (Img == null || Img.Width <= 0 || Img.Height <= 0 || MovieWidth <= 0) { return; }
            Rectangle Area = Edit ? RealBounds : Bounds;
            string Name = Scale.ToString();
            Canvas.SaveState();
            Canvas.ClipRectangle(Area, GraphicsClipTypes.Intersect);
            if (Name.StartsWith("Tile") || Name.StartsWith("Repeat"))
            {
                RenderBrush Back = new RenderBrush(Img);
                int W = Name.EndsWith("Vertical") ? Math.Min(Area.Width, Img.Width) : Area.Width;
                int H = Name.EndsWith("Horizontal") ? Math.Min(Area.Height, Img.Height) : Area.Height;
                Canvas.FillRectangle(Back, new Rectangle(Area.Left, Area.Top, W, H));
                Back.Dispose();
            }
            else if (Name.StartsWith("Stretch"))
            {
                Canvas.DrawImage(Img, Area);
            }
            else
            {
                float Factor;
                if (Name.StartsWith("AlwaysFull") || Scale == BackImageScale.PreserveAspectCrop || Scale == BackImageScale.ActualScaled || Scale == BackImageScale.Crop)
                {
                    Factor = Math.Max(Area.Width / (float)Img.Width, Area.Height / (float)Img.Height);
                }
                else if (Name.StartsWith("Fit") || Name.StartsWith("PreserveAspect") || Scale == BackImageScale.ScaleToFitSameRatio)
                {
                    Factor = Math.Min(Area.Width / (float)Img.Width, Area.Height / (float)Img.Height);
                }
                else
                {
                    Factor = Area.Width / (float)MovieWidth;
                }
                float W = (int)(Factor * Img.Width);
                float H = (int)(Factor * Img.Height);
                float X = Area.Left + (Area.Width - W) / 2f;
                float Y = Area.Top + (Area.Height - H) / 2f;
                if (Name.Contains("Left")) { X = Area.Left; }
                else if (Name.Contains("Right")) { X = Area.Right - W; }
                if (Name.Contains("Top")) { Y = Area.Top; }
                else if (Name.Contains("Bottom")) { Y = Area.Bottom - H; }
                Canvas.DrawImage(Img, X, Y, W, H);
            }
            Canvas.RestoreState();
        }

        public static void DrawBlankVideo(RenderGraphics Canvas, Rectangle Box)
        {
            Canvas.FillRectangle(RenderBrush.Black, Box);
        }

        /// <summary>
        /// Draws a play button in the middle of Box, on a black box when there is no preview image,
        /// and returns the button's box.
        /// </summary>
        public static Rectangle DrawVideoPlay(RenderGraphics Canvas, Rectangle Box, bool HasPreview)
        {
            if (!HasPreview) { DrawBlankVideo(Canvas, Box); }
            int D = Math.Max(1, Math.Min(Box.Width, Box.Height) / 3);
            Rectangle Button = new Rectangle(Box.Left + (Box.Width - D) / 2, Box.Top + (Box.Height - D) / 2, D, D);
            Canvas.FillEllipse(ArtColors.DarkShadowBrush, Button);
            Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Play, new RectangleF(Button.Left + D * 0.3f, Button.Top + D * 0.25f, D * 0.5f, D * 0.5f)));
            return Button;
        }
        #endregion

        #region Buttons

        /// <summary>
        /// The DalraNia controls name their states differently; ArtColors knows only the ZalneMex
        /// names, so Down is drawn as Pressed, Default and Selected as Focus, and Hot, Up and
        /// Highlighted as Over.
        /// </summary>
        private static PushButtonState Canonical(PushButtonState State)
        {
            switch (State)
            {
                case PushButtonState.Down: return PushButtonState.Pressed;
                case PushButtonState.Default:
                case PushButtonState.Selected: return PushButtonState.Focus;
                case PushButtonState.Hot:
                case PushButtonState.Up:
                case PushButtonState.Highlighted: return PushButtonState.Over;
            }
            return State;
        }

        /// <summary>
        /// Outline boxes are one pixel smaller so the right and bottom pen lines stay inside Box;
        /// the face is inset one more pixel to sit inside the outline. The faces are ArtColors'
        /// shared brushes and are not disposed; the edge pens are new and are.
        /// </summary>
        public static void DrawButton(RenderGraphics Canvas, Rectangle Box, PushButtonState State)
        {
            State = Canonical(State);
            Rectangle ButtonBox = new Rectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            Rectangle ButtonBox2 = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Width - 2, Box.Height - 2);
            RenderBrush Face = ArtColors.GetButtonFace(ButtonBox, State);
            RenderPen P = ArtColors.GetButtonEdge(ButtonBox, State);
            switch (State)
            {
                case PushButtonState.Pressed:
                    FillRoundRectangle(Canvas, Face, ButtonBox, 0.1f);
                    FillCutout(Canvas, ArtColors.ShadowBrush, ButtonBox);
                    break;
                case PushButtonState.Disabled:
                    DrawRoundRectangle(Canvas, ArtColors.ShadowPen, ButtonBox, 0.1f);
                    break;
                default:
                    FillRoundRectangle(Canvas, Face, ButtonBox2, 0.1f);
                    DrawRoundRectangle(Canvas, P, ButtonBox, 0.1f);
                    if (State == PushButtonState.Over || State == PushButtonState.ControlOver)
                    {
                        // Highlight inset is 7% of the shorter side; the glow covers the upper
                        // half of the button.
                        int Dif = (int)(Math.Min(ButtonBox.Height, ButtonBox.Width) * 0.07);
                        Rectangle GlowBox = new Rectangle(ButtonBox.Left + Dif, ButtonBox.Top + Dif, ButtonBox.Width - Dif * 2, ButtonBox.Height / 2 - Dif - Dif);
                        RenderBrush B = new RenderBrush(new Rectangle(GlowBox.Left, GlowBox.Top, GlowBox.Width, GlowBox.Height + 1), Color.FromArgb(120, 255, 255, 255), Color.FromArgb(10, 255, 255, 255), 90);
                        FillRoundRectangle(Canvas, B, GlowBox, 0.1f);
                        B.Dispose();
                    }
                    break;
            }
            if (P != null) { P.Dispose(); }
        }

        public static void DrawCircleButton(RenderGraphics Canvas, Rectangle Box, PushButtonState State)
        {
            State = Canonical(State);
            Rectangle ButtonBox = new Rectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            RenderBrush Face = ArtColors.GetButtonFace(ButtonBox, State);
            RenderPen P = ArtColors.GetButtonEdge(ButtonBox, State);
            if (State == PushButtonState.Disabled)
            {
                Canvas.DrawEllipse(ArtColors.ShadowPen, ButtonBox);
            }
            else
            {
                if (Face != null) { Canvas.FillEllipse(Face, ButtonBox); }
                if (State == PushButtonState.Pressed)
                {
                    FillEllipseCutout(Canvas, ArtColors.ShadowBrush, ButtonBox, ShadowOffset, ShadowOffset);
                }
                else if (P != null)
                {
                    Canvas.DrawEllipse(P, ButtonBox);
                }
            }
            if (P != null) { P.Dispose(); }
        }

        /// <summary>
        /// A square-cornered button, as used by the timeline rows.
        /// </summary>
        public static void DrawRecButton(RenderGraphics Canvas, Rectangle Box, PushButtonState State)
        {
            State = Canonical(State);
            RenderBrush Face = ArtColors.GetButtonFace(Box, State);
            RenderPen P = ArtColors.GetButtonEdge(Box, State);
            if (State == PushButtonState.Disabled)
            {
                Canvas.DrawRectangle(ArtColors.ShadowPen, Box);
            }
            else
            {
                if (Face != null) { Canvas.FillFlatRectangle(Face, Box); }
                if (State == PushButtonState.Pressed)
                {
                    RenderPath Path = new RenderPath();
                    Path.AddRectangle(Box);
                    Path.AddRectangle(new Rectangle(Box.Left + ShadowOffset, Box.Top + ShadowOffset, Box.Width, Box.Height));
                    FillClipped(Canvas, ArtColors.ShadowBrush, Box, Path);
                }
                else if (P != null)
                {
                    Canvas.DrawRectangle(P, Box);
                }
            }
            if (P != null) { P.Dispose(); }
        }

        /// <summary>
        /// Only the face, with no edge, as used by menu rows.
        /// </summary>
        public static void DrawFlatButton(RenderGraphics Canvas, Rectangle Box, PushButtonState State)
        {
            State = Canonical(State);
            RenderBrush Face = ArtColors.GetButtonFace(Box, State);
            if (Face != null) { Canvas.FillFlatRectangle(Face, Box); }
        }

        /// <summary>
        /// White draws the tick in white, for a tick on a highlight disc; otherwise it takes the
        /// text colour.
        /// </summary>
        public static void DrawCheck(RenderGraphics Canvas, bool Checked, Rectangle Box, bool White)
        {
            DrawCheck(Canvas, Checked, Box, White ? RenderBrush.White : ArtColors.TextBrush);
        }

        public static void DrawCheck(RenderGraphics Canvas, bool Checked, Rectangle Box, RenderBrush B)
        {
            if (Checked && B != null)
            {
                Canvas.FillPath(B, ArtSymbols.Get(Symbols.Tick, Box));
            }
        }

        /// <summary>
        /// The badge on an item: a star on an orange disc for New, a small orange dot for
        /// ContainsNew, a tick on a green (Check) or highlight (ActiveTick) disc.
        /// </summary>
        public static void DrawAddition(RenderGraphics Canvas, Additions Addition, Rectangle Box)
        {
            Color Back;
            switch (Addition)
            {
                case Additions.New:
                case Additions.ContainsNew:
                    Back = IconColors.Orange;
                    break;
                case Additions.Check:
                    Back = IconColors.Green;
                    break;
                case Additions.ActiveTick:
                    Back = ArtColors.Highlight;
                    break;
                default:
                    return;
            }
            if (Addition == Additions.ContainsNew)
            {
                Box = new Rectangle(Box.Left + Box.Width / 4, Box.Top + Box.Height / 4, Box.Width / 2, Box.Height / 2);
            }
            RenderBrush B = new RenderBrush(Back);
            Canvas.FillEllipse(B, Box);
            B.Dispose();
            RectangleF Inner = new RectangleF(Box.Left + Box.Width * 0.2f, Box.Top + Box.Height * 0.2f, Box.Width * 0.6f, Box.Height * 0.6f);
            if (Addition == Additions.New)
            {
                Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Star, Inner));
            }
            else if (Addition != Additions.ContainsNew)
            {
                Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Tick, Inner));
            }
        }
        #endregion

        #region Dialogs

        /// <summary>
        /// Paints a dialog's background and returns the box left for its content: the program's
        /// OnDrawDialogBack when one is attached, else a rounded menu box above the dialog buttons.
        /// </summary>
        public static Rectangle DrawDialogBack(RenderEvent e, Rectangle Box)
        {
            if (OnDrawDialogBack != null) { return OnDrawDialogBack(e, Box); }
            Rectangle Menu = GetDialogMenu(Box);
            FillRoundRectangle(e.Graphics, ArtColors.DialogMenuBrush, Menu);
            return new Rectangle(Menu.Left + 8, Menu.Top + 8, Menu.Width - 16, Menu.Height - 16);
        }

        /// <summary>
        /// The content box DrawDialogBack returns, without painting.
        /// </summary>
        public static Rectangle MeasureDialogMenu(Rectangle Box)
        {
            if (OnMeasureDialogMenu != null) { return OnMeasureDialogMenu(Box); }
            Rectangle Menu = GetDialogMenu(Box);
            return new Rectangle(Menu.Left + 8, Menu.Top + 8, Menu.Width - 16, Menu.Height - 16);
        }

        private static Rectangle GetDialogMenu(Rectangle Box)
        {
            return new Rectangle(Box.Left + 10, Box.Top + 10, Box.Width - 20, Box.Height - 30 - DialogButtonHeight);
        }
        #endregion
    }
}
