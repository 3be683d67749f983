/*
 * Draws a title-bar style form button showing a symbol and raises OnClick when a mouse release
 * lands inside it. Mouse enter, leave, down and up set the Over and Press flags and repaint.
 * OnRender takes one of two styles. On Mac it paints a circle: red, yellow or green for the close,
 * plus or minus symbol on a form without an Owner, otherwise neutral. Elsewhere it clears the
 * whole surface to a color chosen from the press, hover, focus and owner state, then draws the
 * glyph.
 */
using System.Drawing;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    class FlatFormButton : RenderControl
    {
        /// <summary>
        /// Raised with no arguments, only for a release inside the button.
        /// </summary>
        public event VEmpty OnClick;
        Symbols MySymbol = Symbols.RoundClose;
        /// <summary>
        /// These three close colors are used only by the non-Mac close style on a form without an
        /// Owner, for normal, hover and pressed.
        /// </summary>
        Color MyCloseColor = IconColors.Red;
        Color MyCloseOverColor = IconColors.LightRed;
        Color MyClosePressColor = IconColors.DarkRed;
        bool Over;
        bool Press;

        /// <summary>
        /// Create a flat form button with a default style
        /// </summary>
        public FlatFormButton()
        {
            // Off Mac every render clears the full rectangle, while the Mac style paints only an
            // ellipse and leaves the corners unpainted.
            if (!Tools.IsRunningOnMac)
            {
                IsSolid = true;
            }
            this.ClipBounds = true;
            this.Cursor = RenderCursor.Hand;
        }

        /// <summary>
        /// Gets or sets the button's symbol
        /// </summary>
        public Symbols Symbol
        {
            get
            {
                return MySymbol;
            }
            set
            {
                // The setter does not repaint, so a new symbol shows on the next render.
                MySymbol = value;
            }
        }
        /// <summary>
        /// Occurs when the mouse enters the control's client area
        /// </summary>
        public override void OnMouseEnter()
        {
            Over = true;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse leaves the control's client area
        /// </summary>
        public override void OnMouseLeave()
        {
            Over = false;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse goes down
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Press is cleared on release whether or not the release counts as a click.
            Press = true;
            Invalidate();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Occurs when the mouse goes up
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            Press = false;
            Invalidate();
            // Releasing outside the bounds cancels the click, so the user can drag off to back
            // out.
            if (e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height && OnClick != null)
            {
                OnClick();
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Occurs when the screen is rendered
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            // The form's focus is read only by the non-Mac close style, to grey out the button
            // while the form is inactive.
            bool NotFocused = !FindForm().Focused;
            // For example, Height 30 gives a 13-pixel symbol after truncation.
            int SymbolSize = (int)(Height * 0.45);
            RenderForm Form = FindForm();

            if (Tools.IsRunningOnMac)
            {
                // MacArea is a square of side Height-2, centred horizontally and top-aligned. For
                // example, Width 40 and Height 30 give a 28-pixel square starting at x 6.
                Rectangle MacArea = new Rectangle((Width - (Height - 2)) / 2, 0, Height - 2, Height - 2);
                // Coloured circles appear only for a form without an Owner. Owned forms and other
                // symbols fall through to the neutral style at the end.
                if (Form.Owner == null && MySymbol == Symbols.RoundClose)
                {
                    if (Press)
                    {
                        e.Graphics.FillEllipse(IconColors.DarkRedBrush, MacArea);
                    }
                    else if (Over)
                    {
                        e.Graphics.FillEllipse(IconColors.LightRedBrush, MacArea);
                    }
                    else
                    {
                        e.Graphics.FillEllipse(IconColors.RedBrush, MacArea);
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    // On the coloured circles the glyph appears only while the button is hovered
                    // or pressed.
                    if (Over || Press)
                    {
                        e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(MySymbol, new RectangleF((Width - SymbolSize - 1) / 2f, (Height - SymbolSize - 1) / 2f, SymbolSize, SymbolSize)));
                    }
                }
                else if (Form.Owner == null && MySymbol == Symbols.Plus)
                {
                    if (Press)
                    {
                        e.Graphics.FillEllipse(IconColors.DarkYellowBrush, MacArea);
                    }
                    else if (Over)
                    {
                        e.Graphics.FillEllipse(IconColors.LightYellowBrush, MacArea);
                    }
                    else
                    {
                        e.Graphics.FillEllipse(IconColors.YellowBrush, MacArea);
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    if (Over || Press)
                    {
                        e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(MySymbol, new RectangleF((Width - SymbolSize) / 2, (Height - SymbolSize) / 2, SymbolSize, SymbolSize)));
                    }
                }
                else if (Form.Owner == null && MySymbol == Symbols.Minus)
                {
                    if (Press)
                    {
                        e.Graphics.FillEllipse(IconColors.DarkGreenBrush, MacArea);
                    }
                    else if (Over)
                    {
                        e.Graphics.FillEllipse(IconColors.LightGreenBrush, MacArea);
                    }
                    else
                    {
                        e.Graphics.FillEllipse(IconColors.GreenBrush, MacArea);
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    if (Over || Press)
                    {
                        e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(MySymbol, new RectangleF((Width - SymbolSize) / 2, (Height - SymbolSize) / 2, SymbolSize, SymbolSize)));
                    }
                }
                else
                {
                    // In the neutral style an owned form that is neither hovered nor pressed gets
                    // no circle at all, only the glyph. The glyph is centred in MacArea with a box
                    // one pixel larger.
                    if (Press)
                    {
                        e.Graphics.FillEllipse(ArtColors.HighlightBrush, MacArea);
                    }
                    else if (Over)
                    {
                        e.Graphics.FillEllipse(ArtColors.OverBrush, MacArea);
                    }
                    else if (Form.Owner == null)
                    {
                        e.Graphics.FillEllipse(ArtColors.ControlBrush, MacArea);
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(MySymbol, new RectangleF(MacArea.Left + (MacArea.Width - SymbolSize) / 2, MacArea.Top + (MacArea.Height - SymbolSize) / 2, SymbolSize + 1, SymbolSize + 1)));
                }
            }
            else
            {
                // The order is pressed, then hovered, then inactive form, then normal, so hover
                // and press feedback still show on an unfocused window.
                if (Form.Owner == null && MySymbol == Symbols.RoundClose)
                {
                    if (Press)
                    {
                        e.Graphics.Clear(MyClosePressColor);
                    }
                    else if (Over)
                    {
                        e.Graphics.Clear(MyCloseOverColor);
                    }
                    else if (NotFocused)
                    {
                        e.Graphics.Clear(ArtColors.ControlDark);
                    }
                    else
                    {
                        e.Graphics.Clear(MyCloseColor);
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    // The white glyph is drawn one pixel lower than the centred position.
                    e.Graphics.FillPath(RenderBrush.White, ArtSymbols.Get(MySymbol, new RectangleF((Width - SymbolSize) / 2, (Height - SymbolSize) / 2 + 1, SymbolSize, SymbolSize)));
                }
                else
                {
                    if (Press)
                    {
                        e.Graphics.Clear(ArtColors.Highlight);
                    }
                    else if (Over)
                    {
                        e.Graphics.Clear(ArtColors.Over);
                    }
                    else if (Form.Owner == null)
                    {
                        e.Graphics.Clear(ArtColors.Control);
                    }
                    else
                    {
                        // Owned forms take their idle background from the current GUI colour set
                        // instead of ArtColors.Control.
                        e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200));
                    }
                    // The top edge line is drawn only when the form is not maximized, with a
                    // different shade argument for owned and top-level forms.
                    if (!Form.IsMaximized)
                    {
                        if (Form.Owner == null)
                        {
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(200),0, 0, Width, 0);
                        }
                        else
                        {
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(170), 0, 0, Width, 0);
                        }
                    }
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }
                    // The glyph colour follows the hover and press state through the shared text
                    // brush.
                    e.Graphics.FillPath(ArtColors.GetTextBrush(Over, Press, false), ArtSymbols.Get(MySymbol, new RectangleF((Width - SymbolSize) / 2, (Height - SymbolSize) / 2, SymbolSize, SymbolSize)));
                }
            }
            // Runs after every style, restoring smooth drawing after any RoughDrawing call made
            // for the glyph.
            e.Graphics.Smooth();
        }
    }
}
