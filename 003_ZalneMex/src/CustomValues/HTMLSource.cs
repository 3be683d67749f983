/*
 * Wraps a string as a distinct HTML source value type; equality, hashing and string conversion all
 * use the wrapped text.
 */
namespace ZalneMex.CustomValues
{
    public struct HTMLSource
    {
        private string MyValue;

        public HTMLSource(string NewValue)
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
        /// Null text hashes to zero, consistent with == treating two null values as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return this.MyValue == null ? 0 : this.MyValue.GetHashCode();
        }

        /// <summary>
        /// A boxed plain string never matches, even with identical text.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is HTMLSource)
            {
                return ((HTMLSource)obj).Value == this.MyValue;
            }
            return false;
        }

        public static bool operator ==(HTMLSource x, HTMLSource y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(HTMLSource x, HTMLSource y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Only the outgoing conversion exists; this and ToString return null for a default
        /// instance.
        /// </summary>
        public static implicit operator string(HTMLSource x)
        {
            return x.Value;
        }

        public override string ToString()
        {
            return MyValue;
        }
    }
}
