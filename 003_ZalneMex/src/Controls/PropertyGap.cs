namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;

    /// <summary>
    /// Empty row that LayoutManager puts between groups of property rows.
    /// </summary>
    public class PropertyGap : RenderControl
    {
        public PropertyGap()
        {
            this.Height = Art.Gap + Art.Gap;
            Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
        }

        private void Art_OnInterfaceSizeChanged()
        {
            this.Height = Art.Gap + Art.Gap;
        }
    }
}
