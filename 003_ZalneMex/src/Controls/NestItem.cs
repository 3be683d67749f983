namespace ZalneMex.Controls
{
    using ZalneMex.CustomValues;
    using ZalneMex.Languages;
    using ZalneMex.Menus;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// One row of a Nest: a folder that opens and closes, or an item with an icon or an editable
    /// object's preview. It can be chosen, renamed in place, dragged and given a menu. Nest places
    /// every row, at any depth, in its own Controls and sets Bounds and Visible.
    /// </summary>
    public class NestItem : RenderControl, IKeyControl
    {
        private List<NestItem> MyItems = new List<NestItem>();
        private LangText MyText;
        private string MyIcon;
        private bool MyOpen;
        private bool MyOver;
        private bool MyChosen;
        private bool MyShowDrop;
        /// <summary>
        /// (-1, -1) means no press is pending. A mouse down sets it; starting a drag or releasing
        /// the button clears it.
        /// </summary>
        private Point MyDownPoint = new Point(-1, -1);
        private TextBoxPlus MyRename;
        private KeyControlTypes MyAllowedKeyTypes = KeyControlTypes.None;

        public string Id;
        public object Object;
        public object State;
        public bool Menu;
        public int RenameAdjust;
        public Additions Addition = Additions.None;
        public bool ManualChoose;
        public bool ManualAllowMultiChoose;

        public event VNestItem OnFocus;
        public event VNestItem OnClick;
        public event VNestItem OnOpenChanged;
        public event VNestItem OnMenu;
        public event VNestItemXY OnRightClick;
        public event StringNestItemString OnRenamed;
        public event BoolNestItemString OnMenuId;

        /// <summary>
        /// A row built without text has no label, so StartRename does nothing for it.
        /// </summary>
        public NestItem(string NewIcon)
        {
            this.MyIcon = NewIcon;
            this.Selectable = true;
            this.Cursor = RenderCursor.Hand;
        }

        public NestItem(string NewIcon, LangText NewText) : this(NewIcon)
        {
            this.MyText = NewText;
        }

        #region Tree

        public void Add(NestItem NewItem)
        {
            this.MyItems.Add(NewItem);
        }

        public int Count
        {
            get { return this.MyItems.Count; }
        }

        public NestItem this[int Index]
        {
            get { return this.MyItems[Index]; }
        }

        /// <summary>
        /// Setting it in code raises nothing; a user toggle raises OnOpenChanged so Nest arranges
        /// the rows again.
        /// </summary>
        public bool Open
        {
            get { return this.MyOpen; }
            set
            {
                this.MyOpen = value;
                this.Invalidate();
            }
        }

        private bool IsFolder
        {
            // An icon named "Folder" makes a row a folder even with no children, so an empty
            // folder still gets its arrow.
            get { return (this.MyItems.Count > 0) || (this.MyIcon == "Folder"); }
        }

        private void ToggleOpen()
        {
            // The Open setter raises nothing, so the event is raised here for user toggles only.
            this.Open = !this.Open;
            if (this.OnOpenChanged != null)
            {
                this.OnOpenChanged(this);
            }
        }

        #endregion

        #region Values

        public LangText Text
        {
            get { return this.MyText; }
            set
            {
                this.MyText = value;
                this.Invalidate();
            }
        }

        public string Icon
        {
            get { return this.MyIcon; }
            set
            {
                this.MyIcon = value;
                this.Invalidate();
            }
        }

        public KeyControlTypes AllowedKeyTypes
        {
            get { return this.MyAllowedKeyTypes; }
            set { this.MyAllowedKeyTypes = value; }
        }

        public bool ShowDrop
        {
            get { return this.MyShowDrop; }
            set
            {
                this.MyShowDrop = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// An object that implements INestChoose keeps the choice itself; otherwise the row does.
        /// </summary>
        public bool Chosen
        {
            get
            {
                if (this.Object is INestChoose)
                {
                    return ((INestChoose) this.Object).Chosen;
                }
                return this.MyChosen;
            }
            set
            {
                if (this.Object is INestChoose)
                {
                    ((INestChoose) this.Object).Chosen = value;
                }
                else
                {
                    this.MyChosen = value;
                }
                this.Invalidate();
            }
        }

        private bool CanChoose
        {
            get { return (this.Object is INestChoose) || this.ManualChoose; }
        }

        private bool AllowMultiChoose
        {
            get
            {
                if (this.Object is INestChoose)
                {
                    return ((INestChoose) this.Object).AllowMultiChoose;
                }
                return this.ManualAllowMultiChoose;
            }
        }

        public override void Refresh()
        {
            this.MyText.Refresh();
            this.Invalidate();
        }

        #endregion

        #region Actions

        /// <summary>
        /// A click on the arrow of a folder opens or closes it. Any other click chooses the row
        /// (a multi-choose row toggles) and raises OnClick.
        /// </summary>
        private void Choose()
        {
            if (this.CanChoose)
            {
                // A multi-choose row only toggles itself and leaves every other row as it is.
                if (this.AllowMultiChoose)
                {
                    this.Chosen = !this.Chosen;
                }
                else
                {
                    this.Chosen = true;
                    // A single choice is passed to the Nest only when the Nest is the direct
                    // parent.
                    if (this.Parent is Nest)
                    {
                        ((Nest) this.Parent).NewChoice(this);
                    }
                }
            }
            // OnClick is raised even for a row that cannot be chosen.
            if (this.OnClick != null)
            {
                this.OnClick(this);
            }
        }

        /// <summary>
        /// Opens a text box over the label; Return accepts the name through OnRenamed, whose
        /// answer becomes the new text, and Escape cancels. A row without a label (an item that
        /// cannot be renamed) has nothing to rename.
        /// </summary>
        public void StartRename()
        {
            // This guard stops a second text box from opening and skips rows that have no label.
            if (this.MyRename != null || this.MyText == null)
            {
                return;
            }
            this.MyRename = new TextBoxPlus();
            this.MyRename.Text = (string) this.MyText ?? "";
            Rectangle Box = this.GetTextBox();
            // The box is at least 20 pixels wide and is inset 1 pixel at the top and bottom.
            this.MyRename.Bounds = new Rectangle(Box.Left, 1, Math.Max(Box.Width, 20), this.Height - 2);
            this.MyRename.OnEnterPressed += new VObject(this.MyRename_OnEnterPressed);
            this.MyRename.OnEscapePressed += new VObject(this.MyRename_OnEscapePressed);
            // Losing focus accepts the name, just as Return does.
            this.MyRename.LostFocus += new VObject(this.MyRename_OnEnterPressed);
            this.Controls.Add(this.MyRename);
            this.MyRename.Focus();
            this.MyRename.SelectAll();
            this.Invalidate();
        }

        private void MyRename_OnEnterPressed(object Sender)
        {
            this.StopRename(true);
        }

        private void MyRename_OnEscapePressed(object Sender)
        {
            this.StopRename(false);
        }

        private void StopRename(bool Accept)
        {
            TextBoxPlus Box = this.MyRename;
            if (Box == null)
            {
                return;
            }
            // MyRename is cleared and LostFocus unhooked before the box is removed. The focus loss
            // caused by the removal, or by Focus below, then finds no box and cannot run
            // StopRename a second time.
            this.MyRename = null;
            Box.LostFocus -= new VObject(this.MyRename_OnEnterPressed);
            this.Controls.Remove(Box);
            string NewName = Box.Text;
            // An unchanged name raises nothing. OnRenamed may return a different name to use, or
            // null to keep the old text.
            if (Accept && NewName != (string) this.MyText)
            {
                if (this.OnRenamed != null)
                {
                    NewName = this.OnRenamed(this, NewName);
                }
                if (NewName != null)
                {
                    this.MyText = new LangText(NewName);
                }
            }
            // Focus returns to the row so keyboard navigation carries on from it.
            this.Focus();
            this.Invalidate();
        }

        private void ShowMenu()
        {
            if (this.Menu && this.OnMenu != null)
            {
                this.OnMenu(this);
            }
        }

        /// <summary>
        /// Moves the focus to the next or previous visible row of the same Nest.
        /// </summary>
        private bool FocusNext(int Step)
        {
            if (this.Parent == null)
            {
                return false;
            }
            // The parent holds the rows of every depth in display order, so stepping through this
            // list walks the visible tree.
            ControlList List = this.Parent.Controls;
            int Index = -1;
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i] == this)
                {
                    Index = i;
                }
            }
            // Hidden rows, such as those inside closed folders, are skipped. Running off either
            // end returns false so the key goes unhandled.
            for (int i = Index + Step; i >= 0 && i < List.Count; i += Step)
            {
                if (List[i] is NestItem && List[i].Visible)
                {
                    List[i].Focus();
                    return true;
                }
            }
            return false;
        }

        public bool RunShortcut(string NewId)
        {
            switch (NewId)
            {
                case "Rename":
                    // Rename works only when AllowedKeyTypes includes the Rename flag. Otherwise
                    // the id falls through to OnMenuId.
                    if ((this.MyAllowedKeyTypes & KeyControlTypes.Rename) == KeyControlTypes.Rename)
                    {
                        this.StartRename();
                        return true;
                    }
                    break;
                case "MoveUp":
                    return this.FocusNext(-1);
                case "MoveDown":
                    return this.FocusNext(1);
                case "MoveLeft":
                    // Left closes an open folder and Right opens a closed one. In any other state
                    // the id goes on to OnMenuId.
                    if (this.IsFolder && this.Open)
                    {
                        this.ToggleOpen();
                        return true;
                    }
                    break;
                case "MoveRight":
                    if (this.IsFolder && !this.Open)
                    {
                        this.ToggleOpen();
                        return true;
                    }
                    break;
            }
            // Ids this row does not handle go to OnMenuId. Without a handler they count as
            // unhandled.
            if (this.OnMenuId != null)
            {
                return this.OnMenuId(this, NewId);
            }
            return false;
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // While the rename box is open, keys are left unhandled here so the text box receives
            // them.
            if (this.MyRename != null)
            {
                return false;
            }
            // Return opens or closes a folder, and chooses an item that is not a folder.
            if (keyData.IsReturn)
            {
                if (this.IsFolder)
                {
                    this.ToggleOpen();
                }
                else
                {
                    this.Choose();
                }
                return true;
            }
            if (keyData.IsApps)
            {
                this.ShowMenu();
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        #endregion

        #region Mouse and focus

        public override void OnMouseDown(RenderMouseEvent e)
        {
            this.MyDownPoint = e.Location;
            this.Focus();
        }

        public override void OnMouseMove(RenderMouseEvent e)
        {
            // A press that moves a few pixels starts a drag of the row.
            if (this.AllowDrag && this.MyDownPoint.X >= 0 && e.Button == MouseButtons.Left && (Math.Abs(e.X - this.MyDownPoint.X) + Math.Abs(e.Y - this.MyDownPoint.Y)) > 6)
            {
                // The press is cleared so one press starts at most one drag, and the mouse up that
                // follows does nothing. The distance is summed over both axes: 4 pixels right and
                // 3 down make 7, which starts a drag.
                this.MyDownPoint = new Point(-1, -1);
                NamedObject Data = new NamedObject(this.Id, this.Object);
                // Spare carries the source row along with its Id and Object.
                Data.Spare = this;
                this.DoDragDrop(Data, DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // Only a release that follows a press on this row counts. Releasing outside the row
            // cancels.
            bool Pressed = this.MyDownPoint.X >= 0;
            this.MyDownPoint = new Point(-1, -1);
            if (!Pressed || !new Rectangle(0, 0, this.Width, this.Height).Contains(e.Location))
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                if (this.OnRightClick != null)
                {
                    this.OnRightClick(this, e.X, e.Y);
                }
            }
            else if (this.IsFolder && e.X < this.Height)
            {
                this.ToggleOpen();
            }
            else
            {
                this.Choose();
            }
        }

        public override void OnDoubleClick()
        {
            if (this.IsFolder)
            {
                this.ToggleOpen();
            }
        }

        public override void OnMouseEnter()
        {
            this.MyOver = true;
            this.Invalidate();
        }

        public override void OnMouseLeave()
        {
            this.MyOver = false;
            this.Invalidate();
        }

        protected override void OnGotFocus()
        {
            this.Invalidate();
            if (this.OnFocus != null)
            {
                this.OnFocus(this);
            }
        }

        protected override void OnLostFocus()
        {
            this.Invalidate();
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Where the label goes: after the folder arrow and the icon, shifted by RenameAdjust for
        /// previews that are wider than square.
        /// </summary>
        private Rectangle GetTextBox()
        {
            // A folder arrow takes a square the size of the row height; without one the label
            // starts 2 pixels in. With a row height of 20, a folder with an icon and no
            // RenameAdjust, the label starts at 20 + 22 = 42. Its width is Width - 42 - 20, which
            // leaves the right-hand square for the addition.
            int X = this.IsFolder ? this.Height : 2;
            if (this.MyIcon != null || this.Object is IEditableObject)
            {
                X += this.Height + 2;
            }
            X += this.RenameAdjust;
            return new Rectangle(X, 0, this.Width - X - this.Height, this.Height);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle Box = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            bool Chosen = this.Chosen;
            // Fill priority is chosen first, then focused, then hovered.
            if (Chosen)
            {
                Art.FillRoundRectangle(e.Graphics, ArtColors.HighlightBrush, Box, 0.2f);
            }
            else if (this.Focused)
            {
                Art.FillRoundRectangle(e.Graphics, ArtColors.FocusBrush, Box, 0.2f);
            }
            else if (this.MyOver)
            {
                Art.FillRoundRectangle(e.Graphics, ArtColors.OverBrush, Box, 0.2f);
            }
            if (this.MyShowDrop)
            {
                e.Graphics.DrawRectangle(Art.DropPen, Box);
            }
            RenderBrush TextBrush = Chosen ? ArtColors.HighlightTextBrush : ArtColors.GetTextBrush(this.MyOver, false, !this.Enabled);
            int X = 2;
            if (this.IsFolder)
            {
                // The arrow is half the row height and is centred in the left square.
                int Side = this.Height / 2;
                e.Graphics.FillPath(TextBrush, ArtSymbols.Get(this.MyOpen ? Symbols.DownDelta : Symbols.RightDelta, new Rectangle((this.Height - Side) / 2, (this.Height - Side) / 2, Side, Side)));
                X = this.Height;
            }
            if (this.Object is IEditableObject)
            {
                ((IEditableObject) this.Object).RenderPreview(e.Graphics, new Rectangle(X, 0, this.Width - X - this.Height, this.Height), (string) this.MyText, this.Id, TextBrush, this.State);
            }
            else
            {
                if (this.MyIcon != null)
                {
                    RenderImage Image = ImageManager.Get(this.MyIcon);
                    if (Image != null)
                    {
                        Art.DrawImageInCentre(e.Graphics, Image, new Rectangle(X, 2, this.Height - 4, this.Height - 4));
                    }
                }
                // The label is not drawn while the rename box covers it.
                if (this.MyRename == null)
                {
                    Art.DrawTextInCenterLeft(e.Graphics, (string) this.MyText, Art.TextHeight, TextBrush, this.GetTextBox());
                }
            }
            if (this.Addition != Additions.None)
            {
                // The addition is drawn in the right-hand square, the space GetTextBox keeps free.
                Art.DrawAddition(e.Graphics, this.Addition, new Rectangle(this.Width - this.Height, 0, this.Height, this.Height));
            }
            base.OnRender(e);
        }

        #endregion

        public override void Dispose()
        {
            // This only drops the references to the children. Each child still sits in the Nest's
            // Controls and is not disposed here.
            this.MyItems.Clear();
            base.Dispose();
        }
    }
}
