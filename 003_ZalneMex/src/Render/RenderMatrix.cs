/*
 * Keeps a 3x3 affine matrix in E, indexed [row, column], and applies it to points as column
 * vectors: x' = E[0,0]x + E[0,1]y + E[0,2] and y' = E[1,0]x + E[1,1]y + E[1,2]. Rotate, Translate,
 * Scale and Sheer each build a small matrix with the six-value constructor and pass it to
 * Multiply. By default Multiply puts that matrix on the left, so it acts after everything already
 * accumulated. Every change to E clears NativeSet, and GetNative rebuilds the cached GDI Matrix
 * from the same six values only while that flag is false.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZalneMex.Render
{
    /// <summary>
    /// Lightweight 3x3 matrix for rotating, scaling, translating and skewing points,
    /// with a cached GDI matrix built on demand.
    /// </summary>
    public class RenderMatrix
    {
        /// <summary>
        /// Row 2 stays 0,0,1 for matrices built here, because multiplying two such matrices keeps
        /// it; TransformPoints never reads row 2.
        /// </summary>
        float[,] E = new float[3, 3];
        Matrix MyNative = new Matrix();
        bool NativeSet = false;

        /// <summary>
        /// When this is set on a matrix passed to Multiply, that matrix goes on the right instead;
        /// Duplicate does not copy the flag.
        /// </summary>
        public bool Before;

        public RenderMatrix()
        {
            E[0, 0] = 1;
            E[1, 1] = 1;
            E[2, 2] = 1;
        }

        /// <summary>
        /// Arguments follow the GDI Matrix order m11, m12, m21, m22, dx, dy, so E2 goes to row 1
        /// column 0 and E3 to row 0 column 1; GetNative and ToString read them back in the same
        /// order.
        /// </summary>
        public RenderMatrix(float E1, float E2, float E3, float E4, float E5, float E6)
        {
            E[0, 0] = E1;
            E[1, 0] = E2;
            E[0, 1] = E3;
            E[1, 1] = E4;
            E[0, 2] = E5;
            E[1, 2] = E6;
            E[2, 2] = 1;
        }

        public RenderMatrix Duplicate()
        {
            RenderMatrix New = new RenderMatrix();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    New[i, j] = this[i, j];
                }
            }

            return New;
        }


        public float this[int i, int j]
        {
            get { return E[i, j]; }
            // Indices outside 0..2 throw IndexOutOfRangeException.
            set { E[i, j] = value; NativeSet = false; }
        }

        public void TransformPoints(PointF[] P)
        {
            // Results go to a temporary array first because computing Y needs the original X.
            PointF[] N = new PointF[P.Length];
            for (int i = 0; i < P.Length; i++)
            {
                N[i].X = E[0, 0] * P[i].X + E[0, 1] * P[i].Y + E[0, 2];
                N[i].Y = E[1, 0] * P[i].X + E[1, 1] * P[i].Y + E[1, 2];
            }
            for(int i = 0; i < P.Length; i++)
            {
                P[i].X = N[i].X;
                P[i].Y = N[i].Y;
            }
            NativeSet = false;
        }

        public void TransformPoints(Point[] P)
        {
            Point[] N = new Point[P.Length];
            for (int i = 0; i < P.Length; i++)
            {
                // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
                N[i].X = (int)Math.Round(E[0, 0] * P[i].X + E[0, 1] * P[i].Y + E[0, 2]);
                N[i].Y = (int)Math.Round(E[1, 0] * P[i].X + E[1, 1] * P[i].Y + E[1, 2]);
            }
            for (int i = 0; i < P.Length; i++)
            {
                P[i].X = N[i].X;
                P[i].Y = N[i].Y;
            }
            NativeSet = false;
        }
        /// <summary>
        /// Multiply by matrix M to the left of this, unless M is marked Before
        /// </summary>
        public void Multiply(RenderMatrix M)
        {
            // The flag on the argument, not on this matrix, decides the order.
            if (M.Before)
            {
                MultiplyBefore(M);
                return;
            }

            float[,] New = new float[3, 3];

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // New = M·E, so M acts after E. Example: E is Translate(5,2), then
                        // Scale(2,2): (1,1) goes to (6,3) and then to (12,6).
                        New[i, j] += E[k, j] * M[i, k];
                    }
                }
            }
            E = New;
            NativeSet = false;
        }

        /// <summary>
        /// Multiply by matrix M to the right of this
        /// </summary>
        public void MultiplyBefore(RenderMatrix M)
        {
            float[,] New = new float[3, 3];

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // New = E·M, so M acts on points before the existing transform.
                        New[i, j] += M[k, j] * E[i, k];
                    }
                }
            }
            E = New;
            NativeSet = false;
        }

        /// <summary>
        /// Rotate by angle degrees
        /// </summary>
        public void Rotate(float Angle)
        {
            // Degrees become radians: 90 gives π/2, with Cos about 0 and Sin 1, so M sends (1,0)
            // to (0,1).
            Angle = (float)(Angle / 180.0f * Math.PI);
            float Cos = (float)Math.Cos(Angle);
            float Sin = (float)Math.Sin(Angle);
            RenderMatrix M = new RenderMatrix(Cos, Sin, -Sin, Cos, 0, 0);
            Multiply(M);
            NativeSet = false;
        }

        public void RotateAt(float Angle, PointF P)
        {
            // Each call acts after the previous one: P moves to the origin, the rotation turns
            // about the origin, and P moves back, so P itself stays fixed.
            Translate(-P.X, -P.Y);
            Rotate(Angle);
            Translate(P.X, P.Y);
            NativeSet = false;
        }

        /// <summary>
        /// Translate
        /// </summary>
        public void Translate(float X, float Y)
        {
            RenderMatrix M = new RenderMatrix(1, 0, 0, 1, X, Y);
            Multiply(M);
            NativeSet = false;
        }

        /// <summary>
        /// Scale
        /// </summary>
        public void Scale(float X, float Y)
        {
            RenderMatrix M = new RenderMatrix(X, 0, 0, Y, 0, 0);
            Multiply(M);
            NativeSet = false;
        }

        /// <summary>
        /// Skew
        /// </summary>
        public void Sheer(float X, float Y)
        {
            // Gives x' = x + X·y and y' = Y·x + y; Sheer(1,0) moves (0,2) to (2,2).
            RenderMatrix M = new RenderMatrix(1, Y, X, 1, 0, 0);
            Multiply(M);
            NativeSet = false;
        }

        /// <summary>
        /// Return GDIs native object
        /// </summary>
        public Matrix GetNative()
        {
            // A new Matrix is built only after E changed; otherwise callers share the same
            // instance.
            if (!NativeSet)
            {
                MyNative = new Matrix(this[0, 0], this[1, 0], this[0, 1], this[1, 1], this[0, 2], this[1, 2]);
                NativeSet = true;
            }
            return MyNative;
        }

        public override string ToString()
        {
            // Prints the six affine values in constructor order and leaves out row 2.
            return "RMatrix[" + E[0, 0] + "," + E[1, 0] + "," + E[0, 1] + "," + E[1, 1] + "," + E[0, 2] + "," + E[1, 2] + "]";
        }
    }
}
