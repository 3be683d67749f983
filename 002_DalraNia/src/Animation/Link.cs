/*
 * Holds one text link as a library item: its text, tooltip, folder, colors, font, mouse-over flag
 * and click script. It can be built from an XML element and written back with ToXml, or copied
 * from another Link. ToXml leaves out every attribute that still has its default value, and the
 * XML constructor falls back to those same defaults, so a saved link loads back unchanged. Each
 * editable setter reports its change through GlobalChange.ChangeValue. RenderPreview draws the
 * text in the link color, clipped to the preview box.
 */
using System;
using System.Text;
using System.Xml;
using ZalneMex;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Controls;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;

namespace DalraNia.Animation
{
    class Link : ILibraryItem, IEditableObject
    {
        private string MyText = null;
        private string MyTooltip = null;
        /// <summary>
        /// The defaults Blue, Blue and Red here must match the defaults that ToXml skips and the
        /// fallbacks the XML constructor passes to Tools.ToColor; otherwise a default color would
        /// be lost or written on every save.
        /// </summary>
        private Color MyColor = IconColors.Blue;
        private Color MyOverColor = IconColors.Blue;
        private Color MyPressColor = IconColors.Red;
        private WebFont MyFont = new WebFont("", FontBase.Link);
        private bool MyUseMouseOver = false;
        private string MyFolder = null;
        private ZalneMex.CustomValues.Script MyOnClick;
        
        public Link(string NewLink)
        {
            MyText = NewLink;
        }

        /// <summary>
        /// Any attribute that is missing keeps the field's default value. The font is always
        /// rebuilt from the same node, so font settings come from the element whether or not other
        /// attributes exist.
        /// </summary>
        public Link(XmlNode N)
        {
            MyText = N.InnerText;
            if (N.Attributes["folder"] != null)
            {
                MyFolder = N.Attributes["folder"].Value;
            }
            if (N.Attributes["tooltip"] != null)
            {
                MyTooltip = N.Attributes["tooltip"].Value;
            }
            if (N.Attributes["color"] != null)
            {
                MyColor = Tools.ToColor(N.Attributes["color"].Value, IconColors.Blue);
            }
            if (N.Attributes["overcolor"] != null)
            {
                MyOverColor = Tools.ToColor(N.Attributes["overcolor"].Value, IconColors.Blue);
            }
            if (N.Attributes["presscolor"] != null)
            {
                MyPressColor = Tools.ToColor(N.Attributes["presscolor"].Value, IconColors.Red);
            }
            MyFont = new WebFont("", N, FontBase.Link);
            if (N.Attributes["usemouseover"] != null)
            {
                // Convert.ToBoolean accepts only "True" or "False", in any case. Any other text
                // throws a FormatException, which stops the load.
                MyUseMouseOver = Convert.ToBoolean(N.Attributes["usemouseover"].Value);
            }
            if (N.Attributes["onclick"] != null)
            {
                MyOnClick = new ZalneMex.CustomValues.Script(N.Attributes["onclick"].Value);
            }
        }

        /// <summary>
        /// The font is duplicated so that editing the copy's font leaves the source alone. The
        /// OnClick reference is assigned directly, and colors are structs.
        /// </summary>
        public Link(Link NewLink)
        {
            MyText = NewLink.Content;
            MyTooltip = NewLink.Tooltip;
            MyColor = NewLink.Color;
            MyPressColor = NewLink.PressColor;
            MyOverColor = NewLink.OverColor;
            MyFont = NewLink.Font.Duplicate();
            MyFolder = NewLink.Folder;
            MyOnClick = NewLink.OnClick;
            MyUseMouseOver = NewLink.UseMouseOver;
        }

        /// <summary>
        /// All of these members return fixed values. A link may be placed in a movie and has
        /// vertical text, but it cannot be used in the timeline, reloaded, renamed, saved, flipped,
        /// skewed or converted to an image.
        /// </summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }

        public bool HasScriptId
        {
            get { return false; }
        }

        public bool HasVerticalText
        {
            get { return true; }
        }

        public bool HasWebPage
        {
            get { return false; }
        }

        public bool HasOuterBorder
        {
            get { return false; }
        }

        public int RotateDivision
        {
            get { return 0; }
        }

        public bool AllowInTimeline
        {
            get { return false; }
        }

        public bool AllowReload
        {
            get { return false; }
        }

        public bool AllowRename
        {
            get { return false; }
        }

        public bool AllowSave
        {
            get { return false; }
        }

        public bool AllowInMovie
        {
            get { return true; }
        }

        public bool AllowConvertToImage
        {
            get { return false; }
        }

        public bool ContainsImages
        {
            get { return false; }
        }

        public bool ContainsImage(string Image)
        {
            return false;
        }

        public bool AllowFlip
        {
            get { return false; }
        }

        public bool AllowSkew
        {
            get { return false; }
        }

