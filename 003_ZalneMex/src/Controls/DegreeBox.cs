/*
 * A circular dial for entering an angle as a Degrees value. Dragging with the button held sets the
 * angle from the pointer's direction around the dial centre. Cursor keys or named shortcuts step
 * the value by 1 or by 0.1. Every change goes through the Value setter, which repaints and raises
 * OnChanged only when the value differs. OnRender draws the dial in a square at the left, with 0
 * degrees pointing right and, since screen Y grows downward, 90 pointing down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex.CustomValues;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Angular Wheel object
    /// </summary>
    public class DegreeBox : RenderControl, IKeyControl
    {
        /// <summary>
        /// Backing delegate for OnChanged. It is null until a handler is added, so it is tested
        /// before each call.
        /// </summary>
        private VObject MyOnChanged;
        private Degrees MyValue = new Degrees(0);
        /// <summary>
        /// Occurs when a new value is entered
        /// </summary>
        public event VObject OnChanged
        {
            add
            {
                MyOnChanged = (VObject)Delegate.Combine(MyOnChanged, value);
            }
            remove
            {
                MyOnChanged = (VObject)Delegate.Remove(MyOnChanged, value);
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public DegreeBox()
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
        }
        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public Degrees Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                // Assigning an equal value raises nothing. A keyboard step that lands on the same
                // value therefore stays silent.
                if (MyValue != value)
                {
                    MyValue = value;
                    Invalidate();
                    if (MyOnChanged != null)
                        MyOnChanged(this);
                }
            }
        }
        /// <summary>
        /// Id
        /// </summary>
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
        /// when we get the focus
        /// </summary>
        protected override void OnGotFocus()
        {
            Invalidate();
        }
        /// <summary>
        /// When we lose the focus
        /// </summary>
        protected override void OnLostFocus()
        {
            Invalidate();
        }
        private bool MyPressed = false;
        private string MyId;
        private bool MyOver = false;
        /// <summary>
        /// Over.
        /// </summary>
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }
        /// <summary>
        /// Left
        /// </summary>
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        /// <summary>
        /// Runs the operation
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            Focus();
            Pressed = true;
            Invalidate();
        }
        /// <summary>
        /// Run no matter where we are, because we
        /// are saving previous information
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(RenderMouseEvent e)
        {
            // Only moves that follow a press on this control change the value. Moves without a
            // press fall through untouched.
            if (Pressed)
            {
                // The centre of the wheel is taken from the drawn square, whose side is the height
                // less one, as in OnRender.
                int AX = (Height - 2) / 2, AY = (Height - 2) / 2;
                double dist = Math.Sqrt((AX - e.X) * (AX - e.X) + (AY - e.Y) * (AY - e.Y));
                // Points within 30% of the radius from the centre are ignored. With Height 30, the
                // centre is (14,14) and the dead zone radius is 4.2. This also keeps GetAng away
                // from the centre itself, where no direction exists.
                if (dist > (AX * 0.3))
                {
                    double ang = GetAng(AX, AY, e.X, e.Y);
                    // The angle passes through Tools.RoundDouble before becoming the new Value,
                    // which raises OnChanged if it differs.
                    Value = new Degrees(Tools.RoundDouble(ang));
                }
            }
        }
        /// <summary>
        /// Process up and down cursor keys
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            // Shift up
            if (keyData.IsShiftLeft || keyData.IsShiftUp)
            {
                // Fine step: 0.1 is added or subtracted, the result times ten is truncated toward
                // zero by the int cast, then scaled back. For example, 5.37 + 0.1 gives 54.7,
                // truncated to 54, which is about 5.4.
                Value = new Degrees((double)((int)((Value.Value - 0.1) * 10.0) * 0.1));
                this.Invalidate();
                return true;
            }
            // Shift Down
            if (keyData.IsShiftRight || keyData.IsShiftDown)
            {
                Value = new Degrees((double)((int)((Value.Value + 0.1) * 10.0) * 0.1));
                this.Invalidate();
                return true;
            }
            // Left
            if (keyData.IsLeft || keyData.IsUp)
            {
                // Plain arrows step a whole degree, rounded by Tools.RoundDouble.
                Value = new Degrees((double)Tools.RoundDouble(Value.Value - 1.0));
                this.Invalidate();
                return true;
            }
            // Right
            if (keyData.IsRight || keyData.IsDown)
            {
                Value = new Degrees((double)Tools.RoundDouble(Value.Value + 1.0));
                this.Invalidate();
                return true;
            }
            // Home
            if (keyData.IsHome)
            {
                Value = new Degrees(0);
                this.Invalidate();
                return true;
            }
            // End
            if (keyData.IsEnd)
            {
                // End jumps to 180, the opposite side of the dial from Home's 0.
                Value = new Degrees(180);
                this.Invalidate();
                return true;
            }
            // Returning false leaves unhandled keys to other handlers.
            return false;
        }
        /// <summary>
        /// Gets the angle from A to B
        /// </summary>
        /// <param name="AX"></param>
        /// <param name="AY"></param>
        /// <param name="BX"></param>
        /// <param name="BY"></param>
        /// <returns></returns>
        private double GetAng(double AX, double AY, double BX, double BY)
        {
            // The arc tangent of |dy|/|dx| gives the angle to the horizontal, in 0 to π/2. A zero
            // dx divides to infinity, whose arc tangent is π/2.
            double ang = (double)Math.Atan(Math.Abs((AY - BY)) / Math.Abs((AX - BX)));
            ang = Math.Abs(ang);
            // Dividing by Rad turns radians into degrees.
            ang /= Rad;
            // The quadrant then sets the full angle, with Y growing downward. From centre (14,14):
            // (14,24) gives 90, (4,14) gives 180, (24,4) gives 360−45=315, and (4,24) gives
            // 180−45=135.
            if (BX >= AX && BY >= AY)
                ang = (double)ang;
            else if (BX <= AX && BY <= AY)
                ang = 180.0 + ang;
            else if (BX >= AX && BY <= AY)
                ang = 360.0 - ang;
            else
                ang = (double)(180.0 - ang);
            return ang;
        }
        /// <summary>
        /// Button was let go
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            Pressed = false;
            Invalidate();
        }
        /// <summary>
        /// Radians per degree, used both to convert to degrees in GetAng and, inverted, for the
        /// needle in OnRender.
        /// </summary>
        const double Rad = (Math.PI / 180.0);
        /// <summary>
        /// Is it pressed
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
        /// Press out
        /// </summary>
        /// <param name="e"></param>
        public override void OnRender(RenderEvent e)
        {
            // The dial is a square of side Height−1 anchored at the left. AX and AY are its centre
            // and Len is its radius.
            Rectangle rect = new Rectangle(0, 0, (this.Height - 1), (this.Height - 1));
            double AX = (rect.Width - 1) / 2.0;
            double AY = (rect.Height - 1) / 2.0;
            double Len = AX;
            // The button face uses the disabled look when not enabled. Otherwise it is chosen in
            // order: pressed, focused, hovered, then normal.
            if (Enabled)
            {
                if (Pressed)
                    Art.DrawCircleButton(e.Graphics, rect, PushButtonState.Pressed);
                else
                    if (Focused)
                    Art.DrawCircleButton(e.Graphics, rect, PushButtonState.Focus);
                else
                        if (MyOver)
                    Art.DrawCircleButton(e.Graphics, rect, PushButtonState.Over);
                else
                    Art.DrawCircleButton(e.Graphics, rect, PushButtonState.Normal);
            }
            else
                Art.DrawCircleButton(e.Graphics, rect, PushButtonState.Disabled);
            // A quarter of pi, so the loop draws 8 ticks every 45 degrees.
            const double QuarterPI = (Math.PI * 0.25);
            // Each tick runs from 95% to 75% of the radius, at 0, 45, …, 315 degrees.
            for (int x = 0; x < 8; x++)
            {
                double ang = x * QuarterPI;
                float X1 = (float)(AX + Len * 0.95 * Math.Cos(ang));
                float Y1 = (float)(AY + Len * 0.95 * Math.Sin(ang));
                float X2 = (float)(AX + Len * 0.75 * Math.Cos(ang));
                float Y2 = (float)(AY + Len * 0.75 * Math.Sin(ang));
                e.Graphics.DrawLine(ArtColors.CurrentGUI.GetAdjustPen(0), X1, Y1, X2, Y2);
            }
            // The needle color follows the hover or focus, pressed and disabled state. Its pen is
            // created and disposed on each paint.
            Color cl = ArtColors.GetText(MyOver || Focused, Pressed, !Enabled);
            RenderPen p = new RenderPen(cl, 2);
            // The degree-to-radian conversion and Y-down direction match GetAng, so the needle
            // points where the pointer was dragged.
            double ang2 = (Math.PI * MyValue.Value / 180.0);
            float X12 = (float)(AX + Len * Math.Cos(ang2));
            float Y12 = (float)(AY + Len * Math.Sin(ang2));
            // The needle runs from the rim in to 30% of the radius, the same size as the mouse
            // dead zone.
            float X22 = (float)(AX + Len * 0.3 * Math.Cos(ang2));
            float Y22 = (float)(AY + Len * 0.3 * Math.Sin(ang2));
            e.Graphics.DrawLine(p, X12, Y12, X22, Y22);
            p.Dispose();
            // Any width beyond the square holds a red dot. With Width 35 and Height 30, rect.Right
            // is 29 and wid is 4, so the dot sits at x 30, y 12.
            if (Width > Height)
            {
                int wid = Width - rect.Right - 2;
                e.Graphics.FillEllipse(IconColors.RedBrush, rect.Right + 1, rect.Top + rect.Height / 2 - wid / 2, wid, wid);
            }
        }
        /// <summary>
        /// Gets or sets the key control types allowed
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                // This dial only accepts Move key types.
                return KeyControlTypes.Move;
            }
        }
        /// <summary>
        /// Called when a shortcut is pressed with the currently-selected control
        /// </summary>
        /// <param name="NewId"></param>
        /// <returns></returns>
        public bool RunShortcut(string NewId)
        {
            // Shortcut ids mirror ProcessCmdKey. Move ids step by 1 and MoveFast ids by the
            // truncated 0.1 step. Unknown ids return false.
            switch (NewId)
            {
                case "MoveLeft":
                case "MoveUp":
                    Value = new Degrees(Tools.RoundDouble(Value.Value - 1));
                    Invalidate();
                    return true;
                case "MoveRight":
                case "MoveDown":
                    Value = new Degrees(Tools.RoundDouble(Value.Value + 1));
                    Invalidate();
                    return true;
                case "MoveFastLeft":
                case "MoveFastUp":
                    Value = new Degrees((double)((int)((Value.Value - 0.1) * 10.0) * 0.1));
                    Invalidate();
                    return true;
                case "MoveFastRight":
                case "MoveFastDown":
                    Value = new Degrees((double)((int)((Value.Value + 0.1) * 10.0) * 0.1));
                    Invalidate();
                    return true;
            }
            return false;
        }
    }
}
