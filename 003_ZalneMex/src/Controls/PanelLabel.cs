/*
 * Draws a language-aware text label on a flat, input-coloured strip; the static language event
 * keeps the text refreshed until Dispose unsubscribes.
 */
namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Drawing;

    public class PanelLabel : RenderControl
    {
        private LangText MyText;

        public PanelLabel()
        {
            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= new VEmpty(this.DalreTo_OnLanguageChanged);
            base.Dispose();
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.MyText.Refresh();
            base.Invalidate();
        }

        public LangText Text
        {
            get
            {
                return this.MyText;
            }
            set
            {
                // Repaints only when the new value differs from the stored one.
                if (value != this.MyText)
                {
                    this.MyText = value;
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// The fill leaves one pixel off the top and bottom, and the text height is three quarters
        /// of that strip. A 24-pixel-high label gives a 22-pixel strip and 16.5-pixel text, centred
        /// in a box shifted one pixel down.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            var r = new Rectangle(0, 1, this.Width - 1, this.Height - 2);
            e.Graphics.FillFlatRectangle(ArtColors.InputBrush, r);
            Art.DrawTextInCenter(e.Graphics, (string)this.Text, r.Height * 0.75f, ArtColors.InputTextBrush, new Rectangle(1, 2, this.Width - 1, this.Height - 2));
        }
    }
}
