/*
 * Dialog that lets the user choose a strength number and a color for a named filter, and stores
 * both per filter in SoftwareSettings. The static MyForm holds one live instance. The first Create
 * call builds it, later calls refill that same form through SetMovie with the new filter's name,
 * range and defaults, and the Disposed handler clears MyForm so the next call builds afresh.
 * Settings keys are built from the filter name, so each filter keeps its own values.
 * OnDialogButton writes both values back and saves them, and callers read the result through
 * NewStrength and NewColor.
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
    class FilterColorStrengthForm : RenderForm
    {
        private ISceneHolder MyMovie;
        private string MyFilterName;
        /// <summary>
        /// Returns the open instance when there is one instead of creating a second, refilling it
        /// with the new filter's values before LoadMax runs on it.
        /// </summary>
        public static FilterColorStrengthForm Create(ISceneHolder NewMovie, string NewFilterName, Color DefaultColor, int Default, int Min, int Max)
        {
            if (MyForm == null)
            {
                MyForm = new FilterColorStrengthForm(NewMovie, NewFilterName, DefaultColor, Default, Min, Max);
                // Clearing the static on disposal makes the next Create build a new form instead
                // of handing back a disposed one.
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetMovie(NewMovie, NewFilterName, DefaultColor, Default, Min, Max);
                MyForm.LoadMax();
            }
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        static FilterColorStrengthForm MyForm = null;
        /// <summary>
        /// For a filter named Blur, the strength is read from FilterBlurStrength and the color from
        /// FilterBlurColorStrength, with Default and DefaultColor passed as the fallbacks.
        /// </summary>
        public void SetMovie(ISceneHolder NewMovie, string NewFilterName, Color DefaultColor, int Default, int Min, int Max)
        {
            MyMovie = NewMovie;
            MyFilterName = NewFilterName;

            MyWidth.Value = new ZalneMex.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyColor.Value = SoftwareSettings.GetColor("Filter" + NewFilterName + "ColorStrength", DefaultColor);
        }
        public FilterColorStrengthForm(ISceneHolder NewMovie, string NewFilterName, Color DefaultColor, int Default, int Min, int Max)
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
            MyWidth.IsPercent = false;
            MyWidth.Min = Min;
            MyWidth.Max = Max;
            MyWidth.Value = new ZalneMex.CustomValues.Percent(SoftwareSettings.GetInteger("Filter" + NewFilterName + "Strength", Default));

            Controls.Add(MyColor);
            LM.AddInput(MyColor);
            MyColor.Name = new LangText("~Color");
            MyColor.Help = new LangText("~FilterColorStrengthHelp");
            MyColor.Value = SoftwareSettings.GetColor("Filter" + NewFilterName + "ColorStrength", DefaultColor);


            AddDefaultDialogButton(DialogButtonTypes.Cancel);
            AddDialogButton(DialogButtonTypes.OK);
            // The inner height is asked of LM for a width of 300 only after both inputs are
            // registered with it, so the height is computed with them in place.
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
        private PropertyColor MyColor = new PropertyColor();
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
                // The strength is held as a Percent and cast back to int here.
                return (int)MyWidth.Value;
            }
        }
        public Color NewColor
        {
            get
            {
                return MyColor.Value;
            }
        }
        /// <summary>
        /// Id is not checked, so any button routed here sets OK, stores both values under this
        /// filter's keys, saves, and closes.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            DialogResult = ZalneMex.Render.DialogResult.OK;
            SoftwareSettings.SetInteger("Filter" + MyFilterName + "Strength", (int)(MyWidth.Value));
            SoftwareSettings.SetColor("Filter" + MyFilterName + "ColorStrength", MyColor.Value);
            SoftwareSettings.Save();
            Close();
        }
        ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();
        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off while LM moves the inputs and the base resize runs, so drawing
            // waits until every input has its new bounds.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }

        #endregion
    }
}
