namespace ZalneMex.Menus
{
    using ZalneMex.Controls;
    using ZalneMex.Forms;
    using ZalneMex.Help;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    /// <summary>
    /// The menu bar and toolbar of an editor window (RenderForm.ToolBar). Every item goes into the
    /// MenuBar; items with an image may also get a PushToolbarButton, and items of a drop group go
    /// into the popup of that group's drop button unless they are one of its favourites.
    /// </summary>
    public class MenuManager
    {
        private RenderForm MyParent;
        private MenuBar MyMenuBar;
        /// <summary>
        /// The order of addition is the toolbar order.
        /// </summary>
        private List<PushToolbarButton> MyButtons = new List<PushToolbarButton>();
        /// <summary>
        /// This holds the first button per id; Enable, SetCheck and Highlight act on that one only.
        /// </summary>
        private Dictionary<string, PushToolbarButton> MyButtonIds = new Dictionary<string, PushToolbarButton>();
        private Dictionary<string, PushToolbarButton> MyDrops = new Dictionary<string, PushToolbarButton>();
        /// <summary>
        /// These are the ids of drop items that also get a toolbar button.
        /// </summary>
        private List<string> MyFavs = new List<string>();
        private string MyRecentGroup;
        private int MyMenuHeight;
        private int MyMenuWidth;
        private int MyToolbarWidth;
        private int MyToolbarHeight;
        private Rectangle MyArea;
        /// <summary>
        /// Set while Arrange runs; setting bounds can raise SizeChanged and come back into Arrange.
        /// </summary>
        private bool MyArranging;

        public event VObjectString OnSelect;
        public event VObjectString OnSelectRecent;
        public event VEmpty OnHeightChanged;
        public event IntObjectString OnSearch;

