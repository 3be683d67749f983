/*
 * Holds a Script value as a library item tied to an optional source file, with the same load,
 * copy, save and preview cycle as the other file-backed items. The constructor takes the script
 * text as a string and reads the folder, source and link mode from XML attributes; ToXml writes
 * only those attributes back. Unlike the CSS and XML items, this one reports AllowInTimeline as
 * false. The Script property raises a change notification on assignment, while Value swaps the
 * script silently.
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
	internal class ScriptFile : ILibraryItem, IEditableObject
	{
		string MyFolder;
		Script MyScriptFile = new ZalneMex.CustomValues.Script();

		/// <summary>
		/// Stays External when the XML has no linkfile attribute or an unparsable one, which
		/// matches ToXml leaving External unwritten.
		/// </summary>
		LinkFileTypes MyLinkFile = LinkFileTypes.External;
		string MySource;
        public double GetEditorImageRatio()
        {
            return 0.15;
        }
        public ScriptFile(XmlNode N, string NewScriptFile)
		{
			MyScriptFile = new ZalneMex.CustomValues.Script(NewScriptFile);
			// A null node is accepted and yields an item with only the script text, no folder or
			// source, and External linking.
			if (N != null)
			{
				if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
				if (N.Attributes["source"] != null) MySource = N.Attributes["source"].Value;
				if (N.Attributes["linkfile"] != null)
				{
					try
					{
						// The parse ignores case; any exception is swallowed, so a bad attribute
						// never stops the item from loading.
						MyLinkFile = (LinkFileTypes)Enum.Parse(typeof(LinkFileTypes), N.Attributes["linkfile"].Value, true);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Copies the folder, source, link mode and script value from the other item's public
		/// members.
		/// </summary>
		public ScriptFile(ScriptFile NewScriptFile)
		{
			MyScriptFile = (ZalneMex.CustomValues.Script)NewScriptFile.Value;
			MyFolder = NewScriptFile.Folder;
			MySource = NewScriptFile.Source;
			MyLinkFile = NewScriptFile.LinkFile;
		}

		#region IGeneralObject Members
		/// <summary>
		/// Reload is offered only when a non-empty source path names an existing file at the moment
		/// of the call.
		/// </summary>
		public bool AllowReload { get { return !string.IsNullOrEmpty(Source) && File.Exists(Source); } }
		public bool HasScriptId { get { return false; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		public int RotateDivision { get { return 0; } }
		public bool AllowInTimeline { get { return false; } }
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

		[Editable(Help = "~EditScriptHelp")]
		public Script Script
		{
			get
			{
				return MyScriptFile;
			}
			set
			{
				// Only a value that differs by != is stored and announced under the name "Script".
				if (MyScriptFile != value)
				{
					MyScriptFile = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Script");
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

		/// <summary>
		/// Shown read-only; the attribute lists SourceExists as its requirement.
		/// </summary>
		[Editable(ReadOnly=true, Requires=new string[] { "SourceExists" })]
		public string Source { get { return MySource; } set { MySource = value; } }

		public LibraryItemTypes Type { get { return LibraryItemTypes.ScriptFile; } }
		public ILibraryItem Duplicate()
		{
			return new ScriptFile(this);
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

		public object Value { get { return MyScriptFile; } set { MyScriptFile = (ZalneMex.CustomValues.Script)value; } }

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
			// Attribute values go through AttEncode; the link mode is written by its enum name,
			// which the constructor parses back.
			sb.Append("\t\t<ScriptFile name=\"" + ZalneMex.Tools.AttEncode(Name) + "\"");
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
			return ImageManager.Get("Script");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}

		public void RenderPreview(ZalneMex.Render.RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, ZalneMex.Render.RenderBrush TextBrush, object State)
		{
			// A null Name still gets a label when ScriptId is set, because concatenating null with
			// a string yields just the appended text.
			if (!string.IsNullOrEmpty(ScriptId)) Name += "\r\n\"" + ScriptId + "\"";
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
