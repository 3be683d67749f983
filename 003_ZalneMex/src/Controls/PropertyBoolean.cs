/*
 * Shows one boolean setting as a row with a name label on the left and a checkbox on the right.
 * Checkbox changes are passed on through the row's own OnChanged, with the row itself as sender.
 * The constructor subscribes to static language and interface-size events, and Dispose removes
 * those handlers. Height follows Art.PropertySmallHeight, and the layout is rebuilt on resize.
 */
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    public class PropertyBoolean : RenderControl, PropertyInput
    {
        public event VObject OnChanged;
        private PropertyName MyName = new PropertyName();
        private CheckBoxPlus MyCheckBox = new CheckBoxPlus();
        public PropertyBoolean()
        {
            Controls.Add(MyName);
            Controls.Add(MyCheckBox);
            Height = Art.PropertySmallHeight;
            MyCheckBox.OnChanged += new VObject(MyCheckBox_OnChanged);
            // These static events keep a reference to this control until Dispose removes the
            // handlers. Removing with a new delegate works because delegates with the same target
            // and method compare equal.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        private void Art_OnInterfaceSizeChanged()
        {
            Height = Art.PropertySmallHeight;
        }
        public LangText Help
        {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // A click anywhere on the row gives keyboard focus to the checkbox.
            MyCheckBox.Focus();
            base.OnMouseDown(e);
        }
        private void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public LangText Name
        {
            get { return MyName.Text; }
            set { MyName.Text = value; }
        }
        private void MyCheckBox_OnChanged(object Value)
        {
            // Passes this rather than the checkbox value, so handlers read Value themselves.
            if (OnChanged != null) { OnChanged(this); }
        }
        public bool Value
        {
            get
            {
                return MyCheckBox.Value;
            }
            set
            {
                if (MyCheckBox.Value != value)
                {
                    MyCheckBox.Value = value;
                }
            }
        }
        protected override void OnResize()
        {
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            // The checkbox is a square as tall as the row. For example, with Height 20 it spans x
            // 125 to 145.
            MyCheckBox.Bounds = new Rectangle(125, 0, Height, Height);
        }
    }
}
