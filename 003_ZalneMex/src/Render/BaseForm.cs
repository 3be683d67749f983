namespace ZalneMex.Render {
    /// <summary>
    /// Summary description for BaseForm.
    /// </summary>
    public class BaseForm : System.Windows.Forms.Form {
        //  constants

        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 2;

        private VObject cn;
        /// <summary>
        /// Gets or sets the value of OnClosed
        /// </summary>
        public event VObject OnClosed {
            // The add and remove accessors use a lock-free compare-and-swap loop. If another
            // thread changes cn between the read and the exchange, the loop retries with the fresh
            // value, so no subscription is lost.
            add {
                //  prep for the inline
                VObject Temp;
                VObject Compare;
                //  begin do while loop
                do {
                    //  assign the current value to compare
                    Compare = this.cn;
                    //  Combine the delegate
                    Temp = (VObject)System.Delegate.Combine(Compare, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.cn, Temp, Compare) != Compare);
            }
            remove {
                VObject Temp;
                VObject Compare;
                do {
                    Compare = this.cn;
                    Temp = (VObject)System.Delegate.Remove(Compare, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.cn, Temp, Compare) != Compare);
            }
        }
        private RenderCursor MyDefaultCursor;

        private RenderControl MyDragScroll;
        private RenderCursor MyCursor;
        private bool MyDoubleBuffer = true;
        private System.Drawing.Rectangle LastNormal;
        private bool MyShowIcon = true;
        private System.Drawing.Rectangle OldBounds = new System.Drawing.Rectangle();
        private bool MyFullscreen;
        private System.Windows.Forms.FormWindowState OldState;

        /// <summary>
        /// Do not use this
        /// </summary>
        public BaseForm(System.IntPtr Value) {
        }
        /// <summary>
        /// Creates a new form
        /// </summary>
        /// <param name="NewSizeable">The form can be resized</param>
        /// <param name="NewMinimizable">The form can be minimized</param>
        public BaseForm(bool NewSizeable, bool NewMinimizable) {
            // These styles make the form do all of its own painting and mouse handling. Setting
            // them in the constructor means they are in effect before the handle exists.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.Opaque, true);
            // Mono's own double buffer leaves a borderless form blank: the form's buffer suffices there.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, !Tools.IsRunningOnMac);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.UserMouse, true);
            // Windows Forms and drag-and-drop need a single-threaded apartment. A wrong state is
            // only logged here and is not treated as fatal.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA) {
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") Bad State " + new System.Diagnostics.StackTrace().ToString());
            }
            this.AllowDrop = true;
            if (NewSizeable == false) {
                this.MaximizeBox = false;
                base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            }
            if (NewMinimizable == false) {
                this.MinimizeBox = false;
                // A form that cannot be minimized is also kept out of the taskbar. Otherwise it
                // could not be brought back once hidden.
                base.ShowInTaskbar = false;
            }
        }
        /// <summary>
        /// Determines if the standard icon is to be shown
        /// </summary>
        public bool ShowIcon {
            get {
                return this.MyShowIcon;
            }
            set {
                this.MyShowIcon = value;
            }
        }
        /// <summary>
        /// Gets or sets the value of DefaultCursor
        /// </summary>
        public RenderCursor DefaultCursor {
            get {
                return this.MyDefaultCursor;
            }
            set {
                // Only the stored value changes. Unlike Cursor, nothing is sent to the base form.
                if (this.MyDefaultCursor != value) {
                    this.MyDefaultCursor = value;
                }
            }
        }
        /// <summary>
        /// Minimizes the form
        /// </summary>
        public void Minimize() {
            // Forms built as not minimizable silently ignore this call.
            if (this.MinimizeBox == true) {
                base.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            }
        }
        /// <summary>
        /// Determines if double buffering is used
        /// </summary>
        public bool DoubleBuffer {
            get {
                return this.MyDoubleBuffer;
            }
            set {
                this.MyDoubleBuffer = value;
            }
        }
        /// <summary>
        /// Gets or sets the Form System Icon
        /// </summary>
        public RenderIcon Icon {
            get {
                return new RenderIcon(base.Icon);
            }
            set {
                if (value == null) {
                    base.Icon = null;
                    return;
                }
                base.Icon = value.GetIcon();
            }
        }
        /// <summary>
        /// Returns a graphics object for directly drawing onto the control
        /// </summary>
        public RenderGraphics CreateGraphics() {
            return new RenderGraphics(base.CreateGraphics());
        }
        /// <summary>
        /// Occurs when the form is closed
        /// </summary>
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e) {
            base.OnFormClosed(e);
            // The subscribers are read from the field at call time. Because of OnClosing, this
            // runs only when the close was not cancelled, for example when base.Hide is bypassed
            // by Dispose or application exit.
            if (this.cn != null) {
                cn(this);
            }
        }
        /// <summary>
        /// Begins a drag drop operation
        /// </summary>
        /// <param name="Drag">The Item to drag</param>
        /// <param name="Effect">Drawing and Dropping effects</param>
        public void DoDragDrop(object Drag, DragDropEffects Effect) {
            // This clears any scroll target left over from an earlier drag, so a plain drag never
            // scrolls.
            this.MyDragScroll = null;
            base.DoDragDrop(Drag, (System.Windows.Forms.DragDropEffects)Effect);
        }
        /// <summary>
        /// Begins drag drop operation
        /// </summary>
        /// <param name="Drag">The Item to drag</param>
        /// <param name="Effect">Drawing and Dropping Effects</param>
        /// <param name="DragScroll">The control to scroll when shifted on</param>
        public void DoDragDrop(object Drag, DragDropEffects Effect, RenderControl DragScroll) {
            this.MyDragScroll = DragScroll;
            base.DoDragDrop(Drag, (System.Windows.Forms.DragDropEffects)Effect);
        }
        /// <summary>
        /// Gets or sets the Form Cursor
        /// </summary>
        public RenderCursor Cursor {
            get {
                return this.MyCursor;
            }
            set {
                // The conversion to a platform cursor happens only when the value actually
                // changes.
                if (this.MyCursor != value) {
                    this.MyCursor = value;
                    base.Cursor = RenderConvert.GetCursor(value);
                }
            }
        }
        /// <summary>
        /// This is called when the title bar is clicked
        /// </summary>
        protected virtual void TitlebarClicked() {
        }
        /// <summary>
        /// Occurs when the form must close
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // The owner is activated before and after hiding. Without this, Windows may bring some
            // other application's window forward when an owned window disappears.
            if (this.Owner != null) {
                Owner.Activate();
            }
            // Closing is turned into hiding, so the form and its handle outlive the close. It is
            // hidden only when no earlier handler has already cancelled, so a cancelled close
            // never hides the window.
            if (e.Cancel == false) {
                e.Cancel = true;
                base.Hide();
            }
            if (this.Owner != null) {
                Owner.Activate();
            }
            
        }
        protected override void OnHandleCreated(System.EventArgs e) {
            try {
                System.Threading.ApartmentState State = System.Threading.Thread.CurrentThread.GetApartmentState();
                if (State != System.Threading.ApartmentState.STA) {
                    // SetApartmentState throws for a thread that is already running, so this
                    // usually ends in the catch. If it does, base.OnHandleCreated is skipped.
                    System.Threading.Thread.CurrentThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    Tools.Track("Temp Exception (" + Tools.Version.Build + ") Bad State " + this.GetType().ToString());
                }
                base.OnHandleCreated(e);
            } catch {
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") Unable to set State " + this.GetType().ToString() + " " + new System.Diagnostics.StackTrace());
            }
        }
        protected override void WndProc(ref System.Windows.Forms.Message m) {
            // A left click in the non-client area with hit-test HTCAPTION is a press on the title
            // bar. The message is still passed to the base, so dragging and system handling keep
            // working.
            if ((m.Msg == WM_NCLBUTTONDOWN) && (m.WParam.ToInt32() == HTCAPTION)) {
                this.TitlebarClicked();
            }
            // This always runs, including after TitlebarClicked, so an override cannot swallow
            // caption clicks.
            base.WndProc(ref m);
        }
        /// <summary>
        /// This is deliberately empty, together with the Opaque and AllPaintingInWmPaint styles.
        /// Erasing the background would cause flicker, and OnPaint must cover the whole clip area
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent) {

        }
        /// <summary>
        /// Sets the maximimize state of the form
        /// </summary>
        /// <param name="Max">True to set form to the maximum state, false to set form to normal state</param>
        public void SetMaximize(bool Max) {
            // The normal bounds are remembered only while the form is normal. Calling this while
            // already maximized keeps the earlier bounds, so un-maximizing can restore them.
            if (WindowState == System.Windows.Forms.FormWindowState.Normal) {
                LastNormal = this.Bounds;
            }
            if (Max == true) {
                // Maximizing is limited to the working area, so the taskbar stays visible.
                this.MaximizedBounds = System.Windows.Forms.Screen.GetWorkingArea(this);
                base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            } else {
                base.WindowState = System.Windows.Forms.FormWindowState.Normal;
                // The bounds are restored after the state change. Setting them while maximized
                // would not take effect.
                this.Bounds = LastNormal;
            }
        }
        /// <summary>
        /// Returns true if the form is maximized
        /// </summary>
        public bool IsMaximized {
            get {
                return base.WindowState == System.Windows.Forms.FormWindowState.Maximized;
            }
        }
        /// <summary>
        /// Returns true if form is in the Normal State
        /// </summary>
        public bool IsNormal {
            get {
                return base.WindowState == System.Windows.Forms.FormWindowState.Normal;
            }
        }
        /// <summary>
        /// Gets or sets the value of Fullscreen
        /// </summary>
        public bool Fullscreen {
            get {
                return this.MyFullscreen;
            }
            set {
                if (this.MyFullscreen != value) {
                    this.MyFullscreen = value;
                    if (value == true) {
                        // The state is saved before forcing Normal, because the bounds of a
                        // maximized window cannot be set. The bounds are then saved while the
                        // window is normal.
                        OldState = WindowState;
                        WindowState = System.Windows.Forms.FormWindowState.Normal;
                        this.OldBounds = this.Bounds;
                        System.Windows.Forms.Screen Scr = System.Windows.Forms.Screen.FromHandle(this.Handle);
                        // The full screen bounds are used, not the working area, so the taskbar is
                        // covered.
                        this.Bounds = Scr.Bounds;
                    } else {
                        // The old state is restored first, then the saved normal bounds are
                        // applied.
                        this.WindowState = this.OldState;
                        this.Bounds = this.OldBounds;
                    }
                }
            }
        }
        /// <summary>
        /// Centers the form within the parent
        /// </summary>
        public void CenterParent() {
            if ((System.Windows.Forms.Form.ActiveForm == null) || (System.Windows.Forms.Form.ActiveForm.WindowState == System.Windows.Forms.FormWindowState.Minimized)) {
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            } else {
                // Windows Forms centers on the owner, or on the active form if there is no owner,
                // and only when the form is shown. A missing or minimized active form falls back
                // to the screen instead.
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            }
        }
        /// <summary>
        /// Centers the form within the current screen
        /// </summary>
        public void Center() {
            System.Windows.Forms.Screen Scr = System.Windows.Forms.Screen.FromHandle(this.Handle);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            System.Drawing.Rectangle Rect = Scr.Bounds;
            // The form is centered on the whole screen, not the working area. For example, a
            // 1920x1080 screen at (0,0) with an 800x600 form puts it at (560,240). Integer
            // division rounds toward zero.
            this.Location = new System.Drawing.Point(Rect.Left + (Rect.Width - this.Width) / 2, Rect.Top + (Rect.Height - this.Height) / 2);
        }
        /// <summary>
        /// Sets the Style of the Form
        /// </summary>
        /// <param name="NewStyle">The new style to set</param>
        /// <param name="Value">The new staet of style</param>
        public void SetStyle(ControlStyles NewStyle, bool Value) {
            base.SetStyle((System.Windows.Forms.ControlStyles)NewStyle, Value);
        }
        /// <summary>
        /// Processes a shortcut command key
        /// </summary>
        /// <param name="msg">The message to process</param>
        /// <param name="keyData">The keystate</param>
        /// <returns>True if the key is consumed</returns>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            // If the handler returns true, the key is consumed. Otherwise normal menu and
            // accelerator handling runs.
            if (OnBaseCmdKeyPressed(ZalneMex.Menus.ShortcutKey.Parse((Keys)keyData)) == true) {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Occurs when a Command Key is pressed
        /// </summary>
        protected virtual bool OnBaseCmdKeyPressed(ZalneMex.Menus.ShortcutKey keyData) {
            return false;
        }
        /// <summary>
        /// Runs a command key as if it were pressed (menu items that stand for a key)
        /// </summary>
        public bool RunCmdKey(ZalneMex.Menus.ShortcutKey keyData) {
            return OnBaseCmdKeyPressed(keyData);
        }
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
            OnBaseMouseMove(new RenderMouseEvent(e.X, e.Y, (MouseButtons)e.Button, e.Delta));
        }
        protected virtual void OnBaseMouseMove(RenderMouseEvent e) {

        }
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            OnBaseMouseDown(new RenderMouseEvent(e.X, e.Y, (MouseButtons)e.Button, e.Delta));
        }
        protected virtual void OnBaseMouseDown(RenderMouseEvent e) {

        }
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
            OnBaseMouseUp(new RenderMouseEvent(e.X, e.Y, (MouseButtons)e.Button, e.Delta));
        }
        protected virtual void OnBaseMouseUp(RenderMouseEvent e) {

        }
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e) {
            OnBaseMouseWheel(new RenderMouseEvent(e.X, e.Y, (MouseButtons)e.Button, e.Delta));
        }
        protected virtual void OnBaseMouseWheel(RenderMouseEvent e) {

        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            // An empty clip rectangle gets no paint at all. A zero-width or zero-height buffer
            // bitmap could not be created.
            if ((e.ClipRectangle.Width > 0) && (e.ClipRectangle.Height > 0)) {
                if (DoubleBuffer == false) {
                    OnBasePaint(new RenderEvent(new RenderGraphics(e.Graphics), e.ClipRectangle));
                    return;
                }
                RenderImage Buffer = null;
                RenderGraphics Render = null;
                System.Drawing.Rectangle DestRect = e.ClipRectangle;

                // The buffer is only the size of the invalid area, not the whole form. For
                // example, a 100x40 clip at (200,50) gets a 100x40 bitmap.
                Buffer = new RenderImage(DestRect.Width, DestRect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Render = RenderGraphics.FromImage(Buffer);
                // Shifting by minus the clip origin lets OnBasePaint draw in form coordinates.
                // Continuing the example, the point (200,50) lands on pixel (0,0) of the buffer.
                Render.TranslateTransform(-DestRect.Left, -DestRect.Top);
                // Clipping to the destination rectangle, in form coordinates after the transform,
                // keeps drawing outside the invalid area from wasting work.
                Render.ClipRectangle(new System.Drawing.Rectangle(DestRect.Left, DestRect.Top, DestRect.Width, DestRect.Height), GraphicsClipTypes.Intersect);
                OnBasePaint(new RenderEvent(Render, DestRect));
                // The graphics object is disposed before the buffer is copied, so all drawing is
                // flushed to the bitmap first.
                Render.Dispose();
                ZalneMex.Utilities.FastGraphics.DrawRenderImage(e.Graphics, Buffer, DestRect);
                Buffer.Dispose();
            }
        }
        protected virtual void OnBasePaint(RenderEvent RE) {

        }
        protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent) {
            OnBaseDragEnter(new RenderDragEvent(drgevent));
        }
        protected virtual void OnBaseDragEnter(RenderDragEvent drgevent) {

        }
        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent) {
            // While dragging, the chosen control gets synthesized left-button drag events, so it
            // can auto-scroll near its edges. DragEventArgs carries screen coordinates, which is
            // why the point is converted first.
            if (this.MyDragScroll != null) {
                System.Drawing.Point Pt = new System.Drawing.Point(drgevent.X, drgevent.Y);
                Pt = MyDragScroll.ScreenToPoint(Pt);
                MyDragScroll.OnMouseDrag(new RenderMouseEvent(Pt.X, Pt.Y, (MouseButtons)System.Windows.Forms.MouseButtons.Left, 0));
            }
            OnBaseDragOver(new RenderDragEvent(drgevent));
        }
        protected virtual void OnBaseDragOver(RenderDragEvent drgevent) {

        }
        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent) {
            OnBaseDragDrop(new RenderDragEvent(drgevent));
        }
        protected virtual void OnBaseDragDrop(RenderDragEvent drgevent) {

        }
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) {
            // Only the KeyCode is passed on, so modifier keys are not part of this event.
            // ProcessCmdKey passes the full keyData.
            OnBaseKeyDown(new RenderKeyEvent(ZalneMex.Menus.ShortcutKey.Parse((Keys)e.KeyCode)));
        }
        protected virtual void OnBaseKeyDown(RenderKeyEvent e) {

        }
        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e) {
            OnBaseKeyUp(new RenderKeyEvent(ZalneMex.Menus.ShortcutKey.Parse((Keys)e.KeyCode)));
        }
        protected virtual void OnBaseKeyUp(RenderKeyEvent e) {

        }
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e) {
            OnBaseKeyPress(new RenderKeyEvent(e.KeyChar));
        }
        protected virtual void OnBaseKeyPress(RenderKeyEvent e) {

        }

        /// <summary>
        /// This property hides Form.DialogResult and never touches the base value. ShowDialog does
        /// not read it, and it starts as Cancel.
        /// </summary>
        private DialogResult MyResult = DialogResult.Cancel;

        public DialogResult DialogResult {
            get { return this.MyResult; }
            set { this.MyResult = value; }
        }
    }
}
