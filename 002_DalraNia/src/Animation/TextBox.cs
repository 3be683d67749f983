/*
 * Describes a library item that shows a block of styled text, with its colour, font, wrapping,
 * scrolling and font scaling editable. It can be built from plain text, from an XML node or as a
 * copy of another text box. ToXml writes only the settings that differ from the constructor
 * defaults, and the XML constructor reads them back. RenderPreview draws the script id and then
 * the text clipped to the box that remains.
 */
namespace DalraNia.Animation
{
	using System;
	using System.Drawing;
	using System.Xml;
	using System.Text;

	using ZalneMex;
	using ZalneMex.Render;
	using ZalneMex.Languages;
	using ZalneMex.Utilities;
	using ZalneMex.CustomValues;
	using ZalneMex.Controls;

	/// <summary>
	/// Text box
	/// </summary>
	internal class TextBox : ILibraryItem, IEditableObject
	{
		private string MyText;
		private Color MyColor = RenderColors.Black;
		private WebFont MyFont = new WebFont("", FontBase.Verdana);
		private string MyFolder;
		private bool MyScroll;
		private bool MyScaleFontSize = true;
		private bool MyAllowWrap = true;

		public TextBox(string NewText)
		{
			MyText = NewText;
		}

		public TextBox(XmlNode N)
		{
			// InnerText joins all text inside the node, and that text becomes the box's content.
			MyText = N.InnerText;

			if (N.Attributes["folder"]!=null)
			{
				MyFolder = N.Attributes["folder"].Value;
			}

			if (N.Attributes["color"]!=null)
			{
				MyColor = N.Attributes["color"].Value.ToColor(RenderColors.Black);
			}
			if (N.Attributes["scroll"]!=null)
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case and throws
				// FormatException on anything else; the same holds for the next two attributes.
				MyScroll = Convert.ToBoolean(N.Attributes["scroll"].Value);
			}
			if (N.Attributes["allowwrap"]!=null)
			{
				MyAllowWrap = Convert.ToBoolean(N.Attributes["allowwrap"].Value);
			}
			if (N.Attributes["scalefontsize"]!=null)
			{
				MyScaleFontSize = Convert.ToBoolean(N.Attributes["scalefontsize"].Value);
			}

			// The font settings are read from attributes of the same node, which ToXml writes into
			// the opening tag.
			MyFont = new WebFont("", N, FontBase.Verdana);
		}

		public TextBox(TextBox NewTextBox)
		{
			MyText = NewTextBox.Content;
			MyColor = NewTextBox.Color;
			MyFont = NewTextBox.Font.Duplicate();
			MyFolder = NewTextBox.Folder;
			MyScroll = NewTextBox.Scroll;
			MyAllowWrap = NewTextBox.AllowWrap;
			MyScaleFontSize = NewTextBox.ScaleFontSize;
		}

