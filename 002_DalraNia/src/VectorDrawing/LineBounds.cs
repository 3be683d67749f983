/*
 * Represents one straight segment as a strip 8 units wide for hit tests, and checks whether a
 * probe segment crosses the segment itself. The constructor offsets both ends 4 units at a right
 * angle to the angle Tools.GetAngleRad gives. When the ends coincide, the corners stay at (0,0)
 * and both tests return false.
 */
using System;
using System.Drawing;
using ZalneMex;

namespace DalraNia.VectorDrawing
{
    class LineBounds
    {
        PointF[] Corners;
        PointF MyPointA;
        PointF MyPointB;

        public LineBounds(PointF PointA, PointF PointB)
        {
            MyPointA = PointA;
            MyPointB = PointB;

            double Rotate = Tools.GetAngleRad(PointA.X,PointA.Y,PointB.X,PointB.Y);
            int Distance = 4;
            
            float ModX = (float)(Distance * Math.Cos(Rotate + Math.PI / 2));
            float ModY = (float)(Distance * Math.Sin(Rotate + Math.PI / 2));

            Corners = new PointF[4];

            if (PointA != PointB)
            {
                Corners[0] = new PointF(PointA.X + ModX, PointA.Y + ModY);
                Corners[1] = new PointF(PointB.X + ModX, PointB.Y + ModY);
                Corners[2] = new PointF(PointB.X - ModX, PointB.Y - ModY);
                Corners[3] = new PointF(PointA.X - ModX, PointA.Y - ModY);
            }
        }

        /// <summary>
        /// The point is inside when the cross products of all four edges, in corner order, share
        /// one sign, as for any convex quadrilateral; a point exactly on an edge gives 0 and fails.
        /// Math.Sign throws ArithmeticException on NaN, which the catch turns into false.
        /// </summary>
        public bool Contains(int X, int Y)
        {
            if (Corners[0] == Corners[2]) return false;

            float d1 = (Corners[0].X - X) * (Corners[1].Y - Y) - (Corners[1].X - X) * (Corners[0].Y - Y);
            float d2 = (Corners[1].X - X) * (Corners[2].Y - Y) - (Corners[2].X - X) * (Corners[1].Y - Y);
            float d3 = (Corners[2].X - X) * (Corners[3].Y - Y) - (Corners[3].X - X) * (Corners[2].Y - Y);
            float d4 = (Corners[3].X - X) * (Corners[0].Y - Y) - (Corners[0].X - X) * (Corners[3].Y - Y);

            try
            {
                return (Math.Sign(d1) == Math.Sign(d2) && Math.Sign(d2) == Math.Sign(d3) && Math.Sign(d3) == Math.Sign(d4));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Solves for D along this segment and E along A→B, and both must lie in [0,1). Parallel
        /// segments divide by zero, giving infinity or NaN, which fail that test. InterP is the
        /// crossing point measured along A→B.
        /// </summary>
        public bool IntersectsLine(Point A, Point B,ref PointF InterP)
        {
            if (Corners[0] == Corners[2]) return false;

            float P1X=A.X;
            float P1Y=A.Y;
            float P2X=B.X;
            float P2Y=B.Y;
            float P3X=MyPointA.X;
            float P3Y=MyPointA.Y;
            float P4X=MyPointB.X;
            float P4Y=MyPointB.Y;

            float DistP1P2X=P2X-P1X;
            float DistP1P2Y=P2Y-P1Y;
            float DistP3P4X=P4X-P3X;
            float DistP3P4Y = P4Y - P3Y;

            float D = (-DistP1P2Y * (P1X - P3X) + DistP1P2X * (P1Y - P3Y)) / (-DistP3P4X * DistP1P2Y + DistP1P2X * DistP3P4Y);
            float E = (DistP3P4X * (P1Y - P3Y) - DistP3P4Y * (P1X - P3X)) / (-DistP3P4X * DistP1P2Y + DistP1P2X * DistP3P4Y);

            if (D >= 0 && D < 1 && E >= 0 && E < 1)
            {
                float X = P1X + E * DistP1P2X;
                float Y = P1Y + E * DistP1P2Y;

                InterP = new PointF(X, Y);
                return true;
            }

            return false;
        }
    }
}
