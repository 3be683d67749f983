/*
 * Holds the settings of one checkbox or radio-style option input as a library item, and moves them
 * between XML, the property editor, style comparison and a small preview drawing. The Option flag,
 * fixed at construction, chooses between the two kinds. Objects come from the value constructor,
 * from an XML element whose attributes override the field defaults, or as a copy made by
 * Duplicate. ToXml writes only attributes that differ from the defaults that constructor starts
 * with, plus the checked state as element text, so its output reads back the same. The
 * MatchesStyle family compares two instances for the normal, mouse-over and focus looks.
 */
using System;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

using System.Drawing;
using System.Text;
using System.Xml;
using DalraNia.Exporters;

namespace DalraNia.Animation
{
    /// <summary>
    /// Implements ILibraryItem and IEditableObject. The fixed flags below describe what the library
    /// allows for this item. The My fields carry the editable state, and their initializers serve
    /// both as defaults for new items and as the values ToXml leaves out.
    /// </summary>
    internal class InputCheckbox : ILibraryItem, IEditableObject
    {
        /// <summary>
        /// Builds a new item in code. Option cannot change later, so it is set first. An option
        /// switches to the circle shape and padding 25, replacing the field initializers Tick and
        /// 10, and NewValue becomes the initial checked state.
        /// </summary>
        public InputCheckbox(bool NewValue, bool NewOption)
        {
            MyOption = NewOption;
            MyChecked = NewValue;

            // Example: new InputCheckbox(false, true) gives an unchecked option with CheckboxType
            // Circle and Padding 25, while new InputCheckbox(true, false) keeps Tick and 10.
            if (MyOption)
            {
                MyCheckboxType = CheckboxTypes.Circle;
                MyPadding      = 25;
            }
        }
        /// <summary>
        /// Rebuilds an item from an element in the form ToXml writes. The option defaults are
        /// applied before any attribute is read, so a padding or checkboxtype attribute below
        /// overrides them. A missing attribute leaves the field initializer or option default in
        /// place.
        /// </summary>
        public InputCheckbox(XmlNode N, bool NewOption)
        {
            MyOption = NewOption;

            if (MyOption)
            {
                MyCheckboxType = CheckboxTypes.Circle;
                MyPadding      = 25;
            }

            // The element text holds the checked state as ToXml writes it, True or False.
            // Convert.ToBoolean accepts those words in any case, but any other text, including
            // empty text, throws FormatException and stops the load.
            MyChecked = Convert.ToBoolean(N.InnerText);
            
            // Each attribute is optional and checked for null before use. N.Attributes itself is
            // indexed directly, so N must be an element node that has an attribute collection.
            if (N.Attributes["folder"] != null)
            {    
                MyFolder = N.Attributes["folder"].Value;
            }
            if (N.Attributes["backcolor"] != null)
            {
                // Tools.ToColor gets, as its second argument, the same color the field starts
                // with. This pairing repeats for every color attribute below and matches the
                // defaults ToXml leaves out.
                MyBackColor = Tools.ToColor(N.Attributes["backcolor"].Value, RenderColors.White);
            }
            if (N.Attributes["bordercolor"] != null)
            {
                MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, RenderColors.DarkGray);
            }
            if (N.Attributes["forecolor"] != null)
            {
                MyForeColor = Tools.ToColor(N.Attributes["forecolor"].Value, RenderColors.Black);
            }
            if (N.Attributes["checkedcolor"] != null)
            {
                MyCheckedColor = Tools.ToColor(N.Attributes["checkedcolor"].Value, IconColors.Green);
            }
            if (N.Attributes["tooltip"] != null)
            {
                MyTooltip = N.Attributes["tooltip"].Value;
            }
            if (N.Attributes["backovercolor"] != null)
            {
                MyBackOverColor = Tools.ToColor(N.Attributes["backovercolor"].Value, RenderColors.White);
            }
            if (N.Attributes["borderovercolor"] != null)
            {
                MyBorderOverColor = Tools.ToColor(N.Attributes["borderovercolor"].Value, RenderColors.Black);
            }
            if (N.Attributes["foreovercolor"] != null)
            {
                MyForeOverColor = Tools.ToColor(N.Attributes["foreovercolor"].Value, RenderColors.Black);
            }
            if (N.Attributes["checkedovercolor"] != null)
            {
                MyCheckedOverColor = Tools.ToColor(N.Attributes["checkedovercolor"].Value, IconColors.Green);
            }
            if (N.Attributes["backfocuscolor"] != null)
            {
                MyBackFocusColor = Tools.ToColor(N.Attributes["backfocuscolor"].Value, RenderColors.White);
            }
            if (N.Attributes["borderfocuscolor"] != null)
            {
                MyBorderFocusColor = Tools.ToColor(N.Attributes["borderfocuscolor"].Value, IconColors.Blue);
            }       
            if (N.Attributes["forefocuscolor"] != null)
            {
                MyForeFocusColor = Tools.ToColor(N.Attributes["forefocuscolor"].Value, RenderColors.Black);
            }
            if (N.Attributes["checkedfocuscolor"] != null)
            {
                MyCheckedFocusColor = Tools.ToColor(N.Attributes["checkedfocuscolor"].Value, IconColors.Green);
            }
            if (N.Attributes["readonly"] != null)
            {
                // Boolean attributes go through Convert.ToBoolean, so a value other than true or
                // false, in any casing, throws FormatException here instead of being skipped.
                MyReadOnly = Convert.ToBoolean(N.Attributes["readonly"].Value);
            }
            if (N.Attributes["usenativestyle"] != null)
            {
                MyUseNativeStyle = Convert.ToBoolean(N.Attributes["usenativestyle"].Value);
            }
            if (N.Attributes["usemouseover"] != null)
            {
                MyUseMouseOver = Convert.ToBoolean(N.Attributes["usemouseover"].Value);
            }
            if (N.Attributes["usefocus"] != null)
            {
                MyUseFocus = Convert.ToBoolean(N.Attributes["usefocus"].Value);
            }
            if (N.Attributes["borderwidth"] != null)
	        {
                // Numeric attributes go through Tools.ToInt with no range check. BorderWidth,
                // Padding and the shadow offsets can therefore hold values outside the Min and Max
                // given in their Editable attributes.
                MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
            }
            if (N.Attributes["content"] != null)
            {
                MyContent = N.Attributes["content"].Value;
            }
            if (N.Attributes["group"] != null)
            {
                // The group name is wrapped in a ScriptId. An element without this attribute keeps
                // the ScriptId created by the field initializer.
                MyGroup = new ScriptId(N.Attributes["group"].Value);
            }
            if (N.Attributes["bordertype"] != null)
            {
                // Enum.Parse matches the member name as written, case-sensitively. An unknown name
                // throws, and the empty catch keeps the previous value, which is BorderTypes.None
                // by default.
                try
                {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
                }
                catch { }
            }
            if (N.Attributes["checkboxtype"] != null)
            {
                // Same fallback as for bordertype: on a bad name CheckboxType stays Circle for an
                // option or Tick for a checkbox.
                try
                {
                    MyCheckboxType = (CheckboxTypes)Enum.Parse(typeof(CheckboxTypes), N.Attributes["checkboxtype"].Value);
                }
                catch { }
            }
            if (N.Attributes["onfocus"] != null)
            {
                // The four event attributes are wrapped in Script objects. ToXml writes them back
                // only when they are not null or empty.
                MyOnFocus = new Script(N.Attributes["onfocus"].Value);
            }
            if (N.Attributes["onblur"] != null)
            {
                MyOnBlur = new Script(N.Attributes["onblur"].Value);
            }
            if (N.Attributes["onkeypress"] != null)
            {
                MyOnKeyPress = new Script(N.Attributes["onkeypress"].Value);
            }
            if (N.Attributes["onchange"] != null)
            {
                MyOnChange = new Script(N.Attributes["onchange"].Value);
            }
            if (N.Attributes["shadows"] != null)
            {
                MyShadows = Convert.ToBoolean(N.Attributes["shadows"].Value);
            }
            if (N.Attributes["shadowwidth"] != null)
            {
                MyShadowWidth = Tools.ToInt(N.Attributes["shadowwidth"].Value);
            }
            if (N.Attributes["shadowheight"] != null)
            {
                MyShadowHeight = Tools.ToInt(N.Attributes["shadowheight"].Value);
            }
            if (N.Attributes["padding"] != null)
            {
                // Read last, so an explicit padding replaces the 25 set for options above. ToXml
                // omits padding exactly when it equals that option-dependent default.
                MyPadding = Tools.ToInt(N.Attributes["padding"].Value);
            }
		}
		/// <summary>
		/// Copy constructor used by Duplicate. It reads every setting through the source's public
		/// getters and assigns the fields directly, so no change notification is raised. Option is
		/// copied too, which keeps Type, the element name in ToXml and the editor image of the copy
		/// the same as the source's.
		/// </summary>
		public InputCheckbox(InputCheckbox NewInputCheckbox)
        {
            MyOption        = NewInputCheckbox.Option;
            MyPadding       = NewInputCheckbox.Padding;
            MyTooltip       = NewInputCheckbox.Tooltip;
            MyCheckboxType  = NewInputCheckbox.CheckboxType;
            MyOnFocus       = NewInputCheckbox.OnFocus;
            MyOnBlur        = NewInputCheckbox.OnBlur;
            MyOnKeyPress    = NewInputCheckbox.OnKeyPress;
            MyOnChange      = NewInputCheckbox.OnChange;
            MyCheckedColor  = NewInputCheckbox.CheckedColor;
            MyForeColor     = NewInputCheckbox.ForeColor;
            MyBackColor     = NewInputCheckbox.BackColor;
            MyBorderColor   = NewInputCheckbox.BorderColor;
            MyCheckedOverColor = NewInputCheckbox.CheckedOverColor;
            MyForeOverColor = NewInputCheckbox.ForeOverColor;
            MyBackOverColor = NewInputCheckbox.BackOverColor;
            MyBorderOverColor = NewInputCheckbox.BorderOverColor;
            MyCheckedFocusColor = NewInputCheckbox.CheckedFocusColor;
            MyForeFocusColor = NewInputCheckbox.ForeFocusColor;
            MyBackFocusColor = NewInputCheckbox.BackFocusColor;
            MyBorderFocusColor = NewInputCheckbox.BorderFocusColor;
            MyFolder        = NewInputCheckbox.Folder;
            MyReadOnly      = NewInputCheckbox.ReadOnly;
            MyUseNativeStyle = NewInputCheckbox.UseNativeStyle;
            MyUseMouseOver  = NewInputCheckbox.UseMouseOver;
            MyUseFocus      = NewInputCheckbox.UseFocus;
            MyBorderColor   = NewInputCheckbox.BorderColor;
            MyBorderType    = NewInputCheckbox.BorderType;
            MyBorderWidth   = NewInputCheckbox.BorderWidth;
            MyContent       = NewInputCheckbox.Content;
            // OptionGroup is the public property for the MyGroup field.
            MyGroup         = NewInputCheckbox.OptionGroup;
            MyChecked       = NewInputCheckbox.Checked;
            MyShadows       = NewInputCheckbox.Shadows;
            MyShadowWidth   = NewInputCheckbox.ShadowWidth;
            MyShadowHeight  = NewInputCheckbox.ShadowHeight;
		}

