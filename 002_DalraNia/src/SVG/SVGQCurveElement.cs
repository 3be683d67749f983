/*
 * Stores one quadratic curve segment of a path as an ordered list of points, plus flags for
 * relative coordinates and the shorthand form. The numeric constructor stores the control point
 * first and the end point second. The token constructors read coordinate pairs in the order they
 * appear after the command letter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGQCurveElement : ISVGElement
    {
        List<PointF> MyPoints = new List<PointF>();
        bool MyRelative;
        bool MyShort;
        /// <summary>
        /// The control point (NewX1, NewY1) is added before the end point, so index 0 is the
        /// control point and index 1 is the end point; Relative stays false.
        /// </summary>
        public SVGQCurveElement(double NewX,double NewY,double NewX1,double NewY1)
        {
            MyPoints.Add(new PointF((float)NewX1,(float)NewY1));
            MyPoints.Add(new PointF((float)NewX, (float)NewY));
        }
        public bool IsShorthand
        {
            get { return MyShort; }
        }
        /// <summary>
        /// Values[0] is the command token, and a lowercase first letter marks relative coordinates.
        /// The loop reads pairs from index 1 and ignores an unpaired last value:
        /// ["q","1","2","3","4","5"] gives (1,2) and (3,4), then stops at I=5 because 5 is not
        /// below Count-1=5.
        /// </summary>
        public SVGQCurveElement(List<string> Values,bool NewShort)
        {
            MyShort = NewShort;
            MyRelative = char.IsLower(Values[0][0]);
            for (int I = 1; I < Values.Count - 1; I += 2)
                MyPoints.Add(new PointF((float)Tools.ToDouble(Values[I]), (float)Tools.ToDouble(Values[I + 1])));
        }
        /// <summary>
        /// Same parsing as the constructor above, except that IsShorthand is left false.
        /// </summary>
        public SVGQCurveElement(List<string> Values)
        {
            MyRelative = char.IsLower(Values[0][0]);
            for (int I = 1; I < Values.Count - 1; I += 2)
                MyPoints.Add(new PointF((float)Tools.ToDouble(Values[I]), (float)Tools.ToDouble(Values[I + 1])));
        }
        public bool Relative
        {
            get { return MyRelative; }
        }
        public SVGElementTypes Type
        {
            get { return SVGElementTypes.QCurve; }
        }
        public int Count
        {
            get { return MyPoints.Count; }
        }
        public PointF this[int Index]
        {
            get { return MyPoints[Index]; }
        }
    }
}
