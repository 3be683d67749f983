/*
 * A clickable render-control button that paints a pushed, focused or hovered face and then draws a
 * symbol path or an image centred inside it. Mouse and Return-key handlers set private pressed and
 * hover flags, which OnRender reads, and they raise Click. With Hold on, each mouse down toggles
 * HoldValue and raises Click at once. Otherwise Click fires on a mouse up inside the bounds, or on
 * Return key up. A language-change subscription refreshes the help text and repaints.
 */
using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls
{
    public class MovieButton : RenderControl
    {
        public event VObject Click;

        public MovieButton()
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
            // Subscribes so the help text and painting follow the current language.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
        }

        void DalreTo_OnLanguageChanged()
        {
            // Re-reads the help text for the new language before repainting.
            MyHelp.Refresh();
            Invalidate();
        }

        LangText MyHelp;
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
                    // A tooltip is only created for non-empty text; assigning empty text leaves
                    // Tip untouched.
                    if (MyHelp.IsEmpty == false)
                        Tip = new RenderTooltip(value);
                }
            }
        }

        RenderImage MyImage;
        public RenderImage Image
        {
            get
            {
                return MyImage;
            }
            set
            {
                MyImage = value;
            }
        }

        string MyId;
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

        bool MyHoldValue;
        public bool HoldValue
        {
            get
            {
                return MyHoldValue;
            }
            set
            {
                if (MyHoldValue != value)
                {
                    MyHoldValue = value;

                    // Keeps the drawn pressed state in step with the held value, so a held button
                    // renders pushed; it repaints only when the value changes.
                    if (value)
                        MyPressed = true;
                    else
                        MyPressed = false;

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Switches the button into toggle mode, which is read by the mouse handlers.
        /// </summary>
        bool MyHold;
        public bool Hold
        {
            get
            {
                return MyHold;
            }
            set
            {
                MyHold = value;
            }
        }

        protected override void OnGotFocus()
        {
            Invalidate();
        }
        protected override void OnLostFocus()
        {
            Invalidate();
        }
        Symbols MySymbol;
        public Symbols Symbol
        {
            get
            {
                return MySymbol;
            }
            set
            {
                if (MySymbol != value)
                {
                    MySymbol = value;
                }
            }
        }

        bool MyOver;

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

        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Takes focus first, so the focused face is drawn once the press ends.
            Focus();

            if (Hold)
            {
                // Writes the backing field, skipping the HoldValue setter, and sets Pressed
                // explicitly. Example: when off, a down turns it on and pressed and raises Click;
                // the next down turns it off, and the following mouse up clears Pressed.
                MyHoldValue = !HoldValue;
                if (HoldValue)
                    Pressed = true;
            }
            else
                Pressed = true;

            Invalidate();

            if (Hold && Click != null)
            {
                Click(this);
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // In toggle mode a button holding its value stays drawn pressed after release.
            if (Hold == false || HoldValue == false)
                Pressed = false;

            Invalidate();

            // Bounds are in local coordinates from 0,0, so releasing outside the control cancels
            // the click. Hold buttons already raised Click on mouse down.
            if (new Rectangle(0, 0, Width, Height).Contains(e.Location) && Hold == false)
                if (Click != null)
                {
                    Click(this);
                }

        }

        bool MyPressed;
        bool Pressed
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

        public override void OnKeyDown(RenderKeyEvent e)
        {
            // Gives a keyboard press; Click follows on key up in either mode, and HoldValue is not
            // toggled.
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }

            base.OnKeyDown(e);
        }
        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = false;
                if(Click != null)
                    Click(this);
                Invalidate();
            }

            base.OnKeyUp(e);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle Size = new Rectangle(0, 0, Width, Height);

            Rectangle Image = new Rectangle();

            int Border = 0;

            // With Border 0, Inner equals the full bounds.
            Rectangle Inner = new Rectangle(Border, Border, Size.Width - Border - Border, Size.Height - Border - Border);

            // The icon square is 75% of the inner height, centred both ways; a 40x40 control gives
            // a 30-pixel square at (5,5).
            int ISize = Tools.RoundDouble(Inner.Height * 0.75f);

            Image = new Rectangle(Inner.Left + (Inner.Width - ISize) / 2, Inner.Top + (Inner.Height - ISize) / 2, ISize, ISize);


            // Pressed takes priority over focus, and focus over hover; in any other state no face
            // is drawn.
            if (Pressed)
            {
                Art.DrawButton(e.Graphics, Size, PushButtonState.Down);
            }
            else if (Focused)
            {
                Art.DrawButton(e.Graphics, Size, PushButtonState.Focus);
            }
            else if (MyOver)
            {
                Art.DrawButton(e.Graphics, Size, PushButtonState.Up);
            }

            // Content is skipped when the square is 3 pixels or smaller.
            if (Image.Width > 3 && Image.Height > 3)
            {
                if (Symbol != Symbols.None)
                {
                    // The symbol is black on hover or focus and white otherwise.
                    if (MyOver || Focused)
                    {
                        e.Graphics.FillPath(RenderBrush.Black, ArtSymbols.Get(Symbol, Image));
                    }
                    else
                    {
                        e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(Symbol, Image));
                    }
                }
                else
                {
                    // this.Image is the property, because the local rectangle shadows it; an image
                    // is drawn only when no symbol is set.
                    if (this.Image != null)
                    {
                        Art.DrawImageInCentre(e.Graphics, this.Image, Image);
                    }
                }
            }
        }

    }
}
