/*
 * Holds one tab's id, display text, hosted control and bounds; the constructor sets the first
 * three, and Bounds is set later.
 */
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    public class TabPagePlus
    {

        public string Id;
        public RenderControl Control;
        public LangText Text = new LangText();
        public Rectangle Bounds;


        public TabPagePlus(LangText NewText, string NewId, RenderControl NewControl)
        {
            this.Text = NewText;
            this.Id = NewId;
            this.Control = NewControl;
        }
    }
}
