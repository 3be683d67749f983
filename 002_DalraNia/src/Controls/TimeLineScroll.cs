/*
 * Wraps the timeline labels control in a clipped container and drives two scrollbars that move it:
 * the vertical bar shifts the labels' Top and the horizontal bar shifts their TimeLineLeft. The
 * labels report size, scroll-width and visibility changes back, which feed Adjust and OnResize to
 * recompute the scrollbar ranges and layout. Their edit and drop events are relayed outward
 * unchanged. Playback navigation methods change the movie's local time and keep the horizontal bar
 * in step with it, and scroll handlers switch host rendering off and back on around each update.
 */
namespace DalraNia.Controls {
  using ZalneMex;
  using ZalneMex.Controls;
  using Animation;
  using System.Windows.Forms;
  using System.Drawing;
  using ZalneMex.Render;



  internal class TimelineScroll : RenderControl {
    ScrollPlus MyHScroll = new ScrollPlus();
    ScrollPlus MyVScroll = new ScrollPlus();
    TimeLineLabels MyLabels = new TimeLineLabels();
    ControlNoSelect MyScrollLabels = new ControlNoSelect();
    /// <summary>
    /// Width of the label column on the left; the horizontal bar starts after it, and it adds to
    /// the horizontal scroll range.
    /// </summary>
    int LabelWidth = 225;


    public event VSprite OnEditSprite;
    public event VEmpty OnEditFrame;
    public event VObjectObject OnDropLibraryItem;


    public event VInt OnScroll;

    public TimelineScroll() {
      IsSolid = true;
      Controls.Add(MyScrollLabels);

      MyHScroll.SmallChange = 40;

      MyVScroll.OnValueChanged += new VObject(MyVScroll_ValueChanged);
      MyHScroll.OnValueChanged += new VObject(MyHScroll_ValueChanged);

      // The labels sit inside MyScrollLabels and are scrolled by giving them negative offsets
      // within it.
      MyScrollLabels.Controls.Add(MyLabels);
      Controls.Add(MyVScroll);
      Controls.Add(MyHScroll);

      //The labels are clipped to their bounds
      MyScrollLabels.ClipBounds = true;


      MyLabels.SizeChanged += new VObject(MyLabels_SizeChanged);
      MyLabels.OnShow += new VControl(MyLabels_OnShow);
      MyLabels.OnScrollToTime += new VEmpty(MyLabels_OnScrollToTime);
      MyLabels.OnEditSprite += new VSprite(MyLabels_OnEditSprite);
      MyLabels.OnEditFrame += new VEmpty(MyLabels_OnEditFrame);
      MyLabels.OnDropLibraryItem += new VObjectObject(MyLabels_OnDropLibraryItem);
      MyLabels.MouseDrag += new VObjectMouse(MyLabels_MouseDrag);
      MyLabels.OnScroll += new VInt(MyLabels_OnScroll);
      MyLabels.OnScrollWidthChanged += new VEmpty(MyLabels_OnScrollWidthChanged);

      AllowWheel = true;
    }

    void MyLabels_OnScrollWidthChanged() {
      OnResize();
    }

    void MyLabels_OnScroll(int Value) {
      // Adds the requested offset straight to the horizontal bar; its ValueChanged handler then
      // moves the labels.
      MyHScroll.Value += Value;
    }

    void MyLabels_MouseDrag(object Value, RenderMouseEvent e) {
      // The visible window expressed in the labels' own coordinates, found by negating their
      // offset inside the container.
      Rectangle r = new Rectangle(-MyLabels.Left, -MyLabels.Top, MyScrollLabels.Width, MyScrollLabels.Height);
      if (e.X < r.Left || e.Y < r.Top || e.X > r.Right || e.Y > r.Bottom) {
        Controls.HostControl.Rendering = false;
        // A drag less than 20 pixels above or below the window scrolls by half that distance, e.g.
        // 10 pixels above the top scrolls up 5; drags further out, or off to the sides, do not
        // scroll.
        if (e.Y < r.Top && e.Y > r.Top - 20) {
          VerticalValue = VerticalValue - ((r.Top - e.Y) / 2);
        }
        if (e.Y > r.Bottom && e.Y < r.Bottom + 20) {
          VerticalValue = VerticalValue + ((e.Y - r.Bottom) / 2);
        }
        Controls.HostControl.Rendering = true;
      }
    }




