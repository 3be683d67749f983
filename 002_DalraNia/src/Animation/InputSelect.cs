/*
 * Describes a drop-down selection input as a library item, holding its colors for the normal,
 * mouse-over and focus states along with its border, font, event scripts and option list. An
 * instance is built empty, parsed from an XML node, or copied from another instance through
 * Duplicate. ToXml writes the state back, omitting color, border and flag attributes that equal
 * the field initializers, so the XML constructor falls back to those same values. Setters report
 * edits through GlobalChange.ChangeValue using the property name, and the Editable attributes make
 * most style properties depend on UseNativeStyle, UseMouseOver, UseFocus or BorderType.
 * RenderPreview draws a small square sample with the script id beside it.
 */
using System;
using System.Drawing;
using System.Text;
using System.Xml;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
	/// <summary>
	/// Implements both the library item contract and the editable contract, so it serves as a
	/// stored asset and as an object whose Editable properties appear in the editor.
	/// </summary>
	internal class InputSelect : ILibraryItem, IEditableObject
	{
		/// <summary>
		/// Set only from the "folder" attribute, the copy constructor or the Folder property, and
		/// written back only when it is non-empty.
		/// </summary>
		private string MyFolder;
		/// <summary>
		/// The three color triplets cover the normal, mouse-over and focus states; their initial
		/// values are the same defaults that ToXml compares against when it decides to omit an
		/// attribute.
		/// </summary>
		private Color MyFontColor = RenderColors.Black;
		private Color MyBackColor = RenderColors.White;
		private Color MyBorderColor = RenderColors.DarkGray;
		private Color MyFontOverColor = RenderColors.Black;
		private Color MyBackOverColor = RenderColors.White;
		private Color MyBorderOverColor = RenderColors.Black;
		private Color MyFontFocusColor = RenderColors.Black;
		private Color MyBackFocusColor = RenderColors.White;
		/// <summary>
		/// The focus border is the one color whose default comes from IconColors rather than
		/// RenderColors, and ToXml checks against that same value.
		/// </summary>
		private Color MyBorderFocusColor = IconColors.Blue;
		/// <summary>
		/// Used by the parameterless constructor; the XML constructor always replaces it with a
		/// font built on an Arial base.
		/// </summary>
		private WebFont MyFont = new WebFont("", FontBase.MSSans);
		private bool MyScaleFontSize = true;
		private bool MyReadOnly = false;
		private bool MyUseNativeStyle = true;
		private bool MyUseMouseOver = false;
		private bool MyUseFocus = false;
		private BorderTypes MyBorderType = BorderTypes.Solid;
		/// <summary>
		/// Any value can be stored here; only RenderPreview interprets it, mapping it to a pen
		/// width of 1 to 3.
		/// </summary>
		private int MyBorderWidth = 1;
		private Script MyOnFocus;
		private Script MyOnBlur;
		private Script MyOnKeyPress;
		/// <summary>
		/// Starts as an empty list so that Value, ToXml and the copy constructor can read Count and
		/// Duplicate without a null check.
		/// </summary>
		private OptionList MyOptionList = new OptionList();

		public InputSelect()
		{
		}

		/// <summary>
		/// Every attribute is optional, and a missing one leaves the field initializer in place;
		/// the color fallbacks passed to Tools.ToColor match those initializers. Convert.ToBoolean
		/// accepts only "True" or "False" in any case and throws on anything else, so a malformed
		/// boolean attribute stops construction.
		/// </summary>
		public InputSelect(XmlNode N)
		{
			if (N.Attributes["folder"] != null)
				MyFolder = N.Attributes["folder"].Value;
			if (N.Attributes["backcolor"] != null)
				MyBackColor = Tools.ToColor(N.Attributes["backcolor"].Value, RenderColors.White);
			if (N.Attributes["bordercolor"] != null)
				MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, RenderColors.DarkGray);
			if (N.Attributes["fontcolor"] != null)
				MyFontColor = Tools.ToColor(N.Attributes["fontcolor"].Value, RenderColors.Black);
			if (N.Attributes["backovercolor"] != null)
				MyBackOverColor = Tools.ToColor(N.Attributes["backovercolor"].Value, RenderColors.White);
			if (N.Attributes["borderovercolor"] != null)
				MyBorderOverColor = Tools.ToColor(N.Attributes["borderovercolor"].Value, RenderColors.Black);
			if (N.Attributes["fontovercolor"] != null)
				MyFontOverColor = Tools.ToColor(N.Attributes["fontovercolor"].Value, RenderColors.Black);
			if (N.Attributes["backfocuscolor"] != null)
				MyBackFocusColor = Tools.ToColor(N.Attributes["backfocuscolor"].Value, RenderColors.White);
			if (N.Attributes["borderfocuscolor"] != null)
				MyBorderFocusColor = Tools.ToColor(N.Attributes["borderfocuscolor"].Value, IconColors.Blue);
			if (N.Attributes["fontfocuscolor"] != null)
				MyFontFocusColor = Tools.ToColor(N.Attributes["fontfocuscolor"].Value, RenderColors.Black);
			if (N.Attributes["scalefontsize"] != null)
				MyScaleFontSize = Convert.ToBoolean(N.Attributes["scalefontsize"].Value);
			if (N.Attributes["readonly"] != null)
				MyReadOnly = Convert.ToBoolean(N.Attributes["readonly"].Value);
			if (N.Attributes["usenativestyle"] != null)
				MyUseNativeStyle = Convert.ToBoolean(N.Attributes["usenativestyle"].Value);
			if (N.Attributes["usemouseover"] != null)
				MyUseMouseOver = Convert.ToBoolean(N.Attributes["usemouseover"].Value);
			if (N.Attributes["usefocus"] != null)
				MyUseFocus = Convert.ToBoolean(N.Attributes["usefocus"].Value);
			if (N.Attributes["borderwidth"] != null)
				MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
			if (N.Attributes["bordertype"] != null)
			{
				// Enum.Parse is case-sensitive, so "Dotted" parses but "dotted" throws; the empty
				// catch then keeps the Solid default instead of failing the whole load.
				try
				{
					MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
				}
				catch
				{
				}
			}
			// Runs unconditionally, so font settings always come from this node, based on Arial,
			// whatever attributes are present.
			MyFont = new WebFont("", N, FontBase.Arial);
			if (N.Attributes["onfocus"] != null)
				MyOnFocus = new Script(N.Attributes["onfocus"].Value);
			if (N.Attributes["onblur"] != null)
				MyOnBlur = new Script(N.Attributes["onblur"].Value);
			if (N.Attributes["onkeypress"] != null)
				MyOnKeyPress = new Script(N.Attributes["onkeypress"].Value);
			// Only children named "OptionList" are recognized and others are skipped; if several
			// are present, the last one replaces the earlier ones.
			for (XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
				switch (N2.Name)
				{
					case "OptionList":
						MyOptionList = new OptionList(N2);
						break;
				}
		}

		/// <summary>
		/// Copies every setting field by field; Font and OptionList go through their own Duplicate
		/// calls rather than plain assignment.
		/// </summary>
		public InputSelect(InputSelect NewInputSelect)
		{
			MyOnFocus = NewInputSelect.OnFocus;
			MyOnBlur = NewInputSelect.OnBlur;
			MyOnKeyPress = NewInputSelect.OnKeyPress;
			MyFontColor = NewInputSelect.FontColor;
			MyBackColor = NewInputSelect.BackColor;
			MyBorderColor = NewInputSelect.BorderColor;
			MyFontOverColor = NewInputSelect.FontOverColor;
			MyBackOverColor = NewInputSelect.BackOverColor;
			MyBorderOverColor = NewInputSelect.BorderOverColor;
			MyFontFocusColor = NewInputSelect.FontFocusColor;
			MyBackFocusColor = NewInputSelect.BackFocusColor;
			MyBorderFocusColor = NewInputSelect.BorderFocusColor;
			MyFont = NewInputSelect.Font.Duplicate();
			MyFolder = NewInputSelect.Folder;
			MyScaleFontSize = NewInputSelect.ScaleFontSize;
			MyReadOnly = NewInputSelect.ReadOnly;
			MyUseNativeStyle = NewInputSelect.UseNativeStyle;
			MyUseMouseOver = NewInputSelect.UseMouseOver;
			MyUseFocus = NewInputSelect.UseFocus;
			MyBorderColor = NewInputSelect.BorderColor;
			MyBorderType = NewInputSelect.BorderType;
			MyBorderWidth = NewInputSelect.BorderWidth;
			MyOptionList = NewInputSelect.OptionList.Duplicate();
		}

		/// <summary>
		/// These capability properties return constants and never depend on instance state.
		/// </summary>
		public bool HasScriptId
		{
			get
			{
				return true;
			}
		}

		public bool HasVerticalText
		{
			get
			{
				return true;
			}
		}

		public bool HasWebPage
		{
			get
			{
				return false;
			}
		}

		public bool HasOuterBorder
		{
			get
			{
				return true;
			}
		}

		public int RotateDivision
		{
			get
			{
				return 360;
			}
		}

		public bool AllowInTimeline
		{
			get
			{
				return false;
			}
		}

		public bool AllowReload
		{
			get
			{
				return false;
			}
		}

		public bool AllowRename
		{
			get
			{
				return true;
			}
		}

		public bool AllowSave
		{
			get
			{
				return false;
			}
		}

		public bool AllowInMovie
		{
			get
			{
				return true;
			}
		}

		public bool AllowConvertToImage
		{
			get
			{
				return false;
			}
		}

		public bool ContainsImages
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false for any image name, consistent with ContainsImages.
		/// </summary>
		public bool ContainsImage(string Image)
		{
			return false;
		}

		public bool AllowFlip
		{
			get
			{
				return false;
			}
		}

		public bool AllowSkew
		{
			get
			{
				return false;
			}
		}

		public string Folder
		{
			get
			{
				return MyFolder;
			}
			set
			{
				MyFolder = value;
			}
		}

		/// <summary>
		/// Fixed at 200 by 50 whatever the settings are.
		/// </summary>
		public Size DefaultSize
		{
			get
			{
				return new Size(200, 50);
			}
		}

		public LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.InputSelect;
			}
		}

		/// <summary>
		/// Builds the copy through the copy constructor, so any new field must also be added there
		/// to survive duplication.
		/// </summary>
		public ILibraryItem Duplicate()
		{
			return new InputSelect(this);
		}

		[Editable(Custom = true, Help = "~OptionListHelp", Icon = "OptionList")]
		public OptionList OptionList
		{
			get
			{
				return MyOptionList;
			}
			set
			{
				// Skips the change notification when the same value is assigned again.
				if (MyOptionList != value)
				{
					MyOptionList = value;
					GlobalChange.ChangeValue(this, "OptionList");
				}
			}
		}

		[Editable(Help = "~OnFocusHelp", Requires = new string[] { "UseFocus" })]
		public Script OnFocus
		{
			get
			{
				return MyOnFocus;
			}
			// Unlike the style setters, the three script setters notify on every assignment, even
			// when the value is unchanged.
			set
			{
				MyOnFocus = value;
				GlobalChange.ChangeValue(this, "OnFocus");
			}
		}

		[Editable(Help = "~OnBlurHelp", Requires = new string[] { "UseFocus" })]
		public Script OnBlur
		{
			get
			{
				return MyOnBlur;
			}
			set
			{
				MyOnBlur = value;
				GlobalChange.ChangeValue(this, "OnBlur");
			}
		}

		[Editable(Help = "~OnKeyPressHelp")]
		public Script OnKeyPress
		{
			get
			{
				return MyOnKeyPress;
			}
			set
			{
				MyOnKeyPress = value;
				GlobalChange.ChangeValue(this, "OnKeyPress");
			}
		}

		[Editable(Help = "~UseNativeStyleHelp")]
		public bool UseNativeStyle
		{
			get
			{
				return MyUseNativeStyle;
			}
			set
			{
				if (MyUseNativeStyle != value)
				{
					MyUseNativeStyle = value;
					GlobalChange.ChangeValue(this, "UseNativeStyle");
				}
			}
		}

		/// <summary>
		/// Each custom-style property lists UseNativeStyle prefixed with "!" in Requires; the over
		/// and focus colors also list UseMouseOver or UseFocus.
		/// </summary>
		[Editable(Help = "~UseMouseOverInputHelp", Requires = new string[] { "!UseNativeStyle" })]
		public bool UseMouseOver
		{
			get
			{
				return MyUseMouseOver;
			}
			set
			{
				if (MyUseMouseOver != value)
				{
					MyUseMouseOver = value;
					GlobalChange.ChangeValue(this, "UseMouseOver");
				}
			}
		}

		[Editable(Help = "~UseFocusHelp", Requires = new string[] { "!UseNativeStyle" })]
		public bool UseFocus
		{
			get
			{
				return MyUseFocus;
			}
			set
			{
				if (MyUseFocus != value)
				{
					MyUseFocus = value;
					GlobalChange.ChangeValue(this, "UseFocus");
				}
			}
		}

		[Editable(Help = "~BackColorHelp", Requires = new string[] { "!UseNativeStyle" })]
		public Color BackColor
		{
			get
			{
				return MyBackColor;
			}
			set
			{
				if (MyBackColor != value)
				{
					MyBackColor = value;
					GlobalChange.ChangeValue(this, "BackColor");
				}
			}
		}

		[Editable(Help = "~BackOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" })]
		public Color BackOverColor
		{
			get
			{
				return MyBackOverColor;
			}
			set
			{
				if (MyBackOverColor != value)
				{
					MyBackOverColor = value;
					GlobalChange.ChangeValue(this, "BackOverColor");
				}
			}
		}

		[Editable(Help = "~BackFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" })]
		public Color BackFocusColor
		{
			get
			{
				return MyBackFocusColor;
			}
			set
			{
				if (MyBackFocusColor != value)
				{
					MyBackFocusColor = value;
					GlobalChange.ChangeValue(this, "BackFocusColor");
				}
			}
		}

		[Editable(Help = "~BorderTypeHelp", Requires = new string[] { "!UseNativeStyle" })]
		public BorderTypes BorderType
		{
			get
			{
				return MyBorderType;
			}
			set
			{
				if (MyBorderType != value)
				{
					MyBorderType = value;
					GlobalChange.ChangeValue(this, "BorderType");
				}
			}
		}

		/// <summary>
		/// RequiresValue ties the border properties to BorderType with a "!None" entry, in addition
		/// to the UseNativeStyle dependency.
		/// </summary>
		[Editable(Help = "~BorderColorHelp", Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public Color BorderColor
		{
			get
			{
				return MyBorderColor;
			}
			set
			{
				if (MyBorderColor != value)
				{
					MyBorderColor = value;
					GlobalChange.ChangeValue(this, "BorderColor");
				}
			}
		}

		[Editable(Help = "~BorderOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public Color BorderOverColor
		{
			get
			{
				return MyBorderOverColor;
			}
			set
			{
				if (MyBorderOverColor != value)
				{
					MyBorderOverColor = value;
					GlobalChange.ChangeValue(this, "BorderOverColor");
				}
			}
		}

		[Editable(Help = "~BorderFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" }, RequiresValue = new string[] { "BorderType", "!None" })]
		public Color BorderFocusColor
		{
			get
			{
				return MyBorderFocusColor;
			}
			set
			{
				if (MyBorderFocusColor != value)
				{
					MyBorderFocusColor = value;
					GlobalChange.ChangeValue(this, "BorderFocusColor");
				}
			}
		}

		/// <summary>
		/// Min and Max bound the value only in the editor; the setter stores any integer, including
		/// negative ones.
		/// </summary>
		[Editable(Help = "~BorderWidthHelp", Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" }, Min = 0, Max = 100)]
		public int BorderWidth
		{
			get
			{
				return MyBorderWidth;
			}
			set
			{
				if (MyBorderWidth != value)
				{
					MyBorderWidth = value;
					GlobalChange.ChangeValue(this, "BorderWidth");
				}
			}
		}

		[Editable(Help = "~WebFontHelp")]
		public WebFont Font
		{
			get
			{
				return MyFont;
			}
			set
			{
				// Compares through WebFont.Matches instead of by reference, so assigning an
				// equivalent font raises no change notification.
				if (!MyFont.Matches(value))
				{
					MyFont = value;
					GlobalChange.ChangeValue(this, "Font");
				}
			}
		}

		[Editable(Help = "~FontColorHelp", Requires = new string[] { "!UseNativeStyle" })]
		public Color FontColor
		{
			get
			{
				return MyFontColor;
			}
			set
			{
				if (MyFontColor != value)
				{
					MyFontColor = value;
					GlobalChange.ChangeValue(this, "FontColor");
				}
			}
		}

		[Editable(Help = "~FontOverColorHelp", Requires = new string[] { "!UseNativeStyle", "UseMouseOver" })]
		public Color FontOverColor
		{
			get
			{
				return MyFontOverColor;
			}
			set
			{
				if (MyFontOverColor != value)
				{
					MyFontOverColor = value;
					GlobalChange.ChangeValue(this, "FontOverColor");
				}
			}
		}

		[Editable(Help = "~FontFocusColorHelp", Requires = new string[] { "!UseNativeStyle", "UseFocus" })]
		public Color FontFocusColor
		{
			get
			{
				return MyFontFocusColor;
			}
			set
			{
				if (MyFontFocusColor != value)
				{
					MyFontFocusColor = value;
					GlobalChange.ChangeValue(this, "FontFocusColor");
				}
			}
		}

		[Editable(Help = "~ReadOnlyHelp")]
		public bool ReadOnly
		{
			get
			{
				return MyReadOnly;
			}
			set
			{
				if (MyReadOnly != value)
				{
					MyReadOnly = value;
					GlobalChange.ChangeValue(this, "ReadOnly");
				}
			}
		}

		[Editable(Help = "~ScaleFontSizeHelp")]
		public bool ScaleFontSize
		{
			get
			{
				return MyScaleFontSize;
			}
			set
			{
				if (MyScaleFontSize != value)
				{
					MyScaleFontSize = value;
					GlobalChange.ChangeValue(this, "ScaleFontSize");
				}
			}
		}

		/// <summary>
		/// Reports the text of the first option with OptionSelected set, or null if none is set or
		/// the list is empty. For example, with options A (unselected), B (selected) and C
		/// (selected), it returns B's text.
		/// </summary>
		public object Value
		{
			get
			{
				for (int I = 0; I < MyOptionList.Count; I++)
					if (MyOptionList[I].OptionSelected)
						return MyOptionList[I].OptionText;
				return null;
			}
			// Assignments are ignored, so the selection can only change through the option list
			// itself.
			set
			{
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// When both inputs use native style, the result is true whatever their colors are.
		/// Otherwise it compares font, the normal-state colors, ScaleFontSize, BorderType and
		/// BorderWidth; ReadOnly, the scripts and the options play no part.
		/// </summary>
		public bool MatchesStyle(InputSelect NewInputSelect)
		{
			return NewInputSelect.UseNativeStyle == UseNativeStyle && (UseNativeStyle || (NewInputSelect.Font.Matches(Font) && NewInputSelect.FontColor == FontColor && NewInputSelect.BorderColor == BorderColor && NewInputSelect.BackColor == BackColor && NewInputSelect.ScaleFontSize == ScaleFontSize && NewInputSelect.BorderType == BorderType && NewInputSelect.BorderWidth == BorderWidth));
		}

		/// <summary>
		/// Uses the same rule as MatchesStyle but compares the mouse-over colors instead of the
		/// normal ones.
		/// </summary>
		public bool MatchesOverStyle(InputSelect NewInputSelect)
		{
			return NewInputSelect.UseNativeStyle == UseNativeStyle && (UseNativeStyle || (NewInputSelect.Font.Matches(Font) && NewInputSelect.FontOverColor == FontOverColor && NewInputSelect.BorderOverColor == BorderOverColor && NewInputSelect.BackOverColor == BackOverColor && NewInputSelect.ScaleFontSize == ScaleFontSize && NewInputSelect.BorderType == BorderType && NewInputSelect.BorderWidth == BorderWidth));
		}

		/// <summary>
		/// Uses the same rule again, comparing the focus colors.
		/// </summary>
		public bool MatchesFocusStyle(InputSelect NewInputSelect)
		{
			return NewInputSelect.UseNativeStyle == UseNativeStyle && (UseNativeStyle || (NewInputSelect.Font.Matches(Font) && NewInputSelect.FontFocusColor == FontFocusColor && NewInputSelect.BorderFocusColor == BorderFocusColor && NewInputSelect.BackFocusColor == BackFocusColor && NewInputSelect.ScaleFontSize == ScaleFontSize && NewInputSelect.BorderType == BorderType && NewInputSelect.BorderWidth == BorderWidth));
		}

		public RenderImage GetEditorImage()
		{
			return ImageManager.Get("InputSelect");
		}

		public LangText GetEditorName()
		{
			return new LangText("~InputSelect");
		}

		/// <summary>
		/// Produces an InputSelect element indented by two tabs that is meant to be read back by
		/// the XML constructor. Name is encoded as an attribute even though the constructor does
		/// not read it.
		/// </summary>
		public string ToXml(string Name)
		{
			StringBuilder SB = new StringBuilder();
			SB.Append("\t\t<InputSelect name=\"" + Tools.AttEncode(Name) + "\"");
			if (!String.IsNullOrEmpty(MyFolder))
				SB.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			// Each Script is cast to string for the emptiness test and for encoding, so a script
			// that converts to an empty string is left out.
			if (!String.IsNullOrEmpty((string)MyOnFocus))
				SB.Append(" onfocus=\"" + Tools.AttEncode((string)MyOnFocus) + "\"");
			if (!String.IsNullOrEmpty((string)MyOnBlur))
				SB.Append(" onblur=\"" + Tools.AttEncode((string)MyOnBlur) + "\"");
			if (!String.IsNullOrEmpty((string)MyOnKeyPress))
				SB.Append(" onkeypress=\"" + Tools.AttEncode((string)MyOnKeyPress) + "\"");
			if (MyFontColor != RenderColors.Black)
				SB.Append(" fontcolor=\"" + Tools.FromColor(MyFontColor) + "\"");
			if (MyBackColor != RenderColors.White)
				SB.Append(" backcolor=\"" + Tools.FromColor(MyBackColor) + "\"");
			if (MyBorderColor != RenderColors.DarkGray)
				SB.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
			if (MyFontOverColor != RenderColors.Black)
				SB.Append(" fontovercolor=\"" + Tools.FromColor(MyFontOverColor) + "\"");
			if (MyBackOverColor != RenderColors.White)
				SB.Append(" backovercolor=\"" + Tools.FromColor(MyBackOverColor) + "\"");
			if (MyBorderOverColor != RenderColors.Black)
				SB.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\"");
			if (MyFontFocusColor != RenderColors.Black)
				SB.Append(" fontfocuscolor=\"" + Tools.FromColor(MyFontFocusColor) + "\"");
			if (MyBackFocusColor != RenderColors.White)
				SB.Append(" backfocuscolor=\"" + Tools.FromColor(MyBackFocusColor) + "\"");
			if (MyBorderFocusColor != IconColors.Blue)
				SB.Append(" borderfocuscolor=\"" + Tools.FromColor(MyBorderFocusColor) + "\"");
			if (MyBorderType != BorderTypes.Solid)
				SB.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
			if (MyBorderWidth != 1)
				SB.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
			// Booleans are written only when they differ from their defaults, using bool.ToString;
			// for example ScaleFontSize false becomes scalefontsize="False", which
			// Convert.ToBoolean reads back.
			if (!ScaleFontSize)
				SB.Append(" scalefontsize=\"" + MyScaleFontSize + "\"");
			if (ReadOnly)
				SB.Append(" readonly=\"" + MyReadOnly + "\"");
			if (!UseNativeStyle)
				SB.Append(" usenativestyle=\"" + UseNativeStyle + "\"");
			if (UseMouseOver)
				SB.Append(" usemouseover=\"" + UseMouseOver + "\"");
			if (UseFocus)
				SB.Append(" usefocus=\"" + UseFocus + "\"");
			// The font's XML is appended before the closing " >" of the start tag, inside the
			// element's opening tag.
			SB.Append(MyFont.ToXml());
			SB.Append(" >\r\n");
			// An empty option list writes no child, and the XML constructor then keeps its own
			// empty list.
			if (MyOptionList.Count > 0)
				SB.Append(MyOptionList.ToXml());
			SB.Append("</InputSelect>\r\n");
			return SB.ToString();
		}

		public string SortName
		{
			get
			{
				return null;
			}
		}

		public double GetEditorImageRatio()
		{
			return 1.0;
		}

		/// <summary>
		/// Draws a square of side Box.Height - 2 at the left of Box, then the script id to its
		/// right. For example, with Box at (10,20) sized 100 by 30, the shadow is a 28-pixel square
		/// at (13,23) and the sample sits at (11,21).
		/// </summary>
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
		{
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			Rectangle R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			// The single letter "S" stands in for option text, since the preview shows no real
			// option.
			string Text = "S";
			// Native style draws with the fixed ArtColors input brush and pen and ignores the
			// stored colors and border settings.
			if (UseNativeStyle)
			{
				Canvas.FillRectangle(ArtColors.InputBrush, R);
				Canvas.DrawRectangle(ArtColors.InputEdgePen, R);
				// The clip is saved and restored around the text and the arrow so that clipping to
				// Box does not carry into later drawing on the canvas.
				Canvas.SaveState();
				Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
				// VerticalAlign is captured before Render and put back afterwards, so drawing the
				// preview leaves the stored font's alignment as it was.
				VAligns OldVAlign = MyFont.VerticalAlign;
				MyFont.Render(Canvas, Text, ArtColors.InputTextBrush, R, 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
				MyFont.VerticalAlign = OldVAlign;
				// The down-arrow symbol fills the right half of the sample square.
				Canvas.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(Symbols.Down, new RectangleF(R.Left + R.Width / 2, R.Top, R.Width / 2, R.Height)));
				Canvas.RestoreState();
			}
			else
			{
				// In custom style, the brushes are built from BackColor and FontColor and are
				// disposed only after RestoreState, once both the text and the arrow have used
				// them.
				RenderBrush Back = new RenderBrush(BackColor);
				Canvas.FillRectangle(Back, R);
				RenderBrush Brush = new RenderBrush(FontColor);
				Canvas.SaveState();
				Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
				VAligns OldVAlign = MyFont.VerticalAlign;
				MyFont.Render(Canvas, Text, Brush, R, 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
				MyFont.VerticalAlign = OldVAlign;
				Canvas.FillPath(Brush, ArtSymbols.Get(Symbols.Down, new RectangleF(R.Left + R.Width / 2, R.Top, R.Width / 2, R.Height)));
				Canvas.RestoreState();
				Brush.Dispose();
				Back.Dispose();
				// No border is drawn when the type is None or the width is zero or less.
				if (BorderType != BorderTypes.None && BorderWidth > 0)
				{
					// Maps BorderWidth onto a small pen width for the preview: 1 to 3 gives 1, 4
					// to 7 gives 2, and 8 or more gives 3; a BorderWidth of 5 therefore draws a
					// 2-pixel border.
					int Width = 0;
					if (BorderWidth > 0 && BorderWidth < 4)
						Width = 1;
					else if (BorderWidth >= 4 && BorderWidth < 8)
						Width = 2;
					else
						Width = 3;
					RenderPen Pen = new RenderPen(BorderColor, Width);
					// Solid and any other type not listed keep the pen's default dash style.
					switch (BorderType)
					{
						case BorderTypes.Dotted:
							Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
							break;
						case BorderTypes.Dashed:
							Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
							break;
					}
					Canvas.DrawRectangle(Pen, R);
					Pen.Dispose();
				}
			}
			// The text area starts 4 pixels past the square. With Box at x = 10 sized 100 by 30,
			// it starts at x = 44 and is 66 pixels wide.
			ZalneMex.Utilities.Art.DrawScriptId(Canvas, Name, ScriptId, ZalneMex.Utilities.Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}
	}
}
