/*
 * A single-line entry box for a twelve-letter key. It keeps up to twelve upper-case characters and
 * a caret index, and draws them as three boxes of four cells joined by short bars. Typed letters,
 * pasted text and assigned text all pass through the Text setter or AddLetter, which keep the
 * caret between 0 and 11. A timer flips a flag so the caret cell blinks while the control has
 * focus. Focus loss and disposal stop the timer. Cut, copy and paste are reached through Control
 * shortcuts or a right-click popup menu, and copied text carries dashes between the groups.
 */
using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Menus;

namespace ZalneMex.Controls
{
    #region Description
    // <Description>
    // Summary
    // This control is similar to the KButton control. The difference is that this control handles
    // keyboard input instead of mouse input. I used this control to make the CD key text box.
    // 
    // Usage
    // This is just a simple input box that handles text input. Like the A SPECIFIED keyboard keys.
    // I didn't make a fifty-five page document for it to handle text on a line like a word processing document.
    //
    // <Description>
    // 

    // <Relative Classes>
    // <Signature Name="ZalneMex.Render.RenderControl"></Signature>
    // </Relative Classes>
    #endregion

    class KInput : RenderControl
    {

        /// <summary>
        /// The entered characters, without dashes, at most twelve long and never null, because the
        /// Text setter maps null to an empty string.
        /// </summary>
        private string Value = "";
        /// <summary>
        /// The blink phase of the caret cell. OnRender paints the caret only while this is true and
        /// the control is focused.
        /// </summary>
        private bool ShowHighlight = true;

        /// <summary>
        /// The caret cell index. It stays in the range 0 to Math.Min(11, Value.Length), so with a
        /// full key the caret rests on the last cell instead of past it.
        /// </summary>
        private int Position = 0;
        /// <summary>
        /// The blink timer. It is null while the control is unfocused or disposed.
        /// </summary>
        private SafeTimer MyTimer = null;
        /// <summary>
        /// The three items are added in Cut, Copy, Paste order, and UpdateMenu relies on that order
        /// when it reads indexes 0, 1 and 2.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();
        