    void MyLabels_OnEditFrame() {
      if (OnEditFrame != null) {
        OnEditFrame();
      }
    }

    void MyLabels_OnDropLibraryItem(object Value1, object Value2) {
      if (OnDropLibraryItem != null) {
        OnDropLibraryItem(Value1, Value2);
      }
    }
    void MyLabels_OnEditSprite(Sprite NewSprite) {
      if (OnEditSprite != null) {
        OnEditSprite(NewSprite);
      }
    }




    //Vertical Value
    int VerticalValue {
      get {
        return MyVScroll.Value;
      }
      set {
        // Clamps to 0..Maximum, and forces 0 while the bar is hidden.
        if (value < 0) {
          value = 0;
        }
        if (value > MyVScroll.Maximum) {
          value = MyVScroll.Maximum;
        }
        if (MyVScroll.Visible == false) {
          value = 0;
        }
        MyVScroll.Value = value;
      }
    }
    public override void OnMouseWheel(RenderMouseEvent e) {
      // Integer division: a delta of 120 gives 10 steps of SmallChange, deltas under 12 give none,
      // and a positive delta scrolls up.
      VerticalValue -= (e.Delta / 12) * MyVScroll.SmallChange;
    }

    public void ScrollToTime() {
      MyLabels_OnScrollToTime();
    }
    void MyLabels_OnScrollToTime() {
      MyLabels.ScrollToTime(MyHScroll, LocalChange.Get(MyLabels.Movie).Time);
    }


    void MyLabels_OnShow(RenderControl Value) {
      //Vertical
      Rectangle r = Value.Bounds;
      // Scrolls the least amount needed: a control below the window gets its bottom aligned with
      // the window's bottom, one above gets its top aligned with the window's top.
      if (r.Top - MyVScroll.Value > (MyScrollLabels.Height - r.Height)) {
        MyVScroll.Value = r.Bottom - MyScrollLabels.Height;
      } else if (r.Top - MyVScroll.Value < 0) {
        MyVScroll.Value = r.Top;
      }
    }


    public void GoToStart() {
      MyHScroll.Value = 0;
      LocalChange.Get(MyLabels.Movie).Time = 0;
    }
    public void GoToEnd() {
      MyHScroll.Value = MyHScroll.Maximum;
      LocalChange.Get(MyLabels.Movie).Time = MyLabels.Movie.CurrentScene.LastTime;
    }
    public void GoForward() {
      // Time stays within 0..TimeLine.MaxFrame, and each step scrolls the horizontal bar to keep
      // the new time visible.
      if (LocalChange.Get(MyLabels.Movie).Time < DalraNia.Controls.TimeLine.MaxFrame) {
        LocalChange.Get(MyLabels.Movie).Time++;
        MyLabels.ScrollToTime(MyHScroll, LocalChange.Get(MyLabels.Movie).Time);
      }
    }
    public void GoBackward() {
      if (LocalChange.Get(MyLabels.Movie).Time > 0) {
        LocalChange.Get(MyLabels.Movie).Time--;
        MyLabels.ScrollToTime(MyHScroll, LocalChange.Get(MyLabels.Movie).Time);
      }
    }
    public void GoToBeginning() {
      MyHScroll.Value = 0;
    }


    public void IncreaseTime() {
      // TimeLine resolves to the property here, so this runs on the labels control.
      TimeLine.IncreaseTime(MyHScroll);
    }

    public void DecreaseTime() {
      TimeLine.DecreaseTime(MyHScroll);
    }


