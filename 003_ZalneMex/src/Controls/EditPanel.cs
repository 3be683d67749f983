namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// A dockable panel of PanelManager: a title strip with the title, buttons, labels, an
    /// optional title control or time ruler, and the body Control below it. Dragging the title
    /// onto another panel asks the manager to swap the two.
    /// </summary>
    public class EditPanel : RenderControl
    {
        private RenderControl MyControl;
        private RenderControl MyTitleControl;
        private LangText MyText;
        private LangText MySubText;
        private string MySubIcon;
        private List<RenderControl> MyTitleItems = new List<RenderControl>();
        private PanelButton MyDropButton;
        private bool MyShowTimeline;
        private int MyTimeOffset;
        private int MyTime;
        private int MyTimeLeft;
        /// <summary>
        /// (-1,-1) means no press in the title is waiting to become a drag; only X is tested.
        /// </summary>
        private Point MyDownPoint = new Point(-1, -1);
        private const int FrameWidth = 8;
        // The timeline's label column (TimelineScroll.LabelWidth): its frame strip starts there.
        private const int TimelineLabelWidth = 225;

        public event VString OnSelect;
        public event VObjectInt OnTime;
        public event VObjectObject SwapPanel;

        public EditPanel()
        {
            ClipBounds = true;
            // Both handlers reflow the title, since item positions depend on text length and Art
            // sizes.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(OnResize);
        }

        void DalreTo_OnLanguageChanged()
        {
            MyText.Refresh();
            MySubText.Refresh();
            OnResize();
            Invalidate();
        }

        public RenderControl Control
        {
            get { return MyControl; }
            set
            {
                // The old body is removed before the new one is added, and OnResize places the new
                // one below the title strip.
                if (MyControl != null)
                {
                    Controls.Remove(MyControl);
                }
                MyControl = value;
                if (value != null)
                {
                    Controls.Add(value);
                }
                OnResize();
            }
        }

        public RenderControl TitleControl
        {
            get { return MyTitleControl; }
            set
            {
                if (MyTitleControl != null)
                {
                    Controls.Remove(MyTitleControl);
                }
                MyTitleControl = value;
                if (value != null)
                {
                    Controls.Add(value);
                }
                OnResize();
            }
        }

        public LangText Text
        {
            get { return MyText; }
            set
            {
                MyText = value;
                OnResize();
                Invalidate();
            }
        }

        public LangText SubText
        {
            get { return MySubText; }
            set
            {
                MySubText = value;
                OnResize();
                Invalidate();
            }
        }

        public string SubIcon
        {
            get { return MySubIcon; }
            set
            {
                MySubIcon = value;
                Invalidate();
            }
        }

        #region Title items

        private PanelButton AddPanelButton(string NewId, string NewHelp, RenderImage NewImage)
        {
            PanelButton Button = new PanelButton();
            Button.Id = NewId;
            Button.Image = NewImage;
            Button.Help = new LangText(NewHelp);
            Button.Click += new VObject(Button_Click);
            AddTitleItem(Button);
            return Button;
        }

        private void AddTitleItem(RenderControl Item)
        {
            MyTitleItems.Add(Item);
            Controls.Add(Item);
            OnResize();
        }

        void Button_Click(object Sender)
        {
            if (OnSelect != null)
            {
                OnSelect(((PanelButton) Sender).Id);
            }
        }

        public PanelButton AddButton(string NewId, string NewHelp, RenderImage NewImage)
        {
            return AddPanelButton(NewId, NewHelp, NewImage);
        }

        public PanelButton AddButton(string NewId, string NewText, string NewHelp, RenderImage NewImage)
        {
            // NewText is used only as help, and only when NewHelp is null.
            return AddPanelButton(NewId, NewHelp ?? NewText, NewImage);
        }

        public PanelButton AddRepeatButton(string NewId, string NewHelp, RenderImage NewImage)
        {
            PanelButton Button = AddPanelButton(NewId, NewHelp, NewImage);
            Button.Repeat = true;
            return Button;
        }

        public PanelButton AddMenu(string NewId, string NewHelp, RenderImage NewImage, PopupMenu NewMenu)
        {
            PanelButton Button = AddPanelButton(NewId, NewHelp, NewImage);
            Button.Menu = NewMenu;
            return Button;
        }

        /// <summary>
        /// A menu button drawn with SubText and SubIcon, e.g. the current scene.
        /// </summary>
        public PanelButton AddDropMenu(string NewId, string NewHelp, PopupMenu NewMenu)
        {
            // Only the last drop menu added is tracked for the SubText width and drawing.
            MyDropButton = AddPanelButton(NewId, NewHelp, null);
            MyDropButton.Menu = NewMenu;
            return MyDropButton;
        }

        public PanelLabel AddLabel(int NewWidth)
        {
            PanelLabel Label = new PanelLabel();
            Label.Width = NewWidth;
            AddTitleItem(Label);
            return Label;
        }

        #endregion

        #region Time ruler

        /// <summary>
        /// Shows a frame ruler in the title strip that lines up with the timeline below it:
        /// frame t sits at x = 225 + 20 + 8t less the timeline's scroll offset.
        /// </summary>
        public void ShowTimeline(int ScrollOffsetX, int NewTime)
        {
            MyShowTimeline = true;
            MyTimeOffset = ScrollOffsetX;
            MyTime = NewTime;
            Invalidate();
        }

        private int TimeFromX(int X)
        {
            // Inverse of the ruler position, rounded to the nearest frame and never below 0. With
            // offset 0, X = 269 gives (269 - 245) / 8 = frame 3.
            return Math.Max(0, (int) Math.Round((X - TimelineLabelWidth + MyTimeOffset - 20) / (double) FrameWidth));
        }

        #endregion

        #region Mouse and drag

        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Presses below the title strip are ignored here.
            if (e.Y >= Art.PanelTitleHeight)
            {
                return;
            }
            if (MyShowTimeline && e.X >= MyTimeLeft)
            {
                SendTime(e.X);
            }
            else
            {
                // Left of the ruler, a press may begin a panel drag.
                MyDownPoint = e.Location;
            }
        }

        private void SendTime(int X)
        {
            int T = TimeFromX(X);
            // OnTime fires only for a frame other than MyTime. MyTime is set only by ShowTimeline,
            // so the highlight moves only when the owner calls it.
            if (T != MyTime && OnTime != null)
            {
                OnTime(this, T);
            }
        }

        public override void OnMouseMove(RenderMouseEvent e)
        {
            // Scrubbing runs only while no title drag is pending, and only while the pointer stays
            // in the strip right of the ruler start.
            if (e.Button == MouseButtons.Left && MyShowTimeline && MyDownPoint.X < 0 && e.X >= MyTimeLeft && e.Y < Art.PanelTitleHeight)
            {
                SendTime(e.X);
            }
            else if (AllowDrag && MyDownPoint.X >= 0 && e.Button == MouseButtons.Left && (Math.Abs(e.X - MyDownPoint.X) + Math.Abs(e.Y - MyDownPoint.Y)) > 6)
            {
                MyDownPoint = new Point(-1, -1);
                DoDragDrop(this, DragDropEffects.Move);
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            MyDownPoint = new Point(-1, -1);
        }

        private EditPanel GetDragged(RenderDragEvent e)
        {
            string[] Formats = e.GetFormats();
            if (Formats.Length == 0)
            {
                return null;
            }
            // Only the first format is read. Data that is not an EditPanel gives null, and the
            // drop is refused.
            return e.GetData(Formats[0]) as EditPanel;
        }

        public override void OnDragEnter(RenderDragEvent e)
        {
            EditPanel Other = GetDragged(e);
            // A panel cannot be dropped on itself.
            e.Effect = (AllowDrop && Other != null && Other != this) ? DragDropEffects.Move : DragDropEffects.None;
            base.OnDragEnter(e);
        }

        public override void OnDragOver(RenderDragEvent e)
        {
            EditPanel Other = GetDragged(e);
            e.Effect = (AllowDrop && Other != null && Other != this) ? DragDropEffects.Move : DragDropEffects.None;
        }

        public override void OnDragDrop(RenderDragEvent e)
        {
            EditPanel Other = GetDragged(e);
            if (AllowDrop && Other != null && Other != this && SwapPanel != null)
            {
                SwapPanel(Other, this);
            }
            base.OnDragDrop(e);
        }

        #endregion

        private int TitleTextWidth
        {
            // Estimates 0.6 text heights per character plus 12. For example, 10 characters at
            // TextHeight 12 give 84.
            get { return string.IsNullOrEmpty((string) MyText) ? 0 : (int) (((string) MyText).Length * Art.TextHeight * 0.6f) + 12; }
        }

        protected override void OnResize()
        {
            int H = Art.PanelTitleHeight;
            int X = TitleTextWidth;
            for (int i = 0; i < MyTitleItems.Count; i++)
            {
                RenderControl Item = MyTitleItems[i];
                // Buttons are square and labels keep their own width. The drop button adds the
                // text width after two H slots; the second slot holds SubIcon.
                int W = H;
                if (Item is PanelLabel)
                {
                    W = Item.Width;
                }
                else if (Item == MyDropButton && !string.IsNullOrEmpty((string) MySubText))
                {
                    W = H + H + (int) (((string) MySubText).Length * Art.TextHeight * 0.6f);
                }
                Item.Bounds = new Rectangle(X, 1, W, H - 2);
                X += W;
            }
            // The ruler never starts left of the label column, so its frames line up with the
            // timeline. Wider title items push it right, and the clip hides the frames under them.
            MyTimeLeft = Math.Max(X, TimelineLabelWidth);
            if (MyTitleControl != null)
            {
                // The title control fills the rest of the strip after the items and shares that
                // space with the ruler.
                MyTitleControl.Bounds = new Rectangle(X, 0, Math.Max(Width - X, 0), H);
            }
            if (MyControl != null)
            {
                MyControl.Bounds = new Rectangle(0, H, Width, Math.Max(Height - H, 0));
            }
        }

        public override void OnRender(RenderEvent e)
        {
            int H = Art.PanelTitleHeight;
            e.Graphics.FillRectangle(ArtColors.ControlBrush, new Rectangle(0, 0, Width, H));
            Art.DrawBoldTextInCenterLeft(e.Graphics, (string) MyText, Art.TextHeight, ArtColors.TextBrush, new Rectangle(4, 0, TitleTextWidth, H));
            if (MyShowTimeline)
            {
                // The clip is saved and restored so it does not cut the child controls drawn by
                // base.OnRender.
                e.Graphics.SaveState();
                e.Graphics.ClipRectangle(new Rectangle(MyTimeLeft, 0, Width - MyTimeLeft, H), GraphicsClipTypes.Intersect);
                // Starts at the first frame near the left edge. An offset of 100 gives (100 - 20)
                // / 8 = frame 10.
                int First = Math.Max(0, (MyTimeOffset - 20) / FrameWidth);
                for (int t = First; TimelineLabelWidth + 20 + FrameWidth * t - MyTimeOffset < Width; t++)
                {
                    int X = TimelineLabelWidth + 20 + FrameWidth * t - MyTimeOffset;
                    // Every tenth frame gets a long tick and its number; the others get a short
                    // tick.
                    if (t % 10 == 0)
                    {
                        e.Graphics.DrawLine(ArtColors.TextPen, X, H / 2, X, H);
                        Art.DrawTextLeft(e.Graphics, t.ToString(), Art.TextHeight * 0.7f, ArtColors.TextBrush, new Rectangle(X + 2, 0, 40, H / 2 + 2));
                    }
                    else
                    {
                        e.Graphics.DrawLine(ArtColors.LightShadowPen, X, H - H / 4, X, H);
                    }
                }
                int TX = TimelineLabelWidth + 20 + FrameWidth * MyTime - MyTimeOffset;
                e.Graphics.FillRectangle(ArtColors.HighlightBrush, new Rectangle(TX - FrameWidth / 2, 0, FrameWidth, H));
                e.Graphics.RestoreState();
            }
            // Children are drawn after the ruler, and the drop text after the children, so the
            // text lies on top of the button.
            base.OnRender(e);
            if (MyDropButton != null && !string.IsNullOrEmpty((string) MySubText))
            {
                Rectangle B = MyDropButton.Bounds;
                if (MySubIcon != null && ImageManager.Get(MySubIcon) != null)
                {
                    Art.DrawImageInCentre(e.Graphics, ImageManager.Get(MySubIcon), new Rectangle(B.Left + H, B.Top + 2, H - 4, B.Height - 4));
                }
                Art.DrawTextInCenterLeft(e.Graphics, (string) MySubText, Art.TextHeight, ArtColors.TextBrush, new Rectangle(B.Left + H + H, B.Top, B.Width - H - H, B.Height));
            }
        }
    }
}
