/*
 * Wraps a WinForms WebBrowser as a BaseControl, hosts one scrollable popup list, and measures and
 * draws a tooltip box. PopupControlHolder owns a single child control and a vertical ScrollPlus.
 * Each resize asks the child, as an IPopupControlList, for its preferred height, shows the scroll
 * bar when that exceeds the holder, and shifts the child up by the scroll value. Selection changes
 * from the child scroll the selected box into view. RenderTooltip must be measured before its
 * Location is set, because Bounds is built from the size held at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalneMex;
using ZalneMex.Languages;
using System.Drawing;
using ZalneMex.Utilities;

namespace ZalneMex.Render
{
    /// <summary>Web Browser object that runs inside RenderForms</summary>
    public class BaseWebBrowser : BaseControl
    {
        /// <summary>MyBrowser</summary>
        WebBrowser MyBrowser = new WebBrowser();
        /// <summary>Create a new object</summary>
        public BaseWebBrowser()
        {
            //Fix browsers
            MyBrowser.ScriptErrorsSuppressed = true;
            // Dropping files or links onto the page does not make the browser navigate to them.
            MyBrowser.AllowWebBrowserDrop = false;
            this.Controls.Add(MyBrowser);
        }

        /// <summary>Resize event</summary>
        /// <param name="e">Event arguments</param>
        protected override void OnResize(EventArgs e)
        {
            // Nothing else sizes the inner browser, so it is stretched to the client area on every
            // resize to keep filling the control.
            MyBrowser.Size = this.ClientSize;
        }

        /// <summary>Navigate to a new URL</summary>
        /// <param name="NewUrl">New URL</param>
        public void Navigate(string NewUrl)
        {
            MyBrowser.Navigate(NewUrl);
        }

        /// <summary>Javascript evaluation</summary>
        /// <param name="Script">Script to evaluate</param>
        public void Execute(string Script)
        {
            object[] Parameters = new object[] { Script };
            // The page's own eval function receives the script as its single argument, so it runs
            // in the page's context. Document is null until the browser has a document, so this
            // call needs a loaded page.
            MyBrowser.Document.InvokeScript("eval", Parameters);
        }

        /// <summary>Dispose of the browser</summary>
        /// <param name="disposing">Disposing</param>
        protected override void Dispose(bool disposing)
        {
            MyBrowser.Dispose();
        }

        /// <summary>Document</summary>
        public HtmlDocument Document { get { return MyBrowser.Document; } }
        /// <summary>Scrollbars enabled</summary>
        public bool ScrollBarsEnabled { get { return MyBrowser.ScrollBarsEnabled; } set { MyBrowser.ScrollBarsEnabled = value; } }
        /// <summary>Document text</summary>
        public string DocumentText { get { return MyBrowser.DocumentText; } set { MyBrowser.DocumentText = value; } }
        /// <summary>Navigate (for HTTP POST)</summary>
        /// <param name="value">URL</param>
        /// <param name="Post">Elements to post</param>
        public void Navigate(string value, Dictionary<string,string> Post)
        {
            // Builds an application/x-www-form-urlencoded body from the pairs; for example,
            // {"a":"1","b":"2"} becomes "a=1&b=2", with each key and value passed through
            // Tools.UrlEncode first.
            string PostData = "";
            if (Post != null)
            {
                foreach (KeyValuePair<string, string> Element in Post)
                {
                    // An ampersand is added only between pairs, so there is none at the start or
                    // end; a null or empty dictionary leaves the body empty.
                    if (PostData.Length > 0) { PostData += "&"; }
                    PostData += Tools.UrlEncode(Element.Key) + "=" + Tools.UrlEncode(Element.Value);
                }
            }
            System.Text.Encoding Encoder = System.Text.Encoding.UTF8;
            byte[] Data = Encoder.GetBytes(PostData);
            // A null target frame loads the response into this browser, and the header tells the
            // server how the UTF-8 bytes are encoded.
            MyBrowser.Navigate(value, null, Data, "Content-Type: application/x-www-form-urlencoded");
        }
    }

    /// <summary>Popup control holder</summary>
    internal class PopupControlHolder : RenderControl
    {
        /// <summary>My control</summary>
        RenderControl MyControl;
        /// <summary>On Select</summary>
        public event VString OnSelect;
        /// <summary>My scroll</summary>
        ZalneMex.Controls.ScrollPlus MyScroll = new ZalneMex.Controls.ScrollPlus();
        /// <summary>Create a new object</summary>
        public PopupControlHolder()
        {
            this.ClipBounds = true;
            this.Controls.Add(MyScroll);
            MyScroll.Visible = false;
            // Scroll changes only move the child; the child itself is never resized here.
            MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
        }

        /// <summary>Focus</summary>
        public override void Focus()
        {
            if (MyControl != null)
            {
                MyControl.Focus();
            }
        }

        /// <summary>On mouse down</summary>
        /// <param name="e">Mouse event arguments</param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // A click anywhere in the holder, including empty space below a short list, passes
            // focus on to the hosted control.
            Focus();
        }

        /// <summary>Scroll position has changed</summary>
        /// <param name="Value">Value</param>
        void MyScroll_OnValueChanged(object Value)
        {
            if (MyControl != null)
            {
                if (this.Controls.HostControl != null)
                {
                    // The host's Rendering flag is switched off while Top changes and turned back
                    // on afterwards; both steps are skipped when the holder has no host yet.
                    this.Controls.HostControl.Rendering = false;
                }
                // The child is moved up by the scroll value. For example, Value 40 puts its top at
                // -40, so its row at y=40 shows at the holder's top edge.
                MyControl.Top = -MyScroll.Value;
                if (this.Controls.HostControl != null)
                {
                    this.Controls.HostControl.Rendering = true;
                }
            }
        }

        /// <summary>Control</summary>
        public RenderControl Control
        {
            get { return MyControl; }
            set
            {
                // The old child is removed and unsubscribed before the swap, so it no longer
                // raises selection events into this holder.
                if (MyControl != null)
                {
                    Controls.Remove(MyControl);
                    if (MyControl is IPopupControlList)
                    {
                        ((IPopupControlList)MyControl).OnSelectionChanged -= new VObject(PopupControlHolder_OnSelectionChanged);
                        ((IPopupControlList)MyControl).OnSelect -= new VString(PopupControlHolder_OnSelect);
                    }
                }
                MyControl = value;
                if (MyControl != null)
                {
                    Controls.Add(MyControl);
                    if (MyControl is IPopupControlList)
                    {
                        ((IPopupControlList)MyControl).OnSelectionChanged += new VObject(PopupControlHolder_OnSelectionChanged);
                        ((IPopupControlList)MyControl).OnSelect += new VString(PopupControlHolder_OnSelect);
                    }
                }
                // Relayout runs for the new child, or for none when the value is null.
                OnResize();
            }
        }

        /// <summary>On select</summary>
        /// <param name="Value">Value</param>
        void PopupControlHolder_OnSelect(string Value)
        {
            if (OnSelect != null)
            {
                OnSelect(Value);
            }
        }

        /// <summary>Selection changed</summary>
        /// <param name="Value">New value</param>
        void PopupControlHolder_OnSelectionChanged(object Value)
        {
            FitScroll();
        }

        /// <summary>Fit the scroll</summary>
        void FitScroll()
        {
            // The child is cast without a check, so it must implement IPopupControlList. A zero
            // height skips fitting, because there is no visible area to scroll into.
            if (Height > 0 && MyControl != null)
            {
                IPopupControlList MyList = (IPopupControlList)MyControl;
                Rectangle Box = MyList.GetSelectionBox();
                // Example with Height 100 and Value 0: a box spanning 120 to 140 gives 140 - 0 >
                // 100, so Value becomes 40 and the box's bottom meets the holder's bottom. If
                // instead Value is 40 and the box starts at 20, Value drops to 20.
                if (Box.Bottom - MyScroll.Value > Height)
                {
                    MyScroll.Value = Box.Bottom - Height;
                }
                else if (Box.Top < MyScroll.Value)
                {
                    MyScroll.Value = Box.Top;
                }
            }
        }

        /// <summary>Arrange the control</summary>
        public void Arrange()
        {
            OnResize();
        }

        /// <summary>Get preferred height</summary>
        /// <param name="NewWidth">New width</param>
        /// <returns>Preferred height</returns>
        public int GetPreferredHeight(int NewWidth)
        {
            if (MyControl != null)
            {
                return ((IPopupControlList)MyControl).GetPreferredHeight(NewWidth);
            }
            return 0;
        }
        /// <summary>Resize</summary>
        protected override void OnResize()
        {
            // This local shadows the Height property; this.Height is the holder's own height, and
            // this local is the child's preferred height.
            int Height = 0;
            if (MyControl != null)
            {
                Height = ((IPopupControlList)MyControl).GetPreferredHeight(this.Width);
            }
            // Example: a preferred height of 300 in a holder 100 high gives Maximum 200 and a
            // visible scroll bar. The height is then asked again at the narrower width, because
            // the list loses Tools.VScrollWidth to the bar. Maximum still comes from the
            // full-width height.
            if (MyControl != null && Height > this.Height)
            {
                MyScroll.Maximum = Height - this.Height;
                MyScroll.Visible = true;
                Height = ((IPopupControlList)MyControl).GetPreferredHeight(this.Width - Tools.VScrollWidth);
            }
            else
            {
                MyScroll.Visible = false;
            }
            if (MyScroll.Visible)
            {
                int Width = Tools.VScrollWidth;
                MyScroll.Bounds = new Rectangle(this.Size.Width - Width, 0, Width, this.Size.Height);
                if (MyControl != null)
                {
                    // Placing the child at -Value keeps the current scroll offset across resizes.
                    MyControl.Bounds = new Rectangle(0, -MyScroll.Value, this.Size.Width - Width, Height);
                }
            }
            else
            {
                if (MyControl != null)
                {
                    MyControl.Bounds = new Rectangle(0, 0, this.Size.Width, Height);
                }
            }
            // Once sizes change, the selected item is scrolled back into view.
            FitScroll();
        }
    }

    /// <summary>Render Tooltip</summary>
    public class RenderTooltip
    {
        /// <summary>Left margin</summary>
        public const int MarginLeft = 3;
        /// <summary>Top margin</summary>
        public const int MarginTop = 3;
        /// <summary>Right margin</summary>
        public const int MarginRight = 12;
        /// <summary>Bottom margin</summary>
        public const int MarginBottom = 12;
        /// <summary>Padding</summary>
        public const int Padding = 2;
        /// <summary>My title</summary>
        LangText MyTitle = new LangText();
        /// <summary>My text</summary>
        LangText MyText = new LangText();
        /// <summary>My location</summary>
        Point MyLocation = new Point();
        /// <summary>My bounds</summary>
        Rectangle MyBounds = new Rectangle();
        /// <summary>My size</summary>
        Size MySize = new Size(100, 24);
        /// <summary>My text size</summary>
        SizeF MyTextSize = new SizeF();
        /// <summary>My title size</summary>
        SizeF MyTitleSize = new SizeF();
        /// <summary>Create a new object</summary>
        public RenderTooltip()
        {
            // Each constructor subscribes to the language event, and Dispose removes the handler.
            // A new delegate for the same method and instance compares equal, so the removal
            // matches.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
        }

        /// <summary>Create a new object</summary>
        /// <param name="NewTitle">Title</param>
        /// <param name="NewText">Main text</param>
        public RenderTooltip(LangText NewTitle, LangText NewText)
        {
            MyTitle = NewTitle;
            MyText = NewText;
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
        }

        /// <summary>Create a new object</summary>
        /// <param name="NewText">Main text</param>
        public RenderTooltip(LangText NewText)
        {
            MyText = NewText;
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
        }

        /// <summary>Dispose</summary>
        public void Dispose()
        {
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
        }

        /// <summary>Language changed</summary>
        void DalreTo_OnLanguageChanged()
        {
            // Only the texts are refreshed here; the size stays the same until Measure is called
            // again.
            MyText.Refresh();
            MyTitle.Refresh();
        }

        /// <summary>Location</summary>
        public Point Location
        {
            get
            {
                return MyLocation;
            }
            set
            {
                MyLocation = value;
                // Bounds uses MySize as it stands now, so Measure has to come first or the box
                // keeps the old size (100 by 24 before any measurement).
                MyBounds = new Rectangle(MyLocation, MySize);
            }
        }

        /// <summary>Bounds</summary>
        public Rectangle Bounds
        {
            get { return MyBounds; }
        }

        /// <summary>Title text</summary>
        public LangText Title
        {
            get { return MyTitle; }
            set { MyTitle = value; }
        }

        /// <summary>Main text</summary>
        public LangText Text
        {
            get { return MyText; }
            set { MyText = value; }
        }

        /// <summary>Measure the tooltip</summary>
        /// <param name="Canvas">Returns the size of the tooltip</param>
        public void Measure(RenderGraphics Canvas)
        {
            // Titles and texts are wrapped at 250 pixels, so the tooltip never grows wider than
            // that plus its margins and padding.
            MyTextSize = new SizeF();
            int TotalHeight = 0;
            if (!MyTitle.IsEmpty)
            {
                // One extra pixel goes above the title; Render adds the same pixel to the text's
                // offset, so measured and drawn layout stay in step.
                TotalHeight++;
                MyTitleSize = Art.MeasureRenderText(Canvas, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), 250);
                TotalHeight += (int)MyTitleSize.Height;
            }
            if (!MyText.IsEmpty)
            {
                MyTextSize = Art.MeasureRenderText(Canvas, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), 250);
                TotalHeight += (int)MyTextSize.Height;
            }
            // Example: text 120x30 and title 80x14 give width 3+12+4+120 = 139 and height
            // 3+12+4+(1+14+30) = 64.
            MySize = new Size(MarginLeft + MarginRight + Padding * 2 + (int)Math.Max(MyTextSize.Width, MyTitleSize.Width), MarginTop + MarginBottom + Padding * 2 + TotalHeight);
        }
        /// <summary>Size of the control</summary>
        public Size Size { get { return MySize; } }

        /// <summary>Render the tooltip</summary>
        /// <param name="e">Render event handler</param>
        public void Render(RenderEvent e)
        {
            Rectangle Inside = this.Bounds;
            // Inside is the bounds minus the margins; the wider right and bottom margins (12
            // against 3) leave a band for the shadow.
            Inside = new Rectangle(Inside.Left + MarginLeft, this.Bounds.Top + MarginTop, this.Bounds.Width - MarginLeft - MarginRight, this.Bounds.Height - MarginTop - MarginBottom);
            {
                Rectangle Outside = this.Bounds;
                Outside = new Rectangle(Outside.Left, this.Bounds.Top, this.Bounds.Width, this.Bounds.Height);
                {
                    // Example: an Inside box 124 by 45 gives Percent = 3/45 ≈ 0.067, and twice
                    // that is passed as the rounding value.
                    float Percent = (float)MarginLeft / Math.Min(Inside.Width, Inside.Height);
                    RenderPath NotInside = new RenderPath();
                    NotInside.AddRectangle(Inside);
                    e.Graphics.SaveState();
                    // Excluding Inside confines the translucent black fill to the margin ring, so
                    // the shadow never darkens the area under the info box.
                    e.Graphics.ClipPath(NotInside, GraphicsClipTypes.Exclude);
                    Art.FillRoundRectangle(e.Graphics, Color.FromArgb(120, 0, 0, 0), Color.FromArgb(0, 0, 0, 0), Outside, Percent * 2);
                    e.Graphics.Smooth();
                    // The clip is restored before Inside is filled; otherwise the exclusion would
                    // also block the box fill.
                    e.Graphics.RestoreState();
                    e.Graphics.FillFlatRectangle(ArtColors.InfoBrush, Inside);
                    int TotalHeight = 0;
                    if (!MyTitle.IsEmpty)
                    {
                        TotalHeight++;
                        Art.RenderText(e.Graphics, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), ArtColors.TextBrush, Inside.Left + 2, this.Bounds.Top + 2 + 1, 250, CustomValues.HAligns.Left, true);
                        TotalHeight += (int)MyTitleSize.Height;
                    }
                    if (!MyText.IsEmpty)
                    {
                        // The text's vertical offset is TotalHeight (1 plus the title height when
                        // a title exists), which places it under the title as in Measure.
                        Art.RenderText(e.Graphics, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), ArtColors.TextBrush, Inside.Left + 2, Inside.Top + 2 + TotalHeight, 250, CustomValues.HAligns.Left, true);
                    }
                }
            }
        }
    }
}
