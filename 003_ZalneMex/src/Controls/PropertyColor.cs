using System.Drawing;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Property row: a name on the left and a colour swatch; a click opens ColorForm, and OnChanged
    /// fires only when the dialog returns OK with another colour.
    /// </summary>
    public class PropertyColor : RenderControl, PropertyInput
    {
        /// <summary>
        /// Raised only from the dialog path with the row as argument; setting Value in code never
        /// raises it.
        /// </summary>
        public event VObject OnChanged;
        Color MyValue = Color.Black;
        bool MyOver;
        public bool AllowAlpha;
        PushButton MyMore = new PushButton();
        PropertyName MyName = new PropertyName();

        public PropertyColor()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            Height = Art.PropertySmallHeight;
            // DalreTo and Art events are static, so Dispose must remove these handlers or the row
            // stays referenced and keeps reacting after disposal.
            DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertySmallHeight;
        }

        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }

        public LangText Help
        {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }

        public LangText Name
        {
            get { return MyName.Text; }
            set { MyName.Text = value; }
        }

        public Color Value
        {
            get { return MyValue; }
            set
            {
                MyValue = value;
                Invalidate();
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyMore.Focus();
            base.OnMouseDown(e);
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // A release anywhere right of the 125-pixel name column, within the row height, opens
            // the dialog just as the button does. The top pixel row (Y = 0) is excluded.
            if (e.X > 125 && e.Y > 0 && e.Y < Height)
            {
                MyMore_Click(null);
            }
            base.OnMouseUp(e);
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

        void MyMore_Click(object Value)
        {
            // The dialog starts from the current colour.
            ColorForm F = ColorForm.Create(MyValue);
            F.AllowAlpha = AllowAlpha;
            // OK with an unchanged colour leaves the value alone and raises nothing.
            if (F.ShowDialog(Controls.HostControl) == DialogResult.OK && F.Color != MyValue)
            {
                MyValue = F.Color;
                Invalidate();
                if (OnChanged != null)
                {
                    OnChanged(this);
                }
            }
        }

        protected override void OnResize()
        {
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            // The button is a square of side Height - 4, two pixels from the top, and its right
            // edge lands exactly on Width.
            MyMore.Bounds = new Rectangle(Width - Height + 4, 2, Height - 4, Height - 4);
        }

        public override void OnRender(RenderEvent e)
        {
            // Ends one pixel before the button. For example, with Width 300 and Height 24, the box
            // spans 125 to 278 and the button starts at 280.
            Rectangle R = new Rectangle(125, 0, Width - 125 + 3 - Height, Height - 1);
            Art.FillRoundRectangle(e.Graphics, MyOver ? ArtColors.OverBrush : ArtColors.InputBrush, R, 0.1f);
            Rectangle Swatch = new Rectangle(R.Left + 3, R.Top + 3, R.Width - 6, R.Height - 6);
            // The hatch is drawn only under translucent colours, so it shows through; an opaque
            // fill would cover it anyway.
            if (MyValue.A < 255)
            {
                RenderBrush Hatch = new RenderBrush(System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal, RenderColors.White, RenderColors.Black);
                e.Graphics.FillRectangle(Hatch, Swatch);
                Hatch.Dispose();
            }
            RenderBrush Brush = new RenderBrush(MyValue);
            e.Graphics.FillRectangle(Brush, Swatch);
            Brush.Dispose();
            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, Swatch);
            base.OnRender(e);
        }
    }
}
