/*
 * Holds a movie's named library items and folders, keeping a name-keyed dictionary and a separate
 * ordered name list in step, so lookups go by name while display order and XML output follow the
 * list. Items arrive in two ways. Load reads each child element of a saved Library element, plus
 * any companion media file beside it. The Add methods either replace a same-named item or pick the
 * first free numbered name, insert at the front and re-sort. Sort reorders names and folders
 * according to a software setting, and ToXml and SaveMedia write the library back out as XML plus
 * separate media files. Renames are pushed into buttons and timelines and announced through
 * OnRename, and the undo interface methods add and remove named entries directly.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ZalneMex.Render;
using System.Xml;
using System.IO;
using DalraNia.VectorDrawing;
using ZalneMex;
using ZalneMex.Forms;
using ZalneMex.Languages;
using CustomValues = ZalneMex.CustomValues;

namespace DalraNia.Animation
{
    /// <summary>
    /// Every change to the item set must touch MyItems and MyItemNames together. The dictionary
    /// answers lookups and Count, while the list fixes the order used by the integer indexer, ToXml
    /// and Sort. Items are tied to a folder only by the string in their Folder property, which
    /// RemoveFolder and RenameFolder match against folder names.
    /// </summary>
    class Library : IUndoItemList, IUndoNamedItem, IUndoNamedFolder
    {

        /// <summary>
        /// Raised by RenameItem with the old and then the new name, after the item has been
        /// re-keyed and buttons and timelines have been updated.
        /// </summary>
        public event ZalneMex.VStringString OnRename;

        /// <summary>
        /// Item names in display and save order. New items are inserted at index 0 before Sort
        /// runs, so with sorting set to SortNone the newest item stays first.
        /// </summary>
        List<string> MyItemNames = new List<string>();
        /// <summary>
        /// Holds the same keys as MyItemNames and uses the default case-sensitive string comparer,
        /// while Sort compares names ignoring case.
        /// </summary>
        Dictionary<string, ILibraryItem> MyItems = new Dictionary<string, ILibraryItem>();
        /// <summary>
        /// Folders in their own order; ContainsFolder is used to keep names unique when loading,
        /// adding or renaming.
        /// </summary>
        List<LibraryFolder> MyFolders = new List<LibraryFolder>();

        /// <summary>
        /// Typed as ISceneHolder, but both constructors store a Movie, which Import relies on when
        /// it casts the field back.
        /// </summary>
        ISceneHolder MyMovie;

        /// <summary>
        /// Creates an empty library for the given movie; items are added later through the Add
        /// methods, Import or the undo methods.
        /// </summary>
        public Library(Movie NewParent)
        {
            MyMovie = NewParent;
        }

        /// <summary>
        /// Builds the library from a saved Library element. The collections start empty, so a name
        /// clash during this load can only come from a name repeated within the XML itself, and it
        /// still goes through AddItem's replace prompt with a null owner.
        /// </summary>
        public Library(Movie NewParent, XmlNode N, string NewFolder)
        {
            MyMovie = NewParent;
            Load(null, NewParent, N, NewFolder);
        }

        /// <summary>
        /// Merges another library's XML into this one. NewOwner parents the replace prompt, and
        /// NewFolder is the directory holding the media files. Because NewFolder is prefixed
        /// directly to each file name, it needs to end with a directory separator.
        /// </summary>
        public void Import(RenderControl NewOwner, XmlNode N, string NewFolder)
        {
            Load(NewOwner, (Movie)MyMovie, N, NewFolder);
        }

        /// <summary>
        /// Adds the Item, check's for overwrite.
        /// </summary>
        /// <param name="NewOwner"></param>
        /// <param name="Name"></param>
        /// <param name="BI"></param>
        /// <param name="Overwrite"></param>
        void AddItem(RenderControl NewOwner, string Name, ILibraryItem BI, ref int Overwrite)
        {
            // Overwrite carries one answer across a whole Load: 0 means not asked yet, 1 means
            // replace every clashing item, and -1 means keep both by renaming the incoming one.
            // The user is therefore asked at most once per load, on the first clash.
            if (MyItems.ContainsKey(Name))
            {
                //item overwrite(replace)
                if (Overwrite == 0)
                {
                    // Only Yes selects replacement; any other result chooses renaming for this
                    // clash and every later one.
                    DialogResult DR = ZalneMex.Forms.MessageForm.Show(NewOwner, Lang.Get("LibraryImportReplace"),
                        Lang.Get("ImportLibrary"), "ImportLibrary", MessageBoxButtons.YesNo);
                    if (DR == DialogResult.Yes)
                        Overwrite = 1;
                    else
                        Overwrite = -1;
                }
                if (Overwrite == 1)
                {

                    // The old entry is dropped from both collections so the Add below cannot throw
                    // on a duplicate key; the replaced item is not disposed here.
                    MyItems.Remove(Name);
                    MyItemNames.Remove(Name);
                }
                else
                {
                    // Finds the first free suffixed name. With Logo and Logo (1) already present,
                    // I=1 is taken and I=2 gives Logo (2). Only the incoming item is renamed;
                    // existing items keep their names.
                    int I = 0;
                    while (true)
                    {
                        I++;
                        if (!MyItems.ContainsKey(Name + " (" + I + ")"))
                        {
                            Name = Name + " (" + I + ")";
                            break;
                        }
                    }
                }
            }

            // Appends at the end of the order list; Load sorts once, after all children have been
            // read.
            MyItems.Add(Name, BI);
            MyItemNames.Add(Name);
        }

        /// <summary>
        /// Walks the direct children of N in document order and turns each recognised element into
        /// a library item or folder, comparing the element name after Tools.StringToLower. Elements
        /// with an unknown name or no name attribute are skipped. Media types read their content
        /// from NewFolder plus the item name plus a fixed extension. A missing image file means no
        /// item at all, while sound, CSS, XML and script elements still produce an item with null
        /// content.
        /// </summary>
        void Load(RenderControl NewOwner, Movie NewParent, XmlNode N, string NewFolder)
        {

            // When N has no children the loop does nothing and only the final Sort runs.
            XmlNode Node = N.FirstChild;

            string Name = null;

            RenderImage BM = null;
            RenderImage BM2 = null;
            RenderGraphics G = null;

            // Shared by every AddItem call below, so one answer to the replace prompt covers the
            // whole load.
            int Overwrite = 0;

            // Each element is handled independently. A skipped or failed element doesn't stop the
            // walk.
            while (Node != null)
            {
                switch (Tools.StringToLower(Node.Name))
                {

                    case "folder":
                        // A folder element without a name attribute, or with a name already
                        // present, is ignored.
                        if (Node.Attributes["name"] != null && !ContainsFolder(Node.Attributes["name"].Value))
                        {
                            MyFolders.Add(new LibraryFolder(Node));
                        }
                        break;

                    case "image":
                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            // Both checks must pass before the file is read. StaysInFolder rejects
                            // a name that would resolve into any directory other than NewFolder,
                            // and a missing file leaves the image out entirely.
                            if (StaysInFolder(NewFolder, NewFolder + Name + ".png") && File.Exists(NewFolder + Name + ".png"))
                            {

                                // Reset for each image, so the catch block below only disposes
                                // objects created for this element and never a bitmap already
                                // handed to an earlier BitmapItem.
                                BM = null;
                                BM2 = null;
                                G = null;

                                try
                                {

                                    // The file image is redrawn into a fresh image of the same
                                    // size and only that copy is kept. The loaded image is
                                    // disposed right after, so the item never holds it.
                                    BM = new RenderImage(NewFolder + Name + ".png");

                                    BM2 = new RenderImage(BM.Width, BM.Height);

                                    G = RenderGraphics.FromImage(BM2);
                                    G.Rough();
                                    G.DrawImage(BM, 0, 0, BM.Width, BM.Height);
                                    G.Dispose();

                                    BM.Dispose();

                                    BitmapItem II = new BitmapItem(BM2, Node);

                                    AddItem(NewOwner, Name, II, ref Overwrite);

                                }
                                catch
                                {
                                    // Any failure while reading or copying drops this image
                                    // without notice; whatever was created is disposed and the
                                    // walk continues with the next element.
                                    if (BM != null)
                                        BM.Dispose();
                                    if (BM2 != null)
                                        BM2.Dispose();
                                    if (G != null)
                                        G.Dispose();
                                }
                            }
                        }

                        break;

                    case "sound":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            byte[] Source = null;

                            // Unlike images, a sound whose file is missing or outside NewFolder is
                            // still added, with null byte content.
                            if (StaysInFolder(NewFolder, NewFolder + Name + ".mp3") && File.Exists(NewFolder + Name + ".mp3"))
                            {
                                Source = Tools.LoadBytes(NewFolder + Name + ".mp3");
                            }

                            SoundItem BII = new SoundItem(Source);

                            // The byte constructor doesn't receive the element, so the folder and
                            // source attributes are copied onto the item afterwards.
                            if (Node.Attributes["folder"] != null)
                                BII.Folder = Node.Attributes["folder"].Value;

                            if (Node.Attributes["source"] != null)
                                BII.Source = Node.Attributes["source"].Value;

                            AddItem(NewOwner, Name, BII, ref Overwrite);
                        }

                        break;

                    case "cssfile":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            string Val = null;

                            // Style sheet text is loaded only when the file sits directly in
                            // NewFolder; otherwise CSSFile gets the element with null text.
                            if (StaysInFolder(NewFolder, NewFolder + Name + ".css") && File.Exists(NewFolder + Name + ".css"))
                            {
                                Val = Tools.Load(NewFolder + Name + ".css");
                            }

                            CSSFile II = new CSSFile(Node, Val);

                            AddItem(NewOwner, Name, II, ref Overwrite);
                        }

                        break;

                    case "xmlfile":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            string Val = null;

                            // Same rule as for style sheets: without a readable .xml file beside
                            // the library, the item is built with null text.
                            if (StaysInFolder(NewFolder, NewFolder + Name + ".xml") && File.Exists(NewFolder + Name + ".xml"))
                            {
                                Val = Tools.Load(NewFolder + Name + ".xml");
                            }

                            XMLFile II = new XMLFile(Node, Val);

                            AddItem(NewOwner, Name, II, ref Overwrite);
                        }

                        break;

                    case "scriptfile":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            string Val = null;

                            // Same rule again for .js files: the script item is created even when
                            // its text could not be loaded.
                            if (StaysInFolder(NewFolder, NewFolder + Name + ".js") && File.Exists(NewFolder + Name + ".js"))
                            {
                                Val = Tools.Load(NewFolder + Name + ".js");
                            }

                            ScriptFile II = new ScriptFile(Node, Val);

                            AddItem(NewOwner, Name, II, ref Overwrite);
                        }

                        break;


                    case "drawing":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Drawing BI = new Drawing(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);

                        }

                        break;

                    case "timeline":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            // Timelines are the only element type here built with the parent
                            // movie; during Import that is this library's own movie.
                            Timeline Tim = new Timeline(NewParent, Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;

                    case "soundlink":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            // A soundlink element uses SoundItem's element constructor, so no .mp3
                            // file is read for it.
                            SoundItem Tim = new SoundItem(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                        
                     case "text":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            Text Tim = new Text(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;

                    case "textbox":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            TextBox Tim = new TextBox(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;

                    case "inputcheckbox":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            // inputcheckbox and inputoption both build an InputCheckbox and differ
                            // only in the second argument, false here and true for options.
                            InputCheckbox Tim = new InputCheckbox(Node, false);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "inputoption":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            InputCheckbox Tim = new InputCheckbox(Node, true);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;

                    case "inputtext":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            // inputtext, inputmultilinetext and inputpassword elements all go
                            // through the same InputText element constructor, whereas the matching
                            // Add methods pass explicit flags.
                            InputText Tim = new InputText(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "inputselect":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            InputSelect Tim = new InputSelect(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "inputmultilinetext":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            InputText Tim = new InputText(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "inputpassword":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            InputText Tim = new InputText(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "inputhidden":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            InputHidden Tim = new InputHidden(Node);

                            AddItem(NewOwner, Name, Tim, ref Overwrite);
                        }

                        break;
                    case "box":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Box BI = new Box(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "roundbox":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            RoundBox BI = new RoundBox(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }
                        break;

                    case "line":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Line BI = new Line(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }
                        break;

                    case "circle":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Circle BI = new Circle(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;
                    case "button":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            // button and togglebutton both build a Button, distinguished only by
                            // the second argument.
                            Button BI = new Button(Node, false);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;
                    case "togglebutton":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Button BI = new Button(Node, true);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "triangle":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Triangle BI = new Triangle(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "righttriangle":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            RightTriangle BI = new RightTriangle(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "star":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Star BI = new Star(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "segment":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Segment BI = new Segment(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "donut":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Donut BI = new Donut(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "donutsegment":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            DonutSegment BI = new DonutSegment(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "arrow":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Arrow BI = new Arrow(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "plus":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Plus BI = new Plus(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "diamond":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Diamond BI = new Diamond(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "regularshape":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            RegularShape BI = new RegularShape(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "tear":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Tear BI = new Tear(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "regularborder":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            RegularBorder BI = new RegularBorder(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "stamp":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Stamp BI = new Stamp(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "youtube":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            YouTube BI = new YouTube(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "vimeo":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Vimeo BI = new Vimeo(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "imageviewer":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            ImageViewer BI = new ImageViewer(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "imagesequence":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            ImageSequence BI = new ImageSequence(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                    case "imagegrid":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            ImageGrid BI = new ImageGrid(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;
                    case "page":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Page BI = new Page(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;
                    case "html":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            HTMLItem BI = new HTMLItem(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;
                        
                    case "video":

                        if (Node.Attributes["name"] != null)
                        {

                            Name = Node.Attributes["name"].Value;

                            Video Vid = new Video(Node);

                            AddItem(NewOwner, Name, Vid, ref Overwrite);
                        }

                        break;

                    case "link":

                        if (Node.Attributes["name"] != null)
                        {
                            Name = Node.Attributes["name"].Value;

                            Link BI = new Link(Node);

                            AddItem(NewOwner, Name, BI, ref Overwrite);
                        }

                        break;

                }

                // Advancing by sibling keeps the walk to the direct children of N.
                Node = Node.NextSibling;
            }

            //now sort
            Sort();
        }

        /// <summary>
        /// The scene holder passed to the constructor.
        /// </summary>
        public ISceneHolder Movie
        {
            get
            {
                return MyMovie;
            }
        }

        #region IUndoNamedFolder Members

        /// <summary>
        /// The library has no parent item: the getter always returns null and the setter discards
        /// its value.
        /// </summary>
        public object ParentItem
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

        /// <summary>
        /// Exposes the live dictionary. Adding or removing through it leaves MyItemNames out of
        /// step, and ToXml, Sort and the integer indexer all read that list.
        /// </summary>
        public Dictionary<string, ILibraryItem> Items
        {
            get
            {
                return MyItems;
            }
        }

        /// <summary>
        /// Name at a position in display order; an index outside 0 to Count-1 throws from the list.
        /// </summary>
        public string this[int Index]
        {
            get
            {
                return MyItemNames[Index];
            }
        }

        /// <summary>
        /// Counts dictionary entries, which equals the length of the name list while both are kept
        /// in step.
        /// </summary>
        public int Count
        {
            get
            {
                return MyItems.Count;
            }
        }
        
        public int FolderCount
        {
            get
            {
                return MyFolders.Count;
            }
        }

        /// <summary>
        /// Removes every folder with this name, not just the first. It then deletes, rather than
        /// moves, every item whose Folder equals the name. Both loops run backwards so RemoveAt
        /// does not shift entries that are still to be checked.
        /// </summary>
        public void RemoveFolder(string Name)
        {
            for (int I = MyFolders.Count - 1; I >= 0; I--)
            {
                if (MyFolders[I].Name == Name)
                    MyFolders.RemoveAt(I);
            }

            for (int I = MyItemNames.Count - 1; I >= 0; I--)
            {
                ILibraryItem BI = MyItems[MyItemNames[I]];
                if (BI.Folder == Name)
                {
                    MyItems.Remove(MyItemNames[I]);
                    MyItemNames.RemoveAt(I);

                }
            }
        }

        /// <summary>
        /// Returns true at the first item that reports ContainsImages and then ContainsImage for
        /// this name; false if none does, including on an empty library.
        /// </summary>
        public bool ImageInUse(string Image)
        {
            for (int I = MyItemNames.Count - 1; I >= 0; I--)
            {
                ILibraryItem BI = MyItems[MyItemNames[I]];
                if (BI.ContainsImages)
                {
                    if (BI.ContainsImage(Image))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one item is an embedded sound or a sound link.
        /// </summary>
        public bool HasAudio
        {
            get
            {
                for (int I = MyItemNames.Count - 1; I >= 0; I--)
                {
                    ILibraryItem BI = MyItems[MyItemNames[I]];
                    if (BI.Type == LibraryItemTypes.Sound || BI.Type == LibraryItemTypes.SoundLink)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Collects script items whose LinkFile is not None into a new dictionary keyed by library
        /// name. The result is separate from the library, so changing it does not change MyItems.
        /// </summary>
        public Dictionary<string, ScriptFile> GetScriptFiles()
        {
            Dictionary<string, ScriptFile> Items = new Dictionary<string, ScriptFile>();
            foreach (KeyValuePair<string, ILibraryItem> KVP in this.Items)
            {
                if (KVP.Value.Type == LibraryItemTypes.ScriptFile)
                {
                    if (((ScriptFile)KVP.Value).LinkFile != LinkFileTypes.None)
                    {
                        Items.Add(KVP.Key, (ScriptFile)KVP.Value);
                    }
                }
            }
            return Items;

        }

        /// <summary>
        /// Same filter for style sheets: only CSS items with a LinkFile other than None are
        /// returned.
        /// </summary>
        public Dictionary<string, CSSFile> GetCSSFiles()
        {
            Dictionary<string, CSSFile> Items = new Dictionary<string, CSSFile>();
            foreach (KeyValuePair<string, ILibraryItem> KVP in this.Items)
            {
                if (KVP.Value.Type == LibraryItemTypes.CSSFile)
                {
                    if (((CSSFile)KVP.Value).LinkFile != LinkFileTypes.None)
                    {
                        Items.Add(KVP.Key, (CSSFile)KVP.Value);
                    }
                }
            }
            return Items;
        }

        /// <summary>
        /// XML items use LinkOnlyFileTypes rather than LinkFileTypes but are filtered the same way.
        /// </summary>
        public Dictionary<string, XMLFile> GetXMLFiles()
        {
            Dictionary<string, XMLFile> Items = new Dictionary<string, XMLFile>();
            foreach (KeyValuePair<string, ILibraryItem> KVP in this.Items)
            {
                if (KVP.Value.Type == LibraryItemTypes.XMLFile)
                {
                    if (((XMLFile)KVP.Value).LinkFile != LinkOnlyFileTypes.None)
                    {
                        Items.Add(KVP.Key, (XMLFile)KVP.Value);
                    }
                }
            }
            return Items;
        }

        /// <summary>
        /// Folder by position in MyFolders, whose order Sort keeps alphabetical when name sorting
        /// is on.
        /// </summary>
        public LibraryFolder GetFolder(int Index)
        {
            return MyFolders[Index];
        }

        /// <summary>
        /// Returns false when OldName is missing or NewName is taken; renaming to the same name
        /// counts as taken. On success the item keeps its list position and no Sort runs. Every
        /// Button and Timeline is told to replace references to OldName, and OnRename is raised
        /// last.
        /// </summary>
        public bool RenameItem(string OldName, string NewName)
        {
            if (!MyItems.ContainsKey(NewName) && MyItems.ContainsKey(OldName))
            {
                ILibraryItem Temp = MyItems[OldName];
                MyItems.Remove(OldName);
                MyItems.Add(NewName, Temp);

                // Replaces the name in place so the item keeps its position in display order.
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == OldName)
                    {
                        MyItemNames[I] = NewName;
                        break;
                    }
                }

                // Only buttons and timelines are asked to update references; other item types are
                // left as they are.
                foreach (KeyValuePair<string, ILibraryItem> KVP in MyItems)
                {
                    if (KVP.Value is Button)
                    {
                        //update any names in the buttons
                        ((Button)KVP.Value).Rename(OldName, NewName);
                    }
                    else if (KVP.Value is Timeline)
                    {
                        //update any names in the timelines
                        ((Timeline)KVP.Value).Rename(OldName, NewName);
                    }
                }

                if (OnRename != null)
                {
                    OnRename(OldName, NewName);
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Succeeds whenever NewName is not already a folder name, even if no folder called OldName
        /// exists; in that case only the items whose Folder equals OldName are moved. Folders are
        /// not re-sorted here.
        /// </summary>
        public bool RenameFolder(string OldName, string NewName)
        {
            if (!ContainsFolder(NewName))
            {
                for (int I = 0; I < MyFolders.Count; I++)
                {
                    if (MyFolders[I].Name == OldName)
                    {
                        // Only the first matching folder is renamed; the ContainsFolder checks
                        // elsewhere keep folder names unique.
                        MyFolders[I].Name = NewName;
                        break;
                    }
                }

                // Items are matched to the folder by their Folder string, so each item carrying
                // the old name follows it to the new one.
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    ILibraryItem BI = MyItems[MyItemNames[I]];
                    if (BI.Folder == OldName)
                    {
                        BI.Folder = NewName;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces any item of the same name. The old one is removed by index, a SoundItem built
        /// from the bytes is inserted at the front with its source set, and Sort places it. The
        /// replaced item is not disposed here.
        /// </summary>
        public SoundItem AddSound(string NewName, byte[] NewImage, string NewSource)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                // The dictionary check guards a linear search of the name list, because Remove
                // needs the list index rather than the name.
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            SoundItem Item = new SoundItem(NewImage);
            Item.Source = NewSource;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0, NewName);
            Sort();
            return Item;
        }

        /// <summary>
        /// Same replace-then-insert pattern as AddSound. The script is created without an element
        /// and then given its source and link type.
        /// </summary>
        public ScriptFile AddScriptFile(string NewName, string Value, LinkFileTypes NewLinkFile, string NewSource)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            ScriptFile Item = new ScriptFile(null, Value);
            Item.Source = NewSource;
            Item.LinkFile = NewLinkFile;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0, NewName);
            Sort();
            return Item;
        }

        /// <summary>
        /// Same replace-then-insert pattern for style sheets, with a LinkFileTypes link type.
        /// </summary>
        public CSSFile AddCSSFile(string NewName, string Value, LinkFileTypes NewLinkFile, string NewSource)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            CSSFile Item = new CSSFile(null, Value);
            Item.Source = NewSource;
            Item.LinkFile = NewLinkFile;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0, NewName);
            Sort();
            return Item;
        }
        /// <summary>
        /// Same pattern for XML files, whose link type comes from LinkOnlyFileTypes.
        /// </summary>
        public XMLFile AddXMLFile(string NewName, string Value, LinkOnlyFileTypes NewLinkFile, string NewSource)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            XMLFile Item = new XMLFile(null, Value);
            Item.Source = NewSource;
            Item.LinkFile = NewLinkFile;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0, NewName);
            Sort();
            return Item;
        }

        /// <summary>
        /// Replaces a same-named item with a BitmapItem that wraps the given image directly. Unlike
        /// the nameless overload it does not make a copy, and afterwards it signals a global
        /// change.
        /// </summary>
        public BitmapItem Add(string NewName, RenderImage NewImage, string NewSource)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            BitmapItem Item = new BitmapItem(NewImage);
            Item.Source = NewSource;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0, NewName);
            Sort();

            // Notifies through GlobalChange that a library image changed; no other Add method in
            // this class does so.
            GlobalChange.ChangeValue("GlobalChoice", "#LibraryImage");

            return Item;
        }
        /// <summary>
        /// Names the image with the first free ImageN and stores a redrawn copy, leaving NewImage
        /// with the caller. Unlike the named overload it never replaces an existing item.
        /// </summary>
        public BitmapItem Add(RenderImage NewImage, string NewSource)
        {
            // Numbering starts at 1 and fills gaps: with Image1 and Image3 present, Image2 is
            // chosen. The check reads the name list, which mirrors the dictionary keys, so the
            // later Add cannot clash.
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Image" + I));

            // The copy has the source's dimensions and is drawn at 0,0 over its full size.
            RenderImage BM2 = new RenderImage(NewImage.Width, NewImage.Height);

            RenderGraphics G = RenderGraphics.FromImage(BM2);
            G.Rough();
            G.DrawImage(NewImage, 0, 0, BM2.Width, BM2.Height);
            G.Dispose();

            BitmapItem Item = new BitmapItem(BM2);
            Item.Source = NewSource;
            // The copy is added under the generated name, at the front of the order list, before
            // Sort places it.
            MyItems.Add("Image" + I, Item);
            MyItemNames.Insert(0, "Image" + I);
            Sort();

            return Item;
        }

        /// <summary>
        /// Creates a Text item under the first free TextN name, reports that name through NewName,
        /// puts it at the front and sorts. The parameterless Add methods that follow use the same
        /// pattern with their own prefix and constructor.
        /// </summary>
        public Text AddText(string NewText, out string NewName)
        {
            Text Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Text" + I));

            Item = new Text(NewText);

            MyItems.Add("Text" + I, Item);
            MyItemNames.Insert(0, "Text" + I);
            NewName = "Text" + I;
            Sort();

            return Item;
        }

        /// <summary>
        /// Creates an empty SoundItem, as opposed to AddSound's byte-backed one, under a SoundLinkN
        /// name.
        /// </summary>
        public SoundItem AddSoundLink(out string NewName)
        {
            SoundItem Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("SoundLink" + I));

            Item = new SoundItem();

            MyItems.Add("SoundLink" + I, Item);
            MyItemNames.Insert(0, "SoundLink" + I);
            NewName = "SoundLink" + I;
            Sort();

            return Item;
        }

        /// <summary>
        /// A new style sheet starts with empty text and no element.
        /// </summary>
        public CSSFile AddCSSFile(out string NewName)
        {
            CSSFile Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("CSSFile" + I));

            Item = new CSSFile(null, "");

            MyItems.Add("CSSFile" + I, Item);
            MyItemNames.Insert(0, "CSSFile" + I);
            NewName = "CSSFile" + I;
            Sort();

            return Item;
        }
        public XMLFile AddXMLFile(out string NewName)
        {
            XMLFile Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("XMLFile" + I));

            // New XML files start with only an XML declaration instead of the empty text given to
            // new CSS and script files.
            Item = new XMLFile(null, "<?xml version=\"1.0\" encoding=\"utf-8\" ?>");

            MyItems.Add("XMLFile" + I, Item);
            MyItemNames.Insert(0, "XMLFile" + I);
            NewName = "XMLFile" + I;
            Sort();

            return Item;
        }
        
        public ScriptFile AddScriptFile(out string NewName)
        {
            ScriptFile Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("ScriptFile" + I));

            // A new script starts with empty text and no element.
            Item = new ScriptFile(null, "");

            MyItems.Add("ScriptFile" + I, Item);
            MyItemNames.Insert(0, "ScriptFile" + I);
            NewName = "ScriptFile" + I;
            Sort();

            return Item;
        }

        public TextBox AddTextBox(string NewText, out string NewName)
        {
            TextBox Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("TextBox" + I));

            Item = new TextBox(NewText);

            MyItems.Add("TextBox" + I, Item);
            MyItemNames.Insert(0, "TextBox" + I);
            NewName = "TextBox" + I;
            Sort();

            return Item;
        }

        public InputCheckbox AddInputCheckbox(bool NewValue, out string NewName)
        {
            InputCheckbox Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputCheckbox" + I));

            // InputCheckbox gets false as its second argument here and true in AddInputOption,
            // matching the inputcheckbox and inputoption cases in Load.
            Item = new InputCheckbox(NewValue, false);

            MyItems.Add("InputCheckbox" + I, Item);
            MyItemNames.Insert(0, "InputCheckbox" + I);
            NewName = "InputCheckbox" + I;
            Sort();

            return Item;
        }

        public InputCheckbox AddInputOption(bool NewValue, out string NewName)
        {
            InputCheckbox Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputOption" + I));

            Item = new InputCheckbox(NewValue, true);

            MyItems.Add("InputOption" + I, Item);
            MyItemNames.Insert(0, "InputOption" + I);
            NewName = "InputOption" + I;
            Sort();

            return Item;
        }

        public InputText AddInputText(string NewText, out string NewName)
        {
            InputText Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputText" + I));

            // The two flags are false, false here. AddInputMultilineText passes false, true and
            // AddInputPassword passes true, false, so the three kinds differ only in these flags
            // and their name prefix.
            Item = new InputText(NewText,false,false);

            MyItems.Add("InputText" + I, Item);
            MyItemNames.Insert(0, "InputText" + I);
            NewName = "InputText" + I;
            Sort();

            return Item;
        }
        public InputSelect AddInputSelect(out string NewName)
        {
            InputSelect Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputSelect" + I));

            Item = new InputSelect();

            MyItems.Add("InputSelect" + I, Item);
            MyItemNames.Insert(0, "InputSelect" + I);
            NewName = "InputSelect" + I;
            Sort();

            return Item;
        }

        public InputText AddInputMultilineText(string NewText, out string NewName)
        {
            InputText Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputMultilineText" + I));

            Item = new InputText(NewText,false,true);

            MyItems.Add("InputMultilineText" + I, Item);
            MyItemNames.Insert(0, "InputMultilineText" + I);
            NewName = "InputMultilineText" + I;
            Sort();

            return Item;
        }
        public InputText AddInputPassword(string NewText, out string NewName)
        {
            InputText Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputPassword" + I));

            Item = new InputText(NewText, true, false);

            MyItems.Add("InputPassword" + I, Item);
            MyItemNames.Insert(0, "InputPassword" + I);
            NewName = "InputPassword" + I;
            Sort();

            return Item;
        }
        public InputHidden AddInputHidden(string NewText, out string NewName)
        {
            InputHidden Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("InputHidden" + I));

            Item = new InputHidden(NewText);

            MyItems.Add("InputHidden" + I, Item);
            MyItemNames.Insert(0, "InputHidden" + I);
            NewName = "InputHidden" + I;
            Sort();

            return Item;
        }

        public Link AddLink(string NewLink, out string NewName)
        {
            Link Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Link" + I));

            Item = new Link(NewLink);

            MyItems.Add("Link" + I, Item);
            MyItemNames.Insert(0, "Link" + I);
            NewName = "Link" + I;
            Sort();

            return Item;
        }

        public Button AddButton(string NewText, out string NewName)
        {
            Button Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Button" + I));

            Item = new Button(NewText, false);

            MyItems.Add("Button" + I, Item);
            MyItemNames.Insert(0, "Button" + I);
            NewName = "Button" + I;
            Sort();

            return Item;
        }

        public Button AddToggleButton(string NewText, out string NewName)
        {
            Button Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("ToggleButton" + I));

            Item = new Button(NewText, true);

            MyItems.Add("ToggleButton" + I, Item);
            MyItemNames.Insert(0, "ToggleButton" + I);
            NewName = "ToggleButton" + I;
            Sort();

            return Item;
        }

        /// <summary>
        /// A YouTube item built with its default constructor under the first free YouTubeN name.
        /// </summary>
        public YouTube AddYouTube(out string NewName)
        {
            YouTube Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("YouTube" + I));

            Item = new YouTube();

            MyItems.Add("YouTube" + I, Item);
            MyItemNames.Insert(0, "YouTube" + I);
            NewName = "YouTube" + I;
            Sort();

            return Item;
        }
               
        /// <summary>
        /// Same as AddYouTube for Vimeo items.
        /// </summary>
        public Vimeo AddVimeo(out string NewName)
        {
            Vimeo Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Vimeo" + I));

            Item = new Vimeo();

            MyItems.Add("Vimeo" + I, Item);
            MyItemNames.Insert(0, "Vimeo" + I);
            NewName = "Vimeo" + I;
            Sort();

            return Item;
        }
        /// <summary>
        /// Timeline needs a parent movie, which the caller supplies instead of this library using
        /// its own reference.
        /// </summary>
        public Timeline AddTimeline(Movie NewParent, out string NewName)
        {
            Timeline Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Timeline" + I));

            Item = new Timeline(NewParent);

            MyItems.Add("Timeline" + I, Item);
            MyItemNames.Insert(0, "Timeline" + I);
            NewName = "Timeline" + I;
            Sort();

            return Item;
        }

        public ImageViewer AddImageViewer(out string NewName)
        {
            ImageViewer Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("ImageViewer" + I));

            Item = new ImageViewer();

            MyItems.Add("ImageViewer" + I, Item);
            MyItemNames.Insert(0, "ImageViewer" + I);
            NewName = "ImageViewer" + I;
            Sort();

            return Item;
        }

        public ImageSequence AddImageSequence(out string NewName)
        {
            ImageSequence Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("ImageSequence" + I));

            Item = new ImageSequence();

            MyItems.Add("ImageSequence" + I, Item);
            MyItemNames.Insert(0, "ImageSequence" + I);
            NewName = "ImageSequence" + I;
            Sort();

            return Item;
        }

        public ImageGrid AddImageGrid(out string NewName)
        {
            ImageGrid Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("ImageGrid" + I));

            Item = new ImageGrid();

            MyItems.Add("ImageGrid" + I, Item);
            MyItemNames.Insert(0, "ImageGrid" + I);
            NewName = "ImageGrid" + I;
            Sort();

            return Item;
        }
        public Page AddPage(out string NewName)
        {
            Page Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Page" + I));

            Item = new Page();

            MyItems.Add("Page" + I, Item);
            MyItemNames.Insert(0, "Page" + I);
            NewName = "Page" + I;
            Sort();

            return Item;
        }
        public HTMLItem AddHTML(out string NewName)
        {
            HTMLItem Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("HTML" + I));

            Item = new HTMLItem();

            MyItems.Add("HTML" + I, Item);
            MyItemNames.Insert(0, "HTML" + I);
            NewName = "HTML" + I;
            Sort();

            return Item;
        }

        public Video AddVideo(out string NewName)
        {
            Video Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Video" + I));

            Item = new Video();

            MyItems.Add("Video" + I, Item);
            MyItemNames.Insert(0, "Video" + I);
            NewName = "Video" + I;
            Sort();

            return Item;
        }

        /// <summary>
        /// Replaces any same-named item with a new Drawing holding NewData. The name is taken as
        /// given; GetNewDrawingName can supply a free one.
        /// </summary>
        public Drawing AddDrawing(DrawingData NewData, string NewName)
        {
            //replaces
            if (MyItems.ContainsKey(NewName))
            {
                for (int I = 0; I < MyItemNames.Count; I++)
                {
                    if (MyItemNames[I] == NewName)
                    {
                        Remove(I);
                        break;
                    }
                }
            }

            Drawing Item = new Drawing();
            Item.DrawingData = NewData;
            MyItems.Add(NewName, Item);
            MyItemNames.Insert(0,NewName);
            Sort();

            return Item;
        }

        /// <summary>
        /// Returns the first free DrawingN without reserving it, so a second call before AddDrawing
        /// returns the same name.
        /// </summary>
        public string GetNewDrawingName()
        {
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Drawing" + I));

            return "Drawing" + I;
        }

        /// <summary>
        /// Folders are numbered through ContainsFolder, separately from items, so a folder named
        /// Folder1 can coexist with an item of the same name.
        /// </summary>
        public LibraryFolder AddFolder()
        {
            int I = 0;
            do
            {
                I++;
            } while (ContainsFolder("Folder" + I));

            string Name = "Folder" + I;

            LibraryFolder LF = new LibraryFolder(Name);
            MyFolders.Insert(0, LF);
            // Sort runs even though only folders changed; with name sorting on, it moves the new
            // folder into alphabetical place.
            Sort();

            return LF;
        }

        /// <summary>
        /// Exact, case-sensitive match, whereas Sort orders folder names ignoring case.
        /// </summary>
        bool ContainsFolder(string Name)
        {
            //see it already contains name
            for (int I = 0; I < MyFolders.Count; I++)
            {
                if (MyFolders[I].Name == Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds an existing item under a name built from its Type enum name plus the first free
        /// number. For a type named Box with Box1 taken, the name is Box2. Returns that name.
        /// </summary>
        public string AddItem(ILibraryItem NewItem)
        {
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains(NewItem.Type.ToString() + I));

            MyItems.Add(NewItem.Type.ToString() + I, NewItem);
            MyItemNames.Insert(0, NewItem.Type.ToString() + I);
            Sort();

            return NewItem.Type.ToString() + I;
        }

        public Box AddBox(out string NewName)
        {
            Box Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Box" + I));

            Item = new Box();

            MyItems.Add("Box" + I, Item);
            MyItemNames.Insert(0, "Box" + I);
            NewName = "Box" + I;
            Sort();

            return Item;
        }

        public RoundBox AddRoundBox(out string NewName)
        {
            RoundBox Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("RoundBox" + I));

            Item = new RoundBox();

            MyItems.Add("RoundBox" + I, Item);
            MyItemNames.Insert(0, "RoundBox" + I);
            NewName = "RoundBox" + I;
            Sort();

            return Item;
        }

        public Line AddLine(out string NewName)
        {
            Line Item = null;
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains("Line" + I));

            Item = new Line();

            MyItems.Add("Line" + I, Item);
            MyItemNames.Insert(0, "Line" + I);
            NewName = "Line" + I;
            Sort();

            return Item;
        }

        /// <summary>
        /// Same naming as AddItem(ILibraryItem) but for shapes; the object passed in is stored and
        /// returned unchanged, and its generated name comes back through NewName.
        /// </summary>
        public Shape AddShape(Shape NewShape, out string NewName)
        {
            int I = 0;
            do
            {
                I++;
            } while (MyItemNames.Contains(NewShape.Type.ToString() + I));

            Shape Item = NewShape;
            MyItems.Add(NewShape.Type.ToString() + I, Item);
            MyItemNames.Insert(0, NewShape.Type.ToString() + I);

            NewName = NewShape.Type.ToString() + I;

            Sort();

            return NewShape;
        }

        /// <summary>
        /// Removes by list position, and the dictionary entry follows by name; the item is not
        /// disposed.
        /// </summary>
        public void Remove(int Index)
        {
            string S = MyItemNames[Index];
            MyItemNames.RemoveAt(Index);
            MyItems.Remove(S);
        }

        /// <summary>
        /// Finds the list index first, and when the name is absent it removes nothing.
        /// </summary>
        public void Remove(string Name)
        {
            int I = -1;
            for (int J = 0; J < MyItemNames.Count; J++)
            {
                if (MyItemNames[J] == Name)
                {
                    I = J;
                    break;
                }
            }
            if (I > -1)
            {
                MyItemNames.RemoveAt(I);
                MyItems.Remove(Name);
            }
        }

        /// <summary>
        /// Checks for null first, because Dictionary.ContainsKey throws on a null key.
        /// </summary>
        public bool Contains(string Name)
        {
            return Name != null && MyItems.ContainsKey(Name);
        }

        /// <summary>
        /// Returns null for a null or unknown name instead of throwing, so callers must check the
        /// result.
        /// </summary>
        public ILibraryItem this[string Name]
        {
            get
            {
                if (Name != null)
                {
                    if (MyItems.ContainsKey(Name))
                    {
                        return MyItems[Name];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Disposes every item before emptying items, names and folders; the library can be filled
        /// again afterwards.
        /// </summary>
        public void Clear()
        {
            //need to do this cause a timeline with no graphics
            //leaks the timeline... thus never dispose's
            foreach (KeyValuePair<string, ILibraryItem> KVP in MyItems)
            {
                KVP.Value.Dispose();
            }

            // Folders are cleared too, so the library ends fully empty.
            MyItems.Clear();
            MyItemNames.Clear();
            MyFolders.Clear();
        }

        /// <summary>
        /// Gets the name of the item.  It's slow so only use it in situations where it don't get's called
        /// many times.
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public string GetName(ILibraryItem Item)
        {
            foreach (KeyValuePair<string, ILibraryItem> KVP in MyItems)
            {
                if (KVP.Value == Item)
                {
                    return KVP.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the timeline item whose TimelineData is this exact object, compared by reference;
        /// returns null if there is none.
        /// </summary>
        public string GetName(TimelineData Data)
        {
            foreach (KeyValuePair<string, ILibraryItem> KVP in MyItems)
            {
                if (KVP.Value.Type == LibraryItemTypes.Timeline)
                {
                    if (((Timeline)KVP.Value).TimelineData == Data)
                    {
                        return KVP.Key;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes each file-backed item to Folder plus its name plus an extension: .png, .mp3,
        /// .css, .xml or .js, the same layout Load reads back. Other item types are not written
        /// here. Folder needs a trailing separator because names are appended directly, and a name
        /// that StaysInFolder rejects is skipped without notice.
        /// </summary>
        public void SaveMedia(string Folder)
        {
            // The folder is created first so the individual saves do not fail on a missing
            // directory.
            if (!Directory.Exists(Folder))
                Directory.CreateDirectory(Folder);

            foreach (KeyValuePair<string, ILibraryItem> KVP in MyItems)
            {
                ILibraryItem I = KVP.Value;

                switch (I.Type)
                {

                    case LibraryItemTypes.Image:

                        // Image items expose their bitmap through Value; the other cases cast the
                        // item to its class and convert its Value to bytes or text.
                        RenderImage Picture = (RenderImage)(I.Value);
                        if (StaysInFolder(Folder, Folder + KVP.Key + ".png"))
                            Picture.Save(Folder + KVP.Key + ".png");

                        break;

                    case LibraryItemTypes.Sound:

                        SoundItem Sound = (SoundItem)I;
                        if (StaysInFolder(Folder, Folder + KVP.Key + ".mp3"))
                            Tools.SaveBytes(Folder + KVP.Key + ".mp3", (byte[])Sound.Value);

                        break;

                    case LibraryItemTypes.CSSFile:

                        CSSFile StyleSheet = (CSSFile)I;
                        if (StaysInFolder(Folder, Folder + KVP.Key + ".css"))
                            Tools.Save(Folder + KVP.Key + ".css", (string)(CustomValues.CSS)StyleSheet.Value);

                        break;

                    case LibraryItemTypes.XMLFile:

                        XMLFile XmlData = (XMLFile)I;
                        if (StaysInFolder(Folder, Folder + KVP.Key + ".xml"))
                            Tools.Save(Folder + KVP.Key + ".xml", (string)(CustomValues.XMLSource)XmlData.Value);

                        break;

                    case LibraryItemTypes.ScriptFile:

                        ScriptFile ScriptCode = (ScriptFile)I;
                        if (StaysInFolder(Folder, Folder + KVP.Key + ".js"))
                            Tools.Save(Folder + KVP.Key + ".js", (string)(CustomValues.Script)ScriptCode.Value);

                        break;

                }
            }
        }

        /// <summary>
        /// Tells whether FileName resolves to a file directly inside Folder. Folder plus an
        /// underscore stands for a file in that folder, so both sides reduce to a directory that is
        /// compared ignoring case. For Folder C:\lib\ and name a, C:\lib\a.png passes; a name such
        /// as ..\a or sub\a resolves to another directory and fails.
        /// </summary>
        static bool StaysInFolder(string Folder, string FileName)
        {
            try
            {
                string Expected = Path.GetDirectoryName(Path.GetFullPath(Folder + "_"));
                string Actual = Path.GetDirectoryName(Path.GetFullPath(FileName));
                return string.Equals(Expected, Actual, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                // Any path error, such as invalid characters, counts as not staying in the folder.
                return false;
            }
        }

        /// <summary>
        /// Orders the name list by the LibarySort setting. SortNone leaves everything as it is,
        /// SortType orders by item type, and any other value orders by name ignoring case. Folders
        /// are sorted by name only in name mode. Returns true if anything moved.
        /// </summary>
        public bool Sort()
        {

            String SortType = SoftwareSettings.GetString("LibarySort", "SortNone");

            bool Changed = false;
            bool Moved = false;

            if (SortType != "SortNone")
            {

                // SType 1 selects type order and 0 selects name order.
                int SType = 0;
                if (SortType == "SortType")
                    SType = 1;

                string S1 = null;
                string S2 = null;
                string S1A = null;
                string S2A = null;

                // A bubble sort: passes repeat until one makes no swap. Swaps happen only on
                // strict inequality, so equal items keep their relative order, and an item just
                // inserted at the front stays ahead of its equals.
                do
                {
                    Changed = false;
                    for (int I = 0; I < MyItemNames.Count - 1; I++)
                    {
                        S1 = MyItemNames[I];
                        S2 = MyItemNames[I + 1];
                        if (SType == 1)
                        {
                            // Swaps when the first type is smaller, so larger LibraryItemTypes
                            // values end up first; for values 2 and 5 the pass puts the 5 ahead of
                            // the 2.
                            if (MyItems[S1].Type < MyItems[S2].Type)
                            {
                                MyItemNames[I] = S2;
                                MyItemNames[I + 1] = S1;
                                Changed = true;
                                Moved = true;
                            }
                        }
                        else if (SType == 0)
                        {
                            // An item's SortName, when set, is compared instead of its key; the
                            // key is the fallback.
                            S1A = MyItems[S1].SortName;
                            if (S1A == null)
                                S1A = S1;
                            S2A = MyItems[S2].SortName;
                            if (S2A == null)
                                S2A = S2;
                            // Case-insensitive comparison: Box2 followed by box1 is swapped so
                            // box1 comes first.
                            if (String.Compare(S1A, S2A, true) > 0)
                            {
                                MyItemNames[I] = S2;
                                MyItemNames[I + 1] = S1;
                                Changed = true;
                                Moved = true;
                            }
                        }
                    }
                } while (Changed);

                // Folders are only reordered in name mode; type mode leaves them as they are.
                if (SType == 0)
                {
                    LibraryFolder LF1 = null;
                    //folder name sort
                    do
                    {
                        Changed = false;
                        for (int I = 0; I < MyFolders.Count - 1; I++)
                        {
                            if (String.Compare(MyFolders[I].Name, MyFolders[I + 1].Name, true) > 0)
                            {

                                LF1 = MyFolders[I];
                                MyFolders[I] = MyFolders[I + 1];
                                MyFolders[I + 1] = LF1;

                                Changed = true;
                                Moved = true;
                            }
                        }
                    } while (Changed);
                }

            }

            // Moved stays true once any pass swapped, unlike Changed, which is reset on every
            // pass.
            return Moved;
        }

        /// <summary>
        /// Emits tab-indented Library markup with CRLF line ends, the element that Load reads back.
        /// All folders are written first, then each item in name-list order, each item serialising
        /// itself given its library name.
        /// </summary>
        public string ToXml()
        {
            StringBuilder SB = new StringBuilder();

            SB.Append("\t<Library>\r\n");

            for (int I = 0; I < MyFolders.Count; I++)
            {

                SB.Append(MyFolders[I].ToXml());

            }

            // Items are written in MyItemNames order, so the saved order matches the display
            // order.
            for (int I = 0; I < MyItemNames.Count; I++)
            {
                ILibraryItem BI = MyItems[MyItemNames[I]];
                SB.Append(BI.ToXml(MyItemNames[I]));
            }

            SB.Append("\t</Library>\r\n");

            return SB.ToString();
        }

        /// <summary>
        /// Returns false for a null or unknown name; otherwise it returns the item's own AllowSkew.
        /// </summary>
        public bool AllowSkew(string Name)
        {
            if (Name != null && MyItems.ContainsKey(Name))
            {
              return  MyItems[Name].AllowSkew;
            }
            return false;
        }

        /// <summary>
        /// True for embedded sounds and sound links; false for a null or unknown name.
        /// </summary>
        public bool IsSound(string Name)
        {
            if (Name != null && MyItems.ContainsKey(Name))
            {
                ILibraryItem I = MyItems[Name];
                return (I.Type == LibraryItemTypes.Sound || I.Type == LibraryItemTypes.SoundLink);
            }
            return false;
        }

        /// <summary>
        /// True only for timeline items; false for a null or unknown name.
        /// </summary>
        public bool IsTimeline(string Name)
        {
            if (Name != null && MyItems.ContainsKey(Name))
            {
                ILibraryItem I = MyItems[Name];
                return (I.Type == LibraryItemTypes.Timeline);
            }
            return false;
        }

        #region IUndoItemList Members

        /// <summary>
        /// Undo entry point: NewItem must be an UndoNameObject. The name goes back in at Index
        /// before Sort, which may move it again when sorting is on. Dictionary.Add throws if the
        /// name has been reused in the meantime.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            UndoNameObject UNO = (UndoNameObject)NewItem;
            MyItemNames.Insert(Index, UNO.Name);
            MyItems.Add(UNO.Name, (ILibraryItem)UNO.Object);
            Sort();
        }

        /// <summary>
        /// Removes by the stored name from both collections; a name that is already gone leaves
        /// both unchanged.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            UndoNameObject UNO = (UndoNameObject)NewItem;
            MyItemNames.Remove(UNO.Name);
            MyItems.Remove(UNO.Name);
        }

        #endregion
    }
}
