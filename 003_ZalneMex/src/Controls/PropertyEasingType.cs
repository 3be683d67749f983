/*
 * Edits an easing type as a property row, with a 125-pixel name label on the left, a value area,
 * and a More button on the right. The value area shows a small preview of the easing curve and the
 * localized name of the current value. Clicking the More button or releasing the mouse right of
 * the label opens a modal EasingTypeForm. Only an OK result stores the chosen type, repaints and
 * raises OnChanged. The constructor subscribes to static language and interface-size events, and
 * Dispose removes them.
 */
using System.Drawing;
using ZalneMex.CustomValues;
using ZalneMex.Forms;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Represents a property input control that displays a popup menu to choose the easing type
    /// </summary>
    class PropertyEasingType : RenderControl, PropertyInput
    {
        public event VObject OnChanged;
        EasingTypes MyValue = EasingTypes.EaseLinear;
        bool MyOver;

        /// <summary>
        /// Child controls added in the constructor. MyName holds the label and help text, and
        /// MyMore opens the picker.
        /// </summary>
        PushButton MyMore = new PushButton();
        PropertyName MyName = new PropertyName();

        /// <summary>
        /// Create a new PropertyEasingType object
        /// </summary>
        public PropertyEasingType()
        {
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            Height = Art.PropertyMediumHeight;
            // These static events keep a reference to this control until Dispose unsubscribes it.
            DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            // Row height follows the interface size setting, both at construction and whenever
            // that setting changes.
            Height = Art.PropertyMediumHeight;
        }

        /// <summary>
        /// Gets or sets the toolbar help
        /// </summary>
        public Languages.LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }

        /// <summary>
        /// Occurs when the mouse goes down 
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Focus moves to the More button on any press inside the row.
            MyMore.Focus();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Occurs when the mouse goes up
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e)
        {
            // react on whole control
            if (e.X > 125 && e.Y > 0 && e.Y < Height)
            {
                // A release anywhere right of the label opens the picker. The check e.Y > 0
                // excludes the top pixel row.
                MyMore_Click(null);
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Occurs when the mouse enters the control's client area
        /// </summary>
        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }
        /// <summary>
        /// Occurs when the mouse leaves the control's client area
        /// </summary>
        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }
        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        /// <summary>
        /// Gets or sets the property control's left side text
        /// </summary>
        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }
        void MyMore_Click(object Value)
        {
            // The dialog opens preset to the current value. Cancelling leaves MyValue unchanged
            // and raises nothing.
            EasingTypeForm F = EasingTypeForm.Create();
            F.EasingType = MyValue;
            DialogResult R = F.ShowDialog(Controls.HostControl);
            if (R == DialogResult.OK)
            {
                MyValue = F.EasingType;
                Invalidate();
                if (OnChanged != null)
                {
                    OnChanged(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public EasingTypes Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                // Setting Value from code neither repaints nor raises OnChanged.
                if (MyValue != value)
                {
                    MyValue = value;
                }
            }
        }

        /// <summary>
        /// Occurs when the form's size changes
        /// </summary>
        protected override void OnResize()
        {
            // For example, with Height 24 and Width 300, the label spans 0 to 125 and the button
            // is a 20-by-20 square at x 280, ending at the right edge.
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            MyMore.Bounds = new Rectangle(Width - Height + 4, 2, Height - 4, Height - 4);
        }
        /// <summary>
        /// Occurs when the screen is rendered
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            // The value area runs from the label to Width+3-Height. With Width 300 and Height 24
            // it ends at 279, just before the More button.
            Rectangle R = new Rectangle(125, 0, Width - 125 + 3 - Height, Height - 1);

            if (MyOver)
            {
                Art.FillRoundRectangle(e.Graphics, ArtColors.OverBrush, R, 0.1f);
            }
            else
            {
                Art.FillRoundRectangle(e.Graphics, ArtColors.InputBrush, R, 0.1f);
            }
            // A is a square preview box inset two pixels at the left of the value area.
            Rectangle A = new Rectangle(R.Left+2, R.Top+2, R.Height-4, R.Height-4);
            // The curve band P is the middle 52% of A, starting 24% down, so eased values outside
            // 0 to 1 are drawn into the shaded strips above and below it. For example, an A height
            // of 19 gives an offset of 4 and a band height of 9.
            Rectangle P = new Rectangle(A.Left, A.Top + (int)(A.Height * 0.24), A.Width, (int)(A.Height * 0.52));

            e.Graphics.FillRectangle(ArtColors.InputBrush, A);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, A.Left, A.Top, A.Width, P.Top - A.Top);
            e.Graphics.FillRectangle(ArtColors.LightShadowBrush, A.Left, P.Bottom, A.Width, A.Bottom - P.Bottom);
            e.Graphics.DrawRectangle(ArtColors.InputEdgePen, A);

            // The coarse step gives about 20 line segments, enough for the small preview.
            double StepSize = 0.05;
            double Last = EasingFunctions.Calculate(Value, 0);
            double Current = 0;
            for (double t = StepSize; t <= 1; t += StepSize)
            {
                Current = EasingFunctions.Calculate(Value, t);
                // Y is flipped so that an eased value of 0 sits at P.Bottom and 1 sits at P.Top.
                e.Graphics.DrawLine(IconColors.RedPen, (float)(P.Left + (t - StepSize) * P.Width), (float)(P.Bottom - Last * P.Height), (float)(P.Left + t * P.Width), (float)(P.Bottom - Current * P.Height));
                Last = Current;
            }
            // The localized name is drawn to the right of the preview square, using the enum name
            // as the language key.
            Art.DrawTextInCenterLeft(e.Graphics, Lang.Get(MyValue.ToString()), Art.TextHeight, ArtColors.InputTextBrush, new Rectangle(R.Left + 2 + R.Height, R.Top + 2, R.Width - R.Height - 2, R.Height - 4));
            base.OnRender(e);
        }
    }
}
