/*
 * Runs an interactive vector-drawing canvas. Mouse handlers turn presses, drags and releases into
 * new shapes, line edits, erasures and transforms on the layers of a DrawingData, and OnRender
 * paints the page, grid, layers and in-progress feedback. MyTool picks the branch taken in
 * OnMouseDown, OnMouseMove and OnMouseUp. Shared fields (OverS, OverL, Over, Grab, GrabPoint,
 * GrabIndex, DrawingLine, Grabbed, Erasing) carry hover and drag state between those calls and
 * into OnRender. Stored coordinates are page units: FromZoom strips the MyBorder/2 margin from
 * control pixels and divides by the zoom, and rendering reverses that. A right-button release over
 * a shape opens a popup menu whose choices are applied in OnMenuPress.
 */
using System;
using System.IO;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Languages;

using DalraNia.VectorDrawing;
using DalraNia.Animation;
using DalraNia.Forms;

namespace DalraNia.Controls
{
	/// <summary>
	/// Canvas control. Its size is the page scaled by Zoom plus MyBorder pixels of margin (see
	/// Refresh), with half the margin on each side of the page.
	/// </summary>
	internal class DrawShapeViewer : RenderControl
	{
		/// <summary>
		/// Raised with the cursor's screen position, grid-snapped in control pixels when SnapToGrid
		/// is on. OnMouseLeave raises it with (-1, -1).
		/// </summary>
		public event VIntInt OnMove;
		/// <summary>
		/// Raised with the screen position of the page's top-left corner and the current zoom (see
		/// DrawShapeViewer_LocationChanged).
		/// </summary>
		public event VIntIntInt OnMoveScroll;
		public event VObject OnRefreshLayers;
		public event VObject OnSelectLayer;

		DrawingData MyData;
		ISceneHolder MyMovie;
		DrawingLayer MyCurrentLayer;
		/// <summary>
		/// Line under the cursor, found by the hover hit-tests in OnMouseMove; Adjust and AddPoint
		/// edit it through GrabIndex.
		/// </summary>
		DrawingLine OverL;
		/// <summary>
		/// Hovered shape, or the shape being built while DrawingLine is true. Several release paths
		/// set it to null so the next move hit-tests again.
		/// </summary>
		IDrawingShape OverS;
		/// <summary>
		/// Part currently being dragged. OnMouseDown copies it from Over, and OnMouseUp resets it
		/// to None.
		/// </summary>
		LineGrabs Grab;
		LineGrabs Over;
		/// <summary>
		/// Distance from the pointer to OverL when the Adjust drag last changed the curve; only a
		/// whole-unit change updates it.
		/// </summary>
		double LastDist;
		/// <summary>
		/// Last anchored page point; drag deltas are measured from it, and it is moved forward
		/// after each applied step.
		/// </summary>
		System.Drawing.Point GrabPoint;
		System.Drawing.Point CurrentPoint;
		bool DrawingLine;
		bool Erasing;
		bool Grabbed;
		/// <summary>
		/// The shape and layer captured in ShowMenu, so OnMenuPress acts on what was right-clicked
		/// even if the hover state has changed since.
		/// </summary>
		IDrawingShape MyMenuShape;
		DrawingLayer MyMenuLayer;

		/// <summary>
		/// Hides reordering items that cannot apply. Indices 0 and 1 (BringToFront, MoveForward)
		/// and 2 and 3 (MoveBackward, SendToBack) follow the AddItem order in the constructor. With
		/// 3 layers and the current layer at index 2, items 2 and 3 show and 0 and 1 hide. If the
		/// layer is not found, Count stays 0.
		/// </summary>
		void ShowMenu(IDrawingShape Shape, System.Drawing.Point P)
		{
			MyMenuShape = Shape;
			// GetLayer creates, adds and selects a new layer when none is current.
			DrawingLayer L = GetLayer;
			MyMenuLayer = L;
			int Count = 0;
			for (int i=0;i< MyData.Count;i++)
				if (MyData[i]==L) { Count = i; break; }

			MyMenu[2].Visible = Count > 0;
			MyMenu[3].Visible = Count > 0;
			MyMenu[0].Visible = Count < MyData.Count - 1; 
			MyMenu[1].Visible = Count < MyData.Count - 1;
			
			Controls.HostControl.ShowPopup(MyMenu, this, P);
		}

		/// <summary>
		/// Applies a popup choice to MyMenuShape or MyMenuLayer. Layer moves record the move for
		/// undo, then remove the layer and reinsert it at the target index. Shape edits record the
		/// changed property, then change it and refresh.
		/// </summary>
		void OnMenuPress(object Sender, string NewId)
		{
			// Stays 0 if MyMenuLayer is no longer in the drawing.
			int OldLayerIndex = 0;
			for (int i=0;i<MyData.Count;i++)
				if (MyData[i]==MyMenuLayer) { OldLayerIndex = i; break; }

			IDrawingShape Newl;
			switch (NewId)
			{
				case "MoveBackward": 
					if (OldLayerIndex>0)
					{
						// Example: with 4 layers and the layer at index 2, it is removed and
						// reinserted at index 1, one step toward the back.
						LocalChange.DrawingUndo.MoveItem(Data, OldLayerIndex, OldLayerIndex-1, MyMenuLayer);
						Data.Remove(OldLayerIndex);
						Data.Add(OldLayerIndex-1, MyMenuLayer);
						Data.Refresh();
						if (OnRefreshLayers!=null) OnRefreshLayers(MyMenuLayer);
					}
					break;
				case "MoveForward":
					if (OldLayerIndex< Data.Count-1)
					{
						LocalChange.DrawingUndo.MoveItem(Data, OldLayerIndex, OldLayerIndex+1, MyMenuLayer);
						Data.Remove(OldLayerIndex);
						Data.Add(OldLayerIndex+1, MyMenuLayer);
						Data.Refresh();
						if (OnRefreshLayers!=null) OnRefreshLayers(MyMenuLayer);
					}
					break;
				case "SendToBack": 
					if (OldLayerIndex> 0)
					{
						LocalChange.DrawingUndo.MoveItem(Data, OldLayerIndex, 0, MyMenuLayer);
						Data.Remove(OldLayerIndex);
						Data.Add(0, MyMenuLayer);
						Data.Refresh();
						if (OnRefreshLayers!=null) OnRefreshLayers(MyMenuLayer);
					}
					break;
				case "BringToFront":
					if (OldLayerIndex< Data.Count-1)
					{
						// The target Count-1 is computed before the removal. After Remove the
						// count drops by one, so Add at Data.Count appends the layer. With 4
						// layers and index 1, it ends at index 3, which matches the recorded
						// target.
						LocalChange.DrawingUndo.MoveItem(Data, OldLayerIndex, Data.Count-1, MyMenuLayer);
						Data.Remove(OldLayerIndex);
						Data.Add(Data.Count, MyMenuLayer);
						Data.Refresh();
						if (OnRefreshLayers!=null) OnRefreshLayers(MyMenuLayer);
					}
					break;
				case "FlipVertical": 
					LocalChange.DrawingUndo.ChangeProperty(MyMenuShape, "FlipV");
					MyMenuShape.FlipV = !MyMenuShape.FlipV; 
					MyData.Refresh(); 
					Invalidate();
					break;
				case "FlipHorizontal": 
					LocalChange.DrawingUndo.ChangeProperty(MyMenuShape, "FlipH");
					MyMenuShape.FlipH = !MyMenuShape.FlipH; 
					MyData.Refresh(); 
					Invalidate();
					break;
				case "Duplicate": 
					// The copy is offset by (10, 10) through its Move property so it does not sit
					// exactly on the original. It is added before AddItem so that Count-1 is the
					// copy's index.
					Newl = MyMenuShape.Duplicate();
					Newl.Move = new System.Drawing.Point(10,10);
					MyMenuLayer.Add(Newl);
					LocalChange.DrawingUndo.AddItem(MyMenuLayer, MyMenuLayer.Count-1, Newl);
					MyData.Refresh();
					Invalidate();
					break;
				case "Optimize":
				{
                    // Optimization runs only when the dialog returns OK, using the quality chosen
                    // there.
                    ImportQualityForm Q = ImportQualityForm.Create(MyMovie);
					if (Q.ShowDialog(FindForm()) == DialogResult.OK)
					{
						Optimize(MyMenuShape, Q.NewQuality);
						MyData.Refresh();
						Invalidate();
					}
					break;
				}
				case "Delete": 
				{
					// The shape's index is needed for the undo entry. If the shape is no longer in
					// the layer, nothing is deleted.
					int OldIndex = -1;
					for (int i=0;i<MyMenuLayer.Count;i++)
						if (MyMenuLayer[i]==MyMenuShape) { OldIndex = i; break; }

					if (OldIndex > -1)
					{
						LocalChange.DrawingUndo.RemoveItem(MyMenuLayer, OldIndex, MyMenuShape);
						MyMenuLayer.Remove(OldIndex);
						MyData.Refresh();
						Invalidate();
					}
					break;
				}
				case "RotateClockwise":
					// Rotation moves in 90-degree steps added to or subtracted from the shape's
					// Rotate value.
					LocalChange.DrawingUndo.ChangeProperty(MyMenuShape, "Rotate");
					MyMenuShape.Rotate += 90;
					MyData.Refresh();
					Invalidate();
					break;
				case "RotateAnticlockwise":
					LocalChange.DrawingUndo.ChangeProperty(MyMenuShape, "Rotate");
					MyMenuShape.Rotate -= 90;
					MyData.Refresh();
					Invalidate();
					break;
			}
		}
		/// <summary>
		/// Swaps in another drawing and clears every hover, drag and drawing flag, so no reference
		/// into the previous drawing survives. Refresh then resizes for the new movie.
		/// </summary>
		public void SetData(DrawingData NewData, ISceneHolder NewMovie, RenderImage NewTrace)
		{
			MyMovie = NewMovie;
			MyData = NewData;
			MyTrace = NewTrace;
			DrawingLine = false;
			Erasing = false;
			MyCurrentLayer = null;
			Grabbed = false;
			OverL = null;
			OverS = null;
			LastDist = 0;
			Grab = LineGrabs.None;
			Over = LineGrabs.None;

			Refresh();
		}

