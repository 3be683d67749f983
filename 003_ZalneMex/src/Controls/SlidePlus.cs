namespace ZalneMex.Controls
{
    using ZalneMex.Render;

    /// <summary>
    /// The slider of PropertyPercent: a SlideDirPlus that can hold back OnChanged until the
    /// mouse is released, so a drag raises it once.
    /// </summary>
    public class SlidePlus : SlideDirPlus
    {
        private bool MyDragging;
        private bool MyPending;
        public bool NotifyOnRelease;
        /// <summary>
        /// Hides the base event. Code that subscribes through a SlideDirPlus reference still gets
        /// every raw change.
        /// </summary>
        public new event VObject OnChanged;

        public SlidePlus()
        {
            base.OnChanged += new VObject(this.SlidePlus_OnChanged);
        }

        private void SlidePlus_OnChanged(object Value)
        {
            // While dragging with NotifyOnRelease set, changes are only remembered and reported
            // once on release.
            if (this.NotifyOnRelease && this.MyDragging)
            {
                this.MyPending = true;
            }
            else if (this.OnChanged != null)
            {
                this.OnChanged(this);
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            this.MyDragging = true;
            base.OnMouseDown(e);
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // Cleared before the base call, so a change raised during release is sent at once
            // instead of being held.
            this.MyDragging = false;
            base.OnMouseUp(e);
            if (this.MyPending)
            {
                this.MyPending = false;
                if (this.OnChanged != null)
                {
                    this.OnChanged(this);
                }
            }
        }
    }
}
