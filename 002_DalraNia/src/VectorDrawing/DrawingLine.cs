/*
 * Models one edge of a shape as either a straight segment or a circular arc between endpoints A
 * and B. The signed Adjust value, clamped by its property to -100..100, sets how far the edge
 * bows. Refresh turns A, B and Adjust into cached data: a bounding square for the arc's circle,
 * start and sweep angles in degrees, and LineBounds strips for hit tests and crossings. Setting A,
 * B or Adjust does not update that cache, so each change must be followed by Refresh. Scale and
 * every constructor except the parameterless one call it themselves. ToXml and the XmlNode
 * constructor use the same attributes.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex;

namespace DalraNia.VectorDrawing
{
    class DrawingLine
    {
        private PointF MyA;
        private PointF MyB;
        /// <summary>
        /// Signed bow amount. Its magnitude times 1.8 is the sweep in degrees, so 100 is a half
        /// circle and 0 is a straight line; the sign picks the side of the chord.
        /// </summary>
        private int MyAdjust;

        /// <summary>
        /// Set by Refresh in degrees. For a negative Adjust the start moves to the far end and the
        /// sweep is negative.
        /// </summary>
        private float MyStartAngle;
        private float MySweepAngle;
        /// <summary>
        /// Square around the arc's whole circle, with side twice the radius. It is zero-sized at
        /// the chord midpoint when Adjust is 0.
        /// </summary>
        private RectangleF MyArcBounds=new RectangleF();

        /// <summary>
        /// Hit-test strips built by Refresh: five chords along the arc when |Adjust| &gt; 2,
        /// otherwise one strip from A to B. It is null until Refresh runs, as after the
        /// parameterless constructor.
        /// </summary>
        private LineBounds[] LineB;
        public DrawingLine()
        {
        }

        public DrawingLine(XmlNode N)
        {
            // A missing attribute leaves its default: adjust 0, or a point at (0,0). The field is
            // set directly, so an adjust outside -100..100 is not clamped here, and
            // Convert.ToInt32 throws on text that is not an integer.
            if (N.Attributes["adjust"] != null)
            {
                MyAdjust = Convert.ToInt32(N.Attributes["adjust"].Value);
            }
            if( N.Attributes["x1"]!=null && N.Attributes["y1"]!=null)
            {
                MyA = new PointF((float)Tools.ToDouble(N.Attributes["x1"].Value), (float)Tools.ToDouble(N.Attributes["y1"].Value));
            }
            if (N.Attributes["x2"] != null && N.Attributes["y2"] != null)
            {
                MyB = new PointF((float)Tools.ToDouble(N.Attributes["x2"].Value), (float)Tools.ToDouble(N.Attributes["y2"].Value));
            }
            this.Refresh();
        }

        public DrawingLine(PointF NewA, PointF NewB) : this(NewA, NewB, 0)
        {
        }

        public DrawingLine(PointF NewA, PointF NewB,int NewAdjust)
        {
            MyA = NewA;
            MyB = NewB;
            MyAdjust = NewAdjust;
            this.Refresh();
        }

        /// <summary>
        /// Derives Adjust from a point Mid on the wanted arc. For A=(0,0), B=(10,0) and Mid=(5,5),
        /// the centre is (5,0), the radius 5 and the chord 10, so S = 2·asin(5/5) = π and Adjust =
        /// 100. Adjust stays 0 when Mid is on the chord line, the radius is 0, or the chord is 4
        /// units or shorter.
        /// </summary>
        public DrawingLine(PointF NewA, PointF Mid, PointF NewB)
        {
            MyA = NewA;
            MyB = NewB;
            
            double D=Tools.GetDistToLine(Mid.X,Mid.Y,NewA,NewB);

            if (D != 0)
            {
                PointF Center = CircleCenter(NewA,Mid,NewB);
                
                double R=Math.Sqrt((NewA.X-Center.X)*(NewA.X-Center.X)+(NewA.Y-Center.Y)*(NewA.Y-Center.Y));

                if (R > 0)
                {
                    double L=Math.Sqrt((NewA.X-NewB.X)*(NewA.X-NewB.X)+(NewA.Y-NewB.Y)*(NewA.Y-NewB.Y));

                    if (L > 4)
                    {
                       // Central angle of the chord. asin never exceeds π/2, so S is at most π and
                       // only the minor arc can be expressed.
                       double S=2*Math.Asin((L / 2) / R);

                       MyAdjust = (int)Math.Round(S / (Math.PI) * 100);

                       // The sign of D, the side of A→B that Mid lies on, becomes the sign of
                       // Adjust.
                       if (D < 0) MyAdjust = -MyAdjust;

                       if (MyAdjust > 100) MyAdjust = 100;
                       else if (MyAdjust < -100) MyAdjust = -100;

                       // Bows of ±4 or less snap to a straight line.
                       if (MyAdjust <= 4 && MyAdjust >= -4) MyAdjust = 0;
                    }
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Returns the centre of the circle through A, B and C. For A=(0,0), B=(5,5), C=(10,0):
        /// bx=5, by=5, cx=10, cy=0, d=−100, b2=50 and c2=100, so the centre is ((0−500)/−100,
        /// (500−500)/−100) = (5,0).
        /// </summary>
        private PointF CircleCenter(PointF A, PointF B, PointF C)
        {
            float x1 = B.Y - A.Y;
            float x2 = B.X - A.X;

            float y1 = C.Y - B.Y;
            float y2 = C.X - B.X;

            PointF P=new PointF(0,0);

            // Circumcentre computed relative to A. The distance check above excludes points that
            // lie on one line, so the determinant d is not zero.
            double bx = x2, by = x1, cx = x2 + y2, cy = x1 + y1;
            double d = 2 * (bx * cy - by * cx);
            double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;

            P.X = (float)(A.X + (cy * b2 - by * c2) / d);
            P.Y = (float)(A.Y + (bx * c2 - cx * b2) / d);

            return P;
        }

        /// <summary>
        /// For an arc, samples the circle every 0.1 radian across the sweep and keeps the extreme
        /// sampled points, so the box comes only from the samples and the exact end angle is not
        /// among them. A straight line gives the box spanned by its two endpoints.
        /// </summary>
        public RectangleF GetBounds()
        {
            float Left=0;
            float Top=0;
            float Right=0;
            float Bottom=0;

            if (MyAdjust != 0)
            {
                double Start=Math.PI*(GetStartAngle()/180);
                double Sweep=Math.PI*(GetSweepAngle()/180);

                double Step=0.1;

                double r = (double)MyArcBounds.Width / 2;
                double ox = MyArcBounds.Left + (double)MyArcBounds.Width / 2;
                double oy = MyArcBounds.Top + (double)MyArcBounds.Height / 2;

                float x;
                float y;

                bool First = true;

                // A negative sweep becomes the same arc walked forward, so the loop can step
                // upward.
                if (Sweep < 0)
                {
                    Start += Sweep;
                    Sweep = -Sweep;
                }

                for(double a=Start;a<Start+Sweep;a+=Step)
                {
                   x = (float)(ox + r * Math.Cos(a));
                   y = (float)(oy + r * Math.Sin(a));

                   if (First)
                   {
                       Left = x;
                       Top = y;

                       Right = x;
                       Bottom = y;

                       First = false;
                   }
                   else
                   {
                       if (x < Left) Left = x;
                       if (y < Top) Top = y;

                       if (x > Right) Right = x;
                       if (y > Bottom) Bottom = y;
                   }
                }
            
            }
            else
            {
                if (MyA.X > MyB.X)
                {
                    Left = MyB.X;
                    Right = MyA.X;
                }
                else
                {
                    Left = MyA.X;
                    Right = MyB.X;
                }

                if (MyA.Y > MyB.Y)
                {
                    Top = MyB.Y;
                    Bottom = MyA.Y;
                }
                else
                {
                    Top = MyA.Y;
                    Bottom = MyB.Y;
                }
            }

            return new RectangleF(Left, Top, Right - Left, Bottom - Top);
        }

        /// <summary>
        /// Scales both endpoints about the origin. Adjust is kept, so with unequal factors an arc
        /// stays circular rather than stretching.
        /// </summary>
        public void Scale(double ScaleX, double ScaleY)
        {
            MyA.X = (float)(MyA.X * ScaleX);
            MyA.Y = (float)(MyA.Y * ScaleY);
            MyB.X = (float)(MyB.X * ScaleX);
            MyB.Y = (float)(MyB.Y * ScaleY);
            this.Refresh();
        }

        /// <summary>
        /// Exact float comparison of both endpoints and Adjust, with no tolerance.
        /// </summary>
        public bool Match(DrawingLine NewLine)
        {
            if (this.Adjust != NewLine.Adjust || this.A != NewLine.A || this.B != NewLine.B) return false;
            return true;
        }

        public DrawingLine Duplicate()
        {
            // Building through the constructor recomputes the cached arc data for the copy.
            return new DrawingLine(new PointF(MyA.X, MyA.Y), new PointF(MyB.X, MyB.Y), MyAdjust);
        }

        public RectangleF GetArcBounds()
        {
            return MyArcBounds;
        }

        public float GetStartAngle()
        {
            return MyStartAngle;
        }

        public float GetSweepAngle()
        {
            return MySweepAngle;
        }

        public int Adjust
        {
            get { return MyAdjust; }
            // Clamps to -100..100 but does not call Refresh; callers do that, as
            // DrawingShape.SetProperty does.
            set 
            {
                if (value < -100) value = -100;
                else if (value > 100) value = 100;
                MyAdjust = value; 
            }
        }

        public PointF A
        {
            get { return MyA; }
            // Like Adjust, these setters leave the cached arc and strips stale until Refresh is
            // called.
            set { MyA = value; }
        }

        public PointF B
        {
            get { return MyB; }
            set { MyB = value; }
        }

        public bool AContains(int X, int Y)
        {
            // True inside an open 8×8 square centred on A; a point exactly 4 units off on either
            // axis is outside.
            return X > MyA.X - 4 && X < MyA.X + 4 && Y > MyA.Y - 4 && Y < MyA.Y + 4;
        }

        public bool BContains(int X, int Y)
        {
            return X > MyB.X - 4 && X < MyB.X + 4 && Y > MyB.Y - 4 && Y < MyB.Y + 4;
        }

        public bool Contains(int X, int Y)
        {
            // Tests only the strips built by Refresh; with none built, the line is never hit.
            if (LineB != null)
            {
                for (int i = 0; i < LineB.Length; i++)
                {
                    if (LineB[i].Contains(X, Y)) return true;
                }
            }

            return false;
        }

        public bool Intersects(Point A, Point B, ref PointF InterP)
        {
            // A zero-length probe is rejected. Otherwise the first strip crossed reports true and
            // leaves its crossing point in InterP.
            if (LineB != null && A!=B)
            {
                for (int i = 0; i < LineB.Length; i++)
                {
                    if (LineB[i].IntersectsLine(A,B,ref InterP)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Derives the circle from the chord. With half-chord h and sweep Theta, the centre sits
        /// h/tan(Theta/2) from the midpoint, at a right angle to the angle Tools.GetAngleRad gives
        /// for A and B, and the radius is h/sin(Theta/2). For A=(0,0), B=(10,0) and Adjust=50,
        /// Theta=π/2, giving a centre offset of 5 and a radius of about 7.07. Adjust=100 gives an
        /// offset near 0 and radius 5, a half circle around the midpoint.
        /// </summary>
        public void Refresh()
        {
            double AngleRad = Tools.GetAngleRad(A.X, A.Y, B.X, B.Y);
            double DistAB = Math.Sqrt((B.X - A.X) * (B.X - A.X) + (B.Y - A.Y) * (B.Y - A.Y));
            
            double Theta = Math.PI*(Math.Abs(Adjust)/100.0);

            double TanA = Math.Tan(Theta * 0.5);
            double SinA = Math.Sin(Theta * 0.5);


            double CircleRadiusTan = Math.Abs(DistAB / 2) / TanA;
            double CircleRadiusSin = Math.Abs(DistAB / 2) / SinA;

            // At Adjust 0 both divisions above are by zero, which in double arithmetic gives
            // infinity or NaN instead of throwing. Zeroing them collapses the arc data onto the
            // chord midpoint.
            if (TanA == 0)
            {
                CircleRadiusTan = 0;
            }
            if (SinA == 0)
            {
                CircleRadiusSin = 0;
            }

            PointF Mid = new PointF((B.X + A.X) * 0.5F, (B.Y + A.Y) * 0.5F);
            double HelpAngle = Math.PI / 2;

            // A negative Adjust puts the centre on the other side of the chord.
            if (Adjust < 0) HelpAngle = -HelpAngle;

            double X = Mid.X + CircleRadiusTan * Math.Cos(AngleRad + HelpAngle);
            double Y = Mid.Y + CircleRadiusTan * Math.Sin(AngleRad + HelpAngle);

            double StartAngle = AngleRad - HelpAngle-Theta / 2;

            MyStartAngle=(float)(StartAngle / Math.PI * 180);
            MySweepAngle = (float)(Theta / Math.PI * 180);

            if (Adjust < 0)
            {
                MyStartAngle += MySweepAngle;
                MySweepAngle = -MySweepAngle;
            }

            MyArcBounds = new RectangleF((float)(X - CircleRadiusSin), (float)(Y - CircleRadiusSin),
                (float)(CircleRadiusSin * 2), (float)(CircleRadiusSin * 2));

            // Arcs with |Adjust| above 2 are covered by five chords spanning Theta/5 each, and
            // flatter ones by the segment A–B. Each chord's second end passes through a Point, so
            // its coordinates are truncated to whole numbers.
            if (Adjust < -2 || Adjust > 2)
            {
                LineB = new LineBounds[5];

                for (int i = 0; i < 5;i++)
                {
                    double a = StartAngle + i * 0.2 * Theta;
                    double b = StartAngle + (i + 1) * 0.2 * Theta;

                    LineB[i]=new LineBounds(
                        new PointF((float)(X+CircleRadiusSin * Math.Cos(a)), (float)(Y+CircleRadiusSin * Math.Sin(a))),
                        new Point((int)(X+CircleRadiusSin * Math.Cos(b)), (int)(Y+CircleRadiusSin * Math.Sin(b))));
                }
            }
            else
            {
                LineB = new LineBounds[1];
                LineB[0] = new LineBounds(A, B);
            }
            
            
        }

        public string ToXml()
        {
            StringBuilder S = new StringBuilder();
            
            // adjust is written only when non-zero, and the XmlNode constructor reads a missing
            // one back as 0.
            if (Adjust != 0)
            {
                S.Append("\t\t\t\t<Line x1=\"" + Tools.ToDoubleOrInt(A.X) + "\" y1=\"" + Tools.ToDoubleOrInt(A.Y) +
                    "\" x2=\"" + Tools.ToDoubleOrInt(B.X) + "\" y2=\"" + Tools.ToDoubleOrInt(B.Y) + "\" adjust=\"" + Adjust + "\" />" + "\r\n");
            }
            else
            {
                S.Append("\t\t\t\t<Line x1=\"" + Tools.ToDoubleOrInt(A.X) + "\" y1=\"" + Tools.ToDoubleOrInt(A.Y) +
                    "\" x2=\"" + Tools.ToDoubleOrInt(B.X) + "\" y2=\"" + Tools.ToDoubleOrInt(B.Y) + "\" />" + "\r\n");

            }
            return S.ToString();
        }


    }
}
