using System.Xml;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using ZalneMex.Controls;
using ZalneMex.Render;

namespace DalraNia.Animation {
    /// <summary>
    /// A right-angle triangle
    /// </summary>
    internal class RightTriangle : Shape {

        /// <summary>
        /// Creates a new RightTriangle
        /// </summary>
        public RightTriangle() { }

        /// <summary>
        /// Creates a new RightTriangle
        /// </summary>
        /// <param name="N">Node that contains RightTriangle data</param>
        public RightTriangle(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new RightTriangle
        /// </summary>
        /// <param name="NewShape">RightTriangle to copy</param>
        public RightTriangle(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.RightTriangle; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new RightTriangle(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("RightTriangle"); }

        /// <summary>
        /// Generates the elements of the RightTriangle
        /// </summary>
        /// <param name="Ratio"></param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // The right angle is at the bottom-left corner (0, 100) of the 0-100 box; the shape
            // has no settings and ignores Ratio.
            List<ShapeElement> L = new List<ShapeElement>();

            // The lines follow each other end to start so the outline is one path.
            L.Add(new ShapeLine(0, 0, 100, 100));
            L.Add(new ShapeLine(100, 100, 0, 100));
            L.Add(new ShapeLine(0, 100, 0, 0));
            L.Add(new ShapeClose());
            return L;
        }
    }

    /// <summary>
    /// An isosceles triangle
    /// </summary>
    internal class Triangle : Shape {

        /// <summary>
        /// Creates a new Triangle
        /// </summary>
        public Triangle() { }

        /// <summary>
        /// Creates a new Triangle
        /// </summary>
        /// <param name="N">Node that contains Triangle data</param>
        public Triangle(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Triangle
        /// </summary>
        /// <param name="NewTriangle">Triangle to copy</param>
        public Triangle(Shape NewTriangle) : base(NewTriangle) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Triangle; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Triangle(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Triangle"); }

        /// <summary>
        /// Generates the elements of the Triangle
        /// </summary>
        /// <param name="Ratio"></param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // The apex is at the top centre and the base spans the full bottom edge; Ratio is not
            // used.
            List<ShapeElement> L = new List<ShapeElement>();
            // Each line starts where the previous one ended, keeping the outline one path.
            L.Add(new ShapeLine(0, 100, 50, 0));
            L.Add(new ShapeLine(50, 0, 100, 100));
            L.Add(new ShapeLine(100, 100, 0, 100));
            L.Add(new ShapeClose());
            return L;
        }
    }
}
