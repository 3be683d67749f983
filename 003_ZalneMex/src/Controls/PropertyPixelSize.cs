/*
 * A property-grid row for a pixel size, with a 125-pixel name label followed by two text boxes for
 * X and Y separated by a drawn comma. Value is read from the text boxes each time. The getter
 * parses both, clamps each to Min..Max, and rewrites a clamped box while keeping its selection.
 * Typing or leaving a box compares that result with the last stored size and raises OnChanged when
 * it differs and lies in range. In XY mode the boxes are hidden and the row shrinks to one line of
 * bold read-only text.
 */
using System;
using System.Collections.Generic;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls {
  public class PropertyPixelSize : RenderControl, PropertyInput {
    /// <summary>
    /// Inclusive bounds for both X and Y. They default to the full int range, so no clamping
    /// happens unless they are set.
    /// </summary>
    public int Max = int.MaxValue;
    public int Min = int.MinValue;
    PropertyName MyName = new PropertyName();
    TextBoxPlus MyTextX = new TextBoxPlus();
    TextBoxPlus MyTextY = new TextBoxPlus();
    private PixelSize MyValue;
    /// <summary>
    /// True while the Value setter writes both boxes, so OnTextChanged ignores the edits it causes.
    /// </summary>
    private bool MySettingText;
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
    public PropertyPixelSize() {
      Controls.Add(MyName);
      Controls.Add(MyTextX);
      Controls.Add(MyTextY);
      Height = Art.PropertyMediumHeight;
      MyTextX.Height = Height - 2;
      MyTextY.Height = Height - 2;

      MyTextX.TextChanged += OnTextChanged;
      MyTextX.LostFocus += OnLostFocus;
      MyTextY.TextChanged += OnTextChanged;
      MyTextY.LostFocus += OnLostFocus;
      DalreTo.OnLanguageChanged += OnLanguageChanged;
      Art.OnInterfaceSizeChanged += OnArtInterfaceSizeChanged;
    }
    private bool MyXY;
    /// <summary>
    /// XY switches to a compact read-only display. The height drops to the text height, the boxes
    /// are hidden and the name label is disabled. Turning it off restores the medium property
    /// height.
    /// </summary>
    public bool XY {
      get { return MyXY; }
      set {
        MyXY = value;
        if (value) {
          Height = (int)Math.Ceiling(Art.TextHeight);
        } else {
          Height = Art.PropertyMediumHeight;
        }
        MyTextX.Visible = !value;
        MyTextY.Visible = !value;
        MyName.Enabled = !value;
      }
    }

    void OnArtInterfaceSizeChanged() {
      Height = Art.PropertyMediumHeight;
      MyTextX.Height = Height -2 ;
      MyTextY.Height = Height -2;
    }

    public LangText Help {
      get { return MyName.Help; }
      set { MyName.Help = value; }
    }
    protected override void OnEnabledChanged() {
      MyTextX.Enabled = Enabled;
      MyTextY.Enabled = Enabled;
    }


    public override void OnMouseDown(RenderMouseEvent e) {
      MyTextX.Focus();
      base.OnMouseDown(e);
    }
    void OnLanguageChanged() {
      MyName.Refresh();
      Invalidate();
    }
    public override void Dispose() {
      DalreTo.OnLanguageChanged -= OnLanguageChanged;
      Art.OnInterfaceSizeChanged -= OnArtInterfaceSizeChanged;
      base.Dispose();
    }
    public LangText Name {
      get { return MyName.Text; }
      set { MyName.Text = value; }
    }
    /// <summary>
    /// Same change check as OnTextChanged, also run when either box loses focus. The stored size is
    /// updated even when out of range, but OnChanged then stays silent.
    /// </summary>
    void OnLostFocus(object sender) {
      if (Value != MyValue) {
        MyValue = Value;
        if (OnChangedEvent != null && MyValue.X >= Min && MyValue.X <= Max && MyValue.Y >= Min && MyValue.Y <= Max) {
          OnChangedEvent(this);
        }
      }
     }

    /// <summary>
    /// During a programmatic set, writing X raises TextChanged while Y still holds old text.
    /// Returning early avoids reporting that half-updated pair.
    /// </summary>
    void OnTextChanged(object sender) {
      if (MySettingText) {
        return;
      }
      if (Value != MyValue) {
        MyValue = Value;
        if (OnChangedEvent != null && MyValue.X >= Min && MyValue.X <= Max && MyValue.Y >= Min && MyValue.Y <= Max) {
          OnChangedEvent(this);
        }
      }
    }

    /// <summary>
    /// The getter has side effects. With Max 4096, typing 5000 into X makes this read set the X box
    /// to "4096", keeping the caret where it was.
    /// </summary>
    public PixelSize Value {
      get {
        PixelSize Px = new PixelSize(Tools.ToDouble(MyTextX.Text), Tools.ToDouble(MyTextY.Text));
        if (Px.X > Max) {
          Px.X = Max;
        } else if (Px.X < Min) {
          Px.X = Min;
        }
        if (Px.Y > Max) {
          Px.Y = Max;
        } else if (Px.Y < Min) {
          Px.Y = Min;
        }
        if (Px.X != Tools.ToDouble(MyTextX.Text)) {
          int Start = MyTextX.SelectionStart;
          int Length = MyTextX.SelectionLength;
          MyTextX.Text = ToMoney(Px.X);
          MyTextX.SelectionStart = Start;
          MyTextX.SelectionLength = Length;
        }
        if (Px.Y != Tools.ToDouble(MyTextY.Text)) {
          int Start = MyTextY.SelectionStart;
          int Length = MyTextY.SelectionLength;
          MyTextY.Text = ToMoney(Px.Y);
          MyTextY.SelectionStart = Start;
          MyTextY.SelectionLength = Length;
        }
        return Px;
      }
      // The box text is written only when the size differs from the stored one, and the flag is
      // reset in finally so an exception cannot leave change events suppressed.
      set {
        if (MyValue != value) {
          MyValue = value;
          MySettingText = true;
          try {
            MyTextX.Text = ToMoney(value.X);
            MyTextY.Text = ToMoney(value.Y);
          } finally {
            MySettingText = false;
          }
          Invalidate();
        }
      }
    }
    /// <summary>
    /// Formats with one decimal and strips ".0". For example 12.0 gives "12" and 12.5 stays "12.5".
    /// </summary>
    public static string ToMoney(double Value) {
      string Res;
      Res = string.Format("{0:F1}", Value);
      Res = Res.Replace(".0", "");

      return Res;
    }
    /// <summary>
    /// The remaining width is split in two. With Width 225, Size is 50, so X covers 125 to 170 and
    /// Y covers 180 to 225, leaving a 10-pixel gap for the comma.
    /// </summary>
    protected override void OnResize() {
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      int Size = (Width - 125) / 2;
      MyTextX.Bounds = new Rectangle(125, (Height - MyTextX.Height) / 2, Size - 5, MyTextX.Height);
      MyTextY.Bounds = new Rectangle(130 + Size, (Height - MyTextY.Height) / 2, Size - 5, MyTextY.Height);
    }
    public override void OnRender(RenderEvent e) {
      int Size = (Width - 125) / 2;
      // The comma is drawn in the 10-pixel gap between the two boxes, in both normal and XY mode.
      Rectangle Both = new Rectangle(120 + Size, 0, 10, Height);
      Art.DrawBoldTextInCenter(e.Graphics, ",", Art.TextHeight, ArtColors.GetTextBrush(false, false, !Enabled), Both);
      // In XY mode the numbers come from the stored size, not from the hidden text boxes.
      if (XY) {
        Rectangle Left = new Rectangle(125, 0, Size - 5, Height);
        Art.DrawBoldTextInCenterLeft(e.Graphics, ToMoney(MyValue.X), Art.TextHeight, ArtColors.GetTextBrush(false, false, !Enabled), Left);
        Rectangle Right = new Rectangle(130 + Size, 0, Size - 5, Height);
        Art.DrawBoldTextInCenterLeft(e.Graphics, ToMoney(MyValue.Y), Art.TextHeight, ArtColors.GetTextBrush(false, false, !Enabled), Right);
      }
      base.OnRender(e);
    }
  }
}
