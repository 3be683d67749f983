/*
 * Lays out and paints a grid of images from an ImageGrid model inside a rendered control, with an
 * optional fill, a border and one scroll bar. OnResize and DrawGridImage take the same steps to
 * shrink the area: half the border width twice, then padding plus one pixel, then room for the
 * scroll bar. They also wrap images by the same rule, so the scroll range OnResize sets matches
 * what OnRender later draws. The arrange type decides which axis the single ScrollPlus scrolls.
 * Its Value shifts the drawing origin, and each change of that value repaints the control.
 */
using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.CustomValues;
using DalraNia.Animation;

namespace DalraNia.Controls {
    internal class ImageGridViewer : RenderControl {
        private string MyScriptId;

        /// <summary>
        /// This scroll bar is created for every arrange type but only added as a child in the
        /// scroll modes. In Vertical and Horizontal modes OnResize still sets its Maximum, and
        /// DrawGridImage still subtracts its Value.
        /// </summary>
        private ScrollPlus MyScroll = new ScrollPlus();
        private ImageGrid MyImageGrid;
        private Library MyLibrary;
        // Canvas related
        private double MyZoomY = 1.0;
        private double MyOpacity = 100.0;

        public ImageGridViewer(ImageGrid NewImageGrid, Library NewLibrary) {
            MyLibrary = NewLibrary;
            MyImageGrid = NewImageGrid;
            // Only the two scroll modes get an interactive bar, and subscribing here makes each
            // change of its value repaint the grid.
            if (NewImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll || NewImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                Controls.Add(MyScroll);
                MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
            }
        }

        #region Canvas interface

        public double ZoomY {
            get {
                return MyZoomY;
            }
            set {
                // When the model doesn't scale image size, zoom is pinned at 1.0. Border width,
                // padding, image size and spacing are all multiplied by ZoomY, so they stay
                // unscaled too.
                if (MyImageGrid.ScaleImageSize)
                    MyZoomY = value;
                else
                    MyZoomY = 1.0;
            }
        }

        public double Opacity {
            get {
                return MyOpacity;
            }
            set {
                MyOpacity = value;
            }
        }

        #endregion

        void MyScroll_OnValueChanged(object Value) {
            Invalidate();
        }

        public string ScriptId {
            get { return MyScriptId; }
            set { MyScriptId = value; }
        }

