/*
 * A property-editor row for a WebFont, with a name label, a preview of the font in a rounded box,
 * and a More button. Clicking the button, or releasing the mouse in the row to the right of the
 * 125 px label, opens a modal FontForm on the current value. Closing with OK and a different font
 * replaces the value and raises OnChanged. Assigning Value directly only repaints and raises no
 * event. The constructor hooks static language and interface-size events that Dispose releases.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.CustomValues;
using ZalneMex.Forms;

namespace ZalneMex.Controls
{
    class PropertyWebFont : RenderControl, PropertyInput
    {
        /// <summary>
        /// Backing delegate for OnChanged. It is null until a handler is added.
        /// </summary>
        private VObject MyOnChanged;
        /// <summary>
        /// Hover flag. It switches the preview brushes and adds an outline.
        /// </summary>
        private bool MyOver = false;
        /// <summary>
        /// When the value changes
        /// </summary>
        public event VObject OnChanged
        {
            add
            {
                MyOnChanged = (VObject)Delegate.Combine(MyOnChanged, value);
            }
            remove
            {
                MyOnChanged = (VObject)Delegate.Remove(MyOnChanged, value);
            }
        }
        PushButton MyMore = new PushButton();
        PropertyName MyName = new PropertyName();
        /// <summary>
        /// The current font. FontForm is created from it, and an accepted dialog result replaces
        /// it.
        /// </summary>
        private WebFont MyValue = new WebFont("", FontBase.Normal);
        public PropertyWebFont()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += new VObject(MyMore_Click);
            // The height follows the shared interface size and is reset by
            // Art_OnInterfaceSizeChanged.
            this.Height = Art.PropertyMediumHeight;
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        public override void Dispose()
        {
            // These new delegate instances match the constructor's by target and method, so they
            // detach those handlers.
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        void Art_OnInterfaceSizeChanged()
        {
            this.Height = Art.PropertyMediumHeight;
        }
        /// <summary>
        /// Help
        /// </summary>
        public LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }
        /// <summary>
        /// On mouse down
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // A press on the row moves the focus to the More button.
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Go to the font form
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            // A release right of the label and within the row height opens the editor, so clicking
            // the preview works like the button.
            if (e.X > 125 && e.Y > 0 && e.Y < this.Height)
                MyMore_Click(null);
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Mouse enter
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
        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        /// <summary>
        /// Gets or sets the name (will be translated with Lang.GS)
        /// </summary>
        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }
        /// <summary>
        /// Run the editor
        /// </summary>
        /// <param name="Value"></param>
        private void MyMore_Click(object Value)
        {
            // The dialog is shown modally over the host control. Nothing changes unless it closes
            // with OK.
            FontForm frm = FontForm.Create(MyValue);
            DialogResult dr = frm.ShowDialog(Controls.HostControl);
            if (dr == DialogResult.OK)
            {
                // Matches decides whether the font changed, so an OK with an equal font raises no
                // event.
                if (!MyValue.Matches(frm.WebFont))
                {
                    MyValue = frm.WebFont;
                    Invalidate();
                    if (MyOnChanged != null)
                        MyOnChanged(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public WebFont Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                // No OnChanged is raised here. Only edits made through the dialog report a change.
                if (MyValue != value)
                {
                    MyValue = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// On resize
        /// </summary>
        protected override void OnResize()
        {
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            // The button is a square of side Height−4 at the right edge. With Width 300 and Height
            // 24, it spans x 280 to 300.
            MyMore.Bounds = new Rectangle(Width - Height + 4, 2, Height - 4, Height - 4);
        }
        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="e"></param>
        public override void OnRender(RenderEvent e)
        {
            // The preview box runs from x 125 up to just before the button. With Width 300 and
            // Height 24, it is 154 wide and ends at x 279.
            Rectangle BRect = new Rectangle(125, 2, Width - 125 + 3 - Height, Height - 4);
            if (MyOver)
                Art.FillRoundRectangle(e.Graphics, ArtColors.OverBrush, BRect, 0.1f);
            else
                Art.FillRoundRectangle(e.Graphics, ArtColors.InputBrush, BRect, 0.1f);
            // The clip is saved and restored around the preview, so text wider than BRect is cut
            // at its edge and later drawing is not clipped.
            e.Graphics.SaveState();
            e.Graphics.ClipRectangle(BRect, GraphicsClipTypes.Intersect);
            if (MyOver)
                MyValue.Render(e.Graphics, MyValue.GetFontValue(), ArtColors.OverTextBrush, BRect, 1, true, false, true, ArtColors.ShadowBrush, 1, 1);
            else
                MyValue.Render(e.Graphics, MyValue.GetFontValue(), ArtColors.InputTextBrush, BRect, 1, true, false, true, ArtColors.ShadowBrush, 1, 1);
            e.Graphics.RestoreState();
            // The outline appears only while hovered, drawn after the fill and preview so it stays
            // on top.
            if (MyOver)
            {
                RenderPen p = new RenderPen(ArtColors.Over);
                Art.DrawRoundRectangle(e.Graphics, p, BRect, 0.1f);
                p.Dispose();
            }
            base.OnRender(e);
        }
    }
}
