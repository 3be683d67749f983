/*
 * Keeps one playback state per sprite that shows a timeline, advances those states over time and
 * plays sounds at each whole frame they reach. GetIdDetails(Sprite) creates states lazily from the
 * timeline data's AutoPlay and Speed and also indexes them by script id, so script-facing methods
 * such as GotoAndPlay, PlayClip and Stop can find them by name. Update moves every visible,
 * playing state forward and handles clip ends, loops and scene bounds. PlaySounds, called
 * separately, fires sounds when a state's integer frame changes, and both methods run under a lock
 * on the instance. Reset drops all states so they are rebuilt with current settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.AudioVideo;

namespace DalraNia.Animation
{
	internal class Timeline : ILibraryItem, IEditableObject, IAnimatedObject
	{
		string MyFolder;
		TimelineData MyData;

		/// <summary>
		/// Owns every state; Update and PlaySounds walk this dictionary.
		/// </summary>
		Dictionary<Sprite, TimelineState> MyDetails = new Dictionary<Sprite, TimelineState>();
		/// <summary>
		/// Holds only the first state registered for each script id, and sprites with no id share
		/// the empty key, so an id lookup reaches one sprite per id.
		/// </summary>
		Dictionary<string, TimelineState> MyIdDetails = new Dictionary<string, TimelineState>();

		public Timeline(Movie NewParent)
		{
			MyData = new TimelineData(NewParent);
		}

		public Timeline(Movie NewParent, XmlNode N)
		{
			// Only the first Data child is read; if there is none, the data stays null.
			if (N.Attributes["folder"] != null) MyFolder = N.Attributes["folder"].Value;
			for (XmlNode n = N.FirstChild; n != null; n = n.NextSibling)
			{
				if (n.Name == "Data")
				{
					MyData = new TimelineData(NewParent, n);
					break;
				}
			}
		}

		public Timeline(Timeline NewTimeline)
		{
			// Playback states are not carried over; the copy starts with empty dictionaries.
			MyData = NewTimeline.TimelineData.Duplicate();
			MyFolder = NewTimeline.Folder;
		}

		#region IGeneralObject Members
		public bool HasScriptId { get { return true; } }
		public bool HasVerticalText { get { return false; } }
		public bool HasWebPage { get { return false; } }
		public bool HasOuterBorder { get { return false; } }
		public int RotateDivision { get { return 0; } }
		public bool AllowInTimeline { get { return false; } }
		public bool AllowReload { get { return false; } }
		public bool AllowRename { get { return true; } }
		public bool AllowSave { get { return false; } }
		public bool AllowInMovie { get { return true; } }
		public bool AllowConvertToImage { get { return false; } }
		public bool ContainsImages { get { return false; } }
		public bool ContainsImage(string Image) { return false; }
		public bool AllowFlip { get { return true; } }
		public bool AllowSkew { get { return false; } }
		#endregion

		public void AddState(Sprite NewSprite)
		{
			GetIdDetails(NewSprite);
		}

		public TimelineState GetIdDetails(Sprite S)
		{

			if (!MyDetails.ContainsKey(S))
			{
				// A fresh state starts at frame 0 and plays only if AutoPlay is set, at the
				// timeline's speed.
				TimelineState D = new TimelineState();
				D.Playing = TimelineData.AutoPlay;
				D.Speed = TimelineData.Speed;
				MyDetails.Add(S, D);
				if (!string.IsNullOrEmpty(S.ScriptId))
				{
					if (!MyIdDetails.ContainsKey(S.ScriptId)) MyIdDetails.Add(S.ScriptId, D);
				}
				else
				{
					if (!MyIdDetails.ContainsKey("")) MyIdDetails.Add("", D);
				}
				return D;
			}

			return MyDetails[S];
		}

		public TimelineState GetIdDetails(string NewId)
		{
			// Null is treated as the empty id, which reaches the first sprite added without a
			// script id; an unknown id returns null, which each caller below treats as a no-op or
			// a zero result.
			if (NewId == null) NewId = "";
			if (MyIdDetails.ContainsKey(NewId))
			{
				return MyIdDetails[NewId];
			}
			else
			{
				return null;
			}
		}

		public void GotoAndPlay(string ScriptID, double Value)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = false;
				D.Frame = Value;
				D.Playing = true;
			}
		}
		public void GotoAndStop(string ScriptID, double Value)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = false;
				D.Frame = Value;
				D.Playing = false;
			}
		}
		public double GetTime(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				return D.Frame;
			}
			else
			{
				return 0;
			}
		}

		public int GetFrame(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				// Truncates toward zero, so frame 12.9 reports 12.
				return (int)D.Frame;
			}
			else
			{
				return 0;
			}
		}

		public void SetFrame(string ScriptID, int Value)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.Frame = Value;
			}
		}

		public double GetSpeed(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				return D.Speed;
			}
			else
			{
				return 0;
			}
		}

		public void SetSpeed(string ScriptID, double Value)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.Speed = Value;
			}
		}

		public void SetTime(string ScriptID, double Value)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.Frame = Value;
			}
		}

		public void PlayClip(string ScriptID, double Start, double End)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = true;
				D.InClipLoop = false;
				D.Frame = Start;
				D.StartFrame = Start;
				D.EndFrame = End;
				D.Playing = true;
			}
		}
		public void PlayLoop(string ScriptID, double Start, double End)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = true;
				D.Frame = Start;
				D.StartFrame = Start;
				D.EndFrame = End;
				D.Playing = true;
			}
		}

		public void PlayThenLoop(string ScriptID, double Start, double StartLoop, double End)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = true;
				D.Frame = Start;
				// The first pass runs from Start, but each wrap in Update returns to StartLoop;
				// for Start 0, StartLoop 10 and End 20 the frames go 0 to 20, then 10 to 20
				// repeatedly.
				D.StartFrame = StartLoop;
				D.EndFrame = End;
				D.Playing = true;
			}
		}

		public void Play(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = false;
				D.Playing = true;
			}
		}
		public void Pause(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.Playing = false;
			}
		}
		public void Resume(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.Playing = true;
			}
		}
		public void Stop(string ScriptID)
		{
			TimelineState D = GetIdDetails(ScriptID);
			if (D != null)
			{
				D.InClip = false;
				D.InClipLoop = false;
				D.Playing = false;
			}
		}

		public string PlaySounds(Dictionary<string, AudioPlayer> Sounds)
		{
			string MyError = null;
			lock (this)
			{
				foreach (KeyValuePair<Sprite, TimelineState> KVP in MyDetails)
				{
					TimelineState S = GetIdDetails(KVP.Key);
					int LastFrame = (int)S.Frame;
					// LastPlaySound starts at -1, so frame 0 sounds on the first call; it is
					// updated even while paused, so resuming on the same frame does not repeat the
					// sound.
					if (LastFrame != S.LastPlaySound)
					{
						S.LastPlaySound = LastFrame;
						if (S.Playing)
						{
							string Error = MyData.CurrentScene.PlaySounds(LastFrame, Sounds);
							// Keeps the first non-null error; later ones are dropped.
							if (MyError == null) MyError = Error;
						}
					}
				}
			}

			return MyError;
		}

		public void Update(double TimeChange)
		{
			lock (this)
			{
				foreach (KeyValuePair<Sprite, TimelineState> KVP in MyDetails)
				{
					// The sprite is already a key, so this call only looks up and never adds while
					// the dictionary is being enumerated.
					TimelineState S = GetIdDetails(KVP.Key);
					if (S.Playing && KVP.Key.IsCurrentVisible)
					{
						// For Frame 10, TimeChange 0.5 and Speed 2 the frame moves to 11; a
						// negative speed plays backwards, and a speed of 0 never reaches any of
						// the end tests below.
						S.Frame += TimeChange * S.Speed;

						if (S.Playing)
						{
							if (S.InClip)
							{
								// A clip ends once the frame passes EndFrame in the direction of
								// play; playback stops and the frame is left where it landed,
								// without wrapping.
								if (S.Speed > 0 && S.Frame >= S.EndFrame)
								{
									S.Playing = false;
									S.InClip = false;
									S.InClipLoop = false;
								}
								else if (S.Speed < 0 && S.Frame <= S.EndFrame)
								{
									S.Playing = false;
									S.InClip = false;
									S.InClipLoop = false;
								}
							}
							else if (S.InClipLoop)
							{
								// A loop checks EndFrame the same way but jumps back to StartFrame
								// and keeps playing.
								if (S.Speed > 0 && S.Frame >= S.EndFrame)
								{
									S.Frame = S.StartFrame;
								}
								else if (S.Speed < 0 && S.Frame <= S.EndFrame)
								{
									S.Frame = S.StartFrame;
								}
							}
							else if (S.Speed > 0 && S.Frame > MyData.CurrentScene.LastTime)
							{
								// Outside a clip or loop, forward play past the scene's LastTime
								// wraps to frame 0 when Loop is on and stops otherwise.
								if (MyData.Loop)
								{
									S.Frame = 0;
								}
								else
								{
									S.Playing = false;
									S.InClip = false;
									S.InClipLoop = false;
								}
							}
							else if (S.Speed < 0 && S.Frame < 0)
							{
								// Backward play below frame 0 wraps to LastTime when looping.
								if (MyData.Loop)
								{
									S.Frame = MyData.CurrentScene.LastTime;
								}
								else
								{
									S.Playing = false;
									S.InClip = false;
									S.InClipLoop = false;
								}
							}
						}
					}
				}
			}
		}

		public void Reset()
		{
			// Clearing both maps lets the next GetIdDetails(Sprite) rebuild states from the
			// current AutoPlay and Speed.
			MyDetails.Clear();
			MyIdDetails.Clear();
		}
		#region ILibraryItem Members
		public string Folder { get { return MyFolder; } set { MyFolder = value; } }
		public LibraryItemTypes Type { get { return LibraryItemTypes.Timeline; } }
		public ILibraryItem Duplicate()
		{
			return new Timeline(this);
		}

		public void Rename(string OldName, string NewName)
		{
			// Renaming is forwarded only to the current scene, and only when there is one.
			if (MyData.CurrentScene != null) MyData.CurrentScene.Rename(OldName, NewName);
		}

		public System.Drawing.Size DefaultSize
		{
			get
			{
				return new System.Drawing.Size(MyData.Width, MyData.Height);
			}
		}
		#endregion

		#region IEditableObject Members

		[Editable(Custom=true, Icon="Timeline", Help="~TimelineDataHelp")]
		public TimelineData TimelineData
		{
			get
			{
				return MyData;
			}
			set
			{
				if (MyData != value)
				{
					// Size is announced as well because DefaultSize comes from the data's width
					// and height.
					MyData = value;
					ZalneMex.GlobalChange.ChangeValue(this, "TimelineData");
					ZalneMex.GlobalChange.ChangeValue(this, "Size");
				}
			}
		}

		[Editable(Help = "~AutoPlayHelp")]
		public bool AutoPlay
		{
			get
			{
				return MyData.AutoPlay;
			}
			set
			{
				MyData.AutoPlay = value;
			}
		}

		[Editable(Help = "~LoopHelp")]
		public bool Loop
		{
			get
			{
				return MyData.Loop;
			}
			set
			{
				MyData.Loop = value;
			}
		}

		/// <summary>
		/// The editor bounds speed to -100 through 100; Update runs the timeline backwards for
		/// negative values.
		/// </summary>
		[Editable(Min=-100, Max=100, Help="~TimelineSpeedHelp")]
		public double Speed
		{
			get
			{
				return MyData.Speed ;
			}
			set
			{
				MyData.Speed = value;
			}
		}

		#endregion

		#region IValueObject Members

		/// <summary>
		/// A timeline exposes no single value; reads give null and writes are ignored.
		/// </summary>
		public object Value { get { return null; } set { } }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region ILibraryItem ILibraryItem Members

		public string SortName { get { return null; } }

		#endregion

		#region IEditableObject Members

		public RenderImage GetEditorImage()
		{
			return ImageManager.Get("Timeline");
		}

		public LangText GetEditorName()
		{
			return new LangText("~" + GetType().Name);
		}

		public string ToXml(string Name)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\t\t<Timeline name=\"" + ZalneMex.Tools.AttEncode(Name) + "\"");
			if (!string.IsNullOrEmpty(MyFolder)) sb.Append(" folder=\"" + ZalneMex.Tools.AttEncode(MyFolder) + "\"");
			sb.Append(" >\r\n");
			sb.Append(MyData.ToXml());
			sb.Append("\t\t</Timeline>\r\n");
			return sb.ToString();
		}

		public void RenderPreview(RenderGraphics Canvas, System.Drawing.Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
		{
			// For a box 40 pixels high, the preview is a 38 by 38 square one pixel inside the
			// top-left corner, and the text starts 44 pixels from the left.
			System.Drawing.Rectangle Preview = new System.Drawing.Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			// Saving and restoring the canvas state confines the clip to the preview, so the label
			// drawn afterwards is not cut off.
			Canvas.SaveState();
			Canvas.ClipRectangle(Preview, GraphicsClipTypes.And);
			this.MyData.Render(Canvas, Preview, 0, null, false, true, false, null);
			Canvas.RestoreState();
			//draw text
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new System.Drawing.Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
		}

		public double GetEditorImageRatio()
		{
			return 1;
		}
		#endregion
	}

}
