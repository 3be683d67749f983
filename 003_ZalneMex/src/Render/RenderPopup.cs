// A control that RenderForm.ShowPopup
// draws above the others, with the tooltip's shadowed frame around one inner control.
using System;
using System.Drawing;
using ZalneMex.Utilities;

namespace ZalneMex.Render
{
    /// <summary>
    /// The frame takes RenderTooltip's margins: 3 px left and top, 12 px right and bottom for the
    /// shadow, and 2 px of padding inside, so the inner control sits at 5,5 and the frame adds 19
    /// px to each side's length.
    /// </summary>
    public class RenderPopup : RenderControl
    {
        private const int Chrome = RenderTooltip.MarginLeft + RenderTooltip.MarginRight + RenderTooltip.Padding * 2;
        private RenderControl MyControl;
        private int MyPreferredWidth = 200;

        public virtual int PreferredWidth
        {
            get { return MyPreferredWidth; }
            set { MyPreferredWidth = value; }
        }
        public virtual int PreferredHeight
        {
            get
            {
                if (MyControl != null)
                {
                    return MyControl.Height + Chrome;
                }
                return Chrome;
            }
        }
        /// <summary>
        /// The one inner control; a new one replaces the old in Controls.
        /// </summary>
        public RenderControl Control
        {
            get { return MyControl; }
            set
            {
                if (MyControl != null)
                {
                    Controls.Remove(MyControl);
                }
                MyControl = value;
                if (MyControl != null)
                {
                    Controls.Add(MyControl);
                    OnResize();
                }
            }
        }
        /// <summary>
        /// Keys go to the inner control, so it takes the focus in the popup's place.
        /// </summary>
        public override void Focus()
        {
            if (MyControl != null)
            {
                MyControl.Focus();
            }
            else
            {
                base.Focus();
            }
        }
        protected override void OnResize()
        {
            if (MyControl != null)
            {
                int Inset = RenderTooltip.MarginLeft + RenderTooltip.Padding;
                MyControl.Bounds = new Rectangle(Inset, Inset, Width - Chrome, Height - Chrome);
            }
        }
        /// <summary>
        /// Draws the shadow and the body the way RenderTooltip.Render does, then the inner control.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            Rectangle Outside = new Rectangle(0, 0, Width, Height);
            Rectangle Inside = new Rectangle(RenderTooltip.MarginLeft, RenderTooltip.MarginTop, Width - RenderTooltip.MarginLeft - RenderTooltip.MarginRight, Height - RenderTooltip.MarginTop - RenderTooltip.MarginBottom);
            if (Inside.Width > 0 && Inside.Height > 0)
            {
                float Percent = (float)RenderTooltip.MarginLeft / Math.Min(Inside.Width, Inside.Height);
                RenderPath NotInside = new RenderPath();
                NotInside.AddRectangle(Inside);
                e.Graphics.SaveState();
                e.Graphics.ClipPath(NotInside, GraphicsClipTypes.Exclude);
                Art.FillRoundRectangle(e.Graphics, Color.FromArgb(120, 0, 0, 0), Color.FromArgb(0, 0, 0, 0), Outside, Percent * 2);
                e.Graphics.RestoreState();
                e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, Inside);
                e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(170), new Rectangle(Inside.Left, Inside.Top, Inside.Width - 1, Inside.Height - 1));
            }
            base.OnRender(e);
        }
    }
}
