/*
 * A property-grid row with a fixed 125-pixel name label on the left, a value area in the middle
 * and a square "more" button on the right. Editing is delegated entirely to OnEdit subscribers:
 * the button, or a mouse release anywhere right of the label, calls OnEdit. When OnEdit returns
 * true, OnChanged is raised. Value is only stored here and never drawn. The middle area shows just
 * a hover tint and an optional Icon image. The row listens to language and interface-size changes
 * and detaches from both in Dispose.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.Utilities;

namespace ZalneMex.Controls {
  class PropertyCustom : RenderControl, PropertyInput {
    PushButton MyMore = new PushButton();
    PropertyName MyName = new PropertyName();
    /// <summary>
    /// Both event backing fields are updated through compare-exchange loops that retry until the
    /// delegate was not replaced concurrently.
    /// </summary>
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
    private BoolObject OnEditEvent;
    public event BoolObject OnEdit {
      add {
        BoolObject vNewEvent;
        BoolObject vOldEvent;
        do {
          vOldEvent = this.OnEditEvent;
          vNewEvent = (BoolObject)System.Delegate.Combine(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<BoolObject>(ref this.OnEditEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
      remove {
        BoolObject vNewEvent;
        BoolObject vOldEvent;
        do {
          vOldEvent = this.OnEditEvent;
          vNewEvent = (BoolObject)System.Delegate.Remove(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<BoolObject>(ref this.OnEditEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
    }
    public PropertyCustom() {
      Controls.Add(MyName);
      Controls.Add(MyMore);
      MyMore.Symbol = Symbols.More;
      MyMore.Arrangement = ButtonArrangements.Symbol;
      MyMore.Click += OnMoreClick;

      Height = Art.PropertyMediumHeight;

      DalreTo.OnLanguageChanged +=OnLanguageChanged;
      Art.OnInterfaceSizeChanged += OnArtInterfaceSizeChanged;
    }
    public override void Dispose() {
      DalreTo.OnLanguageChanged -= OnLanguageChanged;
      Art.OnInterfaceSizeChanged -= OnArtInterfaceSizeChanged;
      base.Dispose();
    }
    void OnArtInterfaceSizeChanged() {
      Height = Art.PropertySmallHeight;
    }
    public LangText Help {
      get { return MyName.Help; }
      set { MyName.Help = value; }
    }
    /// <summary>
    /// Pressing anywhere on the row moves focus to the more button, which makes it the keyboard
    /// target for the row.
    /// </summary>
    public override void OnMouseDown(RenderMouseEvent e) {
      MyMore.Focus();
      base.OnMouseDown(e);
    }
    /// <summary>
    /// A release right of the 125-pixel label and within the row's height opens the editor, so the
    /// whole value area acts like the button.
    /// </summary>
    public override void OnMouseUp(RenderMouseEvent e) {
      if (e.X > 125 && e.Y > 0 && e.Y < Height) {
        OnMoreClick(null);
      }
      base.OnMouseUp(e);
    }
    public override void OnMouseEnter() {
      MyOver = true;
      Invalidate();
    }
    public override void OnMouseLeave() {
      MyOver = false;
      Invalidate();
    }
    void OnLanguageChanged() {
      MyName.Refresh();
      Invalidate();
    }
    public string Icon {
      get { return MyIcon; }
      set { MyIcon = value; }
    }
    public LangText Name {
      get { return MyName.Text; }
      set { MyName.Text = value; }
    }
    /// <summary>
    /// OnChanged depends on the bool from OnEdit. With several OnEdit handlers, C# returns the
    /// value of the last one.
    /// </summary>
    void OnMoreClick(object Value) {
      if (OnEditEvent != null) {
        bool Change = OnEditEvent(this);
        if (Change && OnChangedEvent != null) {
          OnChangedEvent(this);
        }
      }
    }
    /// <summary>
    /// Storing a value neither repaints nor raises OnChanged. Only an edit confirmed through OnEdit
    /// reports a change.
    /// </summary>
    public object Value {
      get { return MyValue; }
      set {
        if (MyValue != value) {
          MyValue = value;
        }
      }
    }
    /// <summary>
    /// The button is a square of Height - 2 inset one pixel from the top, placed at the right edge.
    /// </summary>
    protected override void OnResize() {
      MyName.Bounds = new Rectangle(0, 0, 125, Height);
      MyMore.Bounds = new Rectangle(Width - Height + 2, 1, Height - 2, Height - 2);
    }
    public override void OnRender(RenderEvent e) {
      // The value area starts after the label and stops just before the button, whose width is
      // tied to Height.
      Rectangle Up = new Rectangle(125, 0, Width - 124 - Height, Height - 1);
      if (MyOver) {
        e.Graphics.FillFlatRectangle(ArtColors.OverBrush, Up);
      } else {
        e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Up);
      }

      // The icon is looked up by name on every render, and only when a name is set.
      if (!string.IsNullOrEmpty(Icon)) {
        Art.DrawImageInCentre(e.Graphics, ImageManager.Get(Icon), Up, 1);
      }

      base.OnRender(e);
    }
    private object MyValue;
    private bool MyOver;
    private string MyIcon;

  }
}
