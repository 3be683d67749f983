/*
 * Holds one arc segment of a shape path: a bounding box given by left, top, width and height, plus
 * start and sweep angles, tagged Arc through Type.
 */
using System;

namespace DalraNia.Animation {
    internal struct ShapeArc : ShapeElement {
        public double Left;
        public double Top;
        public double Width;
        public double Height;
        public double StartAngle;
        public double SweepAngle;

        public ShapeArc(double NewLeft, double NewTop, double NewWidth, double NewHeight, double NewStartAngle, double NewSweepAngle) {
            Left = NewLeft;
            Top = NewTop;
            Width = NewWidth;
            Height = NewHeight;
            StartAngle = NewStartAngle;
            SweepAngle = NewSweepAngle;
        }

        public ShapeElementTypes Type {
            get { return ShapeElementTypes.Arc; }
        }
    }
}
