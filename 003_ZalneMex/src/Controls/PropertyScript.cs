/*
 * A property-grid row for a script, with a 125-pixel name label, a multiline text box for inline
 * editing and a list button that opens a modal ScriptForm. Typing updates the stored script and
 * raises OnChanged when it differs. The dialog path assigns the edited script through Value and
 * raises OnChanged only when the dialog returns OK with a different script. Value always builds a
 * new Script from the current text box contents. The row detaches from the language and
 * interface-size events in Dispose.
 */
using System;
using System.Collections.Generic;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls {
  public class PropertyScript : RenderControl, PropertyInput {
    PropertyName MyName = new PropertyName();
    PushButton MyMore = new PushButton();
    TextBoxPlus MyTextBox = new TextBoxPlus();
    private Script MyValue;
    private VObject OnChangedEvent;
    public event VObject OnChanged {
      add {
        VObject vNewEvent;
        VObject vOldEvent;
        do {
          vOldEvent = this.OnChangedEvent;
          vNewEvent = (VObject)System.Delegate.Combine(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VObject>(ref this.OnChangedEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
      remove {
        VObject vNewEvent;
        VObject vOldEvent;
        do {
          vOldEvent = this.OnChangedEvent;
          vNewEvent = (VObject)System.Delegate.Remove(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VObject>(ref this.OnChangedEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
    }
    public PropertyScript() {
      Controls.Add(MyName);
      Controls.Add(MyTextBox);
      Controls.Add(MyMore);
      MyTextBox.Multiline = true;
      MyMore.Symbol = Symbols.List;
      MyMore.Arrangement = ButtonArrangements.Symbol;
      MyMore.Click += OnMoreClick;

      // The row has a fixed height of 40, unlike the other property rows, which follow the
      // interface property height.
      Height = 40;

      MyTextBox.TextChanged += OnTextChanged;
      DalreTo.OnLanguageChanged += OnLanguageChanged;
      Art.OnInterfaceSizeChanged += OnArtInterfaceSizeChanged;
    }

    public override void Dispose() {
      DalreTo.OnLanguageChanged -= OnLanguageChanged;
      Art.OnInterfaceSizeChanged -= OnArtInterfaceSizeChanged;
      base.Dispose();
    }

    /// <summary>
    /// An interface size change re-runs the layout, because the button size comes from the medium
    /// property height.
    /// </summary>
    void OnArtInterfaceSizeChanged() {
      OnResize();
    }
    private string MyOwnerName;
    public string OwnerName {
      get { return MyOwnerName; }
      set { MyOwnerName = value; }
    }
    public LangText Help {
      get { return MyName.Help; }
      set { MyName.Help = value; }
    }
    public override void OnMouseDown(RenderMouseEvent e) {
      MyMore.Focus();
      base.OnMouseDown(e);
    }
    private string MyPositionId;
    public string PositionId {
      get { return MyPositionId; }
      set { MyPositionId = value; }
    }

    /// <summary>
    /// The dialog title is prefixed with "owner : name" when an owner is set. PositionId is passed
    /// through to the form unchanged.
    /// </summary>
    void OnMoreClick(object Value) {
      ScriptForm Frm;
      if (!string.IsNullOrEmpty(OwnerName)) {
        Frm = ScriptForm.Create(this.Value, OwnerName+" : "+ (string)Name, PositionId);
      } else {
        Frm = ScriptForm.Create(this.Value, (string)Name, PositionId);
      }
      DialogResult Res = Frm.ShowDialog(Controls.HostControl);
      if (Res == DialogResult.OK) {
        if (this.Value != Frm.Script) {
          this.Value = Frm.Script;
          if (OnChangedEvent != null) {
            OnChangedEvent(this);
          }
        }
      }
    }

    void OnLanguageChanged() {
      MyName.Refresh();
      Invalidate();
    }
    public LangText Name {
      get { return MyName.Text; }
      set { MyName.Text = value; }
    }

    /// <summary>
    /// Each edit stores a new Script built from the text and raises OnChanged whenever the
    /// text-derived script differs from the stored one.
    /// </summary>
    void OnTextChanged(object sender) {
      if (Value != MyValue) {
        MyValue = new Script((string)Value);
        if (OnChangedEvent != null) {
          OnChangedEvent(this);
        }
      }
    }

    public Script Value {
      get { return new Script(MyTextBox.Text); }
      // Setting Value writes the script's text into the box. That write raises TextChanged, and
      // with it the comparison in OnTextChanged.
      set {
        if (MyValue != value) {
          MyValue = value;
          MyTextBox.Text = value.ToString();
        }
      }
    }
    /// <summary>
    /// The button is a square of PropertyMediumHeight - 3 at the top right, and the text box fills
    /// from 125 to one pixel left of it.
    /// </summary>
    protected override void OnResize() {
      int Size = Art.PropertyMediumHeight - 3;
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      MyTextBox.Bounds = new Rectangle(125, 0, Width - 125 + 3 - Size - 4, Height);
      MyMore.Bounds = new Rectangle(Width - Size, 0, Size, Size);

    }
  }
}
