/*
 * Shows a library's items as a tree of folder nodes and top-level entries, and turns menu
 * commands, renames and drag-and-drop into changes on that library. Setting Library or calling
 * Refresh rebuilds the whole tree through Reload, which also rebuilds the move-to-folder submenu
 * and reattaches drag handlers to the folder nodes. A right-click or the menu key stores the
 * target node in CurrentItem, CurrentNestItem and CurrentId, and OnMenuPress and OnFolderMenuPress
 * then act on those fields, while RunMenuId acts on the node it is handed. Most changes set
 * LocalChange.Saved to false, and the events let the host open editors, add sprites and decide
 * whether a deletion must be confirmed.
 */
using System;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Forms;
using DalraNia.Animation;
using DalraNia.Exporters;
using DalraNia.Forms;
using CustomValues = ZalneMex.CustomValues;
using System.Collections.Generic;

namespace DalraNia.Controls
{
    /// <summary>
    /// Tree view over one Library, built by Reload; NewIsTimeline in the constructor filters which
    /// items appear.
    /// </summary>
    class LibraryViewer : Nest
    {
        #region Events
        /// <summary>
        /// Raised by the AddToTimeline command with this viewer as sender and the item's library
        /// name as the string.
        /// </summary>
        public event VObjectString OnAddSprite;
        /// <summary>
        /// Raised with an item and its library name when an item is selected, edited, renamed,
        /// duplicated or converted, and with two nulls after an item is deleted.
        /// </summary>
        public event VObjectString OnStyle;
        /// <summary>
        /// Raised with the item or folder object just before the library removes it, so handlers
        /// still find it in the library.
        /// </summary>
        public event VObject OnDelete;
        /// <summary>
        /// Asked before an item is deleted: a true result, or having no handler, shows a
        /// confirmation prompt; a false result deletes at once.
        /// </summary>
        public event BoolObject OnInUse;
        #endregion
        #region Construction
        /// <summary>
        /// NewIsTimeline is kept in MyIsTimeline and makes Allow hide items whose AllowInTimeline
        /// is false.
        /// </summary>
        public LibraryViewer(bool NewIsTimeline)
        {
            MyMenu = new ZalneMex.Controls.PopupMenu();
            MyFolderMenu = new ZalneMex.Controls.PopupMenu();
            DragItems = new List<NestItem>();
            MyIsTimeline = NewIsTimeline;
            // Focusing and clicking a node both go to the same handler, so keyboard and mouse
            // selection report the item the same way.
            OnFocusItem += new VNestItem(LibraryViewer_OnSelect);
            OnClickItem += new VNestItem(LibraryViewer_OnSelect);
            // The menu-key path and the right-click path both end in ShowMenu; only the popup
            // position differs.
            OnMenu += new VNestItem(LibraryViewer_OnMenu);
            OnRightClick += new VNestItemXY(LibraryViewer_OnRightClick);
            OnRenamed += new StringNestItemString(LibraryViewer_OnRenamed);
            OnOpenChanged += new VNestItem(LibraryViewer_OnOpenChanged);
            // The order of these entries matters: ShowMenu shows or hides them by index (0
            // AddToTimeline, 3 Rename, 4 Reload, 5 Save, 6 ConvertToImage), so inserting or moving
            // an entry changes which command each flag controls.
            MyMenu.AddItem(new RenderMenuItem("~AddToTimeline", "AddToTimeline", ImageManager.Get("Frame"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Edit", "Edit", ImageManager.Get("Edit"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.D)));
            MyMenu.AddItem(new RenderMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new RenderMenuItem("~Reload", "Reload", ImageManager.Get("Redo"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Save", "Save", ImageManager.Get("Save"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~ConvertToImage", "ConvertToImage", ImageManager.Get("Image"), new VObjectString(OnMenuPress)));
            // The MoveToFolder entry is kept in a field because Reload clears and refills its
            // submenu each time the tree is rebuilt.
            MyFolderMenuItem = new RenderMenuItem("~MoveToFolder", "MoveToFolder", ImageManager.Get("AddFolder"), new VObjectString(OnMenuPress));
            MyMenu.AddItem(MyFolderMenuItem);
            MyMenu.AddItem(new RenderMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
            // The folder popup holds only Rename and Delete; both are routed to OnFolderMenuPress,
            // which shares its switch with the move-to-folder submenu.
            MyFolderMenu.AddItem(new RenderMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), new VObjectString(OnFolderMenuPress), new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyFolderMenu.AddItem(new RenderMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), new VObjectString(OnFolderMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
        }
        #endregion
        #region Data Members
        /// <summary>
        /// Popup for item nodes; its entries are addressed by position in ShowMenu.
        /// </summary>
        private ZalneMex.Controls.PopupMenu MyMenu;
        private ZalneMex.Controls.PopupMenu MyFolderMenu;
        /// <summary>
        /// Folder nodes that have drag handlers attached, kept so ClearDrag can detach them before
        /// the tree is rebuilt.
        /// </summary>
        private List<NestItem> DragItems;
        #endregion
        #region Properties
        /// <summary>
        /// Folder of the last selected or toggled node, or the selected folder itself; Reload
        /// resets it to null.
        /// </summary>
        public string CurrentFolderName { get { return MyLastFolderName; } }
        #endregion
        #region Methods

        #region LibraryViewer
        /// <summary>
        /// Runs when a folder node is expanded or collapsed, and records that folder as the current
        /// folder.
        /// </summary>
        private void LibraryViewer_OnOpenChanged(NestItem Item)
        {
            Controls.HostControl.Rendering = false;
            // The node's open state is copied into the LibraryFolder because Reload reads
            // Folder.Open to restore each node, so the state survives rebuilds and is saved with
            // the library.
            MyLastFolderName = (string)Item.Text;
            ((LibraryFolder)Item.Object).Open = Item.Open;
            LocalChange.Saved = false;
            Controls.HostControl.Rendering = true;
        }
        /// <summary>
        /// Rename handler: the returned string becomes the node's text, so returning Item.Text
        /// means the rename did not happen.
        /// </summary>
        private string LibraryViewer_OnRenamed(NestItem Item, string Value)
        {
            // An empty entry keeps the old name.
            if (string.IsNullOrEmpty(Value))
                return (string)Item.Text;
            string ID = "";
            const char quotation = '"';
            // These characters are stripped rather than rejected, and only the first 50 characters
            // of the entry are examined. For example, "my:file?" becomes "myfile".
            char[] BadChars = { '\\', '/', ':', '*', '?', quotation, '<', '>', '|' };
            char C;
            bool Bad = false;
            // Characters past index 49 are dropped whatever they are, so the new name is never
            // longer than 50 characters.
            for (var I = 0; I < Value.Length && I < 50; I++)
            {
                C = Value[I];
                Bad = false;
                for (var J = 0; J < BadChars.Length; J++)
                {
                    if (Value[I] == BadChars[J])
                    {
                        Bad = true;
                        break;
                    }
                }
                if (!Bad)
                    ID += C;
            }
            // When every character was stripped, for example an entry of "**", the old name is
            // kept.
            if (string.IsNullOrEmpty(ID))
                return (string)Item.Text;
            // Folder nodes are told apart from item nodes by their icon name, which Reload sets to
            // "Folder" for every folder.
            if (Item.Icon == "Folder")
            {
                // RenameFolder returns false when the library refuses the name, and the node then
                // keeps its old text.
                if (MyLibrary.RenameFolder((string)Item.Text, ID))
                {
                    Item.Id = ID;
                    // The undo record takes the old name from Item.Text and the new one from ID,
                    // so it can map the rename in both directions.
                    LocalChange.Get(MyLibrary.Movie).Undo.RenameFolder(MyLibrary, (string)Item.Text, ID);
                    LocalChange.Saved = false;
                    // Sort returns true when the order changed; only then is the tree rebuilt and
                    // the renamed object selected again, because the rebuild replaces every node.
                    if (MyLibrary.Sort())
                    {
                        Refresh();
                        Select(Item.Object, false);
                    }
                    return ID;
                }
                else
                    return (string)Item.Text;
            }
            else
            {
                // Items follow the same path as folders, with RenameItem deciding whether the new
                // name is accepted.
                if (MyLibrary.RenameItem((string)Item.Text, ID))
                {
                    Item.Id = ID;
                    LocalChange.Get(MyLibrary.Movie).Undo.RenameItem(MyLibrary, (string)Item.Text, ID);
                    LocalChange.Saved = false;
                    // Listeners are given the item under its new name so an open editor can follow
                    // the rename.
                    if (OnStyle != null)
                        OnStyle(Item.Object, ID);
                    if (MyLibrary.Sort())
                    {
                        Refresh();
                        Select(Item.Object, false);
                    }
                    return ID;
                }
                else
                    return (string)Item.Text;
            }
        }
        /// <summary>
        /// A right-click opens the popup at the mouse position passed in.
        /// </summary>
        private void LibraryViewer_OnRightClick(NestItem Item, int X, int Y)
        {
            ShowMenu(Item, X, Y);
        }
        /// <summary>
        /// The menu-key path has no mouse position, so the popup opens at a fixed offset of 14, 16
        /// from the item.
        /// </summary>
        private void LibraryViewer_OnMenu(NestItem Item)
        {
            ShowMenu(Item, 14, 16);
        }
        /// <summary>
        /// Stores the target node, its id and, for items, its library object in fields read later
        /// by OnMenuPress and OnFolderMenuPress, then shows the matching popup.
        /// </summary>
        private void ShowMenu(NestItem Item, int X, int Y)
        {
            CurrentNestItem = Item;
            CurrentId = Item.Id;
            // For a folder, CurrentItem is not updated and keeps whatever item was targeted
            // before.
            if (Item.Icon == "Folder")
            {
                Controls.HostControl.ShowPopup(MyFolderMenu, Item, new System.Drawing.Point(X, Y));
            }
            else
            {
                // Each item type decides which commands apply; Edit, Duplicate, MoveToFolder and
                // Delete are never hidden here.
                CurrentItem = (ILibraryItem)Item.Object;
                MyMenu[0].Visible = CurrentItem.AllowInMovie;
                MyMenu[3].Visible = CurrentItem.AllowRename;
                MyMenu[4].Visible = CurrentItem.AllowReload;
                MyMenu[5].Visible = CurrentItem.AllowSave;
                MyMenu[6].Visible = CurrentItem.AllowConvertToImage;
                Controls.HostControl.ShowPopup(MyMenu, Item, new System.Drawing.Point(X, Y));
            }
        }
        /// <summary>
        /// Handles the folder popup (Rename, Delete) and the move-to-folder submenu (NewFolder,
        /// RemoveFromFolder and one entry per folder whose id is that folder's index), all acting
        /// on the fields set by ShowMenu.
        /// </summary>
        private void OnFolderMenuPress(object Sender, string NewId)
        {
            switch (NewId)
            {
                // Creates a folder, moves the targeted item into it, and selects the new folder
                // after the rebuild.
                case "NewFolder":
                    LibraryFolder Folder = MyLibrary.AddFolder();
                    CurrentItem.Folder = Folder.Name;
                    LocalChange.Saved = false;
                    Refresh();
                    Select(Folder, true);
                    break;
                // A null Folder puts the item back at the top level on the next Reload.
                case "RemoveFromFolder":
                    CurrentItem.Folder = null;
                    LocalChange.Saved = false;
                    Refresh();
                    break;
                case "Rename":
                    if (CurrentNestItem != null)
                        CurrentNestItem.StartRename();
                    break;
                // Deletes the targeted folder node.
                case "Delete":

                    DialogResult R = DialogResult.Yes;
                    // An empty folder is removed without asking; a folder with child nodes asks
                    // for confirmation first.
                    if (CurrentNestItem.Count > 0)
                        R = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", CurrentId),
                            Lang.Get("Delete"), "Delete", MessageBoxButtons.YesNo);
                    if (R == DialogResult.Yes)
                    {
                        // OnDelete receives the LibraryFolder before RemoveFolder runs.
                        if (OnDelete != null)
                            OnDelete(CurrentNestItem.Object);
                        MyLibrary.RemoveFolder(CurrentId);
                        Refresh();
                        ZalneMex.GlobalChange.ChangeValue(MyLibrary, "Remove");
                        LocalChange.Saved = false;
                    }
                    break;
                // Any other id comes from a folder entry that Reload built with the folder's index
                // as its id, for example "2" for GetFolder(2).
                default:
                    // If no folder has that index, the item's folder is left as it was, but the
                    // tree is still refreshed and the library is still marked unsaved.
                    int FolderIndex = Tools.ToInt(NewId);
                    LibraryFolder F = MyLibrary.GetFolder(FolderIndex);
                    if (F != null)
                    {
                        CurrentItem.Folder = F.Name;
                        F.Open = true;
                    }
                    // The target folder is opened before the rebuild so the moved item is visible
                    // and can be selected.
                    LocalChange.Saved = false;
                    Refresh();
                    if (F != null)
                        Select(CurrentItem);
                    break;
            }
        }
        /// <summary>
        /// Runs the item popup's commands against CurrentItem and CurrentId, which ShowMenu set
        /// when the popup opened.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            RenderForm Host = Controls.HostControl;
            switch (NewId)
            {

                // Renders the targeted item to a bitmap and adds that bitmap to the library as a
                // new item in the same folder; the original item stays.
                case "ConvertToImage":
                    // Shapes ask for an output size through a dialog, and nothing happens if that
                    // dialog is cancelled.
                    if (CurrentItem is Shape)
                    {
                        ConvertToImageForm Form = ConvertToImageForm.Create();
                        if (Form.ShowDialog(FindForm()) == DialogResult.OK)
                        {
                            Host.Rendering = false;
                            RenderImage Image = PNGRender.ShapeImage((Shape)CurrentItem, Form.NewWidth, Form.NewHeight);
                            BitmapItem B = new BitmapItem(Image);
                            if (B != null)
                                B.Folder = CurrentItem.Folder;
                            string Name = MyLibrary.AddItem(B);
                            Refresh();
                            LocalChange.Saved = false;
                            if (OnStyle != null)
                                OnStyle(B, Name);
                            Select(B);
                            Host.Rendering = true;
                        }
                    }
                    else if (CurrentItem is Drawing)
                    {
                        // Drawings are rendered at the size of their AllBounds, without any
                        // prompt.
                        Host.Rendering = false;
                        RenderImage Image = PNGRender.Drawing(Library, (Drawing)CurrentItem,
                            ((Drawing)CurrentItem).AllBounds.Size);
                        BitmapItem B = new BitmapItem(Image);
                        if (B != null)
                            B.Folder = CurrentItem.Folder;
                        string Name = MyLibrary.AddItem(B);
                        Refresh();
                        LocalChange.Saved = false;
                        if (OnStyle != null)
                            OnStyle(B, Name);
                        Select(B);
                        Host.Rendering = true;
                    }
                    break;
                // Reloads the item from the file at its Source path and re-adds it to the library
                // under its current name, keeping its folder; each branch reports load errors in a
                // message box.
                case "Reload":
                    // After an exception the assignment to T never happens, so T still holds the
                    // original item and the selection falls back to it.
                    if (CurrentItem.Type == LibraryItemTypes.Image)
                    {
                        BitmapItem T = (BitmapItem)CurrentItem;
                        try
                        {
                            string F = T.Folder;
                            // The file is loaded and then drawn into a new buffer of the same
                            // size, which lets the loaded image be disposed while the library
                            // keeps the buffer.
                            RenderImage I = new RenderImage(T.Source);
                            RenderImage Buffer = new RenderImage(I.Width, I.Height);
                            RenderGraphics G = RenderGraphics.FromImage(Buffer);
                            G.Rough();
                            G.DrawImage(I, 0, 0, I.Width, I.Height);
                            G.Dispose();
                            I.Dispose();
                            // The folder saved in F is put back on the item returned by Add.
                            T = MyLibrary.Add(MyLibrary.GetName(T), Buffer, T.Source);
                            if (T != null)
                                T.Folder = F;
                        }
                        catch (Exception Ex)
                        {
                            MessageForm.Show(this, Lang.Get("ErrorImage") + "\r\n\r\n" + Ex.Message, Lang.Get("Image"), "Image", MessageBoxButtons.OK);
                        }
                        // Rendering is switched off while the tree is rebuilt and the item
                        // reselected, then switched back on.
                        Host.Rendering = false;
                        Refresh();
                        if (T != null)
                            Select(T);
                        LocalChange.Saved = false;
                        Invalidate();
                        Host.Rendering = true;
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.ScriptFile)
                    {
                        // Script, CSS and XML files reload the same way: the text at Source is
                        // loaded and re-added with the item's LinkFile setting and Source path,
                        // and the folder is then restored.
                        ScriptFile T = (ScriptFile)CurrentItem;
                        try
                        {
                            string F = T.Folder;
                            T = MyLibrary.AddScriptFile(MyLibrary.GetName(T), Tools.Load(T.Source), T.LinkFile, T.Source);
                            if (T != null)
                                T.Folder = F;
                        }
                        catch (Exception Ex)
                        {
                            MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("Script"), "Script", MessageBoxButtons.OK);
                        }
                        Host.Rendering = false;
                        Refresh();
                        if (T != null)
                            Select(T);
                        LocalChange.Saved = false;
                        Invalidate();
                        Host.Rendering = true;
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.CSSFile)
                    {
                        CSSFile T = (CSSFile)CurrentItem;
                        try
                        {
                            string F = T.Folder;
                            T = MyLibrary.AddCSSFile(MyLibrary.GetName(T), Tools.Load(T.Source), T.LinkFile, T.Source);
                            if (T != null)
                                T.Folder = F;
                        }
                        catch (Exception Ex)
                        {
                            MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("CSS"), "CSSFile", MessageBoxButtons.OK);
                        }
                        Host.Rendering = false;
                        Refresh();
                        if (T != null)
                            Select(T);
                        LocalChange.Saved = false;
                        Invalidate();
                        Host.Rendering = true;
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.XMLFile)
                    {
                        XMLFile T = (XMLFile)CurrentItem;
                        try
                        {
                            string F = T.Folder;
                            T = MyLibrary.AddXMLFile(MyLibrary.GetName(T), Tools.Load(T.Source), T.LinkFile, T.Source);
                            if (T != null)
                                T.Folder = F;
                        }
                        catch (Exception Ex)
                        {
                            MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + Ex.Message, Lang.Get("XML"), "XMLFile", MessageBoxButtons.OK);
                        }
                        Host.Rendering = false;
                        Refresh();
                        if (T != null)
                            Select(T);
                        LocalChange.Saved = false;
                        Invalidate();
                        Host.Rendering = true;
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.Sound)
                    {
                        // For sounds the bytes stored in the library come from an MP3 file.
                        SoundItem T = (SoundItem)CurrentItem;
                        try
                        {
                            string Original = T.Source;
                            // A source ending in ".wav", in any case, is first converted with Lame
                            // into Temp.mp3 in the temp folder, and those bytes are loaded
                            // instead; other sources are loaded as they are.
                            if (Tools.StringToLower(Original).EndsWith(".wav"))
                            {
                                Original = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar + "Temp.mp3";
                                Lame.WavToMp3(T.Source, Original);
                            }
                            // The original Source path is passed on, so a later Reload converts
                            // the same WAV file again.
                            T = MyLibrary.AddSound(MyLibrary.GetName(T), Tools.LoadBytes(Original), T.Source);
                        }
                        catch (Exception Ex)
                        {
                            MessageForm.Show(this, Lang.Get("ErrorSound") + "\r\n\r\n" + Ex.Message, Lang.Get("Sound"), "Sound", MessageBoxButtons.OK);                            
                        }
                        Host.Rendering = false;
                        Refresh();
                        if (T != null)
                            Select(T, true);
                        LocalChange.Saved = false;
                        Host.Rendering = true;
                    }
                    break;
                // Exports the item to a file picked by the user; the file type offered depends on
                // the item type.
                case "Save":
                    // Every branch starts the dialog in the last folder saved to, and stores the
                    // chosen file's folder back into SoftwareSettings on OK.
                    string LastSaveDir = SoftwareSettings.GetString("LastSaveDir");
                    if (CurrentItem.Type == LibraryItemTypes.Image)
                    {
                        RenderImage Image = (RenderImage)CurrentItem.Value;
                        if (Image != null)
                        {
                            SaveFileDialog Dialog = new SaveFileDialog();
                            Dialog.Filter = "Image (*.png)|*.png;";
                            Dialog.FilterIndex = 1;
                            try
                            {
                                // The remembered folder is used only if it still exists, and any
                                // exception from the check is ignored, so the dialog opens at its
                                // default location instead.
                                if (System.IO.Directory.Exists(LastSaveDir))
                                    Dialog.InitialDirectory = LastSaveDir;
                            }
                            catch { }
                            // The suggested file name is the item's library name with the
                            // extension added.
                            Dialog.FileName = CurrentId + ".png";
                            DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                            if (R == DialogResult.OK)
                            {
                                // The settings are saved before the file is written.
                                SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                                SoftwareSettings.Save();
                                Image.Save(Dialog.FileName);
                            }
                        }
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.ScriptFile)
                    {
                        CustomValues.Script Script = (CustomValues.Script)CurrentItem.Value;
                        SaveFileDialog Dialog = new SaveFileDialog();
                        Dialog.Filter = "JavaScript (*.js)|*.js;";
                        Dialog.FilterIndex = 1;
                        try
                        {
                            if (System.IO.Directory.Exists(LastSaveDir))
                                Dialog.InitialDirectory = LastSaveDir;
                        }
                        catch { }
                        Dialog.FileName = CurrentId + ".js";
                        DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                        if (R == DialogResult.OK)
                        {
                            SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                            SoftwareSettings.Save();
                            Tools.Save(Dialog.FileName, Script.Value);
                        }
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.CSSFile)
                    {
                        CustomValues.CSS Style = (CustomValues.CSS)CurrentItem.Value;
                        SaveFileDialog Dialog = new SaveFileDialog();
                        Dialog.Filter = "CSS (*.css)|*.css;";
                        Dialog.FilterIndex = 1;
                        try
                        {
                            if (System.IO.Directory.Exists(LastSaveDir))
                                Dialog.InitialDirectory = LastSaveDir;
                        }
                        catch { }
                        Dialog.FileName = CurrentId + ".css";
                        DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                        if (R == DialogResult.OK)
                        {
                            SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                            SoftwareSettings.Save();
                            Tools.Save(Dialog.FileName, Style.Value);
                        }
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.XMLFile)
                    {
                        CustomValues.XMLSource XML = (CustomValues.XMLSource)CurrentItem.Value;
                        SaveFileDialog Dialog = new SaveFileDialog();
                        Dialog.Filter = "XML (*.xml)|*.xml;";
                        Dialog.FilterIndex = 1;
                        try
                        {
                            if (System.IO.Directory.Exists(LastSaveDir))
                                Dialog.InitialDirectory = LastSaveDir;
                        }
                        catch { }
                        Dialog.FileName = CurrentId + ".xml";
                        DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                        if (R == DialogResult.OK)
                        {
                            SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                            SoftwareSettings.Save();
                            Tools.Save(Dialog.FileName, XML.Value);
                        }
                    }
                    else if (CurrentItem.Type == LibraryItemTypes.Drawing)
                    {
                        Drawing Value = (Drawing)CurrentItem;
                        if (Value != null)
                        {
                            SaveFileDialog Dialog = new SaveFileDialog();
                            // Filter index 1 is .hdrw and 2 is .svg; the last choice is remembered
                            // in DefaultDrawingExt and preselected next time.
                            Dialog.Filter = "Drawing (*.hdrw)|*.hdrw;|SVG (*.svg)|*.svg;";
                            Dialog.FilterIndex = SoftwareSettings.GetInteger("DefaultDrawingExt", 1);
                            try
                            {
                                if (System.IO.Directory.Exists(LastSaveDir))
                                    Dialog.InitialDirectory = LastSaveDir;
                            }
                            catch { }
                            Dialog.FileName = CurrentId + Dialog.DefaultExt;
                            DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                            if (R == DialogResult.OK)
                            {
                                // The remembered format comes from the chosen file name's ending,
                                // not from the filter index the user picked.
                                if (Tools.StringToLower(Dialog.FileName).EndsWith("hdrw"))
                                    SoftwareSettings.SetInteger("DefaultDrawingExt", 1);
                                else
                                    SoftwareSettings.SetInteger("DefaultDrawingExt", 2);
                                SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                                SoftwareSettings.Save();
                                Value.Save(Dialog.FileName);
                            }
                        }
                    }
                    else
                    {
                        // Every other item type is treated as raw sound bytes, which are taken to
                        // be MP3 data.
                        byte[] Value = (byte[])CurrentItem.Value;
                        if (Value != null)
                        {
                            SaveFileDialog Dialog = new SaveFileDialog();
                            Dialog.Filter = "Mp3 Files (*.mp3)|*.mp3;|Wav Files (*.wav)|*.wav;";
                            Dialog.FilterIndex = SoftwareSettings.GetInteger("DefaultSoundExt", 1);
                            try
                            {
                                if (System.IO.Directory.Exists(LastSaveDir))
                                    Dialog.InitialDirectory = LastSaveDir;
                            }
                            catch { }
                            Dialog.FileName = CurrentId + Dialog.DefaultExt;
                            DialogResult R = Dialog.ShowDialog(Controls.HostControl);
                            if (R == DialogResult.OK)
                            {
                                // Saving as WAV writes the bytes to Temp.mp3 in the temp folder
                                // and has Lame convert that file to the chosen path; any other
                                // name gets the bytes written directly.
                                if (Tools.StringToLower(Dialog.FileName).EndsWith(".wav"))
                                {
                                    SoftwareSettings.SetInteger("DefaultSoundExt", 2);
                                    string Original = SystemInformation.TempFolder + System.IO.Path.DirectorySeparatorChar + "Temp.mp3";
                                    Tools.SaveBytes(Original, Value);
                                    Lame.MP3ToWav(Original, Dialog.FileName);
                                }
                                else
                                {
                                    SoftwareSettings.SetInteger("DefaultSoundExt", 1);
                                    Tools.SaveBytes(Dialog.FileName, Value);
                                }
                                SoftwareSettings.SetString("LastSaveDir", System.IO.Path.GetDirectoryName(Dialog.FileName));
                                SoftwareSettings.Save();
                            }
                        }
                    }
                    break;
                case "Delete":
                    DialogResult R2;
                    // With no OnInUse handler every deletion is confirmed; otherwise the handler
                    // decides, for example a false result deletes without a prompt.
                    if (OnInUse == null || OnInUse(CurrentItem))
                        R2 = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", CurrentId),
                            Lang.Get("Delete"), "Delete", MessageBoxButtons.YesNo);
                    else
                        R2 = DialogResult.Yes;
                    if (R2 == DialogResult.Yes)
                    {
                        Host.Rendering = false;
                        // OnDelete runs before Remove, while the item is still in the library, and
                        // OnStyle with nulls follows the removal.
                        if (OnDelete != null)
                            OnDelete(CurrentItem);
                        MyLibrary.Remove(CurrentId);
                        if (OnStyle != null)
                            OnStyle(null, null);
                        Refresh();
                        ZalneMex.GlobalChange.ChangeValue(MyLibrary, "Remove");
                        LocalChange.Saved = false;
                        Host.Rendering = true;
                    }
                    break;
                case "Duplicate":
                    Host.Rendering = false;
                    // The copy gets its name from AddItem, and that name is what listeners
                    // receive.
                    ILibraryItem DupItem = CurrentItem.Duplicate();
                    string DupName = MyLibrary.AddItem(DupItem);
                    Refresh();
                    LocalChange.Saved = false;
                    if (OnStyle != null)
                        OnStyle(DupItem, DupName);
                    // After the rebuild the copy is selected, with the item's AllowRename value
                    // passed as the second Select argument.
                    Select(DupItem, DupItem.AllowRename);
                    Host.Rendering = true;
                    break;
                case "Rename":
                    if (CurrentNestItem != null)
                        CurrentNestItem.StartRename();
                    break;
                case "Edit":
                    if (OnStyle != null)
                        OnStyle(CurrentItem, CurrentId);
                    break;
                case "AddToTimeline":
                    // The sender is this viewer, not the item; listeners find the item from the
                    // name in CurrentId.
                    if (OnAddSprite != null)
                        OnAddSprite(this, CurrentId);
                    break;
            }
        }
        /// <summary>
        /// Refresh rebuilds every node from the library through Reload and then lays the tree out
        /// again.
        /// </summary>
        public override void Refresh()
        {
            Reload();
            Arrange();
        }
        /// <summary>
        /// Selection tracks the current folder and tells listeners which item is active, but only
        /// when OnStyle has a handler; with no handler, CurrentFolderName is not updated here
        /// either.
        /// </summary>
        private void LibraryViewer_OnSelect(NestItem Item)
        {
            if (OnStyle != null)
            {
                // Selecting a folder records its name but does not raise OnStyle.
                if (Item.Icon == "Folder")
                {
                    MyLastFolderName = (string)Item.Text;
                    return;
                }
                // For an item the current folder becomes the item's folder, or null for a
                // top-level item or a node with no object.
                ILibraryItem I = (ILibraryItem)Item.Object;
                if (I == null)
                    MyLastFolderName = null;
                else
                    MyLastFolderName = I.Folder;
                OnStyle(Item.Object, Item.Id);
            }
        }
        /// <summary>
        /// Detaches the drag handlers from folder nodes of the previous build and empties the list,
        /// so Reload can register the new nodes.
        /// </summary>
        private void ClearDrag()
        {
            for (int I = 0; I < DragItems.Count; I++)
            {
                DragItems[I].DragEnter -= NI_DragEnter;
                DragItems[I].DragDrop -= NI_DragDrop;
                DragItems[I].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();
        }
        #endregion

        /// <summary>
        /// In timeline mode only items with AllowInTimeline are listed; otherwise every item is.
        /// </summary>
        private bool Allow(ILibraryItem Item)
        {
            if (!MyIsTimeline)
                return true;
            return Item.AllowInTimeline;
        }

        /// <summary>
        /// Rebuilds the tree and the move-to-folder submenu from MyLibrary; with no library the
        /// tree is left empty and the submenu is left as it was.
        /// </summary>
        private void Reload()
        {
            MyLastFolderName = null;
            ClearDrag();
            Clear();
            if (MyLibrary != null)
            {
                NestItem Item;
                LibraryFolder Folder = null;
                // The submenu always begins with NewFolder and RemoveFromFolder, followed by one
                // entry per folder whose id is that folder's index, which OnFolderMenuPress reads
                // back in its default case.
                MyFolderMenuItem.Clear();
                MyFolderMenuItem.AddItem(new RenderMenuItem("~NewFolder", "NewFolder",
                    ImageManager.Get("AddFolder"), new VObjectString(OnFolderMenuPress)));
                MyFolderMenuItem.AddItem(new RenderMenuItem("~RemoveFromFolder", "RemoveFromFolder",
                    ImageManager.Get("RemoveFolder"), new VObjectString(OnFolderMenuPress)));

                // Maps folder names to their nodes so items can be attached to their folder, and
                // so the second pass can tell which items name a folder that is not in the
                // library.
                Dictionary<string, NestItem> FolderItems = new Dictionary<string, NestItem>();
                ILibraryItem R;
                string FolderName = null;
                // First pass: each folder gets a node that is a drop target, opens in its stored
                // Open state, and uses its name as Id.
                for (var I = 0; I < MyLibrary.FolderCount; I++)
                {
                    Folder = MyLibrary.GetFolder(I);
                    // The "Folder" icon name is what the rename, menu and delete code checks to
                    // tell folder nodes from item nodes.
                    Item = new NestItem("Folder", new LangText(Folder.Name));
                    Item.Menu = true;
                    Item.Open = Folder.Open;
                    Item.Id = Folder.Name;
                    Item.Object = Folder;
                    Item.AllowedKeyTypes = KeyControlTypes.Rename | KeyControlTypes.Menu;
                    Item.AllowDrop = true;
                    Item.DragEnter += NI_DragEnter;
                    Item.DragDrop += NI_DragDrop;
                    Item.DragLeave += NI_DragLeave;
                    DragItems.Add(Item);
                    Add(Item);
                    FolderItems.Add(Folder.Name, Item);
                    // Menu text is the folder name and the id is its index as text, for example
                    // "0" for the first folder.
                    MyFolderMenuItem.AddItem(new RenderMenuItem(Folder.Name, I.ToString(),
                        ImageManager.Get("Folder"), new VObjectString(OnFolderMenuPress)));
                    // Every item is checked against every folder, so this pass takes folders ×
                    // items steps. MyLibrary[J] returns the J-th item name, and indexing with that
                    // name returns the item.
                    for (var J = 0; J < MyLibrary.Count; J++)
                    {
                        FolderName = MyLibrary[J];
                        R = MyLibrary[FolderName];
                        if (R.Folder == Folder.Name && Allow(R))
                        {
                            // Items that cannot be renamed get a node without text.
                            if (!R.AllowRename)
                                Item = new NestItem(null);
                            else
                            {
                                Item = new NestItem(null, new LangText(FolderName));
                                if (R is IEditableObject)
                                {
                                    // The rename box is shifted by the row height times (ratio −
                                    // 1). For example, with a row height of 20 and a ratio of 1.5,
                                    // RenameAdjust is 10; with a ratio of exactly 1.0 it stays
                                    // unset.
                                    double D = ((IEditableObject)R).GetEditorImageRatio();
                                    if (D != 1.0)
                                        Item.RenameAdjust = (int)((double)Art.NestItemHeight * (D - 1.0));
                                }
                            }
                            Item.Id = FolderName;
                            Item.AllowedKeyTypes = KeyControlTypes.Rename | KeyControlTypes.Menu | KeyControlTypes.Button;
                            Item.Menu = true;
                            Item.AllowDrag = true;
                            // Setting State to the library is done only for items that contain
                            // images.
                            if (R.ContainsImages)
                                Item.State = MyLibrary;
                            Item.Object = R;
                            Add(FolderItems[R.Folder], Item);
                        }
                    }
                }
                // Second pass: items with no folder, or whose folder name matches no folder in the
                // library, are added at the top level, subject to the same Allow filter and node
                // settings as the first pass.
                for (var J = 0; J < MyLibrary.Count; J++)
                {
                    FolderName = MyLibrary[J];
                    R = MyLibrary[FolderName];
                    // An item whose folder was removed or renamed elsewhere still appears here
                    // instead of vanishing from the tree.
                    if (string.IsNullOrEmpty(R.Folder) || !FolderItems.ContainsKey(R.Folder))
                    {
                        if (Allow(R))
                        {
                            if (!R.AllowRename)
                                Item = new NestItem(null);
                            else
                            {
                                Item = new NestItem(null, new LangText(FolderName));
                                if (R is IEditableObject)
                                {
                                    double D = ((IEditableObject)R).GetEditorImageRatio();
                                    if (D != 1.0)
                                        Item.RenameAdjust = (int)((double)Art.NestItemHeight * (D - 1.0));
                                }
                            }
                            Item.Id = FolderName;
                            Item.Menu = true;
                            Item.AllowedKeyTypes = KeyControlTypes.Rename | KeyControlTypes.Menu | KeyControlTypes.Button;
                            Item.AllowDrag = true;
                            if (R.ContainsImages)
                                Item.State = MyLibrary;
                            Item.Object = R;
                            if (!string.IsNullOrEmpty(R.Folder) && FolderItems.ContainsKey(R.Folder))
                                Add(FolderItems[R.Folder], Item);
                            else
                                Add(Item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hides the drop marker once the drag leaves the folder node.
        /// </summary>
        private void NI_DragLeave(object sender)
        {
            ((NestItem)sender).ShowDrop = false;
        }
        /// <summary>
        /// Moves a dragged library item into the folder node it was dropped on by setting its
        /// Folder to the node's Id, which is the folder's name.
        /// </summary>
        private void NI_DragDrop(object sender, RenderDragEvent drgevent)
        {
            ((NestItem)sender).ShowDrop = false;
            // Only the first data format is read; anything that is not a NamedObject wrapping an
            // ILibraryItem is ignored.
            string[] Formats = drgevent.GetFormats();
            object A = drgevent.GetData(Formats[0]);
            object C = null;
            if (A is ZalneMex.CustomValues.NamedObject)
                C = ((ZalneMex.CustomValues.NamedObject)A).Object;
            if (C is ILibraryItem)
            {
                // Rendering is turned off while the item is moved and the tree is rebuilt.
                Controls.HostControl.Rendering = false;
                ((ILibraryItem)C).Folder = ((NestItem)sender).Id;
                LocalChange.Saved = false;
                Reload();
                Refresh();
                // The dropped item is selected only if its new folder is open, so a collapsed
                // folder's hidden child is not selected.
                for (int I = 0; I < MyLibrary.FolderCount; I++)
                    if (MyLibrary.GetFolder(I).Open &&
                        MyLibrary.GetFolder(I).Name == ((NestItem)sender).Id)
                        Select((ILibraryItem)C);
                Controls.HostControl.Rendering = true;
            }
        }
        /// <summary>
        /// Accepts a drag as a move and shows the drop marker only when the first data format
        /// carries a NamedObject that wraps an ILibraryItem.
        /// </summary>
        private void NI_DragEnter(object sender, RenderDragEvent drgevent)
        {
            string[] Formats = drgevent.GetFormats();
            object A = drgevent.GetData(Formats[0]);
            object C = null;
            if (A is ZalneMex.CustomValues.NamedObject)
                C = ((ZalneMex.CustomValues.NamedObject)A).Object;
            if (C is ILibraryItem)
            {
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }
        /// <summary>
        /// The library shown by the tree; assigning it rebuilds the tree.
        /// </summary>
        public DalraNia.Animation.Library Library
        {
            get { return MyLibrary; }
            set
            {
                // Assigning the same library again does nothing; assigning null empties the tree.
                if (MyLibrary != value)
                {
                    MyLibrary = value;
                    Reload();
                    Refresh();
                }
            }
        }
        private Library MyLibrary;
        #endregion
        /// <summary>
        /// Item, node and id targeted by the last popup, set in ShowMenu; the menu handlers act on
        /// these rather than on the current selection.
        /// </summary>
        private ILibraryItem CurrentItem;
        private NestItem CurrentNestItem;
        private string CurrentId;
        /// <summary>
        /// The MoveToFolder entry of the item popup, whose submenu Reload rebuilds.
        /// </summary>
        private RenderMenuItem MyFolderMenuItem;
        private bool MyIsTimeline;
        /// <summary>
        /// Backs CurrentFolderName; changed by selection, folder toggling and Reload.
        /// </summary>
        private string MyLastFolderName;
        /// <summary>
        /// Runs a menu command on the node it is given, without using the fields set by ShowMenu.
        /// It returns true when Rename starts or for Delete, whether or not anything was deleted,
        /// and false for Duplicate and for anything else.
        /// </summary>
        public override bool RunMenuId(NestItem Item, string Value)
        {
            switch (Value)
            {
                case "Duplicate":
                    ILibraryItem DupItem = ((ILibraryItem)Item.Object).Duplicate();
                    string DupName = MyLibrary.AddItem(DupItem);
                    Refresh();
                    Select(DupItem);
                    LocalChange.Saved = false;
                    if (OnStyle != null)
                        OnStyle(DupItem, DupName);
                    break;
                case "Rename":
                    // Text, TextBox and Link objects are not renamed here, and the method then
                    // returns false.
                    if (!(Item.Object is Text || Item.Object is TextBox || Item.Object is Link))
                    {
                        Item.StartRename();
                        return true;
                    }
                    break;
                case "Delete":
                    DialogResult R2 = DialogResult.Yes;
                    // Folders are deleted as in the folder popup: a prompt appears only if the
                    // folder has child nodes.
                    if (Item.Icon == "Folder")
                    {
                        if (Item.Count > 0)
                            R2 = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", Item.Id),
                                Lang.Get("Delete"), "Delete", MessageBoxButtons.YesNo);
                        if (R2 == DialogResult.Yes)
                        {
                            if (OnDelete != null)
                                OnDelete(Item.Object);
                            MyLibrary.RemoveFolder(Item.Id);
                            Refresh();
                            ZalneMex.GlobalChange.ChangeValue(MyLibrary, "Remove");
                            LocalChange.Saved = false;
                        }
                    }
                    else
                    {
                        // Items are deleted as in the item popup: OnInUse decides whether a prompt
                        // appears, and OnStyle gets nulls after the removal.
                        if (OnInUse == null || OnInUse((ILibraryItem)Item.Object))
                            R2 = MessageForm.Show(this, Lang.Get("LibraryDeleteWarning", Item.Id),
                                Lang.Get("Delete"), "Delete", MessageBoxButtons.YesNo);
                        else
                            R2 = DialogResult.Yes;
                        if (R2 == DialogResult.Yes)
                        {
                            if (OnDelete != null)
                                OnDelete(Item.Object);
                            MyLibrary.Remove(Item.Id);
                            if (OnStyle != null)
                                OnStyle(null, null);
                            Refresh();
                            ZalneMex.GlobalChange.ChangeValue(MyLibrary, "Remove");
                            LocalChange.Saved = false;
                        }
                    }
                    // Delete always reports the command as handled, even if the user answered No.
                    return true;
            }
            return false;
        }
    }
}
