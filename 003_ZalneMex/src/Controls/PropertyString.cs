/*
 * Edits a text value as one property row. It is either single-line beside a fixed-width name
 * label, or multi-line, filling the row with a list button that opens a TXTForm editor. Value
 * reads straight from the text box. MyValue keeps the last value seen, so typing raises OnChanged
 * once per real change; the Value setter and the editor route update MyValue before the text.
 * OwnerName, Name and PositionId are only passed on to TXTForm.Create.
 */
namespace ZalneMex.Controls {
  #region Using directives

  using System;
  using System.Drawing;
  using ZalneMex.Languages;
  using ZalneMex.Render;
  using ZalneMex.Utilities;
  using ZalneMex.Forms;

  #endregion

  //##########################################################################################

  public class PropertyString : RenderControl, PropertyInput {
    private VObject MyChanged;
    private string MyValue = "";
    private string MyOwnerName;
    private bool MyMultiLine;
    private string MyPositionId;
    private PropertyName MyName = new PropertyName();
    private PushButton MyMore = new PushButton();
    private TextBoxPlus MyTextBox = new TextBoxPlus();

    public event VObject OnChanged { add { MyChanged = (VObject) System.Delegate.Combine(MyChanged, value); } remove { MyChanged = (VObject) System.Delegate.Remove(MyChanged, value); } }

    //##########################################################################################

    public PropertyString() {
      Controls.Add(MyName);
      Controls.Add(MyTextBox);
      Controls.Add(MyMore);
      MyMore.Symbol = Symbols.List;
      MyMore.Arrangement = ButtonArrangements.Symbol;
      // Hidden by default. MultiLine and ReadOnly both set its visibility and whichever is set
      // last wins, so ReadOnly false shows it even on a single-line row.
      MyMore.Visible = false;
      MyMore.Click += new VObject(this.MyMore_Click);
      Height = Art.PropertyMediumHeight;
      MyTextBox.AllowClear = true;
      MyTextBox.Height = Height - 2;
      MyTextBox.TextChanged += new VObject(this.MyTextBox_TextChanged);
      DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
    }

    /// <summary>
    /// Removes the handlers added in the constructor, so the language and size events stop reaching
    /// this control after disposal.
    /// </summary>
    public override void Dispose() {
      DalreTo.OnLanguageChanged -= new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged -= new VEmpty(this.Art_OnInterfaceSizeChanged);
      base.Dispose();
    }

    //##########################################################################################

    public string OwnerName { get { return MyOwnerName; } set { MyOwnerName = value; } }

    //##########################################################################################

    public string PositionId { get { return MyPositionId; } set { MyPositionId = value; } }

    //##########################################################################################

    private void MyMore_Click(object Value) {
      TXTForm Form = null;
      if (string.IsNullOrEmpty(OwnerName) == false) {
        // Title choice: with an owner, a row named "~Content" uses the owner name alone and any
        // other row uses "Owner : Name"; without an owner, the title is just the row name.
        if (Name.Value == "~Content")
          Form = TXTForm.Create(this.Value, OwnerName, PositionId);
        else
          Form = TXTForm.Create(this.Value, OwnerName + " : " + (string) Name, PositionId);
      } else

        Form = TXTForm.Create(this.Value, (string) Name, PositionId);
      DialogResult Result = Form.ShowDialog(Controls.HostControl);
      // Cancel, or an unchanged text, leaves everything as it was.
      if (Result == DialogResult.OK && this.Value != Form.TXT) {
        // The setter updates MyValue before the text, so TextChanged raises nothing and OnChanged
        // has to be raised here explicitly.
        this.Value = Form.TXT;
        if (MyChanged != null) MyChanged(this);
      }
    }

    //##########################################################################################

    public bool Password { get { return MyTextBox.Password; } set { MyTextBox.Password = value; } }

    //##########################################################################################

    private void Art_OnInterfaceSizeChanged() {
      // Resets to the medium height whatever MultiLine is set to.
      Height = Art.PropertyMediumHeight;
      MyTextBox.Height = Height - 2;
    }

    //##########################################################################################

    public bool ReadOnly { get { return MyTextBox.ReadOnly; } set { MyTextBox.ReadOnly = value; MyMore.Visible = !value; } }

    //##########################################################################################

    public LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }

    //##########################################################################################

    public override void OnMouseDown(RenderMouseEvent e) {
      MyTextBox.Focus();
      base.OnMouseDown(e);
    }

    //##########################################################################################

    private void DalreTo_OnLanguageChanged() {
      MyName.Refresh();
      Invalidate();
    }

    //##########################################################################################

    public LangText Name { get { return MyName.Text; } set { MyName.Text = value; } }

    //##########################################################################################

    public bool MultiLine {
      get { return MyMultiLine; }
      set {
        MyMultiLine = value;
        // Multi-line uses fixed heights (60 for the row, 28 and a 26 text box otherwise) rather
        // than Art.PropertyMediumHeight, hides the name label and calls OnResize directly to lay
        // out again.
        if (value) {
          Height = 60;
          MyTextBox.Multiline = true;
          MyTextBox.Height = Height - 2;
          MyMore.Visible = true;
        } else {
          Height = 28;
          MyTextBox.Multiline = false;
          MyTextBox.Height = 26;
          MyMore.Visible = false;
        }
        MyName.Visible = value == false;
        OnResize();
      }
    }

    //##########################################################################################

    private void MyTextBox_TextChanged(object sender) {
      if (Value != MyValue) {
        MyValue = Value;
        if (MyChanged != null) MyChanged(this);
      }
    }

    //##########################################################################################

    public string Value {
      get { return MyTextBox.Text; }
      set {
        // Assigning MyValue first keeps MyTextBox_TextChanged from raising OnChanged for
        // programmatic sets. Null is stored as an empty string.
        if (MyValue != value) {
          if (value == null) value = "";
          MyValue = value;
          MyTextBox.Text = value.ToString();
          if (Enabled == false) Invalidate();
        }
      }
    }

    //##########################################################################################

    protected override void OnEnabledChanged() {
      MyTextBox.Enabled = Enabled;
    }

    //##########################################################################################

    protected override void OnResize() {
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      if (MultiLine) {
        // Example: with PropertyMediumHeight 28, Width 300 and Height 60, the button is 25 by 25
        // at x 275, y 0, and the text box spans x 1 to 274 with height 58.
        int ButtonWidth = Art.PropertyMediumHeight - 3;
        MyMore.Bounds = new Rectangle(Width - ButtonWidth, 0, ButtonWidth, ButtonWidth);
        MyTextBox.Bounds = new Rectangle(1, 1, Width - ButtonWidth - 2, Height - 2);
      } else {
        // Single-line: the text box takes everything to the right of the 125-pixel name column.
        MyTextBox.Bounds = new Rectangle(125, 1, Width - 125, Height - 2);
      }
    }
  }
}
