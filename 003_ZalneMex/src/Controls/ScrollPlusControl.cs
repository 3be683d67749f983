namespace ZalneMex.Controls
{
    using System;

    /// <summary>
    /// Native vertical scroll bar for native hosts such as PageViewer, with the ScrollPlus event.
    /// </summary>
    public class ScrollPlusControl : System.Windows.Forms.VScrollBar
    {
        public new event VObject OnValueChanged;

        public ScrollPlusControl()
        {
            // Value can then reach Maximum, as in ScrollPlus.
            this.LargeChange = 1;
            this.ValueChanged += new EventHandler(this.ScrollPlusControl_ValueChanged);
        }

        private void ScrollPlusControl_ValueChanged(object sender, EventArgs e)
        {
            if (this.OnValueChanged != null)
            {
                this.OnValueChanged(this);
            }
        }
    }
}
