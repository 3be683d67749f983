/*
 * Wraps an Audio object in a control. Loading and every playback method catch their exceptions,
 * store a localized message in MyError and report it through Tools.Track. Once MyError is set,
 * Play, PlayLoop, Stop, Pause and Resume do nothing, so HasError should be checked after
 * construction. Loop mode is a flag read by the Ending handler, which restarts playback and then
 * raises OnEnded. Dispose unhooks and disposes the Audio once and deletes any temporary file
 * written from a byte array.
 */
using System;
using System.IO;

using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex;

namespace DalraNia.AudioVideo {
	internal class AudioPlayer: BaseControl {
		/// <summary>
		/// Set by the first Dispose call, so the Audio is disposed at most once.
		/// </summary>
		private Boolean IsDead;
		/// <summary>
		/// Read by MySound_Ending to decide whether to restart; Play sets it false and PlayLoop
		/// sets it true.
		/// </summary>
		private Boolean Loop;

		public event VObject OnEnded;

		private string MyTempFile;
		private Audio MySound;

		public AudioPlayer() {
		}

		public AudioPlayer(byte[] Data) {
			try {
				// GetTempFileName creates an empty .tmp file on disk. The bytes are saved under
				// the same name ending in .mp3 instead, and only that .mp3 path is kept for
				// Dispose to delete.
				MyTempFile = Path.GetTempFileName();
				MyTempFile = MyTempFile.Replace(".tmp", ".mp3");
				Tools.SaveBytes(MyTempFile, Data);
				Load(MyTempFile);
			} catch (Exception E) {
				MyError = Lang.Get("ErrorOpenSound", E.Message);
				Tools.Track("Temp Exception (" + Tools.Version.Build + ") Sound " + E.Message);
			}
		}

		public AudioPlayer(string NewFilename) {
			Load(NewFilename);
		}

		public void Load(string NewFilename) {
			// Any previous Audio is unhooked and disposed first, so loading twice never leaves two
			// Ending handlers attached. If the new Audio fails to load, MySound stays null and
			// MyError is set.
			if (MySound != null) {
				MySound.Ending -= new VObject(MySound_Ending);
				MySound.Dispose();
				MySound = null;
			}
			try {
				MySound = new Audio(NewFilename);
				MySound.Ending += new VObject(MySound_Ending);
			} catch (Exception E) {
				MyError = Lang.Get("ErrorOpenSound", E.Message);
				Tools.Track("Temp Exception (" + Tools.Version.Build + ") Sound B " + E.Message);
			}
		}

		public double Duration {
			get {
				// With nothing loaded, Duration and CurrentPosition report 0 and position writes
				// are ignored.
				if (MySound == null) {
					return 0;
				}
				return MySound.Duration;
			}
		}

		public double CurrentPosition {
			get {
				if (MySound == null) {
					return 0;
				}
				return MySound.CurrentPosition;
			}
			set {
				if (MySound != null) {
					MySound.CurrentPosition = value;
				}
			}
		}

		public int Volume {
			get {
				// With no sound loaded, Volume reports 100 and ignores writes.
				if (MySound == null) {
					return 100;
				}
				return MySound.Volume;
			}
			set {
				if (MySound != null) {
					MySound.Volume = value;
				}
			}
		}

		private void MySound_Ending(object sender) {
			// In loop mode playback restarts before OnEnded is raised, so listeners get OnEnded at
			// the end of every pass.
			if (Loop) {
				PlayLoop();
			}
			if (OnEnded != null) {
				OnEnded(this);
			}
		}

		#region Properties

		private String MyError;
		public String Error {
			get {
				return MyError;
			}
		}

		/// <summary>
		/// Returns true if is an error
		/// </summary>
		public Boolean HasError {
			get {
				return MyError != null;
			}
		}



		#endregion
		#region Functions

		/// <summary>
		/// Start to play sound
		/// </summary>
		public void Play() {
			// Clears loop mode first, so a one-shot Play cancels an earlier PlayLoop. The first
			// failure is kept in MyError and makes every later playback call do nothing.
			Loop = false;
			if (MyError == null && MySound != null) {
				try {
					MySound.Play();
				} catch (Exception E) {
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") Play Sound " + E.Message);
				}
			}
		}

		public void Play(double Value) {
			// Works like Play but passes Value through to Audio.Play.
			Loop = false;
			if (MyError == null && MySound != null) {
				try {
					MySound.Play(Value);
				} catch (Exception E) {
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") PLay Sound " + E.Message);
				}
			}
		}
		/// <summary>
		/// Start to play sound
		/// </summary>
		public void PlayLoop() {
			// Setting Loop before starting means the Ending handler will restart playback at each
			// end.
			Loop = true;
			if (MyError == null && MySound != null) {
				try {
					MySound.Play();
				} catch (Exception E) {
					MyError = Lang.Get("ErrorPlaySound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") PLay Loop Sound " + E.Message);
				}
			}
		}

		public static void PreloadAudio() {
			Audio.PreloadAudio();
		}

		/// <summary>
		/// Stop to play sound
		/// </summary>
		public void Stop() {
			// Stop leaves the Loop flag unchanged.
			if (MyError == null && MySound != null) {
				try {
					MySound.Stop();
				} catch (Exception E) {
					MyError = Lang.Get("ErrorStopSound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") Stop Sound " + E.Message);
				}
			}
		}

		/// <summary>
		/// Pause sound
		/// </summary>
		public void Pause() {
			if (MyError == null && MySound != null) {
				try {
					MySound.Pause();
				} catch (Exception E) {
					MyError = Lang.Get("ErrorPauseSound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") Pause Sound " + E.Message);
				}
			}
		}

		/// <summary>
		/// Restart from pause
		/// </summary>
		public void Resume() {
			if (MyError == null && MySound != null) {
				try {
					MySound.Resume();
				} catch (Exception E) {
					MyError = Lang.Get("ErrorResumeSound", E.Message);
					Tools.Track("Temp Exception (" + Tools.Version.Build + ") Resume Sound " + E.Message);
				}
			}

		}

		protected override void Dispose(bool disposing) {
			// IsDead stops a second Dispose call from disposing the Audio again. The Ending
			// handler is removed before disposal, so Audio no longer holds a delegate back to this
			// player.
			if (!IsDead) {
				if (MyError == null && MySound != null) {
					try {
						Loop = false;
						MySound.Ending -= new VObject(MySound_Ending);
						MySound.Dispose();
					} catch (Exception E) {
						MyError = Lang.Get("ErrorDisposeSound", E.Message);
						Tools.Track("Temp " + Tools.PlatformCode + " Dispose Sound " + E.Message);
					}
				}
				IsDead = true;
			}

			// File.Exists returns false for a null path, so a player built from a filename skips
			// the delete. Any failure to delete is swallowed.
			if (File.Exists(MyTempFile)) {
				try {
					File.Delete(MyTempFile);
				} catch {
					
				}
			}
			base.Dispose(disposing);
		}
		#endregion


	}
}