		/// <summary>
		/// SelectPen outlines hovered or active shapes. DrawPen becomes dotted in the constructor
		/// and draws the rubber band and the box or circle preview.
		/// </summary>
		RenderPen SelectPen = new RenderPen(ArtColors.Highlight, 3);
		RenderPen DrawPen = new RenderPen(ArtColors.Highlight, 3);
		/// <summary>
		/// Zoom in percent, kept between 20 and 400 by the Zoom setter.
		/// </summary>
		int MyZoom = 100;
		int MyBorder = 800;
		
		/// <summary>
		/// Index, within the hovered shape, of the line returned by Contains; -1 means no hit.
		/// </summary>
		int GrabIndex = -1;
		bool MyShowTrace = true;
		System.Drawing.Point StartGrab = new System.Drawing.Point();
		System.Drawing.Point EndGrab = new System.Drawing.Point();

		PopupMenu MyMenu = new PopupMenu();
		/// <summary>
		/// Unsnapped page point of the last mouse move, used by OnDoubleClick to find a layer.
		/// </summary>
		System.Drawing.Point LastPoint = new System.Drawing.Point();

		/// <summary>
		/// The menu items must stay in this order, because ShowMenu toggles them by index 0 to 3.
		/// </summary>
		public DrawShapeViewer(DrawingData NewData, ISceneHolder NewMovie, RenderImage NewTrace)
		{
			IsSolid = true;
			MyMenu.AddItem(new RenderMenuItem("~BringToFront","BringToFront",
				ImageManager.Get("Top"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~MoveForward","MoveForward",
				ImageManager.Get("Up"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~MoveBackward","MoveBackward",
				ImageManager.Get("Down"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~SendToBack","SendToBack",
				ImageManager.Get("Bottom"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~Duplicate","Duplicate",
				ImageManager.Get("Copy"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~Optimize","Optimize",
				ImageManager.Get("AddPoint"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~FlipHorizontal","FlipHorizontal",
				ImageManager.Get("FlipH"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~FlipVertical","FlipVertical",
				ImageManager.Get("FlipV"), new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~RotateClockwise","RotateClockwise",
				null, new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~RotateAnticlockwise","RotateAnticlockwise",
				null, new VObjectString(OnMenuPress)));
			MyMenu.AddItem(new RenderMenuItem("~Delete","Delete",
				ImageManager.Get("Delete"), new VObjectString(OnMenuPress)));

			MyMovie = NewMovie;
			MyData = NewData;
			MyTrace = NewTrace;

			DrawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			// Goes through the Zoom setter, so a stored value outside 20..400 is clamped.
			this.Zoom = SoftwareSettings.GetInteger("DrawZoom", 100);
			
			// Refresh reads MyMovie, so it must come after MyMovie is assigned.
			Refresh();

			// Restores the last tool by its enum name, defaulting to Draw when nothing is stored.
			DrawTools NewTool = (DrawTools) Enum.Parse(typeof(DrawTools), SoftwareSettings.GetString("DrawTool", DrawTools.Draw.ToString()));
			SetTool(NewTool);

			this.LocationChanged += new VObject(DrawShapeViewer_LocationChanged);

			GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
		}

		/// <summary>
		/// Repaints only for changes to the current layer, or to this drawing's grid.
		/// </summary>
		void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			if (Value1 == MyCurrentLayer)
				Invalidate();
			else if (Value1==MyData && Value2 == "Grid")
				Invalidate();
		}

		public DrawingLayer CurrentLayer
		{
			get { return MyCurrentLayer; }
			// Setting the property also marks the layer Chosen and clears Chosen on all the
			// others.
			set { MyCurrentLayer = value;  ChooseLayer(MyCurrentLayer); }
		}

		public bool ShowTracing
		{
			get { return MyShowTrace; }
			set
			{
				if (MyShowTrace != value)
				{
					MyShowTrace = value;
					Invalidate();
				}
			}
		}
		
		public override void OnMouseLeave()
		{
			if (OnMove != null) OnMove(-1, -1);
		}

		public void UpdateRulers()
		{
			DrawShapeViewer_LocationChanged(null);
		}

		/// <summary>
		/// The page origin sits at (MyBorder/2, MyBorder/2) in control pixels. It is converted to
		/// screen coordinates for the OnMoveScroll listeners.
		/// </summary>
		void DrawShapeViewer_LocationChanged(object Value)
		{
			if (OnMoveScroll != null)
			{
				System.Drawing.Point P = new System.Drawing.Point(MyBorder/2,MyBorder/2);
				P = this.PointToScreen(P);

				OnMoveScroll(P.X, P.Y, Zoom);
			}
		}
		
		DrawTools MyTool;
		public DrawTools Tool
		{
			get { return MyTool; }
			// Drawing tools get a cross cursor and the rest the default one. The setter does not
			// store the tool in SoftwareSettings.
			set 
			{
				MyTool = value; 
				if (MyTool==DrawTools.DrawLine || MyTool==DrawTools.Draw 
					|| MyTool==DrawTools.DrawBox || MyTool== DrawTools.DrawCircle)
				{
					Cursor=RenderCursor.Cross;
				}
				else
					Cursor=RenderCursor.Default;
			}
		}

		/// <summary>
		/// Same cursor rule as the Tool setter; the constructor uses it to apply the tool restored
		/// from settings.
		/// </summary>
		void SetTool(DrawTools NewTool)
		{
			MyTool = NewTool; 
			if (MyTool==DrawTools.DrawLine || MyTool==DrawTools.Draw 
				|| MyTool==DrawTools.DrawBox || MyTool== DrawTools.DrawCircle)
			{
				Cursor=RenderCursor.Cross;
			}
			else
				Cursor=RenderCursor.Default;
		}
		
		public int Zoom
		{
			get { return MyZoom; }
			set 
			{ 
				// Example: 500 becomes 400 and 10 becomes 20. The new value is stored and saved at
				// once, then Refresh resizes the control.
				if (value <20) value=20;
				else if (value>400) value=400;

				if (MyZoom != value)
				{
					MyZoom = value; 
					SoftwareSettings.SetInteger("DrawZoom", MyZoom);
					SoftwareSettings.Save();

					Refresh();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Replaces the drawing with a fresh one that holds a single layer, only when the current
		/// drawing has lines. The old Data value is recorded for undo before the swap.
		/// </summary>
		public void New()
		{
			if (MyData.CountLines > 0)
			{
				LocalChange.DrawingUndo.ChangeProperty(this, "Data");
				DrawingData Data = new DrawingData();
				DrawingLayer D = new DrawingLayer();
                MyCurrentLayer = D;
				OverS = null;
				OverL = null;
				ChooseLayer(MyCurrentLayer);
				// Appends 1 to the localized "Shape" text to form the layer name.
				D.Name = Lang.Get("Shape")+1;
				D.Refresh();
				Data.Add(D);
				MyData = Data;
				Invalidate();
			}
		}

		/// <summary>
		/// With AddToHistory, a copy is taken before cleaning and recorded as the Data value only
		/// if the line count changed. MyData points at the copy during the call, then at the
		/// cleaned data again.
		/// </summary>
		void Clean(bool AddToHistory)
		{
			DrawingData OldINFO = null;
			int OldCount = 0;
			if (AddToHistory)
			{
				OldINFO = MyData.Duplicate();
				OldCount = OldINFO.CountLines;
			}
			MyData.Clean();
			if (AddToHistory && OldCount != MyData.CountLines)
			{			
				DrawingData NewINFO = MyData;
				MyData = OldINFO;
				LocalChange.DrawingUndo.ChangeProperty(this, "Data");
				MyData = NewINFO;
			}
			// Cleaning can remove lines, so a stored line index would no longer be valid.
			GrabIndex = -1;
		}

		/// <summary>
		/// Runs LightClean on one shape at the chosen quality. A whole-drawing copy taken first is
		/// recorded as Data only if the shape's line count changed, using the same swap as Clean.
		/// </summary>
		void Optimize(IDrawingShape NewShape, int Quality)
		{
			DrawingData OldINFO = null;
			int OldCount = 0;
			OldINFO = MyData.Duplicate();
			OldCount = NewShape.Count;
			
			NewShape.LightClean(Quality);
			MyData.Refresh();

			if (OldCount != NewShape.Count)
			{			
				DrawingData NewINFO = MyData;
				MyData = OldINFO;
				LocalChange.DrawingUndo.ChangeProperty(this, "Data");
				MyData = NewINFO;
			}
			GrabIndex = -1;
		}

		void ChooseLayer(DrawingLayer Cur)
		{
			for (int i=0;i<MyData.Count;i++) 
				MyData[i].Chosen = (MyData[i]==Cur);
		}

		/// <summary>
		/// Returns the current layer, or lazily creates one. The new layer is made Chosen,
		/// appended, named, recorded for undo and announced through OnRefreshLayers.
		/// </summary>
		DrawingLayer GetLayer
		{
			get
			{
				if (MyCurrentLayer == null)
				{
					DrawingLayer D = new DrawingLayer();
					ChooseLayer(D);
					D.Refresh();

					MyData.Add(D);
					MyCurrentLayer = D;
					D.Name = Lang.Get("Shape")+1;
					LocalChange.DrawingUndo.AddItem(MyData, MyData.Count-1, D);

					if (OnRefreshLayers!=null) OnRefreshLayers(D);
					return D;
				}
				else
					return MyCurrentLayer;
			}
		}

		/// <summary>
		/// Records the unscaled copy as Data before scaling the live drawing in place.
		/// </summary>
		public void Scale(double ScaleX, double ScaleY)
		{
			DrawingData OldINFO = MyData.Duplicate();
			DrawingData NewINFO = MyData;
			MyData = OldINFO;
			LocalChange.DrawingUndo.ChangeProperty(this, "Data");
			MyData = NewINFO;

			MyData.Scale(ScaleX, ScaleY);
			Invalidate();
		}
		/// <summary>
		/// Set when a DrawLine right-press ends a polyline, so the matching release does not also
		/// open the shape menu.
		/// </summary>
		bool SkipRightClick;
		public override void OnMouseDown(RenderMouseEvent e)
		{
			Focus();
			SkipRightClick = false;
			// Control pixels become page units, then optionally snap to the grid.
			System.Drawing.Point P = FromZoom(new System.Drawing.Point(e.X, e.Y));
			if (MyData.SnapToGrid) ToSnap(ref P);

			switch (MyTool)
			{
				case DrawTools.DrawCircle:
				case DrawTools.DrawBox:
					// Box and circle drags start with both corners at the press point; OnMouseMove
					// moves EndGrab.
					EndGrab = P;
					StartGrab = P;
					Grabbed = true;
					break;
				case DrawTools.Draw:
					// Right presses are ignored here so the release can open the shape menu.
					if (e.Button == RenderMouseButtons.Right)
							break;
					DrawingLine = true;
					CurrentPoint = P;
					GrabPoint = P;
					
					break;
				// Polyline: the first left press only sets the anchor. Each later press appends a
				// segment from the anchor and moves the anchor on, and the shape is created and
				// added to the layer on the first segment. A right press ends the polyline and
				// closes any shape that was started.
				case DrawTools.DrawLine:
				{
					if (e.Button == RenderMouseButtons.Right)
					{
						SkipRightClick = true;
						DrawingLine = false;
						if (OverS != null)
						{
							OverS.Close();
							OverS = null;

							Clean(false);
							Invalidate();
						}
					}
					else
					{

						if (DrawingLine)
						{
							if (OverS == null) 
							{
								OverS = GetNewShape();
								DrawingLayer L = GetLayer;
								L.Add(OverS);
								LocalChange.DrawingUndo.AddItem(L, L.Count-1, OverS);
							}
							// With the Add key held, the segment is snapped to horizontal,
							// vertical or 45 degrees.
							P = EqualLine(GrabPoint, P);
							OverS.Add(GrabPoint, P);
							GrabPoint = P;
						}
						else
						{
							
							DrawingLine = true;
							GrabPoint = P;
							CurrentPoint = P;
						}

						Invalidate();
					}
					break;
				}
				case DrawTools.MoveShape:
				case DrawTools.RotateShape:
				case DrawTools.ScaleShape:
					if (e.Button == RenderMouseButtons.Right)
						break;
					// A drag starts only when the hover pass in OnMouseMove found a part of a
					// shape.
					if (Over != LineGrabs.None)
					{
						Grab = Over;
						GrabPoint = P;
						Invalidate();
					}
					break;
				case DrawTools.Erase:
					if (e.Button == RenderMouseButtons.Right)
						break;
					Erasing = true;
					// Runs the move handler at once so a single click erases the line under the
					// cursor.
					OnMouseMove(e);
					break;
				case DrawTools.AddPoint:
					// Needs the line and shape found by the AddPoint hover pass. The pre-change
					// copy is recorded as Data before the point is inserted.
					if (OverL != null && OverS != null && GrabIndex>-1)
					{

						DrawingData OldINFO = this.Data.Duplicate();
						DrawingData NewINFO = MyData;
						MyData = OldINFO;
						LocalChange.DrawingUndo.ChangeProperty(this, "Data");
						MyData = NewINFO;
						OverS.AddPointToLine(GrabIndex);
						Invalidate();
					}
					break;
				case DrawTools.Adjust:
					if (OverL != null)
					{
						GrabPoint = P;
						// Baseline distance for the Adjust drag; later moves bend the line by the
						// change from this value.
						LastDist = Tools.GetDistToLine(P.X, P.Y, OverL.A, OverL.B);
						Grab = Over;
						Invalidate();
					}
					break;
			}
		}

		public override void OnMouseUp(RenderMouseEvent e)
		{
			System.Drawing.Point P = FromZoom(new System.Drawing.Point(e.X, e.Y));
			// A right-button release hit-tests the current layer's shapes at the unsnapped point.
			// The first shape hit opens the menu and ends handling.
			if (!SkipRightClick && e.Button == RenderMouseButtons.Right)
			{
				DrawingLayer L = GetLayer;
				for (int i=0;i<L.Count;i++)
				{
					LineGrabs LastG;
					int G = L[i].Contains(P.X, P.Y,  out LastG);
					if (G > -1)
					{
						Grabbed = false;
						ShowMenu(L[i], new System.Drawing.Point(e.X, e.Y));
						return;
					}
				}
			}
			
			if (MyData.SnapToGrid) ToSnap(ref P);

			switch (MyTool)
			{
				case DrawTools.DrawCircle:
					// Builds an ellipse from four arcs joining the midpoints of the bounding box
					// sides. Releases with zero width or height are discarded, which also avoids a
					// zero Height in Div.
					if (Grabbed)
					{
						P = EqualPoint(StartGrab, P);
						EndGrab = P;
						Grabbed = false;
						if (StartGrab.X != EndGrab.X && StartGrab.Y!=EndGrab.Y)
						{
							int SS;
							// Swaps coordinates so StartGrab is the top-left corner and EndGrab
							// the bottom-right, whichever way the drag went.
							if (EndGrab.X < StartGrab.X) 
							{
								SS = StartGrab.X; StartGrab.X = EndGrab.X; EndGrab.X = SS;
							}
							if (EndGrab.Y < StartGrab.Y)
							{
								SS = StartGrab.Y; StartGrab.Y = EndGrab.Y; EndGrab.Y = SS;
							}
							
							IDrawingShape LNew = GetNewShape();

							int Width = Math.Abs(EndGrab.X - StartGrab.X);
							int Height = Math.Abs(EndGrab.Y - StartGrab.Y);
							double Div = ((double)Width) / ((double)Height);

							int MiddleX = (StartGrab.X + EndGrab.X) / 2; 
							int MiddleY = (StartGrab.Y + EndGrab.Y) / 2;

							// Arc bulge from the aspect ratio, never above 50. Example: 200x100
							// gives Div 2 and Adjust (1/2)*50 = 25. 100x200 gives Div 0.5 and
							// Adjust 25. A square gives 50.
							int Adjust = (int) (Div * 50);
							if (Div >= 1) Adjust = (int) ((1/Div)*50);
							
							LNew.Add(new DrawingLine(new System.Drawing.Point(MiddleX, StartGrab.Y), 
										new System.Drawing.Point(EndGrab.X, MiddleY), Adjust));
							LNew.Add(new DrawingLine(new System.Drawing.Point(EndGrab.X, MiddleY), 
								new System.Drawing.Point(MiddleX, EndGrab.Y), Adjust));
							LNew.Add(new DrawingLine(new System.Drawing.Point(MiddleX, EndGrab.Y), 
								new System.Drawing.Point(StartGrab.X, MiddleY), Adjust));
							LNew.Add(new DrawingLine(new System.Drawing.Point(StartGrab.X, MiddleY), 
								new System.Drawing.Point(MiddleX, StartGrab.Y), Adjust));

							DrawingLayer L = GetLayer;
							L.Add(LNew);
							L.Refresh();
							LocalChange.DrawingUndo.AddItem(L, L.Count-1, LNew);
						}
						Invalidate();
					}
					break;
				case DrawTools.DrawBox:
					// Builds a rectangle from four straight lines (Adjust 0), running from the
					// start corner through the end corner and back.
					if (Grabbed)
					{
						P = EqualPoint(StartGrab, P);
						EndGrab = P;
						Grabbed = false;
						if (StartGrab.X != EndGrab.X && StartGrab.Y!=EndGrab.Y)
							{
							IDrawingShape LNew = GetNewShape();

							LNew.Add(new DrawingLine(new System.Drawing.Point(StartGrab.X, StartGrab.Y), 
										new System.Drawing.Point(EndGrab.X, StartGrab.Y), 0));
							LNew.Add(new DrawingLine(new System.Drawing.Point(EndGrab.X, StartGrab.Y), 
										new System.Drawing.Point(EndGrab.X, EndGrab.Y), 0));
							LNew.Add(new DrawingLine(new System.Drawing.Point(EndGrab.X, EndGrab.Y), 
								new System.Drawing.Point(StartGrab.X, EndGrab.Y), 0));
							LNew.Add(new DrawingLine(new System.Drawing.Point(StartGrab.X, EndGrab.Y), 
								new System.Drawing.Point(StartGrab.X, StartGrab.Y), 0));

							DrawingLayer L = GetLayer;
							L.Add(LNew);
							L.Refresh();
							LocalChange.DrawingUndo.AddItem(L, L.Count-1, LNew);
						}
						Invalidate();	
					}
					break;
				case DrawTools.Draw:
					// Ends a freehand stroke: the shape is closed and cleaned without an undo
					// entry, then the hover shape is cleared.
					if (DrawingLine)
					{
						DrawingLine = false;
						if (OverS != null) 
						{
							OverS.Close();
							Clean(false);
							OverS = null;
							GetLayer.Refresh();
							Invalidate();
						}
					}
					break;
				case DrawTools.DrawLine:
					GetLayer.Refresh();
					break;
				case DrawTools.MoveShape:
				case DrawTools.RotateShape:
				case DrawTools.ScaleShape:
					// Clears OverS so the next move hit-tests again instead of keeping the shape
					// selected.
					if (Grab != LineGrabs.None) 
					{
						Grab = LineGrabs.None;
						OverS = null;
						Invalidate();
					}
					break;
				case DrawTools.Erase:
					Erasing = false;
					GrabIndex = -1;
					
					GetLayer.Refresh();
					Invalidate();
					break;
				case DrawTools.Adjust:
					if (Grab != LineGrabs.None)
					{
						Grab = LineGrabs.None;
						GetLayer.Refresh();
						Invalidate();
					}
					break;
			}

			base.OnMouseUp (e);
		}

		/// <summary>
		/// Closed layers, or a drawing with no current layer, get a closed shape; open layers get
		/// an open line set.
		/// </summary>
		IDrawingShape GetNewShape()
		{
			if (MyCurrentLayer==null || MyCurrentLayer.IsClosed) return new DrawingShape();
			else return new DrawingLines();
		}
		/// <summary>
		/// With the Add key held, makes the drag square: the longer side's length is used for both
		/// axes, keeping each axis's direction. Example: from (0,0) to (30,-10) gives DiffY = 30,
		/// flipped to -30 because To is above, so the result is (30,-30).
		/// </summary>
		System.Drawing.Point EqualPoint(System.Drawing.Point From, System.Drawing.Point To)
		{
			if (KeyboardInfo.IsAddPressed) //Equalize
			{
				int DiffX = To.X - From.X;
				int DiffY = To.Y - From.Y;

				if (System.Math.Abs(DiffX) > System.Math.Abs(DiffY))
				{
					DiffY = DiffX;
					if ((To.Y < From.Y && DiffY > 0)
						|| (To.Y > From.Y && DiffY < 0)) DiffY = -DiffY;
				}
				else
				{
					DiffX = DiffY;
					if ((To.X < From.X && DiffX > 0)
						|| (To.X > From.X && DiffX < 0)) DiffX = -DiffX;
				}
				return new System.Drawing.Point(From.X + DiffX, From.Y + DiffY);
			}
			return To;
		}
		/// <summary>
		/// With the Add key held, snaps a segment to an axis when one side is more than twice the
		/// other, else to 45 degrees. Example: (0,0) to (50,20) becomes (50,0), and (0,0) to
		/// (30,20) becomes (30,30).
		/// </summary>
		System.Drawing.Point EqualLine(System.Drawing.Point From, System.Drawing.Point To)
		{
			if (KeyboardInfo.IsAddPressed) //Equalize
			{
				int DiffX = To.X - From.X;
				int DiffY = To.Y - From.Y;

				if (System.Math.Abs(DiffX) > System.Math.Abs(DiffY))
				{
					if (System.Math.Abs(DiffX) > System.Math.Abs(DiffY)*2) DiffY = 0;//SlightlyDifferent
					else
					{
						DiffY = DiffX;
						if ((To.Y < From.Y && DiffY > 0)
							|| (To.Y > From.Y && DiffY < 0)) DiffY = -DiffY;
					}
				}
				else
				{
					if (System.Math.Abs(DiffY) > System.Math.Abs(DiffX)*2) DiffX = 0;//SlightlyDifferent
					else
					{
						DiffX = DiffY;
						if ((To.X < From.X && DiffX > 0)
							|| (To.X > From.X && DiffX < 0)) DiffX = -DiffX;
					}
				}
				return new System.Drawing.Point(From.X + DiffX, From.Y + DiffY);
			}

			return To;
		}

		/// <summary>
		/// P1 is the unsnapped page point used for hit-testing, and P the snapped one used for
		/// edits. Any exception is caught and logged through Tools.Track, so a failed move step is
		/// not rethrown to the caller.
		/// </summary>
		public override void OnMouseMove(RenderMouseEvent e)
		{
			try
			{
				System.Drawing.Point P1 = FromZoom(new System.Drawing.Point(e.X, e.Y));
				LastPoint = P1;
				System.Drawing.Point P = new System.Drawing.Point(P1.X, P1.Y);
				if (MyData.SnapToGrid) ToSnap(ref P);

				switch (MyTool)
				{
					case DrawTools.DrawCircle:
					case DrawTools.DrawBox:
						if (Grabbed)
						{
							P = EqualPoint(StartGrab, P);
							EndGrab = P;
							Invalidate();	
						}
						break;
					case DrawTools.Draw:
						if (DrawingLine)
						{
							double Any;

							// A freehand point is added only once the cursor is far enough from
							// the last point: 3 page units, or 0.75 of the grid size when snapping
							// (15 for a 20-unit grid).
							Any = System.Math.Sqrt((P1.X- CurrentPoint.X)*(P1.X- CurrentPoint.X) + (P1.Y- CurrentPoint.Y)*(P1.Y- CurrentPoint.Y));
							if (MyData.SnapToGrid)
							{
								if (Any <  MyData.GridSize * 0.75) break;
							}
							else
							{
								if (Any < 3) break;
							}

							if (OverS == null) 
							{
								OverS = GetNewShape();
								DrawingLayer L = GetLayer;
								L.Add(OverS);
								LocalChange.DrawingUndo.AddItem(L, L.Count-1, OverS);
							}
							OverS.Add(GrabPoint, P);
							CurrentPoint = P;
							GrabPoint = CurrentPoint;
							Invalidate();
						}
						break;
					case DrawTools.DrawLine:
						if (DrawingLine)
						{
							P = EqualLine(GrabPoint, P);
							CurrentPoint = P;
							Invalidate();
						}
						break;
					case DrawTools.Erase:
						if (Erasing)
						{
							LineGrabs LastG = LineGrabs.None;
							bool Found = false;

							GrabIndex = -1;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P.X, P.Y,  out LastG);
								if (GrabIndex > -1)
								{
									Found = true;
									DrawingData OldINFO = MyData.Duplicate();
									DrawingData NewINFO = MyData;
									MyData = OldINFO;
									LocalChange.DrawingUndo.ChangeProperty(this, "Data");
									MyData = NewINFO;

									L.Remove(GrabIndex);
									break;
								}
							}
							
							if (Found) Invalidate();
						}
						else
						{
							// When not dragging, this only tracks the line under the cursor for
							// highlighting, and repaints if it changed.
							LineGrabs LastG = LineGrabs.None;
							DrawingLine OldLine = OverL;

							bool Found = false;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P1.X, P1.Y,  out LastG);
								if (GrabIndex > -1)
								{
									OverS = L;
									OverL = L[GrabIndex];
									Over = LineGrabs.Line;
									Found = true;
									break;
								}
							}

							if (!Found)
							{
								OverL = null;
								Over = LineGrabs.None;
								Cursor = RenderCursor.Default;
							}
							else Cursor = RenderCursor.Pointer;
						
							if (OldLine != OverL) Invalidate();

						}
						break;
					case DrawTools.MoveShape:
						// Moves the shape by the pointer delta since GrabPoint. GrabPoint is
						// advanced each step, so deltas do not accumulate twice. The Move property
						// is recorded for undo on every step.
						if (Grab != LineGrabs.None && OverS!=null)
						{
							LocalChange.DrawingUndo.ChangeProperty(OverS, "Move");
							OverS.Move = new System.Drawing.Point(
								OverS.Move.X + P.X - GrabPoint.X, OverS.Move.Y + P.Y - GrabPoint.Y);
							MyData.Refresh();
							GrabPoint = P;
							Invalidate();
						}
						else
						{
							LineGrabs OldG = Over;
							IDrawingShape LOldS = OverS;

							LineGrabs LastG = LineGrabs.None;
							bool Found = false;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P1.X, P1.Y,  out LastG);
								if (GrabIndex > -1)
								{
									Cursor = RenderCursor.Hand;
									Over = LastG;
									Found = true;
									OverS = L;
									break;
								}
							}

							if (!Found) 
							{
								Cursor = RenderCursor.Default;
								OverL = null;
								Over = LineGrabs.None;
								OverS = null;
							}
							if (OldG != Over || LOldS != OverS) Invalidate();
						}
						break;
					case DrawTools.ScaleShape:
						// Grows ScalePoints by the pointer delta, in the same incremental way as
						// the move drag.
						if (Grab != LineGrabs.None && OverS!=null)
						{
							LocalChange.DrawingUndo.ChangeProperty(OverS, "ScalePoints");
							OverS.ScalePoints = new System.Drawing.Size(
								OverS.ScalePoints.Width + P.X - GrabPoint.X, OverS.ScalePoints.Height + P.Y - GrabPoint.Y);
							MyData.Refresh();
							GrabPoint = P;
							Invalidate();
						}
						else
						{
							LineGrabs OldG = Over;
							IDrawingShape LOldS = OverS;

							LineGrabs LastG = LineGrabs.None;
							bool Found = false;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P1.X, P1.Y, out LastG);
								if (GrabIndex > -1)
								{
									Cursor = RenderCursor.Zoom;
									Over = LastG;
									Found = true;
									OverS = L;
									break;
								}
							}

							if (!Found) 
							{
								Cursor = RenderCursor.Default;
								OverL = null;
								Over = LineGrabs.None;
								OverS = null;
							}

							if (OldG != Over || LOldS != OverS) Invalidate();
						}
						break;
					case DrawTools.RotateShape:
						// Rotates by the change in angle of the pointer around the centre of the
						// shape's bounds, from GrabPoint to the current point. The cursor shows
						// the current angle plus 90 degrees.
						if (Grab != LineGrabs.None)
						{
							if (OverS != null)
							{
								System.Drawing.RectangleF B;
								System.Drawing.PointF Middle;
							
								LocalChange.DrawingUndo.ChangeProperty(OverS, "Rotate");
								B = OverS.GetBounds();
								Middle = new System.Drawing.PointF(B.Left + B.Width/2, B.Top + B.Height/2);
								
								double First = Tools.GetAngle(Middle.X, Middle.Y, GrabPoint.X, GrabPoint.Y);

								double Second = Tools.GetAngle(Middle.X, Middle.Y, P.X, P.Y);

								Cursor = Tools.GetAngleCursor(Second+90);

								OverS.Rotate += (float) (Second-First);
								MyData.Refresh();
								GrabPoint = P1;
								Invalidate();
							}
						}
						else
						{
							LineGrabs OldG = Over;
							IDrawingShape LOldS = OverS;

							LineGrabs LastG = LineGrabs.None;
							bool Found = false;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P1.X, P1.Y, out LastG);
								if (GrabIndex > -1)
								{
									System.Drawing.RectangleF B = L.GetBounds();
									System.Drawing.PointF Middle = new System.Drawing.PointF(B.Left + B.Width/2, B.Top + B.Height/2);

									double Second = Tools.GetAngle(Middle.X, Middle.Y, P1.X, P1.Y);
									Cursor = Tools.GetAngleCursor(Second+90);

									Over = LastG;
									Found = true;
									OverS = L;
									break;
								}
							}

							if (!Found) 
							{
								Cursor = RenderCursor.Default;
								OverL = null;
								Over = LineGrabs.None;
								OverS = null;
							}

							if (OldG != Over || LOldS != OverS) Invalidate();
						}
						break;

					case DrawTools.Adjust:
	
						// Bends the line by the change in the pointer's distance to it, rounded to
						// a whole number. LastDist moves only when the rounded change is non-zero,
						// so small movements add up until they reach a full unit.
						if (Grab == LineGrabs.Line)
						{
							if (GrabIndex>-1)
							{
								double Dist = Tools.GetDistToLine(P1.X, P1.Y, OverL.A, OverL.B);
								int Diff = Tools.RoundDouble(Dist- LastDist);
								if (Diff != 0)
								{
									LocalChange.DrawingUndo.ChangeIndexProperty(OverS, GrabIndex, "Adjust");
									OverL.Adjust += Diff;
									OverL.Refresh();
									LastDist = Dist;
								}
								Invalidate();
							}
						}
						else if (Grab == LineGrabs.A)
						{
							// Moves endpoint A by the snapped pointer delta through SetA, which
							// updates the shape's line at GrabIndex.
							if (GrabIndex > -1)
							{
								LocalChange.DrawingUndo.ChangeIndexProperty(OverS, GrabIndex, "A");
								int DiffX = P.X - GrabPoint.X;
								int DiffY = P.Y - GrabPoint.Y;
								OverS.SetA(GrabIndex, new System.Drawing.PointF(OverL.A.X + DiffX, OverL.A.Y + DiffY));
								GrabPoint = P;
								Invalidate();
							}
						}
						else if (Grab == LineGrabs.B)
						{
							if (GrabIndex > -1)
							{
								LocalChange.DrawingUndo.ChangeIndexProperty(OverS, GrabIndex, "B");
								int DiffX = P.X - GrabPoint.X;
								int DiffY = P.Y - GrabPoint.Y;
								OverS.SetB(GrabIndex, new System.Drawing.PointF(OverL.B.X + DiffX, OverL.B.Y + DiffY));
								GrabPoint = P;
								Invalidate();
							}
						}
						else
						{
							LineGrabs OldG = Over;
							DrawingLine OldL = OverL;
							IDrawingShape LOldS = OverS;

							LineGrabs LastG = LineGrabs.None;
							bool Found = false;
							for (int i=0;i<GetLayer.Count;i++)
							{
								IDrawingShape L = GetLayer[i];
								GrabIndex = L.Contains(P1.X, P1.Y,  out LastG);
								if (GrabIndex > -1)
								{
									Cursor = RenderCursor.Pointer;
									OverL = L[GrabIndex];

									Over = LastG;
									Found = true;
									OverS = L;
									break;
								}
							}
							
							if (!Found) 
							{
								Cursor = RenderCursor.Default;
								OverL = null;
								Over = LineGrabs.None;
								OverS = null;
							}

							if (OldG != Over || OldL != OverL || OverS != LOldS) Invalidate();
						}
						break;
					case DrawTools.AddPoint:
					{
						LineGrabs OldG = Over;
						DrawingLine OldL = OverL;
						IDrawingShape LOldS = OverS;

						LineGrabs LastG = LineGrabs.None;
						bool Found = false;
						for (int i=0;i<GetLayer.Count;i++)
						{
							IDrawingShape L = GetLayer[i];
							GrabIndex = L.Contains(P1.X,P1.Y, out LastG);
							if (GrabIndex > -1)
							{
								// AddPoint accepts only hits on a line's body. A hit on an
								// endpoint stops the search and leaves nothing hovered.
								if (LastG != LineGrabs.Line) break;
								Cursor = RenderCursor.Pointer;
								OverL = L[GrabIndex];

								Over = LastG;
								Found = true;
								OverS = L;
								break;
							}
						}

						if (!Found) 
						{
							Cursor = RenderCursor.Default;
							OverL = null;
							Over = LineGrabs.None;
							OverS = null;
						}

						if (OldG != Over || OldL != OverL || OverS != LOldS) Invalidate();
						break;
					}
				}
				if (OnMove!=null)
				{
					int GrabX = e.X;
					int GrabY = e.Y;
					// Snapping here is in control pixels. The grid step is scaled by the zoom and
					// measured from the page origin. Example: GridSize 10 at 150% gives a 15-pixel
					// step.
					if (MyData.SnapToGrid)
					{
						int Middle = MyBorder/2;
						GrabX -= Middle;
						GrabY -= Middle;

						int NewSnap = Tools.RoundDouble(MyData.GridSize * MyZoom * .01);
						GrabX = Middle + NewSnap* Tools.RoundDouble(((double)GrabX)/((double)NewSnap));
						GrabY = Middle + NewSnap* Tools.RoundDouble(((double)GrabY)/((double)NewSnap));
					}

					System.Drawing.Point G = PointToScreen(new System.Drawing.Point(GrabX, GrabY));
					OnMove(G.X, G.Y);
				}
			}
			catch (Exception E)
			{
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") DrawShapeViewer " + MyTool + " " + Grab + " " + OverS + " " + E.ToString());
			}
		}


		/// <summary>
		/// Records the current Data value for undo, then loads the drawing and selects its last
		/// layer, or none if it is empty.
		/// </summary>
		public void OpenData(DrawingData NewD)
		{
			LocalChange.DrawingUndo.ChangeProperty(this, "Data");
			MyData = NewD;
			if (MyData.Count == 0) MyCurrentLayer = null;
			else
			{
				MyCurrentLayer = MyData[MyData.Count-1];
				ChooseLayer(MyCurrentLayer);
			}
			Invalidate();
		}
		/// <summary>
		/// The setter selects the last layer the same way OpenData does, but records nothing for
		/// undo and ignores assigning the same object.
		/// </summary>
		public DrawingData Data
		{
			get { return MyData; }
			set 
			{ 
				if (MyData != value)
				{
					MyData = value;
					if (MyData.Count == 0) MyCurrentLayer = null;
					else
					{
						MyCurrentLayer = MyData[MyData.Count-1];
						ChooseLayer(MyCurrentLayer);
					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Example: with MyBorder 800 (origin at 400) and zoom 200, control point (600,500) becomes
		/// page point (100,50). The int cast truncates toward zero, including for points in the
		/// margin left of or above the page.
		/// </summary>
		System.Drawing.Point FromZoom(System.Drawing.Point P)
		{
			int Middle = MyBorder/2;
				
			double ZoomPercent = ((double)Zoom/100);
			return new System.Drawing.Point((int) ((P.X - Middle)/ZoomPercent),
				(int) ((P.Y - Middle)/ZoomPercent));
	
		}
		
		/// <summary>
		/// Finishes an open line in progress, closing its shape if one was started. Otherwise it
		/// selects the layer that FindNewLayer returns for the last pointer position and raises
		/// OnSelectLayer.
		/// </summary>
		public override void OnDoubleClick()
		{
			if (DrawingLine && OverS != null)
			{
				if (OverS != null) OverS.Close();
				DrawingLine = false;
				OverS = null;
				GetLayer.Refresh();
				Invalidate();
			}
			else
			{
				if (DrawingLine)
				{
					DrawingLine = false;
					OverS = null;
					GetLayer.Refresh();
					Invalidate();
				}

				
				DrawingLayer L = MyData.FindNewLayer(LastPoint.X, LastPoint.Y, this.CurrentLayer);
				if (L != null && CurrentLayer != L)
				{
					CurrentLayer = L;
					if (OnSelectLayer != null) OnSelectLayer(CurrentLayer);
				}
			}
		}
		
		/// <summary>
		/// Adds a closed layer, named by FindName(true), and records the addition for undo.
		/// </summary>
		public DrawingLayer AddShapeLayer()
		{
			DrawingLayer D = new DrawingLayer();
			D.IsClosed = true;
			D.Name = MyData.FindName(true);
			MyData.Add(D);
			D.Refresh();
			
			LocalChange.DrawingUndo.AddItem(MyData, MyData.Count-1, D);
			
			return D;
		}

		/// <summary>
		/// Adds an open layer with a solid border, named by FindName(false), and records the
		/// addition for undo.
		/// </summary>
		public DrawingLayer AddLinesLayer()
		{
			DrawingLayer D = new DrawingLayer();
			D.IsClosed =false;
			D.Name = MyData.FindName(false);
			D.BorderType = BorderTypes.Solid;
			MyData.Add(D);
			D.Refresh();
			
			LocalChange.DrawingUndo.AddItem(MyData, MyData.Count-1, D);
			return D;
		}
		public override void Refresh()
		{
			// Example: a 640x480 movie at 50% zoom with MyBorder 800 gives a 1120x1040 control.
			Size = new System.Drawing.Size(
				MyMovie.Width*Zoom/100 + MyBorder, MyMovie.Height*Zoom/100 + MyBorder);
			
			Invalidate();
		}

		/// <summary>
		/// Rounds each coordinate to the nearest multiple of GridSize; with a 10-unit grid, 23
		/// becomes 10 times the rounded value of 2.3.
		/// </summary>
		private void ToSnap(ref int NewX, ref int NewY)
		{
			int Snap = MyData.GridSize;
			NewX = Snap* Tools.RoundDouble(((double)NewX)/((double)Snap));
			NewY = Snap* Tools.RoundDouble(((double)NewY)/((double)Snap));
		}
		private void ToSnap(ref System.Drawing.Point NewP)
		{
			int X = NewP.X;
			int Y = NewP.Y;
			ToSnap(ref X, ref Y);
			NewP = new System.Drawing.Point(X,Y);
		}
		RenderImage MyTrace;
		/// <summary>
		/// Paints in back-to-front order: workspace, white page, faded trace image, grid, page
		/// shadow, each layer's fill and border, the current layer's markers and highlights, the
		/// polyline rubber band, then the box or circle preview.
		/// </summary>
		public override void OnRender(RenderEvent e)
		{
			e.Graphics.FillRectangle(ArtColors.AppWorkspaceBrush, new System.Drawing.Rectangle(0,0,Width, Height));

			int Middle = MyBorder/2;
			System.Drawing.Rectangle Rect = new System.Drawing.Rectangle(Middle, Middle, Width - MyBorder, Height - MyBorder);
			e.Graphics.FillRectangle(RenderBrush.White, Rect);


			if (MyTrace != null && ShowTracing) 
				Art.DrawImageDisabled(e.Graphics, MyTrace, Rect, .25f);

			double ZoomPercent = ((double)Zoom/100);
			
			//Grid
			if (MyData.ShowGrid)
			{
				// Grid spacing is at least 10 page units. Every tenth line uses a darker pen.
				int Grid = System.Math.Max(10, MyData.GridSize);

				RenderPen Small = new RenderPen(MyData.GridColor);
				RenderPen Big = new RenderPen(Art.Adjust(MyData.GridColor, -80));
				
				for (int i=0;i<=MyMovie.Width;i+=Grid) 
				{
					if ((i/Grid)%10==0)
						e.Graphics.DrawLine(Big, Middle + (int)(i*ZoomPercent), Middle, 
							Middle + (int)(i*ZoomPercent), Rect.Bottom);
					else
						e.Graphics.DrawLine(Small, Middle + (int)(i*ZoomPercent), Middle, 
							Middle + (int)(i*ZoomPercent), Rect.Bottom);
				}
				for (int i=0;i<=MyMovie.Height;i+=Grid) 
				{
					if ((i/Grid)%10==0)
					e.Graphics.DrawLine(Big, Middle , Middle + (int)(i*ZoomPercent), 
						Rect.Right, Middle + (int)(i*ZoomPercent));
					else
						e.Graphics.DrawLine(Small, Middle , Middle +(int)(i*ZoomPercent),
						Rect.Right, Middle + (int)(i*ZoomPercent));
				}

				Small.Dispose();
				Big.Dispose();
			}
			
			//Shadow
			RenderPath TempShadow = new RenderPath();
			TempShadow.AddRectangle(new System.Drawing.Rectangle(Rect.Left + 2, Rect.Bottom, Rect.Width-2, 2));
			TempShadow.AddRectangle(new System.Drawing.Rectangle(Rect.Right, Rect.Top + 2, 2, Rect.Height));

			e.Graphics.FillPath(ArtColors.ShadowBrush, TempShadow);
		
			//Main
			RenderPath MainPath=null;
			RenderPen MainPen = null;

			for (int i=0;i<MyData.Count;i++)
			{
				DrawingLayer L = MyData[i];
				
				MainPath = new RenderPath();
				for (int e2 = 0;e2<L.Count;e2++)
				{
					IDrawingShape D = L[e2];
					// The shape still being drawn is left out of the layer pass; the overlay and
					// rubber band show it instead.
					if (!DrawingLine || D != OverS)
					{
						if (!L.IsClosed) 
						{
							// Open layers start a new figure for each shape after the first, so
							// separate shapes are not joined by a connecting segment.
							if (e2>0)
							MainPath.StartFigure();
						}
						for (int i2=0;i2<D.Count;i2++)
						{
							DrawingLine DL = D[i2];
							if ( DL.Adjust == 0 )
							{
								System.Drawing.PointF A = new System.Drawing.PointF(Middle + (float)(ZoomPercent * DL.A.X), Middle + (float)(ZoomPercent * DL.A.Y));
								System.Drawing.PointF B = new System.Drawing.PointF(Middle + (float)(ZoomPercent * DL.B.X), Middle + (float)(ZoomPercent * DL.B.Y));

								MainPath.AddLine(A.X, A.Y, B.X, B.Y);
							}
							else
							{
								// Curved lines are drawn as arcs of the bounds returned by
								// GetArcBounds. Arcs whose bounds are empty in both dimensions are
								// skipped.
								System.Drawing.RectangleF B = DL.GetArcBounds();
								if (B.Width>0 || B.Height>0)
								{
									System.Drawing.RectangleF R = new System.Drawing.RectangleF(Middle + (float)(ZoomPercent * B.X), Middle + (float)(ZoomPercent * B.Y), 
										(float) (ZoomPercent * B.Width), (float) (ZoomPercent * B.Height));
									MainPath.AddArc(R, DL.GetStartAngle(), DL.GetSweepAngle());

								}
							}
						}
						// Closed layers close each shape's figure so it can be filled.
						if (L.IsClosed) MainPath.CloseFigure();
					}
				}

				

				if (L.IsClosed && L.FillType != FillTypes.None)
				{
					RenderBrush FillBrush = null;
					if (L.FillType == FillTypes.Solid)
					{
						FillBrush = new RenderBrush(L.Color);
					}
					else if (L.FillType == FillTypes.RadialGradient)
					{
						// Gradient brushes span the scaled path bounds, rounded out by one pixel
						// so the edge is covered.
						System.Drawing.RectangleF B = MainPath.GetBounds();
						FillBrush = Art.CreateRadialGradient(new System.Drawing.Rectangle((int)B.Left, (int)B.Top, (int)B.Width+1, (int)B.Height+1), 
							L.Color, L.GradientColor, L.GradientCenterX.Value, L.GradientCenterY.Value);
					}
					else
					{
						System.Drawing.RectangleF B = MainPath.GetBounds();
						FillBrush = new RenderBrush(new System.Drawing.Rectangle((int)B.Left, (int)B.Top, (int)B.Width+1, (int)B.Height+1), 
							L.Color, L.GradientColor, (float)(90+L.GradientAngle));
					}

					if (FillBrush != null)
						e.Graphics.FillPath(FillBrush, MainPath);

					if (FillBrush!=null) FillBrush.Dispose();
				}
			
				if (L.BorderType != BorderTypes.None && L.BorderWidth>0)
				{
					// Border width is scaled by the zoom, so lines keep their size relative to the
					// page.
					MainPen = new RenderPen(L.BorderColor, (float) (Zoom*.01f*L.BorderWidth));
					
					MainPen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
					MainPen.MiterLimit =1;

					if (L.BorderType == BorderTypes.Dotted) MainPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					else if (L.BorderType == BorderTypes.Dashed) MainPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					
					e.Graphics.DrawPath(MainPen, MainPath);
					MainPen.Dispose();
				}
			}

			if (CurrentLayer!=null)
			{
				// The current layer gets extra drawing: endpoint markers, and a SelectPen outline
				// on shapes or lines that are hovered, being moved, rotated or drawn.
				DrawingLayer L = CurrentLayer;
				{
					for (int e2 = 0;e2<L.Count ;e2++)
					{
						IDrawingShape D = L[e2];
						for ( int i = 0; i< D.Count; i++)
						{
							DrawingLine DL = D[i];
							RenderPen Pen = null;

							System.Drawing.PointF A = new System.Drawing.Point(	Middle + (int)(ZoomPercent * DL.A.X), Middle + (int)(ZoomPercent * DL.A.Y));
							System.Drawing.PointF B = new System.Drawing.Point(	Middle + (int)(ZoomPercent * DL.B.X), Middle + (int)(ZoomPercent * DL.B.Y));

							if ((MyTool == DrawTools.MoveShape || MyTool == DrawTools.RotateShape) && D == OverS)
								Pen = SelectPen;
							else if (DrawingLine && D == OverS)  Pen = SelectPen;
							else if (DL == OverL)
							{
								switch (Over)
								{
									case LineGrabs.Line:
										Pen = SelectPen;
										break;
									// A hovered endpoint shows a larger highlight dot instead of
									// an outlined line.
									case LineGrabs.A: //Draw Point
										e.Graphics.FillEllipse(ArtColors.HighlightBrush, new System.Drawing.RectangleF(A.X - 4, A.Y - 4, 8, 8));
										break;
									case LineGrabs.B: //Draw Point
										e.Graphics.FillEllipse(ArtColors.HighlightBrush, new System.Drawing.RectangleF(B.X - 4, B.Y - 4, 8, 8));
										break;
								}							
							}
							if (!DrawingLine || OverS!=D)
							{
								e.Graphics.FillEllipse(RenderBrush.Black, new System.Drawing.RectangleF(A.X - 2, A.Y - 2, 4, 4));
								e.Graphics.FillEllipse(RenderBrush.White, new System.Drawing.RectangleF(A.X - 1, A.Y - 1, 2, 2));
						
								// Open shapes also mark the last line's B end, since no following
								// line's A marks it.
								if (i == D.Count-1 && !L.IsClosed)
								{
									e.Graphics.FillEllipse(RenderBrush.Black, new System.Drawing.RectangleF(B.X - 2, B.Y - 2, 4, 4));
									e.Graphics.FillEllipse(RenderBrush.White, new System.Drawing.RectangleF(B.X - 1, B.Y - 1, 2, 2));
								}
							}
							if (Pen != null)
							{
								if (DL.Adjust == 0) e.Graphics.DrawLine(Pen, A, B);
								else
								{
									System.Drawing.RectangleF B2 = DL.GetArcBounds();
									
									if (B2.Width>0 || B2.Height>0)
									{
										System.Drawing.Rectangle R = new System.Drawing.Rectangle(Middle + (int)(ZoomPercent * B2.X), Middle + (int)(ZoomPercent * B2.Y), 
											(int) (ZoomPercent * B2.Width), (int) (ZoomPercent * B2.Height));
										e.Graphics.DrawArc(Pen, R, DL.GetStartAngle(), DL.GetSweepAngle());
									}
								}
							}
						}
					}
				}

			}
			// Dotted rubber band from the last anchor to the current pointer while a line is in
			// progress.
			if (DrawingLine)
			{
				System.Drawing.PointF A = new System.Drawing.Point(    Middle + (int)(ZoomPercent * GrabPoint.X), Middle + (int)(ZoomPercent * GrabPoint.Y));
				System.Drawing.PointF B = new System.Drawing.Point(    Middle + (int)(ZoomPercent * CurrentPoint.X), Middle + (int)(ZoomPercent * CurrentPoint.Y));
				
				e.Graphics.DrawLine(DrawPen, A, B);
			}

			

			if (Grabbed)
			{
				System.Drawing.PointF A = new System.Drawing.Point(	Middle + (int)(ZoomPercent * StartGrab.X), Middle + (int)(ZoomPercent * StartGrab.Y));
				System.Drawing.PointF B = new System.Drawing.Point(	Middle + (int)(ZoomPercent * EndGrab.X), Middle + (int)(ZoomPercent * EndGrab.Y)); 

				switch (MyTool)
				{
					case DrawTools.DrawBox:
						e.Graphics.DrawLine(DrawPen, A.X, A.Y, B.X, A.Y);
						e.Graphics.DrawLine(DrawPen, A.X, A.Y, A.X, B.Y);
						e.Graphics.DrawLine(DrawPen, B.X, A.Y, B.X, B.Y);
						e.Graphics.DrawLine(DrawPen, A.X, B.Y, B.X, B.Y);
						break;
					case DrawTools.DrawCircle:
						// Circle preview: ellipse fitted to the rectangle spanned by the drag
						// corners.
						e.Graphics.DrawEllipse(DrawPen,  A.X, A.Y, B.X - A.X, B.Y -A.Y);
                        break;
				}
			}
		}

    }
}
