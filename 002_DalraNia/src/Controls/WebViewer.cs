/*
 * Paints a preview of a web address instead of loading a page. The preview is a bordered box with
 * a header bar holding the Earth image and the URL, then one wrapped "name = value" line per
 * parameter. Setting Url splits its query string into the parallel MyNames and MyValues lists, and
 * Post can extend those lists afterwards. Post must follow Url, because each Url assignment clears
 * both lists. GetHeight measures the same lines to report the height needed. The public static
 * DrawContent draws the same picture from a raw URL without an instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;

using System.Drawing.Drawing2D;

namespace DalraNia.Controls
{
    internal class WebViewer : BaseControl
    {
        public WebViewer()
        {
            // The control paints itself double-buffered and repaints whenever it is resized.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
        }

        private string MyUrl;
        /// <summary>
        /// Used only as display text appended to the URL in the header.
        /// </summary>
        private string MyFrame;
        private static RenderBrush TextB = new RenderBrush(Color.FromArgb(80, 80, 80));

        /// <summary>
        /// Kept in step by index: entry i of MyNames pairs with entry i of MyValues.
        /// </summary>
        private List<string> MyNames = new List<string>();
        private List<string> MyValues = new List<string>();

        public string FrameName
        {
            set
            {
                MyFrame = value;
            }
            get { return MyFrame; }
        }

        /// <summary>
        /// Appends to the current parameters without clearing them, and duplicate names are kept. A
        /// null dictionary adds nothing.
        /// </summary>
        public void Post(Dictionary<string, string> Values)
        {
            if (Values != null)
            {
                Dictionary<string, string>.Enumerator e = Values.GetEnumerator();
                while (e.MoveNext())
                {
                    MyNames.Add(e.Current.Key);
                    MyValues.Add(e.Current.Value);
                }
            }
        }

        public string Url
        {
            set
            {
                // The stored URL loses its query part, and the parsed pairs replace any posted
                // ones.
                MyUrl = ParseUrl(value, MyNames, MyValues);

                this.Invalidate();
            }
            get { return MyUrl; }
        }

        /// <summary>
        /// Fills the two lists from the query string and returns the URL before the '?'. No
        /// decoding is done. For example, "p?a=1&amp;b=x=y" returns "p" with pairs a=1 and b=xy,
        /// because every '=' is skipped. A pair with an empty name, as in "?=5", is dropped. With
        /// no '?' the URL comes back unchanged and the lists stay empty.
        /// </summary>
        private static string ParseUrl(string NewUrl, List<string> NewNames, List<string> NewValues)
        {
            NewNames.Clear();
            NewValues.Clear();

            if (!string.IsNullOrEmpty(NewUrl))
            {
                int p = NewUrl.IndexOf('?');

                if (p > -1)
                {
                    StringBuilder sb1 = new StringBuilder();
                    StringBuilder sb2 = new StringBuilder();
                    bool val = true;

                    char c;
                    for (int i = p + 1; i < NewUrl.Length; i++)
                    {
                        c = NewUrl[i];

                        if (c == '=')
                        {
                            val = false;
                        }
                        else if (c == '&')
                        {
                            if (sb1.Length > 0)
                            {
                                NewNames.Add(sb1.ToString());
                                NewValues.Add(sb2.ToString());
                            }
                            sb1.Length = 0;
                            sb2.Length = 0;
                            val = true;
                        }
                        else if (val)
                        {
                            sb1.Append(c);
                        }
                        else
                        {
                            sb2.Append(c);
                        }
                    }

                    if (sb1.Length > 0)
                    {
                        NewNames.Add(sb1.ToString());
                        NewValues.Add(sb2.ToString());
                    }
                    sb1.Length = 0;
                    sb2.Length = 0;
                    NewUrl = NewUrl.Substring(0, p);
                }
            }

            return NewUrl;
        }

        public int Count
        {
            get { return MyNames.Count; }
        }

        public int GetHeight(int W)
        {
            RenderGraphics Canvas = this.CreateGraphics();

            int Size = 35;
            int Gap = 6;

            // Uses fixed sizes of 35 for the header and 6 for the gap, rather than the Art values
            // DrawContent reads. Width 100 with no parameters gives 47.
            int h = Gap + Gap + Size;

            RenderFont Text = Art.GetFont(Art.TextHeight * 0.8f);
            SizeF size;

            for (int i = 0; i < MyNames.Count; i++)
            {
                // When W is 12 or less, parameter lines add no height, matching DrawContent, which
                // skips them too.
                if (W - Gap - Gap > 0)
                {
                    size = Art.MeasureRenderText(Canvas, MyNames[i] + " = " + MyValues[i], Text, W - Gap - Gap);
                    h += (int)size.Height + 5;
                }
            }

            Canvas.Dispose();
            return h;
        }

        public static void DrawContent(RenderGraphics Canvas, string NewUrl, string Frame, Rectangle Box)
        {
            List<string> NewNames = new List<string>();
            List<string> NewValues = new List<string>();

            // Parses into local lists so the caller's URL alone drives the picture.
            NewUrl = ParseUrl(NewUrl, NewNames, NewValues);

            DrawContent(Canvas, NewUrl, Frame, Box, NewNames, NewValues);
        }

        private static void DrawContent(RenderGraphics Canvas, string NewUrl, string Frame, Rectangle Box, List<string> NewNames, List<string> NewValues)
        {
            Canvas.SaveState();
            // The state is saved before clipping so RestoreState at the end undoes the clip for
            // later drawing.
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
            Canvas.FillFlatRectangle(ArtColors.InputBrush, Box);

            Canvas.DrawRectangle(ArtColors.InputEdgePen, new Rectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1));

            int Size = Art.DialogButtonHeight;
            int s = (int)(Size * 0.8);
            int g = Art.Gap;

            // The icon is 80% of the button height, capped at a quarter of the inner width. With a
            // gap of 6 and width 100, the cap is 22.
            if (s > (Box.Width - g - g) / 4) { s = (Box.Width - g - g) / 4; }

            Rectangle Outer = (new Rectangle(Box.Left + g, Box.Top + g, Box.Width - g - g, Size));
            Rectangle Inner = (new Rectangle(Box.Left + g + 2, Box.Top + g + 2 + (Size - 3 - s) / 2, s, s));
            Rectangle Middle = (new Rectangle(Box.Left + g + s + 3, Box.Top + g + 2, Box.Width - 4 - s - g - g, Size - 3));

            // Each part is drawn only when its rectangle has positive size, so very small boxes
            // skip pieces instead of passing empty rectangles.
            if (Outer.Width > 0 && Outer.Height > 0) { Canvas.FillFlatRectangle(RenderBrush.LightGray, Outer); }

            if (Inner.Width > 0 && Inner.Height > 0) { Art.DrawImageInCentre(Canvas, ImageManager.Get("Earth"), Inner); }

            if (!string.IsNullOrEmpty(NewUrl) && Middle.Width > 0 && Middle.Height > 0)
            {
                string u = NewUrl;
                if (!string.IsNullOrEmpty(Frame)) { u += " (" + Frame + ")"; }
                Art.DrawTextInCenterLeft(Canvas, u, Art.TextHeight, ArtColors.InputTextBrush, Middle);
            }

            // Parameter lines start one gap below the header bar. Each one wraps to the inner
            // width and advances by its measured height plus 5.
            int Y = Box.Top + g + g + Size;

            RenderFont Text = Art.GetFont(Art.TextHeight * 0.8f);
            SizeF size;
            for (int i = 0; i < NewNames.Count; i++)
            {
                if (Box.Width - g - g > 0)
                {
                    size = Art.MeasureRenderText(Canvas, NewNames[i] + " = " + NewValues[i], Text, Box.Width - g - g);
                    Art.RenderText(Canvas, NewNames[i] + " = " + NewValues[i], Text, TextB, Box.Left + g, Y, Box.Width - g - g, HAligns.Left, true);

                    Y += (int)size.Height + 5;
                }
            }
            Canvas.RestoreState();
        }

        protected override void OnBasePaint(RenderGraphics Canvas, Rectangle ClipRectangle)
        {
            // Only "about:blank", in any letter case, paints an empty field. A null URL still
            // draws the header without text.
            if (MyUrl == null || Tools.StringToLower(MyUrl) != "about:blank")
            {
                DrawContent(Canvas, this.Url, FrameName, new Rectangle(0, 0, this.Width, this.Height), MyNames, MyValues);
            }
            else
            {
                Canvas.FillRectangle(ArtColors.InputBrush, 0, 0, Width - 1, Height - 1);
            }

            Canvas.DrawRectangle(RenderPen.Gray, 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