        public KInput()
        {
            this.Selectable = true;
            this.Cursor = RenderCursor.IBeam;


            // Each item routes through OnMenuPress, which switches on the second string ("Cut",
            // "Copy" or "Paste") as its id.
            this.MyMenu.AddItem(new RenderMenuItem("~Cut", "Cut", ImageManager.Get("Cut"), new VObjectString(this.OnMenuPress), new ZalneMex.Menus.ShortcutKey(Keys.Control, Keys.X)));
            this.MyMenu.AddItem(new RenderMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), new VObjectString(this.OnMenuPress), new ZalneMex.Menus.ShortcutKey(Keys.Control, Keys.C)));
            this.MyMenu.AddItem(new RenderMenuItem("~Paste", "Paste", ImageManager.Get("Paste"), new VObjectString(this.OnMenuPress), new ZalneMex.Menus.ShortcutKey(Keys.Control, Keys.V)));
        }


        /// <summary>
        /// Any id other than the three added in the constructor is ignored.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            switch (NewId)
            {
                case "Cut":
                    this.Cut();
                    break;
                case "Copy":
                    this.Copy();
                    break;
                case "Paste":
                    this.Paste();
                    break;
            }
        }

        /// <summary>
        /// Event for when text changes
        /// </summary>
        public event VObject OnTextChanged;

        /// <summary>
        /// Called when we get focus
        /// </summary>
        protected override void OnGotFocus()
        {
            // The blink restarts on focus, and the caret is shown at once instead of waiting for
            // the first tick.
            this.ResetTimer();
            this.ShowHighlight = true;
            this.Invalidate();
        }

        /// <summary>
        /// Resets the timer
        /// </summary>
        private void ResetTimer()
        {
            // The old timer is disposed before a new one is made, so only one blink timer runs at
            // a time. Without this, two timers could each toggle ShowHighlight and cancel each
            // other out.
            if (this.MyTimer != null)
            {
                this.MyTimer.Dispose();
                this.MyTimer = null;
            }
            // Every caret move or edit calls this together with ShowHighlight = true, which
            // restarts the blink cycle from the visible phase.
            this.MyTimer = new SafeTimer(new VObject(this.OnTick), 700, 700);
        }


        /// <summary>
        /// Called when we lose focus
        /// </summary>
        protected override void OnLostFocus()
        {
            // Clearing the timer stops the blink. The repaint then drops the caret and the box
            // highlight, since both need Focused.
            if (this.MyTimer != null)
            {
                this.MyTimer.Dispose();
                this.MyTimer = null;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Dispose the class
        /// </summary>
        public override void Dispose()
        {
            if (this.MyTimer != null)
            {
                this.MyTimer.Dispose();
                this.MyTimer = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Called when the timer ticks
        /// </summary>
        /// <param name="State">the state</param>
        private void OnTick(object State)
        {
            // Any exception from the marshalled call is caught and dropped, so a tick that arrives
            // during teardown cannot escape into the timer's thread.
            try
            {
                // The tick can arrive on a thread other than the control's. In that case it is
                // handed over with Invoke, and skipped if the control is already disposed.
                if (this.InvokeRequired)
                {
                    if (this.IsDisposed == false)
                    {
                        this.Invoke(new VEmpty(this.TSTick));
                    }
                }
                else
                {
                    this.TSTick();
                }
            }
            catch
            {
            }
        }

        private void TSTick()
        {
            this.ShowHighlight = !this.ShowHighlight;
            this.Invalidate();
        }

         /// <summary>
        /// Pastes the clipboard data
        /// </summary>
        private void Paste()
        {
            // Nothing happens when the clipboard has no text. Otherwise the Text setter normalises
            // the pasted text, for example "abcd-efgh-ijkl" becomes "ABCDEFGHIJKL" with the caret
            // at 11.
            if (Clipboard.ContainsText())
            {
                this.Text = Clipboard.GetText();
                if (this.OnTextChanged != null)
                {
                    this.OnTextChanged(this);
                }
            }
        }

        /// <summary>
        /// Gets the text
        /// </summary>
        /// <returns></returns>
        private string GetKeyText()
        {
            // Null or empty text is returned as it is.
            if (string.IsNullOrEmpty(this.Text))
            {
                return this.Text;
            }
            string NewValue = "";
            for (int i=0;i<this.Text.Length;i++)
            {
                NewValue += this.Text[i];
                // A dash is added after the characters at index 3 and 7 only. "ABCDEFGHIJKL"
                // copies as "ABCD-EFGH-IJKL" and "ABCDE" as "ABCD-E". The i < 11 test keeps a dash
                // from trailing a full twelfth character.
                if (i < 11 && (i + 1) % 4 == 0)
                {
                    NewValue += "-";
                }
            }

            return NewValue;

        }

        /// <summary>
        /// Copies the currnet value
        /// </summary>
        private void Copy()
        {
            // The dashes added here are removed again by the Text setter when the text is pasted
            // back.
            Clipboard.SetText(this.GetKeyText());
        }

        /// <summary>
        /// Cuts
        /// </summary>
        private void Cut()
        {
            Clipboard.SetText(this.GetKeyText());
            // Assigning through Text also moves the caret back to 0 and repaints.
            this.Text = "";
        }

        /// <summary>
        /// processes key events
        /// </summary>
        /// <param name="keyData">the data</param>
        /// <returns>true if hanled</returns>
        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Works on a duplicate, because Shift is removed from the key further down.
            keyData = keyData.Duplicate();
            if (keyData == ShortcutKey.ControlV)
            {
                this.Paste();
            }
            else if (keyData == ShortcutKey.ControlC)
            {
                this.Copy();
            }
            else if (keyData == ShortcutKey.ControlX)
            {
                this.Cut();
            }

            // Every Control combination counts as handled, including ones that match none of the
            // three shortcuts above, so none of them reaches the letter switch.
            if (keyData.Contains(Keys.Control))
            {
                return true;
            }
            // With Shift removed, a shifted letter lands on the same case as an unshifted one.
            // Letters are upper-case either way, since the Keys name is used.
            keyData.Remove(Keys.Shift);

            switch (keyData.GetFirstKey())
            {
                case Keys.Right:
                    // The caret can move to one past the last letter, ready for the next one, but
                    // never past cell 11.
                    if (this.Position < this.Value.Length && this.Position < 11)
                    {
                        this.Position++;
                        this.ShowHighlight = true;
                        this.ResetTimer();
                        this.Invalidate();
                    }
                    return true;
                case Keys.Left:
                    if (this.Position > 0)
                    {
                        this.Position--;
                        this.ShowHighlight = true;
                        this.ResetTimer();
                        this.Invalidate();
                    }
                    return true;
                case Keys.Home:
                    if (this.Position > 0)
                    {
                        this.Position=0;
                        this.ShowHighlight = true;
                        this.ResetTimer();
                        this.Invalidate();
                    }
                    return true;
                case Keys.End:
                    if (this.Position < this.Value.Length && this.Position < 11)
                    {
                        // For example, with 5 letters the caret goes to 5, and with 12 letters it
                        // goes to 11.
                        this.Position = Math.Min(11, this.Value.Length);
                        this.ShowHighlight = true;
                        this.ResetTimer();
                        this.Invalidate();
                    }
                    return true;
                case Keys.Back:
                    if (this.Position > 0)
                    {
                        // With a full key and the caret on the last cell, the character under the
                        // caret is removed and the caret stays put. For "ABCDEFGHIJKL" at 11 the
                        // result is "ABCDEFGHIJK", still at 11.
                        if (this.Position == 11 && this.Value.Length == 12)
                        {
                            this.Value = this.Value.Substring(0, this.Position);
                        }
                        else
                        {
                            // In every other case the character before the caret is removed and
                            // the caret steps back. For "ABC" at 3 the result is "AB" at 2.
                            this.Value = this.Value.Substring(0, this.Position - 1) + this.Value.Substring(this.Position);
                            this.Position--;
                        }
                        this.ShowHighlight = true;
                        this.ResetTimer();
                        this.Invalidate();
                        if (this.OnTextChanged != null)
                        {
                            this.OnTextChanged(this);
                        }
                    }
                    return true;
                case Keys.A:
                case Keys.B:
                case Keys.C:
                case Keys.D:
                case Keys.E:
                case Keys.F:
                case Keys.G:
                case Keys.H:
                case Keys.I:
                case Keys.J:
                case Keys.K:
                case Keys.L:
                case Keys.M:
                case Keys.N:
                case Keys.O:
                case Keys.P:
                case Keys.Q:
                case Keys.R:
                case Keys.S:
                case Keys.T:
                case Keys.U:
                case Keys.V:
                case Keys.W:
                case Keys.X:
                case Keys.Y:
                case Keys.Z:

                    // The enum name of the key, such as "Q", is the letter inserted.
                    this.AddLetter(keyData.GetFirstKey().ToString());
                    if (this.OnTextChanged != null)
                    {
                        this.OnTextChanged(this);
                    }
                    return true;
            }

            // Keys that are not handled, including digits, are passed back as unhandled.
            return false;
        }

        /// <summary>
        /// Event for when enter is pressed
        /// </summary>
        public event VObject OnSubmit;

        /// <summary>
        /// Called when we get key events
        /// </summary>
        /// <param name="e">the keyevent</param>
        public override void OnKeyUp(RenderKeyEvent e)
        {
            //only submit on key up, to prevent this from stealing it
            if (e.Key.IsReturn)
            {
                if (this.OnSubmit != null)
                {
                    this.OnSubmit(this);
                }
            }
            // The base handler runs for every key, whether or not Enter raised OnSubmit.
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Gets and sets the text
        /// </summary>
        public string Text
        {
            get
            {
                return this.Value;
            }
            set
            {
                // Null clears the key. Either way the caret is placed after the normalisation
                // below.
                if (value == null)
                {
                    this.Value = "";
                }
                else
                {
                    // Dashes and surrounding whitespace are removed before the length check, so a
                    // dashed fourteen-character copy still fits in twelve.
                    value=Tools.StringToUpper(value.Replace("-", "").Trim());
                    if (value.Length > 12)
                    {
                        value = value.Substring(0, 12);
                    }
                    this.Value = value;
                }
                // The caret lands after the last character, or on cell 11 when the key is full.
                this.Position = Math.Min(11, this.Value.Length); 
                this.Invalidate();
            }           
        }

        /// <summary>
        /// Adds a letter where the cursor is
        /// </summary>
        /// <param name="Letter">the letter</param>
        private void AddLetter(string Letter)
        {
            // The caret is capped at 11, so this test always passes.
            if (this.Position < 12)
            {
                // Typing overwrites rather than inserts. For "ABCD" at 1, typing X gives "AXCD".
                if (this.Position < this.Value.Length - 1)
                {
                    this.Value = this.Value.Substring(0, this.Position) + Letter + this.Value.Substring(this.Position + 1);
                }
                else
                {
                    // At or after the last character, the text is cut at the caret and the letter
                    // appended. For "ABC" at 3, typing X gives "ABCX". For "ABC" at 2, it gives
                    // "ABX".
                    this.Value = this.Value.Substring(0, this.Position) + Letter;
                }

                // At cell 11 the caret stays, so further letters keep replacing the twelfth
                // character.
                if (this.Position < 11)
                {
                    this.Position++;
                }

                this.ShowHighlight = true;
                this.ResetTimer();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Called when the mouse goes down
        /// </summary>
        /// <param name="e">the event</param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            Tools.WriteLine(e.Button);
            if (e.Button == MouseButtons.Right)
            {
                // Host rendering is switched off while focus changes and the popup opens, and
                // switched back on afterwards.
                this.Controls.HostControl.Rendering = false;
                if (this.Focused == false)
                {
                    this.Focus();
                    this.Invalidate();
                }

                this.UpdateMenu();
                this.Controls.HostControl.ShowPopup(this.MyMenu, this, new Point(e.X, e.Y));
                this.Controls.HostControl.Rendering = true;
            }
            else
            {
                this.Focus();
            }
        }

        private void UpdateMenu()
        {
            string Text = this.Text;
            // Cut and Copy show only when there is text. Paste shows only when the clipboard holds
            // text.
            this.MyMenu[0].Visible = string.IsNullOrEmpty(Text) == false;
            this.MyMenu[1].Visible = string.IsNullOrEmpty(Text) == false;

            bool Value = false;
            if (Clipboard.ContainsText())
            {
                Value = true;
            }
            this.MyMenu[2].Visible = Value;
        }


        /// <summary>
        /// Called when we need to render
        /// </summary>
        /// <param name="e">the event</param>
        public override void OnRender(RenderEvent e)
        {
            e.Graphics.RoughDrawing();
            // The gap between boxes is three quarters of the height. The three boxes share the
            // rest of the width equally. With a width of 300 and a height of 20, ArrowSize is 15,
            // Spot is 90, and the boxes start at x = 0, 105 and 210.
            int ArrowSize = (int)((double)this.Height*0.75);

            int Letters = 0;

            int Spot = (this.Width - (ArrowSize + ArrowSize))/3;

            Rectangle ValueRect;
            Rectangle SubRect;
            Rectangle ActRect;

            // The box holding the caret, 0 to 2, gets the highlight border. Caret 7 falls in box
            // 1.
            int Highlighted=this.Position/4;

            int CurrentPosition = 0;
            for (int i = 0; i < 3; i++)
            {
                ValueRect = new Rectangle(i * (Spot + ArrowSize), 0, Spot, this.Height);

                // Filling the whole box with the highlight and then the inner part with the input
                // colour leaves a 2-pixel highlight frame.
                if (this.Focused && i == Highlighted)
                {
                    e.Graphics.FillRectangle(ArtColors.HighlightBrush, ValueRect);
                    e.Graphics.FillRectangle(ArtColors.InputBrush, ValueRect.Left + 2, ValueRect.Top + 2, ValueRect.Width - 4, ValueRect.Height - 4);
                }
                else
                {
                    e.Graphics.FillRectangle(ArtColors.InputBrush, ValueRect.Left + 2, ValueRect.Top + 2, ValueRect.Width - 4, ValueRect.Height - 4);
                }

                // Only the first two boxes draw a bar to their right. It is half the gap wide,
                // starts a quarter of the gap in, and is 4 pixels tall at mid-height.
                if (i < 2)
                {
                    if (this.Enabled == false)
                    {
                        e.Graphics.FillRectangle(ArtColors.ShadowBrush, ValueRect.Right + ArrowSize / 4, ValueRect.Top + ValueRect.Height / 2 - 2, ArrowSize / 2, 4);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(RenderBrush.White, ValueRect.Right + ArrowSize / 4, ValueRect.Top + ValueRect.Height / 2 - 2, ArrowSize / 2, 4);
                    }
                }

                Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, new Rectangle(ValueRect.Left + 2, ValueRect.Top + 2, ValueRect.Width - 4, ValueRect.Height - 4));

                SubRect = new Rectangle(ValueRect.Left + 5, ValueRect.Top + 5, ValueRect.Width - 11, ValueRect.Height - 11);

                // Each box is split into four equal cells. With Spot 90 the inner width is 79, so
                // each cell is 19 pixels wide.
                Letters = SubRect.Width / 4;
                e.Graphics.Smooth();
                for (int k = 0; k < 4; k++)
                {
                    // Maps box i and cell k to an index into Value. Box 2, cell 1 is index 9.
                    CurrentPosition = (i * 4) + k;
                    ActRect = new Rectangle(SubRect.X + (k * Letters), SubRect.Y, Letters, SubRect.Height);

                    // The caret cell is filled only in the visible blink phase. Its letter, if
                    // any, is drawn in the highlight text colour so it stays readable on the fill.
                    if (this.Focused && CurrentPosition == this.Position && this.ShowHighlight)
                    {
                        e.Graphics.FillRectangle(ArtColors.HighlightBrush, ActRect);
                        if (CurrentPosition < this.Value.Length)
                        {
                            Art.DrawBoldTextInCenter(e.Graphics, this.Value[CurrentPosition].ToString(), ActRect.Height * 0.9f, ArtColors.HighlightTextBrush, ActRect);
                        }
                    }
                    else
                        if (CurrentPosition < this.Value.Length)
                        {
                            // A disabled control draws its letters with a brush from the current
                            // GUI colours instead of the input text colour.
                            if (this.Enabled)
                            {
                                Art.DrawBoldTextInCenter(e.Graphics, this.Value[CurrentPosition].ToString(), ActRect.Height * 0.9f, ArtColors.InputTextBrush, ActRect);
                            }
                            else
                            {
                                Art.DrawBoldTextInCenter(e.Graphics, this.Value[CurrentPosition].ToString(), ActRect.Height * 0.9f, ArtColors.CurrentGUI.GetBrush(128), ActRect);
                            }
                        }
                }

            }
            e.Graphics.Smooth();

        }

    }
}
