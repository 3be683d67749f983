/*
 * Provides one reusable editor window for an XMLSource value. Create builds the form the first
 * time, and while it is alive, later calls refill the same instance through SetXML and LoadMax. A
 * static dictionary keyed by a caller-supplied id holds caret positions: LoadPositionId restores
 * one after every Create, and OnClosing stores it. OnDialogButton wraps the edited text in a new
 * XMLSource, which the XML property then returns. The AllowTab setting and interface size changes
 * are followed through static events until the form is disposed.
 */
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using System.Collections.Generic;
using ZalneMex.Utilities;
using System.ComponentModel;

namespace ZalneMex.Forms
{
    public class XMLForm : RenderForm
    {
        /// <summary>
        /// Keeps the value passed in until OnDialogButton replaces it. Without that, the XML
        /// property returns the input unchanged.
        /// </summary>
        private XMLSource MyXML;
        private TextBoxPlus MyValue = new TextBoxPlus();
        /// <summary>
        /// The single live instance. It is cleared on dispose so Create can build a new one.
        /// </summary>
        private static XMLForm MyForm = null;
        /// <summary>
        /// Static, so caret positions are kept after the form is gone. Values are what
        /// CurrentPosition returned when the form closed.
        /// </summary>
        private static Dictionary<string, int[]> MyPositions = new Dictionary<string, int[]>();
        private string MyPositionId;

        /// <summary>
        /// SetXML does not size the form, so the reuse branch calls LoadMax itself. The caret for
        /// NewId is applied after the text is replaced.
        /// </summary>
        public static XMLForm Create(XMLSource NewXML, LangText NewEvent, string NewId)
        {
            if (MyForm == null)
            {
                MyForm = new XMLForm(NewXML, NewEvent);
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetXML(NewXML, NewEvent);
                MyForm.LoadMax();
            }

            MyForm.LoadPositionId(NewId);
            return MyForm;
        }

        /// <summary>
        /// An id with no saved entry starts at { 0, 0, 0 }. The id is kept for OnClosing to store
        /// under.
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
        /// Focuses the editor after the window appears. The constructor's Focus call comes before
        /// the form is visible.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            MyValue.Focus();
        }

        /// <summary>
        /// Adds the caret under the current id on the first close and overwrites it on later
        /// closes, before the base closing logic runs.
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

        protected void SetXML(XMLSource NewXML, LangText NewEvent)
        {
            MyXML = NewXML;
            this.Text = NewEvent;
            MyValue.Text = NewXML;
        }

        public XMLForm(XMLSource NewXML, LangText NewEvent)
            : base(true, false)
        {
            MyXML = NewXML;
            this.Icon = ImageManager.GetIconFromImage("XMLFile");
            this.Text = NewEvent;

            this.Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.Text = NewXML;
            // When AllowTab is on, Tab goes into the editor. The form's AllowTabbing is always set
            // to the opposite.
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            AllowTabbing = !MyValue.AllowTab;
            // Static subscription, removed when the form is disposed.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            MyValue.Focus();
            MyValue.ForceEmptyLine();

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);

            // The minimum width comes from the configured dialog size, and the minimum height is
            // 200.
            this.MinimumSize = new System.Drawing.Size(SoftwareSettings.DialogSize.Width, 200);

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            Tools.Track(Tools.PlatformCode + "XML");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new System.EventHandler(XMLForm_Disposed);
        }

        private void XMLForm_Disposed(object sender, System.EventArgs e)
        {
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Only the "AllowTab" key is handled. The setting is re-read and the inverse relation is
        /// restored.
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
        /// Every button id routed here commits: the text becomes a new XMLSource, the result is OK,
        /// and Close runs OnClosing, which saves the caret.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            MyXML = new XMLSource(MyValue.Text);
            this.DialogResult = Render.DialogResult.OK;
            this.Close();
        }

        public XMLSource XML
        {
            get
            {
                return MyXML;
            }
        }

        /// <summary>
        /// Art_OnInterfaceSizeChanged calls this with null so the editor is refitted to InnerBounds
        /// after an interface size change.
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
