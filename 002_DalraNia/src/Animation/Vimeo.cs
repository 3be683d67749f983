/*
 * Represents a video library item made of a video id, loop and autoplay flags, and a folder. The
 * XML constructor reads optional attributes, and the copy constructor backs Duplicate. The setters
 * notify GlobalChange only on a real change, and ToXml writes a Vimeo element. RenderPreview draws
 * a black square holding a white play symbol, with the name and script id to its right.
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
	internal class Vimeo : ILibraryItem, IEditableObject {
		#region Declaration

		private string MyFolder;
		private string MyVideoId;
		private bool MyLoop;
		private bool MyAutoPlay;

		#endregion
		#region Constructors

		public Vimeo() {
		}

		// Load from stream
		public Vimeo(XmlNode N) {
			// A missing attribute keeps its default (null or false). The loop and autoplay values
			// must parse with Convert.ToBoolean, or the constructor throws FormatException.
			if (N.Attributes["folder"] != null) {
				MyFolder = N.Attributes["folder"].Value;
			}
			if (N.Attributes["videoid"] != null) {
				MyVideoId = N.Attributes["videoid"].Value;
			}
			if (N.Attributes["loop"] != null) {
				MyLoop = Convert.ToBoolean(N.Attributes["loop"].Value);
			}
			if (N.Attributes["autoplay"] != null) {
				MyAutoPlay = Convert.ToBoolean(N.Attributes["autoplay"].Value);
			}
		}

		// Duplicate
		public Vimeo(Vimeo NewVimeo) {
			// Copies the values into the fields directly, so a duplicate raises no change
			// notification.
			MyVideoId = NewVimeo.VideoId;
			MyLoop = NewVimeo.Loop;
			MyAutoPlay = NewVimeo.AutoPlay;
			MyFolder = NewVimeo.Folder;
		}

		#endregion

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
			get { return LibraryItemTypes.Vimeo; }
		}

		public ILibraryItem Duplicate() {		
			return new Vimeo(this);
		}

		public Size DefaultSize {
			get { return new Size(300, 200); }
		}

		[
		Editable(Help = "~VideoIdHelp"),
		]
		public string VideoId {
			get { return MyVideoId; }
			set {
				if (MyVideoId != value) {
					MyVideoId = value;
					// The change is reported under the name Id, not VideoId.
					GlobalChange.ChangeValue(this, "Id");
				}
			}
		}

		[
		Editable(Help = "~VimeoLoopHelp"),
		]
		public bool Loop {
			get { return MyLoop; }
			set {
				if (MyLoop != value) {
					MyLoop = value;
					GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}

		[
		Editable(Help = "~VimeoAutoPlayHelp"),
		]
		public bool AutoPlay {
			get { return MyAutoPlay; }
			set {
				if (MyAutoPlay != value) {
					MyAutoPlay = value;
					GlobalChange.ChangeValue(this, "AutoPlay");
				}
			}
		}

		/// <summary>
		/// Vimeo carries no payload, so Value always reads null and any write is ignored.
		/// </summary>
		public object Value {
			get { return null; }
			set { }
		}
		#endregion
		#region Functions

		public void Dispose() {
		}

		public string SortName {
			get { return null; }
		}

		public RenderImage GetEditorImage() {
			return ImageManager.Get("Vimeo");
		}

		public LangText GetEditorName() {
			return new LangText("~" + this.GetType().Name);
		}

		public string ToXml(string Name) {
			StringBuilder SB = new StringBuilder();
			SB.Append("\t\t<Vimeo name=\"" + Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) {
				SB.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			}
			if (!string.IsNullOrEmpty(VideoId)) {
				SB.Append(" videoid=\"" + Tools.AttEncode(MyVideoId) + "\"");
			}
			// Unlike folder and videoid, loop and autoplay are always written, as True or False,
			// e.g. loop="False" autoplay="True". The XML constructor reads these values back with
			// Convert.ToBoolean.
			SB.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\"");
			SB.Append(" />\r\n");
			return SB.ToString();
		}

		public double GetEditorImageRatio() {
			return 1;
		}

		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State) {
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			// Uses the same square layout as the page preview: for a Box 40 pixels high, the black
			// square is 38 pixels wide, 1 pixel inside Box.
			Rectangle R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			Canvas.FillRectangle(RenderBrush.Black, R);

			// The play symbol is inset 3 pixels on each side, so it fills 32 by 32 pixels of a
			// 38-pixel square.
			Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Play, new RectangleF(R.Left + 3, R.Top + 3, R.Width - 6, R.Height - 6)));
			// The text starts 4 pixels to the right of the square and fills the remaining width.
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}
		#endregion
	}



}
