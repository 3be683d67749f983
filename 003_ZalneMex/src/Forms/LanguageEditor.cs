using System;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// A single-instance, non-modal window that edits the
    /// translation of one language key in the current language beside its US English text. OK
    /// stores the words and saves them to the temporary language file.
    /// </summary>
    public class LanguageEditor : RenderForm
    {
        private static LanguageEditor MyForm;
        private string MyId;
        private TextBoxPlus MyEnglish = new TextBoxPlus();
        private TextBoxPlus MyValue = new TextBoxPlus();

        /// <summary>
        /// The key may carry the "~" prefix and ",value" arguments of a LangText; both are
        /// dropped.
        /// </summary>
        public static LanguageEditor Create(string NewKey)
        {
            if (MyForm == null)
            {
                MyForm = new LanguageEditor();
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            MyForm.SetKey(NewKey);
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public LanguageEditor()
            : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Earth");
            Controls.Add(MyEnglish);
            MyEnglish.Multiline = true;
            MyEnglish.ReadOnly = true;
            Controls.Add(MyValue);
            MyValue.Multiline = true;

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            MinimumSize = new Size(300, 250);
            SetInnerSize(new Size(500, 300));
            LoadMax(true);
        }

        private void SetKey(string NewKey)
        {
            MyId = (NewKey ?? "").TrimStart('~').Split(',')[0];
            Text = Lang.Get("Translation") + " : " + MyId;
            MyEnglish.Text = Lang.GetWords(MyId, LanguageNames.USEnglish);
            MyValue.Text = Lang.GetWords(MyId);
            MyValue.Focus();
        }

        public override void OnDialogButton(string Id)
        {
            Lang.SetWords(MyId, MyValue.Text);
            Lang.SaveTemp();
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            Rectangle B = InnerBounds;
            int Half = (B.Height - Art.Gap * 3) / 2;
            MyEnglish.Bounds = new Rectangle(B.Left + Art.Gap, B.Top + Art.Gap, B.Width - Art.Gap * 2, Half);
            MyValue.Bounds = new Rectangle(B.Left + Art.Gap, MyEnglish.Bottom + Art.Gap, B.Width - Art.Gap * 2, Half);
            base.OnResize(e);
            Rendering = true;
        }
    }
}
