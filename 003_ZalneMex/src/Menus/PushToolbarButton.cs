namespace ZalneMex.Menus
{
    using ZalneMex.Controls;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    /// <summary>
    /// A toolbar button of MenuManager, drawn in the style ArtColors.ToolbarIcons picks. A button
    /// with a DropMenu opens it on click instead of running an item.
    /// </summary>
    public class PushToolbarButton : PushButton
    {
        private bool MyOver;
        private bool MyPress;
        private bool MyHighlight;
        private PopupMenu MyDropMenu;

        public event VPushToolbarButton OnPress;

        public PushToolbarButton()
        {
            // Sets IsSolid to false, so the control is not treated as solid.
            this.IsSolid = false;
            this.Click += new VObject(this.PushToolbarButton_Click);
        }

        private void PushToolbarButton_Click(object Value)
        {
            // Click still fires on disabled buttons, so it is ignored here.
            if (!this.Enabled)
            {
                return;
            }
            // A drop menu takes precedence: OnPress never fires for a button that has one.
            if (this.MyDropMenu != null)
            {
                // The popup is anchored at Height - 1, so the menu overlaps the button's bottom
                // row.
                this.Controls.HostControl.ShowPopup(this.MyDropMenu, this, new Point(0, this.Height - 1));
            }
            else if (this.OnPress != null)
            {
                this.OnPress(this);
            }
        }

        public PopupMenu DropMenu
        {
            get { return this.MyDropMenu; }
            set { this.MyDropMenu = value; }
        }

        public bool Highlight
        {
            get { return this.MyHighlight; }
            set
            {
                this.MyHighlight = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Size of one button for the current icon style.
        /// </summary>
        public static Size GetButtonSize()
        {
            // For example, with TextHeight 13, Big is 28. IconsBigText then gives 56 x 45, and
            // IconsBigNoText gives 34 x 34.
            int Big = (int) (Art.TextHeight * 2.2f);
            switch (ArtColors.ToolbarIcons)
            {
                case ToolbarIcons.IconsBigText:
                    return new Size(Big * 2, Big + (int) Art.TextHeight + 4);
                case ToolbarIcons.IconsBigNoText:
                    return new Size(Big + 6, Big + 6);
                default:
                    return new Size(Art.MenuItemHeight + 4, Art.MenuItemHeight + 4);
            }
        }

        public override void OnMouseEnter()
        {
            this.MyOver = true;
            base.OnMouseEnter();
        }

        public override void OnMouseLeave()
        {
            this.MyOver = false;
            base.OnMouseLeave();
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            this.MyPress = true;
            base.OnMouseDown(e);
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            this.MyPress = false;
            base.OnMouseUp(e);
        }

        public override void OnRender(RenderEvent e)
        {
            // One pixel less than the size, so the right and bottom edges are drawn inside the
            // control.
            Rectangle Box = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            if (this.Enabled)
            {
                // The background is chosen in order: pressed or held, hover, focus, then
                // highlight. A disabled button draws no background at all.
                if (this.MyPress || (this.Hold && this.HoldValue))
                {
                    Art.DrawFlatButton(e.Graphics, Box, PushButtonState.Pressed);
                }
                else if (this.MyOver)
                {
                    Art.DrawFlatButton(e.Graphics, Box, PushButtonState.Over);
                }
                else if (this.Focused)
                {
                    Art.DrawFlatButton(e.Graphics, Box, PushButtonState.Focus);
                }
                else if (this.MyHighlight)
                {
                    Art.FillRoundRectangle(e.Graphics, ArtColors.HighlightBrush, Box, 0.2f);
                }
            }
            // Insets the icon by 3 pixels on every side; the big-text style shrinks it further
            // below.
            Rectangle IconBox = new Rectangle(3, 3, Box.Width - 6, Box.Height - 6);
            if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText)
            {
                // The text strip sits 3 pixels above the bottom and is TextHeight + 2 tall. For
                // example, with box height 44 and TextHeight 13, the strip starts at 28 and the
                // icon box is 25 tall.
                Rectangle TextBox = new Rectangle(1, Box.Height - (int) Art.TextHeight - 3, Box.Width - 2, (int) Art.TextHeight + 2);
                IconBox = new Rectangle(3, 3, Box.Width - 6, TextBox.Top - 3);
                // Text is drawn at 0.8 of the text height, and also when disabled, using the
                // disabled brush.
                Art.DrawTextInCenter(e.Graphics, (string) this.Text, Art.TextHeight * 0.8f, ArtColors.GetTextBrush(this.MyOver, this.MyPress, !this.Enabled), TextBox);
            }
            if (this.Icon != null)
            {
                if (this.Enabled)
                {
                    Art.DrawImageInCentre(e.Graphics, this.Icon, IconBox);
                }
                else
                {
                    Art.DrawImageDisabled(e.Graphics, this.Icon, IconBox);
                }
            }
            else if (this.MyDropMenu != null)
            {
                // Without an icon, a drop button shows a More symbol, half the shorter side of the
                // icon box, centred in it.
                int Side = System.Math.Min(IconBox.Width, IconBox.Height) / 2;
                e.Graphics.FillPath(ArtColors.GetTextBrush(this.MyOver, this.MyPress, !this.Enabled), ArtSymbols.Get(Symbols.More, new Rectangle(IconBox.Left + (IconBox.Width - Side) / 2, IconBox.Top + (IconBox.Height - Side) / 2, Side, Side)));
            }
            if (this.MyDropMenu != null)
            {
                // The down arrow marks every drop button, drawn in the top-right corner even over
                // an icon.
                int Arrow = (int) (Art.TextHeight * 0.5f);
                e.Graphics.FillPath(ArtColors.GetTextBrush(this.MyOver, this.MyPress, !this.Enabled), ArtSymbols.Get(Symbols.Down, new Rectangle(Box.Right - Arrow - 2, 2, Arrow, Arrow)));
            }
        }
    }
}
