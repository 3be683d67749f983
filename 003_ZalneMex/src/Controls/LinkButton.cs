namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// Link text that opens its Url (web or mail) in the browser.
    /// </summary>
    public class LinkButton : RenderControl
    {
        private bool MyOver;
        public LangText Text;
        public string Url;

        public LinkButton()
        {
            this.Selectable = true;
            this.Cursor = RenderCursor.Hand;
        }

        private void Open()
        {
            // A null or empty Url does nothing. A string that is not an absolute URI makes the Uri
            // constructor throw.
            if (!string.IsNullOrEmpty(this.Url))
            {
                Tools.OpenWebBrowser(new Uri(this.Url));
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // The link opens only if the button is released inside the control, so dragging off
            // before release cancels it.
            if (new Rectangle(0, 0, this.Width, this.Height).Contains(e.Location))
            {
                this.Open();
            }
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            // Return opens the link the same way a click does, and the key counts as handled.
            if (keyData.IsReturn)
            {
                this.Open();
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

        public override void OnRender(RenderEvent e)
        {
            // The highlight colour shows while the pointer is over the link or it has the keyboard
            // focus.
            Art.DrawTextInCenterLeft(e.Graphics, (string) this.Text, Art.TextHeight, (this.MyOver || this.Focused) ? ArtColors.HighlightBrush : IconColors.BlueBrush, new Rectangle(0, 0, this.Width, this.Height));
        }
    }
}
