namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    /// <summary>
    /// A cell of SymbolForm's grid showing one symbol; a click or Return raises Click.
    /// </summary>
    public class SymbolButton : RenderControl
    {
        /// <summary>
        /// Set in the constructor and never changed here except through Symbol, which does not
        /// repaint.
        /// </summary>
        private Symbols MySymbol;
        private bool MyPressed;
        private bool MyOver;
        public event VObject Click;

        public SymbolButton(Symbols NewSymbol)
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
            MySymbol = NewSymbol;
        }

        public Symbols Symbol
        {
            get { return MySymbol; }
            set { MySymbol = value; }
        }

        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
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

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyPressed = true;
            Invalidate();
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            MyPressed = false;
            Invalidate();
            // Click fires only if the pointer is released inside the button, so dragging off
            // before release cancels it. e.Location is in the button's own coordinates, as the
            // rectangle starting at 0,0 shows.
            if (new Rectangle(0, 0, Width, Height).Contains(e.Location) && Click != null)
            {
                Click(this);
            }
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            // Return counts as a click only when something listens; otherwise the key goes on to
            // the base handler.
            if (keyData.IsReturn && Click != null)
            {
                Click(this);
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle R = new Rectangle(0, 0, Width, Height);
            // Pressed beats focus, and focus beats hover. In the plain state no button face is
            // drawn, only the symbol.
            if (MyPressed)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
            }
            else if (MyOver)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Over);
            }
            // A fifth of the height is left on every side, e.g. 30x30 gives Pad 6 and an 18x18
            // symbol.
            int Pad = Height / 5;
            e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, MyPressed, !Enabled), ArtSymbols.Get(MySymbol, new Rectangle(Pad, Pad, Width - Pad - Pad, Height - Pad - Pad)));
        }
    }
}
