// The drawn control that RenderForm hosts,
// paints, hit-tests and focuses itself (see RenderForm, ControlList and BaseForm for the callers).
using System;
using System.Drawing;
using ZalneMex.Menus;

namespace ZalneMex.Render
{
    /// <summary>
    /// A control drawn by its host form. Bounds are in the parent's coordinates (the host's for
    /// top-level controls and popups); mouse events arrive in the control's own coordinates.
    /// </summary>
    public class RenderControl : IControl
    {
        private Rectangle MyBounds = new Rectangle();
        private ControlList MyControls;
        private RenderControl MyParent;
        private bool MyVisible = true;
        private bool MyEnabled = true;
        private bool MyFocused;
        private bool MySelectable;
        private bool MyIsSolid;
        private bool MyClipBounds;
        private bool MyAllowWheel;
        private bool MyAllowDrop;
        private bool MyAllowDrag;
        private bool MyIsDisposed;
        private RenderCursor MyCursor = RenderCursor.Default;
        private RenderTooltip MyTip;
        private Color MyBackColor = Color.Empty;
        private Color MyForeColor = Color.Empty;
        private string MyText;

        public event VObject SizeChanged;
        public event VObject LocationChanged;
        public event VObject GotFocus;
        public event VObject LostFocus;
        public event VObject EnabledChanged;
        public event VObject DragLeave;
        public event VObjectMouse MouseDown;
        public event VObjectMouse MouseDrag;
        public event VObjectDrag DragEnter;
        public event VObjectDrag DragDrop;

        public RenderControl()
        {
            MyControls = new ControlList(null, this);
        }

