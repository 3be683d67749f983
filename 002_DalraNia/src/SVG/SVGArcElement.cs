/*
 * Holds a parsed SVG path arc command (A or a). Each ArcPart stores one segment's radii, x-axis
 * rotation, large-arc and sweep flags, and end point. SVGArcElement keeps the list of segments
 * together with a relative flag. The token constructor reads the command letter and then consumes
 * parameters seven at a time.
 */
using System;
using System.Collections.Generic;
using ZalneMex;

namespace DalraNia.SVG {
    struct ArcPart {
        double MyX;
        double MyY;
        double MyRX;
        double MyRY;
        double MyRotation;
        bool MyLargeArc;
        bool MySweep;

        public ArcPart(double NewX, double NewY, double NewRX, double NewRY, double NewRotation, bool NewLargeArc, bool NewSweep) {
            MyX = NewX;
            MyY = NewY;
            MyRX = NewRX;
            MyRY = NewRY;
            MyRotation = NewRotation;
            MyLargeArc = NewLargeArc;
            MySweep = NewSweep;
        }

        /// <summary>
        /// Reads seven tokens from StartIndex in the SVG arc order rx, ry, rotation, large-arc
        /// flag, sweep flag, x, y. A flag is true only when its token converts to 1.
        /// </summary>
        public ArcPart(List<string> Values, int StartIndex) {
            MyRX = Tools.ToDouble(Values[StartIndex]);
            MyRY = Tools.ToDouble(Values[StartIndex+1]);
            MyRotation = Tools.ToDouble(Values[StartIndex + 2]);
            MyLargeArc = Tools.ToInt(Values[StartIndex + 3]) == 1;
            MySweep = Tools.ToInt(Values[StartIndex + 4]) == 1;
            MyX = Tools.ToDouble(Values[StartIndex+5]);
            MyY = Tools.ToDouble(Values[StartIndex+6]);
        }

        public double X {
            get {
                return MyX;
            }
        }
        public double Y {
            get {
                return MyY;
            }
        }
        public double RX {
            get {
                return MyRX;
            }
        }

        public double RY {
            get {
                return MyRY;
            }
        }

        public double Rotation {
            get {
                return MyRotation;
            }
        }

        public bool LargeArc {
            get {
                return MyLargeArc;
            }
        }
        public bool Sweep {
            get {
                return MySweep;
            }
        }
    }
    class SVGArcElement:ISVGElement {
        private bool MyRelative;
        private List<ArcPart> MyParts = new List<ArcPart>();

        /// <summary>
        /// Builds a single segment; Relative keeps its default of false, so the point is absolute.
        /// </summary>
        public SVGArcElement(double NewX, double NewY, double NewRX, double NewRY, double NewRotation, bool NewLargeArc, bool NewSweep) {
            MyParts.Add(new ArcPart(NewX,NewY,NewRX,NewRY,NewRotation,NewLargeArc,NewSweep));
        }

        /// <summary>
        /// Values[0] is the command token, and a lowercase letter marks relative coordinates. The
        /// loop bound keeps StartIndex + 6 inside the list. With 15 tokens, parts start at 1 and 8.
        /// With 13 tokens, only the part at 1 is read and the last five tokens are ignored.
        /// </summary>
        public SVGArcElement(List<string> Values) {
            MyRelative = char.IsLower(Values[0][0]);
            for (int Count = 1; Count < Values.Count-6; Count += 7) {
                MyParts.Add(new ArcPart(Values, Count));
            }
        }

        public bool Relative {
            get {
                return MyRelative;
            }
        }
        
        public SVGElementTypes Type {
            get {
                return SVGElementTypes.Arc;
            }
        }

        public int Count {
            get {
                return MyParts.Count;
            }
        }

        public ArcPart this[int Index] {
            get {
                return MyParts[Index];
            }
        }
    }
}
