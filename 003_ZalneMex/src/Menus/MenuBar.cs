/*
 * Builds and lays out an application menu bar. The bar holds a row of top-level PushMenuButton
 * groups, each owning a popup of RenderMenuItem entries, plus an optional search box. Add and
 * AddCheck create a group button the first time its name is seen, register every item by id in
 * Items, and map the current platform's shortcut to that id. RunShortcut later resolves keys
 * through those maps, and menu clicks arrive through OnMenuPress or OnCheckMenuPress. Editing
 * commands with a fixed set of ids are first offered to the focused control chain by
 * RunStandardId, and only unhandled ids reach OnSelect. Language and interface-size changes resize
 * the buttons and rerun the wrapping layout in OnResize.
 */
namespace ZalneMex.Menus
{
    using ZalneMex.Controls;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class MenuBar : RenderControl
    {
        /// <summary>
        /// Layout and Alt+digit order: group buttons and the search box in the order they were
        /// added, where index i answers Alt+(i+1) for the first nine.
        /// </summary>
        private List<RenderControl> MyButtons = new List<RenderControl>();
        /// <summary>
        /// Group buttons keyed by id, which for buttons made by Add and AddCheck is also the group
        /// name.
        /// </summary>
        private Dictionary<string, PushMenuButton> MyHButtons = new Dictionary<string, PushMenuButton>();
        /// <summary>
        /// Every item added through Add or AddCheck, keyed by id; Dictionary.Add makes a repeated
        /// id throw ArgumentException.
        /// </summary>
        private Dictionary<string, RenderMenuItem> Items = new Dictionary<string, RenderMenuItem>();
        /// <summary>
        /// Shortcut to item id for plain items, which raise OnSelect; only the key for the current
        /// platform is stored.
        /// </summary>
        private Dictionary<ShortcutKey, string> Shortcuts = new Dictionary<ShortcutKey, string>();
        /// <summary>
        /// Shortcut to item id for check items, which toggle a saved setting instead of raising
        /// OnSelect.
        /// </summary>
        private Dictionary<ShortcutKey, string> CheckShortcuts = new Dictionary<ShortcutKey, string>();
        /// <summary>
        /// Null until AddSearch runs; Search and FocusSearch need it, while NextSearch checks for
        /// it.
        /// </summary>
        private Search MySearch;
        /// <summary>
        /// Right-click menu that picks the toolbar icon style; its three items sit at indexes 0 to
        /// 2 in the order the constructor adds them.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();
        /// <summary>
        /// Form whose maximized state and icon shift the first row in OnResize.
        /// </summary>
        private RenderForm MyParent;

        /// <summary>
        /// Relays the search box's query with this bar as sender; the int result goes back to the
        /// box.
        /// </summary>
        public event IntObjectString OnSearch;

        public event VObjectInt OnShowSearch;

        public event VObjectString OnSelect;

        public MenuBar(RenderForm NewParent)
        {
            this.MyParent = NewParent;
            // Both handlers rescale the group buttons and then lay them out again.
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
            // These item ids match ToolbarIcons member names, because OnIconMenuPress parses the
            // id with Enum.Parse.
            this.MyMenu.AddItem(new RenderMenuItem("~IconsBigText", "IconsBigText", null, new VObjectString(this.OnIconMenuPress)));
            this.MyMenu.AddItem(new RenderMenuItem("~IconsBigNoText", "IconsBigNoText", null, new VObjectString(this.OnIconMenuPress)));
            this.MyMenu.AddItem(new RenderMenuItem("~IconsSmallNoText", "IconsSmallNoText", null, new VObjectString(this.OnIconMenuPress)));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id; ContainsId can test first.
        /// </summary>
        public RenderMenuItem this[string NewId]
        {
            get
            {
                return this.Items[NewId];
            }
        }

        /// <summary>
        /// Adds a plain item. A group that starts with a dot nests the item under the existing item
        /// whose id is the rest of the name, so ".Export" puts it in the submenu of item "Export",
        /// which must already be in Items. Any other group names a top-level button, created on
        /// first use with the group as both text and id.
        /// </summary>
        public void Add(string NewText, string NewId, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut)
        {
            RenderMenuItem Item = new RenderMenuItem(NewText, NewId, NewImage, new VObjectString(this.OnMenuPress));
            if (MenuGroup.StartsWith("."))
            {
                // RenderMenuItem.AddItem creates the submenu on the first child and sets Parent,
                // which RunShortcut checks to see whether the parent is enabled.
                this.Items[MenuGroup.Substring(1)].AddItem(Item);
            }
            else
            {
                PushMenuButton b = null;
                if (!this.MyHButtons.ContainsKey(MenuGroup))
                {
                    b = this.AddButton(MenuGroup, MenuGroup, null);
                }
                else
                {
                    b = this.MyHButtons[MenuGroup];
                }
                b.Menu.AddItem(Item);
            }
            // The shortcut for the current platform decides whether any shortcut is registered,
            // as in AddCheck.
            if (Tools.IsRunningOnMac ? !NewMacShortcut.IsEmpty : !NewShortcut.IsEmpty)
            {
                Item.ShowShortcut = true;
                if (Tools.IsRunningOnMac)
                {
                    Item.Shortcut = NewMacShortcut;
                    // Dictionary.Add throws ArgumentException if this key already maps a plain
                    // item.
                    this.Shortcuts.Add(NewMacShortcut, NewId);
                }
                else
                {
                    Item.Shortcut = NewShortcut;
                    this.Shortcuts.Add(NewShortcut, NewId);
                }
            }
            this.Items.Add(NewId, Item);
        }

        /// <summary>
        /// Sizes the button from its text: the width is 10 plus 0.6 text heights per character,
        /// capped at 140, and the height is 1.6 text heights. With TextHeight 12, "File" gives 10 +
        /// 4 × 7.2 = 38.8, so 38 by 19; a 30-character name would reach 226 and is cut to 140.
        /// </summary>
        public void AddButton(PushMenuButton NewButton)
        {
            NewButton.Size = new Size((int) Math.Min(140.0, 10.0 + (NewButton.Text.Text.Length * (Art.TextHeight * 0.6))), (int) (Art.TextHeight * 1.6));
            this.MyButtons.Add(NewButton);
            this.MyHButtons.Add(NewButton.Id, NewButton);
            base.Controls.Add(NewButton);
            // Count already includes this button, so the first one gets "Alt+1", matching the
            // digit handling in RunShortcut.
            NewButton.Help = new LangText("Alt+" + this.MyButtons.Count);
        }

        /// <summary>
        /// Adds a toggle item to a top-level group that is created on first use. Unlike Add, a
        /// group name starting with a dot is used as a button name here, not as nesting.
        /// </summary>
        public void AddCheck(string NewText, string NewId, RenderImage NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool DefaultValue)
        {
            PushMenuButton Holder = null;
            if (!this.MyHButtons.ContainsKey(MenuGroup))
            {
                Holder = this.AddButton(MenuGroup, MenuGroup, null);
            }
            else
            {
                Holder = this.MyHButtons[MenuGroup];
            }
            RenderMenuItem Item = new RenderMenuItem(NewText, NewId, NewImage, new VObjectString(this.OnCheckMenuPress));
            // The initial check comes from the saved setting named by the item id, falling back to
            // DefaultValue.
            bool value = SoftwareSettings.GetBoolean(NewId, DefaultValue);
            if (value)
            {
                Item.Checked = true;
            }
            Holder.Menu.AddItem(Item);
            if (Tools.IsRunningOnMac)
            {
                if (!NewMacShortcut.IsEmpty)
                {
                    Item.ShowShortcut = true;
                    Item.Shortcut = NewMacShortcut;
                    this.CheckShortcuts.Add(NewMacShortcut, NewId);
                }
            }
            else if (!NewShortcut.IsEmpty)
            {
                Item.ShowShortcut = true;
                Item.Shortcut = NewShortcut;
                this.CheckShortcuts.Add(NewShortcut, NewId);
            }
            this.Items.Add(NewId, Item);
        }

        /// <summary>
        /// Creates a group button whose text and help are wrapped in LangText. Help is set after
        /// AddButton, so it replaces the Alt+N hint.
        /// </summary>
        public PushMenuButton AddButton(string NewText, string NewId, string NewHelp)
        {
            PushMenuButton NewButton = new PushMenuButton();
            NewButton.Text = new LangText(NewText);
            NewButton.Id = NewId;
            this.AddButton(NewButton);
            NewButton.Help = new LangText(NewHelp);
            return NewButton;
        }

        /// <summary>
        /// The search box joins MyButtons, so it is laid out after the buttons added so far. It
        /// takes up an Alt+digit index, but that digit opens nothing because the box is not a
        /// PushMenuButton.
        /// </summary>
        public void AddSearch(bool TextSearch)
        {
            this.MySearch = new Search(TextSearch);
            base.Controls.Add(this.MySearch);
            this.MyButtons.Add(this.MySearch);
            this.MySearch.OnSearch += new IntObjectString(this.MySearch_OnSearch);
            this.MySearch.OnShowSearch += new VObjectInt(this.MySearch_OnShowSearch);
        }

        /// <summary>
        /// Distance from the first entry's left edge to the last entry's right edge, in the order
        /// they were added; 0 when there are no entries.
        /// </summary>
        public int ActualWidth
        {
            get
            {
                if (this.MyButtons.Count == 0)
                {
                    return 0;
                }
                return (this.MyButtons[this.MyButtons.Count - 1].Right - this.MyButtons[0].Left);
            }
        }

        public bool ContainsId(string NewId)
        {
            return this.Items.ContainsKey(NewId);
        }

        public void Search(string Query)
        {
            this.MySearch.RunSearch(Query);
        }

        public void FocusSearch()
        {
            this.MySearch.Focus();
        }

        /// <summary>
        /// Reloads each button's text for the new language, resizes it with the same formula as
        /// AddButton, and then lays the bar out again.
        /// </summary>
        private void DalreTo_OnLanguageChanged()
        {
            for (int i = 0; i < this.MyButtons.Count; i++)
            {
                if (this.MyButtons[i] is PushMenuButton)
                {
                    LangText NewText = ((PushMenuButton) this.MyButtons[i]).Text;
                    NewText.Refresh();
                    this.MyButtons[i].Size = new Size((int) Math.Min(140.0, 10.0 + (NewText.Text.Length * (Art.TextHeight * 0.6))), (int) (Art.TextHeight * 1.6));
                }
            }
            this.OnResize();
        }

        /// <summary>
        /// Only TextHeight has changed here, so the text is kept and just the sizes are recomputed.
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            for (int i = 0; i < this.MyButtons.Count; i++)
            {
                if (this.MyButtons[i] is PushMenuButton)
                {
                    LangText NewText = ((PushMenuButton) this.MyButtons[i]).Text;
                    this.MyButtons[i].Size = new Size((int) Math.Min(140.0, 10.0 + (NewText.Text.Length * (Art.TextHeight * 0.6))), (int) (Art.TextHeight * 1.6));
                }
            }
            this.OnResize();
        }

        /// <summary>
        /// Passes on the search box's int with this bar as sender; the box's own sender argument is
        /// dropped.
        /// </summary>
        private void MySearch_OnShowSearch(object Value1, int Value2)
        {
            if (this.OnShowSearch != null)
            {
                this.OnShowSearch(this, Value2);
            }
        }

        /// <summary>
        /// Returns the subscriber's result, or 0 when none is attached.
        /// </summary>
        private int MySearch_OnSearch(object Value1, string Value2)
        {
            if (this.OnSearch != null)
            {
                return this.OnSearch(this, Value2);
            }
            return 0;
        }

        public void NextSearch()
        {
            if (this.MySearch != null)
            {
                this.MySearch.NextSearch();
            }
        }

        /// <summary>
        /// Flips the check, saves it at once under the item id, then announces the id through
        /// GlobalChange. Sender must be the RenderMenuItem itself, as the cast requires;
        /// RunShortcut passes the item directly.
        /// </summary>
        private void OnCheckMenuPress(object Sender, string NewId)
        {
            RenderMenuItem Item = (RenderMenuItem) Sender;
            Item.Checked = !Item.Checked;
            SoftwareSettings.SetBoolean(NewId, Item.Checked);
            SoftwareSettings.Save();
            GlobalChange.ChangeValue(null, NewId);
        }

        private void OnIconMenuPress(object Sender, string Id)
        {
            // Rendering on the form is paused while the icon style changes and resumes after the
            // setting is saved.
            this.FindForm().Rendering = false;
            // Throws for an id that is not a ToolbarIcons member name.
            ArtColors.ToolbarIcons = (ToolbarIcons) Enum.Parse(typeof(ToolbarIcons), Id);
            SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
            SoftwareSettings.Save();
            this.FindForm().Rendering = true;
        }

        /// <summary>
        /// Standard editing ids go to the focused control chain first. OnSelect fires for those ids
        /// only when no control handles them, and it fires for every other id.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            if (!this.RunStandardId(NewId) && (this.OnSelect != null))
            {
                this.OnSelect(Sender, NewId);
            }
        }

