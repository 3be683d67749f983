using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Menus;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Does not select an item
    /// </summary>
    public class ControlNoSelect : RenderControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ControlNoSelect()
        {
            // Solid, so the control paints its whole area itself.
            IsSolid = true;
        }
        /// <summary>
        /// Down
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // A click here hands selection on to some other control rather than taking it.
            SelectAnyControl();
        }
        /// <summary>
        /// Render
        /// </summary>
        /// <param name="e"></param>
        public override void OnRender(RenderEvent e)
        {
            e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, 0, 0, Width, Height);
            base.OnRender(e);
        }
        /// <summary>
        /// Gets the allowed keyboard commands
        /// </summary>
        public KeyControlTypes AllowedKeyTypes
        {
            // Follows the parent's key types when the parent takes keys, else allows moves.
            get
            {
                if (Parent != null)
                    if (Parent is IKeyControl)
                        return ((IKeyControl)Parent).AllowedKeyTypes;
                // default
                return KeyControlTypes.Move;
            }
        }
    }
}
