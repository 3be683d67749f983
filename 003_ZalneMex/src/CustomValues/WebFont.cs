/*
 * Holds the font settings for one text role: a family name per font source, size, style flags and
 * alignment. It turns them into drawing calls, measurements, CSS text and XML attributes. Each
 * instance has a name prefix that starts every XML attribute it reads or writes, so several fonts
 * can share one node, and a FontBase that picks starting defaults. ToXml writes the attributes the
 * XmlNode constructor reads back. Most setters report only real changes, and the render, clip and
 * measure methods all pick a point size from Shrink, Scale and ZoomY, align the measured text in
 * the box and mirror the canvas for negative box sizes.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Security.Permissions;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Text;
using System.Xml;
using ZalneMex;
using System.Windows.Forms;

namespace ZalneMex.CustomValues
{
    public class WebFont
    {
        /// <summary>
        /// Raised with this font as its argument by every property setter except Base and
        /// GoogleFont, and only when the new value differs from the stored one; nothing is raised
        /// when a handler is not attached.
        /// </summary>
        public event VObject OnChanged;

        private bool MyBold;
        private int MyFontSize = 12;
        private bool MyUnderline;
        private bool MyItalic;
        private bool MyStrikeout;

        private HAligns MyHAlign = HAligns.Center;
        private VAligns MyVAlign = VAligns.Middle;

        /// <summary>
        /// One family name is kept per font source. FontType chooses which one GetFontName and
        /// GetFontValue read, so switching the type back and forth keeps the other names intact.
        /// </summary>
        private FontTypes MyFontType = FontTypes.WebSafe;
        private string MyStandardFont = "Arial";
        private string MyWebSafeFont = "Arial";
        private string MyGoogleFont = "Open Sans";
        private string MyCustomFont = "Arial";

        /// <summary>
        /// Prefix placed before every XML attribute name, for example a prefix of "title" gives
        /// attributes such as "titlebold" and "titlefontsize".
        /// </summary>
        private string MyBaseName;
        private FontBase MyBase;

        /// <summary>
        /// Starts from the field initializers and adjusts them by base: Link turns underline on,
        /// Button switches to the Standard source, Input becomes left-aligned at size 20.
        /// </summary>
        public WebFont(string NewBaseName, FontBase NewBase)
        {
            MyBase = NewBase;
            MyBaseName = NewBaseName;

            if (NewBase == FontBase.Link) MyUnderline = true;
            if (NewBase == FontBase.Button) MyFontType = FontTypes.Standard;
            if (NewBase == FontBase.Input)
            {
                MyHAlign = HAligns.Left;
                MyFontSize = 20;
            }
        }

        /// <summary>
        /// Applies the base defaults first, then overrides each value only when its prefixed
        /// attribute exists, so an attribute missing from the node leaves the default in place.
        /// Only Link and Button change defaults here.
        /// </summary>
        public WebFont(string NewBaseName, XmlNode N, FontBase NewBase)
        {
            MyBase = NewBase;
            MyBaseName = NewBaseName;
            if (NewBase == FontBase.Link) MyUnderline = true;
            else if (NewBase == FontBase.Button) MyFontType = FontTypes.Standard;

            // Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
            // for other text; ToXml writes bool.ToString(), which reads back correctly.
            if (N.Attributes[MyBaseName + "bold"] != null)
                MyBold = Convert.ToBoolean(N.Attributes[MyBaseName + "bold"].Value);
            if (N.Attributes[MyBaseName + "underline"] != null)
                MyUnderline = Convert.ToBoolean(N.Attributes[MyBaseName + "underline"].Value);
            if (N.Attributes[MyBaseName + "italic"] != null)
                MyItalic = Convert.ToBoolean(N.Attributes[MyBaseName + "italic"].Value);
            if (N.Attributes[MyBaseName + "strikeout"] != null)
                MyStrikeout = Convert.ToBoolean(N.Attributes[MyBaseName + "strikeout"].Value);

            // The size is taken as given, with no check against the 1 to 200 range declared on
            // FontSize.
            if (N.Attributes[MyBaseName + "fontsize"] != null)
                MyFontSize = Tools.ToInt(N.Attributes[MyBaseName + "fontsize"].Value);

            if (N.Attributes[MyBaseName + "standardfont"] != null)
                MyStandardFont = N.Attributes[MyBaseName + "standardfont"].Value;
            
            if (N.Attributes[MyBaseName + "googlefont"] != null)
                MyGoogleFont = N.Attributes[MyBaseName + "googlefont"].Value;

            if (N.Attributes[MyBaseName + "websafefont"] != null)
                MyWebSafeFont = N.Attributes[MyBaseName + "websafefont"].Value;

            if (N.Attributes[MyBaseName + "customfont"] != null)
                MyCustomFont = N.Attributes[MyBaseName + "customfont"].Value;

            // An alignment name that Enum.Parse rejects is ignored and the current value is kept,
            // unlike the boolean attributes above, which throw.
            if (N.Attributes[MyBaseName + "halign"] != null)
                try { MyHAlign = (HAligns)Enum.Parse(typeof(HAligns), N.Attributes[MyBaseName + "halign"].Value); }
                catch { }

            if (N.Attributes[MyBaseName + "valign"] != null)
                try { MyVAlign = (VAligns)Enum.Parse(typeof(VAligns), N.Attributes[MyBaseName + "valign"].Value); }
                catch { }


            // A Button font ignores any stored fonttype and stays on the Standard source set
            // above.
            if (NewBase != FontBase.Button && N.Attributes[MyBaseName + "fonttype"] != null)
                try { MyFontType = (FontTypes)Enum.Parse(typeof(FontTypes), N.Attributes[MyBaseName + "fonttype"].Value); }
                catch { }
        }

        /// <summary>
        /// Copies every stored value, including Base and BaseName, but not the OnChanged
        /// subscribers, so the copy starts with no handlers.
        /// </summary>
        public WebFont(WebFont NewFont)
        {
            MyBaseName = NewFont.BaseName;
            MyBase = NewFont.Base;
            MyBold = NewFont.Bold;
            MyUnderline = NewFont.Underline;
            MyItalic = NewFont.Italic;
            MyStrikeout = NewFont.Strikeout;
            MyFontSize = NewFont.FontSize;
            MyStandardFont = NewFont.StandardFont;
            MyGoogleFont = NewFont.GoogleFont;
            MyWebSafeFont = NewFont.WebSafeFont;
            MyCustomFont = NewFont.CustomFont;
            MyHAlign = NewFont.Align;
            MyVAlign = NewFont.VerticalAlign;
            MyFontType = NewFont.FontType;
        }

        /// <summary>
        /// Changing Base afterwards alters HasFontType but does not reapply the defaults that the
        /// constructors chose for that base, and raises no change event.
        /// </summary>
        public FontBase Base
        {
            get { return MyBase; }
            set { MyBase = value; }
        }

        public WebFont Duplicate()
        {
            return new WebFont(this);
        }

        /// <summary>
        /// Compares every style, size, family and alignment value, but not Base or BaseName, so
        /// fonts for different roles can match.
        /// </summary>
        public bool Matches(WebFont NewFont)
        {
            return MyBold == NewFont.Bold &&
                MyUnderline == NewFont.Underline &&
                MyItalic == NewFont.Italic &&
                MyStrikeout == NewFont.Strikeout &&
                MyFontSize == NewFont.FontSize &&
                MyStandardFont == NewFont.StandardFont &&
                MyWebSafeFont == NewFont.WebSafeFont &&
                MyCustomFont == NewFont.CustomFont &&
                MyHAlign == NewFont.Align &&
                MyVAlign == NewFont.VerticalAlign &&
                MyFontType == NewFont.FontType &&
                GetFontName() == NewFont.GetFontName();
        }

        /// <summary>
        /// Same comparison as Matches without the two alignment values.
        /// </summary>
        public bool MatchesFontOnly(WebFont NewFont)
        {
            return MyBold == NewFont.Bold &&
                MyUnderline == NewFont.Underline &&
                MyItalic == NewFont.Italic &&
                MyStrikeout == NewFont.Strikeout &&
                MyFontSize == NewFont.FontSize &&
                MyStandardFont == NewFont.StandardFont &&
                MyWebSafeFont == NewFont.WebSafeFont &&
                MyCustomFont == NewFont.CustomFont &&
                MyFontType == NewFont.FontType &&
                GetFontName() == NewFont.GetFontName();
        }

        public bool MatchesAlign(WebFont NewFont)
        {
            return MyHAlign == NewFont.Align &&
                MyVAlign == NewFont.VerticalAlign;
        }

        public string BaseName
        {
            get { return MyBaseName; }
        }

        /// <summary>
        /// Gives the single family name used to build a RenderFont and the CSS family list. An
        /// unrecognised FontType value falls through to "Arial".
        /// </summary>
        public string GetFontName()
        {
            switch (FontType)
            {
                case FontTypes.Standard:
                    return StandardFont;
                case FontTypes.GoogleFont:
                    return GoogleFont;
                case FontTypes.WebSafe:
                    // Web-safe names are stored as compact keys and expanded here, for example
                    // "ComicSans" becomes "Comic Sans MS"; a name not listed is returned
                    // unchanged.
                    if (WebSafeFont == "Arial")
                        return "Arial";
                    else if (WebSafeFont == "ArialBlack")
                        return "Arial Black";
                    else if (WebSafeFont == "ComicSans")
                        return "Comic Sans MS";
                    else if (WebSafeFont == "CourierNew")
                        return "Courier New";
                    else if (WebSafeFont == "Impact")
                        return "Impact";
                    else if (WebSafeFont == "LucidaConsole")
                        return "Lucida Console";
                    else if (WebSafeFont == "LucidaSans")
                        return "Lucida Sans Unicode";
                    else if (WebSafeFont == "Palatino")
                        return "Palatino Linotype";
                    else if (WebSafeFont == "Tahoma")
                        return "Tahoma";
                    else if (WebSafeFont == "Verdana")
                        return "Verdana";
                    else if (WebSafeFont == "SansSerif")
                        return "MS Sans";
                    else if (WebSafeFont == "Serif")
                        return "MS Serif";
                    else return WebSafeFont;
                // A custom value may hold a comma-separated list; only the part before the first
                // comma is used, so "Roboto, sans-serif" gives "Roboto". An empty value gives
                // "Arial".
                case FontTypes.Custom:
                    string CF = CustomFont;
                    if (CF.Length > 0)
                    {
                        int Pos = CF.IndexOf(',');
                        if (Pos > -1)
                        {
                            return CF.Substring(0, Pos);
                        }
                        return CF;
                    }
                    return "Arial";
            }
            return "Arial";
        }
        /// <summary>
        /// Returns the stored value for the active source with no mapping, so a custom list keeps
        /// all its entries and a web-safe key stays in its compact form.
        /// </summary>
        public string GetFontValue()
        {
            switch (FontType)
            {
                case FontTypes.Standard:
                    return StandardFont;
                case FontTypes.GoogleFont:
                    return GoogleFont;
                case FontTypes.WebSafe:
                     return WebSafeFont;
                case FontTypes.Custom:
                    return CustomFont;
            }
            return "Arial";
        }

        /// <summary>
        /// Underline takes precedence over strikeout, so with both set only Underline is added; for
        /// example Bold, Italic and Strikeout give Bold | Italic | Strikeout.
        /// </summary>
        public FontStyle GetFontStyle()
        {
            FontStyle FS = FontStyle.Regular;
            if (Bold) FS = FontStyle.Bold;
            if (Italic) FS |= FontStyle.Italic;
            if (Underline) FS |= FontStyle.Underline;
            else if (Strikeout) FS |= FontStyle.Strikeout;
            return FS;
        }

        /// <summary>
        /// Button fonts are always tied to the Standard source, so this is false for them and the
        /// FontType attribute names it as a requirement.
        /// </summary>
        public bool HasFontType
        {
            get { return MyBase != FontBase.Button; }
        }
        [Editable(Requires = new string[] { "HasFontType" }, Help = "~FontTypeHelp")]
        public FontTypes FontType
        {
            get { return MyFontType; }
            set
            {
                if (MyFontType != value)
                {
                    MyFontType = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "Standard" }, Choice = new string[] { "#StandardFontList" }, Help = "~FontHelp")]
        public string StandardFont
        {
            get { return MyStandardFont; }
            set
            {
                if (MyStandardFont != value)
                {
                    MyStandardFont = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, a change here is reported through GlobalChange.ChangeValue
        /// with the property name rather than by raising OnChanged.
        /// </summary>
        [Editable(RequiresValue = new string[] { "FontType", "GoogleFont" }, Help="~FontHelp")]
        public string GoogleFont
        {
            get { return MyGoogleFont; }
            set
            {
                if (MyGoogleFont != value)
                {
                    MyGoogleFont = value;
                    GlobalChange.ChangeValue(this, "GoogleFont");
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "WebSafe" }, Choice = new string[] { "#WebSafeFontList" }, Help = "~FontHelp")]
        public string WebSafeFont
        {
            get { return MyWebSafeFont; }
            set
            {
                if (MyWebSafeFont != value)
                {
                    MyWebSafeFont = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FontType", "Custom" }, Help = "~FontHelp")]
        public string CustomFont
        {
            get { return MyCustomFont; }
            set
            {
                if (MyCustomFont != value)
                {
                    MyCustomFont = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        /// <summary>
        /// The 1 to 200 range lives only in the attribute; the setter stores any value it is given.
        /// </summary>
        [Editable(Min = 1, Max = 200, Help = "~FontSizeHelp")]
        public int FontSize
        {
            get { return MyFontSize; }
            set
            {
                if (MyFontSize != value)
                {
                    MyFontSize = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help = "~AlignHelp")]
        public HAligns Align
        {
            get { return MyHAlign; }
            set
            {
                if (MyHAlign != value)
                {
                    MyHAlign = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help = "~VerticalAlignHelp")]
        public VAligns VerticalAlign
        {
            get { return MyVAlign; }
            set
            {
                if (MyVAlign != value)
                {
                    MyVAlign = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help = "~BoldHelp")]
        public bool Bold
        {
            get { return MyBold; }
            set
            {
                if (MyBold != value)
                {
                    MyBold = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help = "~ItalicHelp")]
        public bool Italic
        {
            get { return MyItalic; }
            set
            {
                if (MyItalic != value)
                {
                    MyItalic = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help="~UnderlineHelp")]
        public bool Underline
        {
            get { return MyUnderline; }
            set
            {
                if (Underline != value)
                {
                    MyUnderline = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }

        [Editable(Help="~StrikeoutHelp")]
        public bool Strikeout
        {
            get { return MyStrikeout; }
            set
            {
                if (MyStrikeout != value)
                {
                    MyStrikeout = value;
                    if (OnChanged != null) OnChanged(this);
                }
            }
        }


        /// <summary>
        /// Uses the text outline as a clip instead of drawing it. X is computed only for the
        /// returned bounding box; the clip call itself gets the box's left edge, its width and
        /// Align.
        /// </summary>
        public void ClipPath(RenderGraphics Canvas, string NewText, Rectangle Box, GraphicsClipTypes Clip, double ZoomY, bool Shrink, bool Scale,
            out Rectangle BoundingBox)
        {
            RenderFont RF = null;
            float FS = 10.0f;
            // Shrink wins over Scale when both are set. It caps the size at 90% of the box height
            // without applying ZoomY: a height of 20 with FontSize 24 gives 18, and a height of 40
            // keeps 24.
            if (Shrink)
            {
                FS = (float)Math.Min(Math.Abs(Box.Height) * 0.9f, (float)FontSize);
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }
            else if (Scale)
            {
                float Factor = 1f;
                // The divisor is the float 50f, so this is float division. A 200 by 100 box gives
                // a factor of 2 and turns size 12 into 24; a 3 by 100 box gives 0.06, which is
                // raised to the 0.1 floor, giving 1.2.
                Factor = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50f;
                if (Factor < .1)
                    Factor = .1f;
                FS = FontSize * Factor;
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }
            else
            {
                // Plain zoom: size 12 at a ZoomY of 1.5 gives 18.
                FS = FontSize * (float)ZoomY;
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }


            // Measured at the box's absolute width, so negative box sizes measure the same as
            // positive ones.
            SizeF Bounds = Art.MeasureRenderText(Canvas, NewText, RF, Math.Abs(Box.Width));
            // The offset inside the box is centered by default: a box 100 high with text 30 high
            // gives 35, Top gives 0 and Bottom gives 70. Text taller than the box gives a negative
            // offset.
            float Y = (Math.Abs(Box.Height) - Bounds.Height) / 2;
            if (VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (VerticalAlign == VAligns.Bottom)
                Y = Math.Abs(Box.Height) - Bounds.Height;
            float X = (Math.Abs(Box.Width) - Bounds.Width) / 2;
            if (Align == HAligns.Left)
                X = 0;
            else if (Align == HAligns.Right)
                X = Math.Abs(Box.Width) - Bounds.Width;
            float XP = Box.X;
            float YP = Box.Y + Y;
            // A negative height flips the y axis; drawing at -Box.Top plus the offset in flipped
            // space lands at Box.Y minus the offset on screen, so the text grows upward from Box.Y
            // and is mirrored vertically.
            if (Box.Height < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(1f, 0, 0, -1, 0, 0));
                YP = -Box.Top + Y;
            }
            // A negative width flips the x axis. For a box at X 100 with width -80, Right is 20,
            // XP is -20 and drawing starts at -100 with width 80, which covers screen x from 100
            // down to 20.
            if (Box.Width < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(-1f, 0, 0, 1, 0, 0));
                XP = -Box.Right;
                Art.ClipRenderTextPath(Canvas, NewText, RF, XP + Box.Width, YP, -Box.Width, Align, Clip);
            }
            else
                Art.ClipRenderTextPath(Canvas, NewText, RF, XP, YP, Box.Width, Align, Clip);



            // Converts the offsets into a screen rectangle that always has positive size; each
            // sign combination places the text on the side the box extends toward. Offsets and
            // sizes are truncated to whole pixels.
            Rectangle BBox = new Rectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width < 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width >= 0 && Box.Height < 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            else
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            BoundingBox = BBox;
        }

        /// <summary>
        /// Fills the text outline with brush B, choosing size, alignment and mirroring in the same
        /// way as ClipPath.
        /// </summary>
        public void RenderPath(RenderGraphics Canvas, string NewText, RenderBrush B, Rectangle Box, double ZoomY, bool Shrink, bool Scale,
            out Rectangle BoundingBox)
        {
            RenderFont RF = null;

            float FS = 10f;
            if (Shrink)
            {
                FS = (float)Math.Min(Math.Abs(Box.Height) * 0.9f, (float)FontSize);
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }
            else if (Scale)
            {
                float Factor = 1f;
                Factor = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50f;
                if (Factor < .1)
                    Factor = .1f;
                FS = FontSize * Factor;
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }
            else
            {
                FS = FontSize * (float)ZoomY;
                RF = new RenderFont(GetFontName(), FS, GetFontStyle());
            }


            SizeF Bounds = Art.MeasureRenderText(Canvas, NewText, RF, Math.Abs(Box.Width));
            float Y = (Math.Abs(Box.Height) - Bounds.Height) / 2;
            if (VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (VerticalAlign == VAligns.Bottom)
                Y = Math.Abs(Box.Height) - Bounds.Height;
            float X = (Math.Abs(Box.Width) - Bounds.Width) / 2;
            if (Align == HAligns.Left)
                X = 0;
            else if (Align == HAligns.Right)
                X = Math.Abs(Box.Width) - Bounds.Width;
            // The state is saved before the mirror transforms and restored after drawing, so the
            // flips do not affect later drawing on Canvas.
            Canvas.SaveState();
            float XP = Box.X;
            float YP = Box.Y + Y;
            if (Box.Height < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(1f, 0, 0, -1, 0, 0));
                YP = -Box.Top + Y;
            }
            if (Box.Width < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(-1f, 0, 0, 1, 0, 0));
                XP = -Box.Right;
                Art.RenderTextPath(Canvas, NewText, RF, B, XP + Box.Width, YP, -Box.Width, Align);
            }
            else
            {
                Art.RenderTextPath(Canvas, NewText, RF, B, XP, YP, Box.Width, Align);
            }
            Canvas.RestoreState();

            Rectangle BBox = new Rectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width < 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width >= 0 && Box.Height < 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            else
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            BoundingBox = BBox;
        }


        /// <summary>
        /// Draws with wrapping enabled and the given shadow brush and offset.
        /// </summary>
        public Rectangle Render(RenderGraphics Canvas, string NewText, RenderBrush NewBrush, Rectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, RenderBrush NewShadowBrush, int ShadowX, int ShadowY)
        { return Render(Canvas, NewText, NewBrush, Box, ZoomY, Shrink, Scale, Shadow, true, NewShadowBrush, ShadowX, ShadowY); }
        /// <summary>
        /// Without a shadow brush the shadow uses ArtColors.ShadowBrush; the shadow sits one pixel
        /// right and down.
        /// </summary>
        public Rectangle Render(RenderGraphics Canvas, string NewText, RenderBrush NewBrush, Rectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, bool AllowWrap)
        { return Render(Canvas, NewText, NewBrush, Box, ZoomY, Shrink, Scale, Shadow, AllowWrap, ArtColors.ShadowBrush, 1, 1); }
        /// <summary>
        /// Shadow drawn with the given brush, one pixel right and down.
        /// </summary>
        public Rectangle Render(RenderGraphics Canvas, string NewText, RenderBrush NewBrush, Rectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, bool AllowWrap, RenderBrush NewShadowBrush)
        { return Render(Canvas, NewText, NewBrush, Box, ZoomY, Shrink, Scale, Shadow, AllowWrap, NewShadowBrush, 1, 1); }
        /// <summary>
        /// Main text renderer that returns the screen rectangle the text occupies. Font size,
        /// alignment offsets, mirroring and the bounding box follow the same steps as ClipPath and
        /// RenderPath.
        /// </summary>
        public Rectangle Render(RenderGraphics Canvas, string NewText, RenderBrush NewBrush, Rectangle Box, double ZoomY, bool Shrink, bool Scale, bool Shadow, bool AllowWrap, RenderBrush NewShadowBrush, int ShadowX, int ShadowY)
        {
            RenderFont RF = null;
            if (Shrink)
            {
                RF = new RenderFont(GetFontName(), (float)Math.Min(Math.Abs(Box.Height) * 0.9f, (float)FontSize), GetFontStyle());
            }
            else if (Scale)
            {
                float Factor = 1f;
                Factor = Math.Min(Math.Abs(Box.Width), Math.Abs(Box.Height)) / 50f;
                if (Factor<.1)
                    Factor = .1f;
                RF = new RenderFont(GetFontName(), FontSize * Factor, GetFontStyle());
            }
            else
                RF = new RenderFont(GetFontName(), FontSize * (float)ZoomY, GetFontStyle());


            SizeF Bounds;
            // Without wrapping, text is measured against a width of 10000 instead of the box
            // width, so the measured size and the returned bounding box can be wider than the box.
            if (AllowWrap)
                Bounds = Art.MeasureRenderText(Canvas, NewText, RF, Math.Abs(Box.Width));
            else
                Bounds = Art.MeasureRenderText(Canvas, NewText, RF, 10000);
            float Y = (Math.Abs(Box.Height) - Bounds.Height) / 2;
            if (VerticalAlign == VAligns.Top)
            {
                Y = 0;
            }
            else if (VerticalAlign == VAligns.Bottom)
                Y = Math.Abs(Box.Height) - Bounds.Height;
            float X = (Math.Abs(Box.Width) - Bounds.Width) / 2;
            if (Align == HAligns.Left)
                X = 0;
            else if (Align == HAligns.Right)
                X = Math.Abs(Box.Width) - Bounds.Width;
            Canvas.SaveState();
            float XP = Box.X;
            float YP = Box.Y + Y;
            if (Box.Height < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(1f, 0, 0, -1, 0, 0));
                YP = -Box.Top + Y;
            }
            // The shadow offsets apply in the mirrored space, so on a flipped axis a positive
            // offset moves the shadow the opposite way on screen, for example left instead of
            // right when the width is negative.
            if (Box.Width < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(-1f, 0, 0, 1, 0, 0));
                XP = -Box.Right;
                if (Shadow)
                    Art.RenderText(Canvas, NewText, RF, NewShadowBrush, XP + Box.Width + ShadowX, YP + ShadowY, -Box.Width, Align, AllowWrap);
                Art.RenderText(Canvas, NewText, RF, NewBrush, XP + Box.Width, YP, -Box.Width, Align, AllowWrap);
            }
            else
            {
                // The shadow is drawn first so the main text is painted over it.
                if (Shadow)
                    Art.RenderText(Canvas, NewText, RF, NewShadowBrush, XP + ShadowX, YP + ShadowY, Box.Width, Align, AllowWrap);
                Art.RenderText(Canvas, NewText, RF, NewBrush, XP, YP, Box.Width, Align, AllowWrap);
            }
            Canvas.RestoreState();

            Rectangle BBox = new Rectangle();
            if (Box.Width >= 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width < 0 && Box.Height >= 0)
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y + (int)Y, (int)Bounds.Width, (int)Bounds.Height);
            else if (Box.Width >= 0 && Box.Height < 0)
                BBox = new Rectangle(Box.X + (int)X, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            else
                BBox = new Rectangle(Box.X - (int)X - (int)Bounds.Width, Box.Y - (int)Y - (int)Bounds.Height, (int)Bounds.Width, (int)Bounds.Height);
            return BBox;
        }

        /// <summary>
        /// Picks the point size from NewBounds by the same Shrink, Scale and ZoomY rules as the
        /// render methods, then measures at the absolute width, so callers can size a box before
        /// drawing.
        /// </summary>
        public SizeF Measure(RenderGraphics Canvas, string NewText, Size NewBounds, double ZoomY, bool Shrink, bool Scale)
        {
            RenderFont RF = null;
            if (Shrink)
            {
                RF = new RenderFont(GetFontName(), (float)Math.Min(Math.Abs(NewBounds.Height) * 0.9f, (float)FontSize), GetFontStyle());
            }
            else if (Scale)
            {
                float Factor = 1f;
                Factor = Math.Min(Math.Abs(NewBounds.Width), Math.Abs(NewBounds.Height)) / 50f;
                if (Factor < .1)
                    Factor = .1f;
                RF = new RenderFont(GetFontName(), FontSize * Factor, GetFontStyle());
            }
            else
                RF = new RenderFont(GetFontName(), FontSize * (float)ZoomY, GetFontStyle());

            return Art.MeasureRenderText(Canvas, NewText, RF, Math.Abs(NewBounds.Width));
        }

        public string ToCSS()
        {
            return ToFontCSS() + ToAlignCSS();
        }
        /// <summary>
        /// Expands a few family names, matched in lower case, into CSS fallback lists, for example
        /// "Tahoma" becomes "Tahoma,Geneva". Any other name, Google and custom families included,
        /// is returned as GetFontName gives it.
        /// </summary>
        public string GetCSSFontName()
        {
            string Attr = GetFontName();
            switch (Tools.StringToLower(Attr))
            {
                case "gill sans":
                    return "'Gill Sans', Calibri, 'Trebuchet MS', sans-serif ";
                case "helvetica":
                case "helvetica neue":
                case "helveticaneue":
                    return "'HelveticaNeue','Helvetica Neue',Helvetica,Arial,sans-serif";
                case "lucida console":
                    return "'Lucida Console',Monaco";
                case "lucida sans unicode":
                    return "'Lucida Sans Unicode','Lucida Sans','Lucida Grande'";
                case "palatino":
                case "palatino linotype":
                    return "'Palatino Linotype','Book Antiqua'";
                case "tahoma":
                    return "Tahoma,Geneva";
                case "times new roman":
                    return "'Times New Roman',Times";
                case "trebuchet ms":
                case "trebuchet":
                    return "'Trebuchet MS',Helvetic";
                case "ms sans":
                case "ms sans serif":
                    return "'MS Sans Serif',Verdana,Geneva";
                case "ms serif":
                    return "'MS Serif','New York'";
                case "impact":
                    return "Impact,'HelveticaNeue-CondensedBlack'";
            }
            return Attr;
        }

        public string ToFontCSS()
        {
            StringBuilder Text = new StringBuilder();
            Text.Append("font-family:" + Tools.AttEncode(GetCSSFontName()) + ";");
            if (Bold) Text.Append("font-weight:bold;");
            if (Italic) Text.Append("font-style:italic;");
            if (Underline)
                Text.Append("text-decoration:underline;");
            else if (Strikeout)
                Text.Append("text-decoration:line-through;");

            return Text.ToString();
        }

        /// <summary>
        /// text-align is left out for Center, while vertical-align is always written. Enum names
        /// are lowercased, so HAligns.Right gives "text-align:right;".
        /// </summary>
        public string ToAlignCSS()
        {
            StringBuilder Text = new StringBuilder();
            if (Align != HAligns.Center)
                Text.Append("text-align:"
                    + Tools.StringToLower(Align.ToString()) + ";");
            Text.Append("vertical-align:"
                   + Tools.StringToLower(VerticalAlign.ToString()) + ";text-wrap:unrestricted;");

            return Text.ToString();
        }

        /// <summary>
        /// Builds attribute text, each attribute with a leading space, for placing inside an
        /// element's start tag. Values equal to the field initializers are left out, because the
        /// XmlNode constructor keeps those initializers when an attribute is missing.
        /// </summary>
        public string ToXml()
        {
            StringBuilder Xml = new StringBuilder();
            // Size and font type are always written, since the constructors' defaults for them
            // depend on the base (20 for Input, Standard for Button) rather than on the field
            // initializers alone.
            Xml.Append(" " + MyBaseName + "fontsize=\"" + FontSize + "\"");
            Xml.Append(" " + MyBaseName + "fonttype=\"" + MyFontType + "\"");
            if (MyStandardFont !=  "Arial")
                Xml.Append(" " + MyBaseName + "standardfont=\"" + Tools.AttEncode(MyStandardFont) + "\"");
            if (MyGoogleFont != "Open Sans")
                Xml.Append(" " + MyBaseName + "googlefont=\"" + Tools.AttEncode(MyGoogleFont) + "\"");
            if (MyWebSafeFont != "Arial")
                Xml.Append(" " + MyBaseName + "websafefont=\"" + Tools.AttEncode(MyWebSafeFont) + "\"");
            if (MyCustomFont != "Arial")
                Xml.Append(" " + MyBaseName + "customfont=\"" + Tools.AttEncode(MyCustomFont) + "\"");
            if (MyHAlign != HAligns.Center)
                Xml.Append(" " + MyBaseName + "halign=\"" + Align.ToString() + "\"");
            if (MyVAlign != VAligns.Middle)
                Xml.Append(" " + MyBaseName + "valign=\"" + VerticalAlign.ToString() + "\"");
            if (MyBold)
                Xml.Append(" " + MyBaseName + "bold=\"" + Bold.ToString() + "\"");
            if (MyStrikeout)
                Xml.Append(" " + MyBaseName + "strikeout=\"" + Strikeout.ToString() + "\"");
            if (MyItalic)
                Xml.Append(" " + MyBaseName + "italic=\"" + Italic.ToString() + "\"");
            // Underline is written even when false, because a Link font starts underlined on load
            // and an omitted attribute would turn the underline back on.
            Xml.Append(" " + MyBaseName + "underline=\"" + Underline.ToString() + "\"");
            return Xml.ToString();
        }
    }

}
