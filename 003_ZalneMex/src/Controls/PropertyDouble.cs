/*
 * Edits a number as one property row: a PropertyName label, a TextBoxPlus for typing and an
 * UpDownButton for stepping. MyValue holds the last accepted number. Text changes, steps and focus
 * loss compare it with the number parsed from the text, and raise OnChanged only when the two
 * differ and the number lies within Min..Max. While the box has focus only Max is enforced. Min is
 * applied on focus loss, or when a SafeTimer fires; each focused read of Value restarts that
 * timer, and its tick clamps the text.
 */
namespace ZalneMex.Controls {
  #region Using directives

  using System;
  using System.Drawing;
  using ZalneMex.Languages;
  using ZalneMex.Render;
  using ZalneMex.Utilities;

  #endregion

  //##########################################################################################

  public class PropertyDouble : RenderControl, PropertyInput {
    private VObject MyChanged;
    private double MyValue;
    /// <summary>
    /// Inclusive bounds for clamping and for raising OnChanged. Min starts at 0, so unless it is
    /// set, a negative entry is clamped to 0.
    /// </summary>
    public int Min, Max = Int32.MaxValue;
    private PropertyName MyName = new PropertyName();
    private TextBoxPlus MyTextBox = new TextBoxPlus();
    private UpDownButton MyMore = new UpDownButton();
    private SafeTimer MyTimer;

    public event VObject OnChanged { add { MyChanged = (VObject) System.Delegate.Combine(MyChanged, value); } remove { MyChanged = (VObject) System.Delegate.Remove(MyChanged, value); } }

    //##########################################################################################

    public PropertyDouble() {
      Controls.Add(MyName);
      Controls.Add(MyTextBox);
      Controls.Add(MyMore);
      MyTextBox.OnUpDown += new VObjectInt(this.MyTextBox_OnUpDown);
      MyMore.Click += new VObjectInt(this.MyMore_Click);
      // Set before TextChanged is subscribed, so this initial text, which matches the MyValue of
      // 0, runs no change handler.
      MyTextBox.Text = "0";
      Height = Art.PropertyMediumHeight;
      MyTextBox.Height = Height - 2;
      MyTextBox.TextChanged += new VObject(this.MyTextBox_TextChanged);
      MyTextBox.LostFocus += new VObject(this.MyTextBox_LostFocus);
      MyTextBox.GotFocus += new VObject(this.MyTextBox_GotFocus);
      DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
    }

    //##########################################################################################

    private void MyTextBox_OnUpDown(object Value1, int Value2) {
      MyMore_Click(Value1, Value2);
    }

    //##########################################################################################

    private void MyTextBox_GotFocus(object Value) {
      MyMore.ForceFocus = true;
    }

    //##########################################################################################

    private void MyMore_Click(object Value1, int Value2) {
      MyTextBox.Focus();
      // Steps from MyValue, not from the text. Example: MyValue 4, step +1 and Max 5 give 5;
      // another click gives 6, clamped to 5, whose text equals the current text, so nothing
      // happens.
      double dd = MyValue + Value2;
      if (dd > Max) dd = Max;
      else if (dd < Min) dd = Min;

      if (PropertyDouble.DoubleToString(dd, MyTextBox.Text) != MyTextBox.Text) {
        // MyValue is set before the text, so the TextChanged handler finds no difference when the
        // text parses back to dd; the raise below is then the only one.
        MyValue = dd;
        MyTextBox.Text = PropertyDouble.DoubleToString(dd, MyTextBox.Text);
        MyTextBox.SelectionStart = 0;
        MyTextBox.SelectionLength = MyTextBox.Text.Length;
        if (MyChanged != null) MyChanged(this);
      }
    }

    //##########################################################################################

    public static string DoubleToString(double Value) {
      return Value.ToString();
    }

    //##########################################################################################

    public static string DoubleToString(double Value, string TextValue) {
      string Text = Value.ToString();
      // Keeps a '.' the user has just typed. Example: text "3." with value 3 formats as "3", which
      // has no '.', so "3." is returned and the edit is not undone.
      if (string.IsNullOrEmpty(TextValue) == false && Text.IndexOf('.') == -1 && TextValue.EndsWith(".")) Text += ".";
      return Text;
    }

    //##########################################################################################

    private void Art_OnInterfaceSizeChanged() {
      Height = Art.PropertyMediumHeight;
      MyTextBox.Height = Height - 2;
    }

    //##########################################################################################

