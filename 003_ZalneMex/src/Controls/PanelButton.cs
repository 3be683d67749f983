/*
 * A clickable, transparent button that draws an image or a vector symbol and shows a button
 * background only while pressed, focused or hovered. Clicks come from the mouse or the Return key
 * and are raised through the Click event. When Menu is set, releasing the mouse opens that popup
 * at the button's centre instead of raising Click. In Repeat mode Click fires at once on mouse
 * down and then on every tick of a timer that runs until mouse up or disposal, with ticks
 * marshalled onto the UI thread. The control subscribes to language changes to refresh its help
 * text and removes that subscription in Dispose.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls {
  public class PanelButton : RenderControl {

    /// <summary>
    /// Backing delegate for Click. The add and remove accessors swap it with a compare-exchange
    /// retry loop, so concurrent subscribers cannot overwrite each other.
    /// </summary>
    private VObject ClickEvent;
    public event VObject Click {
      add {
        VObject vNewEvent;
        VObject vOldEvent;
        do {
          vOldEvent = this.ClickEvent;
          vNewEvent = (VObject)Delegate.Combine(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VObject>(ref this.ClickEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
      remove {
        VObject vNewEvent;
        VObject vOldEvent;
        do {
          vOldEvent = this.ClickEvent;
          vNewEvent = (VObject)Delegate.Remove(vOldEvent, value);
        } while (System.Threading.Interlocked.CompareExchange<VObject>(ref this.ClickEvent, vNewEvent, vOldEvent) != vOldEvent);
      }
    }
    public PanelButton() {
      Selectable = true;
      BackColor = RenderColors.Transparent;
      Cursor = RenderCursor.Hand;
      DalreTo.OnLanguageChanged +=OnLanguageChanged;
    }
    private bool MyRepeat;
    public bool Repeat {
      get { return MyRepeat; }
      set { MyRepeat = value; }
    }
    private Symbols MySymbol;
    public Symbols Symbol {
      get { return MySymbol; }
      set { MySymbol = value; }
    }
    private PopupMenu MyMenu;
    public PopupMenu Menu {
      get { return MyMenu; }
      set { MyMenu = value; }
    }
    /// <summary>
    /// Unsubscribes from the static language event and stops any repeat timer, so a disposed button
    /// neither stays referenced nor keeps raising Click.
    /// </summary>
    public override void Dispose() {
      DalreTo.OnLanguageChanged-=OnLanguageChanged;
      StopTimer();
      base.Dispose();
    }
    void OnLanguageChanged() {
      MyHelp.Refresh();
    }
    LangText MyHelp;
    public LangText Help {
      get { return MyHelp; }
      // A tooltip is created only for non-empty help text. Setting empty help leaves any earlier
      // tooltip in place.
      set {
        if (value != MyHelp) {
          MyHelp = value;
          if (!MyHelp.IsEmpty) {
            Tip = new RenderTooltip(value);
          }
        }
      }
    }
    private string MyId;
    public string Id {
      get { return MyId; }
      set { MyId = value; }
    }
    protected override void OnGotFocus() {
      Invalidate();
    }
    protected override void OnLostFocus() {
      Invalidate();
    }
    private RenderImage MyImage;
    public RenderImage Image {
      get { return MyImage; }
      set { MyImage = value; }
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
    /// <summary>
    /// Host rendering is switched off while the pressed state is set and the first repeat click
    /// runs, then switched back on. The Invalidate and the handlers therefore all happen inside
    /// that bracket.
    /// </summary>
    public override void OnMouseDown(RenderMouseEvent e) {
      Focus();
      Pressed = true;
      Controls.HostControl.Rendering = false;
      Invalidate();
      if (Repeat) {
        StartTimer();
        if (ClickEvent != null) {
          ClickEvent(this);
        }
      }
      Controls.HostControl.Rendering = true;
    }
    /// <summary>
    /// A menu takes priority over Click on release. Without a menu, a non-repeat button raises
    /// Click only here, while a repeat button already raised Click on press and tick.
    /// </summary>
    public override void OnMouseUp(RenderMouseEvent e) {
      if (Repeat) {
        StopTimer();
      }
      Pressed = false;
      Controls.HostControl.Rendering = false;
      Invalidate();
      if (MyMenu != null) {
        Controls.HostControl.ShowPopup(MyMenu, this, new Point(Width / 2, Height / 2));
      } else {
        if (!Repeat && ClickEvent!= null) {
          ClickEvent(this);
        }
      }
      Controls.HostControl.Rendering = true;
    }
    /// <summary>
    /// Only one timer is created even if StartTimer is called again while one is running.
    /// </summary>
    void StartTimer() {
      if (MyTimer == null) {
        MyTimer = new SafeTimer(OnTick, 100, 100);
      }
    }
    void StopTimer() {
      if (MyTimer != null) {
        MyTimer.Dispose();
        MyTimer = null;
      }
    }
    /// <summary>
    /// Timer callbacks may arrive off the UI thread, so the click is forwarded through Invoke when
    /// needed.
    /// </summary>
    void OnTick(object state) {
      if (InvokeRequired) {
        Invoke(new VEmpty(TSTick));
      } else {
        TSTick();
      }
    }
    private SafeTimer MyTimer;
    void TSTick() {
      if (ClickEvent!= null) {
        ClickEvent(this);
      }
    }
    private bool MyPressed;
    bool Pressed {
      get { return MyPressed; }
      set { MyPressed = value; }
    }


    public override void OnKeyDown(RenderKeyEvent e) {
      if (e.Key.IsReturn) {
        Pressed = true;
        Invalidate();
      }
      base.OnKeyDown(e);
    }
    /// <summary>
    /// Return raises Click on key release whatever the Repeat setting, and the pressed look shown
    /// on key down is cleared here.
    /// </summary>
    public override void OnKeyUp(RenderKeyEvent e) {
      if (e.Key.IsReturn) {
        Pressed = false;
        if (ClickEvent != null) {
          ClickEvent(this);
        }
        Invalidate();
      }
    }
    public override void OnRender(RenderEvent e) {
      Rectangle Area = new Rectangle(0, 0, Width, Height);
      Rectangle SymbolRect = new Rectangle();

      // Symbol Square
      int Size = Tools.RoundDouble((Area.Height * 0.85f));
      SymbolRect = new Rectangle(Area.Left + (Area.Width - Size) / 2, Area.Top + (Area.Height - Size) / 2, Size - 1, Size - 1);
      if (Enabled) {
        if (Pressed) {
          Art.DrawButton(e.Graphics, Area, PushButtonState.Pressed);
        } else if (Focused) {
          Art.DrawButton(e.Graphics, Area, PushButtonState.Focus);
        } else if (MyOver) {
          Art.DrawButton(e.Graphics, Area, PushButtonState.Over);
        }
      }
      if (SymbolRect.Width > 0) {
        // Image
        if (Image != null) {
          if (Enabled) {
            e.Graphics.DrawImage(Image, SymbolRect);
          } else {
            Art.DrawImageDisabled(e.Graphics, Image, SymbolRect);
          }
        } else {
          if (MySymbol != Symbols.None) {
            e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, MyPressed, !Enabled), ArtSymbols.Get(Symbol, SymbolRect));
          }
        }
      }
    }
  }

}
