/*
 * Edits a folder path as one property row: a PropertyName label, a TextBoxPlus holding the path
 * and a push button that opens a FolderBrowserDialog. Value reads straight from the text box, and
 * MyValue holds the last value seen. Each text change that differs from MyValue raises OnChanged,
 * whether it was typed or chosen in the dialog. The Value setter updates MyValue first, so it
 * normally raises nothing.
 */
namespace ZalneMex.Controls {
  #region Using directives

  using System;
  using System.IO;
  using System.Drawing;
  using ZalneMex.Languages;
  using ZalneMex.Render;
  using ZalneMex.Utilities;

  #endregion

  //##########################################################################################

  public class PropertyFolder : RenderControl, PropertyInput {
    private VObject MyChanged;
    private string MyValue = "";
    private PushButton MyMore = new PushButton();
    private PropertyName MyName = new PropertyName();
    private TextBoxPlus MyTextBox = new TextBoxPlus();

    public event VObject OnChanged { add { MyChanged = (VObject) System.Delegate.Combine(MyChanged, value); } remove { MyChanged = (VObject) System.Delegate.Remove(MyChanged, value); } }

    //##########################################################################################

    public PropertyFolder() {
      Controls.Add(MyName);
      Controls.Add(MyTextBox);
      Controls.Add(MyMore);
      MyMore.Symbol = Symbols.More;
      MyMore.Arrangement = ButtonArrangements.Symbol;
      MyMore.Click += new VObject(this.MyMore_Click);
      Height = Art.PropertyMediumHeight;
      MyTextBox.Height = Height - 2;
      MyTextBox.TextChanged += new VObject(this.MyTextBox_TextChanged);
      DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
      Height = Art.PropertyMediumHeight;
    }

    //##########################################################################################

    private void Art_OnInterfaceSizeChanged() {
      Height = Art.PropertyMediumHeight;
      MyTextBox.Height = Height - 2;
    }

    //##########################################################################################

    public LangText Help { get { return MyName.Help; } set { MyName.Help = value; } }

    //##########################################################################################

    public override void OnMouseDown(RenderMouseEvent e) {
      // Clicking the row focuses the browse button rather than the text box.
      MyMore.Focus();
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

    private void MyMore_Click(object State) {
      FolderBrowserDialog dlg = new FolderBrowserDialog();

      try {
        // Opening the dialog creates the folder named in MyValue if it does not exist yet. Any
        // exception from the check or from the creation selects
        // SystemInformation.MyDocumentsFolder instead.
        if (System.IO.Directory.Exists(MyValue) == false) System.IO.Directory.CreateDirectory(MyValue);
        dlg.SelectedPath = MyValue;
      } catch {
        dlg.SelectedPath = SystemInformation.MyDocumentsFolder;
      }

      // The dialog's description is the localized row name.
      dlg.Description = (string) Name;

      DialogResult result = dlg.ShowDialog(Controls.HostControl);
      // Only OK changes anything. The new path goes through the text box, so MyTextBox_TextChanged
      // updates MyValue and raises OnChanged.
      if (result == DialogResult.OK) MyTextBox.Text = dlg.SelectedPath;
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
        if (MyValue != value) {
          // Null is stored as an empty string. The comparison above runs before this, so setting
          // null while MyValue is empty just assigns the same empty text again.
          if (value == null) value = "";
          MyValue = value;
          MyTextBox.Text = value.ToString();
        }
      }
    }

    //##########################################################################################

    protected override void OnResize() {
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      // Example: Width 300 and Height 28 give a text box at x 125, width 148, and a square button
      // at x 274, width 26, ending at the right edge.
      MyTextBox.Bounds = new Rectangle(125, 1, (Width - 125 + 3) - Height - 2, Height - 2);
      MyMore.Bounds = new Rectangle(Width - Height + 2, 1, Height - 2, Height - 2);
    }
  }
}