    void MyHScroll_ValueChanged(object sender) {
      Controls.HostControl.Rendering = false;

      // Negated because scrolling right moves the content left.
      MyLabels.TimeLineLeft = -MyHScroll.Value;

      Invalidate();
      if (OnScroll != null) {
        OnScroll(MyHScroll.Value);
      }
      Controls.HostControl.Rendering = true;
    }
    void MyVScroll_ValueChanged(object sender) {
      Controls.HostControl.Rendering = false;
      MyLabels.Top = -MyVScroll.Value;
      Invalidate();
      Controls.HostControl.Rendering = true;
    }



    void MyLabels_SizeChanged(object sender) {
      Adjust();
    }



    void Adjust() {
      bool WasVScrollVisible = MyVScroll.Visible;
      // Range is how far the labels overflow the area above the horizontal bar, e.g. labels 500
      // high in a 300-high control with a 16-pixel bar give 216.
      int NewVHeight = MyLabels.Height - Height + Tools.HScrollHeight;
      if (NewVHeight > 0) {
        MyVScroll.Visible = true;
        MyVScroll.Maximum = NewVHeight;
      } else {
        MyVScroll.Visible = false;
        MyVScroll.Maximum = 0;
      }
      // Pulls the value back into a shrunken range before reapplying the offset.
      if (MyVScroll.Value > MyVScroll.Maximum) MyVScroll.Value = MyVScroll.Maximum;
      MyLabels.Top = -MyVScroll.Value;

      int ExtraWidth = 0;
      if (MyVScroll.Visible) {
        ExtraWidth = Tools.VScrollWidth;
      }

      //Then do the horizontal 
      int NewWidth = (MyLabels.TimeLineWidth) - Width + LabelWidth + ExtraWidth;
      // E.g. timeline 1000 + labels 225 + vertical bar 16 − width 800 gives 441; with no overflow
      // the bar is disabled but stays shown.
      if (NewWidth > 0) {
        MyHScroll.Enabled = true;
        MyHScroll.Maximum = NewWidth;
      } else {
        MyHScroll.Enabled = false;
        MyHScroll.Maximum = 0;
      }
      if (MyHScroll.Value > MyHScroll.Maximum) MyHScroll.Value = MyHScroll.Maximum;
      MyLabels.TimeLineLeft = -MyHScroll.Value;
      // Showing or hiding the vertical bar changes the usable width, so layout is redone; OnResize
      // calls Adjust again, which then sees no visibility change and stops.
      if (WasVScrollVisible != MyVScroll.Visible) {
        OnResize();
      }
    }




    public TimeLineLabels TimeLine {
      get {
        return MyLabels;
      }
    }

    public void SelectLayer(Layer L, bool Rename) {
      MyVScroll.Value = 0;
      MyLabels.SelectLayer(L, Rename);
    }

    protected override void OnResize() {
      // A shown vertical bar takes its width from the right of the label area and the horizontal
      // bar.
      if (MyVScroll.Visible) {
        MyScrollLabels.Bounds = new Rectangle(0, 0, Width - Tools.VScrollWidth, Height - Tools.HScrollHeight);
        MyHScroll.Bounds = new Rectangle(LabelWidth, Height - Tools.HScrollHeight, Width - LabelWidth - Tools.VScrollWidth, Tools.HScrollHeight);

      } else {
        MyScrollLabels.Bounds = new Rectangle(0, 0, Width, Height - Tools.HScrollHeight);
        MyHScroll.Bounds = new Rectangle(LabelWidth, Height - Tools.HScrollHeight, Width - LabelWidth, Tools.HScrollHeight);
      }

      MyVScroll.Bounds = new Rectangle(Width - Tools.VScrollWidth, 0, Tools.VScrollWidth, Height - Tools.HScrollHeight);

      Adjust();
    }

    public override void OnRender(RenderEvent e) {
      //Draw the cropping area
      e.Graphics.FillFlatRectangle(ZalneMex.Utilities.ArtColors.CurrentGUI.GetBrush(220), 0, Height - Tools.HScrollHeight, Width, Tools.HScrollHeight);
      base.OnRender(e);
    }
  }
}
