/*
 * Draws and handles one layer row of a timeline: its fold arrow, state icon, name, menu button and
 * drop markers. Mouse, keyboard, context menu and drag-and-drop input all end up editing the
 * shared scene and selection obtained through LocalChange.Get(MyMovie), recording each change in
 * its undo list before applying it. Menu choices and keyboard shortcuts reach the same operations
 * through OnMenuPress, RunShortcut and ProcessCmdKey. Work that needs an outside owner, such as
 * pasting frames, dropping library items or reacting to folding, is handed on through the three
 * public events.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Animation;

namespace DalraNia.Controls
{
    class TimelineLayer : RenderControl, IKeyControl
    {
        /// <summary>
        /// Timeline sprite rows belonging to this layer row; only appended to through Add and read
        /// through Count and the indexer.
        /// </summary>
        List<TimelineSprite> MySprites = new List<TimelineSprite>();
        string MyId;
        /// <summary>
        /// Backing fields for the visual states: pressed, hovered, and the row's own lock flag,
        /// which is separate from Layer.Lock on the model.
        /// </summary>
        bool MyPressed;
        bool MyOver;
        bool MyLock;

        /// <summary>
        /// True when a dragged layer or item should land below this row; false means above. The
        /// drop handlers use it and OnRender draws the matching insert line.
        /// </summary>
        bool MyDropBelow = true;
        /// <summary>
        /// ShowDrop frames the whole row (a sprite drop target); ShowInsertDrop draws a single line
        /// on the top or bottom edge.
        /// </summary>
        bool MyShowDrop;
        bool MyShowInsertDrop;
        /// <summary>
        /// Whether the row is unfolded; kept in step with Layer.Open whenever it is toggled here.
        /// </summary>
        bool MyOpen = true;
        Layer MyLayer;
        /// <summary>
        /// Position of this layer in the current scene as assigned from outside; index 0 is the
        /// front, since BringToFront moves a layer to 0.
        /// </summary>
        int MyIndex;

        FlatButton MyMenuButton = new FlatButton();
        PopupMenu MyMenu = new PopupMenu();
        TextBoxPlus MyTextBox;
        /// <summary>
        /// Scene holder whose CurrentScene and LocalChange state every edit in this class reads and
        /// changes.
        /// </summary>
        ISceneHolder MyMovie;
        //*************************************************
        public event VObject OnOpenChanged;
        /// <summary>
        /// Raised with this row and the dropped library item; the handler does the insertion.
        /// </summary>
        public event VObjectObject OnDropLibraryItem;
        /// <summary>
        /// Raised when the clipboard holds frames in the "Drarevex.Frames" format; the paste itself
        /// is left to the handler.
        /// </summary>
        public event VEmpty OnPasteFrames;
        //*************************************************
        public TimelineLayer(ISceneHolder NewMovie)
        {
            // The order of the AddItem calls below fixes the menu indices 0 to 12 that
            // ShowLayerMenu uses, so reordering items here requires changing those indices too.
            MyMovie = NewMovie;
            Selectable = true;
            MyMenuButton.Symbol = Symbols.Folder;
            MyMenuButton.Arrangement = ButtonArrangements.ImageOnly;
            MyMenuButton.Click += new VObject(MyMenuButton_Click);
            MyMenuButton.Drag += new VObject(MyMenuButton_Drag);
            Controls.Add(MyMenuButton);
            // Subscribes to the static change notification so the row repaints when its layer
            // changes; Dispose removes this handler.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            MyMenu.AddItem(new RenderMenuItem("~BringToFront", "BringToFront", ImageManager.Get("Top"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~MoveForward", "MoveForward", ImageManager.Get("Up"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~MoveBackward", "MoveBackward", ImageManager.Get("Down"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~SendToBack", "SendToBack", ImageManager.Get("Bottom"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.D)));
            MyMenu.AddItem(new RenderMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new RenderMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Alt, Keys.Right)));
            MyMenu.AddItem(new RenderMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Alt, Keys.Left)));
            MyMenu.AddItem(new RenderMenuItem("~Lock", "Lock", ImageManager.Get("Lock"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Hidden", "Hidden", ImageManager.Get("Eye"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~DeleteLayer", "DeleteLayer", ImageManager.Get("Delete"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
            AllowDrop = true;
            IsSolid = true;
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        //*************************************************
        void Art_OnInterfaceSizeChanged()
        {
            if (MyTextBox != null)
            {
                // Keeps the rename box font at 70% of the small item height, the same factor
                // StartRename uses when it creates the box.
                MyTextBox.FontSize = Art.TimelineSmallItemHeight * 0.7F;
            }
        }
        //*************************************************
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Ctrl+Alt+Right and Ctrl+Alt+Left are matched as whole chords first, before modifiers
            // are stripped below.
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
            else
            {
                // Works on a copy with the modifiers removed so only the base key is compared, and
                // reads the Control state live from the keyboard, counting the left Windows key as
                // Control as well.
                keyData = keyData.Duplicate();
                keyData.RemoveModifiers();
                Keys key = keyData.GetFirstKey();
                bool control = KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin);
                switch (key)
                {
                    case Keys.C:
                        if (control)
                        {
                            try
                            {
                                // Copies the selected frames as XML under the custom clipboard
                                // format; clipboard errors are shown in a message box instead of
                                // propagating.
                                Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                            }
                            catch (Exception Err)
                            {
                                ZalneMex.Forms.MessageForm.Show(this, Err.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                            }
                            // Copy reports the key as handled; paste falls through to return false
                            // after raising the event.
                            return true;
                        }
                        break;
                    case Keys.V:
                        if (control)
                        {
                            if (Clipboard.ContainsData("Drarevex.Frames"))
                            {
                                if (OnPasteFrames != null)
                                {
                                    OnPasteFrames();
                                }
                            }
                        }
                        break;
                }
            }
            return false;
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
        /// Setting ShowDrop or ShowInsertDrop repaints only when the value actually changes.
        /// </summary>
        public bool ShowDrop
        {
            get
            {
                return MyShowDrop;
            }
            set
            {
                if (MyShowDrop != value)
                {
                    MyShowDrop = value;
                    Invalidate();
                }
            }
        }
        public bool ShowInsertDrop
        {
            get
            {
                return MyShowInsertDrop;
            }
            set
            {
                if (MyShowInsertDrop != value)
                {
                    MyShowInsertDrop = value;
                    Invalidate();
                }
            }
        }
        //*************************************************
        void ShowLayerMenu(int X, int Y)
        {
            // Items 0 to 3 are the four reordering entries. MoveForward needs Index > 1 because at
            // Index 1 it would target index 0, the same as BringToFront. Example with 5 layers at
            // Index 1: BringToFront shown, MoveForward hidden, MoveBackward shown (1 < 3),
            // SendToBack shown.
            MyMenu[0].Visible = (Index != 0);
            MyMenu[1].Visible = (Index > 1);
            // MoveBackward is hidden at LayerCount - 2 for the same reason: from there it would
            // reach the last slot, just like SendToBack.
            MyMenu[2].Visible = (Index < MyMovie.CurrentScene.LayerCount - 2);
            MyMenu[3].Visible = (Index != MyMovie.CurrentScene.LayerCount - 1);

            if (LocalChange.Get(MyMovie).SelectedLayer != null)
            {
                // Items 4 to 12 depend on the selected layer; most are hidden while it is locked,
                // leaving Lock (item 10) as the way back, which shows a check mark when locked.
                MyMenu[4].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;

                MyMenu[5].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock & LocalChange.Get(MyMovie).SelectedFrame != null;
                // Querying the clipboard can throw, so any failure simply hides the Paste entry.
                try
                {
                    MyMenu[6].Visible = (!(LocalChange.Get(MyMovie).SelectedLayer.Lock) && (Clipboard.ContainsData("Drarevex.Frames")));
                }
                catch
                {
                    MyMenu[6].Visible = false;
                }
                
                MyMenu[7].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[8].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[9].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[10].Checked = LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[11].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                MyMenu[11].Checked = LocalChange.Get(MyMovie).SelectedLayer.Hidden;
                MyMenu[12].Visible = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
            }
            else
            {
                // Without a selected layer the editing entries 4 to 9 are hidden.
                MyMenu[4].Visible = false;
                MyMenu[5].Visible = false;
                MyMenu[6].Visible = false;
                MyMenu[7].Visible = false;
                MyMenu[8].Visible = false;
                MyMenu[9].Visible = false;
                
            }
            Controls.HostControl.ShowPopup(MyMenu, this, new Point(X, Y));
        }
        public bool Lock
        {
            get
            {
                return MyLock;
            }
            set
            {
                if (MyLock != value)
                {
                    MyLock = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Adds a timeline sprite row to this layer row; nothing else is updated.
        /// </summary>
        public void Add(TimelineSprite NewItem)
        {
            MySprites.Add(NewItem);
        }
        public int Count
        {
            get
            {
                return MySprites.Count;
            }
        }
        public TimelineSprite this[int Index]
        {
            get
            {
                return MySprites[Index];
            }
        }
        void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            // Reference comparison: only a change reported for this row's own Layer object
            // triggers a repaint.
            if (Value1 == MyLayer)
            {
                Invalidate();
            }
        }
        public Layer Layer
        {
            get
            {
                return MyLayer;
            }
            set
            {
                MyLayer = value;
            }
        }
        public string Id
        {
            get
            {
                return MyId;
            }
            set
            {
                MyId = value;
            }
        }
        /// <summary>
        /// Creates the rename box once and reuses it afterwards. It starts after the two
        /// Height-wide icon squares and stops before the menu button. Example: Width 200, Height
        /// 20, button width 16 gives x = 40 and width 200 - 40 - 16 - 2 = 122.
        /// </summary>
        public void StartRename()
        {
            if (MyTextBox == null)
            {
                MyTextBox = new TextBoxPlus();
                Controls.Add(MyTextBox);
                MyTextBox.Bounds = new Rectangle(Height + Height, 0, Width - Height - Height - MyMenuButton.Width - 2, Height - 1);
                MyTextBox.LostFocus += new VObject(MyTextBox_LostFocus);
                MyTextBox.OnEnterPressed += new VObject(MyTextBox_OnEnter);
                MyTextBox.OnEscapePressed += new VObject(MyTextBox_OnEscapePressed);
                MyTextBox.FontSize = Art.TimelineSmallItemHeight * 0.7F;
                MyTextBox.AllowClear = true;
            }
            MyTextBox.Visible = true;
            // Fills the box with the current layer name every time, so an earlier cancelled edit
            // is not shown again.
            MyTextBox.Text = Layer.Name;
            MyTextBox.Focus();
        }
        void MyTextBox_OnEscapePressed(object Value)
        {
            // Detaches LostFocus while hiding the box and moving focus back, so Escape does not
            // fall into EndRename and commit the text; the handler is reattached for the next
            // rename.
            MyTextBox.LostFocus -= new VObject(MyTextBox_LostFocus);
            MyTextBox.Visible = false;
            Focus();
            MyTextBox.LostFocus += new VObject(MyTextBox_LostFocus);
        }
        void MyTextBox_OnEnter(object Value)
        {
            EndRename();
            Focus();
        }
        void MyTextBox_LostFocus(object sender)
        {
            EndRename();
            Invalidate();
        }
        /// <summary>
        /// Records the undo entry for Name before assigning it, and only when the text really
        /// changed, so an unchanged confirmation adds nothing to the undo list.
        /// </summary>
        public void EndRename()
        {
            if (MyTextBox.Text != Layer.Name)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(Layer, "Name");
                Layer.Name = (string)new LangText(MyTextBox.Text);
            }
            MyTextBox.Visible = false;
        }
        //*************************************************
        public override void Dispose()
        {
            // Removes the handler from the static GlobalChange event, which would otherwise keep a
            // reference to this row after disposal.
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            MyMenuButton.Click -= new VObject(MyMenuButton_Click);
            base.Dispose();
        }
        void MyMenuButton_Click(object Value)
        {
            // Selects this row's layer before the menu opens, since the menu actions work on
            // SelectedLayer.
            LocalChange.Get(MyMovie).SelectedLayer = Layer;
            ShowLayerMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
        }
        //*************************************************
        void InsertTime()
        {
            // Shifts every unlocked frame at or after the current time one frame later, but only
            // when the latest of them is still below TimeLine.MaxFrame. Example: time 10 and
            // frames at 10, 12, 15 become 11, 13, 16. Only frames with IsScript or UseTimeline
            // move, though undo records all the frames collected.
            Controls.HostControl.Rendering = false;
            Frame[] Frames = GetFramesAfterTime();
            if (Frames.Length > 0 && Frames[Frames.Length - 1].Time < TimeLine.MaxFrame)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(Frames, "Time");
                for (int i = 0; i < Frames.Length; i++)
                {
                    if (Frames[i].IsScript || Frames[i].UseTimeline)
                    {
                        Frames[i].Time += 1;
                    }
                }
            }
            Controls.HostControl.Rendering = true;
        }
        //*************************************************
        void RemoveTime()
        {
            // Shifts frames at or after the current time one frame earlier, but only if the
            // earliest of them is strictly after the current time. Example: time 10 and frames at
            // 11, 14 become 10, 13; a frame already at 10 blocks the whole step, so no frame moves
            // to before the playhead.
            Controls.HostControl.Rendering = false;
            Frame[] Frames = GetFramesAfterTime();
            if (Frames.Length > 0 && Frames[0].Time > LocalChange.Get(MyMovie).Time)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(Frames, "Time");
                for (int i = 0; i < Frames.Length; i++)
                {
                    if (Frames[i].IsScript || Frames[i].UseTimeline)
                    {
                        Frames[i].Time -= 1;
                    }
                }
            }
            Controls.HostControl.Rendering = true;
        }
        //*************************************************
        Frame[] GetFramesAfterTime()
        {
            // A missing, empty or locked layer yields an empty array, which both time operations
            // treat as nothing to do.
            if (Layer == null || Layer.Count == 0 || Layer.Lock)
            {
                return new Frame[0];
            }
            List<Frame> NewFrames = new List<Frame>();
            for (int i = 0; i < Layer.Count; i++)
            {
                Sprite Item = Layer[i];
                // Frames of locked sprites are left out, so time insertion and removal never move
                // them.
                if (!Item.Lock)
                {
                    for (int j = 0; j < Item.Count; j++)
                    {
                        if (Item[j].Time >= LocalChange.Get(MyMovie).Time)
                        {
                            NewFrames.Add(Item[j]);
                        }
                    }
                }
            }
            // Sorted by Time ascending, which is what lets InsertTime test only the last element
            // and RemoveTime only the first.
            NewFrames.Sort(delegate(Frame A, Frame B) { return A.Time.CompareTo(B.Time); });
            Frame[] Result = new Frame[NewFrames.Count];
            for (int i = 0; i < NewFrames.Count; i++)
            {
                Result[i] = NewFrames[i];
            }
            return Result;
        }
        //*************************************************
        void OnMenuPress(object Sender, string NewId)
        {
            RenderForm Host = Controls.HostControl;
            switch (NewId)
            {
                case "InsertTime":
                    {
                        InsertTime();
                        break;
                    }
                case "RemoveTime":
                    {
                        RemoveTime();
                        break;
                    }
                case "Lock":
                    {
                        Host.Rendering = false;
                        // Reads the lock state from the selected layer but writes the new state to
                        // this row's Layer; the menu button and mouse handlers set the two to the
                        // same layer before the menu opens.
                        bool NewLock = !LocalChange.Get(MyMovie).SelectedLayer.Lock;
                        if (NewLock)
                        {
                            // Locking clears the frame and layer selection; unlocking unfolds both
                            // the row and the layer, marks the document unsaved and raises
                            // OnOpenChanged.
                            LocalChange.Get(MyMovie).SelectedFrame = null;
                            LocalChange.Get(MyMovie).SelectedLayer = null;
                        }
                        else
                        {
                            Open = true;
                            Layer.Open = true;
                            LocalChange.Saved = false;
                            if (OnOpenChanged != null)
                            {
                                OnOpenChanged(this);
                            }
                        }
                        Layer.Lock = NewLock;
                        Host.Rendering = true;
                        break;
                    }
                case "Hidden":
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).SelectedLayer.Hidden = !LocalChange.Get(MyMovie).SelectedLayer.Hidden;
                        // Hiding a layer also clears the frame and layer selection; showing it
                        // again leaves the selection as it is.
                        if (LocalChange.Get(MyMovie).SelectedLayer.Hidden)
                        {
                            LocalChange.Get(MyMovie).SelectedFrame = null;
                            LocalChange.Get(MyMovie).SelectedLayer = null;
                        }
                        Host.Rendering = true;
                        break;
                    }
                case "DeleteLayer":
                    {
                        Host.Rendering = false;
                        // The undo entry is recorded with the old Index before the layer is
                        // removed from the scene.
                        LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, Index, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        // Chooses the next selection after removal. Example with 5 layers:
                        // deleting Index 2 leaves 4, and 4 > 3 selects the new layer 2; deleting
                        // Index 3 leaves 4, and 4 > 4 fails, so layer 2 above it is selected;
                        // deleting the only layer leaves nothing selected.
                        if (MyMovie.CurrentScene.LayerCount > Index + 1)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index];
                        }
                        else
                        {
                            if (MyMovie.CurrentScene.LayerCount > 0)
                            {
                                if (Index == 0)
                                {
                                    LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
                                }
                                else
                                {
                                    LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index - 1];
                                }
                            }
                            else
                            {
                                LocalChange.Get(MyMovie).SelectedLayer = null;
                            }
                        }
                        Host.Rendering = true;
                        break;
                    }
                case "Duplicate":
                    {
                        Host.Rendering = false;
                        // The copy goes in at index 0, the front, and becomes the selection;
                        // MoveToTime is then called with the unchanged current time.
                        Layer Item = LocalChange.Get(MyMovie).SelectedLayer.Duplicate();
                        LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, Item);
                        MyMovie.CurrentScene.AddLayer(0, Item);
                        LocalChange.Get(MyMovie).SelectedLayer = Item;
                        MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                        Host.Rendering = true;
                        break;
                    }
                case "Rename":
                    {
                        StartRename();
                        break;
                    }
                case "BringToFront":
                    {
                        if (Index > 0)
                        {
                            Host.Rendering = false;
                            // Each reorder follows the same pattern: record the move in undo,
                            // remove the layer, then insert it at the target index.
                            LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, 0, LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.AddLayer(0, LocalChange.Get(MyMovie).SelectedLayer);
                            Host.Rendering = true;
                        }
                        break;
                    }
                case "MoveForward":
                    {
                        if (Index > 0)
                        {
                            Host.Rendering = false;
                            LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, Index - 1, LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.AddLayer(Index - 1, LocalChange.Get(MyMovie).SelectedLayer);
                            Host.Rendering = true;
                        }
                        break;
                    }
                case "MoveBackward":
                    {
                        if (Index < MyMovie.CurrentScene.LayerCount - 1)
                        {
                            Host.Rendering = false;
                            LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, Index + 1, LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                            MyMovie.CurrentScene.AddLayer(Index + 1, LocalChange.Get(MyMovie).SelectedLayer);
                            Host.Rendering = true;
                        }
                        break;
                    }
                case "SendToBack":
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, Index, MyMovie.CurrentScene.LayerCount - 1, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        // After the remove, LayerCount already excludes the layer, so inserting at
                        // LayerCount puts it last.
                        MyMovie.CurrentScene.AddLayer(MyMovie.CurrentScene.LayerCount, LocalChange.Get(MyMovie).SelectedLayer);
                        Host.Rendering = true;
                        break;
                    }
                case "CopyFrames":
                    {
                        try
                        {
                            Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                        }
                        catch (Exception Err)
                        {
                            ZalneMex.Forms.MessageForm.Show(this, Err.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                        }
                        break;
                    }
                case "PasteFrames":
                    {
                        try
                        {
                            if (Clipboard.ContainsData("Drarevex.Frames"))
                            {
                                if (OnPasteFrames != null)
                                {
                                    OnPasteFrames();
                                }
                            }
                        }
                        catch (Exception Err)
                        {
                            ZalneMex.Forms.MessageForm.Show(this, Err.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                        }
                        break;
                    }
            }
        }
        //*************************************************
        public override void OnDragDrop(RenderDragEvent drgevent)
        {
            RenderForm Host = Controls.HostControl;
            Host.Rendering = false;
            ShowDrop = false;
            String[] Formats = drgevent.GetFormats();
            // Only the first offered format is read, and only payloads wrapped in NamedObject are
            // used; anything else leaves dragItem null and the drop does nothing beyond the base
            // call.
            object dragged = drgevent.GetData(Formats[0]);
            object dragItem = null;
            if (dragged is NamedObject)
            {
                dragItem = ((NamedObject)dragged).Object;
            }
            // Sprites are refused while this row is locked; layers can still be dropped onto a
            // locked row.
            if (!Lock && dragItem is Sprite)//move item
            {
                Sprite SpriteItem = (Sprite)dragItem;
                Layer OldParent = SpriteItem.Parent;
                int NewIndex = -1;
                for (int i = 0; i < OldParent.Count; i++)
                {
                    if (OldParent[i] == SpriteItem)
                    {
                        NewIndex = i;
                        break;
                    }
                }
                // The sprite always lands at index 0 of this layer, so the move is skipped only
                // when it is already first in the same layer.
                if (OldParent != Layer || NewIndex > 0)
                {
                    LocalChange.Get(MyMovie).Undo.MoveFolderItem(OldParent, Layer, NewIndex, 0, SpriteItem);
                    OldParent.RemoveSprite(SpriteItem);
                    SpriteItem.ParentItem = Layer;
                    Layer.AddSprite(0, SpriteItem);
                }
            }
            else if (dragItem is Layer) //move layer
            {
                Layer LayerItem = (Layer)dragItem;
                int OldIndex = -1;
                int NewIndex = -1;
                for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                {
                    if (MyMovie.CurrentScene[i] == LayerItem)
                    {
                        OldIndex = i;
                        break;
                    }
                }
                // When the dragged layer sits above the target, removing it first shifts the later
                // layers up by one, hence the decrement. Example: old index 1, target Index 3,
                // drop below gives 4 - 1 = 3, which is directly under the former layer 3 (now at
                // 2).
                if (MyDropBelow)
                {
                    NewIndex = Index + 1;
                    if (OldIndex < NewIndex)
                    {
                        NewIndex--;
                    }
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, OldIndex, NewIndex, LayerItem);
                }
                else
                {
                    NewIndex = Index;
                    if (OldIndex < NewIndex)
                    {
                        NewIndex--;
                    }
                    LocalChange.Get(MyMovie).Undo.MoveItem(MyMovie.CurrentScene, OldIndex, NewIndex, LayerItem);
                }
                MyMovie.CurrentScene.RemoveLayer(LayerItem);
                MyMovie.CurrentScene.AddLayer(NewIndex, LayerItem);
            }
            else if (!Lock && dragItem is ILibraryItem)
            {
                // Library items select this layer first, so the OnDropLibraryItem handler inserts
                // into it.
                ShowInsertDrop = false;
                LocalChange.Get(MyMovie).SelectedLayer = Layer;
                if (OnDropLibraryItem != null)
                {
                    OnDropLibraryItem(this, dragItem);
                }
            }
            Host.Rendering = true;
            base.OnDragDrop(drgevent);
        }
        //*************************************************
        public override void OnDragLeave()
        {
            ShowDrop = false;
            ShowInsertDrop = false;
        }
        //*************************************************
        public override void OnDragEnter(RenderDragEvent drgevent)
        {
            String[] Formats = drgevent.GetFormats();
            object dragged = drgevent.GetData(Formats[0]);
            object dragItem = null;
            if (dragged is NamedObject)
            {
                dragItem = ((NamedObject)dragged).Object;
            }
            // Sprites get a full-row highlight and are always placed on this layer, so MyDropBelow
            // is simply reset.
            if (!Lock && dragItem is Sprite)
            {
                drgevent.Effect = DragDropEffects.Move;
                ShowDrop = true;
                MyDropBelow = true;
            }
            else if (dragItem is Layer && Layer != dragItem)
            {
                drgevent.Effect = DragDropEffects.Move;
                Point Pos = ScreenToPoint(new Point(drgevent.X, drgevent.Y));
                // The top third of the row means insert above, the rest means below. Example: with
                // Height 30, Y = 9 is above and Y = 10 is below.
                MyDropBelow = (Pos.Y >= Height / 3);
                ShowInsertDrop = true;
            }
            else if (!Lock && dragItem is ILibraryItem)
            {
                ILibraryItem SourceItem = (ILibraryItem)dragItem;
                // Script and CSS library files are not accepted on a layer; no effect is set for
                // them, so the drop is not offered.
                if (SourceItem.Type != LibraryItemTypes.ScriptFile && SourceItem.Type != LibraryItemTypes.CSSFile)
                {
                    drgevent.Effect = DragDropEffects.Move;
                    ShowInsertDrop = true;
                    MyDropBelow = true;
                }
            }
        }
        //*************************************************
        public override void OnDragOver(RenderDragEvent drgevent)
        {
            String[] Formats = drgevent.GetFormats();
            object dragged = drgevent.GetData(Formats[0]);
            object dragItem = null;
            if (dragged is NamedObject)
            {
                dragItem = ((NamedObject)dragged).Object;
            }
            // Only layer drags need tracking while moving, because only they switch between above
            // and below; it repaints only when that side changes.
            if (dragItem is Layer && Layer != dragItem)
            {
                drgevent.Effect = DragDropEffects.Move;
                ShowInsertDrop = true;
                Point Pos = ScreenToPoint(new Point(drgevent.X, drgevent.Y));
                bool NewDropBelow = (Pos.Y >= Height / 3);
                if (NewDropBelow != MyDropBelow)
                {
                    MyDropBelow = NewDropBelow;
                    Invalidate();
                }
            }
        }
        //*************************************************
        protected override void OnGotFocus()
        {
            Invalidate();
        }
        //*************************************************
        protected override void OnLostFocus()
        {
            Invalidate();
        }
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }
        //*************************************************
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        //*************************************************
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // The first click on an unfocused row only selects and focuses it. Later left clicks,
            // or calls with no event, press it; a right click on a focused row only records
            // GrabPoint.
            if (!Focused)
            {
                LocalChange.Get(MyMovie).SelectedLayer = Layer;
                Pressed = true;
                Focus();
                Invalidate();
            }
            else if (e == null || e.Button != MouseButtons.Right)
            {
                Pressed = true;
                Invalidate();
            }
            else
            {
                GrabPoint = new Point(e.X, e.Y);
            }
        }
        Point GrabPoint;
        public override void OnMouseMove(RenderMouseEvent e)
        {
            // Starts a layer drag once the pointer has left the 2-pixel band around GrabPoint on
            // both axes while pressed.
            if (Pressed)
            {
                if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
                {
                    if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
                    {
                        MyMenuButton_Drag(null);
                    }
                }
            }
        }
        /// <summary>
        /// Clears the pressed look before dragging, then drags the Layer wrapped in a NamedObject
        /// named after it, the same shape the drop handlers unwrap.
        /// </summary>
        void MyMenuButton_Drag(object Value)
        {
            if (Pressed)
            {
                Pressed = false;
                Invalidate();
            }
            if (Layer != null)
            {
                Tools.WriteLine("Start Drag");
                DoDragDrop(new NamedObject(Layer.Name, Layer), DragDropEffects.Move | DragDropEffects.Copy, Parent);
            }
        }
        //*************************************************
        public override void OnMouseUp(RenderMouseEvent e)
        {
            // Any release selects this row's layer, even when neither branch below runs.
            LocalChange.Get(MyMovie).SelectedLayer = Layer;
            RenderForm Host = Controls.HostControl;
            // A right release opens the layer menu at the pointer, with host rendering paused
            // around it when a host exists.
            if (e != null && e.Button == MouseButtons.Right)
            {
                Pressed = false;
                if (Host != null)
                {
                    Host.Rendering = false;
                }
                Invalidate();
                ShowLayerMenu(e.X, e.Y);
                if (Host != null)
                {
                    Host.Rendering = true;
                }
            }
            else if (Pressed || e == null)
            {
                Pressed = false;
                if (Host != null)
                {
                    Host.Rendering = false;
                }
                Invalidate();
                // A null event comes from the Return key and always folds or unfolds; a mouse
                // release toggles only in the arrow and icon area at the left. Example: Height 20
                // gives x < 36.
                if ((e != null && e.X < 16 + Height) || e == null)
                {
                    Open = !Open;
                    Layer.Open = Open;
                    LocalChange.Saved = false;
                    if (OnOpenChanged != null)
                    {
                        OnOpenChanged(this);
                    }
                }
                if (Host != null)
                {
                    Host.Rendering = true;
                }
            }
        }
        //*************************************************
        public override void OnKeyDown(RenderKeyEvent e)
        {
            // Return shows the pressed state on key down; the matching key up then acts through
            // OnMouseUp(null).
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }
        //*************************************************
        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                OnMouseUp(null);
            }
            else if (e.Key.IsApps)
            {
                // The Apps key opens the layer menu at the centre of the menu button, the same
                // spot a click on the button uses.
                ShowLayerMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            base.OnKeyUp(e);
        }
        bool Pressed
        {
            get
            {
                return MyPressed;
            }
            set
            {
                MyPressed = value;
            }
        }
        public bool Open
        {
            get
            {
                return MyOpen;
            }
            set
            {
                MyOpen = value;
            }
        }
        protected override void OnResize()
        {
            // Keeps the menu button at the right edge with 2-pixel margins, its width taken from
            // Art.TimelineItemHeight rather than from this row's height.
            int Wid = Art.TimelineItemHeight - 4;
            MyMenuButton.Bounds = new Rectangle(Width - Wid - 2, 1, Wid, Height - 2);
        }
        //*************************************************
        public override void OnRender(RenderEvent e)
        {
            // A locked layer gets the lighter 210 fill and only a focus frame. Otherwise the 170
            // fill is used and the button look goes pressed, then focused, then hovered, in that
            // order of priority.
            if (Layer.Lock)
            {
                e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(210), new Rectangle(0, 0, Width, Height));
                if (Focused)
                {
                    Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width, Height - 1), PushButtonState.Default);
                }
            }
            else
            {
                e.Graphics.FillFlatRectangle(ArtColors.CurrentGUI.GetBrush(170), new Rectangle(0, 0, Width, Height));
                if (Pressed)
                {
                    Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width, Height - 1), PushButtonState.Pressed);
                }
                else if (Focused)
                {
                    Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width, Height - 1), PushButtonState.Default);
                }
                else if (MyOver)
                {
                    Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width, Height - 1), PushButtonState.Hot);
                }
            }
            // Bottom and right border lines separate this row from its neighbours.
            e.Graphics.DrawLine(ArtColors.BorderPen, 0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(ArtColors.BorderPen, Width - 1, 0, Width - 1, Height);

            RenderImage Img = null;
            // Icon priority: lock beats hidden, which beats the plain folder.
            if (Layer.Lock)
            {
                Img = ImageManager.Get("Lock");
            }
            else if (Layer.Hidden)
            {
                Img = ImageManager.Get("Eye");
            }
            else
            {
                Img = ImageManager.Get("Folder");
            }

            int Left = 0;
            // The fold arrow and its reserved width appear only when the row's own Lock is off: a
            // filled down angle when open, an outlined right angle when closed.
            if (!Lock)
            {
                Rectangle Rec = new Rectangle(Left + 2, (int)(Height * 0.05), (int)(Height * 0.9), (int)(Height * 0.9));
                if (Open)
                {
                    e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver, MyPressed, false), ArtSymbols.Get(Symbols.DownAngle, Rec));
                }
                else
                {
                    RenderPen Pen = new RenderPen(ArtColors.GetTextBrush(MyOver, MyPressed, false).Color, 1);
                    e.Graphics.DrawPath(Pen, ArtSymbols.Get(Symbols.RightAngle, Rec));
                    Pen.Dispose();
                }
                Left += 4 + (int)(Height * 0.9);
            }
            if (Lock)
            {
                Art.DrawImageDisabled(e.Graphics, Img, new Rectangle(Left, 1, Height - 3, Height - 3), 0.7F);
            }
            else
            {
                Art.DrawImageInCentre(e.Graphics, Img, new Rectangle(Left, 1, Height- 3, Height - 3));
            }
            Left += Height - 1;
            // The name is drawn only when the control's Text is set and the rename box is not
            // showing, but the string drawn is Layer.Name.
            if (!string.IsNullOrEmpty(Text))
            {
                if (MyTextBox == null || !MyTextBox.Visible)
                {
                    Rectangle Rec = new Rectangle(Left, 0, Width - Left - Height, Height - 2);
                    if (Layer.Lock)
                    {
                        Art.DrawBoldTextInCenterLeft(e.Graphics, Layer.Name, Art.TextHeight * 0.9F, ArtColors.GetTextBrush(false, false, true), Rec);
                    }
                    else
                    {
                        Art.DrawBoldTextInCenterLeft(e.Graphics, Layer.Name, Art.TextHeight * 0.9F, ArtColors.GetTextBrush(MyOver || Focused, MyPressed, false), Rec);
                    }
                }
            }
            // A sprite drop frames the whole row; a layer or item insertion draws one line on the
            // bottom or top edge, following MyDropBelow.
            if (ShowDrop)
            {
                e.Graphics.DrawRectangle(Art.DropPen, new Rectangle(1, 1, Width - 4, Height - 4));
            }
            else if (ShowInsertDrop)
            {
                if (MyDropBelow)
                {
                    e.Graphics.DrawLine(Art.DropPen, 1, Height - 2, Width - 1, Height - 2);
                }
                else
                {
                    e.Graphics.DrawLine(Art.DropPen, 1, 0, Width - 1, 0);
                }
            }
            base.OnRender(e);
        }
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                // With a frame selected this row accepts every key; otherwise only shortcuts,
                // which go through RunShortcut.
                if (LocalChange.Get(MyMovie).SelectedFrame != null)
                {
                    return KeyControlTypes.All;
                }
                else
                {
                    return KeyControlTypes.Shortcuts;
                }
            }
        }
        public override void OnDoubleClick()
        {
            RunShortcut("Rename");
        }
        public bool RunShortcut(string NewId)
        {
            RenderForm Host = Controls.HostControl;
            // Mirrors the Duplicate, Rename and delete menu actions; the delete id here is
            // "Delete", not the menu's "DeleteLayer". It returns true when handled so the caller
            // stops looking.
            Tools.WriteLine("Host " + Host + " " + NewId);
            switch (NewId)
            {
                case "Duplicate":
                    {
                        Host.Rendering = false;
                        Layer Item = LocalChange.Get(MyMovie).SelectedLayer.Duplicate();
                        LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, Item);
                        MyMovie.CurrentScene.AddLayer(0, Item);
                        LocalChange.Get(MyMovie).SelectedLayer = Item;
                        MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
                        Host.Rendering = true;
                        return true;
                    }
                case "Rename":
                    {
                        StartRename();
                        return true;
                    }
                case "Delete":
                    {
                        Host.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.RemoveItem(MyMovie.CurrentScene, Index, LocalChange.Get(MyMovie).SelectedLayer);
                        MyMovie.CurrentScene.RemoveLayer(LocalChange.Get(MyMovie).SelectedLayer);
                        // Same choice of next selection as the menu's DeleteLayer case.
                        if (MyMovie.CurrentScene.LayerCount > Index + 1)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index];
                        }
                        else
                        {
                            if (MyMovie.CurrentScene.LayerCount > 0)
                            {
                                if (Index == 0)
                                {
                                    LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[0];
                                }
                                else
                                {
                                    LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[Index - 1];
                                }
                            }
                            else
                            {
                                LocalChange.Get(MyMovie).SelectedLayer = null;
                            }
                        }
                        Host.Rendering = true;
                        return true;
                    }
            }
            return false;
        }
    }
}
