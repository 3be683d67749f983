using System.Drawing;

namespace ZalneMex
{
    /// <summary>
    /// Lets the string and colour helpers of Tools be called on the value itself.
    /// </summary>
    public static class ToolsExtensions
    {
        public static string AttEncode(this string Text)
        {
            return Tools.AttEncode(Text);
        }

        public static string XmlEncode(this string Text)
        {
            return Tools.XmlEncode(Text);
        }

        public static double ToDouble(this string Value)
        {
            return Tools.ToDouble(Value);
        }

        public static Color ToColor(this string Value, Color DefaultColor)
        {
            return Tools.ToColor(Value, DefaultColor);
        }

        public static string FromColor(this Color Value)
        {
            return Tools.FromColor(Value);
        }
    }
}
