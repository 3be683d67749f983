/*
 * A borderless form that draws its own frame, title bar and window buttons, and hosts a tree of
 * custom-drawn RenderControls, a stack of popups and one tooltip. Mouse, wheel, key and drag input
 * comes in through the BaseForm hooks. It is hit-tested against the popups from the topmost down
 * and then against the ordinary controls, and sent to the control that claims it, while pointer
 * moves near the frame drive moving and resizing. Repaints are batched through the Rendering
 * counter: while it is nonzero, invalidated rectangles collect in MyWaiting and are flushed as one
 * Invalidate when it returns to zero, so every Rendering = false needs a matching Rendering =
 * true. The maximized state and bounds are saved per form type through SoftwareSettings by LoadMax
 * and UpdateMax, and the toolbar and dialog buttons are created lazily and carve their space out
 * of InnerBounds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Collections.Generic;
using ZalneMex.Utilities;
namespace ZalneMex.Render
{
    /// <summary>
    /// Overrides the OnBase* input and paint hooks of BaseForm, so all input and painting for the
    /// hosted RenderControls passes through the methods below rather than through native child
    /// windows.
    /// </summary>
    public class RenderForm : BaseForm
    {
        /// <summary>
        /// Window class style bit that CreateParams ORs into ClassStyle when the native window is
        /// created.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Top-level RenderControls of this form, exposed through the Controls property; set to
        /// null in Dispose, which is why several handlers check it for null first.
        /// </summary>
        private ControlList MyControls;
        /// <summary>
        /// Control under the pointer, or the one that took the last mouse down. While a button is
        /// held, moves keep going to it even after the pointer leaves it, and it receives
        /// OnMouseEnter and OnMouseLeave whenever it changes.
        /// </summary>
        private RenderControl MyLastMouseHit;
        /// <summary>
        /// Focused control saved in OnDeactivate and refocused in OnActivated, because the focus
        /// itself is blurred while the form is inactive.
        /// </summary>
        private RenderControl MyHiddenActive;
        /// <summary>
        /// Control under the pointer during a drag; it receives OnDragEnter, OnDragOver,
        /// OnDragLeave and OnDragDrop from the drag handlers.
        /// </summary>
        private RenderControl MyLastMouseDrag;
        /// <summary>
        /// Control that received the last key down, so the matching key up goes to the same control
        /// even if focus moved in between.
        /// </summary>
        private RenderControl MyLastKeyDown;
        /// <summary>
        /// Tooltip currently shown; OnBasePaint draws it over everything else, and null means no
        /// tip.
        /// </summary>
        private RenderTooltip MyTip;
        /// <summary>
        /// Delay timer created when the pointer enters a control that has a Tip. OnTimerTick
        /// disposes it and shows the tip, so it fires at most once per entered control.
        /// </summary>
        private SafeTimer MyTipTimer;
        /// <summary>
        /// True between a base mouse down and mouse up; while it is set, moves are routed to
        /// MyLastMouseHit and to the frame part in MyOverGrab instead of being hit-tested.
        /// </summary>
        private bool MyGrabbed;
        private bool MyAllowTabbing = true;
        private bool MyAllowArrowTabbing;
        /// <summary>
        /// Suspension depth for repaints: Rendering reads true only at zero. Show and both
        /// ShowDialog overloads reset it to zero.
        /// </summary>
        private int MyRendering;
        /// <summary>
        /// Open popups in stacking order, with the last one on top. Hit tests walk it from the end
        /// and painting walks it from the start, so later popups draw over earlier ones.
        /// </summary>
        List<RenderPopup> MyPopups = new List<RenderPopup>();
        /// <summary>
        /// Frame part chosen at the last hover move. A drag uses the part picked before the button
        /// went down, so a resize keeps going even when the pointer runs ahead of the edge.
        /// </summary>
        private Controls.FormGrab MyOverGrab;
        /// <summary>
        /// Area gathered by AddInvalidate while Rendering is false, flushed by the Rendering
        /// setter.
        /// </summary>
        ExpandableRectangle MyWaiting = new ExpandableRectangle();
        private bool IsSizeable;
        /// <summary>
        /// Last maximized state written to the settings; UpdateMax writes only when the actual
        /// state differs from it.
        /// </summary>
        private bool FormMax;
        private Controls.FlatFormButton MyFormCloseButton = new Controls.FlatFormButton();
        private Controls.FlatFormButton MyFormMaxButton = new Controls.FlatFormButton();
        private Controls.FlatFormButton MyFormMinButton = new Controls.FlatFormButton();
        /// <summary>
        /// Width of the close button; the first OnResize with an Owner set narrows it to 32, and
        /// because the test checks for 45 this happens only once.
        /// </summary>
        private int CloseButtonWidth = 45;
        private int FormButtonWidth = 32;
        /// <summary>
        /// Bounds last written by UpdateMax. It starts empty, so the first deactivation in the
        /// normal state always saves the bounds.
        /// </summary>
        private Rectangle LastBounds = new Rectangle();
        /// <summary>
        /// A sizeable, minimizable form.
        /// </summary>
        public RenderForm() : this(true, true)
        {
        }
        /// <summary>
        /// The static events subscribed here hold a reference to the form until Dispose removes the
        /// handlers again. Max and min buttons that are not added are hidden instead, because
        /// OnResize, OnRender and GetTextBox reserve title-bar space only for buttons whose Visible
        /// is true.
        /// </summary>
        public RenderForm(bool NewSizeable, bool NewMinimizable) : base(NewSizeable, NewMinimizable)
        {
            Icon = SoftwareSettings.Icon;
            IsSizeable = NewSizeable;
            MyIsMinimizable = NewMinimizable;
            // The form is the host and there is no parent control; popups join the form later
            // through SetParent in ShowPopup.
            MyControls = new ControlList(this, null);
            // OnStartRender suspends this form's repaints and OnEndRender resumes them, so
            // invalidations raised during that render are held and flushed once afterwards.
            DalreTo.OnStartRender += new VEmpty(OnStartRender);
            DalreTo.OnEndRender += new VEmpty(OnEndRender);
            // No native frame: OnRender draws the border and title, and OnBaseMouseMove moves and
            // resizes the window itself.
            this.FormBorderStyle = FormBorderStyle.None;
            MyFormCloseButton.Tip = new RenderTooltip(new Languages.LangText("~Close"));
            MyFormMaxButton.Tip = new RenderTooltip(new Languages.LangText("~Maximize"));
            MyFormMinButton.Tip = new RenderTooltip(new Languages.LangText("~Minimize"));
            // this.Controls is the ControlList property declared below, which hides Form.Controls,
            // so the buttons become RenderControls in MyControls rather than native child
            // controls.
            this.Controls.Add(MyFormCloseButton);
            if (NewSizeable)
            {
                this.Controls.Add(MyFormMaxButton);
            }
            else
            {
                MyFormMaxButton.Visible = false;
            }
            if (NewMinimizable)
            {
                this.Controls.Add(MyFormMinButton);
            }
            else
            {
                MyFormMinButton.Visible = false;
            }
            if (Tools.IsRunningOnMac)
            {
                MyFormMaxButton.Symbol = Utilities.Symbols.Plus;
            }
            else
            {
                MyFormMaxButton.Symbol = Utilities.Symbols.Maximize;
            }
            MyFormMinButton.Symbol = Utilities.Symbols.Minus;
            MyFormCloseButton.OnClick += new VEmpty(MyClose_OnClick);
            MyFormMaxButton.OnClick += new VEmpty(MyMax_OnClick);
            MyFormMinButton.OnClick += new VEmpty(MyMin_OnClick);
            // 180 pixels wide and just tall enough for the title bar plus one border; LoadMax
            // raises restored sizes to at least this.
            this.MinimumSize = new Size(180, SystemInformation.TitleHeight + SystemInformation.FormBorder);
            // A change of interface colors repaints the whole client area through the Rendering
            // batching.
            ArtColors.OnInterfaceChanged += new VEmpty(ArtColors_OnInterfaceChanged);
        }
        bool MyIsMinimizable;
        public bool IsMinimizable { get { return(MyIsMinimizable); } }
        Menus.MenuManager MyToolBar;
        /// <summary>
        /// Created on first access, and from then on InnerBounds reserves menu and toolbar space.
        /// Merely reading this property therefore changes the layout; a height change of the
        /// toolbar reruns OnResize.
        /// </summary>
        public Menus.MenuManager ToolBar
        {
            get
            {
                if (MyToolBar == null)
                {
                    MyToolBar = new Menus.MenuManager(this);
                    MyToolBar.OnSelect += new VObjectString(OnToolBarSelect);
                    MyToolBar.OnSelectRecent += new VObjectString(OnToolBarSelectRecent);
                    MyToolBar.OnHeightChanged += new VEmpty(MyToolBar_OnHeightChanged);
                }
                return(MyToolBar);
            }
        }
        /// <summary>
        /// Created by the first call to AddDefaultDialogButton, AddDialogButton or AddDialogColors,
        /// which all wire the same two handlers and add it to Controls. Once it exists, InnerBounds
        /// and SetInnerSize reserve its height.
        /// </summary>
        Controls.DialogButtons MyDialogButtons;
        public void AddDefaultDialogButton(Controls.DialogButtonTypes NewType)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new Controls.DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                this.Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.AddDefault(NewType);
        }
        /// <summary>
        /// Passes a click on the old-color swatch on to the overridable OnDialogOldColor.
        /// </summary>
        private void MyDialogButtons_OnOldColor(object Value)
        {
            OnDialogOldColor();
        }
        /// <summary>
        /// Does nothing when no dialog buttons have been added.
        /// </summary>
        public void SetDialogExportState(bool Exporting)
        {
            if (MyDialogButtons != null)
                MyDialogButtons.Exporting(Exporting);
        }
        /// <summary>
        /// The four Auto ids close the form with the matching result. Any other id is passed to
        /// OnDialogButton.
        /// </summary>
        private void MyDialogButtons_OnClick(object Value1, string Value2)
        {
            if (Value2 == "AutoCancel")
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            else if (Value2 == "AutoOK")
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            else if (Value2 == "AutoYes")
            {
                this.DialogResult = DialogResult.Yes;
                this.Close();
                return;
            }
            else if (Value2 == "AutoNo")
            {
                this.DialogResult = DialogResult.No;
                this.Close();
                return;
            }
            // Cancel and Close close the form too: forms that add their own buttons (the scene
            // list's add button, the option list's Add) get only those and OK in OnDialogButton.
            else if (Value2 == "Cancel" || Value2 == "Close")
            {
                // For example, a "Close" click leaves the form with DialogResult.OK and a "Cancel"
                // click with DialogResult.Cancel.
                this.DialogResult = Value2 == "Cancel" ? DialogResult.Cancel : DialogResult.OK;
                this.Close();
                return;
            }
            OnDialogButton(Value2);
        }
        /// <summary>
        /// Empty hook for forms that show an old/new color pair through AddDialogColors.
        /// </summary>
        public virtual void OnDialogOldColor()
        { }
        /// <summary>
        /// OK reaches the form first, so a form that reads its inputs on OK overrides this; by
        /// default OK closes the form with DialogResult.OK.
        /// </summary>
        public virtual void OnDialogButton(string Id)
        {
            // Ids other than "OK" are ignored unless a derived form overrides this.
            if (Id == "OK")
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        /// <summary>
        /// Clears the buttons but keeps the DialogButtons control, so InnerBounds still reserves
        /// its strip.
        /// </summary>
        public void ClearDialogButtons()
        {
            if (MyDialogButtons != null)
                MyDialogButtons.Clear();
        }
        /// <summary>
        /// Same lazy creation as AddDefaultDialogButton, but ends with Add instead of AddDefault.
        /// </summary>
        public void AddDialogButton(Controls.DialogButtonTypes NewType)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new Controls.DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                this.Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.Add(NewType);
        }
        /// <summary>
        /// Same lazy creation, then shows the old and the new color in the button strip.
        /// </summary>
        public void AddDialogColors(Color OldColor, Color NewColor)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new Controls.DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                this.Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.AddColors(OldColor, NewColor);
        }
        /// <summary>
        /// Empty hooks that receive the toolbar's OnSelectRecent and OnSelect events; derived forms
        /// override them.
        /// </summary>
        protected internal virtual void OnToolBarSelectRecent(object Value1, string Value2)
        { }
        protected internal virtual void OnToolBarSelect(object Value1, string NewId)
        { }
        /// <summary>
        /// Calls OnResize with a null argument to lay out the title buttons again and repaint after
        /// the toolbar's height has changed.
        /// </summary>
        private void MyToolBar_OnHeightChanged()
        {
            OnResize(null);
        }
        private void MyMin_OnClick()
        {
            Minimize();
        }
        private void MyMax_OnClick()
        {
            // Toggles between maximized and normal.
            SetMaximize(!IsMaximized);
        }
        private void MyClose_OnClick()
        {
            Close();
        }
        /// <summary>
        /// Same as LoadMax(HasParent, false): the form starts in the normal state unless a saved
        /// setting says otherwise.
        /// </summary>
        protected void LoadMax(bool HasParent)
        {
            LoadMax(HasParent, false);
        }
        /// <summary>
        /// Repeats the last protected LoadMax call with the same arguments; before any such call
        /// both flags are false.
        /// </summary>
        public void LoadMax()
        {
            LoadMax(MyFormMaxHasParent, MyFormMaxDefault);
        }
        bool MyFormMaxHasParent;
        bool MyFormMaxDefault;
        string MyMaxFormName;
        /// <summary>
        /// The setting keys come from the runtime type name, so a subclass named OptionsForm reads
        /// "OptionsFormMax" and "OptionsFormBounds". Storing MyMaxFormName is what enables saving
        /// in UpdateMax; a form that never calls LoadMax saves nothing. Saved bounds are restored
        /// only when they parse into exactly four parts and the whole rectangle fits in one
        /// screen's working area; otherwise the form is centered on its parent or on the screen.
        /// </summary>
        protected void LoadMax(bool HasParent, bool Default)
        {
            MyFormMaxHasParent = HasParent;
            MyFormMaxDefault = Default;
            MyMaxFormName = this.GetType().Name;
            if (SoftwareSettings.GetBoolean(MyMaxFormName + "Max", Default))
            {
                FormMax = true;
                Maximize(true);
            }
            else
            {
                string BoundsString = SoftwareSettings.GetString(MyMaxFormName + "Bounds", null);
                if (BoundsString != null)
                {
                    string[] Segments = BoundsString.Split(',');
                    if (Segments.Length == 4)
                    {
                        int[] Numbers = new int[4];
                        for (int i = 0; i < Numbers.Length; i++)
                        {
                            Numbers[i] = Tools.ToInt(Segments[i]);
                        }
                        // Raises a stored size below MinimumSize: "100,80,50,40" becomes a 180
                        // pixel wide box at (100, 80).
                        if (Numbers[2] < MinimumSize.Width)
                        {
                            Numbers[2] = MinimumSize.Width;
                        }
                        if (Numbers[3] < MinimumSize.Height)
                        {
                            Numbers[3] = MinimumSize.Height;
                        }
                        Rectangle Box = new Rectangle(Numbers[0], Numbers[1], Numbers[2], Numbers[3]);
                        // Contains requires full containment in a single working area, so a box
                        // that straddles two screens or sticks out of every screen falls through
                        // to centering.
                        Rectangle[] Screens = SystemInformation.GetAllWorkingAreas();
                        for (int i = 0; i < Screens.Length; i++)
                        {
                            if (Screens[i].Contains(Box))
                            {
                                // Manual start position keeps the form from being repositioned
                                // when it is shown.
                                this.StartPosition = FormStartPosition.Manual;
                                this.Bounds = Box;
                                return;
                            }
                        }
                    }
                }
                if (HasParent)
                {
                    CenterParent();
                }
                else
                {
                    Center();
                }
            }
        }
        /// <summary>
        /// Called from OnDeactivate. It writes Max = true when the form has become maximized. When
        /// the form is normal and was maximized before, or has moved or resized since the last
        /// save, it writes the bounds and, for sizeable forms, Max = false. While the form is
        /// minimized neither branch applies.
        /// </summary>
        void UpdateMax()
        {
            if (!(String.IsNullOrEmpty(MyMaxFormName)))
            {
                if (IsMaximized == true && FormMax == false)
                {
                    FormMax = true;
                    SoftwareSettings.SetBoolean(MyMaxFormName + "Max", true);
                    SoftwareSettings.Save();
                }
                else if (IsNormal == true && FormMax == true || IsNormal == true && LastBounds != Bounds)
                {
                    FormMax = false;
                    LastBounds = Bounds;
                    if (IsSizeable)
                    {
                        SoftwareSettings.SetBoolean(MyMaxFormName + "Max", false);
                    }
                    // Stored as "left,top,width,height", the format LoadMax parses back.
                    SoftwareSettings.SetString(MyMaxFormName + "Bounds", Bounds.Left + "," + Bounds.Top + "," + Bounds.Width + "," + Bounds.Height);
                    SoftwareSettings.Save();
                }
            }
        }
        /// <summary>
        /// The names are inverted on purpose: the start of that render suspends repaints here and
        /// its end resumes them.
        /// </summary>
        private void OnStartRender()
        {
            Rendering = false;
        }
        private void OnEndRender()
        {
            Rendering = true;
        }
        /// <summary>
        /// Bracketing the call makes the full-client rectangle go into MyWaiting, so it is flushed
        /// by the setter, as one Invalidate when no other suspension is open.
        /// </summary>
        private void ArtColors_OnInterfaceChanged()
        {
            Rendering = false;
            AddInvalidate();
            Rendering = true;
        }
        /// <summary>
        /// Hides Form.Show. It resets the suspension count so a form that is shown again starts out
        /// painting, and it presets DialogResult to Cancel so a form closed without a choice
        /// reports Cancel.
        /// </summary>
        public void Show()
        {
            MyRendering = 0;
            this.DialogResult = DialogResult.Cancel;
            base.Show();
        }
        /// <summary>
        /// Shows the form modally over NewForm and returns the DialogResult set by the button
        /// handlers, or Cancel when the form was closed otherwise.
        /// </summary>
        public DialogResult ShowDialog(RenderForm NewForm)
        {
            MyRendering = 0;
            this.DialogResult = DialogResult.Cancel;
            base.ShowDialog(NewForm);
            // Mono leaves a modal owner disabled once a dialog shown over it closes.
            if (Tools.IsRunningOnMac && NewForm != null)
            {
                NewForm.Enabled = true;
            }
            return(this.DialogResult);
        }
        /// <summary>
        /// Off the UI thread, ShowDialog runs through Invoke on the form's thread and the result is
        /// read from DialogResult afterwards; on the UI thread it is called directly.
        /// </summary>
        public DialogResult TSShowDialog()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ResEmpty(ShowDialog));
            }
            else
            {
                return(ShowDialog());
            }
            return(this.DialogResult);
        }
        public DialogResult ShowDialog()
        {
            MyRendering = 0;
            this.DialogResult = DialogResult.Cancel;
            base.ShowDialog();
            return(this.DialogResult);
        }
        /// <summary>
        /// Wraps SetMaximize in a suspension so the invalidations caused by the resize are merged
        /// into one repaint.
        /// </summary>
        public void Maximize(bool Max)
        {
            Rendering = false;
            SetMaximize(Max);
            Rendering = true;
        }
        /// <summary>
        /// Frame interior below the title bar, ignoring the toolbar and dialog buttons. For an
        /// 800x600 form with FormBorder 4 and TitleHeight 30 it is (4, 34, 791, 561); maximized,
        /// the side borders drop to 0 and it is (0, 34, 799, 565). It uses Width and Height,
        /// whereas InnerBounds uses ClientSize.
        /// </summary>
        public Rectangle GetInnerBounds()
        {
            int LeftBorder = SystemInformation.FormBorder;
            if (IsMaximized == true)
            {
                LeftBorder = 0;
            }
            int TitleHeight = SystemInformation.TitleHeight;
            Rectangle Box = new Rectangle(LeftBorder, SystemInformation.TitleHeight + SystemInformation.FormBorder, this.Width - LeftBorder - LeftBorder - 1, this.Height - SystemInformation.FormBorder - SystemInformation.TitleHeight - LeftBorder - 1);
            return(Box);
        }
        public bool AllowArrowTabbing { get { return(MyAllowArrowTabbing); } set { MyAllowArrowTabbing = value; } }
        public bool AllowTabbing { get { return(MyAllowTabbing); } set { MyAllowTabbing = value; } }
        /// <summary>
        /// False increments and true decrements the depth. For example: outer false gives 1, inner
        /// false 2, inner true 1 with no repaint, outer true 0, which flushes everything gathered
        /// meanwhile. Each false must be matched by a true, or queued areas stay unpainted.
        /// </summary>
        public bool Rendering
        {
            get
            {
                return(MyRendering == 0);
            }
            set
            {
                if (value == true)
                {
                    MyRendering--;
                }
                else
                {
                    MyRendering++;
                }
                if (MyRendering == 0)
                {
                    if (MyWaiting.IsEmpty == false)
                    {
                        // One Invalidate of the area MyWaiting has gathered, after which it is
                        // emptied for the next batch.
                        Invalidate(MyWaiting.GetBounds());
                        MyWaiting.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Read and written by OnDeactivate and OnActivated; other code may set it to pick the
        /// control that receives focus on the next activation.
        /// </summary>
        public RenderControl HiddenActive
        {
            get { return(MyHiddenActive); }
            set { MyHiddenActive = value; }
        }
        /// <summary>
        /// On losing activation it closes the popups, stores the focused control and blurs it,
        /// sends OnMouseLeave to the hovered control, resets the cursor and finally saves the
        /// window state through UpdateMax.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            Rendering = false;
            HidePopups();
            HiddenActive = Tools.ActiveControl;
            if (Tools.ActiveControl != null)
            {
                Tools.ActiveControl.Blur();
            }
            if (MyLastMouseHit != null)
            {
                MyLastMouseHit.OnMouseLeave();
            }
            MyFormCloseButton.Invalidate();
            Cursor = RenderCursor.Arrow;
            Rendering = true;
            UpdateMax();
            base.OnDeactivate(e);
        }
        /// <summary>
        /// Restores the stored focus. Without one (first activation), SelectAnyControl picks a
        /// control. The form's own ActiveControl is cleared after refocusing a stored control.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Rendering = false;
            HidePopups();
            if (HiddenActive != null)
            {
                HiddenActive.Focus();
                this.ActiveControl = null;
            }
            else
            {
                this.Controls.SelectAnyControl();
            }
            MyFormCloseButton.Invalidate();
            Rendering = true;
            base.OnActivated(e);
        }
        /// <summary>
        /// Hides Form.Controls: every this.Controls in this class means the ControlList, which is
        /// null after Dispose.
        /// </summary>
        public ControlList Controls
        {
            get
            {
                return(MyControls);
            }
        }
        /// <summary>
        /// The double click is forwarded to the hovered control first; a sizeable form also toggles
        /// maximize when the pointer is in the top TitleHeight rows of the client area.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            if (MyLastMouseHit != null)
            {
                MyLastMouseHit.OnDoubleClick();
            }
            if (IsSizeable)
            {
                Point W = SystemInformation.CursorPosition;
                W = this.PointToClient(W);
                if (W.Y < SystemInformation.TitleHeight)
                {
                    SetMaximize(!(IsMaximized));
                }
            }
        }
        /// <summary>
        /// Pointer position in client coordinates at the last mouse down; the resize cases advance
        /// it when the right or bottom edge moves.
        /// </summary>
        Point LastGrab;
        /// <summary>
        /// Hides any tip, routes the press, then starts the grab that OnBaseMouseMove follows until
        /// mouse up.
        /// </summary>
        protected override void OnBaseMouseDown(RenderMouseEvent e)
        {
            SetTip(null, 0, 0);
            MouseDownEvent(e);
            MyGrabbed = true;
            LastGrab = new Point(e.X, e.Y);
        }
        protected override void OnBaseMouseUp(RenderMouseEvent e)
        {
            // MouseUpEvent runs while MyGrabbed is still true; the grab ends afterwards.
            SetTip(null, 0, 0);
            MouseUpEvent(e);
            MyGrabbed = false;
        }
        /// <summary>
        /// Leaving the form clears the hover, so the next move into the form sends a fresh
        /// OnMouseEnter.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            SetTip(null, 0, 0);
            if (MyLastMouseHit != null)
            {
                MyLastMouseHit.OnMouseLeave();
                MyLastMouseHit = null;
            }
        }
        /// <summary>
        /// With a button held it follows the grab; otherwise it picks the frame part and cursor
        /// under the pointer and hit-tests popups and controls. Either way, a change of hovered
        /// control sends leave and enter, updates the cursor and starts or hides the tooltip.
        /// </summary>
        protected override void OnBaseMouseMove(RenderMouseEvent e)
        {
            RenderControl HitControl = null;
            if (MyGrabbed)
            {
                HitControl = MyLastMouseHit;
                if (MyLastMouseHit != null)
                {
                    // Converts to the grabbed control's own coordinates: with the control's origin
                    // at host (100, 50) and the pointer at (130, 60), it receives (30, 10).
                    Point Old = MyLastMouseHit.PointToHost(new Point(0, 0));
                    Point Current = new Point(e.X - Old.X, e.Y - Old.Y);
                    MyLastMouseHit.HitMouseMove(new RenderMouseEvent(Current.X, Current.Y, e.Button, e.Delta));
                }
                if (MyOverGrab != ZalneMex.Controls.FormGrab.None)
                {
                    Rendering = false;
                    // Deltas are measured from LastGrab. When the left or top edge or the title
                    // moves, the form origin follows the pointer, so the grab point stays put in
                    // client coordinates; when the right or bottom edge moves, the origin stays,
                    // so LastGrab must advance. Example: grab at x = 795 on the right edge,
                    // pointer at 805, so Horiz = 10, the width grows by 10 and LastGrab.X becomes
                    // 805.
                    int Horiz = e.X - LastGrab.X;
                    int Vert = e.Y - LastGrab.Y;
                    switch (MyOverGrab)
                    {
                        case ZalneMex.Controls.FormGrab.Title:
                            if (Tools.IsRunningOnMac)
                            {
                                // On Mac the vertical delta is applied with the opposite sign.
                                Location = new Point(Location.X + Horiz, Location.Y - Vert);
                            }
                            else
                            {
                                Location = new Point(Location.X + Horiz, Location.Y + Vert);
                            }
                            break;
                        case ZalneMex.Controls.FormGrab.TopLeft:
                            this.Bounds = new Rectangle(this.Bounds.X + Horiz, this.Bounds.Y + Vert, this.Bounds.Width - Horiz, this.Bounds.Height - Vert);
                            break;
                        // The top edge moves with the pointer, so only the horizontal grab point
                        // advances.
                        case ZalneMex.Controls.FormGrab.TopRight:
                            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y + Vert, this.Bounds.Width + Horiz, this.Bounds.Height - Vert);
                            LastGrab.X += Horiz;
                            break;
                        case ZalneMex.Controls.FormGrab.BottomRight:
                            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, this.Bounds.Width + Horiz, this.Bounds.Height + Vert);
                            LastGrab.X += Horiz;
                            LastGrab.Y += Vert;
                            break;
                        case ZalneMex.Controls.FormGrab.BottomLeft:
                            this.Bounds = new Rectangle(this.Bounds.X + Horiz, this.Bounds.Y, this.Bounds.Width - Horiz, this.Bounds.Height + Vert);
                            LastGrab.Y += Vert;
                            break;
                        case ZalneMex.Controls.FormGrab.Top:
                            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y + Vert, this.Bounds.Width, this.Bounds.Height - Vert);
                            break;
                        case ZalneMex.Controls.FormGrab.Bottom:
                            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + Vert);
                            LastGrab.Y += Vert;
                            break;
                        case ZalneMex.Controls.FormGrab.Left:
                            this.Bounds = new Rectangle(this.Bounds.X + Horiz, this.Bounds.Y, this.Bounds.Width - Horiz, this.Bounds.Height);
                            break;
                        case ZalneMex.Controls.FormGrab.Right:
                            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, this.Bounds.Width + Horiz, this.Bounds.Height);
                            LastGrab.X += Horiz;
                            break;
                    }
                    Rendering = true;
                }
            }
            else
            {
                // Hover branch: choose the frame part a press would grab and the default cursor
                // for it. A maximized form offers no grab at all.
                RenderCursor Next = DefaultCursor;
                if (IsMaximized == true)
                {
                    MyOverGrab = ZalneMex.Controls.FormGrab.None;
                }
                else
                {
                    // A fixed-size form can only be dragged, by the title row left of the right
                    // edge of the title text area, which keeps the window buttons out of the drag
                    // area.
                    if (IsSizeable == false)
                    {
                        int TitleHeight = SystemInformation.TitleHeight;
                        if (e.Y < TitleHeight)
                        {
                            if (e.X < GetTextBox().Right)
                            {
                                MyOverGrab = ZalneMex.Controls.FormGrab.Title;
                                Next = RenderCursor.Arrow;
                            }
                            else
                            {
                                MyOverGrab = ZalneMex.Controls.FormGrab.None;
                                Next = RenderCursor.Arrow;
                            }
                        }
                        else
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.None;
                            Next = RenderCursor.Arrow;
                        }
                        DefaultCursor = Next;
                    }
                    else
                    {
                        int Border = SystemInformation.FormBorder;
                        int TitleHeight = SystemInformation.TitleHeight;
                        // Hit bands are FormBorder pixels wide and corners are tested before
                        // edges, so a corner point never counts as an edge. With FormBorder 4 and
                        // width 800, (798, 2) is TopRight and (400, 2) is Top.
                        if (e.X < Border && e.Y < Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.TopLeft;
                            Next = RenderCursor.SizeNWSE;
                        }
                        else if (e.X > this.Width - Border && e.Y < Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.TopRight;
                            Next = RenderCursor.SizeNESW;
                        }
                        else if (e.X > this.Width - Border && e.Y > this.Height - Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.BottomRight;
                            Next = RenderCursor.SizeNWSE;
                        }
                        else if (e.X < Border && e.Y > this.Height - Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.BottomLeft;
                            Next = RenderCursor.SizeNESW;
                        }
                        else if (e.Y < Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.Top;
                            Next = RenderCursor.SizeNS;
                        }
                        else if (e.Y > this.Height - Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.Bottom;
                            Next = RenderCursor.SizeNS;
                        }
                        else if (e.X < Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.Left;
                            Next = RenderCursor.SizeWE;
                        }
                        else if (e.X > this.Width - Border)
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.Right;
                            Next = RenderCursor.SizeWE;
                        }
                        else if (e.Y < TitleHeight + SystemInformation.FormBorder)
                        {
                            Rectangle TextBox = GetTextBox();
                            if (e.X < TextBox.Right)
                            {
                                MyOverGrab = ZalneMex.Controls.FormGrab.Title;
                            }
                            else
                            {
                                MyOverGrab = ZalneMex.Controls.FormGrab.None;
                            }
                            Next = RenderCursor.Arrow;
                        }
                        else
                        {
                            MyOverGrab = ZalneMex.Controls.FormGrab.None;
                            Next = RenderCursor.Arrow;
                        }
                        DefaultCursor = Next;
                    }
                }
                // Control hit-testing runs regardless of the frame part, so the close button under
                // the title bar is still found. Popups are tried from the topmost down, and only
                // when none claims the pointer are the ordinary controls tried in order.
                bool AnyChange = false;
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    HitControl = MyPopups[i].HitTest(HitTests.MouseMove, e);
                    if (HitControl != null)
                    {
                        AnyChange = true;
                        break;
                    }
                }
                if (AnyChange == false)
                {
                    if (MyControls != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        {
                            HitControl = MyControls[i].HitTest(HitTests.MouseMove, e);
                            if (HitControl != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // A change of hovered control: the old one gets OnMouseLeave, the new one
            // OnMouseEnter, and the cursor comes from the new control or falls back to
            // DefaultCursor.
            if (MyLastMouseHit != HitControl)
            {
                if (MyLastMouseHit != null)
                {
                    MyLastMouseHit.OnMouseLeave();
                }
                MyLastMouseHit = HitControl;
                if (MyLastMouseHit != null)
                {
                    Cursor = MyLastMouseHit.Cursor;
                    MyLastMouseHit.OnMouseEnter();
                }
                else
                {
                    Cursor = DefaultCursor;
                }
                if (MyLastMouseHit != null)
                {
                    if (MyLastMouseHit.Tip != null)
                    {
                        if (MyTipTimer == null)
                        {
                            // A new timer is created only when none is pending and the form still
                            // exists; a tip already pending for the previous control keeps its
                            // timer.
                            if (IsDisposed == false)
                            {
                                MyTipTimer = new SafeTimer(new VObject(OnTimerTick), 300, 300);
                            }
                        }
                    }
                    else
                    {
                        SetTip(null, 0, 0);
                    }
                }
                else
                {
                    SetTip(null, 0, 0);
                }
            }
            else
            {
                // Each move over the same control calls Change(300, 300) on the pending timer; if
                // that throws, the timer is dropped and no tip appears until another control is
                // entered.
                if (MyTipTimer != null)
                {
                    try
                    {
                        MyTipTimer.Change(300, 300);
                    }
                    catch
                    {
                        MyTipTimer = null;
                    }
                }
                if (MyLastMouseHit != null)
                {
                    Cursor = MyLastMouseHit.Cursor;
                }
                else
                {
                    Cursor = DefaultCursor;
                }
            }
        }
        /// <summary>
        /// With popups open, the active popup control gets the wheel first if it accepts it.
        /// Otherwise popups are tried from the topmost, then ordinary controls, and the first
        /// HitTest that returns a control ends the search.
        /// </summary>
        protected override void OnBaseMouseWheel(RenderMouseEvent re)
        {
            Rendering = false;
            RenderControl RC;
            bool Done = false;
            if (MyPopups.Count > 0)
            {
                if (this.GetActiveControl().AllowWheel == true)
                {
                    this.GetActiveControl().OnMouseWheel(re);
                    Done = true;
                }
            }
            if (Done == false)
            {
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    RC = MyPopups[i].HitTest(HitTests.MouseWheel, re);
                    if (RC != null)
                    {
                        Done = true;
                        break;
                    }
                }
                if (Done == false)
                {
                    for (int i = 0; i < MyControls.Count; i++)
                    {
                        RC = MyControls[i].HitTest(HitTests.MouseWheel, re);
                        if (RC != null)
                        {
                            break;
                        }
                    }
                }
            }
            Rendering = true;
        }
        /// <summary>
        /// The static events are removed by building equal delegates, which works because delegate
        /// equality compares target and method. If they were not removed, the static events would
        /// keep a closed form reachable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            if (MyControls != null)
            {
                MyControls.Dispose();
                MyControls = null;
            }
            Utilities.ArtColors.OnInterfaceChanged -= new VEmpty(ArtColors_OnInterfaceChanged);
            DalreTo.OnStartRender -= new VEmpty(OnStartRender);
            DalreTo.OnEndRender -= new VEmpty(OnEndRender);
            base.Dispose(disposing);
        }
        /// <summary>
        /// The finalizer disposes only the tip timer.
        /// </summary>
        ~RenderForm()
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
        }
        /// <summary>
        /// Disposing the timer here stops a pending tooltip callback from reaching a closing form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            base.OnClosing(e);
        }
        /// <summary>
        /// The timer callback disposes its own timer, so a tip shows once per hover. It does
        /// nothing while popups are open, and shows the tip only if the form still exists, is
        /// visible and is the active form. Off the UI thread it marshals through Invoke and ignores
        /// any exception that Invoke throws.
        /// </summary>
        private void OnTimerTick(object State)
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            if (MyPopups.Count == 0)
            {
                SystemInformation.DoEvents();
                if (IsDisposed == false && Visible == true && ActiveForm == this)
                {
                    if (InvokeRequired == true)
                    {
                        try
                        {
                            Invoke(new VEmpty(TSOnTimerTick));
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        TSOnTimerTick();
                    }
                }
            }
        }
        /// <summary>
        /// Places the hovered control's tip at the current pointer position in client coordinates.
        /// </summary>
        private void TSOnTimerTick()
        {
            if (MyLastMouseHit != null && MyLastMouseHit.Tip != null)
            {
                Point Where = MousePosition;
                Where = this.PointToClient(Where);
                SetTip(MyLastMouseHit.Tip, Where.X, Where.Y);
            }
        }
        /// <summary>
        /// Shows a tip with the given text at the pointer at once, replacing any current tip; it
        /// stays until mouse activity or HideTip clears it.
        /// </summary>
        public void ShowTip(Languages.LangText Text)
        {
            RenderTooltip LastTip = new RenderTooltip(Text);
            Point Where = Control.MousePosition;
            Where = this.PointToClient(Where);
            SetTip(LastTip, Where.X, Where.Y);
        }
        public void HideTip()
        {
            if (MyTip != null)
            {
                SetTip(null, 0, 0);
            }
        }
        /// <summary>
        /// Setting the same instance again does nothing. Otherwise the old tip's area is
        /// invalidated, and the new tip is measured and placed 12 pixels left of and 24 below the
        /// pointer, then moved back inside the client area with a 10 pixel margin. Example: client
        /// 800x600, pointer (790, 300), tip width 120: the location (778, 324) has its right edge
        /// at 898, so X becomes 800 - 120 - 10 = 670. The left and top checks run last, so they win
        /// for tips larger than the client.
        /// </summary>
        private void SetTip(RenderTooltip value, int X, int Y)
        {
            if (MyTip != value)
            {
                // Both the old and the new tip area are invalidated inside one suspension and
                // repaint together.
                Rendering = false;
                if (MyTip != null)
                {
                    Rectangle Last = MyTip.Bounds;
                    MyTip = null;
                    AddInvalidate(Last);
                }
                MyTip = value;
                if (MyTip != null)
                {
                    RenderGraphics G = CreateGraphics();
                    MyTip.Measure(G);
                    G.Dispose();
                    MyTip.Location = new Point(X - 12, Y + 24);
                    Rectangle B = MyTip.Bounds;
                    if (B.Right > this.ClientSize.Width)
                    {
                        MyTip.Location = new Point(this.ClientSize.Width - MyTip.Bounds.Width - 10, MyTip.Location.Y);
                    }
                    B = MyTip.Bounds;
                    if (B.Bottom > this.ClientSize.Height)
                    {
                        MyTip.Location = new Point(MyTip.Location.X, this.ClientSize.Height - MyTip.Bounds.Height - 10);
                    }
                    B = MyTip.Bounds;
                    if (B.Left < 0)
                    {
                        MyTip.Location = new Point(10, MyTip.Location.Y);
                    }
                    if (MyTip.Bounds.Top < 0)
                    {
                        MyTip.Location = new Point(MyTip.Location.X, 10);
                    }
                    AddInvalidate(MyTip.Bounds);
                }
                Rendering = true;
            }
        }
        /// <summary>
        /// Popups are tried from the topmost; if none is hit, all popups close and the ordinary
        /// controls are tried. MyLastMouseHit ends up null when nothing is hit.
        /// </summary>
        private void MouseDownEvent(RenderMouseEvent e)
        {
            bool Done = false;
            // The count is recorded so the trimming below is skipped when handling the press
            // changed the number of popups.
            int First = MyPopups.Count;
            if (MyPopups.Count > 0)
            {
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    MyLastMouseHit = MyPopups[i].HitTest(HitTests.MouseDown, e);
                    if (MyLastMouseHit != null)
                    {
                        Done = true;
                        break;
                    }
                }
            }
            if (Done == false)
            {
                if (this.MyControls != null)
                {
                    HidePopups();
                    for (int i = 0; i < MyControls.Count; i++)
                    {
                        MyLastMouseHit = MyControls[i].HitTest(HitTests.MouseDown, e);
                        if (MyLastMouseHit != null)
                        {
                            break;
                        }
                    }
                }
            }
            // A click in a lower popup closes the popups above it. For example, with [menu,
            // submenu, subsubmenu] open, a click in menu removes subsubmenu and submenu.
            if (MyPopups.Count > 0 && First == MyPopups.Count)
            {
                RenderPopup Found = FindPopup(MyLastMouseHit);
                if (Found != null)
                {
                    if (MyPopups[MyPopups.Count - 1] != Found)
                    {
                        Rendering = false;
                        for (int f = MyPopups.Count - 1; f >= 0; f--)
                        {
                            RenderPopup RP = MyPopups[f];
                            if (RP == Found)
                            {
                                break;
                            }
                            MyPopups.RemoveAt(f);
                            AddInvalidate(RP.Bounds);
                        }
                        Rendering = true;
                    }
                }
            }
        }
        /// <summary>
        /// Walks up the parent chain to the first RenderPopup; returns null for a null control or
        /// one that is not inside any popup.
        /// </summary>
        private RenderPopup FindPopup(RenderControl NewControl)
        {
            while (NewControl != null)
            {
                if (NewControl is RenderPopup)
                {
                    return((RenderPopup)NewControl);
                }
                NewControl = NewControl.Parent;
            }
            return(null);
        }
        /// <summary>
        /// The release goes to the control that took the press, in its own coordinates. If that
        /// control is now hidden or disabled, or the pointer is outside its size, it gets
        /// OnMouseLeave so its hover look does not stay on.
        /// </summary>
        private void MouseUpEvent(RenderMouseEvent e)
        {
            if (MyLastMouseHit != null)
            {
                Point Old = MyLastMouseHit.PointToHost(new Point(0, 0));
                Point Current = new Point(e.X - Old.X, e.Y - Old.Y);
                MyLastMouseHit.HitMouseUp(new RenderMouseEvent(Current.X, Current.Y, e.Button, e.Delta));
                // Checked again after the handler has run.
                if (MyLastMouseHit != null)
                {
                    if (MyLastMouseHit.Visible == false || MyLastMouseHit.Enabled == false || new Rectangle(0, 0, MyLastMouseHit.ActualBounds.Width, MyLastMouseHit.ActualBounds.Height).Contains(Current) == false)
                    {
                        MyLastMouseHit.OnMouseLeave();
                    }
                }
            }
        }
        /// <summary>
        /// Draws each visible top-level control that intersects the clip and has a nonzero size,
        /// translated to its Left/Top. ClipBounds clips to ActualBounds expressed relative to that
        /// origin: with Left 10 and ActualBounds.Left 8, the clip starts at -2. Each control's
        /// transform and clip are undone by RestoreState before the next one.
        /// </summary>
        protected void RenderControls(RenderEvent e)
        {
            if (MyControls != null)
            {
                RenderControl RC;
                for (int i = 0; i < MyControls.Count; i++)
                {
                    RC = MyControls[i];
                    if (RC.Visible == true)
                    {
                        if (e.Clip.IntersectsWith(RC.ActualBounds) == true)
                        {
                            if (RC.ActualBounds.Width > 0)
                            {
                                if (RC.ActualBounds.Height > 0)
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
                }
            }
        }
        /// <summary>
        /// Popups are drawn in list order with no Visible check or clip, so later popups cover
        /// earlier ones.
        /// </summary>
        protected void RenderPopups(RenderEvent e)
        {
            for (int i = 0; i < MyPopups.Count; i++)
            {
                if (e.Clip.IntersectsWith(MyPopups[i].ActualBounds) == true)
                {
                    if (MyPopups[i].ActualBounds.Width > 0)
                    {
                        if (MyPopups[i].ActualBounds.Height > 0)
                        {
                            e.Graphics.SaveState();
                            e.Graphics.TranslateTransform(MyPopups[i].Left, MyPopups[i].Top);
                            MyPopups[i].OnRender(e);
                            e.Graphics.RestoreState();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tools.ActiveControl and Tools.ActivePopupControl are shared, so the HostControl test
        /// keeps a control focused on another form from receiving this form's keys.
        /// </summary>
        protected override void OnBaseKeyDown(RenderKeyEvent e)
        {
            RenderControl RC = GetActiveControl();
            if (RC != null && RC.Controls.HostControl == this && RC.Visible && RC.Enabled)
            {
                MyLastKeyDown = RC;
                RC.OnKeyDown(e);
            }
        }
        protected override void OnBaseKeyUp(RenderKeyEvent e)
        {
            // The key up goes to the control that got the key down, not to the currently focused
            // one.
            RenderControl RC = MyLastKeyDown;
            if (RC != null && RC.Controls.HostControl == this && RC.Visible && RC.Enabled)
            {
                RC.OnKeyUp(e);
            }
        }
        protected override void OnBaseKeyPress(RenderKeyEvent e)
        {
            RenderControl RC = GetActiveControl();
            if (RC != null && RC.Controls.HostControl == this && RC.Visible && RC.Enabled)
            {
                RC.OnKeyPress(e);
            }
        }
        /// <summary>
        /// Sizes the form so the interior has the given size. With FormBorder 4 and TitleHeight 30,
        /// an inner size of 400x300 gives a form of 408x338, plus Art.DialogButtonHeight in height
        /// when dialog buttons exist.
        /// </summary>
        public void SetInnerSize(Size NewSize)
        {
            if (MyDialogButtons == null)
            {
                this.Size = new Size(NewSize.Width + SystemInformation.FormBorder * 2, NewSize.Height + SystemInformation.FormBorder * 2 + SystemInformation.TitleHeight);
            }
            else
            {
                this.Size = new Size(NewSize.Width + SystemInformation.FormBorder * 2, NewSize.Height + SystemInformation.FormBorder * 2 + SystemInformation.TitleHeight + Art.DialogButtonHeight);
            }
        }
        /// <summary>
        /// The getter has side effects: it places the dialog-button strip at the bottom and passes
        /// the toolbar its allowed area, so layout code reads it after every resize. The toolbar
        /// position values "Left", "Right" and "Bottom" are handled, and anything else is laid out
        /// as a top toolbar. Example, normal form, client 800x600, FormBorder 4, TitleHeight 30, no
        /// toolbar, button strip 44 high: the buttons go to (4, 551, 791, 44) and the result is (4,
        /// 34, 791, 517), ending where the strip starts.
        /// </summary>
        public Rectangle InnerBounds
        {
            get
            {
                int DialogButtonHeight = 0;
                if (MyDialogButtons != null)
                {
                    // The reserved strip includes Art.Gap above the buttons.
                    DialogButtonHeight = Art.DialogButtonHeight + Art.Gap;
                }
                // Fullscreen has no title bar or border, so everything starts at the client
                // origin.
                if (Fullscreen)
                {
                    if (MyDialogButtons != null)
                    {
                        MyDialogButtons.Bounds = new Rectangle(0, this.ClientSize.Height - 1 - DialogButtonHeight, this.ClientSize.Width - 1, DialogButtonHeight);
                    }
                    if (this.MyToolBar != null)
                    {
                        this.MyToolBar.AllowedBounds(new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1 - DialogButtonHeight), false);
                        switch (Art.ToolbarPosition)
                        {
                            case "Left":
                                return(new Rectangle(MyToolBar.ToolbarWidth, MyToolBar.MenuHeight, this.ClientSize.Width - 1 - MyToolBar.ToolbarWidth, this.ClientSize.Height - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            case "Right":
                                return(new Rectangle(0, MyToolBar.MenuHeight, this.ClientSize.Width - 1 - MyToolBar.ToolbarWidth, this.ClientSize.Height - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            case "Bottom":
                                return(new Rectangle(0, MyToolBar.MenuHeight, this.ClientSize.Width - 1, this.ClientSize.Height - MyToolBar.ToolbarHeight - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            default:
                                return(new Rectangle(0, MyToolBar.MenuHeight + MyToolBar.ToolbarHeight, this.ClientSize.Width - 1, this.ClientSize.Height - MyToolBar.ToolbarHeight - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                        }
                    }
                    else
                    {
                        return(new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1 - DialogButtonHeight));
                    }
                }
                else
                {
                    int LeftBorder = SystemInformation.FormBorder;
                    if (IsMaximized == true)
                    {
                        LeftBorder = 0;
                    }
                    if (MyDialogButtons != null)
                    {
                        MyDialogButtons.Bounds = new Rectangle(LeftBorder, this.ClientSize.Height - LeftBorder - 1 - DialogButtonHeight, this.ClientSize.Width - 1 - LeftBorder - LeftBorder, DialogButtonHeight);
                    }
                    int TitleHeight = SystemInformation.TitleHeight;
                    if (MyToolBar != null)
                    {
                        this.MyToolBar.AllowedBounds(new Rectangle(LeftBorder, TitleHeight + SystemInformation.FormBorder, this.ClientSize.Width - LeftBorder - LeftBorder - 1, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - 1 - DialogButtonHeight), false);
                        switch (Art.ToolbarPosition)
                        {
                            case "Bottom":
                                return(new Rectangle(LeftBorder, MyToolBar.MenuHeight + TitleHeight + SystemInformation.FormBorder, this.ClientSize.Width - LeftBorder - LeftBorder - 1, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - MyToolBar.ToolbarHeight - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            case "Right":
                                return(new Rectangle(LeftBorder, MyToolBar.MenuHeight + TitleHeight + SystemInformation.FormBorder, this.ClientSize.Width - LeftBorder - LeftBorder - 1 - MyToolBar.ToolbarWidth, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            case "Left":
                                return(new Rectangle(LeftBorder + MyToolBar.ToolbarWidth, MyToolBar.MenuHeight + TitleHeight + SystemInformation.FormBorder, this.ClientSize.Width - LeftBorder - LeftBorder - 1 - MyToolBar.ToolbarWidth, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                            default:
                                return(new Rectangle(LeftBorder, MyToolBar.MenuHeight + TitleHeight + SystemInformation.FormBorder + MyToolBar.ToolbarHeight, this.ClientSize.Width - LeftBorder - LeftBorder - 1, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - MyToolBar.ToolbarHeight - 1 - DialogButtonHeight - MyToolBar.MenuHeight));
                        }
                    }
                    else
                    {
                        return(new Rectangle(LeftBorder, TitleHeight + SystemInformation.FormBorder, this.ClientSize.Width - LeftBorder - LeftBorder - 1, this.ClientSize.Height - SystemInformation.FormBorder - TitleHeight - LeftBorder - 1 - DialogButtonHeight));
                    }
                }
            }
        }
        /// <summary>
        /// Lays out the title buttons, then closes popups and repaints everything in one batch.
        /// Fullscreen collapses the buttons to empty boxes just above the client area. On Mac they
        /// run left to right from the left border: close, max, min. Elsewhere they run right to
        /// left from the right edge. Example, width 800, FormBorder 4, normal: close at 747 (45
        /// wide), max at 715, min at 683; maximized, they shift right by 4.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            if (Fullscreen == true)
            {
                MyFormCloseButton.Bounds = new Rectangle(0, -1, 0, 0);
                if (MyFormMaxButton.Visible == true)
                {
                    MyFormMaxButton.Bounds = new Rectangle(0, -1, 0, 0);
                }
                if (MyFormMinButton.Visible == true)
                {
                    MyFormMinButton.Bounds = new Rectangle(0, -1, 0, 0);
                }
            }
            else
            {
                int LeftBorder = SystemInformation.FormBorder;
                if (IsMaximized == true)
                {
                    LeftBorder = 0;
                }
                int TitleHeight = SystemInformation.TitleHeight;
                // Owned forms get a close button as narrow as the other buttons.
                if (CloseButtonWidth == 45 && Owner != null)
                {
                    CloseButtonWidth = 32;
                }
                if (Tools.IsRunningOnMac)
                {
                    int NextLeft = LeftBorder;
                    MyFormCloseButton.Bounds = new Rectangle(NextLeft, 2, FormButtonWidth, TitleHeight);
                    if (MyFormMaxButton.Visible == true)
                    {
                        NextLeft += FormButtonWidth;
                        MyFormMaxButton.Bounds = new Rectangle(NextLeft, 2, FormButtonWidth, TitleHeight);
                    }
                    if (MyFormMinButton.Visible == true)
                    {
                        NextLeft += FormButtonWidth;
                        MyFormMinButton.Bounds = new Rectangle(NextLeft, 2, FormButtonWidth, TitleHeight);
                    }
                }
                else
                {
                    int NextLeft = Width - LeftBorder - SystemInformation.FormBorder - CloseButtonWidth;
                    MyFormCloseButton.Bounds = new Rectangle(NextLeft, 0, CloseButtonWidth, TitleHeight);
                    if (MyFormMaxButton.Visible == true)
                    {
                        NextLeft -= FormButtonWidth;
                        MyFormMaxButton.Bounds = new Rectangle(NextLeft, 0, FormButtonWidth, TitleHeight);
                    }
                    if (MyFormMinButton.Visible == true)
                    {
                        NextLeft -= FormButtonWidth;
                        MyFormMinButton.Bounds = new Rectangle(NextLeft, 0, FormButtonWidth, TitleHeight);
                    }
                }
            }
            HidePopups();
            Invalidate();
            Rendering = true;
        }
        /// <summary>
        /// Adds CS_DROPSHADOW to the class style when the window handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams CP = base.CreateParams;
                CP.ClassStyle |= CS_DROPSHADOW;
                return(CP);
            }
        }
        /// <summary>
        /// Moves focus to the next selectable control in depth-first order, wrapping around.
        /// Example: list [A, B, C] with C active gives index 3, which wraps to A; an active control
        /// that is not in the list yields -1 and so goes to the first. An empty list clears the
        /// popup focus while popups are open, otherwise the normal focus.
        /// </summary>
        private void FindNextActive()
        {
            if (MyControls.Count > 0)
            {
                List<RenderControl> NewList = new List<RenderControl>();
                int Found = GetSelectableList(null, GetActiveControl(), NewList);
                if (NewList.Count == 0)
                {
                    if (MyPopups.Count == 0)
                    {
                        Tools.ActiveControl = null;
                    }
                    else
                    {
                        Tools.ActivePopupControl = null;
                    }
                }
                else
                {
                    Found++;
                    if (Found >= NewList.Count)
                    {
                        Found = 0;
                    }
                    NewList[Found].Focus();
                }
            }
        }
        /// <summary>
        /// Pre-order walk of the form's controls (popups are not part of it): a parent comes before
        /// its children, and a hidden or disabled control hides its whole subtree. Non-selectable
        /// controls are still descended into. Returns First's index in NewList, or -1 when it is
        /// not there.
        /// </summary>
        private int GetSelectableList(RenderControl Current, RenderControl First, List<RenderControl> NewList)
        {
            ControlList Target = null;
            if (Current == null)
            {
                Target = this.Controls;
            }
            else
            {
                Target = Current.Controls;
            }
            int Result = -1;
            int Found = -1;
            for (int i = 0; i < Target.Count; i++)
            {
                if (Target[i].Visible && Target[i].Enabled)
                {
                    if (Target[i].Selectable)
                    {
                        NewList.Add(Target[i]);
                        if (Target[i] == First)
                        {
                            Found = NewList.Count - 1;
                        }
                    }
                    Result = GetSelectableList(Target[i], First, NewList);
                    if (Result != -1)
                    {
                        Found = Result;
                    }
                }
            }
            return(Found);
        }
        /// <summary>
        /// Mirror of FindNextActive: with [A, B, C] and A active, the index goes to -1 and wraps to
        /// C; a control not in the list yields -2 and also goes to the last one.
        /// </summary>
        private void FindPreviousActive()
        {
            if (MyControls.Count > 0)
            {
                List<RenderControl> NewList = new List<RenderControl>();
                int Found = GetSelectableList(null, GetActiveControl(), NewList);
                if (NewList.Count == 0)
                {
                    if (MyPopups.Count == 0)
                    {
                        Tools.ActiveControl = null;
                    }
                    else
                    {
                        Tools.ActivePopupControl = null;
                    }
                }
                else
                {
                    Found--;
                    if (Found < 0)
                    {
                        Found = NewList.Count - 1;
                    }
                    NewList[Found].Focus();
                }
            }
        }
        public bool HasPopups
        {
            get
            {
                return(MyPopups.Count > 0);
            }
        }
        /// <summary>
        /// Tab and Shift+Tab cycle focus when AllowTabbing is set, and the right and left arrows do
        /// so when AllowArrowTabbing is set; &amp;&amp; binds before ||. Ctrl+H minimizes. Any
        /// other key is offered to the active control and then its ancestors until one returns
        /// true; a false result tells the caller the key was not handled here.
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(Menus.ShortcutKey keyData)
        {
            if (AllowTabbing == true && keyData.IsTab == true || AllowArrowTabbing == true && keyData.IsRight == true)
            {
                HidePopups();
                SetTip(null, 0, 0);
                FindNextActive();
                return(true);
            }
            else if (AllowTabbing == true && keyData.IsShiftTab == true || AllowArrowTabbing == true && keyData.IsLeft == true)
            {
                HidePopups();
                SetTip(null, 0, 0);
                FindPreviousActive();
                return(true);
            }
            else
            {
                if (keyData == Menus.ShortcutKey.ControlH)
                {
                    Minimize();
                    return(true);
                }
                RenderControl Cur = GetActiveControl();
                Tools.WriteLine(this.GetType().Name + " " + keyData + " " + Cur);
                while (Cur != null)
                {
                    if (Cur.Controls.HostControl == this && Cur.Visible && Cur.Enabled)
                    {
                        if (Cur.ProcessCmdKey(keyData) == true)
                        {
                            return(true);
                        }
                    }
                    // The walk stops at the first control inside a popup whose parent is not, so a
                    // key offered in a popup never bubbles to controls outside it.
                    if (Cur.InPopup == true && Cur.Parent != null && Cur.Parent.InPopup == false)
                    {
                        break;
                    }
                    Cur = Cur.Parent;
                }
            }
            return(false);
        }
        /// <summary>
        /// Screen coordinates are turned into client coordinates and only the ordinary controls are
        /// hit-tested. On entering a new target, Effect is reset to None before OnDragEnter, so the
        /// target must set an effect to accept the drop; the cursor then shows DragCopy for any
        /// effect and DragNone otherwise. Later moves over the same target call OnDragOver and
        /// leave the cursor as it is.
        /// </summary>
        protected override void OnBaseDragOver(RenderDragEvent drgevent)
        {
            Rendering = false;
            Point Where = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            RenderControl MyControl = null;
            RenderMouseEvent E = new RenderMouseEvent(Where.X, Where.Y, Render.MouseButtons.None, 0, true);
            for (int i = 0; i < MyControls.Count; i++)
            {
                MyControl = MyControls[i].HitTest(HitTests.MouseMove, E);
                if (MyControl != null)
                {
                    break;
                }
            }
            if (MyLastMouseDrag != MyControl)
            {
                if (MyLastMouseDrag != null)
                {
                    MyLastMouseDrag.OnDragLeave();
                }
                MyLastMouseDrag = MyControl;
                if (MyLastMouseDrag != null)
                {
                    drgevent.Effect = DragDropEffects.None;
                    MyLastMouseDrag.OnDragEnter(drgevent);
                    if (drgevent.Effect == DragDropEffects.None)
                    {
                        Cursor = RenderCursor.DragNone;
                    }
                    else
                    {
                        Cursor = RenderCursor.DragCopy;
                    }
                }
                else
                {
                    Cursor = RenderCursor.DragNone;
                }
            }
            else
            {
                if (MyLastMouseDrag != null)
                {
                    MyLastMouseDrag.OnDragOver(drgevent);
                }
            }
            Rendering = true;
        }
        /// <summary>
        /// Clearing the target makes the first drag-over of each drag run the enter path.
        /// </summary>
        protected override void OnBaseDragEnter(RenderDragEvent drgevent)
        {
            MyLastMouseDrag = null;
        }
        /// <summary>
        /// Also ends any grab, since no mouse up arrives while the pointer is outside the form.
        /// </summary>
        protected override void OnDragLeave(EventArgs e)
        {
            MyLastMouseDrag = null;
            MyGrabbed = false;
        }
        /// <summary>
        /// After the drop a synthetic mouse move at the drop point updates the hover state and
        /// cursor. MyGrabbed is cleared first so that move takes the hover branch.
        /// </summary>
        protected override void OnBaseDragDrop(RenderDragEvent drgevent)
        {
            MyGrabbed = false;
            if (MyLastMouseDrag != null)
            {
                MyLastMouseDrag.OnDragDrop(drgevent);
                SystemInformation.DoEvents();
                Point Where = this.PointToClient(new Point(drgevent.X, drgevent.Y));
                OnBaseMouseMove(new RenderMouseEvent(Where.X, Where.Y, Render.MouseButtons.None, 0));
                MyLastMouseDrag = null;
            }
        }
        /// <summary>
        /// B is in the control's own coordinates and is moved to host coordinates, then grown by
        /// one pixel in width and height so the right and bottom edge pixels are included. It is
        /// clipped to the client area and to every ancestor with ClipBounds. Example: a control at
        /// host (100, 50) with B = (5, 5, 20, 10) gives (105, 55, 21, 11) before clipping. It is
        /// invalidated at once, or queued while Rendering is false.
        /// </summary>
        public void AddInvalidate(RenderControl NewControl, Rectangle B)
        {
            Point A = NewControl.PointToHost(new Point(B.Left, B.Top));
            Rectangle Box = new Rectangle(A.X, A.Y, B.Width + 1, B.Height + 1);
            Box.Intersect(new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));
            RenderControl C = NewControl.Parent;
            while (C != null)
            {
                if (C.ClipBounds == true)
                {
                    A = C.PointToHost(new Point(0, 0));
                    Box.Intersect(new Rectangle(A.X, A.Y, C.ActualBounds.Width + 1, C.ActualBounds.Height + 1));
                }
                C = C.Parent;
            }
            if (Rendering == true)
            {
                Invalidate(Box);
            }
            else
            {
                MyWaiting.Add(Box);
            }
        }
        /// <summary>
        /// Invalidates the control's whole ActualBounds, without the one-pixel growth. The offset
        /// ActualBounds minus Bounds maps the drawn area: with Bounds.Left 10 and ActualBounds.Left
        /// 8, the box starts 2 pixels left of the control's host origin.
        /// </summary>
        public void AddInvalidate(RenderControl NewControl)
        {
            Point A = NewControl.PointToHost(new Point(NewControl.ActualBounds.Left - NewControl.Bounds.Left, NewControl.ActualBounds.Top - NewControl.Bounds.Top));
            Rectangle Box = new Rectangle(A.X, A.Y, NewControl.ActualBounds.Width, NewControl.ActualBounds.Height);
            Box.Intersect(new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));
            RenderControl C = NewControl.Parent;
            while (C != null)
            {
                if (C.ClipBounds == true)
                {
                    A = C.PointToHost(new Point(0, 0));
                    Box.Intersect(new Rectangle(A.X, A.Y, C.ActualBounds.Width, C.ActualBounds.Height));
                }
                C = C.Parent;
            }
            if (Rendering == true)
            {
                Invalidate(Box);
            }
            else
            {
                MyWaiting.Add(Box);
            }
        }
        /// <summary>
        /// Whole client area, queued while Rendering is false.
        /// </summary>
        public void AddInvalidate()
        {
            Rectangle Box = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
            if (Rendering == true)
            {
                Invalidate(Box);
            }
            else
            {
                MyWaiting.Add(Box);
            }
        }
        /// <summary>
        /// Clip is already in host coordinates and is used as given.
        /// </summary>
        public void AddInvalidate(Rectangle Clip)
        {
            if (Rendering == true)
            {
                Invalidate(Clip);
            }
            else
            {
                MyWaiting.Add(Clip);
            }
        }
        /// <summary>
        /// Removes every popup, topmost first, and invalidates each area; all of them repaint
        /// together.
        /// </summary>
        public void HidePopups()
        {
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    RenderPopup RP = MyPopups[i];
                    MyPopups.RemoveAt(i);
                    AddInvalidate(RP.Bounds);
                }
                Rendering = true;
            }
        }
        /// <summary>
        /// Closes only the topmost popup and focuses the one now on top, if any.
        /// </summary>
        public void HideLastPopup()
        {
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                int f = MyPopups.Count - 1;
                RenderPopup RP = MyPopups[f];
                MyPopups.RemoveAt(f);
                AddInvalidate(RP.Bounds);
                if (MyPopups.Count > 0)
                {
                    MyPopups[MyPopups.Count - 1].Focus();
                }
                Rendering = true;
            }
        }
        /// <summary>
        /// Closes the popups above the one that contains Control. If Control is in no popup,
        /// nothing matches and all popups close. Focus then goes to the remaining top popup.
        /// </summary>
        public void HidePopupsAfter(RenderControl Control)
        {
            RenderPopup RPFound = FindPopup(Control);
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                for (int f = MyPopups.Count - 1; f >= 0; f--)
                {
                    if (MyPopups[f] == RPFound)
                    {
                        break;
                    }
                    RenderPopup RP = MyPopups[f];
                    MyPopups.RemoveAt(f);
                    AddInvalidate(RP.Bounds);
                }
                if (MyPopups.Count > 0)
                {
                    MyPopups[MyPopups.Count - 1].Focus();
                }
                Rendering = true;
            }
        }
        /// <summary>
        /// NewLocation is in From's coordinates. The anchor is a zero-size box, which makes the
        /// placement below pin an overflowing popup to the client edge instead of flipping it.
        /// </summary>
        public void ShowPopup(RenderPopup NewPop, RenderControl From, Point NewLocation)
        {
            NewLocation = From.PointToHost(NewLocation);
            ShowPopup(NewPop, new Rectangle(NewLocation.X, NewLocation.Y, 0, 0), NewLocation);
        }
        /// <summary>
        /// Only NewLocation is converted from From's coordinates; NewVisibleBounds is passed on as
        /// given, in host coordinates.
        /// </summary>
        public void ShowPopup(RenderPopup NewPop, RenderControl From, Rectangle NewVisibleBounds, Point NewLocation)
        {
            NewLocation = From.PointToHost(NewLocation);
            ShowPopup(NewPop, NewVisibleBounds, NewLocation);
        }
        /// <summary>
        /// The popup starts 3 pixels up and left of NewLocation at its preferred size, with its
        /// height limited to the client height. On bottom overflow it flips above the anchor box,
        /// or bottom-aligns when that would pass the top or the anchor has no height. On right
        /// overflow its right edge goes 12 pixels right of the anchor's left edge, or it
        /// right-aligns. Example: client 800x600, location (700, 500), preferred 150x200, anchor
        /// (690, 480, 100, 20): the top becomes 280 and the left becomes 552.
        /// </summary>
        public void ShowPopup(RenderPopup NewPop, Rectangle NewBounds, Point NewLocation)
        {
            NewPop.Bounds = new Rectangle(NewLocation.X - 3, NewLocation.Y - 3, NewPop.PreferredWidth, NewPop.PreferredHeight);
            if (NewPop.Height > this.ClientSize.Height)
            {
                NewPop.Height = this.ClientSize.Height;
            }
            if (NewPop.Bottom > this.ClientSize.Height)
            {
                if (NewBounds.Y - NewPop.Height < 0 || NewBounds.Height == 0)
                {
                    NewPop.Top = this.ClientSize.Height - NewPop.Height;
                }
                else
                {
                    NewPop.Top = NewBounds.Y - NewPop.Height;
                }
            }
            if (NewPop.Top < 0)
            {
                NewPop.Top = 0;
            }
            if (NewPop.Right > this.ClientSize.Width)
            {
                if (NewBounds.X - NewPop.Width + 12 < 0 || NewBounds.Width == 0)
                {
                    NewPop.Left = this.ClientSize.Width - NewPop.Width;
                }
                else
                {
                    NewPop.Left = NewBounds.X - NewPop.Width + 12;
                }
            }
            if (NewPop.Left < 0)
            {
                NewPop.Left = 0;
            }
            ShowPopup(NewPop);
        }
        /// <summary>
        /// Focus inside popups and normal focus are kept in separate shared slots; the popup one
        /// counts whenever any popup is open.
        /// </summary>
        protected RenderControl GetActiveControl()
        {
            if (MyPopups.Count > 0)
            {
                return(Tools.ActivePopupControl);
            }
            else
            {
                return(Tools.ActiveControl);
            }
        }
        /// <summary>
        /// Showing a popup that is already open only refocuses and repaints it, and it keeps its
        /// place in the stack. A new popup is pushed on top, attached to this form and focused.
        /// </summary>
        public void ShowPopup(RenderPopup NewPop)
        {
            Rendering = false;
            for (int i = MyPopups.Count - 1; i >= 0; i--)
            {
                if (MyPopups[i] == NewPop)
                {
                    MyPopups[i].Focus();
                    AddInvalidate(MyPopups[i].Bounds);
                    Rendering = true;
                    return;
                }
            }
            MyPopups.Add(NewPop);
            NewPop.SetParent(this, null);
            NewPop.Focus();
            AddInvalidate(NewPop.Bounds);
            Rendering = true;
        }
        /// <summary>
        /// A click on the title bar closes all popups.
        /// </summary>
        protected override void TitlebarClicked()
        {
            HidePopups();
        }
        /// <summary>
        /// Clears to the interface control color, or to GUI shade 200 for owned forms. The frame
        /// and title are drawn only when not fullscreen and not on Mac, and only if the clip
        /// reaches into the title rows. The border is skipped when maximized. The title text is
        /// clipped to GetTextBox, so the 2000 pixel wide text box never spills onto the buttons;
        /// the font size is 0.6 of TitleHeight, 18 for a 30 pixel title.
        /// </summary>
        protected virtual void OnRender(RenderEvent e)
        {
            if (Owner == null)
            {
                e.Graphics.Clear(ArtColors.Control);
            }
            else
            {
                e.Graphics.Clear(ArtColors.CurrentGUI.GetColor(200));
            }
            if (Fullscreen == false && Tools.IsRunningOnMac == false)
            {
                int LeftBorder = SystemInformation.FormBorder;
                int TitleHeight = SystemInformation.TitleHeight;
                if (e.Clip.Top < LeftBorder + TitleHeight)
                {
                    if (IsMaximized == true)
                    {
                        LeftBorder = 0;
                    }
                    else
                    {
                        if (Owner == null)
                        {
                            e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(200), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                        }
                        else
                        {
                            e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(170), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                        }
                    }
                    int NextLeft = LeftBorder + SystemInformation.FormBorder;
                    if (Tools.IsRunningOnMac == true)
                    {
                        NextLeft += FormButtonWidth;
                        if (MyFormMaxButton.Visible == true)
                        {
                            NextLeft += FormButtonWidth;
                        }
                        if (MyFormMinButton.Visible == true)
                        {
                            NextLeft += FormButtonWidth;
                        }
                    }
                    if (Icon != null && ShowIcon == true)
                    {
                        e.Graphics.DrawIcon(Icon, new Rectangle(NextLeft, SystemInformation.FormBorder / 2, TitleHeight, TitleHeight));
                        NextLeft = NextLeft + TitleHeight + SystemInformation.FormBorder;
                    }
                    if (String.IsNullOrEmpty(this.Text) == false)
                    {
                        Rectangle TextBox = this.GetTextBox();
                        e.Graphics.SaveState();
                        e.Graphics.ClipRectangle(TextBox, GraphicsClipTypes.Intersect);
                        RenderBrush Brush = null;
                        if (Owner == null)
                        {
                            Brush = ArtColors.CurrentGUI.GetBrush(120);
                        }
                        else
                        {
                            Brush = ArtColors.CurrentGUI.GetBrush(40);
                        }
                        // When maximized with a toolbar, a small circle precedes the title and the
                        // text is shifted right by the box height.
                        if (IsMaximized == true && MyToolBar != null)
                        {
                            e.Graphics.FillEllipse(Brush, TextBox.Left, TextBox.Top + TextBox.Height / 4, TextBox.Height / 2, TextBox.Height / 2);
                            Art.DrawBoldTextInCenterLeft(e.Graphics, this.Text, TitleHeight * 0.6F, Brush, new Rectangle(TextBox.Left + TextBox.Height, TextBox.Top, 2000, TextBox.Height));
                        }
                        else
                        {
                            Art.DrawBoldTextInCenterLeft(e.Graphics, this.Text, TitleHeight * 0.6F, Brush, new Rectangle(TextBox.Left, TextBox.Top, 2000, TextBox.Height));
                        }
                        e.Graphics.RestoreState();
                    }
                }
            }
        }
        /// <summary>
        /// Area for the title text between the left-side items and the window buttons; it is also
        /// used by OnBaseMouseMove to bound the title drag area. Off Mac, the left edge (held in
        /// RightBorder) skips the border, the icon and, when maximized with a toolbar, the menu
        /// width plus a gap, and the right edge stops FormBorder short of the buttons. Example:
        /// width 800, FormBorder 4, TitleHeight 30, normal, icon and both buttons shown: (42, 2,
        /// 637, 30).
        /// </summary>
        private Rectangle GetTextBox()
        {
            int LeftBorder = SystemInformation.FormBorder;
            if (IsMaximized == true)
            {
                LeftBorder = 0;
            }
            int RightBorder;
            int NextLeft;
            if (Tools.IsRunningOnMac)
            {
                NextLeft = LeftBorder + SystemInformation.FormBorder + FormButtonWidth;
                if (MyFormMaxButton.Visible == true)
                {
                    NextLeft += FormButtonWidth;
                }
                if (MyFormMinButton.Visible == true)
                {
                    NextLeft += FormButtonWidth;
                }
                RightBorder = LeftBorder + SystemInformation.FormBorder;
                int TitleHeight = SystemInformation.TitleHeight;
                if (Icon != null && ShowIcon == true)
                {
                    NextLeft += TitleHeight + SystemInformation.FormBorder;
                }
                if (IsMaximized == true && MyToolBar != null)
                {
                    if (MyToolBar.MenuWidth > 0)
                    {
                        NextLeft += MyToolBar.MenuWidth + Art.Gap;
                    }
                }
                return(new Rectangle(NextLeft, SystemInformation.FormBorder / 2, this.Width - NextLeft - RightBorder - SystemInformation.FormBorder, TitleHeight));
            }
            else
            {
                NextLeft = this.Width - LeftBorder - SystemInformation.FormBorder - CloseButtonWidth;
                if (MyFormMaxButton.Visible == true)
                {
                    NextLeft -= FormButtonWidth;
                }
                if (MyFormMinButton.Visible == true)
                {
                    NextLeft -= FormButtonWidth;
                }
                RightBorder = LeftBorder + SystemInformation.FormBorder;
                int TitleHeight = SystemInformation.TitleHeight;
                if (Icon != null && ShowIcon == true)
                {
                    RightBorder = LeftBorder + SystemInformation.FormBorder + TitleHeight + SystemInformation.FormBorder;
                }
                if (IsMaximized == true && MyToolBar != null)
                {
                    if (MyToolBar.MenuWidth > 0)
                    {
                        RightBorder += MyToolBar.MenuWidth + Art.Gap;
                    }
                }
                return(new Rectangle(RightBorder, SystemInformation.FormBorder / 2, NextLeft - RightBorder - SystemInformation.FormBorder, TitleHeight));
            }
        }
        /// <summary>
        /// When FindRenderControl returns a control for the clip rectangle, only that control is
        /// drawn, translated to its host origin, and the background and other controls are skipped.
        /// Otherwise the frame and all controls are drawn. Popups and then the tip are always drawn
        /// last, so they stay on top.
        /// </summary>
        protected override void OnBasePaint(RenderEvent RE)
        {
            if (this.Controls != null)
            {
                RE.Graphics.Smooth();
                RenderControl RCPopup = this.Controls.FindRenderControl(RE.Clip);
                if (RCPopup == null)
                {
                    OnRender(RE);
                    RenderControls(RE);
                }
                else
                {
                    RE.Graphics.SaveState();
                    Point Where = RCPopup.PointToHost(new Point(0, 0));
                    RE.Graphics.TranslateTransform(Where.X, Where.Y);
                    RCPopup.OnRender(RE);
                    RE.Graphics.RestoreState();
                }
                RenderPopups(RE);
                if (MyTip != null)
                {
                    if (RE.Clip.IntersectsWith(MyTip.Bounds))
                    {
                        MyTip.Render(RE);
                    }
                }
            }
        }
    }
}
