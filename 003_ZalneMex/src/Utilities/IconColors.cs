/*
 * Builds a fixed palette of six icon colours when the type is initialized and derives a lighter
 * and a darker variant of each through Art.Adjust. It then wraps every base, light and dark colour
 * in a RenderBrush and a RenderPen that callers share. All members are public static fields, so
 * they are created once, on first use of the class, and any caller can reassign them.
 */
using System.Drawing;
using ZalneMex.Render;

namespace ZalneMex.Utilities
{
    public class IconColors
    {
        /// <summary>
        /// Base colours are given as RGB values with full alpha, for example red 156, green 49 and
        /// blue 211 for Purple.
        /// </summary>
        public static Color Purple = Color.FromArgb(156, 49, 211);
        public static Color Green = Color.FromArgb(160, 210, 50);
        public static Color Blue = Color.FromArgb(46, 127, 210);
        public static Color Red = Color.FromArgb(210, 61, 46);
        public static Color Orange = Color.FromArgb(210, 139, 46);
        public static Color Yellow = Color.FromArgb(210, 200, 46);

        /// <summary>
        /// C# runs static field initializers in declaration order, so the base colours must stay
        /// declared above these lines; if they were moved below, Adjust would receive Color.Empty
        /// instead of the intended colour. Light variants pass an offset of +40.
        /// </summary>
        public static Color LightPurple = Art.Adjust(Purple, 40);
        public static Color LightGreen = Art.Adjust(Green, 40);
        public static Color LightBlue = Art.Adjust(Blue, 40);
        public static Color LightRed = Art.Adjust(Red, 40);
        public static Color LightOrange = Art.Adjust(Orange, 40);
        public static Color LightYellow = Art.Adjust(Yellow, 40);

        /// <summary>
        /// Dark variants start from the same base colours and pass the offset negated, as -40.
        /// </summary>
        public static Color DarkPurple = Art.Adjust(Purple, -40);
        public static Color DarkGreen = Art.Adjust(Green, -40);
        public static Color DarkBlue = Art.Adjust(Blue, -40);
        public static Color DarkRed = Art.Adjust(Red, -40);
        public static Color DarkOrange = Art.Adjust(Orange,-40);
        public static Color DarkYellow = Art.Adjust(Yellow, -40);

        /// <summary>
        /// Brushes and pens copy the Color value when they are built, so reassigning a colour field
        /// later leaves its matching brush and pen on the old colour.
        /// </summary>
        public static RenderBrush PurpleBrush = new RenderBrush(Purple);
        public static RenderBrush GreenBrush = new RenderBrush(Green);
        public static RenderBrush BlueBrush = new RenderBrush(Blue);
        public static RenderBrush RedBrush = new RenderBrush(Red);
        public static RenderBrush OrangeBrush = new RenderBrush(Orange);
        public static RenderBrush YellowBrush = new RenderBrush(Yellow);

        public static RenderPen PurplePen = new RenderPen(Purple);
        public static RenderPen GreenPen = new RenderPen(Green);
        public static RenderPen BluePen = new RenderPen(Blue);
        public static RenderPen RedPen = new RenderPen(Red);
        public static RenderPen OrangePen = new RenderPen(Orange);
        public static RenderPen YellowPen = new RenderPen(Yellow);

        /// <summary>
        /// Dark brushes and pens read the Dark colour fields, and the light ones read the Light
        /// fields, so those colour fields must also stay declared above them, for the same ordering
        /// reason.
        /// </summary>
        public static RenderBrush DarkPurpleBrush = new RenderBrush(DarkPurple);
        public static RenderBrush DarkGreenBrush = new RenderBrush(DarkGreen);
        public static RenderBrush DarkBlueBrush = new RenderBrush(DarkBlue);
        public static RenderBrush DarkRedBrush = new RenderBrush(DarkRed);
        public static RenderBrush DarkOrangeBrush = new RenderBrush(DarkOrange);
        public static RenderBrush DarkYellowBrush = new RenderBrush(DarkYellow);

        public static RenderPen DarkPurplePen = new RenderPen(DarkPurple);
        public static RenderPen DarkGreenPen = new RenderPen(DarkGreen);
        public static RenderPen DarkBluePen = new RenderPen(DarkBlue);
        public static RenderPen DarkRedPen = new RenderPen(DarkRed);
        public static RenderPen DarkOrangePen = new RenderPen(DarkOrange);
        public static RenderPen DarkYellowPen = new RenderPen(DarkYellow);

        public static RenderBrush LightPurpleBrush = new RenderBrush(LightPurple);
        public static RenderBrush LightGreenBrush = new RenderBrush(LightGreen);
        public static RenderBrush LightBlueBrush = new RenderBrush(LightBlue);
        public static RenderBrush LightRedBrush = new RenderBrush(LightRed);
        public static RenderBrush LightOrangeBrush = new RenderBrush(LightOrange);
        public static RenderBrush LightYellowBrush = new RenderBrush(LightYellow);

        /// <summary>
        /// Light pens complete the set: each of the eighteen shades (six base, six light and six
        /// dark) has exactly one brush and one pen.
        /// </summary>
        public static RenderPen LightPurplePen = new RenderPen(LightPurple);
        public static RenderPen LightGreenPen = new RenderPen(LightGreen);
        public static RenderPen LightBluePen = new RenderPen(LightBlue);
        public static RenderPen LightRedPen = new RenderPen(LightRed);
        public static RenderPen LightOrangePen = new RenderPen(LightOrange);
        public static RenderPen LightYellowPen = new RenderPen(LightYellow);
    }
}
