/*
 * Rendered integer editor made of a name label, a text box and an up/down button. The text box
 * text is the live value: reading Value parses it and clamps it, while MyValue caches the last
 * accepted number. When the box is unfocused, a read clamps to Min..Max and rewrites the text.
 * While it is focused, only Max is applied, and each read restarts a one-second timer whose tick
 * clamps the text on the UI thread. OnChanged fires from stepping, and from focused edits or focus
 * loss while the value is in range. Language and interface-size subscriptions made in the
 * constructor are removed in Dispose.
 */
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls {
    public class PropertyInteger : RenderControl, PropertyInput {
        public event VObject OnChanged;
        private PropertyName MyName = new PropertyName();
        private TextBoxPlus MyTextBox = new TextBoxPlus();
        private UpDownButton MyMore = new UpDownButton();
        private int MyValue;
        private bool MyIsPercent;
        public int Max = int.MaxValue;
        public int Min;
        public int NameWidth = 125;
        private SafeTimer MyTimer;
        public PropertyInteger() {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MyMore);
            MyTextBox.OnUpDown += MyTextBox_OnUpDown;
            MyMore.Click += MyMore_Click;
            MyTextBox.Text = "0";
            Height = Art.PropertyMediumHeight;
            // Two pixels shorter than the control, so OnResize centres it with a one-pixel margin
            // above and below.
            MyTextBox.Height = Height - 2;
            MyTextBox.TextChanged += MyTextBox_TextChanged;
            MyTextBox.LostFocus += MyTextBox_LostFocus;
            MyTextBox.GotFocus += MyTextBox_GotFocus;
            DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public bool IsPercent
        {
            get { return MyIsPercent; }
            set { MyIsPercent = value; }
        }
        #region Callbacks
        /// <summary>
        /// Arrow keys in the text box use the same stepping path as the button, with Value2 as the
        /// step.
        /// </summary>
        private void MyTextBox_OnUpDown(object Value1, int Value2) {
            MyMore_Click(Value1, Value2);
        }
        private void MyTextBox_GotFocus(object Value) {
            MyMore.ForceFocus = true;
        }
        /// <summary>
        /// Steps from the cached MyValue, not from the text. For example, with MyValue 98, Max 100
        /// and a step of +5, the sum 103 is clamped to 100. The text is then replaced and fully
        /// selected. OnChanged fires only when the formatted result differs from the current text,
        /// so stepping past a bound that is already shown does nothing.
        /// </summary>
        private void MyMore_Click(object Value1, int Value2) {
            MyTextBox.Focus();
            int temp = MyValue + Value2;
            if (temp > Max) {
                temp = Max;
            } else if (temp < Min) {
                temp = Min;
            }
            if (ValueToString(temp) != MyTextBox.Text) {
                MyValue = temp;
                MyTextBox.Text = ValueToString(temp);
                MyTextBox.SelectionStart = 0;
                MyTextBox.SelectionLength = MyTextBox.Text.Length;
                if (OnChanged != null) {
                    OnChanged(this);
                }
            }
        }
        /// <summary>
        /// With IsPercent set, 50 becomes "50%"; otherwise it becomes "50".
        /// </summary>
        private string ValueToString(int NewValue) {
            if (IsPercent) {
                return NewValue + "%";
            }
            return NewValue.ToString();
        }

        private void Art_OnInterfaceSizeChanged() {
            Height = Art.PropertyMediumHeight;
            MyTextBox.Height = Height - 2;
        }
        protected override void OnEnabledChanged() {
            MyTextBox.Enabled = Enabled;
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

        public override void OnMouseDown(RenderMouseEvent e) {
            MyTextBox.Focus();
            base.OnMouseDown(e);
        }
        private void DalreTo_OnLanguageChanged() {
            MyName.Refresh();
            Invalidate();
        }
        #endregion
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
        /// <summary>
        /// The finalizer releases only the timer; event unsubscription happens in Dispose.
        /// </summary>
        ~PropertyInteger() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
        public override void Dispose() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
            DalreTo.OnLanguageChanged -= DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }
        /// <summary>
        /// Reading Value here, once focus has moved away, runs the full Min..Max clamp and rewrites
        /// any out-of-range text.
        /// </summary>
        private void MyTextBox_LostFocus(object sender) {
            MyMore.ForceFocus = false;
            if (MyValue != Value) {
                MyValue = Value;
                // Fires only while the value is in range; the unfocused read of Value has already
                // clamped the text.
                if (OnChanged != null && MyValue >= Min && MyValue <= Max) {
                    OnChanged(this);
                }
            }
        }
        /// <summary>
        /// Updates the cache on every edit, but notifies only while the box has focus and the value
        /// is within Min..Max, so a partial entry such as "1" with Min 10 is cached without firing.
        /// </summary>
        private void MyTextBox_TextChanged(object sender) {
            if (Value != MyValue) {
                MyValue = Value;
                if (OnChanged != null && MyTextBox.Focused && MyValue >= Min && MyValue <= Max) {
                    OnChanged(this);
                }
            }
        }
        public int Value
        {
            get {
                // Empty text, such as mid-edit after deleting everything, returns the cached value
                // unchanged.
                if (string.IsNullOrEmpty(MyTextBox.Text)) {
                    return MyValue;
                }
                int temp = Tools.ToInt(MyTextBox.Text);
                if (!MyTextBox.Focused) {
                    if (temp > Max) {
                        temp = Max;
                    } else if (temp < Min) {
                        temp = Min;
                    }
                } else {
                    if (temp > Max) {
                        temp = Max;
                    }
                    if (MyTimer != null) {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                    MyTimer = new SafeTimer(OnTick, 1000, 1000);
                }
                // Rewrites the text to the clamped form and restores the caret and selection. For
                // example, with Max 100 an unfocused "150" becomes "100".
                if (!MyTextBox.Focused && ValueToString(temp) != MyTextBox.Text) {
                    if (string.IsNullOrEmpty(MyTextBox.Text)) {
                        MyTextBox.Text = ValueToString(temp);
                        MyTextBox.SelectAll();
                    } else {
                        int select = MyTextBox.SelectionStart;
                        int selectL = MyTextBox.SelectionLength;
                        MyTextBox.Text = ValueToString(temp);
                        MyTextBox.SelectionStart = select;
                        MyTextBox.SelectionLength = selectL;
                    }
                }
                return temp;
            }
            set
            {
                // Stores the number without clamping and rewrites the text only when it differs
                // from the cache.
                if (MyValue != value) {
                    MyValue = value;
                    MyTextBox.Text = ValueToString(value);
                }
            }
        }
        /// <summary>
        /// Moves the timer callback onto the UI thread with Invoke when needed. Any exception
        /// thrown along the way disposes the timer instead of propagating.
        /// </summary>
        private void OnTick(object State) {
            try {
                if (InvokeRequired) {
                    Invoke(new VEmpty(TSOnTick));
                } else {
                    TSOnTick();
                }
            } catch {
                if (MyTimer != null) {
                    MyTimer.Dispose();
                    MyTimer = null;
                }
            }
        }
        private void TSOnTick() {
            // Disposing the timer first makes each scheduled correction run at most once.
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
            if (IsDisposed) {
                return;
            }
            // Unlike the focused getter, this applies both bounds, and it rewrites the text
            // without firing OnChanged.
            int temp = Tools.ToInt(MyTextBox.Text);
            if (temp > Max) {
                temp = Max;
            } else if (temp < Min) {
                temp = Min;
            }
            if (ValueToString(temp) != MyTextBox.Text) {
                int select = MyTextBox.SelectionStart;
                int selectL = MyTextBox.SelectionLength;
                MyTextBox.Text = ValueToString(temp);
                MyTextBox.SelectionStart = select;
                MyTextBox.SelectionLength = selectL;
            }
        }
        /// <summary>
        /// Lays out the label, text box and a square button left to right. For example, with Width
        /// 300, Height 24 and NameWidth 125, the text box starts at x 125 with width 154. The
        /// button starts at x 280 with size 20 by 22.
        /// </summary>
        protected override void OnResize() {
            MyName.Bounds = new Rectangle(0, 0, NameWidth, Height);
            MyTextBox.Bounds = new Rectangle(NameWidth, (Height - MyTextBox.Height) / 2, Width - NameWidth - Height + 3, MyTextBox.Height);
            MyMore.Bounds = new Rectangle(Width - Height + 4, 1, Height - 4, Height - 2);
        }
    }
}
