/*
 * A clickable color swatch that can act as both a drag source and a drop target for Color values.
 * Mouse down records a grab point and sets the pressed flag. Moving far enough from that point
 * starts a drag carrying the current Color, while mouse up or the Return key raises Click. A drop
 * whose first data format holds a Color replaces the color, rebuilds the cached brush and sets the
 * help tooltip from it. OnRender reads the pressed, focus, hover and drop flags that the handlers
 * set, so each handler that changes one calls Invalidate.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Render;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Color pot for colors
    /// </summary>
    public class ColorPot : RenderControl
    {
        /// <summary>
        /// Backing delegate for Click. The event accessors combine and remove handlers here. It
        /// stays null until a handler is added, so callers test it before invoking.
        /// </summary>
        private VObject MyClick;
        Color MyColor = RenderColors.Black;
        /// <summary>
        /// Cached fill brush for the swatch. The Color setter disposes it and builds a new one, so
        /// it follows MyColor.
        /// </summary>
        RenderBrush MyBrush = new RenderBrush(Color.FromArgb(0, 0, 0));
        private bool MyPressed = false;
        private bool MyOver = false;
        /// <summary>
        /// Position of the last mouse down. OnMouseMove uses it as the centre of the drag dead
        /// zone.
        /// </summary>
        Point GrabPoint = new Point();
        /// <summary>
        /// Drop highlight flag. It is true only while a Color drag hovers over the swatch.
        /// </summary>
        private bool MyShowDrop = false;
        private LangText MyHelp = new LangText();
        /// <summary>
        /// Clicked
        /// </summary>
        public event VObject Click
        {
            add
            {
                MyClick = (VObject)Delegate.Combine(MyClick, value);
            }
            remove
            {
                MyClick = (VObject)Delegate.Remove(MyClick, value);
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ColorPot()
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
            IsSolid = true;
        }
        /// <summary>
        /// Shows the drop
        /// </summary>
        public bool ShowDrop
        {
            get
            {
                return MyShowDrop;
            }
            set
            {
                // Equal values are skipped, so setting the same state again causes no repaint.
                if (MyShowDrop != value)
                {
                    MyShowDrop = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the color
        /// </summary>
        public Color Color
        {
            get
            {
                return MyColor;
            }
            set
            {
                MyColor = value;
                // The old brush is disposed before it is replaced. Any assignment, even of the
                // same color, rebuilds the brush and repaints.
                MyBrush.Dispose();
                MyBrush = new RenderBrush(value);
                Invalidate();
            }
        }
        /// <summary>
        /// Drag drop complete
        /// </summary>
        /// <param name="drgevent"></param>
        public override void OnDragDrop(RenderDragEvent drgevent)
        {
            ShowDrop = false;
            // Only the first data format is read. Data that is not a Color leaves the color
            // unchanged, although the drop highlight has already been cleared.
            string[] Str = drgevent.GetFormats();
            object Obj = drgevent.GetData(Str[0]);
            if (Obj is Color)
            {
                Color = (Color)Obj;
                // The help tooltip becomes the text that Tools.FromColor produces for the new
                // color.
                Help = new LangText(Tools.FromColor(Color));
            }
            base.OnDragDrop(drgevent);
        }
        /// <summary>
        /// Drag leave
        /// </summary>
        public override void OnDragLeave()
        {
            ShowDrop = false;
        }
        /// <summary>
        /// Drag enter
        /// </summary>
        /// <param name="drgevent"></param>
        public override void OnDragEnter(RenderDragEvent drgevent)
        {
            // A drop is only advertised when AllowDrop is set and the first format carries a
            // Color. Otherwise Effect is left alone and no highlight is shown.
            if (AllowDrop)
            {
                string[] Str = drgevent.GetFormats();
                object Obj = drgevent.GetData(Str[0]);
                if (Obj is Color)
                {
                    drgevent.Effect = DragDropEffects.Move;
                    ShowDrop = true;
                }
            }
        }
        /// <summary>
        /// Mouse move
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(RenderMouseEvent e)
        {
            if (Pressed)
            {
                // A drag starts only after the pointer moves more than 2 pixels from the grab
                // point on both axes. From (10,10), a move to (13,11) does nothing, while (13,13)
                // starts a drag.
                if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
                {
                    if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
                    {
                        // Pressed is cleared before DoDragDrop, so the swatch repaints unpressed
                        // while the drag runs.
                        Pressed = false;
                        this.Invalidate();
                        DoDragDrop(Color, DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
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
        /// Help
        /// </summary>
        public LangText Help
        {
            get
            {
                return MyHelp;
            }
            set
            {
                if (value != MyHelp)
                {
                    MyHelp = value;
                    // An empty help text keeps any earlier tooltip rather than clearing it.
                    if (!MyHelp.IsEmpty)
                        Tip = new RenderTooltip(value);
                }
            }
        }
        /// <summary>
        /// OnKeyDown
        /// </summary>
        /// <param name="e"></param>
        public override void OnKeyDown(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                // Return mirrors a mouse press: key down shows the pressed look, and key up clears
                // it and raises Click.
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// KeyUp
        /// </summary>
        /// <param name="e"></param>
        public override void OnKeyUp(RenderKeyEvent e)
        {
            // Pressed with enter
            if (e.Key.IsReturn)
            {
                Pressed = false;
                if (MyClick != null)
                    MyClick(this);
                Invalidate();
            }
            base.OnKeyUp(e);
        }
        /// <summary>
        /// Runs the operation
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Taking the focus on press lets Return work afterwards and gives the focused look
            // once the button is released.
            Focus();
            Pressed = true;
            GrabPoint = new Point(e.X, e.Y);
            Invalidate();
        }
        /// <summary>
        /// Button was let go
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            Pressed = false;
            Invalidate();
            // Click is raised on each mouse up, after the pressed look has been cleared.
            if (MyClick != null)
                MyClick(this);
        }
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
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            e.Graphics.Rough();
            // The background is chosen in priority order: pressed, then focused, then hovered.
            // With none of these, no background is filled.
            if (Pressed)
            {
                e.Graphics.FillRectangle(ArtColors.HighlightBrush, rect);
            }
            else
                if (Focused)
                e.Graphics.FillRectangle(ArtColors.FocusBrush, rect);
                else
                    if (MyOver)
                    e.Graphics.FillRectangle(ArtColors.OverBrush, rect);
            int Frame = 2;
            // The swatch is inset by Frame on every side. A 20×20 control gives Bounds
            // (2,2,16,16).
            Rectangle Bounds = new Rectangle(Frame, Frame, rect.Width - Frame - Frame, rect.Height - Frame - Frame);
            // For a translucent color, a white-and-black hatch is painted first, so the partial
            // transparency shows through the color fill.
            if (Color.A < 255)
            {
                RenderBrush rb = new RenderBrush(System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal, RenderColors.White, RenderColors.Black);
                e.Graphics.FillRectangle(rb, Bounds);
                rb.Dispose();
            }
            e.Graphics.FillRectangle(MyBrush, Bounds);
            // Pure white (R, G and B all 255, at any alpha) gets an outline drawn with a pen from
            // the current GUI colors.
            if (MyColor.R == 255 && MyColor.G == 255 && MyColor.B == 255)
                e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(128), Bounds);
            e.Graphics.Smooth();
            if (ShowDrop)
            {
                // The drop highlight is drawn one pixel in from the control edge, on top of the
                // swatch.
                e.Graphics.DrawRectangle(Art.DropPen, new Rectangle(1, 1, Width - 2, Height - 2));
            }
        }
    }
}
