namespace ZalneMex.Controls
{
    /// <summary>
    /// Drag payload of a new guide pulled out of a ruler; the editor writes Value while it drags.
    /// </summary>
    public class GuideDrag
    {
        private bool MyVertical;
        private double MyValue = -1;

        public GuideDrag(bool NewVertical)
        {
            this.MyVertical = NewVertical;
        }

        public bool Vertical
        {
            get { return this.MyVertical; }
        }

        public double Value
        {
            get { return this.MyValue; }
            set { this.MyValue = value; }
        }
    }
}
