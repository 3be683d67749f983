using System;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// Edits a copy of a WebFont (font type, font, size,
    /// style and alignment) in a property editor, which reads WebFont's Editable attributes. The
    /// caller reads WebFont after OK.
    /// </summary>
    public class FontForm : RenderForm
    {
        /// <summary>
        /// There is one shared instance, cleared in MyForm_Disposed so the next Create builds a
        /// fresh form.
        /// </summary>
        private static FontForm MyForm;
        private WebFont MyWebFont;
        private ScrollControl MyScroll = new ScrollControl();
        private PropertyEditor MyProperties = new PropertyEditor();

        public static FontForm Create(WebFont NewWebFont)
        {
            if (MyForm == null)
            {
                MyForm = new FontForm();
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                // A reused form gets LoadMax again. SetWebFont then replaces the edited copy, so
                // unconfirmed edits for the previous font are dropped.
                MyForm.LoadMax();
            }
            MyForm.SetWebFont(NewWebFont);
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public FontForm()
            : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Text");
            Text = Lang.Get("Font");
            Controls.Add(MyScroll);
            MyScroll.Bars = ScrollControlBars.Vertical;
            MyScroll.Control = MyProperties;

            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            MinimumSize = new Size(300, 300);
            SetInnerSize(new Size(400, 450));
            CenterParent();
            LoadMax(true);
            // This is a static event. It is removed on dispose so a disposed form is no longer
            // kept alive or called. Removing with a new delegate works because delegates compare
            // equal by target and method.
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new EventHandler(FontForm_Disposed);
        }

        private void FontForm_Disposed(object sender, EventArgs e)
        {
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// The editor works on a duplicate, so a cancel leaves the caller's font untouched.
        /// </summary>
        private void SetWebFont(WebFont NewWebFont)
        {
            MyWebFont = NewWebFont.Duplicate();
            MyProperties.SetObject(MyWebFont, null);
        }

        public WebFont WebFont
        {
            get { return MyWebFont; }
        }

        private void Art_OnInterfaceSizeChanged()
        {
            // Lays the form out again with the new interface size. The null argument is passed on
            // to base.OnResize.
            OnResize(null);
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
