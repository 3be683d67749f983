/*
 * Defines a library item drawn as a single stroke, whose only settings are border color, border
 * width, border type and folder. It can be built three ways: empty with defaults, from an XML
 * node's optional attributes, or as a copy of another line, which is how Duplicate works. ToXml
 * writes the same attributes back but leaves out any that still hold their default, so the
 * defaults here and in the XML constructor must stay in step. Each editable setter reports to
 * GlobalChange only when the value really changes. RenderPreview draws a shadow bar, a sample
 * stroke in the chosen style and the name label beside it.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation {
    internal class Line : ILibraryItem, IEditableObject {
        /// <summary>
        /// DarkBlue is the default; ToXml skips bordercolor when the color equals it, and the XML
        /// constructor falls back to the same color.
        /// </summary>
        private Color MyBorderColor = IconColors.DarkBlue;
        /// <summary>
        /// Holds the enum's default until an attribute sets it; ToXml leaves bordertype out only
        /// when this is BorderTypes.Border.
        /// </summary>
        private BorderTypes MyBorderType;
        private string MyFolder;
        /// <summary>
        /// The default of 1 matches the test in ToXml that omits borderwidth when the width is 1.
        /// </summary>
        private Int32 MyBorderWidth = 1;

        public Line() { }

        /// <summary>
        /// Each attribute is optional, and a missing one keeps the field's initial value, so an
        /// empty Line element yields the same object as the parameterless constructor.
        /// </summary>
        public Line(XmlNode N) {
            if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
            if (N.Attributes["bordercolor"] != null) MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, IconColors.DarkBlue);
            if (N.Attributes["borderwidth"] != null) MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
            // Enum.Parse accepts a member name or a number; text that fails to parse lands in the
            // empty catch and leaves the border type unchanged.
            if (N.Attributes["bordertype"] != null) {
                try {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
                } catch { }
            }
        }

        /// <summary>
        /// Duplicate relies on this constructor, so a new style field must be copied here as well
        /// as in the XML constructor and ToXml.
        /// </summary>
        public Line(Line NewLine) {
            MyBorderColor = NewLine.BorderColor;
            MyBorderWidth = NewLine.BorderWidth;
            MyBorderType = NewLine.BorderType;
            MyFolder = NewLine.Folder;
        }

        public double GetEditorImageRatio() {
            return 1d;
        }

        public bool HasScriptId {
            get { return false; }
        }

        public bool HasVerticalText {
            get { return false; }
        }

        public bool HasWebPage {
            get { return false; }
        }

        public bool HasOuterBorder {
            get { return false; }
        }

        public Int32 RotateDivision {
            get { return 0; }
        }

        public bool AllowInTimeline {
            get { return true; }
        }

        public bool AllowReload {
            get { return false; }
        }

        public bool AllowRename {
            get { return true; }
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
            get { return false; }
        }

        public Size DefaultSize {
            // A new line defaults to 200 wide and 4 high, a thin horizontal bar.
            get { return new Size(200, 4); }
        }

        public String Folder {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        public LibraryItemTypes Type {
            get { return LibraryItemTypes.Line; }
        }

        public ILibraryItem Duplicate() {
            return new Line(this);
        }

        [Editable(Help="~BorderTypeHelp")]
        public BorderTypes BorderType {
            get { return this.MyBorderType; }
            // Assigning the current value again does nothing, so GlobalChange sees only real
            // edits.
            set {
                if (this.MyBorderType != value) {
                    this.MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }

        [Editable(Help="~BorderColorHelp")]
        public Color BorderColor {
            get { return MyBorderColor; }
            set {
                if (MyBorderColor != value) {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }

        /// <summary>
        /// The Min and Max on the attribute belong to the editor; the setter stores any integer it
        /// is given.
        /// </summary>
        [Editable(Min = 0, Max = 100, Help="~BorderWidthHelp")]
        public Int32 BorderWidth {
            get { return MyBorderWidth; }
            set {
                if (MyBorderWidth != value) {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }

        /// <summary>
        /// A line carries no content, so Value always reads null and ignores writes.
        /// </summary>
        public object Value {
            get { return null; }
            set { }
        }

        public void Dispose() {
        }

        public RenderImage GetEditorImage() {
            return ImageManager.Get("Line");
        }

        public LangText GetEditorName() {
            return new LangText("~" + GetType().Name);
        }

        /// <summary>
        /// Example: a dashed line of width 3 with the default color and no folder gives a Line
        /// element indented by two tabs, holding name, bordertype="Dashed" and borderwidth="3",
        /// self-closed and followed by CRLF.
        /// </summary>
        public String ToXml(String Name) {
            var B = new System.Text.StringBuilder();
            B.Append("\t\t<Line name=\"" + Tools.AttEncode(Name) + "\"");

            if (!string.IsNullOrEmpty(MyFolder)) {
                B.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }

            if (MyBorderColor != IconColors.DarkBlue) {
                B.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
            }
            if (MyBorderType != BorderTypes.Border) {
                B.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
            }

            if (MyBorderWidth != 1) {
                B.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
            }

            B.Append(" />\r\n");

            return B.ToString();
        }

        /// <summary>
        /// Only color, type and width are compared; the folder does not count toward style.
        /// </summary>
        public bool MatchesStyle(Line NewLine) {
            return NewLine.BorderColor == this.BorderColor
                && NewLine.BorderType == this.BorderType
                && NewLine.BorderWidth == this.BorderWidth;
        }

        public String SortName {
            get { return null; }
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, String Name, String ScriptId, RenderBrush TextBrush, Object State) {
            // Draws the shadow bar 2 pixels right and down from the box corner, box height minus 2
            // wide and BorderWidth tall, centered vertically. Example: height 20 and width 4 put
            // its top at Top + 2 + 8.
            Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 2, Box.Top + 2 + ((Box.Height - BorderWidth) / 2), Box.Height - 2, BorderWidth));

            // R is a square in the left part of the box; the sample stroke is drawn across it and
            // the label goes to its right.
            var R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            // For BorderTypes.Border no sample stroke is drawn and only the shadow bar shows.
            if (BorderType != BorderTypes.Border) {
                int Width = 0;
                // Scales the real width down to a pen of 1 to 3 pixels: 1 to 3 gives 1, 4 to 7
                // gives 2, and anything else, including 0, negatives and 8 or more, gives 3.
                if (BorderWidth > 0 && BorderWidth < 4) {
                    Width = 1;
                } else if (BorderWidth >= 4 && BorderWidth < 8) {
                    Width = 2;
                } else {
                    Width = 3;
                }

                var P = new RenderPen(BorderColor, Width);
                // Types other than Dotted and Dashed keep the pen's default dash style.
                switch (BorderType) {
                    case BorderTypes.Dotted: {
                            P.DashStyle = DashStyle.Dot;
                            break;
                        }
                    case BorderTypes.Dashed: {
                            P.DashStyle = DashStyle.Dash;
                            break;
                        }
                }
                // A horizontal stroke across the middle of R, from its left edge to its right
                // edge.
                Canvas.DrawLine(P, R.Left, R.Top + R.Height / 2, R.Right, R.Top + R.Height / 2);
                P.Dispose();
            }

            // The label area starts 4 pixels right of the square and takes the rest of the box
            // width.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
    }
}
