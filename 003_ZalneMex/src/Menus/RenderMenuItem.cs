/*
 * Holds one popup menu entry: language text, id, optional image, click callback, shortcut, and the
 * checked, enabled and visible flags. Adding a child through AddItem lazily gives the entry its
 * own PopupMenu, which makes it a submenu entry and sets the child's Parent. When enabled, such an
 * entry then draws an arrow instead of the check mark and shortcut. Render paints the entry into a
 * row according to hover, selection and press, and ShowSubMenu opens the child popup on a host
 * form. Every constructor subscribes the entry so that its text refreshes on language changes.
 */
namespace ZalneMex.Menus
{
    using ZalneMex.Controls;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    public class RenderMenuItem
    {
        /// <summary>
        /// Each constructor adds its E argument here; MenuBar passes its press handlers.
        /// </summary>
        public VObjectString OnClick;
        private RenderImage MyImage;
        private PopupMenu MySubMenu;
        public string URL;
        public string Id;
        public bool MyChecked;
        private LangText MyText;
        private ShortcutKey MyShortcut = new ShortcutKey();
        public bool MyVisible = true;
        public bool MyEnabled = true;
        public bool MyShowShortcut = true;
        /// <summary>
        /// Set on the child by AddItem; MenuBar's RunShortcut reads it to block items whose parent
        /// is disabled.
        /// </summary>
        private RenderMenuItem MyParent = null;

        public RenderMenuItem(string NewText, string NewId, RenderImage NewImage, VObjectString E)
        {
            this.Text = new LangText(NewText);
            this.Id = NewId;
            this.MyImage = NewImage;
            this.OnClick += E;
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        public RenderMenuItem(string NewText, string NewId, RenderImage NewImage, VObjectString E, ShortcutKey NewShortcut)
        {
            this.Id = NewId;
            this.Text = new LangText(NewText);
            this.MyImage = NewImage;
            this.Shortcut = NewShortcut;
            this.OnClick += E;
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        /// <summary>
        /// Keeps only the shortcut for the current platform.
        /// </summary>
        public RenderMenuItem(string NewText, string NewId, RenderImage NewImage, VObjectString E, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut)
        {
            this.Id = NewId;
            this.Text = new LangText(NewText);
            this.MyImage = NewImage;
            if (Tools.IsRunningOnMac)
            {
                this.Shortcut = NewMacShortcut;
            }
            else
            {
                this.Shortcut = NewShortcut;
            }
            this.OnClick += E;
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        /// <summary>
        /// The submenu is created when the first child is added.
        /// </summary>
        public void AddItem(RenderMenuItem NewItem)
        {
            if (this.MySubMenu == null)
            {
                this.MySubMenu = new PopupMenu();
            }
            NewItem.Parent = this;
            this.MySubMenu.AddItem(NewItem);
        }

        /// <summary>
        /// Dropping the submenu turns this back into a plain entry; the former children keep their
        /// Parent link to it.
        /// </summary>
        public void Clear()
        {
            this.MySubMenu = null;
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.MyText.Refresh();
        }

        /// <summary>
        /// Lays out one row: an icon square 75% of the row height at x 2, the text after it, and a
        /// shortcut strip 88 px wide ending 2 px from the right. For Bounds 200 by 20 the gap is 1
        /// and the icon is 15 px at Top + 2. The text then starts at x 19 and is 200 - 26 - SWid
        /// wide.
        /// </summary>
        public void Render(RenderGraphics Canvas, Rectangle Bounds, bool Over, bool Selected, bool Press)
        {
            int gap = (int) (Bounds.Height * 0.05);
            int ISize = (int) (Bounds.Height * 0.75);
            Rectangle rectangle = new Rectangle(2, Bounds.Top + ((Bounds.Height - ISize) / 2), ISize, ISize);
            // SWid is the width reserved on the right: 90 by default, 2 with no shortcut, or the
            // measured shortcut width when the shortcut will be drawn. SRect is fixed before SWid
            // changes, so the strip itself stays 88 wide.
            int SWid = 90;
            Rectangle SRect = new Rectangle((Bounds.Width - SWid) - 0, Bounds.Top + ((int) ((Bounds.Height - Art.TextHeight) / 2f)), (SWid - 0) - 2, (int) Art.TextHeight);
            if (this.Shortcut.IsEmpty)
            {
                SWid = 2;
            }
            else if ((this.MySubMenu == null) && this.ShowShortcut)
            {
                ShortcutKey shortcut = this.Shortcut;
                if (!shortcut.IsEmpty)
                {
                    SWid = ShortcutArt.GetWidth(this.Shortcut, SRect);
                }
            }
            // Pressed wins over selected, which wins over hovered; a row in none of these states
            // gets no background.
            if (this.Enabled)
            {
                if (Press)
                {
                    Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Pressed);
                }
                else if (Selected)
                {
                    Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Focus);
                }
                else if (Over)
                {
                    Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Over);
                }
                if (this.Image != null)
                {
                    Canvas.DrawImage(this.Image, rectangle);
                }
                Art.DrawTextInCenterLeft(Canvas, (string)this.Text, Art.TextHeight * 0.9f, ArtColors.GetTextBrush((Over == true) ? true : Selected, Press, !this.Enabled), new Rectangle((ISize + 4) + 0, Bounds.Top + gap, ((Bounds.Width - 0) - 26) - SWid, (Bounds.Height - gap) - gap));
                if (this.MySubMenu != null)
                {
                    // The arrow fills a square as wide as the row is high at the right edge, inset
                    // by three gaps. At height 20 that is 14 by 14, starting 17 px from the right.
                    int ArrowGap = gap * 3;
                    Rectangle ArrowRect = new Rectangle((Bounds.Right - Bounds.Height) + ArrowGap, Bounds.Top + ArrowGap, (Bounds.Height - ArrowGap) - ArrowGap, (Bounds.Height - ArrowGap) - ArrowGap);
                    Canvas.FillPath(ArtColors.GetTextBrush((Over == true) ? true : Selected, Press, !this.Enabled), ArtSymbols.Get(Symbols.Right, ArrowRect));
                }
                else
                {
                    if (this.Checked)
                    {
                        // The check mark sits just after the text, so the measured text width is
                        // capped to the room left before the shortcut area.
                        int TextWid = (int) Canvas.MeasureString((string) this.Text, Art.GetFont(((Art.TextHeight * 0.9f))), 0x7d0, Art.SFormat).Width;
                        if (TextWid > (((Bounds.Width - ISize) - 4) - SWid))
                        {
                            TextWid = ((Bounds.Width - ISize) - 4) - SWid;
                        }
                        // The mark is 45% of the row height and vertically centered.
                        int CheckWidth = (int) (Bounds.Height * 0.45);
                        if (Over || Press)
                        {
                            Art.DrawCheck(Canvas, true, new Rectangle((ISize + 5) + TextWid, Bounds.Top + ((Bounds.Height - CheckWidth) / 2), CheckWidth, CheckWidth), ArtColors.GetTextBrush((Over == true) ? true : Selected, Press, !this.Enabled));
                        }
                        else
                        {
                            Art.DrawCheck(Canvas, true, new Rectangle((ISize + 5) + TextWid, Bounds.Top + ((Bounds.Height - CheckWidth) / 2), CheckWidth, CheckWidth), false);
                        }
                    }
                    // Shortcuts are drawn only for entries without children that have ShowShortcut
                    // set.
                    if (this.ShowShortcut && !this.Shortcut.IsEmpty)
                    {
                        ShortcutArt.Draw(Canvas, this.MyShortcut, SRect, ArtColors.GetShortcutTextBrush((Over == true) ? true : Selected, Press, !this.Enabled), ArtColors.CurrentGUI.GetAdjustBrush(100));
                    }
                }
            }
            else
            {
                // A disabled entry gets no background, arrow or check, and its text starts at a
                // fixed x of 24 in the disabled brush.
                if (this.Image != null)
                {
                    Art.DrawImageDisabled(Canvas, this.Image, rectangle);
                }
                Art.DrawTextInCenterLeft(Canvas, (string)this.Text, Art.TextHeight * 0.9f, ArtColors.DisabledTextBrush, new Rectangle(24, Bounds.Top + gap, (Bounds.Width - 26) - SWid, (Bounds.Height - gap) - gap));
                if (this.MySubMenu == null)
                {
                    if (this.ShowShortcut && !this.Shortcut.IsEmpty)
                    {
                        ShortcutArt.Draw(Canvas, this.MyShortcut, SRect, ArtColors.DisabledTextBrush, RenderBrush.Transparent);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an entry without children.
        /// </summary>
        public void ShowSubMenu(RenderForm NewHost, Rectangle VisibleBounds, Point NewLocation)
        {
            if (this.MySubMenu != null)
            {
                NewHost.ShowPopup(this.MySubMenu, VisibleBounds, NewLocation);
            }
        }

        public bool Checked
        {
            get
            {
                return this.MyChecked;
            }
            set
            {
                this.MyChecked = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.MyEnabled;
            }
            set
            {
                this.MyEnabled = value;
            }
        }

        public RenderImage Image
        {
            get
            {
                return this.MyImage;
            }
            set
            {
                this.MyImage = value;
            }
        }

        public bool IsSubMenu
        {
            get
            {
                return (this.MySubMenu != null);
            }
        }

        public RenderMenuItem Parent
        {
            get
            {
                return this.MyParent;
            }
            set
            {
                this.MyParent = value;
            }
        }

        public ShortcutKey Shortcut
        {
            get
            {
                return this.MyShortcut;
            }
            set
            {
                this.MyShortcut = value;
            }
        }

        public bool ShowShortcut
        {
            get
            {
                return this.MyShowShortcut;
            }
            set
            {
                this.MyShowShortcut = value;
            }
        }

        public LangText Text
        {
            get
            {
                return this.MyText;
            }
            set
            {
                this.MyText = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.MyVisible;
            }
            set
            {
                this.MyVisible = value;
            }
        }
    }
}
