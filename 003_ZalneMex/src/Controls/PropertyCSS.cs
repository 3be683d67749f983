using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Property row: a name on the left, an inline multiline editor, and a button that opens the CSS
    /// dialog.
    /// </summary>
    public class PropertyCSS :
        RenderControl,
        PropertyInput
    {
        PropertyName MyName = new PropertyName();
        PushButton MyMore = new PushButton();
        TextBoxPlus MyTextBox = new TextBoxPlus();
        ZalneMex.CustomValues.CSS MyValue;
        public event VObject OnChanged;
        string MyPositionId;
        public PropertyCSS()
        {
            Controls.Add(MyName);
            Controls.Add(MyTextBox);
            Controls.Add(MyMore);
            MyTextBox.Multiline = true;
            MyMore.Symbol = Symbols.List;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += new ZalneMex.VObject(MyMore_Click);
            Height = 40;
            MyTextBox.TextChanged += new ZalneMex.VObject(MyTextBox_TextChanged);
            DalreTo.OnLanguageChanged += new ZalneMex.VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= new ZalneMex.VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            OnResize();
        }
        public LangText Help
        {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }
        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        public string PositionId
        {
            get
            {
                return MyPositionId;
            }
            set
            {
                MyPositionId = value;
            }
        }
        /// <summary>
        /// OnChanged is raised only when the user confirms the dialog and the result differs from
        /// the current value.
        /// </summary>
        void MyMore_Click(object Value)
        {
            Forms.CSSForm SourceForm = Forms.CSSForm.Create(this.Value, Name, PositionId);
            DialogResult dr = SourceForm.ShowDialog(Controls.HostControl);
            if (dr == DialogResult.OK)
            {
                if (this.Value != SourceForm.CSS)
                {
                    this.Value = SourceForm.CSS;
                    if (OnChanged != null)
                        OnChanged.Invoke(this);
                }
            }
        }
        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        public LangText Name
        {
            get { return MyName.Text; }
            set { MyName.Text = value; }
        }
        /// <summary>
        /// Raises OnChanged only when the edited text differs from the stored value, so setting
        /// Value in code, which already updates MyValue, does not raise it again.
        /// </summary>
        void MyTextBox_TextChanged(object sender)
        {
            if (Value != MyValue)
            {
                MyValue = new CustomValues.CSS((string)Value);
                if (OnChanged != null)
                    OnChanged.Invoke(this);
            }
        }
        /// <summary>
        /// The getter returns a new object on every call, built from the textbox. The comparisons
        /// use != on the value type, so they depend on how that type defines equality.
        /// </summary>
        public ZalneMex.CustomValues.CSS Value
        {
            get
            {
                return new CustomValues.CSS(MyTextBox.Text);
            }
            set
            {
                if (MyValue != value)
                {
                    MyValue = value;
                    MyTextBox.Text = value.ToString();
                }
            }
        }
        /// <summary>
        /// The name column is a fixed 125 pixels wide. The button is square, sized from the medium
        /// property height, and sits at the right edge; the textbox fills the space between.
        /// </summary>
        protected override void OnResize()
        {
            int MySize = ZalneMex.Utilities.Art.PropertyMediumHeight - 3;
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            MyTextBox.Bounds = new Rectangle(125, 0, Width - 125 + 3 - MySize - 4, Height);
            MyMore.Bounds = new Rectangle(Width - MySize, 0, MySize, MySize);
        }
    }
}
