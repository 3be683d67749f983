/*
 * Represents an XML data source as a library item that can point at a file on disk, be edited,
 * duplicated, written out as XML and drawn as a text label. Its link mode uses LinkOnlyFileTypes
 * rather than the LinkFileTypes of the CSS and script items. Otherwise the load and save
 * attributes match theirs: the constructor reads folder, source and linkfile, and ToXml writes
 * them. The XML content arrives as a constructor string and is reached through the XML or Value
 * properties.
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
	internal class XMLFile : ILibraryItem, IEditableObject
	{
		string MyFolder;
		XMLSource MyXMLFile = new ZalneMex.CustomValues.XMLSource();

		/// <summary>
		/// External is both the starting value and the one ToXml leaves out, so absent or
		/// unparsable attributes load back as External.
		/// </summary>
		LinkOnlyFileTypes MyLinkFile = LinkOnlyFileTypes.External;
		string MySource;
        public double GetEditorImageRatio()
        {
            return 0.15;
        }
        public XMLFile(XmlNode N, string NewXMLFile)
		{
			MyXMLFile = new ZalneMex.CustomValues.XMLSource(NewXMLFile);
			// A null node gives an item holding just the XML text.
			if (N != null)
			{
				if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
				if (N.Attributes["source"] != null) MySource = N.Attributes["source"].Value;
				if (N.Attributes["linkfile"] != null)
				{
					try
					{
						// Only names in LinkOnlyFileTypes parse, ignoring case; anything else
						// throws and is swallowed, keeping External.
						MyLinkFile = (LinkOnlyFileTypes)Enum.Parse(typeof(LinkOnlyFileTypes), N.Attributes["linkfile"].Value, true);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Used by Duplicate; copies every field through the other item's public properties.
		/// </summary>
		public XMLFile(XMLFile NewXMLFile)
		{
			MyXMLFile = (ZalneMex.CustomValues.XMLSource)NewXMLFile.Value;
			MyFolder = NewXMLFile.Folder;
			MySource = NewXMLFile.Source;
			MyLinkFile = NewXMLFile.LinkFile;
		}

		#region IGeneralObject Members
		/// <summary>
		/// The empty-string check runs first, so File.Exists is only reached for a real path.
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

		[Editable(Help = "~EditXMLHelp")]
		public XMLSource XML
		{
			get
			{
				return MyXMLFile;
			}
			set
			{
				// Change listeners hear about "XML" only when the assigned value differs by !=.
				if (MyXMLFile != value)
				{
					MyXMLFile = value;
					ZalneMex.GlobalChange.ChangeValue(this, "XML");
				}
			}
		}

        public bool SourceExists
        {
            get
            {
                // Backs the requirement on the Source editor attribute below; unlike AllowReload,
                // it checks only for null.
                return MySource != null && File.Exists(MySource);
            }
        }

		[Editable]
		public LinkOnlyFileTypes LinkFile 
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

		public LibraryItemTypes Type { get { return LibraryItemTypes.XMLFile; } }
		public ILibraryItem Duplicate()
		{
			return new XMLFile(this);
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
		/// Sets the XML without raising the change that the XML property raises; a value of another
		/// type makes the cast throw.
		/// </summary>
		public object Value { get { return MyXMLFile; } set { MyXMLFile = (ZalneMex.CustomValues.XMLSource)value; } }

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
			sb.Append("\t\t<XMLFile name=\"" + ZalneMex.Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) sb.Append(" folder=\"" + ZalneMex.Tools.AttEncode(MyFolder) + "\"");
			// Empty folder and source values are left out rather than written as empty attributes.
			if (!string.IsNullOrEmpty(MySource)) sb.Append(" source=\"" + ZalneMex.Tools.AttEncode(MySource) + "\"");
			if (LinkFile != LinkOnlyFileTypes.External) sb.Append(" linkfile=\"" + MyLinkFile.ToString() + "\"");
			sb.Append(" />\r\n");
			return sb.ToString();
		}
		#endregion

		#region IEditableObject Members


		public ZalneMex.Render.RenderImage GetEditorImage()
		{
			return ImageManager.Get("XMLFile");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		public void RenderPreview(ZalneMex.Render.RenderGraphics Canvas, Rectangle Box, string Name, string XMLId, ZalneMex.Render.RenderBrush TextBrush, object State)
		{
			// The id goes on its own line in quotes below the name; with an empty id only the name
			// is drawn, inset 4 pixels.
			if (!string.IsNullOrEmpty(XMLId)) Name += "\r\n\"" + XMLId + "\"";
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
