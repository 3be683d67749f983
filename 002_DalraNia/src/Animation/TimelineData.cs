/*
 * Holds one movie timeline's stage settings (size, grid, guides, playback options, colours) and
 * the single scene it edits, and draws that scene into a screen rectangle. Data comes in through
 * the XML constructor or the copy constructor and goes out through ToXml. Match compares two
 * instances field by field, so a copy made by Duplicate can be checked against the live one.
 * Per-view state such as the current time, selected layer and selected frames is kept in
 * LocalChange.Get(this), and changes to some playback properties are announced through
 * GlobalChange.ChangeValue. Render calls GetZoom to map stage units to pixels, then draws the
 * background, grid, layers, selection grabs and guides.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Windows.Forms;

using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using DalraNia.Animation;

namespace DalraNia.Animation
{
	/// <summary>
	/// TimelineData - holds all of the time-based data for a timeline.
	/// the Parent is a Movie
	/// </summary>
	internal class TimelineData : IUndoItemList , ZalneMex.Controls.IEditableObject, ISceneHolder
	{
		#region MyVariables - Holds all the variables for this class
		/// <summary>
		/// Stage size in stage units; GetZoom divides by these values, which is why Render checks
		/// that both are above zero first.
		/// </summary>
		private int MyWidth = 400;
		private int MyHeight = 300;
		/// <summary>
		/// Spacing of grid lines in stage units; the XML constructor keeps a loaded value between 1
		/// and 100, but the setter does not clamp it.
		/// </summary>
		private int MyGridSize = 10;
		/// <summary>
		/// A value of 0 is the default, and ToXml writes the lastframe attribute only when the
		/// value is above 0.
		/// </summary>
		private int MyLastFrame = 0;
		private double MySpeed = 1.0;
		private bool MyTrace = true;
		private bool MyAutoPlay = true;
		private bool MyLoop;
		private bool MyShowGrid;
		private bool MySnapToGrid;
		private bool MyShowGuide = true;
		private bool MySnapToGuide = true;
		private bool MyLockGuide = false;
		private bool MyLockRatio = true;
		private Color MyBackColor = RenderColors.Transparent;
		private Color MyGridColor = IconColors.LightBlue;
		private Color MyGuideColor = IconColors.Green;

		/// <summary>
		/// The only scene this timeline holds: SceneCount is fixed at 1 and the indexer returns
		/// this scene for any index.
		/// </summary>
		private Scene MyCurrentScene = null;
		/// <summary>
		/// The owning movie, which supplies Cookies, Library and the background choice that Render
		/// uses in edit mode.
		/// </summary>
		private Movie MyParent = null;
		/// <summary>
		/// The scene seen on the last Render call that had controls, used to hide the controls of
		/// other scenes once after a scene switch.
		/// </summary>
		private Scene OldScene;
		#endregion
		#region TimelineData(MyMovie) - Create a new Timeline
		/// <summary>
		/// Starts with default settings and an empty scene owned by this timeline.
		/// </summary>
		public TimelineData(Movie MyMovie)
		{
			MyParent = MyMovie;
			MyCurrentScene = new Scene(this);
		}
		#endregion
		#region TimelineData(OldTimeline) - Create a copy of an existing Timeline
		/// <summary>
		/// Copies every setting, reuses the same parent movie, and takes its scene from the old
		/// timeline's CurrentScene.Duplicate() instead of sharing the old scene object.
		/// </summary>
		public TimelineData(TimelineData OldTimeline)
		{
			MyParent = (Movie)OldTimeline.ParentItem;
			MyWidth = OldTimeline.Width;
			MyHeight = OldTimeline.Height;
			MyGridSize = OldTimeline.GridSize;
			MyLastFrame = OldTimeline.LastFrame;
			MyAutoPlay = OldTimeline.AutoPlay;
			MyLoop = OldTimeline.Loop;
			MySpeed = OldTimeline.Speed;
			MyShowGrid = OldTimeline.ShowGrid;
			MyTrace = OldTimeline.Trace;
			MySnapToGrid = OldTimeline.SnapToGrid;
			MyShowGuide = OldTimeline.ShowGuide;
			MySnapToGuide = OldTimeline.SnapToGuide;
			MyLockGuide = OldTimeline.LockGuide;
			MyLockRatio = OldTimeline.LockRatio;
			MyBackColor = OldTimeline.BackColor;
			MyGridColor = OldTimeline.GridColor;
			MyGuideColor = OldTimeline.GuideColor;
			MyCurrentScene = OldTimeline.CurrentScene.Duplicate();
		}
		#endregion
		#region LastFrame - last frame to render
		public int LastFrame
		{
			get
			{
				return MyLastFrame;
			}
			set
			{
				MyLastFrame = value;
			}
		}
		#endregion
		#region Duplicate - creates an identical copy of this item
		public TimelineData Duplicate()
		{
			return new TimelineData(this);
		}
		#endregion
		#region Match - checks to see that there are no changes between the two items
		/// <summary>
		/// Returns false at the first setting that differs and true only when every setting copied
		/// by the copy constructor, plus the scene (through Scene.Match), is equal.
		/// </summary>
		public bool Match(TimelineData OldTimeline)
		{
			if (MyWidth != OldTimeline.Width)
				return false;
			if (MyHeight != OldTimeline.Height)
				return false;
			if (MyGridSize != OldTimeline.GridSize)
				return false;
			if (MyLastFrame != OldTimeline.LastFrame)
				return false;
			if (MyLoop != OldTimeline.Loop)
				return false;
			if (MySpeed != OldTimeline.Speed)
				return false;
			if (MyAutoPlay != OldTimeline.AutoPlay)
				return false;
			if (MyShowGrid != OldTimeline.ShowGrid)
				return false;
			if (MyTrace != OldTimeline.Trace)
				return false;
			if (MySnapToGrid != OldTimeline.SnapToGrid)
				return false;
			if (MyShowGuide != OldTimeline.ShowGuide)
				return false;
			if (MySnapToGuide != OldTimeline.SnapToGuide)
				return false;
			if (MyLockGuide != OldTimeline.LockGuide)
				return false;
			if (MyLockRatio != OldTimeline.LockRatio)
				return false;
			if (MyBackColor != OldTimeline.BackColor)
				return false;
			if (MyGridColor != OldTimeline.GridColor)
				return false;
			if (MyGuideColor != OldTimeline.GuideColor)
				return false;
			if ((MyCurrentScene == null) && (OldTimeline.CurrentScene != null))
				return false;
			if (!MyCurrentScene.Match(OldTimeline.CurrentScene))
				return false;

			return true;
		}
		#endregion
		#region TimelineData( XmlNode Root) - Create a new Timeline based on an XML stream
		/// <summary>
		/// Each attribute is optional, so an attribute that is absent keeps the field initializer's
		/// default. Colours fall back to a given colour when Tools.ToColor cannot use the text.
		/// Boolean attributes go through Convert.ToBoolean, which accepts the "True"/"False" text
		/// that ToXml writes.
		/// </summary>
		public TimelineData(Movie NewParent, XmlNode Root)
		{
			MyParent = NewParent;
			if (Root.Attributes["width"] != null)
				MyWidth = Tools.ToInt(Root.Attributes["width"].Value);
			if (Root.Attributes["height"] != null)
				MyHeight = Tools.ToInt(Root.Attributes["height"].Value);
			if (Root.Attributes["loop"] != null)
				MyLoop = Convert.ToBoolean(Root.Attributes["loop"].Value);
			if (Root.Attributes["speed"] != null)
				MySpeed = Tools.ToDouble(Root.Attributes["speed"].Value);
			if (Root.Attributes["autoplay"] != null)
				MyAutoPlay = Convert.ToBoolean(Root.Attributes["autoplay"].Value);
			if (Root.Attributes["backcolor"] != null)
				MyBackColor = Tools.ToColor(Root.Attributes["backcolor"].Value, RenderColors.White);
			if (Root.Attributes["showgrid"] != null)
				MyShowGrid = Convert.ToBoolean(Root.Attributes["showgrid"].Value);
			if (Root.Attributes["trace"] != null)
				MyTrace = Convert.ToBoolean(Root.Attributes["trace"].Value);
			if (Root.Attributes["snaptogrid"] != null)
				MySnapToGrid = Convert.ToBoolean(Root.Attributes["snaptogrid"].Value);
			if (Root.Attributes["gridcolor"] != null)
				MyGridColor = Tools.ToColor(Root.Attributes["gridcolor"].Value, IconColors.LightBlue);
			if (Root.Attributes["showguide"] != null)
				MyShowGuide = Convert.ToBoolean(Root.Attributes["showguide"].Value);
			if (Root.Attributes["snaptoguide"] != null)
				MySnapToGuide = Convert.ToBoolean(Root.Attributes["snaptoguide"].Value);
			if (Root.Attributes["lockguide"] != null)
				MyLockGuide = Convert.ToBoolean(Root.Attributes["lockguide"].Value);
			if (Root.Attributes["guidecolor"] != null)
				MyGuideColor = Tools.ToColor(Root.Attributes["guidecolor"].Value, IconColors.Green);
			if (Root.Attributes["lockratio"] != null)
				MyLockRatio = Convert.ToBoolean(Root.Attributes["lockratio"].Value);
			if (Root.Attributes["lastframe"] != null)
				MyLastFrame = Tools.ToInt(Root.Attributes["lastframe"].Value);
			if (Root.Attributes["gridsize"] != null)
			{
				// Clamps a loaded grid size, so 0 becomes 1 and 250 becomes 100.
				MyGridSize = Tools.ToInt(Root.Attributes["gridsize"].Value);
				if (MyGridSize < 1)
					MyGridSize = 1;
				else if (MyGridSize > 100)
					MyGridSize = 100;
			}
			// Walks the direct children in order. Only the first "scene" element is loaded. If a
			// "guides" element comes before any scene, an empty scene is created to hold the
			// guides, and any later scene element is then skipped.
			XmlNode Temp = Root.FirstChild;
			Scene IS = null;
			while (Temp != null)
			{
				switch (Tools.StringToLower(Temp.Name))
				{
					case "scene":
						if (MyCurrentScene == null)
						{
							IS = new Scene(this, Temp);
							MyCurrentScene = IS;
						}
						break;
					case "guides":
						if (MyCurrentScene == null)
							MyCurrentScene = new Scene(this);
						MyCurrentScene.LoadGuides(Temp);
						break;
				}
				Temp = Temp.NextSibling;
			}
			// Makes sure a scene exists even when the XML had no scene or guides child, and
			// selects its first layer.
			CheckSceneExists();
		}
		public void LoadLibrary(RenderControl NewParent, string NewFilename)
		{

		}
		public void Load(RenderControl NewParent, string NewFilename)
		{
		}
		#endregion
		/// <summary>
		/// Passed straight through from the parent movie.
		/// </summary>
		public CookieManager Cookies
		{
			get
			{
				return MyParent.Cookies;
			}
		}
		public ISceneNames ChangeName
		{
			get
			{
				return ISceneNames.Timeline;
			}
		}
		#region TotalFrames - Returns the total frames for all scenes
		/// <summary>
		/// Counts frames from 0 to the scene's LastTime, both ends included, so a LastTime of 49
		/// gives 50 frames; with no scene the result is 0.
		/// </summary>
		public int TotalFrames
		{
			get
			{
				int Frames = 0;
				if (MyCurrentScene != null)
				{
					Frames += MyCurrentScene.LastTime + 1;
				}

				return Frames;
			}
		}
		#endregion
		#region CheckSceneExists - Checks to see that a scene exists before editing a frame in the scenes - if not create one - Make sure the first layer is always selected
		/// <summary>
		/// Also resets the shared selection: the first layer becomes the selected layer, or null
		/// when the scene has no layers. This runs after every replacement of the scene through the
		/// XML constructor or the SceneList setter.
		/// </summary>
		private void CheckSceneExists()
		{
			if (MyCurrentScene == null)
				MyCurrentScene = new Scene(this);
			if (MyCurrentScene.LayerCount > 0)
				LocalChange.Get(this).SelectedLayer = MyCurrentScene[0];
			else
				LocalChange.Get(this).SelectedLayer = null;
		}
		#endregion

		#region FindScriptId - Finds a sprite in the currentscene.
		/// <summary>
		/// Finds a sprite in the scene if it exists
		/// </summary>
		public Sprite FindScriptId(string NewId)
		{
			// Scans layers in index order and the sprites of each layer in order, and returns the
			// first sprite whose ScriptId equals NewId, or null when none matches.
			if (CurrentScene != null)
			{
				for (int i = 0; i < CurrentScene.LayerCount; i++)
					for (int k = 0; k < CurrentScene[i].Count; k++)
						if (CurrentScene[i][k].ScriptId == NewId)
							return CurrentScene[i][k];
			}
			return null;
		}
		#endregion

		public Scene CurrentScene
		{
			get
			{
				return MyCurrentScene;
			}
		}
		public Movie Parent
		{
			get
			{
				return MyParent;
			}
		}
		public object ParentItem
		{
			get
			{
				return MyParent;
			}
			set
			{
			}
		}
		/// <summary>
		/// Puts the settings back to fixed values, swaps in a new empty scene and clears the
		/// selected frame; LastFrame keeps its value.
		/// </summary>
		public void Clear()
		{
			MyWidth = 400;
			MyHeight = 300;
			MyBackColor = RenderColors.Transparent;
			MyLoop = true;
			MySpeed = 1.0;
			MyAutoPlay = true;
			MyShowGrid = false;
			MyTrace = true;
			MySnapToGrid = false;
			MyGridColor = IconColors.LightBlue;
			MyShowGuide = true;
			MySnapToGuide = true;
			MyLockGuide = false;
			MyGuideColor = IconColors.Green;
			MyLockRatio = true;
			MyGridSize = 10;
			MyCurrentScene = new Scene(this);
			LocalChange.Get(this).SelectedFrame = null;
		}
		public void Reset()
		{
			MoveToTime(0);
		}
		#region MoveToTime - moves the current time of the current scene to a new time
		/// <summary>
		/// Compares before assigning, so the shared time setter runs only when the time actually
		/// changes.
		/// </summary>
		public void MoveToTime(int NewTime)
		{
			if (LocalChange.Get(this).Time != NewTime)
				LocalChange.Get(this).Time = NewTime;
		}
		public void MoveToScene(Scene NewScene)
		{
			if (MyCurrentScene != NewScene)
				MyCurrentScene = NewScene;
		}
		/// <summary>
		/// Switches the scene first, so the new time is applied while that scene is current.
		/// </summary>
		public void MoveToTime(int NewTime, Scene NewScene)
		{
			if (MyCurrentScene != NewScene)
				MyCurrentScene = NewScene;
			if (LocalChange.Get(this).Time != NewTime)
				LocalChange.Get(this).Time = NewTime;
		}
		#endregion
		#region OnMouseMove
		/// <summary>
		/// Called when the mouse is moved on the timeline screen
		/// </summary>
		public GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, int X, int Y)
		{
			if (CurrentFrame != null)
			{
				GrabDetails GD = CurrentFrame.Parent.OnMouseMove(this, Edit, X, Y);
				if ((GD != null) && (GD.Type != GrabType.None))
					return GD;
			}
			if (MyCurrentScene == null)
				return null;
			// Now check the other layers & tracks for a match
			return MyCurrentScene.OnMouseMove(this, Edit, CurrentFrame, X, Y);
		}
		#endregion

		#region Filename - return the fully qualified name of the file
		/// <summary>
		/// The timeline reports fixed screen traits here and in the following properties: no file
		/// name, no clipping, a transparent background, no background image, actual-size image
		/// scaling and stretch movie scaling.
		/// </summary>
		public string Filename
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		#endregion
		#region Clip - return true if clipping is on for this screen & false if it is off
		public bool Clip
		{
			get
			{
				return false;
			}
		}
		#endregion
		#region TransparentBackground - return true if there is a transparent component & false if it is opaque
		public bool TransparentBackground
		{
			get
			{
				return true;
			}
		}
		#endregion
		public string BackgroundImage
		{
			get
			{
				return null;
			}
		}
		public BackImageScale BackgroundImageScale
		{
			get
			{
				return BackImageScale.Actual;
			}
		}
		#region Scale - return what scaling method should be used on the images
		public MovieScale Scale
		{
			get
			{
				return MovieScale.Stretch;
			}
		}
		#endregion

		/// <summary>
		/// The setters below store their value without a change notice, unlike Trace, Width,
		/// Height, AutoPlay, Loop and Speed.
		/// </summary>
		public int GridSize
		{
			get
			{
				return MyGridSize;
			}
			set
			{
				MyGridSize = value;
			}
		}
		public bool ShowGrid
		{
			get
			{
				return MyShowGrid;
			}
			set
			{
				MyShowGrid = value;
			}
		}
		#region SnapToGrid - if true the grid is active, if false the grid is just visual
		public bool SnapToGrid
		{
			get
			{
				return MySnapToGrid;
			}
			set
			{
				MySnapToGrid = value;
			}
		}
		#endregion
		public Color GridColor
		{
			get
			{
				return MyGridColor;
			}
			set
			{
				MyGridColor = value;
			}
		}
		public bool ShowGuide
		{
			get
			{
				return MyShowGuide;
			}
			set
			{
				MyShowGuide = value;
			}
		}
		public bool SnapToGuide
		{
			get
			{
				return MySnapToGuide;
			}
			set
			{
				MySnapToGuide = value;
			}
		}
		public bool LockGuide
		{
			get
			{
				return MyLockGuide;
			}
			set
			{
				MyLockGuide = value;
			}
		}
		public Color GuideColor
		{
			get
			{
				return MyGuideColor;
			}
			set
			{
				MyGuideColor = value;
			}
		}
		public bool LockRatio
		{
			get
			{
				return MyLockRatio;
			}
			set
			{
				MyLockRatio = value;
			}
		}

		#region Trace - if true you can see outside of this border otherwise you cannot see outside of this border
		public bool Trace
		{
			get
			{
				return MyTrace;
			}
			set
			{
				// Sends the "Trace" change notice only when the value really changes; Width,
				// Height, AutoPlay, Loop and Speed follow the same pattern with their own names.
				if (MyTrace != value)
				{
					MyTrace = value;
					GlobalChange.ChangeValue(this, "Trace");
				}
			}
		}
		#endregion
		public Library Library
		{
			get
			{
				return MyParent.Library;
			}
		}

		#region BackColor - the background color for the screen
		/// <summary>
		/// The getter always returns transparent and the setter ignores its value, so ToXml writes
		/// a transparent backcolor whatever was loaded.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return RenderColors.Transparent;
			}
			set
			{
			}
		}
		#endregion
		#region Width - the width of the screen in pixels
		[ZalneMex.Controls.Editable(Help = "~WidthHelp")]
		public int Width
		{
			get
			{
				return MyWidth;
			}
			set
			{
				if (MyWidth != value)
				{
					MyWidth = value;
					GlobalChange.ChangeValue(this, "Width");
				}
			}
		}
		#endregion
		#region Height - the height of the screen in pixels
		[ZalneMex.Controls.Editable(Help = "~HeightHelp")]
		public int Height
		{
			get
			{
				return MyHeight;
			}
			set
			{
				if (MyHeight != value)
				{
					MyHeight = value;
					GlobalChange.ChangeValue(this, "Height");
				}
			}
		}
		#endregion
		#region AutoPlay - if true then the movie should play automatically
		public bool AutoPlay
		{
			get
			{
				return MyAutoPlay;
			}
			set
			{
				if (MyAutoPlay != value)
				{
					MyAutoPlay = value;
					GlobalChange.ChangeValue(this, "AutoPlay");
				}
			}
		}
		#endregion
		#region Loop - if true then the movie should loop around when it is played
		public bool Loop
		{
			get
			{
				return MyLoop;
			}
			set
			{
				if (MyLoop != value)
				{
					MyLoop = value;
					GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}
		#endregion
		#region Speed - specifies the speed when the runtime runs the movie
		public double Speed
		{
			get
			{
				return MySpeed;
			}
			set
			{
				if (MySpeed != value)
				{
					MySpeed = value;
					GlobalChange.ChangeValue(this, "Speed");
				}
			}
		}
		#endregion
		
		public void AddScene(int Index, Scene NewScene)
		{
		}
		public void RemoveScene(Scene NewScene)
		{
		}
		#region SceneList
		/// <summary>
		/// The getter builds a new SceneList around this timeline on each call. The setter keeps
		/// only the list's first scene. An empty list leaves no scene, so CheckSceneExists creates
		/// an empty one. The setter then announces "CurrentScene".
		/// </summary>
		public SceneList SceneList
		{
			get
			{
				return new SceneList(this);
			}
			set
			{
				MyCurrentScene = null;
				if (value.Count > 0)
					MyCurrentScene = value[0];
				CheckSceneExists();
				GlobalChange.ChangeValue(this, "CurrentScene");
			}
		}
		#endregion
		public int SceneCount
		{
			get
			{
				return 1; 
			}
		}
		public Scene this[int Index]
		{
			get
			{
				return MyCurrentScene;
			}
		}
		#region ToXml - converts the data into an Xml string
		/// <summary>
		/// Attribute names match the ones the XML constructor reads. Trace, lastframe and speed are
		/// written only when they differ from the defaults (true, 0 and 1.0), so a file without
		/// them loads those same defaults. Booleans come out as "True"/"False".
		/// </summary>
		public string ToXml()
		{
			StringBuilder SB = new StringBuilder();

			SB.Append("<Data width=\"" + Width + "\"" +
							" height=\"" + Height + "\"" +
							" autoplay=\"" + AutoPlay + "\"" +
							" loop=\"" + Loop + "\"" +
							" backcolor=\"" + Tools.FromColor(BackColor) + "\"" +
							" showgrid=\"" + ShowGrid + "\"" +
							" snaptogrid=\"" + SnapToGrid + "\"" +
							" gridsize=\"" + GridSize + "\"" +
							" gridcolor=\"" + Tools.FromColor(GridColor) + "\"" +
							" showguide=\"" + ShowGuide + "\"" +
							" snaptoguide=\"" + SnapToGuide + "\"" +
							" lockguide=\"" + LockGuide + "\"" +
							" guidecolor=\"" + Tools.FromColor(GuideColor) + "\"" +
							" lockratio=\"" + LockRatio + "\"");
			if (!Trace)
				SB.Append(" trace=\"" + Trace + "\"");
			if (LastFrame > 0)
				SB.Append(" lastframe=\"" + LastFrame + "\"");
			if (Speed != 1.0)
				SB.Append(" speed=\"" + Speed + "\"");

			SB.Append(" >\r\n");

			if (MyCurrentScene != null)
				SB.Append(MyCurrentScene.ToXml());
			SB.Append("</Data>\r\n");
			return SB.ToString();
		}
		#endregion
		#region GetZoom - gets the current zoom for this window and box size
		/// <summary>
		/// GetZoom - gets the current zoom for this window and box size
		/// </summary>
		public void GetZoom(Rectangle Bounds, bool Edit, ref int BLeft, ref int BTop, ref double ZoomX, ref double ZoomY)
		{
			ZoomX = 1.0;
			ZoomY = 1.0;
			BLeft = Bounds.Left;
			BTop = Bounds.Top;
			if (Edit)
			{
				ZoomX = ((double)Bounds.Width) / ((double)Width);
				ZoomY = ((double)Bounds.Height) / ((double)Height);
				if (ZoomX < ZoomY)
					ZoomY = ZoomX;
				else
					ZoomX = ZoomY;
				BLeft = Bounds.Left + (int)((Bounds.Width - (ZoomX * Width)) / 2.0);
				BTop = Bounds.Top + (int)((Bounds.Height - (ZoomY * Height)) / 2.0);
			}
			else
			{
				ZoomX = ((double)Bounds.Width) / ((double)Width);
				ZoomY = ((double)Bounds.Height) / ((double)Height);
			}
		}
		#endregion
		#region Render - render this timeline to the screen for a certain bounds area
		public void Render(RenderGraphics Canvas, Rectangle Bounds, double Time,
			Dictionary<Sprite, IControl> ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, ParentPosition ParentPos)
		{
			// Skipping a zero-sized stage avoids dividing by zero in GetZoom.
			if ((Width > 0) && (Height > 0))
			{
				double ZoomX = 1.0, ZoomY = 1.0;
				int BLeft = Bounds.Left, BTop = Bounds.Top;

				if (ParentPos != null)
				{
					ZoomX = ParentPos.ZoomX;
					ZoomY = ParentPos.ZoomY;
				}
				// GetZoom sets both zoom values and the origin on every path, so the stage
				// rectangle below is always based on its result.
				GetZoom(Bounds, Edit, ref BLeft, ref BTop, ref ZoomX, ref ZoomY);
				Rectangle NewBounds = new Rectangle(BLeft, BTop,
					(int)(Width * ZoomX), (int)(Height * ZoomY));

				if (Edit)
				{
					// The edit-mode background follows the parent movie. A transparent movie gets
					// a white and dark grey diagonal hatch so transparency is visible; otherwise
					// the movie's own BackColor is used.
					if (MyParent.TransparentBackground)
					{
						RenderBrush RB = new RenderBrush(HatchStyle.LightDownwardDiagonal,
							RenderColors.White, RenderColors.DarkGray);
						Canvas.FillRectangle(RB, NewBounds);
						RB.Dispose();
					}
					else
					{
						RenderBrush RB = new RenderBrush(MyParent.BackColor);
						Canvas.FillRectangle(RB, NewBounds);
						RB.Dispose();
					}
				}
				if (Edit)
				{
					if (ShowGrid)
					{
						// Lines are at least 10 stage units apart, so a grid size of 5 is drawn
						// every 10 units. Every tenth line uses a colour darkened by 80. With a
						// size of 10 on a 400-wide stage, the lines at x = 0, 100, 200, 300 and
						// 400 are the dark ones.
						int Size = Math.Max(10, GridSize);

						RenderPen RP = new RenderPen(GridColor);
						RenderPen RP2 = new RenderPen(Art.Adjust(GridColor,-80));
						for (int x = 0; x <= Width; x += Size)
						{
							if (((x / Size) % 10) == 0)
								Canvas.DrawLine(RP2, BLeft + (int)(x * ZoomX), BTop, 
									BLeft + (int)(x * ZoomX), BTop + (int)(Height * ZoomY));
							else
								Canvas.DrawLine(RP, BLeft + (int)(x * ZoomX), BTop,
									BLeft + (int)(x * ZoomX), BTop + (int)(Height * ZoomY));
						}
						for (int y = 0; y <= Height; y += Size)
						{
							if (((y / Size) % 10) == 0)
								Canvas.DrawLine(RP2, BLeft, BTop + (int)(y * ZoomY),
									BLeft + (int)(Width * ZoomX), BTop + (int)(y * ZoomY));
							else
								Canvas.DrawLine(RP, BLeft, BTop + (int)(y * ZoomY),
									BLeft + (int)(Width * ZoomX), BTop + (int)(y * ZoomY));
						}
						RP.Dispose();
						RP2.Dispose();
					}
					// Two 2-pixel strips along the bottom and right edges, offset by 2 pixels,
					// give the stage a drop shadow.
					RenderPath Paths = new RenderPath();
					Paths.AddRectangle(new Rectangle(NewBounds.Left + 2, NewBounds.Bottom, NewBounds.Width - 2, 2));
					Paths.AddRectangle(new Rectangle(NewBounds.Right, NewBounds.Top + 2, 2, NewBounds.Height));
					Canvas.FillPath(ArtColors.ShadowBrush, Paths);
				}
				Canvas.SaveState();
				// Layers are drawn from the last index down to 0, so layer 0 ends up on top. A
				// layer sets EditingObjects through the ref argument, and only then are the
				// layers' objects drawn in a second pass in the same order.
				bool EditingObjects = false;
				for (int y = MyCurrentScene.LayerCount - 1; y >= 0; y--)
					MyCurrentScene[y].Render(Canvas, Bounds, Time, this.Library, BLeft, BTop, ZoomX, ZoomY, ref EditingObjects, Edit, ParentPos);
				if (EditingObjects)
					for (int y = MyCurrentScene.LayerCount - 1; y >= 0; y--)
						MyCurrentScene[y].RenderObjects(Canvas, Bounds, Time, this.Library, BLeft, BTop, ZoomX, ZoomY, ControlItems, Edit, ParentPos);
				//disable redundant controls
				if ((ControlItems != null) && (ControlItems.Count > 0) && (OldScene != MyCurrentScene))
				{
					OldScene = MyCurrentScene;
					foreach (KeyValuePair<Sprite, IControl> MyPair in ControlItems)
						if (MyPair.Key.Parent.Parent != MyCurrentScene)
							if (MyPair.Value.Visible)
								MyPair.Value.Visible = false; 
				}
				else
					if ((!EditingObjects) && (ControlItems != null) && (ControlItems.Count > 0))
					foreach (KeyValuePair<Sprite, IControl> MyPair in ControlItems)
						if (MyPair.Key.Parent.Parent == MyCurrentScene)
							if (MyPair.Value.Visible)
								MyPair.Value.Visible = false;
				// The selected frame gets the main grab handles. Every other selected frame that
				// is not a script gets the secondary handles. In both cases the frame must be
				// visible at Time and not hidden.
				if (Edit && (LocalChange.Get(this).SelectedFrame != null))
				{
					ITimelineFrame CurF = LocalChange.Get(this).SelectedFrame;
					if (CurF.IsVisibleAt(Time) && !CurF.Hidden)
						CurF.Parent.RenderGrab(this, Canvas, NewGrabbed);
					ITimelineFrame[] SF = LocalChange.Get(this).GetSelectedFrames(false);
					ITimelineFrame Action = null;
					for (int i = 0; i < SF.Length; i++)
						if (!SF[i].IsScript)
						{
							//paint it
							Action = SF[i];
							if (Action.IsVisibleAt(Time) && !Action.Hidden)
								Action.Parent.RenderOtherGrab(Canvas, NewGrabbed);
						}
				}
				// Restores the canvas state saved before the layers, so the guides below are drawn
				// without whatever state the layers and grabs left behind.
				Canvas.RestoreState();
				if (Edit && ShowGuide)
				{
					// Guide lines run from canvas coordinate 0 up to these limits rather than only
					// across the stage, with their position scaled by the zoom and rounded.
					int tmpRight = Bounds.Right + Bounds.Left;
					int tmpBottom = Bounds.Bottom + Bounds.Top;

					RenderPen RPGuide = new RenderPen(GuideColor);
					for (int i = 0; i < MyCurrentScene.GuideCount; i++)
					{
						Guide G = MyCurrentScene.GetGuide(i);
						if (G.Vertical)
							Canvas.DrawLine(RPGuide,
								BLeft + Tools.RoundDouble(ZoomX * G.Value), 0,
								BLeft + Tools.RoundDouble(ZoomX * G.Value), tmpBottom);
						else
							Canvas.DrawLine(RPGuide, 0, BTop + Tools.RoundDouble(ZoomY * G.Value),
								tmpRight, BTop + Tools.RoundDouble(ZoomY * G.Value));
					}
					RPGuide.Dispose();
				}
			}
		}
		#endregion
		public double GetEditorImageRatio()
		{
			return 1.0;
		}
		public void AddItem(int Index, Object NewItem)
		{
		}
		public void RemoveItem(Object NewItem)
		{
		}
		/// <summary>
		/// Looks the item up by its library name and then follows the same search as the string
		/// overload.
		/// </summary>
		public bool InUse(ILibraryItem I, bool HasFrames)
		{
			string Name = Library.GetName(I);
			if (MyCurrentScene != null)
			{
				for (int i = 0; i < MyCurrentScene.LayerCount; i++)
					for (int k = 0; k < MyCurrentScene[i].Count; k++)
						if (MyCurrentScene[i][k].ItemName == Name)
							if (!HasFrames || (MyCurrentScene[i][k].Count > 0))
								return true;
			}
			return false;
		}
		public bool InUse(string Name, bool HasFrames)
		{
			// With HasFrames false, any sprite using the name counts. With HasFrames true, only a
			// sprite with at least one frame counts. Without a scene the result is false.
			if (MyCurrentScene != null)
			{
				for (int i = 0; i < MyCurrentScene.LayerCount; i++)
					for (int k = 0; k < MyCurrentScene[i].Count; k++)
						if (MyCurrentScene[i][k].ItemName == Name)
							if (!HasFrames || (MyCurrentScene[i][k].Count > 0))
								return true;
			}
			return false;
		}
		#region GetEditorImage
		/// <summary>
		/// GetEditorImage - Returns a single icon that represents this item
		/// </summary>
		public RenderImage GetEditorImage()
		{
			return ImageManager.Get("Timeline");
		}
		#endregion
		#region GetEditorName
		/// <summary>
		/// GetEditorName - Retrieves the name of the item
		/// </summary>
		public LangText GetEditorName()
		{
			// Builds a language key from the type name, such as "~TimelineData", in the same "~"
			// form as the Help keys on Width and Height.
			return new LangText("~" + GetType().Name);
		}
		#endregion
		#region RenderPreview
		/// <summary>
		/// RenderPreview - Renders the data to the screen
		/// </summary>
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
		{
		}
		#endregion
	}
}
