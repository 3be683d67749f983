/*
 * A render window used for testing: it sizes itself to 600×600, places control T, and draws two
 * symbol icons.
 */
using ZalneMex;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Utilities;
using DalraNia;

namespace DalraNia
{
    class TestForm : RenderForm
    {
        Controls.VimeoPlayer T = new Controls.VimeoPlayer();
        public TestForm()
            : base(true,true)
        {
            T.Bounds = new Rectangle(20,20,150,150);
            ClientSize = new Size(600, 600);
        }
        void E_ScriptAlert(string Message)
        {
            ZalneMex.Forms.MessageForm.Show(Message, "Temp", "Alert", MessageBoxButtons.OK);
        }
        /// <summary>
        /// Clears to white, then fills the accept symbol in green at (10,10) and the cancel symbol
        /// in red at (50,10), each in a 24×24 box.
        /// </summary>
        protected override void OnRender(RenderEvent e)
        {
            base.OnRender(e);
            e.Graphics.Clear(RenderColors.White);
            e.Graphics.FillPath(IconColors.GreenBrush,ArtSymbols.Get(Symbols.Accept,new RectangleF(10,10,24,24)));
            e.Graphics.FillPath(IconColors.RedBrush,ArtSymbols.Get(Symbols.Cancel,new RectangleF(50,10,24,24)));
        }
    }
}
