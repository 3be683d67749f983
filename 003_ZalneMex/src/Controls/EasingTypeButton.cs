using System;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Represents a button that shows an easing type.
    /// </summary>
    public class EasingTypeButton : RenderControl
    {
        /// <summary>
        /// Shows a preview of one easing curve with its localized name underneath, and raises Click
        /// on mouse or Return.
        /// </summary>
        public event VObject Click;
        EasingTypes MyEasingType = EasingTypes.EaseLinear;
        bool MyPressed;
        bool MyOver;
        bool MyHighlight;

        /// <summary>
        /// Creates a new EasingTypeButton object
        /// </summary>
        public EasingTypeButton(EasingTypes NewEasingType)
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
            MyEasingType = NewEasingType;
        }

        /// <summary>
        /// Gets or sets whether this button is highlighted
        /// </summary>
        public bool Highlight
        {
            get
            {
                return MyHighlight;
            }
            set
            {
                if (MyHighlight != value)
                {
                    MyHighlight = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the displayed easing type 
        /// </summary>
        public EasingTypes EasingType
        {
            get
            {
                return MyEasingType;
            }
            set
            {
                // Setting this does not invalidate, so a change shows only at the next repaint.
                if (value != MyEasingType)
                {
                    MyEasingType = value;
                }
            }
        }
        /// <summary>
        /// Occurs when this control gets focus
        /// </summary>
        protected override void OnGotFocus()
        {
            Invalidate();
        }
        /// <summary>
        /// Occurs when this control looses focus
        /// </summary>
        protected override void OnLostFocus()
        {
            Invalidate();
        }

        /// <summary>
        /// Occurs when the mouse enters the control's client area
        /// </summary>
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse leaves the control's client area
        /// </summary>
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse goes down
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            Pressed = true;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse goes up
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            Pressed = false;
            Invalidate();
            // The click fires only when the mouse is released inside the bounds, so dragging off
            // cancels it.
            if (new Rectangle(0, 0, Width, Height).Contains(e.Location) && Click != null)
            {
                Click(this);
            }
        }
        /// <summary>
        /// Gets whether this button is pressed
        /// </summary>
        private bool Pressed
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
        /// <summary>
        /// Occurs when a key is pressed
        /// </summary>
        public override void OnKeyDown(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed=true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Occurs when a key is let go
        /// </summary>
        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = false;
                if (Click != null)
                {
                    // Return fires Click on key up, after the press state was shown on key down.
                    Click(this);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Occurs when the screen is rendered
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            Rectangle R = new Rectangle(0, 0, Width, Height);

            if (Enabled == true)
            {
                // Highlight draws as pressed, which marks the selected easing type among several
                // buttons.
                if (Pressed == true || Highlight == true)
                {
                    Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
                }
                else if (Focused == true)
                {
                    Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
                }
                else if (MyOver == true)
                {
                    Art.DrawButton(e.Graphics, R, PushButtonState.Over);
                }
            }
            // The curve box fills the area above a text line; the box and the text are separated
            // by Gap.
            Rectangle A = new Rectangle(Art.Gap, Art.Gap, Width - Art.Gap - Art.Gap, Height - Art.Gap - Art.Gap - (int)Art.TextHeight - Art.Gap);
            // The plot covers the middle 52% of the box with 24% shaded above and below, so curves
            // that overshoot past 0 or 1 still show. E.g. box height 100 gives a plot from 24 to
            // 76.
            Rectangle P = new Rectangle(A.Left, A.Top + (int)(A.Height * 0.24), A.Width, (int)(A.Height * 0.52));

            e.Graphics.FillRectangle(ArtColors.InputBrush, A);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, A.Left, A.Top, A.Width, P.Top - A.Top);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, A.Left, P.Bottom, A.Width, A.Bottom - P.Bottom);
            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, A);

            double StepSize = 0.01;
            double Last = EasingFunctions.Calculate(EasingType, 0);
            double Current = 0;
            // The curve is drawn from about 100 line segments. Because of floating-point build-up
            // the last step can fall just past 1 and get skipped.
            for (double t = StepSize; t <= 1; t += StepSize)
            {
                Current = EasingFunctions.Calculate(EasingType, t);
                e.Graphics.DrawLine(IconColors.RedPen, (float)(P.Left + (t - StepSize) * P.Width), (float)(P.Bottom - Last * P.Height), (float)(P.Left + t * P.Width), (float)(P.Bottom - Current * P.Height));
                Last = Current;
            }
            Rectangle T = new Rectangle(Art.Gap, Height - Art.Gap - (int)Art.TextHeight, Width - Art.Gap - Art.Gap, (int)Art.TextHeight + 1);
            Art.DrawTextInCenter(e.Graphics, Lang.Get(EasingType.ToString()), Art.TextHeight, ArtColors.GetTextBrush(MyOver == true || Focused == true, Pressed, !Enabled), T);
        }
    }
}
