/*
 * Draws a vertical popup menu and turns mouse, keyboard and wheel input into hover, press and
 * selection changes. Three indices hold the state: MyOver is the item under the pointer, MyPress
 * is the item held down and MyCurrentSelected is the chosen one, with -1 meaning none. Only
 * visible items take up rows, so row numbers and item indices differ whenever items are hidden.
 * Activation goes through ShowSubMenu, which either opens a child menu or closes all popups and
 * runs the item's click handler. A timer opens submenus once the pointer rests on an item.
 */
using System;
using System.Collections.Generic;

using ZalneMex.Render;
using ZalneMex.Menus;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.Controls;

namespace ZalneMex.Menus {
    public class RenderMenuList : RenderControl, IPopupControlList, IKeyControl {

        List<RenderMenuItem> MyItems = new List<RenderMenuItem>();
        /// <summary>
        /// Index of the item under the pointer, or -1. OnMouseMove only ever sets it to a visible,
        /// enabled item.
        /// </summary>
        int MyOver = -1;
        /// <summary>
        /// Index of the item held down by the mouse or the Return key, or -1. Rendering reads it,
        /// and OnMouseUp uses it to decide what to activate.
        /// </summary>
        int MyPress = -1;

        public event VString OnSelect;
        public event VObject OnSelectionChanged;
        int MyCurrentSelected = -1;

        public RenderMenuList() {
            Cursor = RenderCursor.Hand;
            Selectable = true;
            AllowWheel = true;
        }

        public void Clear() {
            MyItems.Clear();
            MyCurrentSelected = -1;
            MyOver = -1;
            MyPress = -1;
        }

        #region IPopupControlList Members

        public int Count {
            get {
                return MyItems.Count;
            }
        }