        #region Bounds
        /// <summary>
        /// Every position and size setter goes through here. A change repaints the old and the new
        /// area; a new size calls OnResize and raises SizeChanged, a new position raises
        /// LocationChanged.
        /// </summary>
        public Rectangle Bounds
        {
            get { return MyBounds; }
            set
            {
                if (MyBounds != value)
                {
                    Rectangle Old = MyBounds;
                    InvalidateInParent(Old);
                    MyBounds = value;
                    Invalidate();
                    if (Old.Size != value.Size)
                    {
                        OnResize();
                        if (SizeChanged != null)
                        {
                            SizeChanged(this);
                        }
                    }
                    if (Old.Location != value.Location)
                    {
                        if (LocationChanged != null)
                        {
                            LocationChanged(this);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The painted area in the parent's coordinates. It is the same as Bounds here.
        /// </summary>
        public Rectangle ActualBounds
        {
            get { return MyBounds; }
        }
        public int Left
        {
            get { return MyBounds.Left; }
            set { Bounds = new Rectangle(value, MyBounds.Top, MyBounds.Width, MyBounds.Height); }
        }
        public int Top
        {
            get { return MyBounds.Top; }
            set { Bounds = new Rectangle(MyBounds.Left, value, MyBounds.Width, MyBounds.Height); }
        }
        public int Width
        {
            get { return MyBounds.Width; }
            set { Bounds = new Rectangle(MyBounds.Left, MyBounds.Top, value, MyBounds.Height); }
        }
        public int Height
        {
            get { return MyBounds.Height; }
            set { Bounds = new Rectangle(MyBounds.Left, MyBounds.Top, MyBounds.Width, value); }
        }
        public int Right
        {
            get { return MyBounds.Right; }
        }
        public int Bottom
        {
            get { return MyBounds.Bottom; }
        }
        public Size Size
        {
            get { return MyBounds.Size; }
            set { Bounds = new Rectangle(MyBounds.Location, value); }
        }
        public Point Location
        {
            get { return MyBounds.Location; }
            set { Bounds = new Rectangle(value, MyBounds.Size); }
        }
        #endregion

        #region State
        public bool Visible
        {
            get { return MyVisible; }
            set
            {
                if (MyVisible != value)
                {
                    MyVisible = value;
                    InvalidateInParent(MyBounds);
                    OnVisibleChanged(EventArgs.Empty);
                }
            }
        }
        public bool Enabled
        {
            get { return MyEnabled; }
            set
            {
                if (MyEnabled != value)
                {
                    MyEnabled = value;
                    OnEnabledChanged();
                    if (EnabledChanged != null)
                    {
                        EnabledChanged(this);
                    }
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Set by Focus and cleared by Blur, so a form that blurs its control on deactivation can
        /// focus it again on activation.
        /// </summary>
        public bool Focused
        {
            get { return MyFocused; }
        }
        /// <summary>
        /// Tab and the arrow keys stop on selectable controls, and a click focuses them.
        /// </summary>
        public bool Selectable
        {
            get { return MySelectable; }
            set { MySelectable = value; }
        }
        /// <summary>
        /// The control paints its whole rectangle opaquely, so a repaint inside it draws only it.
        /// </summary>
        public bool IsSolid
        {
            get { return MyIsSolid; }
            set { MyIsSolid = value; }
        }
        /// <summary>
        /// Children are clipped to this control when drawn and invalidated.
        /// </summary>
        public bool ClipBounds
        {
            get { return MyClipBounds; }
            set { MyClipBounds = value; }
        }
        /// <summary>
        /// Only controls that allow the wheel take it; others pass it on to their ancestors.
        /// </summary>
        public bool AllowWheel
        {
            get { return MyAllowWheel; }
            set { MyAllowWheel = value; }
        }
        /// <summary>
        /// Only controls that allow dropping are targets of a drag.
        /// </summary>
        public bool AllowDrop
        {
            get { return MyAllowDrop; }
            set { MyAllowDrop = value; }
        }
        public bool AllowDrag
        {
            get { return MyAllowDrag; }
            set { MyAllowDrag = value; }
        }
        public RenderCursor Cursor
        {
            get { return MyCursor; }
            set { MyCursor = value; }
        }
        /// <summary>
        /// Null means no tip.
        /// </summary>
        public RenderTooltip Tip
        {
            get { return MyTip; }
            set { MyTip = value; }
        }
        public Color BackColor
        {
            get { return MyBackColor; }
            set
            {
                if (MyBackColor != value)
                {
                    MyBackColor = value;
                    Invalidate();
                }
            }
        }
        public Color ForeColor
        {
            get { return MyForeColor; }
            set
            {
                if (MyForeColor != value)
                {
                    MyForeColor = value;
                    Invalidate();
                }
            }
        }
        public virtual string Text
        {
            get { return MyText; }
            set
            {
                if (MyText != value)
                {
                    MyText = value;
                    Invalidate();
                }
            }
        }
        public RenderControl Parent
        {
            get { return MyParent; }
        }
        public ControlList Controls
        {
            get { return MyControls; }
        }
        /// <summary>
        /// True when this control is a popup or lies inside one.
        /// </summary>
        public bool InPopup
        {
            get
            {
                for (RenderControl C = this; C != null; C = C.MyParent)
                {
                    if (C is RenderPopup)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool IsDisposed
        {
            get { return MyIsDisposed; }
        }
        public bool InvokeRequired
        {
            get
            {
                RenderForm Host = MyControls.HostControl;
                return Host != null && Host.InvokeRequired;
            }
        }
        #endregion

        #region Parent and host
        /// <summary>
        /// Called by ControlList: (host, owner) on add, (null, null) on remove, (form, null) for a
        /// popup. The host is pushed down to every child.
        /// </summary>
        public void SetParent(RenderForm NewHost, RenderControl NewParent)
        {
            MyParent = NewParent;
            MyControls.HostControl = NewHost;
            OnParentChanged();
        }
        public RenderForm FindForm()
        {
            return MyControls.HostControl;
        }
        public bool Contains(RenderControl NewControl)
        {
            return MyControls.Contains(NewControl);
        }
        public bool ContainsFocus()
        {
            return MyControls.ContainsFocus();
        }
        public bool SelectAnyControl()
        {
            return MyControls.SelectAnyControl();
        }
        #endregion

        #region Coordinates
        /// <summary>
        /// Converts a point of this control to host coordinates by adding the position of this
        /// control and of each ancestor.
        /// </summary>
        public Point PointToHost(Point P)
        {
            for (RenderControl C = this; C != null; C = C.MyParent)
            {
                P.Offset(C.Left, C.Top);
            }
            return P;
        }
        public Point PointToHost()
        {
            return PointToHost(new Point(0, 0));
        }
        public Point PointToScreen(Point P)
        {
            P = PointToHost(P);
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                P = Host.PointToScreen(P);
            }
            return P;
        }
        public Point ScreenToPoint(Point P)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                P = Host.PointToClient(P);
            }
            Point Origin = PointToHost();
            return new Point(P.X - Origin.X, P.Y - Origin.Y);
        }
        public Rectangle RectangleToScreen(Rectangle Box)
        {
            return new Rectangle(PointToScreen(Box.Location), Box.Size);
        }
        #endregion

        #region Invalidate
        public void Invalidate()
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                Host.AddInvalidate(this);
            }
        }
        /// <summary>
        /// Repaints a rectangle given in this control's coordinates.
        /// </summary>
        public void Invalidate(Rectangle Box)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                Host.AddInvalidate(this, Box);
            }
        }
        /// <summary>
        /// Repaints a rectangle in the parent's coordinates, such as the area a moved or hidden
        /// control leaves behind.
        /// </summary>
        private void InvalidateInParent(Rectangle Box)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                if (MyParent != null)
                {
                    Host.AddInvalidate(MyParent, Box);
                }
                else
                {
                    Host.AddInvalidate(Box);
                }
            }
        }
        public virtual void Refresh()
        {
            Invalidate();
        }
        #endregion

        #region Focus
        /// <summary>
        /// Makes this the active control (the popup one inside a popup). The active control
        /// setters blur the control that had focus.
        /// </summary>
        public virtual void Focus()
        {
            if (InPopup)
            {
                Tools.ActivePopupControl = this;
            }
            else
            {
                Tools.ActiveControl = this;
            }
            if (MyFocused == false)
            {
                MyFocused = true;
                OnGotFocus();
                if (GotFocus != null)
                {
                    GotFocus(this);
                }
                Invalidate();
            }
        }
        public void Blur()
        {
            if (MyFocused)
            {
                MyFocused = false;
                OnLostFocus();
                if (LostFocus != null)
                {
                    LostFocus(this);
                }
                Invalidate();
            }
        }
        #endregion

        #region Render
        /// <summary>
        /// Draws the children the way RenderForm draws its controls: each visible child that meets
        /// the clip, moved to its own origin and clipped to itself when it clips its bounds.
        /// </summary>
        public virtual void OnRender(RenderEvent e)
        {
            RenderControl RC;
            for (int i = 0; i < MyControls.Count; i++)
            {
                RC = MyControls[i];
                if (RC.Visible == true && RC.ActualBounds.Width > 0 && RC.ActualBounds.Height > 0)
                {
                    if (e.Clip.IntersectsWith(RC.ActualBounds) == true)
                    {
                        e.Graphics.SaveState();
                        e.Graphics.TranslateTransform(RC.Left, RC.Top);
                        if (RC.ClipBounds == true)
                        {
                            e.Graphics.ClipRectangle(new Rectangle(RC.ActualBounds.Left - RC.Left, RC.ActualBounds.Top - RC.Top, RC.ActualBounds.Width, RC.ActualBounds.Height), GraphicsClipTypes.Intersect);
                        }
                        RC.OnRender(e);
                        e.Graphics.RestoreState();
                    }
                }
            }
        }
        public RenderGraphics CreateGraphics()
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                return Host.CreateGraphics();
            }
            return RenderGraphics.FromImage(new RenderImage(1, 1));
        }
        #endregion

