/*
 * Named channel indices for a four-byte colour, from alpha at 3 down to blue at 0.
 */
namespace ZalneMex.CustomValues
{
        public class ARGB
        {
            public const short A = 3;
            public const short R = 2;
            public const short G = 1;
            public const short B = 0;
        }
}
