/*
 * Holds an identifier string and normalises raw input through Parse, which keeps only letters,
 * digits and underscores; equality and hashing use the resulting text.
 */
namespace ZalneMex.CustomValues
{
    using System;
    using System.Text;

    public struct ScriptId
    {
        private string MyValue;

        public ScriptId(string NewValue)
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
        /// Null or empty input yields an empty identifier. Other characters are dropped, not
        /// replaced: "my-id 2" becomes "myid2". Char.IsLetterOrDigit accepts any Unicode letter or
        /// digit, so accented letters survive, while input made only of punctuation gives an empty
        /// value.
        /// </summary>
        public static ScriptId Parse(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return new ScriptId("");
            }
            var B = new StringBuilder();
            for (int i = 0; i < Value.Length; i++)
            {
                var C = Value[i];
                if (Char.IsLetterOrDigit(C) || C == '_')
                {
                    B.Append(C);
                }
            }
            string Output = B.ToString();
            return new ScriptId(Output);
        }

        /// <summary>
        /// A ScriptId created through Parse always has a non-null value; default(ScriptId) holds
        /// null, which hashes to zero.
        /// </summary>
        public override int GetHashCode()
        {
            return this.MyValue == null ? 0 : this.MyValue.GetHashCode();
        }

        /// <summary>
        /// Matches only a boxed ScriptId; the text compares ordinally.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ScriptId)
            {
                return ((ScriptId)obj).Value == this.MyValue;
            }
            return false;
        }

        public static bool operator ==(ScriptId x, ScriptId y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(ScriptId x, ScriptId y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Converts only toward string; build from text with the constructor or Parse.
        /// </summary>
        public static implicit operator string(ScriptId x)
        {
            return x.Value;
        }

        public override string ToString()
        {
            return MyValue;
        }
    }
}
