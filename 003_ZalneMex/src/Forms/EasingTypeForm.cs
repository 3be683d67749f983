/*
 * Lets the user pick an easing type from a grid that holds one EasingTypeButton per value of the
 * EasingTypes enum. A click stores that value, sets an OK result and closes the form. Before
 * showing, the EasingType property can be set to choose which button OnShown focuses. Create keeps
 * one instance until it is disposed and just calls LoadMax when reusing it.
 */
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    public class EasingTypeForm : RenderForm
    {
        private static EasingTypeForm MyForm;
        private ScrollControl MyScroll = new ScrollControl();
        private GridViewer MyGrid = new GridViewer();
        private EasingTypes MyEasingType;

        public static EasingTypeForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new EasingTypeForm();
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }

        public EasingTypeForm()
            : base(true, false)
        {
            this.Icon = ImageManager.GetIconFromImage("Transition");
            this.Text = Lang.Get("EasingType");

            // Because the buttons come from Enum.GetValues, the grid follows the enum in the order
            // GetValues returns, which is ascending underlying value.
            EasingTypes[] MyValues = (EasingTypes[])System.Enum.GetValues(typeof(EasingTypes));
            EasingTypeButton MB = null;
            MyGrid.GridSize = GridSizes.EasingType;
            for (int i = 0; i < MyValues.Length; i++)
            {
                MB = new EasingTypeButton(MyValues[i]);
                MyGrid.Add(MB);
                MB.Click += new VObject(SB_Click);
            }

            MyScroll.Bars = ScrollControlBars.Both;
            this.Controls.Add(MyScroll);
            MyScroll.Control = MyGrid;

            this.MinimumSize = new System.Drawing.Size(300, 300);
            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);
        }

        /// <summary>
        /// Every button's Click goes here, with the button itself as Value.
        /// </summary>
        private void SB_Click(object Value)
        {
            MyEasingType = ((EasingTypeButton)Value).EasingType;
            this.DialogResult = Render.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Before showing, it picks the button to focus. After a click, it holds the chosen value.
        /// </summary>
        public EasingTypes EasingType
        {
            get
            {
                return MyEasingType;
            }
            set
            {
                MyEasingType = value;
            }
        }

        /// <summary>
        /// Focuses the first grid control whose value matches and stops there. If nothing matches,
        /// no button gets focus. The cast relies on the constructor adding only EasingTypeButton
        /// instances.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            for (int i = 0; i < MyGrid.Controls.Count; i++)
            {
                if (((EasingTypeButton)MyGrid.Controls[i]).EasingType == MyEasingType)
                {
                    MyGrid.Controls[i].Focus();
                    break;
                }
            }
            base.OnShown(e);
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.Text = Lang.Get("EasingType");
        }

        protected override void OnResize(System.EventArgs e)
        {
            Rendering = false;
            MyScroll.Bounds = InnerBounds;
            base.OnResize(e);
            Rendering = true;
        }
    }
}
