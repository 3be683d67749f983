/*
 * Lays out a strip of dialog buttons and, optionally, an old-color and a new-color swatch. Add and
 * AddDefault create buttons whose Id is the enum name, and every button click is forwarded through
 * OnClick with that Id. Clicking the old swatch raises OnOldColor. Exporting finds the button
 * whose Id is "Export" and switches its text and cursor. OnResize places buttons from the right
 * edge leftwards in the order they were added, and the new-color swatch stretches to fill the
 * space between the old swatch and the leftmost button.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    class DialogButtons : RenderControl
    {
        public event VObjectString OnClick;
        public event VObject OnOldColor;
        List<PushButton> MyButtons = new List<PushButton>();

        ColorPot OldPot;
        ColorPot NewPot;

        /// <summary>
        /// Create a new DialogButtons object
        /// </summary>
        public DialogButtons()
        {
        }
        /// <summary>
        /// Add old and new colors to display
        /// </summary>
        /// <param name="OldColor"></param>
        /// <param name="NewColor"></param>
        public void AddColors(Color OldColor, Color NewColor)
        {
            // Both swatches are created together on the first call, so NewPot is non-null whenever
            // OldPot is, which OnResize relies on. Later calls only update the colors.
            if (OldPot == null)
            {
                OldPot = new ColorPot();
                OldPot.Click += OldPot_Click;
                NewPot = new ColorPot();
                Controls.Add(NewPot);
                Controls.Add(OldPot);
                NewPot.AllowDrop = true;
            }

            OldPot.Color = OldColor;
            NewPot.Color = NewColor;
            // Help text is built from the colors and rebuilt on every call, so it follows each
            // color change.
            OldPot.Help = new LangText(Tools.FromColor(OldPot.Color));
            NewPot.Help = new LangText(Tools.FromColor(NewPot.Color));
        }

        void OldPot_Click(object Value)
        {
            if (OnOldColor != null)
            {
                OnOldColor(this);
            }
        }

        /// <summary>
        /// Add a new button
        /// </summary>
        public void Add(DialogButtonTypes NewType)
        {
            PushButton B = new PushButton();
            // The shown text drops every "Auto" from the enum name, while Id keeps the full name,
            // so OnClick handlers can still tell the buttons apart.
            B.Text = new LangText("~" + NewType.ToString().Replace("Auto", ""));
            B.Id = NewType.ToString();
            B.Click += B_Click;
            // Icons differ from AddDefault: here only OpenOutputFolder and Import get one, and
            // Export stays text-only.
            if (NewType == DialogButtonTypes.OpenOutputFolder )
            {
                B.Arrangement = ButtonArrangements.SymbolLeftText;
                B.Icon = ImageManager.Get("Folder");
            }
            else if (NewType == DialogButtonTypes.Import)
            {
                B.Arrangement = ButtonArrangements.SymbolLeftText;
                B.Icon = ImageManager.Get("Import");
            }
            Controls.Add(B);
            MyButtons.Add(B);
            // Recomputes every button's bounds so the new button takes its place at the left of
            // the row.
            OnResize();
        }
        /// <summary>
        /// Add a new button DialogButtonTypes.OK / DialogButtonTypes.Cancel
        /// </summary>
        public void AddDefault(DialogButtonTypes NewType)
        {
            PushButton B = new PushButton();
            B.Id = NewType.ToString();
            B.Text = new LangText("~" + NewType.ToString().Replace("Auto", ""));
            B.Click += B_Click;
            if (NewType == DialogButtonTypes.Export)
            {
                B.Arrangement = ButtonArrangements.SymbolLeftText;
                B.Icon = ImageManager.Get("Export");
            }
            else if (NewType == DialogButtonTypes.Import)
            {
                B.Arrangement = ButtonArrangements.SymbolLeftText;
                B.Icon = ImageManager.Get("Import");
            }
            Controls.Add(B);
            MyButtons.Add(B);
            // Focus goes to the newly added button, so after several AddDefault calls the last one
            // holds it.
            B.Focus();
            OnResize();
        }
        /// <summary>
        /// Exports update state
        /// </summary>
        public void Exporting(bool State)
        {
            foreach (PushButton B in MyButtons)
            {
                // Buttons are matched by Id, so only a button added with DialogButtonTypes.Export
                // changes. If there is none, nothing happens.
                if (B.Id == "Export")
                {
                    if (State == true)
                    {
                        B.Text = new LangText("~Exporting");
                        B.Cursor = RenderCursor.WaitCursor;
                    }
                    else
                    {
                        B.Text = new LangText("~Export");
                        B.Cursor = RenderCursor.Hand;
                    }
                }
            }
        }
        /// <summary>
        /// Remove all settings from this control
        /// </summary>
        public void Clear()
        {
            // The swatches and OnClick subscribers stay in place, and no re-layout is triggered.
            foreach (PushButton B in MyButtons)
            {
                Controls.Remove(B);
                // The handler is unhooked before Dispose so a disposed button can no longer reach
                // OnClick.
                B.Click -= B_Click;
                B.Dispose();
            }
            MyButtons.Clear();
        }
        void B_Click(object Value)
        {
            if (OnClick != null)
            {
                // Value is the clicked PushButton, so its Id identifies which dialog button was
                // pressed.
                this.OnClick(this, ((PushButton)Value).Id);
            }
        }
        /// <summary>
        /// Occurs when the form's size changes
        /// </summary>
        protected override void OnResize()
        {
            // Layout and the base resize are skipped until the control has a real size.
            if (Width > 0 && Height > 0)
            {
                // Nx starts one Gap past the right edge, so the first button ends flush at Width.
                // For example, with Width 400, Gap 4 and button width 80, Nx becomes 320, so the
                // first button spans 320 to 400 and the second spans 236 to 316.
                int Nx = Width + Art.Gap;
                for (int t = 0; t < MyButtons.Count; t++)
                {
                    Nx -= Art.DialogButtonWidth + Art.Gap;
                    MyButtons[t].Bounds = new Rectangle(Nx, Art.Gap, Art.DialogButtonWidth, Art.DialogButtonHeight);
                }
                // After the loop, Nx is the left edge of the leftmost button, or Width+Gap if
                // there are no buttons.
                if (OldPot != null)
                {
                    OldPot.Bounds = new Rectangle(Art.Gap, Art.Gap, Art.DialogButtonHeight, Art.DialogButtonHeight);
                    // NewPot starts after OldPot plus a gap and ends at Nx-Gap. For example, with
                    // Gap 4, height 24 and Nx 236, it spans 32 to 232.
                    NewPot.Bounds = new Rectangle(Art.Gap + Art.DialogButtonHeight + Art.Gap, Art.Gap, Nx - Art.Gap - Art.Gap - Art.DialogButtonHeight - Art.Gap, Art.DialogButtonHeight);
                }
                base.OnResize();
            }
        }
    }
}
