/*
 * Holds one HTML library item: an HTML source text plus fill, border, padding and scrollbar
 * styling, which the XML constructor reads from optional attributes and ToXml writes back. ToXml
 * leaves out any attribute still at its field default, and the constructor keeps that default when
 * the attribute is absent, so the two stay in step. The editable properties raise
 * GlobalChange.ChangeValue only when a value really changes. RenderPreview draws a small square
 * swatch from the styling next to the item's name. GetContent and SetContent keep per-id content
 * overrides that fall back to the shared HTML until Reset clears them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.CustomValues;

namespace DalraNia.Animation
{
    class HTMLItem : ILibraryItem, IEditableObject, IAnimatedObject
    {
        /// <summary>
        /// Filled from the node's inner text in the XML constructor; the default constructor leaves
        /// it unset.
        /// </summary>
        private HTMLSource MyHTML;
        private string MyFolder;
		/// <summary>
		/// These initial values are the defaults that ToXml compares against before writing an
		/// attribute, so changing one here means changing the matching check in ToXml too.
		/// </summary>
		private Color MyColor = RenderColors.LightGray;
		private Color MyBorderColor = RenderColors.DarkGray;
        private BasicFillTypes MyFillType = BasicFillTypes.Solid;
		private BorderTypes MyBorderType = BorderTypes.None;
		private int MyBorderWidth = 1;
        private int MyPadding = 1;
        private bool MyShowScrollbars;

        /// <summary>
        /// Per-id content overrides used by GetContent and SetContent, where a null id is stored
        /// under the empty string.
        /// </summary>
        private Dictionary<string, string> MyIdDetails = new Dictionary<string, string>();

        public HTMLItem()
        {
        }

        /// <summary>
        /// Each attribute is optional, and an absent one keeps the field initialiser's value.
        /// Convert.ToBoolean throws on text other than "True" or "False" (in any letter case), and
        /// that exception leaves the constructor, whereas a bad filltype or bordertype is swallowed
        /// below.
        /// </summary>
        public HTMLItem(XmlNode N)
        {
            if (N != null)
            {
                if (N.Attributes["folder"] != null)
                    MyFolder = N.Attributes["folder"].Value;

                if (N.Attributes["showscrollbars"] != null)
                    MyShowScrollbars = System.Convert.ToBoolean(N.Attributes["showscrollbars"].Value);

                if (N.Attributes["color"] != null)
                    MyColor = Tools.ToColor(N.Attributes["color"].Value, RenderColors.LightGray);
                if (N.Attributes["bordercolor"] != null)
                    MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, RenderColors.DarkGray);
                if (N.Attributes["borderwidth"] != null)
                    MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
                if (N.Attributes["padding"] != null)
                    MyPadding = Tools.ToInt(N.Attributes["padding"].Value);
                if (N.Attributes["filltype"] != null)
                {
                    try
                    {
                        // Enum.Parse is case-sensitive and throws on an unknown name; the empty
                        // catch then keeps the Solid default, so "solid" in lower case reads as
                        // Solid only by way of that fallback.
                        MyFillType = (BasicFillTypes)Enum.Parse(typeof(BasicFillTypes), N.Attributes["filltype"].Value);
                    }
                    catch
                    {
                    }
                }
                if (N.Attributes["bordertype"] != null)
                {
                    try
                    {
                        MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
                    }
                    catch
                    {
                    }
                }
                // InnerText decodes entities, which undoes the XmlEncode that ToXml applies to the
                // HTML body.
                MyHTML = new HTMLSource(N.InnerText);
            }
        }

        /// <summary>
        /// Copies every style field and the HTML value but not MyIdDetails, so a duplicate starts
        /// with no per-id overrides.
        /// </summary>
        public HTMLItem(HTMLItem NewHTMLItem)
        {
            MyHTML = (HTMLSource)NewHTMLItem.Value;
            MyFolder = NewHTMLItem.Folder;
            MyColor = NewHTMLItem.Color;
            MyBorderColor = NewHTMLItem.BorderColor;
            MyBorderWidth = NewHTMLItem.BorderWidth;
            MyPadding = NewHTMLItem.Padding;
            MyFillType = NewHTMLItem.FillType;
            MyBorderType = NewHTMLItem.BorderType;
            MyFolder = NewHTMLItem.Folder;
            MyShowScrollbars = NewHTMLItem.ShowScrollbars;
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// The capability members down to AllowSkew return constants and depend on no state of the
        /// item.
        /// </summary>
        public bool AllowReload
        {
            get { return false; }
        }


        public bool HasScriptId
        {
			get { return true; }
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
            get { return 90; }
        }

        public bool AllowInTimeline
        {
            get { return false; }
        }

        public bool AllowRename
        {
            get { return true; }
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

        [Editable(Help = "~EditHTMLHelp")]
        public HTMLSource HTML
        {
            get { return MyHTML; }
            set 
            {
                // The inequality check means assigning the current value sends no change
                // notification; every editable setter below follows the same pattern.
                if (MyHTML != value)
                {
                    MyHTML = value;
                    GlobalChange.ChangeValue(this, "HTML");
                }
            }
        }

        [Editable(Help = "~FillTypeHelp")]
        public BasicFillTypes FillType
        {
            get { return MyFillType; }
            set 
            {
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }

        [Editable(Help = "~ColorHelp")]
		public Color Color
        {
            get { return MyColor; }
            set 
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }


        [Editable(Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get { return MyBorderType; }
            set 
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }


        [Editable(RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
		public Color BorderColor
        {
            get { return MyBorderColor; }
            set 
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }


        /// <summary>
        /// Min and Max bound edits made through the editor only; the XML constructor and the
        /// BorderWidth setter accept any int.
        /// </summary>
        [Editable(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get { return MyBorderWidth; }
            set 
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }

        [Editable(Min = 0, Max = 100, Help="~PaddingHelp")]
        public int Padding
        {
			get { return MyPadding; }
            set
            {
                if (MyPadding != value)
                {
                    MyPadding = value;
                    GlobalChange.ChangeValue(this, "Padding");
                }
            }
        }

        [Editable(Help="~ShowScrollbarsHelp")]
        public bool ShowScrollbars
        {
            get { return MyShowScrollbars; }
            set
            {
                if (MyShowScrollbars != value)
                {
                    MyShowScrollbars = value;
                    GlobalChange.ChangeValue(this, "ShowScrollbars");
                }
            }
        }



        public LibraryItemTypes Type
        {
            get { return LibraryItemTypes.HTML; }
        }

        public ILibraryItem Duplicate()
        {
            return new HTMLItem(this);
        }

        public System.Drawing.Size DefaultSize
        {
            get
            {
                return new Size(100, 100);
            }
        }

        public object Value
        {
            get
            {
                return MyHTML;
            }
            // Unlike the HTML property, this setter raises no GlobalChange notification, and the
            // cast throws for any non-null object that is not an HTMLSource.
            set
            {
                MyHTML = (HTMLSource)value;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Writes a single HTML element indented by two tabs and ending in CRLF. Only non-default
        /// styling is written: a BorderWidth of 1 is omitted, while 5 gives borderwidth="5".
        /// </summary>
        public string ToXml(string Name)
        {
            StringBuilder S = new StringBuilder();
			S.Append("\t\t<HTML name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
                S.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            if (MyColor != RenderColors.LightGray)
				S.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
			if (MyBorderColor != RenderColors.DarkGray)
				S.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
            if (MyFillType != BasicFillTypes.Solid)
                S.Append(" filltype=\"" + MyFillType.ToString() + "\"");
			if (MyBorderType != BorderTypes.None)
				S.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
			if (MyBorderWidth != 1)
				S.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
			if (MyPadding != 1)
				S.Append(" padding=\"" + MyPadding.ToString() + "\"");
            // A bool's ToString writes "True", which Convert.ToBoolean in the constructor reads
            // back; when the attribute is absent, the value reads back as false.
            if (ShowScrollbars)
                S.Append(" showscrollbars=\"" + ShowScrollbars + "\"");
            // Relies on HTMLSource's conversion to string for the element body.
            S.Append(" >" + Tools.XmlEncode((string)HTML) + "</HTML>\r\n");
            return S.ToString();
        }


        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("HTML");
        }

        public LangText GetEditorName()
        {
            return new LangText("~" + this.GetType().Name);
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
			// The swatch is a square whose side is the box height minus 2, with a shadow offset 2
			// pixels down and right. For a Box of (10,20,200,24), the shadow is (13,23,22,22) and
			// the swatch is (11,21,22,22).
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			Rectangle BackBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            if (this.FillType != BasicFillTypes.None)
            {
                // Only Solid creates a brush. Any other fill type apart from None leaves B null
                // and draws no fill.
                RenderBrush B = null;
                // The brush is disposed straight after filling, since a new brush is created on
                // every call.
                if (this.FillType == BasicFillTypes.Solid)
                    B = new RenderBrush(this.Color);
                if (B != null)
                {
                    Canvas.FillRectangle(B, BackBox);
                    B.Dispose();
                }
            }
			if (BorderType != BorderTypes.None)
			{
				int NewWidth = 0;
				// Scales the stored width down to a preview pen of 1 to 3 pixels: 1 to 3 gives 1
				// and 4 to 7 gives 2. Everything else gives 3, including 8 and above, and also 0
				// or a negative width.
				if (BorderWidth > 0 && BorderWidth < 4)
					NewWidth = 1;
				else if (BorderWidth >= 4 && BorderWidth < 8)
					NewWidth = 2;
				else
					NewWidth = 3;
				RenderPen P = new RenderPen(BorderColor, NewWidth);
				// Border types not listed here keep the pen's default solid dash style.
				switch (BorderType)
				{
					case BorderTypes.DotLine:
						P.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						break;
					case BorderTypes.SpacedLine:
						P.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
						break;
				}
				Canvas.DrawRectangle(P, BackBox);
				P.Dispose();
			}
            // The name and script id go to the right of the square, after a 4-pixel gap. With the
            // Box above, the text rectangle is (38,20,172,24).
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
                new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

        public string SortName
        {
            get { return null; }
        }

        /// <summary>
        /// Compares six style values but not Padding, Folder or the HTML itself, so two items
        /// differing only in padding still match. A null argument throws NullReferenceException.
        /// </summary>
        public bool MatchesStyle(HTMLItem NewHTMLItem)
        {
            return NewHTMLItem.ShowScrollbars == ShowScrollbars &&
                    NewHTMLItem.BorderColor == BorderColor &&
                    NewHTMLItem.BorderType == BorderType &&
                    NewHTMLItem.BorderWidth == BorderWidth &&
                    NewHTMLItem.Color == Color &&
                    NewHTMLItem.FillType == FillType;
        }

        public void Update(double TimeChange)
        {
        }

        /// <summary>
        /// Dropping all overrides makes GetContent return the shared HTML for every id again.
        /// </summary>
        public void Reset()
        {
            MyIdDetails.Clear();
        }

        public void AddState(Sprite S)
        {
        }

        /// <summary>
        /// A null id is treated as the empty string, so null and "" read the same override. Without
        /// an override, the shared HTML's Value is returned.
        /// </summary>
        public string GetContent(string NewId)
        {
            if (NewId == null)
                NewId = "";
            if (MyIdDetails.ContainsKey(NewId))
                return MyIdDetails[NewId];
            return MyHTML.Value;
        }

        /// <summary>
        /// Adds a new entry or replaces an existing one for the id. A null NewContent is stored as
        /// given, and GetContent then returns null for that id instead of falling back to the
        /// shared HTML.
        /// </summary>
        public void SetContent(string NewId, string NewContent)
        {
            if (NewId == null)
                NewId = "";
            if (MyIdDetails.ContainsKey(NewId))
                MyIdDetails[NewId] = NewContent;
            else
                MyIdDetails.Add(NewId, NewContent);
        }
    }
}
