using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DalraNia.VectorDrawing
{
    /// <summary>
    /// An open polyline: the open-path twin of DrawingShape. Its ends are not joined, it has no
    /// fill, and it is saved as a Lines element.
    /// </summary>
    class DrawingLines : DrawingShape
    {
        public DrawingLines()
        {
        }

        /// <summary>
        /// Takes the caller's list itself, like DrawingShape, but leaves the ends apart.
        /// </summary>
        public DrawingLines(List<DrawingLine> NewLines)
        {
            MyLines = NewLines;
        }

        public DrawingLines(XmlNode N) : base(N)
        {
        }

        public override bool IsClosed
        {
            get { return false; }
        }

        /// <summary>
        /// Finishing an open path adds no closing segment.
        /// </summary>
        public override void Close()
        {
        }

        public override IDrawingShape Duplicate()
        {
            DrawingLines Result = new DrawingLines();

            for (int i = 0; i < MyLines.Count; i++)
            {
                Result.Add(MyLines[i].Duplicate());
            }
            return Result;
        }

        public override string ToXml()
        {
            StringBuilder S = new StringBuilder();

            S.Append("\t\t\t<Lines>" + "\r\n");

            for (int i = 0; i < MyLines.Count; i++)
            {
                S.Append(MyLines[i].ToXml());
            }
            S.Append("\t\t\t</Lines>" + "\r\n");

            return S.ToString();
        }
    }
}
