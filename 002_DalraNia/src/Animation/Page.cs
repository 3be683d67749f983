/*
 * Represents a library item that holds a URL, a folder and two flags, ShowScrollbars and Preload.
 * The XML constructor reads these from optional attributes, ToXml writes them back, and the copy
 * constructor behind Duplicate copies them. The capability properties return fixed constants, so
 * callers can check what the item supports. Url, ShowScrollbars and Preload notify GlobalChange
 * only when their value actually changes, and RenderPreview draws a square thumbnail with the name
 * and script id beside it.
 */
using System;
using System.Text;
using System.Drawing;

using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Render;

using System.Xml;
using ZalneMex.Languages;

namespace DalraNia.Animation {
	internal class Page : ILibraryItem, IEditableObject {
		#region Declaration

		private string MyFolder;
		private string MyUrl;
		private bool MyShowScrollbars;
		private bool MyPreload;

		#endregion
		#region Constructors

		public Page() {
		}

		// Load from stream
		public Page(XmlNode N) {
			if (N.Attributes["folder"] != null) {
				MyFolder = N.Attributes["folder"].Value;
			}
			if (N.Attributes["url"] != null) {
				MyUrl = N.Attributes["url"].Value;
			}
			if (N.Attributes["showscrollbars"] != null) {
				MyShowScrollbars = Convert.ToBoolean(N.Attributes["showscrollbars"].Value);
			}
			if (N.Attributes["preload"] != null) {
				MyPreload = Convert.ToBoolean(N.Attributes["preload"].Value);
			}
		}

		// Duplicate
		public Page(Page NewPage) {
			// The source is read through its getters but the fields are written directly, so
			// making a duplicate raises no GlobalChange notification.
			MyUrl = NewPage.Url;
			MyShowScrollbars = NewPage.ShowScrollbars;
			MyPreload = NewPage.Preload;
			MyFolder = NewPage.Folder;
		}
		#endregion

		public double GetEditorImageRatio() {
			return 1;
		}

		#region Properties

		public bool HasScriptId {
			get { return true; }
		}

		public bool HasVerticalText {
			get { return false; }
		}

		public bool HasWebPage {
			get { return true; }
		}

		public bool HasOuterBorder {
			get { return false; }
		}

		public int RotateDivision {
			get { return 360; }
		}

		public bool AllowInTimeline {
			get { return false; }
		}

		public bool AllowReload {
			get { return false; }
		}

		public bool AllowRename {
			get { return true; }
		}

		public bool AllowSave {
			get { return false; }
		}

		public bool AllowInMovie {
			get { return true; }
		}

		public bool AllowConvertToImage {
			get { return false; }
		}

		public bool ContainsImages {
			get { return false; }
		}

		public bool ContainsImage(string Image) {
			return false;
		}

		public bool AllowFlip {
			get { return false; }
		}

		public bool AllowSkew {
			get { return false; }
		}

		public string Folder {
			get { return MyFolder; }
			set { MyFolder = value; }
		}

		public LibraryItemTypes Type {
			get { return LibraryItemTypes.Page; }
		}

		public ILibraryItem Duplicate() {		
			return new Page(this);
		}

		public Size DefaultSize {
			get { return new Size(250, 250); }
		}

		[
		Editable(Help = "~UrlHelp"),
		]
		public string Url {
			get { return MyUrl; }
			set {
				// Comparing first means that assigning the current value again sends no change
				// notification.
				if (MyUrl != value) {
					MyUrl = value;
					GlobalChange.ChangeValue(this, "Url");
				}
			}
		}

		[
		Editable(Help = "~ShowScrollbarsHelp"),
		]
		public bool ShowScrollbars {
			get { return MyShowScrollbars; }
			set {
				if (MyShowScrollbars != value) {
					MyShowScrollbars = value;
					GlobalChange.ChangeValue(this, "ShowScrollbars");
				}
			}
		}

		[
		Editable(Help = "~PreloadHelp"),
		]
		public bool Preload {
			get { return MyPreload; }
			set {
				if (MyPreload != value) {
					MyPreload = value;
					GlobalChange.ChangeValue(this, "Preload");
				}
			}
		}

		/// <summary>
		/// A Page carries no payload, so Value always reads null and any write is discarded.
		/// </summary>
		public object Value {
			get { return null; }
			set { }
		}
		#endregion
		#region Functions

		public void Dispose() {
		}

		public RenderImage GetEditorImage() {
			return ImageManager.Get("Page");
		}

		public LangText GetEditorName() {
			return new LangText("~" + this.GetType().Name);
		}

		public string ToXml(string Name) {
			StringBuilder SB = new StringBuilder();
			// Writes one self-closing Page element, indented by two tabs and ending in CRLF, with
			// string values passed through Tools.AttEncode. An empty folder or url and false flags
			// are left out, and the XML constructor reads them back as unset. For example, name
			// Home, url x and ShowScrollbars true give: name="Home" url="x" showscrollbars="True".
			SB.Append("\t\t<Page name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) {
				SB.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			}
			if (!string.IsNullOrEmpty(Url)) {
				SB.Append(" url=\"" + Tools.AttEncode(MyUrl) + "\"");
			}
			if (ShowScrollbars) {
				SB.Append(" showscrollbars=\"" + ShowScrollbars + "\"");
			}
			if (Preload) {
				SB.Append(" preload=\"" + Preload + "\"");
			}
			SB.Append(" />\r\n");
			return SB.ToString();
		}

		public string SortName {
			get { return null; }
		}

		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State) {
			// The thumbnail is a square of side Box.Height - 2 at the left of Box, and the shadow
			// is the same square moved two more pixels down and right. For Box (10,20,200,40), the
			// shadow is at (13,23) and the white square at (11,21), both 38 pixels wide.
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			Rectangle R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			Canvas.FillRectangle(RenderBrush.White, R);
			if (ShowScrollbars) {
				// With scrollbars on, a 4-pixel dark strip is drawn on the square's right edge.
				// The globe's box is then narrowed from width - 6 to width - 10 so it stays clear
				// of the strip (32 versus 28 pixels for a 38-pixel square).
				Canvas.FillRectangle(RenderBrush.DarkGray, new Rectangle(R.Right - 4, R.Top, 4, R.Height));
			}
			if (ShowScrollbars) {
				Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), new Rectangle(R.Left + 3, R.Top + 3, R.Width - 10, R.Height - 6));
			} else {
				Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), new Rectangle(R.Left + 3, R.Top + 3, R.Width - 6, R.Height - 6));
			}
			// The text area starts 4 pixels past the square and takes the rest of the width, which
			// is 200 - 4 - 40 = 156 for the Box above.
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}
		#endregion
	}



}
