/*
 * Wraps a whole-number percentage in its own value type. Equality and hashing use the stored int,
 * and an implicit conversion gives the int back.
 */
namespace ZalneMex.CustomValues
{
    public struct Percent
    {
        /// <summary>
        /// No range is enforced: the constructor and setter accept any int, including negatives or
        /// values above 100.
        /// </summary>
        private int MyValue;

        public Percent(int NewValue)
        {
            MyValue = NewValue;
        }
        public int Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                MyValue = value;
            }
        }
        public override int GetHashCode()
        {
            return MyValue.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is Percent)
            {
                return ((Percent)obj).Value == this.MyValue;
            }
            else
            {
                return false;
            }
        }
        public static bool operator ==(Percent x, Percent y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(Percent x, Percent y)
        {
            return x.Value != y.Value;
        }
        /// <summary>
        /// There is only the conversion to int, so creating a Percent from a number needs the
        /// constructor.
        /// </summary>
        public static implicit operator int(Percent x)
        {
            return x.Value;
        }
        public override string ToString()
        {
            return MyValue.ToString();
        }
    }
}
