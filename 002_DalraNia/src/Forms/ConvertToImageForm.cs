using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;

namespace DalraNia.Forms
{
    /// <summary>
    /// Asks for the width and height at which a shape is turned into a library image. Like
    /// NewImageForm, without the colour; OK saves the sizes as defaults for next time.
    /// </summary>
    class ConvertToImageForm : RenderForm
    {
        /// <summary>
        /// A reused dialog is not reset, so its fields keep the values last entered.
        /// </summary>
        public static ConvertToImageForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new ConvertToImageForm();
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
        static ConvertToImageForm MyForm = null;
        public ConvertToImageForm()
            : base(false, false)
        {
            Text = Lang.Get("ConvertToImage");

            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~Width");
            MyWidth.Help = new LangText("~WidthHelp");
            // Both sizes are held between 1 and 5000. The saved default, or 100 when nothing is
            // saved, fills the field when the form is built.
            MyWidth.Min = 1;
            MyWidth.Max = 5000;
            MyWidth.Value = SoftwareSettings.GetInteger("ConvertToImageWidth", 100);

            Controls.Add(MyHeight);
            LM.AddInput(MyHeight);
            MyHeight.Name = new LangText("~Height");
            MyHeight.Help = new LangText("~HeightHelp");
            MyHeight.Min = 1;
            MyHeight.Max = 5000;
            MyHeight.Value = SoftwareSettings.GetInteger("ConvertToImageHeight", 100);

            AddDefaultDialogButton(DialogButtonTypes.Cancel);
            AddDialogButton(DialogButtonTypes.OK);
            // The height comes from the layout for a 300-wide inner area and is recomputed when
            // the interface size changes.
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
            CenterParent();

            LoadMax(true);

            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);

            ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
        }
        #region Vars
        private PropertyInteger MyWidth = new PropertyInteger();
        private PropertyInteger MyHeight = new PropertyInteger();
        #endregion
        #region Events
        private void DalreTo_OnLanguageChanged()
        {
            this.Text = Lang.Get("ConvertToImage");
        }
        private void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
        }
        #endregion
        #region Core
        public int NewWidth
        {
            get
            {
                return MyWidth.Value;
            }
        }
        public int NewHeight
        {
            get
            {
                return MyHeight.Value;
            }
        }
        /// <summary>
        /// OK saves the sizes and reports OK; RenderForm closes on Cancel before this is called.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = ZalneMex.Render.DialogResult.OK;
            // The sizes are saved only on OK, so Cancel leaves the previous defaults in place.
            SoftwareSettings.SetInteger("ConvertToImageWidth", MyWidth.Value);
            SoftwareSettings.SetInteger("ConvertToImageHeight", MyHeight.Value);
            SoftwareSettings.Save();
            Close();
        }
        ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();
        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off while the inputs are arranged and the base handler runs.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }
        #endregion
    }
}