        /// <summary>
        /// A right click released inside the bar opens the icon style menu with the current style
        /// checked.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Rectangle Bounds = new Rectangle(0, 0, base.Width, base.Height);
                if (Bounds.Contains(e.Location))
                {
                    string id = ArtColors.ToolbarIcons.ToString();
                    this.MyMenu[0].Checked = id == "IconsBigText";
                    this.MyMenu[1].Checked = id == "IconsBigNoText";
                    this.MyMenu[2].Checked = id == "IconsSmallNoText";
                    base.Controls.HostControl.ShowPopup(this.MyMenu, this, new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Flow layout: entries sit side by side from x = 1 with no gap between them. An entry that
        /// would pass the right edge less the 1 px gap starts a new row below the tallest entry of
        /// the previous row. For Width 100 and three entries 40 wide and 19 high, the first two go
        /// at x 1 and 41; the third needs 81 + 40 + 1 = 122 &gt; 100, so it wraps to (1, 21), and
        /// the bar height becomes 21 + 19 + 1 = 41.
        /// </summary>
        protected override void OnResize()
        {
            int gap = 1;
            int x = gap;
            int y = gap;
            // When the form is maximized off Mac and shows an icon, the first row starts after a
            // square the title height wide plus Art.Gap.
            if (this.MyParent.IsMaximized && !Tools.IsRunningOnMac)
            {
                if ((this.MyParent.Icon != null) && this.MyParent.ShowIcon)
                {
                    x += SystemInformation.TitleHeight + Art.Gap;
                }
                if (Tools.IsRunningOnMac)
                {
                    x += 0x40;
                    if (this.MyParent.IsMinimizable)
                    {
                        x += 0x20;
                    }
                    x += Art.Gap;
                }
            }
            int MaxHeight = 0;
            for (int i = 0; i < this.MyButtons.Count; i++)
            {
                if (((x + this.MyButtons[i].Width) + gap) > base.Width)
                {
                    x = gap;
                    y += MaxHeight + gap;
                    MaxHeight = 0;
                }
                this.MyButtons[i].Location = new Point(x, y);
                x += this.MyButtons[i].Width;
                if (MaxHeight < this.MyButtons[i].Height)
                {
                    MaxHeight = this.MyButtons[i].Height;
                }
            }
            // The bar's height follows its content, so every extra row makes it taller.
            base.Height = (y + MaxHeight) + gap;
        }

        /// <summary>
        /// Returns true when a plain shortcut matches an enabled item, whether a control or
        /// OnSelect handles it. A disabled item, or one whose parent item is disabled, returns
        /// false. Check shortcuts toggle their item and Alt+1 to Alt+9 open a group menu, but both
        /// of those paths return false.
        /// </summary>
        public bool RunShortcut(ShortcutKey NewKey)
        {
            if (this.Shortcuts.ContainsKey(NewKey))
            {
                RenderMenuItem Item = this.Items[this.Shortcuts[NewKey]];
                if (!Item.Enabled)
                {
                    return false;
                }
                if (((Item.Parent != null) && (Item.Parent != null)) && !Item.Parent.Enabled)
                {
                    return false;
                }
                if (!this.RunStandardId(Item.Id) && (this.OnSelect != null))
                {
                    // Open popups are closed before the selection is raised.
                    RenderForm f = this.FindForm();
                    if (f != null)
                    {
                        f.HidePopups();
                    }
                    this.OnSelect(Item, Item.Id);
                }
                return true;
            }
            if (this.CheckShortcuts.ContainsKey(NewKey))
            {
                RenderMenuItem Item = this.Items[this.CheckShortcuts[NewKey]];
                this.OnCheckMenuPress(Item, Item.Id);
            }
            else if ((!NewKey.IsEmpty && (NewKey.Key.Length == 2)) && (NewKey.Key[0] == Keys.Alt))
            {
                // Alt plus a top-row or keypad digit N opens the menu of MyButtons[N - 1], so
                // Alt+3 and Alt+NumPad3 both open the third entry.
                int i;
                Keys[] PressKeys = new Keys[] { Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9 };
                Keys[] PressKeys2 = new Keys[] { Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9 };
                for (i = 0; (i < PressKeys2.Length) && (i < this.MyButtons.Count); i++)
                {
                    if (((this.MyButtons[i] is PushMenuButton) && ((NewKey.Key[1] == PressKeys2[i]) || (NewKey.Key[1] == PressKeys[i]))) && (this.MyButtons[i] is PushMenuButton))
                    {
                        ((PushMenuButton) this.MyButtons[i]).ShowMenu();
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a fixed set of editing and navigation ids by offering them to controls; any
        /// other id returns false at once.
        /// </summary>
        private bool RunStandardId(string NewId)
        {
            bool DidRun = false;
            if ((NewId == "Delete") || (NewId == "MoveLeft") || (NewId == "MoveRight") || (NewId == "MoveUp")
                || (NewId == "MoveDown") || (NewId == "MoveFastLeft") || (NewId == "MoveFastRight") || (NewId == "MoveFastUp")
                || (NewId == "MoveFastDown") || (NewId == "PageUp") || (NewId == "PageDown") || (NewId == "IncreaseWidth")
                || (NewId == "DecreaseWidth") || (NewId == "IncreaseHeight") || (NewId == "DecreaseHeight") || (NewId == "RotateClockwise")
                || (NewId == "RotateAnticlockwise") || (NewId == "Rename") || (NewId == "Duplicate") || (NewId == "SelectAll")
                || (NewId == "SelectNone") || (NewId == "Undo") || (NewId == "Redo"))
            {
                RenderForm f = this.FindForm();
                // While the form has popups open, the search starts from the popup's active
                // control instead.
                RenderControl CurrentControl = Tools.ActiveControl;
                if ((f != null) && f.HasPopups)
                {
                    CurrentControl = Tools.ActivePopupControl;
                }
                // Walks up the parent chain and returns true at the first IKeyControl that accepts
                // the id.
                while (CurrentControl != null)
                {
                    if (CurrentControl is IKeyControl)
                    {
                        DidRun = ((IKeyControl) CurrentControl).RunShortcut(NewId);
                        if (DidRun)
                        {
                            return true;
                        }
                    }
                    // At the edge of a popup, where the parent lies outside it, the search stops
                    // with false and the host control is not tried.
                    if (CurrentControl.InPopup && ((CurrentControl.Parent != null) && !CurrentControl.Parent.InPopup))
                    {
                        return false;
                    }
                    CurrentControl = CurrentControl.Parent;
                }
                // Once the chain runs out, the host control gets the last chance.
                if (this.Controls.HostControl is IKeyControl)
                {
                    DidRun = ((IKeyControl) this.Controls.HostControl).RunShortcut(NewId);
                    if (DidRun)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
