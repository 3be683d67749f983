/*
 * Keeps an ordered list of DrawingLine edges forming one path. IsClosed is true here, so the
 * editing methods keep each line's B joined to the next line's A and the last line's B joined to
 * the first line's A. SetA, SetB, Remove and AddPointToLine move the neighbouring endpoint too,
 * and call Refresh on every line they change so cached arc data stays current. Move, ScalePoints,
 * Rotate and the flips treat their new value as a target and apply only the difference from the
 * stored value. Contains hit-tests handles, edges and fill, and SetProperty and GetProperty expose
 * A, B and Adjust by line index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex;
using ZalneMex.Render;

namespace DalraNia.VectorDrawing
{
    class DrawingShape:IDrawingShape,ZalneMex.IUndoIndexedProperties
    {
        /// <summary>
        /// Edges in path order. The position in this list is the index used by SetA, SetB, Contains
        /// and the property methods.
        /// </summary>
        protected List<DrawingLine> MyLines=new List<DrawingLine>();
        /// <summary>
        /// These hold the last values given to Move, Rotate and ScalePoints, and each setter
        /// applies only the change from the stored value.
        /// </summary>
        private Point MyMove=new Point(0,0);
        private float MyRotate=0;
        private Size MyScale=new Size(0,0);
        /// <summary>
        /// Current flip state; each change of it mirrors the points once.
        /// </summary>
        private bool MyFlipV=false;
        private bool MyFlipH = false;

        public DrawingShape()
        {
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so Close and later edits change the
        /// caller's list.
        /// </summary>
        public DrawingShape(List<DrawingLine> NewLines)
        {
            MyLines = NewLines;
            Close();
        }

        /// <summary>
        /// Reads each child Line element in order and skips other children. Unlike the list
        /// constructor, it does not call Close.
        /// </summary>
        public DrawingShape(System.Xml.XmlNode N)
        {
            XmlNode cNode = null;

            for (cNode = N.FirstChild; cNode != null; cNode = cNode.NextSibling )
            {
                if (cNode.Name == "Line")
                {
                    MyLines.Add(new DrawingLine(cNode));
                }
            }
        }

        public virtual bool IsClosed
        {
            get { return true; }

        }

        /// <summary>
        /// Joins the end of the last line to the start of the first. If they lie within 4 units on
        /// both axes, the last B is snapped onto the first A; otherwise a straight closing line is
        /// appended. An empty shape is left as is.
        /// </summary>
        public virtual void Close()
        {
            if (MyLines.Count > 0)
            {
                PointF A = MyLines[MyLines.Count - 1].B;
                PointF B = MyLines[0].A;

                if (A.X < B.X + 4 && A.X > B.X - 4 && A.Y < B.Y + 4 && A.Y > B.Y - 4)
                {
                    MyLines[MyLines.Count - 1].B = B;
                    MyLines[MyLines.Count - 1].Refresh();
                }
                else
                {
                    DrawingLine newLine = new DrawingLine(A, B, 0);
                    MyLines.Add(newLine);
                }
            }
        }

        /// <summary>
        /// Unions the boxes of all lines, starting from the first; with no lines the result is an
        /// empty rectangle at (0,0). For example, (0,0,10,10) joined with (-5,2,20,3) first widens
        /// to Right 15, then moves Left to -5, giving (-5,0,20,10).
        /// </summary>
        public RectangleF GetBounds()
        {
            RectangleF Result=new RectangleF();

            if( MyLines.Count>0) Result=MyLines[0].GetBounds();

            for (int i = 1; i < MyLines.Count;i++)
            {
                RectangleF Bounds2 = MyLines[i].GetBounds();

                if (Bounds2.Right > Result.Right)
                {
                    Result.Width += Bounds2.Right - Result.Right;
                }

                if (Bounds2.Bottom > Result.Bottom)
                {
                    Result.Height += Bounds2.Bottom - Result.Bottom;
                }

                if (Bounds2.Left < Result.Left)
                {
                    Result.Width += Result.Left - Bounds2.Left;
                    Result.X = Bounds2.Left;
                }

                if (Bounds2.Top < Result.Top)
                {
                    Result.Height += Result.Top - Bounds2.Top;
                    Result.Y = Bounds2.Top;
                }
            }
            return Result;
        }

        /// <summary>
        /// Scales each line about the origin, not about the shape's bounds.
        /// </summary>
        public void Scale(double ScaleX, double ScaleY)
        {
            for (int i = 0; i < MyLines.Count; i++)
            {
                MyLines[i].Scale(ScaleX, ScaleY);
            }
        }

        /// <summary>
        /// Shapes match only with the same IsClosed, the same line count and each line matching
        /// exactly at the same index.
        /// </summary>
        public bool Match(IDrawingShape NewShape)
        {
            if (NewShape.IsClosed != this.IsClosed) return false;

            if( MyLines.Count!=NewShape.Count) return false;

            for (int i = 0; i < MyLines.Count; i++)
            {
                if (!MyLines[i].Match(NewShape[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Copies each line into a plain DrawingShape without calling Close, so the copy has the
        /// same edges.
        /// </summary>
        public virtual IDrawingShape Duplicate()
        {
            DrawingShape Result = new DrawingShape();

            for (int i = 0; i < MyLines.Count; i++)
            {
                Result.Add(MyLines[i].Duplicate());
            }
            return Result;
        }

        public DrawingLine this[int Index]
        {
            get { return MyLines[Index]; }
        }

        public void Add(DrawingLine NewLine)
        {
            MyLines.Add(NewLine);
        }

        public void Add(Point NewA, Point NewB)
        {
            MyLines.Add(new DrawingLine(NewA, NewB, 0));
        }

        public void Remove(int Index)
        {
            if (MyLines.Count > 2)
            {
                if (Index > 0 && Index < MyLines.Count-1)
                {
                    MyLines[Index - 1].B = MyLines[Index + 1].A;
                    MyLines[Index - 1].Refresh();
                }
                else if (Index == 0 && IsClosed)
                {
                    MyLines[MyLines.Count - 1].B = MyLines[1].A;
                    MyLines[MyLines.Count - 1].Refresh();
                }
                else if (Index == MyLines.Count - 1 && IsClosed)
                {
                    MyLines[Index - 1].B = MyLines[0].A;
                    MyLines[Index - 1].Refresh();
                }
            }

            MyLines.RemoveAt(Index);
        }

        /// <summary>
        /// Splits line Index at its middle: the chord midpoint for a straight line, or the point at
        /// the middle angle of the arc on its circle. Both halves get Adjust/2, and since the sweep
        /// grows with Adjust, each half covers half the angle on the same circle, apart from
        /// integer truncation (5 gives 2 and 2). Indexes out of range do nothing.
        /// </summary>
        public void AddPointToLine(int Index)
        {
            if (MyLines.Count > 0 && Index > -1 && Index < MyLines.Count)
            {
                DrawingLine l = MyLines[Index];

                PointF Mid;

                if (l.Adjust != 0)
                {
                    RectangleF B = l.GetArcBounds();
                    float Start = l.GetStartAngle();
                    float Sweep = l.GetSweepAngle();

                    float MidA = Start + Sweep / 2;

                    PointF Center = new PointF(B.Left + B.Width / 2, B.Top + B.Height / 2);
                    float r = B.Width / 2;

                    MidA = (float)(Math.PI * (MidA / 180F));

                    Mid = new PointF(Center.X + r * (float)Math.Cos(MidA), Center.Y + r * (float)Math.Sin(MidA));
                }
                else
                {
                    PointF b = l.B;
                    Mid = new PointF((b.X + l.A.X) / 2, (l.B.Y + l.A.Y) / 2);
                }

                // n takes l.B before l is shortened, so the new line ends where the old one did.
                DrawingLine n = new DrawingLine(Mid, l.B, l.Adjust / 2);
                l.B = n.A;
                l.Adjust = l.Adjust / 2;

                MyLines.Insert(Index + 1, n);

                // l was changed through its setters, so its cache must be rebuilt; n refreshed
                // itself in its constructor.
                l.Refresh();
            }
        }

        public int Count
        {
            get { return MyLines.Count; }
        }

        /// <summary>
        /// Moves the start of line Index and the end of the line before it, wrapping to the last
        /// line for index 0 on a closed shape, so the joint moves as one point.
        /// </summary>
        public void SetA(int Index, PointF NewPoint)
        {
            MyLines[Index].A = NewPoint;
            MyLines[Index].Refresh();

            if (Index > 0)
            {
                MyLines[Index - 1].B = NewPoint;
                MyLines[Index - 1].Refresh();
            }
            else if (IsClosed)
            {
                MyLines[MyLines.Count - 1].B = NewPoint;
                MyLines[MyLines.Count - 1].Refresh();
            }
        }

        public void SetB(int Index, PointF NewPoint)
        {
            MyLines[Index].B = NewPoint;
            MyLines[Index].Refresh();

            if (Index < MyLines.Count - 1)
            {
                MyLines[Index + 1].A = NewPoint;
                MyLines[Index + 1].Refresh();
            }
            else if (IsClosed)
            {
                MyLines[0].A = NewPoint;
                MyLines[0].Refresh();
            }
        }

        public Point Move
        {
            get 
            {
                return MyMove;
            }
            set 
            {
                // The value is an absolute offset, and only its change moves the points. Going
                // from (0,0) to (10,−5) shifts every endpoint by (10,−5), and setting (0,0) again
                // moves them back.
                int DifX = value.X - MyMove.X;
                int DifY = value.Y - MyMove.Y;

                MyMove = value;

                for (int i = 0; i < MyLines.Count; i++)
                {
                    MyLines[i].A = new PointF(MyLines[i].A.X + DifX, MyLines[i].A.Y + DifY);
                    MyLines[i].B = new PointF(MyLines[i].B.X + DifX, MyLines[i].B.Y + DifY);
                    MyLines[i].Refresh();
                }
            }
        }

        public Size ScalePoints
        {
            get
            { 
                return MyScale;
            }
            set
            {
                // The change from the stored size is added to the current bounds, and points are
                // scaled about the bounds' top-left corner. With bounds 100 wide, a stored width
                // of 0 and a new width of 20, ScaleX = 120/100 = 1.2. A change giving a factor of
                // 0 or below is rejected, and the stored size is kept.
                int DifW = value.Width - MyScale.Width;
                int DifH = value.Height - MyScale.Height;
                RectangleF B = GetBounds();

                float ScaleX=(B.Width + DifW) / B.Width;
                float ScaleY=(B.Height + DifH) / B.Height;

                if (ScaleX > 0 && ScaleY > 0)
                {
                    MyScale = value;

                    for (int i = 0; i < MyLines.Count; i++)
                    {
                        MyLines[i].A = new PointF(B.Left + (MyLines[i].A.X - B.Left) * ScaleX, B.Top + (MyLines[i].A.Y - B.Top) * ScaleY);
                        MyLines[i].B = new PointF(B.Left + (MyLines[i].B.X - B.Left) * ScaleX, B.Top + (MyLines[i].B.Y - B.Top) * ScaleY);
                        MyLines[i].Refresh();
                    }
                }
            }
        }

        public float Rotate
        {
            get { return MyRotate; }
            set 
            {
                // Rotates by the change from the stored angle about the centre of the current
                // bounds through RenderMatrix.RotateAt. The endpoints are read back from the same
                // array passed to TransformPoints.
                float DifRotate = value - MyRotate;

                MyRotate = value;

                RenderMatrix m = new RenderMatrix();
                RectangleF B = GetBounds();

                PointF Center = new PointF(B.Left + B.Width / 2, B.Top + B.Height / 2);

                m.RotateAt(DifRotate,Center);

                PointF[] P;

                for (int i = 0; i < MyLines.Count; i++)
                {
                    PointF[] N = new PointF[2];

                    N[0] = MyLines[i].A;
                    N[1] = MyLines[i].B;

                    P = N;

                    m.TransformPoints(P);

                    MyLines[i].A = P[0];
                    MyLines[i].B = P[1];
                    MyLines[i].Refresh();
                }
            }
        }

        public bool FlipV
        {
            get { return MyFlipV; }
            set 
            {
                // Mirrors each Y within the bounds as Top + Bottom − y, only when the state
                // changes; with Top 0 and Bottom 10, y = 2 becomes 8. Adjust is left unchanged.
                if (MyFlipV != value)
                {
                    MyFlipV = value;

                    RectangleF B = GetBounds();

                    for (int i = 0; i < MyLines.Count; i++)
                    {
                        MyLines[i].A = new PointF(MyLines[i].A.X, B.Bottom - MyLines[i].A.Y+B.Top);
                        MyLines[i].B = new PointF(MyLines[i].B.X, B.Bottom - MyLines[i].B.Y + B.Top);
                        MyLines[i].Refresh();
                    }
                }
            }
        }


        public bool FlipH
        {
            get { return MyFlipH; }
            set
            {
                // As FlipV, but for X: x becomes Left + Right − x.
                if (MyFlipH != value)
                {
                    MyFlipH = value;

                    RectangleF B = GetBounds();

                    for (int i = 0; i < MyLines.Count; i++)
                    {
                        MyLines[i].A = new PointF(B.Right - MyLines[i].A.X + B.Left, MyLines[i].A.Y);
                        MyLines[i].B = new PointF(B.Right - MyLines[i].B.X + B.Left, MyLines[i].B.Y);
                        MyLines[i].Refresh();
                    }
                }
            }
        }

        public void Clean()
        {
            int i;

            for (i=MyLines.Count-1; i >0; i--)
            {
                if (MyLines[i].A.X > MyLines[i].B.X - 3 &&
                    MyLines[i].A.X < MyLines[i].B.X + 3 &&
                    MyLines[i].A.Y > MyLines[i].B.Y - 3 &&
                    MyLines[i].A.Y < MyLines[i].B.Y + 3)
                {
                    MyLines[i - 1].B = MyLines[i].B;
                    MyLines[i - 1].Refresh();

                    MyLines.RemoveAt(i);
                }

            
            }

            for (i = MyLines.Count - 1; i > 0; i--)
            {
                if (MyLines[i].Adjust< 4 && MyLines[i].Adjust>-4 && MyLines[i-1].Adjust < 4 && MyLines[i - 1].Adjust > -4)
                {
                    double AngleNeg = Tools.GetAngleRad(MyLines[i].A.X, MyLines[i].A.Y, MyLines[i].B.X, MyLines[i].B.Y)+Math.PI*2;
                    double AnglePos = Tools.GetAngleRad(MyLines[i-1].A.X, MyLines[i-1].A.Y, MyLines[i-1].B.X, MyLines[i-1].B.Y) + Math.PI * 2;

                    if (AngleNeg > AnglePos - 0.15 && AngleNeg < AnglePos + 0.15)
                    {
                        MyLines[i - 1].B = MyLines[i].B;
                        MyLines[i-1].Refresh();

                        MyLines.RemoveAt(i);
                    }
                }
            }
        }

        public void LightClean(int Quality)
        {
            // Same passes as Clean with a tolerance from Quality. MaxDif is both the point
            // distance and the Adjust limit, and MaxDif/15 is the angle limit in radians. Quality
            // 100 gives 0.05, so only lines with Adjust 0 merge by angle; Quality 1 gives 5 units
            // and about 0.33 radian.
            double MaxDif = 5 * ((101 - Quality) / 100.0);

            int i;

            for (i = MyLines.Count - 1; i > 0; i--)
            {
                if (MyLines[i].A.X > MyLines[i].B.X - MaxDif &&
                    MyLines[i].A.X < MyLines[i].B.X + MaxDif &&
                    MyLines[i].A.Y > MyLines[i].B.Y - MaxDif &&
                    MyLines[i].A.Y < MyLines[i].B.Y + MaxDif)
                {
                    MyLines[i - 1].B = MyLines[i].B;
                    MyLines[i - 1].Refresh();

                    MyLines.RemoveAt(i);
                }


            }

            for (i = MyLines.Count - 1; i > 0; i--)
            {
                if (MyLines[i].Adjust < MaxDif && MyLines[i].Adjust > -MaxDif && MyLines[i - 1].Adjust < MaxDif && MyLines[i - 1].Adjust > -MaxDif)
                {
                    double AngleNeg = Tools.GetAngleRad(MyLines[i].A.X, MyLines[i].A.Y, MyLines[i].B.X, MyLines[i].B.Y) + Math.PI * 2;
                    double AnglePos = Tools.GetAngleRad(MyLines[i - 1].A.X, MyLines[i - 1].A.Y, MyLines[i - 1].B.X, MyLines[i - 1].B.Y) + Math.PI * 2;

                    if (AngleNeg > AnglePos - MaxDif/15 && AngleNeg < AnglePos + MaxDif/15)
                    {
                        MyLines[i - 1].B = MyLines[i].B;
                        MyLines[i - 1].Refresh();

                        MyLines.RemoveAt(i);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the index of the first line whose A handle, B handle or body holds the point,
        /// checked in that order for each line, with Grab naming which. A point outside the shape's
        /// bounds gives -1. Otherwise a horizontal probe across the bounds at height Y counts
        /// crossings left of X, and an odd count on a closed shape means inside, returned as Fill
        /// with index 0.
        /// </summary>
        public int Contains(int X, int Y, out LineGrabs Grab)
        {
            Grab = LineGrabs.None;

            RectangleF B=GetBounds();

            if (MyLines.Count > 0 && X >= B.X && Y >= B.Y && X <=B.Right && Y <= B.Bottom)
            {
                int i;

                for(i=0; i<MyLines.Count;i++)
                {
                    if (MyLines[i].AContains(X, Y))
                    {
                        Grab=LineGrabs.A;
                        return i;
                    }
                    if (MyLines[i].BContains(X,Y))
                    {
                        Grab = LineGrabs.B;
                        return i;
                    }
                    if (MyLines[i].Contains(X,Y))
                    {
                        Grab = LineGrabs.Line;
                        return i;
                    }
                }

                // Contains Fill?

                Point A = new Point((int)B.Left-1, Y);
                Point Bb = new Point((int)B.Right+1, Y);

                PointF P=new PointF();
                List<float> Inters = new List<float>();

                // LineBounds accepts the segment parameter in [0,1), so a vertex shared by two
                // lines is counted once.
                for (i = 0; i < MyLines.Count; i++)
                {
                    if (MyLines[i].Intersects(A, Bb, ref P)) if (P.X<X) Inters.Add(P.X);
                }

                if (IsClosed && Inters.Count % 2 == 1)
                {
                    Grab = LineGrabs.Fill;
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Wraps the lines' own XML in a Shape element, one tab shallower than the Line elements.
        /// </summary>
        public virtual string ToXml()
        {
            StringBuilder S = new StringBuilder();
            
            S.Append("\t\t\t<Shape>" + "\r\n");

            for (int i = 0; i < MyLines.Count;i++ )
            {
                S.Append(MyLines[i].ToXml());
            }
            S.Append("\t\t\t</Shape>" + "\r\n");

            return S.ToString();
        }

        /// <summary>
        /// A and B go through SetA and SetB so neighbouring endpoints follow, while Adjust is
        /// clamped by its property and then refreshed. Unknown names and indexes at or past Count
        /// are ignored.
        /// </summary>
        public void SetProperty(string Property, int Index, object NewItem)
        {
            if (Index < MyLines.Count)
            {

                switch (Property)
                {
                    case "A":
                        this.SetA(Index, (PointF)NewItem);
                        break;
                    case "B":
                        this.SetB(Index, (PointF)NewItem);
                        break;
                    case "Adjust":
                        MyLines[Index].Adjust = (int)NewItem;
                        MyLines[Index].Refresh();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the boxed value, or null for an unknown name or an index out of range.
        /// </summary>
        public object GetProperty(string Property, int Index)
        {
            if (Index >= 0 && Index < MyLines.Count)
            {
                switch (Property)
                {
                    case "A":
                        return MyLines[Index].A;
                    case "B":
                        return MyLines[Index].B;
                    case "Adjust":
                        return MyLines[Index].Adjust;
                }
            }
            return null;
        }
    }
}
