/*
 * Stores an alignment type and a wrap choice, and on the first GetStringFormat call builds a
 * StringFormat from them that later calls return unchanged.
 */
using System;
using System.Drawing;

namespace ZalneMex
{
    /// <summary>
    /// StringFormat with the commonly used alignment, trimming and wrap settings, built once and cached.
    /// </summary>
    public class RenderSFormat
    {
        /// <summary>
        /// Built lazily and kept; Type and NoWrap have no setters, so the cache never goes stale.
        /// </summary>
        StringFormat MySF;

        bool MyNoWrap;
        RenderSFormatTypes MyType;

        public RenderSFormat(RenderSFormatTypes NewType, bool AllowWrap)
        {
            MyType = NewType;
            // Stored inverted: AllowWrap true means NoWrap false.
            MyNoWrap = !AllowWrap;
        }

        public RenderSFormatTypes Type { get { return MyType; } }

        public bool NoWrap { get { return MyNoWrap; } }

        public StringFormat GetStringFormat()
        {
            if (MySF == null)
            {
                // Copies GenericTypographic, so any setting not overwritten below comes from that
                // copy.
                MySF = new StringFormat(StringFormat.GenericTypographic);
                if (MyNoWrap)
                {
                    // Without wrapping, text stays on one line and no trimming is set.
                    MySF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                }
                else
                {
                    MySF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    // With wrapping allowed, overflowing text is trimmed at a word boundary.
                    MySF.Trimming = StringTrimming.Word;
                }
                // Only Center and Far change the alignment; any other type keeps the alignment
                // copied from GenericTypographic.
                switch (MyType)
                {
                    case RenderSFormatTypes.Center:
                        MySF.Alignment = StringAlignment.Center;
                        break;
                    case RenderSFormatTypes.Far:
                        MySF.Alignment = StringAlignment.Far;
                        break;
                }
            }
            // Every caller gets the same instance, so a change one caller makes affects all later
            // users.
            return MySF;
        }
    }
}
