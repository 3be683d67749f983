/*
 * Draws the header row for the current scene's script frames and offers a popup menu to copy and
 * paste frames and to move script times. The "more" button, a right click, Return and the Apps key
 * all lead to ShowSpriteMenu. Before showing the menu, ShowSpriteMenu sets which items are visible
 * from the selection shared through LocalChange.Get(MyMovie). OnSpriteMenuPress picks the action
 * from the pressed item's id. Every time change first records the old Time values on the undo
 * stack, so one undo restores them. Pasting and reacting to changed frames are left to whoever
 * handles OnPasteFrames and OnFramesChanged.
 */
using System;
using System.Collections.Generic;

using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using System.Drawing;
using DalraNia.Animation;
using ZalneMex.Menus;
using ZalneMex.Forms;
using ZalneMex.Languages;
using DalraNia.Forms;

namespace DalraNia.Controls
{
    class TimelineScript : ZalneMex.Render.RenderControl
    {
        /// <summary>
        /// Sits at the right edge (see OnResize); clicking it opens the same menu as a right click,
        /// anchored at the button's centre.
        /// </summary>
        FlatButton MyMenuButton = new FlatButton();
        PopupMenu MySpriteMenu = new PopupMenu();

        #region Constructor

        /// <summary>
        /// NewMovie supplies both the current scene's scripts and the key into LocalChange, where
        /// the selection, playhead time and undo stack live.
        /// </summary>
        public TimelineScript(ISceneHolder NewMovie)
        {
            MyMovie = NewMovie;

            Selectable = true;
            IsSolid = true;

            MyMenuButton.Symbol = Symbols.More;
            MyMenuButton.Arrangement = ButtonArrangements.Right;
            MyMenuButton.Click += new VObject(MyMenuButton_Click);
            Controls.Add(MyMenuButton);

            // The order of these items matters, because ShowSpriteMenu reaches them by index: 0
            // CopyFrames, 1 PasteFrames, 2 IncreaseTime, 3 DecreaseTime; InsertTime and RemoveTime
            // (4 and 5) are never hidden.
            MySpriteMenu.AddItem(new RenderMenuItem("~CopyFrames", "CopyFrames", ImageManager.Get("Copy"),new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~PasteFrames", "PasteFrames", ImageManager.Get("Paste"),new VObjectString(OnSpriteMenuPress)));
            MySpriteMenu.AddItem(new RenderMenuItem("~IncreaseTime", "IncreaseTime", ImageManager.Get("AddTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(new Keys[2] { Keys.Control, Keys.Right })));
            MySpriteMenu.AddItem(new RenderMenuItem("~DecreaseTime", "DecreaseTime", ImageManager.Get("RemoveTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(new Keys[2] { Keys.Control, Keys.Left })));
            MySpriteMenu.AddItem(new RenderMenuItem("~InsertTime", "InsertTime", ImageManager.Get("AddTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(new Keys[3] { Keys.Control, Keys.Alt, Keys.Right })));
            MySpriteMenu.AddItem(new RenderMenuItem("~RemoveTime", "RemoveTime", ImageManager.Get("RemoveTime"), new VObjectString(OnSpriteMenuPress), new ShortcutKey(new Keys[3] { Keys.Control, Keys.Alt, Keys.Left })));
        }

        /// <summary>
        /// Ctrl+Alt+Right and Ctrl+Alt+Left run InsertTime and RemoveTime directly, without opening
        /// the menu; every other key goes to the base control.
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
            return base.ProcessCmdKey(keyData);
        }

        public override void Dispose()
        {
            // Detaches the handler added in the constructor before the base disposes the child
            // controls.
            MyMenuButton.Click -= new VObject(MyMenuButton_Click);
            base.Dispose();
        }

        #endregion

        #region MenuButton

        void MyMenuButton_Click(object Value)
        {
            // With no selection, or a frame that is not a script, the menu acts on the scene's
            // first script; a script already selected stays selected.
            if (LocalChange.Get(MyMovie).SelectedFrame == null || !LocalChange.Get(MyMovie).SelectedFrame.IsScript)
                if (MyMovie.CurrentScene.Scripts.Count > 0)
                    LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts.GetFirstScript();
            ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
        }

        #endregion

        #region SpriteMenu

        void ShowSpriteMenu(int X, int Y)
        {
            // A hidden control shows no menu.
            if (!Visible)
                return;

            // Copy is offered only when both a layer and a frame are selected.
            if (LocalChange.Get(MyMovie).SelectedLayer == null)
            {
                MySpriteMenu[0].Visible = false;
            }
            else
            {
                MySpriteMenu[0].Visible = LocalChange.Get(MyMovie).SelectedFrame != null;
            }

            // Reading the clipboard can throw; any failure just hides Paste.
            try
            {
                MySpriteMenu[1].Visible = Clipboard.ContainsData("Drarevex.Frames");
            }
            catch
            {
                MySpriteMenu[1].Visible = false;
            }

            // Finds the script frames on either side of the selected one, so a move by one step
            // can never land on a neighbour's time.
            if (LocalChange.Get(MyMovie).SelectedFrame != null && LocalChange.Get(MyMovie).SelectedFrame.IsScript)
            {
                ITimelineFrame Last = null;
                ITimelineFrame Next = null;
                ITimelineFrame Current = LocalChange.Get(MyMovie).SelectedFrame;

                FrameScripts Scripts = MyMovie.CurrentScene.Scripts;
                // In list order, Last ends as the last script found before the first later one,
                // and Next is that first later script, where the loop stops; scripts at the same
                // time are ignored.
                for (int n = 0; n < Scripts.Count; n++)
                {
                    if (Current != Scripts[n])
                    {
                        if (Scripts[n].Time < Current.Time)
                            Last = Scripts[n];
                        else if (Scripts[n].Time > Current.Time)
                        {
                            Next = Scripts[n];
                            break;
                        }
                    }
                }

                // Increase is shown only while Time is below TimeLine.MaxFrame / 12 and the next
                // script is at least two steps ahead. For example, with Current at 5, Next at 6
                // hides it and Next at 7 shows it.
                MySpriteMenu[2].Visible = Current.Time < TimeLine.MaxFrame / 12 && (Next == null || Next.Time > Current.Time + 1);
                // Decrease needs Time above 0.001, so a frame at 0 can't go negative, and the
                // previous script must be at least two steps back. With Current at 5, Last at 4
                // hides it and Last at 3 shows it.
                MySpriteMenu[3].Visible = Current.Time > 0.001 && (Last == null || Last.Time < Current.Time - 1);
            }
            else
            {
                MySpriteMenu[2].Visible = false;
                MySpriteMenu[3].Visible = false;
            }
                Controls.HostControl.ShowPopup(MySpriteMenu, this, new Point(X, Y));
        }

        /// <summary>
        /// Moves every script at or after the playhead one step later, as a single undo entry.
        /// Nothing happens when no script qualifies, or when the last collected script (in list
        /// order) is already at TimeLine.MaxFrame.
        /// </summary>
        void InsertTime()
        {
            ScriptFrame[] OldValue = GetFramesAfterTime();

            if (OldValue.Length > 0 && OldValue[OldValue.Length - 1].Time < TimeLine.MaxFrame)
            {

                // Records the old Time of all the frames before any of them changes, so one undo
                // puts them all back.
                LocalChange.Get(MyMovie).Undo.ChangeProperty(OldValue, "Time");
                for (int n = 0; n < OldValue.Length; n++)
                {
                    OldValue[n].Time += 1;
                }
            }
        }

        /// <summary>
        /// Moves every script at or after the playhead one step earlier, but only when the first
        /// collected script is strictly after the playhead. With the playhead at 10, a first script
        /// at 12 moves to 11; a script sitting exactly at 10 blocks the whole shift.
        /// </summary>
        void RemoveTime()
        {
            ScriptFrame[] OldValue = GetFramesAfterTime();

            if (OldValue.Length > 0 && OldValue[0].Time > LocalChange.Get(MyMovie).Time)
            {
                LocalChange.Get(MyMovie).Undo.ChangeProperty(OldValue, "Time");
                for (int n = 0; n < OldValue.Length; n++)
                {
                    OldValue[n].Time -= 1;
                }
            }
        }

        /// <summary>
        /// Returns the scene's scripts whose Time is at or after the playhead, in list order, as an
        /// array; it is empty when none qualify.
        /// </summary>
        ScriptFrame[] GetFramesAfterTime()
        {
            List<ScriptFrame> List = new List<ScriptFrame>();
            
            for (int n = 0; n < MyMovie.CurrentScene.Scripts.Count; n++)
            {
                if (MyMovie.CurrentScene.Scripts[n].Time >= LocalChange.Get(MyMovie).Time)
                {
                    List.Add(MyMovie.CurrentScene.Scripts[n]);
                }
            }

            ScriptFrame[] Value = new ScriptFrame[List.Count];
            for (int n = 0; n < List.Count; n++)
            {
                Value[n] = List[n];
            }
            return Value;
        }

        /// <summary>
        /// Raised after the selected frame's Time has changed, while rendering is still paused, so
        /// handlers can rebuild the view before the next redraw.
        /// </summary>
        public event VEmpty OnFramesChanged;
        /// <summary>
        /// Pasting is left entirely to this event's handler; the control itself only checks that
        /// the clipboard holds frame data.
        /// </summary>
        public event VEmpty OnPasteFrames;
        /// <summary>
        /// NewId is the item id, the second argument given to each RenderMenuItem in the
        /// constructor.
        /// </summary>
        private void OnSpriteMenuPress(object Sender, string NewId)
        {
            Layer Layer = LocalChange.Get(MyMovie).SelectedLayer;
            RenderForm MyForm = Controls.HostControl;
            switch (NewId)
            {
                case "InsertTime":
                    InsertTime();
                    break;
                case "RemoveTime":
                    RemoveTime();
                    break;
                case "CopyFrames":
                    try
                    {
                        // Stores the selection's XML under the same custom format name that
                        // ShowSpriteMenu and PasteFrames check for; any failure is shown to the
                        // user as a message.
                        Clipboard.SetData("Drarevex.Frames", LocalChange.Get(MyMovie).GetSelectedXml());
                    }
                    catch (Exception e)
                    {
                        MessageForm.Show(this, e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                    }
                    break;
                case "PasteFrames":                    
                    if (Clipboard.ContainsData("Drarevex.Frames") && OnPasteFrames != null)
                    {
                        OnPasteFrames();
                    }
                    break;
                case "IncreaseTime":
                    if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        // Pauses form rendering around the undo record, the time change and the
                        // event, so no frame is drawn halfway through. Unlike the menu visibility
                        // checks, these steps don't look at neighbouring scripts.
                        MyForm.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time += 1;
                        if (OnFramesChanged != null)
                            OnFramesChanged();

                        MyForm.Rendering = true;
                    }
                    break;
                case "DecreaseTime":
                    if (LocalChange.Get(MyMovie).SelectedFrame != null)
                    {
                        MyForm.Rendering = false;
                        LocalChange.Get(MyMovie).Undo.ChangeProperty(LocalChange.Get(MyMovie).SelectedFrame, "Time");
                        LocalChange.Get(MyMovie).SelectedFrame.Time -= 1;
                        if (OnFramesChanged != null)
                            OnFramesChanged();
                        MyForm.Rendering = true;
                    }
                    break;
            }
        }
        #endregion

        #region State

        protected override void OnGotFocus()
        {
            Invalidate();
        }
        protected override void OnLostFocus()
        {
            Invalidate();
        }
        public override void OnMouseEnter()
        {
            MyOver = true; Invalidate();
        }
        public override void OnMouseLeave()
        {
            MyOver = false; Invalidate();
        }
        /// <summary>
        /// A right click opens the menu at once. Any other button, or a null event, only sets the
        /// pressed look until OnMouseUp.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // As with the menu button, a selected frame that has a Parent (a sprite frame) is
            // replaced, so a click moves the selection to the first script.
            if (LocalChange.Get(MyMovie).SelectedFrame == null || LocalChange.Get(MyMovie).SelectedFrame.Parent != null)
                if (MyMovie.CurrentScene.Scripts.Count > 0)
                    LocalChange.Get(MyMovie).SelectedFrame = MyMovie.CurrentScene.Scripts.GetFirstScript();

            Focus();
            Invalidate();

            if (e == null || e.Button != RenderMouseButtons.Right)
            {
                Pressed = true;
            }
            else if (e.Button == RenderMouseButtons.Right)
            {
                ShowSpriteMenu(e.X, e.Y);
            }
        }

        /// <summary>
        /// A null event comes from OnKeyUp when Return is released and opens the menu at the
        /// button's centre. Form rendering is paused while the state changes and the popup opens.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {

            Pressed = false;
            RenderForm MyForm = null;
            if (Controls.HostControl != null)
                MyForm = Controls.HostControl;
            if (MyForm != null)
                MyForm.Rendering = false;
            
            Invalidate();

            if (e == null)
            {
                ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            else if (e.Button == RenderMouseButtons.Right)
            {
                ShowSpriteMenu(e.X, e.Y);
            }
            if (MyForm != null)
                MyForm.Rendering = true;
        }

        /// <summary>
        /// Return gives the pressed look on key down; the menu opens on key up through
        /// OnMouseUp(null).
        /// </summary>
        public override void OnKeyDown(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
                OnMouseUp(null);
            else if (e.Key.IsApps)
            {
                ShowSpriteMenu(MyMenuButton.Left + MyMenuButton.Width / 2, MyMenuButton.Top + MyMenuButton.Height / 2);
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// MyOver holds the hover state, which OnRender uses for the highlight and the text colour.
        /// </summary>
        bool MyPressed = false; bool MyOver = false;
        private bool Pressed { get { return MyPressed; } set { MyPressed = value; } }

        #endregion

        #region Properties

        string MyIcon;
        public string Icon
        {
            get { return MyIcon; }
            set { MyIcon = value; }
        }

        ISceneHolder MyMovie;

        #endregion

        protected override void OnResize()
        {
            // Keeps the button a square inset 2 pixels from the top right. For a height of 24, the
            // bounds are (Width - 22, 2, 20, 20).
            MyMenuButton.Bounds = new Rectangle(Width - Height + 2,2, Height - 4, Height - 4);
        }

        /// <summary>
        /// The background is chosen in this order: pressed, then focused, then hovered, then plain.
        /// Bottom and right border lines are then drawn, the script icon fills a square of side
        /// Height - 6 at the left, and the label starts at x = Height.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            int fpos = 0;
            if (Pressed)
            {
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Default);
            }
            else if (MyOver)
            {
                Art.DrawRecButton(e.Graphics, new Rectangle(0, 0, Width - 1, Height - 1), PushButtonState.Highlighted);
            }
            else 
            {
                e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, Width - 1, Height - 1));
            }            
            e.Graphics.DrawLine(ArtColors.BorderPen, 0, Height - 1, Width, Height - 1);
            e.Graphics.DrawLine(ArtColors.BorderPen, Width - 1, 0, Width - 1, Height);            
            
            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Script"), new Rectangle(fpos, 2, Height-6, Height-6), 2);

            Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("Script"), Art.TextHeight, ArtColors.GetTextBrush(MyOver || Focused,Pressed,false), new Rectangle(Height, 0, Width - Height, Height));

            base.OnRender(e);
        }
    }
}