        /// <summary>
        /// Read-only, since Option is fixed by the constructors. It selects checkbox or option
        /// behaviour in Type, GetEditorImage, GetEditorName and ToXml.
        /// </summary>
        public bool                 Option 
        {
            get
            {
                return MyOption;
            }
        }
        /// <summary>
        /// The capability flags from here through AllowSkew are constants that do not depend on the
        /// item's state, so checkboxes and options report the same values.
        /// </summary>
        public bool                 HasScriptId
        {
            get
            {
                return true;
            }
        }
        public bool                 HasVerticalText
        {
            get
            {
                return false;
            }
        }
        public bool                 HasWebPage
        {
            get
            {
                return false;
            }
        }
        public bool                 HasOuterBorder
        {
            get
            {
                return true;
            }
        }
        public int                  RotateDivision
        {
            get
            {
                return 0;
            }
        }
        public bool                 AllowInTimeline
        {
            get
            {
                return false;
            }   
        }
        public bool                 AllowReload
        {
            get
            {
                return false;
            }
        }
        public bool                 AllowRename
        {
            get
            {
                return true;
            }
        }
        public bool                 AllowSave
        {
            get
            {
                return false;
            }
        }
        public bool                 AllowInMovie
        {
            get
            {
                return true;
            }
        }
        public bool                 AllowConvertToImage
        {
            get
            {
                return false;
            }
        }
        public bool                 ContainsImages
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false for any argument, in line with ContainsImages being false.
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
        /// <summary>
        /// Folder is stored as given and written by ToXml only when it is not null or empty. Unlike
        /// the editable properties, its setter raises no change notification.
        /// </summary>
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
        }   // implements
        /// <summary>
        /// Fixed at 50 by 50 for both kinds, whatever the Padding or CheckboxType.
        /// </summary>
        public Size DefaultSize
        {
            get
            {
                return new Size(50, 50);
            }
        }   // implements

        /// <summary>
        /// Maps the Option flag to the library type: true gives InputOption and false gives
        /// InputCheckbox.
        /// </summary>
        public LibraryItemTypes Type
        {
            get
            {
                if (Option)
                {
                    return LibraryItemTypes.InputOption;
                }
                else
                {
                    return LibraryItemTypes.InputCheckbox;
                }
            }
        }   // implements

        /// <summary>
        /// Returns a new item built by the copy constructor, which takes over every setting,
        /// including the checked state.
        /// </summary>
        public ILibraryItem Duplicate()
        {
            return new InputCheckbox(this);
        }   // implements

        /// <summary>
        /// The four script properties store the value and notify GlobalChange under their own
        /// property name on every assignment, even when the same script is assigned again. The
        /// style properties further down compare with the current value first.
        /// </summary>
        [Editable(Help = "~OnChangeHelp")]
        public Script OnChange
        {
            get
            {
                return MyOnChange;
            }
            set
            {
                MyOnChange = value;
                GlobalChange.ChangeValue(this, "OnChange");
            }
        }
        /// <summary>
        /// Requires names UseFocus, another property of this class, which ties OnFocus and OnBlur
        /// to the focus setting in the editor.
        /// </summary>
        [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnFocusHelp")]
        public Script OnFocus
        {
            get
            {
                return MyOnFocus;
            }
            set
            {
                MyOnFocus = value;
                GlobalChange.ChangeValue(this, "OnFocus");
            }
        }
        [Editable(Requires = new string[] { "UseFocus" }, Help = "~OnBlurHelp")]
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

        /// <summary>
        /// Returns the checked state, not the Content string. The result is the same as Checked and
        /// Value.
        /// </summary>
        public bool GetContent()
        {
            return MyChecked;
        }
        /// <summary>
        /// Content starts as the text true and is saved by ToXml only when it differs from that
        /// text.
        /// </summary>
        [Editable(
            Help = "~CheckboxContentHelp")]
        public string Content
        {
            get
            {
                return MyContent;
            }
            set
            {
                MyContent = value;
                GlobalChange.ChangeValue(this, "Content");
            }
        }
        /// <summary>
        /// Tied to the Option property through Requires. The setter reports the name Group to
        /// GlobalChange, matching the attribute name used in XML.
        /// </summary>
        [Editable(Requires = new string[]{"Option"}, 
            Help = "~OptionGroupHelp")]
        public ScriptId OptionGroup
        {
            get
            {
                return MyGroup;
            }
            set
            {
                MyGroup = value;
                GlobalChange.ChangeValue(this, "Group");
            }
        }
        /// <summary>
        /// Checked notifies on every assignment without comparing first, like Value. It is the same
        /// field that GetContent returns and that ToXml writes as element text.
        /// </summary>
        [Editable(
            Help = "~CheckedHelp")]
        public bool Checked
        {
            get
            {
                return MyChecked;
            }
            set
            {
                MyChecked = value;
                GlobalChange.ChangeValue(this, "Checked");
            }
        }
        /// <summary>
        /// Defaults to true. Every Editable property from CheckboxType through ReadOnly lists
        /// !UseNativeStyle in Requires. Once the shape and shadow checks pass, the Match methods
        /// treat two native-styled items as matching and ignore their colors and border.
        /// </summary>
        [Editable(
            Help = "~UseNativeStyleHelp")]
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
        /// The shape defaults to Tick, or Circle for options, and choosing TickAndCross turns
        /// HasChecked true. ToXml always writes it, so a reload restores the stored shape whichever
        /// default the constructor applied.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~CheckboxTypeHelp")]
        public CheckboxTypes CheckboxType
        {
            get
            {
                return MyCheckboxType;
            }
            set
            {
                if (MyCheckboxType != value)
                {
                    MyCheckboxType = value;
                    GlobalChange.ChangeValue(this, "CheckboxType");
                }
            }
        }
        /// <summary>
        /// UseMouseOver and UseFocus are named in the Requires lists of the Over and Focus color
        /// properties. Both default to false and are saved only when true.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~UseMouseOverInputHelp")]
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
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~UseFocusHelp")]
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
        /// <summary>
        /// From here on every style setter compares with the current value and skips both the store
        /// and the notification when nothing changes.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~BackColorHelp")]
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
        /// <summary>
        /// Requires names both !UseNativeStyle and UseMouseOver. Over colors are compared by
        /// MatchesOverStyle.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" },
            Help = "~BackOverColorHelp")]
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
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" },
            Help = "~BackFocusColorHelp")]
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
        /// <summary>
        /// BorderType is the property named in the RequiresValue of the border color and width
        /// properties, alongside !None. It is saved only when it is not None.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~BorderTypeHelp")]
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
        /// BorderColor defaults to DarkGray while BorderOverColor defaults to Black. The XML
        /// constructor fallbacks and the ToXml defaults follow the same pair.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            RequiresValue = new string[]{"BorderType","!None"}, 
            Help = "~BorderColorHelp")]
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
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" },
            RequiresValue = new string[] { "BorderType", "!None" }, 
            Help = "~BorderOverColorHelp")]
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
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" },
            RequiresValue = new string[] { "BorderType", "!None" },
            Help = "~BorderFocusColorHelp")]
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
        /// The editor range is 0 to 100, but the setter itself does not clamp. ToXml omits the
        /// value 1, the field default.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Min = 0, Max = 100, 
            RequiresValue = new string[] { "BorderType", "!None" }, 
            Help = "~BorderWidthHelp")]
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
        /// <summary>
        /// The editor range is 0 to 50, which the setter does not enforce. The default differs by
        /// kind, 10 for checkboxes and 25 for options, and ToXml compares against that same split.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Min = 0, Max = 50, 
            Help = "~PaddingHelp")]
        public int Padding
        {
            get
            {
                return MyPadding;
            }
            set
            {
                if (MyPadding != value)
                {
                    MyPadding = value;
                    GlobalChange.ChangeValue(this, "Padding");
                }
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~ForeColorHelp")]
        public Color ForeColor
        {
            get
            {
                return MyForeColor;
            }
            set
            {
                if (MyForeColor != value)
                {
                    MyForeColor = value;
                    GlobalChange.ChangeValue(this, "ForeColor");
                }
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver" },
            Help = "~ForeOverColorHelp")]
        public Color ForeOverColor
        {
            get
            {
                return MyForeOverColor;
            }
            set
            {
                if (MyForeOverColor != value)
                {
                    MyForeOverColor = value;
                    GlobalChange.ChangeValue(this, "ForeOverColor");
                }
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus" },
            Help = "~ForeFocusColorHelp")]
        public Color ForeFocusColor
        {
            get
            {
                return MyForeFocusColor;
            }
            set
            {
                if (MyForeFocusColor != value)
                {
                    MyForeFocusColor = value;
                    GlobalChange.ChangeValue(this, "ForeFocusColor");
                }
            }
        }
        /// <summary>
        /// True only for CheckboxType.TickAndCross. It has no Editable attribute of its own but is
        /// named in the Requires of the three checked color properties.
        /// </summary>
        public bool HasChecked
        {
            get
            {
                return MyCheckboxType == CheckboxTypes.TickAndCross;
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle", "HasChecked" },
            Help = "~CheckedColorHelp")]
        public Color CheckedColor
        {
            get
            {
                return MyCheckedColor;
            }
            set
            {
                if (MyCheckedColor != value)
                {
                    MyCheckedColor = value;
                    GlobalChange.ChangeValue(this, "CheckedColor");
                }
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseMouseOver", "HasChecked" },
            Help = "~CheckedOverColorHelp")]
        public Color CheckedOverColor
        {
            get
            {
                return MyCheckedOverColor;
            }
            set
            {
                if (MyCheckedOverColor != value)
                {
                    MyCheckedOverColor = value;
                    GlobalChange.ChangeValue(this, "CheckedOverColor");
                }
            }
        }
        [Editable(Requires = new string[] { "!UseNativeStyle", "UseFocus", "HasChecked" },
            Help = "~CheckedFocusColorHelp")]
        public Color CheckedFocusColor
        {
            get
            {
                return MyCheckedFocusColor;
            }
            set
            {
                if (MyCheckedFocusColor != value)
                {
                    MyCheckedFocusColor = value;
                    GlobalChange.ChangeValue(this, "CheckedFocusColor");
                }
            }
        }
        /// <summary>
        /// Shadows is named in the Requires of the two offset properties. MatchesStyle and its
        /// siblings compare the offsets only when shadows are on.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~ShadowsHelp")]
        public bool Shadows
        {
            get
            {
                return MyShadows;
            }
            set
            {
                if (MyShadows != value)
                {
                    MyShadows = value;
                    GlobalChange.ChangeValue(this, "Shadows");
                }
            }
        }
        /// <summary>
        /// The editor range for the offsets is -25 to 25, with 2 as the default. ToXml writes them
        /// whenever they differ from 2, even with shadows off.
        /// </summary>
        [Editable(Min= -25, Max = 25, Requires = new string[] {"Shadows","!UseNativeStyle"},
            Help = "~ShadowWidthHelp")]
        public int ShadowWidth
        {
            get
            {
                return MyShadowWidth;
            }
            set
            {
                if (MyShadowWidth != value)
                {
                    MyShadowWidth = value;
                    GlobalChange.ChangeValue(this, "ShadowWidth");
                }
            }
        }
        [Editable(Min = -25, Max = 25, Requires = new string[] {"Shadows","!UseNativeStyle"},
            Help = "~ShadowHeightHelp")]
        public int ShadowHeight
        {
            get
            {
                return MyShadowHeight;
            }
            set
            {
                if (MyShadowHeight != value)
                {
                    MyShadowHeight = value;
                    GlobalChange.ChangeValue(this, "ShadowHeight");
                }
            }
        }

        /// <summary>
        /// ReadOnly defaults to false and is saved only when true.
        /// </summary>
        [Editable(Requires = new string[] { "!UseNativeStyle" },
            Help = "~ReadOnlyHelp")]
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
        /// <summary>
        /// Strings compare by value with !=, so assigning equal text does not notify. ToXml leaves
        /// out both null and empty text.
        /// </summary>
        [Editable(Help = "~TooltipHelp")]
        public string Tooltip
        {
            get
            {
                return MyTooltip;
            }
            set
            {
                if (MyTooltip != value)
                {
                    MyTooltip = value;
                    GlobalChange.ChangeValue(this, "Tooltip");
                }
            }
        }

        /// <summary>
        /// Value exposes the checked state boxed as object. The setter unboxes with a cast, so
        /// anything other than a boxed bool throws InvalidCastException and null throws
        /// NullReferenceException. It notifies under the name Value, not Checked.
        /// </summary>
        public object Value 
        { 
            get
            {
                return MyChecked;
            }
            set
            {
                MyChecked = (bool)value;
                GlobalChange.ChangeValue(this, "Value");   
            }
        }
        /// <summary>
        /// Empty; nothing is released here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Checks whether two items share their normal look. The padding, shape and shadow checks
        /// come first and apply even to native-styled items. ShadowWidth and ShadowHeight count
        /// only when shadows are on, and by that point both items agree on Shadows.
        /// </summary>
        public bool MatchesStyle(InputCheckbox NewInputCheckbox)
        {
            if ((NewInputCheckbox.Padding != this.Padding) ||
                (NewInputCheckbox.CheckboxType != this.CheckboxType) ||
                (NewInputCheckbox.Shadows != this.Shadows) ||
                ((NewInputCheckbox.Shadows == true) && (
                (NewInputCheckbox.ShadowWidth != this.ShadowWidth) ||
                (NewInputCheckbox.ShadowHeight != this.ShadowHeight))))
            {
                return false;
            }

            // && binds tighter than ||, so the result is true when both items use native style, or
            // otherwise when all four normal colors, BorderType and BorderWidth agree. Example:
            // two native items with BackColor White and Red match, but if only one is native the
            // colors are compared, they differ, and the result is false.
            return (NewInputCheckbox.UseNativeStyle && UseNativeStyle) ||
                   (NewInputCheckbox.CheckedColor == this.CheckedColor) &&
                   (NewInputCheckbox.ForeColor == this.ForeColor) &&
                   (NewInputCheckbox.BorderColor == this.BorderColor) &&
                   (NewInputCheckbox.BackColor == this.BackColor) &&
                   (NewInputCheckbox.BorderType == this.BorderType) &&
                   (NewInputCheckbox.BorderWidth == this.BorderWidth);
        }
        /// <summary>
        /// Same pre-check and native rule as MatchesStyle, using the mouse-over colors in place of
        /// the normal ones. UseMouseOver itself is not compared.
        /// </summary>
        public bool MatchesOverStyle(InputCheckbox NewInputCheckbox)
        {
            if ((NewInputCheckbox.Padding != this.Padding) ||
                (NewInputCheckbox.CheckboxType != this.CheckboxType) ||
                (NewInputCheckbox.Shadows != this.Shadows) ||
                ((NewInputCheckbox.Shadows == true) && (
                (NewInputCheckbox.ShadowWidth != this.ShadowWidth) ||
                (NewInputCheckbox.ShadowHeight != this.ShadowHeight))))
            {
                return false;
            }

            return (NewInputCheckbox.UseNativeStyle && UseNativeStyle) ||
                   (NewInputCheckbox.CheckedOverColor == this.CheckedOverColor) &&
                   (NewInputCheckbox.ForeOverColor == this.ForeOverColor) &&
                   (NewInputCheckbox.BorderOverColor == this.BorderOverColor) &&
                   (NewInputCheckbox.BackOverColor == this.BackOverColor) &&
                   (NewInputCheckbox.BorderType == this.BorderType) &&
                   (NewInputCheckbox.BorderWidth == this.BorderWidth);
        }
        /// <summary>
        /// Same as MatchesOverStyle but for the focus colors. UseFocus itself is not compared.
        /// </summary>
        public bool MatchesFocusStyle(InputCheckbox NewInputCheckbox)
        {
            if ((NewInputCheckbox.Padding != this.Padding) ||
                (NewInputCheckbox.CheckboxType != this.CheckboxType) ||
                (NewInputCheckbox.Shadows != this.Shadows) ||
                ((NewInputCheckbox.Shadows == true) && (
                (NewInputCheckbox.ShadowWidth != this.ShadowWidth) ||
                (NewInputCheckbox.ShadowHeight != this.ShadowHeight))))
            {
                return false;
            }

            return (NewInputCheckbox.UseNativeStyle && UseNativeStyle) ||
                   (NewInputCheckbox.CheckedFocusColor == this.CheckedFocusColor) &&
                   (NewInputCheckbox.ForeFocusColor == this.ForeFocusColor) &&
                   (NewInputCheckbox.BorderFocusColor == this.BorderFocusColor) &&
                   (NewInputCheckbox.BackFocusColor == this.BackFocusColor) &&
                   (NewInputCheckbox.BorderType == this.BorderType) &&
                   (NewInputCheckbox.BorderWidth == this.BorderWidth);
        }

		/// <summary>
		/// The editor icon and the editor name below both follow Option, as do Type and ToXml.
		/// </summary>
		public RenderImage          GetEditorImage()
		{
            if (MyOption == true)
            {
                return ImageManager.Get("InputOption");
            }
            else
            {
                return ImageManager.Get("InputCheckbox");
            }
		}
		public LangText             GetEditorName()
		{
            if (MyOption == true)
            {
                return new LangText("~InputOption");
            }
            else
            {
                return new LangText("~InputCheckbox");
            }
        }
        /// <summary>
        /// Serializes the item as one XML line, indented by two tabs and ending in CRLF, for the
        /// XML constructor to read back. The element name and the padding default follow Option.
        /// Each attribute is written only when it differs from the value that constructor would
        /// start with, so an item left at its defaults writes few attributes besides name and
        /// checkboxtype.
        /// </summary>
        public String               ToXml(string Name)
        {
            StringBuilder B = new StringBuilder();

            if (MyOption == true)
            {
                // The name and all free text go through Tools.AttEncode before being placed inside
                // double quotes; colors go through Tools.FromColor.
                B.Append("\t\t<InputOption name=\"" + Tools.AttEncode(Name) + "\"");
            }
            else
            {
                B.Append("\t\t<InputCheckbox name=\"" + Tools.AttEncode(Name) + "\"");
            }

            if (string.IsNullOrEmpty(MyFolder) == false)
            {
                B.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            if (MyContent != "true")
            {
                B.Append(" content=\"" + Tools.AttEncode(MyContent) + "\"");
            }
            // string.IsNullOrEmpty is called on the ScriptId and Script values here and below, so
            // those values are converted to string for the test.
            if (string.IsNullOrEmpty(MyGroup) == false)
            {
                B.Append(" group=\"" + Tools.AttEncode(MyGroup) + "\"");
            }
            if (string.IsNullOrEmpty(MyOnFocus) == false)
            {
                B.Append(" onfocus=\"" + Tools.AttEncode(MyOnFocus) + "\"");
            }
            if (string.IsNullOrEmpty(MyOnBlur) == false)
            {
                B.Append(" onblur=\"" + Tools.AttEncode(MyOnBlur) + "\"");
            }
            if (string.IsNullOrEmpty(MyOnKeyPress) == false)
            {
                B.Append(" onkeypress=\"" + Tools.AttEncode(MyOnKeyPress) + "\"");
            }
            if (string.IsNullOrEmpty(MyOnChange) == false)
            {
                B.Append(" onchange=\"" + Tools.AttEncode(MyOnChange) + "\"");
            }
            // Each color is left out when it equals its field initializer, which is the same color
            // the XML constructor passes as the ToColor fallback.
            if (MyForeColor != RenderColors.Black)
            {
                B.Append(" forecolor=\"" + Tools.FromColor(MyForeColor) + "\"");
            }
             if (MyCheckedColor != IconColors.Green)
            {
                B.Append(" checkedcolor=\"" + Tools.FromColor(MyCheckedColor) + "\"");
            }
            
            if (MyBackColor != RenderColors.White)
            {
                B.Append(" backcolor=\"" + Tools.FromColor(MyBackColor) + "\"");
            }
            if (MyBorderColor != RenderColors.DarkGray)
            {
                B.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
            }
            if (MyCheckedOverColor != IconColors.Green)
            {
                B.Append(" checkedovercolor=\"" + Tools.FromColor(MyCheckedOverColor) + "\"");
            }
            if (MyForeOverColor != RenderColors.Black)
            {
                B.Append(" foreovercolor=\"" + Tools.FromColor(MyForeOverColor) + "\"");
            }
            if (MyBackOverColor != RenderColors.White)
            {
                B.Append(" backovercolor=\"" + Tools.FromColor(MyBackOverColor) + "\"");
            }
            if (MyBorderOverColor != RenderColors.Black)
            {
                B.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\"");
            }
            if (MyCheckedFocusColor != IconColors.Green)
            {
                B.Append(" checkedfocuscolor=\"" + Tools.FromColor(MyCheckedFocusColor) + "\"");
            }
            if (MyForeFocusColor != RenderColors.Black)
            {
                B.Append(" forefocuscolor=\"" + Tools.FromColor(MyForeFocusColor) + "\"");
            }
            if (MyBackFocusColor != RenderColors.White)
            {
                B.Append(" backfocuscolor=\"" + Tools.FromColor(MyBackFocusColor) + "\"");
            }
            if (MyBorderFocusColor != IconColors.Blue)
            {
                B.Append(" borderfocuscolor=\"" + Tools.FromColor(MyBorderFocusColor) + "\"");
            }
            // Written unconditionally, so the reload does not depend on whether the constructor
            // set Tick or Circle as the default.
            B.Append(" checkboxtype=\"" + MyCheckboxType.ToString() + "\"");
            if (MyBorderType != BorderTypes.None)
            {
                B.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
            }
            if (MyBorderWidth != 1)
            {
                B.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
            }
            // Padding is compared with the load default: 25 for an option, 10 otherwise.
            if (MyPadding != (MyOption ? 25 : 10))
            {
                B.Append(" padding=\"" + MyPadding.ToString() + "\"");
            }
            // Booleans concatenate as True or False, which Convert.ToBoolean reads back in the XML
            // constructor.
            if (ReadOnly == true)
            {
                B.Append(" readonly=\"" + MyReadOnly + "\"");
            }
            // UseNativeStyle defaults to true, so it is written only when false.
            if (UseNativeStyle != true)
            {
                B.Append(" usenativestyle=\"" + UseNativeStyle + "\"");
            }
            if (UseMouseOver == true)
            {
                B.Append(" usemouseover=\"" + UseMouseOver + "\"");
            }
            if (UseFocus == true)
            {
                B.Append(" usefocus=\"" + UseFocus + "\"");
            }
            if (string.IsNullOrEmpty(Tooltip) == false)
            {
                B.Append(" tooltip=\"" + Tools.AttEncode(MyTooltip) + "\"");
            }
            if (MyShadows == true)
            {
                B.Append(" shadows=\"" + Shadows.ToString() + "\"");
            }
            // The offsets are compared with 2, their default, whatever the value of MyShadows.
            if (ShadowWidth != 2)
            {
                B.Append(" shadowwidth=\"" + ShadowWidth + "\"");
            }
            if (ShadowHeight != 2)
            {
                B.Append(" shadowheight=\"" + ShadowHeight + "\"");
            }

            if (MyOption == true)
            {
                // The checked state becomes the element text, which the XML constructor reads back
                // with Convert.ToBoolean. A space comes before the closing >.
                B.Append(" >" + MyChecked + "</InputOption>\r\n");
            }
            else
            {
                B.Append(" >" + MyChecked + "</InputCheckbox>\r\n");
            }

            return B.ToString();
        }
        /// <summary>
        /// Returns null for every item.
        /// </summary>
        public string               SortName
        {
            get
            {
                return null;
            }
        }   // implements
        /// <summary>
        /// The icon ratio is 1 for both kinds.
        /// </summary>
        public double               GetEditorImageRatio()
		{
			return 1;
		}
        /// <summary>
        /// Draws a square checkbox at the left of Box, sized from Box.Height, with a shadow 2
        /// pixels to the right and below. Art.DrawScriptId then draws the name and script id in the
        /// width that remains. Example: a Box at (10, 20) sized 200 by 30 gives a shadow at (13,
        /// 23) and a checkbox at (11, 21), both 28 by 28, with text starting at x 44 and 166 wide.
        /// </summary>
        public void                 RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            Canvas.FillRectangle(ArtColors.ShadowBrush, 
                new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

            Rectangle B = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            // PNGRender.DrawCheckbox receives this item and its current Checked state, so the
            // preview follows the item's own settings.
            PNGRender.DrawCheckbox(Canvas, this, B, 1, 1, Checked, false, false, true);
            
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, 
                new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

        /// <summary>
        /// Set only by the constructors; the Option property has no setter.
        /// </summary>
        private bool                    MyOption;
        /// <summary>
        /// Every constructor assigns this field, so the initializer true never decides the final
        /// state.
        /// </summary>
        private bool                    MyChecked  = true;
        private Color                   MyCheckedColor       = IconColors.Green;
        private Color                   MyForeColor          = RenderColors.Black;
        private Color                   MyBackColor         = RenderColors.White;
        private Color                   MyBorderColor        = RenderColors.DarkGray;
        private Color                   MyCheckedOverColor  = IconColors.Green;
        private Color                   MyForeOverColor     = RenderColors.Black;
        private Color                   MyBackOverColor    = RenderColors.White;
        private Color                   MyBorderOverColor   = RenderColors.Black;
        private Color                   MyCheckedFocusColor = IconColors.Green;
        private Color                   MyForeFocusColor    = RenderColors.Black;
        private Color                   MyBackFocusColor   = RenderColors.White;
        private Color                   MyBorderFocusColor  = IconColors.Blue;
        /// <summary>
        /// ToXml compares this with the literal true. Any other text, including null, makes ToXml
        /// write the content attribute.
        /// </summary>
        private string                  MyContent           = "true";
        /// <summary>
        /// Each item starts with its own new ScriptId, which the XML constructor replaces when a
        /// group attribute is present.
        /// </summary>
        private ScriptId                MyGroup             = new ScriptId();
        private string                  MyTooltip;
        private string MyFolder;
        private bool MyReadOnly;
        private bool MyUseNativeStyle = true;
        private bool MyUseMouseOver = false;
        private bool MyUseFocus = false;
        private bool MyShadows   = false;
        /// <summary>
        /// The saved-default check in ToXml uses 10, or 25 for options, which start at 25 from
        /// the constructors instead.
        /// </summary>
        private int MyPadding       = 10;
        /// <summary>
        /// BorderTypes.None is the default, and bordertype is saved only for other values.
        /// </summary>
        private BorderTypes MyBorderType    = BorderTypes.None;
        private int MyBorderWidth           = 1;
        /// <summary>
        /// Options get Circle from their constructors instead of this initializer.
        /// </summary>
        private CheckboxTypes MyCheckboxType = CheckboxTypes.Tick;
        /// <summary>
        /// Both offsets default to 2, the value ToXml leaves out.
        /// </summary>
        private int MyShadowWidth = 2;
        private int MyShadowHeight = 2;
        private Script              MyOnFocus;
        private Script              MyOnBlur;
        private Script              MyOnKeyPress;
        private Script              MyOnChange;
    }
}
