/*
 * Defines a library item that shows a string in a chosen color and web font, with options for
 * wrapping, turning into an image, a text effect and shadow offsets. It is built from a string,
 * from an XML node whose inner text is the content and whose attributes are optional, or as a copy
 * for Duplicate. ToXml writes the settings back, leaving out those still at their defaults.
 * ConvertToImage is the switch the other members key on: when set it disables rotation and
 * vertical text, hides AllowWrap and exposes TextEffect and the shadow offsets in the editor, and
 * makes the preview a rendered image instead of direct font drawing. Style setters notify
 * GlobalChange only when a value changes, while Content and Value always notify.
 */
using System;
using System.Drawing;
using System.Xml;

using DalraNia.Exporters;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation {
    internal class Text : ILibraryItem, IEditableObject {
        /// <summary>
        /// Wrapping is on by default; ToXml writes allowwrap only when it is false.
        /// </summary>
        private bool MyAllowWrap = true;
        private bool MyConvertToImage;
        private Color MyColor = RenderColors.Black;
        /// <summary>
        /// The font starts from the Subtext base; ToXml appends the font's own XML every time,
        /// whether or not it was changed.
        /// </summary>
        private WebFont MyFont = new WebFont("", FontBase.Subtext);
        private String MyFolder;
        private String MyText;
        /// <summary>
        /// Both shadow offsets start at 4, and ToXml writes them only when their value differs from
        /// 4.
        /// </summary>
        private Easing MyShadowWidth = new Easing(4D);
        private Easing MyShadowHeight = new Easing(4d);
        private TextEffects MyTextEffect;

        public Text(String NewText) {
            MyText = NewText;
        }

        /// <summary>
        /// The font is read from the same node whatever attributes are present, so font settings
        /// live alongside the text attributes on one element.
        /// </summary>
        public Text(XmlNode N) {
            MyText = N.InnerText;
            if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
            if (N.Attributes["color"] != null) MyColor = Tools.ToColor(N.Attributes["color"].Value, RenderColors.Black);
            MyFont = new WebFont("", N, FontBase.Subtext);

            // Convert.ToBoolean takes "True" or "False" in any letter case and throws on other
            // text, whereas a bad texteffect value below is caught and ignored.
            if (N.Attributes["converttoimage"] != null) MyConvertToImage = Convert.ToBoolean(N.Attributes["converttoimage"].Value);
            if (N.Attributes["allowwrap"] != null) MyAllowWrap = Convert.ToBoolean(N.Attributes["allowwrap"].Value);
            if (N.Attributes["texteffect"] != null) {
                try {
                    MyTextEffect = (TextEffects)Enum.Parse(typeof(TextEffects), N.Attributes["texteffect"].Value);
                } catch { }
            }

            // Shadow offsets pass through Tools.ToInt before becoming an Easing, so the XML form
            // stores whole numbers.
            if (N.Attributes["shadowwidth"] != null) MyShadowWidth = new Easing(Tools.ToInt(N.Attributes["shadowwidth"].Value));
            if (N.Attributes["shadowheight"] != null) MyShadowHeight = new Easing(Tools.ToInt(N.Attributes["shadowheight"].Value));
        }

        /// <summary>
        /// The font is the only field duplicated explicitly, so changing the copy's font settings
        /// cannot reach the original's font object.
        /// </summary>
        public Text(Text NewText) {
            MyText = NewText.Content;
            MyColor = NewText.Color;

            MyFont = NewText.Font.Duplicate();
            MyConvertToImage = NewText.ConvertToImage;
            MyAllowWrap = NewText.AllowWrap;
            MyTextEffect = NewText.TextEffect;
            MyShadowWidth = NewText.ShadowWidth;
            MyShadowHeight = NewText.ShadowHeight;
            MyFolder = NewText.Folder;
        }

        public bool HasScriptId {
            get { return false; }
        }

        public bool HasVerticalText {
            // Vertical text is offered only while the item stays live text.
            get { return !ConvertToImage; }
        }

        public bool HasWebPage {
            get { return false; }
        }

        public bool HasOuterBorder {
            get { return false; }
        }

        public Int32 RotateDivision {
            get {
                //Can't rotate if it's going to be turned into an image after the rotation
                if (ConvertToImage || Tools.IsDebugPC) { return 0; }

                // Otherwise the item rotates in 90-degree steps.
                return 90;
            }
        }

        public bool AllowInTimeline {
            get { return true; }
        }

        public bool AllowReload {
            get { return false; }
        }

        public bool AllowRename {
            get { return false; }
        }

        public bool AllowSave {
            get { return false; }
        }

        public bool AllowInMovie {
            get { return true; }
        }

        public bool AllowConvertToImage {
            get { return false; }
        }

        public bool ContainsImages {
            get { return false; }
        }

        public bool ContainsImage(String Image) {
            return false;
        }

        public bool AllowFlip {
            get { return true; }
        }

        public bool AllowSkew {
            get { return true; }
        }

        public String Folder {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        public Size DefaultSize {
            get { return new Size(200, 50); }
        }

        public LibraryItemTypes Type {
            get { return LibraryItemTypes.Text; }
        }

        public ILibraryItem Duplicate() {
            return new Text(this);
        }

        [Editable(MultiLine = true)]
        public String Content {
            get { return MyText; }
            // Unlike the style setters, this notifies on every assignment and under the name
            // "Value", the same name the Value property uses, so both routes raise the same
            // notification.
            set {
                MyText = value;
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        /// <summary>
        /// The Requires lists name the properties each option depends on: wrapping pairs with
        /// ConvertToImage off, while TextEffect pairs with it on.
        /// </summary>
        [Editable(Help="~AllowWrapHelp", Requires = new String[] { "!ConvertToImage" })]
        public bool AllowWrap {
            get { return MyAllowWrap; }
            set {
                if (MyAllowWrap != value) {
                    MyAllowWrap = value;
                    GlobalChange.ChangeValue(this, "AllowWrap");
                }
            }
        }

        [Editable(Help="~ConvertToImageHelp")]
        public bool ConvertToImage {
            get { return MyConvertToImage; }
            set {
                if (MyConvertToImage != value) {
                    MyConvertToImage = value;
                    GlobalChange.ChangeValue(this, "ConvertToImage");
                }
            }
        }

        [Editable(Help="~ColorHelp")]
        public Color Color {
            get { return MyColor; }
            set {
                if (MyColor != value) {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }

        [Editable(Help="~WebFontHelp")]
        public WebFont Font {
            get { return MyFont; }
            set {
                // Fonts are compared with Matches, not by reference, so a different object with
                // the same settings does not notify.
                if (!MyFont.Matches(value)) {
                    MyFont = value;
                    GlobalChange.ChangeValue(this, "Font");
                }
            }
        }

        [Editable(Help="~TextEffectHelp", Requires = new String[] { "ConvertToImage" })]
        public TextEffects TextEffect {
            get { return MyTextEffect; }
            set {
                if (MyTextEffect != value) {
                    MyTextEffect = value;
                    GlobalChange.ChangeValue(this, "TextEffect");
                }
            }
        }

        /// <summary>
        /// True only when the text becomes an image and has an effect other than None; both shadow
        /// offsets name it in Requires, so they appear only in that case.
        /// </summary>
        public bool HasShadow {
            get { return ConvertToImage && TextEffect != TextEffects.None; }
        }

        [Editable(Min = -25, Max = 25, Help="~ShadowWidthHelp", Requires = new String[] { "HasShadow" })]
        public Easing ShadowWidth {
            get { return MyShadowWidth; }
            set {
                if (MyShadowWidth != value) {
                    MyShadowWidth = value;
                    GlobalChange.ChangeValue(this, "ShadowWidth");
                }
            }
        }

        [Editable(Min = -25, Max = 25, Help="~ShadowHeightHelp", Requires = new String[] { "HasShadow" })]
        public Easing ShadowHeight {
            get { return MyShadowHeight; }
            set {
                if (MyShadowHeight != value) {
                    MyShadowHeight = value;
                    GlobalChange.ChangeValue(this, "ShadowHeight");
                }
            }
        }

        /// <summary>
        /// A write is cast to String, so a value of another type throws InvalidCastException; null
        /// passes through.
        /// </summary>
        public object Value {
            get { return MyText; }
            set {
                MyText = (String)value;
                GlobalChange.ChangeValue(this, "Value");
            }
        }

        public void Dispose() {
        }

        /// <summary>
        /// Only font and color count toward style; wrapping, image conversion, effect, shadows and
        /// folder are ignored.
        /// </summary>
        public bool MatchesStyle(Text NewText) {
            return NewText.Font.Matches(Font) && NewText.Color == Color;
        }

        public RenderImage GetEditorImage() {
            return ImageManager.Get("Text");
        }

        public LangText GetEditorName() {
            return new LangText("~" + GetType().Name);
        }

        /// <summary>
        /// Unlike Line, this writes an open element with the encoded content as its body, which the
        /// XML constructor reads back as InnerText. Example: black text with wrapping on and no
        /// image conversion gets only name, an optional folder and the font attributes.
        /// </summary>
        public String ToXml(String Name) {
            var B = new System.Text.StringBuilder();
            B.Append("\t\t<Text name=\"" + Tools.AttEncode(Name) + "\"");

            if (!string.IsNullOrEmpty(MyFolder)) {
                B.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }

            if (MyColor != RenderColors.Black) B.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");

            B.Append(Font.ToXml());

            if (!MyAllowWrap) B.Append(" allowwrap=\"" + AllowWrap.ToString() + "\"");
            if (MyConvertToImage) B.Append(" converttoimage=\"" + ConvertToImage.ToString() + "\"");
            if (MyTextEffect != TextEffects.None) B.Append(" texteffect=\"" + MyTextEffect.ToString() + "\"");
            if (ShadowWidth.Value != 4) B.Append(" shadowwidth=\"" + ShadowWidth + "\"");
            if (ShadowHeight.Value != 4) B.Append(" shadowheight=\"" + ShadowHeight + "\"");

            B.Append(" >" + Tools.XmlEncode(MyText) + "</Text>\r\n");

            return B.ToString();
        }

        /// <summary>
        /// Null or empty content both give null; otherwise the content itself is the sort key.
        /// </summary>
        public String SortName {
            get {
                if (string.IsNullOrEmpty(MyText)) {
                    return null;
                }
                return MyText;
            }
        }

        public double GetEditorImageRatio() {
            return 1d;
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, String Name, String ScriptId, RenderBrush TextBrush, Object State) {
            // Box is replaced by the rectangle DrawScriptId returns, and the text is drawn inside
            // that rectangle.
            Box = Art.DrawScriptId(Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box);

            var TempBrush = new RenderBrush(Color);

            // The clip is set between SaveState and RestoreState so it ends with this preview and
            // does not limit later drawing on the canvas.
            Canvas.SaveState();
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Clip);
            if (ConvertToImage) {
                // The image is rendered at the preview box's size and disposed once it has been
                // drawn.
                RenderImage Im = PNGRender.TextImage(this, new Size(Box.Width, Box.Height), 0.5, 0.5);
                Canvas.DrawImage(Im, Box);
                Im.Dispose();
            } else {
                // The live-text path passes AllowWrap through, so the preview follows the wrap
                // setting, which the image path does not use.
                MyFont.Render(Canvas, Content, TempBrush, Box, 1.0, true, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
            }
            Canvas.RestoreState();
            // The brush lives until the end because only the live-text path uses it.
            TempBrush.Dispose();
        }
    }
}
