/*
 * Hosts a single shared drawing editor window in which the user builds a vector drawing from
 * layers over an optional still image of the current scene. `Create` either builds the window or
 * hands new data to the existing one. Toolbar, panel and keyboard commands all end up in
 * `OnToolBarSelect`, which sends them on to the `DrawShapeViewer`, the layer list and the property
 * editor. `SetPropertyObject` keeps those three pointed at the same layer after selection, undo,
 * redo, new or open. Edits go to the shared `LocalChange.DrawingUndo` history, which is cleared
 * whenever new data arrives and when the window is disposed. `FinalDrawing` is how callers read
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Languages;
using ZalneMex.Forms;
using DalraNia.Controls;
using DalraNia.Animation;
using DalraNia.VectorDrawing;
using ZalneMex.Utilities;

namespace DalraNia.Forms
{
    /// <summary>
    /// One drawing window is shared by the whole program through the static `MyForm`; call `Create`
    /// rather than the constructor so a second window is not opened.
    /// </summary>
    class DrawingForm : RenderForm
    {
        DrawShapeViewer MyDrawViewer;
        PushToolbarButton ScaleButton;
        PushToolbarButton RotateButton;
        PushToolbarButton TraceButton;
        PushToolbarButton AdjustButton;
        PushToolbarButton MoveButton;
        PushToolbarButton DrawButton;
        PushToolbarButton AddPointButton;
        PushToolbarButton DrawLineButton;
        PushToolbarButton EraseButton;
        PushToolbarButton DrawCircleButton;
        PushToolbarButton DrawBoxButton;
        PanelLabel ZoomLabel;
        /// <summary>
        /// Still image of the scene at its current time, rendered at the scene's full width and
        /// height and passed to the viewer for tracing; null when the scene has no size or
        /// rendering failed.
        /// </summary>
        RenderImage MyTrace;
        ISceneHolder MyMovie;

        /// <summary>
        /// The open instance, or null before the first `Create` and again after the window is
        /// disposed.
        /// </summary>
        private static DrawingForm MyForm;

        /// <summary>
        /// Builds the window on first use; later calls keep the same window, swap in the new
        /// drawing and scene through `SetData`, and call `LoadMax` again. Hooking `Disposed` clears
        /// the static reference, so the call after a close builds a fresh window.
        /// </summary>
        public static DrawingForm Create(DrawingData NewData, ISceneHolder NewMovie)
        {
            if (MyForm == null)
            {
                MyForm = new DrawingForm(NewData, NewMovie);
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.SetData(NewData, NewMovie);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// Points an existing window at a new drawing. Both the undo history and the trace image
        /// come from the previous drawing, so the history is cleared and the trace is rebuilt
        /// before the viewer and layer list get the new data.
        /// </summary>
        public void SetData(DrawingData NewData, ISceneHolder NewMovie)
        {
            LocalChange.DrawingUndo.Clear();
            MyProperties.SetUndoHistory(LocalChange.DrawingUndo);
            MyMovie = NewMovie;

            // A scene with zero width or height gives no trace image, since a `RenderImage` of
            // that size cannot be drawn into.
            if (NewMovie.Width > 0 && NewMovie.Height > 0)
            {
                MyTrace = new RenderImage(NewMovie.Width, NewMovie.Height);
                RenderGraphics g = RenderGraphics.FromImage(MyTrace);
                // Renders the scene at the time stored for it in `LocalChange`, with an empty
                // sprite-to-control map.
                NewMovie.Render(g, new Rectangle(0, 0, NewMovie.Width, NewMovie.Height), LocalChange.Get(MyMovie).Time, new Dictionary<Sprite, IControl>(), false, false, false, null);
                g.Dispose();
            }
            else
            {
                MyTrace = null;
            }


            // The viewer gets the new trace, which may be null, together with the data.
            MyDrawViewer.SetData(NewData, NewMovie, MyTrace);

            MyLayers.Data = NewData;
            MyLayers.Refresh();
            // Selecting the first layer gives the property editor and viewer a current layer
            // straight away; `OnResize` then lays the panels out again.
            MyLayers.SelectFirst();
            OnResize(null);
        }

        /// <summary>
        /// Builds the toolbar, panels and event wiring around one drawing. The order matters: the
        /// hold buttons must exist before `UpdateTools` reads them, and the layer handlers must be
        /// attached before `SelectFirst`.
        /// </summary>
        public DrawingForm(DrawingData NewData, ISceneHolder NewMovie)
            : base(true, false)
        {
            // Records that the drawing editor was opened, keyed with the platform code.
            Tools.Track(Tools.PlatformCode + "Drawing");
            LocalChange.DrawingUndo.Clear();
            MyProperties.SetUndoHistory(LocalChange.DrawingUndo);

            MyMovie = NewMovie;
            if (NewMovie.Width > 0 && NewMovie.Height > 0)
            {
                // The constructor, unlike `SetData`, catches a failure in the scene render and
                // carries on without a trace image.
                try
                {
                    MyTrace = new RenderImage(NewMovie.Width, NewMovie.Height);
                    RenderGraphics g = RenderGraphics.FromImage(MyTrace);
                    NewMovie.Render(g, new Rectangle(0, 0, NewMovie.Width, NewMovie.Height), LocalChange.Get(MyMovie).Time, new Dictionary<Sprite, IControl>(), false, false, false, null);
                    g.Dispose();
                }
                catch
                {
                    MyTrace = null;
                }
            }
            else
            {
                MyTrace = null;
            }

            MyDrawViewer = new DrawShapeViewer(NewData, NewMovie, MyTrace);
            Icon = ImageManager.GetIconFromImage("Drawing");
            MyPanelDrawViewer.Text = new LangText(" ");

            // The zoom controls on the viewer panel are repeat buttons with a label between them.
            // The label shows the starting zoom and is refreshed by the zoom commands.
            MyPanelDrawViewer.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
            ZoomLabel = MyPanelDrawViewer.AddLabel(50);
            ZoomLabel.Text = new LangText(MyDrawViewer.Zoom + "%");
            MyPanelDrawViewer.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));

            MyPanelDrawViewer.OnSelect += MyPanelDrawViewer_OnSelect;


            Controls.Add(MyPanelManager);
            // The panel manager arranges the viewer, layer and property panels. The third slot is
            // passed null.
            MyPanelManager.SetControls(MyPanelDrawViewer, MyPanelLayers, null, MyPanelProperties);

            Text = Lang.Get("Drawing");

            // A static event, so `Dispose` must unhook it or the form stays referenced after
            // closing.
            Tools.OnFocusChanged += Tools_OnFocusChanged;

            ToolBar.Add("~New", "New", null, ImageManager.Get("Document"), "~TopFile", new ShortcutKey(Keys.Control, Keys.N), true);
            ToolBar.Add("~Open", "Open", "~ImportDrawingHelp", ImageManager.Get("Open"), "~TopFile", new ShortcutKey(Keys.Control, Keys.O), true);
            ToolBar.Add("~SaveAs", "SaveAs", null, ImageManager.Get("SaveAs"), "~TopFile", new ShortcutKey(Keys.Control, Keys.Shift, Keys.S), false);
            ToolBar.Add("~Quit", "Quit", null, ImageManager.Get("Delete"), "~TopFile", new ShortcutKey(Keys.Control, Keys.Q), false);

            ToolBar.Add("~Undo", "Undo", null, ImageManager.Get("Undo"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Z), false);
            ToolBar.Add("~Redo", "Redo", null, ImageManager.Get("Redo"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z), false);
            ToolBar.Add("~Resize", "Resize", "~ResizeDrawingHelp", ImageManager.Get("ResizeDrawing"), "~TopEdit");
            // `Hold` buttons show which editing tool is active through `HoldValue`, which
            // `UpdateTools` sets.
            AdjustButton=ToolBar.Add("~Adjust", "Adjust", "~AdjustHelp", ImageManager.Get("Adjust"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Shift, Keys.A));
            AdjustButton.Hold = true;
            ScaleButton = ToolBar.Add("~ScaleShape", "ScaleShape", "~ScaleShapeHelp", ImageManager.Get("Scale"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Shift, Keys.B));
            ScaleButton.Hold = true;
            RotateButton = ToolBar.Add("~Rotate", "RotateShape", "~RotateHelp", ImageManager.Get("Rotate"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Shift, Keys.N));
            RotateButton.Hold = true;
            MoveButton = ToolBar.Add("~Move", "MoveShape", "~MoveHelp", ImageManager.Get("SizeAll"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.Shift, Keys.M));
            MoveButton.Hold = true;
            ToolBar.Add("~Duplicate", "Duplicate", null, ImageManager.Get("Copy"), "~TopEdit", new ShortcutKey(Keys.Control, Keys.D),  false);
            ToolBar.Add("~Rename", "Rename", null, ImageManager.Get("InputText"), "~TopEdit", new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R), false);
            ToolBar.Add("~Delete", "Delete", null, ImageManager.Get("Delete"), "~TopEdit", new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back), false);

            // "Move" is a group for the arrow and page shortcuts below; `Tools_OnFocusChanged`
            // enables it only while the focused control is an `IKeyControl`.
            ToolBar.Add("~Move", "Move", null, null, "~TopEdit", default(ShortcutKey), false);
            ToolBar.Add("~MoveLeft", "MoveLeft", null, null, ".Move", new ShortcutKey(Keys.Left), false);
            ToolBar.Add("~MoveRight", "MoveRight", null, null, ".Move", new ShortcutKey(Keys.Right), false);
            ToolBar.Add("~MoveUp", "MoveUp", null, null, ".Move", new ShortcutKey(Keys.Up), false);
            ToolBar.Add("~MoveDown", "MoveDown", null, null, ".Move", new ShortcutKey(Keys.Down), false);

            ToolBar.Add("~MoveFastLeft", "MoveFastLeft", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Left), false);
            ToolBar.Add("~MoveFastRight", "MoveFastRight", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Right), false);
            ToolBar.Add("~MoveFastUp", "MoveFastUp", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Up), false);
            ToolBar.Add("~MoveFastDown", "MoveFastDown", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Down), false);

            ToolBar.Add("~PageUp", "PageUp", null, null, ".Move", new ShortcutKey(Keys.PageUp), false);
            ToolBar.Add("~PageDown", "PageDown", null, null, ".Move", new ShortcutKey(Keys.PageDown), false);

            ToolBar.Add("~Grid", "Grid", null, ImageManager.Get("Grid"), "~TopView", new ShortcutKey(Keys.Control, Keys.G), false);

            ToolBar.Add("~DrawShape", "DrawShape", "~DrawShapeHelp", ImageManager.Get("ShapeLayer"), "~TopDrawShape", new ShortcutKey(Keys.Alt, Keys.S), false);
            ToolBar.Add("~DrawLines", "DrawLines", "~DrawLinesHelp", ImageManager.Get("LineLayer"), "~TopDrawShape", new ShortcutKey(Keys.Alt, Keys.L), false);
            ToolBar.Add("~ZoomPlus", "ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"), "~TopDrawShape", new ShortcutKey(Keys.Alt, Keys.Up), false);
            ToolBar.Add("~ZoomMinus", "ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"), "~TopDrawShape", new ShortcutKey(Keys.Alt, Keys.Down), false);
            ToolBar.Add("~Tools", "Tools", null, null, "~TopDrawShape", default(ShortcutKey), false);
            // Sets the favourite toolbar entries for the "Drawing" toolbar to the add point, draw
            // and draw line tools.
            ToolBar.SetFavs("Drawing", "AddPoint,Draw,DrawLine");

            // The drawing tools below sit in the "Tools" drop-down. The same shortcut is given
            // twice to each, where other entries take two different shortcuts.
            ToolBar.AddDrop("Tools", "~ToolsHelp");
            AddPointButton = ToolBar.Add("~AddPoint", "AddPoint", "~AddPointHelp", ImageManager.Get("AddPoint"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.L), new ShortcutKey(Keys.Control, Keys.Shift, Keys.L), true);
            AddPointButton.Hold = true;
            DrawButton = ToolBar.Add("~Draw", "Draw", "~DrawHelp", ImageManager.Get("Drawing"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), true);
            DrawButton.Hold = true;
            DrawLineButton = ToolBar.Add("~DrawLine", "DrawLine", "~DrawLineHelp", ImageManager.Get("DrawLine"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.P), new ShortcutKey(Keys.Control, Keys.Shift, Keys.P), true);
            DrawLineButton.Hold = true;
            DrawBoxButton = ToolBar.Add("~DrawBox", "DrawBox", "~DrawBoxHelp", ImageManager.Get("VectorRectangle"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.R), new ShortcutKey(Keys.Control, Keys.Shift, Keys.R), true);
            DrawBoxButton.Hold = true;
            DrawCircleButton = ToolBar.Add("~DrawCircle", "DrawCircle", "~DrawCircleHelp", ImageManager.Get("VectorCircle"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.C), new ShortcutKey(Keys.Control, Keys.Shift, Keys.C), true);
            DrawCircleButton.Hold = true;
            EraseButton = ToolBar.Add("~Erase", "Erase", "~EraseHelp", ImageManager.Get("Eraser"), ".Tools", "Tools", new ShortcutKey(Keys.Control, Keys.Shift, Keys.E), new ShortcutKey(Keys.Control, Keys.Shift, Keys.E), true);
            EraseButton.Hold = true;


            TraceButton = ToolBar.Add("~Trace", "Trace", "~TraceHelp", ImageManager.Get("Trace"), "~TopDrawShape", new ShortcutKey(Keys.Control, Keys.T));
            TraceButton.Hold = true;

            // Syncs button states with the viewer's starting tool and the scene's trace flag, then
            // sets the "Move" group for whichever control has focus now.
            UpdateTools();
            Tools_OnFocusChanged();

            MyPanelProperties.Control = MyScrollProperties;
            MyPanelProperties.TitleControl = MyPropertyTitle;
            MyPanelProperties.Text = new LangText("~Properties");


            MyScrollProperties.Bars = ScrollControlBars.Horizontal | ScrollControlBars.Vertical;
            MyScrollProperties.Control = MyProperties;


            // The viewer sits inside a ruler control. `MyDrawViewer_OnMove` and
            // `MyDrawViewer_OnMoveScroll` drive its pointer and scroll, and the arrow keys in
            // `OnBaseCmdKeyPressed` scroll it.
            MyPanelDrawViewer.Control = MyScrollImage;
            MyScrollImage.Control = MyDrawViewer;
            MyScrollImage.AutoCenter = true;
            
            MyPanelLayers.Control = MyScrollLayers;
            MyPanelLayers.Text = new LangText("~DrawingLayers");
            // These layer panel buttons send the same ids as the toolbar ("DrawShape",
            // "DrawLines"), so `MyPanelSelect` can pass them on to `OnToolBarSelect`.
            MyPanelLayers.AddButton("DrawShape", "~DrawShapeHelp", ImageManager.Get("ShapeLayer"));
            MyPanelLayers.AddButton("DrawLines", "~DrawLinesHelp", ImageManager.Get("LineLayer"));
            MyPanelLayers.OnSelect += MyPanelSelect;

            MyScrollLayers.Bars = ScrollControlBars.Vertical;
            MyScrollLayers.Control = MyLayers;

            MyLayers.Data = NewData;
            MyLayers.Refresh();

            // Layer selection reaches the form through `OnStyle`. Any selection made by
            // `SelectFirst` below therefore goes to `SetPropertyObject`.
            MyLayers.OnStyle += SetPropertyObject;
            MyLayers.OnShow += MyLayers_OnShow;

            // The property editor asks the form to save and restore scroll positions for each
            // edited object; see `MyPropertyScrollPositions`.
            MyProperties.OnSetScroll += MyProperties_OnSetScroll;
            MyProperties.OnGetScroll += MyProperties_OnGetScroll;

            MyLayers.SelectFirst();

            MyDrawViewer.OnMove += MyDrawViewer_OnMove;
            MyDrawViewer.OnMoveScroll += MyDrawViewer_OnMoveScroll;
            MyDrawViewer.OnRefreshLayers += MyDrawViewer_OnRefreshLayers;
            MyDrawViewer.OnSelectLayer += MyDrawViewer_OnSelectLayer;

            MinimumSize = new Size(400, 300);
            // Starts at an inner size of 840×500, which `LoadMax(true)` may then replace. The
            // window cannot shrink below 400×300.
            SetInnerSize(new Size(840, 500));
            LoadMax(true);


            OnResize(null);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so every panel and editor below
        /// already exists when the constructor wires them together.
        /// </summary>
        PanelManager MyPanelManager = new PanelManager("Draw");
        EditPanel MyPanelDrawViewer = new EditPanel();
        EditPanel MyPanelLayers = new EditPanel();
        RulerControl MyScrollImage = new RulerControl();
        EditPanel MyPanelProperties = new EditPanel();
        ScrollControl MyScrollProperties = new ScrollControl();
        ScrollControl MyScrollLayers = new ScrollControl();

        PropertyTitle MyPropertyTitle = new PropertyTitle();

        PropertyEditor MyProperties = new PropertyEditor();
        DrawingLayers MyLayers = new DrawingLayers();
        /// <summary>
        /// Scroll offset of the property editor, keyed by the edited object's `ToString()`. Objects
        /// with the same string share one saved position.
        /// </summary>
        Dictionary<string, Point> MyPropertyScrollPositions = new Dictionary<string, Point>();

        /// <summary>
        /// Scrolls the layer list so the shown item's bounds are visible.
        /// </summary>
        private void MyLayers_OnShow(NestItem Item)
        {
            MyScrollLayers.ShowBox(Item.Bounds);
        }

        /// <summary>
        /// The viewer reports the layer it selected as an object; it must be a `DrawingLayer`, or
        /// the cast throws.
        /// </summary>
        void MyDrawViewer_OnSelectLayer(object NewLayer)
        {
            MyLayers.SelectObject((DrawingLayer)NewLayer);
        }

        /// <summary>
        /// Used when the viewer has added or removed layers: the list is rebuilt first, because
        /// selecting a layer that is not yet listed would come too early.
        /// </summary>
        void MyDrawViewer_OnRefreshLayers(object NewLayer)
        {
            MyLayers.Refresh();
            MyLayers.SelectObject((DrawingLayer)NewLayer);
        }

        void MyPanelSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// Restores the property scroll position saved for the current object. It falls back to 0,0
        /// when nothing is being edited or no position was saved for it.
        /// </summary>
        void MyProperties_OnGetScroll()
        {
            if (MyProperties.GetObject() == null)
            {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
            }
            else
            {
                string Id = MyProperties.GetObject().ToString();
                if (MyPropertyScrollPositions.ContainsKey(Id))
                { 
                    Point P=MyPropertyScrollPositions[Id];
                    MyScrollProperties.HorizontalValue = P.X;
                    MyScrollProperties.VerticalValue = P.Y;
                }
                else
                {
                    MyScrollProperties.HorizontalValue = 0;
                    MyScrollProperties.VerticalValue = 0;
                }
            }
        }

        /// <summary>
        /// Saves the current scroll position under the edited object's key, overwriting any earlier
        /// entry. Nothing is saved while no object is edited.
        /// </summary>
        void MyProperties_OnSetScroll()
        {
            if (MyProperties.GetObject() != null)
            {
                string Id = MyProperties.GetObject().ToString();
                Point Value = new Point(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
                if (!MyPropertyScrollPositions.ContainsKey(Id))
                {
                    MyPropertyScrollPositions.Add(Id, Value);
                }
                else
                {
                    MyPropertyScrollPositions[Id] = Value;
                }
            }
        }

        /// <summary>
        /// Central point for changing the edited object: it updates the property editor, the
        /// viewer's current layer and the title strip together. Undo, redo, new and open all call
        /// it so the three stay in step.
        /// </summary>
        void SetPropertyObject(object Value1, string NewId)
        {
            // Only a different object is handed to the property editor, so selecting the same
            // object again does not reset it.
            if (MyProperties.GetObject() != Value1)
            {
                MyProperties.SetObject(Value1, NewId);
            }
            if (Value1 is DrawingLayer)
            {
                MyDrawViewer.CurrentLayer = (DrawingLayer)Value1;
                // For a layer, the title id becomes the layer's name, replacing the id that was
                // passed in.
                NewId = ((DrawingLayer)Value1).Name;
            }
            // Null clears the viewer's current layer and empties the title.
            if (Value1 == null)
            {
                MyDrawViewer.CurrentLayer = null;
                MyPropertyTitle.Name = default(LangText);
                MyPropertyTitle.Id = null;
                MyPropertyTitle.Image = null;
            }
            else
            {

                MyPropertyTitle.Id = NewId;
                // Objects that describe themselves supply their own image and name. Any other
                // object is titled with "~" plus its type name and has no image.
                if (Value1 is IEditableObject)
                {
                    MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
                    MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
                }
                else
                {
                    MyPropertyTitle.Image = null;
                    MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
                }
                MyPropertyTitle.Invalidate();
            }
            MyDrawViewer.Invalidate();
        }


        /// <summary>
        /// Forwards the viewer's scroll request unchanged to the ruler control.
        /// </summary>
        void MyDrawViewer_OnMoveScroll(int Value1, int Value2, int Value3)
        {
            MyScrollImage.MoveScroll(Value1, Value2, Value3);
        }

        void MyDrawViewer_OnMove(int Value1, int Value2)
        {
            MyScrollImage.MovePointer(Value1, Value2);
        }



        /// <summary>
        /// Runs on every focus change. The arrow key group is only enabled while the focused
        /// control can take key input.
        /// </summary>
        void Tools_OnFocusChanged()
        {
            RenderControl C = Tools.ActiveControl;
            ToolBar.Enable("Move", C is IKeyControl);
        }

        void MyPanelDrawViewer_OnSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// Reflects the viewer's current tool in the four hold buttons and the checked states of
        /// the tool entries. It also copies the scene's trace flag to the viewer, so call it after
        /// changing either.
        /// </summary>
        void UpdateTools()
        {
            AdjustButton.HoldValue = MyDrawViewer.Tool == DrawTools.Adjust;
            MoveButton.HoldValue = MyDrawViewer.Tool == DrawTools.MoveShape;
            RotateButton.HoldValue = MyDrawViewer.Tool == DrawTools.RotateShape;
            ScaleButton.HoldValue = MyDrawViewer.Tool == DrawTools.ScaleShape;
            MyDrawViewer.ShowTracing = MyMovie.Trace;

            ToolBar.SetCheck("Draw", MyDrawViewer.Tool == DrawTools.Draw, false);
            ToolBar.SetCheck("AddPoint", MyDrawViewer.Tool == DrawTools.AddPoint, false);
            ToolBar.SetCheck("DrawCircle", MyDrawViewer.Tool == DrawTools.DrawCircle, false);
            ToolBar.SetCheck("DrawBox", MyDrawViewer.Tool == DrawTools.DrawBox, false);
            ToolBar.SetCheck("Erase", MyDrawViewer.Tool == DrawTools.Erase, false);
            ToolBar.SetCheck("DrawLine", MyDrawViewer.Tool == DrawTools.DrawLine, false);
            ToolBar.SetCheck("Trace", MyMovie.Trace, false);
        }


        /// <summary>
        /// Unhooks the static focus event, disposes the viewer and the trace image, and clears the
        /// shared drawing undo history before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Tools.OnFocusChanged -= Tools_OnFocusChanged;
            MyDrawViewer.Dispose();
            LocalChange.DrawingUndo.Clear();
            if (MyTrace != null)
            {
                MyTrace.Dispose();
                MyTrace = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Toolbar shortcuts get the first chance at a key. An arrow key that no shortcut takes
        /// scrolls the image by 5 in that direction, for example Down moves the vertical value from
        /// 40 to 45. Any other key goes to the base class.
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            Tools.WriteLine(keyData);
            if (ToolBar.RunShortcut(keyData))
            {
                return true;
            }
            else
            {
                if (keyData.IsDown)
                {
                    MyScrollImage.VerticalValue += 5;
                    return true;
                }
                else if (keyData.IsUp)
                {
                    MyScrollImage.VerticalValue -= 5;
                    return true;
                }
                else if (keyData.IsLeft)
                {
                    MyScrollImage.HorizontalValue -= 5;
                    return true;
                }
                else if (keyData.IsRight)
                {
                    MyScrollImage.HorizontalValue += 5;
                    return true;
                }
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }

        /// <summary>
        /// Handles every command id from the toolbar and both panels. The switch runs with
        /// `Rendering` set false, and it is set back to true afterwards. Ids with no case do
        /// nothing.
        /// </summary>
        protected override void OnToolBarSelect(object Value1, string NewId)
        {
            Rendering = false;
            Tools.WriteLine(NewId);
            switch (NewId)
            {
                case "Open":
                    OpenDrawing();
                    break;
                // The new layer is added by the viewer, then the list is rebuilt and the new layer
                // selected, which also makes it the edited object.
                case "DrawShape":
                    DrawingLayer New;
                    New = MyDrawViewer.AddShapeLayer();
                    MyLayers.Refresh();
                    MyLayers.SelectObject(New);
                    break;
                case "DrawLines":
                    DrawingLayer New1;
                    New1 = MyDrawViewer.AddLinesLayer();
                    MyLayers.Refresh();
                    MyLayers.SelectObject(New1);
                    break;
                case "SaveAs":
                    SaveAs();
                    break;
                case "Quit":
                    Close();
                    break;
                // Zoom moves in steps of 10; from 100 "ZoomPlus" gives 110, and the label shows
                // "110%".
                case "ZoomPlus":
                    MyDrawViewer.Zoom += 10;
                    ZoomLabel.Text = new LangText(MyDrawViewer.Zoom + "%");
                    break;
                case "ZoomMinus":
                    MyDrawViewer.Zoom -= 10;
                    ZoomLabel.Text = new LangText(MyDrawViewer.Zoom + "%");
                    break;
                case "Resize":
                    ResizeDrawing();
                    break;
                // The current layer's name is taken before undoing, because the undo may swap
                // layer objects. The layer is then looked up again by name in the restored data.
                case "Undo":
                    {
                        string s = null;
                        if (MyDrawViewer.CurrentLayer!=null)
                        {
                            s = MyDrawViewer.CurrentLayer.Name;
                        }

                        object Item = LocalChange.DrawingUndo.RunUndo();
                        // An undo entry may return an array; only its first element is checked for
                        // a layer to refresh.
                        if (Item is object[] && ((object[])Item).Length > 0)
                        {
                            Item = ((object[])Item)[0];
                        }
                        if (Item is DrawingLayer)
                        {
                            ((DrawingLayer)Item).Refresh();
                        }
                        // After the layer is found again, the property editor and layer list are
                        // pointed at the viewer's data, which the undo may have replaced.
                        MyDrawViewer.CurrentLayer = FindCurrentLayer(MyDrawViewer.Data, s);
                        SetPropertyObject(MyDrawViewer.CurrentLayer, null);
                        MyLayers.Data = MyDrawViewer.Data;
                        MyLayers.Refresh();
                        AddInvalidate();
                    }
                    break;
                // Mirrors the Undo case, using `RunRedo`.
                case "Redo":
                    {
                        string s = null;
                        if (MyDrawViewer.CurrentLayer != null)
                        {
                            s = MyDrawViewer.CurrentLayer.Name;
                        }

                        object Item = LocalChange.DrawingUndo.RunRedo();
                        if (Item is object[] && ((object[])Item).Length > 0)
                        {
                            Item = ((object[])Item)[0];
                        }
                        if (Item is DrawingLayer)
                        {
                            ((DrawingLayer)Item).Refresh();
                        }
                        MyDrawViewer.CurrentLayer = FindCurrentLayer(MyDrawViewer.Data, s);
                        SetPropertyObject(MyDrawViewer.CurrentLayer, null);
                        MyLayers.Data = MyDrawViewer.Data;
                        MyLayers.Refresh();
                        AddInvalidate();
                    }
                    break;
                // The viewer makes new data; the property editor and layer list are then pointed
                // at it.
                case "New":
                    MyDrawViewer.New();
                    SetPropertyObject(MyDrawViewer.CurrentLayer, null);
                    MyLayers.Data = MyDrawViewer.Data;
                    MyLayers.Refresh();
                    break;
                case "MoveShape":
                case "RotateShape":
                case "ScaleShape":
                case "Adjust":
                case "Draw":
                case "DrawLine":
                case "DrawBox":
                case "DrawCircle":
                case "Erase":
                case "AddPoint":
                    // Each case label must match a `DrawTools` member name exactly, or
                    // `Enum.Parse` throws. The chosen tool is saved in the "DrawTool" setting.
                    MyDrawViewer.Tool = (DrawTools)Enum.Parse(typeof(DrawTools), NewId);
                    UpdateTools();
                    SoftwareSettings.SetString("DrawTool", NewId);
                    SoftwareSettings.Save();
                    break;
                // Toggles tracing on the scene itself, so the setting stays with the scene;
                // `UpdateTools` passes it to the viewer.
                case "Trace":
                    MyMovie.Trace = !MyMovie.Trace;
                    UpdateTools();
                    break;
                case "Grid":
                    {
                        // The grid dialog edits the drawing data directly, so the viewer is only
                        // redrawn afterwards.
                        DrawingGridForm Form = DrawingGridForm.Create(MyDrawViewer.Data);
                        Form.ShowDialog(this);
                        MyDrawViewer.Invalidate();
                        break;
                    }
            }
            Rendering = true;
        }

        /// <summary>
        /// The resize dialog returns width and height as percentages. 100 on both means no change.
        /// Otherwise the viewer scales by the ratio: 150 and 100 give `Scale(1.5, 1.0)`, and
        /// dividing by 100.0 keeps the fractional part.
        /// </summary>
        private void ResizeDrawing()
        {
            ResizeDrawingForm Form = ResizeDrawingForm.Create(MyMovie, MyDrawViewer.Data);
            Form.ShowDialog(Controls.HostControl);
            if (Form.NewImageWidth != 100 || Form.NewImageHeight != 100)
            {
                Controls.HostControl.Rendering = false;
                MyDrawViewer.Scale(Form.NewImageWidth / 100.0, Form.NewImageHeight / 100.0);
                Controls.HostControl.Rendering = true;
            }
        }

        /// <summary>
        /// Saves in one of two formats, chosen by the typed file name's ending. The chosen type
        /// becomes the dialog's starting filter next time (1 for hdrw, 2 for svg), and the folder
        /// is remembered. Nothing happens when there is no data or the dialog is cancelled.
        /// </summary>
        private void SaveAs()
        {
            if (MyDrawViewer.Data != null)
            {
                SaveFileDialog SaveDialog = new SaveFileDialog();
                SaveDialog.Filter = "Drawing (*.hdrw)|*.hdrw;|SVG (*.svg)|*.svg;";
                SaveDialog.FilterIndex = SoftwareSettings.GetInteger("DefaultDrawingExt", 1);
                // Errors while reading the saved folder are ignored, and the dialog opens in its
                // own default folder.
                try
                {
                    string LastDir = SoftwareSettings.GetString("LastSaveDir");
                    if (Directory.Exists(LastDir))
                    {
                        SaveDialog.InitialDirectory = LastDir;
                    }
                }
                catch { }
                SaveDialog.FileName = Lang.Get("Drawing") + SaveDialog.DefaultExt;
                DialogResult Result = SaveDialog.ShowDialog(Controls.HostControl);
                if (Result == DialogResult.OK)
                {

                    // The check ignores case, so "Plan.HDRW" is saved as hdrw; any other ending,
                    // including none, goes to SVG.
                    if (Tools.StringToLower(SaveDialog.FileName).EndsWith("hdrw"))
                    {
                        SoftwareSettings.SetInteger("DefaultDrawingExt", 1);
                    }
                    else
                    {
                        SoftwareSettings.SetInteger("DefaultDrawingExt", 2);
                    }

                    SoftwareSettings.SetString("LastSaveDir", Path.GetDirectoryName(SaveDialog.FileName));
                    SoftwareSettings.Save();

                    if (Tools.StringToLower(SaveDialog.FileName).EndsWith("hdrw"))
                    {
                        MyDrawViewer.Data.SaveDrarevex(SaveDialog.FileName);
                    }
                    else
                    {
                        MyDrawViewer.Data.SaveSVG(SaveDialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Loads an hdrw or SVG file in place of the current drawing and marks the work as unsaved.
        /// The folder is remembered as soon as a file is picked, before the load is attempted.
        /// </summary>
        private void OpenDrawing()
        {
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.Filter = "Drawing|*.hdrw;*.svg;";
            string LastDir = SoftwareSettings.GetString("LastImportDir");
            try
            {
                if (Directory.Exists(LastDir))
                {
                    OpenDialog.InitialDirectory = LastDir;
                }
            }
            catch { }
            if (DialogResult.OK == OpenDialog.ShowDialog(this))
            {
                SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(OpenDialog.FileName));
                SoftwareSettings.Save();
                try
                {
                    // hdrw files load at quality 100. SVG files ask for a quality first, and
                    // cancelling that dialog returns before anything is loaded or marked unsaved.
                    int NewQuality = 100;
                    if (Tools.StringToLower(OpenDialog.FileName).EndsWith("svg"))
                    {
                        ImportQualityForm QualityForm = ImportQualityForm.Create(MyMovie);
                        if (QualityForm.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        NewQuality = QualityForm.NewQuality;
                    }

                    DrawingData NewData = new DrawingData(OpenDialog.FileName, NewQuality);
                    MyDrawViewer.OpenData(NewData);
                    // A null name makes `FindCurrentLayer` skip its name search and fall back to
                    // the viewer's current layer or the last layer.
                    MyDrawViewer.CurrentLayer = FindCurrentLayer(MyDrawViewer.Data, null);
                    SetPropertyObject(MyDrawViewer.CurrentLayer, null);
                    MyLayers.Data = MyDrawViewer.Data;
                    MyLayers.Refresh();
                    AddInvalidate();
                    
                }
                catch (Exception e)
                {
                    // A failed load only shows the error text. The old drawing stays in the
                    // viewer, but the lines below still mark the work unsaved.
                    MessageForm.Show(this, Lang.Get("ErrorDrawing") + "\r\n\r\n" + e.Message, Lang.Get("Drawing"), "Drawing");
                }
                Rendering = false;
                LocalChange.Saved = false;
                Rendering = true;
            }
        }


        /// <summary>
        /// Picks the layer to select after the data changes. First it searches from the last layer
        /// back for one named `Name`. If none is found it looks for a layer that matches the
        /// viewer's current layer, and returns the last layer when there is none. For example, with
        /// layers A, B, C and no name match or current layer, it returns C. Empty data returns
        /// null.
        /// </summary>
        private DrawingLayer FindCurrentLayer(DrawingData NewData, string Name)
        {
            DrawingLayer Result = null;
            // Searching backwards means the last layer wins when two share a name.
            for (int t = NewData.Count - 1; t >= 0; t--)
            {
                if (NewData[t].Name == Name)
                {
                    return NewData[t];
                }
            }
            for (int t = NewData.Count - 1; t >= 0; t--)
            {
                if (MyDrawViewer.CurrentLayer == null)
                {
                    return NewData[t];
                }
                else if (NewData[t].Match(MyDrawViewer.CurrentLayer))
                {
                    return NewData[t];
                }
                // `Result` is set on the first pass only, which is the last layer, so it is what
                // is returned when nothing matches.
                if (Result == null)
                {
                    Result = NewData[t];
                }
            }
            return Result;
        }

        /// <summary>
        /// The drawing being edited. After New or Open this is the viewer's data, which may not be
        /// the object passed to `Create`.
        /// </summary>
        public DrawingData FinalDrawing
        {
            get
            {
                return MyDrawViewer.Data;
            }
        }

        /// <summary>
        /// The panel manager fills the form's inner area. Calls with null are used to lay the
        /// panels out again after new data.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            MyPanelManager.Bounds = InnerBounds;
            base.OnResize(e);
        }
    }
}
