/*
 * Draws a push button whose face can hold text, a vector symbol and a smaller sub-text, placed by
 * one of several layouts chosen through Arrangement, and turns mouse input into Click and Drag
 * notifications. The mouse handlers keep shared state (the hover flag, the pressed flag and its
 * grab point), and each change calls Invalidate so OnRender redraws from that state. A press
 * followed by a release raises Click. A press followed by a move past a small threshold raises
 * Drag and cancels the click. A static language-change subscription keeps the label current while
 * the button lives.
 */
namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;
    using System.Threading;

    public class FlatButton : RenderControl
    {
        /// <summary>
        /// Handler list behind the Click event; OnMouseUp invokes it directly after checking it for
        /// null.
        /// </summary>
        private VObject cl;
        /// <summary>
        /// Handler list behind the Drag event, invoked from OnMouseMove.
        /// </summary>
        private VObject cm;
        private string MyTextValue;
        private bool MyPressed;
        private ButtonArrangements MyArrangement;
        private Symbols MySymbol;
        private string MySubText;
        private string MyId;
        /// <summary>
        /// True between OnMouseEnter and OnMouseLeave; selects the hover face and the symbol brush
        /// in OnRender.
        /// </summary>
        private bool MyOver;
        private LangText MyText;
        private LangText MyHelp;


        /// <summary>
        /// Add and remove swap the handler list with Interlocked.CompareExchange. Each pass
        /// combines the snapshot with value and stores the result only if the field still holds
        /// that snapshot; otherwise it retries with the newer list, so concurrent subscriptions are
        /// not lost.
        /// </summary>
        public event VObject Click
        {
            add
            {
                VObject obj  = this.cl;
                VObject obj2;
                do
                {
                    obj2 = obj;
                    obj = Interlocked.CompareExchange<VObject>(ref this.cl, (VObject) Delegate.Combine((Delegate) obj2, (Delegate) value), obj2);
                }
                while ((object) obj != (object) obj2);
            }
            remove
            {
                VObject obj = this.cl;
                VObject obj2;
                do
                {
                    obj2 = obj;
                    obj = Interlocked.CompareExchange<VObject>(ref this.cl,  (VObject)Delegate.Remove((Delegate) obj2, (Delegate) value), obj2);
                }
                while ((object) obj != (object) obj2);
            }
        }

        /// <summary>
        /// Pointer position at the last mouse-down, in the event's coordinates; OnMouseMove
        /// measures the drag threshold from it.
        /// </summary>
        private Point GrabPoint;

        /// <summary>
        /// Uses the same compare-exchange retry loop as Click, on the cm field.
        /// </summary>
        public event VObject Drag
        {
            add
            {
                VObject obj = this.cm;
                VObject obj2;
                do
                {
                    obj2 = obj;
                    obj = Interlocked.CompareExchange<VObject>(ref this.cm, (VObject) Delegate.Combine((Delegate) obj2, (Delegate) value), obj2);
                }
                while ((object) obj != (object) obj2);
            }
            remove
            {
                VObject obj = this.cm;
                VObject obj2;
                do
                {
                    obj2 = obj;
                    obj = Interlocked.CompareExchange<VObject>(ref this.cm, (VObject) Delegate.Remove((Delegate) obj2, (Delegate) value), obj2);
                }
                while ((object) obj != (object) obj2);
            }
        }

        /// <summary>
        /// Because the language event is static, its handler keeps this button reachable until
        /// Dispose removes it.
        /// </summary>
        public FlatButton()
        {
            base.Cursor = RenderCursor.Hand;
            // The handler re-reads the text for the new language until the button is disposed.
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        /// <summary>
        /// Unsubscribing with a fresh delegate works because delegate removal matches on target and
        /// method, not on the delegate instance.
        /// </summary>
        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= new VEmpty(this.DalreTo_OnLanguageChanged);
            base.Dispose();
        }

        public override void OnMouseEnter()
        {
            this.MyOver = true;
            base.Invalidate();
        }

        public override void OnMouseLeave()
        {
            this.MyOver = false;
            base.Invalidate();
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.MyText.Refresh();
            base.Invalidate();
        }

        /// <summary>
        /// When value differs from the current one it is stored, and a tooltip is built from it
        /// only if it is not empty.
        /// </summary>
        public LangText Help
        {
            get
            {
                return this.MyHelp;
            }
            set
            {
                if (value != this.MyHelp)
                {
                    this.MyHelp = value;
                    if (this.MyHelp.IsEmpty == false)
                    {
                        base.Tip = new RenderTooltip(value);
                    }
                }
            }
        }

        public LangText Text
        {
            get
            {
                return this.MyText;
            }
            set
            {
                if ((string)value != this.MyTextValue)
                {
                    this.MyText = value;
                }
            }
        }

        public string Id
        {
            get
            {
                return this.MyId;
            }
            set
            {
                this.MyId = value;
            }
        }


        public string SubText
        {
            get
            {
                return this.MySubText;
            }
            set
            {
                this.MySubText = value;
            }
        }

        public Symbols Symbol
        {
            get
            {
                return this.MySymbol;
            }
            set
            {
                this.MySymbol = value;
            }
        }

        public ButtonArrangements Arrangement
        {
            get
            {
                return this.MyArrangement;
            }
            set
            {
                this.MyArrangement = value;
            }
        }

        /// <summary>
        /// Focus goes to the parent rather than to the button. Host rendering is switched off while
        /// Pressed, GrabPoint and the invalidation are updated, and switched back on at the end.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            base.Controls.HostControl.Rendering = false;
            if (base.Parent != null)
            {
                base.Parent.Focus();
            }
            this.Pressed = true;
            this.GrabPoint = new Point(e.X, e.Y);
            base.Invalidate();
            base.Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// A drag starts only while pressed, only when a Drag handler exists, and only once the
        /// pointer is more than 4 pixels from GrabPoint on both axes. From a grab at (10,10), a
        /// move to (20,12) does nothing because Y is within 4, while (20,20) raises Drag. Pressed
        /// is cleared first, so the following mouse-up raises no Click.
        /// </summary>
        public override void OnMouseMove(RenderMouseEvent e)
        {
            if (this.Pressed && (e.X < this.GrabPoint.X - 4 || e.X > this.GrabPoint.X + 4) && (e.Y < this.GrabPoint.Y - 4 || e.Y > this.GrabPoint.Y + 4) && this.cm != null)
            {
                this.Pressed = false;
                this.cm(this);
            }
        }

        /// <summary>
        /// Host rendering is paused around the state change only when a host exists.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            var renderFormHostControl = base.Controls.HostControl;
            if (renderFormHostControl != null)
            {
                renderFormHostControl.Rendering = false;
            }
            // Captured before clearing, so the decision to raise Click reflects whether this
            // release ended a press.
            var wasPressed = this.Pressed;
            this.Pressed = false;
            base.Invalidate();
            // Click does not fire after a drag, but does when the pointer is released outside the
            // button; nothing here checks the position.
            if (wasPressed && this.cl != null)
            {
                this.cl(this);
            }
            if (renderFormHostControl != null)
            {
                base.Controls.HostControl.Rendering = true;
            }
        }

        /// <summary>
        /// Set by OnMouseDown and cleared by OnMouseUp or by a started drag; OnRender uses it for
        /// the pressed face, the highlighted text and the symbol brush.
        /// </summary>
        private bool Pressed
        {
            get
            {
                return this.MyPressed;
            }
            set
            {
                this.MyPressed = value;
            }
        }

        /// <summary>
        /// Computes three target areas inside a 3-pixel inset of the client area: rectangle2 for
        /// the text, rectangle3 for the symbol and rectangle4 for the sub-text. An area that a
        /// layout does not set stays an empty Rectangle, and the symbol and sub-text checks below
        /// skip drawing when its width is zero.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            var rectangle = new Rectangle(0, 0, this.Width, this.Height);
            var rectangle2 = new Rectangle();
            var rectangle3 = new Rectangle();
            var rectangle4 = new Rectangle();
            // num is the symbol's side length. For a 100x40 button the inner area is 94x34. Symbol
            // or ImageOnly layouts give min(94, 30.6), cast to 30, while More gives the full width
            // of 94. Text layouts give (int)(min(37.6, 34) * 0.8) = 27.
            var num = 0;
            var num2 = 3;
            var rectangle5 = new Rectangle(num2, num2, rectangle.Width - num2 - num2, rectangle.Height - num2 - num2);
            if (this.Arrangement == ButtonArrangements.Symbol || this.Arrangement == ButtonArrangements.ImageOnly)
            {
                if (this.Symbol == Symbols.More)
                {
                    num = rectangle5.Width;
                }
                else
                {
                    num = (int)Math.Min(rectangle5.Width, rectangle5.Height * 0.9);
                }
            }
            else
            {
                num = (int)(Math.Min(rectangle5.Width * 0.4, rectangle5.Height) * 0.8);
            }
            switch (this.Arrangement)
            {
                case ButtonArrangements.Symbol:
                case ButtonArrangements.ImageOnly:
                    // Centres the num-sized square in the inner area; with left 3, width 94 and
                    // num 30, the left edge is 3 + (47 - 15) = 35.
                    rectangle3 = new Rectangle(rectangle5.Left + Tools.RoundDouble(rectangle5.Width * 0.5 - num * 0.5), rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.5f - num * 0.5), num, num);
                    break;

                case ButtonArrangements.Left:
                case ButtonArrangements.Right:
                    // The symbol alone, at the left or right end of the inner area.
                    rectangle3 = new Rectangle(this.Arrangement == ButtonArrangements.Left ? rectangle5.Left : rectangle5.Right - num, rectangle5.Top + (rectangle5.Height - num) / 2, num, num);
                    break;

                case ButtonArrangements.Text:
                    // Text spans the full width and the middle 80 percent of the height.
                    rectangle2 = new Rectangle(rectangle5.Left, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.1f), rectangle5.Width, Tools.RoundDouble(rectangle5.Height * 0.8f));
                    break;

                case ButtonArrangements.SymbolLeftText:
                    // The symbol sits num2 pixels inside the inner left edge, vertically centred;
                    // the text takes the remaining width to its right, inset 2 pixels.
                    rectangle3 = new Rectangle(rectangle5.Left + num2, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.5f) - num/2, num, num);
                    rectangle2 = new Rectangle(rectangle5.Left + num + 2, rectangle5.Top + 2, rectangle5.Width - num - 4, rectangle5.Height - 4);
                    break;

                case ButtonArrangements.SubText:
                    // Main text takes the band from 5 to 65 percent of the height, and sub-text
                    // the band from 65 to 95 percent.
                    rectangle2 = new Rectangle(rectangle5.Left, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.05f), rectangle5.Width, Tools.RoundDouble(rectangle5.Height * 0.6f));
                    rectangle4 = new Rectangle(rectangle5.Left, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.65f), rectangle5.Width, Tools.RoundDouble(rectangle5.Height * 0.3f));
                    break;

                case ButtonArrangements.SubTextTopLeft:
                    // Sub-text becomes a small square near the top-left corner, each side 30
                    // percent of the height. The symbol box is that square grown by one pixel each
                    // way, and the main text moves down to the band from 35 to 95 percent.
                    rectangle2 = new Rectangle(rectangle5.Left, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.35f), rectangle5.Width, Tools.RoundDouble(rectangle5.Height * 0.6f));
                    rectangle4 = new Rectangle(rectangle5.Left + Tools.RoundDouble(rectangle5.Width * 0.05f), rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.05f), Tools.RoundDouble(rectangle5.Height * 0.3f), Tools.RoundDouble(rectangle5.Height * 0.3f));
                    rectangle3 = new Rectangle(rectangle4.Left - 1, rectangle4.Top - 1, rectangle4.Width + 2, rectangle4.Height + 2);
                    break;

                case ButtonArrangements.SymbolBottom:
                    // Text sits in a top band. num is recomputed to 65 percent of the inner
                    // height, so the horizontally centred symbol square fills the area below, from
                    // 30 percent down.
                    rectangle2 = new Rectangle(rectangle5.Left, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.05f), rectangle5.Width, Tools.RoundDouble(rectangle5.Height * 0.25f));
                    num = Tools.RoundDouble(rectangle5.Height * 0.65f);
                    rectangle3 = new Rectangle(rectangle5.Left + (rectangle5.Width - num) / 2, rectangle5.Top + Tools.RoundDouble(rectangle5.Height * 0.3f), num, num);
                    break;
            }
            // The face state is chosen in priority order: disabled, pressed, focused, hover. An
            // idle button gets only an outline two pixels smaller than the client area.
            if (this.Enabled == false)
            {
                Art.DrawButton(e.Graphics, rectangle, PushButtonState.Disabled);
            }
            else
            {
                if (this.Pressed)
                {
                    Art.DrawButton(e.Graphics, rectangle, PushButtonState.Pressed);
                }
                else if (this.Focused)
                {
                    Art.DrawButton(e.Graphics, rectangle, PushButtonState.Focus);
                }
                else if (this.MyOver)
                {
                    Art.DrawButton(e.Graphics, rectangle, PushButtonState.Over);
                }
                else
                {
                    e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetAdjustPen(0), new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width - 2, rectangle.Height - 2));
                }
            }
            // Text is drawn bold and centred in rectangle2, with the highlight brush while pressed
            // and the shadow brush when disabled.
            if (string.IsNullOrEmpty((string)this.Text) == false)
            {
                if (this.Enabled)
                {
                    if (this.Pressed)
                    {
                        Art.DrawBoldTextInCenter(e.Graphics, (string)this.Text, Art.TextHeight, ArtColors.HighlightTextBrush, rectangle2);
                    }
                    else
                    {
                        Art.DrawBoldTextInCenter(e.Graphics, (string)this.Text, Art.TextHeight, ArtColors.TextBrush, rectangle2);
                    }
                }
                else
                {
                    Art.DrawBoldTextInCenter(e.Graphics, (string)this.Text, Art.TextHeight, ArtColors.ShadowBrush, rectangle2);
                }
            }
            // The symbol path fills the middle 80 percent of rectangle3, and its brush follows the
            // hover, pressed and disabled state.
            if (rectangle3.Width > 0 && this.Symbol != Symbols.None)
            {
                e.Graphics.FillPath(ArtColors.GetTextBrush(this.MyOver, this.Pressed, !this.Enabled), ArtSymbols.Get(this.Symbol, new RectangleF(rectangle3.Left + rectangle3.Width*0.1f, rectangle3.Top + rectangle3.Height*0.1f, rectangle3.Width*0.8f - 1, rectangle3.Height*0.8f - 1)));
            }
            // Only SubText and SubTextTopLeft give rectangle4 a size, so sub-text appears only in
            // those layouts, at three quarters of the normal text height.
            if (String.IsNullOrEmpty(this.SubText) == false && rectangle4.Width > 0 && rectangle4.Height > 0)
            {
                Art.DrawBoldTextInCenter(e.Graphics, this.SubText, Art.TextHeight * 0.75f, ArtColors.TextBrush, rectangle4);
            }
        }
    }
}