        #region Hit tests
        /// <summary>
        /// e is in the parent's coordinates. The children are tried in order and the first hit
        /// wins; otherwise this control takes the event. A disabled control takes a click or a
        /// move but no event. The wheel goes only to controls that allow it, and a drag only to
        /// controls that allow dropping, so that their ancestors can take them.
        /// </summary>
        public RenderControl HitTest(HitTests Type, RenderMouseEvent e)
        {
            if (MyVisible == false || MyBounds.Contains(e.X, e.Y) == false)
            {
                return null;
            }
            RenderMouseEvent Local = new RenderMouseEvent(e.X - MyBounds.Left, e.Y - MyBounds.Top, e.Button, e.Delta, e.DragDrop);
            if (MyEnabled == false)
            {
                return Type == HitTests.MouseWheel || e.DragDrop ? null : this;
            }
            for (int i = 0; i < MyControls.Count; i++)
            {
                RenderControl Hit = MyControls[i].HitTest(Type, Local);
                if (Hit != null)
                {
                    return Hit;
                }
            }
            switch (Type)
            {
                case HitTests.MouseDown:
                    OnMouseDown(Local);
                    if (MouseDown != null)
                    {
                        MouseDown(this, Local);
                    }
                    return this;
                case HitTests.MouseWheel:
                    if (MyAllowWheel)
                    {
                        OnMouseWheel(Local);
                        return this;
                    }
                    return null;
                default:
                    if (e.DragDrop)
                    {
                        return MyAllowDrop ? this : null;
                    }
                    OnMouseMove(Local);
                    return this;
            }
        }
        /// <summary>
        /// A move while a button is held also counts as a drag.
        /// </summary>
        public void HitMouseMove(RenderMouseEvent e)
        {
            if (MyEnabled)
            {
                OnMouseMove(e);
                if (e.Button != MouseButtons.None)
                {
                    OnMouseDrag(e);
                }
            }
        }
        public void HitMouseUp(RenderMouseEvent e)
        {
            if (MyEnabled)
            {
                OnMouseUp(e);
            }
        }
        #endregion

