/*
 * Holds a sound library entry in one of two modes: embedded, with the MP3 bytes in memory, or a
 * link, with the audio given by an MP3 URL. The byte-array constructor makes an embedded item,
 * while the parameterless and XML constructors make links. IsLink then decides the item Type, the
 * XML element name, the editor icon and name, and, through the Requires lists, which properties
 * the editor shows. For embedded sound, GetWaveData starts one background conversion through
 * temporary files that fills the waveform list and the duration. Setting Sound discards that
 * cached data so it is built again.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using System.Xml;

using ZalneMex;
using System.Text;
using System.Drawing;
using ZalneMex.Languages;

namespace DalraNia.Animation {

	/// <summary>
	/// Sound data items
	/// </summary>
	/// <remarks>
	/// Contains byte[] of MP3
	/// </remarks>
	internal class SoundItem : ILibraryItem, IEditableObject, IDisposable {
		/// <summary>
		/// MP3 bytes of an embedded item; the link constructors leave this unset.
		/// </summary>
		private byte[] MySound;
		private string MyFolder;
		private string MySource;
		/// <summary>
		/// Waveform points filled in by CollectWaveData on a worker thread. This is null until that
		/// thread finishes, and it is cleared again whenever Sound changes.
		/// </summary>
		private List<int> MyWaveImage;
		private bool MyIsLink;
		/// <summary>
		/// Set as soon as wave collection starts, so GetWaveData launches only one collection for
		/// each Sound value.
		/// </summary>
		private bool MyDrawn;
		private double MySeconds;

		private String MyMP3Url = "";

		public SoundItem(byte[] NewSound) {
			MySound = NewSound;
		}

		public SoundItem() {
			MyIsLink = true;
		}

		// Load from stream
		public SoundItem(XmlNode N) {
			// An item loaded here is always a link, and mp3url is the only attribute this
			// constructor reads.
			MyIsLink = true;
			if (N.Attributes["mp3url"] != null) {
				MyMP3Url = N.Attributes["mp3url"].Value;
			}
		}

		// Duplicate
		public SoundItem(SoundItem NewSound) {
			if (NewSound.IsLink) {
				MyIsLink = true;
				MyMP3Url = NewSound.MP3Url;				
			} else {
				// An embedded duplicate gets its own clone of the byte array, so changing one
				// item's bytes leaves the other unchanged. This requires the source item to have
				// bytes.
				MySound = (byte[])((byte[])NewSound.Value).Clone();
			}
			MyFolder = NewSound.Folder;
			MySource = NewSound.Source;
		}

		public bool IsLink {
			get {
				return MyIsLink;
			}
		}

		public bool AllowReload {
			// Reload is offered only when a source path is recorded and that file still exists on
			// disk.
			get { return !string.IsNullOrEmpty(Source) && File.Exists(Source); }
		}

		public bool HasScriptId {
			get { return false; }
		}

		public bool HasVerticalText {
			get { return false; }
		}

		public bool HasWebPage {
			get { return false; }
		}

		public bool HasOuterBorder {
			get { return false; }
		}

		public int RotateDivision {
			get { return 0; }
		}

		public bool AllowInTimeline {
			get { return true; }
		}

		public bool AllowRename {
			get { return true; }
		}

		public bool AllowSave {
			get { return true; }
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

		[
		Editable(Custom = true, Icon = "Wave", Help = "~EditSoundHelp", Requires = new string[] { "!IsLink" }),
		]
		public byte[] Sound {
			get { return MySound; }
			set {
				// This is a reference comparison, so a different array with the same contents
				// still counts as a change. A change clears the waveform, the duration and Drawn,
				// so the next GetWaveData call collects them again.
				if (MySound != value) {
					MySound = value;
					MyWaveImage = null;
					MySeconds = 0;
					Drawn = false;
					GlobalChange.ChangeValue(this, "Sound");
				}
			}
		}

		public Boolean SourceExists {
			get {
				return MySource != null && File.Exists(MySource);
			}
		}

		[
		Editable(ReadOnly = true, Requires = new string[] { "SourceExists", "!IsLink"}),
		]
		public string Source {
			get { return MySource; }
			set {
				MySource = value;
			}
		}

		[
		Editable(Requires = new string[] { "IsLink" }, Help = "~MP3UrlHelp"),
		]
		public String MP3Url {
			get { return MyMP3Url; }
			set {
				if (MyMP3Url != value) {
					MyMP3Url = value;
					GlobalChange.ChangeValue(this, "MP3Url");
				}
			}
		}

		public LibraryItemTypes Type {
			get { 
				if (MyIsLink) {
					return LibraryItemTypes.SoundLink;
				}
				return LibraryItemTypes.Sound; 
			}
		}

		public ILibraryItem Duplicate() {
			return new SoundItem(this);
		}

		public Size DefaultSize {
			get { return new Size(100, 100); }
		}

		public Int32 ValueLength {
			get {
				if (MySound == null) {
					return 0;
				}
				return MySound.Length;
			}
		}

		public object Value {
			get { return MySound; }
			// Writes the field directly, with none of the Sound setter's cache reset or
			// notification. A value that is not a byte[] throws InvalidCastException.
			set { MySound = (byte[])value; }
		}

		public void Dispose() {
			if (MySound != null) {
				MySound = null;
			}
		}

		public string ToXml(string Name) {
			StringBuilder SB = new StringBuilder();
			// The element is SoundLink or Sound depending on IsLink. An empty folder, source or
			// mp3url is left out, and the sound bytes are not part of this element.
			if (IsLink) {
				SB.Append("\t\t<SoundLink name=\"" + Tools.AttEncode(Name) + "\"");
			} else {
				SB.Append("\t\t<Sound name=\"" + Tools.AttEncode(Name) + "\"");
			}
			if (!string.IsNullOrEmpty(MyFolder)) {
				SB.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
			}
			if (!string.IsNullOrEmpty(MySource)) {
				SB.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
			}
			if (!string.IsNullOrEmpty(MyMP3Url)) {
				SB.Append(" mp3url=\"" + Tools.AttEncode(MyMP3Url) + "\"");
			}
			SB.Append(" />\r\n");
			return SB.ToString();
		}

		public RenderImage GetEditorImage() {
			if (IsLink) {
				return ImageManager.Get("SoundLink");
			}
			return ImageManager.Get("Sound");
		}

		public LangText GetEditorName() {
			if (IsLink) {
				return new LangText("~SoundLink");
			}
			return new LangText("~Sound");
		}

		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State) {
			// A script id is added on a second line in quotes: Name Beep with ScriptId b1 shows as
			// Beep, then "b1" on the next line.
			if (!string.IsNullOrEmpty(ScriptId)) {
				Name = Name + "\r\n\"" + ScriptId + "\"";
			}
			if (Name != null) {
				Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new Rectangle(Box.Left + 4, Box.Top, Box.Width - 4, Box.Height));
			}
		}

		/// <summary>
		/// This explicit IDisposable version runs when the item is disposed through the interface,
		/// and unlike the public Dispose it also drops the waveform cache.
		/// </summary>
		void IDisposable.Dispose() {
			if (MySound != null) {
				MySound = null;
			}
			if (MyWaveImage != null) {
				MyWaveImage = null;
			}
		}

		private bool Drawn {
			get {
				return MyDrawn;
			}
			set {
				MyDrawn = value;
			}
		}

		/// <summary>
		/// Collect data for drawing sound wave
		/// </summary>
		public List<int> GetWaveData() {
			// A link has no local bytes, so it gets an empty list. Otherwise the first call starts
			// CollectWaveData on another thread and returns at once. Callers get null, or whatever
			// data is already cached, until that thread assigns MyWaveImage and raises
			// ChangeThreadValue with WaveImage.
			if (IsLink) {
				return new List<int>();
			}
			if (!Drawn) {
				Drawn = true;
				ZalneMex.SafeThread.Start(new VEmpty(CollectWaveData));
			}
			return MyWaveImage;
		}



		public string SortName {
			get { return null; }
		}

		public double Seconds {
			get {
				return MySeconds;
			}
		}

		private void CollectWaveData() {
			// This runs on the worker thread. The lock on the type blocks every SoundItem
			// instance, because each one uses the same fixed Temp.mp3 and Temp.wav paths in the
			// temp folder. Without it, two items converting at once could overwrite each other's
			// files.
			if (MySound != null) {
				try {
					lock (typeof(SoundItem)) {
						string TempFolder = SystemInformation.TempFolder + Path.DirectorySeparatorChar;
						string Fsound = TempFolder + "Temp.mp3";
						string FSoundWav = TempFolder + "Temp.wav";

						Tools.SaveBytes(Fsound, MySound);

						// The MP3 is first decoded to a WAV file. WaveFile then reads the drawing
						// points from it and writes the duration into MySeconds through the ref
						// argument.
						Exporters.Lame.MP3ToWav(Fsound, FSoundWav);

						Exporters.WaveFile RWR = new Exporters.WaveFile(FSoundWav);
						MyWaveImage = RWR.GetDrawData(ref MySeconds);
					}
				} catch {
					//For bug when file temporarily deleted
				}

				// This is raised even when the conversion failed. In that case MyWaveImage keeps
				// its old value and Drawn stays true, so no new attempt is made until Sound is set
				// again.
				GlobalChange.ChangeThreadValue(this, "WaveImage");
			}
		}

		public double GetEditorImageRatio() {
			return 0.2;
		}
	}
}
