/*
 * Edits an Easing value as an integer slider running from -10 to 10, with a name label on its
 * left. The label and the slider are child controls, and Min, Max, Name and Help pass straight
 * through to them. Slider changes are raised again as OnChanged, with this control as the
 * argument. The constructor subscribes to two static events, so Dispose must run to remove those
 * handlers; otherwise the static events keep holding this control.
 */
using ZalneMex.Render;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Windows.Forms;
using System.Drawing;


namespace ZalneMex.Controls {
    public class PropertyEasing : RenderControl, PropertyInput {

        PropertyName MyName = new PropertyName();
        SlideDirPlus MySlider = new SlideDirPlus();
        public event VObject OnChanged;

        public PropertyEasing() {
            Controls.Add(MyName);
            Controls.Add(MySlider);
            MySlider.Min = -10;
            MySlider.Max = 10;
            MySlider.OnChanged += new VObject(MySlider_OnChanged);
            Height = Art.PropertyMediumHeight;
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public override void Dispose() {
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged() {
            Height = Art.PropertyMediumHeight;
        }

        public LangText Help {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }

        public override void OnMouseDown(RenderMouseEvent e) {
            MySlider.Focus();
            base.OnMouseDown(e);
        }

        public int Min {
            get {
                return MySlider.Min;
            }
            set {
                MySlider.Min = value;
            }

        }

        public int Max {
            get {
                return MySlider.Max;
            }
            set {
                MySlider.Max = value;
            }
        }

        /// <summary>
        /// Listeners receive the control, not the slider's value, and read Value to get the new
        /// Easing.
        /// </summary>
        void MySlider_OnChanged(object Value) {
            if (OnChanged != null) {
                OnChanged(this);
            }
        }

        void DalreTo_OnLanguageChanged() {
            MyName.Refresh();
            Invalidate();
        }

        public LangText Name {
            get {
                return MyName.Text;
            }
            set {
                MyName.Text = value;
            }
        }

        public Easing Value {
            get {
                return new Easing(MySlider.Value);
            }
            set {
                // The slider is written only when the converted double differs from its current
                // int. The stored value is truncated toward zero, so a value converting to 3.7 is
                // stored as 3 and reads back as 3.
                if (MySlider.Value != (double)value) {
                    MySlider.Value = (int)(double)value;
                }
            }
        }

        protected override void OnResize() {
            // The label takes a fixed 125 pixels and the slider gets the rest of the width. The
            // slider's top is computed from its height before the new bounds are applied, which
            // centres it vertically.
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            MySlider.Bounds = new Rectangle(125, (Height - MySlider.Height) / 2, Width - 125, Height);
        }
    }
}
