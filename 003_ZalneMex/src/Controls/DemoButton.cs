namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;
    using System.Xml;

    /// <summary>
    /// A tile of DemosForm: a thumbnail from the image cache with the demo's title below it. It
    /// is read from one feed entry (title, link, enclosure, media:thumbnail, description), as
    /// ClipArtButton reads its entries.
    /// </summary>
    public class DemoButton : RenderControl
    {
        private string MyImage;
        private string MyTitle;
        private string MyReference;
        private bool MyPressed;
        private bool MyOver;
        public event VObject Click;

        public DemoButton(XmlNode N)
        {
            Selectable = true;
            Cursor = RenderCursor.Hand;
            string Description = null;
            // Only direct children are read, in order. When both link and enclosure are present,
            // the later one sets Reference.
            for (XmlNode N2 = N.FirstChild; N2 != null; N2 = N2.NextSibling)
            {
                switch (N2.Name)
                {
                    case "title":
                        MyTitle = N2.InnerText;
                        break;
                    case "link":
                        MyReference = N2.InnerText;
                        break;
                    case "enclosure":
                        // A missing url attribute leaves the earlier value in place.
                        if (N2.Attributes["url"] != null) { MyReference = N2.Attributes["url"].Value; }
                        break;
                    case "media:thumbnail":
                        if (N2.Attributes["url"] != null) { MyImage = N2.Attributes["url"].Value; }
                        break;
                    case "description":
                        Description = N2.InnerText;
                        break;
                }
            }
            // A tooltip is made only for a non-empty description. MyTitle may still be null if the
            // entry had no title.
            if (!string.IsNullOrEmpty(Description))
            {
                Tip = new RenderTooltip(new LangText(MyTitle), new LangText(Description));
            }
        }

        public string Title
        {
            get { return MyTitle; }
        }

        public string Reference
        {
            get { return MyReference; }
        }

        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyPressed = true;
            Invalidate();
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            MyPressed = false;
            Invalidate();
            // Click fires only when the release lands inside the control, so sliding off before
            // release cancels it.
            if (new Rectangle(0, 0, Width, Height).Contains(e.Location) && Click != null)
            {
                Click(this);
            }
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            if (keyData.IsReturn && Click != null)
            {
                Click(this);
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle R = new Rectangle(0, 0, Width, Height);
            // Pressed takes precedence over focus, and focus over hover. In the normal state no
            // button face is drawn.
            if (MyPressed)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
            }
            else if (Focused)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Focus);
            }
            else if (MyOver)
            {
                Art.DrawButton(e.Graphics, R, PushButtonState.Over);
            }
            // Two text lines are kept at the bottom for the title; the thumbnail fits in the
            // 4-pixel-inset area above.
            int TextHeight = (int) (Art.TextHeight * 2);
            if (!string.IsNullOrEmpty(MyImage))
            {
                // Null while the download runs; DemosForm repaints when the cache has it.
                RenderImage Image = ImageCache.GetImage(MyImage, CacheTypes.Temp);
                if (Image != null)
                {
                    Art.DrawImageInCentre(e.Graphics, Image, new Rectangle(4, 4, Width - 8, Height - 8 - TextHeight));
                }
            }
            // The title is drawn even while the thumbnail is missing.
            Art.DrawTextInCenter(e.Graphics, MyTitle, Art.TextHeight, ArtColors.GetTextBrush(MyOver || Focused, MyPressed, !Enabled), new Rectangle(4, Height - 4 - TextHeight, Width - 8, TextHeight));
        }
    }
}
