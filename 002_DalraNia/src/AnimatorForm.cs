/*
 * Runs the main editing window of an animation authoring program. A panel manager lays out four
 * panels (timeline, library, movie canvas and properties), and every toolbar item, menu item and
 * panel button sends a string command id into OnToolBarSelect, which opens dialogs or calls the
 * Add* methods that create library items. The movie's selection, current time and undo history
 * live in LocalChange.Get(MyMovie.Movie). Changes made by any control arrive through the
 * GlobalChange events, which this form turns into updates of the properties panel, the canvas
 * selection outline and the toolbar state. Library items reach the stage through AddToTimeline,
 * movies are written by Save as zip archives built in a temp folder, and CheckSaved runs before
 * the New, Open, recent-file and closing paths replace or drop the current movie.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex.CustomValues;
using ICSharpCode.SharpZipLib.Zip;
using ZalneMex.Forms;

namespace DalraNia
{
    /// <summary>
    /// The window both hosts the editor and implements IKeyControl itself. Its RunShortcut passes
    /// commands up the movie editor's parent chain, and its own AllowedKeyTypes offers only
    /// selection.
    /// </summary>
    public class AnimatorForm : RenderForm, IKeyControl
    {
        /// <summary>
        /// Lays out the four edit panels. OnResize sets it to the form's InnerBounds every time the
        /// size changes.
        /// </summary>
        PanelManager MyPanelManager;
        EditPanel MyPanelTimeLine;
        EditPanel MyPanelLibrary;
        EditPanel MyPanelProperties;
        EditPanel MyPanelMovie;
        /// <summary>
        /// Scrolling host of the movie canvas with rulers. The GlobalChange handlers send it the
        /// selection rectangle and guide moves, and canvas pointer and scroll events are forwarded
        /// to it.
        /// </summary>
        RulerControl MyScrollMovie;
        /// <summary>
        /// Timeline view. Its TimeLine is bound to the edited movie and carries out frame delete,
        /// frame duplicate and sprite reordering for the canvas.
        /// </summary>
        DalraNia.Controls.TimelineScroll MyScrollTimeLine;
        PropertyTitle MyPropertyTitle;
        ScrollControl MyScrollProperties;
        ScrollControl MyScrollLibrary;
        DalraNia.Controls.MovieEditor MyMovie;
        /// <summary>
        /// Library sort choices. UpdateSort checks the item whose Id equals the stored setting and
        /// unchecks the others.
        /// </summary>
        ZalneMex.Controls.PopupMenu SortMenu;
        /// <summary>
        /// SetSceneName rebuilds this menu from the scene list. Each item's id is the scene name,
        /// which OnSceneMenuPress matches against.
        /// </summary>
        ZalneMex.Controls.PopupMenu ScenesMenu;
        ZalneMex.Controls.PropertyEditor MyProperties;
        DalraNia.Controls.LibraryViewer MyLibrary;
        /// <summary>
        /// Shows the canvas zoom as a percentage. The text is set once in the constructor and
        /// rewritten after each zoom step.
        /// </summary>
        PanelLabel ZoomLabel;
        /// <summary>
        /// Created with this form as owner. Its OnSave event drives the timed save in
        /// MySaveManager_OnSave, and Dispose releases it.
        /// </summary>
        ZalneMex.Utilities.SaveManager MySaveManager;

        /// <summary>
        /// Last horizontal offset reported by the timeline scroll. It is kept so that a later
        /// MovieTime change redraws the panel's time header at the same offset rather than at 0.
        /// </summary>
        int TimelineScrollOffsetX = 0;
        /// <summary>
        /// Remembered scroll positions of the properties panel, keyed by the edited object's
        /// ToString text, so returning to an object restores where its list was. Two objects with
        /// the same ToString text share one entry.
        /// </summary>
        Dictionary<string, Point> MyPropertyScrollPositions = new Dictionary<string, Point>();


        /// <summary>
        /// Builds the panels, toolbar and menus and wires events, then opens the startup document.
        /// A non-empty NewFilename is used first, then the stored LastFile, and otherwise an empty
        /// movie with one layer. The timeline, properties panel and library are bound to the movie
        /// only after that load, so they show the movie that was actually opened.
        /// </summary>
        public AnimatorForm(string NewFilename)
            : base(true, true)
        {
            // Set up components
            MyPanelManager = new PanelManager(null);
            MyPanelTimeLine = new EditPanel();
            MyPanelLibrary = new EditPanel();
            MyPanelProperties = new EditPanel();
            MyPanelMovie = new EditPanel();
            MyScrollMovie = new RulerControl();
            MyPropertyTitle = new PropertyTitle();
            MyScrollProperties = new ScrollControl();
            MyScrollLibrary = new ScrollControl();
           
            SortMenu = new PopupMenu();
            ScenesMenu = new PopupMenu();
            MyProperties = new ZalneMex.Controls.PropertyEditor();
            
            //
            // Set up the common images once
            ArtColors.Load();
            MySaveManager = new SaveManager(this);
            MySaveManager.OnSave += new VEmpty(MySaveManager_OnSave);
            // These static subscriptions, like the GlobalChange, focus, error and interface-size
            // ones further down, are the ones Dispose removes again.
            ZalneMex.Forms.Update.OnUpdateFound += new VString(Update_OnUpdateFound);
            ZalneMex.Forms.Update.OnCheckSave += new BoolEmpty(CheckSaved);
            

            // Set up controls that are used elsewhere

            MyMovie = new DalraNia.Controls.MovieEditor();

            MyScrollTimeLine = new DalraNia.Controls.TimelineScroll();
            // Scroll events store the offset and redraw the time header. See
            // MyScrollTimeLine_OnScroll.
            MyScrollTimeLine.OnScroll += new VInt(MyScrollTimeLine_OnScroll);
            
            MyLibrary = new DalraNia.Controls.LibraryViewer(false);


            // Form properties
            Version v = Tools.Version;
            // The first title shows only the product name and major.minor version. UpdateTitle
            // later puts the file name in front of it.
            this.Text = SoftwareSettings.FullSoftwareName + " " + v.Major + "." + v.Minor;
            if (Tools.IsBeta)
            {
                this.Text += " [Beta]";
            }

            //
            // The panel manager controls the whole interface

            Controls.Add(MyPanelManager);

           
            MyPanelManager.SetControls(MyPanelTimeLine, MyPanelLibrary, MyPanelMovie, MyPanelProperties);


            //
            // The timeline and all the movie frames

            MyPanelTimeLine.Control = MyScrollTimeLine;
            // The ids given to panel buttons ("AddLayer", "SceneList") reach MyPanelSelect, which
            // treats them exactly like toolbar commands.
            MyPanelTimeLine.AddButton("AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"));
            MyPanelTimeLine.AddDropMenu("SceneList", "~Scenes", ScenesMenu);
            MyPanelTimeLine.OnSelect += new VString(MyPanelSelect);
            // A click in the time header reports a time, which MyPanelTimeLine_OnTime makes the
            // movie time.
            MyPanelTimeLine.OnTime += new VObjectInt(MyPanelTimeLine_OnTime);
            // Draws the time header with scroll offset 0 at time 0 before any movie is loaded.
            MyPanelTimeLine.ShowTimeline(0, 0);
            //
            // The movie itself

            MyPanelMovie.Control = MyScrollMovie;
           
            // Repeat buttons keep sending ZoomPlus or ZoomMinus while held. The range limits are
            // applied in OnToolBarSelect, not here.
            MyPanelMovie.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
            ZoomLabel = MyPanelMovie.AddLabel(50);
            // The label starts from the editor's initial zoom. The zoom commands keep it in step
            // afterwards.
            ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
            MyPanelMovie.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
            MyPanelMovie.OnSelect += new VString(MyPanelMovie_OnSelect);


            // The properties panel shares the movie panel's handler, so its EditMovie button runs
            // the same command as the toolbar entry.
            MyPanelProperties.OnSelect += new VString(MyPanelMovie_OnSelect);
            MyPanelProperties.Control = MyScrollProperties;
            MyPanelProperties.TitleControl = MyPropertyTitle;
            MyPanelProperties.Text = new LangText("~Properties");
            MyPanelProperties.AddButton("EditMovie", "~EditMovie", ImageManager.Get("Movie"));


            MyPanelLibrary.Control = MyScrollLibrary;
            MyPanelLibrary.Text = new LangText("~Library");
            MyPanelLibrary.AddButton("AddFolder", "~Folder", "~FolderHelp", ImageManager.Get("AddFolder"));
            MyPanelLibrary.AddButton("Import", "~Import", "~ImportHelp", ImageManager.Get("Import"));
            // Each sort item calls OnToolBarSelect directly, with its Id as the command.
            SortMenu.AddItem(new RenderMenuItem("~SortAlphabetically", "SortAlphabetically", null, this.OnToolBarSelect));
            SortMenu.AddItem(new RenderMenuItem("~SortType", "SortType", null, this.OnToolBarSelect));
            SortMenu.AddItem(new RenderMenuItem("~SortNone", "SortNone", null, this.OnToolBarSelect));
            MyPanelLibrary.AddMenu("Sort", "~SortHelp", ImageManager.Get("Sort"), SortMenu);
            // Checks the item for the stored sort before the panel is shown for the first time.
            UpdateSort();
            MyPanelLibrary.OnSelect += new VString(MyPanelSelect);


           
            // Pointer and scroll notices from the canvas are forwarded unchanged to the ruler
            // host's MovePointer and MoveScroll.
            MyMovie.OnMove += new VIntInt(MyMovie_OnMove);
            MyMovie.OnMoveScroll += new VIntIntInt(MyMovie_OnMoveScroll);


            MyScrollLibrary.Bars = ZalneMex.Controls.ScrollControlBars.VScroll;
            MyScrollLibrary.Control = MyLibrary;
            // Adding an item to the stage, styling, deleting and in-use checks are answered here,
            // because they need the movie, the properties panel and the canvas centre, which only
            // this form holds together.
            MyLibrary.OnAddSprite += new VObjectString(MyLibrary_OnAddSprite);
            MyLibrary.OnStyle += new VObjectString(SetPropertyObject);
            MyLibrary.OnDelete += new VObject(MyLibrary_OnDelete);
            MyLibrary.OnInUse += new BoolObject(MyLibrary_OnInUse);



            // Tool bar

            // File
            ToolBar.Add(CommonMenus.New, "~TopFile");
            ToolBar.Add(CommonMenus.Open, "~TopFile");
            ToolBar.Add(CommonMenus.Save, "~TopFile");
            ToolBar.Add(CommonMenus.SaveAs, "~TopFile");
            ToolBar.AddRecentList("~TopFile");
            ToolBar.Add(CommonMenus.Quit, "~TopFile");

            // Edit
            ToolBar.Add(CommonMenus.Undo, "~TopEdit");
            ToolBar.Add(CommonMenus.Redo, "~TopEdit");
            ToolBar.Add(CommonMenus.Cut, "~TopEdit");
            ToolBar.Add(CommonMenus.Copy, "~TopEdit");
            ToolBar.Add(CommonMenus.Paste, "~TopEdit");
            ToolBar.Add(CommonMenus.Duplicate, "~TopEdit");
            ToolBar.Add(CommonMenus.Move, "~TopEdit");
            ToolBar.Add(CommonMenus.Resize, "~TopEdit");
            ToolBar.Add(CommonMenus.Rotate, "~TopEdit");
            ToolBar.Add(CommonMenus.Transform, "~TopEdit");
            ToolBar.Add(CommonMenus.Align, "~TopEdit");
            ToolBar.Add(CommonMenus.Delete, "~TopEdit");
            ToolBar.Add(CommonMenus.Rename, "~TopEdit");
            ToolBar.Add(CommonMenus.SelectAll, "~TopEdit");
            ToolBar.Add(CommonMenus.SelectNone, "~TopEdit");

            // View
            ToolBar.Add("~ZoomPlus", "ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"), "~TopView", new ShortcutKey(Keys.Alt, Keys.Up), false);
            ToolBar.Add("~ZoomMinus", "ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"), "~TopView", new ShortcutKey(Keys.Alt, Keys.Down), false);

            ToolBar.Add("~Grid", "Grid", null, ImageManager.Get("Grid"), "~TopView", new ShortcutKey(Keys.Control, Keys.G), false);
            ToolBar.Add("~Guides", "Guides", "~GuidesHelp", ImageManager.Get("Guides"), "~TopView", new ShortcutKey(Keys.Control, Keys.Shift, Keys.G), false);
            ToolBar.Add("~ClearGuides", "ClearGuides", "~ClearGuidesHelp", null, "~TopView");

            // A check menu with two shortcut keys for the same command.
            ToolBar.AddCheckMenu("~ShowRulers", "ShowRulers", ImageManager.Get("Ruler"), "~TopView", new ShortcutKey(Keys.Control, Keys.R), new ShortcutKey(Keys.Alt, Keys.R), false);

            ToolBar.Add("~Preferences", "Preferences", null, ImageManager.Get("Edit"), "~TopView", new ShortcutKey(Keys.F3), new ShortcutKey(Keys.Control, Keys.Oemcomma), false);


            // Movie
            ToolBar.Add("~Play", "Play", "~PlayHelp", ImageManager.Get("Play"), "~TopMovie", new ShortcutKey(Keys.F5));
            ToolBar.Add("~PlayFromFrame", "PlayFromFrame", "~PlayFromFrameHelp", ImageManager.Get("Play"), "~TopMovie", new ShortcutKey(Keys.Shift, Keys.F5), false);
            ToolBar.Add("~PlayScene", "PlayScene", "~PlaySceneHelp", ImageManager.Get("Play"), "~TopMovie", new ShortcutKey(Keys.F6), false);
            ToolBar.Add("~Scenes", "Scenes", "~ScenesHelp", ImageManager.Get("Scene"), "~TopMovie", new ShortcutKey(Keys.F7), new ShortcutKey(Keys.Control, Keys.K), true);

            // Timeline
            ToolBar.Add("~Layer", "AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"), "~TopMovie", new ShortcutKey(Keys.Control, Keys.L), false);


            // Library
            ToolBar.Add("~Folder", "AddFolder", "~FolderHelp", ImageManager.Get("AddFolder"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.Shift, Keys.F), false);

            ToolBar.Add("~Import", "Import", "~ImportHelp", ImageManager.Get("Import"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.I), false);
            ToolBar.Add("~ClipArt", "ClipArt", "~ClipArtHelp", ImageManager.Get("ClipArt"), "~TopLibrary", new ShortcutKey(Keys.Control, Keys.Shift, Keys.C), true);


            // Shapes
            ToolBar.Add("~Shapes", "Shapes", null, null, "~TopLibrary");
            // SetFavs lists, by command id, the commands shown directly under "AnimatorShapes".
            // The remaining shapes go in the MoreShapes drop list filled below.
            ToolBar.SetFavs("AnimatorShapes", "AddDrawing,AddImage,AddText,AddBox,AddButton,AddCircle,AddSound,AddTriangle,AddVideo,AddTimeline");
            ToolBar.AddDrop("MoreShapes", "~MoreShapesHelp");
            // The names are language keys. Their command ids and image names are built from them
            // in the loop after the sort.
            string[] ExtraList = { "Box", "Circle", "Line", "Triangle", "RoundBox", "RightTriangle", "Star", "Segment", "Donut", "DonutSegment", "Arrow", "Plus", "Diamond", "RegularShape", "RegularBorder", "Tear", "Stamp" };
            // Bubble sort on the translated names, so the drop list reads alphabetically in the
            // current language. Passes repeat until one pass makes no swap. Example, if the
            // translations sort as the English words do: "Star", "Arrow", "Box" becomes "Arrow",
            // "Box", "Star" after one pass, and a second pass confirms it.
            bool FoundSwap = false;
            string Temp = null;
            do
            {
                FoundSwap = false;
                for (int i = 0; i < ExtraList.Length - 1; i++)
                {
                    // String.Compare without options compares by the current culture, so the order
                    // follows that culture's rules for the translated text.
                    if (String.Compare(Lang.Get(ExtraList[i]), Lang.Get(ExtraList[i + 1])) > 0)
                    {
                        Temp = ExtraList[i];
                        ExtraList[i] = ExtraList[i + 1];
                        ExtraList[i + 1] = Temp;
                        FoundSwap = true;
                    }
                }
            } while (FoundSwap);
            for (int i = 0; i < ExtraList.Length; i++)
            {
                // "Box" is replaced by "Rectangle" only in the command and image names. "Box"
                // therefore sends AddRectangle and "RoundBox" sends AddRoundRectangle, the ids
                // OnToolBarSelect handles, while the label and help keys keep "Box".
                ToolBar.Add("~" + ExtraList[i], "Add" + ExtraList[i].Replace("Box", "Rectangle"), "~" + ExtraList[i] + "Help", ImageManager.Get(ExtraList[i].Replace("Box", "Rectangle")), ".Shapes", "MoreShapes", default(ShortcutKey), default(ShortcutKey), true);
            }

            // Objects
            ToolBar.Add("~Objects", "Objects", null, null, "~TopLibrary", default(ShortcutKey), false);
            ToolBar.AddDrop("MoreObjects", "~MoreObjectsHelp");
            ToolBar.Add("~Drawing", "Drawing", "~DrawingHelp", ImageManager.Get("Drawing"), ".Objects", "MoreObjects", new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), new ShortcutKey(Keys.Control, Keys.Shift, Keys.D), true);
            ToolBar.Add("~Image", "AddImage", "~ImageHelp", ImageManager.Get("Image"), ".Objects", "MoreObjects", new ShortcutKey(Keys.Control, Keys.Shift, Keys.I), new ShortcutKey(Keys.Control, Keys.Shift, Keys.I), true);
            ToolBar.Add("~Text", "AddText", "~TextHelp", ImageManager.Get("Text"), ".Objects", "MoreObjects", new ShortcutKey(Keys.Control, Keys.Shift, Keys.T), new ShortcutKey(Keys.Control, Keys.Shift, Keys.T), true);

            // Each command id is "Add" plus the name, and it needs a matching case in
            // OnToolBarSelect to do anything.
            string[] ObjectList = { "TextBox", "Timeline", "Button", "ToggleButton", "Link", "ImageViewer", "ImageSequence", "Page", "InputText", "InputPassword", "InputHidden", "InputMultilineText", "InputCheckbox", "InputOption", "Sound", "SoundLink", "Video", "YouTube", "Vimeo", "HTML" };
            // The version 4 list differs only by adding ImageGrid after Link and InputSelect after
            // InputOption.
            if (Tools.IsVersion4)
            {
                ObjectList = new string[] { "TextBox", "Timeline", "Button", "ToggleButton", "Link", "ImageGrid", "ImageViewer", "ImageSequence", "Page", "InputText", "InputPassword", "InputHidden", "InputMultilineText", "InputCheckbox", "InputOption", "InputSelect", "Sound", "SoundLink", "Video", "YouTube", "Vimeo", "HTML" };
            }
            for (int i = 0; i < ObjectList.Length; i++)
            {
                ToolBar.Add("~" + ObjectList[i], "Add" + ObjectList[i], "~" + ObjectList[i] + "Help", ImageManager.Get(ObjectList[i]), ".Objects", "MoreObjects", default(ShortcutKey), default(ShortcutKey), true);
            }


            // Script
            ToolBar.Add("~ScriptFile", "ScriptFile", "~ScriptFileHelp", ImageManager.Get("Script"), "~TopLibrary");
            ToolBar.Add("~CSSFile", "CSSFile", "~CSSFileHelp", ImageManager.Get("CSSFile"), "~TopLibrary");
            ToolBar.Add("~XMLFile", "XMLFile", "~XMLFileHelp", ImageManager.Get("XMLFile"), "~TopLibrary");


            // Import export
            ToolBar.Add("~ImportLibrary", "ImportLibrary", "~ImportLibraryHelp", ImageManager.Get("ImportLibrary"), "~TopLibrary");
            ToolBar.Add("~EditMovie", "EditMovie", "~EditMovieHelp", ImageManager.Get("Movie"), "~TopMovie", new ShortcutKey(Keys.Control, Keys.M), false);

            ToolBar.Add("~Timeline", "Timeline", null, null, "~TopMovie");

            // Timeline menu
            ToolBar.Add("~TimelineStart", "TimelineStart", null, null, ".Timeline", new ShortcutKey(Keys.Alt, Keys.Home), false);
            ToolBar.Add("~TimelineBackward", "TimelineBackward", null, null, ".Timeline", new ShortcutKey(Keys.Alt, Keys.Left), false);
            ToolBar.Add("~TimelineForward", "TimelineForward", null, null, ".Timeline", new ShortcutKey(Keys.Alt, Keys.Right), false);
            ToolBar.Add("~TimelineEnd", "TimelineEnd", null, null, ".Timeline", new ShortcutKey(Keys.Alt, Keys.End), false);
            
            ToolBar.Add("~Export", "Export", "~ExportHelp", ImageManager.Get("Export"), "~TopMovie", new ShortcutKey(Keys.Control, Keys.E));


            //
            // Help menu

            ToolBar.AddHelp(true);


            MyScrollMovie.AutoCenter = true;
            MyScrollMovie.Control = MyMovie;


            MyScrollProperties.Bars = ScrollControlBars.All;
            MyScrollProperties.Control = MyProperties;
            // OnSetScroll stores and OnGetScroll restores the scroll position for the shown object
            // in MyPropertyScrollPositions.
            MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
            MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);


            // A non-empty NewFilename replaces LastFile and is written to the settings and the
            // recent list before loading is tried, so it is remembered even if AllowExtension then
            // refuses it.
            string LastFile = SoftwareSettings.GetString("LastFile");
            if (!string.IsNullOrEmpty(NewFilename))
            {
                LastFile = NewFilename;
                SoftwareSettings.SetString("LastFile", LastFile);
                SoftwareSettings.AddRecent(LastFile);
                SoftwareSettings.Save();
                ToolBar.UpdateRecent();
            }
            // AllowExtension may show a message or ask the user. Any refusal, like a missing file,
            // falls back to an empty movie.
            if (!String.IsNullOrEmpty(LastFile) && File.Exists(LastFile) && AllowExtension(LastFile))
            {
                MyMovie.Load(LastFile);
                ClearSelected();
                Tools.Track(Tools.PlatformCode + "Load");
            }
            else
            {
                // An empty movie gets one layer, which becomes the selected layer. Saved is set so
                // that closing an untouched new window does not ask to save.
                MyMovie.Clear();
                LocalChange.Get(MyMovie.Movie).SelectedLayer = MyMovie.AddLayer();

                ClearSelected();
                LocalChange.Saved = true;
            }


            // Bound after loading, so the timeline shows the loaded or newly cleared movie.
            MyScrollTimeLine.TimeLine.Movie = MyMovie.Movie;
            MyScrollTimeLine.OnEditSprite += new DalraNia.Controls.VSprite(MyScrollTimeLine_OnEditSprite);
            MyScrollTimeLine.OnEditFrame += new VEmpty(MyScrollTimeLine_OnEditFrame);
            MyScrollTimeLine.OnDropLibraryItem += new VObjectObject(MyScrollTimeLine_OnDropLibraryItem);
            MyScrollTimeLine.TimeLine.Refresh();


            // The property editor records its edits in the movie's undo history, which the Undo
            // and Redo commands then replay.
            MyProperties.SetUndoHistory(LocalChange.Get(MyMovie.Movie).Undo);
            MyProperties.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
            // The movie itself is the first object shown in the properties panel.
            SetPropertyObject(MyMovie.Movie, null);
            MyProperties.OnCustomEdit += new ObjectObject(MyProperties_OnCustomEdit);


            MyLibrary.Library = MyMovie.Movie.Library;
            MyLibrary.OnShow += new VNestItem(MyLibrary_OnShow);
            MyLibrary.Refresh();


            // Controls report changes through GlobalChange. These two handlers keep the panels,
            // the canvas outline and the toolbar in step with them.
            GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            MyMovie.OnDelete += new VEmpty(MyMovie_OnDelete);
            MyMovie.OnDuplicate += new VEmpty(MyMovie_OnDuplicate);
            MyMovie.OnTransform += new VEmpty(MyMovie_OnTransform);
            MyMovie.OnEdit += new VEmpty(MyMovie_OnEdit);
            MyMovie.OnEditMovie += new VEmpty(MyMovie_OnEditMovie);
            MyMovie.OnMoveSprite += new VString(MyMovie_OnMoveSprite);
            MyMovie.OnDropSprite += new VStringIntInt(MyMovie_OnDropSprite);


            // A focus change can change which control's key types apply, so the toolbar state is
            // computed again.
            Tools.OnFocusChanged += new VEmpty(Tools_OnFocusChanged);

            ErrorForm.OnError += ErrorForm_OnError;

            // Toolbar state, title and scene menu are first computed here, now that a movie
            // exists.
            UpdateToolbar();
            UpdateTitle();
            SetSceneName();
            DalreTo.OnChanged += new VEmpty(DalreTo_OnChanged);

            // Sets a default inner size and a minimum size before LoadMax is applied.
            SetInnerSize(new Size(940, 600));
            MinimumSize = new Size(400, 300);
            LoadMax(false, true);
            BringToFront();

            Tools.Track(Tools.PlatformCode + "Animator");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        /// <summary>
        /// Decides from the file's extension whether it may be opened as a movie. The extension is
        /// lowercased first, so ".HANI" passes as well. Video files and importable media are
        /// refused with a message naming the file, and any other extension asks the user and opens
        /// only on Yes. Example: "clip.MP4" shows the video message and returns false.
        /// </summary>
        private bool AllowExtension(string Filename)
        {
            string FE = Path.GetExtension(Filename).ToLower();
            switch (FE)
            {
                case ".hani":
                    return true;
                case ".mp4":
                case ".wmv":
                case ".avi":
                case ".mov":
                    MessageForm.Show(Lang.Get("UnknownVideoExtension", new object[] { Path.GetFileName(Filename) }), ZalneMex.Languages.Lang.Get("Open"), "Video", MessageBoxButtons.OK);
                    return false;
                // Media and script types that Import accepts are refused here, with the message
                // for importable files instead of the video one.
                case ".bmp":
                case ".gif":
                case ".jpg":
                case ".png":
                case ".jpeg":
                case ".tif":
                case ".tiff":
                case ".wmf":
                case ".hdrw":
                case ".svg":
                case ".js":
                case ".css":
                case ".xml":
                case ".wav":
                case ".mp3":
                    MessageForm.Show(Lang.Get("UnknownImportExtension", new object[] { Path.GetFileName(Filename) }), ZalneMex.Languages.Lang.Get("Open"), "Import", MessageBoxButtons.OK);
                    return false;

                // Unknown extensions can still be opened if the user answers Yes. No falls through
                // to the false at the end.
                default:
                    if (MessageForm.Show(Lang.Get("UnknownExtension", new object[] { Path.GetFileName(Filename) }), ZalneMex.Languages.Lang.Get("Open"), "Document", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// The time header reports the clicked time in Value2. It becomes the movie time, and the
        /// timeline then scrolls to show it.
        /// </summary>
        private void MyPanelTimeLine_OnTime(object Value1, int Value2)
        {
            LocalChange.Get(MyMovie.Movie).Time = Value2;
            MyScrollTimeLine.ScrollToTime();
        }
        /// <summary>
        /// Keeps the offset for later MovieTime redraws and redraws the time header at the current
        /// movie time.
        /// </summary>
        private void MyScrollTimeLine_OnScroll(int Value)
        {
            TimelineScrollOffsetX = Value;
            MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
        }
        /// <summary>
        /// Reruns the form's resize handling with no event data, so the panels are laid out again
        /// at the new interface size.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            this.OnResize(null);
        }
        /// <summary>
        /// Save callback from the save manager. It does nothing when there are no unsaved changes.
        /// Off the UI thread the save is marshalled with Invoke, and any exception from that is
        /// dropped, so that save is skipped rather than raised in the caller.
        /// </summary>
        private void MySaveManager_OnSave()
        {
            if (!LocalChange.Saved)
            {
                if (this.InvokeRequired)
                {
                    try
                    {
                        this.Invoke(new VEmpty(this.TSSave));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    TSSave();
                }
            }
        }
        /// <summary>
        /// Each handler is removed with a new delegate instance. This works because delegates
        /// compare equal when they share target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (MySaveManager != null)
            {
                MySaveManager.Dispose();
            }
            // The shared events would otherwise keep calling into this closed window.
            ZalneMex.Forms.Update.OnUpdateFound -= new VString(Update_OnUpdateFound);
            ZalneMex.Forms.Update.OnCheckSave -= new BoolEmpty(CheckSaved);
            GlobalChange.OnItemChanged -= new VString(GlobalChange_OnItemChanged);
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            Tools.OnFocusChanged -= new VEmpty(Tools_OnFocusChanged);
            ErrorForm.OnError -= ErrorForm_OnError;
            DalreTo.OnChanged -= new VEmpty(DalreTo_OnChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose(disposing);
        }
        /// <summary>
        /// Saves only a movie that already has a file name. An untitled movie is left alone, since
        /// Save would open the Save As dialog. The Save button is highlighted during the save, and
        /// passing true marks it as automatic when tracked.
        /// </summary>
        private void TSSave()
        {
            if (MyMovie.Movie.Filename != null)
            {
                ToolBar.Highlight("Save", true);
                Save(true);
                ToolBar.Highlight("Save", false);
            }
        }
        /// <summary>
        /// Reads the setting under the key "LibarySort", with "SortNone" as the default, and checks
        /// only the matching item. Example: a stored "SortType" checks SortType and unchecks the
        /// other two.
        /// </summary>
        private void UpdateSort()
        {
            string SortType = SoftwareSettings.GetString("LibarySort", "SortNone");
            for (int i = 0; i < SortMenu.Count; i++)
            {
                SortMenu[i].Checked = SortMenu[i].Id == SortType;
            }
        }
        /// <summary>
        /// Shows the current scene's name under the timeline title and rebuilds ScenesMenu from
        /// scratch, one item per scene in order, with chosen scenes checked. Clearing first removes
        /// items for scenes that were renamed or deleted.
        /// </summary>
        private void SetSceneName()
        {
            MyPanelTimeLine.SubText = new LangText(MyMovie.Movie.CurrentScene.Name);
            MyPanelTimeLine.SubIcon = "Scene";
            ScenesMenu.Clear();
            {
                RenderMenuItem Item;
                for (int i = 0; i < MyMovie.Movie.SceneCount; i++)
                {
                    Item = new RenderMenuItem(MyMovie.Movie[i].Name, MyMovie.Movie[i].Name, ImageManager.Get("Scene"), OnSceneMenuPress);
                    ScenesMenu.AddItem(Item);
                    if (MyMovie.Movie[i].Chosen)
                    {
                        Item.Checked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Switches scenes by name. Every scene whose name equals Value is marked chosen and moved
        /// to time 0, and all others are unmarked, so two scenes with the same name would both be
        /// chosen. Frame and layer selection are cleared, a CurrentScene change is broadcast and
        /// the menu is rebuilt so the check moves.
        /// </summary>
        private void OnSceneMenuPress(object Sender, string Value)
        {
            Rendering = false;
            for (int i = 0; i < MyMovie.Movie.SceneCount; i++)
            {
                if (MyMovie.Movie[i].Name == Value)
                {
                    MyMovie.Movie[i].Chosen = true;
                    MyMovie.Movie.MoveToTime(0, MyMovie.Movie[i]);
                }
                else
                {
                    MyMovie.Movie[i].Chosen = false;
                }
            }
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            LocalChange.Get(MyMovie.Movie).SelectedLayer = null;
            GlobalChange.ChangeValue(MyMovie.Movie.CurrentScene, "CurrentScene");
            SetSceneName();
            AddInvalidate();
            Rendering = true;
        }
        /// <summary>
        /// The canvas's request to edit the movie shows the movie in the properties panel.
        /// </summary>
        private void MyMovie_OnEditMovie()
        {
            SetPropertyObject(MyMovie.Movie, null);
        }
        /// <summary>
        /// A library item dropped on the timeline is turned into its library name and added the
        /// same way as MyLibrary_OnAddSprite does, at the centre of the visible canvas.
        /// </summary>
        private void MyScrollTimeLine_OnDropLibraryItem(object Value1, object Value2)
        {
            string Name = MyMovie.Movie.Library.GetName((Animation.ILibraryItem)Value2);
            MyLibrary_OnAddSprite(null, Name);
        }
        /// <summary>
        /// When an error is reported, the user is offered the chance to save unsaved work through
        /// CheckSaved.
        /// </summary>
        private void ErrorForm_OnError()
        {
            CheckSaved();
        }
        /// <summary>
        /// Answers the library viewer's in-use question through Movie.InUse, with false as its
        /// second argument.
        /// </summary>
        private bool MyLibrary_OnInUse(object Value)
        {
            Animation.ILibraryItem Temp = (Animation.ILibraryItem)Value;
            return MyMovie.Movie.InUse(Temp, false);
        }
        /// <summary>
        /// Restores the properties scroll for the object now shown. With no object, or an object
        /// never scrolled before, the panel starts at 0,0.
        /// </summary>
        private void MyProperties_OnGetScroll()
        {
            if (MyProperties.GetObject() == null)
            {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
                return;
            }
            string Id = MyProperties.GetObject().ToString();
            if (MyPropertyScrollPositions.ContainsKey(Id))
            {
                Point P = MyPropertyScrollPositions[Id];
                MyScrollProperties.HorizontalValue = P.X;
                MyScrollProperties.VerticalValue = P.Y;
            }
            else
            {
                MyScrollProperties.HorizontalValue = 0;
                MyScrollProperties.VerticalValue = 0;
            }
        }
        /// <summary>
        /// Stores the current scroll under the object's ToString key, adding the entry or
        /// overwriting it. Nothing is stored when no object is shown.
        /// </summary>
        private void MyProperties_OnSetScroll()
        {
            if (MyProperties.GetObject() != null)
            {
                string Id = MyProperties.GetObject().ToString();
                Point P = new Point(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
                if (!MyPropertyScrollPositions.ContainsKey(Id))
                {
                    MyPropertyScrollPositions.Add(Id, P);
                }
                else
                {
                    MyPropertyScrollPositions[Id] = P;
                }
            }
        }
        /// <summary>
        /// Shows the library item named by the sprite's ItemName. If the library has no item of
        /// that name, the movie is shown instead.
        /// </summary>
        private void MyScrollTimeLine_OnEditSprite(DalraNia.Animation.Sprite NewSprite)
        {
            Animation.ILibraryItem Temp = MyMovie.Movie.Library[NewSprite.ItemName];
            if (Temp != null)
            {
                SetPropertyObject(Temp, NewSprite.ItemName);
            }
            else
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }
        /// <summary>
        /// Shows the selected frame with its time as the title id, or the movie when no frame is
        /// selected.
        /// </summary>
        private void MyScrollTimeLine_OnEditFrame()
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
        private void MyMovie_OnMoveScroll(int Value1, int Value2, int Value3)
        {
            MyScrollMovie.MoveScroll(Value1, Value2, Value3);
        }
        private void MyMovie_OnMove(int Value1, int Value2)
        {
            MyScrollMovie.MovePointer(Value1, Value2);
        }
        /// <summary>
        /// Update notices may arrive on another thread, so the prompt is moved to the UI thread
        /// with Invoke.
        /// </summary>
        private void Update_OnUpdateFound(string NewVersion)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VString(this.TSUpdate), new object[] { NewVersion });
            }
            else
            {
                TSUpdate(NewVersion);
            }
        }
        /// <summary>
        /// Asks whether to install the new version. Any exception from the dialogs is dropped, so a
        /// failed update does not stop the editor.
        /// </summary>
        private void TSUpdate(string NewVersion)
        {
            try
            {
                DialogResult Answer = MessageForm.Show(this, Lang.Get("Update") + " " + NewVersion + "\r\n\r\n" + Lang.Get("UpdateAvailable"), Lang.Get("Update") + " " + NewVersion, "Update", MessageBoxButtons.YesNo);
                if (Answer == DialogResult.Yes)
                {
                    ZalneMex.Forms.Update Up = ZalneMex.Forms.Update.Create(true);
                    // Yes: the installer has started. Under Mono an exit from inside the dialog's
                    // loop would not end Application.Run, so the program ends here.
                    if (Up.ShowDialog(this) == DialogResult.Yes)
                    {
                        System.Windows.Forms.Application.Exit();
                    }
                }
            }
            catch
            {
            }
        }
        private void Tools_OnFocusChanged()
        {
            UpdateToolbar();
        }
        /// <summary>
        /// Panel buttons share the toolbar's command path. Their ids go to OnToolBarSelect with no
        /// sender.
        /// </summary>
        private void MyPanelMovie_OnSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }
        /// <summary>
        /// A sprite dropped on the canvas carries its library name and the two drop coordinates,
        /// which go straight to AddToTimeline without the centre calculation.
        /// </summary>
        private void MyMovie_OnDropSprite(string Value1, int Value2, int Value3)
        {
            AddToTimeline(Value1, Value2, Value3);
        }
        /// <summary>
        /// Scrolls the library so the bounds of the given item are visible.
        /// </summary>
        private void MyLibrary_OnShow(NestItem Item)
        {
            MyScrollLibrary.ShowBox(Item.Bounds);
        }
        private void MyPanelSelect(string Value1)
        {
            OnToolBarSelect(null, Value1);
        }
        /// <summary>
        /// Calls itself again through Invoke when off the UI thread, so DalreTo.Refresh runs only
        /// on the UI thread.
        /// </summary>
        private void DalreTo_OnChanged()
        {
            MySaveManager.Move();
            if (this.InvokeRequired)
            {
                this.Invoke(new VEmpty(this.DalreTo_OnChanged));
            }
            else
            {
                DalreTo.Refresh();
            }
        }
        protected override void OnActivated(EventArgs e)
        {
            if (!Tools.FileManagerChecking || !Tools.HOn || !Tools.FileManagerMonitoring)
            {
                Tools.Track(Tools.PlatformCode + "Stop");
                ZalneMex.Render.SystemInformation.Exit();
                try
                {
                    Thread.CurrentThread.Abort();
                }
                catch
                {
                }
            }
            else
            {
                base.OnActivated(e);
            }
        }
        /// <summary>
        /// Opens the editor dialog that matches the runtime type of a property value the property
        /// editor cannot edit inline. It returns the new value, or the original Value when nothing
        /// changed, and returning the same object tells the caller there is no change. The loader
        /// and drawing branches also clear Saved when they return a new value.
        /// </summary>
        private object MyProperties_OnCustomEdit(object Value)
        {
            if (Value is DalraNia.Animation.TimelineData)
            {
                DalraNia.Animation.TimelineData Temp = (DalraNia.Animation.TimelineData)Value;
                if (Temp == null)
                {
                    Temp = new DalraNia.Animation.TimelineData((DalraNia.Animation.Movie)MyMovie.Movie);
                }
                DalraNia.Animation.TimelineData OldForm = Temp.Duplicate();
                DalraNia.Animation.TimelineData NewForm = null;

                DalraNia.Forms.TimelineForm F = DalraNia.Forms.TimelineForm.Create(Temp, (DalraNia.Animation.Movie)MyMovie.Movie);
                F.ShowDialog(this);


                MyLibrary.Refresh();
                if (NewForm != null && !NewForm.Match(OldForm))
                {
                    LocalChange.Saved = false;
                    return NewForm;
                }
            }
            else if (Value is DalraNia.Animation.Loader)
            {
                DalraNia.Animation.Loader Temp = (DalraNia.Animation.Loader)Value;
                if (Temp == null)
                {
                    Temp = new DalraNia.Animation.Loader();
                }
                // The dialog edits a duplicate, so OldForm stays unchanged for the Matches test.
                // Only OK with a differing loader returns ANew.
                DalraNia.Animation.Loader OldForm = Temp;
                DalraNia.Forms.LoaderForm F = new DalraNia.Forms.LoaderForm((DalraNia.Animation.Movie)MyMovie.Movie, Temp.Duplicate(), MyMovie.Movie.BackColor);
                if (F.ShowDialog(this) == DialogResult.OK)
                {
                    DalraNia.Animation.Loader ANew = F.Loader;
                    if (!ANew.Matches(OldForm))
                    {
                        LocalChange.Saved = false;
                        return ANew;
                    }
                }
            }
            else if (Value is RenderImage)
            {
                // FinalImage is compared by reference. Any other object than the old image is
                // returned as the new value.
                RenderImage OldImage = (RenderImage)Value;

                string Name = ZalneMex.Languages.Lang.Get("Image");
                DalraNia.Forms.ImageForm F = DalraNia.Forms.ImageForm.Create(MyMovie.Movie, OldImage, Name);
                F.ShowDialog(this);

                RenderImage I = F.FinalImage;

                if (I != OldImage)
                {
                    return I;
                }
            }
            else if (Value is ImageList)
            {
                // Only OK replaces the list. Otherwise NewList stays equal to OldList, and Value
                // is returned at the end.
                ImageList OldList = (ImageList)Value;
                DalraNia.Forms.ImageListForm F = DalraNia.Forms.ImageListForm.Create(MyMovie.Movie.Library, OldList);
                DialogResult DR = F.ShowDialog(this);
                ImageList NewList = OldList;
                if (DR == DialogResult.OK)
                {
                    NewList = F.FinalList;
                }
                if (NewList != OldList)
                {
                    return NewList;
                }
            }
            else if (Value is OptionList)
            {
                // Same pattern as the image list: only OK with a different list returns it.
                OptionList OldList = (OptionList)Value;
                DalraNia.Forms.OptionListForm F = DalraNia.Forms.OptionListForm.Create(MyMovie.Movie.Library, OldList);
                DialogResult DR = F.ShowDialog(this);
                OptionList NewList = OldList;
                if (DR == DialogResult.OK)
                {
                    NewList = F.FinalList;
                }
                if (NewList != OldList)
                {
                    return NewList;
                }
            }
            else if (Value is byte[])
            {
                // The sound data is only shown. The dialog's outcome is not used, so Value comes
                // back unchanged.
                DalraNia.Forms.SoundForm F = DalraNia.Forms.SoundForm.Create((byte[])Value);
                F.ShowDialog(this);
            }
            else if (Value == null || Value is DalraNia.VectorDrawing.DrawingData)
            {
                DalraNia.VectorDrawing.DrawingData Temp = (DalraNia.VectorDrawing.DrawingData)Value;
                if (Temp == null)
                {
                    Temp = new DalraNia.VectorDrawing.DrawingData(MyMovie.Movie);
                }
                DalraNia.VectorDrawing.DrawingData OldDrawing = Temp;
                DalraNia.VectorDrawing.DrawingData NewDrawing = null;
                // The drawing dialog gets a duplicate, so Match compares its result against the
                // untouched original.
                DalraNia.Forms.DrawingForm F = DalraNia.Forms.DrawingForm.Create(Temp.Duplicate(), MyMovie.Movie);
                F.ShowDialog(this);

                NewDrawing = F.FinalDrawing;
                if (!NewDrawing.Match(OldDrawing))
                {
                    LocalChange.Saved = false;
                    return NewDrawing;
                }
            }
            return Value;
        }
        /// <summary>
        /// Lists the names of all bitmap library items for a choice property. Index 0 is left null
        /// and the names start at index 1. Example: a library holding bitmap "sky", a text and
        /// bitmap "sun" gives { null, "sky", "sun" }.
        /// </summary>
        private string[] MyProperties_OnCustomChoice(string Value1)
        {
            Animation.Library L = MyMovie.Movie.Library;
            List<string> AllList = new List<string>();

            int i;
            for (i = 0; i < L.Count; i++)
            {
                // L[i] gives the item name at position i and L[name] gives the item, so each
                // item's type is tested through its name.
                if (L[L[i]] is Animation.BitmapItem)
                {
                    AllList.Add(L[i]);
                }
            }

            // The array is one longer than the list because of the empty first slot.
            string[] SArray = new string[1 + AllList.Count];
            for (i = 0; i < AllList.Count; i++)
            {
                SArray[i + 1] = AllList[i];
            }
            return SArray;
        }
        /// <summary>
        /// Switches between the selected frame's library item and the frame itself. The first
        /// request shows the item; a second request while that item is shown shows the frame, with
        /// its time as the title id. With no frame selected the movie is shown, and a frame whose
        /// item is missing from the library changes nothing.
        /// </summary>
        private void MyMovie_OnEdit()
        {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame == null)
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
            else
            {
                Animation.ILibraryItem L = MyMovie.Movie.Library[LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName];
                if (L != null)
                {
                    if (MyProperties.GetObject() != L)
                    {
                        SetPropertyObject(L, LocalChange.Get(MyMovie.Movie).SelectedFrame.Parent.ItemName);
                    }
                    else
                    {
                        SetPropertyObject(LocalChange.Get(MyMovie.Movie).SelectedFrame, LocalChange.Get(MyMovie.Movie).SelectedFrame.Time.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Sprite reordering, frame deletion and duplication asked for on the canvas are carried
        /// out by the timeline's TimeLine.
        /// </summary>
        private void MyMovie_OnMoveSprite(string Value1)
        {
            MyScrollTimeLine.TimeLine.MoveSprite(Value1);
        }
        private void MyMovie_OnDelete()
        {
            MyScrollTimeLine.TimeLine.DeleteFrame();
        }
        private void MyMovie_OnTransform()
        {
            Transform();
        }
        private void MyMovie_OnDuplicate()
        {
            MyScrollTimeLine.TimeLine.Duplicate();
        }
        /// <summary>
        /// Shows an object in the properties panel and updates the panel title. SetObject is called
        /// only when the object differs, so showing the same object again does not call it, while
        /// the title is rebuilt every time. Editable objects supply their own image and name; any
        /// other type gets the language key "~" plus its type name, for example "~Movie", and no
        /// image. Null clears the title.
        /// </summary>
        private void SetPropertyObject(object Value1, string NewId)
        {
            Rendering = false;
            if (MyProperties.GetObject() != Value1)
            {
                MyProperties.SetObject(Value1, NewId);
            }
            if (Value1 == null)
            {
                MyPropertyTitle.Name = default(LangText);
                MyPropertyTitle.Id = null;
                MyPropertyTitle.Image = null;
            }
            else
            {
                MyPropertyTitle.Id = NewId;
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
            Rendering = true;
        }
        /// <summary>
        /// If the deleted library item is the one shown in the properties panel, the panel falls
        /// back to the movie so it does not keep showing a removed item.
        /// </summary>
        private void MyLibrary_OnDelete(object Value)
        {
            if (MyProperties.GetObject() == Value)
            {
                SetPropertyObject(MyMovie.Movie, null);
            }
        }
        /// <summary>
        /// Reacts to a change of a single object. If it is the selected frame, the canvas outline
        /// is recomputed, and the properties panel is refreshed when it shows that frame. Guide
        /// changes move guides on the ruler host, and any other object is ignored here.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            MySaveManager.Move();
            Animation.ITimelineFrame SF = LocalChange.Get(MyMovie.Movie).SelectedFrame;
            if (Value1 != null && Value1 == SF)
            {
                // Hidden and script frames have no outline on the canvas, so an empty rectangle is
                // sent.
                if (SF == null || SF.Hidden || SF.IsScript)
                {
                    MyScrollMovie.MoveSelected(new RectangleF(0, 0, 0, 0));
                }
                else
                {
                    // Frame X,Y is the centre, and zoom 1 spans 100 units. Example: X 300 with
                    // ZoomX 2 gives left 200 and width 200.
                    MyScrollMovie.MoveSelected(new RectangleF((float)(SF.X - (SF.ZoomX * 50)), (float)(SF.Y - (SF.ZoomY * 50)), ((float)(SF.ZoomX * 100)), ((float)(SF.ZoomY * 100))));
                }
                if (MyProperties.GetObject() == Value1)
                {
                    SetPropertyObject(Value1, ((Animation.ITimelineFrame)Value1).Time.ToString());
                }
            }
            else if (Value1 is Guide)
            {
                Guide G = (Guide)Value1;
                MyScrollMovie.MoveGuide(G);
            }
            else if (Value1 is GuideDrag)
            {
                GuideDrag G = (GuideDrag)Value1;
                MyScrollMovie.MoveGuide(G);
            }
        }
        /// <summary>
        /// Reacts to named state changes of the movie. Only the four names below do anything; any
        /// other name is ignored.
        /// </summary>
        private void GlobalChange_OnItemChanged(string Value1)
        {
            MySaveManager.Move();
            switch (Value1)
            {
                // A time change redraws the time header at the stored scroll offset.
                case "MovieTime":
                    MyPanelTimeLine.ShowTimeline(TimelineScrollOffsetX, LocalChange.Get(MyMovie.Movie).Time);
                    break;
                // A new selection is shown in the properties panel and outlined on the canvas.
                // With no frame, or a hidden frame, the movie is shown and the outline cleared.
                // The toolbar follows because Transform, SelectNone, Align and the edit commands
                // depend on the selection.
                case "MovieSelectedFrame":
                    Animation.ITimelineFrame TSF = LocalChange.Get(MyMovie.Movie).SelectedFrame;
                    if (TSF == null || TSF.Hidden)
                    {
                        SetPropertyObject(MyMovie.Movie, null);
                        MyScrollMovie.MoveSelected(new Rectangle(0, 0, 0, 0));
                    }
                    else
                    {
                        SetPropertyObject(TSF, TSF.Time.ToString());
                        MyScrollMovie.MoveSelected(new RectangleF((float)(TSF.X - (TSF.ZoomX * 50)), (float)(TSF.Y - (TSF.ZoomY * 50)), ((float)(TSF.ZoomX * 100)), ((float)(TSF.ZoomY * 100))));
                    }
                    UpdateToolbar();
                    break;
                // Saved state and undo availability affect only the enabled state of toolbar
                // commands.
                case "Saved":
                case "MovieCanUndo":
                case "MovieCanRedo":
                    UpdateToolbar();
                    break;
            }
        }
        /// <summary>
        /// Places a library item at the centre of the visible canvas in movie coordinates: half the
        /// border is removed, then the result is scaled by 100 over the zoom. Example: centre 500,
        /// border 100 and zoom 200 give (500 - 50) * 0.5 = 225.
        /// </summary>
        private void MyLibrary_OnAddSprite(object Value1, string Value2)
        {
            int X = (int)((MyScrollMovie.HorizontalCenter - MyMovie.Border / 2) * (100f / MyMovie.Zoom));
            int Y = (int)((MyScrollMovie.VerticalCenter - MyMovie.Border / 2) * (100f / MyMovie.Zoom));
            AddToTimeline(Value2, X, Y);
        }
        /// <summary>
        /// Adds a library item to the stage as a new sprite with one visible frame at the current
        /// movie time. The sprite is added to its layer, sorted and recorded for undo, its frame
        /// becomes the selected frame, the movie is marked unsaved and the canvas gets focus.
        /// </summary>
        private void AddToTimeline(string NewName, int X, int Y)
        {
            // Get the current layer, make one if need be
            Rendering = false;
            Animation.Scene S = MyMovie.Movie.CurrentScene;
            Animation.Layer L = LocalChange.Get(MyMovie.Movie).SelectedLayer;
            // If the selected layer is missing or locked, the loop keeps the last unlocked layer
            // of the scene, since it does not stop at the first match. If no layer was selected
            // and every layer is locked, a new layer is added and the scene's first layer is
            // selected.
            if (L == null || L.Lock)
            {
                for (int i = 0; i < S.LayerCount; i++)
                {
                    if (!S[i].Lock)
                    {
                        LocalChange.Get(MyMovie.Movie).SelectedLayer = S[i];
                        L = LocalChange.Get(MyMovie.Movie).SelectedLayer;
                    }
                }
                if (L == null)
                {
                    MyMovie.AddLayer();
                    LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                    LocalChange.Get(MyMovie.Movie).SelectedLayer = S[0];
                    L = LocalChange.Get(MyMovie.Movie).SelectedLayer;

                }
            }
            Animation.Sprite TS = new Animation.Sprite(L);
            TS.ItemName = NewName;
            Animation.Frame TF = new Animation.Frame(TS);

            TF.Time = LocalChange.Get(MyMovie.Movie).Time;

            TF.X = X;
            TF.Y = Y;
            TF.Visible = true;

            // The library item, looked up by name, gives the default size used for the frame's
            // zoom.
            Animation.ILibraryItem N = MyMovie.Movie.Library[TS.ItemName];
            // Zoom 1 is 100 units. With snapping on, the divisor becomes the grid size times
            // Tools.RoundDouble of 100 over the grid size; with grid 25 it stays 100, because 100
            // / 25 is already whole.
            double Div = 100;
            if (MyMovie.Movie.SnapToGrid)
            {
                Div = MyMovie.Movie.GridSize * Tools.RoundDouble(Div / MyMovie.Movie.GridSize);
            }

            int AddX = 0;
            int AddY = 0;
            
            // AddX and AddY hold half the item's size modulo the grid and are added after
            // snapping, so with a divisor of 100 the item's edge, not its centre, lands on the
            // grid. Example: width 130 with grid 25 gives 65 % 25 = 15.
            if (N != null)
            {
                TF.ZoomX = N.DefaultSize.Width / Div;
                TF.ZoomY = N.DefaultSize.Height / Div;
                {
                    AddX = N.DefaultSize.Width / 2 % MyMovie.Movie.GridSize;
                    AddY = N.DefaultSize.Height / 2 % MyMovie.Movie.GridSize;
                }
            }
            else
            {
                // With no library item of that name, the frame is 100 units wide and tall and the
                // offset is 50 modulo the grid.
                TF.ZoomX = 100 / Div;
                TF.ZoomY = 100 / Div;
                AddX = 50 % MyMovie.Movie.GridSize;
                AddY = 50 % MyMovie.Movie.GridSize;
            }

            // Snapping rounds the centre to the grid, then adds the offset. Without snapping, X
            // and Y are used as given and the offsets are not applied.
            if (MyMovie.Movie.SnapToGrid)
            {
                TF.X = MyMovie.Movie.GridSize * Tools.RoundDouble(((double)TF.X) / MyMovie.Movie.GridSize);
                TF.Y = MyMovie.Movie.GridSize * Tools.RoundDouble(((double)TF.Y) / MyMovie.Movie.GridSize);
                TF.X += AddX;
                TF.Y += AddY;
            }


            // The sprite joins its layer before Sort and the undo record, so both see the sprite
            // in place.
            TS.AddFrame(TF);
            L.AddSprite(TS);
            TS.Sort();
            LocalChange.Get(MyMovie.Movie).Undo.AddItem(L, 0, TS);
            LocalChange.Get(MyMovie.Movie).SelectedFrame = TF;
            LocalChange.Saved = false;
            MyMovie.Focus();

            Rendering = true;
        }
        /// <summary>
        /// Recomputes which toolbar commands are enabled. Save, Undo and Redo follow the saved flag
        /// and the undo history. The edit commands follow the AllowedKeyTypes of the nearest
        /// IKeyControl up the parent chain from the active control, or of the movie editor when
        /// none is found. Example: flags Move and Delete enable those two and disable Resize,
        /// Rotate, Rename and Duplicate.
        /// </summary>
        private void UpdateToolbar()
        {
            Rendering = false;
            ToolBar.Enable("Save", !LocalChange.Saved);
            ToolBar.Enable("Undo", GlobalChange.GetCanUndo("Movie"));
            ToolBar.Enable("Redo", GlobalChange.GetCanRedo("Movie"));
            RenderControl RC = Tools.ActiveControl;
            // While a menu list has focus, the six edit commands keep their previous state.
            if (!(RC is RenderMenuList))
            {
                while (RC != null)
                {
                    if (RC is IKeyControl)
                    {
                        break;
                    }
                    RC = RC.Parent;
                }
                if (RC == null)
                {
                    RC = MyMovie;
                }
                if (RC is IKeyControl)
                {
                    IKeyControl K = (IKeyControl)RC;

                    ToolBar.Enable("Move", (K.AllowedKeyTypes & KeyControlTypes.Move) == KeyControlTypes.Move);
                    ToolBar.Enable("Resize", (K.AllowedKeyTypes & KeyControlTypes.Resize) == KeyControlTypes.Resize);
                    ToolBar.Enable("Rotate", (K.AllowedKeyTypes & KeyControlTypes.Rotate) == KeyControlTypes.Rotate);
                    ToolBar.Enable("Delete", (K.AllowedKeyTypes & KeyControlTypes.Delete) == KeyControlTypes.Delete);
                    ToolBar.Enable("Rename", (K.AllowedKeyTypes & KeyControlTypes.Rename) == KeyControlTypes.Rename);
                    ToolBar.Enable("Duplicate", (K.AllowedKeyTypes & KeyControlTypes.Duplicate) == KeyControlTypes.Duplicate);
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
            // is the found control, and Align needs more than one selected frame.
            ToolBar.Enable("Transform", LocalChange.Get(MyMovie.Movie).SelectedFrame != null);
            ToolBar.Enable("SelectNone", (LocalChange.Get(MyMovie.Movie).SelectedFrame != null || RC is TextBoxPlus));
            ToolBar.Enable("Align", LocalChange.Get(MyMovie.Movie).SelectedFrameCount > 1);
            Rendering = true;
        }
        /// <summary>
        /// Replaces the document with an empty movie. It is cleared, one layer is added and
        /// selected, time is reset, the views are scrolled to the start and centre, the undo
        /// history is emptied, and the title and scene menu are rebuilt.
        /// </summary>
        private void NewMovie()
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
            MyScrollMovie.HorizontalValue = MyScrollMovie.HorizontalMax / 2;
            MyScrollMovie.VerticalValue = MyScrollMovie.VerticalMax / 2;
            MyLibrary.Refresh();
            // Setting null first makes the next call a change even if the movie object is the same
            // one, so SetObject is called with it.
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            LocalChange.Get(MyMovie.Movie).Undo.Clear();
            UpdateTitle();
            SetSceneName();
            Rendering = true;
            Tools.Track(Tools.PlatformCode + "New");
        }
        /// <summary>
        /// Handles keys in priority order. Toolbar shortcuts come first. Then Ctrl+Right and
        /// Ctrl+Left step the timeline, Ctrl+V pastes a clipboard image into the library, and
        /// Ctrl+Plus and Ctrl+Minus move the selected sprite forward or backward. Each handled key
        /// returns true; any other key goes to the base class.
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            MySaveManager.Move();
            if (ToolBar.RunShortcut(keyData))
            {
                return true;
            }
            // Inside a TextBoxPlus, Ctrl+Right and Ctrl+Left keep their text-editing meaning.
            if (keyData == ShortcutKey.ControlRight)
            {
                if (GetActiveControl() is TextBoxPlus)
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
                MyScrollTimeLine.IncreaseTime();
                return true;
            }
            if (keyData == ShortcutKey.ControlLeft)
            {
                if (GetActiveControl() is TextBoxPlus)
                {
                    return base.OnBaseCmdKeyPressed(keyData);
                }
                MyScrollTimeLine.DecreaseTime();
                return true;
            }
            if (keyData == ShortcutKey.ControlV)
            {
                // A clipboard image becomes a new bitmap library item, which is then selected; the
                // clipboard image is disposed once added. On failure, or with no image on the
                // clipboard, the key goes to the base handler, for example for text paste.
                if (Clipboard.ContainsImage())
                {
                    try
                    {
                        RenderImage I = Clipboard.GetImage();
                        Animation.BitmapItem NewImage = MyMovie.Movie.Library.Add(I, null);
                        I.Dispose();
                        MyLibrary.Refresh();
                        MyLibrary.Select(NewImage, true);
                        return true;
                    }
                    catch
                    {
                    }
                }
                return base.OnBaseCmdKeyPressed(keyData);
            }

            // Acts only when a frame is selected; otherwise the key is left to the base handler.
            if (keyData == ShortcutKey.ControlPlus)
            {
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                {
                    MyScrollTimeLine.TimeLine.MoveSprite("Move Forward");
                    return true;
                }
                return base.OnBaseCmdKeyPressed(keyData);
            }
            if (keyData == ShortcutKey.ControlMinus)
            {
                if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
                {
                    MyScrollTimeLine.TimeLine.MoveSprite("Move Backward");
                    return true;
                }
                return base.OnBaseCmdKeyPressed(keyData);
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }
        /// <summary>
        /// The window title is the file name (or "Untitled.hani"), then the product name and
        /// major.minor version, plus " [Beta]" on beta builds. The movie panel shows the name
        /// without its extension.
        /// </summary>
        private void UpdateTitle()
        {
            Version v = Tools.Version;
            if (MyMovie.Movie.Filename == null)
            {
                this.Text = "Untitled.hani : " + SoftwareSettings.FullSoftwareName + " " + v.Major + "." + v.Minor;
                MyPanelMovie.Text = new LangText("Untitled");
            }
            else
            {
                this.Text = Path.GetFileName(MyMovie.Movie.Filename) + " : " + SoftwareSettings.FullSoftwareName + " " + v.Major + "." + v.Minor;
                MyPanelMovie.Text = new LangText(Path.GetFileNameWithoutExtension(MyMovie.Movie.Filename));
            }
            if (Tools.IsBeta)
            {
                this.Text += " [Beta]";
            }
        }
        /// <summary>
        /// Before a recent file is opened, CheckSaved lets the user save or discard changes; Cancel
        /// keeps the current movie.
        /// </summary>
        protected override void OnToolBarSelectRecent(object Value1, string Value2)
        {
            if (CheckSaved())
            {
                LoadMovie(Value2);
            }
        }
        /// <summary>
        /// Central dispatcher for command ids from the toolbar, menus and panel buttons. Any
        /// exception is caught and tracked together with the command id, so a failing command
        /// leaves the editor running without a message. Ids with no case do nothing.
        /// </summary>
        protected override void OnToolBarSelect(object Value1, string NewId)
        {
            MySaveManager.Move();
            try
            {
                switch (NewId)
                {
                    // Clip art is downloaded to a file and imported only when the download dialog
                    // returns OK and the file exists.
                    case "ClipArt":
                        {
                            DalraNia.Forms.ClipArtForm NewDialog = DalraNia.Forms.ClipArtForm.Create();
                            NewDialog.ShowDialog(this);
                            if (NewDialog.DialogResult == DialogResult.OK)
                            {
                                ZalneMex.Forms.Download D = ZalneMex.Forms.Download.Create(NewDialog.ImageUrl);
                                DialogResult DR = D.ShowDialog(this);
                                if (DR == DialogResult.OK && File.Exists(D.Filename))
                                {
                                    Import(new string[] { D.Filename });
                                }
                            }
                        }
                        break;
                    // A downloaded demo is opened as the current movie through LoadMovie.
                    case "Demos":
                        {
                            ZalneMex.Forms.DemosForm NewDialog = ZalneMex.Forms.DemosForm.Create();
                            NewDialog.ShowDialog(this);
                            if (NewDialog.DialogResult == DialogResult.OK)
                            {
                                ZalneMex.Forms.Download D = ZalneMex.Forms.Download.Create(NewDialog.DemoUrl);
                                DialogResult DR = D.ShowDialog(this);
                                if (DR == DialogResult.OK && File.Exists(D.Filename))
                                {
                                    LoadMovie(D.Filename);
                                }
                            }
                        }
                        break;
                    case "EditMovie":
                        SetPropertyObject(MyMovie.Movie, null);
                        break;
                    // On OK the old scene list is recorded for undo before it is replaced.
                    // ApplyTempNames runs on the new list before it is assigned, and the scene
                    // menu is rebuilt afterwards.
                    case "Scenes":
                        {
                            DalraNia.Forms.SceneListForm NewDialog = DalraNia.Forms.SceneListForm.Create(MyMovie.Movie, MyMovie.Movie.SceneList);
                            DialogResult DR = NewDialog.ShowDialog(this);
                            if (DR == DialogResult.OK)
                            {
                                LocalChange.Get(MyMovie.Movie).Undo.ChangeProperty(MyMovie.Movie, "SceneList");
                                Rendering = false;
                                Animation.SceneList SL = NewDialog.SceneList;
                                SL.ApplyTempNames();
                                MyMovie.Movie.SceneList = SL;
                                SetSceneName();
                                Rendering = true;
                            }
                        }
                        break;
                    case "Preferences":
                        {
                            DalraNia.Forms.PreferencesForm NewDialog = DalraNia.Forms.PreferencesForm.Create();

                            NewDialog.ShowDialog(this);
                        }
                        break;

                    // Each shape command builds its shape object and lets AddShape put it in the
                    // library.
                    case "AddRightTriangle":
                        AddShape(new Animation.RightTriangle());
                        break;
                    case "AddStar":
                        AddShape(new Animation.Star());
                        break;
                    case "AddSegment":
                        AddShape(new Animation.Segment());
                        break;
                    case "AddDonut":
                        AddShape(new Animation.Donut());
                        break;
                    case "AddDonutSegment":
                        AddShape(new Animation.DonutSegment());
                        break;
                    case "AddArrow":
                        AddShape(new Animation.Arrow());
                        break;
                    case "AddPlus":
                        AddShape(new Animation.Plus());
                        break;
                    case "AddDiamond":
                        AddShape(new Animation.Diamond());
                        break;
                    case "AddRegularShape":
                        AddShape(new Animation.RegularShape());
                        break;
                    case "AddRegularBorder":
                        AddShape(new Animation.RegularBorder());
                        break;
                    case "AddStamp":
                        AddShape(new Animation.Stamp());
                        break;
                    case "AddTear":
                        AddShape(new Animation.Tear());
                        break;
                    // New and Open run CheckSaved first, so unsaved work is saved or discarded
                    // before the movie is replaced.
                    case "New":
                        if (CheckSaved())
                        {
                            NewMovie();
                        }
                        break;
                    case "ImportLibrary":
                        ImportLibrary();
                        break;
                    case "Open":
                        if (CheckSaved())
                        {
                            Open();
                        }
                        break;
                    case "SaveAs":
                        SaveAs();
                        break;
                    case "Save":
                        Save(false);
                        break;
                    // Zoom moves in steps of 10 percent. From 100 it reaches 400 after 30 presses
                    // and 20 after 8, and these checks stop further steps at those ends.
                    case "ZoomPlus":
                        if (MyMovie.Zoom < 400)
                        {
                            Rendering = false;
                            MyMovie.Zoom += 10;
                            MyScrollMovie.Invalidate();
                            Rendering = true;
                            ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
                        }
                        break;
                    case "ZoomMinus":
                        if (MyMovie.Zoom > 20)
                        {
                            Rendering = false;
                            MyMovie.Zoom -= 10;
                            MyScrollMovie.Invalidate();
                            Rendering = true;
                            ZoomLabel.Text = new LangText(MyMovie.Zoom.ToString() + "%");
                        }
                        break;
                    // The saved time is restored after the export dialog and the canvas repainted,
                    // so the time in the editor is the same as before the export. An untitled
                    // movie exports under the name "Untitled".
                    case "Export":
                        int TempTime = LocalChange.Get(MyMovie.Movie).Time;
                        Tools.Track(Tools.PlatformCode + "Export");
                        DalraNia.Forms.Export ExportForm = null;
                        if (MyMovie.Movie.Filename == null)
                        {
                            ExportForm = DalraNia.Forms.Export.Create((DalraNia.Animation.Movie)MyMovie.Movie, "Untitled");
                        }
                        else
                        {
                            ExportForm = DalraNia.Forms.Export.Create((DalraNia.Animation.Movie)MyMovie.Movie, Path.GetFileNameWithoutExtension(MyMovie.Movie.Filename));
                        }
                        ExportForm.ShowDialog(this);
                        MyMovie.Movie.MoveToTime(TempTime);
                        MyMovie.Invalidate();
                        break;
                    // RunUndo returns the affected object, or an array whose first element is
                    // used. A movie or frame goes to the properties panel, and a frame is selected
                    // again unless it is locked or hidden. For a layer, sprite or frame scripts,
                    // the editor picks the frame to select. All views reload afterwards, since the
                    // undone change may touch any of them.
                    case "Undo":
                        {
                            Rendering = false;
                            object O = LocalChange.Get(MyMovie.Movie).Undo.RunUndo();
                            if (O is object[] && ((object[])O).Length > 0)
                            {
                                O = ((object[])O)[0];
                            }
                            if (O is Animation.Movie || O is Animation.ITimelineFrame)
                            {
                                SetSceneName();
                                SetPropertyObject(O, null);
                                if (O is Animation.ITimelineFrame)
                                {
                                    if (!((Animation.ITimelineFrame)O).Locked && !((Animation.ITimelineFrame)O).Hidden)
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = (Animation.ITimelineFrame)O;
                                    }
                                    else
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                    }
                                }
                                else
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                }
                            }
                            else if (O is Animation.Layer)
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Animation.Layer)O);
                            }
                            else if (O is Animation.Sprite)
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Animation.Sprite)O);
                            }
                            else if (O is Animation.FrameScripts)
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Animation.FrameScripts)O);
                            }
                            MyLibrary.Refresh();
                            MyMovie.Refresh();
                            MyProperties.Reload();
                            AddInvalidate();

                            Rendering = true;
                        }
                        break;
                    // Follows the same rules as Undo for the object returned by RunRedo.
                    case "Redo":
                        {
                            Rendering = false;
                            object O = LocalChange.Get(MyMovie.Movie).Undo.RunRedo();
                            if (O is object[] && ((object[])O).Length > 0)
                            {
                                O = ((object[])O)[0];
                            }
                            if (O is Animation.Movie || O is Animation.ITimelineFrame)
                            {
                                SetSceneName();
                                SetPropertyObject(O, null);
                                if (O is Animation.ITimelineFrame)
                                {
                                    if (!((Animation.ITimelineFrame)O).Locked && !((Animation.ITimelineFrame)O).Hidden)
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = (Animation.ITimelineFrame)O;
                                    }
                                    else
                                    {
                                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                    }
                                }
                                else
                                {
                                    LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                                }
                            }
                            else if (O is Animation.Sprite)
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Animation.Sprite)O);
                            }
                            else if (O is Animation.FrameScripts)
                            {
                                LocalChange.Get(MyMovie.Movie).SelectedFrame = MyMovie.SelectNextFrame((Animation.FrameScripts)O);
                            }
                            MyLibrary.Refresh();
                            MyMovie.Refresh();
                            MyProperties.Reload();
                            AddInvalidate();

                            Rendering = true;
                        }
                        break;
                    // A new drawing name is taken before the editor opens, and the drawing starts
                    // with one layer named from "Shape" plus 1. It is added to the library only if
                    // the result has at least one line, so closing the editor with nothing drawn
                    // adds nothing.
                    case "Drawing":
                        {
                            string Name = MyMovie.Movie.Library.GetNewDrawingName();

                            DalraNia.VectorDrawing.DrawingData NewDrawing = new DalraNia.VectorDrawing.DrawingData(MyMovie.Movie);
                            DalraNia.VectorDrawing.DrawingLayer NewLayer = new DalraNia.VectorDrawing.DrawingLayer();
                            NewLayer.Name = Lang.Get("Shape") + "1";
                            NewLayer.Refresh();
                            NewDrawing.Add(NewLayer);
                            DalraNia.Forms.DrawingForm NewDialog = DalraNia.Forms.DrawingForm.Create(NewDrawing, MyMovie.Movie);
                            NewDialog.ShowDialog(this);
                            DalraNia.VectorDrawing.DrawingData D = NewDialog.FinalDrawing;
                            if (D.CountLines > 0)
                            {
                                AddDrawing(D, Name);
                            }
                        }
                        break;
                    // The new layer becomes the selected layer and is also selected in the
                    // timeline.
                    case "AddLayer":
                        {
                            DalraNia.Animation.Layer L = MyMovie.AddLayer();
                            LocalChange.Get(MyMovie.Movie).SelectedLayer = L;
                            MyScrollTimeLine.SelectLayer(L, true);

                            break;
                        }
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
                        AddShape(new Animation.Triangle());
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
                    case "AddInputSelect":
                        AddInputSelect();
                        break;
                    case "AddInputCheckbox":
                        AddInputCheckbox();
                        break;
                    case "AddInputOption":
                        AddInputOption();
                        break;
                    case "AddInputMultilineText":
                        AddInputMultilineText();
                        break;
                    case "AddTimeline":
                        AddTimeline();
                        break;
                    case "AddInputPassword":
                        AddInputPassword();
                        break;
                    case "AddInputHidden":
                        AddInputHidden();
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
                        AddShape(new Animation.Circle());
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
                    case "AddImageViewer":
                        AddImageViewer();
                        break;
                    case "AddImageSequence":
                        AddImageSequence();
                        break;
                    case "AddImageGrid":
                        AddImageGrid();
                        break;
                    case "AddPage":
                        AddPage();
                        break;
                    case "AddHTML":
                        AddHTML();
                        break;
                    case "AddVideo":
                        AddVideo();
                        break;
                    // The new folder is selected in the viewer and the movie marked unsaved, like
                    // the other library additions.
                    case "AddFolder":
                        {
                            Animation.LibraryFolder NewObject = MyMovie.Movie.Library.AddFolder();
                            Rendering = false;
                            MyLibrary.Refresh();
                            MyLibrary.Select(NewObject, true);
                            LocalChange.Saved = false;
                            Rendering = true;
                        }
                        break;

                    // Plays the whole movie from time 0 of the first scene. After the player
                    // closes, the previous time and scene are restored. A movie with no scenes
                    // does nothing.
                    case "Play":
                        if (MyMovie.Movie.SceneCount > 0)
                        {
                            Tools.Track(Tools.PlatformCode + "Play");
                            int SaveTime = LocalChange.Get(MyMovie.Movie).Time;
                            DalraNia.Animation.Scene S = MyMovie.Movie.CurrentScene;
                            MyMovie.Movie.MoveToTime(0, MyMovie.Movie[0]);
                            DalraNia.Forms.Player.Show(this, (DalraNia.Animation.Movie)MyMovie.Movie);
                            MyMovie.Movie.MoveToTime(SaveTime, S);
                            MyMovie.Invalidate();
                        }
                        break;
                    // Starts from the current position without moving time first, then restores
                    // the same time and scene afterwards.
                    case "PlayFromFrame":
                        if (MyMovie.Movie.SceneCount > 0)
                        {
                            Tools.Track(Tools.PlatformCode + "Play");
                            int SaveTime = LocalChange.Get(MyMovie.Movie).Time;
                            DalraNia.Animation.Scene S = MyMovie.Movie.CurrentScene;
                            DalraNia.Forms.Player.Show(this, (DalraNia.Animation.Movie)MyMovie.Movie);
                            MyMovie.Movie.MoveToTime(SaveTime, S);
                            MyMovie.Invalidate();
                        }
                        break;
                    // Plays from time 0 of the current scene.
                    case "PlayScene":
                        if (MyMovie.Movie.SceneCount > 0)
                        {
                            Tools.Track(Tools.PlatformCode + "Play");
                            int SaveTime = LocalChange.Get(MyMovie.Movie).Time;
                            DalraNia.Animation.Scene S = MyMovie.Movie.CurrentScene;
                            MyMovie.Movie.MoveToTime(0, MyMovie.Movie.CurrentScene);
                            DalraNia.Forms.Player.Show(this, (DalraNia.Animation.Movie)MyMovie.Movie);
                            MyMovie.Movie.MoveToTime(SaveTime, S);
                            MyMovie.Invalidate();
                        }
                        break;
                    case "Grid":
                        {
                            DalraNia.Forms.MovieGridForm F = DalraNia.Forms.MovieGridForm.Create(MyMovie.Movie);
                            F.ShowDialog(this);
                        }
                        break;
                    case "Guides":
                        {
                            DalraNia.Forms.GuideForm F = DalraNia.Forms.GuideForm.Create(MyMovie.Movie);
                            F.ShowDialog(this);
                        }
                        break;
                    // Clears guides of the current scene only.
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
                    // Each align command calls the AlignItems method of the same name with the
                    // movie.
                    case "AlignTops":
                        Animation.AlignItems.AlignTops(MyMovie.Movie);
                        break;
                    case "AlignLefts":
                        Animation.AlignItems.AlignLefts(MyMovie.Movie);
                        break;
                    case "AlignRights":
                        Animation.AlignItems.AlignRights(MyMovie.Movie);
                        break;
                    case "AlignBottoms":
                        Animation.AlignItems.AlignBottoms(MyMovie.Movie);
                        break;
                    case "AlignVCenters":
                        Animation.AlignItems.AlignVCenters(MyMovie.Movie);
                        break;
                    case "AlignHCenters":
                        Animation.AlignItems.AlignHCenters(MyMovie.Movie);
                        break;
                    case "AlignHeights":
                        Animation.AlignItems.AlignHeights(MyMovie.Movie);
                        break;
                    case "AlignWidths":
                        Animation.AlignItems.AlignWidths(MyMovie.Movie);
                        break;
                    case "AlignSize":
                        Animation.AlignItems.AlignSizes(MyMovie.Movie);
                        break;
                    case "AlignSpaceH":
                        Animation.AlignItems.AlignSpaceH(MyMovie.Movie);
                        break;
                    case "AlignSpaceV":
                        Animation.AlignItems.AlignSpaceV(MyMovie.Movie);
                        break;
                    case "AlignSpaceCentersH":
                        Animation.AlignItems.AlignSpaceCentersH(MyMovie.Movie);
                        break;
                    case "AlignSpaceCentersV":
                        Animation.AlignItems.AlignSpaceCentersV(MyMovie.Movie);
                        break;
                    case "AlignCenterH":
                        Animation.AlignItems.AlignCenterH(MyMovie.Movie);
                        break;
                    case "AlignCenterV":
                        Animation.AlignItems.AlignCenterV(MyMovie.Movie);
                        break;
                    // Clears the selection in the movie's local state.
                    case "SelectNone":
                        LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                        break;
                    case "SelectAll":
                        SelectAll();
                        break;
                    // A new choice is stored and the menu checks are updated. The library is then
                    // sorted, and the viewer is refreshed only when Sort returns true. Picking the
                    // current choice again still sorts again.
                    case "SortNone":
                    case "SortType":
                    case "SortAlphabetically":
                        {
                            string TheSort = ZalneMex.SoftwareSettings.GetString("LibarySort", "SortNone");
                            if (TheSort != NewId)
                            {
                                ZalneMex.SoftwareSettings.SetString("LibarySort", NewId);
                                ZalneMex.SoftwareSettings.Save();
                                UpdateSort();
                            }
                            if (MyMovie.Movie.Library.Sort())
                            {
                                MyLibrary.Refresh();
                            }
                        }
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
            catch (Exception Danger)
            {
                // The tracked text includes the build number, the exception and the command id.
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") MainMenu " + Danger.ToString() + "," + NewId);
            }
        }
        /// <summary>
        /// In every unlocked layer, selects each sprite's frame in effect at the current time.
        /// Frames are read in order: a visible frame at or before the time becomes the candidate, a
        /// hidden one at or before it clears the candidate, and the first frame after the time
        /// stops the walk. Example: a visible frame at 0 and a hidden frame at 10 give the frame at
        /// 0 for time 5 and nothing for time 15.
        /// </summary>
        private void SelectAll()
        {
            Animation.Scene S = MyMovie.Movie.CurrentScene;
            int Time = LocalChange.Get(MyMovie.Movie).Time;
            for (int i = 0; i < S.LayerCount; i++)
            {
                if (!S[i].Lock)
                {
                    for (int j = 0; j < S[i].Count; j++)
                    {
                        Animation.Frame CurrentF = null;
                        for (int k = 0; k < S[i][j].Count; k++)
                        {
                            Animation.Frame TempF = S[i][j][k];
                            if (TempF.Visible && TempF.Time <= Time)
                            {
                                CurrentF = TempF;
                            }
                            else if (!TempF.Visible && TempF.Time <= Time)
                            {
                                CurrentF = null;
                            }
                            else if (TempF.Time > Time)
                            {
                                // Stopping here relies on the sprite's frames being ordered by
                                // time.
                                break;
                            }
                        }
                        if (CurrentF != null)
                        {
                            LocalChange.Get(MyMovie.Movie).SelectFrame(CurrentF);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens the transform dialog only when a frame is selected.
        /// </summary>
        private void Transform()
        {
            if (LocalChange.Get(MyMovie.Movie).SelectedFrame != null)
            {
                DalraNia.Forms.TransformForm F = DalraNia.Forms.TransformForm.Create(MyMovie.Movie);
                F.ShowDialog(this);
            }
        }
        /// <summary>
        /// Creates a new bitmap from the new-image dialog, or runs Import when the dialog returns
        /// Import. On OK a blank image of the chosen size is filled with the chosen colour, added
        /// to the library and shown in properties, and then the image editor is opened on it.
        /// </summary>
        private void AddImage()
        {
            DalraNia.Forms.NewImageForm NewDialog = DalraNia.Forms.NewImageForm.Create(MyMovie.Movie);
            DialogResult DR = NewDialog.ShowDialog(this);

            // Import from the new image dialog means the user chose to import a file instead.
            if (DR == DialogResult.Import)
            {
                Import();
            }
            else if (DR == DialogResult.OK)
            {
                RenderImage NewImage = new RenderImage(NewDialog.NewWidth, NewDialog.NewHeight);
                RenderGraphics G = RenderGraphics.FromImage(NewImage);
                G.Rough();
                G.Clear(NewDialog.NewColor);
                G.Dispose();
                DalraNia.Animation.BitmapItem NewObject = MyMovie.Movie.Library.Add(NewImage, null);
                // New items go into the folder currently open in the library viewer.
                NewObject.Folder = MyLibrary.CurrentFolderName;

                Rendering = false;
                MyLibrary.Refresh();
                if (NewObject != null)
                {
                    MyLibrary.Select(NewObject, true);
                }
                SetPropertyObject(NewObject, MyMovie.Movie.Library.GetName(NewObject));
                LocalChange.Saved = false;
                Rendering = true;

                string Name = ZalneMex.Languages.Lang.Get("Image");
                DalraNia.Forms.ImageForm F = DalraNia.Forms.ImageForm.Create(MyMovie.Movie, NewObject.Bitmap, Name);
                F.ShowDialog(this);

                // If the image editor produced a different image, that image replaces the bitmap
                // and the old one is disposed.
                if (NewObject.Bitmap != F.FinalImage)
                {
                    RenderImage I = NewObject.Bitmap;
                    NewObject.Bitmap = F.FinalImage;
                    I.Dispose();
                }
            }
        }
        /// <summary>
        /// Imports each file into the library, chosen by extension. A name already in the library
        /// asks before replacing, and an error in one file shows a message and moves on to the
        /// next. Afterwards the viewer selects the last added item, the properties panel shows it,
        /// and the movie is marked unsaved. Extensions not listed in the switch add nothing and
        /// show no message.
        /// </summary>
        private void Import(string[] FileNames)
        {
            bool Ok = false;
            DalraNia.Animation.Drawing NewDrawing = null;
            DalraNia.Animation.BitmapItem NewObject = null;

            DalraNia.Animation.ScriptFile NewScriptFile = null;
            DalraNia.Animation.CSSFile NewCSSFile = null;
            DalraNia.Animation.XMLFile NewXMLFile = null;

            DalraNia.Animation.SoundItem NewSound;
            object NewItem = null;

            string Extension = null;
            string Name = null;
            for (int i = 0; i < FileNames.Length; i++)
            {
                try
                {
                    Ok = true;
                    Extension = Tools.StringToLower(Path.GetExtension(FileNames[i]));
                    Name = Path.GetFileNameWithoutExtension(FileNames[i]);
                    // The library name is the file name without extension, so "logo.png" and
                    // "logo.svg" collide; No skips the file.
                    if (MyMovie.Movie.Library.Contains(Name))
                    {
                        DialogResult DR = MessageForm.Show(this, Lang.Get("ErrorFileExists", new object[] { Name }), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                        if (DR != DialogResult.Yes)
                        {
                            Ok = false;
                        }
                    }
                    if (Ok)
                    {
                        switch (Extension)
                        {
                            // A file without an extension raises an error carrying its file name,
                            // which the catch below shows.
                            case "":
                                throw new Exception(Path.GetFileName(FileNames[i]));

                            case ".wav":
                            case ".mp3":
                                // WAV files are converted to MP3 in the temp folder first and the
                                // MP3 bytes are stored, while the original path is kept as the
                                // source. The temp name is fixed, so each conversion overwrites
                                // the previous one.
                                string TestFile = FileNames[i];
                                if (Tools.StringToLower(TestFile).EndsWith(".wav"))
                                {
                                    TestFile = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                    DalraNia.Exporters.Lame.WavToMp3(FileNames[i], TestFile);
                                }
                                NewSound = MyMovie.Movie.Library.AddSound(Name, Tools.LoadBytes(TestFile), FileNames[i]);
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
                                {
                                    RenderImage I = null;
                                    try
                                    {
                                        I = new RenderImage(FileNames[i]);
                                    }
                                    catch
                                    {
                                        throw new Exception(Lang.Get("ErrorInvalidImage"));
                                    }

                                    // The loaded picture is drawn onto a new image of the same
                                    // size, so the loaded one can be disposed before the new one
                                    // is stored.
                                    RenderImage NewI = new RenderImage(I.Width, I.Height);
                                    RenderGraphics G = RenderGraphics.FromImage(NewI);
                                    G.Rough();
                                    G.DrawImage(I, 0, 0, I.Width, I.Height);
                                    G.Dispose();
                                    I.Dispose();
                                    NewObject = MyMovie.Movie.Library.Add(Name, NewI, FileNames[i]);
                                    NewObject.Folder = MyLibrary.CurrentFolderName;
                                    NewItem = NewObject;
                                    break;
                                }
                            case ".svg":
                            case ".hdrw":
                                // SVG asks for an import quality, while HDRW uses 100.
                                int Quality = 100;
                                if (Extension == ".svg")
                                {
                                    DalraNia.Forms.ImportQualityForm QualityDialog = DalraNia.Forms.ImportQualityForm.Create(MyMovie.Movie);
                                    if (QualityDialog.ShowDialog(this) != DialogResult.OK)
                                    {
                                        // Cancelling the quality dialog ends the whole import. The
                                        // movie is marked unsaved only if an earlier file was
                                        // added, and the library is not refreshed on this path.
                                        if (NewItem != null)
                                        {
                                            LocalChange.Saved = false;
                                        }
                                        return;
                                    }
                                    Quality = QualityDialog.NewQuality;
                                }
                                DalraNia.VectorDrawing.DrawingData NewData = new DalraNia.VectorDrawing.DrawingData(FileNames[i], Quality);
                                NewDrawing = MyMovie.Movie.Library.AddDrawing(NewData, Name);
                                NewDrawing.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewDrawing;
                                break;

                            // Script, CSS and XML files are read with Tools.Load and stored with
                            // the External link type along with their source path.
                            case ".js":
                                NewScriptFile = MyMovie.Movie.Library.AddScriptFile(Name, ZalneMex.Tools.Load(FileNames[i]), Animation.LinkFileTypes.External, FileNames[i]);
                                NewScriptFile.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewScriptFile;
                                break;
                            case ".css":
                                NewCSSFile = MyMovie.Movie.Library.AddCSSFile(Name, ZalneMex.Tools.Load(FileNames[i]), Animation.LinkFileTypes.External, FileNames[i]);
                                NewCSSFile.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewCSSFile;
                                break;
                            case ".xml":
                                NewXMLFile = MyMovie.Movie.Library.AddXMLFile(Name, ZalneMex.Tools.Load(FileNames[i]), Animation.LinkOnlyFileTypes.External, FileNames[i]);
                                NewXMLFile.Folder = MyLibrary.CurrentFolderName;
                                NewItem = NewXMLFile;
                                break;
                        }
                    }
                }
                catch (Exception Danger)
                {
                    MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Danger.Message, Lang.Get("Import"), "Import", MessageBoxButtons.OK);
                }
            }
            // Runs once after all files, so the viewer refreshes a single time for a multi-file
            // import.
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
        /// Asks for files to import, starting in the last import folder if it still exists. The
        /// folder of the first chosen file is saved for next time, and all chosen files go to
        /// Import.
        /// </summary>
        private void Import()
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            string Recent = SoftwareSettings.GetString("LastImportDir");
            try
            {
                if (Directory.Exists(Recent))
                {
                    Dialog.InitialDirectory = Recent;
                }
            }
            catch
            {
            }
            // The first filter lists every type Import handles; the later ones narrow it to one
            // kind of file.
            Dialog.Filter = Lang.Get("Import") + "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;*.tif;*.tiff;*.wmf;*.hdrw;*.svg;*.js;*.css;*.xml;*.wav;*.mp3;|" + Lang.Get("Image") + "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;|" + Lang.Get("Sound") + "|*.wav;*.mp3;|" + Lang.Get("Drawing") + "|*.hdrw;*.svg;|" + Lang.Get("ScriptFile") + "|*.js;|" + Lang.Get("CSSFile") + "|*.css;|" + Lang.Get("XMLFile") + "|*.xml;";
            Dialog.Multiselect = true;
            if (DialogResult.OK == Dialog.ShowDialog(this) && Dialog.FileNames.Length > 0)
            {
                SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(Dialog.FileNames[0]));
                SoftwareSettings.Save();
                Import(Dialog.FileNames);
            }
        }
        /// <summary>
        /// Sound-only version of Import. Each chosen MP3 or WAV is added with the same name check
        /// and WAV-to-MP3 conversion, errors are shown per file, and the last added sound is then
        /// selected and shown.
        /// </summary>
        private void AddSound()
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            string Recent = SoftwareSettings.GetString("LastImportDir");
            try
            {
                if (Directory.Exists(Recent))
                {
                    Dialog.InitialDirectory = Recent;
                }
            }
            catch
            {
            }
            Dialog.Filter = Lang.Get("Sound") + "|*.mp3;*.wav;";
            Dialog.Multiselect = true;
            if (DialogResult.OK == Dialog.ShowDialog(this))
            {
                if (Dialog.FileNames.Length > 0)
                {
                    SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(Dialog.FileNames[0]));
                    SoftwareSettings.Save();
                }

                bool Ok = false;
                DalraNia.Animation.SoundItem NewObject = null;
                string Name = null;
                for (int i = 0; i < Dialog.FileNames.Length; i++)
                {
                    try
                    {
                        Ok = true;
                        Name = Path.GetFileNameWithoutExtension(Dialog.FileNames[i]);
                        if (MyMovie.Movie.Library.Contains(Name))
                        {
                            DialogResult DR = MessageForm.Show(this, Lang.Get("ErrorFileExists", new object[] { Name }), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
                            if (DR != DialogResult.Yes)
                            {
                                Ok = false;
                            }
                        }
                        if (Ok)
                        {
                            string TestFile = Dialog.FileNames[i];
                            if (Tools.StringToLower(TestFile).EndsWith(".wav"))
                            {
                                TestFile = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
                                DalraNia.Exporters.Lame.WavToMp3(Dialog.FileNames[i], TestFile);
                            }
                            NewObject = MyMovie.Movie.Library.AddSound(Name, Tools.LoadBytes(TestFile), Dialog.FileNames[i]);
                            NewObject.Folder = MyLibrary.CurrentFolderName;
                        }
                    }
                    catch (Exception Danger)
                    {
                        MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + Danger.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OK);
                    }
                }
                Rendering = false;
                MyLibrary.Refresh();
                if (NewObject != null)
                {
                    MyLibrary.Select(NewObject, true);
                }
                SetPropertyObject(NewObject, Name);
                LocalChange.Saved = false;
                Rendering = true;
            }
        }
        /// <summary>
        /// Every Add* method below follows this pattern: the library creates the item and returns
        /// its unique name through the out argument, the item goes into the viewer's current
        /// folder, the viewer refreshes and selects it, the movie is marked unsaved and the item is
        /// shown in the properties panel.
        /// </summary>
        private void AddSoundLink()
        {
            string Name = null;
            DalraNia.Animation.SoundItem NewObject = null;
            NewObject = MyMovie.Movie.Library.AddSoundLink(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            if (NewObject != null)
            {
                MyLibrary.Select(NewObject, true);
            }
            SetPropertyObject(NewObject, Name);
            LocalChange.Saved = false;
            Rendering = true;
        }
        private void AddScriptFile()
        {
            string Name = null;
            DalraNia.Animation.ScriptFile NewObject = MyMovie.Movie.Library.AddScriptFile(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddCSSFile()
        {
            string Name = null;
            DalraNia.Animation.CSSFile NewObject = MyMovie.Movie.Library.AddCSSFile(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddXMLFile()
        {
            string Name = null;
            DalraNia.Animation.XMLFile NewObject = MyMovie.Movie.Library.AddXMLFile(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// Starts with the text "Text".
        /// </summary>
        private void AddText()
        {
            string Name = null;
            DalraNia.Animation.Text NewObject = MyMovie.Movie.Library.AddText("Text", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddTextBox()
        {
            string Name = null;
            DalraNia.Animation.TextBox NewObject = MyMovie.Movie.Library.AddTextBox("Text", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// Input fields start with an empty value.
        /// </summary>
        private void AddInputText()
        {
            string Name = null;
            DalraNia.Animation.InputText NewObject = MyMovie.Movie.Library.AddInputText("", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddInputSelect()
        {
            string Name = null;
            DalraNia.Animation.InputSelect NewObject = MyMovie.Movie.Library.AddInputSelect(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// The checkbox is created with true as its first argument.
        /// </summary>
        private void AddInputCheckbox()
        {
            string Name = null;
            DalraNia.Animation.InputCheckbox NewObject = MyMovie.Movie.Library.AddInputCheckbox(true, out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddInputOption()
        {
            string Name = null;
            DalraNia.Animation.InputCheckbox NewObject = MyMovie.Movie.Library.AddInputOption(true, out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddInputMultilineText()
        {
            string Name = null;
            DalraNia.Animation.InputText NewObject = MyMovie.Movie.Library.AddInputMultilineText("", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// The new timeline gets one layer in its current scene before the timeline editor opens on
        /// it. The library refreshes again after the dialog, so changes made there show in the
        /// viewer.
        /// </summary>
        private void AddTimeline()
        {
            string Name = null;
            DalraNia.Animation.Timeline NewObject = MyMovie.Movie.Library.AddTimeline((DalraNia.Animation.Movie)MyMovie.Movie, out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            NewObject.TimelineData.CurrentScene.AddLayer();
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;

            DalraNia.Forms.TimelineForm F = DalraNia.Forms.TimelineForm.Create(NewObject.TimelineData, (DalraNia.Animation.Movie)MyMovie.Movie);
            F.ShowDialog(this);

            MyLibrary.Refresh();
        }
        private void AddInputPassword()
        {
            string Name = null;
            DalraNia.Animation.InputText NewObject = MyMovie.Movie.Library.AddInputPassword("", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddInputHidden()
        {
            string Name = null;
            DalraNia.Animation.InputHidden NewObject = MyMovie.Movie.Library.AddInputHidden("", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddLink()
        {
            string Name = null;
            DalraNia.Animation.Link NewObject = MyMovie.Movie.Library.AddLink("Link", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, false);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddBox()
        {
            string Name = null;
            DalraNia.Animation.Box NewObject = MyMovie.Movie.Library.AddBox(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddRoundBox()
        {
            string Name = null;
            DalraNia.Animation.RoundBox NewObject = MyMovie.Movie.Library.AddRoundBox(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddLine()
        {
            string Name = null;
            DalraNia.Animation.Line NewObject = MyMovie.Movie.Library.AddLine(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// Used for every shape command that has no Add method of its own. The shape object arrives
        /// already built.
        /// </summary>
        private void AddShape(Animation.Shape NewShape)
        {
            string Name = null;
            DalraNia.Animation.Shape NewObject = MyMovie.Movie.Library.AddShape(NewShape, out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// Takes the name from the caller, since the drawing command picks it before the editor
        /// opens.
        /// </summary>
        private void AddDrawing(DalraNia.VectorDrawing.DrawingData NewData, string NewName)
        {
            DalraNia.Animation.Drawing NewObject = MyMovie.Movie.Library.AddDrawing(NewData, NewName);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, NewName);
            Rendering = true;
        }
        private void AddButton()
        {
            string Name = null;
            DalraNia.Animation.Button NewObject = MyMovie.Movie.Library.AddButton("Text", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddToggleButton()
        {
            string Name = null;
            DalraNia.Animation.Button NewObject = MyMovie.Movie.Library.AddToggleButton("Text", out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddYouTube()
        {
            string Name = null;
            DalraNia.Animation.YouTube NewObject = MyMovie.Movie.Library.AddYouTube(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddVimeo()
        {
            string Name = null;
            DalraNia.Animation.Vimeo NewObject = MyMovie.Movie.Library.AddVimeo(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddImageViewer()
        {
            string Name = null;
            DalraNia.Animation.ImageViewer NewObject = MyMovie.Movie.Library.AddImageViewer(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddImageSequence()
        {
            string Name = null;
            DalraNia.Animation.ImageSequence NewObject = MyMovie.Movie.Library.AddImageSequence(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddImageGrid()
        {
            string Name = null;
            DalraNia.Animation.ImageGrid NewObject = MyMovie.Movie.Library.AddImageGrid(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddPage()
        {
            string Name = null;
            DalraNia.Animation.Page NewObject = MyMovie.Movie.Library.AddPage(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddHTML()
        {
            string Name = null;
            DalraNia.Animation.HTMLItem NewObject = MyMovie.Movie.Library.AddHTML(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        private void AddVideo()
        {
            string Name = null;
            DalraNia.Animation.Video NewObject = MyMovie.Movie.Library.AddVideo(out Name);
            NewObject.Folder = MyLibrary.CurrentFolderName;
            Rendering = false;
            MyLibrary.Refresh();
            MyLibrary.Select(NewObject, true);
            LocalChange.Saved = false;
            SetPropertyObject(NewObject, Name);
            Rendering = true;
        }
        /// <summary>
        /// Returns whether the caller may go on discarding the current movie. With nothing unsaved
        /// it returns true. Otherwise Yes returns the result of Save, so a failed or cancelled save
        /// stops the caller; No returns true, discarding the changes; Cancel returns false.
        /// </summary>
        private bool CheckSaved()
        {
            if (LocalChange.Saved)
            {
                return true;
            }
            DialogResult DR = MessageForm.Show(this, Lang.Get("SaveWarning"), Lang.Get("Save"), "Save", MessageBoxButtons.YesNoCancel);
            if (DR == DialogResult.Yes)
            {
                return Save(false);
            }
            else if (DR == DialogResult.Cancel)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens only the first of the given files, after CheckSaved. A null or empty list does
        /// nothing.
        /// </summary>
        public void OpenFiles(string[] filenames)
        {
            if (filenames != null && filenames.Length > 0)
            {
                if (CheckSaved())
                {
                    LoadMovie(filenames[0]);
                }
            }
        }
        /// <summary>
        /// Shows the open dialog in the recent folder and loads the chosen file through LoadMovie,
        /// which still checks the extension.
        /// </summary>
        private void Open()
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.DefaultExt = "hani";
            Dialog.Filter = "Drarevex Animation (*.hani)|*.hani;|All files (*.*)|*.*";
            Dialog.InitialDirectory = SoftwareSettings.GetRecentDirectory();
            DialogResult DR = Dialog.ShowDialog(this);
            if (DR == DialogResult.OK)
            {
                LoadMovie(Dialog.FileName);
                Tools.Track(Tools.PlatformCode + "Open");
            }
        }
        /// <summary>
        /// Chooses another movie file whose library is loaded into the current movie.
        /// </summary>
        private void ImportLibrary()
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.DefaultExt = "hani";
            Dialog.Filter = "Drarevex Animation (*.hani)|*.hani;|All files (*.*)|*.*";
            Dialog.InitialDirectory = SoftwareSettings.GetRecentDirectory();
            DialogResult DR = Dialog.ShowDialog(this);
            if (DR == DialogResult.OK)
            {
                LoadLibrary(Dialog.FileName);
                Tools.Track(Tools.PlatformCode + "ImportLibrary");
            }
        }
        /// <summary>
        /// Loads the library from another movie file through MyMovie.LoadLibrary, marks the movie
        /// unsaved and binds the viewer to the movie's library again. The null-then-movie pair
        /// makes the properties panel show the movie anew.
        /// </summary>
        private void LoadLibrary(string FileName)
        {
            Rendering = false;
            MyMovie.LoadLibrary(FileName);
            LocalChange.Saved = false;
            SetPropertyObject(null, null);
            SetPropertyObject(MyMovie.Movie, null);
            MyLibrary.Library = MyMovie.Movie.Library;
            MyLibrary.Refresh();
            Rendering = true;
        }
        /// <summary>
        /// Opens a movie file, replacing the current one, if AllowExtension accepts it. Selection,
        /// time, timeline position, properties and library are reset. The file becomes LastFile and
        /// a recent file, and the undo history is emptied so undo cannot reach into the previous
        /// movie.
        /// </summary>
        private void LoadMovie(string FileName)
        {
            if (AllowExtension(FileName))
            {

                Rendering = false;
                MyMovie.Clear();
                MyMovie.Load(FileName);
                ClearSelected();
                LocalChange.Saved = true;
                LocalChange.Get(MyMovie.Movie).Time = 0;
                MyScrollTimeLine.GoToBeginning();
                MyScrollTimeLine.TimeLine.Refresh();
                // With exactly one layer, that layer is selected.
                if (MyMovie.Movie.CurrentScene.LayerCount == 1)
                {
                    LocalChange.Get(MyMovie.Movie).SelectedLayer = MyMovie.Movie.CurrentScene[0];
                }
                LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
                SetPropertyObject(null, null);
                SetPropertyObject(MyMovie.Movie, null);
                MyLibrary.Library = MyMovie.Movie.Library;
                MyLibrary.Refresh();
                SoftwareSettings.SetString("LastFile", FileName);
                SoftwareSettings.AddRecent(FileName);
                SoftwareSettings.Save();
                ToolBar.UpdateRecent();
                LocalChange.Get(MyMovie.Movie).Undo.Clear();
                UpdateTitle();
                SetSceneName();
                Rendering = true;
            }
        }
        /// <summary>
        /// Asks for a file name and saves there. The dialog starts in the movie's current folder
        /// with its current name, or in the recent folder with "Untitled". On OK the name becomes
        /// the movie's file name, LastFile and a recent file before Save(false) writes it. It
        /// returns false on cancel or error.
        /// </summary>
        private bool SaveAs()
        {
            try
            {
                SaveFileDialog Dialog = new SaveFileDialog();
                Dialog.Filter = "Drarevex Animation (*.hani)|*.hani;";
                Dialog.FilterIndex = 1; //1Based
                Dialog.InitialDirectory = SoftwareSettings.GetRecentDirectory();
                if (MyMovie.Movie.Filename == null)
                {
                    Dialog.FileName = "Untitled";
                }
                else
                {
                    string FileName = Path.GetFileName(MyMovie.Movie.Filename);
                    // Cuts the file name and one separator from the full path. Example:
                    // "/work/movie.hani" gives "/work".
                    Dialog.InitialDirectory = MyMovie.Movie.Filename.Substring(0, MyMovie.Movie.Filename.Length - FileName.Length - 1);
                    Dialog.FileName = FileName;
                }
                DialogResult DR = Dialog.ShowDialog(this);
                if (DR == DialogResult.OK)
                {
                    MyMovie.Movie.Filename = Dialog.FileName;
                    SoftwareSettings.SetString("LastFile", Dialog.FileName);
                    SoftwareSettings.AddRecent(Dialog.FileName);
                    SoftwareSettings.Save();
                    ToolBar.UpdateRecent();
                    UpdateTitle();
                    MyMovie.Focus();
                    bool Saved = Save(false);
                    Invalidate();
                    return Saved;
                }
                return false;
            }
            catch (Exception E)
            {
                MessageForm.Show(this, Lang.Get("ErrorSave") + "\r\n\r\n" + E.Message, Lang.Get("Save"), "Save", MessageBoxButtons.OK);
                return false;
            }
        }
        /// <summary>
        /// Writes the movie to its file, or runs SaveAs when it has no name yet. The XML and the
        /// media are written into a fresh temp folder and zipped into a fresh temp file, and only a
        /// non-empty zip is copied over the target, so the target file is overwritten only after a
        /// complete archive exists. Temp files are removed on success and on failure, and any error
        /// is tracked and shown and returns false.
        /// </summary>
        private bool Save(bool AutoSave)
        {
            if (MyMovie.Movie.Filename == null)
            {
                return SaveAs();
            }

            string TestName = null;
            string ToDirectory = null;
            try
            {
                MySaveManager.SaveBackups(MyMovie.Movie.Filename);

                // Temp names count up until unused. Example: if "TempHani.hani" and
                // "TempHani1.hani" exist, "TempHani2.hani" is used; the folder name counts up the
                // same way.
                ToDirectory = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar;
                TestName = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "TempHani.hani";
                if (File.Exists(TestName))
                {
                    int Counter = 0;
                    do
                    {
                        Counter++;
                        TestName = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "TempHani" + Counter + ".hani";
                    } while (File.Exists(TestName));
                }
                ToDirectory = ToDirectory + "DrarevexAnimation" + Path.DirectorySeparatorChar;
                if (Directory.Exists(ToDirectory))
                {
                    int Counter = 0;
                    do
                    {
                        Counter++;
                        ToDirectory = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "DrarevexAnimation" + Counter + Path.DirectorySeparatorChar;
                    } while (Directory.Exists(ToDirectory));
                }
                Directory.CreateDirectory(ToDirectory);
                Tools.Save(ToDirectory + "Animation.xml", MyMovie.Movie.ToXml());
                MyMovie.Movie.Library.SaveMedia(ToDirectory + "Images" + Path.DirectorySeparatorChar);
                FastZip Zip = new FastZip();
                // FastZip packs the temp folder recursively, so Animation.xml and the Images
                // subfolder end up in one archive.
                Zip.CreateZip(TestName, ToDirectory, true, null);
                FileInfo FI = new FileInfo(TestName);
                // An empty archive is treated as failure before the target file is touched.
                if (FI.Length == 0)
                {
                    throw new Exception("File Zip Failed.");
                }
                File.Copy(TestName, MyMovie.Movie.Filename, true);
                if (File.Exists(TestName))
                {
                    File.Delete(TestName);
                }
                if (Directory.Exists(ToDirectory))
                {
                    Directory.Delete(ToDirectory, true);
                }
                LocalChange.Saved = true;
                if (AutoSave)
                {
                    Tools.Track(Tools.PlatformCode + "AutoSave");
                }
                else
                {
                    Tools.Track(Tools.PlatformCode + "Save");
                }
            }
            catch (Exception Danger)
            {
                try
                {
                    if (TestName != null && File.Exists(TestName))
                    {
                        File.Delete(TestName);
                    }
                }
                catch
                {
                }
                try
                {
                    if (ToDirectory != null && Directory.Exists(ToDirectory))
                    {
                        Directory.Delete(ToDirectory, true);
                    }
                }
                catch
                {
                }
                Tools.Track(Tools.PlatformCode + " Exception (" + Tools.Version.Build + ") Save-" + Danger.ToString());
                MessageForm.Show(this, Lang.Get("ErrorSave") + "\r\n\r\n" + Danger.Message, Lang.Get("Save"), "Save", MessageBoxButtons.OK);
                return false;
            }
            UpdateTitle();
            Tools.WriteLine("Save");
            return true;
        }
        /// <summary>
        /// Clears the frame selection and empties the properties panel.
        /// </summary>
        private void ClearSelected()
        {
            LocalChange.Get(MyMovie.Movie).SelectedFrame = null;
            SetPropertyObject(null, null);
        }
        /// <summary>
        /// Cancels closing when CheckSaved returns false. Quitting is tracked only when the window
        /// really closes and the machine is not a debug PC.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!CheckSaved())
            {
                e.Cancel = true;
            }
            if (!e.Cancel && !Tools.IsDebugPC)
            {
                Tools.TSTrack(Tools.PlatformCode + "Quit");
            }
        }
        /// <summary>
        /// The panel manager is fitted to InnerBounds before the base handler runs.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            MySaveManager.Move();
            MyPanelManager.Bounds = InnerBounds;

            base.OnResize(e);
        }
        #region IKeyControl Members
        /// <summary>
        /// The form itself offers only selection to the toolbar logic.
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                return KeyControlTypes.Select;
            }
        }
        /// <summary>
        /// Offers a command to the movie editor and then to each IKeyControl up its parent chain,
        /// stopping at the first one that handles it. It returns false when none does.
        /// </summary>
        public bool RunShortcut(string NewId)
        {
            RenderControl RC = MyMovie;
            bool Found = false;
            while (RC != null)
            {
                if (RC is IKeyControl)
                {
                    Found = ((IKeyControl)RC).RunShortcut(NewId);
                    if (Found)
                    {
                        return true;
                    }
                }
                RC = RC.Parent;
            }
            return false;
        }
        #endregion
    }
}
