using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace ZalneMex.Render
{ 
    /// <summary>Replacement for GraphicsPath</summary>
    public class RenderPath
    {
        /// <summary>My Path</summary>
        GraphicsPath MyPath;
        /// <summary>Number of parts in the cached path</summary>
        int MyPathPartCount;
        /// <summary>Get path</summary>
        /// <returns>MyPath</returns>
        public GraphicsPath GetPath()
        {
            //Cache the rendered path
            if (MyPath == null || MyPathPartCount != MyParts.Count)
            {
                // The path is built from the parts and reused until more parts are added, which
                // causes it to be rebuilt.
                MyPath = new GraphicsPath();
                MyPathPartCount = MyParts.Count;
                // Parts are replayed in the order they were added, because figure starts and
                // closes only mean something relative to the lines and arcs around them.
                for (int Count = 0; Count < MyParts.Count; Count++)
                {
                    MyParts[Count].AddToPath(MyPath);
                }
            }
            return MyPath;
        }

        /// <summary>Get the bounding rectangle</summary>
        /// <returns>A new rectangle</returns>
        public RectangleF GetBounds()
        {
            // Bounds come from the cached path, so calling this also builds the path.
            return this.GetPath().GetBounds();
        }

        /// <summary>My Parts</summary>
        List<IRenderPathPart> MyParts = new List<IRenderPathPart>();
        /// <summary>Add a new line section</summary>
        /// <param name="NewX1">New X1</param>
        /// <param name="NewY1">New Y1</param>
        /// <param name="NewX2">New X2</param>
        /// <param name="NewY2">New Y2</param>
        public void AddLine(float NewX1, float NewY1, float NewX2, float NewY2)
        {
            // Adding a part only records it; nothing is drawn or measured until GetPath builds the
            // path.
            MyParts.Add(new RenderPathLine(NewX1, NewY1, NewX2, NewY2));
        }

        /// <summary>Add a new arc section</summary>
        /// <param name="NewLeft">New Left</param>
        /// <param name="NewTop">New Top</param>
        /// <param name="NewWidth">New Width</param>
        /// <param name="NewHeight">New Height</param>
        /// <param name="NewStart">New Start</param>
        /// <param name="NewSweep">New Sweep</param>
        public void AddArc(float NewLeft, float NewTop, float NewWidth, float NewHeight, float NewStart, float NewSweep)
        {
            MyParts.Add(new RenderPathArc(NewLeft, NewTop, NewWidth, NewHeight, NewStart, NewSweep));
        }

        /// <summary>Add a new arc section</summary>
        /// <param name="NewBox">New Box</param>
        /// <param name="NewStart">New Start</param>
        /// <param name="NewSweep">New Sweep</param>
        public void AddArc(RectangleF NewBox, float NewStart, float NewSweep)
        {
            // The box is unpacked into left, top, width and height, so a box at (10, 20) sized 30
            // by 40 gives an arc with those four numbers.
            MyParts.Add(new RenderPathArc(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height, NewStart, NewSweep));
        }

        /// <summary>Add a new ellipse section</summary>
        /// <param name="NewLeft">New Left</param>
        /// <param name="NewTop">New Top</param>
        /// <param name="NewWidth">New Width</param>
        /// <param name="NewHeight">New Height</param>
        public void AddEllipse(float NewLeft, float NewTop, float NewWidth, float NewHeight)
        {
            MyParts.Add(new RenderPathEllipse(NewLeft, NewTop, NewWidth, NewHeight));
        }

        /// <summary>Add a new ellipse section</summary>
        /// <param name="NewBox">New Box</param>
        public void AddEllipse(RectangleF NewBox)
        {
            MyParts.Add(new RenderPathEllipse(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        /// <summary>Add a new rectangle</summary>
        /// <param name="NewLeft">New Left</param>
        /// <param name="NewTop">New Top</param>
        /// <param name="NewWidth">New Width</param>
        /// <param name="NewHeight">New Height</param>
        public void AddRectangle(float NewLeft, float NewTop, float NewWidth, float NewHeight)
        {
            MyParts.Add(new RenderPathRectangle(NewLeft, NewTop, NewWidth, NewHeight));
        }

        /// <summary>Add a new rectangle Section</summary>
        /// <param name="NewBox">New Box</param>
        public void AddRectangle(Rectangle NewBox)
        {
            // The integer rectangle becomes float values, so both overloads give the same stored
            // part.
            MyParts.Add(new RenderPathRectangle(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        /// <summary>Add a new rectangle section</summary>
        /// <param name="NewBox">New Box</param>
        public void AddRectangle(RectangleF NewBox)
        {
            MyParts.Add(new RenderPathRectangle(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        /// <summary>Close all figures</summary>
        public void CloseAllFigures()
        {
            // This records a part that closes every open figure when the path is built.
            MyParts.Add(new RenderPathCloseAll());
        }

        /// <summary>Closes all open figures at build time</summary>
        private struct RenderPathCloseAll : IRenderPathPart
        {
            public RenderPathPartTypes Type { get { return RenderPathPartTypes.Close; } }
            public void AddToPath(GraphicsPath Path) { Path.CloseAllFigures(); }
        }

        /// <summary>Close current figure</summary>
        public void CloseFigure()
        {
            // Added in order with the other parts, the close applies to whatever figure is open at
            // this point of the replay.
            MyParts.Add(new RenderPathClose());
        }

        /// <summary>Start a new figure</summary>
        public void StartFigure()
        {
            // Shapes added after this begin a new figure, so a later close does not join them to
            // earlier lines.
            MyParts.Add(new RenderPathStart());
        }
    }
    /// <summary>
    /// Stores no data; at build time it only closes the figure that is open at that point.
    /// </summary>
    internal struct RenderPathClose : IRenderPathPart
    {
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Close; } }
        public void AddToPath(GraphicsPath Path)
        {
            Path.CloseFigure();
        }
    }
    /// <summary>
    /// Stores no data; at build time it only begins a new figure at its place in the order.
    /// </summary>
    internal struct RenderPathStart : IRenderPathPart
    {
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Start; } }
        public void AddToPath(GraphicsPath Path)
        {
            Path.StartFigure();
        }
    }
    internal struct RenderPathLine : IRenderPathPart
    {
        float X1;
        float Y1;
        float X2;
        float Y2;
        /// <summary>
        /// The fields are set in a mixed order, which is fine because each field takes its own
        /// argument.
        /// </summary>
        public RenderPathLine(float NewX1, float NewY1, float NewX2, float NewY2) { X1 = NewX1; X2 = NewX2; Y1 = NewY1; Y2 = NewY2; }
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Line; } }
        public void AddToPath(GraphicsPath Path){Path.AddLine(X1, Y1, X2, Y2);}
    }
    internal struct RenderPathEllipse : IRenderPathPart
    {
        float Left;
        float Top;
        float Width;
        float Height;
        public RenderPathEllipse(float NewLeft, float NewTop, float NewWidth, float NewHeight) { Left = NewLeft; Width = NewWidth; Top = NewTop; Height = NewHeight; }
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Ellipse; } }
        public void AddToPath(GraphicsPath Path) { Path.AddEllipse(Left, Top, Width, Height); }
    }
    internal struct RenderPathRectangle : IRenderPathPart
    {
        float Left;
        float Top;
        float Width;
        float Height;
        public RenderPathRectangle(float NewLeft, float NewTop, float NewWidth, float NewHeight) { Left = NewLeft; Width = NewWidth; Top = NewTop; Height = NewHeight; }
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Rectangle; } }
        /// <summary>
        /// The four values are wrapped in a RectangleF because the path takes the rectangle as one
        /// value.
        /// </summary>
        public void AddToPath(GraphicsPath Path) { Path.AddRectangle(new RectangleF(Left, Top, Width, Height)); }
    }
    internal struct RenderPathArc : IRenderPathPart
    {
        /// <summary>
        /// X2 and Y2 hold the width and height of the bounding box, not a second corner.
        /// </summary>
        float X1;
        float Y1;
        float X2;
        float Y2;
        float Start;
        float Sweep;
        public RenderPathArc(float NewX1, float NewY1, float NewX2, float NewY2, float NewStart, float NewSweep) 
        { 
            X1 = NewX1; 
            X2 = NewX2; 
            Y1 = NewY1; 
            Y2 = NewY2; 
            Start = NewStart;
            Sweep = NewSweep;
        }
        public RenderPathPartTypes Type { get { return RenderPathPartTypes.Arc; } }
        /// <summary>
        /// An arc with zero or negative width or height is skipped instead of being passed to
        /// GraphicsPath.AddArc, so a box collapsed to 0 by 0 draws nothing.
        /// </summary>
        public void AddToPath(GraphicsPath Path) { if (X2 > 0 && Y2 > 0) { Path.AddArc(X1, Y1, X2, Y2, Start, Sweep); } }
    }
}
