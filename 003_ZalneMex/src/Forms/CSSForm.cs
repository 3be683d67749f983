/*
 * Provides one reusable editor window for a CSS value. Create builds the form the first time;
 * while that instance is undisposed, later calls refill it with new text and a new title instead
 * of opening a second window. A static dictionary keyed by a caller-supplied id keeps the caret
 * position between openings: LoadPositionId restores it after every Create, and OnClosing writes
 * it back. OnDialogButton wraps the edited text in a new CSS object, which the CSS property then
 * returns. The AllowTab setting and interface size changes are followed through static events for
 * as long as the form lives.
 */
using System.Collections.Generic;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using System.ComponentModel;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    public class CSSForm : RenderForm
    {
        /// <summary>
        /// Holds the value passed in until OnDialogButton replaces it with the edited text. Readers
        /// of the CSS property get the input back unchanged unless that handler ran.
        /// </summary>
        private CSS MyCSS;
        private TextBoxPlus MyValue = new TextBoxPlus();
        /// <summary>
        /// The single live instance. MyForm_Disposed sets it back to null, so the next Create
        /// builds a fresh form.
        /// </summary>
        private static CSSForm MyForm = null;
        /// <summary>
        /// Static, so a caret saved under an id survives the form being disposed and recreated.
        /// Values are whatever CurrentPosition returned at closing.
        /// </summary>
        private static Dictionary<string, int[]> MyPositions = new Dictionary<string, int[]>();
        private string MyPositionId;

        /// <summary>
        /// On reuse, only SetCSS runs, so the handlers attached in the constructor are not attached
        /// a second time. In both paths the caret for NewId is applied after the text is in place.
        /// </summary>
        public static CSSForm Create(CSS NewCSS, LangText NewEvent, string NewId)
        {
            if (MyForm == null)
            {
                MyForm = new CSSForm(NewCSS, NewEvent);
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetCSS(NewCSS, NewEvent);
            }

            MyForm.LoadPositionId(NewId);
            return MyForm;
        }

        /// <summary>
        /// An id seen for the first time starts at { 0, 0, 0 }. The id is kept so that OnClosing
        /// stores under the same key.
        /// </summary>
        private void LoadPositionId(string NewId)
        {
            int[] MyPosition = new int[] { 0, 0, 0 };
            MyPositionId = NewId;
            if (MyPositions.ContainsKey(NewId))
            {
                MyPosition = MyPositions[NewId];
            }
            MyValue.CurrentPosition = MyPosition;
        }

        /// <summary>
        /// Focuses the editor once the window is visible. The constructor's Focus call runs before
        /// the form is shown.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            MyValue.Focus();
        }

        /// <summary>
        /// Stores the caret under the current id before the base closing logic runs, adding the
        /// entry on the first close and overwriting it on later ones.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (MyPositions.ContainsKey(MyPositionId))
            {
                MyPositions[MyPositionId] = MyValue.CurrentPosition;
            }
            else
            {
                MyPositions.Add(MyPositionId, MyValue.CurrentPosition);
            }
            base.OnClosing(e);
        }

        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// Refills a reused instance. It calls the no-argument LoadMax, whereas the constructor
        /// uses LoadMax(true).
        /// </summary>
        protected void SetCSS(CSS NewCSS, LangText NewEvent)
        {
            MyCSS = NewCSS;
            this.Text = NewEvent;
            MyValue.Text = NewCSS;
            LoadMax();
        }

        public CSSForm(CSS NewCSS, LangText NewEvent)
            : base(true, false)
        {
            MyCSS = NewCSS;
            this.Icon = ImageManager.GetIconFromImage("CSSFile");
            this.Text = NewEvent;

            this.Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.Text = NewCSS;
            // AllowTab decides whether Tab is typed into the text box. The form's own AllowTabbing
            // always takes the opposite value.
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            AllowTabbing = !MyValue.AllowTab;
            // Static subscription, removed when the form is disposed.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            MyValue.Focus();
            MyValue.ForceEmptyLine();

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);

            // The width follows the application's dialog size setting, while the height may shrink
            // to 200.
            this.MinimumSize = new System.Drawing.Size(SoftwareSettings.DialogSize.Width, 200);

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            Tools.Track(Tools.PlatformCode + "CSS");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new System.EventHandler(CSSForm_Disposed);
        }

        private void CSSForm_Disposed(object sender, System.EventArgs e)
        {
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Acts only on the "AllowTab" key. It re-reads the setting instead of using Value1, and
        /// the form flag again takes the inverse.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value2 == "AllowTab")
            {
                MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
                AllowTabbing = !MyValue.AllowTab;
            }
        }

        private void Art_OnInterfaceSizeChanged()
        {
            OnResize(null);
        }

        /// <summary>
        /// Every button id routed here commits: the text becomes a new CSS object, the result is
        /// set to OK, and Close triggers OnClosing, which saves the caret.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            MyCSS = new CSS(MyValue.Text);
            this.DialogResult = Render.DialogResult.OK;
            this.Close();
        }

        public CSS CSS
        {
            get
            {
                return MyCSS;
            }
        }

        /// <summary>
        /// Also called with null by Art_OnInterfaceSizeChanged to lay the form out again after the
        /// interface size changes.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            Rendering = false;
            MyValue.Bounds = InnerBounds;
            base.OnResize(e);
            Rendering = true;
        }
    }
}