        #region Mouse and keys
        /// <summary>
        /// A click focuses a selectable control.
        /// </summary>
        public virtual void OnMouseDown(RenderMouseEvent e)
        {
            if (MySelectable)
            {
                Focus();
            }
        }
        public virtual void OnMouseUp(RenderMouseEvent e)
        {
        }
        public virtual void OnMouseMove(RenderMouseEvent e)
        {
        }
        public virtual void OnMouseWheel(RenderMouseEvent e)
        {
        }
        public virtual void OnMouseDrag(RenderMouseEvent e)
        {
            if (MouseDrag != null)
            {
                MouseDrag(this, e);
            }
        }
        public virtual void OnMouseEnter()
        {
        }
        public virtual void OnMouseLeave()
        {
        }
        public virtual void OnDoubleClick()
        {
        }
        public virtual void OnKeyDown(RenderKeyEvent e)
        {
        }
        public virtual void OnKeyUp(RenderKeyEvent e)
        {
        }
        public virtual void OnKeyPress(RenderKeyEvent e)
        {
        }
        /// <summary>
        /// The host offers command keys to the active control and then to each parent, so the
        /// base takes none.
        /// </summary>
        public virtual bool ProcessCmdKey(ShortcutKey keyData)
        {
            return false;
        }
        #endregion

        #region Drag and drop
        public virtual void OnDragEnter(RenderDragEvent e)
        {
            if (DragEnter != null)
            {
                DragEnter(this, e);
            }
        }
        public virtual void OnDragOver(RenderDragEvent e)
        {
        }
        public virtual void OnDragDrop(RenderDragEvent e)
        {
            if (DragDrop != null)
            {
                DragDrop(this, e);
            }
        }
        public virtual void OnDragLeave()
        {
            if (DragLeave != null)
            {
                DragLeave(this);
            }
        }
        public void DoDragDrop(object Data, DragDropEffects Effect)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                Host.DoDragDrop(Data, Effect);
            }
        }
        /// <summary>
        /// DragScroll gets drag moves while the drag runs, so it can scroll near its edges.
        /// </summary>
        public void DoDragDrop(object Data, DragDropEffects Effect, RenderControl DragScroll)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                Host.DoDragDrop(Data, Effect, DragScroll);
            }
        }
        #endregion

        #region Changes
        protected virtual void OnResize()
        {
        }
        protected virtual void OnGotFocus()
        {
        }
        protected virtual void OnLostFocus()
        {
        }
        protected virtual void OnEnabledChanged()
        {
        }
        protected virtual void OnVisibleChanged(EventArgs e)
        {
        }
        protected virtual void OnParentChanged()
        {
        }
        #endregion

        /// <summary>
        /// Runs D on the host's thread, or directly when there is no host.
        /// </summary>
        public object Invoke(Delegate D)
        {
            RenderForm Host = MyControls.HostControl;
            if (Host != null)
            {
                return Host.Invoke(D);
            }
            return D.DynamicInvoke();
        }
        /// <summary>
        /// Safe to call twice: ControlList clears and disposes children before their parent.
        /// </summary>
        public virtual void Dispose()
        {
            if (MyIsDisposed == false)
            {
                MyIsDisposed = true;
                MyControls.Dispose();
            }
        }
    }
}
