/*
 * Dialog for choosing a single strength number for a named filter, stored per filter in
 * SoftwareSettings under "Filter" + name + "Strength". The static MyForm holds the one live
 * instance. Create builds it once, refreshes it through SetMovie and LoadMax on later calls, and
 * disposal resets MyForm so a new form is built next time. The chosen value is saved when
 * OnDialogButton runs and read by callers from NewStrength.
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
    class FilterStrengthForm:RenderForm
    {
        private ISceneHolder MyMovie;
        private string MyFilterName;
        /// <summary>
        /// Reuses the live form when there is one, so only one strength dialog exists at a time.
        /// </summary>
        public static FilterStrengthForm Create(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            if (MyForm == null)
            {
                MyForm = new FilterStrengthForm(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetMovie(NewMovie, NewFilterName, Default, Min, Max);
                MyForm.LoadMax();
            }
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        static FilterStrengthForm MyForm = null;
        /// <summary>
        /// Only the filter binding and the strength range and value are refreshed; the rest of the
        /// form stays as it was built.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, int Default, int Min, int Max)
        {
            MyMovie = NewMovie;
            MyFilterName = NewFilterName;

            MyWidth.Value = new ZalneMex.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));
            MyWidth.Min = Min;
            MyWidth.Max = Max;
        }
        public FilterStrengthForm(ISceneHolder NewMovie, string NewFilterName, int Default,int Min, int Max)
            : base(false, false)
        {
            MyFilterName = NewFilterName;
            MyMovie = NewMovie;

            Text = Lang.Get("Filters");

            Icon = ImageManager.GetIconFromImage("Image");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~FilterStrength");
            MyWidth.Help = new LangText("~FilterStrengthHelp");
            MyWidth.Value = new ZalneMex.CustomValues.Percent(100);
            MyWidth.IsPercent = false;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            // The stored value for this filter replaces the value set a few lines earlier, and it
            // is applied after Min and Max are in place.
            MyWidth.Value = new ZalneMex.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));

            AddDefaultDialogButton(DialogButtonTypes.Cancel);
            AddDialogButton(DialogButtonTypes.OK);
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
            CenterParent();

            LoadMax(true);

            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);

            ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            // Removing with a fresh delegate works because delegates with the same target and
            // method compare equal.
            this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
        }
        #region Vars
        private PropertyPercent MyWidth = new PropertyPercent();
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
        #region Functions
        #endregion
        #region Core
        public int NewStrength
        {
            get
            {
                return (int)MyWidth.Value;
            }
        }
        /// <summary>
        /// Id is not checked, so any button routed here sets OK, saves the strength under this
        /// filter's key, and closes.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = ZalneMex.Render.DialogResult.OK;
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Strength", (int)(MyWidth.Value));
            SoftwareSettings.Save();
            Close();
        }
        ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();
        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off during the arrangement and the base resize, and is turned back
            // on once both are done.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }

        #endregion
    }
}
