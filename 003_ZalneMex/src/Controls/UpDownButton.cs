namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    /// <summary>
    /// Up/down button beside a number box: the top half steps +1 and the bottom half -1, once on
    /// press and then every 100 ms while held, like a repeat PanelButton.
    /// </summary>
    public class UpDownButton : RenderControl
    {
        private int MyStep;
        private bool MyOver;
        private bool MyForceFocus;
        private SafeTimer MyTimer;
        public event VObjectInt Click;

        public UpDownButton()
        {
            this.Cursor = RenderCursor.Hand;
        }

        /// <summary>
        /// Drawn as focused while the paired text box has the focus.
        /// </summary>
        public bool ForceFocus
        {
            get { return this.MyForceFocus; }
            set
            {
                this.MyForceFocus = value;
                this.Invalidate();
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Top half steps +1, bottom half -1. With Height 20, y 0-9 is up and y 10-19 is down.
            this.MyStep = (e.Y < this.Height / 2) ? 1 : -1;
            this.Invalidate();
            // The first step is sent at once on press, and the timer sends the repeats.
            this.TSTick();
            // A timer is made only if none is running, so a second press does not add a second
            // one.
            if (this.MyTimer == null)
            {
                this.MyTimer = new SafeTimer(this.OnTick, 400, 100);
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            this.StopTimer();
            // Zeroing the step makes a tick that is already queued do nothing, since TSTick checks
            // it.
            this.MyStep = 0;
            this.Invalidate();
        }

        private void StopTimer()
        {
            if (this.MyTimer != null)
            {
                this.MyTimer.Dispose();
                this.MyTimer = null;
            }
        }

        private void OnTick(object State)
        {
            // The timer calls back off the control's thread, so the step is sent on the control's
            // thread and Click runs there.
            if (this.InvokeRequired)
            {
                this.Invoke(new VEmpty(this.TSTick));
            }
            else
            {
                this.TSTick();
            }
        }

        private void TSTick()
        {
            if (this.MyStep != 0 && this.Click != null)
            {
                this.Click(this, this.MyStep);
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

        public override void Dispose()
        {
            // The timer is stopped first so no tick reaches a disposed control.
            this.StopTimer();
            base.Dispose();
        }

        public override void OnRender(RenderEvent e)
        {
            int Half = this.Height / 2;
            // The -1 leaves a one-pixel seam. With Height 21, Half is 10: up is y 0-8 and down
            // starts at y 10 with height 10.
            Rectangle Up = new Rectangle(0, 0, this.Width - 1, Half - 1);
            Rectangle Down = new Rectangle(0, Half, this.Width - 1, this.Height - Half - 1);
            PushButtonState State = (this.MyForceFocus || this.Focused) ? PushButtonState.Focus : (this.MyOver ? PushButtonState.Over : PushButtonState.Normal);
            Art.DrawButton(e.Graphics, Up, this.MyStep == 1 ? PushButtonState.Pressed : State);
            Art.DrawButton(e.Graphics, Down, this.MyStep == -1 ? PushButtonState.Pressed : State);
            RenderBrush Brush = ArtColors.GetTextBrush(this.MyOver, false, !this.Enabled);
            // The arrow's side is a quarter of the height, centred in each half, e.g. Height 20
            // gives Side 5 at y 2 and y 12.
            int Side = Half / 2;
            e.Graphics.FillPath(Brush, ArtSymbols.Get(Symbols.UpDelta, new Rectangle((this.Width - Side) / 2, (Half - Side) / 2, Side, Side)));
            e.Graphics.FillPath(Brush, ArtSymbols.Get(Symbols.DownDelta, new Rectangle((this.Width - Side) / 2, Half + (Half - Side) / 2, Side, Side)));
        }
    }
}