        public int CurrentSelected {
            get {
                return MyCurrentSelected;
            }
            set {
                // OnSelectionChanged is raised only on a real change. The Select helpers and
                // GetSelectionBox write the field directly and raise nothing.
                if (MyCurrentSelected != value) {
                    MyCurrentSelected = value;
                    if (OnSelectionChanged != null) {
                        OnSelectionChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first visible, enabled item, scanning from index 0 and wrapping, with at most
        /// Count checks. The loop stops as soon as it reaches the current selection, so if item 0
        /// is already selected it returns false and nothing changes.
        /// </summary>
        private bool SelectHome() {
            int I = 0;
            for (int N = 0; I != MyCurrentSelected && N < MyItems.Count; N++) {
                if (MyItems[I].Visible && MyItems[I].Enabled) {
                    MyCurrentSelected = I;
                    return true;
                } else {
                    I++;
                    if (I == MyItems.Count) {
                        I = 0;
                    }
                }
            }
            return false;
        }

        private bool SelectNext() {
            // The scan starts one past the selection and wraps; from -1 it starts at 0. With 4
            // items and selection 3, it checks 0, 1 and 2 and stops before 3, returning false if
            // none of them is eligible.
            int I = MyCurrentSelected + 1;
            if (I == MyItems.Count) {
                I = 0;
            }
            for (int N = 0; I != MyCurrentSelected && N < MyItems.Count; N++) {
                if (MyItems[I].Visible && MyItems[I].Enabled) {
                    MyCurrentSelected = I;
                    return true;
                } else {
                    I++;
                    if (I == MyItems.Count) {
                        I = 0;
                    }
                }
            }
            return false;
        }

        private bool SelectPrevious() {
            // The scan starts one before the selection and wraps to the last index, so both 0 and
            // -1 lead to Count - 1.
            int I = MyCurrentSelected - 1;
            if (I < 0) {
                I = MyItems.Count - 1;
            }
            for (int N = 0; I != MyCurrentSelected && N < MyItems.Count; N++) {
                if (MyItems[I].Visible && MyItems[I].Enabled) {
                    MyCurrentSelected = I;
                    return true;
                } else {
                    I--;
                    if (I == -1) {
                        I = MyItems.Count - 1;
                    }
                }
            }
            return false;
        }

        private bool SelectEnd() {
            // Mirrors SelectHome. It scans backward from the last item and returns false if it
            // reaches the current selection first.
            int I = MyItems.Count - 1;
            for (int N = 0; I != MyCurrentSelected && N < MyItems.Count; N++) {
                if (MyItems[I].Visible && MyItems[I].Enabled) {
                    MyCurrentSelected = I;
                    return true;
                } else {
                    I--;
                    if (I == -1) {
                        I = MyItems.Count - 1;
                    }
                }
            }
            return false;
        }

        public Rectangle GetSelectionBox() {
            int Y = 0;
            // Clamps the selection into range and steps back over hidden items, stopping at 0. It
            // then counts the visible items before the selection to find its row. Items that are
            // visible, hidden and visible, with selection 2, give Y = 1, so the box starts one
            // MenuItemHeight down.
            if (MyCurrentSelected >= MyItems.Count) {
                MyCurrentSelected = MyItems.Count - 1;
            }
            while (MyCurrentSelected > 0 && !MyItems[MyCurrentSelected].Visible) {
                MyCurrentSelected--;
            }
            for (int I = 0; I < CurrentSelected; I++) {
                if (MyItems[I].Visible) {
                    Y++;
                }
            }
            return new Rectangle(0, (Art.MenuItemHeight * Y), Width, Art.MenuItemHeight);
        }

        #endregion



        SafeTimer MyTimer;
        public override void OnMouseEnter() {
            if (MyTimer == null) {
                // Every mouse move restarts this timer with the same 300, 300, so OnTick runs only
                // after the pointer has stopped moving for that interval.
                MyTimer = new SafeTimer(OnTick, 300, 300);
            }
        }

        public override void OnMouseLeave() {
            MyOver = -1;
            MyPress = -1;
            Invalidate();
            Stop();
        }

        private void OnTick(object State) {
            // The timer is stopped only when the pointer is over an item. While MyOver is -1, the
            // timer stays running and each tick does nothing.
            if (MyOver > -1 && MyOver < MyItems.Count) {
                RenderMenuItem Item = MyItems[MyOver];
                // Resting on a submenu item closes deeper popups and opens that item's child.
                // Resting on a different plain item closes deeper popups that were left open from
                // the selected one.
                if (Item.Visible && Item.Enabled && Item.IsSubMenu) {
                    Controls.HostControl.HidePopupsAfter(this);
                    ShowSubMenu(MyOver);
                } else if (MyCurrentSelected != MyOver) {
                    Controls.HostControl.HidePopupsAfter(this);
                }
                Stop();
            }
        }

        public override void OnMouseDown(RenderMouseEvent e) {
            // A press on empty space or on a disabled item stores -1, so the following mouse up
            // does nothing.
            MyPress = MyOver;
            Invalidate();
        }

        public override void OnMouseUp(RenderMouseEvent e) {
            if (MyPress != -1) {
                int I = MyPress;
                CurrentSelected = I;
                MyPress = -1;
                ShowSubMenu(CurrentSelected);
            }
        }

        public override void OnMouseMove(RenderMouseEvent e) {
            // Converts the pointer's Y into a visible-row number, then walks the visible items to
            // find the matching index. With MenuItemHeight 20 and Y 45, H is 2, which is the third
            // visible item. If that item is disabled, OverIndex stays -1.
            int H = e.Y / Art.MenuItemHeight;
            int OverIndex = -1;

            int Rows = 0;
            for (int I = 0; I < MyItems.Count; I++) {
                if (MyItems[I].Visible) {
                    if (Rows == H) {
                        if (!MyItems[I].Enabled) {
                            break;
                        }
                        OverIndex = I;
                        break;
                    } else {
                        Rows++;
                    }
                }
            }

            // Each move pushes the timer back, or creates it again if Stop has disposed it.
            if (MyTimer != null) {
                MyTimer.Change(300, 300);
            } else {
                MyTimer = new SafeTimer(OnTick, 300, 300);
            }

            if (MyOver != OverIndex) {
                MyOver = OverIndex;
                Invalidate();
            }
        }

        public void AddItem(RenderMenuItem NewItem) {
            MyItems.Add(NewItem);
        }

        public override bool ProcessCmdKey(ShortcutKey keyData) {

            // When the first key's numeric code lies between 65 and 90, selection jumps to the
            // first visible, enabled item whose text begins with the key's name. Matching is
            // case-sensitive and always takes the first match, so pressing the same key again does
            // not cycle. With no match, the key falls through to the checks below.
            if (MyItems.Count > 0 && (int)keyData.GetFirstKey() > 64 && (int)keyData.GetFirstKey() < 91) {
                string Key = keyData.GetFirstKey().ToString();
                for (int I = 0; I < MyItems.Count; I++) {
                    if (MyItems[I].Visible && MyItems[I].Enabled) {
                        if (MyItems[I].Text.Text.StartsWith(Key)) {
                            CurrentSelected = I;
                            MyOver = -1;
                            Invalidate();
                            return true;
                        }
                    }
                }
            }

            // Up, Down, Home and End report the key as handled only when the selection actually
            // moved, so an unused key can be handled elsewhere. Escape, Left and Right are always
            // consumed.
            if (keyData.IsUp) {
                if (SelectPrevious()) {
                    MyOver = -1;
                    Invalidate();
                    return true;
                }
            } else if (keyData.IsDown) {
                if (SelectNext()) {
                    MyOver = -1;
                    Invalidate();
                    return true;
                }
            } else if (keyData.IsHome) {
                if (SelectHome()) {
                    MyOver = -1;
                    Invalidate();
                    return true;
                }
            } else if (keyData.IsEnd) {
                if (SelectEnd()) {
                    MyOver = -1;
                    Invalidate();
                    return true;
                }
            } else if (keyData.IsEscape) {
                Controls.HostControl.HidePopups();
                return true;
            } else if (keyData.IsLeft) {
                Controls.HostControl.HideLastPopup();
                return true;
            } else if (keyData.IsRight) {
                if (CurrentSelected > -1 && CurrentSelected < MyItems.Count) {
                    RenderMenuItem Item = MyItems[CurrentSelected];
                    if (Item.Visible && Item.Enabled && Item.IsSubMenu) {
                        ShowSubMenu(CurrentSelected);
                    }
                }
                return true;
            }
            return false;
        }

        public override void OnKeyDown(RenderKeyEvent e) {
            // Return going down only shows the selected item as pressed. Activation waits for
            // OnKeyUp, in the same way mouse down and mouse up work.
            if (e.Key.IsReturn && CurrentSelected > -1) {
                MyPress = CurrentSelected;
                MyOver = -1; 
                Invalidate();
            }
            base.OnKeyDown(e);
        }

        private void ShowSubMenu(int Index) {
            // An index of -1 is ignored, so Return with no selection does nothing.
            if (Index > -1) {
                RenderMenuItem Item = MyItems[Index];
                MyPress = -1;
                if (Item.IsSubMenu) {
                    Invalidate();
                    CurrentSelected = Index;
                    // The selection box is converted to host coordinates. The submenu receives the
                    // item's rectangle and an anchor point 5 pixels left of its right edge and 1
                    // pixel above its top.
                    Rectangle Select = GetSelectionBox();
                    Point ShowPoint = PointToHost(Select.Location);
                    Item.ShowSubMenu(Controls.HostControl, new Rectangle(ShowPoint.X, ShowPoint.Y, Select.Width, Select.Height), PointToHost(new Point(Select.Right - 5, Select.Top - 1)));
                } else {
                    Controls.HostControl.HidePopups();
                    if (Item.OnClick != null) {
                        Item.OnClick(Item, Item.Id);
                    }
                }
                // Raised for both submenu items and plain items; for plain items it comes after
                // the click handler.
                if (OnSelect != null) {
                    OnSelect(Item.Id);
                }
            }
        }

        public void Stop() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }

        public override void OnKeyUp(RenderKeyEvent e) {
            if (e.Key.IsReturn) {
                ShowSubMenu(CurrentSelected);
            }
            base.OnKeyUp(e);
        }

        public override void OnRender(RenderEvent e) {
            int Top = 0;

            for (int I = 0; I < MyItems.Count; I++) {
                RenderMenuItem Item = MyItems[I];
                if (Item.Visible) {
                    // Rows stack by the count of visible items, drawn one pixel smaller than the
                    // row in each direction. Items outside the clip are not drawn but still take
                    // up their row.
                    Rectangle DestRect = new Rectangle(0, (Top * Art.MenuItemHeight), Width - 1, Art.MenuItemHeight - 1);
                    if (e.Clip.IntersectsWith(DestRect)) {
                        Item.Render(e.Graphics, DestRect, (MyOver == I), (MyCurrentSelected == I), (MyPress == I));
                    }
                    Top++;
                }
            }
        }

        /// <summary>
        /// The width is ignored; the height is one MenuItemHeight per visible item.
        /// </summary>
        public int GetPreferredHeight(int NewWidth) {
            int Rows = 0;
            for (int I = 0; I < MyItems.Count; I++) {
                if (MyItems[I].Visible) {
                    Rows++;
                }
            }
            return (Art.MenuItemHeight * Rows);
        }

        #region IKeyControl Members

        public KeyControlTypes AllowedKeyTypes {
            get {
                return KeyControlTypes.Move;
            }
        }

        public override void OnMouseWheel(RenderMouseEvent e) {
            // Wheel down (a negative delta) moves the selection down, and any other delta moves it
            // up.
            if (e.Delta < 0) {
                RunShortcut("MoveDown");
            } else {
                RunShortcut("MoveUp");
            }
        }

        public RenderMenuItem this[int Index] {
            get {
                return MyItems[Index];
            }
        }

        #endregion

        /// <summary>
        /// Unlike ProcessCmdKey, the move cases report the key as handled even when the selection
        /// could not move. Unknown ids return false.
        /// </summary>
        public bool RunShortcut(string NewId) {
            switch(NewId){
                case "MoveDown":
                    if (SelectNext()) {
                        MyOver = -1;
                        Invalidate();
                    }
                    return true;
                case "MoveUp":
                    if (SelectPrevious()) {
                        MyOver = -1;
                        Invalidate();
                    }
                    return true;
                case "MoveLeft":
                    Controls.HostControl.HideLastPopup();
                    return true;
                case "MoveRight":
                    if (CurrentSelected > -1 && CurrentSelected < MyItems.Count) {
                        RenderMenuItem Item = MyItems[CurrentSelected];
                        if (Item.Visible && Item.Enabled && Item.IsSubMenu) {
                            ShowSubMenu(CurrentSelected);
                        }
                    }
                    return true;
            }
            return false;
        }
    } 
}
