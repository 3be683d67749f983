/*
 * Shows one clip-art search result as a clickable tile, with a thumbnail in the upper part and a
 * strip below holding a file-type icon and the title. A result is built either from a JSON element
 * or from an XML feed item. Both constructors only fill the image, title, link and tooltip, which
 * the read-only properties expose and OnRender reads on every repaint. Mouse and Return-key
 * handlers track the hover and pressed flags, invalidate to redraw, and raise Click when a press
 * is released.
 */
using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls {
    public class ClipArtButton : RenderControl {
        public event VObject Click;
        private bool MyPressed, MyOver;
        private string MyImage, MyTitle, MyUrl;

        public ClipArtButton(JElement N) {
            // Any exception in these reads is swallowed, so fields set before the failing line
            // keep their values and the rest stay unset. OnRender skips a null image, URL or
            // title.
            try {
                MyUrl = N.GetString("url");
                MyTitle = N.GetString("titleNoFormatting");
                MyImage = N.GetString("tbUrl");
                // Only a colon past index 6 triggers the rewrite. A plain "http:" or "https:"
                // scheme colon sits at index 4 or 5, so such a URL is kept as is. A later colon
                // causes everything after it to be appended to a fixed thumbnail address.
                int i1 = MyImage.LastIndexOf(':');
                if (i1 > 6) { MyImage = "https://encrypted-tbn0.gstatic.com/images?q=tbn:" + MyImage.Substring(i1 + 1); }
                Tip = new RenderTooltip(new LangText(N.GetString("width") + " x " + N.GetString("height")), new LangText(N.GetString("originalContextUrl")));
            } catch {

            }
        }

        public ClipArtButton(System.Xml.XmlNode N) {
            Selectable=true;
            Cursor = RenderCursor.Hand;
            // Only direct children are scanned. A repeated element overwrites the value taken from
            // an earlier one, and other element names are ignored.
            System.Xml.XmlNode N2 = N.FirstChild;
            string St2 = null, St3 = null;
            while(N2 != null) {
                switch(N2.Name) {
                    case "media:thumbnail":
                        if(N2.Attributes["url"] != null) { MyImage = N2.Attributes["url"].Value; }
                        break;
                    case "title":
                        MyTitle = N2.InnerText;
                        break;
                    case "enclosure":
                        if(N2.Attributes["url"] != null) { MyUrl = N2.Attributes["url"].Value; }
                        break;
                    case "description":
                        St3 = N2.InnerText;
                        break;
                    case "dc:creator":
                        St2 = N2.InnerText;
                        break;
                }
                N2 = N2.NextSibling;
            }
            // A tooltip is made only if the creator or the description has text, and the other one
            // may still be null.
            if(!string.IsNullOrEmpty(St2) || !string.IsNullOrEmpty(St3)) { Tip = new RenderTooltip(new LangText(St2), new LangText(St3)); }
        }

        public string Image { get { return MyImage; } }
        public string Title { get { return MyTitle; } }

        public string Url { get { return MyUrl; } }

        protected override void OnGotFocus() {
            Invalidate();
        }

        protected override void OnLostFocus() {
            Invalidate();
        }

        public override void OnMouseEnter() {
            MyOver = true;
            Invalidate();
        }
        public override void OnMouseLeave() {
            MyOver = false;
            Invalidate();
        }
        public override void OnMouseDown(RenderMouseEvent e) {
            Pressed = true;
            Invalidate();
        }
        public override void OnMouseUp(RenderMouseEvent e) {
            Pressed = false;
            Invalidate();
            // Pressed is cleared wherever the pointer is released, but Click fires only for a
            // release inside the bounds, so dragging off the button cancels the click.
            if(new Rectangle(0, 0, Width, Height).Contains(e.Location) && Click != null) { Click(this); }
        }

        private bool Pressed {
            get { return MyPressed; }
            set { MyPressed = value; }
        }
        public override void OnKeyDown(RenderKeyEvent e) {
            if(e.Key.IsReturn) {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Releasing Return raises Click with no position check. Unlike OnKeyDown, this handler
        /// does not pass the event on to the base class.
        /// </summary>
        public override void OnKeyUp(RenderKeyEvent e) {
            if(e.Key.IsReturn) {
                Pressed = false;
                if(Click != null) { Click(this); }
                Invalidate();
            }
        }

        public override void OnRender(RenderEvent e) {
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            RectangleF trect = new RectangleF(2, 2, Width - 4 - Art.ShadowOffset, Height - 4 - Art.ShadowOffset);
            // A frame is drawn only while the button is enabled and active. Pressed wins over
            // focus, and focus wins over hover, so an idle button has no frame.
            if(Enabled) {
                if(Pressed) {
                    Art.DrawButton(e.Graphics, rect, PushButtonState.Pressed);
                } else if(Focused) {
                    Art.DrawButton(e.Graphics, rect, PushButtonState.Hot);
                } else if(MyOver) {
                    Art.DrawButton(e.Graphics, rect, PushButtonState.Normal);
                }
            }
            // The inner area is split 85/15. With an inner height of 100, rect2 is the top 85
            // pixels and rect1 starts 85 pixels below the inner top and is 15 high.
            Rectangle rect1 = new Rectangle((int)trect.Left, (int)(trect.Top + (trect.Height * 0.85)), (int)trect.Width, (int)(trect.Height * 0.15));//Ext
            Rectangle rect2 = new Rectangle((int)trect.Left, (int)trect.Top, (int)trect.Width, (int)(trect.Height * 0.85));
            if(!string.IsNullOrEmpty(MyImage)) {
                RenderImage MyIm = GetClipArtImage(Image);
                if(MyIm != null) {
                    Art.DrawImageInCentre(e.Graphics, MyIm, rect2);
                }
            }
            if(!string.IsNullOrEmpty(Url)) {
                // The icon is picked from the lowercased text after the last dot. "svg" gives the
                // Drawing icon and any other tail gives the Image icon, while a URL with no dot
                // gets no icon.
                int i = Url.LastIndexOf('.');
                if(i > -1) {
                    string St = Tools.StringToLower(Url.Substring(i + 1));
                    switch(St) {
                        case "svg":
                            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Drawing"), new Rectangle(rect1.Left, rect1.Top, rect1.Height, rect1.Height));
                            break;
                        default:
                            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Image"), new Rectangle(rect1.Left, rect1.Top, rect1.Height, rect1.Height));
                            break;
                    }
                }
            }
            // The title is centred in the part of the strip to the right of the square icon, which
            // is rect1.Height wide.
            if(!string.IsNullOrEmpty(Title)) { Art.DrawTextInCenter(e.Graphics, Title, Art.TextHeight, ArtColors.GetTextBrush(MyOver || Focused, Pressed, !Enabled), new Rectangle(rect1.Left + rect1.Height, rect1.Top, rect1.Width - rect1.Height, rect1.Height)); }
        }

        /// <summary>
        /// A null result from the cache makes OnRender skip the picture.
        /// </summary>
        private static RenderImage GetClipArtImage(string ClipArtImage) {
            return ImageCache.GetImage(ClipArtImage, CacheTypes.ClipArt);
        }

    }
}
