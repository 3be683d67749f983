// A native Windows Forms control (web
// browser, video window) that a ControlList places on its host form, in host coordinates.
using System.Drawing;
using System.Windows.Forms;

namespace ZalneMex.Render
{
    public class BaseControl : Control, IControl
    {
        public BaseControl()
        {
        }
        public void SetStyle(ControlStyles NewStyle, bool Value)
        {
            base.SetStyle((System.Windows.Forms.ControlStyles)NewStyle, Value);
        }
        public new RenderGraphics CreateGraphics()
        {
            return new RenderGraphics(base.CreateGraphics());
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            OnBasePaint(new RenderGraphics(e.Graphics), e.ClipRectangle);
            base.OnPaint(e);
        }
        protected virtual void OnBasePaint(RenderGraphics Canvas, Rectangle ClipRectangle)
        {
        }
    }
}
