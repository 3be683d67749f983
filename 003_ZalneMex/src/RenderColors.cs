/*
 * Defines named colors as public static fields, each opaque except Transparent, and maps lowercase
 * names to them in a dictionary that is built on the first FromName call with a non-empty name.
 * FromName passes the name through Tools.StringToLower and returns the matching color, or the
 * caller's default when the name is empty or unknown. Color is a struct, so the dictionary holds
 * copies of the field values taken at build time. Reassigning a field after that first lookup
 * changes the field but not what FromName returns.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ZalneMex
{
    public class RenderColors
    {
        /// <summary>
        /// Alpha 0 with white RGB; the other fields use the three-argument FromArgb, which sets
        /// alpha to 255.
        /// </summary>
        public static Color Transparent = Color.FromArgb(0, 255, 255, 255);
        public static Color AliceBlue = Color.FromArgb(240, 248, 255);
        public static Color AntiqueWhite = Color.FromArgb(250, 235, 215);
        /// <summary>
        /// Aqua and Cyan hold the same components, as do Fuchsia and Magenta; they remain separate
        /// fields and separate dictionary keys.
        /// </summary>
        public static Color Aqua = Color.FromArgb(0, 255, 255);
        public static Color Aquamarine = Color.FromArgb(127, 255, 212);
        public static Color Azure = Color.FromArgb(240, 255, 255);
        public static Color Beige = Color.FromArgb(245, 245, 220);
        public static Color Bisque = Color.FromArgb(255, 228, 196);
        public static Color Black = Color.FromArgb(0, 0, 0);
        public static Color BlanchedAlmond = Color.FromArgb(255, 235, 205);
        public static Color Blue = Color.FromArgb(0, 0, 255);
        public static Color BlueViolet = Color.FromArgb(138, 43, 226);
        public static Color Brown = Color.FromArgb(165, 42, 42);
        public static Color BurlyWood = Color.FromArgb(222, 184, 135);
        public static Color CadetBlue = Color.FromArgb(95, 158, 160);
        public static Color Chartreuse = Color.FromArgb(127, 255, 0);
        public static Color Chocolate = Color.FromArgb(210, 105, 30);
        public static Color Coral = Color.FromArgb(255, 127, 80);
        public static Color CornflowerBlue = Color.FromArgb(100, 149, 237);
        public static Color Cornsilk = Color.FromArgb(255, 248, 220);
        public static Color Crimson = Color.FromArgb(220, 20, 60);
        public static Color Cyan = Color.FromArgb(0, 255, 255);
        public static Color DarkBlue = Color.FromArgb(0, 0, 139);
        public static Color DarkCyan = Color.FromArgb(0, 139, 139);
        public static Color DarkGoldenrod = Color.FromArgb(184, 134, 11);
        /// <summary>
        /// Values are taken as given, not ordered by brightness: DarkGray (169,169,169) is lighter
        /// than Gray (128,128,128).
        /// </summary>
        public static Color DarkGray = Color.FromArgb(169, 169, 169);
        public static Color DarkGreen = Color.FromArgb(0, 100, 0);
        public static Color DarkKhaki = Color.FromArgb(189, 183, 107);
        public static Color DarkMagenta = Color.FromArgb(139, 0, 139);
        public static Color DarkOliveGreen = Color.FromArgb(85, 107, 47);
        public static Color DarkOrange = Color.FromArgb(255, 140, 0);
        public static Color DarkOrchid = Color.FromArgb(153, 50, 204);
        public static Color DarkRed = Color.FromArgb(139, 0, 0);
        public static Color DarkSalmon = Color.FromArgb(233, 150, 122);
        public static Color DarkSeaGreen = Color.FromArgb(143, 188, 139);
        public static Color DarkSlateBlue = Color.FromArgb(72, 61, 139);
        public static Color DarkSlateGray = Color.FromArgb(47, 79, 79);
        public static Color DarkTurquoise = Color.FromArgb(0, 206, 209);
        public static Color DarkViolet = Color.FromArgb(148, 0, 211);
        public static Color DeepPink = Color.FromArgb(255, 20, 147);
        public static Color DeepSkyBlue = Color.FromArgb(0, 191, 255);
        public static Color DimGray = Color.FromArgb(105, 105, 105);
        public static Color DodgerBlue = Color.FromArgb(30, 144, 255);
        public static Color Firebrick = Color.FromArgb(178, 34, 34);
        public static Color FloralWhite = Color.FromArgb(255, 250, 240);
        public static Color ForestGreen = Color.FromArgb(34, 139, 34);
        public static Color Fuchsia = Color.FromArgb(255, 0, 255);
        public static Color Gainsboro = Color.FromArgb(220, 220, 220);
        public static Color GhostWhite = Color.FromArgb(248, 248, 255);
        public static Color Gold = Color.FromArgb(255, 215, 0);
        public static Color Goldenrod = Color.FromArgb(218, 165, 32);
        public static Color Gray = Color.FromArgb(128, 128, 128);
        public static Color Green = Color.FromArgb(0, 128, 0);
        public static Color GreenYellow = Color.FromArgb(173, 255, 47);
        public static Color Honeydew = Color.FromArgb(240, 255, 240);
        public static Color HotPink = Color.FromArgb(255, 105, 180);
        public static Color IndianRed = Color.FromArgb(205, 92, 92);
        public static Color Indigo = Color.FromArgb(75, 0, 130);
        public static Color Ivory = Color.FromArgb(255, 255, 240);
        public static Color Khaki = Color.FromArgb(240, 230, 140);
        public static Color Lavender = Color.FromArgb(230, 230, 250);
        public static Color LavenderBlush = Color.FromArgb(255, 240, 245);
        public static Color LawnGreen = Color.FromArgb(124, 252, 0);
        public static Color LemonChiffon = Color.FromArgb(255, 250, 205);
        public static Color LightBlue = Color.FromArgb(173, 216, 230);
        public static Color LightCoral = Color.FromArgb(240, 128, 128);
        public static Color LightCyan = Color.FromArgb(224, 255, 255);
        public static Color LightGoldenrodYellow = Color.FromArgb(250, 250, 210);
        public static Color LightGray = Color.FromArgb(211, 211, 211);
        public static Color LightGreen = Color.FromArgb(144, 238, 144);
        public static Color LightPink = Color.FromArgb(255, 182, 193);
        public static Color LightSalmon = Color.FromArgb(255, 160, 122);
        public static Color LightSeaGreen = Color.FromArgb(32, 178, 170);
        public static Color LightSkyBlue = Color.FromArgb(135, 206, 250);
        public static Color LightSlateGray = Color.FromArgb(119, 136, 153);
        public static Color LightSteelBlue = Color.FromArgb(176, 196, 222);
        public static Color LightYellow = Color.FromArgb(255, 255, 224);
        public static Color Lime = Color.FromArgb(0, 255, 0);
        public static Color LimeGreen = Color.FromArgb(50, 205, 50);
        public static Color Linen = Color.FromArgb(250, 240, 230);
        public static Color Magenta = Color.FromArgb(255, 0, 255);
        public static Color Maroon = Color.FromArgb(128, 0, 0);
        public static Color MediumAquamarine = Color.FromArgb(102, 205, 170);
        public static Color MediumBlue = Color.FromArgb(0, 0, 205);
        public static Color MediumOrchid = Color.FromArgb(186, 85, 211);
        public static Color MediumPurple = Color.FromArgb(147, 112, 219);
        public static Color MediumSeaGreen = Color.FromArgb(60, 179, 113);
        public static Color MediumSlateBlue = Color.FromArgb(123, 104, 238);
        public static Color MediumSpringGreen = Color.FromArgb(0, 250, 154);
        public static Color MediumTurquoise = Color.FromArgb(72, 209, 204);
        public static Color MediumVioletRed = Color.FromArgb(199, 21, 133);
        public static Color MidnightBlue = Color.FromArgb(25, 25, 112);
        public static Color MintCream = Color.FromArgb(245, 255, 250);
        public static Color MistyRose = Color.FromArgb(255, 228, 225);
        public static Color Moccasin = Color.FromArgb(255, 228, 181);
        public static Color NavajoWhite = Color.FromArgb(255, 222, 173);
        public static Color Navy = Color.FromArgb(0, 0, 128);
        public static Color OldLace = Color.FromArgb(253, 245, 230);
        public static Color Olive = Color.FromArgb(128, 128, 0);
        public static Color OliveDrab = Color.FromArgb(107, 142, 35);
        public static Color Orange = Color.FromArgb(255, 165, 0);
        public static Color OrangeRed = Color.FromArgb(255, 69, 0);
        public static Color Orchid = Color.FromArgb(218, 112, 214);
        public static Color PaleGoldenrod = Color.FromArgb(238, 232, 170);
        public static Color PaleGreen = Color.FromArgb(152, 251, 152);
        public static Color PaleTurquoise = Color.FromArgb(175, 238, 238);
        public static Color PaleVioletRed = Color.FromArgb(219, 112, 147);
        public static Color PapayaWhip = Color.FromArgb(255, 239, 213);
        public static Color PeachPuff = Color.FromArgb(255, 218, 185);
        public static Color Peru = Color.FromArgb(205, 133, 63);
        public static Color Pink = Color.FromArgb(255, 192, 203);
        public static Color Plum = Color.FromArgb(221, 160, 221);
        public static Color PowderBlue = Color.FromArgb(176, 224, 230);
        public static Color Purple = Color.FromArgb(128, 0, 128);
        public static Color Red = Color.FromArgb(255, 0, 0);
        public static Color RosyBrown = Color.FromArgb(188, 143, 143);
        public static Color RoyalBlue = Color.FromArgb(65, 105, 225);
        public static Color SaddleBrown = Color.FromArgb(139, 69, 19);
        public static Color Salmon = Color.FromArgb(250, 128, 114);
        public static Color SandyBrown = Color.FromArgb(244, 164, 96);
        public static Color SeaGreen = Color.FromArgb(46, 139, 87);
        public static Color SeaShell = Color.FromArgb(255, 245, 238);
        public static Color Sienna = Color.FromArgb(160, 82, 45);
        public static Color Silver = Color.FromArgb(192, 192, 192);
        public static Color SkyBlue = Color.FromArgb(135, 206, 235);
        public static Color SlateBlue = Color.FromArgb(106, 90, 205);
        public static Color SlateGray = Color.FromArgb(112, 128, 144);
        public static Color Snow = Color.FromArgb(255, 250, 250);
        public static Color SpringGreen = Color.FromArgb(0, 255, 127);
        public static Color SteelBlue = Color.FromArgb(70, 130, 180);
        public static Color Tan = Color.FromArgb(210, 180, 140);
        public static Color Teal = Color.FromArgb(0, 128, 128);
        public static Color Thistle = Color.FromArgb(216, 191, 216);
        public static Color Tomato = Color.FromArgb(255, 99, 71);
        public static Color Turquoise = Color.FromArgb(64, 224, 208);
        public static Color Violet = Color.FromArgb(238, 130, 238);
        public static Color Wheat = Color.FromArgb(245, 222, 179);
        public static Color White = Color.FromArgb(255, 255, 255);
        public static Color WhiteSmoke = Color.FromArgb(245, 245, 245);
        public static Color Yellow = Color.FromArgb(255, 255, 0);
        /// <summary>
        /// A new color needs both a field here and an Add entry in FromName; a field without an
        /// entry cannot be found by name.
        /// </summary>
        public static Color YellowGreen = Color.FromArgb(154, 205, 50);

        /// <summary>
        /// Static, so every RenderColors instance shares one table; it stays null until the first
        /// lookup with a non-empty name.
        /// </summary>
        private static Dictionary<string, Color> MyColors = null;
        /// <summary>
        /// An instance method that reads only static data. Example: FromName("red", Black) returns
        /// (255,0,0), while FromName("grey", Black) returns Black because only the spelling "gray"
        /// is a key.
        /// </summary>
        public Color FromName(string Name, Color Default)
        {
            // This check runs before the table is built, so null or empty input never triggers the
            // build.
            if (string.IsNullOrEmpty(Name))
            {
                return Default;
            }

            // Lazy build; later calls skip straight to the lookup.
            if (MyColors == null)
            {
                MyColors = new Dictionary<string, Color>();
                // Keys are the lowercase field names without spaces. Dictionary.Add throws
                // ArgumentException on a repeated key, so each new entry needs an unused key.
                MyColors.Add("transparent", Transparent);
                MyColors.Add("aliceblue", AliceBlue);
                MyColors.Add("antiquewhite", AntiqueWhite);
                MyColors.Add("aqua", Aqua);
                MyColors.Add("aquamarine", Aquamarine);
                MyColors.Add("azure", Azure);
                MyColors.Add("beige", Beige);
                MyColors.Add("bisque", Bisque);
                MyColors.Add("black", Black);
                MyColors.Add("blanchedalmond", BlanchedAlmond);
                MyColors.Add("blue", Blue);
                MyColors.Add("blueviolet", BlueViolet);
                MyColors.Add("brown", Brown);
                MyColors.Add("burlywood", BurlyWood);
                MyColors.Add("cadetblue", CadetBlue);
                MyColors.Add("chartreuse", Chartreuse);
                MyColors.Add("chocolate", Chocolate);
                MyColors.Add("coral", Coral);
                MyColors.Add("cornflowerblue", CornflowerBlue);
                MyColors.Add("cornsilk", Cornsilk);
                MyColors.Add("crimson", Crimson);
                // Same value as the aqua entry, stored under its own key.
                MyColors.Add("cyan", Cyan);
                MyColors.Add("darkblue", DarkBlue);
                MyColors.Add("darkcyan", DarkCyan);
                MyColors.Add("darkgoldenrod", DarkGoldenrod);
                MyColors.Add("darkgray", DarkGray);
                MyColors.Add("darkgreen", DarkGreen);
                MyColors.Add("darkkhaki", DarkKhaki);
                MyColors.Add("darkmagenta", DarkMagenta);
                MyColors.Add("darkolivegreen", DarkOliveGreen);
                MyColors.Add("darkorange", DarkOrange);
                MyColors.Add("darkorchid", DarkOrchid);
                MyColors.Add("darkred", DarkRed);
                MyColors.Add("darksalmon", DarkSalmon);
                MyColors.Add("darkseagreen", DarkSeaGreen);
                MyColors.Add("darkslateblue", DarkSlateBlue);
                MyColors.Add("darkslategray", DarkSlateGray);
                MyColors.Add("darkturquoise", DarkTurquoise);
                MyColors.Add("darkviolet", DarkViolet);
                MyColors.Add("deeppink", DeepPink);
                MyColors.Add("deepskyblue", DeepSkyBlue);
                MyColors.Add("dimgray", DimGray);
                MyColors.Add("dodgerblue", DodgerBlue);
                MyColors.Add("firebrick", Firebrick);
                MyColors.Add("floralwhite", FloralWhite);
                MyColors.Add("forestgreen", ForestGreen);
                MyColors.Add("fuchsia", Fuchsia);
                MyColors.Add("gainsboro", Gainsboro);
                MyColors.Add("ghostwhite", GhostWhite);
                MyColors.Add("gold", Gold);
                MyColors.Add("goldenrod", Goldenrod);
                MyColors.Add("gray", Gray);
                MyColors.Add("green", Green);
                MyColors.Add("greenyellow", GreenYellow);
                MyColors.Add("honeydew", Honeydew);
                MyColors.Add("hotpink", HotPink);
                MyColors.Add("indianred", IndianRed);
                MyColors.Add("indigo", Indigo);
                MyColors.Add("ivory", Ivory);
                MyColors.Add("khaki", Khaki);
                MyColors.Add("lavender", Lavender);
                MyColors.Add("lavenderblush", LavenderBlush);
                MyColors.Add("lawngreen", LawnGreen);
                MyColors.Add("lemonchiffon", LemonChiffon);
                MyColors.Add("lightblue", LightBlue);
                MyColors.Add("lightcoral", LightCoral);
                MyColors.Add("lightcyan", LightCyan);
                MyColors.Add("lightgoldenrodyellow", LightGoldenrodYellow);
                MyColors.Add("lightgray", LightGray);
                MyColors.Add("lightgreen", LightGreen);
                MyColors.Add("lightpink", LightPink);
                MyColors.Add("lightsalmon", LightSalmon);
                MyColors.Add("lightseagreen", LightSeaGreen);
                MyColors.Add("lightskyblue", LightSkyBlue);
                MyColors.Add("lightslategray", LightSlateGray);
                MyColors.Add("lightsteelblue", LightSteelBlue);
                MyColors.Add("lightyellow", LightYellow);
                MyColors.Add("lime", Lime);
                MyColors.Add("limegreen", LimeGreen);
                MyColors.Add("linen", Linen);
                MyColors.Add("magenta", Magenta);
                MyColors.Add("maroon", Maroon);
                MyColors.Add("mediumaquamarine", MediumAquamarine);
                MyColors.Add("mediumblue", MediumBlue);
                MyColors.Add("mediumorchid", MediumOrchid);
                MyColors.Add("mediumpurple", MediumPurple);
                MyColors.Add("mediumseagreen", MediumSeaGreen);
                MyColors.Add("mediumslateblue", MediumSlateBlue);
                MyColors.Add("mediumspringgreen", MediumSpringGreen);
                MyColors.Add("mediumturquoise", MediumTurquoise);
                MyColors.Add("mediumvioletred", MediumVioletRed);
                MyColors.Add("midnightblue", MidnightBlue);
                MyColors.Add("mintcream", MintCream);
                MyColors.Add("mistyrose", MistyRose);
                MyColors.Add("moccasin", Moccasin);
                MyColors.Add("navajowhite", NavajoWhite);
                MyColors.Add("navy", Navy);
                MyColors.Add("oldlace", OldLace);
                MyColors.Add("olive", Olive);
                MyColors.Add("olivedrab", OliveDrab);
                MyColors.Add("orange", Orange);
                MyColors.Add("orangered", OrangeRed);
                MyColors.Add("orchid", Orchid);
                MyColors.Add("palegoldenrod", PaleGoldenrod);
                MyColors.Add("palegreen", PaleGreen);
                MyColors.Add("paleturquoise", PaleTurquoise);
                MyColors.Add("palevioletred", PaleVioletRed);
                MyColors.Add("papayawhip", PapayaWhip);
                MyColors.Add("peachpuff", PeachPuff);
                MyColors.Add("peru", Peru);
                MyColors.Add("pink", Pink);
                MyColors.Add("plum", Plum);
                MyColors.Add("powderblue", PowderBlue);
                MyColors.Add("purple", Purple);
                MyColors.Add("red", Red);
                MyColors.Add("rosybrown", RosyBrown);
                MyColors.Add("royalblue", RoyalBlue);
                MyColors.Add("saddlebrown", SaddleBrown);
                MyColors.Add("salmon", Salmon);
                MyColors.Add("sandybrown", SandyBrown);
                MyColors.Add("seagreen", SeaGreen);
                MyColors.Add("seashell", SeaShell);
                MyColors.Add("sienna", Sienna);
                MyColors.Add("silver", Silver);
                MyColors.Add("skyblue", SkyBlue);
                MyColors.Add("slateblue", SlateBlue);
                MyColors.Add("slategray", SlateGray);
                MyColors.Add("snow", Snow);
                MyColors.Add("springgreen", SpringGreen);
                MyColors.Add("steelblue", SteelBlue);
                MyColors.Add("tan", Tan);
                MyColors.Add("teal", Teal);
                MyColors.Add("thistle", Thistle);
                MyColors.Add("tomato", Tomato);
                MyColors.Add("turquoise", Turquoise);
                MyColors.Add("violet", Violet);
                MyColors.Add("wheat", Wheat);
                MyColors.Add("white", White);
                MyColors.Add("whitesmoke", WhiteSmoke);
                MyColors.Add("yellow", Yellow);
                MyColors.Add("yellowgreen", YellowGreen);
            }

            // The lookup below is an exact key match on whatever Tools.StringToLower returns.
            Name = Tools.StringToLower(Name);
            // Any name that is not a key, such as another spelling or a hex string like "#ff0000",
            // falls through to Default.
            if (MyColors.ContainsKey(Name))
            {
                return MyColors[Name];
            }

            return Default;
        }
    }
}
