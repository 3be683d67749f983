/*
 * Holds the points of one SVG lineto command as float pairs with a relative flag; the list
 * constructor parses command text, and the other constructor takes a single absolute point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGLineElement : ISVGElement
    {
        private bool MyRelative;
        private List<PointF> MyPoints = new List<PointF>();

        /// <summary>
        /// Values[0] is the command letter, and lowercase means relative. Pairs are read while both
        /// numbers exist, so ["L","0","0","10"] gives (0,0) and drops the lone "10", and a bare
        /// letter gives Count 0.
        /// </summary>
        public SVGLineElement(List<string> Values)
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
        /// MyRelative keeps its default false, so the point is absolute.
        /// </summary>
        public SVGLineElement(double NewX,double NewY)
        {
            MyPoints.Add(new PointF((float)NewX, (float)NewY));
        }

        public bool Relative { get { return MyRelative; } }

        public SVGElementTypes Type { get { return SVGElementTypes.Line; } }

        public int Count { get { return MyPoints.Count; } }

        public PointF this[int Index] { get { return MyPoints[Index]; } }

    }
}
