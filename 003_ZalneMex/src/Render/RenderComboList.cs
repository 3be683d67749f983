// The list of choices that PopupCombo
// shows in its holder, drawn and driven like RenderMenuList.
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Utilities;

namespace ZalneMex.Render
{
    /// <summary>
    /// One row of Art.MenuItemHeight for each choice. Hovering marks a row, a click or Return
    /// selects it, raises OnSelect with its text and closes the popups. With IsFont each row is
    /// drawn in the font that it names.
    /// </summary>
    public class RenderComboList : RenderControl, IPopupControlList
    {
        /// <summary>
        /// Never null: the Choice setter turns null into an empty array, so Length can be read
        /// anywhere without a check.
        /// </summary>
        private LangText[] MyChoice = new LangText[0];
        private bool MyIsFont;
        /// <summary>
        /// -1 means no row is selected. This is the same "none" value that RowAt returns.
        /// </summary>
        private int MyCurrentSelected = -1;
        private int MyOver = -1;
        private int MyPress = -1;

        public event VString OnSelect;
        public event VObject OnSelectionChanged;

        public RenderComboList()
        {
            Cursor = RenderCursor.Hand;
            Selectable = true;
            AllowWheel = true;
        }

        public LangText[] Choice
        {
            get { return MyChoice; }
            set
            {
                // Hover and press are reset because their old indexes may lie past the end of the
                // new list.
                MyChoice = value == null ? new LangText[0] : value;
                MyOver = -1;
                MyPress = -1;
                Invalidate();
            }
        }
        public bool IsFont
        {
            get { return MyIsFont; }
            set
            {
                MyIsFont = value;
                Invalidate();
            }
        }
        public int Count
        {
            get { return MyChoice.Length; }
        }
        /// <summary>
        /// Raises OnSelectionChanged only when the index changes.
        /// </summary>
        public int CurrentSelected
        {
            get { return MyCurrentSelected; }
            set
            {
                if (MyCurrentSelected != value)
                {
                    MyCurrentSelected = value;
                    Invalidate();
                    if (OnSelectionChanged != null)
                    {
                        OnSelectionChanged(this);
                    }
                }
            }
        }
        public Rectangle GetSelectionBox()
        {
            // With no selection this is still the first row, never an empty box. With rows 20 high
            // and row 3 selected, the box starts at Y 60.
            int Row = MyCurrentSelected < 0 ? 0 : MyCurrentSelected;
            return new Rectangle(0, Row * Art.MenuItemHeight, Width, Art.MenuItemHeight);
        }
        public int GetPreferredHeight(int NewWidth)
        {
            // The width plays no part, and no choices gives a height of zero.
            return MyChoice.Length * Art.MenuItemHeight;
        }
        private int RowAt(int Y)
        {
            // C# division truncates toward zero, so a Y just above the top (e.g. -5 / 20) gives
            // row 0. That is why a negative Y is checked on its own.
            int Row = Y / Art.MenuItemHeight;
            if (Y < 0 || Row >= MyChoice.Length)
            {
                return -1;
            }
            return Row;
        }
        /// <summary>
        /// Selects the row and hands its text on; a negative index does nothing.
        /// </summary>
        private void Choose(int Index)
        {
            if (Index > -1 && Index < MyChoice.Length)
            {
                // The selection is set first, so OnSelectionChanged fires before the popups close
                // and before OnSelect.
                CurrentSelected = Index;
                MyPress = -1;
                if (Controls.HostControl != null)
                {
                    Controls.HostControl.HidePopups();
                }
                if (OnSelect != null)
                {
                    OnSelect((string)MyChoice[Index]);
                }
            }
        }
        public override void OnMouseMove(RenderMouseEvent e)
        {
            int Row = RowAt(e.Y);
            if (MyOver != Row)
            {
                MyOver = Row;
                Invalidate();
            }
        }
        public override void OnMouseLeave()
        {
            MyOver = -1;
            MyPress = -1;
            Invalidate();
        }
        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyPress = RowAt(e.Y);
            Invalidate();
        }
        public override void OnMouseUp(RenderMouseEvent e)
        {
            // A click counts only when the button is released on the row it was pressed on. Moving
            // off the row before release cancels it.
            if (MyPress != -1 && MyPress == RowAt(e.Y))
            {
                Choose(MyPress);
            }
            MyPress = -1;
            Invalidate();
        }
        /// <summary>
        /// A negative delta moves the selection down.
        /// </summary>
        public override void OnMouseWheel(RenderMouseEvent e)
        {
            // Each wheel event moves one row, whatever the size of the delta.
            Move(e.Delta < 0 ? 1 : -1);
        }
        private bool Move(int Step)
        {
            // An empty list returns false, so the key stays unhandled.
            if (MyChoice.Length == 0)
            {
                return false;
            }
            // The selection is clamped, not wrapped. At either end the key is still reported as
            // handled.
            int Next = MyCurrentSelected + Step;
            if (Next < 0)
            {
                Next = 0;
            }
            if (Next >= MyChoice.Length)
            {
                Next = MyChoice.Length - 1;
            }
            // The hover mark is dropped so that a stale hover highlight does not sit beside the
            // keyboard selection.
            MyOver = -1;
            CurrentSelected = Next;
            return true;
        }
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            if (keyData.IsUp)
            {
                return Move(-1);
            }
            else if (keyData.IsDown)
            {
                return Move(1);
            }
            else if (keyData.IsHome)
            {
                // Stepping by the full length always clamps to an end. With 5 choices and row 3
                // selected, Home gives 3 - 5 = -2, which becomes 0.
                return Move(-MyChoice.Length);
            }
            else if (keyData.IsEnd)
            {
                return Move(MyChoice.Length);
            }
            else if (keyData.IsEscape)
            {
                if (Controls.HostControl != null)
                {
                    Controls.HostControl.HidePopups();
                }
                // Escape is reported as handled even when there is no host to close popups.
                return true;
            }
            return false;
        }
        public override void OnKeyUp(RenderKeyEvent e)
        {
            // Return acts on key release. With no selection, Choose does nothing.
            if (e.Key.IsReturn)
            {
                Choose(MyCurrentSelected);
            }
            base.OnKeyUp(e);
        }
        public override void OnRender(RenderEvent e)
        {
            for (int i = 0; i < MyChoice.Length; i++)
            {
                Rectangle Row = new Rectangle(0, i * Art.MenuItemHeight, Width - 1, Art.MenuItemHeight - 1);
                // Only rows that meet the repaint area are drawn.
                if (e.Clip.IntersectsWith(Row))
                {
                    bool Over = MyOver == i;
                    bool Press = MyPress == i;
                    // Pressed wins over selected, and selected wins over hover.
                    if (Press)
                    {
                        Art.DrawFlatButton(e.Graphics, Row, PushButtonState.Pressed);
                    }
                    else if (MyCurrentSelected == i)
                    {
                        Art.DrawFlatButton(e.Graphics, Row, PushButtonState.Focus);
                    }
                    else if (Over)
                    {
                        Art.DrawFlatButton(e.Graphics, Row, PushButtonState.Over);
                    }
                    string Text = (string)MyChoice[i];
                    RenderBrush Brush = ArtColors.GetTextBrush(Over || MyCurrentSelected == i, Press, !Enabled);
                    // The text is inset 4 pixels at the left and 4 at the right.
                    Rectangle TextBox = new Rectangle(4, Row.Top, Row.Width - 8, Row.Height);
                    if (MyIsFont)
                    {
                        // A font named by the row's text is made and disposed for each row on
                        // every paint.
                        RenderFont Font = new RenderFont(Text, Art.TextHeight * 0.9f);
                        e.Graphics.DrawString(Text, Font, Brush, TextBox, new RenderSFormat(RenderSFormatTypes.Near, false));
                        Font.Dispose();
                    }
                    else
                    {
                        Art.DrawTextInCenterLeft(e.Graphics, Text, Art.TextHeight * 0.9f, Brush, TextBox);
                    }
                }
            }
            // Children are drawn after the rows, so they appear on top.
            base.OnRender(e);
        }
    }
}
