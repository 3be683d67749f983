using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    /// <summary>
    /// Flow layout for the help pages. Text and dots run from a
    /// cursor (X, Y) and wrap at word boundaries between Left and Right; afterwards X is the end
    /// of the last line and Y its top. A line is 1.3 font sizes high.
    /// </summary>
    internal static class HelpArt
    {
        private static RenderSFormat MyFormat = new RenderSFormat(RenderSFormatTypes.Near, false);

        public static void MeasureText(RenderGraphics Canvas, string Text, RenderFont Font, int Left, int Right, ref int X, ref int Y)
        {
            Flow(Canvas, Text, Font, null, Left, Right, ref X, ref Y, true, null);
        }

        /// <summary>
        /// Words that contain one of the search words are drawn on the highlight colour, except
        /// when printing.
        /// </summary>
        public static void DrawText(RenderGraphics Canvas, string Text, RenderFont Font, RenderBrush Brush, int Left, int Right, ref int X, ref int Y, bool Print, List<string> Search)
        {
            Flow(Canvas, Text, Font, Brush, Left, Right, ref X, ref Y, Print, Search);
        }

        public static void MeasureDot(int Left, int Right, ref int X, ref int Y, int DotSize, int LineHeight)
        {
            if (X + DotSize * 2 > Right && X > Left)
            {
                X = Left;
                Y += (int)(LineHeight * 1.3);
            }
            X += DotSize * 2;
        }

        /// <summary>
        /// The dot is centred on the line and followed by a gap of its own size.
        /// </summary>
        public static void DrawDot(RenderGraphics Canvas, RenderBrush Brush, int Left, int Right, ref int X, ref int Y, int DotSize, int LineHeight)
        {
            MeasureDot(Left, Right, ref X, ref Y, DotSize, LineHeight);
            Canvas.FillEllipse(Brush, X - DotSize * 2, Y + ((int)(LineHeight * 1.3) - DotSize) / 2, DotSize, DotSize);
        }

        /// <summary>
        /// Measures when Brush is null. Line breaks in the text start a new line at Left.
        /// </summary>
        private static void Flow(RenderGraphics Canvas, string Text, RenderFont Font, RenderBrush Brush, int Left, int Right, ref int X, ref int Y, bool Print, List<string> Search)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            int LineHeight = (int)(Font.Size * 1.3);
            string[] Lines = Text.Replace("\r\n", "\n").Split('\n');
            for (int L = 0; L < Lines.Length; L++)
            {
                if (L > 0)
                {
                    X = Left;
                    Y += LineHeight;
                }
                string[] Words = Lines[L].Split(' ');
                for (int W = 0; W < Words.Length; W++)
                {
                    string Word = W < Words.Length - 1 ? Words[W] + " " : Words[W];
                    int Width = (int)Math.Ceiling(Canvas.MeasureString(Word, Font, 100000, MyFormat).Width);
                    if (X + Width > Right && X > Left)
                    {
                        X = Left;
                        Y += LineHeight;
                    }
                    if (Brush != null)
                    {
                        if (!Print && IsFound(Words[W], Search))
                        {
                            Canvas.FillRectangle(ArtColors.HighlightBrush, X, Y, Width, LineHeight);
                            Canvas.DrawString(Word, Font, ArtColors.HighlightTextBrush, X, Y, MyFormat);
                        }
                        else
                        {
                            Canvas.DrawString(Word, Font, Brush, X, Y, MyFormat);
                        }
                    }
                    X += Width;
                }
            }
        }

        private static bool IsFound(string Word, List<string> Search)
        {
            if (Search == null || Word.Length == 0)
            {
                return false;
            }
            string Lower = Tools.StringToLower(Word);
            for (int I = 0; I < Search.Count; I++)
            {
                if (!string.IsNullOrEmpty(Search[I]) && Lower.IndexOf(Search[I]) > -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
