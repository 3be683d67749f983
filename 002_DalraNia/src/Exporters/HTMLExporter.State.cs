/*
 * Holds the static state and small helpers of the HTML exporter. The state is feature flags,
 * line-break strings, an extension override table and name tables, all shared by every instance
 * and static method of the partial class. The helpers map values without touching that state,
 * except where they read the extension table. They build image and base64 file names and safe
 * identifiers, look up repeat styles and images, format numbers, round angles to quarter turns,
 * and test whether two frames differ.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using ZalneMex.Render;
using DalraNia.Animation;
using ZalneMex.Utilities;
using System.Diagnostics;
using ZalneMex.Languages;

namespace DalraNia.Exporters
{
	internal partial class HTMLExporter
	{
        /// <summary>
        /// The table is keyed by the file name as passed to GetImageFilename, before quotes are
        /// removed, and each value is an extension without its dot.
        /// </summary>
        private static Dictionary<string, string> MyChangeExtension = new Dictionary<string, string>();

        /// <summary>
        /// E is a real CRLF line break. ER is the four characters backslash, r, backslash, n, which
        /// stand for a line break when placed inside a quoted string.
        /// </summary>
        private static string E = "\r\n";
        private static string ER = "\\r\\n";

        private static string BackgroundColor = null;

        /// <summary>
        /// Each Has flag starts false, and being static, a value set during one export stays until
        /// it is assigned again.
        /// </summary>
        private static bool HasTimeline = false;
        private static bool HasState = false;
        private static bool HasFullscreen = false;
        private static bool HasImageGrid = false;
        private static bool HasImageSequence = false;
        private static bool HasImageViewer = false;
        private static bool HasPage = false;
        private static bool HasVideo = false;
        private static bool HasVimeo = false;
        private static bool HasYouTube = false;

        private static bool HasOpacity = false;
        private static bool HasRotate = false;
        private static bool HasSkew = false;

        private static bool HasCheckbox = false;
        private static bool HasSVG = false;
        private static bool HasButton = false;
        private static bool HasText = false;
        private static bool HasFlipH = false;
        private static bool HasFlipV = false;
        private static bool HasTimelineSounds = false;
        private static bool HasFrameScripts = false;
        private static bool HasMovieTimelineSounds = false;
        private static bool HasToggle = false;

        private static bool HasFocus = false;
        private static bool HasOuterBorder = false;

        private static bool HasKeys = false;
        private static bool HasPlaceHolder = false;
        private static bool HasMouseButton = false;

        private static bool Force6 = false;
        private static bool CountFrames = false;
        private static int TimerGap = 15;
        private static string AllowFullscreen = null;

        private static bool Debug = false;
        private static bool DebugNames = false;

		public HTMLExporter()
		{
		}
        private static Dictionary<string, string> MyFuncNames = new Dictionary<string, string>();
        private static Dictionary<string, string> MyVarNames = new Dictionary<string, string>();
        /// <summary>
        /// Any difference in angle, opacity, position, zoom or skew counts as movement. A nonzero
        /// Rotations on M also counts, even when everything else matches N.
        /// </summary>
        private static bool HasMoved(Frame M, Frame N)
        {
            if (M.Angle != N.Angle) return true;
            if (M.Opacity != N.Opacity) return true;
            if (M.Rotations != 0) return true;
            if (M.X != N.X) return true;
            if (M.Y != N.Y) return true;
            if (M.ZoomX != N.ZoomX) return true;
            if (M.ZoomY != N.ZoomY) return true;
            if (M.SkewX != N.SkewX) return true;
            if (M.SkewY != N.SkewY) return true;
            return false;
        }
        /// <summary>
        /// Returns the mapped value when the key exists and the input unchanged otherwise; the
        /// three lookup helpers work alike.
        /// </summary>
        private static string GetRepeatStyle(Dictionary<string, string> RepeatStyle, string Style)
        {
            if (RepeatStyle.ContainsKey(Style))
            {
                return RepeatStyle[Style];
            }
            return Style;
        }
        private static string GetRepeatButtonImage(Dictionary<string, string> RepeatButtons, string Image)
        {
            if (RepeatButtons.ContainsKey(Image))
            {
                return RepeatButtons[Image];
            }
            return Image;
        }
        private static string GetRepeatCheckboxImage(Dictionary<string, string> RepeatCheckboxs, string Image)
        {
            if (RepeatCheckboxs.ContainsKey(Image))
            {
                return RepeatCheckboxs[Image];
            }
            return Image;
        }
        private static string GetImageFilename(string Filename, ImageExport Export)
        {
            // Quotes are stripped from every result. JPEG export always gives .jpg. Otherwise an
            // override from MyChangeExtension is used if present, and .png is the default, so
            // "logo" with an override of "gif" gives logo.gif.
            if (Export == ImageExport.ImageExportJPEG)
            {
                return Filename.Replace("\"", "") + ".jpg";
            }
            if (Export != ImageExport.ImageExportJPEG)
            {
                if (MyChangeExtension.ContainsKey(Filename))
                {
                    return Filename.Replace("\"", "") + "." + MyChangeExtension[Filename];
                }
                return Filename.Replace("\"", "") + ".png";
            }
            return Filename.Replace("\"", "") + ".png";
        }
        public static string GetBase64Filename(string Filename)
        {
            return Filename.Replace("\"", "") + "_B64";
        }
        /// <summary>
        /// If ToMoney gives "3.00" the result is "3", while "3.50" stays as it is.
        /// </summary>
        private static string ToDoubleString(double Value)
        {
            return Tools.ToMoney(Value).Replace(".00", "");
        }
        private static string GetSafeName(string Name)
        {
            StringBuilder Out = new StringBuilder();
            // Only letters, digits and underscores survive, and a result that doesn't start with a
            // letter gets an "ID" prefix. "2nd-Button" gives "ID2ndButton", "_x" gives "ID_x", and
            // a name with no allowed characters gives an empty string.
            for (int _i = 0; _i < Name.Length; _i++)
            {
                if (char.IsLetterOrDigit(Name[_i]) || (Name[_i] == '_'))
                {
                    Out.Append(Name[_i]);
                }
            }
            string Ret = Out.ToString();
            if (!string.IsNullOrEmpty(Ret))
            {
                if (!char.IsLetter(Ret[0]))
                {
                    Ret = "ID" + Ret;
                }
            }
            return Ret;
        }
        /// <summary>
        /// The inner cast truncates toward zero before scaling, so 200 gives 90 * (int)2.72 = 180,
        /// and 100 gives 90.
        /// </summary>
        private static int ToNinety(double Angle)
        {
            // Negative angles also truncate toward zero. -100 gives (int)(-0.61) = 0, while -200
            // gives (int)(-1.72) = -1, which becomes -90.
            return (int)(90 * (int)((Angle + 45) / 90));
        }
    }
}
