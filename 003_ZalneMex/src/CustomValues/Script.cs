/*
 * Wraps a string in its own value type that compares by the string's contents and converts
 * implicitly back to string.
 */
namespace ZalneMex.CustomValues
{
    public struct Script
    {
        private string MyValue;

        public Script(string NewValue)
        {
            MyValue = NewValue;
        }
        public string Value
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
        /// <summary>
        /// A default Script holds null, which hashes to zero.
        /// </summary>
        public override int GetHashCode()
        {
            return MyValue == null ? 0 : MyValue.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is Script)
            {
                // String == compares characters ordinally and treats two nulls as equal, so two
                // default Scripts are equal.
                return ((Script)obj).Value == this.MyValue;
            }
            else
            {
                return false;
            }
        }
        public static bool operator ==(Script x, Script y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(Script x, Script y)
        {
            return x.Value != y.Value;
        }
        public static implicit operator string(Script x)
        {
            // A default Script converts to null, and ToString likewise returns null rather than an
            // empty string.
            return x.Value;
        }
        public override string ToString()
        {
            return MyValue;
        }
    }
}
