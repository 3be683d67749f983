/*
 * Draws and edits an animation timeline, with one column per frame time and one row per script
 * track, layer header and sprite. Each frame time t sits in a cell starting at pixel 20 +
 * FrameWidth*t - FrameWidth/2, and a pixel x maps back to time round((x - 20)/FrameWidth).
 * OnResize rebuilds a map from frame rectangles to frames, which mouse handlers use for hit
 * testing. Mouse down picks the row and frame and sets one of three drag flags, which OnMouseMove
 * and OnMouseUp then follow. Edits go through the shared LocalChange state for the holder, each
 * with an undo record, and GlobalChange notifications trigger redraws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Forms;
using ZalneMex.CustomValues;

using DalraNia;
using DalraNia.Animation;


namespace DalraNia.Controls
{
	/// <summary>
	/// A rendered control bound to one ISceneHolder through the Movie property; it stays empty
	/// until a holder is assigned.
	/// </summary>
	internal class TimeLine : RenderControl
	{
		/// <summary>
		/// Hit-test map from each drawn frame cell to its frame, cleared and refilled by OnResize.
		/// When two frames share a rectangle, only the first one added is kept.
		/// </summary>
		private Dictionary<Rectangle, ITimelineFrame> MyFrameR = new Dictionary<Rectangle, ITimelineFrame>();
		/// <summary>
		/// The holder whose current scene is shown; every LocalChange lookup and GlobalChange
		/// filter is keyed on it.
		/// </summary>
		private ISceneHolder MyMovie;
		/// <summary>
		/// Raised by the paste menu items when the clipboard holds frame data; the handler does the
		/// actual paste.
		/// </summary>
		public event VEmpty OnPasteFrames;
		/// <summary>
		/// Raised while the playhead is dragged to a new time, so a host can scroll to follow it.
		/// </summary>
		public event VEmpty OnScrollToTime;
		/// <summary>
		/// Raised when the user clicks again, without modifier keys, on the frame that is already
		/// the main selection.
		/// </summary>
		public event VEmpty OnEditFrame;
		/// <summary>
		/// The unlocked frame under the pointer as of the last hover pass of OnMouseMove, or null.
		/// Mouse down, double click and the menus read it.
		/// </summary>
		private ITimelineFrame OverFrame;
		/// <summary>
		/// Drag state: the selected frames are being moved in time. It is set on mouse down over a
		/// movable frame and cleared on mouse up, leave, lost focus and menu presses.
		/// </summary>
		private bool FrameGrabbed;
		/// <summary>
		/// Drag state: a rubber-band selection box between StartGrab and EndGrab is being drawn.
		/// </summary>
		private bool GrabbedSelection;
		/// <summary>
		/// Drag state: the playhead is being dragged.
		/// </summary>
		private bool TimeLineGrab;
		/// <summary>
		/// Offset of each selected frame's time from the grabbed frame's time, taken at mouse down.
		/// A drag moves each frame to the pointer time plus its offset, so the group keeps its
		/// spacing.
		/// </summary>
		private Dictionary<ITimelineFrame, int> MyFrameTimeOffsets;
		/// <summary>
		/// Upper bound for any time set by dragging; SetWidth also caps the control's width with
		/// it.
		/// </summary>
		public static int MaxFrame = 100000;
		/// <summary>
		/// Pixel width of one frame column.
		/// </summary>
		private int MyFrameWidth = 8;
		private PopupMenu MySpriteMenu = new PopupMenu();
		private PopupMenu MyLayerMenu = new PopupMenu();
		private PopupMenu MyScriptMenu = new PopupMenu();
		/// <summary>
		/// Half-transparent red used for the playhead bar on locked rows.
		/// </summary>
		private RenderBrush GhostRed = new RenderBrush(Color.FromArgb(128, IconColors.Red));
		/// <summary>
		/// Pointer position of the last mouse down. AddFrame, AddScript and ShowSpriteMenu use it
		/// after the click, including from a later double click or menu press.
		/// </summary>
		private double CurrentX, CurrentY;
		private Point StartGrab = new Point();
		private Point EndGrab = new Point();

		/// <summary>
		/// Uses SetWidth with no holder yet, giving 40 + 8*34*12 = 3304 pixels. Menu item order
		/// matters because ShowSpriteMenu, ShowScriptMenu and ShowLayerMenu change item visibility
		/// by index.
		/// </summary>
		public TimeLine()
		{
			IsSolid = true;
			SetWidth();
			

			// Value and item change notifications are routed to handlers that ignore changes
			// belonging to other holders.
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
			GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);

			MySpriteMenu.AddItem( new RenderMenuItem ( "~AddFrame", "AddFrame", ImageManager.Get("Frame"), OnSpriteMenuPress ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnSpriteMenuPress ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnSpriteMenuPress ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), OnSpriteMenuPress, new ShortcutKey(new Keys[] { Keys.Control, Keys.Right }) ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), OnSpriteMenuPress, new ShortcutKey(new Keys[] { Keys.Control, Keys.Left }) ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~Visible", "Visible", ImageManager.Get("Visible"), OnSpriteMenuPress ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~Transition", "Transition", ImageManager.Get("Transition"), OnSpriteMenuPress ) );
			MySpriteMenu.AddItem( new RenderMenuItem ( "~Delete", "DeleteFrame", ImageManager.Get("Delete"), OnSpriteMenuPress ) );

			MyLayerMenu.AddItem( new RenderMenuItem ( "~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnLayerMenuPress ) );
			MyLayerMenu.AddItem( new RenderMenuItem ( "~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnLayerMenuPress ) );
			MyLayerMenu.AddItem( new RenderMenuItem ( "~Delete", "DeleteLayer", ImageManager.Get("Delete"), OnLayerMenuPress ) );

			MyScriptMenu.AddItem( new RenderMenuItem ( "~AddScript", "AddScript", ImageManager.Get("Script"), OnScriptMenuPress ) );
			MyScriptMenu.AddItem( new RenderMenuItem ( "~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), OnScriptMenuPress ) );
			MyScriptMenu.AddItem( new RenderMenuItem ( "~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), OnScriptMenuPress ) );
			MyScriptMenu.AddItem( new RenderMenuItem ( "~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), OnScriptMenuPress, new ShortcutKey(new Keys[] { Keys.Control, Keys.Right }) ) );
			MyScriptMenu.AddItem( new RenderMenuItem ( "~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), OnScriptMenuPress, new ShortcutKey(new Keys[] { Keys.Control, Keys.Left }) ) );
			MyScriptMenu.AddItem( new RenderMenuItem ( "~Delete", "DeleteScript", ImageManager.Get("Delete"), OnScriptMenuPress ) );

			// Separate subscription for changes that can come from another thread; its handler
			// marshals the redraw.
			GlobalChange.OnThreadValueChanged += new VObjectString(GlobalChange_OnThreadValueChanged);
		}
		/// <summary>
		/// Sizes the control to the scene length in blocks of 12 frames, with 34 extra blocks as
		/// room past the last frame. Example with a frame width of 8: LastTime 120 gives 120/12 +
		/// 34 = 44 blocks, so 40 + 8*44*12 = 4264 pixels. Integer division drops partial blocks,
		/// the block count is capped at MaxFrame/12 = 8333, and Width is assigned only when it
		/// changes.
		/// </summary>
		private void SetWidth()
		{
			int Width = 34;
			if ( MyMovie != null && MyMovie.CurrentScene != null )
			{
				Width = (MyMovie.CurrentScene.LastTime / 12) + 34;
				if (Width > MaxFrame / 12) {
					Width = MaxFrame / 12;
				}
			}
			int NewWidth = 40 + FrameWidth * Width * 12;
			if (this.Width != NewWidth) {
				this.Width = NewWidth;
			}
		}

		/// <summary>
		/// Only sound items trigger a redraw. When called off the UI thread, the Invalidate runs
		/// through Invoke, and any exception from that call is discarded.
		/// </summary>
		private void GlobalChange_OnThreadValueChanged(object Value1, string Value2)
		{
			if (Value1 is DalraNia.Animation.SoundItem)
			{
				try
				{
					if (InvokeRequired)
					{
						Invoke(new VEmpty(Invalidate));
					}
					else
					{
						Invalidate();
					}
				}
				catch { }
			}
		}
		/// <summary>
		/// Column width in pixels; it is read-only, so every layout formula can share the same
		/// value.
		/// </summary>
		public int FrameWidth { get { return MyFrameWidth; } }
		/// <summary>
		/// Handles the layer popup. It clears the frame and playhead drag flags first so that no
		/// drag carries on after the menu closes.
		/// </summary>
		private void OnLayerMenuPress(object Sender, string NewId)
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
			switch (NewId)
			{
				case "CopyFrames":
					// Copies the selection, serialized by LocalChange as XML, to the clipboard
					// under the shared frame-data format name that the paste items check.
					Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
					break;
				case "PasteFrames":
					// Clipboard access and the paste handler both run inside the try; any
					// exception is shown to the user in a message form.
					try
					{
						if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
						{
							OnPasteFrames();
						}
					}
					catch (Exception oh)
					{
						MessageForm.Show(this, oh.Message, Lang.Get("Error"), "Error");
					}
					break;
				case "DeleteLayer":
					// Finds the selected layer's position in the scene so that the undo record can
					// reinsert it at the same index.
					int Index = -1;
					for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
					{
						if (MyMovie.CurrentScene[I] == LocalChange.Get(MyMovie).SelectedLayer)
						{
							Index = I;
							break;
						}
					}
					// The undo record is taken before the removal, while the layer is still in the
					// scene.
					LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, Index, LocalChange.Get(MyMovie).SelectedLayer);
					MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
					// Picks the next selection. The layer now at the removed index is chosen when
					// more than Index + 1 layers remain; otherwise the one before it is chosen, or
					// the first layer when index 0 was removed. Example: with 4 layers, deleting
					// index 1 leaves 3, and 3 > 2 selects the layer now at index 1. Deleting index
					// 3 leaves 3, so index 2 is selected. With no layers left, the selection
					// becomes null.
					if ( MyMovie.CurrentScene.LayerCount > Index + 1 )
					{
						LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index];
					}
					else if ( MyMovie.CurrentScene.LayerCount > 0 )
					{
						if ( Index == 0 )
						{
							LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
						}
						else
						{
							LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index - 1];
						}
					}
					else
					{
						LocalChange.Get(MyMovie).SelectedLayer = null;
					}
					break;
			}
		}
		/// <summary>
		/// Handles the script-track popup. The time nudges act on the main selected frame, with one
		/// undo record before each change of one frame.
		/// </summary>
		private void OnScriptMenuPress(object Sender, string NewId)
		{
			ITimelineFrame Frame = LocalChange.Get(MyMovie).SelectedFrame;
			switch (NewId)
			{
				case "AddScript":
					AddScript();
					break;
				case "CopyFrames":
					Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
					break;
				case "PasteFrames":
					if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
					{
						OnPasteFrames();
					}
					break;
				case "IncreaseTime":
					if (Frame != null)
					{
						// The property undo is recorded before Time changes, so undo restores the
						// old value. Refresh then rebuilds the layout and hit map.
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Time");
						Frame.Time += 1;
						Refresh();
					}
					break;
				case "DecreaseTime":
					if (Frame != null)
					{
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Time");
						Frame.Time -= 1;
						Refresh();
					}
					break;
				case "DeleteScript":
					RemoveFrame();
					break;
			}
		}

		/// <summary>
		/// Removes every selected frame from its owner, recording each removal's index for undo
		/// first. Script frames go through the scene's script list; all other frames go through
		/// their parent sprite.
		/// </summary>
		private void RemoveFrame()
		{
			// Remove the selected frame or frames
			foreach (ITimelineFrame Frame in LocalChange.Get(MyMovie).GetSelectedFrames(true))
			{
				if (Frame.IsScript)
				{
					FrameScripts Parent = MyMovie.CurrentScene.Scripts;
					int Index = -1;
					// Linear search for the frame's index in the script list; it is needed only
					// for the undo record.
					for (int I = 0; I < Parent.Count; I++)
					{
						if (Parent[I] == Frame)
						{
							Index = I;
							break;
						}
					}
					LocalChange.Get(MyMovie).Undo.RemoveItem(Parent, Index, Frame);
					Parent.RemoveFrame((ScriptFrame)Frame);
				}
				else
				{
					Sprite Parent = Frame.Parent;
					int Index = -1;
					for (int I = 0; I < Parent.Count; I++)
					{
						if (Parent[I] == Frame)
						{
							Index = I;
							break;
						}
					}
					LocalChange.Get(MyMovie).Undo.RemoveItem(Parent, Index, Frame);
					Parent.RemoveFrame(Frame);
				}
			}
		}

		/// <summary>
		/// Handles the sprite popup. Edits apply only when the main selection is a sprite frame, so
		/// a selected script frame leaves Frame null and those items do nothing.
		/// </summary>
		private void OnSpriteMenuPress(object Sender, string NewId)
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
			ITimelineFrame Frame = null;
			if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.IsScript == false)
			{
				Frame = LocalChange.Get(MyMovie).SelectedFrame;
			}
			switch (NewId)
			{
				case "CopyFrames":
					Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
					break;
				case "PasteFrames":
					if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
					{
						OnPasteFrames();
					}
					break;
				case "IncreaseTime":
					if (Frame != null)
					{
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Time");
						Frame.Time += 1;
						Refresh();
					}
					break;
				case "DecreaseTime":
					if (Frame != null)
					{
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Time");
						Frame.Time -= 1;
						Refresh();
					}
					break;
				case "Visible":
					if (Frame != null)
					{
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Visible");
						// The Visible and Transition items toggle the flag, after an undo record
						// of the old value.
						Frame.Visible = !Frame.Visible;
						Refresh();
					}
					break;
				case "Transition":
					if (Frame != null)
					{
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frame, "Transition");
						Frame.Transition = !Frame.Transition;
						Refresh();
					}
					break;
				case "DeleteFrame":
					RemoveFrame();
					break;
				case "AddFrame":
					AddFrame();
					break;
			}
		}
		/// <summary>
		/// Redraws for playhead or selection changes, but only for the holder kind this control
		/// shows. The Movie keys matter when ChangeName is Movie; the Timeline keys matter when it
		/// is Timeline.
		/// </summary>
		private void GlobalChange_OnItemChanged(string Value1)
		{
			switch (Value1)
			{
				case "MovieSelectedFrame":
				case "MovieTime":
					if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Movie)
					{
						Invalidate();
					}
					break;
				case "TimelineSelectedFrame":
				case "TimelineTime":
					if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Timeline)
					{
						Invalidate();
					}
					break;
			}
		}

		/// <summary>
		/// Dispatches a value change by the changed object's type, tried in order: sprite, script
		/// list, frame, holder, scene. Each branch returns early when the object belongs to another
		/// holder.
		/// </summary>
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			Sprite S = Value1 as Sprite;
			if (S != null)
			{
				if (S.FindHolder != MyMovie)
				{
					return;
				}
				switch (Value2)
				{
					// Turning the timeline on or off changes which frames get hit rectangles, so
					// the map is rebuilt before the redraw.
					case "UseTimeline":
						OnResize();
						Invalidate();
						break;
					case "Lock":
					case "AddItem":
					case "RemoveItem":
						Refresh();
						break;
				}
			}
			else
			{
				FrameScripts Scripts = Value1 as FrameScripts;
				if (Scripts != null)
				{
					if (Scripts.FindHolder != MyMovie)
					{
						return;
					}
					switch (Value2)
					{
						case "AddItem":
						case "RemoveItem":
							Refresh();
							break;
					}
				}
				else
				{
					ITimelineFrame Frame = Value1 as ITimelineFrame;
					if (Frame != null)
					{
						if (Frame.FindHolder != MyMovie)
						{
							return;
						}
						switch (Value2)
						{
							case "Visible":
							case "Transition":
							case "Loop":
							case "Play":
							case "Label":
							case "Action":
								Invalidate();
								break;
							// A time change moves the frame's rectangle, so only the hit map is
							// rebuilt here.
							case "Time":
								OnResize();
								break;
						}
					}
					else
					{
						ISceneHolder I = Value1 as ISceneHolder;
						if (I != null)
						{
							if (I != MyMovie)
							{
								return;
							}
							switch (Value2)
							{
								case "CurrentScene":
									Refresh();
									break;
							}
						}
						else
						{
							Scene NewScene = Value1 as Scene;
							if (NewScene != null)
							{
								if (NewScene.Parent != MyMovie)
								{
									return;
								}
								switch (Value2)
								{
									// A new last time can change the control's width.
									case "LastTime":
										SetWidth();
										break;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Assigning a holder lays the control out again at once.
		/// </summary>
		public ISceneHolder Movie
		{
			get
			{
				return MyMovie;
			}
			set
			{
				MyMovie = value;
				Refresh();
			}
		}
		/// <summary>
		/// Recomputes width, height, hit map and redraw while the host's rendering is suspended,
		/// then resumes it. Height follows the row model: in Movie mode a script row of
		/// TimelineItemHeight (h), then for each layer a header of TimelineSmallItemHeight (s),
		/// plus h per sprite when the layer is open and unlocked. Example: Movie mode with one open
		/// layer of 3 sprites and one closed layer gives h + s + 3h + s = 4h + 2s. Without a
		/// current scene, only the width is updated.
		/// </summary>
		public override void Refresh()
		{
			if (Controls.HostControl != null)
			{
				Controls.HostControl.Rendering = false;
			}
			SetWidth();
			if (MyMovie != null && MyMovie.CurrentScene != null)
			{
				int Height = 0;
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					Height += Art.TimelineItemHeight;
				}
				for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
				{
					Layer L = MyMovie.CurrentScene[I];
					Height += Art.TimelineSmallItemHeight;
					if (L.Open && !L.Lock)
					{
						Height += L.Count * Art.TimelineItemHeight;
					}
				}
				this.Height = Height;
				OnResize();
				Invalidate();
			}
			if (Controls.HostControl != null)
			{
				Controls.HostControl.Rendering = true;
			}
		}
		/// <summary>
		/// Handles whichever drag mouse down started, or, when none is active, does hover tracking
		/// that updates OverFrame and the cursor.
		/// </summary>
		public override void OnMouseMove(RenderMouseEvent e)
		{
			//	-- Hold off while we do our stuff:
			if (FrameGrabbed)
			{
				Controls.HostControl.Rendering = false;
				// Turns the pointer x into a frame time and clamps it to 0..MaxFrame. With a width
				// of 8, x = 44 gives round(24/8) = 3.
				int NewTime = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
				if (NewTime < 0)
				{
					NewTime = 0;
				}
				else if (NewTime > MaxFrame)
				{
					NewTime = MaxFrame;
				}
				// Work happens only when the pointer crosses into a new column. The playhead
				// follows the pointer, and the grabbed selection moves with it.
				if (LocalChange.Get(MyMovie).Time != NewTime)
				{
					LocalChange.Get(MyMovie).Time = NewTime;
					int FrameTime = 0;
					if (OverFrame != null)
					{
						// We only do Undo once, so we are grabbing all the selected and modifing them all.
						ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
						// One property undo entry covers all the selected frames for this step of
						// the drag.
						LocalChange.Get(MyMovie).Undo.ChangeProperty(Frames, "Time");
						int TimeOffset = 0;
						for (int I = 0; I < Frames.Length; I++)
						{
							if (Frames[I] != null)
							{
								// A frame missing from the offset map, for example one selected
								// after the offsets were taken, moves straight to the pointer
								// time.
								if (MyFrameTimeOffsets.ContainsKey(Frames[I]))
								{
									TimeOffset = MyFrameTimeOffsets[Frames[I]];
								}
								else
								{
									TimeOffset = 0;
								}
								FrameTime = NewTime + TimeOffset;
								if (FrameTime < 0)
								{
									FrameTime = 0;
								}
								if (FrameTime > MaxFrame)
								{
									FrameTime = MaxFrame;
								}
								if (Frames[I].IsScript)
								{
									// A script frame moves only to a time the script list does not
									// already use. Otherwise it stays where it is for this step,
									// which keeps times unique.
									if (!MyMovie.CurrentScene.Scripts.HasFrame(FrameTime))
									{
										int LastTime = Frames[I].Time;
										Frames[I].Time = FrameTime;
										// The list is re-sorted after each move, because neighbor
										// searches and drawing both assume time order.
										MyMovie.CurrentScene.Scripts.Sort();
										if (LastTime != MyMovie.CurrentScene.Scripts.LastTime)
										{
											GlobalChange.ChangeValue(Frames[I].Parent, "LastTime");
										}
										Refresh();
									}
								}
								else
								{
									// A sprite frame moves only when its sprite uses the timeline
									// and the target time is free in that sprite.
									if (!Frames[I].Parent.HasFrame(FrameTime) && Frames[I].Parent.UseTimeline)
									{
										int LastTime = Frames[I].Time;
										Frames[I].Time = FrameTime;
										Frames[I].Parent.Sort();
										// Reports LastTime when the frame's old time differs from
										// the sprite's last time after the sort, so the scene can
										// update its length and this control its width.
										if (LastTime != Frames[I].Parent.LastTime)
										{
											GlobalChange.ChangeValue(Frames[I].Parent, "LastTime");
										}
										Refresh();
									}
								}
							}
						}
					}
				}
				Controls.HostControl.Rendering = true;
			}
			else if (GrabbedSelection)
			{
				Controls.HostControl.Rendering = false;
				// Only the moving corner of the selection box changes; StartGrab stays where the
				// drag began.
				EndGrab = new Point(e.X, e.Y);
				Invalidate();
				Controls.HostControl.Rendering = true;
			}
			else if (TimeLineGrab)
			{
				Controls.HostControl.Rendering = false;
				// Dragging the playhead uses the same x-to-time mapping and clamping as a frame
				// drag.
				int NewTime = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
				if (NewTime < 0)
				{
					NewTime = 0;
				}
				else if (NewTime > MaxFrame)
				{
					NewTime = MaxFrame;
				}
				if (LocalChange.Get(MyMovie).Time != NewTime)
				{
					LocalChange.Get(MyMovie).Time = NewTime;
					Invalidate();
					if (OnScrollToTime != null)
					{
						OnScrollToTime();
					}
				}
				Controls.HostControl.Rendering = true;
			}
			else
			{
				Controls.HostControl.Rendering = false;
				// Set the cursor to allow the user to choose what they are pointing at.
				ITimelineFrame OFrame = null;

				// Finds the first rectangle under the pointer, skipping frames whose parent sprite
				// is locked. Script frames, which have no parent here, are never skipped.
				foreach (KeyValuePair<Rectangle, ITimelineFrame> KP in MyFrameR)
				{
					if (KP.Key.Contains(e.X, e.Y) && !(KP.Value.Parent != null && KP.Value.Parent.Lock))
					{
						OFrame = KP.Value;
						break;
					}
				}
				if (OFrame == null)
				{
					int Time = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
					// Shows a resize cursor when the pointer is in the playhead's column, because
					// mouse down there starts a playhead drag.
					if (Time == LocalChange.Get(MyMovie).Time)
					{
						Cursor = RenderCursor.SizeWE;
					}
					else
					{
						Cursor = RenderCursor.Arrow;
					}
				}
				else
				{
					Cursor = RenderCursor.Hand;
				}
				OverFrame = OFrame;
				Controls.HostControl.Rendering = true;
			}
		}
		/// <summary>
		/// Over an unlocked frame, a double click deletes that frame with undo and selects the one
		/// before it in the same owner, or index 0. With no frame under the pointer, it adds a
		/// script in the top row in Movie mode, or else a sprite frame at the last mouse-down
		/// point.
		/// </summary>
		public override void OnDoubleClick()
		{
			Controls.HostControl.Rendering = false;
			if (OverFrame != null)
			{
				if (OverFrame.Locked)
				{
					Controls.HostControl.Rendering = true;
					return;
				}
				// Index starts at 0 and stays 0 when the frame is not found, so the later
				// selection step still has a valid start.
				int Index = 0;
				if (OverFrame.IsScript)
				{
					FrameScripts Parent = MyMovie.CurrentScene.Scripts;
					for (int I = 0; I < Parent.Count; I++)
					{
						if (Parent[I] == OverFrame)
						{
							Index = I;
							break;
						}
					}
					LocalChange.Get(MyMovie).Undo.RemoveItem(Parent, Index, OverFrame);
					Parent.RemoveFrame((ScriptFrame)OverFrame);
				}
				else
				{
					for (int I = 0; I < OverFrame.Parent.Count; I++)
					{
						if (OverFrame.Parent[I] == OverFrame)
						{
							Index = I;
							break;
						}
					}
					LocalChange.Get(MyMovie).Undo.RemoveItem(OverFrame.Parent, Index, OverFrame);
					OverFrame.Parent.RemoveFrame(OverFrame);
				}
				// Steps back to the previous frame. Removing index 3 selects index 2, and removing
				// index 0 selects the new first frame.
				Index--;
				if (Index < 0)
				{
					Index = 0;
				}
				if (OverFrame.IsScript)
				{
					if (MyMovie.CurrentScene.Scripts.Count > 0)
					{
						LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts[Index];
					}
					else
					{
						LocalChange.Get(MyMovie).SelectedFrame = null;
					}
				}
				else
				{
					if (OverFrame.Parent.Count > 0)
					{
						LocalChange.Get(MyMovie).SelectedFrame = OverFrame.Parent[Index];
					}
					else
					{
						LocalChange.Get(MyMovie).SelectedFrame = null;
					}
				}
			}
			else
			{
				// Create the new timeline frame
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					// check if we are over scripts
					if (CurrentY < Art.TimelineItemHeight)
					{
						AddScript();
					}
					else
					{
						AddFrame();
					}
				}
				else
				{
					AddFrame();
				}
			}
			Controls.HostControl.Rendering = true;
		}
		/// <summary>
		/// Adds a keyframe to the sprite row under CurrentY at the column under CurrentX. A new
		/// frame's values are copied from the previous frame, or interpolated when that frame's
		/// transition reaches a following frame. A negative time ends it before rendering is
		/// suspended.
		/// </summary>
		private void AddFrame()
		{
			int NewTime = Tools.RoundDouble((CurrentX - 20) / MyFrameWidth);
			if (NewTime < 0)
			{
				return;
			}
			Controls.HostControl.Rendering = false;
			int CondensedHeight = 0;
			Layer L;
			Sprite S = null;
			if (MyMovie.ChangeName == ISceneNames.Movie)
			{
				CondensedHeight += Art.TimelineItemHeight;
			}
			// Walks the rows in the same order as Refresh. The strict comparisons mean a click
			// exactly on a row's top or bottom pixel matches no sprite.
			for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
			{
				L = MyMovie.CurrentScene[I];
				CondensedHeight += Art.TimelineSmallItemHeight;
				if (L.Open && !L.Lock)
				{
					for (int J = 0; J < L.Count; J++)
					{
						if (CurrentY > CondensedHeight && CurrentY < CondensedHeight + Art.TimelineItemHeight)
						{
							S = L[J];
							break;
						}
						CondensedHeight += Art.TimelineItemHeight;
					}
					if (S != null)
					{
						break;
					}
				}
			}
			if (S != null)
			{
				// A sprite that does not use the timeline takes a frame only at time 0, the one
				// column drawn for it.
				if (S.UseTimeline || NewTime == 0)
				{
					if (!S.Lock)
					{
						Frame OldFrame = null;
						Frame NewFrame = null;
						int I = 0;
						// Assumes the sprite's frames are sorted. OldFrame ends as the last frame
						// earlier than NewTime, and NewFrame as the first at or after NewTime.
						for ( ; I < S.Count; I++)
						{
							if ( S[I].Time < NewTime )
							{
								OldFrame = S[I];
							}
							else
							{
								NewFrame = S[I];
								break;
							}
						}
						Frame F = new Frame( S );
						F.Time = NewTime;
						// The first frame of a sprite starts visible and centered in the holder's
						// canvas.
						if ( OldFrame == null )
						{
							F.Visible = true;
							F.X = MyMovie.Width / 2;
							F.Y = MyMovie.Height / 2;
						}
						else
						{
							// Without an active transition into a following frame, the new frame
							// copies the previous frame's state unchanged.
							if (OldFrame == null || NewFrame == null || !OldFrame.Transition)
							{
								F.Visible = OldFrame.Visible;
								F.X = OldFrame.X;
								F.Y = OldFrame.Y;
								F.ZoomX = OldFrame.ZoomX;
								F.ZoomY = OldFrame.ZoomY;
								F.SkewX = OldFrame.SkewX;
								F.SkewY = OldFrame.SkewY;
								F.Opacity = OldFrame.Opacity;
								F.Angle = OldFrame.Angle;
								F.RotateDir = OldFrame.RotateDir;
								F.Rotations = OldFrame.Rotations;
								F.Transition = OldFrame.Transition;
							}
							else
							{
								// TimePer is the eased share of the way from OldFrame to NewFrame.
								// Example: frames at 10 and 20 with the new frame at 15 give a raw
								// share of 0.5, which a linear easing leaves at 0.5.
								double TimePer = EasingFunctions.Calculate( OldFrame.EasingType, (double)(F.Time - OldFrame.Time) / (double)(NewFrame.Time - OldFrame.Time), (double)OldFrame.EasingStrength );
								F.Visible = OldFrame.Visible;
								// Curved motion applies only when the transition has a non-zero
								// curve and the two positions differ. The new point is then placed
								// on the arc at the eased fraction of its sweep, with the angle
								// converted from degrees to radians.
								if (OldFrame.Transition && (double)OldFrame.Curve != 0 && OldFrame.UseTimeline && (OldFrame.X != NewFrame.X || OldFrame.Y != NewFrame.Y))
								{
									ZalneMex.CustomValues.CurveDetails Details = ZalneMex.Tools.GetCurve(OldFrame.X, OldFrame.Y, NewFrame.X, NewFrame.Y, (double)OldFrame.Curve);
									double Angle = (Details.StartAngle + (Details.SweepAngle * TimePer)) * (Math.PI / 180d);
									F.X = Details.Center.X + Details.Radius * Math.Cos(Angle);
									F.Y = Details.Center.Y + Details.Radius * Math.Sin(Angle);
									// The curve is split between the two segments by each one's
									// share of the arc, and undo is recorded before the old frame
									// is changed.
									F.Curve = new Easing( OldFrame.Curve.Value * (1d - TimePer) );
									LocalChange.Get(MyMovie).Undo.ChangeProperty(OldFrame, "Curve");
									OldFrame.Curve = new Easing(OldFrame.Curve.Value * TimePer);
								}
								else
								{
									// Straight-line case: position is a linear blend, so with X
									// going from 100 to 200 and TimePer 0.5, X is 150.
									F.X = OldFrame.X + (TimePer * (NewFrame.X - OldFrame.X));
									F.Y = OldFrame.Y + (TimePer * (NewFrame.Y - OldFrame.Y));
								}
								F.ZoomX = OldFrame.ZoomX + (TimePer * (NewFrame.ZoomX - OldFrame.ZoomX));
								F.ZoomY = OldFrame.ZoomY + (TimePer * (NewFrame.ZoomY - OldFrame.ZoomY));
								// Skew is rounded to whole values and opacity to a whole percent,
								// which keeps these properties integral.
								F.SkewX = new Easing(Math.Round((double)OldFrame.SkewX + (TimePer * ((double)NewFrame.SkewX - (double)OldFrame.SkewX))));
								F.SkewY = new Easing(Math.Round((double)OldFrame.SkewY + (TimePer * ((double)NewFrame.SkewY - (double)OldFrame.SkewY))));
								F.Opacity = new Percent((int)OldFrame.Opacity + (Tools.RoundDouble(TimePer * ((int)NewFrame.Opacity - (int)OldFrame.Opacity))));
								// The angle is interpolated by Sprite.GetTransitionAngle, so
								// rotation count and direction shape the result, not a plain
								// blend.
								F.Angle = new Degrees(Sprite.GetTransitionAngle((double)OldFrame.Angle, (double)NewFrame.Angle, OldFrame.Rotations, OldFrame.RotateDir, TimePer));
								F.RotateDir = OldFrame.RotateDir;
								F.Rotations = OldFrame.Rotations;
								F.Transition = OldFrame.Transition;
							}
						}
						// Sorting first lets the undo record store the frame's final index in time
						// order.
						S.AddFrame(F);
						S.Sort();
						int KHindex = 0;
						for ( int K = 0 ; K < S.Count ; K++ )
						{
							if (S[K] == F)
							{
								KHindex = K;
								break;
							}
						}
						LocalChange.Get(MyMovie).Undo.AddItem(S, KHindex, F);
						// The new frame becomes the main selection, and its sprite's layer becomes
						// the selected layer.
						LocalChange.Get(MyMovie).SelectedFrame = F;
						LocalChange.Get(MyMovie).SelectedLayer = S.Parent;
					}
				}
			}
			Controls.HostControl.Rendering = true;
		}
		/// <summary>
		/// Adds a script frame at the column under CurrentX, records its sorted index for undo and
		/// selects it. OnResize rebuilds the hit map so the new frame can be clicked at once.
		/// </summary>
		private void AddScript()
		{
			int NewTime = Tools.RoundDouble((CurrentX - 20) / MyFrameWidth);
			if (NewTime < 0)
			{
				return;
			}
			Controls.HostControl.Rendering = false;
			ScriptFrame NewFrame = new ScriptFrame(MyMovie.CurrentScene.Scripts);
			NewFrame.Time = NewTime;
			MyMovie.CurrentScene.Scripts.AddFrame(NewFrame);
			MyMovie.CurrentScene.Scripts.Sort();
			int Index = 0;
			for (int K = 0; K < MyMovie.CurrentScene.Scripts.Count; K++)
			{
				if (MyMovie.CurrentScene.Scripts[K] == NewFrame)
				{
					Index = K;
					break;
				}
			}
			LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene.Scripts, Index, NewFrame);
			LocalChange.Get(MyMovie).SelectedFrame = NewFrame;
			OnResize();
			Controls.HostControl.Rendering = true;
		}
		/// <summary>
		/// Finishes a rubber band: a box with no width or no height counts as a plain click, which
		/// moves the playhead to the release column. Every drag flag is then cleared.
		/// </summary>
		public override void OnMouseUp(RenderMouseEvent e)
		{
			if (GrabbedSelection)
			{
				Controls.HostControl.Rendering = false;
				GrabbedSelection = false;
				EndGrab = new Point(e.X, e.Y);
				if (StartGrab.X == EndGrab.X || StartGrab.Y == EndGrab.Y)
				{
					LocalChange.Get(MyMovie).Time = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
				}
				GetSelection();
				Invalidate();
				Controls.HostControl.Rendering = true;
			}
			FrameGrabbed = false;
			TimeLineGrab = false;
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Gets the frames captured by the grab.
		/// </summary>
		private void GetSelection()
		{
			// Selects or deselects the frames whose cells intersect the dragged box; a box with
			// zero width or height selects nothing. The add key wins over the remove key, and with
			// neither held the box adds to a selection that mouse down already cleared.
			if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y)
			{
				bool Additional = KeyboardInfo.IsAddPressed;
				bool Removing = !Additional && KeyboardInfo.IsRemovePressed;
				int Grab;
				// Swaps coordinates so StartGrab is the top-left corner, whichever way the box was
				// dragged, since Rectangle needs a non-negative size.
				if (StartGrab.X > EndGrab.X)
				{
					Grab = StartGrab.X;
					StartGrab.X = EndGrab.X;
					EndGrab.X = Grab;
				}
				if (StartGrab.Y > EndGrab.Y)
				{
					Grab = StartGrab.Y;
					StartGrab.Y = EndGrab.Y;
					EndGrab.Y = Grab;
				}
				Rectangle Box = new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y);
				//-- Lock the Frame Rectangle so we can get the Item we need.
				lock (MyFrameR)
				{
					foreach (KeyValuePair<Rectangle, ITimelineFrame> KP in MyFrameR)
					{
						// Script frames are always eligible; sprite frames are skipped while their
						// sprite is locked.
						if (KP.Key.IntersectsWith(Box) && (KP.Value.IsScript || !KP.Value.Parent.Lock))
						{
							if (Removing)
							{
								LocalChange.Get(MyMovie).DeselectFrame(KP.Value);
							}
							else
							{
								LocalChange.Get(MyMovie).SelectFrame(KP.Value);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Leaving the control ends a frame or playhead drag. A rubber band keeps going until mouse
		/// up.
		/// </summary>
		public override void OnMouseLeave()
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
		}
		protected override void OnLostFocus()
		{
			FrameGrabbed = false;
			TimeLineGrab = false;
		}
		/// <summary>
		/// Classifies the press by row and frame, then starts a frame drag, playhead drag or rubber
		/// band, updates the selection and, for the right button, opens the matching popup. It runs
		/// a hover pass first so that OverFrame reflects the pointer at the moment of the press.
		/// </summary>
		public override void OnMouseDown(RenderMouseEvent e)
		{
			OnMouseMove(e);
			Controls.HostControl.Rendering = false;
			CurrentX = e.X;
			CurrentY = e.Y;
			int Height = 0;
			int CondensedHeight = 0;
			int FrameIndex = -1;
			Layer L, OLayer = null;
			Sprite S = null;
			bool IsOnSprite = false, IsOverBox = false;
			// In Movie mode the top row is the script box, and the layer rows start below it.
			if (MyMovie.ChangeName == ISceneNames.Movie)
			{
				if ( e.Y < Art.TimelineItemHeight )
				{
					IsOverBox = true;
				}
				Height += Art.TimelineItemHeight;
				CondensedHeight += Art.TimelineItemHeight;
			}
			if ( !IsOverBox )
			{
				for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
				{
					L = MyMovie.CurrentScene[I];
					// A layer header counts as hit only when the layer is unlocked. A hit on a
					// sprite row also sets OLayer to that sprite's layer.
					if ( e.Y > Height && e.Y < Height + Art.TimelineSmallItemHeight && !L.Lock )
					{
						OLayer = L;
					}
					Height += Art.TimelineSmallItemHeight;
					CondensedHeight += Art.TimelineSmallItemHeight;
					if (L.Open && !L.Lock)
					{
						for (int J = 0; J < L.Count; J++)
						{
							if (e.Y > CondensedHeight && e.Y < CondensedHeight + Art.TimelineItemHeight)
							{
								IsOnSprite = true;
								OLayer = L;
								S = L[J];
								FrameIndex = J;
							}
							Height += Art.TimelineItemHeight;
							CondensedHeight += Art.TimelineItemHeight;
						}
					}
				}
			}
			if ( OverFrame == null )
			{
				// Clicking empty space selects the layer under the pointer, unless an add or
				// remove modifier is held.
				if (OLayer != null && LocalChange.Get(MyMovie).SelectedLayer != OLayer)
				{
					if (!KeyboardInfo.IsAddPressed && !KeyboardInfo.IsRemovePressed)
					{
						LocalChange.Get(MyMovie).SelectedLayer = OLayer;
					}
				}
				if (e.Button == MouseButtons.Right)
				{
					LocalChange.Get(MyMovie).Time = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
				}
				else
				{
					int Time = Tools.RoundDouble((double)(e.X - 20) / MyFrameWidth);
					// A left press in the playhead's own column grabs the playhead; anywhere else
					// it starts a rubber band at the press point.
					if (Time == LocalChange.Get(MyMovie).Time)
					{
						TimeLineGrab = true;
					}
					else
					{
						bool Additional = KeyboardInfo.IsAddPressed;
						bool Removing = !Additional && KeyboardInfo.IsRemovePressed;
						if (!Additional && !Removing)
						{
							LocalChange.Get(MyMovie).SelectedFrame = null;
						}
						EndGrab = new Point(e.X, e.Y);
						StartGrab = new Point(EndGrab.X, EndGrab.Y);
						GrabbedSelection = true;
						Invalidate();
					}
				}
			}
			else
			{
				// Script frames and frames of timeline sprites can be dragged in time. A frame of
				// a sprite without a timeline grabs the playhead instead.
				if (OverFrame.IsScript || ((Frame)OverFrame).UseTimeline)
				{
					FrameGrabbed = true;
				}
				else
				{
					TimeLineGrab = true;
				}
				bool AddOffsets = false;
				LocalChange.Get(MyMovie).Time = OverFrame.Time;
				if (KeyboardInfo.IsAddPressed)
				{
					LocalChange.Get(MyMovie).SelectFrame(OverFrame);
					AddOffsets = true;
				}
				else if (KeyboardInfo.IsRemovePressed)
				{
					LocalChange.Get(MyMovie).DeselectFrame(OverFrame);
					// After a remove-click, offsets are taken only when none exist yet, so an
					// earlier group's spacing is kept.
					AddOffsets = MyFrameTimeOffsets == null;
					Invalidate();
				}
				else
				{
					// A plain click on a frame already in the selection keeps the group. If that
					// frame is already the main selection, it asks the host to edit it; otherwise
					// SelectFrame is called on it.
					if (LocalChange.Get(MyMovie).HasSelectedFrame(OverFrame))
					{
						if (LocalChange.Get(MyMovie).SelectedFrame == OverFrame)
						{
							if ( OnEditFrame != null )
							{
								OnEditFrame();
							}
						}
						else
						{
							LocalChange.Get(MyMovie).SelectFrame(OverFrame);
						}
					}
					else
					{
						LocalChange.Get(MyMovie).SelectedFrame = OverFrame;
					}
					AddOffsets = true;
				}
				// Offsets are read after the selection changes, so a drag that follows moves
				// exactly the current selection.
				if ( AddOffsets )
				{
					MyFrameTimeOffsets = LocalChange.Get(MyMovie).GetSelectedTimeOffsets();
				}
			}
			if (e.Button == MouseButtons.Right)
			{
				if (IsOnSprite)
				{
					if (!S.Lock)
					{
						ShowSpriteMenu(S, OverFrame != null, FrameIndex, e.X, e.Y);
					}
				}
				else if (IsOverBox)
				{
					ShowScriptMenu(OverFrame != null, FrameIndex, e.X, e.Y);
				}
				else if (OLayer != null && !OLayer.Lock)
				{
					LocalChange.Get(MyMovie).SelectedLayer = OLayer;
					ShowLayerMenu(OLayer, e.X, e.Y);
				}
			}
			Controls.HostControl.Rendering = true;
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Layer menu items are Copy (index 0), shown when a frame is selected, and Paste (index
		/// 1), shown when the clipboard holds frame data. A clipboard error hides Paste.
		/// </summary>
		private void ShowLayerMenu(Layer L, int X, int Y)
		{
			MyLayerMenu[0].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
			try
			{
				MyLayerMenu[1].Visible = Clipboard.ContainsData("Drarevex.Frames");
			}
			catch
			{
				MyLayerMenu[1].Visible = false;
			}
			Controls.HostControl.ShowPopup(MyLayerMenu, this, new Point(X, Y));
		}
		/// <summary>
		/// Sprite menu indexes follow the constructor order: 0 add, 1 copy, 2 paste, 3 later, 4
		/// earlier, 5 visible, 6 transition, 7 delete. Add shows only over empty space where the
		/// sprite accepts a frame, and Delete only over a frame.
		/// </summary>
		private void ShowSpriteMenu(Sprite S, bool IsOver, int Index, int X, int Y)
		{
			int NewTime = Tools.RoundDouble((CurrentX - 20) / MyFrameWidth);
			MySpriteMenu[0].Visible = !IsOver && (S.UseTimeline || NewTime == 0);
			MySpriteMenu[7].Visible = IsOver;
			MySpriteMenu[1].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
			MySpriteMenu[2].Visible = Clipboard.ContainsData("Drarevex.Frames");
			// If the selected frame is part of this sprite
			if (IsOver && LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == S)
			{
				ITimelineFrame LastFrame = null;
				ITimelineFrame NextFrame = null;
				ITimelineFrame CurFrame = LocalChange.Get(MyMovie).SelectedFrame;
				if (S.UseTimeline)
				{
					// Assumes sorted frames. LastFrame ends as the latest earlier frame, and
					// NextFrame as the first later one.
					for (int J = 0; J < CurFrame.Parent.Count; J++)
					{
						if (CurFrame != CurFrame.Parent[J] && CurFrame.Parent[J].Time < CurFrame.Time)
						{
							LastFrame = CurFrame.Parent[J];
						}
						else if (CurFrame != CurFrame.Parent[J] && CurFrame.Parent[J].Time > CurFrame.Time)
						{
							NextFrame = CurFrame.Parent[J];
							break;
						}
					}
					// Increase is offered when the next frame is more than one frame away.
					// Because times are whole numbers, this means any gap of at least one free
					// frame.
					MySpriteMenu[3].Visible = CurFrame.Time < MaxFrame / 12 && ( NextFrame == null ||  NextFrame.Time > CurFrame.Time + 1);
					// Earlier is offered when the time is above 0 and the previous frame is at
					// least two columns back. Example: at time 10, a previous frame at 8 allows it
					// (8 < 9), but one at 9 does not.
					MySpriteMenu[4].Visible = CurFrame.Time > 0.001 && (LastFrame == null || LastFrame.Time < CurFrame.Time - 1);
					MySpriteMenu[5].Visible = true;
					MySpriteMenu[6].Visible = true;
					MySpriteMenu[6].Checked = CurFrame.Transition;
				}
				else
				{
					MySpriteMenu[3].Visible = false;
					MySpriteMenu[4].Visible = false;
					MySpriteMenu[5].Visible = true;
					MySpriteMenu[6].Visible = false;
				}
				MySpriteMenu[5].Checked = CurFrame.Visible;
			}
			else
			{
				MySpriteMenu[3].Visible = false;
				MySpriteMenu[4].Visible = false;
				MySpriteMenu[5].Visible = false;
				MySpriteMenu[6].Visible = false;
			}
			Controls.HostControl.ShowPopup(MySpriteMenu, this, new Point(X, Y));
		}
		/// <summary>
		/// Script menu indexes: 0 add, 1 copy, 2 paste, 3 later, 4 earlier, 5 delete. The nudge
		/// items need the main selection to be a frame with no parent sprite, and they use the same
		/// gap rules as the sprite menu.
		/// </summary>
		private void ShowScriptMenu(bool IsOver, int Index, int X, int Y)
		{
			MyScriptMenu[0].Visible = !IsOver;
			MyScriptMenu[5].Visible = IsOver;
			MyScriptMenu[1].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
			MyScriptMenu[2].Visible = Clipboard.ContainsData("Drarevex.Frames");
			if (IsOver && LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == null)
			{
				ITimelineFrame LastFrame = null;
				ITimelineFrame NextFrame = null;
				ITimelineFrame CurFrame = LocalChange.Get(MyMovie).SelectedFrame;
				FrameScripts Scripts = MyMovie.CurrentScene.Scripts;
				for (int J = 0; J < Scripts.Count; J++)
				{
					if (CurFrame != Scripts[J] && Scripts[J].Time < CurFrame.Time)
					{
						LastFrame = Scripts[J];
					}
					else if (CurFrame != Scripts[J] && Scripts[J].Time > CurFrame.Time)
					{
						NextFrame = Scripts[J];
						break;
					}
				}
				MyScriptMenu[3].Visible = CurFrame.Time < MaxFrame / 12 && ( NextFrame == null || NextFrame.Time > CurFrame.Time + 1);
				MyScriptMenu[4].Visible = CurFrame.Time > 0.001 && (LastFrame == null || LastFrame.Time < CurFrame.Time - 1);
			}
			else
			{
				MyScriptMenu[3].Visible = false;
				MyScriptMenu[4].Visible = false;
			}
			Controls.HostControl.ShowPopup(MyScriptMenu, this, new Point(X, Y));
		}

		/// <summary>
		/// Rebuilds the hit map from scratch, adding script frames first and then sprite frames,
		/// row by row in Refresh's order. Sprites without a timeline get a rectangle only for their
		/// time-0 frame. Each cell is one column wide and centered on its time, so time 3 at width
		/// 8 covers x 40 to 48.
		/// </summary>
		protected override void OnResize()
		{
			MyFrameR.Clear();
			if ( MyMovie != null )
			{
				int Height = 0;
				Rectangle R, R2;
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					for (int S = 0; S < MyMovie.CurrentScene.Scripts.Count; S++)
					{
						ITimelineFrame F = MyMovie.CurrentScene.Scripts[S];
						R2 = new Rectangle(20 + (MyFrameWidth * F.Time) - (MyFrameWidth / 2), 0, MyFrameWidth, Art.TimelineItemHeight - 1);
						// toss out duplicates
						if (!MyFrameR.ContainsKey(R2))
						{
							MyFrameR.Add(R2, F);
						}
					}
					
					Height += Art.TimelineItemHeight;
				}
				Layer L;
				Sprite S2;
				ITimelineFrame F2;
				for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
				{
					L = MyMovie.CurrentScene[I];
					Height += Art.TimelineSmallItemHeight;
					if (L.Open && !L.Lock)
					{
						for (int J = 0; J < L.Count; J++)
						{
							// The full row rectangle gives the vertical band that each frame cell
							// in this row uses.
							R = new Rectangle(0, Height, Width, Art.TimelineItemHeight - 1);
							S2 = L[J];
							for (int K = 0; K < S2.Count; K++)
							{
								F2 = S2[K];
								if (S2.UseTimeline || F2.Time == 0)
								{
									R2 = new Rectangle(20 + (MyFrameWidth * F2.Time) - (MyFrameWidth / 2), R.Top, MyFrameWidth, R.Height);
									if ( !MyFrameR.ContainsKey( R2 ) )
									{
										MyFrameR.Add(R2, F2);
									}
								}
							}
							Height += Art.TimelineItemHeight;
						}
					}
				}
			}
		}

		/// <summary>
		/// Paints only what intersects the clip: the script row, then each layer header and its
		/// sprite rows, in the same vertical order as the layout, and last the rubber band. Column
		/// loops start half a cell left of x = 20 and stop at the clip's right edge or the
		/// control's width.
		/// </summary>
		public override void OnRender(RenderEvent e)
		{
			e.Graphics.Clear(ArtColors.Window);
			if (MyMovie != null)
			{
				int Height = 0;
				Rectangle R, R2, Dot;
				R = new Rectangle();
				Frame F, F2;
				ScriptFrame SF;
				int K;
				if (MyMovie.ChangeName == ISceneNames.Movie)
				{
					R = new Rectangle(0, Height, Width, Art.TimelineItemHeight - 1);
					if (R.IntersectsWith(e.Clip))
					{
						// Every fifth column is shaded in the script row, then a grid line is
						// drawn at each column edge.
						for (K = 20 - (MyFrameWidth / 2); K < Width && K < e.Clip.Right; K += MyFrameWidth * 5)
						{
							if (K > e.Clip.Left - MyFrameWidth)
							{
								e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), K, R.Top, MyFrameWidth, R.Height);
							}
						}
						for (int J = 20 - (MyFrameWidth / 2); J < Width && J < e.Clip.Right; J += MyFrameWidth)
						{
							if (J > e.Clip.Left - MyFrameWidth)
							{
								e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(180), J, R.Top, J, R.Bottom);
							}
						}
						e.Graphics.DrawLine(ArtColors.BorderPen, R.Left, R.Bottom, Width, R.Bottom);
						// Red playhead bar centered on the current time's column, spanning the
						// full row height.
						R2 = new Rectangle(20 + (MyFrameWidth * LocalChange.Get(MyMovie).Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);

						e.Graphics.FillFlatRectangle(IconColors.RedBrush, R2.Left + 2, R.Top, R2.Width - 3, R.Height + 1);
						for (K = 0; K < MyMovie.CurrentScene.Scripts.Count; K++)
						{
							SF = MyMovie.CurrentScene.Scripts[K];
							Dot = new Rectangle(20 + (MyFrameWidth * SF.Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);
							if (Dot.Right > e.Clip.Left)
							{
								if (Dot.Left < e.Clip.Right)
								{
									// The main selection gets the strongest highlight; other
									// selected frames get the lighter one.
									bool Sorting = (SF == LocalChange.Get(MyMovie).SelectedFrame);
									// Draw Text
									if (!String.IsNullOrEmpty(SF.Label))
									{
										// Each label is drawn twice, offset by one pixel, first in
										// the shadow brush and then in the text brush.
										Art.DrawTextInCenterLeft(e.Graphics, SF.Label, R.Height * 0.6f, ArtColors.ShadowBrush, new Rectangle(Dot.Right + 7, R.Top + 3, 200, R.Height - 4));
										Art.DrawTextInCenterLeft(e.Graphics, SF.Label, R.Height * 0.6f, ArtColors.CurrentGUI.GetBrush(50), new Rectangle(Dot.Right + 6, R.Top + 2, 200, R.Height - 4));
									}
									DrawDot(e.Graphics, Dot, false, Sorting, !Sorting && LocalChange.Get(MyMovie).HasSelectedFrame(SF), true);
								}
							}
						}
					}
					Height += Art.TimelineItemHeight;
				}
				Layer L;
				for (int I = 0; I < MyMovie.CurrentScene.LayerCount; I++)
				{
					L = MyMovie.CurrentScene[I];
					R = new Rectangle(0, Height, Width, Art.TimelineSmallItemHeight - 1);
					if (R.IntersectsWith(e.Clip))
					{
						// Locked layer headers are a plain light band with a ghost playhead.
						// Unlocked headers get stripes and column ticks.
						if (L.Lock)
						{
							e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), 0, Height, Width, Art.TimelineSmallItemHeight);
							e.Graphics.DrawLine(ArtColors.BorderPen, R.Left, R.Bottom, Width, R.Bottom);
						}
						else
						{
							e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(170), 0, Height, Width, Art.TimelineSmallItemHeight);
							e.Graphics.DrawLine(ArtColors.BorderPen, R.Left, R.Bottom, Width, R.Bottom);
							int Count = 0;
							// Count rises by 10 per stripe, and stripes are 10 columns apart, so
							// Count % 50 == 0 darkens every 50th column: 0, 50, 100.
							for (K = 20 - (MyFrameWidth / 2); K < Width && K < e.Clip.Right; K += MyFrameWidth * 10)
							{
								if (K > e.Clip.Left - MyFrameWidth)
								{
									if (K < e.Clip.Right)
									{
										if (Count % 50 == 0)
										{
											e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(120), K, R.Top, MyFrameWidth + 1, R.Height + 1);
										}
										else
										{
											e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(160), K, R.Top, MyFrameWidth + 1, R.Height + 1);
										}
									}
								}
								Count += 10;
							}
							for (int J = 20 - (MyFrameWidth / 2); J < Width && J < e.Clip.Right; J += MyFrameWidth)
							{
								if (J > e.Clip.Left - MyFrameWidth)
								{
									if (J < e.Clip.Right)
									{
										// Short ticks at the bottom fifth and top tenth of the
										// header mark each column edge.
										e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), J, R.Bottom - (int)( R.Height * 0.2 ), J, R.Bottom);
										e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(140), J, R.Top + (int)( R.Height * 0.1 ), J, R.Top);
									}
								}
							}
						}
						R2 = new Rectangle(20 + (MyFrameWidth * LocalChange.Get(MyMovie).Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);

						if (L.Lock)
						{
							e.Graphics.FillFlatRectangle(GhostRed, R2.Left + 2, R.Top, R2.Width - 3, R.Height + 1);
						}
						else
						{
							e.Graphics.FillFlatRectangle(IconColors.RedBrush, R2.Left + 2, R.Top, R2.Width - 3, R.Height + 1);
						}
					}
					Height += Art.TimelineSmallItemHeight;
					if (L.Open && !L.Lock)
					{
						Sprite S;
						for (int J = 0; J < L.Count; J++)
						{
							R = new Rectangle(0, Height, Width, Art.TimelineItemHeight - 1);
							if (R.IntersectsWith(e.Clip))
							{
								S = L[J];
								// Locked sprites use lighter colors. For sprites without a
								// timeline, the stripe loop stops after one stripe and the line
								// loop after the first line past x = 20, so only the time-0 cell
								// gets grid lines.
								if (S.Lock)
								{
									for (K = 20 - (MyFrameWidth / 2); K < Width && K < e.Clip.Right; K += MyFrameWidth * 5)
									{
										if (K > e.Clip.Left - MyFrameWidth)
										{
											e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(230), K, R.Top, MyFrameWidth, R.Height);
										}
										if (!S.UseTimeline)
										{
											break;
										}
									}
									for (int Line = 20 - (MyFrameWidth / 2); Line < Width && Line < e.Clip.Right; Line += MyFrameWidth)
									{
										if (Line > e.Clip.Left - MyFrameWidth)
										{
											e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(200), Line, R.Top, Line, R.Bottom);
										}
										if (!S.UseTimeline)
										{
											if (Line > 20)
											{
												break;
											}
										}
									}
								}
								else
								{
									for (K = 20 - (MyFrameWidth / 2); K < Width && K < e.Clip.Right; K += MyFrameWidth * 5)
									{
										if (K > e.Clip.Left - MyFrameWidth)
										{
											e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), K, R.Top, MyFrameWidth, R.Height);
										}
										if (!S.UseTimeline)
										{
											break;
										}
									}
									for (int Line = 20 - (MyFrameWidth / 2); Line < Width && Line < e.Clip.Right; Line += MyFrameWidth)
									{
										if (Line > e.Clip.Left - MyFrameWidth)
										{
											e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(180), Line, R.Top, Line, R.Bottom);
										}
										if (!S.UseTimeline)
										{
											if (Line > 20)
											{
												break;
											}
										}
									}
								}
								e.Graphics.DrawLine(ArtColors.BorderPen, R.Left, R.Bottom, Width, R.Bottom);
								R2 = new Rectangle(20 + (MyFrameWidth * LocalChange.Get(MyMovie).Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);
								if (S.Lock)
								{
									e.Graphics.FillFlatRectangle(GhostRed, R2.Left + 2, R.Top, R2.Width - 3, R.Height + 1);
								}
								else
								{
									e.Graphics.FillFlatRectangle(IconColors.RedBrush, R2.Left + 2, R.Top, R2.Width - 3, R.Height + 1);
								}
								// Sound sprites draw play markers and waveforms instead of
								// keyframe dots.
								bool IsSoundItem = MyMovie.Library.IsSound(S.ItemName);
								int FrameWidth = 0;
								if ( IsSoundItem )
								{
									SoundItem SI = (SoundItem)MyMovie.Library[S.ItemName];
									List<int> WaveData = SI.GetWaveData();
									// Pixel length of one play of the sound, taking one second as
									// 12 columns. Example: 2.5 seconds at width 8 gives
									// round(2.5*96) = 240 pixels.
									FrameWidth = (int)Math.Round((double)SI.Seconds * (12 * MyFrameWidth));
									for (int FrameIndex = 0; FrameIndex < S.Count; FrameIndex++)
									{
										F = S[FrameIndex];
										Dot = new Rectangle(20 + (MyFrameWidth * F.Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);
										// The visibility test stretches right by the sound's
										// length, so a wave that starts left of the clip but
										// reaches into it is still drawn.
										if (Dot.Right + FrameWidth > e.Clip.Left)
										{
											if (Dot.Left < e.Clip.Right)
											{
												if (F.Play)
												{
													bool Sorting = (F == LocalChange.Get(MyMovie).SelectedFrame);
													DrawPlay(e.Graphics, Dot, true, Sorting, !Sorting && LocalChange.Get(MyMovie).HasSelectedFrame(F), true);
													if ( WaveData != null && WaveData.Count > 1)
													{
														if (FrameIndex < S.Count - 1)
														{
															F2 = S[FrameIndex + 1];
															// The wave area runs from this marker to two pixels
															// before the next frame's cell, or to the control's
															// right edge for the last frame.
															R2 = new Rectangle(Dot.Right, R.Top, (20 + (MyFrameWidth * F2.Time) - (MyFrameWidth / 2)) - Dot.Right - 2, R.Height);
														}
														else
														{
															R2 = new Rectangle(Dot.Right, R.Top, Width - Dot.Right - 2, R.Height);
														}
														try
														{
															// Clipping is replaced with the wave area so that
															// sound does not spill past the next frame; the
															// saved state is restored afterwards.
															e.Graphics.SaveState();
															e.Graphics.ClipRectangle(R2, GraphicsClipTypes.Replace);
															// A looping frame repeats the wave every FrameWidth
															// pixels across the whole area, while a non-looping
															// one draws it once.
															if (F.Loop)
															{
																for (int Index = R2.Left; Index < R2.Right; Index += FrameWidth)
																{
																	Rectangle WaveBox = new Rectangle(Index, R.Top + 2, FrameWidth, Art.TimelineItemHeight - 4);
																	if (e.Clip.IntersectsWith(WaveBox))
																	{
																		RenderPen Pen = null;
																		if (F == LocalChange.Get(MyMovie).SelectedFrame
																			|| LocalChange.Get(MyMovie).HasSelectedFrame(F))
																		{
																			Pen = ArtColors.CurrentGUI.HighlightSoundWavePen;
																		}
																		else
																		{
																			Pen = ArtColors.CurrentGUI.SoundWavePen;
																		}
																		DrawWaveImage(e.Graphics, WaveData, Pen, WaveBox, e.Clip);
																	}
																}
															}
															else
															{
																Rectangle WaveBox = new Rectangle(Dot.Right, R.Top + 2, FrameWidth, Art.TimelineItemHeight - 4);
																if (e.Clip.IntersectsWith(WaveBox))
																{
																	RenderPen Pen = null;
																	if (F == LocalChange.Get(MyMovie).SelectedFrame
																		|| LocalChange.Get(MyMovie).HasSelectedFrame(F))
																	{
																		Pen = ArtColors.CurrentGUI.HighlightSoundWavePen;
																	}
																	else
																	{
																		Pen = ArtColors.CurrentGUI.SoundWavePen;
																	}
																	DrawWaveImage(e.Graphics, WaveData, Pen, WaveBox, e.Clip);
																}
															}
															e.Graphics.RestoreState();
														}
														catch
														{
															// A drawing failure is sent to Tools.Track and ends
															// only this frame's wave.
															Tools.Track("Temp Exception (" + Tools.Version.Build + ") Timeline DI " + WaveData);
														}
													}
													// Looping frames also get a midline across their
													// span, highlighted when the frame is selected.
													if (F.Loop)
													{
														if (FrameIndex < S.Count - 1)
														{
															F2 = S[FrameIndex + 1];
															R2 = new Rectangle(Dot.Right, Dot.Top, (20 + (MyFrameWidth * F2.Time) - (MyFrameWidth / 2)) - Dot.Right - 2, Dot.Height);
														}
														else
														{
															R2 = new Rectangle(Dot.Right, Dot.Top, Width - Dot.Right - 2, Dot.Height);
														}
														if ( F == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(F))
														{
															e.Graphics.DrawLine(ArtColors.CurrentGUI.HighlightLoopPen, R2.Left, R2.Top + R2.Height / 2, R2.Right, R2.Top + R2.Height / 2);
														}
														else
														{
															e.Graphics.DrawLine(ArtColors.CurrentGUI.LoopPen, R2.Left, R2.Top + R2.Height / 2, R2.Right, R2.Top + R2.Height / 2);
														}
													}
												}
												else
												{
													bool Sorting = (F == LocalChange.Get(MyMovie).SelectedFrame);
													DrawPlay(e.Graphics, Dot, false, Sorting, !Sorting && LocalChange.Get(MyMovie).HasSelectedFrame(F), false);
												}
											}
										}
									}
								}
								else
								{
									for (int FrameIndex = 0; FrameIndex < S.Count; FrameIndex++)
									{
										F = S[FrameIndex];
										// Frames of sprites without a timeline are drawn only at
										// time 0, and the loop ends after the first frame.
										if (S.UseTimeline || F.Time == 0)
										{
											Dot = new Rectangle(20 + (MyFrameWidth * F.Time) - (MyFrameWidth / 2), R.Top + ((R.Height - MyFrameWidth) / 2), MyFrameWidth, MyFrameWidth);
											if (FrameIndex < S.Count - 1)
											{
												F2 = S[FrameIndex + 1];
												// R2 is the gap between this cell and the next
												// frame's cell, where the connecting line goes. It
												// is set only when a next frame exists.
												R2 = new Rectangle(Dot.Right, Dot.Top, (20 + (MyFrameWidth * F2.Time) - (MyFrameWidth / 2)) - Dot.Right, Dot.Height);
											}
											// A frame is drawn when either its dot or the line to
											// the next frame is inside the clip.
											if ((Dot.Right > e.Clip.Left && Dot.Left < e.Clip.Right) || (FrameIndex < S.Count - 1 && R2.Right > e.Clip.Left && R2.Left < e.Clip.Right))
											{
												if (!String.IsNullOrEmpty(F.Label))
												{
													Art.DrawTextInCenterLeft(e.Graphics, F.Label, R.Height * 0.6f, ArtColors.ShadowBrush, new Rectangle(Dot.Right + 7, R.Top + 3, 200, R.Height - 4));
													Art.DrawTextInCenterLeft(e.Graphics, F.Label, R.Height * 0.6f, ArtColors.CurrentGUI.GetBrush(50), new Rectangle(Dot.Right + 6, R.Top + 2, 200, R.Height - 4));
												}
												bool Sorting = (F == LocalChange.Get(MyMovie).SelectedFrame);
												DrawDot(e.Graphics, Dot, F.Transition, Sorting, !Sorting && LocalChange.Get(MyMovie).HasSelectedFrame(F), F.Visible);
												if (FrameIndex < S.Count - 1 && S.UseTimeline)
												{
													// A visible frame with a transition gets the
													// transition pen; otherwise the plain play pen is
													// used.
													if (F.Transition && F.Visible)
													{
														if (F == LocalChange.Get(MyMovie).SelectedFrame || LocalChange.Get(MyMovie).HasSelectedFrame(F))
														{
															e.Graphics.DrawLine(ArtColors.CurrentGUI.HighlightTransitionPen, R2.Left, R2.Top + R2.Height / 2, R2.Right, R2.Top + R2.Height / 2);
														}
														else
														{
															e.Graphics.DrawLine(ArtColors.CurrentGUI.TransitionPen, R2.Left, R2.Top + R2.Height / 2, R2.Right, R2.Top + R2.Height / 2);
														}
													}
													else
													{
														e.Graphics.DrawLine(ArtColors.CurrentGUI.NormalPlayPen, R2.Left, R2.Top + R2.Height / 2, R2.Right, R2.Top + R2.Height / 2);
													}
												}
											}
										}
										if (!S.UseTimeline)
										{
											break;
										}
									}
								}
							}
							Height += Art.TimelineItemHeight;
						}
					}
				}
				if (GrabbedSelection)
				{
					// Each box edge is drawn twice, with a backing pen and then the front pen, so
					// the outline shows against any background.
					e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, StartGrab.Y, StartGrab.X, EndGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, StartGrab.Y, StartGrab.X, EndGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabBackPen, EndGrab.X, StartGrab.Y, EndGrab.X, EndGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabPen, EndGrab.X, StartGrab.Y, EndGrab.X, EndGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabBackPen, StartGrab.X, EndGrab.Y, EndGrab.X, EndGrab.Y);
					e.Graphics.DrawLine(ArtColors.GrabPen, StartGrab.X, EndGrab.Y, EndGrab.X, EndGrab.Y);
				}
			}
		}
		/// <summary>
		/// Draws a keyframe marker in layers from outside in. The main selection gets a highlight
		/// grown by 5 pixels and a light ring grown by 2, other selected frames get a highlight
		/// grown by 2, then comes the dark dot. An invisible frame's dot is refilled light, shrunk
		/// by 1 pixel, which leaves a hollow outline.
		/// </summary>
		private void DrawDot(RenderGraphics Canvas, Rectangle Box, bool Transition, bool MainSelected, bool Selected, bool Visible)
		{
			RenderPath Path;
			if (MainSelected)
			{
				Path = DotPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -5, Transition);
				Canvas.FillPath(ArtColors.HighlightBrush, Path);
				Path = DotPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Transition);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, Path);
			}
			else if (Selected)
			{
				Path = DotPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Transition);
				Canvas.FillPath(ArtColors.HighlightBrush, Path);
			}
			Path = DotPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), 0, Transition);
			Canvas.FillPath(ArtColors.TextBrush, Path);
			if (!Visible)
			{
				Path = DotPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), 1, Transition);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, Path);
			}
		}
		/// <summary>
		/// Same layering as DrawDot, but it uses play shapes and has no hollow state for hidden
		/// frames.
		/// </summary>
		private void DrawPlay(RenderGraphics Canvas, Rectangle Box, bool Playing, bool MainSelected, bool Selected, bool Visible)
		{
			RenderPath Path;
			if (MainSelected)
			{
				Path = DotPlayPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -5, Playing);
				Canvas.FillPath(ArtColors.HighlightBrush, Path);
				Path = DotPlayPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Playing);
				Canvas.FillPath(ArtColors.ControlLightLightBrush, Path);
			}
			else if (Selected)
			{
				Path = DotPlayPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), -2, Playing);
				Canvas.FillPath(ArtColors.HighlightBrush, Path);
			}
			Path = DotPlayPath(new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height), 0, Playing);
			Canvas.FillPath(ArtColors.TextBrush, Path);
		}
		/// <summary>
		/// Negative Adjust grows the shape on every side and positive shrinks it. An 8x8 box with
		/// -5 becomes 18x18, starting 5 pixels up and left. A transition frame is drawn as a
		/// circle, any other frame as a square.
		/// </summary>
		private RenderPath DotPath(Rectangle Box, int Adjust, bool Transition)
		{
			RenderPath Path = new RenderPath();
			if (Transition)
			{
				Path.AddEllipse(new Rectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			}
			else
			{
				Path.AddRectangle(new Rectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			}
			return Path;
		}
		private RenderPath DotPlayPath(Rectangle Box, int Adjust, bool Playing)
		{
			RenderPath Path = new RenderPath();
			if (Playing)
			{
				// The triangle's left inset is scaled by 0.7 and truncated, so -5 becomes -3 and
				// -2 becomes -1. This keeps the highlight around a right-pointing triangle from
				// spreading too far to the left.
				int FixedAdjust = (int)(Adjust * 0.7);
				Path.AddLine(Box.Left + FixedAdjust, Box.Top + Adjust, Box.Right - Adjust, Box.Top + (Box.Height / 2));
				Path.AddLine(Box.Right - Adjust, Box.Top + (Box.Height / 2), Box.Left + FixedAdjust, Box.Bottom - Adjust);
			}
			else
			{
				Path.AddRectangle(new Rectangle(Box.Left + Adjust, Box.Top + Adjust, Box.Width - Adjust - Adjust, Box.Height - Adjust - Adjust));
			}
			return Path;
		}
		/// <summary>
		/// Draws the wave as connected segments, with sample values scaled so that 0 sits at the
		/// box top and 200 at its bottom. Example: height 16 gives 0.08 pixels per unit, so 150
		/// lands 12 pixels down. The first segment starts from mid-height, 100, and each later one
		/// starts from the previous sample. Drawing stops once x passes the clip's right edge.
		/// </summary>
		private void DrawWaveImage(RenderGraphics Canvas, List<int> Wave, RenderPen Pen, Rectangle Box, Rectangle Clip)
		{
			if (Wave != null && Wave.Count > 1)
			{
				int Center = 100;
				// Pixels per sample. Example: 120 samples in a 240-pixel box gives 2.
				double Picture = (double)Box.Width / (double)Wave.Count;
				double Height = (double)Box.Height / 200d;
				int Width = 0;
				for (int I = 0; I < Wave.Count; I++)
				{
					// x of the previous sample, where this segment begins. Segments that start
					// outside the clip are skipped.
					Width = Box.Left + (int)Math.Round((I - 1) * Picture);
					// We want to optimize the drawing.  Don't do stuff outside the clip:
					if (Width > Clip.Left && Width < Clip.Right)
					{
						Canvas.DrawLine(Pen,
							Width, Box.Top + (int)Math.Round(Center * Height),
							Box.Left + (int)Math.Round(I * Picture), Box.Top + (int)Math.Round(Wave[I] * Height)
							);
					}
					else if (Width > Clip.Right)
					{
						return;
					}
					Center = Wave[I];
				}
			}
		}
	}
}
