namespace ZalneMex.Controls
{
    using ZalneMex.Menus;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// Popup that shows a RenderMenuList inside a scrolling holder, the same way PopupCombo shows
    /// its combo list.
    /// </summary>
    public class PopupMenu : RenderPopup
    {
        private RenderMenuList MyList = new RenderMenuList();
        private PopupControlHolder MyHolder = new PopupControlHolder();

        public PopupMenu()
        {
            this.Control = this.MyHolder;
            this.MyHolder.Control = this.MyList;
        }

        public void AddItem(RenderMenuItem NewItem)
        {
            this.MyList.AddItem(NewItem);
        }

        public void Clear()
        {
            this.MyList.Clear();
        }

        public int Count
        {
            get
            {
                return this.MyList.Count;
            }
        }

        public RenderMenuItem this[int Index]
        {
            get
            {
                return this.MyList[Index];
            }
        }

        /// <summary>
        /// Wide enough for the widest visible row: icon, text, 26 pixels of padding and the 90
        /// pixel shortcut column that RenderMenuItem.Render keeps, plus the 19 pixels of chrome.
        /// </summary>
        public override int PreferredWidth
        {
            get
            {
                int Widest = 100;
                RenderFont Font = Art.GetFont(Art.TextHeight * 0.9f);
                RenderGraphics Canvas = new RenderGraphics(Graphics.FromImage(new Bitmap(1, 1)));
                for (int i = 0; i < this.MyList.Count; i++)
                {
                    if (this.MyList[i].Visible)
                    {
                        int TextWidth = (int) Canvas.MeasureString((string) this.MyList[i].Text, Font, 2000, Art.SFormat).Width;
                        Widest = Math.Max(Widest, (int) (Art.MenuItemHeight * 0.75) + 4 + TextWidth + 26 + 90);
                    }
                }
                Canvas.Dispose();
                return Widest + 2 + 2 + 3 + 12;
            }
        }

        public override int PreferredHeight
        {
            get
            {
                return (this.MyHolder.GetPreferredHeight(this.PreferredWidth) + 2) + 2 + 3 + 12;
            }
        }

        protected override void OnResize()
        {
            // The same 19 pixels of chrome as PopupCombo.
            this.MyHolder.Bounds = new Rectangle(5, 5, ((this.Width - 3) - 12) - 2 - 2, ((this.Height - 3) - 12) - 2 - 2);
        }
    }
}