    protected override void OnEnabledChanged() {
      MyTextBox.Enabled = Enabled;
    }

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

    ~PropertyDouble() {
      if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; }
    }

    //##########################################################################################

    public override void Dispose() {
      if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; }
      // Removes the handlers the constructor added, so those events stop calling into this
      // disposed control.
      DalreTo.OnLanguageChanged -= new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged -= new VEmpty(this.Art_OnInterfaceSizeChanged);
      base.Dispose();
    }

    //##########################################################################################

    private void MyTextBox_LostFocus(object sender) {
      MyMore.ForceFocus = false;
      if (MyValue != Value) {
        MyValue = Value;
        // OnChanged is raised only within Min..Max; the unfocused read of Value has already
        // clamped the text.
        if (MyChanged != null) if (MyValue >= Min && MyValue <= Max) MyChanged(this);
      }
    }

    //##########################################################################################

    private void MyTextBox_TextChanged(object sender) {
      // Raises only while the user types a value in range; text written while unfocused just
      // resyncs MyValue, and LostFocus reports the clamped result.
      if (Value != MyValue) {
        MyValue = Value;
        if (MyChanged != null) if (MyTextBox.Focused && MyValue >= Min && MyValue <= Max) MyChanged(this);
      }
    }

    //##########################################################################################

    public double Value {
      get {
        if (string.IsNullOrEmpty(MyTextBox.Text)) return MyValue;
        double dd = Tools.ToDouble(MyTextBox.Text);
        if (MyTextBox.Focused == false) {
          if (dd > Max) dd = Max;
          else if (dd < Min) dd = Min;
        } else {
          // Focused reads cap only at Max, so typing 1 on the way to 15 with Min 10 is not forced
          // to 10, and the text is left as typed.
          if (dd > Max) dd = Max;
          if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; }
          // Every focused read replaces the timer, so TSOnTick runs only after the reads stop.
          MyTimer = new SafeTimer(new VObject(this.OnTick), 1000, 1000);
        }
        // Rewriting fires TextChanged, which reads Value again; the text then matches, so the
        // rewrite does not repeat. The selection is kept across the assignment.
        if (MyTextBox.Focused == false && PropertyDouble.DoubleToString(dd, MyTextBox.Text) != MyTextBox.Text) {
          int Start = MyTextBox.SelectionStart;
          int Length = MyTextBox.SelectionLength;
          MyTextBox.Text = PropertyDouble.DoubleToString(dd, MyTextBox.Text);
          MyTextBox.SelectionStart = Start;
          MyTextBox.SelectionLength = Length;
        }
        return dd;
      }
      set {
        // No clamping and no OnChanged raise here; the current text is passed so that a trailing
        // '.' survives.
        if (MyValue != value) {
          MyValue = value;
          MyTextBox.Text = PropertyDouble.DoubleToString(value, MyTextBox.Text);
        }
      }
    }

    //##########################################################################################

    private void OnTick(object State) {
      try {
        if (InvokeRequired) Invoke(new VEmpty(this.TSOnTick)); else TSOnTick();
      } catch {
        // Any exception from marshalling or from the update drops the timer, so it stops calling
        // back.
        if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; }
      }
    }

    //##########################################################################################

    private void TSOnTick() {
      if (MyTimer != null) { MyTimer.Dispose(); MyTimer = null; }
      if (IsDisposed) return;

      // Both bounds apply here: with Min 10, a typed 7 becomes 10 once the timer fires.
      double dd = Tools.ToDouble(MyTextBox.Text);
      if (dd > Max) dd = Max;
      else if (dd < Min) dd = Min;

      if (PropertyDouble.DoubleToString(dd, MyTextBox.Text) != MyTextBox.Text) {
        int Start = MyTextBox.SelectionStart;
        int Length = MyTextBox.SelectionLength;
        MyTextBox.Text = PropertyDouble.DoubleToString(dd, MyTextBox.Text);
        MyTextBox.SelectionStart = Start;
        MyTextBox.SelectionLength = Length;
      }
    }

    //##########################################################################################

    protected override void OnResize() {
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      // Example: Width 300, Height 28 and a text box height of 26 put the text box at x 125, y 1,
      // width 150, and the button at x 276, width 24.
      MyTextBox.Bounds = new Rectangle(125, (Height - MyTextBox.Height) / 2, Width - 125 - Height + 3, MyTextBox.Height);
      MyMore.Bounds = new Rectangle(Width - Height + 4, 1, Height - 4, Height - 2);
    }
  }
}
