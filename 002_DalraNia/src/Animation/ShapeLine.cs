/*
 * One straight path segment from (X1, Y1) to (X2, Y2); the constructor takes the start point's
 * coordinates before the end point's.
 */
using System;

namespace DalraNia.Animation {
    internal struct ShapeLine : ShapeElement {
        public double X1;
        public double X2;
        public double Y1;
        public double Y2;

        public ShapeLine(double NewX1, double NewY1, double NewX2, double NewY2) {
            X1 = NewX1;
            X2 = NewX2;
            Y1 = NewY1;
            Y2 = NewY2;
        }
        public ShapeElementTypes Type {
            get { return ShapeElementTypes.Line; }
        }
    }
}