        public MenuManager(RenderForm NewParent)
        {
            this.MyParent = NewParent;
            this.MyMenuBar = new MenuBar(NewParent);
            this.MyMenuBar.OnSelect += new VObjectString(this.MyMenuBar_OnSelect);
            this.MyMenuBar.OnSearch += new IntObjectString(this.MyMenuBar_OnSearch);
            // The menu bar can wrap onto more rows, which moves the toolbar.
            this.MyMenuBar.SizeChanged += new VObject(this.Layout_Changed);
            NewParent.Controls.Add(this.MyMenuBar);
            // Both events change the button size, so the toolbar is laid out again.
            ArtColors.OnToolbarIconsChanged += new VEmpty(this.ArtColors_OnToolbarIconsChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(this.ArtColors_OnToolbarIconsChanged);
        }

        #region Adding items

        /// <summary>
        /// Standard items under their usual ids; Move, Resize and Rotate bring their submenus of
        /// the ids MenuBar sends to the focused control.
        /// </summary>
        public PushToolbarButton Add(CommonMenus Item, string MenuGroup)
        {
            // The enum name serves as both the item id and the image name.
            string Id = Item.ToString();
            RenderImage Image = ImageManager.Get(Id);
            switch (Item)
            {
                case CommonMenus.New:
                    // The final flag is OnToolbar: only New, Open, Save, Undo and Redo get toolbar
                    // buttons here.
                    return this.Add("~New", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.N), true);
                case CommonMenus.Open:
                    return this.Add("~Open", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.O), true);
                case CommonMenus.Save:
                    return this.Add("~Save", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.S), true);
                case CommonMenus.SaveAs:
                    return this.Add("~SaveAs", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.Shift, Keys.S), false);
                case CommonMenus.Quit:
                    // Quit and Close show the Delete image; MyMenuBar_OnSelect closes the form for
                    // both.
                    return this.Add("~Quit", Id, null, ImageManager.Get("Delete"), MenuGroup, new ShortcutKey(Keys.Control, Keys.Q), false);
                case CommonMenus.Close:
                    return this.Add("~Close", Id, null, ImageManager.Get("Delete"), MenuGroup, new ShortcutKey(Keys.Control, Keys.W), false);
                case CommonMenus.Undo:
                    return this.Add("~Undo", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.Z), true);
                case CommonMenus.Redo:
                    // The second key goes to NewMacShortcut, so Redo is Ctrl+Y, or Ctrl+Shift+Z
                    // there.
                    return this.Add("~Redo", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.Control, Keys.Shift, Keys.Z), true);
                case CommonMenus.Cut:
                case CommonMenus.Copy:
                case CommonMenus.Paste:
                    // The keys stay with the focused control (text boxes use them), so the
                    // shortcut is only shown; a click sends the key to that control.
                    PushToolbarButton Button = this.Add("~" + Id, Id, null, Image, MenuGroup, default(ShortcutKey), false);
                    // The Add above put the item in MyMenuBar under Id, so the indexer finds it.
                    this.MyMenuBar[Id].Shortcut = (Item == CommonMenus.Cut) ? ShortcutKey.ControlX : ((Item == CommonMenus.Copy) ? ShortcutKey.ControlC : ShortcutKey.ControlV);
                    return Button;
                case CommonMenus.Duplicate:
                    return this.Add("~Duplicate", Id, null, ImageManager.Get("Copy"), MenuGroup, ShortcutKey.ControlD, false);
                case CommonMenus.SelectAll:
                    return this.Add("~SelectAll", Id, null, null, MenuGroup, new ShortcutKey(Keys.Control, Keys.A), false);
                case CommonMenus.Rename:
                    return this.Add("~Rename", Id, null, ImageManager.Get("InputText"), MenuGroup, new ShortcutKey(Keys.F2), false);
                case CommonMenus.Delete:
                    // Delete also answers Backspace as its second shortcut.
                    return this.Add("~Delete", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back), false);
                case CommonMenus.Move:
                    // Move, Resize and Rotate have no image, so they never get a toolbar button.
                    Button = this.Add("~Move", Id, null, null, MenuGroup, default(ShortcutKey), false);
                    this.AddSub("MoveLeft", Keys.Left);
                    this.AddSub("MoveRight", Keys.Right);
                    this.AddSub("MoveUp", Keys.Up);
                    this.AddSub("MoveDown", Keys.Down);
                    this.AddSub("MoveFastLeft", Keys.Shift, Keys.Left);
                    this.AddSub("MoveFastRight", Keys.Shift, Keys.Right);
                    this.AddSub("MoveFastUp", Keys.Shift, Keys.Up);
                    this.AddSub("MoveFastDown", Keys.Shift, Keys.Down);
                    return Button;
                case CommonMenus.Resize:
                    Button = this.Add("~Resize", Id, null, null, MenuGroup, default(ShortcutKey), false);
                    this.AddSub("IncreaseWidth", Keys.Shift, Keys.Alt, Keys.Right);
                    this.AddSub("DecreaseWidth", Keys.Shift, Keys.Alt, Keys.Left);
                    this.AddSub("IncreaseHeight", Keys.Shift, Keys.Alt, Keys.Down);
                    this.AddSub("DecreaseHeight", Keys.Shift, Keys.Alt, Keys.Up);
                    return Button;
                case CommonMenus.Rotate:
                    Button = this.Add("~Rotate", Id, null, null, MenuGroup, default(ShortcutKey), false);
                    this.AddSub("RotateClockwise", Keys.Control, Keys.Shift, Keys.OemPeriod);
                    this.AddSub("RotateAnticlockwise", Keys.Control, Keys.Shift, Keys.Oemcomma);
                    return Button;
                case CommonMenus.Transform:
                    return this.Add("~Transform", Id, null, Image, MenuGroup, new ShortcutKey(Keys.Control, Keys.T), false);
                case CommonMenus.Align:
                    // The align and distribute commands, one sub-item each; the form runs them on
                    // its selected frames and enables "Align" when there are two or more.
                    Button = this.Add("~Align", Id, null, Image, MenuGroup, default(ShortcutKey), false);
                    foreach (string Sub in new string[] { "AlignTops", "AlignLefts", "AlignRights", "AlignBottoms", "AlignVCenters", "AlignHCenters", "AlignHeights", "AlignWidths", "AlignSize", "AlignSpaceH", "AlignSpaceV", "AlignSpaceCentersH", "AlignSpaceCentersV", "AlignCenterH", "AlignCenterV" })
                    {
                        this.AddSub(Sub);
                    }
                    return Button;
                default:
                    return this.Add("~" + Id, Id, null, Image, MenuGroup, default(ShortcutKey), false);
            }
        }

        private void AddSub(string Id, params Keys[] Key)
        {
            // The parent submenu follows from the id prefix; any id not starting with Move, Rotate
            // or Align lands under ".Resize".
            string Parent = Id.StartsWith("Move") ? ".Move" : (Id.StartsWith("Rotate") ? ".Rotate" : (Id.StartsWith("Align") ? ".Align" : ".Resize"));
            // No keys means no shortcut; sub-items never go on the toolbar.
            this.Add("~" + Id, Id, null, null, Parent, Key.Length == 0 ? default(ShortcutKey) : new ShortcutKey(Key), false);
        }

        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup)
        {
            // Without a shortcut argument, the item goes on the toolbar whenever it has an image.
            return this.Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, default(ShortcutKey), default(ShortcutKey), true);
        }

        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut)
        {
            // The same key applies on every platform.
            return this.Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewShortcut, true);
        }

        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup, string DropId)
        {
            return this.Add(NewText, NewId, NewHelp, NewImage, MenuGroup, DropId, default(ShortcutKey), default(ShortcutKey), true);
        }

        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut, bool OnToolbar)
        {
            return this.Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewShortcut, OnToolbar);
        }

        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool OnToolbar)
        {
            return this.Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewMacShortcut, OnToolbar);
        }

        /// <summary>
        /// Adds the menu item and, when OnToolbar is set and there is an image, its toolbar button.
        /// With a DropId the button goes into that drop's popup instead, unless it is a favourite.
        /// Returns the button, or null when the item has none.
        /// </summary>
        public PushToolbarButton Add(string NewText, string NewId, string NewHelp, RenderImage NewImage, string MenuGroup, string DropId, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool OnToolbar)
        {
            // The menu item is always added, and before any button; RunItem relies on every button
            // id having one.
            this.MyMenuBar.Add(NewText, NewId, NewImage, MenuGroup, NewShortcut, NewMacShortcut);
            // A DropId not yet added with AddDrop is ignored and the item gets an ordinary button,
            // so drops must be added first.
            if (DropId != null && this.MyDrops.ContainsKey(DropId))
            {
                this.MyDrops[DropId].DropMenu.AddItem(new RenderMenuItem(NewText, NewId, NewImage, new VObjectString(this.RunItem)));
                // In a drop the caller's OnToolbar is ignored and only favourites get a button, so
                // SetFavs must run before the items are added.
                OnToolbar = this.MyFavs.Contains(NewId);
            }
            if (!OnToolbar || NewImage == null)
            {
                // An item in a drop popup still hands back a button for its caller's state (Hold).
                return DropId != null ? new PushToolbarButton() : null;
            }
            PushToolbarButton Button = new PushToolbarButton();
            Button.Id = NewId;
            Button.Text = new LangText(NewText);
            Button.Icon = NewImage;
            Button.Help = new LangText(NewHelp ?? NewText);
            Button.OnPress += new VPushToolbarButton(this.Button_OnPress);
            this.AddButton(Button);
            // A repeated id still gets a second button, but only the first one is tracked.
            if (!this.MyButtonIds.ContainsKey(NewId))
            {
                this.MyButtonIds.Add(NewId, Button);
            }
            return Button;
        }

        private void AddButton(PushToolbarButton Button)
        {
            this.MyButtons.Add(Button);
            this.MyParent.Controls.Add(Button);
            // Every new button lays the toolbar out again.
            this.Arrange();
        }

        public void AddCheckMenu(string NewText, string NewId, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool DefaultValue)
        {
            this.MyMenuBar.AddCheck(NewText, NewId, NewImage, MenuGroup, NewShortcut, NewMacShortcut, DefaultValue);
        }

        /// <summary>
        /// A toolbar button whose popup holds the items later added with this DropId.
        /// </summary>
        public void AddDrop(string DropId, string NewHelp)
        {
            PushToolbarButton Button = new PushToolbarButton();
            Button.Id = DropId;
            Button.Text = new LangText(NewHelp);
            Button.Help = new LangText(NewHelp);
            Button.DropMenu = new PopupMenu();
            // Dictionary.Add throws when a DropId is used twice.
            this.MyDrops.Add(DropId, Button);
            this.AddButton(Button);
        }

        /// <summary>
        /// The favourites of a drop group get their own toolbar buttons; the saved list under Key
        /// wins over the default list.
        /// </summary>
        public void SetFavs(string Key, string DefaultIds)
        {
            // The list is read from the setting "<Key>Favs". Ids are matched exactly, so spaces
            // after the commas become part of the ids. Each call appends to the list.
            this.MyFavs.AddRange(SoftwareSettings.GetString(Key + "Favs", DefaultIds).Split(','));
        }

        public void AddRecentList(string MenuGroup)
        {
            // The submenu id is always "RecentFiles"; MenuGroup only says where it sits.
            this.MyRecentGroup = "RecentFiles";
            this.MyMenuBar.Add("~Recent", this.MyRecentGroup, ImageManager.Get("Open"), MenuGroup, default(ShortcutKey), default(ShortcutKey));
            this.UpdateRecent();
        }

        /// <summary>
        /// Rebuilds the recent submenu from the settings Recent1 to Recent10.
        /// </summary>
        public void UpdateRecent()
        {
            // There is nothing to rebuild before AddRecentList has run.
            if (this.MyRecentGroup == null)
            {
                return;
            }
            RenderMenuItem Holder = this.MyMenuBar[this.MyRecentGroup];
            // The submenu is cleared first so files no longer listed disappear.
            Holder.Clear();
            for (int i = 1; i <= 10; i++)
            {
                string FileName = SoftwareSettings.GetString("Recent" + i);
                // Empty slots are skipped, so gaps in the numbering leave no blank entries.
                if (!string.IsNullOrEmpty(FileName))
                {
                    // The file name is both the text and the id handed to OnSelectRecent.
                    RenderMenuItem Item = new RenderMenuItem(FileName, FileName, null, new VObjectString(this.Recent_OnClick));
                    Item.ShowShortcut = false;
                    Holder.AddItem(Item);
                }
            }
            Holder.Enabled = Holder.IsSubMenu;
        }

        private void Recent_OnClick(object Sender, string FileName)
        {
            // Popups close before the handler runs.
            this.MyParent.HidePopups();
            if (this.OnSelectRecent != null)
            {
                this.OnSelectRecent(Sender, FileName);
            }
        }

        /// <summary>
        /// The help menu: the help window, the demos when asked for, and the about box.
        /// </summary>
        public void AddHelp(bool ShowDemos)
        {
            // Help uses F1 on every platform.
            this.MyMenuBar.Add("~Help", "Help", ImageManager.Get("Help"), "~Help", new ShortcutKey(Keys.F1), new ShortcutKey(Keys.F1));
            if (ShowDemos)
            {
                this.MyMenuBar.Add("~Demos", "Demos", null, "~Help", default(ShortcutKey), default(ShortcutKey));
            }
            this.MyMenuBar.Add("~About", "About", null, "~Help", default(ShortcutKey), default(ShortcutKey));
        }

        /// <summary>
        /// The help menu of the help window itself: contact and community links, which the form
        /// handles by id.
        /// </summary>
        public void AddBasicHelp()
        {
            string[] Ids = new string[] { "Drarevex", "Mail", "Forum", "Facebook", "Twitter", "Google+" };
            for (int i = 0; i < Ids.Length; i++)
            {
                this.MyMenuBar.Add(Ids[i], Ids[i], null, "~Help", default(ShortcutKey), default(ShortcutKey));
            }
        }

        public void AddSearch(bool TextSearch)
        {
            this.MyMenuBar.AddSearch(TextSearch);
        }

        public void Search(string Query)
        {
            this.MyMenuBar.Search(Query);
        }

        public void NextSearch()
        {
            this.MyMenuBar.NextSearch();
        }

        #endregion

        #region Running items

        public bool RunShortcut(ShortcutKey NewKey)
        {
            return this.MyMenuBar.RunShortcut(NewKey);
        }

        private void Button_OnPress(PushToolbarButton Button)
        {
            this.RunItem(Button, Button.Id);
        }

        /// <summary>
        /// A toolbar or drop click runs the menu item, so standard ids take MenuBar's route.
        /// </summary>
        private void RunItem(object Sender, string NewId)
        {
            // This closes a drop's popup before the item runs.
            this.MyParent.HidePopups();
            RenderMenuItem Item = this.MyMenuBar[NewId];
            // Disabled items ignore toolbar clicks just as they ignore menu clicks.
            if (Item.Enabled)
            {
                Item.OnClick(Item, NewId);
            }
        }

        private void MyMenuBar_OnSelect(object Sender, string NewId)
        {
            switch (NewId)
            {
                // These ids are handled here and never reach OnSelect.
                case "Quit":
                case "Close":
                    this.MyParent.Close();
                    return;
                case "Cut":
                case "Copy":
                case "Paste":
                    // The form sends the shown shortcut key to the focused control.
                    this.MyParent.RunCmdKey(this.MyMenuBar[NewId].Shortcut);
                    return;
                case "Help":
                    // The help is a resource named after the entry assembly: for an assembly named
                    // Editor the file is "Editor.Help.Help.xml" and the folder "Editor.Help".
                    string Name = Assembly.GetEntryAssembly().GetName().Name;
                    HelpForm.Show(Name + ".Help.Help.xml", Name + ".Help");
                    return;
                case "About":
                    CustomerFeedback.Create(true).ShowDialog(this.MyParent);
                    return;
            }
            if (this.OnSelect != null)
            {
                this.OnSelect(Sender, NewId);
            }
        }

        private int MyMenuBar_OnSearch(object Sender, string Query)
        {
            if (this.OnSearch != null)
            {
                return this.OnSearch(this, Query);
            }
            // With no handler the search reports 0.
            return 0;
        }

        public void Enable(string NewId, bool Value)
        {
            // An id missing from the menu or the toolbar is skipped there.
            if (this.MyMenuBar.ContainsId(NewId))
            {
                this.MyMenuBar[NewId].Enabled = Value;
            }
            if (this.MyButtonIds.ContainsKey(NewId))
            {
                this.MyButtonIds[NewId].Enabled = Value;
            }
        }

        public void SetCheck(string NewId, bool Value, bool Immediate)
        {
            if (this.MyMenuBar.ContainsId(NewId))
            {
                this.MyMenuBar[NewId].Checked = Value;
            }
            if (this.MyButtonIds.ContainsKey(NewId))
            {
                PushToolbarButton Button = this.MyButtonIds[NewId];
                Button.Hold = true;
                Button.HoldValue = Value;
                Button.Invalidate();
            }
        }

        public void Highlight(string NewId, bool Value)
        {
            if (this.MyButtonIds.ContainsKey(NewId))
            {
                this.MyButtonIds[NewId].Highlight = Value;
            }
        }

        #endregion

        #region Layout

        public int MenuHeight
        {
            get { return this.MyMenuHeight; }
        }

        public int MenuWidth
        {
            get { return this.MyMenuWidth; }
        }

        public int ToolbarWidth
        {
            get { return this.MyToolbarWidth; }
        }

        public int ToolbarHeight
        {
            get { return this.MyToolbarHeight; }
        }

        /// <summary>
        /// Places the menu bar and toolbar inside the form's client area. When maximized the menu
        /// bar moves into the title strip, so it takes no height and RenderForm keeps the title
        /// text clear of MenuWidth instead.
        /// </summary>
        public void AllowedBounds(Rectangle Area, bool Immediate)
        {
            this.MyArea = Area;
            this.Arrange();
        }

        private void Arrange()
        {
            if (this.MyArranging)
            {
                return;
            }
            this.MyArranging = true;
            Rectangle Area = this.MyArea;
            // The old sizes are kept so OnHeightChanged is raised only when a size really changed.
            int OldMenu = this.MyMenuHeight;
            int OldWidth = this.MyToolbarWidth;
            int OldHeight = this.MyToolbarHeight;
            // When maximized but not full screen, the menu bar sits in the title strip at half the
            // width and takes no height.
            if (this.MyParent.IsMaximized && !this.MyParent.Fullscreen)
            {
                // Math.Max keeps the width at least 1 for a very small area.
                this.MyMenuBar.Bounds = new Rectangle(0, 0, Math.Max(Area.Width / 2, 1), SystemInformation.TitleHeight);
                this.MyMenuWidth = this.MyMenuBar.ActualWidth;
                this.MyMenuHeight = 0;
            }
            else
            {
                this.MyMenuBar.Bounds = new Rectangle(Area.Left, Area.Top, Math.Max(Area.Width, 1), this.MyMenuBar.Height);
                this.MyMenuWidth = 0;
                this.MyMenuHeight = this.MyMenuBar.Height;
            }
            Size ButtonSize = PushToolbarButton.GetButtonSize();
            int Gap = 2;
            // "Left" and "Right" stack the buttons; "Bottom" and anything else lay them out in a
            // row.
            bool Vertical = (Art.ToolbarPosition == "Left") || (Art.ToolbarPosition == "Right");
            int X = Area.Left + Gap;
            // The toolbar starts below the menu bar; with the menu in the title strip that adds
            // nothing.
            int Y = Area.Top + this.MyMenuHeight + Gap;
            if (Art.ToolbarPosition == "Right")
            {
                // "Right" places a single column against the right edge.
                X = Area.Right - ButtonSize.Width - Gap;
            }
            else if (Art.ToolbarPosition == "Bottom")
            {
                Y = Area.Bottom - ButtonSize.Height - Gap;
            }
            for (int i = 0; i < this.MyButtons.Count; i++)
            {
                // The buttons touch, with no gap between them.
                this.MyButtons[i].Bounds = new Rectangle(X, Y, ButtonSize.Width, ButtonSize.Height);
                if (Vertical)
                {
                    Y += ButtonSize.Height;
                }
                else
                {
                    X += ButtonSize.Width;
                }
            }
            // The toolbar's thickness is a button plus a gap on each side, e.g. 24 + 2 + 2 = 28;
            // it is zero when there are no buttons.
            this.MyToolbarWidth = (Vertical && this.MyButtons.Count > 0) ? ButtonSize.Width + Gap + Gap : 0;
            this.MyToolbarHeight = (!Vertical && this.MyButtons.Count > 0) ? ButtonSize.Height + Gap + Gap : 0;
            // The flag is cleared before the event, so a handler that calls AllowedBounds gets a
            // real layout.
            this.MyArranging = false;
            if ((OldMenu != this.MyMenuHeight || OldWidth != this.MyToolbarWidth || OldHeight != this.MyToolbarHeight) && this.OnHeightChanged != null)
            {
                this.OnHeightChanged();
            }
        }

        /// <summary>
        /// The menu bar wraps onto more rows when it gets narrower, which moves the toolbar.
        /// </summary>
        private void Layout_Changed(object Sender)
        {
            // This only applies to a menu bar in its own row whose height changed; in the title
            // strip it takes no height.
            if (this.MyMenuHeight != 0 && this.MyMenuHeight != this.MyMenuBar.Height)
            {
                this.Arrange();
            }
        }

        private void ArtColors_OnToolbarIconsChanged()
        {
            this.Arrange();
        }

        #endregion
    }
}
