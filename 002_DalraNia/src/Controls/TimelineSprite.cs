/*
 * Draws one sprite as a row in the timeline's sprite list and lets the user edit it there. The row
 * shows the sprite's icon or library preview, has a drop-down button for its context menu, and
 * accepts other rows dragged onto it to reorder sprites within or across layers. Editing state is
 * shared through LocalChange.Get(MyMovie): the selected frame, the selected layer, the current
 * time and the undo log. Moves, deletes, duplicates and time shifts record an undo entry before
 * changing the layer or frames. Batches of changes turn the host form's Rendering off and back on
 * around them. The row is kept up to date through the static GlobalChange.OnValueChanged event,
 * which Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Menus;
using ZalneMex.Forms;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using DalraNia.Animation;
using DalraNia.Forms;
using System.Drawing.Drawing2D;

namespace DalraNia.Controls
{
    /// <summary>
    /// One row per sprite. It implements IKeyControl through AllowedKeyTypes and RunShortcut, which
    /// handle Copy, Paste, Delete and Duplicate shortcuts by id.
    /// </summary>
    internal class TimelineSprite : RenderControl, IKeyControl
    {
        /// <summary>
        /// Child button at the row's right edge, placed by OnResize. Clicking it selects a frame
        /// and opens MySpriteMenu; dragging it starts the same drag as dragging the row.
        /// </summary>
        private FlatButton MyMenuButton = new FlatButton();
        /// <summary>
        /// ShowSpriteMenu addresses items by position, so the order of AddItem calls in the
        /// constructor sets the meaning of each index.
        /// </summary>
        private PopupMenu MySpriteMenu = new PopupMenu();
        private string MyIcon;
        private bool MyPressed;
        private bool MyOver;
        /// <summary>
        /// This sprite's position in its layer, starting at -1 until the owner assigns it.
        /// SpriteMover, Delete and the drop target math use it as the list index for undo and
        /// insertion.
        /// </summary>
        private int MyIndex = -1;
        /// <summary>
        /// Set while a valid sprite is dragged over this row; OnRender then draws the drop line
        /// along the bottom.
        /// </summary>
        private bool MyShowDrop;
        /// <summary>
        /// True when the folder submenu was added to the menu. That extra item pushes Lock, Hidden
        /// and Delete one index later.
        /// </summary>
        private bool MyHasLayers;
        /// <summary>
        /// Pointer position at mouse-down. OnMouseMove measures the drag threshold from it.
        /// </summary>
        private Point GrabPoint;

        /// <summary>
        /// Ctrl+Alt+Right and Ctrl+Alt+Left are matched against the full shortcut before modifiers
        /// are stripped below, because after stripping they can't be told apart from the bare arrow
        /// keys.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (keyData == ShortcutKey.ControlAltRight)
            {
                InsertTime();
                return true;
            }
            else if (keyData == ShortcutKey.ControlAltLeft)
            {
                RemoveTime();
                return true;
            }

            // Modifiers are removed from a duplicate so the first plain key can be read. Whether
            // Control (or the left Windows key) is down is then read live from KeyboardInfo
            // instead.
            keyData = keyData.Duplicate();
            keyData.RemoveModifiers();

            Keys MyKeys = keyData.GetFirstKey();
            bool modifiers = KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin);
            switch (MyKeys)
            {
                case Keys.C:
                    if (modifiers)
                    {
                        // Selected frames are put on the clipboard as XML under a custom format
                        // name. A failure is reported in a message box, and true is still
                        // returned, so the key counts as handled either way.
                        try { Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml()); }
                        catch (Exception error) { MessageForm.Show(this, error.Message, Lang.Get("Error"), "Error"); }
                        return true;
                    }
                    break;
                // Paste is only raised to OnPasteFrames listeners, and only when the custom
                // clipboard format is present. The case then breaks to return false, so the key is
                // reported as unhandled.
                case Keys.V:
                    if (modifiers && Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
                        OnPasteFrames();
                    break;
            }
            return false;
        }

        /// <summary>
        /// Invalidates only when the value actually changes, so repeated drag-over updates don't
        /// cause repaints.
        /// </summary>
        public bool ShowDrop
        {
            get
            {
                return this.MyShowDrop;
            }
            set
            {
                if (this.MyShowDrop != value)
                {
                    this.MyShowDrop = value;
                    Invalidate();
                }
            }
        }

        public override void OnDragLeave()
        {
            this.ShowDrop = false;
        }

        /// <summary>
        /// Only the first data format offered is read. A drag is accepted only when it carries a
        /// NamedObject wrapping a Sprite other than this row's own sprite; otherwise Effect is left
        /// unchanged and no drop line is shown.
        /// </summary>
        public override void OnDragEnter(RenderDragEvent drgevent)
        {
            string[] MyFormats = drgevent.GetFormats();
            object B = drgevent.GetData(MyFormats[0]);
            object D = null;
            if (B is NamedObject) D = ((NamedObject)B).Object;
            if (D is Sprite && D != (object)this.Sprite)
            {
                drgevent.Effect = DragDropEffects.Move;
                this.ShowDrop = true;
            }
        }

        /// <summary>
        /// Repeats OnDragEnter's checks, then moves the dragged sprite so it lands just below this
        /// row. Rendering is suspended while the layers change.
        /// </summary>
        public override void OnDragDrop(RenderDragEvent drgevent)
        {
            RenderForm MyForm = this.Controls.HostControl;
            if (MyForm != null) MyForm.Rendering = false;

            this.ShowDrop = false;
            string[] MyFormats = drgevent.GetFormats();
            object B = drgevent.GetData(MyFormats[0]);
            object D = null;
            if (B is NamedObject) D = ((NamedObject)B).Object;
            if (D is Sprite && D != (object)this.Sprite)
            {
                Sprite MovingSprite = (Sprite)D;
                Layer OldParent = MovingSprite.Parent;
                // Finds the sprite's current position by reference in its old layer. OldIndex
                // stays -1 if the sprite isn't found.
                int OldIndex = -1;
                for (int i = 0; i < OldParent.Count; i++)
                {
                    if (OldParent[i] == (object)MovingSprite)
                    {
                        OldIndex = i;
                        break;
                    }
                }
                // The target is the slot after this row. In the same layer, removing the sprite
                // from an earlier slot shifts later items up by one, so the target drops by one.
                // Example: sprite at 1 dropped on the row at Index 3 gives DragIndex 4, which
                // becomes 3. After removal the target row sits at 2, so inserting at 3 puts the
                // sprite right after it.
                int DragIndex = Index + 1;
                if (MovingSprite.ParentItem == (object)this.Sprite.Parent && DragIndex > OldIndex)
                    DragIndex--;

                // Undo is recorded with both layers and both indices before the remove and the
                // add, so it can restore the original slot.
                LocalChange.Get(MyMovie).Undo.MoveFolderItem(OldParent, this.Sprite.Parent, OldIndex, DragIndex, MovingSprite);
                OldParent.RemoveSprite(MovingSprite);
                MovingSprite.ParentItem = this.Sprite.Parent;
                this.Sprite.Parent.AddSprite(DragIndex, MovingSprite);
            }

            if (MyForm != null) MyForm.Rendering = true;
            base.OnDragDrop(drgevent);
        }

        /// <summary>
        /// Handles a MoveToFolder submenu item. The item's Id is the scene layer index written as
        /// text in the constructor. The sprite is moved to the top (index 0) of that layer, and
        /// undo records its current Index as the source.
        /// </summary>
        private void OnFolderMenuPress(object Sender, string NewId)
        {
            RenderMenuItem MyItem = (RenderMenuItem)Sender;
            int newParent = Tools.ToInt(MyItem.Id);

            Sprite MovingSprite = this.Sprite;
            Layer OldLayer = MovingSprite.Parent;
            Layer NewLayer = MyMovie.CurrentScene[newParent];
            LocalChange.Get(MyMovie).Undo.MoveFolderItem(OldLayer, NewLayer, Index, 0, MovingSprite);
            OldLayer.RemoveSprite(MovingSprite);
            MovingSprite.ParentItem = NewLayer;
            NewLayer.AddSprite(0, MovingSprite);
        }

        public int Index
        {
            get
            {
                return MyIndex;
            }
            set
            {
                MyIndex = value;
            }
        }

        /// <summary>
        /// Receives every global change in the program and filters for the ones this row draws.
        /// ScriptId or ItemName changes on this sprite rebuild the tooltip text. Any other change
        /// to this sprite, any "Value" property change, or any library item change triggers a
        /// repaint. A library removal that leaves this sprite's item missing also repaints, so the
        /// missing-item outline appears.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value1 == (object)MySprite && (Value2 == "ScriptId" || Value2 == "ItemName"))
            {
                // Update field since needs to be up to date when editing name
                if (MySprite != null && this.Tip == null)  Tip = new RenderTooltip(new LangText(MySprite.ScriptId), new LangText(MySprite.ItemName));
                else if (MySprite != null && this.Tip != null)
                {
                    this.Tip.Title = new LangText(this.MySprite.ScriptId);
                    this.Tip.Text = new LangText(this.MySprite.ItemName);
                }
                Invalidate();
            }
            else if (Value1 == (object)MySprite || Value2 == "Value")
                this.Invalidate();
            else if (Value1 is ILibraryItem)
                this.Invalidate();
            else if (Value1 is Library && Value2 == "Remove" && !MyMovie.Library.Contains(MySprite.ItemName))
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// The setter only swaps the reference. The menu, the folder list and the tooltip built in
        /// the constructor are not rebuilt.
        /// </summary>
        public Sprite Sprite
        {
            get
            {
                return MySprite;
            }
            set
            {
                MySprite = value;
            }
        }
        private Sprite MySprite;
        /// <summary>
        /// Key used with LocalChange.Get to reach the shared editing state (selection, time, undo)
        /// for this movie.
        /// </summary>
        private ISceneHolder MyMovie;

        /// <summary>
        /// Exists only when the current scene has more than one layer at construction time.
        /// </summary>
        private RenderMenuItem MyFolderMenuItem;
        /// <summary>
        /// Builds the fixed menu, subscribes to global changes, and enables drop. It needs
        /// MyMovie.CurrentScene and NewSprite.Parent to be non-null, since both are read here.
        /// </summary>
        public TimelineSprite(ISceneHolder NewMovie, Sprite NewSprite)
        {
            MyMovie = NewMovie;
            MySprite = NewSprite;
            Selectable = true;
            IsSolid = true;
            MyMenuButton.Symbol = ZalneMex.Utilities.Symbols.Down;
            MyMenuButton.Arrangement = ButtonArrangements.Left;
            MyMenuButton.Click += MyMenuButton_Click;
            MyMenuButton.Drag += MyMenuButton_Drag;
            Controls.Add(MyMenuButton);

            // A static event holds a reference to this row until Dispose removes the handler.
            ZalneMex.GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;

            // Indices 0 to 12 are always in this order: BringToFront, MoveForward, MoveBackward,
            // SendToBack, Edit, Duplicate, CopyFrames, PasteFrames, IncreaseTime, DecreaseTime,
            // InsertTime, RemoveTime, Swap.
            MySpriteMenu.AddItem(new RenderMenuItem("~BringToFront", "BringToFront", ImageManager.Get("Top"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Oemplus)));
            MySpriteMenu.AddItem(new RenderMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.OemMinus)));
            MySpriteMenu.AddItem(new RenderMenuItem("~SendToBack", "SendToBack", ImageManager.Get("Bottom"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~Edit", "Edit", ImageManager.Get("Edit"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.D)));
            MySpriteMenu.AddItem(new RenderMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.C)));
            MySpriteMenu.AddItem(new RenderMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.V)));
            MySpriteMenu.AddItem(new RenderMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Right)));
            MySpriteMenu.AddItem(new RenderMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Left)));
            MySpriteMenu.AddItem(new RenderMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Alt, Keys.Right)));
            MySpriteMenu.AddItem(new RenderMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Control, Keys.Alt, Keys.Left)));
            MySpriteMenu.AddItem(new RenderMenuItem("~Swap", "Swap", ImageManager.Get("Swap"), new VObjectString(OnSpriteMenuPress)));
            // The folder submenu lists every layer except the sprite's own and the locked ones,
            // using the layer index as the item id. It is built once here, so it reflects the
            // scene's layers at construction.
            if (MyMovie.CurrentScene.LayerCount > 1)
            {
                MyFolderMenuItem = new RenderMenuItem("~MoveToFolder", "MoveToFolder", ImageManager.Get("AddFolder"), new VObjectString(OnSpriteMenuPress));
                for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                {
                    if (MyMovie.CurrentScene[i] != NewSprite.Parent && !MyMovie.CurrentScene[i].Lock)
                    {
                        MyHasLayers = true;
                        MyFolderMenuItem.AddItem(new RenderMenuItem(MyMovie.CurrentScene[i].Name, i.ToString(), ImageManager.Get("Folder"), new VObjectString(this.OnFolderMenuPress)));
                    }
                }
                // The submenu is added only when it has at least one target. When added, it takes
                // index 13.
                if (MyHasLayers)
                {
                    MySpriteMenu.AddItem(MyFolderMenuItem);
                }
            }
            MySpriteMenu.AddItem(new RenderMenuItem("~Lock", "Lock", ImageManager.Get("Lock"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~Hidden", "Hidden", ImageManager.Get("Eye"), new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
            AllowDrop = true;

            // The tooltip shows ScriptId as title and ItemName as text.
            // GlobalChange_OnValueChanged refreshes it when either changes.
            if (MySprite != null) 
                Tip = new RenderTooltip(new LangText(MySprite.ScriptId), new LangText(MySprite.ItemName));
        }

        #region OnUnload
        /// <summary>
        /// Removes the global handler so the static event no longer references this row after
        /// disposal. Removing a new delegate with the same target and method detaches the original
        /// subscription.
        /// </summary>
        public override void Dispose()
        {
            ZalneMex.GlobalChange.OnValueChanged -= new VObjectString(this.GlobalChange_OnValueChanged);
            MyMenuButton.Click -= new VObject(this.MyMenuButton_Click);
            base.Dispose();
        }
        #endregion OnUnload

        #region Events
        /// <summary>
        /// Raised after IncreaseTime or DecreaseTime moves the selected frame, so the owner can lay
        /// out frames again.
        /// </summary>
        public event VEmpty OnFramesChanged;
        /// <summary>
        /// Raised for paste requests from the key handler, the menu and RunShortcut. The owner does
        /// the actual paste.
        /// </summary>
        public event VEmpty OnPasteFrames;
        /// <summary>
        /// Raised by the Edit menu item with this row's sprite.
        /// </summary>
        public event VSprite OnEditSprite;

        /// <summary>
        /// If no frame of this sprite is selected, selects the last frame in list order whose Time
        /// is at or before the current time. Example: frames at 0, 10 and 20 with time 15 select
        /// the frame at 10. If every frame is later, the selection becomes null. Locked or hidden
        /// sprites skip this step. The menu then opens at the button's centre.
        /// </summary>
        private void MyMenuButton_Click(object Value)
        {
            if (!Sprite.Lock && !Sprite.Hidden)
            {
                if (LocalChange.Get(MyMovie).SelectedFrame == null || LocalChange.Get(MyMovie).SelectedFrame.Parent != Sprite)
                {
                    if (Sprite.Count > 0)
                    {
                        Frame MyFrame = null;
                        for (int j = 0; j < Sprite.Count; j++)
                        {
                            if (Sprite[j].Time <= LocalChange.Get(MyMovie).Time)
                            {
                                MyFrame = Sprite[j];
                            }
                        }
                        LocalChange.Get(MyMovie).SelectedFrame = MyFrame;
                        Invalidate();
                    }
                }
            }
            ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
        }

        /// <summary>
        /// Sets SelectedLayer first, because the visibility checks below, and later SpriteMover and
        /// the menu's Delete, read it. Returns without changes when the row is hidden.
        /// </summary>
        private void ShowSpriteMenu(int X, int Y)
        {
            if (!Visible) { return; }
            if (Sprite == null) LocalChange.Get(MyMovie).SelectedLayer = null;
            else LocalChange.Get(MyMovie).SelectedLayer = Sprite.Parent;
            bool MyLock = (Sprite == null || Sprite.Lock);
            bool MyHidden = (Sprite == null || Sprite.Hidden);
            // BringToFront shows when the sprite isn't already at 0. MoveForward shows only when
            // Index is above 1.
            MySpriteMenu[0].Visible = (Index != 0);
            MySpriteMenu[1].Visible = Index > 1;

            // Without a layer, MoveBackward, SendToBack and CopyFrames are hidden; Duplicate
            // depends only on the lock.
            if (LocalChange.Get(MyMovie).SelectedLayer == null)
            {
                MySpriteMenu[2].Visible = false;
                MySpriteMenu[3].Visible = false;
                MySpriteMenu[5].Visible = !MyLock;
                MySpriteMenu[6].Visible = false;
            }
            else
            {
                // MoveBackward shows when Index is below Count-2, SendToBack when the sprite isn't
                // already last. CopyFrames also needs a selected frame.
                MySpriteMenu[2].Visible = Index < LocalChange.Get(MyMovie).SelectedLayer.Count - 2;
                MySpriteMenu[3].Visible = Index != LocalChange.Get(MyMovie).SelectedLayer.Count - 1;
                MySpriteMenu[5].Visible = !MyLock;
                MySpriteMenu[6].Visible = !MyLock && LocalChange.Get(MyMovie).SelectedFrame != null;
            }
            // InsertTime and RemoveTime (10 and 11) show only for unlocked sprites that use the
            // timeline.
            bool MyUseTimeline = (Sprite != null) && Sprite.UseTimeline;
            MySpriteMenu[10].Visible = MyLock ? false : MyUseTimeline;
            MySpriteMenu[11].Visible = MyLock ? false : MyUseTimeline;
            // Clipboard access can throw; in that case paste is hidden instead of letting the menu
            // fail.
            try { MySpriteMenu[7].Visible = !MyLock && Clipboard.ContainsData("Drarevex.Frames"); }
            catch { MySpriteMenu[7].Visible = false; }
            // Finds the selected frame's neighbours by time. PrevFrame ends as the last earlier
            // frame in list order; NextFrame is the first later frame, and the loop stops there.
            if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == Sprite)
            {
                ITimelineFrame PrevFrame = null;
                ITimelineFrame NextFrame = null;
                ITimelineFrame Frame = LocalChange.Get(MyMovie).SelectedFrame;
                for (int i = 0; i < Frame.Parent.Count; i++)
                {
                    if (Frame != Frame.Parent[i] && Frame.Parent[i].Time < Frame.Time)
                    {
                        PrevFrame = Frame.Parent[i];
                    }
                    else if (Frame != Frame.Parent[i] && Frame.Parent[i].Time > Frame.Time)
                    {
                        NextFrame = Frame.Parent[i];
                        break;
                    }
                }
                // IncreaseTime shows only when the selected frame is below TimeLine.MaxFrame / 12
                // and the next frame is more than one frame ahead. DecreaseTime needs Time above
                // 0.001, which allows for float error at zero, and the previous frame more than one
                // frame behind.
                MySpriteMenu[8].Visible = (!MyLock) && MyUseTimeline != false && Frame.Time < TimeLine.MaxFrame / 12 && (NextFrame == null || NextFrame.Time > Frame.Time + 1);
                // Example: a selected frame at Time 5 with its previous frame at 4 hides
                // DecreaseTime, since 4 < 4 fails. With the previous frame at 3 it shows.
                MySpriteMenu[9].Visible = (!MyLock) && MyUseTimeline != false && Frame.Time > 0.001 && (PrevFrame == null || PrevFrame.Time < Frame.Time - 1);
            }
            else
            {
                MySpriteMenu[8].Visible = false;
                MySpriteMenu[9].Visible = false;
            }
            // Swap is offered for any unlocked sprite.
            MySpriteMenu[12].Visible = !MyLock;
            // With the folder item present, Lock, Hidden and Delete sit at 14, 15 and 16;
            // otherwise at 13, 14 and 15. Lock stays visible so a locked sprite can be unlocked,
            // and its check mark shows the state.
            if (MyHasLayers)
            {
                MySpriteMenu[14].Checked = MyLock;
                MySpriteMenu[15].Visible = !MyLock;
                MySpriteMenu[15].Checked = MyHidden;
                MySpriteMenu[16].Visible = !MyLock;
            }
            else
            {
                MySpriteMenu[13].Checked = MyLock;
                MySpriteMenu[14].Visible = !MyLock;
                MySpriteMenu[14].Checked = MyHidden;
                MySpriteMenu[15].Visible = !MyLock;
            }
            // X and Y are in this row's coordinates, passed with the row as the popup's anchor.
            Controls.HostControl.ShowPopup(MySpriteMenu, this, new Point(X, Y));
        }

        /// <summary>
        /// Reorders the sprite inside SelectedLayer, where index 0 is the front. Index must match
        /// the sprite's real position, since it is used both for undo and for insertion. Unknown
        /// directions change nothing but still toggle Rendering.
        /// </summary>
        public void SpriteMover(string Direction)
        {
            RenderForm MyForm = Controls.HostControl;
            MyForm.Rendering = false;
            Layer MyLayer = LocalChange.Get(MyMovie).SelectedLayer;
            switch (Direction)
            {
                case "MoveForward":
                    if (Index > 0)
                    {
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyLayer, Index, Index - 1, Sprite);
                        MyLayer.RemoveSprite(Sprite);
                        MyLayer.AddSprite(Index - 1, Sprite);
                    }
                    break;
                case "MoveBackward":
                    // MoveBackward is refused when the sprite is already last.
                    if (Index < MyLayer.Count - 1)
                    {
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyLayer, Index, Index + 1, Sprite);
                        MyLayer.RemoveSprite(Sprite);
                        MyLayer.AddSprite(Index + 1, Sprite);
                    }
                    break;
                case "BringToFront":
                    if (Index > 0)
                    {
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyLayer, Index, 0, Sprite);
                        MyLayer.RemoveSprite(Sprite);
                        MyLayer.AddSprite(0, Sprite);
                    }
                    break;
                case "SendToBack":
                    // SendToBack has no guard. Undo records Count-1 as the target, and after
                    // removal the layer is one shorter, so AddSprite at Count appends at the end.
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyLayer, Index, MyLayer.Count - 1, Sprite);
                    MyLayer.RemoveSprite(Sprite);
                    MyLayer.AddSprite(MyLayer.Count, Sprite);
                    break;
            }
            MyForm.Rendering = true;
        }

        /// <summary>
        /// Pushes every frame at or after the current time one unit later, as long as the last
        /// affected frame in list order is below TimeLine.MaxFrame. Example: time 4 with frames at
        /// 2, 5 and 8 moves only 5 and 8, to 6 and 9. All affected frames go into one undo entry,
        /// but only those with UseTimeline set are moved.
        /// </summary>
        private void InsertTime()
        {
            if (Sprite != null && Sprite.UseTimeline)
            {
                Frame[] AffectedFrames = this.GetFramesAfterTime();
                if (AffectedFrames.Length > 0 && AffectedFrames[AffectedFrames.Length - 1].Time < TimeLine.MaxFrame)
                {
                    LocalChange.Get(MyMovie).Undo.ChangeProperty(AffectedFrames, "Time");
                    for (int i = 0; i < AffectedFrames.Length; i++)
                    {
                        if (AffectedFrames[i].UseTimeline)
                            AffectedFrames[i].Time += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Pulls every frame at or after the current time one unit earlier, only when the first
        /// affected frame in list order is strictly after the current time. Example: time 4 with
        /// frames at 5 and 8 gives 4 and 7. With frames at 4 and 8, nothing moves, because 4 is not
        /// above 4, so a frame on the current time blocks the shift.
        /// </summary>
        private void RemoveTime()
        {
            if (Sprite != null && Sprite.UseTimeline)
            {
                Frame[] AffectedFrames = this.GetFramesAfterTime();
                if (AffectedFrames.Length > 0 && AffectedFrames[0].Time > LocalChange.Get(MyMovie).Time)
                {
                    LocalChange.Get(MyMovie).Undo.ChangeProperty(AffectedFrames, "Time");
                    for (int i = 0; i < AffectedFrames.Length; i++)
                    {
                        if (AffectedFrames[i].UseTimeline)
                            AffectedFrames[i].Time -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns frames whose Time is at or after the current time, in the sprite's list order.
        /// Returns an empty array when there is no sprite, it has no frames, or it is locked, so
        /// locked sprites are never time-shifted.
        /// </summary>
        private Frame[] GetFramesAfterTime()
        {
            if (Sprite == null || Sprite.Count == 0 || Sprite.Lock)
                return new Frame[0];

            List<Frame> foundFrames = new List<Frame>();

            for (int i = 0; i < Sprite.Count; i++)
            {
                if (Sprite[i].Time >= LocalChange.Get(MyMovie).Time)
                    foundFrames.Add(Sprite[i]);
            }

            Frame[] FramesAfterTime = new Frame[foundFrames.Count];

            for (int i = 0; i < foundFrames.Count; i++)
            {
                FramesAfterTime[i] = foundFrames[i];
            }

            return FramesAfterTime;
        }

        /// <summary>
        /// Dispatches menu ids. MyLayer is the SelectedLayer that ShowSpriteMenu set when the menu
        /// opened; Delete relies on it.
        /// </summary>
        private void OnSpriteMenuPress(object Sender, string NewId)
        {
            Layer MyLayer = LocalChange.Get(MyMovie).SelectedLayer;
            RenderForm MyForm = Controls.HostControl;
            switch (NewId)
            {
                default:
                    break;
                case "InsertTime":
                    this.InsertTime(); break;
                case "RemoveTime":
                    this.RemoveTime(); break;
                case "Edit":
                    if (OnEditSprite != null)
                        OnEditSprite(this.Sprite);
                    break;
                case "CopyFrames":
                    try { Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml()); }
                    catch (Exception error) { MessageForm.Show(this, error.Message, Lang.Get("Error"), "Error"); }
                    break;
                case "PasteFrames":
                    if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
                        OnPasteFrames();
                    break;
                case "MoveForward":
                case "MoveBackward":
                case "BringToFront":
                case "SendToBack":
                    SpriteMover(NewId);
                    break;
                case "IncreaseTime":
                    // Shifts only the selected frame by one unit. The menu shows this item only
                    // when the neighbour gap allows it, so the frame can't land on or pass another
                    // frame. Listeners of OnFramesChanged then refresh the layout.
                    if (Sprite != null && Sprite.UseTimeline && LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        MyForm.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time += 1;
                        if (OnFramesChanged != null)
                            OnFramesChanged();
                        MyForm.Rendering = true;
                    }
                    break;
                case "DecreaseTime":
                    if (Sprite != null && Sprite.UseTimeline && LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        MyForm.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time -= 1;
                        if (OnFramesChanged != null)
                            OnFramesChanged();
                        MyForm.Rendering = true;
                    }
                    break;
                case "Duplicate":
                    MyForm.Rendering = false;
                    // The copy is inserted at the top of the same layer, index 0, with undo
                    // recorded first. The movie is then moved to the current time again.
                    Sprite DuplicateSprite = Sprite.Duplicate(Sprite.Parent);
                    LocalChange.Get(MyMovie).Undo.AddItem(Sprite.Parent, 0, DuplicateSprite);
                    Sprite.Parent.AddSprite(0, DuplicateSprite);
                    MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                    MyForm.Rendering = true;
                    break;
                case "Swap":
                    // The dialog is told whether the current item is a sound and whether the scene
                    // change name is Timeline. Undo is recorded only when OK is pressed and a
                    // different item name is chosen.
                    SwapForm MySwap = SwapForm.Create(MyMovie.Library, MyMovie.Library.IsSound(Sprite.ItemName), MyMovie.ChangeName == ISceneNames.Timeline);
                    if (MySwap.ShowDialog(Controls.HostControl) == DialogResult.OK && Sprite.ItemName != MySwap.Value)
                    {
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(Sprite, "ItemName");
                        Sprite.ItemName = MySwap.Value;
                    }
                    break;
                case "Delete":
                    MyForm.Rendering = false;
                    // Undo records the current Index, so Index has to be right here. Selection is
                    // cleared when it points at a frame of the removed sprite.
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyLayer, Index, Sprite);
                    MyLayer.RemoveSprite(Sprite);
                    if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == Sprite)
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    MyForm.Rendering = true;
                    break;
                case "Lock":
                    MyForm.Rendering = false;
                    // Lock and Hidden toggle without an undo entry. They clear a selected frame of
                    // this sprite, matching the click handlers, which never select frames on
                    // locked or hidden sprites.
                    Sprite.Lock = !Sprite.Lock;
                    if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == Sprite)
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    MyForm.Rendering = true;
                    break;
                case "Hidden":
                    MyForm.Rendering = false;
                    Sprite.Hidden = !Sprite.Hidden;
                    if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == Sprite)
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    MyForm.Rendering = true;
                    break;
            }
        }

        /// <summary>
        /// Repaint so OnRender can switch to or from the Selected button look.
        /// </summary>
        protected override void OnGotFocus()
        {
            Invalidate();
        }
        protected override void OnLostFocus()
        {
            Invalidate();
        }

        /// <summary>
        /// MyOver selects the Hot look and the highlighted text brush in OnRender.
        /// </summary>
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        

        /// <summary>
        /// Uses the same frame-selection rule as MyMenuButton_Click, then takes focus. A left press
        /// (or a null event) starts the pressed state and records GrabPoint for drag detection; a
        /// right press opens the menu at the pointer.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            if (!Sprite.Lock && !Sprite.Hidden)
            {
                if (LocalChange.Get(MyMovie).SelectedFrame == null || LocalChange.Get(MyMovie).SelectedFrame.Parent != Sprite)
                {
                    if (Sprite.Count > 0)
                    {
                        Frame MyFrame = null;
                        for (int j = 0; j < Sprite.Count; j++)
                        {
                            if (Sprite[j].Time <= LocalChange.Get(MyMovie).Time)
                            {
                                MyFrame = Sprite[j];
                            }
                        }
                        LocalChange.Get(MyMovie).SelectedFrame = MyFrame;
                    }
                }
            }
            this.Focus();
            Invalidate();
            if (e == null || e.Button != RenderMouseButtons.Right)
            {
                Pressed = true;
                if (e != null)
                    GrabPoint = new Point(e.X, e.Y);
            }
            else
                ShowSpriteMenu(e.X, e.Y);
        }

        /// <summary>
        /// A drag begins only once the pointer is more than 2 pixels from GrabPoint on both axes.
        /// Example: a grab at (10,10) doesn't drag at (13,10) but does at (13,13).
        /// </summary>
        public override void OnMouseMove(RenderMouseEvent e)
        {
            if (this.Pressed && (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2) && (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2))
                MyMenuButton_Drag(null);
        }

        /// <summary>
        /// Ends the pressed look, then starts a drag that carries the sprite wrapped in a
        /// NamedObject named by its ItemName. That is the shape OnDragEnter and OnDragDrop unwrap
        /// on other rows. The Parent control is passed along with the data.
        /// </summary>
        private void MyMenuButton_Drag(object Value)
        {
            if (Pressed)
            {
                Pressed = false;
                Invalidate();
            }
            Tools.WriteLine("Start Drag");
            if (Sprite != null && Parent != null) DoDragDrop(new NamedObject(Sprite.ItemName, Sprite), DragDropEffects.Move | DragDropEffects.Copy, Parent);
        }

        /// <summary>
        /// A null event comes from releasing Enter in OnKeyUp and opens the menu at the button's
        /// centre; a right-button release opens it at the pointer. Rendering is paused around the
        /// popup only when a host form exists.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            Pressed = false;
            RenderForm MyForm = null;
            if (Controls.HostControl != null) MyForm = Controls.HostControl;
            if (MyForm != null) MyForm.Rendering = false;
            Invalidate();
            if (e == null) ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            else if (e.Button == RenderMouseButtons.Right) ShowSpriteMenu(e.X, e.Y);
            if (MyForm != null) MyForm.Rendering = true;
        }

        /// <summary>
        /// Enter shows the pressed look on key down; the action happens on release in OnKeyUp.
        /// </summary>
        public override void OnKeyDown(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Releasing Enter behaves as a mouse-up with no event, and the Apps key opens the menu at
        /// the button's centre.
        /// </summary>
        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
                OnMouseUp(null);
            else if (e.Key.IsApps)
                ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            base.OnKeyUp(e);
        }

        #endregion Events

        #region Drawing
        /// <summary>
        /// Drives the pressed look in OnRender and gates drag start in OnMouseMove and
        /// MyMenuButton_Drag.
        /// </summary>
        bool Pressed
        {
            get
            {
                return this.MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }

        public string Icon
        {
            get
            {
                return this.MyIcon;
            }
            set
            {
                this.MyIcon = value;
            }
        }

        /// <summary>
        /// Keeps the menu button a square at the right edge with a 2 pixel inset. Example: Width
        /// 200 and Height 24 give bounds (178, 2, 20, 20).
        /// </summary>
        protected override void OnResize()
        {
            MyMenuButton.Bounds = new Rectangle(Width - Height + 2, 2, Height - 4, Height - 4);
        }


        /// <summary>
        /// Paints the background by priority Pressed, then Focused, then hover, then flat, and adds
        /// bottom and right border lines. The icon slot shows the lock, the eye, or the item's
        /// editor image. A missing library item gets a dotted square and its name. Otherwise the
        /// item draws its own preview between the icon and the menu button. The drop line comes
        /// last.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            int Xpos = 0;
            if (Pressed)
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Pressed);
            else if (Focused)
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Selected);
            else if (MyOver)
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Hot);
            else
                e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, Width - 1, Height - 1));

            e.Graphics.DrawLine(ArtColors.BorderPen, 0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(ArtColors.BorderPen, Width - 1, 0, Width - 1, Height);

            RenderImage EditorImage = null;
            // Looks up the sprite's item by ItemName. A null result is drawn as a missing item
            // below.
            IEditableObject MyObject = (IEditableObject)MyMovie.Library[MySprite.ItemName];

            if (Sprite.Lock)
            {
                ZalneMex.Utilities.Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Lock"), new Rectangle(Xpos, 2, Height - 6, Height - 6), 2);
            }
            else if (Sprite.Hidden)
            {
                ZalneMex.Utilities.Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Eye"), new Rectangle(Xpos, 2, Height - 6, Height - 6), 2);
            }
            else if (MyObject != null)
            {
                EditorImage = MyObject.GetEditorImage();
                ZalneMex.Utilities.Art.DrawImageInCentre(e.Graphics, EditorImage, new Rectangle(Xpos, 2, Height - 6, Height - 6));
            }
            // Advances past the icon slot, which is Height-6 wide plus spacing, so the preview
            // starts beside it.
            Xpos += Height - 4;

            if (MyObject == null)
            {
                RenderPen MyMissingPen = ZalneMex.Utilities.ArtColors.CurrentGUI.GetPen(100);
                MyMissingPen.DashStyle = DashStyle.Dot;
                e.Graphics.DrawRectangle(MyMissingPen, new Rectangle(2, 2, Height - 6, Height - 6));
                MyMissingPen.Dispose();
                ZalneMex.Utilities.Art.DrawTextInCenterLeft(e.Graphics, MySprite.ItemName, ZalneMex.Utilities.Art.TextHeight, ZalneMex.Utilities.ArtColors.GetTextBrush(MyOver || Focused, Pressed, Sprite.Lock), new Rectangle(Height, 0, Width - Height, Height));
            }
            else
            {
                ILibraryItem MyItem = (ILibraryItem)MyObject;
                // ScriptId is passed as a label only when it is non-empty. The library is passed
                // only to items that contain images.
                if (Sprite == null || string.IsNullOrEmpty(Sprite.ScriptId))
                {
                    if (MyItem.ContainsImages)
                        MyObject.RenderPreview(e.Graphics, new Rectangle(Xpos, 1, Width - Xpos - Height, Height - 3), Sprite.ItemName, null, ZalneMex.Utilities.ArtColors.GetTextBrush(MyOver || Focused, Pressed, Sprite.Lock), MyMovie.Library);
                    else
                        MyObject.RenderPreview(e.Graphics, new Rectangle(Xpos, 1, Width - Xpos - Height, Height - 3), Sprite.ItemName, null, ZalneMex.Utilities.ArtColors.GetTextBrush(MyOver || Focused, Pressed, Sprite.Lock), null);
                }
                else
                {
                    if (MyItem.ContainsImages)
                        MyObject.RenderPreview(e.Graphics, new Rectangle(Xpos, 1, Width - Xpos - Height, Height - 3), Sprite.ItemName, Sprite.ScriptId, ZalneMex.Utilities.ArtColors.GetTextBrush(MyOver || Focused, Pressed, Sprite.Lock), MyMovie.Library);
                    else
                        MyObject.RenderPreview(e.Graphics, new Rectangle(Xpos, 1, Width - Xpos - Height, Height - 3), Sprite.ItemName, Sprite.ScriptId, ZalneMex.Utilities.ArtColors.GetTextBrush(MyOver || Focused, Pressed, Sprite.Lock), null);
                }
            }
            // Advances past the preview area. Nothing below reads Xpos.
            Xpos += Height - 2;

            if (ShowDrop)
            {
                e.Graphics.DrawLine(Art.DropPen, 1, Height - 2, Width - 1, Height - 2);
            }
            base.OnRender(e);
        }
        #endregion Drawing

        #region IKeyControl Members

        public KeyControlTypes AllowedKeyTypes
        {
            get { return (KeyControlTypes)(2 + 4 + 8 + 16 + 64); }
        }

        /// <summary>
        /// Runs a shortcut by id and returns whether it was handled. Copy breaks to return true;
        /// Paste returns true even when nothing is pasted; unknown ids return false. Delete takes
        /// the layer from Sprite.Parent instead of SelectedLayer, since no menu has set it on this
        /// path.
        /// </summary>
        public bool RunShortcut(string NewId)
        {
            RenderForm MyForm = Controls.HostControl;
            switch (NewId)
            {
                case "Copy":
                    try { Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml()); }
                    catch (Exception error) { MessageForm.Show(this, error.Message, Lang.Get("Error"), "Error"); }
                    break;
                case "Paste":
                    if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
                        OnPasteFrames();
                    return true;
                case "Delete":
                    MyForm.Rendering = false;
                    Layer MyLayer = Sprite.Parent;
                    LocalChange.Get(MyMovie).Undo.RemoveItem(MyLayer, Index, Sprite);
                    MyLayer.RemoveSprite(Sprite);
                    if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == Sprite)
                        LocalChange.Get(MyMovie).SelectedFrame = null;
                    MyForm.Rendering = true;
                    break;
                case "Duplicate":
                    MyForm.Rendering = false;
                    Sprite DuplicateSprite = Sprite.Duplicate(Sprite.Parent);
                    LocalChange.Get(MyMovie).Undo.AddItem(Sprite.Parent, 0, DuplicateSprite);
                    Sprite.Parent.AddSprite(0, DuplicateSprite);
                    MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                    // When a frame of the original sprite was selected, selection moves to the
                    // duplicate's frame with the same Time. Example: selected frame at 12 selects
                    // the copy's frame at 12, and the first match wins.
                    if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.Parent == this.Sprite)
                    {
                        for (int i = 0; i < DuplicateSprite.Count; i++)
                        {
                            if (DuplicateSprite[i].Time == LocalChange.Get(this.MyMovie).SelectedFrame.Time)
                            {
                                LocalChange.Get(this.MyMovie).SelectedFrame = DuplicateSprite[i];
                                break;
                            }
                        }
                    }
                    MyForm.Rendering = true;
                    return true;
                default:
                    return false;
            }
            return true;
        }
        #endregion
    }
}
