/*
 * Wraps a string as a distinct CSS value type; equality, hashing and string conversion all use the
 * wrapped text.
 */
namespace ZalneMex.CustomValues
{
    public struct CSS
    {
        private string MyValue;

        public CSS(string NewValue)
        {
            this.MyValue = NewValue;
        }

        public string Value
        {
            get
            {
                return this.MyValue;
            }
            set
            {
                this.MyValue = value;
            }
        }

        /// <summary>
        /// A default instance holds null, which hashes to zero.
        /// </summary>
        public override int GetHashCode()
        {
            return this.MyValue == null ? 0 : this.MyValue.GetHashCode();
        }

        /// <summary>
        /// Only another CSS boxed as object can match; a plain string with the same text returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CSS)
            {
                return ((CSS)obj).Value == this.MyValue;
            }
            return false;
        }

        /// <summary>
        /// Uses ordinal string equality, so two default instances, both holding null, are equal.
        /// </summary>
        public static bool operator ==(CSS x, CSS y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(CSS x, CSS y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Conversion runs only toward string; building a CSS from a string needs the constructor.
        /// </summary>
        public static implicit operator string(CSS x)
        {
            return x.Value;
        }

        public override string ToString()
        {
            return MyValue;
        }
    }
}
