namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    /// <summary>
    /// A check box; a click or Return toggles it, and a change of Value raises OnChanged.
    /// </summary>
    public class CheckBoxPlus : RenderControl
    {
        private bool MyValue;
        private bool MyOver;
        public event VObject OnChanged;

        public CheckBoxPlus()
        {
            this.Selectable = true;
            this.Cursor = RenderCursor.Hand;
        }

        public bool Value
        {
            get { return this.MyValue; }
            set
            {
                // Only a real change repaints and raises OnChanged. The handler runs after the new
                // value is stored, so it reads the new value.
                if (this.MyValue != value)
                {
                    this.MyValue = value;
                    this.Invalidate();
                    if (this.OnChanged != null)
                    {
                        this.OnChanged(this);
                    }
                }
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Focus is taken even when the box is disabled; only the toggle depends on Enabled.
            this.Focus();
            if (this.Enabled)
            {
                this.Value = !this.Value;
            }
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            if (keyData.IsReturn && this.Enabled)
            {
                this.Value = !this.Value;
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        public override void OnMouseEnter()
        {
            this.MyOver = true;
            this.Invalidate();
        }

        public override void OnMouseLeave()
        {
            this.MyOver = false;
            this.Invalidate();
        }

        protected override void OnGotFocus()
        {
            this.Invalidate();
        }

        protected override void OnLostFocus()
        {
            this.Invalidate();
        }

        public override void OnRender(RenderEvent e)
        {
            // A square box with a 2-pixel margin. At Height 20 the box is 16 by 16 at (2,2) and
            // the check is 8 by 8 at (6,6).
            int Side = this.Height - 4;
            Rectangle Box = new Rectangle(2, 2, Side, Side);
            // Focus is shown in preference to hover, and Disabled overrides both.
            PushButtonState State = this.Focused ? PushButtonState.Focus : (this.MyOver ? PushButtonState.ControlOver : PushButtonState.Normal);
            Art.DrawButton(e.Graphics, Box, this.Enabled ? State : PushButtonState.Disabled);
            if (this.MyValue)
            {
                Art.DrawCheck(e.Graphics, true, new Rectangle(Box.Left + Side / 4, Box.Top + Side / 4, Side / 2, Side / 2), this.Enabled ? ArtColors.InputTextBrush : ArtColors.DisabledTextBrush);
            }
        }
    }
}
