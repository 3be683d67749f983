namespace ZalneMex.Controls
{
    using ZalneMex.CustomValues;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// A ScrollControl with rulers along the top and left of the view, in scene units of the
    /// editor inside it. The editor reports where its scene origin is on screen and its zoom
    /// (MoveScroll), the pointer, the selection and a guide being moved; dragging from a ruler
    /// pulls out a new guide. The rulers follow the "ShowRulers" check setting.
    /// </summary>
    public class RulerControl : ScrollControl
    {
        private RulerBar MyTop = new RulerBar(false);
        private RulerBar MyLeft = new RulerBar(true);

        private RenderControl MyBox;

        public RulerControl()
        {
            HasRulers = true;
            // Hit tests go to children in order, so the rulers go before the view box (the last
            // child ScrollControl adds) to take the mouse over the canvas edge.
            MyBox = Controls[Controls.Count - 1];
            Controls.Remove(MyBox);
            Controls.Add(MyTop);
            Controls.Add(MyLeft);
            Controls.Add(MyBox);
            ShowRulers(SoftwareSettings.GetBoolean("ShowRulers", false));
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value2 == "ShowRulers")
            {
                ShowRulers(SoftwareSettings.GetBoolean("ShowRulers", false));
            }
        }

        private void ShowRulers(bool Show)
        {
            MyTop.Visible = Show;
            MyLeft.Visible = Show;
            OnResize();
            Invalidate();
        }

        protected override void OnResize()
        {
            base.OnResize();
            int Size = (int) (Art.TextHeight * 1.4f);
            MyTop.Bounds = new Rectangle(Size, 0, Math.Max(Width - Size - Tools.VScrollWidth, 0), Size);
            MyLeft.Bounds = new Rectangle(0, Size, Size, Math.Max(Height - Size - Tools.HScrollHeight, 0));
            if (MyTop.Visible)
            {
                // The view box is drawn after the rulers, so it starts below and right of them.
                MyBox.Bounds = new Rectangle(Size, Size, Math.Max(MyBox.Width - Size, 0), Math.Max(MyBox.Height - Size, 0));
            }
            else
            {
                MyBox.Bounds = new Rectangle(0, 0, MyBox.Width, MyBox.Height);
            }
            SetScales();
        }

        /// <summary>
        /// X and Y are the screen position of scene coordinate 0; Zoom is in percent.
        /// </summary>
        public void MoveScroll(int X, int Y, int Zoom)
        {
            Point P = ScreenToPoint(new Point(X, Y));
            // Kept relative to the scrolled control in the view box, which moves when the rulers
            // are shown or hidden.
            MyOrigin = new Point(P.X - MyBox.Left - Control.Left, P.Y - MyBox.Top - Control.Top);
            MyZoom = Zoom;
            SetScales();
        }

        private Point MyOrigin;
        private int MyZoom = 100;

        private void SetScales()
        {
            if (Control != null)
            {
                MyTop.SetScale(MyBox.Left + Control.Left + MyOrigin.X - MyTop.Left, MyZoom);
                MyLeft.SetScale(MyBox.Top + Control.Top + MyOrigin.Y - MyLeft.Top, MyZoom);
            }
        }

        /// <summary>
        /// A screen point, or (-1, -1) when the pointer has left the editor.
        /// </summary>
        public void MovePointer(int X, int Y)
        {
            if (X == -1 && Y == -1)
            {
                MyTop.Pointer = int.MinValue;
                MyLeft.Pointer = int.MinValue;
            }
            else
            {
                Point P = ScreenToPoint(new Point(X, Y));
                MyTop.Pointer = P.X - MyTop.Left;
                MyLeft.Pointer = P.Y - MyLeft.Top;
            }
        }

        /// <summary>
        /// The extent of the selection in scene units; an empty box clears it.
        /// </summary>
        public void MoveSelected(RectangleF Box)
        {
            MyTop.SetSelected(Box.Left, Box.Right, Box.Width > 0);
            MyLeft.SetSelected(Box.Top, Box.Bottom, Box.Height > 0);
        }

        public void MoveGuide(Guide NewGuide)
        {
            (NewGuide.Vertical ? MyTop : MyLeft).SetGuide(NewGuide.Value);
        }

        public void MoveGuide(GuideDrag NewGuide)
        {
            (NewGuide.Vertical ? MyTop : MyLeft).SetGuide(NewGuide.Value);
        }

        /// <summary>
        /// One ruler. A vertical bar (on the left) measures Y and pulls out horizontal guides; the
        /// top bar measures X and pulls out vertical ones.
        /// </summary>
        private class RulerBar : RenderControl
        {
            private bool MyVertical;
            private int MyOrigin;
            private int MyZoom = 100;
            private int MyPointer = int.MinValue;
            private double MySelStart;
            private double MySelEnd;
            private bool MyShowSelected;
            private double MyGuide = -1;
            private bool MyPressed;

            public RulerBar(bool NewVertical)
            {
                MyVertical = NewVertical;
                IsSolid = true;
                Cursor = NewVertical ? RenderCursor.VSplit : RenderCursor.HSplit;
            }

            public void SetScale(int Origin, int Zoom)
            {
                MyOrigin = Origin;
                MyZoom = Math.Max(Zoom, 1);
                Invalidate();
            }

            public int Pointer
            {
                set
                {
                    MyPointer = value;
                    Invalidate();
                }
            }

            public void SetSelected(double Start, double End, bool Show)
            {
                MySelStart = Start;
                MySelEnd = End;
                MyShowSelected = Show;
                Invalidate();
            }

            public void SetGuide(double Value)
            {
                MyGuide = Value;
                Invalidate();
            }

            private int ToPixel(double Value)
            {
                return MyOrigin + (int) Math.Round(Value * MyZoom / 100.0);
            }

            public override void OnMouseDown(RenderMouseEvent e)
            {
                MyPressed = true;
            }

            public override void OnMouseMove(RenderMouseEvent e)
            {
                if (MyPressed && e.Button == MouseButtons.Left)
                {
                    MyPressed = false;
                    DoDragDrop(new GuideDrag(!MyVertical), DragDropEffects.Copy);
                }
            }

            public override void OnMouseUp(RenderMouseEvent e)
            {
                MyPressed = false;
            }

            public override void OnRender(RenderEvent e)
            {
                int Length = MyVertical ? Height : Width;
                int Thick = MyVertical ? Width : Height;
                e.Graphics.FillRectangle(ArtColors.ControlBrush, new Rectangle(0, 0, Width, Height));
                if (MyShowSelected)
                {
                    int A = ToPixel(MySelStart), B = ToPixel(MySelEnd);
                    e.Graphics.FillRectangle(ArtColors.HighlightBrush, MyVertical ? new Rectangle(0, A, Thick, B - A) : new Rectangle(A, 0, B - A, Thick));
                }
                // A labelled mark every Step scene units, where Step keeps labels about 50 pixels
                // apart at any zoom, with small marks at each tenth.
                double Step = 1;
                while (Step * MyZoom / 100.0 < 50)
                {
                    Step *= (Step.ToString()[0] == '2') ? 2.5 : 2;
                }
                double First = Math.Floor(-MyOrigin * 100.0 / MyZoom / Step) * Step;
                for (double V = First; ToPixel(V) < Length; V += Step / 10)
                {
                    int P = ToPixel(V);
                    bool Major = Math.Abs(Math.Round(V / Step) * Step - V) < Step / 20;
                    int Mark = Major ? Thick : Thick / 4;
                    if (MyVertical)
                    {
                        e.Graphics.DrawLine(ArtColors.TextPen, Thick - Mark, P, Thick, P);
                    }
                    else
                    {
                        e.Graphics.DrawLine(ArtColors.TextPen, P, Thick - Mark, P, Thick);
                    }
                    if (Major)
                    {
                        Rectangle Label = MyVertical ? new Rectangle(1, P + 1, Thick - 2, (int) Art.TextHeight) : new Rectangle(P + 2, 0, 50, Thick / 2 + 2);
                        Art.DrawTextLeft(e.Graphics, Math.Round(V).ToString(), Art.TextHeight * 0.7f, ArtColors.TextBrush, Label);
                    }
                }
                if (MyGuide >= 0)
                {
                    int G = ToPixel(MyGuide);
                    e.Graphics.DrawLine(Art.DropPen, MyVertical ? 0 : G, MyVertical ? G : 0, MyVertical ? Thick : G, MyVertical ? G : Thick);
                }
                if (MyPointer != int.MinValue)
                {
                    e.Graphics.DrawLine(IconColors.RedPen, MyVertical ? 0 : MyPointer, MyVertical ? MyPointer : 0, MyVertical ? Thick : MyPointer, MyVertical ? MyPointer : Thick);
                }
            }
        }
    }
}
