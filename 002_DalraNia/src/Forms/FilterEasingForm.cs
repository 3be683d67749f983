using System;
using System.Drawing;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using DalraNia.Animation;

namespace DalraNia.Forms
{
    /// <summary>
    /// Signed version of FilterStrengthForm, for filters such as TiltX and TiltY that go either
    /// way from zero. It keeps the value under the same "Filter&lt;name&gt;Strength" setting key.
    /// </summary>
    class FilterEasingForm : RenderForm
    {
        private ISceneHolder MyMovie;
        private string MyFilterName;
        public static FilterEasingForm Create(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            if (MyForm == null)
            {
                MyForm = new FilterEasingForm(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                // A reused form gets the new holder, filter name and range before it is shown
                // again.
                MyForm.SetMovie(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.LoadMax();
            }
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        static FilterEasingForm MyForm = null;
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            MyMovie = NewMovie;
            MyFilterName = NewFilterName;
            MyStrength.Min = Min;
            MyStrength.Max = Max;
            // Min and Max are set before Value. The setting is read as an integer, for example
            // "FilterTiltXStrength", falling back to Default when none is saved, and is wrapped in
            // Easing for the control.
            MyStrength.Value = new Easing(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));
        }
        public FilterEasingForm(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
            : base(false, false)
        {
            Text = Lang.Get("Filters");

            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyStrength);
            LM.AddInput(MyStrength);
            MyStrength.Name = new LangText("~FilterStrength");
            MyStrength.Help = new LangText("~FilterStrengthHelp");
            SetMovie(NewMovie, NewFilterName, Default, Min, Max);

            AddDefaultDialogButton(DialogButtonTypes.Cancel);
            AddDialogButton(DialogButtonTypes.OK);
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
            CenterParent();

            LoadMax(true);

            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);

            ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
        }
        #region Vars
        private PropertyEasing MyStrength = new PropertyEasing();
        #endregion
        #region Events
        private void DalreTo_OnLanguageChanged()
        {
            this.Text = Lang.Get("Filters");
        }
        private void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
        }
        #endregion
        #region Core
        public int NewStrength
        {
            get
            {
                // The value is rounded to the nearest integer with Math.Round's default rule,
                // which rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
                return (int)Math.Round((double)MyStrength.Value);
            }
        }
        /// <summary>
        /// OK saves the strength and reports OK; RenderForm closes on Cancel before this is called.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = ZalneMex.Render.DialogResult.OK;
            // The name comes from the last SetMovie, so the key written matches the one read
            // there.
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Strength", NewStrength);
            SoftwareSettings.Save();
            Close();
        }
        ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();
        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off while the input is arranged and the base handler runs.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }
        #endregion
    }
}
