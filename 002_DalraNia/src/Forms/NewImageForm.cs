/*
 * Dialog that collects a width, a height and a background color for a new image, or lets the user
 * choose import instead. Create keeps one live instance in the static MyForm and rebinds it to the
 * new scene holder on reuse, and the Disposed handler clears MyForm. The three inputs start from
 * values saved in SoftwareSettings. OnDialogButton tells the Import button apart from the rest and
 * saves the inputs only on the OK path, and callers then read DialogResult along with NewWidth,
 * NewHeight and NewColor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Menus;
using DalraNia.Animation;

namespace DalraNia.Forms
{
    class NewImageForm : RenderForm
    {
        private ISceneHolder MyMovie;
        public static NewImageForm Create(ISceneHolder NewMovie)
        {
            if (MyForm == null)
            {
                MyForm = new NewImageForm(NewMovie);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetMovie(NewMovie);
                MyForm.LoadMax();
            }
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        static NewImageForm MyForm = null;
        /// <summary>
        /// Only the holder is replaced, so a reused form keeps whatever width, height and color its
        /// inputs already hold.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie)
        {
            MyMovie = NewMovie;
        }
        public NewImageForm(ISceneHolder NewMovie)
            : base(false, false)
        {
            MyMovie = NewMovie;

            Text = Lang.Get("NewImage");

            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~Width");
            MyWidth.Help = new LangText("~WidthHelp");
            // Both dimensions are limited to 1 through 5000, and 300 and 200 are passed as the
            // fallbacks when nothing has been saved yet.
            MyWidth.Min = 1;
            MyWidth.Max = 5000;
            MyWidth.Value = SoftwareSettings.GetInteger("NewImageWidth", 300);



            Controls.Add(MyHeight);
            LM.AddInput(MyHeight);
            MyHeight.Name = new LangText("~Height");
            MyHeight.Help = new LangText("~HeightHelp");
            MyHeight.Min = 1;
            MyHeight.Max = 5000;
            MyHeight.Value = SoftwareSettings.GetInteger("NewImageHeight", 200);

            Controls.Add(MyBackColor);
            LM.AddInput(MyBackColor);
            MyBackColor.Name = new LangText("~BackColor");
            MyBackColor.Help = new LangText("~BackColorHelp");
            // Alpha is allowed so that the RenderColors.Transparent default, and other see-through
            // colors, can be kept as the background.
            MyBackColor.AllowAlpha = true;
            MyBackColor.Value = SoftwareSettings.GetColor("NewImageBackColor", RenderColors.Transparent);

            AddDefaultDialogButton(DialogButtonTypes.Cancel);
            AddDialogButton(DialogButtonTypes.OK);
            // Import is a third choice; OnDialogButton checks for its Id to close with
            // DialogResult.Import.
            AddDialogButton(DialogButtonTypes.Import);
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
        private PropertyColor MyBackColor = new PropertyColor();
        #endregion
        #region Events
        private void DalreTo_OnLanguageChanged()
        {
            this.Text = Lang.Get("NewImage");
        }
        private void Art_OnInterfaceSizeChanged()
        {

            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
        }
        #endregion
        #region Functions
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
        public Color NewColor
        {
            get
            {
                return MyBackColor.Value;
            }
        }
        public override void OnDialogButton(string Id)
        {
            // Import closes without writing settings, so the stored size and color stay as they
            // were.
            if (Id == "Import")
            {
                DialogResult = ZalneMex.Render.DialogResult.Import;
                Close();
            }
            else
            {
                // Any Id other than Import takes the OK path, and all three values are saved as
                // the starting point for the next new image.
                DialogResult = ZalneMex.Render.DialogResult.OK;
                SoftwareSettings.SetInteger("NewImageWidth", MyWidth.Value);
                SoftwareSettings.SetInteger("NewImageHeight", MyHeight.Value);
                SoftwareSettings.SetColor("NewImageBackColor", MyBackColor.Value);
                SoftwareSettings.Save();
                Close();
            }
        }

        ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();
        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off while LM arranges the inputs and the base resize runs.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }

        #endregion
    }
}
