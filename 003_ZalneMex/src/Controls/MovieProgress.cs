/*
 * A horizontal seek bar that holds a position between 0 and Max, draws it as a filled track with a
 * round knob, and optionally shows the position as text in a strip on its left. Mouse down, mouse
 * drag and the Left/Right keys all set Value, and each path raises OnSelect with the new position.
 * Value and Max are the shared state: every setter clamps Value into 0..Max, and SetPos and
 * OnRender use the same geometry to map between pixels and position. Hover and focus changes only
 * trigger a repaint.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Utilities;

namespace ZalneMex.Controls {
  public class MovieProgress : RenderControl {
    public MovieProgress() {
      Selectable = true;
    }
    private double MyMax = 100;
    /// <summary>
    /// Backing delegate for OnSelect. The accessors below update it with a compare-exchange loop
    /// that retries until no other thread has replaced the delegate in between, so concurrent
    /// subscribe and unsubscribe calls cannot lose a handler.
    /// </summary>
    private VDouble OnSelectEvent;
    public event VDouble OnSelect {
      add {
        VDouble vNewEvent;
        VDouble vOldEvent;
        do {
          vOldEvent = this.OnSelectEvent;
          vNewEvent = (VDouble)System.Delegate.Combine(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VDouble>(ref this.OnSelectEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
      remove {
        VDouble vNewEvent;
        VDouble vOldEvent;
        do {
          vOldEvent = this.OnSelectEvent;
          vNewEvent = (VDouble)System.Delegate.Remove(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VDouble>(ref this.OnSelectEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
    }
    private bool MyOver;
    public override void OnMouseEnter() {
      MyOver = true;
      Invalidate();
    }
    public override void OnMouseLeave() {
      MyOver = false;
      Invalidate();
    }
    protected override void OnLostFocus() {
      Invalidate();
    }
    protected override void OnGotFocus() {
      Invalidate();
    }
    private bool MyShowText = true;
    public bool ShowText {
      get { return MyShowText; }
      set { MyShowText = value; }
    }
    private bool MyShowTime;
    public bool ShowTime {
      get { return MyShowTime; }
      set { MyShowTime = value; }
    }
    private bool MyShowSeconds;
    public bool ShowSeconds {
      get { return MyShowSeconds; }
      set { MyShowSeconds = value; }
    }
    /// <summary>
    /// Arrow keys step the position by 1. The Value setter clamps the step. OnSelect is still
    /// raised at either end, where the value did not change.
    /// </summary>
    public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData) {
      if (keyData.IsRight) {
        Value += 1;
        if (OnSelectEvent != null) {
          OnSelectEvent(Value);
        }
        return true;
      }
      if (keyData.IsLeft) {
        Value -= 1;
        if (OnSelectEvent != null) {
          OnSelectEvent(Value);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Converts a mouse X coordinate into a position using the same bar rectangle as OnRender. For
    /// example, with Height 30, Width 200 and no text, Margin is 9 and Size is 11, so Bar spans
    /// from 5 with width 188. Then X = 99 gives (99 - 5) / 188 = 0.5, which is 50 when Max is 100.
    /// </summary>
    void SetPos(int X) {
      int Start = 0;
      if (ShowText) {
        // When text is shown, a strip 3.5 text heights wide on the left is reserved for it, and
        // the bar starts after it.
        Start = (int)(Art.TextHeight * 3.5); ;
      }
      int Margin = (int)(Height * 0.33);
      int Size = Height - 1 - Margin - Margin;
      Rectangle Bar = new Rectangle(Start + Size / 2, Margin, Width - 1 - Start - Size, Size);
      double NewPos = Max * ((float)(X - Bar.Left) / (float)Bar.Width);

      if (NewPos < 0) {
        NewPos = 0;
      }
      if (NewPos > Max) {
        NewPos = Max;
      }
      // OnSelect fires only when the clamped position actually differs, so dragging within one
      // value step raises no repeated events.
      if (NewPos != Value) {
        Value = NewPos;
        if (OnSelectEvent != null) {
          OnSelectEvent(NewPos);
        }
      }
    }
    public override void OnMouseDrag(RenderMouseEvent e) {
      SetPos(e.X);
    }

    public override void OnMouseDown(RenderMouseEvent e) {
      SetPos(e.X);
      base.OnMouseDown(e);
    }
    /// <summary>
    /// Lowering Max pulls a larger Value down to the new limit, so Value never exceeds Max. This
    /// path does not repaint.
    /// </summary>
    public double Max {
      get { return MyMax; }
      set {
        if (MyValue > value) {
          MyValue = value;
        }
        MyMax = value;
      }
    }
    private double MyValue;
    /// <summary>
    /// Negative values become 0 and values above Max become Max. A repaint happens only when a host
    /// control exists, and it is marshalled through Invoke when called off the UI thread, so
    /// players can update the position from a worker thread.
    /// </summary>
    public double Value {
      get { return MyValue; }
      set {
        if (value < 0) {
          value = 0;
        }
        if (value > Max) {
          value = Max;
        }
        if (MyValue != value) {
          MyValue = value;
          if (Controls.HostControl != null) {
            if (InvokeRequired) {
              Invoke(new VEmpty(Invalidate));
            } else {
              Invalidate();
            }
          }
        }
      }
    }
    public override void OnRender(RenderEvent e) {
      int Start = 0;
      if (ShowText) {
        Start = (int)(Art.TextHeight * 3.5);
      }

      int Margin = (int)(Height * 0.33);
      int Size = Height - 1 - Margin - Margin;
      Rectangle Bar = new Rectangle(Start + Size / 2, Margin, Width - 1 - Start - Size, Size);

      int TickSize = (int)(Height * 0.75);

      // Guarding Max > 0 keeps the fill fraction at 0 instead of dividing by zero.
      double Done = 0;
      if (Max > 0) {
        Done = (float)MyValue / (float)Max;
      }
      // The knob travels over the bar width minus its height, so the circle stays inside the track
      // at both ends.
      int Left = Tools.RoundDouble((Bar.Width - Bar.Height) * Done);
      // The knob is a circle one pixel larger than the bar on every side, centred on the end of
      // the filled part.
      Rectangle Arrow = new Rectangle(Bar.Left + Left - Bar.Height / 2 - 1, Bar.Top - 1, Bar.Height + 2, Bar.Height + 2);

      Margin = (int)(TickSize * 0.2);
      // A disabled control draws nothing at all, neither the track nor the text.
      if (Enabled) {
        e.Graphics.FillFlatRectangle(RenderBrush.DarkerGray, Bar);
        e.Graphics.FillFlatRectangle(IconColors.BlueBrush, new Rectangle(Bar.Left, Bar.Top, Left, Bar.Height));
        if (MyOver) {
          e.Graphics.FillEllipse(RenderBrush.White, Arrow);
        } else {
          e.Graphics.FillEllipse(IconColors.RedBrush, Arrow);
        }
        if (ShowText) {
          // Three text modes: ShowSeconds prints the whole seconds, ShowTime prints minutes and
          // zero-padded seconds, and otherwise the text is "value/max".
          if (ShowSeconds) {
            Art.DrawTextInCenter(e.Graphics, ((int)Value).ToString(), Art.TextHeight, RenderBrush.White, new Rectangle(0, 0, Start, Height));
          } else if (ShowTime) {
            // For example, 125 gives "2:05".
            int Minutes = (int)Math.Floor((Value / 60));
            string TimeText = Minutes + ":" + string.Format("{0:00}", (int)Math.Floor(Value - Minutes * 60));
            Art.DrawTextInCenter(e.Graphics, TimeText, Art.TextHeight, RenderBrush.White, new Rectangle(0, 0, Start, Height));
          } else {
            // Above 10 both numbers are shown as integers, for example 37.6 of 120 gives "37/120".
            // Smaller ranges keep one decimal, so 2.5 of 5 gives "2.5/5".
            if (Max > 10) {
              Art.DrawTextInCenter(e.Graphics, (int)(Math.Floor(Value)) + "/" + (int)(Math.Ceiling(Max)), Art.TextHeight, RenderBrush.White, new Rectangle(0, 0, Start, Height));
            } else {
              Art.DrawTextInCenter(e.Graphics, ToDoubleOrInt(Value) + "/" + ToDoubleOrInt(Max), Art.TextHeight, RenderBrush.White, new Rectangle(0, 0, Start, Height));
            }
          }
        }
      }
    }

    /// <summary>
    /// Formats with one decimal and drops a trailing ".0". For example 3.0 becomes "3.0", then
    /// "3.", then "3", while 2.5 stays "2.5".
    /// </summary>
    public static string ToDoubleOrInt(double Value) {
      string Res;
      Res = string.Format("{0:F1}", Value);
      if (Res.EndsWith("0")) {
        Res = Res.Substring(0, Res.Length - 1);
        if (Res.EndsWith(".")) {
          Res = Res.Substring(0, Res.Length - 1);
        }
      }
      return Res;
    }

  }
}
