using System.Drawing;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Property row: a name on the left and the chosen symbol; a click opens SymbolForm, and
    /// OnChanged fires only when the dialog returns OK.
    /// </summary>
    class PropertySymbol : RenderControl, PropertyInput
    {
        /// <summary>
        /// Raised only from the dialog path; setting Value in code never raises it.
        /// </summary>
        public event VObject OnChanged;
        Symbols MyValue = Symbols.None;
        bool MyOver;
        PushButton MyMore = new PushButton();
        PropertyName MyName = new PropertyName();

        public PropertySymbol()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            Height = Art.PropertyMediumHeight;
            // These are static events, so Dispose must remove the handlers or the row keeps
            // reacting after disposal.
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
            Height = Art.PropertyMediumHeight;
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

        public Symbols Value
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
            // A release anywhere right of the name column, within the row height, acts like a
            // button click.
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
            // The dialog is not given the current symbol.
            SymbolForm F = SymbolForm.Create();
            // Unlike PropertyColor, OK raises OnChanged even when the same symbol is picked again.
            if (F.ShowDialog(Controls.HostControl) == DialogResult.OK)
            {
                MyValue = F.Symbol;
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
            MyMore.Bounds = new Rectangle(Width - Height + 4, 2, Height - 4, Height - 4);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle R = new Rectangle(125, 0, Width - 125 + 3 - Height, Height - 1);
            Art.FillRoundRectangle(e.Graphics, MyOver ? ArtColors.OverBrush : ArtColors.InputBrush, R, 0.1f);
            // The icon is a square of side R.Height - 8, inset 4 pixels.
            Rectangle A = new Rectangle(R.Left + 4, R.Top + 4, R.Height - 8, R.Height - 8);
            e.Graphics.FillPath(ArtColors.InputTextBrush, ArtSymbols.Get(MyValue, A));
            // The label is the enum name from ToString, not language text, so it does not change
            // with the language. The text starts just past the icon.
            Art.DrawTextInCenterLeft(e.Graphics, MyValue.ToString(), Art.TextHeight, ArtColors.InputTextBrush, new Rectangle(R.Left + 2 + R.Height, R.Top + 2, R.Width - R.Height - 2, R.Height - 4));
            base.OnRender(e);
        }
    }
}
