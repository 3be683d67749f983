/*
 * Holds a whole animation document for the editor and the player: its scenes, library, canvas
 * size, scaling mode, page metadata and movie-level scripts. Load unpacks a zipped .hani file with
 * FastZip into a fixed temporary folder, reads Animation.xml into these fields and child objects,
 * and then deletes the folder. ToXml writes the same attribute names back out for saving. Render
 * uses GetZoom to map movie coordinates into a target rectangle, then draws the background, grid,
 * layers, controls, grabbers and guides of the current scene. Selection and playhead time live in
 * this movie's LocalChange state, and property setters report edits through
 * GlobalChange.ChangeValue with the property name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.IO;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ICSharpCode.SharpZipLib.Zip;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing.Drawing2D;
using ZalneMex.Forms;

namespace DalraNia.Animation
{
    /// <summary>
    /// The movie is the root of the item tree: ParentItem returns null and ignores assignments, and
    /// AddItem and RemoveItem accept only Scene objects.
    /// </summary>
    class Movie : IUndoItemList, IEditableObject, ISceneHolder
    {
        //Decides how to scale the graphics
        private MovieScale MyScale = MovieScale.Fit;

        //Decides how the background image is scaled
        private BackImageScale MyBackgroundImageScale;

        //Width of the movie
        private int MyWidth = 600;

        //Height of the movie
        private int MyHeight = 400;

        //Allow gestures as mouse events
        private bool MyAllowGestures = true;

        /// <summary>
        /// Decides whether OnRelease applies. The OnRelease property names UseRelease in its
        /// Editable Requires list, and ToXml writes userelease only when this is true.
        /// </summary>
        private bool MyUseRelease = false;

        //Allow trace
        private bool MyTrace = true;

        //Clip the movie
        private bool MyClip = false;

        //Loop the movie
        private bool MyLoop = false;

        //Automatically Play the movie
        private bool MyAutoPlay = true;

        //Show the grid or not
        private bool MyShowGrid = false;

        //Snap to grid or not
        private bool MySnapToGrid = false;

        //Show the guide or not
        private bool MyShowGuide = true;

        //Snap to the guide or not
        private bool MySnapToGuide = true;

        //Lock the guide
        private bool MyLockGuide = false;

        //Keep width and height ratio when resizing.
        private bool MyLockRatio = true;

        //Animation has a transparent background?
        private bool MyTransparentBackground = false;

        //Background color of the animation
        private System.Drawing.Color MyBackColor = RenderColors.White;

        //Mix colors, tints, and transforms with the graphics.
        private System.Drawing.Color MyAmbientColor = RenderColors.White;

        //Color of the grid
        private System.Drawing.Color MyGridColor = IconColors.LightBlue;

        //Color of the guide
        private System.Drawing.Color MyGuideColor = IconColors.DarkGreen;

        //Author of the animation
        private string MyAuthor = "www.animstudio.example";

        //Library contains all of the library items
        private Library MyLibrary;

        //List of all the scenes
        private List<Scene> MyScenes = new List<Scene>();

        //Path for the output of the movie when saving for the web
        private string MyOutputFolder = null;

        //Name of the background image in the library
        private string MyBackgroundImage = null;

        //Name of the .hani file loaded.
        private string MyFilename = null;

        //Title to give the HTML page
        private string MyTitle = null;

        //Custom icon to use in the HTML page
        private string MyIcon = null;

        //Optional description for search engines.
        private string MyDescription = null;

        //Optional keywords for search engines (comma delimited).
        private string MyKeywords = null;

        //Optional google analytics code.
        private string MyGoogleAnalytics = null;

        //Alternate HTML source for when the computer doesn't have the plugin or javascript
        private HTMLSource MyNoScript;

        //Optional Script for when the item is clicked.
        private Script MyOnClick;

        //Optional Script for when the item is released.
        private Script MyOnRelease;

        //Optional Script for when the item moves.
        private Script MyOnMove;

        //Optional Script for when the playtime reaches 0.
        private Script MyOnStart;

        //Optional Script for when the playtime reaches the end.
        private Script MyOnEnd;

        //Optional Script for when the playtime ticks
        private Script MyOnUpdate;

        //Optional general Script
        private Script MyGeneral;

        //Optional Script for when a key is pressed
        private Script MyOnKeyPress;

        //Optional Script for when a key is released
        private Script MyOnKeyRelease;

        //Current Scene that is selected
        private Scene MyCurrentScene = null;

        //Cookie object for the Script langauge
        private CookieManager MyCookies = null;

        //Scene that was shown at the last render
        private Scene OldScene = null;

        //Creates the library, the first scene and the cookies.
        public Movie()
        {
            // The library is created with this movie as owner. The rename handler attached below
            // is detached and reattached around Load and LoadLibrary.
            MyLibrary = new Library(this);
            // A fresh movie starts with this scene as MyCurrentScene, but the constructor does not
            // add it to MyScenes. SceneCount therefore reads 0 until Clear, Load or the SceneList
            // setter fills the list.
            MyCurrentScene = new Scene(this);
            // The default author comes from the saved software settings. The Author setter updates
            // and saves them, so a new movie takes the last author entered.
            MyAuthor = SoftwareSettings.Author;
            MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
            // Cookies are kept per movie for the script language. Load clears them before reading
            // a new file, but Clear leaves them as they are.
            MyCookies = new CookieManager(this);
        }

        //Object name
        public ISceneNames ChangeName
        {
            // Always reports the Movie kind, whichever file is loaded.
            get { return ISceneNames.Movie; }
        }

        //Contains the setting to show the preloader before the animation.
        private Loader MyLoader = new Loader();

        //Loads the library only from the .hani animation file.
        public void LoadLibrary(RenderControl NewParent, string NewFilename)
        {
            // Nothing is imported when there is no library to receive the items.
            if (MyLibrary != null)
            {
                // With the handler detached, any OnRename raised while items are imported does not
                // reach MyLibrary_OnRename and does not rewrite scene references. It is reattached
                // at the end whether or not the import succeeds.
                MyLibrary.OnRename -= new VStringString(MyLibrary_OnRename);
                //Unzip to a temp folder
                string TempFolder = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar;
                // Both loaders extract into the same fixed subfolder of the system temp folder. It
                // is deleted before extraction to drop files left by an earlier load, and deleted
                // again afterwards.
                string TempFolder2 = TempFolder + "RenriTix" + System.IO.Path.DirectorySeparatorChar;

                try
                {
                    //Delete old file if it exists that is in there
                    if (System.IO.Directory.Exists(TempFolder2)) Tools.DeleteDirectory(TempFolder2);

                    //Extract the zip.
                    FastZip MyFastZip = new FastZip();
                    // Extracts the archive with a null file filter. The XML is then expected at
                    // the folder root and images in its Images subfolder.
                    MyFastZip.ExtractZip(NewFilename, TempFolder2, null);

                    //Loads the xml data.
                    string NewXMLFilename = TempFolder2 + "Animation.xml";
                    XmlDocument MyDocument = new XmlDocument();
                    // With XmlResolver set to null, the document does not fetch external DTDs or
                    // entities named in Animation.xml.
                    MyDocument.XmlResolver = null;
                    MyDocument.Load(NewXMLFilename);

                    //Grabs the root node.
                    XmlNode MyNode = MyDocument.DocumentElement;

                    // A file without a version attribute is treated as 1.0. A newer version than
                    // Tools.Version only shows a notice and loading continues. An unparsable
                    // version string is swallowed by the empty catch.
                    Version NewVersion = new Version(1, 0);
                    if (MyNode.Attributes["version"] != null)
                    {
                        try
                        {
                            NewVersion = new Version(MyNode.Attributes["version"].Value);
                            // Uses System.Version ordering, so for example 2.1 counts as newer
                            // than 2.0.5.
                            if (NewVersion > Tools.Version)
                            {
                                //You are using an older version of the program
                                //You must upgrade to version {0} to open this file
                                //Open = OK
                                MessageForm.Show(NewParent, 
                                    ZalneMex.Languages.Lang.Get("MovieNewerVersion", Path.GetFileName(NewFilename)),
                                    ZalneMex.Languages.Lang.Get("Open"), "Info", MessageBoxButtons.OK);
                            }
                        }
                        catch { }
                    }

                    //Loop through the children nodes
                    for (XmlNode MyChild = MyNode.FirstChild; MyChild != null; MyChild = MyChild.NextSibling)
                    {
                        //Lower the name for case insensitive comparison
                        switch (Tools.StringToLower(MyChild.Name))
                        {
                            // Only the library child is read here. Scenes, layers and movie
                            // attributes are left untouched, and items are imported into the
                            // existing library rather than replacing it.
                            case "library":
                                // Images for the imported items are looked up in the Images
                                // subfolder of the extracted archive.
                                MyLibrary.Import(NewParent, MyChild,
                                    TempFolder2 + "Images" + System.IO.Path.DirectorySeparatorChar);
                                break;
                        }
                    }
                }
                catch (Exception Except)
                {
                    //Could not open the animation, '{0}'.
                    //Open = OK
                    MessageForm.Show(NewParent, Lang.Get("ErrorLoadMovie", Path.GetFileName(NewFilename))
                        + "\r\n\r\n" + Except.Message, "Load Movie", "Open", MessageBoxButtons.OK);
                }
                // Cleanup runs after both success and failure. A failed delete is ignored so that
                // the handler below is still reattached.
                try
                {
                    //Delete old file if it exists that is in there
                    if (System.IO.Directory.Exists(TempFolder2)) Tools.DeleteDirectory(TempFolder2);
                }
                catch { }
                MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
            }
        }

        //Load the animation from a hani file.
        public void Load(RenderControl NewParent, string NewFilename)
        {
            // Cookies are cleared before anything is read, so they are gone even if the file then
            // fails to open.
            MyCookies.Clear();

            //If already Loaded reload
            MyLibrary.OnRename -= new VStringString(MyLibrary_OnRename);

            //Unzip to a temp folder
            string TempFolder = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar;
            string TempFolder2 = TempFolder + "RenriTix" + System.IO.Path.DirectorySeparatorChar;

            try
            {
                //Delete old file if it exists that is in there
                if (System.IO.Directory.Exists(TempFolder2)) Tools.DeleteDirectory(TempFolder2);

                //Extract the zip.
                FastZip MyFastZip = new FastZip();
                // An IOException raised here, for example by a missing or locked file, lands in
                // the silent catch below before any field is reset. The movie then keeps its
                // previous content.
                MyFastZip.ExtractZip(NewFilename, TempFolder2, null);

                //Loads the xml data.
                string NewXMLFilename = TempFolder2 + "Animation.xml";
                XmlDocument MyDocument = new XmlDocument();
                MyDocument.XmlResolver = null;
                MyDocument.Load(NewXMLFilename);
                // The filename is stored only once the XML has parsed. The version notice below
                // reads it back through Filename.
                MyFilename = NewFilename;

                //Clear out the data
                MyScenes.Clear();
                // Old scenes and library items are dropped before reading. From here on, a failure
                // leaves a partly read movie, which the CheckSceneExists call after the catch
                // blocks gives at least one scene.
                MyLibrary.Clear();

                //Clear out the data
                MyWidth = 600;
                // These reset values are what a missing attribute yields; Clip, Loop and AutoPlay
                // fall back to true here. ToXml relies on them when it omits attributes that equal
                // these values. Grid settings, guide settings and grid size are not reset, so a
                // file without those attributes keeps the values the movie already held.
                MyHeight = 400;
                MyScale = MovieScale.Fit;
                MyBackgroundImageScale = BackImageScale.TopLeft;
                MyBackColor = RenderColors.White;
                MyAmbientColor = RenderColors.White;
                MyLoader = new Loader();
                // A null current scene lets the scene loop below pick the first or chosen scene.
                // It also lets CheckSceneExists create a scene if the file has none.
                MyCurrentScene = null;
                MyTransparentBackground = false;
                MyClip = true;
                MyAllowGestures = true;
                MyTrace = true;
                MyLoop = true;
                MyAutoPlay = true;
                MyDescription = null;
                MyGoogleAnalytics = null;
                MyKeywords = null;
                MyBackgroundImage = null;
                MyAuthor = SoftwareSettings.Author;
                MyTitle = null;
                MyOutputFolder = null;
                MyIcon = null;
                MyUseRelease = false;
                // Each script is given an empty Script rather than null, so every script property
                // has an object even when its attribute is absent.
                MyOnClick = new Script();
                MyOnMove = new Script();
                MyOnRelease = new Script();
                MyOnStart = new Script();
                MyOnEnd = new Script();
                MyOnUpdate = new Script();
                MyGeneral = new Script();
                MyOnKeyPress = new Script();
                MyOnKeyRelease = new Script();
                MyNoScript = new HTMLSource();

                //Grabs the root node.
                XmlNode MyNode = MyDocument.DocumentElement;

                // Same version handling as LoadLibrary: a missing version means 1.0, a newer one
                // only warns, and an unparsable one is ignored.
                Version NewVersion = new Version(1,0);
                if (MyNode.Attributes["version"] != null)
                {
                    try 
                    {
                        NewVersion = new Version(MyNode.Attributes["version"].Value);
                        if (NewVersion > Tools.Version)
                        {
                            //You are using an older version of the program
                            //You must upgrade to version {0} to open this file
                            //Open = OK
                            MessageForm.Show(NewParent,
                                ZalneMex.Languages.Lang.Get("MovieNewerVersion", Path.GetFileName(Filename)),
                                ZalneMex.Languages.Lang.Get("Open"), "Info", MessageBoxButtons.OK);
                        }
                    }
                    catch { }
                }

                //Load the attributes
                if (MyNode.Attributes["width"] != null) MyWidth = Tools.ToInt(MyNode.Attributes["width"].Value);
                // Tools.ToInt reads numbers, and Tools.ToColor reads colors with the given
                // fallback. Convert.ToBoolean accepts True or False in any letter case and throws
                // on other text, which ends the load in the general catch below.
                if (MyNode.Attributes["height"] != null) MyHeight = Tools.ToInt(MyNode.Attributes["height"].Value);
                if (MyNode.Attributes["clip"] != null) MyClip = Convert.ToBoolean(MyNode.Attributes["clip"].Value);
                // The allowdrag attribute is read only when allowgestures is absent, so a file
                // carrying both keeps the allowgestures value.
                if (MyNode.Attributes["allowgestures"] != null) MyAllowGestures = Convert.ToBoolean(MyNode.Attributes["allowgestures"].Value);
                else if (MyNode.Attributes["allowdrag"] != null) MyAllowGestures = Convert.ToBoolean(MyNode.Attributes["allowdrag"].Value); //Version 1
                if (MyNode.Attributes["loop"] != null) MyLoop = Convert.ToBoolean(MyNode.Attributes["loop"].Value);
                if (MyNode.Attributes["trace"] != null) MyTrace = Convert.ToBoolean(MyNode.Attributes["trace"].Value);
                if (MyNode.Attributes["autoplay"] != null) MyAutoPlay = Convert.ToBoolean(MyNode.Attributes["autoplay"].Value);
                if (MyNode.Attributes["backcolor"] != null) MyBackColor = Tools.ToColor(MyNode.Attributes["backcolor"].Value, RenderColors.White);
                if (MyNode.Attributes["ambientcolor"] != null) MyAmbientColor = Tools.ToColor(MyNode.Attributes["ambientcolor"].Value, RenderColors.White);
                // Each script attribute's text is wrapped in a new Script. A script whose
                // attribute is absent stays as the empty Script set above.
                if (MyNode.Attributes["onclick"] != null) MyOnClick = new Script(MyNode.Attributes["onclick"].Value);
                if (MyNode.Attributes["userelease"] != null) MyUseRelease = Convert.ToBoolean(MyNode.Attributes["userelease"].Value);
                if (MyNode.Attributes["onrelease"] != null) MyOnRelease = new Script(MyNode.Attributes["onrelease"].Value);
                if (MyNode.Attributes["onmove"] != null) MyOnMove = new Script(MyNode.Attributes["onmove"].Value);
                if (MyNode.Attributes["onstart"] != null) MyOnStart = new Script(MyNode.Attributes["onstart"].Value);
                if (MyNode.Attributes["onend"] != null) MyOnEnd = new Script(MyNode.Attributes["onend"].Value);
                if (MyNode.Attributes["onupdate"] != null) MyOnUpdate = new Script(MyNode.Attributes["onupdate"].Value);
                if (MyNode.Attributes["general"] != null) MyGeneral = new Script(MyNode.Attributes["general"].Value);
                if (MyNode.Attributes["onkeypress"] != null) MyOnKeyPress = new Script(MyNode.Attributes["onkeypress"].Value);
                if (MyNode.Attributes["onkeyrelease"] != null) MyOnKeyRelease = new Script(MyNode.Attributes["onkeyrelease"].Value);
                if (MyNode.Attributes["noscript"] != null) MyNoScript = new HTMLSource(MyNode.Attributes["noscript"].Value);

                //Load in the loader settings.
                MyLoader = new Loader(MyNode);

                //Load in the attributes that only matter for the Editor.
                if (MyNode.Attributes["author"] != null) MyAuthor = MyNode.Attributes["author"].Value;
                // The loader, just above, reads its settings from the same root node where ToXml
                // writes them. These editor-only texts are kept as raw strings, and a missing one
                // stays null, except author, which keeps the settings default.
                if (MyNode.Attributes["title"] != null) MyTitle = MyNode.Attributes["title"].Value;
                if (MyNode.Attributes["outputfolder"] != null) MyOutputFolder = MyNode.Attributes["outputfolder"].Value;
                if (MyNode.Attributes["icon"] != null) MyIcon = MyNode.Attributes["icon"].Value;
                if (MyNode.Attributes["description"] != null) MyDescription = MyNode.Attributes["description"].Value;
                if (MyNode.Attributes["keywords"] != null) MyKeywords = MyNode.Attributes["keywords"].Value;
                if (MyNode.Attributes["googleanalytics"] != null) MyGoogleAnalytics = MyNode.Attributes["googleanalytics"].Value;
                if (MyNode.Attributes["backgroundimage"] != null) MyBackgroundImage = MyNode.Attributes["backgroundimage"].Value;
                if (MyNode.Attributes["scale"] != null)
                {
                    // Enum names are parsed ignoring case, matching ToXml, which writes the name.
                    // An unknown name keeps Fit through the empty catch.
                    try { MyScale = (MovieScale)Enum.Parse(typeof(MovieScale), MyNode.Attributes["scale"].Value, true); }
                    catch { }
                }
                if (MyNode.Attributes["backgroundimagescale"] != null)
                {
                    // An unknown background scale name keeps TopLeft, the value set during the
                    // reset above.
                    try { MyBackgroundImageScale = (BackImageScale)Enum.Parse(typeof(BackImageScale), MyNode.Attributes["backgroundimagescale"].Value, true); }
                    catch { }
                }
                if (MyNode.Attributes["showgrid"] != null) MyShowGrid = Convert.ToBoolean(MyNode.Attributes["showgrid"].Value);
                if (MyNode.Attributes["snaptogrid"] != null) MySnapToGrid = Convert.ToBoolean(MyNode.Attributes["snaptogrid"].Value);
                if (MyNode.Attributes["gridcolor"] != null) MyGridColor = Tools.ToColor(MyNode.Attributes["gridcolor"].Value, IconColors.LightBlue);
                if (MyNode.Attributes["showguide"] != null) MyShowGuide = Convert.ToBoolean(MyNode.Attributes["showguide"].Value);
                if (MyNode.Attributes["snaptoguide"] != null) MySnapToGuide = Convert.ToBoolean(MyNode.Attributes["snaptoguide"].Value);
                if (MyNode.Attributes["lockguide"] != null) MyLockGuide = Convert.ToBoolean(MyNode.Attributes["lockguide"].Value);
                if (MyNode.Attributes["guidecolor"] != null) MyGuideColor = Tools.ToColor(MyNode.Attributes["guidecolor"].Value, IconColors.DarkGreen);
                if (MyNode.Attributes["lockratio"] != null) MyLockRatio = Convert.ToBoolean(MyNode.Attributes["lockratio"].Value);
                if (MyNode.Attributes["transparentbackground"] != null) MyTransparentBackground = Convert.ToBoolean(MyNode.Attributes["transparentbackground"].Value);
                if (MyNode.Attributes["gridsize"] != null)
                {
                    // Grid size is clamped to 1..100 when read, so "0" becomes 1 and "250" becomes
                    // 100. The GridSize setter itself does not clamp.
                    MyGridSize = Tools.ToInt(MyNode.Attributes["gridsize"].Value);
                    if (MyGridSize < 1) MyGridSize = 1;
                    else if (MyGridSize > 100) MyGridSize = 100;
                }

                //Loop through the movie child nodes
                for (XmlNode MyChild = MyNode.FirstChild; MyChild != null; MyChild = MyChild.NextSibling)
                {
                    //Lower the name for case insensitive comparison
                    switch (Tools.StringToLower(MyChild.Name))
                    {
                        // Each scene node becomes a Scene added in file order. The first scene
                        // becomes current, and a later one replaces it only when its Chosen flag
                        // is set. With A, chosen B and chosen C, C ends up current. The continue
                        // just moves on to the next child node.
                        case "scene":
                            Scene CurrentScene = new Scene(this, MyChild);
                            MyScenes.Add(CurrentScene);
                            if (MyCurrentScene != null && !CurrentScene.Chosen) continue;
                            MyCurrentScene = CurrentScene;
                            break;
                        // Layer nodes directly under the Movie element go into the current scene.
                        // If none exists yet, one is created and added on the first such node.
                        case "layer":
                            if (MyCurrentScene == null)
                            {
                                MyCurrentScene = new Scene(this);
                                MyScenes.Add(MyCurrentScene);
                            }
                            MyCurrentScene.AddLayer(new Layer(MyCurrentScene, MyChild));
                            break;
                        case "library":
                            // A library child replaces the library object outright instead of
                            // importing into the old one. The rename handler is attached to the
                            // new object at the end of Load.
                            MyLibrary = new Library(this, MyChild, TempFolder2 + "Images"
                                + System.IO.Path.DirectorySeparatorChar);
                            break;
                        case "guides": //Earlier versions the guides come after the scene in the xml.
                            if (MyCurrentScene == null)
                            {
                                MyCurrentScene = new Scene(this);
                                MyScenes.Add(MyCurrentScene);
                            }
                            // Guides attach to whichever scene is current at that point. For
                            // scene-based files this is the first scene or the latest chosen scene
                            // read so far.
                            MyCurrentScene.LoadGuides(MyChild);
                            break;
                    }
                }

                // Settles which scene is current, marks only that scene as Chosen and selects its
                // first layer.
                CheckSceneExists();
            }
            catch (IOException)
            {
                //Sometimes it fails because the animation is running in the browser preview.
            }
            catch (Exception Except)
            {
                //===OUTPUT EXCEPTION===
                if (NewFilename.EndsWith(".hani"))
                    Tools.Track(Tools.PlatformCode + " Exception (" + Tools.Version.Build + ") Load-" + NewFilename + "-" + Except.ToString());
                //Could not open the animation, '{0}'.
                //Open = OK
                MessageForm.Show(NewParent, Lang.Get("ErrorLoadMovie", Path.GetFileName(NewFilename))
                    + "\r\n\r\n" + Except.Message, "Load Movie", "Open", MessageBoxButtons.OK);
            }
            // Runs when the IOException path or the general catch left no current scene, so
            // callers are not left without one.
            if (MyCurrentScene == null) CheckSceneExists();
            try
            {
                //Delete old file if it exists that is in there
                if (System.IO.Directory.Exists(TempFolder2)) Tools.DeleteDirectory(TempFolder2);
            }
            catch { }
            // Attached to MyLibrary as it stands now, which may be a new Library built from the
            // file.
            MyLibrary.OnRename += new VStringString(MyLibrary_OnRename);
        }

        //Gets the cookies.
        public CookieManager Cookies
        {
            get { return MyCookies; }
        }

        //Get the total amount of frames in the animation.
        public int TotalFrames
        {
            get
            {
                // Sums LastTime + 1 over all scenes, because a scene whose last time is 9 spans
                // times 0 to 9. Scenes ending at 9 and 29 give 10 + 30 = 40 frames.
                int Count = 0;
                for (int i = 0; i < MyScenes.Count; i++)
                {
                    Count += MyScenes[i].LastTime + 1;
                }
                return Count;
            }
        }

        //Returns the ratio of the Editor image, width / height.
        public double GetEditorImageRatio()
        {
            // The movie reports a fixed ratio of 1 for its editor image.
            return 1;
        }

        //Check that a scene is there and that it is a good one.
        private void CheckSceneExists()
        {
            //Make sure there is a scene
            if (MyCurrentScene == null)
            {
                //An old version had the chosen scene as attribute in a scene
                if (MyScenes.Count > 0)
                {
                    // With no chosen scene, the first listed scene is made current. An empty list
                    // gets a new blank scene added.
                    MyCurrentScene = MyScenes[0];
                    MyScenes[0].Chosen = true;
                }
                else
                {
                    MyCurrentScene = new Scene(this);
                    MyScenes.Add(MyCurrentScene);
                }
            }
            //Makes sure the chosen property is in the right scene
            for (int i = 0; i < MyScenes.Count; i++)
            {
                // Clears Chosen on every other scene so that only the current one is marked.
                // Load's scene loop and the SceneList setter look for this flag.
                MyScenes[i].Chosen = MyScenes[i] == MyCurrentScene;
            }

            //Begin on the first layer if one exists
            if (MyCurrentScene.LayerCount > 0)
            {
                // The first layer, at index 0, becomes the selected layer in this movie's
                // LocalChange state. A scene without layers clears the selection.
                LocalChange.Get(this).SelectedLayer = MyCurrentScene[0];
            }
            else
            {
                LocalChange.Get(this).SelectedLayer = null;
            }

            //Get only the selected scenes.
            for (int i = 0; i < MyScenes.Count; i++)
                MyScenes[i].Chosen = MyScenes[i] == CurrentScene;
        }

        //Finds a sprite based on ScriptId
        public Sprite FindScriptId(string NewId)
        {
            // Searches scenes, then layers, then sprites, each in index order. Returns the first
            // sprite whose ScriptId equals NewId by ordinal string comparison, or null when none
            // matches. Only sprites held directly by layers are checked.
            for (int Scene = 0; Scene < SceneCount; Scene++)
                for (int L = 0; L < MyScenes[Scene].LayerCount; L++)
                    for (int F = 0; F < MyScenes[Scene][L].Count; F++)
                        if ((MyScenes[Scene][L][F].ScriptId == NewId))
                            return MyScenes[Scene][L][F];

            return null;
        }

        //Gets the current scene
        public Scene CurrentScene
        {
            get { return MyCurrentScene; }
        }

        public object ParentItem
        {
            // The movie is the top of the item tree, so it has no parent and assignments are
            // ignored.
            get { return null; }
            set { }
        }

        //Renamed the library item
        private void MyLibrary_OnRename(string Value1, string Value2)
        {
            // A library rename is passed to each scene's Rename and then to Rename here. The
            // movie's background image, icon and loader image therefore follow the new name as
            // well.
            for (int i = 0; i < MyScenes.Count; i++)
            {
                MyScenes[i].Rename(Value1, Value2);
            }
            Rename(Value1, Value2);
        }

        //Clear the data of the movie.
        public void Clear()
        {
            // Unlike Load, Clear also resets the grid and guide settings and sets the grid size to
            // 10. It does not clear the cookies.
            MyFilename = null;
            MyLibrary.Clear();
            MyScenes.Clear();

            //Clear out the data
            MyWidth = 600;
            MyHeight = 400;
            MyScale = MovieScale.Fit;
            MyBackgroundImageScale = BackImageScale.TopLeft;
            MyLoader = new Loader();
            MyBackColor = RenderColors.White;
            MyAmbientColor = RenderColors.White;
            MyClip = true;
            MyAllowGestures = true;
            MyAutoPlay = true;
            MyLoop = true;
            MyTrace = true;
            MyShowGrid = false;
            MySnapToGrid = false;
            MyGridColor = IconColors.LightBlue;
            MyShowGuide = true;
            MySnapToGuide = true;
            MyLockGuide = false;
            MyGuideColor = IconColors.DarkGreen;
            MyLockRatio = true;
            MyTransparentBackground = false;
            MyGridSize = 10;
            MyDescription = null;
            MyGoogleAnalytics = null;
            MyKeywords = null;
            MyBackgroundImage = null;
            MyAuthor = SoftwareSettings.Author;
            MyTitle = null;
            MyOutputFolder = null;
            MyIcon = null;
            MyUseRelease = false;
            MyOnClick = new Script();
            MyOnRelease = new Script();
            MyOnMove = new Script();
            MyOnStart = new Script();
            MyOnEnd = new Script();
            MyOnUpdate = new Script();
            MyGeneral = new Script();
            MyOnKeyPress = new Script();
            MyOnKeyRelease = new Script();
            MyNoScript = new HTMLSource();
            // A new blank scene is added and made current, so a cleared movie has exactly one
            // scene. Its Chosen flag is not set here.
            MyCurrentScene = new Scene(this);
            MyScenes.Add(MyCurrentScene);
            // The selected frame and layer belonged to the old scenes, so they are dropped.
            LocalChange.Get(this).SelectedFrame = null;
            LocalChange.Get(this).SelectedLayer = null;
        }

        //Filename used for the saving
        public string Filename
        {
            get { return MyFilename; }
            set { MyFilename = value; }
        }

        //Resets the data, so that it plays time 0
        public void Reset()
        {
            // Only moves the playhead to time 0; the scene, selection and scripts are left
            // unchanged.
            MoveToTime(0);
        }

        //Goes to the next scene
        public void NextScene()
        {
            // If the current scene is not in the list, i stays -1 and becomes 0, so the first
            // scene is picked. Stepping past the last scene wraps to index 0. Needs at least one
            // scene in MyScenes. Chosen flags and GlobalChange are not touched.
            int i = -1;
            //Find the scene
            for (int x = 0; x < MyScenes.Count; x++)
            {
                if (MyScenes[x] == MyCurrentScene)
                {
                    i = x;
                    break;
                }
            }
            i++; //Move to next scene
            if (i >= MyScenes.Count) i = 0; //Loop back to first scene

            MyCurrentScene = MyScenes[i];
        }

        //Moves to NewTime for the current scene
        public void MoveToTime(int NewTime)
        {
            // The playhead time belongs to this movie's LocalChange state, not to a field here. It
            // is assigned only when it differs.
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }

        //Moves to NewScene
        public void MoveToScene(Scene NewScene)
        {
            // Switches scene without updating Chosen flags or raising GlobalChange, and leaves the
            // time as it was.
            if (MyCurrentScene != NewScene) MyCurrentScene = NewScene;
        }

        //Moves to NewTime
        public void MoveToTime(int NewTime, Scene NewScene)
        {
            // Behaves as MoveToScene followed by MoveToTime.
            if (MyCurrentScene != NewScene) MyCurrentScene = NewScene;
            if (LocalChange.Get(this).Time != NewTime)
            {
                LocalChange.Get(this).Time = NewTime;
            }
        }

        //Checks if the cursor is over a grabbert within the appropriate Parent
        public GrabDetails OnMouseMove(bool Edit, ITimelineFrame CurrentFrame, int X, int Y)
        {
            // A selected non-script frame gets the first chance. If its parent reports a grab of
            // any type other than None, that result is returned, so handles on the selection win
            // over items underneath. Otherwise the current scene decides.
            if ((CurrentFrame != null) && (!CurrentFrame.IsScript))
            {
                GrabDetails GrabDetails = CurrentFrame.Parent.OnMouseMove(this, Edit, X, Y);
                if ((GrabDetails != null) && (GrabDetails.Type != GrabType.None)) return GrabDetails;
            }

            return MyCurrentScene.OnMouseMove(this, Edit, CurrentFrame, X, Y);
        }

        //The grid size used for snap-to-grid functionality.
        private int MyGridSize = 20;
        /// <summary>
        /// The setter stores any value unclamped. Load clamps to 1..100, and Render draws grid
        /// lines no closer than 10 units apart.
        /// </summary>
        public int GridSize
        {
            get { return MyGridSize; }
            set { MyGridSize = value; }
        }

        //Show the grid or not
        public bool ShowGrid
        {
            get { return MyShowGrid; }
            set { MyShowGrid = value; }
        }

        //Snap to the grid or not
        public bool SnapToGrid
        {
            get { return MySnapToGrid; }
            set { MySnapToGrid = value; }
        }

        //Color of the grid
        public System.Drawing.Color GridColor
        {
            get { return MyGridColor; }
            set { MyGridColor = value; }
        }

        //Show the guide or not
        public bool ShowGuide
        {
            get { return MyShowGuide; }
            set { MyShowGuide = value; }
        }

        //Snap to the guide or not
        public bool SnapToGuide
        {
            get { return MySnapToGuide; }
            set { MySnapToGuide = value; }
        }

        //Lock the guide
        public bool LockGuide
        {
            get { return MyLockGuide; }
            set { MyLockGuide = value; }
        }

        //Color of the guide
        public System.Drawing.Color GuideColor
        {
            get { return MyGuideColor; }
            set { MyGuideColor = value; }
        }

        //Lock the ratio when resizing.
        public bool LockRatio
        {
            get { return MyLockRatio; }
            set { MyLockRatio = value; }
        }

        //Gets the library of the movie
        public Library Library
        {
            // Replacing the library here does not move the rename handler; it stays on the library
            // it was attached to.
            get { return MyLibrary; }
            set { MyLibrary = value; }
        }

        /// <summary>
        /// Value-type and string settings below raise GlobalChange.ChangeValue with their property
        /// name only when the new value differs. The Script, HTMLSource and UseRelease setters
        /// raise it on every assignment.
        /// </summary>
        [
        Editable(Help = "~ScaleHelp"),
        ]
        public MovieScale Scale
        {
            get { return MyScale; }
            set
            {
                if (MyScale != value)
                {
                    MyScale = value;
                    // Scale affects only the playback layout in GetZoom; the editor view always
                    // fits and centers regardless.
                    GlobalChange.ChangeValue(this, "Scale");
                }
            }
        }

        //Background color of the animation
        [
        Editable(Requires = new string[] {"!TransparentBackground"},
            Help = "~BackColorHelp"),
        ]
        public System.Drawing.Color BackColor
        {
            get { return MyBackColor; }
            set
            {
                if (MyBackColor != value)
                {
                    MyBackColor = value;
                    GlobalChange.ChangeValue(this, "BackColor");
                }
            }
        }

        [
        Editable(Help = "~TransparentBackgroundHelp"),
        ]
        public bool TransparentBackground
        {
            get { return MyTransparentBackground; }
            set
            {
                if (MyTransparentBackground != value)
                {
                    MyTransparentBackground = value;
                    // TransparentBackground changes only the fill that Render draws when
                    // AllowTransparency is false, a hatch instead of BackColor.
                    GlobalChange.ChangeValue(this, "TransparentBackground");
                }
            }
        }

        [
        Editable(Choice = new string[] { "#LibraryImage" },
            Help = "~BackgroundImageHelp"),
        ]
        public string BackgroundImage
        {
            get { return MyBackgroundImage; }
            set
            {
                if (MyBackgroundImage != value)
                {
                    MyBackgroundImage = value;
                    GlobalChange.ChangeValue(this, "BackgroundImage");
                }
            }
        }

        [
        Editable(Help = "~BackgroundImageScaleHelp"),
        ]
        public BackImageScale BackgroundImageScale
        {
            get { return MyBackgroundImageScale; }
            set
            {
                if (MyBackgroundImageScale != value)
                {
                    MyBackgroundImageScale = value;
                    GlobalChange.ChangeValue(this, "BackgroundImageScale");
                }
            }
        }

        [
        Editable(Help = "~WidthHelp"),
        ]
        public int Width
        {
            get { return MyWidth; }
            set
            {
                if (MyWidth != value)
                {
                    MyWidth = value;
                    // Width and Height are in movie units, and GetZoom divides Bounds by them.
                    // Render draws nothing when either is 0 or less, and the setters do not clamp.
                    GlobalChange.ChangeValue(this, "Width");
                }
            }
        }

        [
        Editable(Help = "~HeightHelp"),
        ]
        public int Height
        {
            get { return MyHeight; }
            set
            {
                if (MyHeight != value)
                {
                    MyHeight = value;
                    GlobalChange.ChangeValue(this, "Height");
                }
            }
        }

        [
        Editable(Help = "~AllowGesturesHelp"),
        ]
        public bool AllowGestures
        {
            get { return MyAllowGestures; }
            set
            {
                if (MyAllowGestures != value)
                {
                    MyAllowGestures = value;
                    GlobalChange.ChangeValue(this, "AllowGestures");
                }
            }
        }

        [
        Editable(Help = "~ClipHelp"),
        ]
        public bool Clip
        {
            get { return MyClip; }
            set
            {
                if (MyClip != value)
                {
                    MyClip = value;
                    GlobalChange.ChangeValue(this, "Clip");
                }
            }
        }

        [
        Editable(Help = "~LoopHelp"),
        ]
        public bool Loop
        {
            get { return MyLoop; }
            set
            {
                if (MyLoop != value)
                {
                    MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }

        /// <summary>
        /// Trace carries no Editable attribute, unlike its neighbours, and ToXml writes it only
        /// when false.
        /// </summary>
        public bool Trace
        {
            get { return MyTrace; }
            set
            {
                if (MyTrace != value)
                {
                    MyTrace = value;
                    GlobalChange.ChangeValue(this, "Trace");
                }
            }
        }

        [
        Editable(Help = "~AutoPlayHelp"),
        ]
        public bool AutoPlay
        {
            get { return MyAutoPlay; }
            set
            {
                if (MyAutoPlay != value)
                {
                    MyAutoPlay = value;
                    GlobalChange.ChangeValue(this, "AutoPlay");
                }
            }
        }

        [
        Editable(Help = "~GeneralHelp"),
        ]
        public Script General
        {
            get { return MyGeneral; }
            set
            {
                MyGeneral = value;
                GlobalChange.ChangeValue(this, "General");
            }
        }

        [
        Editable(Help = "~OnStartHelp"),
        ]
        public Script OnStart
        {
            get { return MyOnStart; }
            set
            {
                MyOnStart = value;
                GlobalChange.ChangeValue(this, "OnStart");
            }
        }

        [
        Editable(Help = "~OnUpdateHelp"),
        ]
        public Script OnUpdate
        {
            get { return MyOnUpdate; }
            set
            {
                MyOnUpdate = value;
                GlobalChange.ChangeValue(this, "OnUpdate");
            }
        }

        [
        Editable(Requires = new string[] { "!Loop" }, Help = "~OnEndHelp"),
        ]
        public Script OnEnd
        {
            get { return MyOnEnd; }
            set
            {
                MyOnEnd = value;
                GlobalChange.ChangeValue(this, "OnEnd");
            }
        }

        [
        Editable( Help = "~OnClickHelp"),
        ]
        public Script OnClick
        {
            get { return MyOnClick; }
            set
            {
                MyOnClick = value;
                GlobalChange.ChangeValue(this, "OnClick");
            }
        }

        [
        Editable(Help = "~OnMoveHelp"),
        ]
        public Script OnMove
        {
            get { return MyOnMove; }
            set
            {
                MyOnMove = value;
                GlobalChange.ChangeValue(this, "OnMove");
            }
        }

        [
        Editable(Help = "~MovieUseReleaseHelp"),
        ]
        public bool UseRelease
        {
            get { return MyUseRelease; }
            set
            {
                MyUseRelease = value;
                GlobalChange.ChangeValue(this, "UseRelease");
            }
        }

        [
        Editable(Requires = new string[] { "UseRelease" }, Help = "~OnReleaseHelp"),
        ]
        public Script OnRelease
        {
            get { return MyOnRelease; }
            set
            {
                MyOnRelease = value;
                GlobalChange.ChangeValue(this, "OnRelease");
            }
        }

        [
        Editable( Help = "~OnKeyPressHelp"),
        ]
        public Script OnKeyPress
        {
            get { return MyOnKeyPress; }
            set
            {
                MyOnKeyPress = value;
                GlobalChange.ChangeValue(this, "OnKeyPress");
            }
        }

        [
        Editable(Help = "~OnKeyReleaseHelp"),
        ]
        public Script OnKeyRelease
        {
            get { return MyOnKeyRelease; }
            set
            {
                MyOnKeyRelease = value;
                GlobalChange.ChangeValue(this, "OnKeyRelease");
            }
        }


        [
        Editable(Help = "~NoScriptHelp"),
        ]
        public HTMLSource NoScript
        {
            get { return MyNoScript; }
            set
            {
                MyNoScript = value;
                GlobalChange.ChangeValue(this, "NoScript");
            }
        }

        [
        Editable(Custom = true, Help = "~LoaderHelp", Icon = "Loader"),
        ]
        public Loader Loader
        {
            get { return MyLoader; }
            set
            {
                if (MyLoader != value)
                {
                    MyLoader = value;
                    GlobalChange.ChangeValue(this, "Loader");
                }
            }
        }

        [
        Editable(Version = 2, Help = "~TitleHelp"),
        ]
        public string Title
        {
            get { return MyTitle; }
            set
            {
                if (MyTitle != value)
                {
                    MyTitle = value;
                    GlobalChange.ChangeValue(this, "Title");
                }
            }
        }

        /// <summary>
        /// OutputFolder has no Editable attribute, but it is still saved and loaded as
        /// outputfolder.
        /// </summary>
        public string OutputFolder
        {
            get { return MyOutputFolder; }
            set
            {
                if (MyOutputFolder != value)
                {
                    MyOutputFolder = value;
                    GlobalChange.ChangeValue(this, "OutputFolder");
                }
            }
        }

        [
        Editable(Version = 3, Help = "~IconHelp", Choice = new string[] { "#LibraryImage" }),
        ]
        public string Icon
        {
            get { return MyIcon; }
            set
            {
                if (MyIcon != value)
                {
                    MyIcon = value;
                    GlobalChange.ChangeValue(this, "Icon");
                }
            }
        }

        //Mix colors, tints, and transforms with the graphics.
        [
        Editable(Help = "~AmbientColorHelp"),
        ]
        public System.Drawing.Color AmbientColor
        {
            get { return MyAmbientColor; }
            set
            {
                if (MyAmbientColor != value)
                {
                    MyAmbientColor = value;
                    GlobalChange.ChangeValue(this, "AmbientColor");
                }
            }
        }

        [
        Editable(Help = "~AuthorHelp"),
        ]
        public string Author
        {
            get { return MyAuthor; }
            set
            {
                if (MyAuthor != value)
                {
                    // Besides raising the change, the author is written to SoftwareSettings and
                    // saved at once. The constructor and Clear of later movies start with this
                    // name.
                    MyAuthor = value;
                    GlobalChange.ChangeValue(this, "Author");
                    SoftwareSettings.Author = value;
                    SoftwareSettings.Save();
                }
            }
        }

        [
        Editable(Help = "~DescriptionHelp"),
        ]
        public string Description
        {
            get { return MyDescription; }
            set
            {
                if (MyDescription != value)
                {
                    MyDescription = value;
                    GlobalChange.ChangeValue(this, "Description");
                }
            }
        }

        [
        Editable(Help = "~KeywordsHelp"),
        ]
        public string Keywords
        {
            get { return MyKeywords; }
            set
            {
                if (MyKeywords != value)
                {
                    MyKeywords = value;
                    GlobalChange.ChangeValue(this, "Keywords");
                }
            }
        }

        [
        Editable(Help = "~GoogleAnalyticsHelp"),
        ]
        public string GoogleAnalytics
        {
            get { return MyGoogleAnalytics; }
            set
            {
                if (MyGoogleAnalytics != value)
                {
                    MyGoogleAnalytics = value;
                    GlobalChange.ChangeValue(this, "GoogleAnalytics");
                }
            }
        }

        //Adds a scene
        public void AddScene(int Index, Scene NewScene)
        {
            // Inserts at Index, which must be within 0..SceneCount. MyCurrentScene and the Chosen
            // flags are left as they are.
            MyScenes.Insert(Index, NewScene);
            GlobalChange.ChangeValue(this, "AddItem");
        }

        //Removes a scene
        public void RemoveScene(Scene NewScene)
        {
            // Removing the current scene does not pick another one. MyCurrentScene keeps the
            // removed scene until MoveToScene, NextScene or the SceneList setter changes it.
            MyScenes.Remove(NewScene);
            GlobalChange.ChangeValue(this, "RemoveItem");
        }

        //List of the scenes
        public SceneList SceneList
        {
            // Each get builds a new SceneList over this movie.
            get { return new SceneList(this); }
            set
            {
                // Replaces all scenes with the given list, and the last scene with Chosen set
                // becomes current. If none is chosen, CheckSceneExists picks the first scene, or
                // creates one for an empty list. The change is reported as CurrentScene.
                MyScenes.Clear();
                MyCurrentScene = null;

                for (int i = 0; i < value.Count; i++)
                {
                    MyScenes.Add(value[i]);
                    if (value[i].Chosen) MyCurrentScene = value[i];
                }

                CheckSceneExists();
                GlobalChange.ChangeValue(this, "CurrentScene");
            }
        }

        //Gets the number of scenes in the movie
        public int SceneCount
        {
            get { return MyScenes.Count; }
        }

        //Gets the scene at the specified index
        public Scene this[int Index]
        {
            // Index must be within 0..SceneCount-1, otherwise List indexing throws.
            get { return MyScenes[Index]; }
        }

        //Renames a setting
        public void Rename(string OldName, string NewName)
        {
            // Only exact, case-sensitive matches are replaced; references to other names are left
            // alone.
            if (MyBackgroundImage == OldName) MyBackgroundImage = NewName;
            if (MyIcon == OldName) MyIcon = NewName;
            // The loader's image name is changed in place on the existing Loader object.
            if (MyLoader.LoaderImage == OldName) MyLoader.LoaderImage = NewName;
        }

        //Write the Movie node to XML and return it.
        public string ToXml()
        {
            // Writes the Movie element with version set to the running Tools.Version. Load and
            // LoadLibrary compare against this value when the file is opened later.
            StringBuilder MyStringBuilder = new StringBuilder();
            // Numbers, enum names and booleans are written unencoded. Booleans print as True or
            // False, which Convert.ToBoolean reads back, and enums print their names for
            // Enum.Parse. Colors go through Tools.FromColor, matching Tools.ToColor in Load.
            MyStringBuilder.Append("<Movie version=\"" + Tools.Version
                + "\" width=\"" + Width
                + "\" height=\"" + Height
                + "\" scale=\"" + Scale
                + "\" backgroundimagescale=\"" + BackgroundImageScale
                + "\" loop=\"" + Loop
                + "\" autoplay=\"" + AutoPlay
                + "\" clip=\"" + Clip
                + "\" backcolor=\"" + Tools.FromColor(BackColor)
                + "\" ambientcolor=\"" + Tools.FromColor(AmbientColor)
                + "\" showgrid=\"" + ShowGrid
                + "\" snaptogrid=\"" + SnapToGrid
                + "\" gridsize=\"" + GridSize
                + "\" gridcolor=\"" + Tools.FromColor(GridColor)
                + "\" showguide=\"" + ShowGuide
                + "\" snaptoguide=\"" + SnapToGuide
                + "\" lockguide=\"" + LockGuide
                + "\" guidecolor=\"" + Tools.FromColor(GuideColor)
                + "\" lockratio=\"" + LockRatio
                + "\"");

            // Optional attributes are written only when they differ from what Load assumes when
            // they are absent. That means allowgestures and trace only when false,
            // transparentbackground and userelease only when true, and text or scripts only when
            // not empty. Free text passes through Tools.AttEncode.
            if (BackgroundImage != null && BackgroundImage != "")
                MyStringBuilder.Append(" backgroundimage=\"" + Tools.AttEncode(BackgroundImage) + "\"");
            if (!AllowGestures) MyStringBuilder.Append(" allowgestures=\"" + AllowGestures + "\"");
            if (TransparentBackground) MyStringBuilder.Append(" transparentbackground=\"" + TransparentBackground + "\"");
            if (!string.IsNullOrEmpty((string)OnClick)) MyStringBuilder.Append(" onclick=\"" + Tools.AttEncode((string)OnClick) + "\"");
            if (!string.IsNullOrEmpty((string)OnMove)) MyStringBuilder.Append(" onmove=\"" + Tools.AttEncode((string)OnMove) + "\"");
            if (UseRelease) MyStringBuilder.Append(" userelease=\"" + MyUseRelease + "\"");
            if (!string.IsNullOrEmpty((string)OnRelease)) MyStringBuilder.Append(" onrelease=\"" + Tools.AttEncode((string)OnRelease) + "\"");
            if (!string.IsNullOrEmpty((string)General)) MyStringBuilder.Append(" general=\"" + Tools.AttEncode((string)General) + "\"");
            if (!string.IsNullOrEmpty((string)OnStart)) MyStringBuilder.Append(" onstart=\"" + Tools.AttEncode((string)OnStart) + "\"");
            if (!string.IsNullOrEmpty((string)OnUpdate)) MyStringBuilder.Append(" onupdate=\"" + Tools.AttEncode((string)OnUpdate) + "\"");
            if (!string.IsNullOrEmpty((string)OnEnd)) MyStringBuilder.Append(" onend=\"" + Tools.AttEncode((string)OnEnd) + "\"");
            if (!string.IsNullOrEmpty((string)OnKeyPress)) MyStringBuilder.Append(" onkeypress=\"" + Tools.AttEncode((string)OnKeyPress) + "\"");
            if (!string.IsNullOrEmpty((string)OnKeyRelease)) MyStringBuilder.Append(" onkeyrelease=\"" + Tools.AttEncode((string)OnKeyRelease) + "\"");
            if (!string.IsNullOrEmpty((string)NoScript)) MyStringBuilder.Append(" noscript=\"" + Tools.AttEncode((string)NoScript) + "\"");
            if (!Trace) MyStringBuilder.Append(" trace=\"" + Trace + "\"");
            // The loader's attributes are appended inside the Movie start tag, before it is
            // closed. That is where new Loader(MyNode) reads them during Load.
            MyStringBuilder.Append(MyLoader.ToXml());

            if (Title != null && Title != "")
                MyStringBuilder.Append(" title=\"" + Tools.AttEncode(Title) + "\"");
            if (OutputFolder != null && OutputFolder != "")
                MyStringBuilder.Append(" outputfolder=\"" + Tools.AttEncode(OutputFolder) + "\"");
            if (Icon != null && Icon != "")
                MyStringBuilder.Append(" icon=\"" + Tools.AttEncode(Icon) + "\"");
            if (Author != null && Author != "")
                MyStringBuilder.Append(" author=\"" + Tools.AttEncode(Author) + "\"");
            if (Description != null && Description != "")
                MyStringBuilder.Append(" description=\"" + Tools.AttEncode(Description) + "\"");
            if (Keywords != null && Keywords != "")
                MyStringBuilder.Append(" keywords=\"" + Tools.AttEncode(Keywords) + "\"");
            if (GoogleAnalytics != null && GoogleAnalytics != "")
                MyStringBuilder.Append(" googleanalytics=\"" + Tools.AttEncode(GoogleAnalytics) + "\"");

            // The start tag is closed only after every attribute has been written. The library
            // element then comes before the scene elements; Load matches these children by name.
            MyStringBuilder.Append(" >\r\n");

            MyStringBuilder.Append(MyLibrary.ToXml());

            for (int i = 0; i < MyScenes.Count; i++)
            {
                // Each scene writes its own element in list order, the order in which Load adds
                // them back.
                MyStringBuilder.Append(MyScenes[i].ToXml());
            }
            MyStringBuilder.Append("</Movie>\r\n");
            return MyStringBuilder.ToString();
        }

        //Finds the zoom and left/top position given a bounds and how it should stretch
        public void GetZoom(Rectangle Bounds, bool Edit, ref int BLeft, ref int BTop, ref double ZoomX, ref double ZoomY)
        {
            // Zoom starts at 1 and the origin at the top-left of Bounds. Each case below
            // overwrites only what it changes.
            ZoomX = 1;
            ZoomY = 1;
            BLeft = Bounds.Left;
            BTop = Bounds.Top;

            // The editor always fits the whole movie, centered, whatever Scale says. For a
            // 1200x600 Bounds and a 600x400 movie, ZoomX is 2 and ZoomY 1.5, and the smaller, 1.5,
            // is used. The movie then covers 900x600, with BLeft = Left + 150 and BTop = Top.
            if (Edit)
            {
                ZoomX = (double)Bounds.Width / Width;
                ZoomY = (double)Bounds.Height / Height;
                if (ZoomX < ZoomY) ZoomY = ZoomX;
                else ZoomX = ZoomY;
                BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
            }
            else
            {
                switch (MyScale)
                {
                    // Center and the other plain anchor cases keep zoom 1 and only place the
                    // movie. The integer division rounds toward zero, so the example gives an
                    // offset of (300, 100). A Bounds smaller than the movie gives negative
                    // offsets.
                    case MovieScale.Center:
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;
                    // Fill takes the larger zoom, so the movie covers all of Bounds and is cropped
                    // on one axis. With the example, zoom 2 gives 1200x800 and BTop = Top + (600 -
                    // 800) / 2 = Top - 100.
                    case MovieScale.Fill:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                    // Fit takes the smaller zoom, so the whole movie shows with empty bands on one
                    // axis. It is centered the same way as in the editor.
                    case MovieScale.Fit:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                    // These three modes scale each axis independently so the movie fills Bounds
                    // exactly, without keeping proportions. With the example that is ZoomX 2 and
                    // ZoomY 1.5, with the origin at the top-left of Bounds.
                    case MovieScale.Stretch:
                    case MovieScale.HorizontalDocument:
                    case MovieScale.VerticalDocument:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        break;
                    // The Fit variants share Fit's zoom and differ only in where the leftover band
                    // goes. Left or Top pins that side, and Right or Bottom adds the whole
                    // leftover width or height. An axis the name does not mention is centered.
                    case MovieScale.FitTopLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FitTop:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FitTopRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        // Right anchoring uses the full leftover width without halving, so with
                        // the example FitTopRight puts BLeft at Left + 1200 - 900 = Left + 300.
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FitRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                    case MovieScale.FitBottomRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FitBottom:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FitBottomLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FitLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX < ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                    // In the anchored cases without zoom, the leftover, Bounds size minus movie
                    // size, goes fully, halfway or not at all to each side. Top and Bottom center
                    // horizontally, and Left and Right center vertically.
                    case MovieScale.TopLeft:
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.Top:
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.TopRight:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.Right:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;
                    case MovieScale.BottomRight:
                        BLeft = Bounds.Left + (Bounds.Width - Width);
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;
                    case MovieScale.Bottom:
                        BLeft = Bounds.Left + (Bounds.Width - Width) / 2;
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;
                    case MovieScale.BottomLeft:
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (Bounds.Height - Height);
                        break;
                    case MovieScale.Left:
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (Bounds.Height - Height) / 2;
                        break;
                    // The Fill variants use Fill's larger zoom with the same anchoring rules as
                    // the Fit variants, so the overflow is cropped on the sides away from the
                    // anchor. With the example, FillBottomRight puts BTop at Top + 600 - 800 = Top
                    // - 200.
                    case MovieScale.FillTopLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FillTop:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FillTopRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top;
                        break;
                    case MovieScale.FillRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                    case MovieScale.FillBottomRight:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)(Bounds.Width - ZoomX * Width);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FillBottom:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left + (int)((Bounds.Width - ZoomX * Width) / 2);
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FillBottomLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)(Bounds.Height - ZoomY * Height);
                        break;
                    case MovieScale.FillLeft:
                        ZoomX = (double)Bounds.Width / Width;
                        ZoomY = (double)Bounds.Height / Height;
                        if (ZoomX > ZoomY) ZoomY = ZoomX;
                        else ZoomX = ZoomY;
                        BLeft = Bounds.Left;
                        BTop = Bounds.Top + (int)((Bounds.Height - ZoomY * Height) / 2);
                        break;
                }
            }
        }
 
        //Renders the layers of the Movie to a given canvas
        public void Render(RenderGraphics Canvas, Rectangle Bounds, double Time,
            Dictionary<Sprite, IControl> ControlItems, bool NewGrabbed, bool AllowTransparency, bool Edit, ParentPosition ParentPos)
        {
            //Nothing is rendered when the movie has no size.
            if (Width > 0 && Height > 0)
            {
                // RealBounds is the movie's on-screen rectangle after zoom. For the editor example
                // it is 900x600 at (Left + 150, Top).
                double ZoomX = 1, ZoomY = 1;
                int BLeft = Bounds.Left, BTop = Bounds.Top;
                GetZoom(Bounds, Edit, ref BLeft, ref BTop, ref ZoomX, ref ZoomY);
                Rectangle RealBounds = new Rectangle(BLeft, BTop, (int)(Width * ZoomX), (int)(Height * ZoomY));

                // With AllowTransparency the canvas is left as it is. Otherwise a transparent
                // movie gets a white and dark gray hatch, and any other movie gets its back color.
                // The editor fills only RealBounds, while playback fills the whole Bounds, so the
                // bands outside the movie take the back color too.
                if (!AllowTransparency)
                {
                    //Fills the area with the back color
                    RenderBrush MyBrush = null;
                    if (TransparentBackground)
                        MyBrush = new RenderBrush(HatchStyle.LightDownwardDiagonal, RenderColors.White, RenderColors.DarkGray);
                    else
                        MyBrush = new RenderBrush(BackColor);
                    if (Edit) Canvas.FillFlatRectangle(MyBrush, RealBounds);
                    else Canvas.FillFlatRectangle(MyBrush, Bounds);
                    MyBrush.Dispose();
                }

                //Render the background image
                if (BackgroundImage != null && BackgroundImage != "" && (MyLibrary[BackgroundImage] is BitmapItem))
                {
                    // The background image is drawn only when the named library item is a
                    // BitmapItem. Its Value is cast to RenderImage and placed by
                    // Art.DrawBackImageScale according to BackgroundImageScale.
                    RenderImage MyImage = (RenderImage)MyLibrary[BackgroundImage].Value;

                    Art.DrawBackImageScale(Canvas, MyImage, RealBounds, Width, Height, Bounds, BackgroundImageScale, Edit);
                }

                //Render the grid in the editor.
                if (Edit && ShowGrid)
                {
                    // Grid lines are at least 10 movie units apart even when GridSize is smaller.
                    // Every tenth line uses a second pen, built from GridColor through Art.Adjust
                    // with -80. With GridSize 20 on a 600-wide movie, vertical lines fall at 0,
                    // 20, ... 600, and those at 0, 200, 400 and 600 use the second pen.
                    int GridX = Math.Max(10, GridSize);
                    RenderPen ColorGrid = new RenderPen(GridColor);
                    RenderPen ColorGrid2 = new RenderPen(Art.Adjust(GridColor, -80));
                    for (int x = 0; x <= Width; x+=GridX)
                    {
                        if ((x / GridX) % 10 == 0)
                        {
                            Canvas.DrawLine(ColorGrid2, BLeft + (int)(x * ZoomX), BTop,
                                BLeft + (int)(x * ZoomX), BTop + (int)(Height * ZoomY));
                        }
                        else
                        {
                            Canvas.DrawLine(ColorGrid, BLeft + (int)(x * ZoomX), BTop,
                                BLeft + (int)(x * ZoomX), BTop + (int)(Height * ZoomY));
                        }
                    }
                    for (int y = 0; y <= Height; y+=GridX)
                    {
                        if ((y / GridX) % 10 == 0)
                        {
                            Canvas.DrawLine(ColorGrid2, BLeft, BTop + (int)(y * ZoomY),
                                BLeft + (int)(Width * ZoomX), BTop + (int)(y * ZoomY));
                        }
                        else
                        {
                            Canvas.DrawLine(ColorGrid, BLeft, BTop + (int)(y * ZoomY),
                                BLeft + (int)(Width * ZoomX), BTop + (int)(y * ZoomY));
                        }
                    }
                    ColorGrid.Dispose();
                    ColorGrid2.Dispose();
                }

                //Draw a shadow
                if (Edit)
                {
                    // A two-pixel shadow strip is filled along the bottom and right edges of the
                    // movie, offset 2 pixels from the top-left corner.
                    RenderPath NewPath = new RenderPath();
                    NewPath.AddRectangle(new Rectangle(RealBounds.Left + 2, RealBounds.Bottom, RealBounds.Width - 2, 2));
                    NewPath.AddRectangle(new Rectangle(RealBounds.Right, RealBounds.Top + 2, 2, RealBounds.Height));
                    Canvas.FillPath(ArtColors.ShadowBrush, NewPath);
                }

                //Clip the drawing
                Canvas.SaveState();
                // The state saved above is restored after the grabbers, so this clip covers
                // layers, controls and grabbers but not the guides. The editor never clips here.
                if (!Edit && Clip)
                {
                    Canvas.ClipRectangle(RealBounds, GraphicsClipTypes.Intersect);
                }

                //Render each layer
                bool ObjectFound = false;
                // Layers are drawn from the last index down to 0, so layer 0 is painted last and
                // appears on top. ObjectFound is passed by reference so any layer can set it. Only
                // then does the second pass run RenderObjects on every layer with the control map.
                for (int i = MyCurrentScene.LayerCount - 1; i >= 0; i--)
                {
                    MyCurrentScene[i].Render(Canvas, Bounds, Time, this.Library, BLeft, BTop, ZoomX, ZoomY, ref ObjectFound, Edit, null);
                }
                if (ObjectFound)
                {
                    for (int i = MyCurrentScene.LayerCount - 1; i >= 0; i--)
                    {
                        MyCurrentScene[i].RenderObjects(Canvas, Bounds, Time, this.Library, BLeft, BTop, ZoomX, ZoomY, ControlItems, Edit, ParentPos);
                    }
                }

                // When the scene has changed since OldScene was last recorded, controls whose
                // sprite's Parent.Parent is not the current scene are hidden. OldScene is updated
                // only on this path, so it is tracked only while ControlItems holds entries.
                if (ControlItems != null && ControlItems.Count > 0 && OldScene != MyCurrentScene)
                {
                    OldScene = MyCurrentScene;
                    Dictionary<Sprite, IControl>.Enumerator DictLoop = ControlItems.GetEnumerator();
                    while (DictLoop.MoveNext())
                    {
                        if (DictLoop.Current.Key.Parent.Parent != MyCurrentScene)
                        {
                            if (DictLoop.Current.Value.Visible)
                                DictLoop.Current.Value.Visible = false;
                        }
                    }
                }
                else if (!ObjectFound && ControlItems != null && ControlItems.Count > 0)
                {
                    // Otherwise, when no layer found an object this frame, the controls belonging
                    // to the current scene are hidden.
                    Dictionary<Sprite, IControl>.Enumerator DictLoop = ControlItems.GetEnumerator();
                    while (DictLoop.MoveNext())
                    {
                        if (DictLoop.Current.Key.Parent.Parent == MyCurrentScene)
                        {
                            if (DictLoop.Current.Value.Visible)
                                DictLoop.Current.Value.Visible = false;
                        }
                    }
                }

                //Clip the scene so that it doesn't draw over the edges.
                if (Clip)
                {
                    if (Edit)
                    {
                        // In the editor with Clip on, a path made of a square from -10000 to 10000
                        // on both axes plus Bounds is filled with the current GUI's adjust brush.
                        RenderPath Path1 = new RenderPath();
                        Path1.AddRectangle(new Rectangle(-10000, -10000, 20000, 20000));
                        Path1.AddRectangle(Bounds);
                        Canvas.FillPath(ArtColors.CurrentGUI.GetAdjustBrush(255), Path1);
                    }
                }

                // Grabbers are drawn only in the editor, and only for frames that are not scripts,
                // are visible at Time and are not hidden. The main selected frame is drawn through
                // RenderGrab, then each frame from GetSelectedFrames(false) through
                // RenderOtherGrab.
                if (Edit && LocalChange.Get(this).SelectedFrame != null)
                {
                    ITimelineFrame TFrame = LocalChange.Get(this).SelectedFrame;
                    if (!TFrame.IsScript && TFrame.IsVisibleAt(Time) && !TFrame.Hidden)
                        TFrame.Parent.RenderGrab(this, Canvas, NewGrabbed);

                    ITimelineFrame[] TFrames = LocalChange.Get(this).GetSelectedFrames(false);
                    for (int i = 0; i < TFrames.Length; i++)
                        if (!TFrames[i].IsScript && TFrames[i].IsVisibleAt(Time) && !TFrames[i].Hidden)
                            TFrames[i].Parent.RenderOtherGrab(Canvas, NewGrabbed);
                }
                
                Canvas.RestoreState();

                //Renders the guides in the editor.
                if (Edit && ShowGuide)
                {
                    // Guide lines run from canvas coordinate 0 to Right + Left of Bounds. With
                    // Left 10 and width 100 the extent is 110 + 10 = 120. They are drawn after
                    // RestoreState, so they are never clipped.
                    int ExtentWidth = Bounds.Right + Bounds.Left;
                    int ExtentHeight = Bounds.Bottom + Bounds.Top;
                    RenderPen ColorPen = new RenderPen(GuideColor);
                    for (int i = 0; i < MyCurrentScene.GuideCount; i++)
                    {
                        Guide MyGuide = MyCurrentScene.GetGuide(i);
                        if (MyGuide.Vertical)
                        {
                            // A vertical guide's Value is an x position in movie units, scaled by
                            // ZoomX, rounded and offset by BLeft. Horizontal guides use ZoomY and
                            // BTop the same way.
                            Canvas.DrawLine(ColorPen, BLeft + Tools.RoundDouble(ZoomX * MyGuide.Value), 0,
                            BLeft + Tools.RoundDouble(ZoomX * MyGuide.Value), ExtentHeight);
                        }
                        else
                        {
                            Canvas.DrawLine(ColorPen, 0, BTop + Tools.RoundDouble(ZoomY * MyGuide.Value),
                                ExtentWidth, BTop + Tools.RoundDouble(ZoomY * MyGuide.Value));
                        }
                    }
                    ColorPen.Dispose();
                }
            }
        }

        //Adds the specified item to the object at the specified index.
        public void AddItem(int Index, object NewItem)
        {
            // Only Scene objects are inserted, with the same effect as AddScene. Any other object
            // is ignored without raising a change.
            if (NewItem is Scene)
            {
                MyScenes.Insert(Index, (Scene)NewItem);
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }

        //Removes the specified item from the object.
        public void RemoveItem(object NewItem)
        {
            // Acts like RemoveScene for Scene objects; other types are ignored without raising a
            // change.
            if (NewItem is Scene)
            {
                MyScenes.Remove((Scene)NewItem);
                GlobalChange.ChangeValue(this, "RemoveItem");
            }
        }

        //Checks if the item is in use by the Movie either directly or indirectly.
        public bool InUse(ILibraryItem I, bool HasFrames)
        {
            // Walks each sprite of each layer of each scene. A sprite naming the item directly
            // counts as a use, and with HasFrames set it must also have a Count above 0. A sprite
            // naming another library item is searched inside: a Timeline recurses through its
            // TimelineData, and other types count when they report containing this image name. If
            // nothing matches, the library's own ImageInUse check decides.
            string Name = Library.GetName(I);
            string Name2 = null;
            for (int Scene = 0; Scene < SceneCount; Scene++)
            {
                for (int L = 0; L < MyScenes[Scene].LayerCount; L++)
                {
                    for (int F = 0; F < MyScenes[Scene][L].Count; F++)
                    {
                        Name2 = MyScenes[Scene][L][F].ItemName;
                        if (Name2 == Name)
                        {
                            if (!HasFrames || MyScenes[Scene][L][F].Count > 0) return true;
                        }
                        else if (MyLibrary.Contains(Name2))
                        {
                            if (!HasFrames || MyScenes[Scene][L][F].Count > 0)
                            {
                                //Look through the children.
                                ILibraryItem Item = MyLibrary[Name2];
                                switch (Item.Type)
                                {
                                    case LibraryItemTypes.Timeline:
                                        if (((Timeline)Item).TimelineData.InUse(I, HasFrames)) return true;
                                        break;
                                    default:
                                        if (Item.ContainsImages && Item.ContainsImage(Name)) return true;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return Library.ImageInUse(Name);
        }

        //Checks if the Name is in use by the Movie either directly or indirectly.
        public bool InUse(string Name, bool HasFrames)
        {
            // Same walk as the item overload, but by name. Non-timeline library items are not
            // searched for images, and when nothing matches the result is false without asking the
            // library.
            for (int Scene = 0; Scene < SceneCount; Scene++)
            {
                for (int L = 0; L < MyScenes[Scene].LayerCount; L++)
                {
                    for (int F = 0; F < MyScenes[Scene][L].Count; F++)
                    {
                        if (MyScenes[Scene][L][F].ItemName == Name)
                        {
                            if (!HasFrames || MyScenes[Scene][L][F].Count > 0) return true;
                        }
                        else if (MyLibrary.Contains(MyScenes[Scene][L][F].ItemName))
                        {
                            if (!HasFrames || MyScenes[Scene][L][F].Count > 0)
                            {
                                //Look through the children.
                                ILibraryItem Item = MyLibrary[MyScenes[Scene][L][F].ItemName];
                                switch (Item.Type)
                                {
                                    case LibraryItemTypes.Timeline:
                                        if (((Timeline)Item).TimelineData.InUse(Name, HasFrames)) return true;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        //Returns the image that represents the data in the editor.
        public RenderImage GetEditorImage()
        {
            // Uses the shared "Movie" image from ImageManager.
            return ImageManager.Get("Movie");
        }

        //Gets the name of the setting.
        public LangText GetEditorName()
        {
            // Builds the language key from the runtime type name with a ~ prefix, for example
            // ~Movie, the same prefix the Help keys use.
            return new LangText("~" + GetType().Name);
        }

        //Do not use this
        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
        }
    }
}
