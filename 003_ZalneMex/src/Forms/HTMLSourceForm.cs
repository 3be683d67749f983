/*
 * Provides one reusable editor window for an HTMLSource value. Create builds the form once, and
 * while it is alive, later calls refill the same instance through SetHTMLSource. A static
 * dictionary keyed by a caller-supplied id remembers the caret position: LoadPositionId applies it
 * after every Create, and OnClosing saves it. OnDialogButton turns the edited text into a new
 * HTMLSource, which the HTMLSource property then returns. The form follows the AllowTab setting
 * and interface size changes through static events until it is disposed.
 */
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Controls;
using System.Collections.Generic;
using ZalneMex.Utilities;
using System.ComponentModel;

namespace ZalneMex.Forms
{
    public class HTMLSourceForm : RenderForm
    {
        /// <summary>
        /// Keeps the value passed in. It is replaced only when OnDialogButton runs, so otherwise
        /// the HTMLSource property returns the original value.
        /// </summary>
        private HTMLSource MyHTMLSource;
        private TextBoxPlus MyValue = new TextBoxPlus();
        /// <summary>
        /// The only live instance. MyForm_Disposed clears it so the next Create constructs a new
        /// one.
        /// </summary>
        private static HTMLSourceForm MyForm = null;
        /// <summary>
        /// Static, so saved caret positions outlive the form. Each value is what CurrentPosition
        /// returned when the form closed.
        /// </summary>
        private static Dictionary<string, int[]> MyPositions = new Dictionary<string, int[]>();
        private string MyPositionId;

        /// <summary>
        /// The existing-instance branch skips the constructor, so its handlers and buttons are not
        /// added again. The caret for NewId is set last, after the text has been replaced.
        /// </summary>
        public static HTMLSourceForm Create(HTMLSource NewHTMLSource, LangText NewEvent, string NewId)
        {
            if (MyForm == null)
            {
                MyForm = new HTMLSourceForm(NewHTMLSource, NewEvent);
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetHTMLSource(NewHTMLSource, NewEvent);
            }

            MyForm.LoadPositionId(NewId);
            return MyForm;
        }

        /// <summary>
        /// Unknown ids start at { 0, 0, 0 }. The id is remembered so OnClosing writes to the same
        /// key.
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
        /// Focus is set again here because the constructor's Focus call happens before the window
        /// is visible.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            MyValue.Focus();
        }

        /// <summary>
        /// Saves the caret under the current id, adding the entry the first time and overwriting it
        /// afterwards, then lets the base handle closing.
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
        /// Used for a reused instance. It calls the parameterless LoadMax, whereas the constructor
        /// calls LoadMax(true).
        /// </summary>
        protected void SetHTMLSource(HTMLSource NewHTMLSource, LangText NewEvent)
        {
            MyHTMLSource = NewHTMLSource;
            this.Text = NewEvent;
            MyValue.Text = NewHTMLSource;
            LoadMax();
        }

        public HTMLSourceForm(HTMLSource NewHTMLSource, LangText NewEvent)
            : base(true, false)
        {
            MyHTMLSource = NewHTMLSource;
            this.Icon = ImageManager.GetIconFromImage("HTML");
            this.Text = NewEvent;

            this.Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.Text = NewHTMLSource;
            // When AllowTab is on, Tab goes into the text box. The form's AllowTabbing is always
            // set to the inverse.
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            AllowTabbing = !MyValue.AllowTab;
            // Static event subscription, removed again when this form is disposed.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            MyValue.Focus();
            MyValue.ForceEmptyLine();

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);

            // The minimum width tracks the configured dialog width, and the minimum height is 200.
            this.MinimumSize = new System.Drawing.Size(SoftwareSettings.DialogSize.Width, 200);

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            Tools.Track(Tools.PlatformCode + "HTMLSource");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new System.EventHandler(HTMLSourceForm_Disposed);
        }

        private void HTMLSourceForm_Disposed(object sender, System.EventArgs e)
        {
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Ignores every key except "AllowTab", reads the setting afresh, and keeps the form's
        /// tabbing flag inverted.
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
        /// Commits for any button id routed here. The text is wrapped in a new HTMLSource and the
        /// result is set to OK. Close then runs OnClosing, which stores the caret.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            MyHTMLSource = new HTMLSource(MyValue.Text);
            this.DialogResult = Render.DialogResult.OK;
            this.Close();
        }

        public HTMLSource HTMLSource
        {
            get
            {
                return MyHTMLSource;
            }
        }

        /// <summary>
        /// Art_OnInterfaceSizeChanged calls this with null so the text box is refitted to
        /// InnerBounds after an interface size change.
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
