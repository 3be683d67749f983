/*
 * Holds one SVG horizontal-line command: a single x value and whether it is relative.
 */
using System;
using System.Collections.Generic;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGHLineElement : ISVGElement
    {
        private double MyX;
        private bool MyRelative;

        /// <summary>
        /// Only Values[1] is read; with just the command letter X stays 0, and any further numbers
        /// are ignored.
        /// </summary>
        public SVGHLineElement(List<string> Values)
        {
            MyRelative = Char.IsLower(Values[0][0]);

            if (Values.Count > 1)
            {
                MyX = Tools.ToDouble(Values[1]);
            }
        }

        public SVGHLineElement(double NewX)
        {
            MyX = NewX;
        }

        public bool Relative { get { return MyRelative; } }

        public SVGElementTypes Type { get { return SVGElementTypes.HLine; } }

        public double X { get { return MyX; } }

    }
}
