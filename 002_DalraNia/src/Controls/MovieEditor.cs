/*
 * Provides the interactive canvas of a movie editor: it draws the current scene of an ISceneHolder
 * inside a fixed margin and turns mouse, drag-and-drop, menu and shortcut input into changes on
 * the selected timeline frames. Mouse handling works as a small state machine. OnMouseMove without
 * a grab hit-tests through CheckMove to fill CurrentOver or CurrentGuideOver. OnMouseDown turns
 * that into one of three grab modes (guide, frame or rubber-band selection), which later moves and
 * OnMouseUp act on. Frame edits first register the touched properties with the holder's Undo and
 * run with host rendering paused. Work such as creating, deleting, duplicating or restacking
 * sprites is handed to subscribers of the editor's events, and coordinates are converted between
 * control pixels and movie units using the zoom percentage and a Border / 2 offset.
 */
using System;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex;
using ZalneMex.CustomValues;
using ZalneMex.Controls;
using ZalneMex.Menus;
using DalraNia.Animation;

namespace DalraNia.Controls
{
	internal class MovieEditor : RenderControl, IKeyControl
	{
		// Events
		private VString OnMoveSpriteEvent;
		private VStringIntInt OnDropSpriteEvent;
		private VIntInt OnMoveEvent;
		private VIntIntInt OnMoveScrollEvent;
		private VEmpty OnEditEvent;
		private VEmpty OnEditMovieEvent;
		private VEmpty OnDeleteEvent;
		private VEmpty OnDuplicateEvent;
		private VEmpty OnTransformEvent;
		/// <summary>
		/// Each event accessor updates its backing delegate without a lock. It combines or removes
		/// the handler into a new delegate and swaps it in with Interlocked.CompareExchange,
		/// retrying if another thread replaced the field in the meantime. The backing fields stay
		/// null while no handler is attached, which is why every raise site tests for null.
		/// OnMoveSprite is raised by the popup's stacking items, with the item id as its argument.
		/// </summary>
		public event VString OnMoveSprite
		{
			add
			{
				VString tempValue;
				VString tempValue2 = OnMoveSpriteEvent;
				do
				{
					tempValue = tempValue2;
					VString tempValue3 = (VString)Delegate.Combine(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnMoveSpriteEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
			remove
			{
				VString tempValue;
				VString tempValue2 = OnMoveSpriteEvent;
				do
				{
					tempValue = tempValue2;
					VString tempValue3 = (VString)Delegate.Remove(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnMoveSpriteEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
		}

		/// <summary>
		/// Raised by OnDragDrop with the dropped library entry's name and the drop point in movie
		/// coordinates.
		/// </summary>
		public event VStringIntInt OnDropSprite
		{
			add
			{
				VStringIntInt tempValue;
				VStringIntInt tempValue2 = OnDropSpriteEvent;
				do
				{
					tempValue = tempValue2;
					VStringIntInt tempValue3 = (VStringIntInt)Delegate.Combine(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnDropSpriteEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
			remove
			{
				VStringIntInt tempValue;
				VStringIntInt tempValue2 = OnDropSpriteEvent;
				do
				{
					tempValue = tempValue2;
					VStringIntInt tempValue3 = (VStringIntInt)Delegate.Remove(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnDropSpriteEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
		}

		/// <summary>
		/// Receives the screen position of the pointer, grid-snapped when snapping is on, or (-1,
		/// -1) when there is no position to show.
		/// </summary>
		public event VIntInt OnMove
		{
			add
			{
				VIntInt tempValue;
				VIntInt tempValue2 = OnMoveEvent;
				do
				{
					tempValue = tempValue2;
					VIntInt tempValue3 = (VIntInt)Delegate.Combine(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnMoveEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
			remove
			{
				VIntInt tempValue;
				VIntInt tempValue2 = OnMoveEvent;
				do
				{
					tempValue = tempValue2;
					VIntInt tempValue3 = (VIntInt)Delegate.Remove(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnMoveEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
		}

		/// <summary>
		/// Raised by MovieEditor_Move with the screen position of movie coordinate (0, 0) and the
		/// current zoom.
		/// </summary>
		public event VIntIntInt OnMoveScroll {
			add {
				VIntIntInt tempEvent;
				VIntIntInt tempEvent2 = OnMoveScrollEvent;
				do {
					tempEvent = tempEvent2;
					VIntIntInt tempEvent3 = (VIntIntInt)Delegate.Combine(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnMoveScrollEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
			remove {
				VIntIntInt tempEvent;
				VIntIntInt tempEvent2 = OnMoveScrollEvent;
				do {
					tempEvent = tempEvent2;
					VIntIntInt tempEvent3 = (VIntIntInt)Delegate.Remove(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnMoveScrollEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
		}

		/// <summary>
		/// Raised by the Edit menu item and by OnDoubleClick, including a double-click on empty
		/// space after the selection has been cleared.
		/// </summary>
		public event VEmpty OnEdit
		{
			add
			{
				VEmpty tempValue;
				VEmpty tempValue2 = OnEditEvent;
				do
				{
					tempValue = tempValue2;
					VEmpty tempValue3 = (VEmpty)Delegate.Combine(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnEditEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
			remove
			{
				VEmpty tempValue;
				VEmpty tempValue2 = OnEditEvent;
				do
				{
					tempValue = tempValue2;
					VEmpty tempValue3 = (VEmpty)Delegate.Remove(tempValue, value);
					tempValue2 = System.Threading.Interlocked.CompareExchange(ref OnEditEvent, tempValue3, tempValue);
				} while (tempValue2 != tempValue);
			}
		}

		/// <summary>
		/// Raised by the EditMovie entry, which both popup menus contain.
		/// </summary>
		public event VEmpty OnEditMovie {
			add {
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnEditMovieEvent;
				do {
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Combine(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnEditMovieEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
			remove {
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnEditMovieEvent;
				do {
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Remove(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnEditMovieEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
		}

		/// <summary>
		/// Raised by the delete menu entry and by the Delete shortcut.
		/// </summary>
		public event VEmpty OnDelete
		{
			add
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnDeleteEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Combine(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnDeleteEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
			remove
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnDeleteEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Remove(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnDeleteEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
		}

		/// <summary>
		/// Raised by the Duplicate menu entry and the Duplicate shortcut.
		/// </summary>
		public event VEmpty OnDuplicate
		{
			add
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnDuplicateEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Combine(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnDuplicateEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
			remove
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnDuplicateEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Remove(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnDuplicateEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
		}

		/// <summary>
		/// Raised only by the Transform menu entry.
		/// </summary>
		public event VEmpty OnTransform
		{
			add
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnTransformEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Combine(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnTransformEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
			remove
			{
				VEmpty tempEvent;
				VEmpty tempEvent2 = OnTransformEvent;
				do
				{
					tempEvent = tempEvent2;
					VEmpty tempEvent3 = (VEmpty)Delegate.Remove(tempEvent, value);
					tempEvent2 = System.Threading.Interlocked.CompareExchange(ref OnTransformEvent, tempEvent3, tempEvent);
				} while (tempEvent2 != tempEvent);
			}
		}

		public MovieEditor()
		{
			// The change tracker starts with Saved set, so a freshly built editor does not count
			// as modified until a GlobalChange notification clears it.
			IsSolid = true;
			Selectable = true;
			AllowDrop = true;
			LocalChange.Saved = true;

			// Changes announced anywhere through GlobalChange reach these two handlers, which
			// repaint, refresh or clear Saved.
			GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
			GlobalChange.OnItemChanged += GlobalChange_OnItemChanged;

			// Shown on right release when there is no usable selected frame, so it offers only
			// movie editing.
			MyMovieMenu.AddItem(new RenderMenuItem("~EditMovie", "EditMovie", ImageManager.Get("Movie"), OnMenuPress));
			
			// Item order matters: OnMouseUp addresses entries 2 to 5 (the stacking items) and 9
			// and 10 (Visible and Transition checks) by index, so inserting or reordering items
			// here must be matched there. The second argument is the id that OnMenuPress switches
			// on.
			MyMenu.AddItem(new RenderMenuItem("~Edit", "Edit", ImageManager.Get("Edit"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~EditMovie", "EditMovie", ImageManager.Get("Movie"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~BringToFront", "BringToFront", ImageManager.Get("Top"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Oemplus)));
			MyMenu.AddItem(new RenderMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.OemMinus)));
			MyMenu.AddItem(new RenderMenuItem("~SendToBack", "SendToBack", ImageManager.Get("Bottom"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.D)));
			MyMenu.AddItem(new RenderMenuItem("~FlipHorizontal", "FlipHorizontal", ImageManager.Get("FlipH"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~FlipVertical", "FlipVertical", ImageManager.Get("FlipV"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~Visible", "Visible", ImageManager.Get("Visible"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~Transition", "Transition", ImageManager.Get("Transition"), OnMenuPress));
			MyMenu.AddItem(new RenderMenuItem("~Transform", "Transform", ImageManager.Get("SizeAll"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.T)));
			MyMenu.AddItem(new RenderMenuItem("~Reset", "Reset", ImageManager.Get("Undo"), OnMenuPress));
			// The id of this entry is "Delete", which is the case OnMenuPress handles, even though
			// its label key differs.
			MyMenu.AddItem(new RenderMenuItem("~DeleteFrame", "Delete", ImageManager.Get("Delete"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.Delete), new ShortcutKey(Keys.Control, Keys.Back)));
		
			// Scrolling moves the editor inside its parent, so each location change re-reports the
			// movie origin to OnMoveScroll.
			LocationChanged += MovieEditor_Move;
		}

		/// <summary>
		/// Total margin in pixels around the rendered movie. Half of it (400) sits on each side,
		/// and every pixel-to-movie conversion in this class subtracts Border / 2 first.
		/// </summary>
		private int MyBorder = 800;

		/// <summary>
		/// Reports where movie coordinate (0, 0) lands on screen, together with the zoom, and only
		/// when someone listens. The sender is ignored, which lets UpdateRulers pass null.
		/// </summary>
		private void MovieEditor_Move(object sender)
		{
			if (OnMoveScrollEvent != null)
			{
				Point TempPoint = new Point(Border / 2, Border / 2);
				TempPoint = PointToScreen(TempPoint);
				OnMoveScrollEvent(TempPoint.X, TempPoint.Y, Zoom);
			}
		}

		public int Border {
			get {
				return MyBorder;
			}
		}

		/// <summary>
		/// Starts as an empty Movie so members that read Movie work before any Load;
		/// Load(ISceneHolder) replaces it.
		/// </summary>
		private ISceneHolder MyMovie = new Movie();
		/// <summary>
		/// Zoom as a percentage: Refresh makes the control Width * Zoom / 100 pixels wide, so 200
		/// means two pixels per movie unit.
		/// </summary>
		private int MyZoom = 100;
		private PopupMenu MyMenu = new PopupMenu();
		private PopupMenu MyMovieMenu = new PopupMenu();

		/// <summary>
		/// Pointer position in control pixels that the next drag delta is measured from. It is
		/// grid-snapped when snapping is on and moved after every applied step, so each delta
		/// counts only the new motion.
		/// </summary>
		Point LastGrab;
		/// <summary>
		/// Offset in movie units from the grabbed frame's X/Y to the point where it was pressed.
		/// ToGuideSnap removes it so guide tests run on the frame's reference point rather than the
		/// cursor.
		/// </summary>
		Point LastOffset;
		/// <summary>
		/// Raw last mouse position, replayed by OnDoubleClick to refresh the hover state.
		/// </summary>
		Point LastMove;
		/// <summary>
		/// Default size of the library item being dragged in, in movie units. It sizes the drop
		/// preview and feeds grid and guide snapping during the drag.
		/// </summary>
		private Size MyDropSize = new Size();
        /// <summary>
        /// Centre of the drop preview in control pixels, or the position of the guide line being
        /// dropped.
        /// </summary>
        private Point MyDropPoint = new Point(0, 0);
		/// <summary>
		/// Corners of the rubber-band rectangle in control pixels; GetSelection reorders them so
		/// StartGrab becomes the top-left corner.
		/// </summary>
		private Point StartGrab;
		private Point EndGrab;
		/// <summary>
		/// Time of the last press that could start a drag. OnMouseMove ignores motion for 0.2 s
		/// after it, so a click does not nudge a frame.
		/// </summary>
		private DateTime InitialSelect = DateTime.Now;

		/// <summary>
		/// Lets the host re-send the canvas origin to OnMoveScroll without waiting for a location
		/// change.
		/// </summary>
		public void UpdateRulers()
		{
			MovieEditor_Move(null);
		}

		private bool MyShowDrop = false;
		/// <summary>
		/// Both preview flags repaint only when their value actually changes, so the drag handlers
		/// can set them on every event.
		/// </summary>
		private bool ShowDrop {
			get {
				return MyShowDrop;
			}
			set {
				if (MyShowDrop != value) {
					MyShowDrop = value;
					Invalidate();
				}
			}
		}
		
		private bool MyShowDropGuide = false;
		private bool ShowDropGuide {
			get {
				return MyShowDropGuide;
			}
			set {
				if (MyShowDropGuide != value) {
					MyShowDropGuide = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// Decides whether OnRender draws the dropped guide's preview line down or across the
		/// control.
		/// </summary>
		private bool MyDropGuideVertical;

		/// <summary>
		/// Only the first data format is examined. A NamedObject is unwrapped to its payload, and a
		/// GuideDrag is accepted only while guides are shown and unlocked.
		/// </summary>
		public override void OnDragEnter(RenderDragEvent drgevent)
		{
			string[] formats = drgevent.GetFormats();
			object obj = drgevent.GetData(formats[0]);
			object name = null;
			if (obj is NamedObject) {
				name = ((NamedObject)obj).Object;
			}
			else if (!Movie.LockGuide && Movie.ShowGuide && obj is GuideDrag) {
				ShowDropGuide = true;
				drgevent.Effect = DragDropEffects.Copy;

				MyDropGuideVertical = ((GuideDrag)obj).Vertical;
				MyDropPoint = ScreenToPoint(new Point(drgevent.X, drgevent.Y));
				Invalidate();
			}

			// Sounds, script files, CSS files and sound links get no preview and no copy effect.
			// Any other library item shows a rectangle of its default size.
			if (name is ILibraryItem) {
				ILibraryItem Item = (ILibraryItem)name;
				if (Item.Type != LibraryItemTypes.Sound
					&& Item.Type != LibraryItemTypes.ScriptFile
					&& Item.Type != LibraryItemTypes.CSSFile
					&& Item.Type != LibraryItemTypes.SoundLink) {
					ShowDrop = true;
					drgevent.Effect = DragDropEffects.Copy;

					MyDropSize = Item.DefaultSize;
					MyDropPoint = ScreenToPoint(new Point(drgevent.X, drgevent.Y));
					// A library drag has no grab offset, so the value left over from an earlier
					// frame grab must not shift guide snapping.
					LastOffset = new Point();
					Invalidate();
				}
			}
			base.OnDragEnter(drgevent);
		}

		public override void OnDragLeave()
		{
			ShowDrop = false;
			ShowDropGuide = false;
		}

		/// <summary>
		/// (-1, -1) is the value this class uses to tell OnMove subscribers that there is no
		/// pointer position.
		/// </summary>
		public override void OnMouseLeave()
		{
			if (OnMoveEvent != null)
				OnMoveEvent(-1, -1);
		}

		/// <summary>
		/// Converts the pointer to control pixels and snaps it to the grid and to guides. The
		/// result is stored as MyDropPoint and reported to OnMove, except during a guide drag,
		/// where the GuideDrag's Value is updated instead.
		/// </summary>
		public override void OnDragOver(RenderDragEvent drgevent)
		{
			Point TempPoint = new Point(drgevent.X, drgevent.Y);
			TempPoint = ScreenToPoint(TempPoint);
			if (Movie.SnapToGrid) {
				ToSnap(ref TempPoint);
				if (Movie.SnapToGrid) {
					// Grid snapping places the preview centre on a grid line; adding half the item
					// size modulo the grid shifts it so the edges land on grid lines. Example:
					// width 150, grid 20 gives 75 % 20 = 15, so at zoom 100 the centre sits 15 px
					// past a line and the left edge 60 px before that line, itself a multiple of
					// 20.
					int MWidth = MyDropSize.Width / 2 % Movie.GridSize;
					int MHeight = MyDropSize.Height / 2 % Movie.GridSize;
					TempPoint.X = TempPoint.X + (int)Math.Round(MWidth * (Zoom * 0.01));
					TempPoint.Y = TempPoint.Y + (int)Math.Round(MHeight * (Zoom * 0.01));
				}
			}
			if (Movie.SnapToGuide) {
				ToGuide(ref TempPoint);
			}
			if ((ShowDrop || ShowDropGuide)) {
				MyDropPoint = TempPoint;
				Invalidate();
			}
			if (OnMoveEvent != null) {
				TempPoint = PointToScreen(TempPoint);
				if (ShowDropGuide) {
					string[] formats = drgevent.GetFormats();
					object obj = drgevent.GetData(formats[0]);
					if (obj is GuideDrag) {
						GuideDrag TempG = (GuideDrag)obj;
						Point TempMouse = new Point(drgevent.X, drgevent.Y);
						TempMouse = ScreenToPoint(TempMouse);
						if (TempG.Vertical) {
							// Guide values are movie units from the movie's top-left corner:
							// (pointer - Border / 2) * 100 / Zoom. Pointer x 500 at zoom 200 gives
							// (500 - 400) * 0.5 = 50. The raw pointer is used here, not the
							// snapped one.
							TempG.Value = (TempMouse.X - Border / 2) * (100 / (double)(Zoom));
						}
						else {
							TempG.Value = (TempMouse.Y - Border / 2) * (100 / (double)(Zoom));
						}
						// Announced through GlobalChange while the guide is dragged. OnMove is not
						// called in this case.
						GlobalChange.ChangeValue(obj, "Value");
					}
				}
				else {
					OnMoveEvent(TempPoint.X, TempPoint.Y);
				}
			}
		}

		/// <summary>
		/// Host rendering is paused while the drop is applied and switched back on at the end.
		/// </summary>
		public override void OnDragDrop(RenderDragEvent drgevent)
		{
			Controls.HostControl.Rendering = false;

			ShowDrop = false;
			ShowDropGuide = false;

			Focus();
			
			string[] Formats = drgevent.GetFormats();
			object Value = drgevent.GetData(Formats[0]);

			object Data = null;
			if (Value is NamedObject) {
				Data = ((NamedObject)Value).Object;
			}
			else if (!Movie.LockGuide && Movie.ShowGuide && Value is GuideDrag) {
				GuideDrag TempG = (GuideDrag)Value;
				Point TempMouse = new Point(drgevent.X, drgevent.Y);
				TempMouse = ScreenToPoint(TempMouse);
				// Movie coordinates are found proportionally: the offset into the rendered movie,
				// divided by its pixel width (Size.Width - Border, as set by Refresh), times
				// Movie.Width. A 640-wide movie at zoom 50 renders 320 px, so pointer x 560 gives
				// (560 - 400) / 320 * 640 = 320.
				int Mx = Tools.RoundDouble(Movie.Width * ((TempMouse.X - Border / 2) / (double)(Size.Width - Border)));
				int My = Tools.RoundDouble(Movie.Height * ((TempMouse.Y - Border / 2) / (double)(Size.Height - Border)));
				if (TempG.Vertical) {
					Movie.CurrentScene.AddGuide(true, Mx);
				}
				else {
					Movie.CurrentScene.AddGuide(false, My);
				}
			}
			
			if (Data is ILibraryItem && OnDropSpriteEvent != null) {
				Point TempPoint = new Point(drgevent.X, drgevent.Y);
				TempPoint = ScreenToPoint(TempPoint);
				int MX = Tools.RoundDouble(Movie.Width * ((TempPoint.X - Border / 2) / (double)(Size.Width - Border)));
				int MY = Tools.RoundDouble(Movie.Height * ((TempPoint.Y - Border / 2) / (double)(Size.Height - Border)));
				// DoEvents lets pending messages run before the selection is read. CurrentOver
				// then becomes an Over grab on the sprite of whatever frame is selected at that
				// point, which requires a selected frame.
				OnDropSpriteEvent(((NamedObject)Value).Name, MX, MY);
				SystemInformation.DoEvents();
				CurrentOver = new GrabDetails(LocalChange.Get(Movie).SelectedFrame.Parent, TempPoint, GrabType.Over);
			}

			Controls.HostControl.Rendering = true;
			base.OnDragDrop(drgevent);
		}

		/// <summary>
		/// Each notification names its source, Timeline or Movie, and is acted on only when this
		/// editor's holder has the matching ChangeName, so an editor ignores the other kind's
		/// selection and time changes. Time changes move the holder to the new time before
		/// repainting.
		/// </summary>
		private void GlobalChange_OnItemChanged(string Value1)
		{
			switch (Value1) {
				case "TimelineSelectedFrame":
					if ((Movie != null)&& Movie.ChangeName == ISceneNames.Timeline) {
						Invalidate();
					}
					break;
				case "TimelineTime":
					if ((Movie != null)&& Movie.ChangeName == ISceneNames.Timeline) {
						Movie.MoveToTime(LocalChange.Get(Movie).Time);
						Invalidate();
					}
					break;
				case "MovieSelectedFrame":
					if ((Movie != null) && Movie.ChangeName == ISceneNames.Movie) {
						Invalidate();
					}
					break;
				case "MovieTime":
					if ((Movie != null) && Movie.ChangeName == ISceneNames.Movie) {
						Movie.MoveToTime(LocalChange.Get(Movie).Time);
						Invalidate();
					}
					break;
			}
		}

		/// <summary>
		/// Reacts by the kind of the changed object. Library items, layers and frames only repaint.
		/// The movie or a scene calls Refresh, which recomputes the control size from the movie's
		/// size. Sprite add and remove re-evaluate the movie at the current time before repainting.
		/// </summary>
		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			if (Value1 is ILibraryItem || Value1 is Layer) {
				Invalidate();
			}
			else if (Value1 is ITimelineFrame) {
				// When a frame's time changes, a selected frame that is not Visible and is no
				// longer at the current time is dropped from the selection.
				if (Value2 == "Time") {
					if (LocalChange.Get(Movie).SelectedFrame != null)
						if (!LocalChange.Get(Movie).SelectedFrame.Visible)
							if (LocalChange.Get(Movie).Time != LocalChange.Get(Movie).SelectedFrame.Time) {
								LocalChange.Get(Movie).SelectedFrame = null;
							}
				}
				Invalidate();
			}
			else if (Value1 == Movie) {
				Refresh();
			}
			else if (Value1 is Scene) {
				Refresh();
			}
			else if (Value1 is Sprite) {
				switch (Value2) {
					case "AddItem":
					case "RemoveItem":
						Movie.MoveToTime(LocalChange.Get(Movie).Time);
						Invalidate();
						break;
					case "ItemName":
						Invalidate();
						break;
				}
			}
			// Every change marks the document unsaved, except one with a null object whose name
			// starts with "Check" or ends with "Interface".
			if ((Value1 != null) || (!Value2.StartsWith("Check") && ! Value2.EndsWith("Interface")))
				LocalChange.Saved = false;
		}

		/// <summary>
		/// All nudge methods share one shape. Without a selected frame they do nothing; otherwise
		/// they pause host rendering, register the touched properties with Undo before changing
		/// them, apply the change to every frame from GetSelectedFrames(true), and then resume
		/// rendering. TurnLeft lowers Angle by Distance.
		/// </summary>
		public void TurnLeft(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Angle");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].Angle -= Distance;
				}

				Controls.HostControl.Rendering = true;
			}
		}

		/// <summary>
		/// Mirror of TurnLeft: adds Distance to Angle.
		/// </summary>
		public void TurnRight(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;

				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"Angle");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].Angle += Distance;
				}

				Controls.HostControl.Rendering = true;
			}
		}
		/// <summary>
		/// Steps are hundredths of the zoom factors: MoveSize(1, 0) adds 0.01 to ZoomX. A zero
		/// argument leaves that axis untouched, but both properties are still registered with Undo.
		/// </summary>
		public void MoveSize(int X, int Y)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames,"ZoomX", "ZoomY");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					if (X != 0) {
						SelectedFrames[I].ZoomX = SelectedFrames[I].ZoomX + X / 100d;
					}
					if (Y != 0) {
						SelectedFrames[I].ZoomY = SelectedFrames[I].ZoomY + Y / 100d;
					}
				}
				Controls.HostControl.Rendering = true;
			}
		}
		
		/// <summary>
		/// Mirrors by negating ZoomX, so running it twice restores the frames.
		/// </summary>
		public void FlipH()
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"ZoomX");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].ZoomX = -SelectedFrames[I].ZoomX;
				}
				Controls.HostControl.Rendering = true;
			}
		}

		public void FlipV()
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "ZoomY");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].ZoomY = -SelectedFrames[I].ZoomY;
				}
				Controls.HostControl.Rendering = true;
			}
		}
		
		/// <summary>
		/// Restores each frame to its library item's default size (ZoomX = width * 0.01, so width
		/// 150 gives 1.5), angle 0 and opacity 100. Zoom and angle/opacity are registered with Undo
		/// as two separate changes.
		/// </summary>
		public void Reset()
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames, "ZoomX", "ZoomY");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					// The item is looked up through each frame's own sprite, so frames of
					// different sprites get their own defaults.
					ILibraryItem Item = Movie.Library[SelectedFrames[I].Parent.ItemName];
					Size Tempsize = Item.DefaultSize;
					SelectedFrames[I].ZoomX = Tempsize.Width * 0.01;
					SelectedFrames[I].ZoomY = Tempsize.Height * 0.01;
				}
				LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames,"Angle", "Opacity");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].Angle = new Degrees(0d);
					SelectedFrames[I].Opacity = new Percent(100);
				}
				Controls.HostControl.Rendering = true;
			}
		}

		/// <summary>
		/// X/Y are in movie units. RunShortcut passes 1, 5 or the grid size.
		/// </summary>
		public void MoveLeft(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "X");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].X -= Distance;
				}

				Controls.HostControl.Rendering = true;
			}
		}

		public void MoveRight(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "X");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].X += Distance;
				}
				Controls.HostControl.Rendering = true;
			}
		}

		public void MoveUp(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Y");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].Y -= Distance;
				}
				Controls.HostControl.Rendering = true;
			}
		}

		public void MoveDown(int Distance)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null) {
				Controls.HostControl.Rendering = false;
				
				ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
				LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Y");
				for (int I = 0; I < SelectedFrames.Length; I++) {
					SelectedFrames[I].Y += Distance;
				}
				Controls.HostControl.Rendering = true;
			}
		}
		
		public Layer AddLayer()
		{
			return Movie.CurrentScene.AddLayer();
		}
		
		/// <summary>
		/// Decides which frame of NewSprite becomes the selection. A sprite without a timeline has
		/// a single StateFrame, and that frame is selected. A timeline sprite keeps the selection
		/// if it already points at one of its frames. Otherwise, a locked or hidden sprite or layer
		/// clears the selection.
		/// </summary>
		public ITimelineFrame SelectNextFrame(Sprite NewSprite)
		{
			if (! NewSprite.UseTimeline) {
				if (NewSprite.StateFrame == LocalChange.Get(Movie).SelectedFrame) {
					return LocalChange.Get(Movie).SelectedFrame;
				}
				else {
					LocalChange.Get(Movie).SelectedFrame = NewSprite.StateFrame;
					return LocalChange.Get(Movie).SelectedFrame;
				}
			}
			
			for (int i = 0; i < NewSprite.Count; i++) {
				if (NewSprite[i] == LocalChange.Get(Movie).SelectedFrame) {
					return LocalChange.Get(Movie).SelectedFrame;
				}
			}

			if (NewSprite == null || NewSprite.Lock || NewSprite.Hidden || (NewSprite.Parent != null && NewSprite.Parent.Lock) || (NewSprite.Parent != null && NewSprite.Parent.Hidden)) {
				LocalChange.Get(Movie).SelectedFrame = null;
				return null;
			}

			// Ends with the last frame, in list order, whose time is at or before the current time. If
			// there is none, the first frame is used.
			Frame BestFrame = null;
			for (int i = 0; i < NewSprite.Count; i++) {
				if (BestFrame == null || NewSprite[i].Time <= LocalChange.Get(Movie).Time) {
					BestFrame = NewSprite[i];
				}
			}

			// An empty sprite leaves BestFrame null, so the selection is cleared and null is
			// returned.
			LocalChange.Get(Movie).SelectedFrame = BestFrame;
			return BestFrame;
		}

		/// <summary>
		/// Keeps the selection only if it belongs to a sprite of the layer, checking StateFrame for
		/// sprites without a timeline; otherwise it clears the selection. It never picks a new
		/// frame.
		/// </summary>
		public ITimelineFrame SelectNextFrame(Layer NewLayer)
		{
			for (int i = 0; i < NewLayer.Count; i++) {
				for (int j = 0; j < NewLayer[i].Count; j++) {
					Sprite TempItem = NewLayer[i];
					if (TempItem.UseTimeline) {
						if (TempItem[j] == LocalChange.Get(Movie).SelectedFrame) {
							return LocalChange.Get(Movie).SelectedFrame;
						}
					}
					else {
						if (TempItem.StateFrame == LocalChange.Get(Movie).SelectedFrame) {
							return LocalChange.Get(Movie).SelectedFrame;
						}
					}
				}
			}
			LocalChange.Get(Movie).SelectedFrame = null;
			return null;
		}

		/// <summary>
		/// Same rule for script frames: keep the selection if it is one of NewScripts, otherwise
		/// clear it.
		/// </summary>
		public ITimelineFrame SelectNextFrame(FrameScripts NewScripts)
		{
			for (int i = 0; i < NewScripts.Count; i++) {
				ITimelineFrame TempFrame = (ITimelineFrame)NewScripts[i];
				if (TempFrame == LocalChange.Get(Movie).SelectedFrame) {
					return LocalChange.Get(Movie).SelectedFrame;
				}
			}
			LocalChange.Get(Movie).SelectedFrame = null;
			return null;
		}

		public ISceneHolder Movie {
			get {
				return MyMovie;
			}
		}

		/// <summary>
		/// Empties the current holder and recomputes the control size for it.
		/// </summary>
		public void Clear()
		{
			MyMovie.Clear();
			Refresh();
		}

		/// <summary>
		/// The control is the zoomed movie plus the border. A 640 x 480 movie at zoom 150 gives 960
		/// + 800 by 720 + 800, that is 1760 x 1520; integer division rounds down after the
		/// multiplication.
		/// </summary>
		public override void Refresh()
		{
			Size = new Size(MyMovie.Width * Zoom / 100 + Border, MyMovie.Height * Zoom / 100 + Border);
			Invalidate();
		}

		/// <summary>
		/// Replaces the holder. The GlobalChange handlers compare against the Movie property when
		/// they run, so they follow the new holder.
		/// </summary>
		public void Load(ISceneHolder NewMovie)
		{
			MyMovie = NewMovie;
			Refresh();
		}

		/// <summary>
		/// Unlike the overload above, this loads the file into the existing holder, passing this
		/// editor along.
		/// </summary>
		public void Load(string NewFilename)
		{
			MyMovie.Load(this, NewFilename);
			Refresh();
		}

		public void LoadLibrary(string NewFilename)
		{
			MyMovie.LoadLibrary(this, NewFilename);
			Refresh();
		}

		/// <summary>
		/// Setting the zoom only resizes the control and repaints, with host rendering paused
		/// around the resize.
		/// </summary>
		public int Zoom {
			get {
				return MyZoom;
			}
			set {
				MyZoom = value;
				Controls.HostControl.Rendering = false;
				Refresh();
				Controls.HostControl.Rendering = true;
			}
		}

		/// <summary>
		/// Direction from A to B in degrees, 0 to 360, with y growing downward as on screen. Equal
		/// x values are shifted by 0.1 to avoid dividing by zero. The arctangent of |dy| / |dx|
		/// gives 0 to 90, which is then mapped by quadrant: A (0,0) to B (-10,10) gives 45, then
		/// 180 - 45 = 135, and B (10,-10) gives 360 - 45 = 315.
		/// </summary>
		private double GetAng(double AX, double AY, double BX, double BY)
		{
			if (AX == BX)
				AX += 0.1f;
			double A = (double)Math.Atan(Math.Abs(AY - BY) / Math.Abs(AX - BX));
			A = Math.Abs(A);
			A *= 360.0 / (2.0 * Math.PI);
			if (BY >= AY && BX < AX) {
				A = 180.0 - A;
			}
			else if (BY < AY && BX < AX) {
				A = 180.0 + A;
			}
			else if (BY < AY && BX >= AX) {
				A = 360.0 - A;
			}
			return A;
		}

		/// <summary>
		/// Snaps a control-pixel point to the grid as it is drawn. The Border / 2 origin is
		/// removed, the point is rounded to a multiple of the grid size at the current zoom, and
		/// the origin is added back. Grid 10 at zoom 150 is 15 px; x 437 is 37 past the origin, 37
		/// / 15 = 2.47 rounds to 2, giving 400 + 30 = 430.
		/// </summary>
		private void ToSnap(ref int NewX, ref int NewY)
		{
			int MBorder = Border / 2;
			NewX = NewX - MBorder;
			NewY = NewY - MBorder;
			int TGridSize = Tools.RoundDouble(Movie.GridSize * Zoom * 0.01);

			NewX = MBorder + TGridSize * Tools.RoundDouble(NewX / (double)TGridSize);
			NewY = MBorder + TGridSize * Tools.RoundDouble(NewY / (double)TGridSize);
		}

		private void ToSnap(ref Point NewP)
		{
			int NewX = NewP.X;
			int NewY = NewP.Y;
			ToSnap(ref NewX, ref NewY);
			NewP = new Point(NewX, NewY);
		}

		/// <summary>
		/// Used while dragging a library item in. The size is passed as MyDropSize / Zoom so that
		/// ToGuideSnap's Dif (Zoom / 2 * size) comes out as half the item size at any zoom: 150 /
		/// 200 * 200 / 2 = 75. ToGuideSnap does not read the two position arguments, and the angle
		/// is 0.
		/// </summary>
		private void ToGuide(ref Point NewP)
		{
			int NewX = NewP.X;
			int NewY = NewP.Y;
			ToGuideSnap(ref NewX, ref NewY, (NewX - Border / 2) * (100 / (double)(Zoom)), (NewX - Border / 2) * (100 / (double)(Zoom)), MyDropSize.Width * (1 / (double)(Zoom)), MyDropSize.Height * (1 / (double)(Zoom)), 0);
			NewP = new Point(NewX, NewY);
		}

		/// <summary>
		/// For a dragged frame, the zoom factors serve as its size and its Angle as its rotation.
		/// </summary>
		private void ToGuideSnap(ref int NewMouseX, ref int NewMouseY, Frame F)
		{
			ToGuideSnap(ref NewMouseX, ref NewMouseY, F.X, F.Y, F.ZoomX, F.ZoomY, F.Angle);
		}

		/// <summary>
		/// Pulls a control-pixel point onto guides within Std (8) pixels. LastOffset, scaled to
		/// pixels, is removed first so the test runs on the frame's reference point, and it is
		/// restored at the end. Guides are tried in turn, so a later guide can override an earlier
		/// snap.
		/// </summary>
		private void ToGuideSnap(ref int NewMouseX, ref int NewMouseY, double FX, double FY, double FW, double FH, double FA)
		{
			int Std = 8;
			Guide CurrentG;
			double TestMX = 0;
			double ZoomPercent = Zoom / 100f;
			double Dif = 0;

			int LX = Tools.RoundDouble(LastOffset.X * ZoomPercent);
			int LY = Tools.RoundDouble(LastOffset.Y * ZoomPercent);
			
			int TempAng = 0;

			NewMouseX = NewMouseX - LX;
			NewMouseY = NewMouseY - LY;

			for (int I = 0; I < Movie.CurrentScene.GuideCount; I++) {
				CurrentG = Movie.CurrentScene.GetGuide(I);
				if (CurrentG.Vertical) {
					// A guide's pixel position is Border / 2 plus its value at the current zoom,
					// so value 100 at zoom 100 lies at 500.
					TestMX = Border / 2 + ZoomPercent * CurrentG.Value;
					if (NewMouseX > TestMX - Std && NewMouseX < TestMX + Std) {
						NewMouseX = Tools.RoundDouble(TestMX);
					}
					else {
						// When the point itself is not near the guide and the rounded angle is a
						// multiple of 90, an edge is tried instead. Dif is half the frame's extent
						// across the guide: width at 0, 180 or 360, height otherwise. With the
						// guide at 500, ZoomX 1.5 and zoom 100, Dif is 75; a point at 570 is not
						// near, but 570 - 75 = 495 is, so the point becomes 575 and the left edge
						// sits on the guide.
						TempAng = Tools.RoundDouble(FA);
						if (TempAng % 90 == 0) {
							if (TempAng == 0 || TempAng == 180 || TempAng == 360)
								Dif = Zoom / (double)(2) * Math.Abs(FW);
							else
								Dif = Zoom / (double)(2) * Math.Abs(FH);

							if (NewMouseX - Dif > TestMX - Std && NewMouseX - Dif < TestMX + Std)
								NewMouseX = Tools.RoundDouble(TestMX + Dif);
							else if (NewMouseX + Dif > TestMX - Std && NewMouseX + Dif < TestMX + Std)
								NewMouseX = Tools.RoundDouble(TestMX - Dif);
						}
					}
				}
				else {
					// Horizontal guides repeat the same tests on y, with width and height swapped.
					TestMX = Border / 2 + ZoomPercent * CurrentG.Value;
					if (NewMouseY > TestMX - Std && NewMouseY < TestMX + Std) {
						NewMouseY = Tools.RoundDouble(TestMX);
					}
					else {
						TempAng = Tools.RoundDouble(FA);
						if (TempAng % 90 == 0) {
							if (TempAng == 0 || TempAng == 180 || TempAng == 360)
								Dif = Zoom / (double)(2) * Math.Abs(FH);
							else
								Dif = Zoom / (double)(2) * Math.Abs(FW);
							if (NewMouseY - Dif > TestMX - Std && NewMouseY - Dif < TestMX + Std)
								NewMouseY = Tools.RoundDouble(TestMX + Dif);
							else if (NewMouseY + Dif > TestMX - Std && NewMouseY + Dif < TestMX + Std)
								NewMouseY = Tools.RoundDouble(TestMX - Dif);
						}
					}
				}
			}

			NewMouseX = NewMouseX + LX;
			NewMouseY = NewMouseY + LY;
		}

		/// <summary>
		/// Dispatches on the grab mode chosen in OnMouseDown. A grabbed guide follows the pointer,
		/// a rubber band updates its corner, and a grabbed frame is moved, rotated or resized. With
		/// no grab, the hover state is refreshed through CheckMove. OnMove then receives the
		/// pointer position.
		/// </summary>
		public override void OnMouseMove(RenderMouseEvent e)
		{
			System.TimeSpan SinceSelect = DateTime.Now - InitialSelect;
			if (SinceSelect.TotalSeconds < 0.2) {
				return;
			}

			// S collects a marker for each branch taken and goes into the message tracked when an
			// exception is caught, showing how far the move got.
			string S = "";
			try {
				LastMove = new Point(e.X, e.Y);
				bool Skip = false;
				if (! Movie.LockGuide && GrabbedGuide) {
					S += "A";
					// The guide moves by the pointer delta in movie units: 10 px to the right at
					// zoom 200 adds 5 to Value. LastGrab then advances, so the next move is
					// measured from here.
					int GDX = LastGrab.X - e.X;
					int GDY = LastGrab.Y - e.Y;
					if (CurrentGuideOver.Vertical) {
						CurrentGuideOver.Value -= GDX * (100 / (double)(Zoom));
					}
					else {
						CurrentGuideOver.Value -= GDY * (100 / (double)(Zoom));
					}
					LastGrab = new Point(e.X, e.Y);
					Skip = true;
					Invalidate();
				}
				else if (GrabbedSelection) {
					S += "B";
					EndGrab = new Point(e.X, e.Y);
					Invalidate();
				}
				else if (Grabbed) {
					S += "C";
					ITimelineFrame CurrentFrame = LocalChange.Get(Movie).SelectedFrame;

					int MX = e.X;
					int MY = e.Y;

					double CSnapX = 0;
					double CSnapY = 0;

					S = S + "_Ca_(" + CurrentOver + "," + CurrentFrame + "," + Movie.CurrentScene + ")";

					// Rotation is never grid-snapped. For a plain move of an unrotated frame,
					// CSnapX/CSnapY is the offset that would put the frame's top-left corner on
					// the grid: grid 20 and left edge 87 give round(87 / 20) = 4, so 80 - 87 = -7.
					// It is added to the pixel delta below, before that delta is scaled to movie
					// units.
					if (Movie.SnapToGrid && CurrentOver.Type != GrabType.Rotate) {
						ToSnap(ref MX, ref MY);
						if (CurrentOver.Type == GrabType.Over && CurrentFrame != null && CurrentFrame.Angle == 0) {
							CenterBound FCBounds = CurrentFrame.CenterBounds;
							double OX = FCBounds.CenterX - FCBounds.Width / 2;
							double OY = FCBounds.CenterY - FCBounds.Height / 2;
							CSnapX = Movie.GridSize * Math.Round(OX / Movie.GridSize) - OX;
							CSnapY = Movie.GridSize * Math.Round(OY / Movie.GridSize) - OY;
						}
					}

					// Guide snapping applies only to plain moves, and only when the scene has
					// guides.
					if (Movie.SnapToGuide && Movie.CurrentScene.GuideCount > 0 && CurrentOver.Type == GrabType.Over) {
						if (CurrentOver.Sprite != null && CurrentOver.Sprite.CurrentFrame != null) {
							ToGuideSnap(ref MX, ref MY, CurrentOver.Sprite.CurrentFrame);
						}
					}

					// Nothing happens until the snapped pointer leaves LastGrab, so snapping can
					// absorb small motions.
					if ((MX != LastGrab.X || MY != LastGrab.Y)) {
						S += "D";
						double NDX = MX - LastGrab.X + CSnapX;
						double NDY = MY - LastGrab.Y + CSnapY;
						// Pixel delta to movie units: 10 px at zoom 200 is 5 units.
						NDX = NDX * (100d / Zoom);
						NDY = NDY * (100d / Zoom);

						// CorNDX and CorNDY express the delta along the frame's own axes. They
						// take the direction of motion (for rotation, the direction from the
						// sprite's CenterGrab to the pointer), subtract ActualAngle, and apply the
						// result to the delta's length. A frame at 90 degrees dragged straight
						// down by 10 gives FJ 0, so CorNDX is 10 and CorNDY is 0: a move along its
						// local x axis.
						double FJ = 0;
						if (CurrentOver.Type == GrabType.Rotate) {
							FJ = GetAng(CurrentOver.Sprite.CenterGrab.X,CurrentOver.Sprite.CenterGrab.Y, MX, MY);
						}
						else {
							FJ = GetAng(LastGrab.X, LastGrab.Y, MX, MY);
						}
						if (CurrentOver.Sprite.CurrentFrame != null)
							FJ -= CurrentOver.Sprite.CurrentFrame.ActualAngle;
						FJ = FJ * (Math.PI / 180);
						
						double TempDist = Math.Sqrt(NDX * NDX + NDY * NDY);
						double CorNDX = TempDist * Math.Cos(FJ);
						double CorNDY = TempDist * Math.Sin(FJ);
						
						double TempZoom = 0;
						// Moves and resizes make OnMove receive (-1, -1) below; rotation and None
						// still report the pointer.
						Skip = CurrentOver.Type != GrabType.Rotate && CurrentOver.Type != GrabType.None;

						ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);

						double MScale = 1 / 100d;
						double UX = 0;
						double UY = 0;

						Controls.HostControl.Rendering = false;
						S += "E " + CurrentOver.Type + " ";
						switch (CurrentOver.Type) {
							case GrabType.Over:
								// Plain move: every selected frame shifts by the same movie-unit
								// delta.
								LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames, "X", "Y");
								for (int I = 0; I < SelectedFrames.Length; I++) {
									SelectedFrames[I].X += NDX;
									SelectedFrames[I].Y += NDY;
								}
								break;
							case GrabType.Rotate:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Angle");
								for (int I = 0; I < SelectedFrames.Length; I++) {
									// Angle grows by twice the perpendicular part CorNDY. A delta
									// of length 5, with the pointer 90 degrees past the frame's
									// angle as seen from the centre, adds 10. The cursor is then
									// turned to match the new angle.
									SelectedFrames[I].Angle += CorNDY * 2;
								}
								Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle + 90);
								break;
							// Resize handles rewrite CenterBounds. Without the add modifier, the
							// dragged sides follow CorNDX/CorNDY and the centre moves by half that
							// along the frame's axes (M,N is the local x axis, O,P the local y
							// axis), which keeps the opposite corner fixed. Dragging the left side
							// 10 units inward shrinks the width by 10 and moves the centre 5 units
							// along local x.
							case GrabType.TopLeft: //Top Left
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								// With the add modifier, the aspect ratio is kept: TempZoom = 1 +
								// average delta * 0.01 / average zoom factor, and both sides are
								// divided by it. Dragging this corner out by -10 and -10 with zoom
								// factors 1 gives TempZoom 0.9, so a 100-wide frame grows by 100 /
								// 0.9 - 100 = 11.1.
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + ((CorNDX + CorNDY) / 2) * MScale / ((SelectedFrames[I].ZoomX + SelectedFrames[I].ZoomY)/ 2);
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - UX * M * 0.5 - UY * O * 0.5, SCBounds.CenterY - UX * N * 0.5 - UY * P * 0.5, SCBounds.Width + UX, SCBounds.Height + UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5 + CorNDY * O * 0.5, SCBounds.CenterY + CorNDX * N * 0.5 + CorNDY * P * 0.5, SCBounds.Width - CorNDX, SCBounds.Height - CorNDY);
									}
								}
								break;
							// Edge handles work on one axis. Angle + 270 is the frame's upward
							// direction, so a top edge dragged 10 units down (CorNDY 10) loses 10
							// of height while the centre moves 5 toward the bottom, which stays in
							// place. With the modifier, TempZoom 0.9 also shrinks a 100-wide frame
							// to 88.9.
							case GrabType.Top:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + (- CorNDY) * MScale / SelectedFrames[I].ZoomY;
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 270) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - CorNDY * M * 0.5, SCBounds.CenterY - CorNDY * N * 0.5, SCBounds.Width - UX, SCBounds.Height - CorNDY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 270) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - CorNDY * M * 0.5, SCBounds.CenterY - CorNDY * N * 0.5, SCBounds.Width, SCBounds.Height - CorNDY);
									}
								}
								break;
							case GrabType.TopRight:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + ((-CorNDX + CorNDY) / 2) * MScale / ((SelectedFrames[I].ZoomX + SelectedFrames[I].ZoomY) / 2);
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + UX * M * 0.5 - UY * O * 0.5, SCBounds.CenterY + UX * N * 0.5 - UY * P * 0.5, SCBounds.Width + UX, SCBounds.Height + UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5 + CorNDY * O * 0.5, SCBounds.CenterY + CorNDX * N * 0.5 + CorNDY * P * 0.5, SCBounds.Width + CorNDX, SCBounds.Height - CorNDY);
									}
								}
								break;
							// A right edge dragged 10 units outward adds 10 to the width and moves
							// the centre 5 along local x. With the modifier, the height is scaled
							// by the same TempZoom.
							case GrabType.Right:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + (- CorNDX) * MScale / SelectedFrames[I].ZoomX;
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5, SCBounds.CenterY + CorNDX * N * 0.5, SCBounds.Width + CorNDX, SCBounds.Height + UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5, SCBounds.CenterY + CorNDX * N * 0.5, SCBounds.Width + CorNDX, SCBounds.Height);
									}
								}
								break;
							case GrabType.BottomRight:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + ((-CorNDX - CorNDY) / 2) * MScale / ((SelectedFrames[I].ZoomX + SelectedFrames[I].ZoomY) / 2);
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + UX * M * 0.5 + UY * O * 0.5, SCBounds.CenterY + UX * N * 0.5 + UY * P * 0.5, SCBounds.Width + UX, SCBounds.Height + UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5 + CorNDY * O * 0.5, SCBounds.CenterY + CorNDX * N * 0.5 + CorNDY * P * 0.5, SCBounds.Width + CorNDX, SCBounds.Height + CorNDY);
									}
								}
								break;
							// Angle + 90 is the frame's downward direction; the top edge stays
							// fixed while the bottom follows CorNDY.
							case GrabType.Bottom:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + (- CorNDY) * MScale / SelectedFrames[I].ZoomY;
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 90) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDY * M * 0.5, SCBounds.CenterY + CorNDY * N * 0.5, SCBounds.Width + UX, SCBounds.Height + CorNDY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 90) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDY * M * 0.5, SCBounds.CenterY + CorNDY * N * 0.5, SCBounds.Width, SCBounds.Height + CorNDY);
									}
								}
								break;
							case GrabType.BottomLeft:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + ((CorNDX - CorNDY) / 2) * MScale / ((SelectedFrames[I].ZoomX + SelectedFrames[I].ZoomY) / 2);
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UX = SCBounds.Width / TempZoom - SCBounds.Width;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - UX * M * 0.5 + UY * O * 0.5, SCBounds.CenterY - UX * N * 0.5 + UY * P * 0.5, SCBounds.Width + UX, SCBounds.Height + UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										L = L + Math.PI / 2;
										double O = Math.Cos(L);
										double P = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX + CorNDX * M * 0.5 + CorNDY * O * 0.5, SCBounds.CenterY + CorNDX * N * 0.5 + CorNDY * P * 0.5, SCBounds.Width - CorNDX, SCBounds.Height + CorNDY);
									}
								}
								break;
							// Angle + 180 points along local -x, so dragging the left edge outward
							// (CorNDX -10) adds 10 to the width and moves the centre 5 units
							// outward.
							case GrabType.Left:
								LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames,"CenterBounds");
								if (KeyboardInfo.IsAddPressed) {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										TempZoom = 1 + (- CorNDX) * MScale / SelectedFrames[I].ZoomX;
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										UY = SCBounds.Height / TempZoom - SCBounds.Height;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 180) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - CorNDX * M * 0.5, SCBounds.CenterY - CorNDX * N * 0.5, SCBounds.Width - CorNDX, SCBounds.Height - UY);
									}
								}
								else {
									for (int I = 0; I < SelectedFrames.Length; I++) {
										CenterBound SCBounds = SelectedFrames[I].CenterBounds;
										double L = (Math.PI) * ((double)(SelectedFrames[I].ActualAngle + 180) / 180);
										double M = Math.Cos(L);
										double N = Math.Sin(L);
										SelectedFrames[I].CenterBounds = new CenterBound(SCBounds.CenterX - CorNDX * M * 0.5, SCBounds.CenterY - CorNDX * N * 0.5, SCBounds.Width - CorNDX, SCBounds.Height);
									}
								}
								break;
							// Line sprites are edited by their end points: the start is the centre
							// minus half the width along Angle, the end the centre plus it. The
							// start takes the movie-unit delta. The centre then becomes the
							// midpoint, the width the new length, and the angle is recomputed from
							// the two points, so the end point stays fixed.
							case GrabType.StartLine:
								LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames, "CenterBounds", "");
								double UORX = 0;
								double UORY = 0;
								double UEndX = 0;
								double UEndY = 0;
								double TDif = 0;
								for (int I = 0; I < SelectedFrames.Length; I++) {
									double L = (double)(SelectedFrames[I].Angle) * (Math.PI / 180);
									CenterBound SCBounds = SelectedFrames[I].CenterBounds;
									UORX = SCBounds.CenterX - SCBounds.Width * 0.5 * Math.Cos(L) + NDX;
									UORY = SCBounds.CenterY - SCBounds.Width * 0.5 * Math.Sin(L) + NDY;
									UEndX = SCBounds.CenterX + SCBounds.Width * 0.5 * Math.Cos(L);
									UEndY = SCBounds.CenterY + SCBounds.Width * 0.5 * Math.Sin(L);
									TDif = Math.Sqrt((UORX - UEndX) * (UORX - UEndX) + (UORY - UEndY) * (UORY - UEndY));
									SelectedFrames[I].CenterBounds = new CenterBound((UORX + UEndX) * 0.5, (UORY + UEndY) * 0.5, TDif, SCBounds.Height);
									SelectedFrames[I].Angle = new Degrees(Tools.GetAngle(UORX, UORY, UEndX, UEndY));
								}
								break;
							// Same as StartLine, with the end point moving and the start fixed.
							case GrabType.EndLine:
								LocalChange.Get(Movie).Undo.ChangeTwoProperties(SelectedFrames, "CenterBounds", "");
								double UETX = 0;
								double UETY = 0;
								double UEEX = 0;
								double UEEY = 0;
								double EDif = 0;
								for (int I = 0; I < SelectedFrames.Length; I++) {
									double L = (double)(SelectedFrames[I].Angle) * (Math.PI / 180);
									CenterBound SCBounds = SelectedFrames[I].CenterBounds;
									UETX = SCBounds.CenterX - SCBounds.Width * 0.5 * Math.Cos(L);
									UETY = SCBounds.CenterY - SCBounds.Width * 0.5 * Math.Sin(L);
									UEEX = SCBounds.CenterX + SCBounds.Width * 0.5 * Math.Cos(L) + NDX;
									UEEY = SCBounds.CenterY + SCBounds.Width * 0.5 * Math.Sin(L) + NDY;
									EDif = Math.Sqrt((UETX - UEEX) * (UETX - UEEX) + (UETY - UEEY) * (UETY - UEEY));
									SelectedFrames[I].CenterBounds = new CenterBound((UETX + UEEX) * 0.5, (UETY + UEEY) * 0.5, EDif, SCBounds.Height);
									SelectedFrames[I].Angle = new Degrees(Tools.GetAngle(UETX, UETY, UEEX, UEEY));
								}
								break;
						}
						Controls.HostControl.Rendering = true;
						LastGrab = new Point(MX, MY);
					}
				}
				else {
					// No grab: refresh the hover target and the cursor.
					CheckMove(CurrentOver, e.X, e.Y);
				}

				if (OnMoveEvent != null) {
					S += "F";
					if (Skip) {
						OnMoveEvent(-1, -1);
					}
					else {
						Point TempPoint = new Point(e.X, e.Y);
						// The reported position is snapped like the frames are, so subscribers
						// receive the point that edits would snap to.
						if (Movie.SnapToGrid)
							ToSnap(ref TempPoint);
						TempPoint = PointToScreen(TempPoint);
						OnMoveEvent(TempPoint.X, TempPoint.Y);
					}
				}
			}
			catch (Exception ex) {
				// Exceptions during a move are tracked together with the breadcrumb and build
				// number, and then swallowed.
				Tools.Track("Temp Exception (" + Tools.Version.Build + ") Editor Move " + S + " " + ex.Message);
			}
		}

		/// <summary>
		/// Returns the first guide within 2 movie units of the pointer (4 px at zoom 200), testing
		/// x for vertical guides and y for horizontal ones. Returns null while guides are locked or
		/// the scene has none.
		/// </summary>
		private Guide MouseOverGuide(int X, int Y)
		{
			if (! Movie.LockGuide && Movie.CurrentScene != null && Movie.CurrentScene.GuideCount > 0) {
				double FX = (X - Border / 2) * (100 / (double)(Zoom));
				double FY = (Y - Border / 2) * (100 / (double)(Zoom));
				Guide CurrentGuide = null;
				for (int I = 0; I < Movie.CurrentScene.GuideCount; I++) {
					CurrentGuide = Movie.CurrentScene.GetGuide(I);
					if (CurrentGuide.Vertical) {
						if (FX > CurrentGuide.Value - 2 && FX < CurrentGuide.Value + 2) {
							return CurrentGuide;
						}
					}
					else {
						if (FY > CurrentGuide.Value - 2 && FY < CurrentGuide.Value + 2) {
							return CurrentGuide;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Updates the hover state. A guide under the pointer wins: the resize cursor is set and
		/// CurrentOver is left as it was. Otherwise the holder hit-tests the pointer against the
		/// selected frame and returns the handle or body under it.
		/// </summary>
		private void CheckMove(GrabDetails CurrentGrab, int X, int Y)
		{
			if (! Movie.LockGuide) {
				CurrentGuideOver = MouseOverGuide(X, Y);
				if (CurrentGuideOver != null) {
					if (CurrentGuideOver.Vertical) {
						Cursor = RenderCursor.SizeWE;
					}
					else {
						Cursor = RenderCursor.SizeNS;
					}
					return;
				}
			}
			ITimelineFrame CurrentFrame = LocalChange.Get(Movie).SelectedFrame;
			GrabDetails NewGrab = Movie.OnMouseMove(true, CurrentFrame, X, Y);
			if (NewGrab != CurrentOver) {
				CurrentOver = NewGrab;
				if (NewGrab != null) {
					// Handles belong to the selected frame only, so hovering any other sprite
					// counts as Over. This is why the handle cases below can read
					// CurrentFrame.ActualAngle.
					if (CurrentFrame == null || CurrentFrame.Parent != NewGrab.Sprite) {
						NewGrab.Type = GrabType.Over;
					}
					switch (NewGrab.Type) {
						case GrabType.Over:
							if (CurrentFrame != null && CurrentFrame.Parent == NewGrab.Sprite) {
								Cursor = RenderCursor.SizeAll;
							}
							else {
								Cursor = RenderCursor.Cross;
							}
							break;
						case GrabType.TopLeft: //or GrabType.BottomRight
						case GrabType.BottomRight:
							// Corner and edge cursors rotate with the frame, at 45-degree steps
							// from its angle.
							Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle + 45);
							break;
						case GrabType.Top: //or GrabType.Bottom
						case GrabType.Bottom:
							Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle + 90);
							break;
						case GrabType.TopRight: // or GrabType.BottomLeft
						case GrabType.BottomLeft:
							Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle + 135);
							break;
						case GrabType.Right: //or GrabType.Left
						case GrabType.Left:
							Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle);
							break;
						case GrabType.Rotate:
							Cursor = Tools.GetAngleCursor(CurrentFrame.ActualAngle + 90);
							break;
						case GrabType.StartLine: // or GrabType.EndLine
						case GrabType.EndLine:
							Cursor = RenderCursor.Cross;
							break;
					}
				}
				else {
					Cursor = RenderCursor.Default;
				}
			}
			else {
				Cursor = RenderCursor.Default;
			}
		}

		/// <summary>
		/// Grab modes are set in OnMouseDown and cleared in OnMouseUp; at most one of guide,
		/// selection and frame grab starts per press.
		/// </summary>
		private bool GrabbedGuide = false;
		private bool GrabbedSelection = false;
		/// <summary>
		/// Hover results from CheckMove. OnMouseDown acts on whatever these hold at the moment of
		/// the press.
		/// </summary>
		private GrabDetails CurrentOver;
		private Guide CurrentGuideOver;

		/// <summary>
		/// Chooses the grab mode from the hover state, in priority order: a guide under the
		/// pointer; a remove-modifier click, which deselects the hovered frame; a press on the
		/// already selected frame; a press on another sprite; and finally empty space, which starts
		/// a rubber band.
		/// </summary>
		public override void OnMouseDown(RenderMouseEvent e)
		{
			Focus();

			if (!Movie.LockGuide && CurrentGuideOver != null) {
				LastGrab = new Point(e.X, e.Y);
				GrabbedGuide = true;
				GlobalChange.ChangeValue(CurrentGuideOver, "Value");
			}
			else if (CurrentOver != null && CurrentOver.Sprite != null && KeyboardInfo.IsRemovePressed) {
				Controls.HostControl.Rendering = false;
				LocalChange.Get(Movie).DeselectFrame(CurrentOver.Sprite.CurrentFrame);
				Controls.HostControl.Rendering = true;
			}
			else if (CurrentOver != null && CurrentOver.Sprite != null && CurrentOver.Sprite.CurrentFrame == LocalChange.Get(Movie).SelectedFrame)
			{
				Controls.HostControl.Rendering = false;
				InitialSelect = DateTime.Now;
				int MX = e.X;
				int MY = e.Y;

				if (CurrentOver.Sprite.CurrentFrame != null) {
					// LastOffset records where in the frame the press landed, in movie units:
					// pointer 450 at zoom 100 over a frame with X 30 gives 50 - 30 = 20.
					double FX = (MX - Border / 2) * (100 / (double)(Zoom));
					double FY = (MY - Border / 2) * (100 / (double)(Zoom));
					LastOffset = new Point(Tools.RoundDouble(FX - CurrentOver.Sprite.CurrentFrame.X), Tools.RoundDouble(FY - CurrentOver.Sprite.CurrentFrame.Y));
				}
				else {
					LastOffset = new Point(0, 0);
				}

				// The start point is snapped the same way OnMouseMove snaps later points, so the
				// first delta does not contain the snap distance.
				if (Movie.SnapToGrid && CurrentOver.Type != GrabType.Rotate) {
					ToSnap(ref MX, ref MY);
				}
					
				LastGrab = new Point(MX, MY);
				Grabbed = true;
				Invalidate();
				Controls.HostControl.Rendering = true;
			}
			else {
				Controls.HostControl.Rendering = false;
				InitialSelect = DateTime.Now;
				if (CurrentOver != null && CurrentOver.Sprite != null && CurrentOver.Type != GrabType.None) {
					if (LocalChange.Get(Movie).SelectedFrame != CurrentOver.Sprite.CurrentFrame) {
						// With the add modifier, or when the frame is already among the selected
						// frames, it is added through SelectFrame; otherwise it replaces the
						// selection.
						if (KeyboardInfo.IsAddPressed || LocalChange.Get(Movie).HasSelectedFrame(CurrentOver.Sprite.CurrentFrame)) {
							LocalChange.Get(Movie).SelectFrame(CurrentOver.Sprite.CurrentFrame);
						}
						else {
							LocalChange.Get(Movie).SelectedFrame = CurrentOver.Sprite.CurrentFrame;
						}
					}
					// Dragging starts only if the pressed frame has become the primary selection.
					if (CurrentOver.Sprite.CurrentFrame == LocalChange.Get(Movie).SelectedFrame) {
						int MX = e.X;
						int MY = e.Y;

						if (CurrentOver.Sprite.CurrentFrame != null) {
							double FX = (MX - Border / 2) * (100 / (double)(Zoom));
							double FY = (MY - Border / 2) * (100 / (double)(Zoom));
							LastOffset = new Point(Tools.RoundDouble(FX - CurrentOver.Sprite.CurrentFrame.X), Tools.RoundDouble(FY - CurrentOver.Sprite.CurrentFrame.Y));
						}
						else {
							LastOffset = new Point(0, 0);
						}

						if (Movie.SnapToGrid && CurrentOver.Type != GrabType.Rotate) {
							ToSnap(ref MX, ref MY);
						}

						LastGrab = new Point(MX, MY);
						Grabbed = true;
					}
				}
				else {
					bool MAdd = KeyboardInfo.IsAddPressed;
					// The add modifier takes precedence over remove. A plain press on empty space
					// clears the selection and repaints; with either modifier, the rubber band
					// later adds to or removes from the selection.
					bool MRemove = !MAdd && KeyboardInfo.IsRemovePressed;
					bool MDraw = false;
					if (!MAdd && !MRemove && LocalChange.Get(Movie).SelectedFrame != null) {
						MDraw = true;
						LocalChange.Get(Movie).SelectedFrame = null;
					}
					EndGrab = new Point(e.X, e.Y);
					StartGrab = new Point(EndGrab.X, EndGrab.Y);
					GrabbedSelection = true;
					if (MDraw) {
						Invalidate();
					}
				}
				Controls.HostControl.Rendering = true;
			}
			base.OnMouseDown(e);
		}

		private bool Grabbed;

		/// <summary>
		/// Finishes the grab mode set in OnMouseDown, then opens a context menu when the right
		/// button is released.
		/// </summary>
		public override void OnMouseUp(RenderMouseEvent e)
		{
			if (GrabbedGuide) {
				GrabbedGuide = false;
				if (Parent != null) {
					// TestSize is the parent's visible area in this control's coordinates, and a
					// guide released outside it is removed. With Left -300 and a 600-wide parent,
					// the visible x range is 300 to 900, so a vertical guide at value 600 (pixel
					// 1000 at zoom 100) is deleted.
					Rectangle TestSize = new Rectangle(- Left, -Top, Parent.Bounds.Width, Parent.Bounds.Height);
					double GDraw = Border / 2 + CurrentGuideOver.Value * (Zoom / 100d);
					if (CurrentGuideOver.Vertical) {
						if (GDraw < TestSize.Left || GDraw > TestSize.Right) {
							Movie.CurrentScene.RemoveGuide(CurrentGuideOver);
							CurrentGuideOver = null;
						}
					}
					else if (GDraw < TestSize.Top || GDraw > TestSize.Bottom) {
						Movie.CurrentScene.RemoveGuide(CurrentGuideOver);
						CurrentGuideOver = null;
					}
				}
			}
			else if (GrabbedSelection) {
				GrabbedSelection = false;
				EndGrab = new Point(e.X, e.Y);
				GetSelection();
				Invalidate();
			}
			if (Grabbed) {
				Grabbed = false;
				Invalidate();
			}
			if (e.Button == ZalneMex.Render.MouseButtons.Right) {
				if (LocalChange.Get(Movie).SelectedFrame != null && !LocalChange.Get(Movie).SelectedFrame.IsScript) {
					ILibraryItem Item = Movie.Library[LocalChange.Get(Movie).SelectedFrame.Parent.ItemName];
					if (Item != null) {
						Sprite CS = LocalChange.Get(Movie).SelectedFrame.Parent;
						Sprite S = CS;
						Layer L = S.Parent;
						// Index of the selected sprite in its layer, or -1 if it is not found.
						int I = -1;
						for (int i = 0; i < L.Count; i++) {
							if (S == L[i]) {
								I = i;
								break;
							}
						}
						// Stacking items depend on that index: BringToFront is hidden at index 0
						// and SendToBack at the last index, and the one-step items show only when
						// one step differs from the jump. With four sprites and index 1,
						// MoveForward is hidden (1 > 1 fails), while BringToFront, MoveBackward (1
						// < 2) and SendToBack show.
						MyMenu[2].Visible = I != 0;
						MyMenu[3].Visible = I > 1;
						MyMenu[4].Visible = I < L.Count - 2;
						MyMenu[5].Visible = I != L.Count - 1;

						MyMenu[9].Checked = LocalChange.Get(Movie).SelectedFrame.Visible;
						MyMenu[10].Checked = LocalChange.Get(Movie).SelectedFrame.Transition;

						Controls.HostControl.ShowPopup(MyMenu, this, new Point(e.X, e.Y));
					}
				} else {
					Controls.HostControl.ShowPopup(MyMovieMenu, this, new Point(e.X, e.Y));
				}
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Applies the rubber band. It needs non-zero width and height and orders the corners. It
		/// then asks each visible, unlocked sprite in an unlocked layer for a frame inside the
		/// rectangle, given in control pixels. Found frames are added, or removed with the remove
		/// modifier. The result says whether anything matched; OnMouseUp ignores it.
		/// </summary>
		private bool GetSelection()
		{
			bool MReturn = false;
			if (StartGrab.X != EndGrab.X && StartGrab.Y != EndGrab.Y) {
				bool MAdd = KeyboardInfo.IsAddPressed;
				bool MRemove = !MAdd && KeyboardInfo.IsRemovePressed;
				int Temp;
				if (StartGrab.X > EndGrab.X) {
					Temp = StartGrab.X;
					StartGrab.X = EndGrab.X;
					EndGrab.X = Temp;
				}
				if (StartGrab.Y > EndGrab.Y) {
					Temp = StartGrab.Y;
					StartGrab.Y = EndGrab.Y;
					EndGrab.Y = Temp;
				}

				Rectangle MGrab = new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y);
				for (int i = 0; i < Movie.CurrentScene.LayerCount; i++) {
					Layer L = Movie.CurrentScene[i];
					if (!L.Lock) {
						for (int j = 0; j < L.Count; j++) {
							Sprite S = L[j];
							if (!S.Lock && !S.Hidden) {
								Frame F = S.IsFrameInSelection(MGrab);
								if (F != null) {
									if (MRemove) {
										LocalChange.Get(Movie).DeselectFrame(F);
									}
									else {
										LocalChange.Get(Movie).SelectFrame(F);
									}
									MReturn = true;
								}
							}
						}
					}
				}
			}
			return MReturn;
		}
		
		/// <summary>
		/// Re-runs the hover test at the last pointer position and selects the sprite under it.
		/// OnEdit is raised only if that frame was already selected before the double-click and its
		/// item exists in the library. A double-click on empty space clears the selection and
		/// raises OnEdit with nothing selected.
		/// </summary>
		public override void OnDoubleClick()
		{
			CheckMove(null, LastMove.X, LastMove.Y);
			ITimelineFrame TempFrame = LocalChange.Get(Movie).SelectedFrame;
			if (CurrentOver != null && CurrentOver.Type != GrabType.None && CurrentOver.Sprite != null)
			{
				if (LocalChange.Get(Movie).SelectedFrame != CurrentOver.Sprite.CurrentFrame) {
					LocalChange.Get(Movie).SelectedFrame = CurrentOver.Sprite.CurrentFrame;
				}
				ITimelineFrame TempFrame2 = LocalChange.Get(Movie).SelectedFrame;

				if ((TempFrame == TempFrame2) && TempFrame2 != null && TempFrame2.Parent != null) {
					ILibraryItem Item = Movie.Library[TempFrame2.Parent.ItemName];
					if (Item != null && OnEditEvent != null) {
						OnEditEvent();
					}
				}
			}
			else
			{
				LocalChange.Get(Movie).SelectedFrame = null;
				if (OnEditEvent != null) {
					OnEditEvent();
				}
			}
		}

		private void OnMenuPress(object Sender, string NewId)
		{
			// Stacking ids are passed to OnMoveSprite unchanged, so subscribers switch on the same
			// strings used in the constructor.
			switch (NewId) {
				case "MoveForward":
				case "MoveBackward":
				case "BringToFront":
				case "SendToBack":
					if (OnMoveSpriteEvent != null) {
						OnMoveSpriteEvent(NewId);
					}
					break;
				case "Visible":
					if (LocalChange.Get(Movie).SelectedFrame != null) {
						ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
						// Every selected frame gets the inverse of the primary frame's value, not
						// the inverse of its own: if the primary is visible and another frame is
						// hidden, both end up hidden.
						bool Result = LocalChange.Get(Movie).SelectedFrame.Visible;
						LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Visible");
						for (int i = 0; i < SelectedFrames.Length; i++) {
							SelectedFrames[i].Visible = !Result;
						}
						Refresh();
					}
					break;
				case "Transition":
					if (LocalChange.Get(Movie).SelectedFrame != null) {
						ITimelineFrame[] SelectedFrames = LocalChange.Get(Movie).GetSelectedFrames(true);
						bool Result = LocalChange.Get(Movie).SelectedFrame.Transition;
						LocalChange.Get(Movie).Undo.ChangeProperty(SelectedFrames, "Transition");
						for (int i = 0; i < SelectedFrames.Length; i++) {
							SelectedFrames[i].Transition = !Result;
						}
						Refresh();
					}
					break;
				case "Transform":
					if (OnTransformEvent != null) {
						OnTransformEvent();
					}
					break;
				case "Duplicate":
					if (OnDuplicateEvent != null) {
						OnDuplicateEvent();
					}
					break;
				case "Delete":
					if (OnDeleteEvent != null) {
						OnDeleteEvent();
					}
					break;
				case "Edit":
					if (OnEditEvent != null) {
						OnEditEvent();
					}
					break;
				case "EditMovie":
					if (OnEditMovieEvent != null) {
						OnEditMovieEvent();
					}
					break;
				case "FlipHorizontal":
					FlipH();
					break;
				case "FlipVertical":
					FlipV();
					break;
				case "Reset":
					Reset();
					break;
			}
		}

		/// <summary>
		/// Rect is the movie area inside the border. The workspace colour fills the whole control
		/// only when the clip reaches outside that area; otherwise only the movie is drawn.
		/// </summary>
		public override void OnRender(RenderEvent e)
		{
			Rectangle Rect = new Rectangle(Border / 2, Border / 2, Size.Width - Border, Size.Height - Border);

			if (!Rect.Contains(e.Clip)) {
				e.Graphics.FillFlatRectangle(ArtColors.AppWorkspaceBrush, new Rectangle(0, 0, Width, Height));
			}

			Movie.Render(e.Graphics, Rect, LocalChange.Get(Movie).Time, null, Grabbed, false, true, null);

			if (ShowDrop) {
				// The preview is MyDropSize at the current zoom, centred on MyDropPoint: 150 x 100
				// at zoom 200 is 300 x 200 px.
				float MScale = Zoom / 100f;
				e.Graphics.DrawRectangle(Art.DropPen, new Rectangle(MyDropPoint.X - (int) (MScale * MyDropSize.Width * 0.5f), MyDropPoint.Y - (int) (MScale * MyDropSize.Height * 0.5f), (int) (MScale * MyDropSize.Width), (int) (MScale * MyDropSize.Height)));
			}
			else if (ShowDropGuide) {
				if (MyDropGuideVertical) {
					e.Graphics.DrawLine(IconColors.DarkGreenPen, MyDropPoint.X, 0, MyDropPoint.X, this.Height);
				}
				else {
					e.Graphics.DrawLine(IconColors.DarkGreenPen, 0, MyDropPoint.Y, this.Width, MyDropPoint.Y);
				}
			}

			// Each side of the rubber band is drawn with the back pen first and then the front pen
			// over it.
			if (GrabbedSelection) {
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

		/// <summary>
		/// Handles shortcuts only while a frame is selected, and returns true when it consumed the
		/// id. Delete raises OnDelete but still returns false, as unknown ids do.
		/// </summary>
		public bool RunShortcut(string NewId)
		{
			if (LocalChange.Get(Movie).SelectedFrame != null)
			{
				switch (NewId) {
					case "Duplicate":
						if (OnDuplicateEvent != null) {
							OnDuplicateEvent();
						}
						return true;
					case "MoveLeft":
						// With grid snapping, a plain arrow step is one grid size and the fast
						// variants step a single unit; without it, the steps are 1 and 5.
						if (Movie.SnapToGrid)
							MoveLeft(Movie.GridSize);
						else
							MoveLeft(1);
						return true;
					case "MoveRight":
						if (Movie.SnapToGrid)
							MoveRight(Movie.GridSize);
						else
							MoveRight(1);
						return true;
					case "MoveUp":
						if (Movie.SnapToGrid)
							MoveUp(Movie.GridSize);
						else
							MoveUp(1);
						return true;
					case "MoveDown":
						if (Movie.SnapToGrid)
							MoveDown(Movie.GridSize);
						else
							MoveDown(1);
						return true;
					case "MoveFastLeft":
						if (Movie.SnapToGrid)
							MoveLeft(1);
						else
							MoveLeft(5);
						return true;
					case "MoveFastRight":
						if (Movie.SnapToGrid)
							MoveRight(1);
						else
							MoveRight(5);
						return true;
					case "MoveFastUp":
						if (Movie.SnapToGrid)
							MoveUp(1);
						else
							MoveUp(5);
						return true;
					case "MoveFastDown":
						if (Movie.SnapToGrid)
							MoveDown(1);
						else
							MoveDown(5);
						return true;
					// Size steps are 0.01 of a zoom factor per press (see MoveSize), and rotation
					// steps add or subtract 1 from Angle.
					case "IncreaseWidth":
						MoveSize(1, 0);
						return true;
					case "DecreaseWidth":
						MoveSize(-1, 0);
						return true;
					case "IncreaseHeight":
						MoveSize(0, 1);
						return true;
					case "DecreaseHeight":
						MoveSize(0, -1);
						return true;
					case "RotateClockwise":
						TurnRight(1);
						return true;
					case "RotateAnticlockwise":
						TurnLeft(1);
						return true;
					case "Delete":
						if (OnDeleteEvent != null) {
							OnDeleteEvent();
						}
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// With no selected frame, the editor defers to a parent that handles keys, or else allows
		/// only menu keys. With a selection, it accepts all key types.
		/// </summary>
		public KeyControlTypes AllowedKeyTypes {
			get {
				if (LocalChange.Get(Movie).SelectedFrame == null) {
					if (Parent != null && Parent is IKeyControl) {
						return ((IKeyControl)(Parent)).AllowedKeyTypes;
					}
					else
						return KeyControlTypes.Menu;
				}
				else {
					return KeyControlTypes.All;
				}
			}
		}
	}
}
