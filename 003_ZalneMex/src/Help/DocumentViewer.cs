/*
 * Shows one help page as a vertical stack of items on a zoomable canvas and turns mouse input on
 * those items into hover highlights and clicks. Refresh measures every item at the current zoom
 * and sizes the control. OnMouseMove and OnRender then walk the same items with the same
 * zoom-scaled top margin, stacking each item's Height. OnMouseMove sets OverItem, which sets the
 * cursor and repaints. A press is recorded on mouse down and turned into a Click on mouse up. The
 * zoom is clamped, stored in the software settings and restored by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex.Controls;

namespace ZalneMex.Help {
    /// <summary>
    /// A render control that draws the current IHelpPage and lets the user click its buttons, grids
    /// and text.
    /// </summary>
    class DocumentViewer : ZalneMex.Render.RenderControl, IScrollControl {
    	/// <summary>
    	/// Page whose items are laid out and drawn; while null, nothing is hit-tested or drawn
    	/// beyond the background.
    	/// </summary>
    	IHelpPage MyPage;
        /// <summary>
        /// True between an accepted mouse down and the next mouse up; it freezes hover tracking so
        /// the pressed item stays the click target.
        /// </summary>
        bool MyPressed;
        /// <summary>
        /// Item under the pointer, or null; it is only ever set to an item whose Clickable is not
        /// None.
        /// </summary>
        IHelpPageItem MyOverItem;
        /// <summary>
        /// Zoom as a percentage, kept between 40 and 200 by the Zoom setter.
        /// </summary>
        int MyZoom = 100;
        List<String> MySearchWords = new List<string>();

        public DocumentViewer() {
            // Going through the property clamps the stored value. Here Parent is still null, so
            // the Refresh it may trigger does no layout.
            Zoom = SoftwareSettings.GetInteger("HelpZoom", 100);
            this.Selectable = true;
            // The handler repaints the whole viewer whenever any cached image finishes loading.
            ZalneMex.Utilities.ImageCache.OnImageLoaded += OnVideoImageLoaded;
        }

        /// <summary>
        /// The Url is ignored. When called off the UI thread, Invalidate is marshalled through
        /// Invoke, and any exception from invoking or repainting is swallowed so the event source
        /// does not see it.
        /// </summary>
        void OnVideoImageLoaded(string Url) {
            try {
                if (InvokeRequired) {
                    this.Invoke(new VEmpty(this.Invalidate));
                } else {
                    this.Invalidate();
                }
            }
            catch { }
        }
        /// <summary>
        /// The setter repaints so the new words are passed to every item's Render. Changing the
        /// returned list in place does not repaint.
        /// </summary>
        public List<String> SearchWords { get { return MySearchWords; } set { MySearchWords = value; Invalidate(); } }
        
        /// <summary>
        /// OverItem is whatever the last OnMouseMove found. A left press on a Text item is not
        /// recorded, but any other clickable item, or any right press, is.
        /// </summary>
        public override void OnMouseDown(ZalneMex.Render.RenderMouseEvent e) {
            Focus();
            if (OverItem != null) {
                if (OverItem.Clickable != ClickableTypes.Text || e.Button == ZalneMex.Render.MouseButtons.Right) {
                    this.Pressed = true;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// A click fires only after a recorded press. The button rule is checked again with the
        /// release button, and the item gets the release location.
        /// </summary>
        public override void OnMouseUp(ZalneMex.Render.RenderMouseEvent e) {
            if (Pressed) {
                this.Pressed = false;
                if (OverItem != null) {
                    if (OverItem.Clickable != ClickableTypes.Text || e.Button == ZalneMex.Render.MouseButtons.Right) {
                        OverItem.Click(this, e.Location);
                    }
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// Hit test: item i covers Y strictly between its top H and H + Height. For example, at
        /// zoom 150 the margin is 45, so a first item of height 20 is hit for Y 46 to 64. Points on
        /// an edge, in the margins or below the last item leave OverItem unchanged.
        /// </summary>
        public override void OnMouseMove(ZalneMex.Render.RenderMouseEvent e) {
            if (MyPage != null && !Pressed) {
                IHelpPageItem W;
                // This local scale factor hides the Zoom property: 100 percent gives 1.0.
                float Zoom = (float)(this.Zoom) / 100.0f;
                int Margin = (int)(30.0f * Zoom);
                int H = Margin;
                for (int i = 0; i < MyPage.Count; i++) {
                    W = (IHelpPageItem)(MyPage[i]);
                    if (e.Y > H && e.Y < H + W.Height) {
                        if (W.Clickable != ClickableTypes.None) {
                            OverItem = W;
                            return;
                        } else {
                            OverItem = null;
                            return;
                        }
                    }
                    H += W.Height;
                }
            }
        }
        /// <summary>
        /// While pressed, the hover is kept so a release outside the control can still click the
        /// item.
        /// </summary>
        public override void OnMouseLeave() {
            if (!Pressed) {
                if (OverItem != null) {
                    OverItem = null;
                }
            }
        }

        bool Pressed {
            get { return MyPressed; }
            set { MyPressed = value; }
        }
        /// <summary>
        /// The setter acts only on a real change: it repaints, then shows a hand for Button and
        /// Grid, an I-beam for any other clickable type and an arrow for none.
        /// </summary>
        IHelpPageItem OverItem {
            get { return MyOverItem; }
            set { 
                if (MyOverItem != value) {
                    MyOverItem = value;
                    this.Invalidate();
                    if (MyOverItem == null) {
                        this.Cursor = ZalneMex.Render.RenderCursor.Arrow;
                    } else if (MyOverItem.Clickable == ClickableTypes.Button || MyOverItem.Clickable == ClickableTypes.Grid) {
                        this.Cursor = ZalneMex.Render.RenderCursor.Hand;
                    } else {
                        this.Cursor = ZalneMex.Render.RenderCursor.IBeam;
                    }
                }
            }
        }
        /// <summary>
        /// Values outside 40 to 200 are clamped, so 250 becomes 200. Only a real change is saved to
        /// settings and triggers relayout and repaint.
        /// </summary>
        public int Zoom {
            get { return MyZoom; }
            set {
                if (value < 40) {
                    value = 40;
                } else if (value > 200) { 
                    value = 200;
                }
                if (MyZoom != value) {
                    MyZoom = value;
                    SoftwareSettings.SetInteger("HelpZoom", MyZoom);
                    SoftwareSettings.Save();
                    this.Refresh();
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Form rendering is switched off while the page is swapped and re-measured, and switched
        /// back on afterwards.
        /// </summary>
        public IHelpPage Page {
            get { return MyPage; } 
            set {
                if (MyPage != value) {
                    ZalneMex.Render.RenderForm F = this.FindForm();
                    if (F != null) {
                        F.Rendering = false;
                    }
                    MyPage = value;
                    this.Refresh();
                    Focus();
                    this.Invalidate();
                    if (F != null) {
                        F.Rendering = true;
                    }
                }
            }
        }
        /// <summary>
        /// Layout is skipped until there is a parent at least 21 pixels wide.
        /// </summary>
        public override void Refresh() {
            if (this.Parent != null && this.Parent.Width > 20) {
                Refresh(this.Parent.Width, this.Parent.Height);
            }
        }
        public void Refresh(int NewParentWidth, int NewParentHeight) {
            if (this.Parent != null && NewParentWidth > 20) {
                int NewWidth = NewParentWidth;
                float Zoom = (float)(this.Zoom) / 100.0f;
                // The page is never narrower than 600 pixels times the zoom. At zoom 50 and a
                // parent 250 wide, the width becomes 300.
                if (NewWidth < 600.0f * Zoom) {
                    NewWidth = (int)(600.0f * Zoom);
                }
                int NewHeight = 0;
                if (MyPage != null) {
                    IHelpPageItem W;
                    // A graphics object is created only for measuring and is disposed after the
                    // loop.
                    ZalneMex.Render.RenderGraphics g = this.CreateGraphics();
                    int Margin = (int)(30.0f * Zoom);
                    int H = Margin;
                    for (int i = 0; i < MyPage.Count; i++) {
                        W = (IHelpPageItem)(MyPage[i]);
                        // Each item is measured for the width left between the two margins.
                        W.Measure(g, NewWidth - Margin - Margin, Zoom, false);
                        H += W.Height;
                    }
                    g.Dispose();
                    // The content height is the items plus a margin at the top and bottom. At zoom
                    // 100, items totalling 500 give 560. In a parent 700 high, the parent height
                    // wins; otherwise the content height is used.
                    NewHeight = H + Margin;
                    if (NewHeight < NewParentHeight) {
                        NewHeight = NewParentHeight;
                    } else {
                        NewParentHeight = NewHeight;
                    }
                    
                }
                // The control is never shorter than 400 pixels, even without a page.
                if (NewParentHeight < 400) {
                    NewParentHeight = 400;
                }
                this.Size = new System.Drawing.Size(NewWidth, NewParentHeight);
            }
        }

        public override void OnRender(ZalneMex.Render.RenderEvent e) {
            e.Graphics.Rough();
            // The workspace colour fills the whole control, then the page is filled inset by
            // Shadows, which is 10 pixels at zoom 100.
            e.Graphics.FillRectangle(Utilities.ArtColors.AppWorkspaceBrush, new System.Drawing.Rectangle(0, 0, Width, Height));
            float Zoom = (float)(this.Zoom) / 100.0f;
            int Shadows = (int)(10.0f * Zoom);
            e.Graphics.FillRectangle(ZalneMex.Utilities.ArtColors.InputBrush, Shadows, Shadows, Width - Shadows - Shadows, Height - Shadows - Shadows);
            // The shadow is made of thin strips 2 pixels times the zoom: along the top and left
            // edges, plus doubled strips along the right and bottom edges of the inset page.
            ZalneMex.Render.RenderPath P = new ZalneMex.Render.RenderPath();
            int SmallShadow = (int)(2.0f * Zoom);
            P.AddRectangle(new System.Drawing.Rectangle(0, 0, Width, SmallShadow));
            P.AddRectangle(new System.Drawing.Rectangle(0, SmallShadow, SmallShadow, Height - SmallShadow));
            P.AddRectangle(new System.Drawing.Rectangle(Width - Shadows, Shadows + SmallShadow + SmallShadow, SmallShadow + SmallShadow, Height - Shadows - Shadows));
            P.AddRectangle(new System.Drawing.Rectangle(Shadows + SmallShadow + SmallShadow, Height - Shadows, Width - Shadows - Shadows - SmallShadow - SmallShadow, SmallShadow + SmallShadow));
            e.Graphics.FillPath(ZalneMex.Utilities.ArtColors.ShadowBrush, P);
            int Margin = (int)(30.0f * Zoom);
            int H = Margin;
            // The background and shadow are drawn in Rough mode; the items are drawn after
            // switching to Smooth.
            e.Graphics.Smooth();
            if (MyPage != null) {
                for (int i = 0; i < MyPage.Count; i++) {
                    IHelpPageItem W = (IHelpPageItem)(MyPage[i]);
                    // A hovered Button item gets a flat button drawn behind it, in the pressed
                    // state while the mouse is held. Its box starts 5 unscaled pixels above and
                    // left of the item and is 10 pixels wider.
                    if (OverItem == W && OverItem.Clickable == ClickableTypes.Button) {
                        if (Pressed) {
                            Utilities.Art.DrawFlatButton(e.Graphics, new System.Drawing.Rectangle(Margin - 5, H - 5, Width - Margin - Margin + 10, W.Height), ZalneMex.Render.PushButtonState.Pressed);
                        } else {
                            Utilities.Art.DrawFlatButton(e.Graphics, new System.Drawing.Rectangle(Margin - 5, H - 5, Width - Margin - Margin + 10, W.Height), ZalneMex.Render.PushButtonState.Focus);
                        }
                    }
                    // Each item draws itself at the current top, told whether it is hovered or
                    // pressed and which search words to mark.
                    W.Render(e.Graphics, Margin, H, Width - Margin - Margin, Zoom, OverItem == W, OverItem == W && Pressed, false, MySearchWords);
                    H += W.Height;
                }
            }
        }
    }
}