		// ILibraryItem implementation
		#region ILibraryItem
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
				// Vertical text is offered only while the box does not scroll.
				return !Scroll;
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
				return false;
			}
		}

		public int RotateDivision
		{
			get
			{
				return 0;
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
				return false;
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

		public bool ContainsImage(string Image)
		{
			return false;
		}

		public bool AllowFlip
		{
			get
			{
				return true;
			}
		}

		public bool AllowSkew
		{
			get
			{
				return true;
			}
		}

		public string Folder
		{
			set
			{
				MyFolder = value;
			}
			get
			{
				return MyFolder;
			}
		}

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
				return LibraryItemTypes.TextBox;
			}
		}

		#endregion
		public ILibraryItem Duplicate()
		{
			return new TextBox(this);
		}

		#region IEditableObject
		[Editable(MultiLine=true)]
		public string Content
		{
			get
			{
				return MyText;
			}
			set
			{
				// Unlike the other setters there is no equality check, so every assignment raises
				// a change. It reports the name "Value", the same name the Value setter uses.
				MyText = value;
				ZalneMex.GlobalChange.ChangeValue(this, "Value");
			}
		}
		
		[Editable(Help="~AllowWrapHelp")]
		public bool AllowWrap
		{
			get
			{
				return MyAllowWrap;
			}
			set
			{
				if (MyAllowWrap!=value)
				{
					MyAllowWrap = value;
					ZalneMex.GlobalChange.ChangeValue(this, "AllowWrap");
				}
			}
		}

		[Editable(Help="~ColorHelp")]
		public Color Color
		{
			get
			{
				return MyColor;
			}
			set
			{
				if (MyColor!=value)
				{
					MyColor = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Color");
				}
			}
		}

		[Editable(Help="~WebFontHelp")]
		public WebFont Font
		{
			get
			{
				return MyFont;
			}
			set
			{
				// Fonts are compared with Matches, so a different font object with matching
				// settings is not stored and raises no change.
				if (MyFont.Matches(value)==false)
				{
					MyFont = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Font");
				}
			}
		}

		[Editable(Help="~ScrollHelp")]
		public bool Scroll
		{
			get
			{
				return MyScroll;
			}
			set
			{
				if (MyScroll!=value)
				{
					MyScroll = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Scroll");
				}
			}
		}

		[Editable(Help="~ScaleFontSizeHelp")]
		public bool ScaleFontSize
		{
			get
			{
				return MyScaleFontSize;
			}
			set
			{
				if (MyScaleFontSize!=value)
				{
					MyScaleFontSize = value;
					ZalneMex.GlobalChange.ChangeValue(this, "ScaleFontSize");
				}
			}
		}

		public object Value
		{
			set
			{
				// A non-string value throws InvalidCastException. A null value passes the cast and
				// clears the text.
				MyText = (string)value;
				ZalneMex.GlobalChange.ChangeValue(this, "Value");
			}
			get
			{
				return MyText;
			}
		}
		#endregion

		#region LibraryItem

		public void Dispose()
		{
		}

		#endregion

		public bool MatchesStyle(TextBox NewTextBox)
		{
			// Compares font, colour, scroll and font scaling; wrapping is not part of the
			// comparison.
			return NewTextBox.Font.Matches(Font) && NewTextBox.Color==Color && NewTextBox.Scroll==Scroll && NewTextBox.ScaleFontSize==ScaleFontSize;
		}

		/// <summary>
		/// Get the master image for the item
		/// </summary>
		public RenderImage GetEditorImage()
		{
			return ImageManager.Get("TextBox");
		}
		
		/// <summary>
		/// Get the name for this type of item
		/// </summary>
		public LangText GetEditorName()
		{
			return new LangText("~"+GetType().Name);
		}
		
		/// <summary>
		/// Get the xml string for this text box
		/// </summary>
		public string ToXml(string Name)
		{
			StringBuilder Xml = new StringBuilder();
			Xml.Append("\t\t<TextBox name=\""+Name.AttEncode()+"\"");
			// Each attribute is written only when it differs from its constructor default, so
			// omitting it reloads the same value. Booleans are written as "True" or "False", which
			// Convert.ToBoolean reads back.
			if (String.IsNullOrEmpty(MyFolder)==false)
			{
				Xml.Append(" folder=\""+MyFolder.AttEncode()+"\"");
			}
			if (MyColor!=RenderColors.Black)
			{
				Xml.Append(" color=\""+MyColor.FromColor()+"\"");
			}
			if (AllowWrap == false)
			{
				Xml.Append(" allowwrap=\""+AllowWrap+"\"");
			}
			if (Scroll == true)
			{
				Xml.Append(" scroll=\""+MyScroll+"\"");
			}
			if (ScaleFontSize == false)
			{
				Xml.Append(" scalefontsize=\""+MyScaleFontSize+"\"");
			}
			// The font's XML is appended before the tag closes, so it lands inside the opening
			// tag, where the XML constructor reads it back.
			Xml.Append(MyFont.ToXml());
			// The text is encoded as element content, which the XML constructor reads back through
			// InnerText.
			Xml.Append(" >"+MyText.XmlEncode()+"</TextBox>\r\n");
			return Xml.ToString();
		}

		// IListable implementation
		#region IListable
		public string SortName
		{
			get
			{
				// An empty or null text gives a null sort name.
				if (string.IsNullOrEmpty(MyText))
				{
					return null;
				}
				return MyText;
			}
		}
		#endregion
		
		#region IAnimatedObject
		public double GetEditorImageRatio()
		{
			return 1;
		}
		
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, Object State)
		{
			// The rectangle returned after drawing the script id replaces Box and becomes the text
			// area.
			Box = Art.DrawScriptId(Canvas, null, ScriptId, Art.TextHeight, TextBrush, Box);

			RenderBrush Brush = new RenderBrush(Color);
			Canvas.SaveState();
			Canvas.ClipRectangle(Box, GraphicsClipTypes.ClipChildren);
			// The preview forces top alignment on the box's own font while scrolling is on. The
			// old alignment is saved so it can be restored after rendering.
			VAligns OldVariables = MyFont.VerticalAlign;
			if (Scroll)
			{
				MyFont.VerticalAlign = VAligns.Top;
			}
			MyFont.Render(Canvas, Content, Brush, Box, 1, true, false, true, AllowWrap, ArtColors.CurrentGUI.GetAdjustBrush(0));
			MyFont.VerticalAlign = OldVariables;
			// Restoring the canvas state also removes the clip set above, and the brush made for
			// this call is disposed afterwards.
			Canvas.RestoreState();

			Brush.Dispose();
		}
		#endregion
	}
}
