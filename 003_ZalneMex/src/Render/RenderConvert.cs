/*
 * Translates the program's own cursor enumeration into Windows Forms cursors, so callers can pick
 * a cursor without referencing System.Windows.Forms themselves.
 */
namespace ZalneMex.Render
{
    class RenderConvert
    {
        public static System.Windows.Forms.Cursor GetCursor(ZalneMex.Render.RenderCursor value)
        {
            // Each of the thirteen listed RenderCursor values returns the Windows Forms cursor of
            // the same name, and every case returns directly, so none falls through to another.
            switch (value)
            {
                case RenderCursor.Arrow:
                    return System.Windows.Forms.Cursors.Arrow;
                case RenderCursor.Cross:
                    return System.Windows.Forms.Cursors.Cross;
                case RenderCursor.Hand:
                    return System.Windows.Forms.Cursors.Hand;
                case RenderCursor.Help:
                    return System.Windows.Forms.Cursors.Help;
                case RenderCursor.HSplit:
                    return System.Windows.Forms.Cursors.HSplit;
                case RenderCursor.IBeam:
                    return System.Windows.Forms.Cursors.IBeam;
                case RenderCursor.SizeAll:
                    return System.Windows.Forms.Cursors.SizeAll;
                case RenderCursor.SizeNESW:
                    return System.Windows.Forms.Cursors.SizeNESW;
                case RenderCursor.SizeNS:
                    return System.Windows.Forms.Cursors.SizeNS;
                case RenderCursor.SizeNWSE:
                    return System.Windows.Forms.Cursors.SizeNWSE;
                case RenderCursor.SizeWE:
                    return System.Windows.Forms.Cursors.SizeWE;
                case RenderCursor.VSplit:
                    return System.Windows.Forms.Cursors.VSplit;
                case RenderCursor.WaitCursor:
                    return System.Windows.Forms.Cursors.WaitCursor;
            }
            // Reached for any value that has no case above, including a number cast to
            // RenderCursor outside its defined members, so the method never returns null and
            // defaults to the arrow.
            return System.Windows.Forms.Cursors.Arrow;
        }
    }
}
