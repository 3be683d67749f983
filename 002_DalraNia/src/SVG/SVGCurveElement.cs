/*
 * Holds one curve segment of an SVG path as a list of float points plus relative and shorthand
 * flags; the constructors fill the list and the ISVGElement members expose it read-only by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGCurveElement : ISVGElement
    {
        private bool MyRelative;
        private bool MyShort;
        private List<PointF> MyPoints = new List<PointF>();

        /// <summary>
        /// Points are stored as first control point, second control point, then end point, so index
        /// 2 is where the curve ends; Relative keeps its default false here.
        /// </summary>
        public SVGCurveElement(double NewX, double NewY, double NewX1, double NewY1, double NewX2, double NewY2)
        {            
            MyPoints.Add(new PointF((float)NewX1 , (float)NewY1)); 
            MyPoints.Add(new PointF((float)NewX2 , (float)NewY2));
            MyPoints.Add(new PointF((float)NewX, (float)NewY));
        }

        public bool IsShorthand { get { return MyShort; } }

        /// <summary>
        /// Values[0] is the command letter, and lowercase means relative; the numbers that follow
        /// are read in x,y pairs, so ["c","1","2","3"] adds only (1,2) and drops the unpaired "3".
        /// </summary>
        public SVGCurveElement(List<string> Values,bool NewShort)
        {
            MyShort = NewShort;
            MyRelative = Char.IsLower(Values[0][0]);
            for (int i = 1; i < Values.Count - 1; i += 2)
            {
                MyPoints.Add(new PointF((float)Tools.ToDouble(Values[i]), (float)Tools.ToDouble(Values[i + 1])));
            }
        }

        /// <summary>
        /// Parses the same way as the constructor above but leaves IsShorthand false.
        /// </summary>
        public SVGCurveElement(List<string> Values)
        {
            MyRelative = Char.IsLower(Values[0][0]);
            for (int i = 1; i < Values.Count - 1; i += 2)
            {
                MyPoints.Add(new PointF((float)Tools.ToDouble(Values[i]), (float)Tools.ToDouble(Values[i + 1])));
            }
        }

        #region ISVGElement Members

        public bool Relative { get { return MyRelative; } }

        public SVGElementTypes Type { get { return SVGElementTypes.Curve; } }

        public int Count { get { return MyPoints.Count; } }

        public PointF this[int Index] { get { return MyPoints[Index]; } }
        #endregion
    }
}
