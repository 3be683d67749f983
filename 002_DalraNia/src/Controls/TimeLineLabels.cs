/*
 * Builds and lays out the label column of a timeline editor: one row for scene scripts when the
 * holder is in Movie mode, then one row per layer followed by its sprite rows, next to a clipped
 * scroll area that holds the frame grid. The Movie setter must run first, because nearly every
 * method reads selection and undo state through LocalChange.Get(MyMovie). Global change
 * notifications lead either to a full rebuild through Refresh, for structural changes, or to a
 * repaint through Invalidate, for cosmetic ones. Editing commands (copy, paste, duplicate, delete
 * and time nudges) change the scene, record undo entries and then refresh the grid. Events from
 * child rows and the grid are passed outward through this control's own events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls
{
    /// <summary>
    /// A solid, selectable render control that takes the label width at construction; OnResize sets
    /// its height from the stacked rows, and the parent's size sets its width.
    /// </summary>
    internal class TimeLineLabels : RenderControl
    {
        /// <summary>
        /// Pixel width of the label column. Every label row is placed at x 0 with this width, and
        /// the scroll area starts at this x offset, so the frame grid begins where the labels end.
        /// </summary>
        private int LabelWidth = 225;
        /// <summary>
        /// Set only through the Movie property; the editing commands and the paste handler assume
        /// it has been assigned.
        /// </summary>
        private ISceneHolder MyMovie;
        /// <summary>
        /// One row per layer of the current scene, in scene order. Refresh rebuilds the list as a
        /// whole, and OnResize, SelectLayer and MoveSprite walk it to find the row for a model
        /// Layer.
        /// </summary>
        private List<TimelineLayer> MyLayers = new List<TimelineLayer>();
        /// <summary>
        /// Clipping container placed right of the labels, with MyLine as its child. Shifting
        /// MyLine's Left or Top scrolls the grid, and the drag handler negates those offsets to get
        /// the visible rectangle.
        /// </summary>
        private ZalneMex.Controls.ControlNoSelect MyScroll = new ZalneMex.Controls.ControlNoSelect();
        private TimeLine MyLine = new TimeLine();
        /// <summary>
        /// Script row shown above the layers only while the holder is in Movie mode. Refresh
        /// disposes and recreates it, and OnResize reserves one item height for it when it exists.
        /// </summary>
        private TimelineScript MyScript;
        //Events
        public event VEmpty OnScrollToTime;
        /// <summary>
        /// Raised on every size change of the frame grid.
        /// </summary>
        public event VEmpty OnScrollWidthChanged;
        /// <summary>
        /// Receives a signed amount, negative while dragging past the left edge and positive past
        /// the right.
        /// </summary>
        public event VInt OnScroll;
        /// <summary>
        /// Raised with the layer or sprite row that received focus.
        /// </summary>
        public event VControl OnShow;
        public event VSprite OnEditSprite;
        public event VEmpty OnEditFrame;
        /// <summary>
        /// Relays library drops made on a layer row, passing both values through unchanged.
        /// </summary>
        public event VObjectObject OnDropLibraryItem;
        //Constructors
        public TimeLineLabels()
        {
            IsSolid = true;
            Width = LabelWidth;
            BackColor = ArtColors.Control;
            Selectable = true;
            // MyLine goes inside MyScroll so that clipping hides the part of the grid outside the
            // area right of the labels.
            Controls.Add(MyScroll);
            MyScroll.ClipBounds = true;
            MyScroll.Controls.Add(MyLine);
            // These two handlers decide whether a change needs a full row rebuild or only a
            // repaint.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
            GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
            MyLine.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
            MyLine.OnScrollToTime += new VEmpty(MyLine_OnScrollToTime);
            MyLine.OnEditFrame += new VEmpty(MyLine_OnEditFrame);
            MyLine.MouseDrag += new VObjectMouse(MyLine_MouseDrag);
            // Row heights come from Art, so a change in interface size requires a new layout.
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            MyLine.SizeChanged += new VObject(MyLine_OnSizeChanged);
        }

        /// <summary>
        /// Forwards grid size changes without arguments; listeners read TimeLineWidth for the new
        /// value.
        /// </summary>
        private void MyLine_OnSizeChanged(object Sender)
        {
            if (OnScrollWidthChanged != null) OnScrollWidthChanged();
        }

        private void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }

        /// <summary>
        /// Auto-scrolls while a drag runs just past the visible grid. The visible rectangle in grid
        /// coordinates is the negated grid offset, sized to the scroll area. Only a 20-pixel band
        /// beyond the left or right edge scrolls, at half the overshoot. For example, with visible
        /// Left 100 and e.X 90 the amount is (100-90)/2*-1 = -5, while e.X 80 or less does nothing.
        /// Integer division turns a 1-pixel overshoot into 0. Vertical overshoot passes the outer
        /// test but causes no scroll.
        /// </summary>
        private void MyLine_MouseDrag(object Value, RenderMouseEvent e)
        {
            // The whole auto-scroll depends on a listener being attached to OnScrollToTime.
            if (OnScrollToTime != null)
            {
                Rectangle MyRect = new Rectangle(MyLine.Left * -1, MyLine.Top * -1, MyScroll.Width, MyScroll.Height);
                if (e.X < MyRect.Left || e.Y < MyRect.Top || e.X > MyRect.Right || e.Y > MyRect.Bottom)
                {
                    // Host rendering is suspended while the OnScroll callbacks run and is switched
                    // back on afterwards.
                    Controls.HostControl.Rendering = false;
                    if (e.X < MyRect.Left && e.X > MyRect.Left - 20) OnScroll((MyRect.Left - e.X) / 2 * -1);
                    if (e.X > MyRect.Right && e.X < MyRect.Right + 20) OnScroll((e.X - MyRect.Right) / 2);
                    Controls.HostControl.Rendering = true;
                }
            }
        }

        private void MyLine_OnEditFrame()
        {
            if (OnEditFrame != null) OnEditFrame();
        }

        private void MyLine_OnScrollToTime()
        {
            if (OnScrollToTime != null) OnScrollToTime();
        }

        /// <summary>
        /// Handles Ctrl+C and Ctrl+V for the frame selection. Modifiers are stripped from a
        /// duplicate of the shortcut and only its first key is compared. The Ctrl state is read
        /// live from the keyboard, where the left Windows key also counts. Copy places the
        /// selection XML on the clipboard under a named format and shows any exception in an error
        /// message box. Paste runs only when the clipboard holds that same format.
        /// </summary>
        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            keyData = keyData.Duplicate();
            keyData.RemoveModifiers();
            Keys keyCode = keyData.GetFirstKey();
            bool ctrl = KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin);
            switch (keyCode)
            {
                case Keys.C: //Copy
                    if (ctrl)
                    {
                        try
                        {
                            ZalneMex.Render.Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                        }
                        catch (Exception e)
                        {
                            ZalneMex.Forms.MessageForm.Show(this, e.Message, ZalneMex.Languages.Lang.Get("Error"), "Error");
                        }
                        // Returning true tells the caller the copy keystroke was handled, whether
                        // or not the copy succeeded.
                        return true;
                    }
                    break;
                case Keys.V: //Paste frame
                    if (ctrl)
                    {
                        if (ZalneMex.Render.Clipboard.ContainsData("Drarevex.Frames")) MyLine_OnPasteFrames();
                    }
                    // Paste falls through to return false even when it ran, unlike copy.
                    break;
            }
            return false;
        }

        /// <summary>
        /// Pastes frame XML from the clipboard into the selected layer and the scene's script
        /// track, shifted so that the copied block lines up with the current playhead. Rendering
        /// stays off for the whole operation. Any exception in the outer block is swallowed, and
        /// rendering is switched back on at the end.
        /// </summary>
        private void MyLine_OnPasteFrames()
        {
            Controls.HostControl.Rendering = false;
            ZalneMex.Tools.WriteLine("Paste Frames!");
            try
            {
                //Get Layer
                Layer MyLayer = LocalChange.Get(MyMovie).SelectedLayer;
                // A missing or locked target layer is replaced by a newly added layer, which also
                // becomes the selected layer.
                if (MyLayer == null || MyLayer.Lock)
                {
                    MyLayer = AddLayer();
                    LocalChange.Get(MyMovie).SelectedLayer = MyLayer;
                }
                // The selected frame is cleared before any frame is added, so afterwards the
                // selection comes from the SelectFrame calls below.
                LocalChange.Get(MyMovie).SelectedFrame = null;
                //Get xml
                string xml = null;
                try
                {
                    // A failed clipboard read switches rendering back on and returns before the
                    // scene is changed.
                    xml = (string)ZalneMex.Render.Clipboard.GetData("Drarevex.Frames");
                }
                catch { Controls.HostControl.Rendering = true; return; }
                //Load doc
                System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
                Doc.LoadXml(xml);
                //Find times
                int OldTime = 0;
                // The root "time" attribute is the time the frames were copied from; it defaults
                // to 0 when the attribute is absent.
                if (Doc.DocumentElement.Attributes["time"] != null) OldTime = ZalneMex.Tools.ToInt(Doc.DocumentElement.Attributes["time"].Value);
                // For example, frames copied at time 10 with the playhead at 25 give an offset of
                // +15, so a frame saved at 12 is pasted at 27.
                int OffSet = LocalChange.Get(MyMovie).Time - OldTime;

                //Loop through scripts and frames
                System.Xml.XmlNode cNode = Doc.DocumentElement.FirstChild;
                System.Xml.XmlNode fNode = null;
                Sprite MySprite;
                // lName and Iteration persist across child elements. Consecutive elements with the
                // same item go to successive sprites of the layer. An element with a new name
                // searches forward from the sprite last used.
                string ItemName = null, lName = null;
                int Iteration = 0;
                while (cNode != null)
                {
                    // A "scripts" element holds script frames for the current scene. Any other
                    // element with an "item" attribute holds one sprite's frames, and all
                    // remaining elements are skipped.
                    if (ZalneMex.Tools.StringToLower(cNode.Name) == "scripts")
                    {
                        fNode = cNode.FirstChild;
                        while (fNode != null)
                        {
                            ScriptFrame SF = new ScriptFrame(fNode, MyMovie.CurrentScene.Scripts);
                            SF.Time += OffSet;
                            // Frames that would land before time 0, or on a script time already
                            // taken, are dropped.
                            if (SF.Time >= 0 && !MyMovie.CurrentScene.Scripts.HasFrame(SF.Time))
                            {
                                MyMovie.CurrentScene.Scripts.AddFrame(SF);
                                // After sorting, the new frame's index is found by reference, so
                                // the undo entry records the position it actually holds.
                                MyMovie.CurrentScene.Scripts.Sort();
                                int N = 0;
                                for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
                                {
                                    if (MyMovie.CurrentScene.Scripts[i] == SF)
                                    {
                                        N = i;
                                        break;
                                    }
                                }
                                LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene.Scripts, N, SF);
                                LocalChange.Get(MyMovie).SelectFrame(SF);
                            }
                            fNode = fNode.NextSibling;
                        }
                    }
                    else if (cNode.Attributes["item"] != null)
                    {
                        //Get or make sprite
                        ItemName = cNode.Attributes["item"].Value;
                        ILibraryItem MyItem = MyMovie.Library[ItemName];
                        // In Timeline mode only library items that exist and allow timeline use
                        // are pasted. In other modes any item name is accepted, even one missing
                        // from the library.
                        if (MyMovie.ChangeName != ISceneNames.Timeline || (MyItem != null && MyItem.AllowInTimeline))
                        {
                            //If there's more than one sprite on the this layer with the same ItemName we increment by one
                            if (lName == ItemName) Iteration++;
                            lName = ItemName;
                            //Loop through till we find
                            MySprite = null;
                            // Walks the layer's sprites from Iteration until one with this item
                            // name is found; running past the end appends a new sprite at that
                            // index, recorded in undo before it is added. For example, with
                            // sprites [A, B] and an element for C at Iteration 0, A and B are
                            // checked and C is created at index 2.
                            do
                            {
                                if (Iteration >= MyLayer.Count)
                                {
                                    //Make new
                                    MySprite = new Sprite(MyLayer);
                                    MySprite.ItemName = ItemName;
                                    LocalChange.Get(MyMovie).Undo.AddItem(MyLayer, Iteration, MySprite);
                                    MyLayer.AddSprite(Iteration, MySprite);
                                }
                                else if (MyLayer[Iteration].ItemName == ItemName) MySprite = MyLayer[Iteration];
                                else Iteration++;
                            }
                            while (MySprite == null);
                            //Add frames!
                            fNode = cNode.FirstChild;
                            while (fNode != null)
                            {
                                Frame NewFrame = new Frame(MySprite, fNode);
                                NewFrame.Time += OffSet;
                                // The same rule as for scripts applies: negative or occupied times
                                // are skipped, and the sorted index is recorded in undo.
                                if (NewFrame.Time >= 0 && !MySprite.HasFrame(NewFrame.Time))
                                {
                                    MySprite.AddFrame(NewFrame);
                                    MySprite.Sort();
                                    int N = 0;
                                    for (int i = 0; i < MySprite.Count; i++)
                                    {
                                        if (MySprite[i] == NewFrame)
                                        {
                                            N = i;
                                            break;
                                        }
                                    }
                                    LocalChange.Get(MyMovie).Undo.AddItem(MySprite, N, NewFrame);
                                    LocalChange.Get(MyMovie).SelectFrame(NewFrame);
                                }
                                fNode = fNode.NextSibling;
                            }
                        }
                    }
                    cNode = cNode.NextSibling;
                }
            }
            catch { }
            Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// Creates a layer named with the localized base word plus the smallest positive number not
        /// already in use. For example, with "Layer1" and "Layer3" present it picks "Layer2",
        /// because the do loop rescans from the start after each collision. The new layer goes to
        /// index 0 of the current scene, is recorded in undo first and marks the document unsaved.
        /// </summary>
        public Layer AddLayer()
        {
            int x = 0;
            bool Redo = false;
            string BaseName = ZalneMex.Languages.Lang.Get("Layer");
            int i;
            do
            {
                Redo = false;
                x++;
                for (i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                {
                    if (MyMovie.CurrentScene[i].Name == BaseName + x)
                    {
                        Redo = true;
                        break;
                    }
                }
            }
            while (Redo);
            Layer MyLayer = new Layer(MyMovie.CurrentScene);
            MyLayer.Name = BaseName + x;
            LocalChange.Get(MyMovie).Undo.AddItem(MyMovie.CurrentScene, 0, MyLayer);
            MyMovie.CurrentScene.AddLayer(0, MyLayer);
            LocalChange.Saved = false;
            return MyLayer;
        }

        /// <summary>
        /// Scrolls only when the frame's 8-pixel cell, which starts at x = 20 + 8 * time, would
        /// fall outside the visible area with an 8-pixel margin; otherwise HScroll is left
        /// unchanged. For example, time 50, scroll width 400 and value 0 give Left 420, which
        /// exceeds 400-8-8 = 384, so the value becomes 428-400+8 = 36. A cell left of the view sets
        /// the value to its Left minus 8.
        /// </summary>
        public void ScrollToTime(ScrollPlus HScroll, int NewTime)
        {
            //Scroll to by chance
            Rectangle MyIndicator = new Rectangle(20 + 8 * NewTime, 0, 8, 20);
            if (MyIndicator.Left - HScroll.Value > MyScroll.Width - MyIndicator.Width - 8)
            {
                HScroll.Value = MyIndicator.Right - MyScroll.Width + 8;
                return;
            }
            if (MyIndicator.Right - HScroll.Value < 8)
            {
                HScroll.Value = MyIndicator.Left - 8;
                return;
            }
        }

        /// <summary>
        /// Focuses the row for L and, if asked, starts an inline rename. Nothing happens when L has
        /// no row, for example before Refresh has built the rows.
        /// </summary>
        public void SelectLayer(Layer L, bool Rename)
        {
            for (int i = 0; i < MyLayers.Count; i++)
            {
                if (MyLayers[i].Layer == L)
                {
                    MyLayers[i].Focus();
                    if (Rename)
                    {
                        MyLayers[i].StartRename();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Width of the frame grid; a change to it raises OnScrollWidthChanged.
        /// </summary>
        public int TimeLineWidth
        {
            get { return MyLine.Width; }
        }

        /// <summary>
        /// A negative Left shifts the grid left inside the clipping container, bringing later times
        /// into view; the drag handler reads this offset back.
        /// </summary>
        public int TimeLineLeft
        {
            get { return MyLine.Left; }
            set { MyLine.Left = value; }
        }
        /// <summary>
        /// Selection changes only cause a repaint, and only when the change name matches the mode
        /// the holder is currently in.
        /// </summary>
        private void GlobalChange_OnItemChanged(string Value1)
        {
            switch (Value1)
            {
                case "TimelineSelectedLayer":
                    if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Timeline) Invalidate();
                    break;
                case "MovieSelectedLayer":
                    if (MyMovie != null && MyMovie.ChangeName == ISceneNames.Movie) Invalidate();
                    break;
            }
        }

        /// <summary>
        /// Structural changes to layers, movies or scenes (items added or removed, a lock toggle, a
        /// scene switch) rebuild every row through Refresh. Library item changes, frame time
        /// changes and sprite item name changes only repaint. Each type check returns after its
        /// switch, so the order of the checks decides the branch for an object that matches several
        /// types.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value1 is Layer)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "Lock":
                        Refresh();
                        break;
                }
                return;
            }

            if (Value1 is Movie || Value1 is Scene)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "CurrentScene":
                        Refresh();
                        break;
                }
                return;
            }

            if (Value1 is ILibraryItem)
            {
                Invalidate();
                return;
            }

            if (Value1 is ITimelineFrame)
            {
                switch (Value2)
                {
                    case "Time":
                        Invalidate();
                        break;
                }
                return;
            }
            if (Value1 is Sprite)
            {
                switch (Value2)
                {
                    case "ItemName":
                        Invalidate();
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Copies every selected sprite into index 0 of its own layer, recording each insertion in
        /// undo, and in each copy selects the frame at the selected frame's time. Because the outer
        /// check guarantees a selected frame, Time always comes from that frame. The holder is then
        /// moved to the current playhead time.
        /// </summary>
        public void Duplicate()
        {
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                Sprite[] SelSprites = LocalChange.Get(MyMovie).GetSelectedSprites(true);
                int Time = 0;
                if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    Time = LocalChange.Get(MyMovie).SelectedFrame.Time;
                else
                    Time = LocalChange.Get(MyMovie).Time;
                LocalChange.Get(MyMovie).SelectedFrame = null;
                for (int S = 0; S < SelSprites.Length; S++)
                {
                    Sprite MySprite = SelSprites[S];
                    Sprite NewSprite = MySprite.Duplicate(MySprite.Parent);
                    LocalChange.Get(MyMovie).Undo.AddItem(MySprite.Parent, 0, NewSprite);
                    MySprite.Parent.AddSprite(0, NewSprite);
                    for (int F = 0; F < NewSprite.Count; F++)
                    {
                        if (NewSprite[F].Time == Time)
                        {
                            LocalChange.Get(MyMovie).SelectFrame(NewSprite[F]);
                            break;
                        }
                    }
                }
                MyMovie.MoveToTime(LocalChange.Get(MyMovie).Time);
            }
        }

        /// <summary>
        /// Removes each selected frame from the scene's script track or from its sprite. The index
        /// it held is recorded in undo before removal, so that undo can restore its position. The
        /// selection is cleared afterwards.
        /// </summary>
        public void DeleteFrame()
        {
            foreach (ITimelineFrame TF in LocalChange.Get(MyMovie).GetSelectedFrames(true))
            {
                if (TF.IsScript)
                {
                    FrameScripts SF = MyMovie.CurrentScene.Scripts;
                    int P = -1;
                    for (int i = 0; i < SF.Count; i++)
                    {
                        if (SF[i] == TF)
                        {
                            P = i;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(SF, P, TF);
                    SF.RemoveFrame((ScriptFrame)TF);
                }
                else
                {
                    Sprite S = TF.Parent;
                    int P = -1;
                    for (int i = 0; i < S.Count; i++)
                    {
                        if (S[i] == TF)
                        {
                            P = i;
                            break;
                        }
                    }
                    LocalChange.Get(MyMovie).Undo.RemoveItem(S, P, TF);
                    S.RemoveFrame(TF);
                }
            }
            LocalChange.Get(MyMovie).SelectedFrame = null;
        }

        /// <summary>
        /// Finds the row for the selected frame's sprite inside the selected layer's row and hands
        /// the move in the given direction to it. Nothing happens when the selected layer has no
        /// row. A selected frame is required.
        /// </summary>
        public void MoveSprite(string Direction)
        {
            Layer MyLayer = LocalChange.Get(MyMovie).SelectedLayer;
            for (int i = 0; i < MyLayers.Count; i++)
            {
                if (MyLayers[i].Layer == MyLayer)
                {
                    for (int x = 0; x < MyLayers[i].Count; x++)
                    {
                        if (MyLayers[i][x].Sprite == LocalChange.Get(MyMovie).SelectedFrame.Parent)
                        {
                            MyLayers[i][x].SpriteMover(Direction);
                            return;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Moves every selected frame one step later, unless any frame would pass the last allowed
        /// time or collide. For each frame the check takes the first other frame in its track with
        /// a later time, which is the next neighbour when the track is sorted, and cancels the move
        /// if that neighbour is exactly one step ahead. For example, a frame at 4 is blocked by a
        /// neighbour at 5 but not by one at 6. The undo entry for the selected frame's Time is
        /// recorded before any change.
        /// </summary>
        public void IncreaseTime(ScrollPlus MyHScroll)
        {
            //Make sure we are actually selecting a frame!
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                ITimelineFrame Fr = null;
                //See if there is another frame in our way
                ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

                ITimelineFrame Frame;
                for (int C = 0; C < Frames.Length; C++)
                {
                    Frame = Frames[C];
                    // Any selected frame at MaxFrame - 1 or later cancels the whole move.
                    if (Frame.Time >= TimeLine.MaxFrame - 1) return;
                    Fr = null;
                    if (Frame.IsScript)
                    {
                        for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
                        {
                            if (Frame != MyMovie.CurrentScene.Scripts[i] && MyMovie.CurrentScene.Scripts[i].Time > Frame.Time)
                            {
                                Fr = MyMovie.CurrentScene.Scripts[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Frame.Parent.Count; i++)
                        {
                            if (Frame != Frame.Parent[i] && Frame.Parent[i].Time > Frame.Time)
                            {
                                Fr = Frame.Parent[i];
                                break;
                            }
                        }
                    }
                    if (Fr != null && Fr.Time == Frame.Time + 1) return;
                }
                //Store in Undo
                LocalChange.Get(MyMovie).Undo.ChangeProperty(
                    LocalChange.Get(MyMovie).SelectedFrame,
                    "Time"
                );
                //Set time
                //Save Selected
                ITimelineFrame MySel = LocalChange.Get(MyMovie).SelectedFrame;
                //Loop through selected frames
                for (int i = 0; i < Frames.Length; i++)
                {
                    // Frames that do not use the timeline stay in place, although they still took
                    // part in the checks above.
                    if (Frames[i].UseTimeline) Frames[i].Time += 1;
                }

                //Restore Selected
                LocalChange.Get(MyMovie).SelectFrame(MySel);

                //Refresh timeline
                MyLine.Refresh();
                // Keeps the selected frame's cell in view after the move.
                ScrollToTime(MyHScroll, LocalChange.Get(MyMovie).SelectedFrame.Time); //make sure it doesn't scroll away
            }
        }

        /// <summary>
        /// Mirror of IncreaseTime. For each frame the scan keeps the last earlier frame seen before
        /// reaching the frame itself, which is its predecessor in a sorted track, and cancels the
        /// move if that predecessor is exactly one step before.
        /// </summary>
        public void DecreaseTime(ScrollPlus MyHScroll)
        {
            //Make sure we are actually selecting a frame!
            if (LocalChange.Get(MyMovie).SelectedFrame != null)
            {
                ITimelineFrame Fr = null;
                //See if there is another frame in our way
                ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);

                ITimelineFrame Frame;
                for (int C = 0; C < Frames.Length; C++)
                {
                    Frame = Frames[C];
                    // Any selected frame already at time 0 cancels the whole move.
                    if (Frame.Time == 0) return;
                    Fr = null;
                    if (Frame.IsScript)
                    {
                        for (int i = 0; i < MyMovie.CurrentScene.Scripts.Count; i++)
                        {
                            if (Frame != MyMovie.CurrentScene.Scripts[i] && MyMovie.CurrentScene.Scripts[i].Time < Frame.Time)
                            {
                                Fr = MyMovie.CurrentScene.Scripts[i];
                            }
                            else if (Frame == MyMovie.CurrentScene.Scripts[i])
                                break;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Frame.Parent.Count; i++)
                        {
                            // For sprite frames a neighbour counts only when the sprite uses the
                            // timeline; otherwise Fr stays null and nothing blocks the move.
                            if (Frame != Frame.Parent[i] && Frame.Parent[i].Time < Frame.Time && Frame.Parent.UseTimeline)
                            {
                                Fr = Frame.Parent[i];
                            }
                            else if (Frame == Frame.Parent[i])
                                break;
                        }
                    }
                    if (Fr != null && Fr.Time == Frame.Time - 1) return;
                }
                //Store in Undo
                LocalChange.Get(MyMovie).Undo.ChangeProperty(
                    LocalChange.Get(MyMovie).SelectedFrame,
                    "Time"
                );
                //Set time
                //Save Selected
                ITimelineFrame MySel = LocalChange.Get(MyMovie).SelectedFrame;
                //Loop through selected frames
                for (int i = 0; i < Frames.Length; i++)
                {
                    if (Frames[i].UseTimeline) Frames[i].Time -= 1;
                }
                //Restore Selected
                LocalChange.Get(MyMovie).SelectFrame(MySel);

                //Refresh timeline
                MyLine.Refresh();
                ScrollToTime(MyHScroll, LocalChange.Get(MyMovie).SelectedFrame.Time); //make sure it doesn't scroll away
            }
        }

        //Properties
        public ISceneHolder Movie
        {
            // Assigning a holder also passes it to the grid and selects the first unlocked layer
            // of the current scene. The selection is null when there is no scene or every layer is
            // locked. The setter only repaints, so the rows are built by a later Refresh.
            set
            {
                MyMovie = value;
                MyLine.Movie = value;
                if (MyMovie.SceneCount == 0)
                {
                    LocalChange.Get(MyMovie).SelectedLayer = null;
                }
                else
                {
                    bool Found = false;
                    for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                    {
                        if (!MyMovie.CurrentScene[i].Lock)
                        {
                            LocalChange.Get(MyMovie).SelectedLayer = MyMovie.CurrentScene[i];
                            Found = true;
                            break;
                        }
                    }
                    if (!Found)
                        LocalChange.Get(MyMovie).SelectedLayer = null;
                }
                Invalidate();
            }
            get { return MyMovie; }
        }

        /// <summary>
        /// Subscribes to the new parent's size changes so that this control follows its width.
        /// </summary>
        protected override void OnParentChanged()
        {
            if (Parent != null)
                Parent.SizeChanged += new VObject(Parent_SizeChanged);
        }

        /// <summary>
        /// Follows the parent's width with a floor of 400 pixels; a 300-pixel parent still yields
        /// 400. The label column keeps its fixed width, so the scroll area gets the rest.
        /// </summary>
        private void Parent_SizeChanged(object sender)
        {
            int w = Parent.Width;
            if (w < 400) w = 400;
            this.Width = w;
        }

        /// <summary>
        /// Rebuilds all rows from the current scene. The old script, layer and sprite rows are
        /// detached from their handlers and disposed, then new rows are created with handlers
        /// attached, laid out, and the grid is refreshed. Nothing happens until both a holder and a
        /// parent are set.
        /// </summary>
        public override void Refresh()
        {
            if (MyMovie != null && Parent != null)
            {
                if (MyScript != null)
                {
                    MyScript.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                    Controls.Remove(MyScript);
                    MyScript.Dispose();
                    MyScript = null;
                }
                TimelineLayer L;
                TimelineSprite S;
                for (int i = MyLayers.Count - 1; i >= 0; i--)
                {
                    // Each pass takes the last remaining row and removes it, so counting down
                    // empties the list.
                    L = MyLayers[MyLayers.Count - 1];
                    // Handlers are detached using newly created delegates; removal still matches
                    // because delegate equality compares target and method.
                    L.OnOpenChanged -= new VObject(L_OnOpenChanged);
                    L.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                    L.OnDropLibraryItem -= new VObjectObject(L_OnDropLibraryItem);
                    L.GotFocus -= new VObject(Item_GotFocus);
                    for (int x = 0; x < L.Count; x++)
                    {
                        S = L[x];
                        S.Index = x;
                        S.OnFramesChanged -= new VEmpty(S_OnFramesChanged);
                        S.OnPasteFrames -= new VEmpty(MyLine_OnPasteFrames);
                        S.OnEditSprite -= new VSprite(S_OnEditSprite);
                        S.GotFocus -= new VObject(Item_GotFocus);
                        Controls.Remove(S);
                        S.Dispose();
                    }
                    MyLayers.Remove(L);
                    Controls.Remove(L);
                    L.Dispose();
                }
                MyLayers.Clear();
                if (MyMovie.CurrentScene != null)
                {
                    // The script row exists only in Movie mode, which is why OnResize checks it
                    // for null.
                    if (MyMovie.ChangeName == ISceneNames.Movie)
                    {
                        MyScript = new TimelineScript(MyMovie);
                        Controls.Add(MyScript);
                        MyScript.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                    }
                    for (int i = 0; i < MyMovie.CurrentScene.LayerCount; i++)
                    {
                        L = new TimelineLayer(MyMovie);
                        L.Layer = MyMovie.CurrentScene[i];
                        L.Text = L.Layer.Name;
                        L.Lock = L.Layer.Lock;
                        L.Open = L.Layer.Open;
                        L.OnOpenChanged += new VObject(L_OnOpenChanged);
                        L.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                        L.OnDropLibraryItem += new VObjectObject(L_OnDropLibraryItem);
                        L.GotFocus += new VObject(Item_GotFocus);
                        // Index records the row's position within the scene's layers, and sprite
                        // rows get their position within the layer the same way.
                        L.Index = i;
                        MyLayers.Add(L);
                        Controls.Add(L);
                        for (int x = 0; x < MyMovie.CurrentScene[i].Count; x++)
                        {
                            S = new TimelineSprite(MyMovie, MyMovie.CurrentScene[i][x]);
                            S.Text = S.Sprite.ItemName;
                            S.Icon = S.Icon;
                            S.Index = x;
                            S.OnFramesChanged += new VEmpty(S_OnFramesChanged);
                            S.OnPasteFrames += new VEmpty(MyLine_OnPasteFrames);
                            S.OnEditSprite += new VSprite(S_OnEditSprite);
                            S.GotFocus += new VObject(Item_GotFocus);
                            L.Add(S);
                            Controls.Add(S);
                        }
                    }
                }
                OnResize();
                MyLine.Refresh();
            }
        }

        private void L_OnDropLibraryItem(object Value1, object Value2)
        {
            if (OnDropLibraryItem != null) OnDropLibraryItem(Value1, Value2);
        }

        private void S_OnEditSprite(Sprite NewSprite)
        {
            if (OnEditSprite != null) OnEditSprite(NewSprite);
        }

        private void Item_GotFocus(object sender)
        {
            if (OnShow != null) OnShow((RenderControl)sender);
        }

        /// <summary>
        /// Opening or closing a layer changes which sprite rows are visible, so both the layout and
        /// the grid are redone.
        /// </summary>
        private void L_OnOpenChanged(object Value)
        {
            OnResize();
            MyLine.Refresh();
        }

        /// <summary>
        /// A change to a sprite's frames only needs the grid redrawn, since the label rows stay the
        /// same.
        /// </summary>
        private void S_OnFramesChanged()
        {
            MyLine.Refresh();
        }

        /// <summary>
        /// Stacks rows from the top of the label column: the script row at full item height, then
        /// each layer row at the small height followed by its sprite rows at full height. Sprite
        /// rows are shown only while their layer is open and unlocked; hidden rows take no space.
        /// For example, with item height 20 and small height 16, a script row and two layers, one
        /// open with three sprites, give 20+16+60+16 = 112 as the control height.
        /// </summary>
        protected override void OnResize()
        {
            MyScroll.Bounds = new Rectangle(LabelWidth, 0, Width - LabelWidth, Height);
            int top = 0;
            if (MyScript != null)
            {
                MyScript.Bounds = new Rectangle(0, top, LabelWidth, Art.TimelineItemHeight);
                top += Art.TimelineItemHeight;
            }
            for (int i = 0; i < MyLayers.Count; i++)
            {
                MyLayers[i].Bounds = new Rectangle(0, top, LabelWidth, Art.TimelineSmallItemHeight);
                top += Art.TimelineSmallItemHeight;
                for (int x = 0; x < MyLayers[i].Count; x++)
                {
                    if (MyLayers[i].Open && !MyLayers[i].Lock)
                    {
                        MyLayers[i][x].Bounds = new Rectangle(0, top, LabelWidth, Art.TimelineItemHeight);
                        MyLayers[i][x].Visible = true;
                        top += Art.TimelineItemHeight;
                    }
                    else
                    {
                        MyLayers[i][x].Visible = false;
                    }
                }
            }
            if (Height != top) Height = top;
        }
    }
}
