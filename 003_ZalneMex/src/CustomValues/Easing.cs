/*
 * Wraps one double in its own value type. Equality, hashing and text all come from that stored
 * value, and an implicit conversion gives the double back wherever one is expected.
 */
namespace ZalneMex.CustomValues
{
    public struct Easing
    {
        private double MyValue;

        public Easing(double NewValue)
        {
            MyValue = NewValue;
        }
        public double Value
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
            if (obj is Easing)
            {
                return ((Easing)obj).Value == this.MyValue;
            }
            else
            {
                return false;
            }
        }

        public static bool operator ==(Easing x, Easing y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(Easing x, Easing y)
        {
            return x.Value != y.Value;
        }
        /// <summary>
        /// There is only this direction of conversion, so building an Easing from a number needs
        /// the constructor.
        /// </summary>
        public static implicit operator double(Easing x)
        {
            return x.Value;
        }
        public override string ToString()
        {
            return MyValue.ToString();
        }
    }
}
