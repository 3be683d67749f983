using System;
using System.Drawing;
using System.Xml;
using System.Text;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.CustomValues;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
	internal class Button : ILibraryItem, IEditableObject
	{

		bool MyToggle;
		Color MyColor = IconColors.Red;
		Color MyBorderColor = IconColors.DarkRed;
		Color MyOverColor = IconColors.Red;
		Color MyBorderOverColor = IconColors.DarkRed;
		Color MyPressColor = IconColors.Green;
		Color MyBorderPressColor = IconColors.DarkGreen;
		Color MyGradientColor = IconColors.DarkRed;
		Color MyOverGradientColor = IconColors.DarkRed;
		Color MyPressGradientColor = IconColors.DarkGreen;
		ButtonShapes MyShape;
		ButtonFillTypes MyFillType = ButtonFillTypes.Solid;
		BorderTypes MyBorderType = BorderTypes.None;
		TextEffects MyTextEffect;
		IconTypes MyIconType;
		IconAligns MyIconAlign = IconAligns.Left;
		Symbols MyIconSymbol = Symbols.RightCaret;
		Symbols MyPressIconSymbol = Symbols.DownCaret;
		int MyBorderWidth = 1;
		Percent MyGradientAngle = new Percent(0);
		Percent MyBevelWidth = new Percent(20);
		Percent MyIconSize = new Percent(30);
		int MyPoints = 5;
		Easing MySize = new Easing(0);
		string MyText;
		string MyPressText;
		WebFont MyFont = new WebFont("", FontBase.SansSerif);
		Color MyFontColor = RenderColors.White;
		Color MyFontPressColor = RenderColors.White;
		Color MyFontOverColor = RenderColors.White;
		int MyShadowWidth = 4;
		int MyShadowHeight = 4;
		Percent MyTopLeftCorner = new Percent(10);
		Percent MyTopRightCorner = new Percent(10);
		Percent MyBottomLeftCorner = new Percent(10);
		Percent MyBottomRightCorner = new Percent(10);
		Percent MyLargeRadius = new Percent(100);
		Percent MySmallRadius = new Percent(50);
		Easing MyGradientCenterX = new Easing(0);
		Easing MyGradientCenterY = new Easing(0);
		bool MyUseRelease = true;
		bool MyShadows;
		bool MyIndentOnPress = true;
		bool MyUseMouseOver;
		Script MyOnClick;
		Script MyOnOver;
		Script MyOnOut;
		Script MyOnRelease;
		string MyImage;
		string MyPressImage;
		string MyTooltip;
		string MyOverImage;
		string MyIconImage;
		string MyPressIconImage;
		string MyFolder;

		/// <summary>
		/// Create a new button
		/// </summary>
		/// <param name="NewText"></param>
		/// <param name="NewToggle"></param>
		public Button(string NewText, bool NewToggle)
		{
			MyToggle = NewToggle;
			MyText = NewText;
			MyUseRelease = NewToggle;
			if (NewToggle)
			{
				MyText = Lang.Get("Off");
				MyPressText = Lang.Get("On");
				MyIconSymbol = Symbols.CheckMark;
			}
		}
		/// <summary>
		/// Create a new button
		/// </summary>
		/// <param name="N"></param>
		/// <param name="NewToggle"></param>
		public Button(XmlNode N, bool NewToggle)
		{
			// The toggle state is set before any attributes are read. It decides whether the text
			// comes from child elements or from the node's own inner text further down.
			MyToggle = NewToggle;
			// A toggle defaults to firing on release and a plain button does not. The "userelease"
			// attribute, when present, overrides this default.
			MyUseRelease = NewToggle;
			if (NewToggle)
			{
				// The toggle's check mark is set only as a default. An "iconsymbol" attribute read
				// later still replaces it.
				MyIconSymbol = Symbols.CheckMark;
			}
			// For every attribute, leaving it out keeps the field initialiser's value. These
			// defaults are the same values ToXml skips when writing, so an omitted attribute reads
			// back as the default.
			if (N.Attributes["folder"] != null)
			{
				MyFolder = N.Attributes["folder"].Value;
			}
			if (N.Attributes["color"] != null)
			{
				// The fallback colour passed to ToColor is the same as the field default, so an
				// unreadable value leaves the colour as if the attribute were missing.
				MyColor = Tools.ToColor(N.Attributes["color"].Value, IconColors.Red);
			}
			if (N.Attributes["gradientcolor"] != null)
			{
				MyGradientColor = Tools.ToColor(N.Attributes["gradientcolor"].Value, IconColors.DarkRed);
			}
			if (N.Attributes["bordercolor"] != null)
			{
				MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, IconColors.DarkRed);
			}
			if (N.Attributes["overcolor"] != null)
			{
				MyOverColor = Tools.ToColor(N.Attributes["overcolor"].Value, IconColors.Red);
			}
			if (N.Attributes["overgradientcolor"] != null)
			{
				MyOverGradientColor = Tools.ToColor(N.Attributes["overgradientcolor"].Value, IconColors.DarkRed);
			}
			if (N.Attributes["borderovercolor"] != null)
			{
				MyBorderOverColor = Tools.ToColor(N.Attributes["borderovercolor"].Value, IconColors.DarkRed);
			}
			if (N.Attributes["presscolor"] != null)
			{
				MyPressColor = Tools.ToColor(N.Attributes["presscolor"].Value, IconColors.Green);
			}
			if (N.Attributes["pressgradientcolor"] != null)
			{
				MyPressGradientColor = Tools.ToColor(N.Attributes["pressgradientcolor"].Value, IconColors.DarkGreen);
			}
			if (N.Attributes["borderpresscolor"] != null)
			{
				MyBorderPressColor = Tools.ToColor(N.Attributes["borderpresscolor"].Value, IconColors.DarkGreen);
			}
			if (N.Attributes["borderwidth"] != null)
			{
				MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
			}
			if (N.Attributes["gradientangle"] != null)
			{
				MyGradientAngle = new Percent(Tools.ToInt(N.Attributes["gradientangle"].Value));
			}
			if (N.Attributes["gradientcenterx"] != null)
			{
				MyGradientCenterX = new Easing(Tools.ToDouble(N.Attributes["gradientcenterx"].Value));
			}
			if (N.Attributes["gradientcentery"] != null)
			{
				MyGradientCenterY = new Easing(Tools.ToDouble(N.Attributes["gradientcentery"].Value));
			}
			if (N.Attributes["bevelwidth"] != null)
			{
				MyBevelWidth = new Percent(Tools.ToInt(N.Attributes["bevelwidth"].Value));
			}
			if (N.Attributes["iconsize"] != null)
			{
				MyIconSize = new Percent(Tools.ToInt(N.Attributes["iconsize"].Value));
			}
			// A name that does not match the enum is swallowed and the default is kept. Loading
			// goes on with the next attribute instead of failing the whole button.
			if (N.Attributes["filltype"] != null)
			{
				try
				{
					MyFillType = (ButtonFillTypes)Enum.Parse(typeof(ButtonFillTypes), N.Attributes["filltype"].Value);
				}
				catch
				{
				}
			}
			if (N.Attributes["shape"] != null)
			{
				try
				{
					MyShape = (ButtonShapes)Enum.Parse(typeof(ButtonShapes), N.Attributes["shape"].Value);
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
			if (N.Attributes["texteffect"] != null)
			{
				try
				{
					MyTextEffect = (TextEffects)Enum.Parse(typeof(TextEffects), N.Attributes["texteffect"].Value);
				}
				catch
				{
				}
			}
			if (N.Attributes["icontype"] != null)
			{
				try
				{
					MyIconType = (IconTypes)Enum.Parse(typeof(IconTypes), N.Attributes["icontype"].Value);
				}
				catch
				{
				}
			}
			if (N.Attributes["iconalign"] != null)
			{
				try
				{
					MyIconAlign = (IconAligns)Enum.Parse(typeof(IconAligns), N.Attributes["iconalign"].Value);
				}
				catch
				{
				}
			}
			if (N.Attributes["iconsymbol"] != null)
			{
				try
				{
					MyIconSymbol = (Symbols)Enum.Parse(typeof(Symbols), N.Attributes["iconsymbol"].Value);
				}
				catch
				{
				}
			}
			if (N.Attributes["pressiconsymbol"] != null)
			{
				try
				{
					MyPressIconSymbol = (Symbols)Enum.Parse(typeof(Symbols), N.Attributes["pressiconsymbol"].Value);
				}
				catch
				{
				}
			}
			// Toggle buttons store both texts as Text and PressText child elements, the same
			// layout ToXml writes. A plain button takes the whole inner text as its label.
			if (MyToggle)
			{
				for (XmlNode Node = N.FirstChild; Node != null; Node = Node.NextSibling)
				{
					switch (Tools.StringToLower(Node.Name))
					{
						case "text":
							MyText = Node.InnerText;
							break;
						case "presstext":
							MyPressText = Node.InnerText;
							break;
					}
				}
			}
			else
			{
				MyText = N.InnerText;
			}
			if (N.Attributes["fontcolor"] != null)
			{
				MyFontColor = Tools.ToColor(N.Attributes["fontcolor"].Value, RenderColors.White);
			}
			if (N.Attributes["fontovercolor"] != null)
			{
				MyFontOverColor = Tools.ToColor(N.Attributes["fontovercolor"].Value, RenderColors.White);
			}
			if (N.Attributes["fontpresscolor"] != null)
			{
				MyFontPressColor = Tools.ToColor(N.Attributes["fontpresscolor"].Value, RenderColors.White);
			}
			// The font reads its own attributes from the same node, falling back to sans-serif.
			MyFont = new WebFont("", N, FontBase.SansSerif);
			if (N.Attributes["shadows"] != null)
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case. Any other
				// text throws, unlike the enum parsing above.
				MyShadows = Convert.ToBoolean(N.Attributes["shadows"].Value);
			}
			if (N.Attributes["indentonpress"] != null)
			{
				MyIndentOnPress = Convert.ToBoolean(N.Attributes["indentonpress"].Value);
			}
			if (N.Attributes["usemouseover"] != null)
			{
				MyUseMouseOver = Convert.ToBoolean(N.Attributes["usemouseover"].Value);
			}
			if (N.Attributes["userelease"] != null)
			{
				MyUseRelease = Convert.ToBoolean(N.Attributes["userelease"].Value);
			}
			// "onclick" takes priority. The older "script" attribute is read only when "onclick"
			// is absent, and ToXml always writes "onclick".
			if (N.Attributes["onclick"] != null)
			{
				MyOnClick = new Script(N.Attributes["onclick"].Value);
			}
			else if (N.Attributes["script"] != null)
			{
				MyOnClick = new Script(N.Attributes["script"].Value);
			}
			if (N.Attributes["onrelease"] != null)
			{
				MyOnRelease = new Script(N.Attributes["onrelease"].Value);
			}
			if (N.Attributes["onover"] != null)
			{
				MyOnOver = new Script(N.Attributes["onover"].Value);
			}
			if (N.Attributes["onout"] != null)
			{
				MyOnOut = new Script(N.Attributes["onout"].Value);
			}
			if (N.Attributes["tooltip"] != null)
			{
				MyTooltip = N.Attributes["tooltip"].Value;
			}
			if (N.Attributes["image"] != null)
			{
				MyImage = N.Attributes["image"].Value;
			}
			if (N.Attributes["pressimage"] != null)
			{
				MyPressImage = N.Attributes["pressimage"].Value;
			}
			if (N.Attributes["overimage"] != null)
			{
				MyOverImage = N.Attributes["overimage"].Value;
			}
			if (N.Attributes["iconimage"] != null)
			{
				MyIconImage = N.Attributes["iconimage"].Value;
			}
			if (N.Attributes["pressiconimage"] != null)
			{
				MyPressIconImage = N.Attributes["pressiconimage"].Value;
			}
			if (N.Attributes["topleftcorner"] != null)
			{
				MyTopLeftCorner = new Percent(Tools.ToInt(N.Attributes["topleftcorner"].Value));
			}
			if (N.Attributes["toprightcorner"] != null)
			{
				MyTopRightCorner = new Percent(Tools.ToInt(N.Attributes["toprightcorner"].Value));
			}
			if (N.Attributes["bottomleftcorner"] != null)
			{
				MyBottomLeftCorner = new Percent(Tools.ToInt(N.Attributes["bottomleftcorner"].Value));
			}
			if (N.Attributes["bottomrightcorner"] != null)
			{
				MyBottomRightCorner = new Percent(Tools.ToInt(N.Attributes["bottomrightcorner"].Value));
			}
			if (N.Attributes["points"] != null)
			{
				// The point count is read as written, with no clamping. GetRenderPath divides by
				// it.
				MyPoints = Tools.ToInt(N.Attributes["points"].Value);
			}
			if (N.Attributes["smallradius"] != null)
			{
				MySmallRadius = new Percent(Tools.ToInt(N.Attributes["smallradius"].Value));
			}
			if (N.Attributes["largeradius"] != null)
			{
				MyLargeRadius = new Percent(Tools.ToInt(N.Attributes["largeradius"].Value));
			}
			if (N.Attributes["size"] != null)
			{
				// The diamond size is read with ToInt, so a fractional value in the file is not
				// kept.
				MySize = new Easing(Tools.ToInt(N.Attributes["size"].Value));
			}
			if (N.Attributes["shadowwidth"] != null)
			{
				MyShadowWidth = Tools.ToInt(N.Attributes["shadowwidth"].Value);
			}
			if (N.Attributes["shadowheight"] != null)
			{
				MyShadowHeight = Tools.ToInt(N.Attributes["shadowheight"].Value);
			}
		}
		/// <summary>
		/// Create a new button
		/// </summary>
		/// <param name="NewButton"></param>
		public Button(Button NewButton)
		{
			//Create a copy of your Button class
			MyToggle = NewButton.Toggle;
			// The copy is built through the public getters, so a getter that remaps a value leaves
			// that remapped value in the copy. PressContent returns the off text when the fill is
			// HTML, and IconType returns None, so both are copied as seen rather than as stored.
			MyColor = NewButton.Color;
			MyGradientColor = NewButton.GradientColor;
			MyBorderColor = NewButton.BorderColor;
			MyOverColor = NewButton.OverColor;
			MyOverGradientColor = NewButton.OverGradientColor;
			MyBorderOverColor = NewButton.BorderOverColor;
			MyPressColor = NewButton.PressColor;
			MyPressGradientColor = NewButton.PressGradientColor;
			MyBorderPressColor = NewButton.BorderPressColor;
			MyBorderWidth = NewButton.BorderWidth;
			MyGradientAngle = NewButton.GradientAngle;
			MyGradientCenterX = NewButton.GradientCenterX;
			MyGradientCenterY = NewButton.GradientCenterY;
			MyBevelWidth = NewButton.BevelWidth;
			MyIconSize = NewButton.IconSize;
			MyFillType = NewButton.FillType;
			MyShape = NewButton.Shape;
			MyBorderType = NewButton.BorderType;
			MyTextEffect = NewButton.TextEffect;
			MyIconType = NewButton.IconType;
			MyIconAlign = NewButton.IconAlign;
			MyIconSymbol = NewButton.IconSymbol;
			MyPressIconSymbol = NewButton.PressIconSymbol;
			MyText = NewButton.Content;
			MyPressText = NewButton.PressContent;
			MyFontColor = NewButton.FontColor;
			MyFontOverColor = NewButton.FontOverColor;
			MyFontPressColor = NewButton.FontPressColor;
			// The font is duplicated so that changing the copy's font does not change the source.
			// The scripts, strings and Percent and Easing values are assigned directly.
			MyFont = NewButton.Font.Duplicate();
			MyShadows = NewButton.Shadows;
			MyIndentOnPress = NewButton.IndentOnPress;
			MyUseMouseOver = NewButton.UseMouseOver;
			MyUseRelease = NewButton.UseRelease;
			MyOnClick = NewButton.OnClick;
			MyOnRelease = NewButton.OnRelease;
			MyOnOver = NewButton.OnOver;
			MyOnOut = NewButton.OnOut;
			MyImage = NewButton.Image;
			MyPressImage = NewButton.PressImage;
			MyTooltip = NewButton.Tooltip;
			MyOverImage = NewButton.OverImage;
			MyIconImage = NewButton.IconImage;
			MyPressIconImage = NewButton.PressIconImage;
			MyTopLeftCorner = NewButton.TopLeftCorner;
			MyTopRightCorner = NewButton.TopRightCorner;
			MyBottomLeftCorner = NewButton.BottomLeftCorner;
			MyBottomRightCorner = NewButton.BottomRightCorner;
			MyPoints = NewButton.Points;
			MyLargeRadius = NewButton.LargeRadius;
			MySmallRadius = NewButton.SmallRadius;
			MySize = NewButton.Size;
			MyShadowWidth = NewButton.ShadowWidth;
			MyShadowHeight = NewButton.ShadowHeight;
			MyFolder = NewButton.Folder;
		}
		/// <summary>
		/// Return the aspect ratio of the item
		/// </summary>
		/// <returns></returns>
		public double GetEditorImageRatio()
		{
			return 1.5;
		}

		#region IEditable Members

		/// <summary>
		/// Return true if the item has a scriptid
		/// This is used when embedding scriptids into exported content
		/// </summary>
		public bool HasScriptId
		{
			get
			{
				// Only toggle buttons report a script id.
				return Toggle;
			}
		}
		/// <summary>
		/// Returns true if the preview should be shown vertically
		/// </summary>
		public bool HasVerticalText
		{
			get
			{
				// In HTML fill the preview text is vertical, and RotateDivision turns the preview
				// by 90 degrees to match.
				return MyFillType == ButtonFillTypes.HTML;
			}
		}
		/// <summary>
		/// Returns true if the webpage property should be used instead of the icon in the editor
		/// </summary>
		public bool HasWebPage
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Returns true if the item should have the preview outerrect outlined
		/// </summary>
		public bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Return the num of degrees to rotate the preview image
		/// </summary>
		public int RotateDivision
		{
			get
			{
				if (MyFillType == ButtonFillTypes.HTML)
				{
					return 90;
				}
				return 0;
			}
		}
		/// <summary>
		/// True if the item is allowed to be dragged into the timeline
		/// False if the item "has" to be added in the workarea in order to work
		/// </summary>
		public bool AllowInTimeline
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Return true if the item can be reloaded from disk
		/// </summary>
		public bool AllowReload
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Returns true if the item can be rename
		/// </summary>
		public bool AllowRename
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Return true if the item can be saved to disk
		/// </summary>
		public bool AllowSave
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Return true if the item literal can exist in the movie or only through an instance.
		/// </summary>
		public bool AllowInMovie
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Returns true if the item can be converted to raster image through rendering
		/// </summary>
		public bool AllowConvertToImage
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Returns true if the item ccontains raster images
		/// </summary>
		public bool ContainsImages
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Return true if image is part of it
		/// </summary>
		/// <param name="Image"></param>
		/// <returns></returns>
		public bool ContainsImage(string Image)
		{
			// All five image slots are checked, so an image used only as an icon still counts as
			// part of the button.
			return (Image == IconImage || Image == PressIconImage || Image == this.Image || Image == PressImage || Image == OverImage);
		}
		/// <summary>
		/// Allow the user to flip the item with the transform tools
		/// </summary>
		public bool AllowFlip
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// true if the item can be skewed by the transform tools
		/// </summary>
		public bool AllowSkew
		{
			get
			{
				return true;
			}
		}
		#endregion


		#region ILibraryItem Members

		/// <summary>
		/// Return or set if the button is a toggle button
		/// </summary>
		public bool Toggle
		{
			get
			{
				return MyToggle;
			}
			set
			{
				MyToggle = value;
			}
		}

		/// <summary>
		/// Return the Folder name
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
		}

		/// <summary>
		/// Return default size
		/// </summary>
		public Size DefaultSize
		{
			get
			{
				return new Size(100, 100);
			}
		}
		/// <summary>
		/// Return the literal LibraryType
		/// </summary>
		public LibraryItemTypes Type
		{
			get
			{
				if (MyToggle)
				{
					return LibraryItemTypes.ToggleButton;
				}
				return LibraryItemTypes.Button;
			}
		}

		/// <summary>
		/// Required way to duplicate the item
		/// </summary>
		/// <returns></returns>
		public ILibraryItem Duplicate()
		{
			return new Button(this);
		}
		/// <summary>
		/// This is called when someone renames an image in the library, so you can update the image.
		/// Every image used by the button have to be fetched to be updated.
		/// </summary>
		/// <param name="OldName"></param>
		/// <param name="NewName"></param>
		public void Rename(string OldName, string NewName)
		{
			// The checks are independent, not else-if, because one library image can fill several
			// slots and every slot that uses it has to follow the rename.
			if (MyImage == OldName)
			{
				MyImage = NewName;
			}
			if (MyOverImage == OldName)
			{
				MyOverImage = NewName;
			}
			if (MyPressImage == OldName)
			{
				MyPressImage = NewName;
			}
			if (MyIconImage == OldName)
			{
				MyIconImage = NewName;
			}
			if (MyPressIconImage == OldName)
			{
				MyPressIconImage = NewName;
			}
		}
		#endregion

		#region Button Properties

		/// <summary>
		/// Return or set what script that should run when the mouse is clicked in the button
		/// </summary>
		[Editable(Help = "~OnClickHelp")]
		public Script OnClick
		{
			get
			{
				return MyOnClick;
			}
			set
			{
				MyOnClick = value;
				// Every setter reports the change by property name to GlobalChange. Most setters
				// skip the report when the value is unchanged, but the script and text setters
				// always report.
				GlobalChange.ChangeValue(this, "OnClick");
			}
		}
		/// <summary>
		/// Return or set what script that should run when the mouse is moved over the button
		/// </summary>
		[Editable(Requires = new string[] { "UseMouseOver" }, Help = "~OnOverHelp")]
		public Script OnOver
		{
			get
			{
				return MyOnOver;
			}
			set
			{
				MyOnOver = value;
				GlobalChange.ChangeValue(this, "OnOver");
			}
		}
		/// <summary>
		/// Return or set what script that should run when the mouse is moved out of the button
		/// </summary>
		[Editable(Requires = new string[] { "UseMouseOver" }, Help = "~UseMouseOverHelp")]
		public Script OnOut
		{
			get
			{
				return MyOnOut;
			}
			set
			{
				MyOnOut = value;
				GlobalChange.ChangeValue(this, "OnOut");
			}
		}

		/// <summary>
		/// Return or set the text for the off position.
		/// Affected by the language
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, MultiLine = true)]
		public string Content
		{
			get
			{
				return MyText;
			}
			set
			{
				MyText = value;
				// Content reports under the name "Value", the same as the Value property, since
				// both store the off text.
				GlobalChange.ChangeValue(this, "Value");
			}
		}

		/// <summary>
		/// Return or set if the button should be activated when the mouse button is released
		/// </summary>
		[Editable(Help = "~UseReleaseHelp")]
		public bool UseRelease
		{
			get
			{
				return MyUseRelease;
			}
			set
			{
				if (MyUseRelease != value)
				{
					MyUseRelease = value;
					GlobalChange.ChangeValue(this, "UseRelease");
				}
			}
		}
		/// <summary>
		/// Return or set what script that should run when the mouse is released on the button
		/// This also have to be explicit
		/// </summary>
		[Editable(Help = "~OnReleaseHelp", Requires = new string[] { "UseRelease" })]
		public Script OnRelease
		{
			get
			{
				return MyOnRelease;
			}
			set
			{
				MyOnRelease = value;
				GlobalChange.ChangeValue(this, "OnRelease");
			}
		}


		/// <summary>
		/// Return or set the text for the on position
		/// Affected by the language
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Requires = new string[] { "Toggle" }, MultiLine = true)]
		public string PressContent
		{
			get
			{
				// In HTML fill the press text is never used, so the off text is returned in its
				// place.
				if (MyFillType == ButtonFillTypes.HTML)
				{
					return MyText;
				}
				return MyPressText;
			}
			set
			{
				MyPressText = value;
				GlobalChange.ChangeValue(this, "PressValue");
			}
		}
		/// <summary>
		/// Return or set  how the button should be filled
		/// </summary>
		[Editable(Help = "~FillTypeHelp")]
		public ButtonFillTypes FillType
		{
			get
			{
				return MyFillType;
			}
			set
			{
				if (MyFillType != value)
				{
					MyFillType = value;
					GlobalChange.ChangeValue(this, "FillType");
				}
			}
		}
		/// <summary>
		/// Return or set the angle for a gradient fill
		/// </summary>
		[Editable(Min = 0, Max = 360, IsPercent = false, Requires = new string[] { "HasGradientAngle" }, Help = "~GradientAngleHelp")]
		public Percent GradientAngle
		{
			get
			{
				return MyGradientAngle;
			}
			set
			{
				if (MyGradientAngle != value)
				{
					MyGradientAngle = value;
					GlobalChange.ChangeValue(this, "GradientAngle");
				}
			}
		}
		/// <summary>
		/// Return or set where in the x axis the first color of the radial gradient radiates from (0 is middle)
		/// </summary>
		[Editable(Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterXHelp")]
		public Easing GradientCenterX
		{
			get
			{
				return MyGradientCenterX;
			}
			set
			{
				if (MyGradientCenterX != value)
				{
					MyGradientCenterX = value;
					GlobalChange.ChangeValue(this, "GradientCenterX");
				}
			}
		}
		/// <summary>
		/// Return or set where in the y axis the first color of the radial gradient radiates from (0 is middle)
		/// </summary>
		[Editable(Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterYHelp")]
		public Easing GradientCenterY
		{
			get
			{
				return MyGradientCenterY;
			}
			set
			{
				if (MyGradientCenterY != value)
				{
					MyGradientCenterY = value;
					GlobalChange.ChangeValue(this, "GradientCenterY");
				}
			}
		}
		/// <summary>
		/// Return true if the fill type contains a bevel
		/// </summary>
		public bool HasBevel
		{
			get
			{
				return (FillType == ButtonFillTypes.Bevel || FillType == ButtonFillTypes.TextureBevel);
			}
		}
		/// <summary>
		/// Return or set the percent of the width/height that should be a bevel
		/// </summary>
		[Editable(Min = 0, Max = 50, Requires = new string[] { "HasBevel" }, Help = "~BevelWidthHelp")]
		public Percent BevelWidth
		{
			get
			{
				return MyBevelWidth;
			}
			set
			{
				if (MyBevelWidth != value)
				{
					MyBevelWidth = value;
					GlobalChange.ChangeValue(this, "BevelWidth");
				}
			}
		}
		/// <summary>
		/// Return or set the shape of the button
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~ShapeHelp")]
		public ButtonShapes Shape
		{
			get
			{
				return MyShape;
			}
			set
			{
				if (MyShape != value)
				{
					MyShape = value;
					GlobalChange.ChangeValue(this, "Shape");
				}
			}

		}
		/// <summary>
		/// Return or set, in percent, how round the top left corner should be
		/// </summary>
		[Editable(Min = 0, Max = 50, RequiresValue = new string[] { "Shape", "RoundBox" }, Help = "~TopLeftCornerHelp")]
		public Percent TopLeftCorner
		{
			get
			{
				return MyTopLeftCorner;
			}
			set
			{
				if (MyTopLeftCorner != value)
				{
					MyTopLeftCorner = value;
					GlobalChange.ChangeValue(this, "TopLeftCorner");
				}
			}
		}
		/// <summary>
		/// Return or set, in percent, how round the top right corner should be
		/// </summary>
		[Editable(Min = 0, Max = 50, RequiresValue = new string[] { "Shape", "RoundBox" }, Help = "~TopRightCornerHelp")]
		public Percent TopRightCorner
		{
			get
			{
				return MyTopRightCorner;
			}
			set
			{
				if (MyTopRightCorner != value)
				{
					MyTopRightCorner = value;
					GlobalChange.ChangeValue(this, "TopRightCorner");
				}
			}
		}
		/// <summary>
		/// Return or set, in percent, how round the bottom left corner should be
		/// </summary>
		[Editable(Min = 0, Max = 50, RequiresValue = new string[] { "Shape", "RoundBox" }, Help = "~BottomleftCornerHelp")]
		public Percent BottomLeftCorner
		{
			get
			{
				return MyBottomLeftCorner;
			}
			set
			{
				if (MyBottomLeftCorner != value)
				{
					MyBottomLeftCorner = value;
					GlobalChange.ChangeValue(this, "BottomLeftCorner");
				}
			}
		}
		/// <summary>
		/// Return or set, in percent, how round the bottom right corner should be
		/// </summary>
		[Editable(Min = 0, Max = 50, RequiresValue = new string[] { "Shape", "RoundBox" }, Help = "~BottomRightCornerHelp")]
		public Percent BottomRightCorner
		{
			get
			{
				return MyBottomRightCorner;
			}
			set
			{
				if (MyBottomRightCorner != value)
				{
					MyBottomRightCorner = value;
					GlobalChange.ChangeValue(this, "BottomRightCorner");
				}
			}
		}
		/// <summary>
		/// Return true if the button shape has number of points
		/// </summary>
		public bool HasPoints
		{
			get
			{
				return Shape == ButtonShapes.Star || Shape == ButtonShapes.RegularShape;
			}
		}
		/// <summary>
		/// Return or set the number of points
		/// </summary>
		[Editable(Min = 3, Max = 40, Requires = new string[] { "HasPoints" }, Help = "~PointsHelp")]
		public int Points
		{
			get
			{
				return MyPoints;
			}
			set
			{
				if (MyPoints != value)
				{
					MyPoints = value;
					GlobalChange.ChangeValue(this, "Points");
				}
			}
		}
		/// <summary>
		/// Return or set the percent of the inner radius of the star compared to the width
		/// </summary>
		[Editable(Min = 10, Max = 100, RequiresValue = new string[] { "Shape", "Star" }, Help = "~SmallRadiusHelp")]
		public Percent SmallRadius
		{
			get
			{
				return MySmallRadius;
			}
			set
			{
				if (MySmallRadius != value)
				{
					MySmallRadius = value;
					GlobalChange.ChangeValue(this, "SmallRadius");
				}
			}

		}
		/// <summary>
		/// Return or set the percent of the outer radius of the star compared to the width
		/// </summary>
		[Editable(Min = 10, Max = 100, RequiresValue = new string[] { "Shape", "Star" }, Help = "~LargeRadiusHelp")]
		public Percent LargeRadius
		{
			get
			{
				return MyLargeRadius;
			}
			set
			{
				if (MyLargeRadius != value)
				{
					MyLargeRadius = value;
					GlobalChange.ChangeValue(this, "LargeRadius");
				}
			}
		}

		/// <summary>
		/// Return or set how flat the bottom of a diamond should be.
		/// </summary>
		[Editable(Min = -50, Max = 50, RequiresValue = new string[] { "Shape", "Diamond" }, Help = "~SizeHelp")]
		public Easing Size
		{
			get
			{
				return MySize;
			}
			set
			{
				if (MySize != value)
				{
					MySize = value;
					GlobalChange.ChangeValue(this, "Size");
				}
			}
		}
		/// <summary>
		/// Return or set if the button should be aware of the mouse movement
		/// </summary>
		[Editable(Help = "~UseMouseOverHelp")]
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

		/// <summary>
		/// Return the start color
		/// </summary>
		[Editable(Requires = new string[] { "NotImageOrNone" }, Help = "~ColorHelp")]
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
		/// <summary>
		/// Return the end color of the gradient
		/// </summary>
		[Editable(Requires = new string[] { "IsGradient" }, Help = "~GradientColorHelp")]
		public Color GradientColor
		{
			get
			{
				return MyGradientColor;
			}
			set
			{
				if (MyGradientColor != value)
				{
					MyGradientColor = value;
					GlobalChange.ChangeValue(this, "GradientColor");
				}
			}
		}

		/// <summary>
		/// Return true if the fill type uses images
		/// </summary>
		public bool HasImages
		{
			get
			{
				return (MyFillType == ButtonFillTypes.Image || MyFillType == ButtonFillTypes.Texture || MyFillType == ButtonFillTypes.TextureGlass || MyFillType == ButtonFillTypes.TextureBevel || MyFillType == ButtonFillTypes.TextureSmooth);
			}
		}
		/// <summary>
		/// Return or set the image to use in off position
		/// This should be the name of the image from the library
		/// </summary>
		[Editable(Requires = new string[] { "HasImages" }, Choice = new string[] { "#LibraryImage" }, Help = "~ImageHelp")]
		public string Image
		{
			get
			{
				return MyImage;
			}
			set
			{
				if (MyImage != value)
				{
					MyImage = value;
					GlobalChange.ChangeValue(this, "Image");
				}
			}
		}
		/// <summary>
		/// Return PressColor
		/// </summary>
		[Editable(Requires = new string[] { "NotImageOrNone" }, Help = "~PressColorHelp")]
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
		/// Return true if figure fill contains a gradient
		/// </summary>
		public bool IsGradient
		{
			get
			{
				// add new ones here for default behavior
				return (FillType == ButtonFillTypes.RadialGradient || FillType == ButtonFillTypes.Gradient || FillType == ButtonFillTypes.Bevel);

			}
		}
		/// <summary>
		/// Return true if the fill type uses a gradient angle
		/// </summary>
		public bool HasGradientAngle
		{
			get
			{
				// add new ones here for default behavior
				return (FillType == ButtonFillTypes.Gradient || FillType == ButtonFillTypes.Bevel || FillType == ButtonFillTypes.TextureBevel || FillType == ButtonFillTypes.Smooth || FillType == ButtonFillTypes.TextureSmooth);

			}
		}
		/// <summary>
		/// Return or set the end color of the gradient when the button is pressed
		/// </summary>
		[Editable(Requires = new string[] { "IsGradient" }, Help = "~PressGradientColorHelp")]
		public Color PressGradientColor
		{
			get
			{
				return MyPressGradientColor;
			}
			set
			{
				if (MyPressGradientColor != value)
				{
					MyPressGradientColor = value;
					GlobalChange.ChangeValue(this, "PressGradientColor");
				}
			}
		}
		/// <summary>
		/// Return or set the image to use in press position
		/// This should be the name of the image from the library
		/// </summary>
		[Editable(Requires = new string[] { "HasImages" }, Choice = new string[] { "#LibraryImage" }, Help = "~PressImageHelp")]
		public string PressImage
		{
			get
			{
				return MyPressImage;
			}
			set
			{
				if (MyPressImage != value)
				{
					MyPressImage = value;
					GlobalChange.ChangeValue(this, "PressImage");
				}
			}
		}
		/// <summary>
		/// Return true if the button contains a fill different from an Image or None Filltype
		/// </summary>
		public bool NotImageOrNone
		{
			get
			{
				// add new ones here for default behavior
				return (FillType != ButtonFillTypes.Image && FillType != ButtonFillTypes.None && FillType != ButtonFillTypes.Texture && FillType != ButtonFillTypes.TextureGlass && FillType != ButtonFillTypes.TextureBevel && FillType != ButtonFillTypes.TextureSmooth);
			}
		}
		/// <summary>
		/// Return or set the color used when the mouse is over the button
		/// </summary>
		[Editable(Requires = new string[] { "NotImageOrNone", "UseMouseOver" }, Help = "~OverColorHelp")]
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
		/// <summary>
		/// Return or set the color used as end color when the mouse is over the button
		/// </summary>
		[Editable(Requires = new string[] { "UseMouseOver", "IsGradient" }, Help = "~OverGradientColorHelp")]
		public Color OverGradientColor
		{
			get
			{
				return MyOverGradientColor;
			}
			set
			{
				if (MyOverGradientColor != value)
				{
					MyOverGradientColor = value;
					GlobalChange.ChangeValue(this, "OverGradientColor");
				}
			}
		}
		/// <summary>
		/// Return or set the image when the mouse hover over the button
		/// This should be the name of the image from the library
		/// </summary>
		[Editable(Requires = new string[] { "HasImages", "UseMouseOver" }, Choice = new string[] { "#LibraryImage" }, Help = "~OverImageHelp")]
		public string OverImage
		{
			get
			{
				return MyOverImage;
			}
			set
			{
				if (MyOverImage != value)
				{
					MyOverImage = value;
					GlobalChange.ChangeValue(this, "OverImage");
				}
			}
		}
		/// <summary>
		/// Return or set the way to draw the border line around the button
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, Help = "~BorderTypeHelp")]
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
		/// Return or set the color used to draw the border line
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "BorderType", "!None" }, Help = "~BorderColorHelp")]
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
		/// <summary>
		/// Return or set the color used to draw the border line when the button is pressed
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "BorderType", "!None" }, Help = "~BorderPressColorHelp")]
		public Color BorderPressColor
		{
			get
			{
				return MyBorderPressColor;
			}
			set
			{
				if (MyBorderPressColor != value)
				{
					MyBorderPressColor = value;
					GlobalChange.ChangeValue(this, "BorderPressColor");
				}
			}

		}
		/// <summary>
		/// Return or set the color used to draw the border line when the mouse is over the button
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "BorderType", "!None" }, Requires = new string[] { "UseMouseOver" }, Help = "~BorderOverColorHelp")]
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
		/// <summary>
		/// Return or set the width in pixels of the border line
		/// </summary>
		[Editable(Min = 0, Max = 100, RequiresValue = new string[] { "FillType", "!Image", "BorderType", "!None" }, Help = "~BorderWidthHelp")]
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
		/// Return or set if the button should have shadows
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~ShadowsHelp")]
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
		/// Return or set the effect type of the text
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~TextEffectHelp")]
		public TextEffects TextEffect
		{
			get
			{
				return MyTextEffect;
			}
			set
			{
				if (MyTextEffect != value)
				{
					MyTextEffect = value;
					GlobalChange.ChangeValue(this, "TextEffect");
				}
			}
		}
		/// <summary>
		/// Return true if the button contains a shadow effect
		/// </summary>
		public bool HasShadow
		{
			get
			{
				// A shadow counts when button shadows are on or any text effect is set, so the
				// shadow offsets are also offered for text effects alone.
				return Shadows || !(TextEffect == TextEffects.None);
			}
		}

		/// <summary>
		/// Return or set the width of the shadow
		/// </summary>
		[Editable(Min = -25, Max = 25, Requires = new string[] { "HasShadow" }, RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~ShadowWidthHelp")]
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
		/// <summary>
		/// Return or set the height of the shadow
		/// </summary>
		[Editable(Min = -25, Max = 25, Requires = new string[] { "HasShadow" }, RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~ShadowHeightHelp")]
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
		/// Return or set if the button should move to its indented position when being pressed
		/// This only applies if the button has shadows
		/// </summary>
		[Editable(Requires = new string[] { "Shadows" }, RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~IndentOnPressHelp")]
		public bool IndentOnPress
		{
			get
			{
				return MyIndentOnPress;
			}
			set
			{
				if (MyIndentOnPress != value)
				{
					MyIndentOnPress = value;
					GlobalChange.ChangeValue(this, "IndentOnPress");
				}
			}
		}
		/// <summary>
		/// Return or set the color of the text
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, Help = "~FontColorHelp")]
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
		/// <summary>
		/// Return or set the color of the text when it is pressed
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, Help = "~FontPressColorHelp")]
		public Color FontPressColor
		{
			get
			{
				return MyFontPressColor;
			}
			set
			{
				if (MyFontPressColor != value)
				{
					MyFontPressColor = value;
					GlobalChange.ChangeValue(this, "FontPressColor");
				}
			}
		}
		/// <summary>
		/// Return or set the color of the text when the mouse is over the button
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, Requires = new string[] { "UseMouseOver" }, Help = "~FontOverColorHelp")]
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
		/// <summary>
		/// Return or set the font to use
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image" }, Help = "~WebFontHelp")]
		public WebFont Font
		{
			get
			{
				return MyFont;
			}
			set
			{
				if (MyFont != value)
				{
					MyFont = value;
					GlobalChange.ChangeValue(this, "Font");
				}
			}
		}

		/// <summary>
		/// Return or set the text for the off position
		/// </summary>
		public object Value
		{
			get
			{
				return MyText;
			}
			set
			{
				// The cast throws if anything other than a string or null is assigned.
				MyText = (string)value;
				GlobalChange.ChangeValue(this, "Value");
			}
		}

		/// <summary>
		/// Return or set which type of icon the button should show.
		/// Icon refers to an image or an instance of video in the button
		/// </summary>
		[Editable(RequiresValue = new string[] { "FillType", "!Image", "FillType", "!HTML" }, Help = "~IconTypeHelp")]
		public IconTypes IconType
		{
			get
			{
				// HTML fill never shows an icon, whatever icon type is stored.
				if (MyFillType == ButtonFillTypes.HTML)
				{
					return IconTypes.None;
				}
				return MyIconType;
			}
			set
			{
				if (MyIconType != value)
				{
					MyIconType = value;
					GlobalChange.ChangeValue(this, "IconType");
				}
			}
		}
		/// <summary>
		/// Return or set the image to use as an icon in the off position
		/// </summary>
		[Editable(RequiresValue = new string[] { "IconType", "Image", "FillType", "!Image", "FillType", "!HTML" }, Choice = new string[] { "#LibraryImage" }, Help = "~IconImageHelp")]
		public string IconImage
		{
			get
			{
				return MyIconImage;
			}
			set
			{
				if (MyIconImage != value)
				{
					MyIconImage = value;
					GlobalChange.ChangeValue(this, "IconImage");
				}
			}
		}
		/// <summary>
		/// Return or set the image to use as an icon in the on position
		/// </summary>
		[Editable(Requires = new string[] { "Toggle" }, RequiresValue = new string[] { "IconType", "Image", "FillType", "!Image", "FillType", "!HTML" }, Choice = new string[] { "#LibraryImage" }, Help = "~PressIconImageHelp")]
		public string PressIconImage
		{
			get
			{
				return MyPressIconImage;
			}
			set
			{
				if (MyPressIconImage != value)
				{
					MyPressIconImage = value;
					GlobalChange.ChangeValue(this, "PressIconImage");
				}
			}
		}
		/// <summary>
		/// Return or set the symbol to use as an icon in the off position
		/// </summary>
		[Editable(RequiresValue = new string[] { "IconType", "Symbol", "FillType", "!Image", "FillType", "!HTML" }, Help = "~IconSymbolHelp")]
		public Symbols IconSymbol
		{
			get
			{
				return MyIconSymbol;
			}
			set
			{
				if (MyIconSymbol != value)
				{
					MyIconSymbol = value;
					GlobalChange.ChangeValue(this, "IconSymbol");
				}
			}
		}
		/// <summary>
		/// Return or set the Symbol to use as an icon in the on position
		/// </summary>
		[Editable(Requires = new string[] { "Toggle" }, RequiresValue = new string[] { "IconType", "Symbol", "FillType", "!Image", "FillType", "!HTML" }, Help = "~PressIconSymbolHelp")]
		public Symbols PressIconSymbol
		{
			get
			{
				return MyPressIconSymbol;
			}
			set
			{
				if (MyPressIconSymbol != value)
				{
					MyPressIconSymbol = value;
					GlobalChange.ChangeValue(this, "PressIconSymbol");
				}
			}
		}
		/// <summary>
		/// Return or set how to align the icon
		/// </summary>
		[Editable(RequiresValue = new string[] { "IconType", "!None", "FillType", "!Image", "FillType", "!HTML" }, Help = "~IconAlignHelp")]
		public IconAligns IconAlign
		{
			get
			{
				return MyIconAlign;
			}
			set
			{
				if (MyIconAlign != value)
				{
					MyIconAlign = value;
					GlobalChange.ChangeValue(this, "IconAlign");
				}
			}
		}
		/// <summary>
		/// Return or set the size of the icon
		/// 0 - zero pixels, 100 - size of the button
		/// </summary>
		[Editable(Min = 0, Max = 100, RequiresValue = new string[] { "IconType", "!None", "FillType", "!Image", "FillType", "!HTML" }, Help = "~IconSizeHelp")]
		public Percent IconSize
		{
			get
			{
				return MyIconSize;
			}
			set
			{
				if (MyIconSize != value)
				{
					MyIconSize = value;
					GlobalChange.ChangeValue(this, "IconSize");
				}
			}
		}

		/// <summary>
		/// Return or set what text that should show as tooltip for the button
		/// </summary>
		[Editable(Help="~TooltipHelp")]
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
		/// Required method to get rid of the item
		/// Unmanaged resources should be disposed off in this method
		/// </summary>
		public void Dispose()
		{

		}
		#endregion

		#region Misc
		/// <summary>
		/// Return true if a button matches all off position settings
		/// </summary>
		/// <param name="NewButton"></param>
		/// <returns></returns>
		public bool MatchesStyle(Button NewButton)
		{
			// The shared checks run first. After them only the settings for the off state are
			// compared.
			if (!MatchesConsistentStyle(NewButton))
			{
				return false;
			}
			// With pure Image fill, the image alone decides the match; font, colour and border are
			// not compared.
			if (NewButton.FillType == ButtonFillTypes.Image)
			{
				return (NewButton.Image == Image);
			}
			if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
			{
				if (NewButton.Image != Image)
				{
					return false;
				}
			}
			if (!NewButton.Font.Matches(Font) || (NewButton.FontColor != FontColor))
			{
				return false;
			}
			// A None fill draws no colour, so the colour is ignored for it.
			if (NewButton.Color != Color && NewButton.FillType != ButtonFillTypes.None)
			{
				return false;
			}
			// The border colour and width matter only when a border is drawn.
			if (NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None && (NewButton.BorderColor != BorderColor || NewButton.BorderWidth != BorderWidth)))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Return true if the button matches all settings which HAS to be equal
		/// </summary>
		/// <param name="NewButton"></param>
		/// <returns></returns>
		bool MatchesConsistentStyle(Button NewButton)
		{
			if (NewButton.FillType != FillType)
			{
				return false;
			}
			// HTML fill skips shape, effect, shadow and icon comparisons, so only the fill type
			// has to agree.
			if (NewButton.FillType != ButtonFillTypes.HTML)
			{
				if (NewButton.Shape != Shape || NewButton.TextEffect != TextEffect)
				{
					return false;
				}
				// The shadow offsets are compared only when shadows are on.
				if ((NewButton.Shadows != Shadows) || (NewButton.Shadows && (NewButton.ShadowWidth != ShadowWidth || NewButton.ShadowHeight != ShadowHeight)))
				{
					return false;
				}
				// The icon details are compared only when an icon is shown.
				if (NewButton.IconType != IconType || (NewButton.IconType != IconTypes.None && (NewButton.IconSymbol != IconSymbol || NewButton.PressIconSymbol != PressIconSymbol || NewButton.IconSize != IconSize || NewButton.IconImage != IconImage || NewButton.PressIconImage != PressIconImage || NewButton.IconAlign != IconAlign)))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Return true if a button matches all over position settings
		/// </summary>
		/// <param name="NewButton"></param>
		/// <returns></returns>
		public bool MatchesOverStyle(Button NewButton)
		{
			if (!MatchesConsistentStyle(NewButton))
			{
				return false;
			}
			if (NewButton.FillType == ButtonFillTypes.Image)
			{
				return (NewButton.OverImage == (OverImage));
			}
			if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
			{
				if (NewButton.OverImage != (OverImage))
				{
					return false;
				}
			}
			if (!NewButton.Font.Matches(Font) || (NewButton.FontOverColor != FontOverColor))
			{
				return false;
			}
			if (NewButton.OverColor != OverColor && NewButton.FillType != ButtonFillTypes.None)
			{
				return false;
			}
			if (NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None && (NewButton.BorderOverColor != BorderOverColor || NewButton.BorderWidth != BorderWidth)))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Return true if a button matches all press position settings
		/// </summary>
		/// <param name="NewButton"></param>
		/// <returns></returns>
		public bool MatchesPressStyle(Button NewButton)
		{
			if (!MatchesConsistentStyle(NewButton))
			{
				return false;
			}
			if (NewButton.FillType == ButtonFillTypes.Image)
			{
				return (NewButton.PressImage == (PressImage));
			}
			if (NewButton.FillType == ButtonFillTypes.Texture || NewButton.FillType == ButtonFillTypes.TextureGlass || NewButton.FillType == ButtonFillTypes.TextureBevel || NewButton.FillType == ButtonFillTypes.TextureSmooth)
			{
				if (NewButton.PressImage != (PressImage))
				{
					return false;
				}
			}
			if (!NewButton.Font.Matches(Font) || (NewButton.FontPressColor != FontPressColor))
			{
				return false;
			}
			if (NewButton.PressColor != PressColor && NewButton.FillType != ButtonFillTypes.None)
			{
				return false;
			}
			if (NewButton.BorderType != BorderType || (NewButton.BorderType != BorderTypes.None && (NewButton.BorderPressColor != BorderPressColor || NewButton.BorderWidth != BorderWidth)))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Return the icon shown for the button in the editor
		/// </summary>
		/// <returns></returns>
		public RenderImage GetEditorImage()
		{
			if (MyToggle)
			{
				return ImageManager.Get("ToggleButton");
			}
			return ImageManager.Get("Button");
		}
		/// <summary>
		/// return the editor name of this item
		/// </summary>
		/// <returns></returns>
		public LangText GetEditorName()
		{
			if (MyToggle)
			{
				return new LangText("~ToggleButton");
			}
			return new LangText("~Button");
		}
		
		/// <summary>
		/// Return an xml representation of the button
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public string ToXml(string Name)
		{
			StringBuilder B = new StringBuilder();
			if (MyToggle)
			{
				B.Append("\t\t<ToggleButton name=\"" + Tools.AttEncode(Name) + "\"");
			}
			else
			{
				B.Append("\t\t<Button name=\"" + Tools.AttEncode(Name) + "\"");
			}
			// Optional attributes are written only when they differ from the defaults the XmlNode
			// constructor starts from, which keeps the saved XML short.
			if (!string.IsNullOrEmpty(MyFolder))
			{
				B.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			}
			if (!string.IsNullOrEmpty(MyOnClick))
			{
				B.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\"");
			}
			if (!string.IsNullOrEmpty(MyOnRelease))
			{
				B.Append(" onrelease=\"" + Tools.AttEncode(MyOnRelease) + "\"");
			}
			if (!string.IsNullOrEmpty(MyOnOver))
			{
				B.Append(" onover=\"" + Tools.AttEncode(MyOnOver) + "\"");
			}
			if (!string.IsNullOrEmpty(MyOnOut))
			{
				B.Append(" onout=\"" + Tools.AttEncode(MyOnOut) + "\"");
			}
			// These default colours must stay in step with the field initialisers and the ToColor
			// fallbacks in the loader.
			if (MyColor != IconColors.Red)
			{
				B.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
			}
			if (MyGradientColor != IconColors.DarkRed)
			{
				B.Append(" gradientcolor=\"" + Tools.FromColor(MyGradientColor) + "\"");
			}
			if (!string.IsNullOrEmpty(Image))
			{
				B.Append(" image=\"" + Tools.AttEncode(MyImage) + "\"");
			}
			if (MyBorderColor != IconColors.DarkRed)
			{
				B.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
			}
			if (MyPressColor != IconColors.Green)
			{
				B.Append(" presscolor=\"" + Tools.FromColor(MyPressColor) + "\"");
			}
			if (MyPressGradientColor != IconColors.DarkGreen)
			{
				B.Append(" pressgradientcolor=\"" + Tools.FromColor(MyPressGradientColor) + "\"");
			}
			if (!string.IsNullOrEmpty(PressImage))
			{
				B.Append(" pressimage=\"" + Tools.AttEncode(MyPressImage) + "\"");
			}
			if (MyBorderPressColor != IconColors.DarkGreen)
			{
				B.Append(" borderpresscolor=\"" + Tools.FromColor(MyBorderPressColor) + "\"");
			}
			if (MyOverColor != IconColors.Red)
			{
				B.Append(" overcolor=\"" + Tools.FromColor(MyOverColor) + "\"");
			}
			if (MyOverGradientColor != IconColors.DarkRed)
			{
				B.Append(" overgradientcolor=\"" + Tools.FromColor(MyOverGradientColor) + "\"");
			}
			if (!string.IsNullOrEmpty(OverImage))
			{
				B.Append(" overimage=\"" + Tools.AttEncode(MyOverImage) + "\"");
			}
			if (MyBorderOverColor != IconColors.DarkRed)
			{
				B.Append(" borderovercolor=\"" + Tools.FromColor(MyBorderOverColor) + "\"");
			}
			if (MyFillType != ButtonFillTypes.Solid)
			{
				B.Append(" filltype=\"" + MyFillType.ToString() + "\"");
			}
			if (MyShape != ButtonShapes.Box)
			{
				B.Append(" shape=\"" + MyShape.ToString() + "\"");
			}
			if (MyBorderType != BorderTypes.None)
			{
				B.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
			}
			if (MyBorderWidth != 1)
			{
				B.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
			}
			if (MyTextEffect != TextEffects.None)
			{
				B.Append(" texteffect=\"" + MyTextEffect.ToString() + "\"");
			}
			if (MyIconType != IconTypes.None)
			{
				B.Append(" icontype=\"" + MyIconType.ToString() + "\"");
			}
			if (MyIconAlign != IconAligns.Left)
			{
				B.Append(" iconalign=\"" + MyIconAlign.ToString() + "\"");
			}
			if (MyToggle || MyIconSymbol != Symbols.RightCaret)
			{
				B.Append(" iconsymbol=\"" + MyIconSymbol.ToString() + "\"");
			}
			if (MyPressIconSymbol != Symbols.DownCaret)
			{
				B.Append(" pressiconsymbol=\"" + MyPressIconSymbol.ToString() + "\"");
			}
			if (!string.IsNullOrEmpty(IconImage))
			{
				B.Append(" iconimage=\"" + Tools.AttEncode(MyIconImage) + "\"");
			}
			if (!string.IsNullOrEmpty(PressIconImage))
			{
				B.Append(" pressiconimage=\"" + Tools.AttEncode(MyPressIconImage) + "\"");
			}
			if (MyIconSize != 0)
			{
				B.Append(" iconsize=\"" + MyIconSize.ToString() + "\"");
			}
			if (MyGradientAngle != 0)
			{
				B.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");
			}
			if (MyGradientCenterX != 0)
			{
				B.Append(" gradientcenterx=\"" + Tools.ToDoubleOrInt(MyGradientCenterX.Value) + "\"");
			}
			if (MyGradientCenterY != 0)
			{
				B.Append(" gradientcentery=\"" + Tools.ToDoubleOrInt(MyGradientCenterY.Value) + "\"");
			}
			if (MyBevelWidth != 0)
			{
				B.Append(" bevelwidth=\"" + MyBevelWidth.ToString() + "\"");
			}
			if (MyFontColor != RenderColors.White)
			{
				B.Append(" fontcolor=\"" + Tools.FromColor(MyFontColor) + "\"");
			}
			if (MyFontPressColor != RenderColors.White)
			{
				B.Append(" fontpresscolor=\"" + Tools.FromColor(MyFontPressColor) + "\"");
			}
			if (MyFontOverColor != RenderColors.White)
			{
				B.Append(" fontovercolor=\"" + Tools.FromColor(MyFontOverColor) + "\"");
			}
			// The font writes its own attributes, and they go into the same element tag.
			B.Append(Font.ToXml());
			if (MyUseMouseOver)
			{
				B.Append(" usemouseover=\"" + UseMouseOver.ToString() + "\"");
			}
			// This is always written because the default depends on whether the button is a
			// toggle. Omitting it could reload a different value if the toggle state changed.
			B.Append(" userelease=\"" + UseRelease.ToString() + "\"");
			if (MyShadows)
			{
				B.Append(" shadows=\"" + Shadows.ToString() + "\"");
			}
			if (!MyIndentOnPress)
			{
				B.Append(" indentonpress=\"" + IndentOnPress.ToString() + "\"");
			}
			if (ShadowWidth != 4)
			{
				B.Append(" shadowwidth=\"" + ShadowWidth + "\"");
			}
			if (ShadowHeight != 4)
			{
				B.Append(" shadowheight=\"" + ShadowHeight + "\"");
			}
			// The corner radii are saved only for RoundBox. For other shapes they fall back to 10
			// on reload.
			if (Shape == ButtonShapes.RoundBox)
			{
				if (MyTopLeftCorner != 10)
				{
					B.Append(" topleftcorner=\"" + MyTopLeftCorner.ToString() + "\"");
				}
				if (MyTopRightCorner != 10)
				{
					B.Append(" toprightcorner=\"" + MyTopRightCorner.ToString() + "\"");
				}
				if (MyBottomLeftCorner != 10)
				{
					B.Append(" bottomleftcorner=\"" + MyBottomLeftCorner.ToString() + "\"");
				}
				if (MyBottomRightCorner != 10)
				{
					B.Append(" bottomrightcorner=\"" + MyBottomRightCorner.ToString() + "\"");
				}
			}
			// The star always writes its points and both radii, even when they are at their
			// defaults.
			if (Shape == ButtonShapes.Star)
			{
				B.Append(" points=\"" + Points + "\"");
				B.Append(" smallradius=\"" + SmallRadius + "\"");
				B.Append(" largeradius=\"" + LargeRadius + "\"");
			}
			if (Shape == ButtonShapes.RegularShape)
			{
				B.Append(" points=\"" + Points + "\"");
			}
			if (Shape == ButtonShapes.Diamond)
			{
				B.Append(" size=\"" + Size + "\"");
			}
			if (!string.IsNullOrEmpty(Tooltip))
			{
				B.Append(" tooltip=\"" + Tools.AttEncode(MyTooltip) + "\"");
			}
			// The tag is closed with the same layout the loader expects: Text and PressText
			// children for a toggle, and the plain inner text for a button.
			if (MyToggle)
			{
				B.Append(" ><Text>" + Tools.XmlEncode(MyText) + "</Text><PressText>" + Tools.XmlEncode(MyPressText) + "</PressText></ToggleButton>\r\n");
			}
			else
			{
				B.Append(" >" + Tools.XmlEncode(MyText) + "</Button>\r\n");
			}
			return B.ToString();
		}

		/// <summary>
		/// Return the outline path maxed to the box sent in
		/// </summary>
		/// <param name="NewBox"></param>
		/// <returns></returns>
		public RenderPath GetRenderPath(Rectangle NewBox)
		{
			RenderPath ret = new RenderPath();
			switch (Shape)
			{
				#region square
				case ButtonShapes.Box:
					// Only the top and bottom edges are added. Closing the figures connects them
					// into the rectangle outline.
					ret.AddLine(NewBox.Left, NewBox.Top, NewBox.Right, NewBox.Top);
					ret.AddLine(NewBox.Right, NewBox.Bottom, NewBox.Left, NewBox.Bottom);
					ret.CloseAllFigures();
					break;
				#endregion
				#region circle
				case ButtonShapes.Circle:
					ret.AddEllipse(NewBox);
					break;
				#endregion
				#region roundbox
				case ButtonShapes.RoundBox:
					// The four corner percentages are passed to the shared helper in the order top
					// left, top right, bottom left, bottom right.
					ret = Art.GetRoundRectanglePath(NewBox, TopLeftCorner, TopRightCorner, BottomLeftCorner, BottomRightCorner);
					break;
				#endregion
				#region star
				case ButtonShapes.Star:
				#region calculation
					int x1;
					int y1;
					int x2;
					int y2;
					// The star uses two ellipses. The outer one is rx by heig1, from LargeRadius.
					// The inner one is wide1 by ry, from SmallRadius. Both radii are percentages
					// of the full box, halved. For a 100 by 100 box with LargeRadius 100 and
					// SmallRadius 50: rx = 50, heig1 = 50, wide1 = 25 and ry = 25.
					int wide1 = Tools.RoundDouble(NewBox.Width * SmallRadius * 0.01 * 0.5);
					int heig1 = Tools.RoundDouble(NewBox.Height * LargeRadius * 0.01 * 0.5);
					int rx = Tools.RoundDouble(NewBox.Width * LargeRadius * 0.01 * 0.5);
					int ry = Tools.RoundDouble(NewBox.Height * SmallRadius * 0.01 * 0.5);
					// This is the angle between neighbouring outer tips. With 5 points it is 72
					// degrees, and each inner vertex sits halfway between two tips at 36 degrees.
					// MyPoints is used as a divisor here, so it has to be at least 1; the editor
					// limits it to 3 through 40.
					double angle = (2 * Math.PI) / MyPoints;
					double alpha = 0;
					int cx = NewBox.Left + (NewBox.Width / 2);
					int cy = NewBox.Top + (NewBox.Height / 2);
					for (int i = 0; i < MyPoints; ++i)
					{
						// Adding 1.5 pi (270 degrees) puts the first tip straight above the
						// centre, because screen y grows downward and sin(270) is -1. In the 100
						// box that first tip is at (cx, cy - 50).
						alpha = (i * angle) + (1.5 * Math.PI);
						x1 = cx + Tools.RoundDouble(rx * Math.Cos(alpha));
						y1 = cy + Tools.RoundDouble(heig1 * Math.Sin(alpha));

						// The inner vertex lies half a step past the current tip, on the smaller
						// ellipse, which gives the star its notch.
						x2 = cx + Tools.RoundDouble((wide1) * Math.Cos(alpha + (angle / 2)));
						y2 = cy + Tools.RoundDouble((ry) * Math.Sin(alpha + (angle / 2)));

						// The next outer tip is recomputed here instead of being carried over from
						// the previous pass, so each pass adds a complete tip-notch-tip pair of
						// lines.
						int x3 = cx + Tools.RoundDouble((rx * Math.Cos(alpha + (angle))));
						int y3 = cy + Tools.RoundDouble((heig1 * Math.Sin(alpha + (angle))));

						ret.AddLine(x1, y1, x2, y2);
						ret.AddLine(x2, y2, x3, y3);
					}
					// Closing the figure joins the last segment back to the first tip, so the
					// outline is a single closed shape for filling.
					ret.CloseAllFigures();
					break;
				#endregion
				#region diamond
				case ButtonShapes.Diamond:
					// h is the height of the widest row, measured down from the top. Size 0 gives
					// the middle: a 100 high box gives h = 50. Size 20 gives 70, and Size -50
					// gives 0. The cast truncates toward zero.
					int h = (int)(NewBox.Height * 0.01 * (50 + Size));
					// The four lines go top, right, bottom, left and back to the top. All four
					// corners share the row at Top + h.
					ret.AddLine(NewBox.Left + (NewBox.Width / 2), NewBox.Top, NewBox.Right, NewBox.Top + h);
					ret.AddLine(NewBox.Right, NewBox.Top + h, NewBox.Left + (NewBox.Width / 2), NewBox.Bottom);
					ret.AddLine(NewBox.Left + (NewBox.Width / 2), NewBox.Bottom, NewBox.Left, NewBox.Top + h);
					ret.AddLine(NewBox.Left, NewBox.Top + h, NewBox.Left + (NewBox.Width / 2), NewBox.Top);
					ret.CloseAllFigures();
					break;
				#endregion
			#endregion

				case ButtonShapes.RegularShape:
				#region calculation
					// The regular shape reuses the star's variables but draws only on the outer
					// ellipse, built from LargeRadius. The SmallRadius values are computed but the
					// edges never reach them.
					wide1 = Tools.RoundDouble(NewBox.Width * SmallRadius * 0.01 * 0.5);
					heig1 = Tools.RoundDouble(NewBox.Height * LargeRadius * 0.01 * 0.5);
					rx = Tools.RoundDouble(NewBox.Width * LargeRadius * 0.01 * 0.5);
					ry = Tools.RoundDouble(NewBox.Height * SmallRadius * 0.01 * 0.5);
					angle = (2 * Math.PI) / MyPoints;
					alpha = 0;
					cx = NewBox.Left + (NewBox.Width / 2);
					cy = NewBox.Top + (NewBox.Height / 2);
					for (int i = 0; i < MyPoints; ++i)
					{
						alpha = (i * angle) + (1.5 * Math.PI);
						x1 = cx + Tools.RoundDouble(rx * Math.Cos(alpha));
						y1 = cy + Tools.RoundDouble(heig1 * Math.Sin(alpha));
						// Each edge runs from one vertex to the next, one full angle step on. With
						// 6 points on a 100 box this gives a hexagon whose first vertex is at the
						// top centre.
						x2 = cx + Tools.RoundDouble(rx * Math.Cos(alpha + (angle)));
						y2 = cy + Tools.RoundDouble(heig1 * Math.Sin(alpha + (angle)));
						ret.AddLine(x1, y1, x2, y2);
					}
					ret.CloseAllFigures();
					break;
				#endregion
			}
			return ret;
		}
		/// <summary>
		/// Return the name used for sorting, null for the default
		/// </summary>
		public string SortName
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Called during export to draw the object on the canvas
		/// </summary>
		/// <param name="Canvas"></param>
		/// <param name="Box"></param>
		/// <param name="Name"></param>
		/// <param name="ScriptId"></param>
		/// <param name="TextBrush"></param>
		/// <param name="State"></param>
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
		{
			// The preview image is one and a half times as wide as it is high, matching
			// GetEditorImageRatio. It is inset by one pixel at the top and left and is two pixels
			// shorter than the row. For a row 20 pixels high, the image box is 30 wide and 18
			// high.
			Rectangle ImageBox = new Rectangle(Box.Left + 1, Box.Top + 1, (int)(Box.Height * 1.5), Box.Height - 2);
			// State must be the Library, because it is cast without a check. The two 0.3 values
			// and the flag are passed through to the PNG renderer as they stand.
			RenderImage ButtonImage = DalraNia.Exporters.PNGRender.ButtonImage((Library)State, this, new Size(ImageBox.Width, ImageBox.Height), 0.3, 0.3, true);
			Canvas.DrawImage(ButtonImage, ImageBox);
			// The rendered image is created for this one draw only, so it is released as soon as
			// it has been painted onto the canvas.
			ButtonImage.Dispose();
			// The name and script id are drawn to the right of the image, with a 4 pixel gap on
			// each side of the text area.
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(ImageBox.Right + 4, Box.Top, Box.Right - 4 - ImageBox.Right, Box.Height));
		}
		#endregion


	}
}
