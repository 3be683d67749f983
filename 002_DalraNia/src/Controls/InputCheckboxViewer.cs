/*
 * Shows a checkbox for an InputCheckbox model and turns pointer and keyboard input into events. It
 * copies the model's Checked and Content once at construction and raises OnChange whenever the
 * checked state really changes. A click toggles the box only if OnMouseMove has put the pointing
 * cursor up over the hit box. Enter, Escape and typed characters go out through OnKeyPressed, and
 * focus changes through OnFocus and OnBlur. When the model is ReadOnly, all of these are
 * suppressed.
 */
using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Menus;
using DalraNia.Animation;
using DalraNia.Exporters;

namespace DalraNia.Controls {
    internal class InputCheckboxViewer : RenderControl {
        public event VObject OnFocus;
        public event VObject OnBlur;
        public event VObject OnChange;
        public event VObjectInt OnKeyPressed;

        private string MyScriptId;
        private string MyContent;

        private bool MyOver;
        /// <summary>
        /// MyChecked is copied from the model once, and the Checked setter doesn't write it back.
        /// </summary>
        private bool MyChecked;

        // Canvas related
        private double MyZoomY = 1.0;
        private Color MyBorderColor = Color.DarkGray;

        private InputCheckbox MyInputCheckbox;
        private int MyScene;

        public InputCheckboxViewer(InputCheckbox NewInputCheckbox, int NewScene) {
            MyScene = NewScene;
            // The control can take focus only when the model uses focus or native style.
            this.Selectable = NewInputCheckbox.UseFocus || NewInputCheckbox.UseNativeStyle;
            MyInputCheckbox = NewInputCheckbox;
            MyChecked = MyInputCheckbox.Checked;
            MyContent = MyInputCheckbox.Content;
            if (!string.IsNullOrEmpty(MyInputCheckbox.Tooltip))
                Tip = new RenderTooltip(new ZalneMex.Languages.LangText(MyInputCheckbox.Tooltip));
        }

        /// <summary>
        /// Sets the field directly, so OnChange isn't raised and ReadOnly doesn't block the change.
        /// </summary>
        public void UnCheck() {
            MyChecked = false;
        }

        public int Scene {
            get { return MyScene; }
        }

        public bool Option {
            get {
                return MyInputCheckbox.Option;
            }
        }

        public string OptionGroup {
            get {
                return MyInputCheckbox.OptionGroup;
            }
        }

        public string Content {
            get {
                return MyContent;
            }
            set {
                MyContent = value;
            }
        }

        /// <summary>
        /// When the model is read-only, neither the hover flag nor the base handler runs.
        /// </summary>
        public override void OnMouseEnter() {
            if (!MyInputCheckbox.ReadOnly) {
                MyOver = true;
                Invalidate();
                base.OnMouseEnter();
            }
        }

        public override void OnMouseLeave() {
            if (!MyInputCheckbox.ReadOnly) {
                MyOver = false;
                Invalidate();
                base.OnMouseLeave();
            }
        }

        public InputCheckbox InputCheckbox {
            get { return MyInputCheckbox; }
        }

        /// <summary>
        /// Modifiers are stripped, so Shift+Enter or Ctrl+Escape are reported as plain Enter or
        /// Escape. The method returns false on every path.
        /// </summary>
        public override bool ProcessCmdKey(ShortcutKey keyData) {
            if (!MyInputCheckbox.ReadOnly) {
                keyData = keyData.Duplicate();
                keyData.RemoveModifiers();

                switch (keyData.GetFirstKey()) {
                    case Keys.Enter: // Enter
                        if (!MyInputCheckbox.ReadOnly && OnKeyPressed != null)
                            OnKeyPressed(this, (int)Keys.Enter);
                        break;
                    case Keys.Escape: // Escape
                        if (!MyInputCheckbox.ReadOnly && OnKeyPressed != null)
                            OnKeyPressed(this, (int)Keys.Escape);
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports the character code of each typed key.
        /// </summary>
        public override void OnKeyPress(RenderKeyEvent e) {
            if (!MyInputCheckbox.ReadOnly && OnKeyPressed != null)
                OnKeyPressed(this, (int)e.KeyChar);
        }

        protected override void OnLostFocus() {
            if (!MyInputCheckbox.ReadOnly) {
                Invalidate();
                if (OnBlur != null) {
                    OnBlur(this);
                }
            }
        }

        protected override void OnGotFocus() {
            if (!MyInputCheckbox.ReadOnly) {
                Invalidate();
                if (OnFocus != null) {
                    OnFocus(this);
                }
            }
        }

        #region Canvas interface
        public Color BorderColor {
            get {
                return MyBorderColor;
            }
            set {
                MyBorderColor = value;
            }
        }

        public double ZoomY {
            get {
                return MyZoomY;
            }
            set {
                MyZoomY = value;
            }
        }

        #endregion

        public string ScriptId {
            get { return MyScriptId; }
            set { MyScriptId = value; }
        }

        public override void OnMouseDown(RenderMouseEvent e) {
            if (!MyInputCheckbox.ReadOnly) {
                Focus();
            }
            base.OnMouseDown(e);
        }

        public override void OnMouseUp(RenderMouseEvent e) {
            // A click counts only while the pointer is over the control and inside the hit box
            // that OnMouseMove marked with the pointing cursor.
            if (!MyInputCheckbox.ReadOnly && MyOver && Cursor == RenderCursor.PointingFinger) {
                // An option box can be checked by a click but never unchecked: with Option set and
                // Checked true, it stays true. A plain box toggles both ways.
                if (!Option || !Checked) {
                    Checked = !Checked;
                }
            }
            base.OnMouseUp(e);
        }

        public bool Checked {
            get {
                return MyChecked;
            }
            set {
                // OnChange fires only on a real change, so setting the same value twice fires
                // once. A read-only model ignores every write.
                if (!MyInputCheckbox.ReadOnly && MyChecked != value) {
                    MyChecked = value;
                    if (OnChange != null) OnChange(this);
                }

            }
        }

        public override void OnMouseMove(RenderMouseEvent e) {
            if (!MyInputCheckbox.ReadOnly) {
                Rectangle Box = new Rectangle(0, 0, Width, Height);
                if (MyInputCheckbox.UseNativeStyle) {
                    // In native style only a centred 15-pixel square is clickable. For a 40 by 20
                    // control the square sits at (12, 2).
                    int CheckboxSize = 15;
                    Box = new Rectangle(Box.Left + (Box.Width - CheckboxSize) / 2,
                        Box.Top + (Box.Height - CheckboxSize) / 2, CheckboxSize, CheckboxSize);
                }

                if (Box.Contains(e.X, e.Y)) {
                    Cursor = RenderCursor.PointingFinger;
                } else {
                    Cursor = RenderCursor.Normal;
                }
            }
            base.OnMouseMove(e);
        }

        public override void OnRender(RenderEvent e) {
            // Hover is drawn only when the pointer is also on the hit box. base.OnRender isn't
            // called.
            PNGRender.DrawCheckbox(e.Graphics, MyInputCheckbox, new Rectangle(0,0,Width,Height), 1, 1, Checked, MyOver && Cursor == RenderCursor.PointingFinger, Focused, false);
        }
    }
}
