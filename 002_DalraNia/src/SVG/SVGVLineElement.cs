/*
 * Holds a vertical line path command: one Y value and a flag for relative coordinates.
 */
using System;
using System.Collections.Generic;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGVLineElement : ISVGElement
    {
        double MyY;
        bool MyRelative;
        public SVGVLineElement(List<string> Values)
        {
            // A lowercase command letter marks relative coordinates. A missing value leaves Y at
            // 0.
            MyRelative = char.IsLower(Values[0][0]);
            if (Values.Count > 1)
                MyY = Tools.ToDouble(Values[1]);
        }
        /// <summary>
        /// Relative stays false for this constructor.
        /// </summary>
        public SVGVLineElement(double NewY)
        {
            MyY = NewY;
        }
        public bool Relative
        {
            get { return MyRelative; }
        }
        public SVGElementTypes Type
        {
            get { return SVGElementTypes.VLine; }
        }
        public double Y
        {
            get { return MyY; }
        }
    }
}
