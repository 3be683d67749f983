/*
 * Holds the settings for a loading indicator with up to four parts: a caption, a library image, a
 * progress bar and a percentage readout. It turns those settings into a drawn preview, HTML
 * markup, CSS rules and XML attributes. Settings arrive through the XmlNode constructor or the
 * editable properties, whose setters raise OnChanged only when the stored value really changes.
 * Render, ToHTML and ToCSS all derive the same four visibility flags from LoaderType and the Show
 * properties. Only a Custom loader can show text, image or percentage, while a Basic loader shows
 * just a bar coloured from the supplied background. ToXml writes the attribute names that the
 * XmlNode constructor reads back, and it leaves out values equal to the field defaults.
 */
using System;
using System.Drawing;
using System.Text;
using System.Xml;
using DalraNia.Exporters;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
	/// <summary>
	/// Mutable settings object; Duplicate makes copies whose fonts are not shared with the source.
	/// </summary>
	class Loader
	{

		/// <summary>
		/// Basic is the default, and ToXml omits it, so a missing loadertype attribute reads back
		/// as Basic.
		/// </summary>
		LoaderTypes MyLoader = LoaderTypes.Basic;
		Color MyLoaderBarColor = RenderColors.LightGray;
		Color MyLoaderBarBackColor = RenderColors.DarkGray;
		Color MyLoaderBarBorderColor = RenderColors.Gray;
		Color MyLoaderTextColor = RenderColors.Gray;
		Color MyLoaderPercentageColor = RenderColors.Gray;
		/// <summary>
		/// Each font carries a name prefix; the XmlNode constructor rebuilds both fonts from the
		/// node under these same prefixes.
		/// </summary>
		WebFont MyLoaderTextFont = new WebFont("loadertext", FontBase.Normal);
		WebFont MyLoaderPercentageFont = new WebFont("loaderpercentage", FontBase.Normal);
		string MyLoaderText;
		/// <summary>
		/// 120 by 18 pixels is the bar size ToXml omits, and the size Render and ToCSS fall back to
		/// whenever the custom bar is not in use.
		/// </summary>
		int MyLoaderBarWidth = 120;
		int MyLoaderBarHeight = 18;
		/// <summary>
		/// Border width 2 is also the fixed pen width for a Basic bar, and ToXml leaves it out when
		/// unchanged.
		/// </summary>
		int MyLoaderBarBorderWidth = 2;
		string MyLoaderImage;
		int MyLoaderImageBorderWidth = 2;
		/// <summary>
		/// Image width as a percentage of the bar width; 100 makes the image exactly as wide as the
		/// bar.
		/// </summary>
		Percent MyLoaderImageSize = new Percent(100);

		bool MyShowLoaderText;
		bool MyShowLoaderImage;
		bool MyShowLoaderPercentage;
		bool MyShowBackgroundImage;
		/// <summary>
		/// The bar is the only part shown by default; the other Show flags start false.
		/// </summary>
		bool MyShowLoaderBar = true;
		/// <summary>
		/// Raised with this instance after any setter stores a different value.
		/// </summary>
		public event VObject OnChanged;

		public Loader() { }
		/// <summary>
		/// Every attribute is optional, and an absent one keeps the field initializer's value, so
		/// values ToXml leaves out read back as the same defaults.
		/// </summary>
		public Loader(XmlNode N)
		{
			if (N.Attributes["loaderimagesize"] != null)
			{
				// The size is stored as a whole percentage.
				MyLoaderImageSize = new Percent(Tools.ToInt((N.Attributes["loaderimagesize"].Value)));
			}
			if (N.Attributes["loaderbarbordercolor"] != null)
			{
				// The second argument to Tools.ToColor repeats this setting's initial colour.
				MyLoaderBarBorderColor = Tools.ToColor(N.Attributes["loaderbarbordercolor"].Value, RenderColors.Gray);
			}
			if (N.Attributes["loaderbarcolor"] != null)
			{
				MyLoaderBarColor = Tools.ToColor(N.Attributes["loaderbarcolor"].Value, RenderColors.LightGray);
			}
			if (N.Attributes["loaderbarbackcolor"] != null)
			{
				MyLoaderBarBackColor = Tools.ToColor(N.Attributes["loaderbarbackcolor"].Value, RenderColors.DarkGray);
			}
			if (N.Attributes["loadertextcolor"] != null)
			{
				MyLoaderTextColor = Tools.ToColor(N.Attributes["loadertextcolor"].Value, RenderColors.Gray);
			}
			if (N.Attributes["loaderpercentagecolor"] != null)
			{
				MyLoaderPercentageColor = Tools.ToColor(N.Attributes["loaderpercentagecolor"].Value, RenderColors.Gray);
			}
			// Both fonts are always rebuilt from the node under their prefixes, whether or not any
			// font attributes are present.
			MyLoaderTextFont = new WebFont("loadertext", N, FontBase.Normal);
			MyLoaderPercentageFont = new WebFont("loaderpercentage", N, FontBase.Normal);

			if (N.Attributes["loadertext"] != null)
			{
				MyLoaderText = N.Attributes["loadertext"].Value;
			}
			if (N.Attributes["loaderimage"] != null)
			{
				MyLoaderImage = N.Attributes["loaderimage"].Value;
			}
			if (N.Attributes["loadertype"] != null)
			{
				try
				{
					// Parsing ignores case, so "custom" selects Custom; an unknown name throws,
					// the empty catch swallows the exception, and the loader keeps its current
					// type.
					MyLoader = (LoaderTypes)Enum.Parse(typeof(LoaderTypes), N.Attributes["loadertype"].Value, true);
				}
				catch
				{
				}
			}
			if (N.Attributes["showbackgroundimage"] != null)
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case and throws
				// FormatException otherwise, which propagates out of the constructor; the same
				// holds for every show flag below.
				MyShowBackgroundImage = Convert.ToBoolean(N.Attributes["showbackgroundimage"].Value);
			}
			if (N.Attributes["showloaderbar"] != null)
			{
				MyShowLoaderBar = Convert.ToBoolean(N.Attributes["showloaderbar"].Value);
			}
			if (N.Attributes["showloadertext"] != null)
			{
				MyShowLoaderText = Convert.ToBoolean(N.Attributes["showloadertext"].Value);
			}
			if (N.Attributes["showloaderpercentage"] != null)
			{
				MyShowLoaderPercentage = Convert.ToBoolean(N.Attributes["showloaderpercentage"].Value);
			}
			if (N.Attributes["showloaderimage"] != null)
			{
				MyShowLoaderImage = Convert.ToBoolean(N.Attributes["showloaderimage"].Value);
			}
			if (N.Attributes["loaderbarwidth"] != null)
			{
				// Bar size is stored in whole pixels; the visibility rule later drops a Custom bar
				// under 5 pixels in either dimension.
				MyLoaderBarWidth = Tools.ToInt(N.Attributes["loaderbarwidth"].Value);
			}
			if (N.Attributes["loaderbarheight"] != null)
			{
				MyLoaderBarHeight = Tools.ToInt(N.Attributes["loaderbarheight"].Value);
			}
			if (N.Attributes["loaderbarborderwidth"] != null)
			{
				MyLoaderBarBorderWidth = Tools.ToInt(N.Attributes["loaderbarborderwidth"].Value);
			}
			if (N.Attributes["loaderimageborderwidth"] != null)
			{
				MyLoaderImageBorderWidth = Tools.ToInt(N.Attributes["loaderimageborderwidth"].Value);
			}
		}
		/// <summary>
		/// Copy constructor used by Duplicate.
		/// </summary>
		public Loader(Loader NewLoader)
		{
			MyLoader = NewLoader.LoaderType;
			MyLoaderBarColor = NewLoader.LoaderBarColor;
			MyLoaderBarBackColor = NewLoader.LoaderBarBackColor;
			MyLoaderBarBorderColor = NewLoader.LoaderBarBorderColor;
			MyLoaderTextColor = NewLoader.LoaderTextColor;
			MyLoaderImage = NewLoader.LoaderImage;
			MyLoaderPercentageColor = NewLoader.LoaderPercentageColor;
			// Fonts are duplicated so that editing one loader's font leaves the source untouched;
			// colours are structs and strings are immutable, so they are assigned directly.
			MyLoaderTextFont = NewLoader.LoaderTextFont.Duplicate();
			MyLoaderPercentageFont = NewLoader.LoaderPercentageFont.Duplicate();
			MyLoaderText = NewLoader.LoaderText;

			MyShowBackgroundImage = NewLoader.ShowBackgroundImage;
			MyShowLoaderBar = NewLoader.ShowLoaderBar;
			MyShowLoaderText = NewLoader.ShowLoaderText;
			MyShowLoaderPercentage = NewLoader.ShowLoaderPercentage;
			MyShowLoaderImage = NewLoader.ShowLoaderImage;
			// Width and height are read back through LoaderBarSize and converted to ints again
			// with RoundDouble, as the setter does.
			MyLoaderBarWidth = ZalneMex.Tools.RoundDouble(NewLoader.LoaderBarSize.X);
			MyLoaderBarHeight = ZalneMex.Tools.RoundDouble(NewLoader.LoaderBarSize.Y);
			MyLoaderBarBorderWidth = NewLoader.LoaderBarBorderWidth;
			MyLoaderImageBorderWidth = NewLoader.LoaderImageBorderWidth;
			// Reads the source's private field, which is allowed within the same class.
			MyLoaderImageSize = NewLoader.MyLoaderImageSize;
		}
		public Loader Duplicate()
		{
			return new Loader(this);
		}

		/// <summary>
		/// Changing the type changes which parts Render, ToHTML and ToCSS emit, since every part
		/// except the bar requires Custom.
		/// </summary>
		[Editable(Help = "~LoaderTypeHelp")]
		public LoaderTypes LoaderType
		{
			get { return MyLoader; }
			set
			{
				// This comparison makes listeners fire only on real changes; every setter in the
				// class follows the same pattern.
				if (MyLoader != value)
				{
					MyLoader = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		[Editable(Help = "~ShowBackgroundImageHelp")]
		public bool ShowBackgroundImage
		{
			get { return MyShowBackgroundImage; }
			set
			{
				if (MyShowBackgroundImage != value)
				{
					MyShowBackgroundImage = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		/// <summary>
		/// The Editable metadata names LoaderType equal to Custom as a prerequisite; a Basic loader
		/// shows its bar regardless of this flag.
		/// </summary>
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Help = "~ShowLoaderBarHelp")]
		public bool ShowLoaderBar
		{
			get { return MyShowLoaderBar; }
			set
			{
				if (MyShowLoaderBar != value)
				{
					MyShowLoaderBar = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		/// <summary>
		/// Used only by a Custom loader; a Basic loader derives its bar colour from the background
		/// instead.
		/// </summary>
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderBar" }, Help = "~LoaderBarColorHelp")]
		public Color LoaderBarColor
		{
			get { return MyLoaderBarColor; }
			set
			{
				if (MyLoaderBarColor != value)
				{
					MyLoaderBarColor = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderBar" }, Help = "~LoaderBarBackColorHelp")]
		public Color LoaderBarBackColor
		{
			get { return MyLoaderBarBackColor; }
			set
			{
				if (MyLoaderBarBackColor != value)
				{
					MyLoaderBarBackColor = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderBar" }, Help = "~LoaderBarBorderColorHelp")]
		public Color LoaderBarBorderColor
		{
			get { return MyLoaderBarBorderColor; }
			set
			{
				if (MyLoaderBarBorderColor != value)
				{
					MyLoaderBarBorderColor = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		/// <summary>
		/// A value of 0 suppresses the border entirely for a Custom loader, in both Render and
		/// ToCSS.
		/// </summary>
		[Editable(Min = 0, Max=100, RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderBar" }, Help = "~LoaderBarBorderWidthHelp")]
		public int LoaderBarBorderWidth
		{
			get { return MyLoaderBarBorderWidth; }
			set
			{
				if (MyLoaderBarBorderWidth != value)
				{
					MyLoaderBarBorderWidth = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(Min=0, Max=500, RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderBar" }, Help = "~LoaderBarSizeHelp")]
		public PixelSize LoaderBarSize
		{
			// Builds a new PixelSize from the two int fields on each call.
			get { return new PixelSize(MyLoaderBarWidth, MyLoaderBarHeight); }
			set
			{
				// Both components pass through RoundDouble before the comparison, so a value that
				// converts to the current size raises no OnChanged.
				int w = ZalneMex.Tools.RoundDouble(value.X);
				int h = ZalneMex.Tools.RoundDouble(value.Y);

				if (w != MyLoaderBarWidth || h != MyLoaderBarHeight)
				{
					MyLoaderBarWidth = ZalneMex.Tools.RoundDouble(value.X);
					MyLoaderBarHeight = ZalneMex.Tools.RoundDouble(value.Y);
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Help = "~ShowLoaderTextHelp")]
		public bool ShowLoaderText
		{
			get { return MyShowLoaderText; }
			set
			{
				if (MyShowLoaderText != value)
				{
					MyShowLoaderText = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderText" }, Help = "~LoaderTextColorHelp")]
		public Color LoaderTextColor
		{
			get { return MyLoaderTextColor; }
			set
			{
				if (MyLoaderTextColor != value)
				{
					MyLoaderTextColor = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderText" }, Help = "~LoaderTextFontHelp")]
		public WebFont LoaderTextFont
		{
			get { return MyLoaderTextFont; }
			set
			{
				if (MyLoaderTextFont != value)
				{
					MyLoaderTextFont = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		/// <summary>
		/// A null or empty text hides the caption even when ShowLoaderText is true.
		/// </summary>
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderText" }, Help = "~LoaderTextHelp")]
		public string LoaderText
		{
			get { return MyLoaderText; }
			set
			{
				if (MyLoaderText != value)
				{
					MyLoaderText = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Help = "~ShowLoaderImageHelp")]
		public bool ShowLoaderImage
		{
			get { return MyShowLoaderImage; }
			set
			{
				if (MyShowLoaderImage != value)
				{
					MyShowLoaderImage = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		/// <summary>
		/// Name of a library item; it is drawn only when the library contains it and the item is an
		/// image with a bitmap.
		/// </summary>
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderImage" }, Choice = new string[] { "#LibraryImage" }, Help = "~LoaderImageHelp")]
		public string LoaderImage
		{
			get { return MyLoaderImage; }
			set
			{
				if (MyLoaderImage != value)
				{
					MyLoaderImage = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		/// <summary>
		/// A percentage of the bar width, not of the image's own size.
		/// </summary>
		[Editable(Min = 1, Max = 100, IsPercent=true, RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderImage" }, Help = "~LoaderImageSizeHelp")]
		public Percent LoaderImageSize
		{
			get { return MyLoaderImageSize; }
			set
			{
				if (MyLoaderImageSize != value)
				{
					MyLoaderImageSize = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(Min = 0, Max=100, RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderImage" }, Help = "~LoaderImageBorderWidthHelp")]
		public int LoaderImageBorderWidth
		{
			get { return MyLoaderImageBorderWidth; }
			set
			{
				if (MyLoaderImageBorderWidth != value)
				{
					MyLoaderImageBorderWidth = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Help = "~ShowLoaderPercentageHelp")]
		public bool ShowLoaderPercentage
		{
			get { return MyShowLoaderPercentage; }
			set
			{
				if (MyShowLoaderPercentage != value)
				{
					MyShowLoaderPercentage = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderPercentage" }, Help = "~LoaderPercentageColorHelp")]
		public Color LoaderPercentageColor
		{
			get { return MyLoaderPercentageColor; }
			set
			{
				if (MyLoaderPercentageColor != value)
				{
					MyLoaderPercentageColor = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}
		[Editable(RequiresValue = new string[] { "LoaderType", "Custom" }, Requires = new string[] { "ShowLoaderPercentage" }, Help = "~LoaderPercentageFontHelp")]
		public WebFont LoaderPercentageFont
		{
			get { return MyLoaderPercentageFont; }
			set
			{
				if (MyLoaderPercentageFont != value)
				{
					MyLoaderPercentageFont = value;
					if (OnChanged != null) OnChanged(this);
				}
			}
		}

		/// <summary>
		/// Compares the type, the five colours, both fonts and the caption. The Show flags, the bar
		/// and border sizes and the image settings take no part, so loaders that differ only in
		/// those still match.
		/// </summary>
		public bool Matches(Loader NewLoader)
		{
			return MyLoader == NewLoader.LoaderType
			&& MyLoaderBarBorderColor == NewLoader.LoaderBarBorderColor
			&& MyLoaderBarColor == NewLoader.LoaderBarColor
			&& MyLoaderBarBackColor == NewLoader.LoaderBarBackColor
			&& MyLoaderPercentageColor == NewLoader.LoaderPercentageColor
			&& MyLoaderPercentageFont == NewLoader.LoaderPercentageFont
			&& MyLoaderText == NewLoader.LoaderText
			&& MyLoaderTextColor == NewLoader.LoaderTextColor
			&& MyLoaderTextFont == NewLoader.LoaderTextFont
			;
		}

		/// <summary>
		/// Draws a preview centred in Box, with the bar and the readout frozen at 75%. It first
		/// sums the heights of the visible parts into Y, then starts at the centred offset. It
		/// draws caption, image, bar and percentage downward in that order, advancing YStart by
		/// each part's height.
		/// </summary>
		public void Render(RenderGraphics Canvas, Rectangle Box, Color BackColor, Library Lib)
		{
			// S1 is the bar, S2 the percentage, S3 the caption and S4 the image. A Custom bar
			// needs both sides at least 5 pixels; Basic always shows its bar, and every other part
			// requires Custom.
			bool S1 = (ShowLoaderBar && LoaderType == LoaderTypes.Custom && MyLoaderBarWidth >= 5 && MyLoaderBarHeight >= 5) || LoaderType == LoaderTypes.Basic;
			bool S2 = ShowLoaderPercentage && LoaderType == LoaderTypes.Custom;
			bool S3 = ShowLoaderText && LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(LoaderText);
			bool S4 = ShowLoaderImage && LoaderType == LoaderTypes.Custom && (!string.IsNullOrEmpty(LoaderImage)) && Lib.Contains(LoaderImage);

			// W and H start at the Basic size of 120 by 18; W is also the width every other part
			// is laid out in.
			int Y = 0;
			int W = 120;
			int H = 18;
			if (S1)
			{
				if (LoaderType == LoaderTypes.Custom)
				{
					W = MyLoaderBarWidth;
					Y += MyLoaderBarHeight;
					H = MyLoaderBarHeight;
				}
				else
				{
					// A Basic bar reserves 20 pixels of height but is drawn 18 high, leaving 2
					// pixels of slack below it.
					Y += 20;
				}

			}
			RenderImage LoaderImg = null;
			float LoaderImgScale = 1.0f;
			if (S4)
			{
				// S4 already checked Lib.Contains; items of other types are skipped and leave
				// LoaderImg null.
				ILibraryItem LItem = Lib[LoaderImage];
				if (LItem.Type == LibraryItemTypes.Image)
				{
					BitmapItem BI = (BitmapItem)LItem;
					if (BI.Bitmap != null)
					{
						LoaderImg = BI.Bitmap;
						// Example: W 120 and LoaderImageSize 50 give SW 60, so a 240 by 80 bitmap
						// gets scale 0.25 and adds 20 plus the image border width to Y.
						float SW = W * this.LoaderImageSize.Value * 0.01f;
						LoaderImgScale = SW / LoaderImg.Width;
						Y += (int)(LoaderImgScale * LoaderImg.Height) + LoaderImageBorderWidth;
					}
				}
			}

			int YText = 0;
			// Centred format by default; left or right font alignment switches to Art.SFormat or
			// Art.SRFormat.
			RenderSFormat SFormatText = Art.SCFormat;
			RenderFont fText = null;
			if (S3)
			{
				fText = new RenderFont(MyLoaderTextFont.GetFontName(), MyLoaderTextFont.FontSize, MyLoaderTextFont.GetFontStyle());
				if (MyLoaderTextFont.Align == HAligns.Left) SFormatText = Art.SFormat;
				else if (MyLoaderTextFont.Align == HAligns.Right) SFormatText = Art.SRFormat;
				SizeF SZ = Canvas.MeasureString(LoaderText, fText, W, SFormatText);
				// The caption box is a multiple of the measured height: top alignment reserves
				// three times it, middle two and any other value one. With a 14 pixel line, top
				// alignment gives YText 42.
				YText = (int)(SZ.Height * 3);
				if (MyLoaderTextFont.VerticalAlign == VAligns.Top)
					YText = (int)(SZ.Height * 3);
				else if (MyLoaderTextFont.VerticalAlign == VAligns.Middle)
					YText = (int)(SZ.Height * 2);
				else
					YText = (int)SZ.Height;
				Y += YText;
			}

			int YPerc = 0;
			RenderSFormat SFormatPerc = Art.SCFormat;
			RenderFont fPerc = null;
			if (S2)
			{
				fPerc = new RenderFont(MyLoaderPercentageFont.GetFontName(), MyLoaderPercentageFont.FontSize, MyLoaderPercentageFont.GetFontStyle());
				if (MyLoaderPercentageFont.Align == HAligns.Left) SFormatPerc = Art.SFormat;
				else if (MyLoaderPercentageFont.Align == HAligns.Right) SFormatPerc = Art.SRFormat;
				// The readout is measured with the same "75%" that is drawn. Its mapping is the
				// reverse of the caption's: top reserves one line, middle two and anything else
				// three.
				SizeF SZ = Canvas.MeasureString("75%", fPerc, W, SFormatPerc);
				if (MyLoaderPercentageFont.VerticalAlign == VAligns.Top)
					YPerc = (int)(SZ.Height);
				else if (MyLoaderPercentageFont.VerticalAlign == VAligns.Middle)
					YPerc = (int)(SZ.Height * 2);
				else
					YPerc = (int)(SZ.Height * 3);

				Y += YPerc;
			}

			// Determine the local vertical start point.
			int YStart = Box.Top + (Box.Height - Y) / 2;

			if (S3)
			{
				// Render the loading text
				RenderBrush TextColor = new RenderBrush(this.LoaderTextColor);
				// The caption is centred horizontally in a W-wide box that is the full reserved
				// height YText.
				Canvas.DrawString(LoaderText, fText, TextColor, new Rectangle(Box.Left + (Box.Width - W) / 2, YStart, W, YText), SFormatText);
				TextColor.Dispose();
				YStart += YText;
			}

			// Render the loader image
			if (S4 && (LoaderImg != null))
			{
				// The same truncated scaled size that went into the height sum; horizontal
				// centring uses the image width, not W.
				int WI = (int)(LoaderImg.Width * LoaderImgScale);
				int HI = (int)(LoaderImg.Height * LoaderImgScale);
				Canvas.DrawImage(LoaderImg, new Rectangle(Box.Left + (Box.Width - WI) / 2, YStart, WI, HI));
				// The image border width acts as vertical spacing below the image; nothing is
				// drawn for it.
				YStart += HI + this.LoaderImageBorderWidth;
			}

			if (S1)
			{
				// Render the loading bar
				Color Border = LoaderBarBorderColor;
				Color LoadingBar = LoaderBarColor;
				Color BackGround = LoaderBarBackColor;

				if (LoaderType == LoaderTypes.Basic)
				{
					// A Basic loader derives its colours from BackColor. If the average of R, G
					// and B is under 128, background, border and bar get offsets -20, +60 and +30
					// through Art.Adjust; otherwise they get +20, -60 and -30. Example: BackColor
					// (30, 30, 30) averages 30 and takes the first set.
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						BackGround = Art.Adjust(BackColor, -20);
					else
						BackGround = Art.Adjust(BackColor, 20);
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						Border = Art.Adjust(BackColor, 60);
					else
						Border = Art.Adjust(BackColor, -60);
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						LoadingBar = Art.Adjust(BackColor, 30);
					else
						LoadingBar = Art.Adjust(BackColor, -30);
				}
				Rectangle LoaderRect = new Rectangle(Box.Left + (Box.Width - W) / 2, YStart, W, H);

				RenderBrush BrushBack = new RenderBrush(BackGround);
				Canvas.FillRectangle(BrushBack, LoaderRect);
				BrushBack.Dispose();

				RenderBrush BrushFront = new RenderBrush(LoadingBar);
				// The fill covers 75 percent of the bar, so a 120 wide bar gets a 90 wide fill,
				// matching the "75%" readout.
				Canvas.FillRectangle(BrushFront, new Rectangle(LoaderRect.Left, LoaderRect.Top, (int)(LoaderRect.Width * 0.75), LoaderRect.Height));
				BrushFront.Dispose();

				// Basic always gets a 2 pixel border, while Custom draws one only with a positive
				// LoaderBarBorderWidth. The pen strokes the bar rectangle itself, so the border
				// adds nothing to the height.
				if (LoaderType != LoaderTypes.Custom || MyLoaderBarBorderWidth > 0)
				{
					int Width = 2;
					if (LoaderType == LoaderTypes.Custom)
						Width = LoaderBarBorderWidth;

					RenderPen PenBorder = new RenderPen(Border, Width);
					Canvas.DrawRectangle(PenBorder, LoaderRect);
					PenBorder.Dispose();
				}
				YStart += LoaderRect.Height;
			}

			if (S2)
			{
				// Render the percentage readout
				RenderBrush PercColor = new RenderBrush(this.LoaderPercentageColor);
				// YFix moves the text inside its reserved box, using integer division. Middle
				// shifts it by a third of YPerc and bottom by two thirds, so YPerc 42 gives 14 or
				// 28.
				int YFix = 0;
				if (LoaderPercentageFont.VerticalAlign == VAligns.Middle)
				{
					YFix = YPerc / 3;
				}
				else if (LoaderPercentageFont.VerticalAlign == VAligns.Bottom)
				{
					YFix = 2 * (YPerc / 3);
				}
				Canvas.DrawString("75%", fPerc, PercColor, new Rectangle(Box.Left + (Box.Width - W) / 2, YStart + YFix, W, YPerc), SFormatPerc);
				PercColor.Dispose();
				YStart += YPerc;
			}
		}

		/// <summary>
		/// Strips double quotes from the library name, then adds .jpg for JPEG export and .png for
		/// anything else, so "logo" becomes "logo.png".
		/// </summary>
		private static string GetImageFilename(string Filename, ImageExport Export)
		{
			// Determine the filename.
			if (Export == ImageExport.ImageExportJPEG)
				return Filename.Replace("\"", "") + ".jpg";
			else
				return Filename.Replace("\"", "") + ".png";
		}

		/// <summary>
		/// Builds the loader as table rows in the order caption, image, bar, percentage, and
		/// returns an empty string when no part is visible. Quotes inside the markup are emitted
		/// preceded by a backslash.
		/// </summary>
		public string ToHTML(Library Lib, WebAppExport App)
		{
			StringBuilder SB = new StringBuilder();

			bool S1 = (ShowLoaderBar && LoaderType == LoaderTypes.Custom && MyLoaderBarWidth >= 5 && MyLoaderBarHeight >= 5) || LoaderType == LoaderTypes.Basic;
			bool S2 = ShowLoaderPercentage && LoaderType == LoaderTypes.Custom;
			bool S3 = ShowLoaderText && LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(LoaderText);
			bool S4 = ShowLoaderImage && LoaderType == LoaderTypes.Custom && (!string.IsNullOrEmpty(LoaderImage)) && Lib.Contains(LoaderImage);

			if (S1 || S2 || S3 || S4)
			{
				SB.Append(@"<table id=\""L\"" class=\""Loader\"">");

				if (S3)
				{
					SB.Append(@"<tr><td class=\""LoaderText\"">" + Tools.HtmlEncode(MyLoaderText) + "</td></tr>");
				}
				if (S4)
				{
					RenderImage LoaderImg = null;
					float LoaderImgScale = 1.0f;
					if (S4)
					{
						ILibraryItem LItem = Lib[LoaderImage];
						if (LItem.Type == LibraryItemTypes.Image)
						{
							BitmapItem BI = (BitmapItem)LItem;
							// The file name is taken from the item's export format before the
							// bitmap check.
							string Filename = GetImageFilename(LoaderImage, BI.Export);
							if (BI.Bitmap != null)
							{
								LoaderImg = BI.Bitmap;
								int W = 120;
								// The image is scaled against the custom bar width when the bar is
								// shown, otherwise against 120.
								if (S1) W = (int)LoaderBarSize.X;
								float SW = W * this.LoaderImageSize.Value * 0.01f;
								LoaderImgScale = SW / LoaderImg.Width;

								// With embedded images allowed, the source comes from
								// HTMLExporter.GetBase64Filename, otherwise from the file name
								// above. In both cases padding-left centres the image (W 120 and
								// SW 60 give 30 pixels), and padding-bottom is the image border
								// width.
								if (App != null && App.AllowEmbeddedImages)
									SB.Append(@"<tr><td ><img src=\""""+" + DalraNia.Exporters.HTMLExporter.GetBase64Filename(LoaderImage) + @"+""\"" style=\""width:" + (int)Math.Round(LoaderImg.Width * LoaderImgScale) + "px;height:" + (int)Math.Round(LoaderImg.Height * LoaderImgScale) + "px;display:block;position:relative;padding-bottom:" + LoaderImageBorderWidth + "px;padding-left:" + ((W - SW) / 2f) + "px\\\" /></td></tr>");
								else
									SB.Append(@"<tr><td ><img src=\""""+MF+""" + Tools.AttEncode(Filename) + @"\"" style=\""width:" + (int)Math.Round(LoaderImg.Width * LoaderImgScale) + "px;height:" + (int)Math.Round(LoaderImg.Height * LoaderImgScale) + "px;display:block;position:relative;padding-bottom:" + LoaderImageBorderWidth + "px;padding-left:" + ((W - SW) / 2f) + "px\\\" /></td></tr>");
							}
						}
					}
				}

				if (S1)
				{
					// The bar starts empty: ToCSS gives its inner div width 0%, and the readout
					// row starts at "0%".
					SB.Append(@"<tr><td class=\""LoaderBorder\""><div id=\""LB\"" class=\""LoaderBar\""></div></td></tr>");
				}
				if (S2)
				{
					// Render the percentage readout
					SB.Append(@"<tr><td id=\""LP\"" class=\""LoaderPercent\"">0%</td></tr>");
				}
				SB.Append("</table>");
			}

			return SB.ToString();
		}


		/// <summary>
		/// Produces CSS for the classes ToHTML emits, measuring text on a 1 by 1 scratch surface
		/// that is disposed at the end. Unlike Render, it keeps the bar within MaxSize less 20
		/// pixels.
		/// </summary>
		public string ToCSS(Library Lib, Color BackColor, Size MaxSize)
		{
			StringBuilder SB = new StringBuilder();

			RenderImage R = new RenderImage(1, 1);
			RenderGraphics G = RenderGraphics.FromImage(R);

			bool S1 = (ShowLoaderBar && LoaderType == LoaderTypes.Custom && MyLoaderBarWidth >= 5 && MyLoaderBarHeight >= 5) || LoaderType == LoaderTypes.Basic;
			bool S2 = ShowLoaderPercentage && LoaderType == LoaderTypes.Custom;
			bool S3 = ShowLoaderText && LoaderType == LoaderTypes.Custom && !string.IsNullOrEmpty(LoaderText);
			bool S4 = ShowLoaderImage && LoaderType == LoaderTypes.Custom && (!string.IsNullOrEmpty(LoaderImage)) && Lib.Contains(LoaderImage);

			int Y = 0;
			int W = 120;
			int H = 18;
			if (S1 && LoaderType == LoaderTypes.Custom)
			{
				W = MyLoaderBarWidth;
				H = MyLoaderBarHeight;
			}

			// Example: MaxSize.Width 100 and a 120 wide bar give W 80, and that W sets the width
			// of every rule below.
			if (W > MaxSize.Width - 20) W = MaxSize.Width - 20;
			if (H > MaxSize.Height - 20) H = MaxSize.Height - 20;

			if (S1)
				Y += H;

			RenderImage LoaderImg = null;
			float LoaderImgScale = 1.0f;
			if (S4)
			{
				ILibraryItem LItem = Lib[LoaderImage];
				if (LItem.Type == LibraryItemTypes.Image)
				{
					BitmapItem BI = (BitmapItem)LItem;
					if (BI.Bitmap != null)
					{
						LoaderImg = BI.Bitmap;
						float SW = W * this.LoaderImageSize.Value * 0.01f;
						LoaderImgScale = SW / LoaderImg.Width;
						Y += (int)(LoaderImgScale * LoaderImg.Height) + LoaderImageBorderWidth;
					}
				}
			}

			int YText = 0;
			RenderFont fText = null;
			if (S3)
			{
				SB.Append(".LoaderText{" + MyLoaderTextFont.ToFontCSS() + "color:" + Tools.FromColor(MyLoaderTextColor) + ";");
				fText = new RenderFont(MyLoaderTextFont.GetFontName(), MyLoaderTextFont.FontSize, MyLoaderTextFont.GetFontStyle());
				SizeF SZ = G.MeasureString(LoaderText, fText, W, Art.SFormat);
				// text-align is written only for non-left alignment; font-size follows in pixels
				// after the font's own CSS.
				if (MyLoaderTextFont.Align != HAligns.Left)
					SB.Append("text-align:" + Tools.StringToLower(LoaderTextFont.Align.ToString()) + ";");
				SB.Append("font-size:" + MyLoaderTextFont.FontSize + "px;");
				// Same height multiples as Render for the caption: bottom one, middle two, top
				// three. A value outside these three cases leaves YText at 0.
				switch (MyLoaderTextFont.VerticalAlign)
				{
					case VAligns.Bottom: YText = (int)SZ.Height; break;
					case VAligns.Middle: YText = (int)(SZ.Height * 2); break;
					case VAligns.Top: YText = (int)(SZ.Height * 3); break;
				}
				SB.Append("vertical-align:top;padding:0;");
				SB.Append("width:" + W + "px;height:" + YText + "px;}");
				Y += YText;
			}

			int YPerc = 0;
			RenderFont fPerc = null;
			if (S2)
			{
				SB.Append(".LoaderPercent{" + MyLoaderPercentageFont.ToFontCSS() + "color:" + Tools.FromColor(MyLoaderPercentageColor) + ";");
				fPerc = new RenderFont(MyLoaderPercentageFont.GetFontName(), MyLoaderPercentageFont.FontSize, MyLoaderPercentageFont.GetFontStyle());
				// Measured with "100%" rather than Render's "75%".
				SizeF SZ = G.MeasureString("100%", fPerc, W, Art.SFormat);

				if (MyLoaderPercentageFont.Align != HAligns.Left)
					SB.Append("text-align:" + Tools.StringToLower(LoaderPercentageFont.Align.ToString()) + ";");
				SB.Append("font-size:" + MyLoaderPercentageFont.FontSize + "px;");
				// Top reserves one line, middle two and bottom three; the cell is bottom-aligned,
				// so the text sits at the foot of that height.
				switch (MyLoaderPercentageFont.VerticalAlign)
				{
					case VAligns.Top: YPerc = (int)SZ.Height; break;
					case VAligns.Middle: YPerc = (int)(SZ.Height * 2); break;
					case VAligns.Bottom: YPerc = (int)(SZ.Height * 3); break;
				}

				SB.Append("vertical-align:bottom;padding:0;");
				SB.Append("width:" + W + "px;height:" + YPerc + "px;}");
				Y += YPerc;
			}

			if (S1)
			{
				// Render the loading bar
				Color Border = LoaderBarBorderColor;
				Color LoadingBar = LoaderBarColor;
				Color BackGround = LoaderBarBackColor;

				// The Basic colour derivation is the same as in Render.
				if (LoaderType == LoaderTypes.Basic)
				{
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						BackGround = Art.Adjust(BackColor, -20);
					else
						BackGround = Art.Adjust(BackColor, 20);
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						Border = Art.Adjust(BackColor, 60);
					else
						Border = Art.Adjust(BackColor, -60);
					if ((BackColor.R + BackColor.G + BackColor.B) / 3 < 128)
						LoadingBar = Art.Adjust(BackColor, 30);
					else
						LoadingBar = Art.Adjust(BackColor, -30);
				}

				SB.Append(".LoaderBorder{width:" + W + "px;height:" + H + "px;background-color:" + Tools.FromColor(BackGround) + ";");

				if (LoaderType != LoaderTypes.Custom || MyLoaderBarBorderWidth > 0)
				{
					int Width = 2;
					if (LoaderType == LoaderTypes.Custom)
						Width = LoaderBarBorderWidth;
					// The border is 2 pixels for Basic or LoaderBarBorderWidth for Custom; a
					// Custom width of 0 omits the border entirely.
					SB.Append("border:" + Width + "px solid " + Tools.FromColor(Border) + ";" + "padding:0;font-size:1px;");
				}

				// The inner bar starts at width 0% and fills the full height of the border box.
				SB.Append("}.LoaderBar{display:block;position:relative;background-color:" + Tools.FromColor(LoadingBar) + ";font-size:1px;width:0%;height:100%;margin:0;}");
			}
			// The outer table takes the possibly clamped bar width.
			SB.Append(".Loader{width:" + W + "px;}");

			G.Dispose();
			R.Dispose();
			return SB.ToString();
		}

		/// <summary>
		/// Returns attributes, each with a leading space, for placing inside an element tag, using
		/// the names the XmlNode constructor reads. Values equal to the field defaults are left
		/// out. A non-Custom loader writes only showbackgroundimage besides a non-Basic type.
		/// </summary>
		public string ToXml()
		{
			StringBuilder SB = new StringBuilder();

			if (MyLoader != LoaderTypes.Basic)
			{
				SB.Append(" loadertype=\"" + LoaderType.ToString() + "\"");
			}
			SB.Append(" showbackgroundimage=\"" + ShowBackgroundImage.ToString() + "\"");

			if (MyLoader == LoaderTypes.Custom)
			{
				// With the bar hidden, only the flag is written and the bar colours and sizes are
				// dropped; with it shown, the flag is omitted because true is the default.
				if (!MyShowLoaderBar)
				{
					SB.Append(" showloaderbar=\"" + ShowLoaderBar.ToString() + "\"");
				}
				else
				{
					SB.Append(" loaderbarcolor=\"" + ZalneMex.Tools.FromColor(LoaderBarColor) + "\"");
					SB.Append(" loaderbarbackcolor=\"" + ZalneMex.Tools.FromColor(LoaderBarBackColor) + "\"");
					SB.Append(" loaderbarbordercolor=\"" + ZalneMex.Tools.FromColor(LoaderBarBorderColor) + "\"");
					if (MyLoaderBarBorderWidth != 2)
						SB.Append(" loaderbarborderwidth=\"" + LoaderBarBorderWidth + "\"");
					if (MyLoaderBarWidth != 120)
						SB.Append(" loaderbarwidth=\"" + MyLoaderBarWidth + "\"");
					if (MyLoaderBarHeight != 18)
						SB.Append(" loaderbarheight=\"" + MyLoaderBarHeight + "\"");
				}
				// The caption, percentage and image groups are written only when shown; a hidden
				// group's colours, fonts and values are not saved and reload as defaults.
				if (MyShowLoaderText)
				{
					SB.Append(" showloadertext=\"" + ShowLoaderText.ToString() + "\"");
					SB.Append(" loadertextcolor=\"" + ZalneMex.Tools.FromColor(LoaderTextColor) + "\"");
					SB.Append(this.MyLoaderTextFont.ToXml());
					if (!string.IsNullOrEmpty(LoaderText))
						SB.Append(" loadertext=\"" + ZalneMex.Tools.AttEncode(LoaderText) + "\"");
				}
				if (MyShowLoaderPercentage)
				{
					SB.Append(" showloaderpercentage=\"" + ShowLoaderPercentage.ToString() + "\""); ;
					SB.Append(" loaderpercentagecolor=\"" + ZalneMex.Tools.FromColor(LoaderPercentageColor) + "\"");
					SB.Append(this.MyLoaderPercentageFont.ToXml());
				}
				if (MyShowLoaderImage)
				{
					SB.Append(" showloaderimage=\"" + ShowLoaderImage.ToString() + "\""); ;
					if (!string.IsNullOrEmpty(LoaderImage))
						SB.Append(" loaderimage=\"" + ZalneMex.Tools.AttEncode(LoaderImage) + "\"");
					// The int cast compares the percentage against the default of 100.
					if ((int)this.LoaderImageSize != 100)
						SB.Append(" loaderimagesize=\"" + LoaderImageSize.ToString() + "\"");
					if (MyLoaderImageBorderWidth != 2)
						SB.Append(" loaderimageborderwidth=\"" + LoaderImageBorderWidth + "\"");
				}
			}
			return SB.ToString();
		}


	}
}
