/*
 * Draws one top-level menu bar button and opens its PopupMenu just below its lower edge. The menu
 * opens when a mouse press is released inside the button, when Return is released, or when
 * ShowMenu is called. Pressed and hover flags, set by the mouse and key handlers, choose the face
 * drawn in OnRender, and the language event refreshes the text and help.
 */
namespace ZalneMex.Menus
{
    using ZalneMex.Controls;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    public class PushMenuButton : RenderControl
    {
        private LangText MyText;
        private LangText MyHelp;
        private bool MyPressed;
        private PopupMenu MyMenu = new PopupMenu();
        private string MyId;
        private bool MyOver;

        public PushMenuButton()
        {
            base.IsSolid = true;
            base.Cursor = RenderCursor.Hand;
            // Text and Help must both be set before a language change arrives, because the handler
            // refreshes both.
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.MyText.Refresh();
            this.MyHelp.Refresh();
            this.Invalidate();
        }

        public override void OnKeyDown(RenderKeyEvent e)
        {
            // Return shows the button pressed on key down; the menu opens on the matching key up.
            if (e.Key.IsReturn)
            {
                this.Pressed = true;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }

        public override void OnKeyUp(RenderKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                this.Pressed = false;
                this.Invalidate();
                // Point (0, Height - 1) puts the popup at the button's left edge, overlapping its
                // bottom pixel row.
                base.Controls.HostControl.ShowPopup(this.Menu, this, new Point(0, base.Height - 1));
            }
            base.OnKeyUp(e);
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            this.Pressed = true;
            this.Invalidate();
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

        /// <summary>
        /// Host rendering is paused while the pressed look clears and the popup opens, then
        /// resumed.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            this.Pressed = false;
            base.Controls.HostControl.Rendering = false;
            this.Invalidate();
            // Releasing outside the button clears the pressed look without opening the menu.
            if (new Rectangle(0, 0, base.Width, base.Height).Contains(e.Location))
            {
                base.Controls.HostControl.ShowPopup(this.MyMenu, this, new Point(0, base.Height - 1));
            }
            base.Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// Opens the menu without showing the pressed state; MenuBar calls this for Alt+digit.
        /// </summary>
        public void ShowMenu()
        {
            base.Controls.HostControl.ShowPopup(this.MyMenu, this, new Point(0, base.Height - 1));
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle Bounds = new Rectangle(0, 0, base.Width - 1, base.Height - 1);
            Rectangle CRect = new Rectangle();
            Rectangle ERect = new Rectangle();
            int ASize = 0;
            // ASize is 0, so the text rectangle equals Bounds.
            Rectangle rectangle3 = new Rectangle(ASize, ASize, (Bounds.Width - ASize) - ASize, (Bounds.Height - ASize) - ASize);
            CRect = new Rectangle(rectangle3.Left, rectangle3.Top, rectangle3.Width, rectangle3.Height);
            ERect = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
            // A button face is drawn only when the button is enabled and either pressed or
            // hovered, with pressed taking precedence.
            if (base.Enabled)
            {
                if (this.Pressed)
                {
                    Art.DrawButton(e.Graphics, ERect, PushButtonState.Pressed);
                }
                else if (this.MyOver)
                {
                    Art.DrawButton(e.Graphics, ERect, PushButtonState.ControlOver);
                }
            }
            if (!this.Text.IsEmpty)
            {
                // The text brush depends on the hover, focus, pressed and disabled states.
                Art.DrawTextInCenter(e.Graphics, (string)this.Text, Art.TextHeight * 0.9f, ArtColors.GetControlTextBrush(this.MyOver, base.Focused, this.Pressed, !base.Enabled), CRect);
            }
        }

        private bool Pressed
        {
            get
            {
                return this.MyPressed;
            }
            set
            {
                this.MyPressed = value;
            }
        }

        public string Id
        {
            get
            {
                return this.MyId;
            }
            set
            {
                this.MyId = value;
            }
        }

        public PopupMenu Menu
        {
            get
            {
                return this.MyMenu;
            }
        }

        public LangText Help
        {
            get
            {
                return this.MyHelp;
            }
            set
            {
                // A tooltip is built only for a new, non-empty help text.
                if (value != this.MyHelp)
                {
                    this.MyHelp = value;
                    if (!this.MyHelp.IsEmpty)
                    {
                        base.Tip = new RenderTooltip(value);
                    }
                }
            }
        }

        public LangText Text
        {
            get
            {
                return this.MyText;
            }
            set
            {
                if (value != this.MyText)
                {
                    this.MyText = value;
                }
            }
        }
    }
}
