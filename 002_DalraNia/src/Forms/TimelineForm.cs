/*
 * Hosts the timeline editor window: one shared form whose four panels (timeline strip, library,
 * properties and stage) edit one TimelineData that belongs to a parent Movie. SetData loads a
 * timeline into the stage editor, timeline strip, library viewer and property editor. The
 * constructor wires their events back into handlers on this form. Menu and panel-button ids are
 * dispatched by OnToolBarSelect, which adds library items, plays, zooms, aligns, undoes and
 * redoes. Selection and current time live in the per-movie LocalChange state, and GlobalChange
 * notifications keep the property title, selection box, undo buttons and saved time in step with
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Menus;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using DalraNia.Animation;
using DalraNia.Controls;
using DalraNia.Exporters;
using DalraNia.VectorDrawing;

namespace DalraNia.Forms
{
    /// <summary>
    /// Window that edits one timeline at a time and also acts as an IKeyControl, so shortcut ids
    /// can be offered to the stage editor and its ancestors. Most multi-step updates set Rendering
    /// to false first and back to true at the end.
    /// </summary>
    class TimelineForm : RenderForm, IKeyControl
    {
        /// <summary>
        /// Lays out the four edit panels; OnResize gives it the form's inner bounds.
        /// </summary>
        PanelManager MyPanelManager = new PanelManager("Timeline");
        EditPanel MyPanelTimeLine = new EditPanel();
        EditPanel MyPanelLibrary = new EditPanel();
        EditPanel MyPanelProperties = new EditPanel();
        EditPanel MyPanelMovie = new EditPanel();
        RulerControl MyScrollMovie = new RulerControl();
        /// <summary>
        /// Created in the constructor rather than inline; SetData points its TimeLine at the movie
        /// that MyMovie has just loaded.
        /// </summary>
        TimelineScroll MyScrollTimeLine;
        PropertyTitle MyPropertyTitle = new PropertyTitle();
        ScrollControl MyScrollProperties = new ScrollControl();
        ScrollControl MyScrollLibrary = new ScrollControl();
        /// <summary>
        /// Stage editor: holds the TimelineData being edited (MyMovie.Movie) and its zoom. Most
        /// selection and time lookups go through LocalChange.Get(MyMovie.Movie).
        /// </summary>
        MovieEditor MyMovie;
        PopupMenu SortMenu = new PopupMenu();
        PropertyEditor MyProperties = new PropertyEditor();
        LibraryViewer MyLibrary;
        /// <summary>
        /// Timeline given to the last SetData. Its LastFrame follows the current time, so loading
        /// it again returns to the same frame.
        /// </summary>
        TimelineData MyData;
        PanelLabel ZoomLabel;
        /// <summary>
        /// Movie whose library holds the items. SetData moves the Library.OnRename handler along
        /// with it.
        /// </summary>
        Movie MyParentMovie;
        /// <summary>
        /// The one open instance used by Create. The Disposed handler clears it, so after the
        /// window closes the next Create builds a fresh form.
        /// </summary>
        static TimelineForm MyForm;
        /// <summary>
        /// Last horizontal offset reported by the timeline scroller. It is kept so that time
        /// changes can redraw the panel's time header at the same offset.
        /// </summary>
        int TimelineScrollOffsetX;
        /// <summary>
        /// Scroll position of the property editor for each edited object, keyed by the object's
        /// ToString(). Objects that print the same text share one entry.
        /// </summary>
        Dictionary<string, Point>MyPropertyScrollPositions = new Dictionary<string, Point>();
        /// <summary>
        /// Returns the single form and builds it on first use. If the form already exists, the new
        /// timeline and movie are loaded into it with SetData and LoadMax runs again; no second
        /// window is opened.
        /// </summary>
        public static TimelineForm Create(TimelineData NewData, Movie NewMovie)
        {
            if (MyForm == null)
            {
                MyForm = new TimelineForm(NewData, NewMovie);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetData(NewData, NewMovie);
                MyForm.LoadMax();
            }

            return MyForm;
        }

        /// <summary>
        /// Lets Create know that the shared form is gone.
        /// </summary>
        static void MyForm_Disposed(object sender, EventArgs e) { MyForm = null; }

        /// <summary>
        /// Switches every panel to another timeline. The undo history of the new data is attached
        /// first. TimeLine.Movie is read from MyMovie after Load, so it is the newly loaded movie.
        /// The stored time is restored only after the strip has that movie, so ScrollToTime works
        /// on the new content.
        /// </summary>
        public void SetData(TimelineData NewData, Movie NewMovie)
        {
            MyProperties.SetUndoHistory(LocalChange.Get(NewData).Undo);
            MyData = NewData;
            // The rename handler is removed from the previous library before the new one is
            // subscribed. A form reused through Create therefore keeps one handler per library
            // instead of stacking them.
            if (MyParentMovie != null) { MyParentMovie.Library.OnRename -= new VStringString(Library_OnRename); }
            MyParentMovie = NewMovie;
            if (MyParentMovie != null) { MyParentMovie.Library.OnRename += new VStringString(Library_OnRename); }
            MyMovie.Load(NewData);
            MyScrollTimeLine.TimeLine.Movie = MyMovie.Movie;
            MyScrollTimeLine.TimeLine.Refresh();
            // The property panel starts on the timeline itself, with no id.
            SetPropertyObject(MyMovie.Movie, null);
            MyLibrary.Library = NewMovie.Library;
            MyLibrary.Refresh();
            // Both panel captions show the timeline's name in the library; Library_OnRename keeps
            // them in step.
            MyPanelMovie.Text = new LangText(NewMovie.Library.GetName(NewData));
            MyPanelTimeLine.Text = MyPanelMovie.Text;
            // Jumps to the time stored in LastFrame. GlobalChange_OnItemChanged updates LastFrame
            // on each TimelineTime change.
            MyData.MoveToTime(MyData.LastFrame);
            MyScrollTimeLine.ScrollToTime();
            // Called with null so the panel manager is laid out again for the new content.
            OnResize(null);
        }

        /// <summary>
        /// Changes the captions only when the first name equals the current caption. Example: an
        /// event carrying 'Intro' and 'Start' while 'Intro' is shown sets both captions to 'Start'.
        /// An event for any other name leaves them alone.
        /// </summary>
        void Library_OnRename(string Value1, string Value2)
        {
            if (Value1 == MyPanelTimeLine.Text.Value)
            {
                MyPanelMovie.Text = new LangText(Value2);
                MyPanelTimeLine.Text = MyPanelMovie.Text;
            }
        }

        /// <summary>
        /// Builds the panels, menus and event wiring, then loads the first timeline. SetData is
        /// called only after MyMovie, MyScrollTimeLine and MyLibrary exist and every handler is
        /// attached, because it uses all three. UpdateToolbar and sizing follow once the data is in
        /// place.
        /// </summary>
        public TimelineForm(TimelineData NewData, Movie NewMovie) : base(true, false) 
        {
            MyMovie = new MovieEditor();
            MyScrollTimeLine = new TimelineScroll();
            MyLibrary = new LibraryViewer(true);
            Text = Lang.Get("Timeline");
            Icon = ImageManager.GetIconFromImage("Timeline");
            Controls.Add(MyPanelManager);
            // Hands the four panels to the manager, which places them inside InnerBounds on each
            // resize.
            MyPanelManager.SetControls(MyPanelTimeLine, MyPanelLibrary, MyPanelMovie, MyPanelProperties);
            MyPanelTimeLine.Control = MyScrollTimeLine;
            MyPanelTimeLine.Text = new LangText("~Timeline");
            MyPanelTimeLine.AddButton("AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"));
            // Panel buttons send their ids through MyPanelSelect into OnToolBarSelect, so
            // 'AddLayer' here runs the same case as the Layer menu item.
            MyPanelTimeLine.OnSelect += new VString(MyPanelSelect);
            // OnTime sets the current time from the panel's time header. ShowTimeline(0, 0) draws
            // that header at offset 0 and time 0 until the first scroll or time change.
            MyPanelTimeLine.OnTime += new VObjectInt(MyPanelTimeLine_OnTime);
            MyPanelTimeLine.ShowTimeline(0, 0);
            MyPanelMovie.Control = MyScrollMovie;
            MyPanelMovie.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
            // Zoom label, 50 wide, placed between the two repeat buttons. OnToolBarSelect rewrites
            // it after each zoom step.
            ZoomLabel = MyPanelMovie.AddLabel(50);
            ZoomLabel.Text = new LangText(MyMovie.Zoom + "%");
            MyPanelMovie.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
            MyPanelMovie.Text = new LangText("Timeline");
            // The stage and property panels share one handler. 'EditTimeline' from the property
            // panel shows the timeline itself in the property editor.
            MyPanelMovie.OnSelect += new VString(MyPanelMovie_OnSelect);
            MyPanelProperties.OnSelect += new VString(MyPanelMovie_OnSelect);
            MyPanelProperties.Control = MyScrollProperties;
            MyPanelProperties.TitleControl = MyPropertyTitle;
            MyPanelProperties.Text = new LangText("~Properties");
            MyPanelProperties.AddButton("EditTimeline", "~EditTimeline", ImageManager.Get("Timeline"));
            MyPanelLibrary.Control = MyScrollLibrary;
            MyPanelLibrary.Text = new LangText("~Library");
            MyPanelLibrary.AddButton("AddFolder", "~Folder", "~FolderHelp", ImageManager.Get("AddFolder"));
            MyPanelLibrary.AddButton("Import", "~Import", "~ImportHelp", ImageManager.Get("Import"));
            // OnToolBarSelect stores the sort menu ids in the 'LibarySort' setting, and UpdateSort
            // ticks the item whose id matches the saved value.
            SortMenu.AddItem(new RenderMenuItem("~SortAlphabetically", "SortAlphabetically", null, new VObjectString(OnToolBarSelect)));
            SortMenu.AddItem(new RenderMenuItem("~SortType", "SortType", null, new VObjectString(OnToolBarSelect)));
            SortMenu.AddItem(new RenderMenuItem("~SortNone", "SortNone", null, new VObjectString(OnToolBarSelect)));
            MyPanelLibrary.AddMenu("Sort", "~SortHelp", ImageManager.Get("Sort"), SortMenu);
            UpdateSort();
            MyPanelLibrary.OnSelect += new VString(MyPanelSelect);
            MyMovie.OnMove += new VIntInt(MyMovie_OnMove);
            MyMovie.OnMoveScroll += new VIntIntInt(MyMovie_OnMoveScroll);
            MyScrollLibrary.Bars = ScrollControlBars.Vertical;
            MyScrollLibrary.Control = MyLibrary;
            MyLibrary.OnAddSprite += new VObjectString(MyLibrary_OnAddSprite);
            MyLibrary.OnStyle += new VObjectString(SetPropertyObject);
            MyLibrary.OnDelete += new VObject(MyLibrary_OnDelete);
            MyLibrary.OnInUse += new BoolObject(MyLibrary_OnInUse);
            // The second argument is the id that later reaches OnToolBarSelect; for example, 'New'
            // there runs NewMovie.
            ToolBar.Add("~New", "New", "~NewTimelineHelp", ImageManager.Get("Document"),
                "~TopFile", new ShortcutKey(Keys.Control, Keys.N), true);
            ToolBar.Add(CommonMenus.Close, "~TopFile");
            ToolBar.Add(CommonMenus.Undo, "~TopEdit");
            ToolBar.Add(CommonMenus.Redo, "~TopEdit");
            ToolBar.Add(CommonMenus.Cut, "~TopEdit");
            ToolBar.Add(CommonMenus.Copy, "~TopEdit");
            ToolBar.Add(CommonMenus.Paste, "~TopEdit");
            ToolBar.Add(CommonMenus.Move, "~TopEdit");
            ToolBar.Add(CommonMenus.Rotate, "~TopEdit");
            ToolBar.Add(CommonMenus.Resize, "~TopEdit");
            ToolBar.Add(CommonMenus.Delete, "~TopEdit");
            ToolBar.Add(CommonMenus.Rename, "~TopEdit");
            ToolBar.Add(CommonMenus.Duplicate, "~TopEdit");
            ToolBar.Add(CommonMenus.SelectAll, "~TopEdit");
            ToolBar.Add("~ZoomPlus", "ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"), "~TopView", new ZalneMex.Menus.ShortcutKey(Keys.Alt, Keys.Up), false);
            ToolBar.Add("~ZoomMinus", "ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"), "~TopView", new ShortcutKey(Keys.Alt, Keys.Down), false);
            ToolBar.Add("~Grid", "Grid", null, ImageManager.Get("Grid"), "~TopView", new ShortcutKey(Keys.Control, Keys.G), false);
            ToolBar.Add("~Guides", "Guides", "~GuidesHelp", ImageManager.Get("Guides"), "~TopView", new ShortcutKey(Keys.Control, Keys.Shift, Keys.G), false);
            ToolBar.Add("~ClearGuides", "ClearGuides", "~ClearGuidesHelp", null, "~TopView", default(ShortcutKey), false);
            ToolBar.AddCheckMenu("~ShowRulers", "ShowRulers", ImageManager.Get("Ruler"), "~TopView", new ShortcutKey(Keys.Control, Keys.R), new ShortcutKey(Keys.Alt, Keys.R), false);
            ToolBar.Add("~Play", "Play", "~PlayTimelineHelp", ImageManager.Get("Play"), "~TopMovie", new ShortcutKey(Keys.F5));
            ToolBar.Add("~PlayFromFrame", "PlayFromFrame", "~PlayFromFrameHelp", ImageManager.Get("Play"), "~TopMovie", new ShortcutKey(Keys.Shift, Keys.F5), false);
            ToolBar.Add("~Layer", "AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"), "~TopMovie", new ShortcutKey(Keys.Control, Keys.L), false);
            ToolBar.Add("~Folder", "AddFolder", "~FolderHelp", ImageManager.Get("AddFolder"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.Shift, Keys.F), false);
            ToolBar.Add("~Import", "Import", "~ImportHelp", ImageManager.Get("Import"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.I), false);
            ToolBar.Add("~ClipArt", "ClipArt", "~ClipArtHelp", ImageManager.Get("ClipArt"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.Shift, Keys.C), true);
            ToolBar.Add("~Shapes", "Shapes", null, null, "~TopLibrary", default(ShortcutKey), false);
            ToolBar.SetFavs("Timeline", "AddBox,AddCircle,AddTriangle");
            ToolBar.AddDrop("MoreShapes", "~MoreShapesHelp");
            // Each shape name serves as a language key, an icon name and the suffix of its command
            // id.
            string[] ShapeNames = new string[]{ "Box", "Circle", "Line", "Triangle", "RoundBox", 
                "RightTriangle", "Star", "Segment", "Donut", "DonutSegment", "Arrow", "Plus", "Diamond", "RegularShape", "RegularBorder", "Tear", "Stamp"};
            // Bubble sort by translated name, so the shapes menu is alphabetical in the language
            // active at construction. Passes repeat until one pass makes no swap. Example:
            // translations in the order B, A, C take one pass to become A, B, C, and a second pass
            // with no swaps ends the loop.
            bool IsSorting = false;
            string SortTemp;
            do
            {
                IsSorting = false;
                for (int m = 0; m < ShapeNames.Length - 1; m++)
                {
                    if (String.Compare(Lang.Get(ShapeNames[m]), Lang.Get(ShapeNames[m + 1])) > 0)
                    {
                        SortTemp = ShapeNames[m];
                        ShapeNames[m] = ShapeNames[m + 1];
                        ShapeNames[m + 1] = SortTemp;
                        IsSorting = true;
                    }
                }
            }
            while (IsSorting);
            for (int m = 0; m < ShapeNames.Length; m++)
            {
                // 'Box' becomes 'Rectangle' in the command id and icon name but not in the label
                // or help key. Box gives AddRectangle and RoundBox gives AddRoundRectangle, and
                // OnToolBarSelect maps these to AddBox and AddRoundBox.
                ToolBar.Add("~" + ShapeNames[m], "Add" + ShapeNames[m].Replace("Box", "Rectangle"), "~" + ShapeNames[m] + "Help", 
                    ImageManager.Get(ShapeNames[m].Replace("Box", "Rectangle")), ".Shapes", "MoreShapes");
            }
            ToolBar.Add("~Objects", "Objects", null, null, "~TopLibrary", default(ShortcutKey), false);
            ToolBar.AddDrop("MoreObjects", "~MoreObjectsHelp");
            ToolBar.Add("~Drawing", "Drawing", "~DrawingHelp", ImageManager.Get("Drawing"), ".Objects", "MoreObjects",
                new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), true);
            ToolBar.Add("~Image", "AddImage", "~ImageHelp", ImageManager.Get("Image"), ".Objects", "MoreObjects",
                new ShortcutKey(Keys.Control, Keys.Shift, Keys.I), new ShortcutKey(Keys.Control, Keys.Shift, Keys.I), true);
            ToolBar.Add("~Text", "AddText", "~TextHelp", ImageManager.Get("Text"), ".Objects", "MoreObjects",
                new ShortcutKey(Keys.Control, Keys.Shift, Keys.T), new ShortcutKey(Keys.Control, Keys.Shift, Keys.T), true);
            // Object types offered under Objects. Each name gives the label key, help key, icon
            // name and an 'Add' plus name command id, which OnToolBarSelect handles.
            string[] ObjectsArray = new string[]{ "TextBox", "Timeline", "Button","ToggleButton", "Link", "ImageViewer", "ImageSequence",
                "Page", "InputText", "InputPassword", 
                "InputHidden", "InputMultilineText",
                "InputCheckbox", "InputOption", "Sound", "SoundLink",
                "Video", "YouTube", "Vimeo", "HTML"};
            // When Tools.IsVersion4 is true, the list shrinks to the two sound entries.
            if (Tools.IsVersion4)
            {
                 ObjectsArray = new string[]{ "Sound", "SoundLink" };
            }
            for (int m = 0; m < ObjectsArray.Length; m++)
            {
                ToolBar.Add("~" + ObjectsArray[m], "Add" + ObjectsArray[m], "~" + ObjectsArray[m]+"Help", 
                    ImageManager.Get(ObjectsArray[m]), ".Objects", "MoreObjects");
            }
            ToolBar.Add("~ScriptFile", "ScriptFile", "~ScriptFileHelp", ImageManager.Get("Script"), "~TopLibrary", default(ShortcutKey), false);
            ToolBar.Add("~CSSFile", "CSSFile", "~CSSFileHelp", ImageManager.Get("CSSFile"), "~TopLibrary", default(ShortcutKey), false);
            ToolBar.Add("~XMLFile", "XMLFile", "~XMLFileHelp", ImageManager.Get("XMLFile"), "~TopLibrary", default(ShortcutKey), false);
            ToolBar.Add("~EditTimeline", "EditTimeline", "~EditTimelineHelp", null, "~TopMovie",
                new ShortcutKey(Keys.Control, Keys.M), false);
            ToolBar.Add("~Timeline", "Timeline", null, null, "~TopMovie", default(ShortcutKey), false);
            ToolBar.Add("~TimelineStart", "TimelineStart", null, null, ".Timeline",
                new ShortcutKey(Keys.Alt, Keys.Home), false);
            ToolBar.Add("~TimelineBackward", "TimelineBackward", null, null, ".Timeline",
                new ShortcutKey(Keys.Alt, Keys.Left), false);
            ToolBar.Add("~TimelineForward", "TimelineForward", null, null, ".Timeline",
                new ShortcutKey(Keys.Alt, Keys.Right), false);
            ToolBar.Add("~TimelineEnd", "TimelineEnd", null, null, ".Timeline",
                new ShortcutKey(Keys.Alt, Keys.End), false);
            // MyLibrary_OnAddSprite reads this scroller's centre to place new sprites.
            MyScrollMovie.AutoCenter = true;
            MyScrollMovie.Control = MyMovie;
            MyScrollProperties.Bars = ScrollControlBars.Both;
            MyScrollProperties.Control = MyProperties;
            // The property editor asks this form to save and restore its scroll offsets, which are
            // kept in MyPropertyScrollPositions.
            MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
            MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);
            MyScrollTimeLine.OnEditSprite += new VSprite(MyScrollTimeLine_OnEditSprite);
            MyScrollTimeLine.OnEditFrame += new VEmpty(MyScrollTimeLine_OnEditFrame);
            MyScrollTimeLine.OnDropLibraryItem += new VObjectObject(MyScrollTimeLine_OnDropLibraryItem);
            MyScrollTimeLine.TimeLine.Refresh();
            MyScrollTimeLine.OnScroll += new VInt(MyScrollTimeLine_OnScroll);
            MyProperties.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
            MyProperties.OnCustomEdit += new ObjectObject(MyProperties_OnCustomEdit);
            MyLibrary.OnShow += new VNestItem(MyLibrary_OnShow);
            // Static GlobalChange notifications drive the property title, selection box, saved
            // time and undo buttons; see the two handlers that receive them.
            GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            MyMovie.OnDelete += new VEmpty(MyMovie_OnDelete);
            MyMovie.OnDuplicate += new VEmpty(MyMovie_OnDuplicate);
            MyMovie.OnTransform += new VEmpty(MyMovie_OnTransform);
            MyMovie.OnEdit += new VEmpty(MyMovie_OnEdit);
            MyMovie.OnEditMovie += new VEmpty(MyMovie_OnEditMovie);
            MyMovie.OnMoveSprite += new VString(MyMovie_OnMoveSprite);
            MyMovie.OnDropSprite += new VStringIntInt(MyMovie_OnDropSprite);
            Tools.OnFocusChanged += new VEmpty(Tools_OnFocusChanged);
            // First load. It also sets the captions and the current time for the initial data.
            SetData(NewData, NewMovie);
            UpdateToolbar();
            // Sets the default inner size of 940 by 600 and a minimum of 400 by 300. LoadMax runs
            // after these defaults are set.
            SetInnerSize(new Size(940, 600));
            MinimumSize = new Size(400, 300);
            LoadMax(false, true);
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Tools.Track(Tools.PlatformCode + "Timeline");
        }

        /// <summary>
        /// Sets the current time from the timeline panel header, then scrolls the strip so that
        /// time is visible.
        /// </summary>
        void MyPanelTimeLine_OnTime(object Value1, int Value2)
        {
            LocalChange.Get(MyMovie.Movie).Time = Value2;
            MyScrollTimeLine.ScrollToTime();
        }

        /// <summary>
        /// Stores the strip's horizontal offset and redraws the panel header at that offset with
        /// the current time, so the header and the strip stay aligned.
        /// </summary>
        void MyScrollTimeLine_OnScroll(int Value)
        {
            TimelineScrollOffsetX = Value;
            MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
        }

        /// <summary>
        /// Only the window title is read again from Lang here. Panel captions, menu labels and the
        /// sorted shape order are not changed.
        /// </summary>
        void DalreTo_OnLanguageChanged()
        {
            Text = Lang.Get("Timeline");
        }

        public TimelineData Data { get { return MyData; } }

        /// <summary>
        /// Ticks the sort menu item whose Id equals the saved 'LibarySort' setting and unticks the
        /// others. The default is 'SortNone' when nothing is saved.
        /// </summary>
        void UpdateSort()
        {
            String SortId = SoftwareSettings.GetString("LibarySort", "SortNone");
            for (int m = 0; m < SortMenu.Count; m++)
            {
                SortMenu[m].Checked = (SortMenu[m].Id == SortId);
            }
        }

        void MyMovie_OnEditMovie()
        {
            SetPropertyObject(MyMovie.Movie,null);
        }

        /// <summary>
        /// A library item dropped on the timeline is turned into its library name and added through
        /// MyLibrary_OnAddSprite, so it lands at the centre of the visible stage.
        /// </summary>
        void MyScrollTimeLine_OnDropLibraryItem(object Value1, object Value2)
        {
            string NewName = MyParentMovie.Library.GetName((ILibraryItem)Value2);
            MyLibrary_OnAddSprite(null, NewName);
        }

        /// <summary>
        /// Answers the library viewer's in-use query by asking the parent movie, with InUse's
        /// second argument set to false.
        /// </summary>
        bool MyLibrary_OnInUse(object Value)
        {
            ILibraryItem Item = (ILibraryItem)Value;
            return MyParentMovie.InUse(Item, false);
        }

        /// <summary>
        /// Restores the property editor's scroll position for the object it now shows. With no
        /// object, or with an object that has no stored entry, the scroll resets to 0,0.
        /// </summary>
        void MyProperties_OnGetScroll()
        {
            if (MyProperties.GetObject() == null)
            {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
                return;
            }
            // The key is ToString(), the same key MyProperties_OnSetScroll writes.
            string PropertyName = (MyProperties.GetObject().ToString());
            if (MyPropertyScrollPositions.ContainsKey(PropertyName))
            {
                Point Location = MyPropertyScrollPositions[PropertyName];
                MyScrollProperties.HorizontalValue = Location.X;
                MyScrollProperties.VerticalValue = Location.Y;
            }
            else
            {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
            }
        }

        /// <summary>
        /// Records the current property scroll offsets under the shown object's ToString(), adding
        /// a new entry or overwriting the old one. Nothing is stored while no object is shown.
        /// </summary>
        void MyProperties_OnSetScroll()
        {
            if (MyProperties.GetObject() != null)
            {
                string PropertyName = (MyProperties.GetObject().ToString());
                Point Location = new Point(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
                if (MyPropertyScrollPositions.ContainsKey(PropertyName) == false)
                {
                    MyPropertyScrollPositions.Add(PropertyName, Location);
                }
                else
                {
                    MyPropertyScrollPositions[PropertyName] = Location;
                }
            }
        }

        /// <summary>
        /// Shows the library item behind an edited sprite, with its name as id. If the sprite's
        /// ItemName is not found in the library, the timeline is shown instead.
        /// </summary>
        void MyScrollTimeLine_OnEditSprite(Sprite NewSprite)
        {
            ILibraryItem Item = MyParentMovie.Library[NewSprite.ItemName];
            if (Item != null)
            {
                SetPropertyObject(Item, NewSprite.ItemName);
            }
            else
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }

        /// <summary>
        /// Shows the selected frame with its time as id, or the timeline when no frame is selected.
        /// </summary>
        void MyScrollTimeLine_OnEditFrame()
        {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null)
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
            else
            {
                SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
            }
        }

        /// <summary>
        /// Forwards stage scrolling to the ruler scroller so it follows the stage editor.
        /// </summary>
        void MyMovie_OnMoveScroll(int Value1, int Value2, int Value3)
        {
            MyScrollMovie.MoveScroll(Value1, Value2, Value3);
        }

        /// <summary>
        /// Forwards the stage pointer position to the ruler scroller.
        /// </summary>
        void MyMovie_OnMove(int Value1, int Value2)
        {
            MyScrollMovie.MovePointer(Value1, Value2);
        }

        /// <summary>
        /// A focus change alters which control's key abilities the toolbar reflects, so the toolbar
        /// is recomputed.
        /// </summary>
        void Tools_OnFocusChanged()
        {
            UpdateToolbar();
        }

        /// <summary>
        /// Stage and property panel buttons are run as menu commands.
        /// </summary>
        void MyPanelMovie_OnSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// A sprite dropped on the stage is placed at the drop coordinates reported by the stage
        /// editor.
        /// </summary>
        void MyMovie_OnDropSprite(string Value1, int Value2, int Value3)
        {
            AddToTimeline(Value1, Value2, Value3);
        }

        /// <summary>
        /// Scrolls the library list until the given item's bounds are visible.
        /// </summary>
        void MyLibrary_OnShow(NestItem Item)
        {
            MyScrollLibrary.ShowBox(Item.Bounds);
        }

        void MyPanelSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }

        /// <summary>
        /// Opens a dialog editor for a property value and returns the value to store. The incoming
        /// Value is returned when nothing changed. A different object is returned only when a
        /// dialog produced a changed result.
        /// </summary>
        object MyProperties_OnCustomEdit(object Value)
        {
            // A timeline value switches this whole form to that timeline and is returned
            // unchanged.
            if (Value is TimelineData)
            {
                TimelineData Movie = (TimelineData)Value;
                SetData(Movie, MyParentMovie);
                return Movie;
            }
            // A null value counts as a drawing: a new DrawingData for the current movie becomes
            // the starting point.
            if ((Value == null) || (Value is DrawingData))
            {
                DrawingData StartDrawing = (DrawingData)Value;
                if (StartDrawing == null)
                {
                    StartDrawing = new DrawingData(MyMovie.Movie);
                }
                DrawingData CurrentDrawing = StartDrawing;
                DrawingData FinalDrawing = null;
                // The dialog receives StartDrawing.Duplicate(), and its FinalDrawing is then
                // compared with the starting object by Match.
                DrawingForm DrawingForm = DrawingForm.Create(StartDrawing.Duplicate(), MyMovie.Movie);
                DrawingForm.ShowDialog(this);
                FinalDrawing = DrawingForm.FinalDrawing;
                // Only a drawing that no longer matches marks the project unsaved and is returned.
                // A matching drawing falls through to return the original value, so a null start
                // with an unchanged new drawing returns null.
                if (FinalDrawing.Match(CurrentDrawing) == false)
                {
                    LocalChange.Saved = false;
                    return FinalDrawing;
                }
            }
            else if (Value is RenderImage)
            {
                RenderImage StartImage = (RenderImage)Value;
                string ImageTitle = Lang.Get("Image");
                ImageForm ImageForm = ImageForm.Create(MyMovie.Movie, StartImage, ImageTitle);
                ImageForm.ShowDialog(this);
                RenderImage FinalImage = ImageForm.FinalImage;
                // Images are compared by reference, so any new image object from the dialog counts
                // as a change.
                if (FinalImage != StartImage)
                {
                    return FinalImage;
                }
            }
            else if (Value is ImageList)
            {
                ImageList List = (ImageList)Value;
                ImageListForm Form = ImageListForm.Create(MyParentMovie.Library, List);
                DialogResult Answer = Form.ShowDialog(this);
                ImageList Result = List;
                // The edited list is taken only on OK. After a cancel, Result still refers to the
                // original list, so the original is returned.
                if (Answer == DialogResult.OK) 
                {
                    Result = Form.FinalList;
                }
                if (Result != List)
                {
                    return Result;
                }
            }
            else if (Value is OptionList)
            {
                OptionList List = (OptionList)Value;
                OptionListForm Form = OptionListForm.Create(MyMovie.Movie.Library, List);
                DialogResult Answer = Form.ShowDialog(this);
                OptionList Result = List;
                if (Answer == DialogResult.OK)
                {
                    // As with image lists, only OK replaces the option list, and a result that is
                    // the same object is returned as the original.
                    Result = Form.FinalList;
                }
                if (Result != List)
                {
                    return Result;
                }
            }
            else if (Value is Byte[])
            {
                // The sound dialog is shown, but nothing is read back from it, so the byte array
                // is returned as it came.
                SoundForm SoundForm = SoundForm.Create((Byte[])Value);
                SoundForm.ShowDialog(this);
            }
            return Value;
        }

        /// <summary>
        /// Builds the choice list for a custom property. Slot 0 is left null, and one further slot
        /// follows for each bitmap item in the parent library, in library order. Example: a library
        /// holding a sound, bitmap 'Sky' and bitmap 'Sea' gives [null, 'Sky', 'Sea']. An empty
        /// library gives a single null entry.
        /// </summary>
        string[] MyProperties_OnCustomChoice(string Value1)
        {
            Library Lib = MyParentMovie.Library;
            List<string> ImageList = new List<string>();
            for (int i = 0; i < Lib.Count; i++)
            {
                // Lib[i] gives the name at index i and Lib[name] gives the item, so each item is
                // looked up by its name to test its type.
                if (Lib[Lib[i]] is BitmapItem)
                {
                    ImageList.Add(Lib[i]);
                }
            }
            String[] Choices = new string[1 + ImageList.Count];
            for (int i = 0; i < ImageList.Count; i++)
            {
                Choices[i + 1] = ImageList[i];
            }
            return Choices;
        }

        /// <summary>
        /// Runs when the stage asks to edit. With no selected frame, the timeline is shown.
        /// Otherwise the first call shows the library item used by the selected frame's sprite. A
        /// repeat call, while that item is already shown, switches to the frame itself with its
        /// time as id. If the sprite's item is missing from the library, nothing changes.
        /// </summary>
        void MyMovie_OnEdit()
        {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null)
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
            else
            {
                ILibraryItem Item = MyParentMovie.Library[LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName];
                if (Item != null)
                {
                    if (MyProperties.GetObject() != Item)
                    {
                        SetPropertyObject(Item, LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName);
                    }
                    else
                    {
                        SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
                    }
                }
            }
        }

        void MyMovie_OnMoveSprite(string Value1)
        {
            MyScrollTimeLine.TimeLine.MoveSprite(Value1);
        }

        void MyMovie_OnDelete()
        {
            MyScrollTimeLine.TimeLine.DeleteFrame();
        }

        void MyMovie_OnTransform()
        {
            Transform();
        }

        void MyMovie_OnDuplicate()
        {
            MyScrollTimeLine.TimeLine.Duplicate();
        }

        /// <summary>
        /// Central way to change what the property editor and its title show. SetObject is called
        /// only when the object differs, so passing the same object keeps the editor as it is but
        /// still refreshes the title's id, name and image. Rendering is off while both are updated.
        /// </summary>
        void SetPropertyObject(object Value1, string NewId)
        {
            this.Rendering = false;
            if (MyProperties.GetObject() != Value1)
            {
                MyProperties.SetObject(Value1, NewId);
            }
            // A null object clears the title's name, id and image.
            if (Value1 == null)
            {
                MyPropertyTitle.Name = new LangText();
                MyPropertyTitle.Id = null;
                MyPropertyTitle.Image = null;
            }
            else
            {
                MyPropertyTitle.Id = NewId;
                // Editable objects supply their own name and image. Any other type gets a language
                // key built from its type name, such as '~Frame' for a Frame, and no image.
                if (Value1 is IEditableObject)
                {
                    MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
                    MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
                }
                else
                {
                    MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
                    MyPropertyTitle.Image = null;
                }
            }
            MyPropertyTitle.Invalidate();
            this.Rendering = true;
        }

        /// <summary>
        /// If the deleted library item is shown in the property editor, the editor falls back to
        /// the timeline so it no longer holds the removed item.
        /// </summary>
        void MyLibrary_OnDelete(object Value)
        {
            if (MyProperties.GetObject() == Value)
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }

        /// <summary>
        /// Reacts to value changes on any object. For the selected frame it moves the stage
        /// selection box and refreshes the frame's properties. Guide and GuideDrag objects are
        /// moved on the ruler scroller.
        /// </summary>
        void GlobalChange_OnValueChanged(object Value1, String Value2)
        {
            if ((Value1 != null) && (Value1 == LocalChange.Get(MyMovie.Movie).SelectedFrame)) 
            {
                ITimelineFrame Item = LocalChange.Get(MyMovie.Movie).SelectedFrame;
                // Hidden and script frames get an empty box. Other frames get a box centred on X,Y
                // that spans ZoomX*100 by ZoomY*100 units. Example: X=300, Y=200, ZoomX=2 and
                // ZoomY=0.5 give left 200, top 175, width 200 and height 50.
                if ((Item == null) || (Item.Hidden) || (Item.IsScript)) { MyScrollMovie.MoveSelected(new RectangleF(0, 0, 0, 0)); }
                else { MyScrollMovie.MoveSelected(new RectangleF((float)(Item.X - Item.ZoomX * 50), (float)(Item.Y - Item.ZoomY * 50), (float)Item.ZoomX * 100, (float)Item.ZoomY * 100)); }
                // The properties are refreshed through SetPropertyObject only when the editor is
                // already showing this frame.
                if (MyProperties.GetObject() == Value1)
                {
                    SetPropertyObject(Value1, ((ITimelineFrame)Value1).Time.ToString());
                }
            }
            else if (Value1 is Guide)
            {
                Guide Item = (Guide)Value1;
                MyScrollMovie.MoveGuide(Item);
            }
            else if (Value1 is GuideDrag)
            {
                GuideDrag Item = (GuideDrag)Value1;
                MyScrollMovie.MoveGuide(Item);
            }
        }

        /// <summary>
        /// Reacts to named state changes; unknown names are ignored.
        /// </summary>
        void GlobalChange_OnItemChanged(String Value1)
        {
            switch(Value1)
            {
                case "TimelineTime":
                    // Saves the current time into LastFrame so SetData can return to it, and
                    // redraws the panel header at the stored scroll offset.
                    MyData.LastFrame = LocalChange.Get(MyMovie.Movie).Time;
                    MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
                    break;
                case "TimelineSelectedFrame":
                    ITimelineFrame Item = LocalChange.Get(MyMovie.Movie).SelectedFrame;
                    // A cleared or hidden selection shows the timeline and an empty box. A visible
                    // frame is shown with its time as id and boxed by the same centred ZoomX*100
                    // by ZoomY*100 rule as GlobalChange_OnValueChanged.
                    if ((Item == null) || (Item.Hidden))
                    {
                        SetPropertyObject(MyMovie.Movie, null);
                        MyScrollMovie.MoveSelected((Rectangle)new Rectangle());
                    }
                    else
                    {
                        SetPropertyObject(Item, Item.Time.ToString());
                        MyScrollMovie.MoveSelected(new RectangleF((float)(Item.X - Item.ZoomX * 50), (float)(Item.Y - Item.ZoomY * 50), (float)Item.ZoomX * 100, (float)Item.ZoomY * 100));
                    }
                    UpdateToolbar();
                    break;
                // Save state and undo or redo availability only affect which toolbar items are
                // enabled.
                case "Saved":
                case "TimelineCanUndo":
                case "TimelineCanRedo":
                    UpdateToolbar();
                    break;
            }
        }

        /// <summary>
        /// Adds a library item as a sprite at the centre of the visible stage, converted to movie
        /// units. Half the stage border is subtracted and the result is scaled by 100 over the zoom
        /// percent. Example: a centre of 600, Border 200 and Zoom 200 give (600 - 100) * 0.5 = 250.
        /// </summary>
        void MyLibrary_OnAddSprite(object Value1, string Value2)
        {
            int X = (int)((MyScrollMovie.HorizontalCenter - MyMovie.Border / 2) * (100.0f / MyMovie.Zoom));
            int Y = (int)((MyScrollMovie.VerticalCenter - MyMovie.Border / 2) * (100.0f / MyMovie.Zoom));
            AddToTimeline(Value2, X, Y);
        }

        /// <summary>
        /// Places a new sprite with one visible frame at the current time on a usable layer. The
        /// sprite, its frame and the undo entry are all built before the frame becomes the
        /// selection.
        /// </summary>
        void AddToTimeline(string NewName, int X, int Y)
        {
            Rendering = false;
            Scene Scene = MyMovie.Movie.CurrentScene;
            Layer Layer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
            // With no selected layer, or a locked one, every layer is scanned and each unlocked
            // layer is selected in turn. The last unlocked layer in scene order therefore ends up
            // selected. Example: layers locked, unlocked, unlocked select the third.
            if ((Layer == null) || (Layer.Lock))
            {
                for (int m = 0; m < Scene.LayerCount; m++)
                {
                    if (Scene[m].Lock == false)
                    {
                        LocalChange.Get(MyMovie.Movie).SelectedLayer = Scene[m];
                        Layer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
                    }
                }
                // If Layer is still null after the scan, a new layer is added, the selected frame
                // is cleared and Scene[0] becomes the selected layer.
                if (Layer == null)
                {
                    MyMovie.AddLayer();
                    LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                    LocalChange.Get(MyMovie.Movie).SelectedLayer = Scene[0];
                    Layer = LocalChange.Get(MyMovie.Movie).SelectedLayer;
                }
            }
            Sprite NewSprite = new Sprite(Layer);
            NewSprite.ItemName = NewName;
            Frame NewFrame = new Frame(NewSprite);
            // The new frame starts at the current time, at the given coordinates, and visible.
            NewFrame.Time = LocalChange.Get(MyMovie.Movie).Time;
            NewFrame.X = X;
            NewFrame.Y = Y;
            NewFrame.Visible = true;
            ILibraryItem DefaultItem = MyParentMovie.Library[NewSprite.ItemName];
            // Reference size of 100 units, where a zoom of 1 means 100 units. This matches the
            // ZoomX*100 selection box.
            double GridOffsetX = 100;
            double GridOffsetY = GridOffsetX;
            int OffsetX = 0;
            int OffsetY = 0;
            // With snapping on, the 100-unit reference is turned into a whole number of grid cells
            // through Tools.RoundDouble. With GridSize 25 it stays 100, because 100/25 is exactly
            // 4.
            if (MyMovie.Movie.SnapToGrid)
            {
                GridOffsetX = MyMovie.Movie.GridSize * Tools.RoundDouble(GridOffsetX / MyMovie.Movie.GridSize);
                GridOffsetY = MyMovie.Movie.GridSize * Tools.RoundDouble(GridOffsetY / MyMovie.Movie.GridSize);
            }
            if (DefaultItem != null)
            {
                // The zoom scales the reference to the item's default size, and the offset is half
                // that size modulo the grid size. Example: a 200 by 50 item with reference 100
                // gets ZoomX 2 and ZoomY 0.5, and on a 30 grid OffsetX is 100 % 30 = 10.
                NewFrame.ZoomX = DefaultItem.DefaultSize.Width / GridOffsetX;
                NewFrame.ZoomY = DefaultItem.DefaultSize.Height / GridOffsetY;
                OffsetX = (DefaultItem.DefaultSize.Width / 2) % MyMovie.Movie.GridSize;
                OffsetY = (DefaultItem.DefaultSize.Height / 2) % MyMovie.Movie.GridSize;
            }
            else
            {
                // Without a library item, a 100 by 100 size is assumed. That gives zoom 1 at a
                // reference of 100, and offsets of 50 modulo the grid size, such as 50 % 20 = 10.
                NewFrame.ZoomX = 100 / GridOffsetX;
                NewFrame.ZoomY = 100 / GridOffsetY;
                OffsetX = (50) % MyMovie.Movie.GridSize;
                OffsetY = (50) % MyMovie.Movie.GridSize;
            }
            // With snapping on, the position is rounded to the grid through Tools.RoundDouble and
            // then shifted by the half-size offset. Example on a 20 grid: X 240 stays 240 because
            // 240/20 is exactly 12, and a 100-wide default item adds 50 % 20 = 10, giving 250.
            if (MyMovie.Movie.SnapToGrid)
            {
                NewFrame.X = MyMovie.Movie.GridSize * Tools.RoundDouble((double)NewFrame.X / MyMovie.Movie.GridSize);
                NewFrame.Y = MyMovie.Movie.GridSize * Tools.RoundDouble((double)NewFrame.Y / MyMovie.Movie.GridSize);
                NewFrame.X += OffsetX;
                NewFrame.Y += OffsetY;
            }
            // The frame is added to its sprite and the sprite to its layer before Sort runs.
            NewSprite.AddFrame(NewFrame);
            Layer.AddSprite(NewSprite);
            NewSprite.Sort();
            // The undo entry records the layer, index 0 and the new sprite. Only after that does
            // the new frame become the selection and the project get marked unsaved.
            LocalChange.Get(MyMovie.Movie).Undo.AddItem(Layer, 0, NewSprite);
            LocalChange.Get(MyMovie.Movie).SelectedFrame = NewFrame;
            LocalChange.Saved = false;
            // Focus returns to the stage editor after adding.
            MyMovie.Focus();
            Rendering = true;
        }

        /// <summary>
        /// Sets toolbar enabled states from the undo history and the focused control. The control
        /// chain is walked up from Tools.ActiveControl to the first IKeyControl, falling back to
        /// the stage editor when none is found. That control's AllowedKeyTypes flags decide which
        /// edit commands are enabled. While a RenderMenuList has focus, the edit commands keep
        /// their current state.
        /// </summary>
        void UpdateToolbar()
        {
            Rendering = false;
            ToolBar.Enable("Undo", GlobalChange.GetCanUndo("Timeline"));
            ToolBar.Enable("Redo", GlobalChange.GetCanRedo("Timeline"));
            RenderControl Control = Tools.ActiveControl;
            if (!(Control is RenderMenuList))
            {
                while (Control != null)
                {
                    if (Control is IKeyControl) { break; }
                    else { Control = Control.Parent; }
                }
                if (Control == null) { Control = MyMovie; }
                if (Control is IKeyControl)
                {
                    IKeyControl Key = (IKeyControl)Control;
                    // Each flag is tested by masking: a command is enabled only when its bit is
                    // set. Example: flags Move|Delete enable Move and Delete and disable Resize,
                    // Rotate, Rename and Duplicate.
                    ToolBar.Enable("Move", ((Key.AllowedKeyTypes & KeyControlTypes.Move) == KeyControlTypes.Move));
                    ToolBar.Enable("Resize", ((Key.AllowedKeyTypes & KeyControlTypes.Resize) == KeyControlTypes.Resize));
                    ToolBar.Enable("Rotate", ((Key.AllowedKeyTypes & KeyControlTypes.Rotate) == KeyControlTypes.Rotate));
                    ToolBar.Enable("Delete", ((Key.AllowedKeyTypes & KeyControlTypes.Delete) == KeyControlTypes.Delete));
                    ToolBar.Enable("Rename", ((Key.AllowedKeyTypes & KeyControlTypes.Rename) == KeyControlTypes.Rename));
                    ToolBar.Enable("Duplicate", ((Key.AllowedKeyTypes & KeyControlTypes.Duplicate) == KeyControlTypes.Duplicate));
                }
                else
                {
                    ToolBar.Enable("Move", false);
                    ToolBar.Enable("Resize", false);
                    ToolBar.Enable("Rotate", false);
                    ToolBar.Enable("Delete", false);
                    ToolBar.Enable("Rename", false);
                    ToolBar.Enable("Duplicate", false);
                }
            }
            // Transform needs a selected frame. SelectNone also stays enabled while a TextBoxPlus
            // is focused. Align needs more than one selected frame.
            ToolBar.Enable("Transform", (LocalChange.Get(MyMovie.Movie).SelectedFrame != null));
            ToolBar.Enable("SelectNone", ((LocalChange.Get(MyMovie.Movie).SelectedFrame != null) || (Control is TextBoxPlus)));
            ToolBar.Enable("Align", (LocalChange.Get(MyMovie.Movie).SelectedFrameCount > 1));
            Rendering = true;
        }

        /// <summary>
        /// Clears the stage editor and starts an empty timeline with one layer at time 0, scrolled
        /// to the middle of the stage. Undo is cleared last, so none of this setup can be undone.
        /// </summary>
        void NewMovie()
        {
            Rendering = false;
            MyMovie.Clear();
            LocalChange.Saved = false;
            LocalChange.Get(MyMovie.Movie).Time = 0;
            MyMovie.AddLayer();
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            LocalChange.Get(MyMovie.Movie).SelectedLayer = MyMovie.Movie.CurrentScene[0];
            MyMovie.Movie.Reset();
            MyScrollTimeLine.GoToBeginning();
            MyScrollTimeLine.TimeLine.Refresh();
            // Half of each scroll maximum centres the stage view.
            MyScrollMovie.HorizontalValue = MyScrollMovie.HorizontalMax / 2;
            MyScrollMovie.VerticalValue = MyScrollMovie.VerticalMax / 2;
            MyLibrary.Refresh();
            // Setting null first forces the next call to run SetObject. The property editor then
            // reloads the timeline even if it was already showing it.
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            LocalChange.Get(MyMovie.Movie).Undo.Clear();
            Rendering = true;
            Tools.Track(Tools.PlatformCode + "New");
        }

        /// <summary>
        /// Handles keys before controls see them. Toolbar shortcuts are tried first. The remaining
        /// Ctrl combinations step the time, paste images or reorder sprites, unless a text box
        /// should receive them. Anything not handled goes to the base class.
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            if (ToolBar.RunShortcut(keyData)) { return true; }
            // Ctrl+Right and Ctrl+Left move the timeline one step, unless a TextBoxPlus has focus;
            // in that case the key is left to the base handler.
            if (keyData == ShortcutKey.ControlRight)
            {
                if (GetActiveControl() is TextBoxPlus)
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
                else
                {
                    MyScrollTimeLine.IncreaseTime();
                    return true;
                }
            }
            else if (keyData == ShortcutKey.ControlLeft)
            {
                if (GetActiveControl() is TextBoxPlus)
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
                else
                {
                    MyScrollTimeLine.DecreaseTime();
                    return true;
                }
            }
            else if (keyData == ShortcutKey.ControlV)
            {
                // Ctrl+V with an image on the clipboard adds it to the parent library as a new
                // bitmap and selects it; the clipboard image is disposed after Library.Add. A
                // failure is swallowed and the key falls through to the base handler, as Ctrl+V
                // without an image does.
                if (Clipboard.ContainsImage())
                {
                    try
                    {
                        RenderImage Image = Clipboard.GetImage();
                        BitmapItem NewItem = MyParentMovie.Library.Add(Image, null);
                        Image.Dispose();
                        MyLibrary.Refresh();
                        MyLibrary.Select(NewItem, true);
                        return true;
                    }
                    catch { }
                }
            }
            else if (keyData == ShortcutKey.ControlPlus)
            {
                // Ctrl+Plus and Ctrl+Minus reorder the selected sprite through MoveSprite. With
                // nothing selected, they go to the base handler.
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                {
                    MyScrollTimeLine.TimeLine.MoveSprite("Move Forward");
                    return true;
                }
                else
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
            }
            else if (keyData == ShortcutKey.ControlMinus)
            {
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                {
                    MyScrollTimeLine.TimeLine.MoveSprite("Move Backward");
                    return true;
                }
                else
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }

        /// <summary>
        /// Runs a command by id; ids with no case do nothing. Any exception is caught and reported
        /// through Tools.Track with the build number and the id, so a failing command does not
        /// propagate to the caller.
        /// </summary>
        protected override void OnToolBarSelect(object Value1, String NewId)
        {
            try
            {
                switch (NewId)
                {
                    // ClipArt: the chosen image URL is downloaded. If the download dialog returns
                    // OK and the file exists, it is imported like a file the user picked.
                    case "ClipArt":
                        ClipArtForm ClipArtForm = ClipArtForm.Create();
                        ClipArtForm.ShowDialog(this);
                        if (ClipArtForm.DialogResult == DialogResult.OK)
                        {
                            ZalneMex.Forms.Download Download = ZalneMex.Forms.Download.Create(ClipArtForm.ImageUrl);
                            DialogResult Answer = Download.ShowDialog(this);
                            if ((Answer == DialogResult.OK) && (File.Exists(Download.Filename)))
                            {
                                Import(new String[] { Download.Filename });
                            }
                        }
                        break;
                    case "AddTimeline":
                        AddTimeline();
                        break;
                    // Play remembers the current time, moves to time 0 in the first scene, plays,
                    // then restores the remembered time and redraws. PlayFromFrame skips the move
                    // to 0. Both do nothing when the timeline has no scenes.
                    case "Play":
                        if (MyMovie.Movie.SceneCount > 0)
                        {
                            Tools.Track(Tools.PlatformCode + "PlayTimeline");
                            int TempFrame = LocalChange.Get(MyMovie.Movie).Time;
                            MyMovie.Movie.MoveToTime(0, MyMovie.Movie[0]);
                            TimelinePlayer.Show(this, (TimelineData)MyMovie.Movie);
                            MyMovie.Movie.MoveToTime(TempFrame);
                            MyMovie.Invalidate();
                        }
                        break;
                    case "PlayFromFrame":
                        if (MyMovie.Movie.SceneCount > 0)
                        {
                            Tools.Track(Tools.PlatformCode + "PlayTimeline");
                            int CurrentFrame = LocalChange.Get(MyMovie.Movie).Time;
                            TimelinePlayer.Show(this, (TimelineData)MyMovie.Movie);
                            MyMovie.Movie.MoveToTime(CurrentFrame);
                            MyMovie.Invalidate();
                        }
                        break;
                    case "EditTimeline":
                        SetPropertyObject(MyMovie.Movie, null);
                        break;
                    case "AddRightTriangle":
                        AddShape(new RightTriangle());
                        break;
                    case "AddStar":
                        AddShape(new Star());
                        break;
                    case "AddSegment":
                        AddShape(new Segment());
                        break;
                    case "AddDonut":
                        AddShape(new Donut());
                        break;
                    case "AddDonutSegment":
                        AddShape(new DonutSegment());
                        break;
                    case "AddArrow":
                        AddShape(new Arrow());
                        break;
                    case "AddPlus":
                        AddShape(new Plus());
                        break;
                    case "AddDiamond":
                        AddShape(new Diamond());
                        break;
                    case "AddRegularShape":
                        AddShape(new RegularShape());
                        break;
                    case "AddRegularBorder":
                        AddShape(new RegularBorder());
                        break;
                    case "AddStamp":
                        AddShape(new Stamp());
                        break;
                    case "AddTear":
                        AddShape(new Tear());
                        break;
                    case "New":
                        NewMovie();
                        break;
                    // Zoom moves in steps of 10 between 20 and 400. At 400 ZoomPlus does nothing,
                    // and at 20 ZoomMinus does nothing. Starting from 100, it takes 30 steps to
                    // reach 400. The label is rewritten after each step.
                    case "ZoomPlus":
                        if (MyMovie.Zoom < 400) 
                        {
                            Rendering = false;
                            MyMovie.Zoom += 10;
                            MyScrollMovie.Invalidate();
                            Rendering = true;
                            ZoomLabel.Text = new LangText(MyMovie.Zoom + "%"); 
                        }
                        break;
                    case "ZoomMinus":
                        if (MyMovie.Zoom > 20)
                        {
                            Rendering = false;
                            MyMovie.Zoom -= 10;
                            MyScrollMovie.Invalidate();
                            Rendering = true;
                            ZoomLabel.Text = new LangText(MyMovie.Zoom + "%");
                        }
                        break;
                    // Undo runs the history and chooses what to select from the returned object. A
                    // movie or a frame is shown in the properties. If it is a frame that is
                    // neither locked nor hidden it is also selected; otherwise the selection is
                    // cleared. Layers, sprites and frame scripts select a frame through
                    // SelectNextFrame. Library, stage and properties are reloaded afterwards.
                    case "Undo":
                        Rendering = false;
                        Object UndoResult = LocalChange.Get(MyMovie.Movie).Undo.RunUndo();
                        // An array result is reduced to its first element; an empty array is left
                        // as it is and matches none of the branches.
                        if ((UndoResult is Object[]) && (((Object[])UndoResult).Length > 0))
                        {
                            UndoResult = ((Object[])UndoResult)[0];
                        }
                        if ((UndoResult is Movie) || (UndoResult is ITimelineFrame))
                        {
                            SetPropertyObject(UndoResult, null);
                            if ((UndoResult is ITimelineFrame) && (((ITimelineFrame)UndoResult).Locked == false) &&
                                (((ITimelineFrame)UndoResult).Hidden == false))
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)UndoResult;
                            }
                            else 
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                            }
                        }
                        else if (UndoResult is Layer)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Layer)UndoResult);
                        }
                        else if (UndoResult is Sprite)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)UndoResult);
                        }
                        else if (UndoResult is FrameScripts)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)UndoResult);
                        }
                        MyLibrary.Refresh();
                        MyMovie.Refresh();
                        MyProperties.Reload();
                        AddInvalidate();
                        Rendering = true;
                        break;
                    // Redo treats its result as Undo does for arrays, movies, frames, sprites and
                    // frame scripts, then reloads the same views.
                    case "Redo":
                        Rendering = false;
                        Object RedoResult = LocalChange.Get(MyMovie.Movie).Undo.RunRedo();
                        if ((RedoResult is Object[]) && (((Object[])RedoResult).Length > 0))
                        {
                            RedoResult = ((Object[])RedoResult)[0];
                        }
                        if ((RedoResult is Movie) || (RedoResult is ITimelineFrame))
                        {
                            SetPropertyObject(RedoResult, null);
                            if ((RedoResult is ITimelineFrame) && (((ITimelineFrame)RedoResult).Locked == false) &&
                                (((ITimelineFrame)RedoResult).Hidden == false))
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = (ITimelineFrame)RedoResult;
                            }
                            else
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                            }
                        }
                        else if (RedoResult is Sprite)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Sprite)RedoResult);
                        }
                        else if (RedoResult is FrameScripts)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((FrameScripts)RedoResult);
                        }
                        MyLibrary.Refresh();
                        MyMovie.Refresh();
                        MyProperties.Reload();
                        AddInvalidate();
                        Rendering = true;
                        break;
                    // Drawing: a new drawing with one shape layer, named with the translated
                    // 'Shape' plus 1, is edited in a dialog. It is added to the library only if it
                    // ends with at least one line, under a name fetched before the dialog opened.
                    case "Drawing":
                        String NewName = MyParentMovie.Library.GetNewDrawingName();
                        DrawingData NewData = new DrawingData(MyMovie.Movie);
                        DrawingLayer NewDrawingLayer = new DrawingLayer();
                        NewDrawingLayer.Name = Lang.Get("Shape") + "1";
                        NewDrawingLayer.Refresh();
                        NewData.Add(NewDrawingLayer);
                        DrawingForm DrawingForm = DrawingForm.Create(NewData, MyMovie.Movie);
                        DrawingForm.ShowDialog(this);
                        DrawingData FinalDrawing = DrawingForm.FinalDrawing;
                        if (FinalDrawing.CountLines > 0)
                        {
                            AddDrawing(FinalDrawing, NewName);
                        }
                        break;
                    // AddLayer adds a layer to the stage editor's timeline and selects it both in
                    // LocalChange and in the strip.
                    case "AddLayer":
                        Layer NewLayer = MyMovie.AddLayer();
                        LocalChange.Get(MyMovie.Movie).SelectedLayer = NewLayer;
                        MyScrollTimeLine.SelectLayer(NewLayer, true);
                        break;
                    case "AddImage":
                        AddImage();
                        break;
                    case "Import":
                        Import();
                        break;
                    case "AddSound":
                        AddSound();
                        break;
                    case "AddSoundLink":
                        AddSoundLink();
                        break;
                    case "AddTriangle":
                        AddShape(new Triangle());
                        break;
                    case "AddText":
                        AddText();
                        break;
                    case "AddTextBox":
                        AddTextBox();
                        break;
                    case "AddInputText":
                        AddInputText();
                        break;
                    case "AddInputMultilineText":
                        AddInputMultilineText();
                        break;
                    case "AddInputPassword":
                        AddInputPassword();
                        break;
                    case "AddInputHidden":
                        AddInputHidden();
                        break;
                    case "AddInputCheckbox":
                        AddInputCheckbox();
                        break;
                    case "AddInputOption":
                        AddInputOption();
                        break;
                    case "AddLink":
                        AddLink();
                        break;
                    case "AddRectangle":
                        AddBox();
                        break;
                    case "AddRoundRectangle":
                        AddRoundBox();
                        break;
                    case "AddLine":
                        AddLine();
                        break;
                    case "AddCircle":
                        AddShape(new Circle());
                        break;
                    case "AddButton":
                        AddButton();
                        break;
                    case "AddToggleButton":
                        AddToggleButton();
                        break;
                    case "AddYouTube":
                        AddYouTube();
                        break;
                    case "AddVimeo":
                        AddVimeo();
                        break;
                    case "AddVideo":
                        AddVideo();
                        break;
                    case "AddImageViewer":
                        AddImageViewer();
                        break;
                    case "AddImageSequence":
                        AddImageSequence();
                        break;
                    case "AddPage":
                        AddPage();
                        break;
                    case "AddHTML":
                        AddHTML();
                        break;
                    // AddFolder creates a library folder, selects it and marks the project
                    // unsaved.
                    case "AddFolder":
                        LibraryFolder NewFolder = MyParentMovie.Library.AddFolder();
                        Rendering = false;
                        MyLibrary.Refresh();
                        MyLibrary.Select(NewFolder, true);
                        LocalChange.Saved = false;
                        Rendering = true;
                        break;
                    case "Grid":
                        MovieGridForm MovieGridForm = MovieGridForm.Create(MyMovie.Movie);
                        MovieGridForm.ShowDialog(this);
                        break;
                    case "Guides":
                        GuideForm Form = GuideForm.Create(MyMovie.Movie);
                        Form.ShowDialog(this);
                        break;
                    case "ClearGuides":
                        MyMovie.Movie.CurrentScene.ClearGuides();
                        break;
                    case "Transform":
                        Transform();
                        break;
                    case "TimelineEnd":
                        MyScrollTimeLine.GoToEnd();
                        break;
                    case "TimelineStart":
                        MyScrollTimeLine.GoToStart();
                        break;
                    case "TimelineForward":
                        MyScrollTimeLine.GoForward();
                        break;
                    case "TimelineBackward":
                        MyScrollTimeLine.GoBackward();
                        break;
                    case "AlignTops":
                        AlignItems.AlignTops(MyMovie.Movie);
                        break;
                    case "AlignLefts":
                        AlignItems.AlignLefts(MyMovie.Movie);
                        break;
                    case "AlignRights":
                        AlignItems.AlignRights(MyMovie.Movie);
                        break;
                    case "AlignBottoms":
                        AlignItems.AlignBottoms(MyMovie.Movie);
                        break;
                    case "AlignVCenters":
                        AlignItems.AlignVCenters(MyMovie.Movie);
                        break;
                    case "AlignHCenters":
                        AlignItems.AlignHCenters(MyMovie.Movie);
                        break;
                    case "AlignHeights":
                        AlignItems.AlignHeights(MyMovie.Movie);
                        break;
                    case "AlignWidths":
                        AlignItems.AlignWidths(MyMovie.Movie);
                        break;
                    case "AlignSize":
                        AlignItems.AlignSizes(MyMovie.Movie);
                        break;
                    case "AlignSpaceH":
                        AlignItems.AlignSpaceH(MyMovie.Movie);
                        break;
                    case "AlignSpaceV":
                        AlignItems.AlignSpaceV(MyMovie.Movie);
                        break;
                    case "AlignSpaceCentersH":
                        AlignItems.AlignSpaceCentersH(MyMovie.Movie);
                        break;
                    case "AlignSpaceCentersV":
                        AlignItems.AlignSpaceCentersV(MyMovie.Movie);
                        break;
                    case "AlignCenterH":
                        AlignItems.AlignCenterH(MyMovie.Movie);
                        break;
                    case "AlignCenterV":
                        AlignItems.AlignCenterV(MyMovie.Movie);
                        break;
                    case "SelectNone":
                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                        break;
                    case "SelectAll":
                        SelectAll();
                        break;
                    // A sort choice is written to settings, and the menu ticks are updated, only
                    // when it differs from the stored one. The library is then sorted, and the
                    // list is refreshed only when Library.Sort returns true.
                    case "SortNone":
                    case "SortType":
                    case "SortAlphabetically":
                        String Original = SoftwareSettings.GetString("LibarySort", "SortNone");
                        if (Original != NewId)
                        {
                            SoftwareSettings.SetString("LibarySort", NewId);
                            SoftwareSettings.Save();
                            UpdateSort();
                        }
                        if (!MyParentMovie.Library.Sort()) { break; }
                        MyLibrary.Refresh();
                        break;
                    case "CSSFile":
                        AddCSSFile();
                        break;
                    case "XMLFile":
                        AddXMLFile();
                        break;
                    case "ScriptFile":
                        AddScriptFile();
                        break;
                }
            }
            catch (Exception e)
            {
                // The message carries the build number, the exception text and the id that failed.
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") MainMenu " + e.ToString() + "," + NewId);
            }
        }

        /// <summary>
        /// Selects, in every unlocked layer, each sprite's frame that is in effect at the current
        /// time. Frames are scanned in order. A visible frame at or before the current time becomes
        /// the candidate, a hidden one at or before it clears the candidate, and the scan stops at
        /// the first later frame. Example at time 10: frames 0 visible and 5 hidden give none;
        /// frames 0 visible, 5 visible and 12 give frame 5.
        /// </summary>
        void SelectAll()
        {
            Scene Scene = MyMovie.Movie.CurrentScene;
            int CurrentTime = LocalChange.Get(MyMovie.Movie).Time;
            for (int m = 0; m < Scene.LayerCount; m++)
            {
                if (Scene[m].Lock == false)
                {
                    for (int i = 0; i < Scene[m].Count; i++)
                    {
                        Frame LastFrame = null;
                        for (int j = 0; j < Scene[m][i].Count; j++)
                        {
                            Frame NewFrame = Scene[m][i][j];
                            if ((NewFrame.Visible) && (NewFrame.Time <= CurrentTime))
                            {
                                LastFrame = NewFrame;
                            }
                            else if ((!NewFrame.Visible) && (NewFrame.Time <= CurrentTime))
                            {
                                LastFrame = null;
                            }
                            else if (NewFrame.Time > CurrentTime)
                            {
                                // Stopping at the first later frame assumes frames within a sprite
                                // are ordered by time; any frame after it is not examined.
                                break;
                            }
                        }
                        if (LastFrame != null)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectFrame(LastFrame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the transform dialog only when a frame is selected.
        /// </summary>
        void Transform()
        {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
            {
                TransformForm TransformForm = TransformForm.Create(MyMovie.Movie);
                TransformForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Creates a blank bitmap of the chosen size and colour, or runs the import dialog when the
        /// dialog answers Import. The new item goes into the current library folder and the
        /// property editor, and is then opened in the image editor.
        /// </summary>
        void AddImage()
        {
            NewImageForm Form = NewImageForm.Create(MyMovie.Movie);
            DialogResult Answer = Form.ShowDialog(this);
            if (Answer == DialogResult.Import)
            {
                Import();
            }
            else if (Answer == DialogResult.OK)
            {
                // The new image is cleared to the chosen colour and its graphics object disposed
                // before the image is added to the library.
                RenderImage NewImage = new RenderImage(Form.NewWidth, Form.NewHeight);
                RenderGraphics BG = RenderGraphics.FromImage(NewImage);
                BG.VerySmooth();
                BG.Clear(Form.NewColor);
                BG.Dispose();
                BitmapItem NewItem = MyMovie.Movie.Library.Add(NewImage, null);
                NewItem.Folder = MyLibrary.CurrentFolderName;
                Rendering = false;
                MyLibrary.Refresh();
                if (NewItem != null)
                {
                    MyLibrary.Select(NewItem, true);
                }
                SetPropertyObject(NewItem, MyMovie.Movie.Library.GetName(NewItem));
                LocalChange.Saved = false;
                Rendering = true;
                string ImageTitle = Lang.Get("Image");
                ImageForm ImageForm = ImageForm.Create(MyMovie.Movie, NewItem.Bitmap, ImageTitle);
                ImageForm.ShowDialog(this);
                // If the editor returns a different image, the item takes it and the previous
                // bitmap is disposed.
                if (NewItem.Bitmap != ImageForm.FinalImage)
                {
                    RenderImage OldImage = NewItem.Bitmap;
                    NewItem.Bitmap = ImageForm.FinalImage;
                    OldImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Imports each file into the stage editor's library and current library folder, choosing
        /// the item type by lowercased extension. Each file has its own try block, so a failure
        /// shows an error and the remaining files continue. The last item added is selected and
        /// shown, and the project is marked unsaved even if nothing was added.
        /// </summary>
        void Import(string[] FileNames)
        {
            bool IsValidFile = false;
            Drawing NewDrawing = null;
            BitmapItem NewBitmap = null;
            ScriptFile NewScript = null;
            CSSFile NewCSSFile = null;
            XMLFile NewXMLFile = null;
            SoundItem NewSound = null;
            Object NewItem = null;
            String Name = null;
            String Extension = null;
            for (int m = 0; m < FileNames.Length; m++)
            {
                try
                {
                    IsValidFile = true;
                    Extension = Tools.StringToLower(Path.GetExtension(FileNames[m]));
                    Name = Path.GetFileNameWithoutExtension(FileNames[m]);
                    // A name already in the library asks the user first; any answer other than Yes
                    // skips that file.
                    if (MyMovie.Movie.Library.Contains(Name))
                    {
                        DialogResult Answer = ZalneMex.Forms.MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                        if (Answer != DialogResult.Yes) { IsValidFile = false; }
                    }
                    if (IsValidFile)
                    {
                        // Extensions not listed below fall out of the switch without adding
                        // anything.
                        switch (Extension)
                        {
                            // A file without an extension is reported as an error, with its file
                            // name as the message.
                            case "":
                                throw new Exception(Path.GetFileName(FileNames[m]));
                            case ".wav":
                            case ".mp3":
                                // .wav files are first converted with Lame to Temp.mp3 in the temp
                                // folder, and the mp3 bytes are stored. The original path is still
                                // passed as the third argument.
                                String Filename = FileNames[m];
                                if (Tools.StringToLower(Filename).EndsWith(".wav"))
                                {
                                    Filename = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                    Lame.WavToMp3(FileNames[m], Filename);
                                }
                                NewSound = MyMovie.Movie.Library.AddSound(Name, Tools.LoadBytes(Filename), FileNames[m]);
                                NewSound.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewSound;
                                break;
                            case ".jpg":
                            case ".gif":
                            case ".bmp":
                            case ".png":
                            case ".jpeg":
                            case ".tif":
                            case ".tiff":
                            case ".wmf":
                                // A load failure is replaced by the translated ErrorInvalidImage
                                // message. The loaded image is drawn onto a new image of the same
                                // size and then disposed, and the new image is what the library
                                // receives.
                                RenderImage DrawImage = null; 
                                try
                                {
                                    DrawImage = new RenderImage(FileNames[m]);
                                }
                                catch
                                {
                                    throw new Exception(Lang.Get("ErrorInvalidImage"));
                                }
                                RenderImage FinalImage = new RenderImage(DrawImage.Width, DrawImage.Height);
                                RenderGraphics BG = RenderGraphics.FromImage(FinalImage);
                                BG.Rough();
                                BG.DrawImage(DrawImage, 0, 0, DrawImage.Width, DrawImage.Height);
                                BG.Dispose();
                                DrawImage.Dispose();
                                NewBitmap = MyMovie.Movie.Library.Add(Name, FinalImage, FileNames[m]);
                                NewBitmap.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewBitmap;
                                break;
                            case ".svg":
                            case ".hdrw":
                                // Quality defaults to 100, and only .svg asks for it. Cancelling
                                // that dialog returns from Import at once, so later files are not
                                // processed and the refresh below does not run.
                                int Quality = 100;
                                if (Extension == ".svg")
                                {
                                    ImportQualityForm Form = ImportQualityForm.Create(MyMovie.Movie);
                                    if (Form.ShowDialog(this) == DialogResult.OK)
                                    {
                                        Quality = Form.NewQuality;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                DrawingData Data = new DrawingData(FileNames[m], Quality);
                                NewDrawing = MyMovie.Movie.Library.AddDrawing(Data, Name);
                                NewDrawing.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewDrawing;
                                break;
                            case ".js":
                                NewScript = MyMovie.Movie.Library.AddScriptFile(Name, Tools.Load(FileNames[m]), LinkFileTypes.External, FileNames[m]);
                                NewScript.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewScript;
                                break;
                            case ".css":
                                NewCSSFile = MyMovie.Movie.Library.AddCSSFile(Name, Tools.Load(FileNames[m]), LinkFileTypes.External, FileNames[m]);
                                NewCSSFile.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewCSSFile;
                                break;
                            case ".xml":
                                NewXMLFile = MyMovie.Movie.Library.AddXMLFile(Name, Tools.Load(FileNames[m]), LinkOnlyFileTypes.External, FileNames[m]);
                                NewXMLFile.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewXMLFile;
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error dialog shows the exception message under the translated ErrorFile
                    // text; the loop then goes on to the next file.
                    ZalneMex.Forms.MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + e.Message, Lang.Get("Import"), "Import", MessageBoxButtons.OK);
                }
            }
            // NewItem holds the last item actually added, and Name holds the name of the last file
            // processed.
            Rendering = false;
            MyLibrary.Refresh();
            if (NewItem != null)
            {
                MyLibrary.Select(NewItem, true);
            }
            SetPropertyObject(NewItem, Name);
            LocalChange.Saved = false;
            Rendering = true;
        }

        /// <summary>
        /// Lets the user pick files to import, starting in the last import folder if it still
        /// exists. The folder of the first chosen file is saved as the new last import folder
        /// before importing.
        /// </summary>
        void Import()
        {
            OpenFileDialog OpenFileDialog = new OpenFileDialog();
            String LastDir = SoftwareSettings.GetString("LastImportDir");
            try
            {
                if (Directory.Exists(LastDir))
                {
                    OpenFileDialog.InitialDirectory = LastDir;
                }
            }
            catch { }
            // Filter entries are label|patterns pairs. The first entry lists every extension that
            // Import handles and is the one selected when the dialog opens.
            OpenFileDialog.Filter = Lang.Get("Import") +
                "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;*.tif;*.tiff;*.wmf;*.hdrw;*.svg;*.js;*.css;*.xml;*.wav;*.mp3;|" +
                Lang.Get("Image") + "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;|" +
                Lang.Get("Sound") + "|*.wav;*.mp3;|" +
                Lang.Get("Drawing") + "|*.hdrw;*.svg;|" +
                Lang.Get("ScriptFile") + "|*.js;|" +
                Lang.Get("CSSFile") + "|*.css;|" +
                Lang.Get("XMLFile") + "|*.xml;";
            OpenFileDialog.Multiselect = true;
            if ((OpenFileDialog.ShowDialog(this) == DialogResult.OK) && (OpenFileDialog.FileNames.Length > 0))
            {
                SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(OpenFileDialog.FileNames[0]));
                SoftwareSettings.Save();
                Import(OpenFileDialog.FileNames);
            }
        }

        /// <summary>
        /// Adds sound files to the parent movie's library, like the sound branch of Import.
        /// Duplicate names ask first, .wav is converted to Temp.mp3, and each failing file gets its
        /// own error dialog. The last sound added is selected and shown.
        /// </summary>
        void AddSound()
        {
            OpenFileDialog OpenFileDialog = new OpenFileDialog();
            String LastDir = SoftwareSettings.GetString("LastImportDir");
            try
            {
                if (Directory.Exists(LastDir))
                {
                    OpenFileDialog.InitialDirectory = LastDir;
                }
            }
            catch { }
            OpenFileDialog.Filter = Lang.Get("Sound") + "|*.mp3;*.wav;";
            OpenFileDialog.Multiselect = true;
            if (OpenFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                if (OpenFileDialog.FileNames.Length > 0)
                {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(OpenFileDialog.FileNames[0]));
                    SoftwareSettings.Save();
                }
                bool IsValidFile = false;
                SoundItem NewSound = null;
                String Name = null;
                for (int i = 0; i < OpenFileDialog.FileNames.Length; i++)
                {
                    try
                    {
                        IsValidFile = true;
                        Name = Path.GetFileNameWithoutExtension(OpenFileDialog.FileNames[i]);
                        if (MyParentMovie.Library.Contains(Name))
                        {
                            DialogResult Answer = ZalneMex.Forms.MessageForm.Show(this, Lang.Get("ErrorFileExists", Name), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (Answer != DialogResult.Yes){IsValidFile = false;}
                        }
                        if (IsValidFile)
                        {
                            String Filename = OpenFileDialog.FileNames[i];
                            if (Tools.StringToLower(Filename).EndsWith(".wav"))
                            {
                                Filename = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                Lame.WavToMp3(OpenFileDialog.FileNames[i], Filename);
                            }
                            NewSound = MyParentMovie.Library.AddSound(Name, Tools.LoadBytes(Filename), OpenFileDialog.FileNames[i]);
                            NewSound.Folder = MyLibrary.CurrentFolderName;
                        }
                    }
                    catch (Exception e)
                    {
                        ZalneMex.Forms.MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + e.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OKCancel);
                    }
                }
                Rendering = false;
                MyLibrary.Refresh();
                if (NewSound != null) { MyLibrary.Select(NewSound, true); }
                SetPropertyObject(NewSound, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }

        /// <summary>
        /// Adds a sound link item whose name the library generates. The item is placed in the
        /// current folder, selected, and shown under that name.
        /// </summary>
        void AddSoundLink()
        {
            String Name = null;
            SoundItem NewSprite = MyParentMovie.Library.AddSoundLink(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        /// <summary>
        /// Creates a script file item; the library supplies its name through the out parameter,
        /// which becomes the property editor id.
        /// </summary>
        void AddScriptFile()
        {
            String Name = null;
            ScriptFile NewFile = MyParentMovie.Library.AddScriptFile(out Name);
            NewFile.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewFile, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewFile, Name);
            Rendering = true;
        }

        /// <summary>
        /// Creates a CSS file item in the same way as AddScriptFile.
        /// </summary>
        void AddCSSFile()
        {
            String Name = null;
            CSSFile NewFile = MyParentMovie.Library.AddCSSFile(out Name);
            NewFile.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewFile, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewFile, Name);
            Rendering = true;
        }

        /// <summary>
        /// Creates an XML file item in the same way as AddScriptFile.
        /// </summary>
        void AddXMLFile()
        {
            String Name = null;
            XMLFile NewFile = MyParentMovie.Library.AddXMLFile(out Name);
            NewFile.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewFile, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewFile, Name);
            Rendering = true;
        }

        /// <summary>
        /// The Add helpers from here on share one sequence. The library creates the item and
        /// outputs its generated name. The item is placed in the current library folder, the list
        /// is refreshed and the item selected, the project is marked unsaved, and the item is shown
        /// in the property editor under that name. The second argument to Select differs between
        /// helpers and is passed as written.
        /// </summary>
        void AddText()
        {
            String Name = null;
            Text NewText = MyParentMovie.Library.AddText("Text", out Name);
            NewText.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewText, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewText, Name);
            Rendering = true;
        }

        void AddTextBox()
        {
            String Name = null;
            TextBox NewText = MyParentMovie.Library.AddTextBox("Text", out Name);
            NewText.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewText, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewText, Name);
            Rendering = true;
        }
        
        void AddInputText()
        {
            String Name = null;
            InputText Item = MyParentMovie.Library.AddInputText("", out Name);
            Item.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(Item, false);
            LocalChange.Saved = false;
            SetPropertyObject(Item, Name);
            Rendering = true;
        }

        void AddInputMultilineText()
        {
            String Name = null;
            InputText Item = MyParentMovie.Library.AddInputMultilineText("", out Name);
            Item.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(Item, false);
            LocalChange.Saved = false;
            SetPropertyObject(Item, Name);
            Rendering = true;
        }


        void AddInputPassword()
        {
            String Name = null;
            InputText Item = MyParentMovie.Library.AddInputPassword("", out Name);
            Item.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(Item, false);
            LocalChange.Saved = false;
            SetPropertyObject(Item, Name);
            Rendering = true;
        }

        void AddInputHidden()
        {
            String Name = null;
            InputHidden Item = MyParentMovie.Library.AddInputHidden("", out Name);
            Item.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(Item, false);
            LocalChange.Saved = false;
            SetPropertyObject(Item, Name);
            Rendering = true;
        }

        void AddInputCheckbox()
        {
            String Name = null;
            InputCheckbox NewSprite = MyParentMovie.Library.AddInputCheckbox(true, out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddInputOption()
        {
            String Name = null;
            InputCheckbox NewSprite = MyParentMovie.Library.AddInputOption(true, out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddLink()
        {
            String Name = null;
            Link Item = MyParentMovie.Library.AddLink("Link", out Name);
            Item.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(Item, false);
            LocalChange.Saved = false;
            SetPropertyObject(Item, Name);
            Rendering = true;
        }

        void AddBox()
        {
            String Name = null;
            Box NewBox = MyParentMovie.Library.AddBox(out Name);
            NewBox.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewBox, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewBox, Name);
            Rendering = true;
        }

        void AddRoundBox()
        {
            String Name = null;
            RoundBox NewBox = MyParentMovie.Library.AddRoundBox(out Name);
            NewBox.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewBox, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewBox, Name);
            Rendering = true;
        }

        void AddLine()
        {
            String Name = null;
            Line NewLine = MyParentMovie.Library.AddLine(out Name);
            NewLine.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewLine, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewLine, Name);
            Rendering = true;
        }

        /// <summary>
        /// Adds whichever Shape subclass the OnToolBarSelect case builds. The object returned by
        /// the library, not the argument, is the one that gets its folder set and is selected.
        /// </summary>
        void AddShape(Shape NewShape)
        {
            String Name = null;
            Shape NewCircle = MyParentMovie.Library.AddShape(NewShape, out Name);
            NewCircle.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewCircle, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewCircle, Name);
            Rendering = true;
        }

        /// <summary>
        /// Stores an edited drawing under the name chosen before editing, then selects and shows
        /// it.
        /// </summary>
        void AddDrawing(DrawingData NewData, string NewName)
        {
            Drawing NewDrawing = MyParentMovie.Library.AddDrawing(NewData, NewName);
            NewDrawing.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewDrawing, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewDrawing, NewName);
            Rendering = true;
        }

        /// <summary>
        /// A new nested timeline is created through the stage editor's library, using the parent
        /// movie. It gets one layer in its current scene before it is shown.
        /// </summary>
        void AddTimeline()
        {
            String Name = null;
            Timeline NewSprite = MyMovie.Movie.Library.AddTimeline(MyParentMovie, out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            NewSprite.TimelineData.CurrentScene.AddLayer();
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddButton()
        {
            String Name = null;
            Button NewSprite = MyParentMovie.Library.AddButton("Text", out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddToggleButton()
        {
            String Name = null;
            Button NewSprite = MyParentMovie.Library.AddToggleButton("Text", out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddYouTube()
        {
            String Name = null;
            YouTube NewSprite = MyParentMovie.Library.AddYouTube(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddVimeo()
        {
            String Name = null;
            Vimeo NewSprite = MyParentMovie.Library.AddVimeo(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }
        
        void AddVideo()
        {
            String Name = null;
            Video NewSprite = MyParentMovie.Library.AddVideo(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddImageViewer()
        {
            String Name = null;
            ImageViewer NewSprite = MyParentMovie.Library.AddImageViewer(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddImageSequence()
        {
            String Name = null;
            ImageSequence NewSprite = MyParentMovie.Library.AddImageSequence(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddPage()
        {
            String Name = null;
            Page NewSprite = MyParentMovie.Library.AddPage(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        void AddHTML()
        {
            String Name = null;
            HTMLItem NewSprite = MyParentMovie.Library.AddHTML(out Name);
            NewSprite.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewSprite, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewSprite, Name);
            Rendering = true;
        }

        /// <summary>
        /// Clears both the frame selection and the property editor.
        /// </summary>
        void ClearSelected()
        {
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            SetPropertyObject(null, null);
        }

        /// <summary>
        /// The panel manager is sized to the inner area before the base resize runs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            MyPanelManager.Bounds = InnerBounds;
            base.OnResize(e);
        }

        #region IKeyControl Members

        /// <summary>
        /// The form itself reports only SelectNone.
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            get { return KeyControlTypes.SelectNone; }
        }

        /// <summary>
        /// Offers a shortcut id to the stage editor and then to each ancestor that implements
        /// IKeyControl, stopping at the first that handles it. Returns false when none does.
        /// </summary>
        public bool RunShortcut(String NewId)
        {
            RenderControl Control = MyMovie;
            bool Result = false;
            while (Control != null)
            {
                if (Control is IKeyControl)
                {
                    Result = ((IKeyControl)Control).RunShortcut(NewId);
                    if (Result) { return true; }
                }
                Control = Control.Parent;
            }
            return false;
        }

        #endregion
    }
}
