/*
 * Wraps a CSS value as a library item that can be linked to a file on disk, edited, duplicated,
 * saved as XML and previewed by name. The constructor reads the folder, source path and link mode
 * from an XML element, while the CSS text arrives as a separate string. ToXml writes those same
 * attributes back and leaves out any that still hold their defaults. The editor reads and sets the
 * CSS through the CSS and Value properties, but only the CSS setter raises a change notification.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using ZalneMex.Controls;
using DalraNia.Controls;
using Microsoft.Win32;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using ZalneMex.Languages;

namespace DalraNia.Animation
{
	internal class CSSFile : ILibraryItem, IEditableObject
	{
		string MyFolder;
		CSS MyCSSFile = new ZalneMex.CustomValues.CSS();

		/// <summary>
		/// External is the default link mode; ToXml omits the linkfile attribute for it, so a
		/// missing attribute on load restores the same value.
		/// </summary>
		LinkFileTypes MyLinkFile = LinkFileTypes.External;
		string MySource;
        public double GetEditorImageRatio()
        {
            return 0.15;
        }
        public CSSFile(XmlNode N, string NewCSSFile)
		{
			MyCSSFile = new ZalneMex.CustomValues.CSS(NewCSSFile);
			if (N != null)
			{
				if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
				if (N.Attributes["source"] != null) MySource = N.Attributes["source"].Value;
				if (N.Attributes["linkfile"] != null)
				{
					try
					{
						// Matching ignores case; an unknown name throws inside Enum.Parse and the
						// empty catch leaves the External default in place.
						MyLinkFile = (LinkFileTypes)Enum.Parse(typeof(LinkFileTypes), N.Attributes["linkfile"].Value, true);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Builds the copy from the other item's public properties; Duplicate relies on this
		/// constructor.
		/// </summary>
		public CSSFile(CSSFile NewCSSFile)
		{
			MyCSSFile = (ZalneMex.CustomValues.CSS)NewCSSFile.Value;
			MyFolder = NewCSSFile.Folder;
			MySource = NewCSSFile.Source;
			MyLinkFile = NewCSSFile.LinkFile;
		}

		#region IGeneralObject Members
		/// <summary>
		/// Also rejects an empty path before touching the file system, whereas SourceExists checks
		/// only for null.
		/// </summary>
		public bool AllowReload { get { return !string.IsNullOrEmpty(Source) && File.Exists(Source); } }
		public bool HasScriptId { get { return false; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		public int RotateDivision { get { return 0; } }
		public bool AllowInTimeline { get { return true; } }
		public bool AllowRename { get { return true; } }
		public bool AllowSave { get { return true; } }
		public bool AllowInMovie { get { return false; } }
		public bool AllowConvertToImage { get { return false; } }
		public bool ContainsImages { get { return false; } }
		public bool ContainsImage(string Image) { return false; }
		public bool AllowFlip { get { return false; } }
		public bool AllowSkew { get { return false; } }
		#endregion

		#region ILibraryItem Members
		public string Folder { get { return MyFolder; } set { MyFolder = value; } }

		[Editable(Help = "~EditCSSHelp")]
		public CSS CSS
		{
			get
			{
				return MyCSSFile;
			}
			set
			{
				// Notifies listeners with the property name only when the value differs by !=, so
				// assigning the current value is silent.
				if (MyCSSFile != value)
				{
					MyCSSFile = value;
					ZalneMex.GlobalChange.ChangeValue(this, "CSS");
				}
			}
		}

        public bool SourceExists
        {
            get
            {
                return MySource != null && File.Exists(MySource);
            }
        }

		[Editable]
		public LinkFileTypes LinkFile 
		{
			get
			{
				return MyLinkFile;
			}
			set
			{
				MyLinkFile = value;
			}
		}

		[Editable(ReadOnly= true, Requires = new string[] { "SourceExists" })]
		public string Source { get { return MySource; } set { MySource = value; } }

		public LibraryItemTypes Type { get { return LibraryItemTypes.CSSFile; } }
		public ILibraryItem Duplicate()
		{
			return new CSSFile(this);
		}

		public System.Drawing.Size DefaultSize
		{
			get
			{
				return new Size(100, 100);
			}
		}
		#endregion

		#region IValueObject Members

		/// <summary>
		/// Assigning here skips the change notification the CSS setter raises; an object of another
		/// type makes the cast throw.
		/// </summary>
		public object Value { get { return MyCSSFile; } set { MyCSSFile = (ZalneMex.CustomValues.CSS)value; } }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region ILibraryItem ILibraryItem Members
		public string ToXml(string Name)
		{
			StringBuilder sb = new StringBuilder();
			// Name is passed in by the caller rather than stored on the item, and the CSS text
			// itself is not written into this self-closing element.
			sb.Append("\t\t<CSSFile name=\"" + ZalneMex.Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) sb.Append(" folder=\"" + ZalneMex.Tools.AttEncode(MyFolder) + "\"");
			if (!string.IsNullOrEmpty(MySource)) sb.Append(" source=\"" + ZalneMex.Tools.AttEncode(MySource) + "\"");
			if (LinkFile != LinkFileTypes.External) sb.Append(" linkfile=\"" + MyLinkFile.ToString() + "\"");
			sb.Append(" />\r\n");
			return sb.ToString();
		}
		#endregion

		#region IEditableObject Members


		public ZalneMex.Render.RenderImage GetEditorImage()
		{
			return ImageManager.Get("CSSFile");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		public void RenderPreview(ZalneMex.Render.RenderGraphics Canvas, Rectangle Box, string Name, string CSSId, ZalneMex.Render.RenderBrush TextBrush, object State)
		{
			// For Name "Main" and CSSId "hdr" the label becomes Main, a line break, then "hdr" in
			// quotes; the text box starts 4 pixels in from the left edge.
			if (!string.IsNullOrEmpty(CSSId)) Name += "\r\n\"" + CSSId + "\"";
			if (Name != null)
			{
				Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new System.Drawing.Rectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
			}
		}
		#endregion

		#region ILibraryItem ILibraryItem Members

		public string SortName { get { return null; } }
		#endregion
	}
}
