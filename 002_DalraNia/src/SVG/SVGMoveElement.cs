/*
 * Holds the points of one SVG moveto command, either parsed from a command token and its numbers
 * or given as one absolute point, and exposes them by index with a relative flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGMoveElement : ISVGElement
    {
        private bool MyRelative;
        private List<PointF> MyPoints = new List<PointF>();

        /// <summary>
        /// Numbers are read in x,y pairs from Values[1] until fewer than two remain. For
        /// ["m","5","6","7","8","9"] the points are (5,6) and (7,8), and "9" is dropped. A
        /// lowercase letter marks the points as relative.
        /// </summary>
        public SVGMoveElement(List<string> Values)
        {
            MyRelative = Char.IsLower(Values[0][0]);

            double x = 0;
            double y = 0;
            int i = 1;
            while (true)
            {
                if (Values.Count > i)
                {
                    x = Tools.ToDouble(Values[i]);
                    if (Values.Count > i + 1)
                    {
                        y = Tools.ToDouble(Values[i + 1]);
                        MyPoints.Add(new PointF((float)x,(float)y));
                        i += 2;
                    }
                    else
                    {
                        break;
                    }

                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Relative stays false, so the single point is taken as absolute.
        /// </summary>
        public SVGMoveElement(double NewX,double NewY)
        {
            MyPoints.Add(new PointF((float)NewX, (float)NewY));
        }

        public bool Relative { get { return MyRelative; } }

        public SVGElementTypes Type { get { return SVGElementTypes.Move; } }

        public int Count { get { return MyPoints.Count; } }

        public PointF this[int Index] { get { return MyPoints[Index]; } }
    }
}
