namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    /// <summary>
    /// Divider bar of PanelManager. Dragging raises OnMove with the distance from the grab point;
    /// the bar runs across its longer side, so a tall bar moves sideways.
    /// </summary>
    public class Split : RenderControl
    {
        /// <summary>
        /// (-1, -1) means the bar is not grabbed.
        /// </summary>
        private Point MyGrab = new Point(-1, -1);
        private bool MyOver;
        public event VPoint OnMove;
        public event VEmpty OnComplete;

        public Split()
        {
            Cursor = RenderCursor.VSplit;
        }

        protected override void OnResize()
        {
            // A tall bar moves sideways, so it gets the vertical split cursor.
            Cursor = Width < Height ? RenderCursor.VSplit : RenderCursor.HSplit;
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyGrab = e.Location;
        }

        public override void OnMouseMove(RenderMouseEvent e)
        {
            // Moves without a held button, or before a press on this bar, are ignored.
            if (MyGrab.X >= 0 && e.Button != MouseButtons.None && OnMove != null)
            {
                // The offset is from the grab point in bar coordinates. If the owner moves the bar
                // by it, the next offset is measured from the new position.
                OnMove(new Point(e.X - MyGrab.X, e.Y - MyGrab.Y));
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // OnComplete is raised on every release, even when no drag happened.
            MyGrab = new Point(-1, -1);
            if (OnComplete != null)
            {
                OnComplete();
            }
        }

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

        public override void OnRender(RenderEvent e)
        {
            if (MyOver || MyGrab.X >= 0)
            {
                e.Graphics.FillRectangle(ArtColors.OverBrush, new Rectangle(0, 0, Width, Height));
            }
        }
    }
}
