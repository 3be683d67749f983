/*
 * Holds a text snapshot with two integer positions; == and != treat two snapshots as equal only
 * when Text, Start and End all match.
 */
using System;

namespace ZalneMex.Controls
{
    internal struct TextHistory
    {
        public string Text;
        public int Start;
        public int End;

        public TextHistory(string NewText, int NewStart, int NewEnd)
        {
            Text = NewText;
            Start = NewStart;
            End = NewEnd;
        }


        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(TextHistory A, TextHistory B)
        {
            // Strings compare by value here, so two separately built but identical texts count as
            // equal.
            return A.Start == B.Start && A.End == B.End && A.Text == B.Text;
        }


        public static bool operator !=(TextHistory A, TextHistory B)
        {
            return A.Start != B.Start || A.End != B.End || A.Text != B.Text;
        }
    }
}