        /// <summary>
        /// Returns 0 and ignores writes when the arrange type runs along the other axis. For
        /// example, in VerticalScroll ScrollX reads 0 while ScrollY reads the bar's Value.
        /// </summary>
        public int ScrollX {
            get {
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll)
                    return MyScroll.Value;
                else
                    return 0;
            }
            set {
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll) {
                    MyScroll.Value = value;
                }
            }
        }

        public int ScrollY {
            get {
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll)
                    return MyScroll.Value;
                else
                    return 0;
            }
            set {
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                    MyScroll.Value = value;
                }
            }
        }

        /// <summary>
        /// Recomputes the scroll range by running the layout without drawing anything. Only
        /// MyScroll's bounds, range and visibility change here.
        /// </summary>
        protected override void OnResize() {
            if (Width > 0 && Height > 0) {
                Rectangle Bounds = new Rectangle(0, 0, Width, Height);
                Rectangle TextArea = Bounds;
                int Thick = 0;
                if (MyImageGrid.BorderType != BorderTypes.None) {
                    // Thick is half the stroke width, because the pen is centred on the path.
                    // BorderWidth 4 at zoom 1.5 gives a 6-pixel pen and Thick = round(3.0) = 3.
                    Thick = (int)Math.Round(ZoomY * MyImageGrid.BorderWidth * 0.5);
                    TextArea = new Rectangle(TextArea.Left + Thick, TextArea.Top + Thick, TextArea.Width - Thick - Thick, TextArea.Height - Thick - Thick);
                }

                // This second inset copies OnRender, which insets once to place the border path
                // and again after stroking it, so both methods measure the same inner area.
                if (MyImageGrid.BorderType != BorderTypes.None) {
                    TextArea = new Rectangle(TextArea.Left + Thick, TextArea.Top + Thick, TextArea.Width - Thick - Thick, TextArea.Height - Thick - Thick);
                }

                int Indent = (int)Math.Round(MyImageGrid.Padding * ZoomY);
                // Applies the same padding-plus-one-pixel inset as DrawGridImage. Padding 5 at
                // zoom 1 moves the left and top in by 6 and takes 11 off the width and height.
                TextArea = new Rectangle(TextArea.Left + 1 + Indent, TextArea.Top + 1 + Indent, TextArea.Width - 1 - Indent - Indent, TextArea.Height - 1 - Indent - Indent);

                int MaxRight = 0;
                int MaxBottom = 0;

                ImageList MyImages = MyImageGrid.ImageList;
                if (MyImages.Count > 0) {
                    // Positions here start from zero rather than from the area's corner, because
                    // only the extents MaxRight and MaxBottom are used.
                    int CurrentX = 0;
                    int CurrentY = 0;

                    Rectangle CurrentRect;
                    int ImageWidth = (int)Math.Round(MyImageGrid.ImageWidth * ZoomY);
                    int ImageHeight = (int)Math.Round(MyImageGrid.ImageHeight * ZoomY);
                    int ImageSpacing = (int)Math.Round(MyImageGrid.ImageSpacing * ZoomY);

                    // Leave space for the scroll bar as DrawGridImage does.
                    Rectangle LayoutArea = WithoutScrollBar(TextArea);

                    for (int i = 0; i < MyImages.Count; i++) {
                        CurrentRect = new Rectangle(CurrentX, CurrentY, ImageWidth, ImageHeight);

                        if (CurrentRect.Right > MaxRight)
                            MaxRight = CurrentRect.Right;
                        if (CurrentRect.Bottom > MaxBottom)
                            MaxBottom = CurrentRect.Bottom;

                        if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                            CurrentX += ImageWidth + ImageSpacing;
                            // A row wraps once the next image would not fit. With a layout width
                            // of 200, ImageWidth 50 and spacing 10, images land at 0, 60 and 120;
                            // then 180 > 150 wraps, so three fit per row.
                            if (CurrentX > LayoutArea.Width - ImageWidth) {
                                CurrentX = 0;
                                CurrentY += ImageHeight + ImageSpacing;
                            }
                        } else {
                            CurrentY += ImageHeight + ImageSpacing;
                            // Horizontal modes fill columns from top to bottom, using the same
                            // test on height.
                            if (CurrentY > LayoutArea.Height - ImageHeight) {
                                CurrentY = 0;
                                CurrentX += ImageWidth + ImageSpacing;
                            }
                        }
                    }
                }

                if (MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                    int ScrollWidth = Tools.VScrollWidth;
                    MyScroll.Bounds = new Rectangle(TextArea.Right - ScrollWidth, TextArea.Top, ScrollWidth, TextArea.Height);
                    // Maximum is the overflow beyond the padded height: a content bottom of 500 in
                    // a 300-high area gives a range of 200. Without overflow the range is zero and
                    // the bar is hidden.
                    if (MaxBottom > TextArea.Height) {
                        MyScroll.Maximum = MaxBottom - TextArea.Height;
                        MyScroll.Visible = true;
                    } else {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                } else if (MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll) {
                    int ScrollHeight = Tools.HScrollHeight;
                    MyScroll.Bounds = new Rectangle(TextArea.Left, TextArea.Bottom - ScrollHeight, TextArea.Width, ScrollHeight);
                    if (MaxRight > TextArea.Width) {
                        MyScroll.Maximum = MaxRight - TextArea.Width;
                        MyScroll.Visible = true;
                    } else {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                }

                // The non-scroll modes compute the same range as the scroll modes but keep the bar
                // hidden in both branches.
                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical) {
                    if (MaxBottom > TextArea.Height) {
                        MyScroll.Maximum = MaxBottom - TextArea.Height;
                        MyScroll.Visible = false;
                    } else {
                        MyScroll.Maximum = 0;
                        MyScroll.Visible = false;
                    }
                } else
                    if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal) {
                        if (MaxRight > TextArea.Width) {
                            MyScroll.Maximum = MaxRight - TextArea.Width;
                            MyScroll.Visible = false;
                        } else {
                            MyScroll.Maximum = 0;
                            MyScroll.Visible = false;
                        }
                    }
            }
        }

        public override void OnRender(RenderEvent e) {
            if (Width > 0 && Height > 0) {
                // State is saved before clipping, so RestoreState at the end drops this clip along
                // with anything set during drawing.
                e.Graphics.SaveState();

                Rectangle Bounds = new Rectangle(0, 0, Width, Height);
                e.Graphics.ClipRectangle(Bounds, GraphicsClipTypes.Intersect);

                Rectangle TextArea = Bounds;
                int Thick = 0;
                if (MyImageGrid.BorderType != BorderTypes.None) {
                    Thick = (int)Math.Round(ZoomY * MyImageGrid.BorderWidth * 0.5);
                    TextArea = new Rectangle(TextArea.Left + Thick, TextArea.Top + Thick, TextArea.Width - Thick - Thick, TextArea.Height - Thick - Thick);
                }

                // The path traces the top edge, then the bottom edge from right to left, and is
                // closed. The fill and the border stroke both use this closed figure.
                RenderPath MyPath = new RenderPath();
                MyPath.AddLine(TextArea.Left, TextArea.Top, TextArea.Right, TextArea.Top);
                MyPath.AddLine(TextArea.Right, TextArea.Bottom, TextArea.Left, TextArea.Bottom);
                MyPath.CloseAllFigures();

                // Only Solid creates a brush. Any other fill type leaves Brush null, and nothing
                // is filled.
                if (MyImageGrid.FillType != BasicFillTypes.None) {
                    RenderBrush Brush = null;
                    switch (MyImageGrid.FillType) {
                        case BasicFillTypes.Solid:
                            Brush = new RenderBrush(MyImageGrid.Color);
                            break;
                    }
                    if (Brush != null) {
                        e.Graphics.FillPath(Brush, MyPath);
                        Brush.Dispose();
                    }
                }

                if (MyImageGrid.BorderType != BorderTypes.None) {
                    // The pen uses the full zoomed border width, of which Thick is half. Border
                    // types other than Dotted and Dashed keep the pen's default dash style.
                    RenderPen Pen = new RenderPen(MyImageGrid.BorderColor, (float)ZoomY * MyImageGrid.BorderWidth);
                    switch (MyImageGrid.BorderType) {
                        case BorderTypes.Dotted: Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot; break;
                        case BorderTypes.Dashed: Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash; break;
                    }
                    e.Graphics.DrawPath(Pen, MyPath);
                    Pen.Dispose();

                    // Inset once more so the images sit inside the stroke's inner edge.
                    TextArea = new Rectangle(TextArea.Left + Thick, TextArea.Top + Thick, TextArea.Width - Thick - Thick, TextArea.Height - Thick - Thick);
                }
                // DrawGridImage receives the area inside the border and applies the padding and
                // scroll-bar room itself.
                if (MyImageGrid.ImageList.Count > 0) {
                    DrawGridImage(e.Graphics, TextArea);
                }
                e.Graphics.RestoreState();
            }
            // This call sits outside the size check, so it runs even when the control has no width
            // or height.
            base.OnRender(e);
        }

        /// <summary>
        /// Shrinks a box by the scroll bar's thickness on the scrolling side, whether or not the
        /// bar is visible. It then clamps width and height at zero, so a box smaller than the bar
        /// becomes empty instead of negative.
        /// </summary>
        private Rectangle WithoutScrollBar(Rectangle Box) {
            if (MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                int ScrollWidth = Tools.VScrollWidth;
                Box = new Rectangle(Box.Left, Box.Top, Box.Width - ScrollWidth, Box.Height);
            } else if (MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll) {
                int ScrollHeight = Tools.HScrollHeight;
                Box = new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height - ScrollHeight);
            }

            if (Box.Width < 0)
                Box.Width = 0;
            if (Box.Height < 0)
                Box.Height = 0;
            return Box;
        }

        /// <summary>
        /// Draws only images whose cell intersects the visible box, so cells scrolled out of view
        /// are neither fetched nor drawn.
        /// </summary>
        private void DrawGridImage(RenderGraphics Canvas, Rectangle Box) {
            int Indent = (int)Math.Round(MyImageGrid.Padding * ZoomY);

            // FullBox keeps the area before padding; each image is clipped to it again, nested
            // inside the clip to Box.
            Rectangle FullBox = Box;
            Box = new Rectangle(Box.Left + 1 + Indent, Box.Top + 1 + Indent, Box.Width - 1 - Indent - Indent, Box.Height - 1 - Indent - Indent);

            Box = WithoutScrollBar(Box);

            ImageList MyImages = MyImageGrid.ImageList;

            Canvas.SaveState();
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
            if (MyImages.Count > 0) {
                int CurrentX = Box.Left;
                int CurrentY = Box.Top;

                if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                    // Scrolling moves the grid's origin against the scroll direction. Value 120 in
                    // a vertical mode starts the first row 120 pixels above the box's top.
                    CurrentY -= MyScroll.Value;
                } else if (MyImageGrid.ArrangeType == GridArrangeTypes.Horizontal || MyImageGrid.ArrangeType == GridArrangeTypes.HorizontalScroll) {
                    CurrentX -= MyScroll.Value;
                }
                Rectangle CurrentRect;
                int ImageWidth = (int)Math.Round(MyImageGrid.ImageWidth * ZoomY);
                int ImageHeight = (int)Math.Round(MyImageGrid.ImageHeight * ZoomY);
                int ImageSpacing = (int)Math.Round(MyImageGrid.ImageSpacing * ZoomY);

                for (int i = 0; i < MyImages.Count; i++) {
                    CurrentRect = new Rectangle(CurrentX, CurrentY, ImageWidth, ImageHeight);
                    if (CurrentRect.IntersectsWith(Box)) {
                        // Images are fetched by index, so the cell order follows ImageList order.
                        RenderImage CurImg = Sprite.GetImage(MyImageGrid, MyLibrary, i);
                        Canvas.SaveState();
                        Canvas.ClipRectangle(FullBox, GraphicsClipTypes.Intersect);
                        Sprite.DrawImage(Canvas, CurImg, CurrentRect, MyImageGrid.ImageScale, 1);
                        Canvas.RestoreState();
                    }
                    if (MyImageGrid.ArrangeType == GridArrangeTypes.Vertical || MyImageGrid.ArrangeType == GridArrangeTypes.VerticalScroll) {
                        CurrentX += ImageWidth + ImageSpacing;
                        // This is the same wrap test as in OnResize, in absolute coordinates:
                        // subtracting Box.Left from both sides gives the relative form.
                        if (CurrentX > Box.Right - ImageWidth) {
                            CurrentX = Box.Left;
                            CurrentY += ImageHeight + ImageSpacing;
                        }
                    } else {
                        CurrentY += ImageHeight + ImageSpacing;
                        if (CurrentY > Box.Bottom - ImageHeight) {
                            CurrentY = Box.Top;
                            CurrentX += ImageWidth + ImageSpacing;
                        }
                    }
                }
            }
            Canvas.RestoreState();
        }
    }
}
