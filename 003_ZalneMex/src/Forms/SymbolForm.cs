/*
 * Offers one shared window that shows a button for each Symbols value in a scrollable grid, and
 * reports the symbol the user clicks. Create hands back the open window until it is disposed. A
 * click stores the symbol, sets an OK dialog result and closes the form, after which the Symbol
 * property holds the choice.
 */
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System;
using System.Drawing;

namespace ZalneMex.Forms
{
    public class SymbolForm : RenderForm
    {
        /// <summary>
        /// Shared instance that Create returns. MyForm_Disposed clears it, so the next Create
        /// builds a new form instead of handing back a disposed one.
        /// </summary>
        private static SymbolForm MyForm;
        private Symbols MySymbol;

        public static SymbolForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new SymbolForm();
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }

            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        private GridViewer MyGrid = new GridViewer();
        private ScrollControl MyScroll = new ScrollControl();

        public SymbolForm()
            : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Arrow");
            Text = Lang.Get("Symbol");

            // Enum.GetValues yields every declared Symbols member, so adding a member to the enum
            // adds a button here with no other change.
            Symbols[] Values = (Symbols[])Enum.GetValues(typeof(Symbols));
            SymbolButton SB = null;

            for (int I = 0; I < Values.Length; I++)
            {
                SB = new SymbolButton(Values[I]);
                MyGrid.Add(SB);
                SB.Click += new VObject(SB_Click);
            }
            
            MyScroll.Bars = ScrollControlBars.Both;
            Controls.Add(MyScroll);
            MyScroll.Control = MyGrid;
            MinimumSize = new Size(300, 300);

            SetInnerSize(new Size(300, 300));

            CenterParent();

            LoadMax(true);
        }

        private void SB_Click(object Value)
        {
             // Until a button is clicked, MySymbol keeps the enum's default value, so callers
             // should check DialogResult before reading Symbol.
             MySymbol = ((SymbolButton)Value).Symbol;
             DialogResult = DialogResult.OK;
             Close();
        }

        public Symbols Symbol
        {
            get
            {
                return MySymbol;
            }
        }

        private void DalreTo_OnLanguageChanged()
        {
            Text = Lang.Get("Symbol");
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            MyScroll.Bounds = InnerBounds;
            base.OnResize(e);
            Rendering = true;
        }
    }
}
