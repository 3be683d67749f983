using System;

namespace DalraNia.Forms
{
    /// <summary>
    /// Dialog for choosing the one library item a sprite is swapped to: a sound for a sound
    /// sprite, otherwise any item that may be placed (in a timeline, only those allowed there).
    /// The chosen name is read from Value once it closes with OK.
    /// </summary>
    class SwapForm : ZalneMex.Render.RenderForm
    {
        public static SwapForm Create(DalraNia.Animation.Library NewLibrary, bool IsSound, bool IsTimeline)
        {
            if (MyForm == null)
            {
                MyForm = new SwapForm(NewLibrary, IsSound, IsTimeline);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetList(NewLibrary, IsSound, IsTimeline);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// Points a reused dialog at another library and filter and rebuilds its item list; the
        /// previous choice is dropped.
        /// </summary>
        public void SetList(DalraNia.Animation.Library NewLibrary, bool IsSound, bool IsTimeline)
        {
            MyValue = null;
            MyChooser.IsSound = IsSound;
            MyChooser.IsTimeline = IsTimeline;
            MyChooser.Library = NewLibrary;
            MyChooser.Refresh();
        }

        private static SwapForm MyForm;
        private ZalneMex.Controls.ScrollControl MyScroll = new ZalneMex.Controls.ScrollControl();
        private DalraNia.Controls.LibraryChooser MyChooser = new DalraNia.Controls.LibraryChooser();
        private string MyValue;

        public SwapForm(DalraNia.Animation.Library NewLibrary, bool IsSound, bool IsTimeline)
            : base(false, false)
        {
            Text = ZalneMex.Languages.Lang.Get("Swap");
            this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("Image");
            Controls.Add(MyScroll);
            MyScroll.Control = MyChooser;

            MyChooser.AllowMulti = false;
            SetList(NewLibrary, IsSound, IsTimeline);
            MyChooser.OnSelectItem += new ZalneMex.VString(MyChooser_OnSelect);

            this.AddDefaultDialogButton(ZalneMex.Controls.DialogButtonTypes.Cancel);
            this.AddDialogButton(ZalneMex.Controls.DialogButtonTypes.OK);
            this.SetInnerSize(new System.Drawing.Size(300, 300));
            this.CenterParent();
            this.LoadMax(true);

            ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };
        }

        private void Art_OnInterfaceSizeChanged()
        {
            OnResize(null);
        }

        private void MyChooser_OnSelect(string Value1)
        {
            MyValue = Value1;
        }

        /// <summary>
        /// The name of the chosen library item, or null when none was picked.
        /// </summary>
        public string Value
        {
            get
            {
                return MyValue;
            }
        }

        /// <summary>
        /// OK with an item picked reports OK, with nothing picked Cancel; RenderForm closes on Cancel itself.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            if (!string.IsNullOrEmpty(MyValue))
            {
                DialogResult = ZalneMex.Render.DialogResult.OK;
            }
            else
            {
                DialogResult = ZalneMex.Render.DialogResult.Cancel;
            }
            Close();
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
