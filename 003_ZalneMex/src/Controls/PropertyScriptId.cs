/*
 * A property-grid row for editing a ScriptId, with a name label on the left, a script icon in a
 * square beside it and a text box filling the rest. Typed text is parsed into a ScriptId.
 * OnChanged fires only when the parsed value differs from the last stored one and the box has
 * focus. Reading Value while the box is focused restarts a one-second timer whose tick rewrites
 * the text in the parsed value's string form, keeping the selection. Language and interface-size
 * handlers are attached in the constructor and detached in Dispose.
 */
using System.ComponentModel;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    public class PropertyScriptId : RenderControl, PropertyInput
    {
        #region Events

        public event VObject OnChanged;

        #endregion
        #region Variables

        ScriptId MyValue = new ScriptId("");
        PropertyName MyName = new PropertyName();
        TextBoxPlus MyTextBox = new TextBoxPlus();

        #endregion
        #region Constructor

        public PropertyScriptId()
        {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Height = Art.PropertyMediumHeight;

            MyTextBox.AllowClear = true;
            // Two pixels shorter than the row, matching the one-pixel top offset OnResize gives
            // the box.
            MyTextBox.Height = Height - 2;
            MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);

            // These static events keep a reference to this control until Dispose detaches the
            // handlers.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);

            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertyMediumHeight;
            MyTextBox.Height = Height - 2;
        }

        #endregion
        #region Destructor

        /// <summary>
        /// The finalizer only drops the timer; the static event handlers are detached only by
        /// Dispose.
        /// </summary>
        ~PropertyScriptId()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }

        public override void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }

            // Removing a freshly built delegate works because delegates compare equal by target
            // and method.
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

        #endregion

        #region Properties

        public bool ReadOnly
        {
            get
            {
                return MyTextBox.ReadOnly;
            }
            set
            {
                MyTextBox.ReadOnly = value;
            }
        }

        public LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }

        #endregion
        #region Functions

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyTextBox.Focus();

            base.OnMouseDown(e);
        }

        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();

            Invalidate();
        }

        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }

        void MyTextBox_TextChanged(object sender)
        {
            // Value parses the current text, so this compares parsed ids rather than raw strings;
            // while focused, the read also restarts the normalising timer.
            if (Value != MyValue)
            {
                MyValue = Value;
                // Only edits made while the box is focused are reported, but MyValue tracks every
                // change.
                if (OnChanged != null && MyTextBox.Focused)
                {
                    OnChanged(this);
                }
            }
        }

        public ScriptId Value
        {
            get
            {
                ScriptId Value = ScriptId.Parse(MyTextBox.Text);
                // While the user types, each read replaces the timer, so the rewrite happens one
                // second after the last read rather than mid-keystroke.
                if (MyTextBox.Focused)
                {
                    if (MyTimer != null)
                    {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                    MyTimer = new SafeTimer(OnTick, 1000, 1000);
                }
                else
                {
                    // Without focus the text is rewritten at once, and the saved selection start
                    // and length are put back afterwards.
                    if (Value.ToString() != MyTextBox.Text)
                    {
                        int SS = MyTextBox.SelectionStart;
                        int SL = MyTextBox.SelectionLength;
                        MyTextBox.Text = Value.ToString();
                        MyTextBox.SelectionStart = SS;
                        MyTextBox.SelectionLength = SL;
                    }
                }
                return Value;
            }
            set
            {
                // MyValue is set before Text, so the TextChanged handler this triggers compares
                // against the new value.
                if (MyValue != value)
                {
                    MyValue = value;
                    MyTextBox.Text = value.ToString();
                }
            }
        }

        private void OnTick(object State)
        {
            try
            {
                // The timer callback may arrive off the UI thread, so the work is marshalled
                // through Invoke.
                if (InvokeRequired)
                {
                    Invoke(new VEmpty(TSOnTick));
                    return;
                }

                TSOnTick();
            }
            catch
            {
                // If the tick fails, for example when invoking on a control being torn down, the
                // timer is dropped.
                if (MyTimer != null)
                {
                    MyTimer.Dispose();
                    MyTimer = null;
                    return;
                }
            }
        }

        private void TSOnTick()
        {
            // Although created with a 1000 ms period, the timer is disposed on its first tick, so
            // it acts once.
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
            // A tick can still arrive after the control is disposed.
            if (IsDisposed)
            {
                return;
            }
            ScriptId Value = ScriptId.Parse(MyTextBox.Text);
            if (Value.ToString() != MyTextBox.Text)
            {
                int SS = MyTextBox.SelectionStart;
                int SL = MyTextBox.SelectionLength;
                MyTextBox.Text = Value.ToString();
                MyTextBox.SelectionStart = SS;
                MyTextBox.SelectionLength = SL;
            }
        }

        protected override void OnEnabledChanged()
        {
            MyTextBox.Enabled = Enabled;
        }

        SafeTimer MyTimer;

        #endregion
        #region Interface

        protected override void OnResize()
        {
            MyName.Bounds = new System.Drawing.Rectangle(0, 0, 125, Height);
            // Label is 125 pixels wide, a Height-wide square follows for the icon, and the box
            // takes the rest: Width 400, Height 24 gives the box x 149, width 251, height 22.
            MyTextBox.Bounds = new System.Drawing.Rectangle(125 + Height, 1, Width - 125 - Height, Height - 2);
        }

        public override void OnRender(RenderEvent e)
        {
            base.OnRender(e);
            // The icon is centred in the same square that OnResize leaves between label and box.
            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Script"), new System.Drawing.Rectangle(125, 0, Height, Height), 2);
        }

        #endregion
    }
}
