using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Represents a property input control that displays a popup menu
    /// </summary>
    public class PropertyMenu : RenderControl, PropertyInput
    {
        PushButton MyMore = new PushButton();
        PropertyName MyName = new PropertyName();
        PopupMenu MyMenu = new PopupMenu();

        /// <summary>
        /// Create a new PropertyMenu object
        /// </summary>
        public PropertyMenu()
        {
            // The name label fills the left 125 px and the More button sits right next to it;
            // OnResize places both.
            Controls.Add(MyName);
            Controls.Add(MyMore);
            MyMore.Symbol = Symbols.More;
            MyMore.Arrangement = ButtonArrangements.Symbol;
            MyMore.Click += MyMore_Click;
            Height = Art.PropertyMediumHeight;
            // These are static events, so the handlers keep this control referenced for as long as
            // the events exist.
            DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
        }

        void Art_OnInterfaceSizeChanged()
        {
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
                MyMore_Click(null);
            }
            base.OnMouseUp(e);
        }

        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            Invalidate();
        }
        /// <summary>
        /// Gets or sets the popup menu
        /// </summary>
        public PopupMenu Menu
        {
            get
            {
                return MyMenu;
            }
            set
            {
                MyMenu = value;
            }
        }
        /// <summary>
        /// Gets or sets the property control's left side text
        /// </summary>
        public Languages.LangText Name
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
            // The menu's right edge lines up about 14 px past the More button's right edge, and it
            // opens just above the bottom of the row.
            Controls.HostControl.ShowPopup(MyMenu, this, new Point(MyMore.Right - MyMenu.PreferredWidth + 12 + 2, Height-3));
        }

        /// <summary>
        /// Occurs when the form's size changes
        /// </summary>
        protected override void OnResize()
        {
            // Nothing here lays out by Width; the button is a square of Height - 4 placed at x =
            // 125.
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            MyMore.Bounds = new Rectangle(125, 1, Height - 4, Height - 4);
        }
    }
}