        public string Folder
        {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        /// <summary>
        /// The size used when a new link is placed: 100 wide by 25 high.
        /// </summary>
        public System.Drawing.Size DefaultSize
        {
            get { return new Size(100, 25); }
        }

        public LibraryItemTypes Type
        {
            get { return LibraryItemTypes.Link; }
        }

        public ILibraryItem Duplicate()
        {
            return new Link(this);
        }

        [Editable(Help = "~OnClickHelp")]
        public ZalneMex.CustomValues.Script OnClick
        {
            get
            {
                return MyOnClick;
            }
            // OnClick, Content and Tooltip report a change on every assignment, even when the
            // value is the same. The color, font and mouse-over setters report only a real change.
            set
            {
                MyOnClick = value;
                GlobalChange.ChangeValue(this, "OnClick");
            }
        }

        [Editable(MultiLine = true)] 
        public string Content
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
                // This reports the change under the name "Value", the same name the Value
                // property's setter uses, because both properties store into MyText.
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        [Editable(Help = "~UseMouseOverLinkHelp")]
        public bool UseMouseOver
        {
            get { return MyUseMouseOver; }
            set {
                if (MyUseMouseOver != value)
                {
                    MyUseMouseOver = value;
                    GlobalChange.ChangeValue(this, "UseMouseOver");
                } 
            }
        }

        [Editable(Help = "~ColorHelp")]
        public Color Color
        {
            get
            {
                return MyColor;
            }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }

        [Editable(Help = "~PressColorHelp")]
        public Color PressColor
        {
            get
            {
                return MyPressColor;
            }
            set
            {
                if (MyPressColor != value)
                {
                    MyPressColor = value;
                    GlobalChange.ChangeValue(this, "PressColor");
                }
            }
        }

        /// <summary>
        /// The Requires list ties this color to UseMouseOver, so the over color only has meaning
        /// when mouse-over is on.
        /// </summary>
        [Editable(Requires=new string[]{"UseMouseOver"}, Help = "~OverColorHelp")]
        public Color OverColor
        {
            get
            {
                return MyOverColor;
            }
            set
            {
                if (MyOverColor != value)
                {
                    MyOverColor = value;
                    GlobalChange.ChangeValue(this, "OverColor");
                }
            }
        }

        [Editable(Help="~WebFontHelp")]
        public WebFont Font
        {
            get { return MyFont; }
            set {
                if (MyFont != value)
                {
                    MyFont = value;
                    GlobalChange.ChangeValue(this, "Font");
                }
            }
        }

        public object Value
        {
            get
            {
                return MyText;
            }
            set
            {
                // The value is cast to string, so any value of another type throws
                // InvalidCastException. A null value is stored as null.
                MyText = (string)value;
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        [Editable(Help = "~TooltipHelp")]
        public string Tooltip
        {
            get
            {
                return MyTooltip;
            }
            set
            {
                MyTooltip = value;
                GlobalChange.ChangeValue(this, "Tooltip");
            }
        }


        public void Dispose()
        {
        }

        /// <summary>
        /// Two links match when their fonts match and their normal, press and over colors are
        /// equal. Text, tooltip, folder, click script and the mouse-over flag are not compared.
        /// </summary>
        public bool MatchesStyle(Link NewLink)
        {
            return (NewLink.Font.MatchesFontOnly(Font) && NewLink.Color == Color && NewLink.PressColor == PressColor && NewLink.OverColor == OverColor);
        }

        /// <summary>
        /// Only font alignment is compared here, which is looser than MatchesStyle.
        /// </summary>
        public bool MatchesTableStyle(Link NewLink)
        {
            return (NewLink.Font.MatchesAlign(Font));
        }

        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("Link");
        }
        public LangText GetEditorName()
        {
            // This builds the key from the runtime type name, so a Link gives "~Link".
            return new LangText("~" + GetType().Name);
        }


        /// <summary>
        /// Example: name "a", a red color and the text "Go" with the other values at their defaults
        /// give a tab-indented Link element with name="a" and color="...", then the font text, then
        /// " &gt;Go&lt;/Link&gt;" and CRLF. The name attribute is written here, but the XML
        /// constructor does not read it.
        /// </summary>
        public string ToXml(string Name)
        {
            
            StringBuilder Results = new StringBuilder();
            Results.Append("\t\t<Link name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
            {
                Results.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            if (!string.IsNullOrEmpty(MyTooltip))
            {
                Results.Append(" tooltip=\"" + Tools.AttEncode(MyTooltip) + "\"");
            }
            if (!string.IsNullOrEmpty(MyOnClick))
            {
                Results.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\"");
            }
            if (MyColor != IconColors.Blue)
            {
                Results.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
            }
            if (MyOverColor != IconColors.Blue)
            {
                Results.Append(" overcolor=\"" + Tools.FromColor(MyOverColor) + "\"");
            }
            if (MyPressColor != IconColors.Red)
            {
                Results.Append(" presscolor=\"" + Tools.FromColor(MyPressColor) + "\"");
            }
            // This is written only when true, as "True" from bool.ToString(), which
            // Convert.ToBoolean reads back when the link is loaded.
            if (MyUseMouseOver)
            {
                Results.Append(" usemouseover=\"" + UseMouseOver.ToString() + "\"");
            }
            // The font's XML goes inside the opening tag, before " >", matching the constructor,
            // which reads the font from the element's own attributes.
            Results.Append(MyFont.ToXml());
            Results.Append(" >" + Tools.XmlEncode(MyText) + "</Link>\r\n");
            return Results.ToString();
        }


        public string SortName
        {
            get
            {
                // Empty text is turned into null, so empty and missing text sort the same way.
                if (string.IsNullOrEmpty(MyText)) return null;
                return MyText;
            }
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            // Box is replaced by the rectangle that DrawScriptId returns, so the link text is
            // drawn in the space left after the script id.
            Box = Art.DrawScriptId(Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box);
           
            // The text is drawn in the link's own Color, not in the TextBrush that is passed in.
            // The brush is disposed once drawing ends.
            RenderBrush Text = new RenderBrush(Color);
            // SaveState must be paired with the RestoreState below. Without it, the clip would
            // remain on the canvas for whatever is drawn next.
            Canvas.SaveState();
            Canvas.ClipRectangle(Box);
            Font.Render(Canvas, Content, Text, Box, 1, true, false, true, ArtColors.ShadowBrush, 1, 1);
            Canvas.RestoreState();
            Text.Dispose();
        }   
    }
}
