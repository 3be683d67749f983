namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// Lays out equal cells in rows inside a ScrollControl; GridSize picks the cell size. Info and
    /// Error show a line of text above the cells.
    /// </summary>
    public class GridViewer : RenderControl, IScrollControl
    {
        private GridSizes MyGridSize = GridSizes.Symbol;
        private string MyInfo;
        private string MyError;

        public GridViewer()
        {
            this.IsSolid = true;
        }

        public void Add(RenderControl NewControl)
        {
            this.Controls.Add(NewControl);
        }

        public GridSizes GridSize
        {
            get { return this.MyGridSize; }
            // Changing the size only stores it; the cells keep their bounds until the next
            // Refresh.
            set { this.MyGridSize = value; }
        }

        public string Info
        {
            get { return this.MyInfo; }
            set
            {
                this.MyInfo = value;
                this.Refresh();
            }
        }

        public string Error
        {
            get { return this.MyError; }
            set
            {
                this.MyError = value;
                this.Refresh();
            }
        }

        private Size CellSize
        {
            get
            {
                // Cell sizes scale with the text height. With a text height of 16, Demo cells are
                // 224 x 192, EasingType cells are 128 x 128 and all others are 64 x 64.
                int T = (int) Art.TextHeight;
                switch (this.MyGridSize)
                {
                    case GridSizes.Demo:
                        return new Size(T * 14, T * 12);
                    case GridSizes.EasingType:
                        return new Size(T * 8, T * 8);
                    default:
                        return new Size(T * 4, T * 4);
                }
            }
        }

        private int TextTop
        {
            // The text band is two text heights tall, but only while Info or Error is set. Without
            // either, the cells start one gap from the top.
            get { return (this.MyInfo != null || this.MyError != null) ? (int) (Art.TextHeight * 2) : 0; }
        }

        public override void Refresh()
        {
            // Without a parent there is no width to wrap to, so only a repaint happens here.
            if (this.Parent != null)
            {
                this.Refresh(this.Parent.Width, this.Parent.Height);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Wraps the cells into as many columns as fit the parent width and sizes itself to them.
        /// </summary>
        public void Refresh(int NewParentWidth, int NewParentHeight)
        {
            Size Cell = this.CellSize;
            int Gap = Art.Gap;
            // There is always at least one column, even in a parent narrower than one cell. With a
            // width of 500, a gap of 8 and 64-pixel cells, this gives 492 / 72 = 6 columns.
            int Columns = Math.Max(1, (NewParentWidth - Gap) / (Cell.Width + Gap));
            int Top = this.TextTop + Gap;
            for (int i = 0; i < this.Controls.Count; i++)
            {
                this.Controls[i].Bounds = new Rectangle(Gap + (i % Columns) * (Cell.Width + Gap), Top + (i / Columns) * (Cell.Height + Gap), Cell.Width, Cell.Height);
            }
            // The row count rounds up, so 13 cells in 6 columns take 3 rows. With no cells it is
            // 0.
            int Rows = (this.Controls.Count + Columns - 1) / Columns;
            // The viewer never ends up smaller than its parent, so the background fills the view.
            // It is always at least one cell plus two gaps wide.
            this.Size = new Size(Math.Max(NewParentWidth, Gap + Cell.Width + Gap), Math.Max(NewParentHeight, Top + Rows * (Cell.Height + Gap)));
        }

        public override void OnRender(RenderEvent e)
        {
            e.Graphics.FillRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, this.Width, this.Height));
            // When both are set, Error is drawn and Info is not.
            if (this.MyError != null)
            {
                Art.DrawTextInCenter(e.Graphics, this.MyError, Art.TextHeight, IconColors.RedBrush, new Rectangle(0, 0, this.Width, this.TextTop));
            }
            else if (this.MyInfo != null)
            {
                Art.DrawTextInCenter(e.Graphics, this.MyInfo, Art.TextHeight, ArtColors.TextBrush, new Rectangle(0, 0, this.Width, this.TextTop));
            }
            base.OnRender(e);
        }
    }
}
