using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Property name
    /// </summary>
    class PropertyName : RenderControl
    {
        LangText MyText = new LangText();
        LangText MyHelp = new LangText();
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyName()
        {
            // Not selectable, so clicks pass to the owning row through OnMouseDown.
            Selectable = false;
        }
        /// <summary>
        /// Gets or sets the text for the control
        /// </summary>
        public LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
        }
        /// <summary>
        /// Gets or sets the help text for the control
        /// </summary>
        public LangText Help
        {
            get
            {
                return MyHelp;
            }
            set
            {
                if (value != MyHelp)
                {
                    MyHelp = value;
                    if (!MyHelp.IsEmpty)
                        Tip = new RenderTooltip(value);
                }
            }
        }
        /// <summary>
        /// When the language is changed
        /// </summary>
        public override void Refresh()
        {
            MyText.Refresh();
            MyHelp.Refresh();
            Invalidate();
        }
        /// <summary>
        /// On mouse down
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Clicks go to the parent, letting a property row react to a click on its label.
            if (Parent != null)
                Parent.OnMouseDown(e);
        }
        /// <summary>
        /// Render, varies the width by the value in Text
        /// </summary>
        /// <param name="e"></param>
        public override void OnRender(RenderEvent e)
        {
            ZalneMex.Utilities.Art.DrawPropertyName(e.Graphics, (string)Text, Enabled, new Rectangle(0, 0, Width, Height));
        }
    }
}
