/*
 * Scrolls one hosted RenderControl inside a clipping Box, with a horizontal and a vertical
 * ScrollPlus bar. Setting Control adds the child to Box and runs OnResize. OnResize decides which
 * bars are visible, sizes Box to the space left over, sets each bar's maximum and places the
 * child. After that, moving a bar moves the child to the negative of the bar's value. Wheel input,
 * the RunShortcut ids and dragging just past the visible edge all scroll through the clamping
 * HorizontalValue and VerticalValue setters. A SizeChanged handler on the child re-runs the layout
 * whenever the child changes size.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalneMex.Utilities;
using ZalneMex.Render;

namespace ZalneMex.Controls
{
    public class ScrollControl : RenderControl, IKeyControl
    {
        // Children
        private ScrollPlus hScrollBar1;
        private ScrollPlus vScrollBar1;
        /// <summary>
        /// Viewport with ClipBounds set, so only the part of the child inside it is drawn; its size
        /// is the visible area worked out in OnResize.
        /// </summary>
        private ControlNoSelect Box;

        // Properties
        private ScrollControlBars MyBars = ScrollControlBars.Both;
        private RenderControl MyControl;

        // Events
        private VObject EH;
        private bool MyAutoCenter;
        private bool MyHasRulers;

        //Constructor
        public ScrollControl ()
        {
            IsSolid = true; //*No background

            //Create children
            hScrollBar1 = new ScrollPlus();
            vScrollBar1 = new ScrollPlus();

            //Hook events
            hScrollBar1.OnValueChanged += new VObject(hScrollBar1_ValueChanged);
            vScrollBar1.OnValueChanged += new VObject(vScrollBar1_ValueChanged);

            Box = new ControlNoSelect(); Box.ClipBounds = true;

            //Add children
            this.Controls.Add(hScrollBar1);
            this.Controls.Add(vScrollBar1);
            this.Controls.Add(Box);

            // A minimum of 0 lets a bar's value be used directly as the child's offset, Left =
            // -value.
            hScrollBar1.Minimum = 0;
            vScrollBar1.Minimum = 0;
            this.BackColor = ArtColors.Window;
            Box.MouseDown += new VObjectMouse(Box_MouseDown);
            AllowWheel = true;
        }
        public bool HasRulers
        {
            get { return MyHasRulers; }
            set { MyHasRulers = value; }
        }
        //Scroll to a certain bounding box
        public void ShowBox(Rectangle Bounds)
        {
            // Scrolls only vertically, and just far enough to bring Bounds into Box. Example: Box
            // height 100, scroll value 50, Bounds top 140 and height 20; 140-50 = 90 is above
            // 100-20 = 80, so the value becomes 160-100 = 60. The value is written to the bar
            // directly, not through the VerticalValue clamp.
            if (Bounds.Top - this.vScrollBar1.Value > this.Box.Height - Bounds.Height)
            {
                //Cursor is low, go down
                this.vScrollBar1.Value = Bounds.Bottom - this.Box.Height;
            }
            else if (Bounds.Top - this.vScrollBar1.Value < 0)
            {
                //Cursor is high, go up
                this.vScrollBar1.Value = Bounds.Top;
            }
        }
        protected override void OnGotFocus()
        {
            // Focus is handed to the hosted child, so this container never keeps it while a child
            // exists.
            if (MyControl != null)
            {
                MyControl.Focus();
            }
        }

        public bool AutoCenter
        {
            get { return MyAutoCenter; }
            set 
            { 
                MyAutoCenter = value;
                if (value && MyControl!=null)
                {
                    this.hScrollBar1.Value = this.hScrollBar1.Maximum / 2;
                    this.vScrollBar1.Value = this.vScrollBar1.Maximum / 2;
                }
            }
        }
        public ScrollControlBars Bars
        {
            get { return MyBars; }
            set { MyBars = value;
                if (this.MyControl != null)
                {
                    OnResize();
                }
            }
        }

        private void Box_MouseDown(object sender, RenderMouseEvent e)
        {
            // A click on Box lands outside the child, because Box is only bigger than the child
            // when it does not fill the view.
            if (MyControl != null)
            {
                //We clicked on the background, focus the child
                MyControl.Focus(); //Focus the control
            }
            // The click is still raised as this control's own mouse-down after the child has taken
            // focus.
            OnMouseDown(e);
        }
        
        public override void OnRender(RenderEvent e)
        {
            //Render edges
            e.Graphics.FillFlatRectangle(ArtColors.ControlBrush,Width-this.vScrollBar1.Width,Height-this.hScrollBar1.Height,this.vScrollBar1.Width,this.hScrollBar1.Height);
 	        base.OnRender (e);
        }
        protected override void OnResize()
        {
            if (MyControl == null)
            {
                hScrollBar1.Visible = false;
                vScrollBar1.Visible = false;
                return;
            }
            // The handler is detached for the whole layout pass, so any size change the child
            // makes meanwhile, for example during Refresh, does not re-enter OnResize; it is
            // re-attached at the end.
            this.MyControl.SizeChanged -= EH;
            int hMax = 0;
            int vMax = 0;
            int cWidth = this.Width;
            int cHeight = this.Height;
            bool vVis = false;
            bool hVis = false;

            //Initialize scroll bars
            double vValue = 0;
            double hValue = 0;

            // The layout is computed twice, because an IScrollControl child may change its size in
            // Refresh, and the second pass then uses the new size.
            for (int i = 0; i < 2; i++)
            {
                // The current positions are kept as fractions of each maximum, so AutoCenter can
                // restore the same proportion once the maxima change.
                vValue = (double)this.vScrollBar1.Value / (double)this.vScrollBar1.Maximum;
                hValue = (double)this.hScrollBar1.Value / (double)this.hScrollBar1.Maximum;

                cWidth = this.Width;
                cHeight = this.Height;
                vVis = false;
                hVis = false;

                if (Bars == ScrollControlBars.Both || Bars == ScrollControlBars.Vertical)
                {
                    if (this.MyControl.Height > cHeight)
                    {
                        //Make room for scroll bars
                        cWidth -= Tools.VScrollWidth;
                        vVis = true;
                    }
                }
                if (Bars == ScrollControlBars.Both || Bars == ScrollControlBars.Horizontal)
                {
                    if (this.MyControl.Width > cWidth)
                    {
                        //Make room for scroll bars
                        cHeight -= Tools.HScrollHeight;
                        hVis = true;
                    }
                }
                // The vertical check is repeated because the horizontal bar can take away enough
                // height to make it needed. Example: 200x100 view, 210x95 child; the first
                // vertical check fails (95 ≤ 100), the horizontal one passes, and if cHeight then
                // drops below 95 the vertical bar is added here.
                if (Bars == ScrollControlBars.Both || Bars == ScrollControlBars.Vertical)
                {
                    if (!vVis && this.MyControl.Height > cHeight)
                    {
                        //Make room for scroll bars
                        cWidth -= Tools.VScrollWidth;
                        vVis = true;
                    }
                }
                if (cWidth < 0) cWidth = 0;
                if (cHeight < 0) cHeight = 0;

                hMax = 0;
                vMax = 0;

                if (Bars == ScrollControlBars.Both || Bars == ScrollControlBars.Horizontal)
                {
                    // The maximum is the hidden overflow. A child 500 wide in a 300-wide viewport
                    // gives hMax 200, so offsets run from 0 to -200.
                    hMax = this.MyControl.Width - cWidth;
                }
                if (Bars == ScrollControlBars.Both || Bars == ScrollControlBars.Vertical)
                {
                    vMax = this.MyControl.Height - cHeight;
                }
                if (hMax < 0) hMax = 0;
                if (vMax < 0) vMax = 0;

                if (this.MyControl is IScrollControl)
                {
                    ((IScrollControl)MyControl).Refresh(cWidth, cHeight);
                }
            }
            Box.Size = new Size(cWidth, cHeight);
            hScrollBar1.Visible = hVis;
            vScrollBar1.Visible = vVis;
            
            if (hVis)
            {
                hScrollBar1.Maximum = hMax;
                hScrollBar1.Bounds = new Rectangle(0, cHeight, cWidth, Tools.HScrollHeight);
                // The value is clamped because a smaller maximum can leave the old value out of
                // range.
                if (hScrollBar1.Value > hMax) hScrollBar1.Value = hMax;
                if (AutoCenter)
                {
                    hScrollBar1.Value = (int)(hValue * hScrollBar1.Maximum);
                }
                MyControl.Left = -hScrollBar1.Value;
            }
            else
            {
                if (AutoCenter)
                {
                    // With no horizontal bar, AutoCenter centers the child across the whole
                    // control width, not the Box width.
                    this.MyControl.Left = (this.Size.Width - this.MyControl.Width) / 2;
                }
                else
                {
                    MyControl.Left = 0;
                }
            }

            if (vVis)
            {
                vScrollBar1.Maximum = vMax;
                vScrollBar1.Bounds = new Rectangle(cWidth, 0, Tools.VScrollWidth, cHeight);
                if (vScrollBar1.Value > vMax) vScrollBar1.Value = vMax;
                if (AutoCenter)
                {
                    this.vScrollBar1.Value = (int)(vValue * this.vScrollBar1.Maximum);
                }
                MyControl.Top = -vScrollBar1.Value;
            }
            else
            {
                if (AutoCenter)
                {
                    this.MyControl.Top = (this.Size.Height - this.MyControl.Height) / 2;
                }
                else
                {
                    MyControl.Top = 0;
                }
            }
            this.MyControl.SizeChanged += EH;
        }
        
        public RenderControl Control
        {
            get { return MyControl; }
            set
            {
                if (MyControl != null)
                {
                    //Release the control we already have
                    MyControl.MouseDrag -= new VObjectMouse(MyControl_MouseDrag);
                    // Removing the drag handler with a new delegate works because C# delegates
                    // with the same target and method compare equal.
                    RemoveControl();
                }
                //Add the new control
                this.MyControl = value;
                if (MyControl != null)
                {
                    MyControl.MouseDrag += new VObjectMouse(MyControl_MouseDrag);
                    AddControl();
                }
            }
        }

        void MyControl_MouseDrag(object Value, RenderMouseEvent e)
        {
            // The visible part of the child in its own coordinates; the child's negative Left and
            // Top are the scroll offsets.
            Rectangle Viewable = new Rectangle(-this.MyControl.Left, -this.MyControl.Top, this.Box.Width, this.Box.Height);
            if (e.X < Viewable.Left || e.Y < Viewable.Top || e.X > Viewable.Right || e.Y > Viewable.Bottom)
            {
                Controls.HostControl.Rendering = false;
                // A drag that ends up less than 20 pixels past an edge scrolls toward it by half
                // the distance. Example: Top 100 and e.Y 90 lower VerticalValue by 5. Farther
                // outside, nothing scrolls.
                if (e.Y < Viewable.Top && e.Y > Viewable.Top - 20)
                {
                    VerticalValue -= (Viewable.Top - e.Y) / 2;
                }
                if (e.X < Viewable.Left && e.X > Viewable.Left - 20)
                {
                    HorizontalValue -= (Viewable.Left - e.X) / 2;
                }
                if (e.Y > Viewable.Bottom && e.Y < Viewable.Bottom + 20)
                {
                    VerticalValue += (e.Y - Viewable.Bottom) / 2;
                }
                if (e.X > Viewable.Right && e.X < Viewable.Right + 20)
                {
                    HorizontalValue += (e.X - Viewable.Right) / 2;
                }
                Controls.HostControl.Rendering = true;
            }
        }

        private void AddControl()
        {
            if (MyControl != null)
            {
                this.Box.Controls.Add(MyControl);
                MyControl.Location = new Point(0, 0);
                // The delegate is stored in EH so the same instance can be detached later.
                EH = new VObject(this.MyControl_Resize);
                MyControl.SizeChanged += EH;
                OnResize();
                // After the first layout has set the maxima, AutoCenter starts both bars halfway.
                if (AutoCenter && MyControl != null)
                {
                    this.hScrollBar1.Value = this.hScrollBar1.Maximum / 2;
                    this.vScrollBar1.Value = this.vScrollBar1.Maximum / 2;
                }
            }
        }
        private void RemoveControl()
        {
            if (MyControl != null)
            {
                Box.Controls.Remove(MyControl);
                MyControl.SizeChanged -= EH;
            }
        }

        public override void OnMouseWheel(RenderMouseEvent e)
        {
            // Integer division: a Delta of 120 scrolls 10 times SmallChange, and a positive Delta
            // scrolls up. Any Delta between -11 and 11 scrolls nothing.
            VerticalValue -= e.Delta / 12 * vScrollBar1.SmallChange;
        }
        private void hScrollBar1_ValueChanged(object sender)
        {
            Controls.HostControl.Rendering = false;
            if (this.MyControl.Left != this.hScrollBar1.Value)
            {
                // The child moves opposite to the bar. Invalidate then redraws this control at the
                // new offset, with host rendering switched off while the change is made.
                this.MyControl.Left = -this.hScrollBar1.Value;
                this.Invalidate();
            }
            Controls.HostControl.Rendering = true;
        }
        private void vScrollBar1_ValueChanged(object sender)
        {
            Controls.HostControl.Rendering = false;
            if (this.MyControl.Top != this.vScrollBar1.Value)
            {
                this.MyControl.Top = -this.vScrollBar1.Value;
                this.Invalidate();
            }
            Controls.HostControl.Rendering = true;
        }

        private void MyControl_Resize(object sender)
        {
            OnResize();
        }

        public int HorizontalCenter
        {
            // The content coordinate at the middle of the viewport. Example: Left -200 and Box
            // width 300 give 350.
            get { return -this.MyControl.Left + this.Box.Width / 2; }
        }
        public int VerticalCenter
        {
            get { return -this.MyControl.Top + this.Box.Height / 2; }
        }
        public int HorizontalMax
        {
            get { return hScrollBar1.Maximum; }
        }
        public int VerticalMax
        {
            get { return vScrollBar1.Maximum; }
        }
        public int HorizontalValue
        {
            get { return hScrollBar1.Value; }
            set
            {
                // Clamps to the range 0 to Maximum. A hidden bar forces 0, so content that fits
                // cannot be scrolled by code.
                if (value < 0) value = 0;
                if (value > hScrollBar1.Maximum) value = hScrollBar1.Maximum;
                if (!hScrollBar1.Visible) value = 0;
                hScrollBar1.Value = value;
            }
        }
        public int VerticalValue
        {
            get { return vScrollBar1.Value; }
            set
            {
                if (value < 0) value = 0;
                if (value > vScrollBar1.Maximum) value = vScrollBar1.Maximum;
                if (!vScrollBar1.Visible) value = 0;
                vScrollBar1.Value = value;
            }
        }
        public bool RunShortcut(string NewId)
        {

            // Maps movement ids to fixed pixel steps: 5 for normal moves, 25 for fast moves and
            // 200 for paging. Each step goes through the clamping setters; the method returns true
            // for a known id and false for any other.
            switch (NewId)
            {
                case "MoveLeft":
                    HorizontalValue -= 5;
                    return true;
                case "MoveRight":
                    HorizontalValue += 5;
                    return true;
                case "MoveUp":
                    VerticalValue -= 5;
                    return true;
                case "MoveDown":
                    VerticalValue += 5;
                    return true;
                case "MoveFastLeft":
                    HorizontalValue -= 25;
                    return true;
                case "MoveFastRight":
                    HorizontalValue += 25;
                    return true;
                case "MoveFastUp":
                    VerticalValue -= 25;
                    return true;
                case "MoveFastDown":
                    VerticalValue += 25;
                    return true;
                case "PageUp":
                    VerticalValue -= 200;
                    return true;
                case "PageDown":
                    VerticalValue += 200;
                    return true;
            }
            return false;
        }

        #region IKeyControl Members

        public KeyControlTypes AllowedKeyTypes
        {
            // Reports movement keys as the only key type this control handles; RunShortcut acts on
            // those.
            get { return KeyControlTypes.Move; }
        }

        #endregion
    }

}
