using System.ComponentModel;
using System.Collections.Generic;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// The script editor opened from PropertyScript, built
    /// like TXTForm (single instance, a caret position per id, OK commits). A null id keeps no
    /// position.
    /// </summary>
    public class ScriptForm : RenderForm
    {
        private Script MyScript;
        private TextBoxPlus MyValue = new TextBoxPlus();
        private static ScriptForm MyForm = null;
        private static Dictionary<string, int[]> MyPositions = new Dictionary<string, int[]>();
        private string MyPositionId;

        public static ScriptForm Create(Script NewScript, string NewEvent, string NewId)
        {
            if (MyForm == null)
            {
                MyForm = new ScriptForm(NewScript, NewEvent);
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetScript(NewScript, NewEvent);
                MyForm.LoadMax();
            }

            MyForm.LoadPositionId(NewId);
            return MyForm;
        }

        private void LoadPositionId(string NewId)
        {
            int[] MyPosition = new int[] { 0, 0, 0 };
            MyPositionId = NewId;
            // The null check lets callers open the editor without remembering a position. The
            // caret then always starts at { 0, 0, 0 }.
            if (NewId != null && MyPositions.ContainsKey(NewId))
            {
                MyPosition = MyPositions[NewId];
            }
            MyValue.CurrentPosition = MyPosition;
        }

        protected override void OnShown(System.EventArgs e)
        {
            MyValue.Focus();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // With a null or empty id, the position is not stored. An empty id can still be looked
            // up in LoadPositionId, but it is never saved.
            if (!string.IsNullOrEmpty(MyPositionId))
            {
                if (MyPositions.ContainsKey(MyPositionId))
                {
                    MyPositions[MyPositionId] = MyValue.CurrentPosition;
                }
                else
                {
                    MyPositions.Add(MyPositionId, MyValue.CurrentPosition);
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Lets Create build a new form after this one is disposed.
        /// </summary>
        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// LoadMax is called by Create afterwards, not here.
        /// </summary>
        protected void SetScript(Script NewScript, string NewEvent)
        {
            MyScript = NewScript;
            this.Text = NewEvent;
            MyValue.Text = NewScript;
        }

        public ScriptForm(Script NewScript, string NewEvent)
            : base(true, false)
        {
            MyScript = NewScript;
            this.Icon = ImageManager.GetIconFromImage("Script");
            this.Text = NewEvent;

            this.Controls.Add(MyValue);
            MyValue.Multiline = true;
            MyValue.Text = NewScript;
            MyValue.AllowTab = SoftwareSettings.GetBoolean("AllowTab", true);
            // Tab is either typed into the editor or used to move focus, never both.
            AllowTabbing = !MyValue.AllowTab;
            // Static subscription, removed when the form is disposed.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);

            MyValue.Focus();
            MyValue.ForceEmptyLine();

            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);

            this.MinimumSize = new System.Drawing.Size(SoftwareSettings.DialogSize.Width, 200);

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            Tools.Track(Tools.PlatformCode + "Script");
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new System.EventHandler(ScriptForm_Disposed);
        }

        private void ScriptForm_Disposed(object sender, System.EventArgs e)
        {
            GlobalChange.OnValueChanged -= new VObjectString(GlobalChange_OnValueChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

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

        public override void OnDialogButton(string Id)
        {
            // The script is committed only on confirm. After a cancel, Script still returns the
            // original one.
            MyScript = new Script(MyValue.Text);
            this.DialogResult = Render.DialogResult.OK;
            this.Close();
        }

        public Script Script
        {
            get
            {
                return MyScript;
            }
        }

        /// <summary>
        /// Rendering is paused around the bounds change so layout happens once.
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
