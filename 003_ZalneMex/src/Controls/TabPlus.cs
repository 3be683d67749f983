namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Tab headers in a strip Art.PanelTitleHeight tall, with the selected page shown below them.
    /// </summary>
    public class TabPlus : RenderControl
    {
        private List<TabPagePlus> MyPages = new List<TabPagePlus>();
        private int MySelectedIndex = -1;
        private int MyOver = -1;
        public event VObject OnSelectedIndexChanged;

        public TabPlus()
        {
            this.Selectable = true;
            // Both handlers stay subscribed to these static events after the tab is gone.
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(this.OnResize);
        }

        /// <summary>
        /// Tab widths follow text length, so new text needs a new layout as well as a repaint.
        /// </summary>
        private void DalreTo_OnLanguageChanged()
        {
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                this.MyPages[i].Text.Refresh();
            }
            this.OnResize();
        }

        public void AddPage(LangText NewText, string NewId, RenderControl NewPage)
        {
            this.MyPages.Add(new TabPagePlus(NewText, NewId, NewPage));
            this.Controls.Add(NewPage);
            // The first page added becomes the selection; later pages keep the current one.
            if (this.MySelectedIndex < 0)
            {
                this.MySelectedIndex = 0;
            }
            // Called on every add so the new page is hidden unless it is the selected one.
            this.SelectPage();
            this.OnResize();
        }

        public int Count
        {
            get { return this.MyPages.Count; }
        }

        public TabPagePlus this[int Index]
        {
            get { return this.MyPages[Index]; }
        }

        public int SelectedIndex
        {
            get { return this.MySelectedIndex; }
            set
            {
                // The same index or one out of range is ignored and raises no event. AddPage
                // changes the selection without the event.
                if (value != this.MySelectedIndex && value >= 0 && value < this.MyPages.Count)
                {
                    this.MySelectedIndex = value;
                    this.SelectPage();
                    if (this.OnSelectedIndexChanged != null)
                    {
                        this.OnSelectedIndexChanged(this);
                    }
                }
            }
        }

        public string SelectedId
        {
            // Null only while no page has been added.
            get { return this.MySelectedIndex >= 0 ? this.MyPages[this.MySelectedIndex].Id : null; }
        }

        /// <summary>
        /// Shows the selected page and hides the others.
        /// </summary>
        public void SelectPage()
        {
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                this.MyPages[i].Control.Visible = i == this.MySelectedIndex;
            }
            this.Invalidate();
        }

        private int TabWidth(TabPagePlus Page)
        {
            // Estimates 0.6 of the text height per character plus four gaps, e.g. 10 characters,
            // TextHeight 20 and Gap 4 give 120 + 16 = 136. Null text counts as empty.
            return (int) (((string) Page.Text ?? "").Length * Art.TextHeight * 0.6f) + Art.Gap * 4;
        }

        /// <summary>
        /// The width all tab headers need side by side.
        /// </summary>
        public int FindTabWidth()
        {
            int Width = 0;
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                Width += this.TabWidth(this.MyPages[i]);
            }
            return Width;
        }

        protected override void OnResize()
        {
            int H = Art.PanelTitleHeight;
            int X = 0;
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                int W = this.TabWidth(this.MyPages[i]);
                // Headers run left to right in page order with no wrapping. FindTabWidth gives
                // their total width.
                this.MyPages[i].Bounds = new Rectangle(X, 0, W, H);
                X += W;
                // Every page gets the whole area below the strip. The height is held at 0 when the
                // control is shorter than the strip.
                this.MyPages[i].Control.Bounds = new Rectangle(0, H, this.Width, Math.Max(this.Height - H, 0));
            }
            this.Invalidate();
        }

        private int HitTab(Point P)
        {
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                if (this.MyPages[i].Bounds.Contains(P))
                {
                    return i;
                }
            }
            return -1;
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            int Index = this.HitTab(e.Location);
            if (Index >= 0)
            {
                this.Focus();
                this.SelectedIndex = Index;
            }
        }

        public override void OnMouseMove(RenderMouseEvent e)
        {
            int Index = this.HitTab(e.Location);
            // Cursor and repaint change only when the hovered tab changes, not on every move.
            if (Index != this.MyOver)
            {
                this.MyOver = Index;
                this.Cursor = Index >= 0 ? RenderCursor.Hand : RenderCursor.Default;
                this.Invalidate();
            }
        }

        public override void OnMouseLeave()
        {
            this.MyOver = -1;
            this.Invalidate();
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            if (this.Focused && (keyData.IsLeft || keyData.IsRight))
            {
                // Left adds Count-1 instead of subtracting 1 so the remainder never goes negative:
                // with 3 pages at index 0, Left gives (0+2)%3 = 2. Max avoids a division by zero
                // when there are no pages, and the setter then rejects the result.
                this.SelectedIndex = (this.MySelectedIndex + (keyData.IsLeft ? this.MyPages.Count - 1 : 1)) % Math.Max(this.MyPages.Count, 1);
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        protected override void OnGotFocus()
        {
            this.Invalidate();
        }

        protected override void OnLostFocus()
        {
            this.Invalidate();
        }

        public override void OnRender(RenderEvent e)
        {
            for (int i = 0; i < this.MyPages.Count; i++)
            {
                Rectangle B = this.MyPages[i].Bounds;
                if (i == this.MySelectedIndex)
                {
                    // The selected tab shows as Focus while the control has focus, otherwise as
                    // Pressed.
                    Art.DrawButton(e.Graphics, B, this.Focused ? PushButtonState.Focus : PushButtonState.Pressed);
                }
                else if (i == this.MyOver)
                {
                    Art.DrawButton(e.Graphics, B, PushButtonState.Over);
                }
                Art.DrawTextInCenter(e.Graphics, (string) this.MyPages[i].Text, Art.TextHeight, ArtColors.GetTextBrush(i == this.MyOver, i == this.MySelectedIndex, !this.Enabled), B);
            }
            base.OnRender(e);
        }
    }
}
