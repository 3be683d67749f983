/*
 * Models a text input box (plain, password or multiline) as a library item that can be loaded from
 * XML, edited through Editable-marked properties, saved back to XML and drawn as a small preview.
 * Three constructors fill the same private fields: one from arguments, one from an XML element and
 * one copying another item. The ToXml writer omits every attribute whose field still equals the
 * default that the XML constructor leaves in place, so writing and reading again should restore
 * the same values. Most setters report changes through GlobalChange.ChangeValue, so edits made
 * outside the editor are seen too.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.CustomValues;

namespace DalraNia.Animation
{
  /// <summary>
  /// The kind of input is not stored as its own field but derived from the two flags MyPassword and
  /// MyMultiline; wherever the flags are tested, Password is checked first and wins over Multiline.
  /// </summary>
  class InputText : ILibraryItem, IEditableObject
  {
    /// <summary>
    /// Holds the text for all three kinds; Content, MultilineContent, Value and GetContent all read
    /// or write this one field.
    /// </summary>
    string MyText = "";
    string MyPlaceHolder = null;
    Color MyFontColor = RenderColors.Black;
    Color MyBackColor = RenderColors.White;
    Color MyBorderColor = RenderColors.DarkGray;
    Color MyFontOverColor = RenderColors.Black;
    Color MyBackOverColor = RenderColors.White;
    Color MyBorderOverColor = RenderColors.Black;
    Color MyFontFocusColor = RenderColors.Black;
    Color MyBackFocusColor = RenderColors.White;
    Color MyBorderFocusColor = IconColors.Blue;
    /// <summary>
    /// The default font has relative sizing, but the XML constructor builds its font with
    /// FontBase.Absolute, so items loaded from XML and items built in code start with different
    /// font bases.
    /// </summary>
    WebFont MyFont = new WebFont("", FontBase.Relative);
    string MyFolder = null;
    bool MyScaleFontSize = true;
    bool MyReadOnly = false;
    bool MyUseNativeStyle = true;
    bool MyUseMouseOver = false;
    bool MyUseFocus = false;
    BorderTypes MyBorderType = BorderTypes.None;
    int MyBorderWidth = 1;
    /// <summary>
    /// A value of -1 means no limit; ToXml writes the maxlength attribute only when the value is
    /// above -1.
    /// </summary>
    int MyMaxLength = -1;
    bool MyPassword = false;
    bool MyMultiline = false;
    Script MyOnFocus;
    Script MyOnBlur;
    Script MyOnKeyPress;

    /// <summary>
    /// Takes only the text and the two kind flags; every style field keeps its declared default,
    /// such as a black font on white with no border.
    /// </summary>
    public InputText(string NewText, bool NewPassword, bool NewMultiline)
    {
      MyPassword = NewPassword;
      MyMultiline = NewMultiline;
      MyText = NewText;
    }

    /// <summary>
    /// Reads the element name to pick the kind, then reads each known attribute when it is present;
    /// an absent attribute leaves the field at its declared default, which is the same value ToXml
    /// skips writing.
    /// </summary>
    public InputText(XmlNode N)
    {
      // The name is compared in lower case, so "InputPassword" and "inputpassword" both set the
      // password flag; the else branch means one element can set only one of the two flags.
      if (N.Name.ToLower() == "inputpassword")
        MyPassword = true;
      else
      if (N.Name.ToLower() == "inputmultilinetext")
        MyMultiline = true;

      // InnerText is taken as the content, so any child markup inside the element is flattened to
      // its text.
      MyText = N.InnerText;

      // Each color attribute passes to Tools.ToColor a fallback equal to the field's own default.
      if (N.Attributes["folder"] != null)
        MyFolder = N.Attributes["folder"].Value;
      if (N.Attributes["placeholder"] != null)
        MyPlaceHolder = N.Attributes["placeholder"].Value;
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
      // Convert.ToBoolean accepts "true" or "false" in any letter case, which covers the "True"
      // and "False" that ToXml writes; any other string throws a FormatException out of the
      // constructor.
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
      if (N.Attributes["maxlength"] != null)
        MyMaxLength = Tools.ToInt(N.Attributes["maxlength"].Value);
      // An unrecognized border type name is swallowed by the empty catch, leaving MyBorderType at
      // None.
      if (N.Attributes["bordertype"] != null)
        try
        {
          MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
        }
        catch
        {
        }

      // Always replaces the default font, reading font settings from the same element.
      MyFont = new WebFont("", N, FontBase.Absolute);

      // The three script attributes are stored as new Script objects only when present; otherwise
      // the fields stay null.
      if (N.Attributes["onfocus"] != null)
        MyOnFocus = new Script(N.Attributes["onfocus"].Value);
      if (N.Attributes["onblur"] != null)
        MyOnBlur = new Script(N.Attributes["onblur"].Value);
      if (N.Attributes["onkeypress"] != null)
        MyOnKeyPress = new Script(N.Attributes["onkeypress"].Value);
    }

    /// <summary>
    /// Copies every style field from the source item, so Duplicate yields an independent item with
    /// the same look and behavior.
    /// </summary>
    public InputText(InputText NewInputText)
    {
      MyPlaceHolder = NewInputText.PlaceHolder;
      MyOnFocus = NewInputText.OnFocus;
      MyOnBlur = NewInputText.OnBlur;
      MyOnKeyPress = NewInputText.OnKeyPress;
      MyFontColor = NewInputText.FontColor;
      MyBackColor = NewInputText.BackColor;
      MyBorderColor = NewInputText.BorderColor;
      MyFontOverColor = NewInputText.FontOverColor;
      MyBackOverColor = NewInputText.BackOverColor;
      MyBorderOverColor = NewInputText.BorderOverColor;
      MyFontFocusColor = NewInputText.FontFocusColor;
      MyBackFocusColor = NewInputText.BackFocusColor;
      MyBorderFocusColor = NewInputText.BorderFocusColor;
      // The font is duplicated rather than shared, so a later change to one item's font does not
      // reach the other; the three scripts above are assigned directly.
      MyFont = NewInputText.Font.Duplicate();
      MyFolder = NewInputText.Folder;
      MyScaleFontSize = NewInputText.ScaleFontSize;
      MyReadOnly = NewInputText.ReadOnly;
      MyUseNativeStyle = NewInputText.UseNativeStyle;
      MyUseMouseOver = NewInputText.UseMouseOver;
      MyUseFocus = NewInputText.UseFocus;
      MyBorderColor = NewInputText.BorderColor;
      MyBorderType = NewInputText.BorderType;
      MyBorderWidth = NewInputText.BorderWidth;
      MyMaxLength = NewInputText.MaxLength;
      MyPassword = NewInputText.Password;
      MyMultiline = NewInputText.Multiline;

      // Content and MultilineContent both return the source's MyText, so either branch copies the
      // same string.
      if (MyMultiline)
        MyText = NewInputText.MultilineContent;
      else
        MyText = NewInputText.Content;
    }

    /// <summary>
    /// Fixed capability answers for this item type: for example it may be renamed and placed in a
    /// movie, but not put on a timeline, flipped, skewed or turned into an image.
    /// </summary>
    public bool HasScriptId { get { return true; } }
    public bool HasVerticalText { get { return true; } }
    public bool HasWebPage { get { return false; } }
    public bool HasOuterBorder { get { return true; } }
    public int RotateDivision { get { return 360; } }
    public bool AllowInTimeline { get { return false; } }
    public bool AllowReload { get { return false; } }
    public bool AllowRename { get { return true; } }
    public bool AllowSave { get { return false; } }
    public bool AllowInMovie { get { return true; } }
    public bool AllowConvertToImage { get { return false; } }
    public bool ContainsImages { get { return false; } }
    public bool ContainsImage(string Image) { return false; }
    public bool AllowFlip { get { return false; } }
    public bool AllowSkew { get { return false; } }
    public bool Password { get { return MyPassword; } set { MyPassword = value; } }
    public bool Multiline { get { return MyMultiline; } set { MyMultiline = value; } }
    public string Folder { get { return MyFolder; } set { MyFolder = value; } }


    /// <summary>
    /// Goes through Type, so an item that is both password and multiline counts as a password and
    /// gets the 200 by 50 size, not 200 by 150.
    /// </summary>
    public Size DefaultSize
    {
      get
      {
        if (Type == LibraryItemTypes.InputMultilineText)
          return new Size(200, 150);
        return new Size(200,50);
      }
    }

    /// <summary>
    /// Password is tested before Multiline, so the flag pair (true, true) yields InputPassword.
    /// </summary>
    public LibraryItemTypes Type { get {
      if (MyPassword)
        return LibraryItemTypes.InputPassword;
      if (MyMultiline)
        return LibraryItemTypes.InputMultilineText;
      return LibraryItemTypes.InputText; } }

    /// <summary>
    /// Relies on the copy constructor, which duplicates the font.
    /// </summary>
    public ILibraryItem Duplicate()
    {
      return new InputText(this);
    }

    /// <summary>
    /// The script setters, like Content, PlaceHolder and Value, notify on every assignment; the
    /// style setters further down notify only when the new value differs.
    /// </summary>
    [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnFocusHelp")]
    public Script OnFocus { get { return MyOnFocus; } set { MyOnFocus = value; GlobalChange.ChangeValue(this, "OnFocus"); } }
    [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnBlurHelp")]
    public Script OnBlur { get { return MyOnBlur; } set { MyOnBlur = value; GlobalChange.ChangeValue(this, "OnBlur"); } }
    [Editable(Help = "~OnKeyPressHelp")]
    public Script OnKeyPress { get { return MyOnKeyPress; } set { MyOnKeyPress = value; GlobalChange.ChangeValue(this, "OnKeyPress"); } }
    public string GetContent() { return MyText; }
    /// <summary>
    /// Content and MultilineContent share MyText and carry opposite Multiline requirements; both
    /// report their change under the name "Value", the same name the Value setter uses.
    /// </summary>
    [Editable(Requires = new string[] { "!Multiline" })]
    public string Content { get { return MyText; } set { MyText = value; GlobalChange.ChangeValue(this, "Value"); } }
    [Editable(Requires = new string[] { "Multiline" }, MultiLine=true)]
    public string MultilineContent { get { return MyText; } set { MyText = value; GlobalChange.ChangeValue(this, "Value"); } }
    /// <summary>
    /// Setting -1 removes the limit, because ToXml then leaves out the maxlength attribute.
    /// </summary>
    [Editable(Help = "~MaxLengthHelp")]
    public int MaxLength { get { return MyMaxLength; } set { if (MyMaxLength != value) { MyMaxLength = value; GlobalChange.ChangeValue(this, "MaxLength"); } } }
    [Editable(Help = "~PlaceHolderHelp", Requires = new string[] { "!Multiline" })]
    public string PlaceHolder { get { return MyPlaceHolder; } set { MyPlaceHolder = value; GlobalChange.ChangeValue(this, "PlaceHolder"); } }
    [Editable(Help = "~UseNativeStyleHelp")]
    public bool UseNativeStyle { get { return MyUseNativeStyle; } set { if (MyUseNativeStyle != value) { MyUseNativeStyle = value; GlobalChange.ChangeValue(this, "UseNativeStyle"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~UseMouseOverInputHelp")]
    public bool UseMouseOver { get { return MyUseMouseOver; } set { if (MyUseMouseOver != value) { MyUseMouseOver = value; GlobalChange.ChangeValue(this, "UseMouseOver"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~UseFocusHelp")]
    public bool UseFocus { get { return MyUseFocus; } set { if (MyUseFocus != value) { MyUseFocus = value; GlobalChange.ChangeValue(this, "UseFocus"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~BackColorHelp")]
    public Color BackColor { get { return MyBackColor; } set { if (MyBackColor != value) { MyBackColor = value; GlobalChange.ChangeValue(this, "BackColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~BackOverColorHelp")]
    public Color BackOverColor { get { return MyBackOverColor; } set { if (MyBackOverColor != value) { MyBackOverColor = value; GlobalChange.ChangeValue(this, "BackOverColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~BackFocusColorHelp")]
    public Color BackFocusColor { get { return MyBackFocusColor; } set { if (MyBackFocusColor != value) { MyBackFocusColor = value; GlobalChange.ChangeValue(this, "BackFocusColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~BorderTypeHelp")]
    public BorderTypes BorderType { get { return MyBorderType; } set { if (MyBorderType != value) { MyBorderType = value; GlobalChange.ChangeValue(this, "BorderType"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
    public Color BorderColor { get { return MyBorderColor; } set { if (MyBorderColor != value) { MyBorderColor = value; GlobalChange.ChangeValue(this, "BorderColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderOverColorHelp")]
    public Color BorderOverColor { get { return MyBorderOverColor; } set { if (MyBorderOverColor != value) { MyBorderOverColor = value; GlobalChange.ChangeValue(this, "BorderOverColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderFocusColorHelp")]
    public Color BorderFocusColor { get { return MyBorderFocusColor; } set { if (MyBorderFocusColor != value) { MyBorderFocusColor = value; GlobalChange.ChangeValue(this, "BorderFocusColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
    public int BorderWidth { get { return MyBorderWidth; } set { if (MyBorderWidth != value) { MyBorderWidth = value; GlobalChange.ChangeValue(this, "BorderWidth"); } } }
    [Editable(Help = "~WebFontHelp")]
    public WebFont Font { get { return MyFont; } set { if (!MyFont.Matches(value)) { MyFont = value; GlobalChange.ChangeValue(this, "Font"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle" }, Help = "~FontColorHelp")]
    public Color FontColor { get { return MyFontColor; } set { if (MyFontColor != value) { MyFontColor = value; GlobalChange.ChangeValue(this, "FontColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" }, Help = "~FontOverColorHelp")]
    public Color FontOverColor { get { return MyFontOverColor; } set { if (MyFontOverColor != value) { MyFontOverColor = value; GlobalChange.ChangeValue(this, "FontOverColor"); } } }
    [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" }, Help = "~FontFocusColorHelp")]
    public Color FontFocusColor { get { return MyFontFocusColor; } set { if (MyFontFocusColor != value) { MyFontFocusColor = value; GlobalChange.ChangeValue(this, "FontFocusColor"); } } }
    [Editable(Help = "~ReadOnlyHelp")]
    public bool ReadOnly { get { return MyReadOnly; } set { if (MyReadOnly != value) { MyReadOnly = value; GlobalChange.ChangeValue(this, "ReadOnly"); } } }
    [Editable(Help = "~ScaleFontSizeHelp")]
    public bool ScaleFontSize { get { return MyScaleFontSize; } set { if (MyScaleFontSize != value) { MyScaleFontSize = value; GlobalChange.ChangeValue(this, "ScaleFontSize"); } } }

    /// <summary>
    /// The setter casts to string, so assigning a non-string object throws an InvalidCastException,
    /// while null is stored as is.
    /// </summary>
    public object Value
    {
      get { return MyText; }
      set { MyText = (string)value; GlobalChange.ChangeValue(this, "Value"); }
    }

    #region IEditableObject Members

    /// <summary>
    /// Empty: the brushes and pens the item creates are made and disposed inside RenderPreview, so
    /// nothing is left to release here.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion

    /// <summary>
    /// Two items match when both use native style, whatever their other fields hold; otherwise
    /// font, font, border and back colors, ScaleFontSize, BorderType and BorderWidth must all be
    /// equal. Text, ReadOnly and the mouse-over and focus colors are not compared.
    /// </summary>
    public bool MatchesStyle(InputText NewInputText)
    {
      return
          (NewInputText.UseNativeStyle && UseNativeStyle)
          || (NewInputText.Font.Matches(this.Font)
          && NewInputText.FontColor == this.FontColor
          && NewInputText.BorderColor == this.BorderColor
          && NewInputText.BackColor == this.BackColor
          && NewInputText.ScaleFontSize == this.ScaleFontSize
          && NewInputText.BorderType == BorderType
          && NewInputText.BorderWidth == BorderWidth);
    }

    /// <summary>
    /// Same rule as MatchesStyle but compares the three mouse-over colors in place of the normal
    /// colors.
    /// </summary>
    public bool MatchesOverStyle(InputText NewInputText)
    {
      return
        (NewInputText.UseNativeStyle && UseNativeStyle)
        || (NewInputText.Font.Matches(this.Font)
        && NewInputText.FontOverColor == this.FontOverColor
        && NewInputText.BorderOverColor == this.BorderOverColor
        && NewInputText.BackOverColor == this.BackOverColor
        && NewInputText.ScaleFontSize == this.ScaleFontSize
        && NewInputText.BorderType == BorderType
        && NewInputText.BorderWidth == BorderWidth);
    }

    /// <summary>
    /// Same rule as MatchesStyle but compares the three focus colors in place of the normal colors.
    /// </summary>
    public bool MatchesFocusStyle(InputText NewInputText)
    {
      return
        (NewInputText.UseNativeStyle && UseNativeStyle)
        || (NewInputText.Font.Matches(this.Font)
        && NewInputText.FontFocusColor == this.FontFocusColor
        && NewInputText.BorderFocusColor == this.BorderFocusColor
        && NewInputText.BackFocusColor == this.BackFocusColor
        && NewInputText.ScaleFontSize == this.ScaleFontSize
        && NewInputText.BorderType == BorderType
        && NewInputText.BorderWidth == BorderWidth);
    }

    /// <summary>
    /// Same precedence as Type: password first, then multiline, else plain input.
    /// </summary>
    public RenderImage GetEditorImage()
    {
      if (MyPassword)
        return ImageManager.Get("InputPassword");
      if (MyMultiline)
        return ImageManager.Get("InputMultilineText");

      return ImageManager.Get("InputText");
    }

    public ZalneMex.Languages.LangText GetEditorName()
    {
      if (MyPassword)
        return new ZalneMex.Languages.LangText("~InputPassword");
      if (MyMultiline)
        return new ZalneMex.Languages.LangText("~InputMultilineText");

      return new ZalneMex.Languages.LangText("~InputText");
    }

    /// <summary>
    /// Builds one element line whose tag name encodes the kind, with attributes only for values
    /// that differ from the defaults, followed by the font attributes and the encoded text as
    /// content.
    /// </summary>
    public string ToXml(string Name)
    {
      StringBuilder Result = new StringBuilder();
      // The tag chosen here must match the closing tag chosen below, and both follow the same
      // Password-before-Multiline order.
      if (Password)
        Result.Append("\t\t<InputPassword name=\"" + Tools.AttEncode(Name) + "\"");
      else
      if (Multiline)
        Result.Append("\t\t<InputMultilineText name=\"" + Tools.AttEncode(Name) + "\"");
      else
        Result.Append("\t\t<InputText name=\"" + Tools.AttEncode(Name) + "\"");

      // Names, folder, scripts and placeholder pass through Tools.AttEncode because they are free
      // text inside a quoted attribute; numbers, enum names and converted colors are written
      // directly.
      if (!string.IsNullOrEmpty(MyFolder))
        Result.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
      if (MyMaxLength > -1)
        Result.Append(" maxlength=\"" + MyMaxLength.ToString() + "\"");
      if (!string.IsNullOrEmpty(MyOnFocus))
        Result.Append(" onfocus=\"" + Tools.AttEncode(MyOnFocus) + "\"");
      if (!string.IsNullOrEmpty(MyOnBlur))
        Result.Append(" onblur=\"" + Tools.AttEncode(MyOnBlur) + "\"");
      if (!string.IsNullOrEmpty(MyOnKeyPress))
        Result.Append(" onkeypress=\"" + Tools.AttEncode(MyOnKeyPress) + "\"");
      // Each color is compared against the same default the XML constructor uses, so for example a
      // black font color writes nothing and reads back as black.
      if (MyFontColor != RenderColors.Black)
        Result.Append(" fontcolor=\"" + Tools.FromColor(MyFontColor) + "\"");
      if (MyBackColor != RenderColors.White)
        Result.Append(" backcolor=\"" + Tools.FromColor(MyBackColor) + "\"");
      if (MyBorderColor != RenderColors.DarkGray)
        Result.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
      if (MyFontOverColor != RenderColors.Black)
        Result.Append(" fontovercolor=\"" + Tools.FromColor(MyFontOverColor) + "\"");
      if (MyBackOverColor != RenderColors.White)
        Result.Append(" backovercolor=\"" + Tools.FromColor(MyBackOverColor) + "\"");
      if (MyBorderOverColor != RenderColors.Black)
        Result.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\"");
      if (MyFontFocusColor != RenderColors.Black)
        Result.Append(" fontfocuscolor=\"" + Tools.FromColor(MyFontFocusColor) + "\"");
      if (MyBackFocusColor != RenderColors.White)
        Result.Append(" backfocuscolor=\"" + Tools.FromColor(MyBackFocusColor) + "\"");
      if (MyBorderFocusColor != IconColors.Blue)
        Result.Append(" borderfocuscolor=\"" + Tools.FromColor(MyBorderFocusColor) + "\"");
      if (MyBorderType != BorderTypes.None)
        Result.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
      if (MyBorderWidth != 1)
        Result.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
      // Booleans are written only when they differ from their defaults and are concatenated as
      // "False" or "True"; with ScaleFontSize off the output holds scalefontsize="False", which
      // Convert.ToBoolean reads back as false.
      if (!ScaleFontSize)
        Result.Append(" scalefontsize=\"" + MyScaleFontSize + "\"");
      if (ReadOnly)
        Result.Append(" readonly=\"" + MyReadOnly + "\"");
      if (!UseNativeStyle)
        Result.Append(" usenativestyle=\"" + UseNativeStyle + "\"");
      if (UseMouseOver)
        Result.Append(" usemouseover=\"" + UseMouseOver + "\"");
      if (UseFocus)
        Result.Append(" usefocus=\"" + UseFocus + "\"");
      if (!string.IsNullOrEmpty(PlaceHolder))
        Result.Append(" placeholder=\"" + Tools.AttEncode(PlaceHolder) +"\"");

      // The font writes its own attributes, which the XML constructor reads back from the same
      // element.
      Result.Append(MyFont.ToXml());

      // The text goes through Tools.XmlEncode, since it becomes element content rather than an
      // attribute value.
      if (MyPassword)
        Result.Append(" >" + Tools.XmlEncode(MyText) + "</InputPassword>\r\n");
      else
      if (MyMultiline)
        Result.Append(" >" + Tools.XmlEncode(MyText) + "</InputMultilineText>\r\n");
      else
        Result.Append(" >" + Tools.XmlEncode(MyText) + "</InputText>\r\n");

      return Result.ToString();
    }

    public string SortName { get { return null; } }

    public double GetEditorImageRatio()
    {
      return 1.0;
    }

    /// <summary>
    /// Draws a square icon at the left of Box, with side Box.Height - 2, and the name and script id
    /// to its right. With Box at (0, 0, 200, 20), the shadow lands at (3, 3, 18, 18), the icon at
    /// (1, 1, 18, 18) and the text area at (24, 0, 176, 20).
    /// </summary>
    public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
    {
      // The shadow is filled first and offset two pixels right and down from the icon, so only its
      // right and bottom edges remain visible.
      Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
      Rectangle IconBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
      // A password preview shows a bullet in place of the letter so the icon tells the kinds
      // apart.
      string t = "A";
      if (Password)
        t = "•";
      // Native style draws with the shared theme brushes and pen from ArtColors and ignores the
      // item's own colors and border settings.
      if (UseNativeStyle)
      {
        Canvas.FillRectangle(ArtColors.InputBrush, IconBox);
        Canvas.DrawRectangle(ArtColors.InputEdgePen, IconBox);
        // Clipping to Box between SaveState and RestoreState keeps a large font from drawing
        // outside the preview row, and the restore ends the clip before the script id is drawn.
        Canvas.SaveState();
        Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
        // The vertical alignment is saved and written back after Render, so the item's font keeps
        // the same alignment once the preview is drawn.
        VAligns Align = MyFont.VerticalAlign;
        MyFont.Render(Canvas, t, ArtColors.InputTextBrush, IconBox, 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
        MyFont.VerticalAlign = Align;
        Canvas.RestoreState();
      }
      else
      {
        // These brushes are created here and disposed after use, unlike the shared ArtColors
        // brushes in the native branch.
        RenderBrush BackBrush = new RenderBrush(BackColor);
        Canvas.FillRectangle(BackBrush, IconBox);
        RenderBrush FontBrush = new RenderBrush(FontColor);
        Canvas.SaveState();
        Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
        VAligns Align = MyFont.VerticalAlign;
        MyFont.Render(Canvas, t, FontBrush, IconBox, 1.0, true, false, true, ArtColors.CurrentGUI.GetAdjustBrush(0), -1, -1);
        MyFont.VerticalAlign = Align;
        Canvas.RestoreState();
        FontBrush.Dispose();
        BackBrush.Dispose();
        // The border is drawn after the text so it sits on top; no border is drawn for type None
        // or a width of 0 or less.
        if (BorderType != BorderTypes.None && BorderWidth > 0)
        {
          // Maps the border width to a preview pen of 1 to 3 pixels: widths 1 to 3 give 1, 4 to 7
          // give 2, and 8 or more give 3, so a width of 5 draws at 2 pixels.
          int w = 0;
          if (BorderWidth > 0 && BorderWidth < 4)
            w = 1;
          else
          if (BorderWidth >= 4 && BorderWidth < 8)
            w = 2;
          else
            w = 3;
          RenderPen pen = new RenderPen(BorderColor, w);
          // Only Dotted and Dashed change the dash style; any other border type keeps the pen's
          // default line.
          switch (BorderType)
          {
            case BorderTypes.Dotted:
              pen.DashStyle = DashStyle.Dot;
              break;
            case BorderTypes.Dashed:
              pen.DashStyle = DashStyle.Dash;
              break;
          }

          Canvas.DrawRectangle(pen, IconBox);
          pen.Dispose();
        }
      }

      // The text area starts four pixels to the right of the icon square and takes the rest of the
      // row width.
      Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush,
            new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
    }
  }
}
