using System.Xml;
using System.Text;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using ZalneMex.Controls;
using ZalneMex.Render;

namespace DalraNia.Animation {
    /// <summary>
    /// A teardrop shape
    /// </summary>
    internal class Tear : Shape {
        /// <summary>
        /// The size of the teardrop
        /// </summary>
        Percent MySize = new Percent(50);

        /// <summary>
        /// Creates a new Tear
        /// </summary>
        public Tear() { }

        /// <summary>
        /// Creates a new Tear
        /// </summary>
        /// <param name="N">Node that contains Tear data</param>
        public Tear(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Tear
        /// </summary>
        /// <param name="NewTear">Tear to copy</param>
        public Tear(Shape NewTear) : base(NewTear) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Tear; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Tear(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Tear"); }

        /// <summary>
        /// Generates the proper elements for a teardrop
        /// </summary>
        /// <param name="Ratio"></param>
        /// <returns></returns>
        public override List<ShapeElement> GetElements(double Ratio) {
            // Coordinates are in a 0-100 box with the point of the tear at (50, 0) and y growing
            // downward; Ratio is not used by this shape.
            List<ShapeElement> L = new List<ShapeElement>();

            // Vertical centre of the base arc
            int R = 100 - (int)((int)Size * .35D);

            // Arc radius
            int AR = (int)((int)Size * .35D);

            // Half angle between base and side
            int HPA = 90 - (int)((int)Size * .30D);

            // Half angle in radians
            double HPR = HPA * Shape.DegreesToRadians;

            // The two points where the sides meet the base arc
            double P1X = 50.0D + (AR * System.Math.Cos((-90.0D * Shape.DegreesToRadians) - HPR));
            // Angles are measured from straight up (-90 degrees), so the two side points sit HPA
            // degrees either side of the top of the base arc; with Size 50, R is 83, AR is 17 and
            // HPA is 75.
            double P1Y = R + (AR * System.Math.Sin((-90.0D * Shape.DegreesToRadians) - HPR));
            double P2X = 50.0D + (AR * System.Math.Cos((-90.0D * Shape.DegreesToRadians) + HPR));
            double P2Y = R + (AR * System.Math.Sin((-90.0D * Shape.DegreesToRadians) + HPR));
            // The side lines run from the left arc point up to the tip and back down, so the
            // outline stays one continuous path into the arc.
            L.Add(new ShapeLine(P1X, P1Y, 50, 0));
            L.Add(new ShapeLine(50, 0, P2X, P2Y));

            // Arc at the base of the tear
            L.Add(new ShapeArc(50 - AR, R - AR, AR + AR, AR + AR, 270 + HPA, 360 - HPA - HPA));
            // Each integer cast truncates, so small Size changes may leave the outline unchanged
            // until a whole unit is crossed.
            L.Add(new ShapeClose());
            return L;
        }

        /// <summary>
        /// The size of the teardrop
        /// </summary>
        [EditableAttribute(Min = 1, Max = 99, Help = "~SizeHelp")]
        public Percent Size {
            get { return MySize; }
            // The change is only reported when the value differs, so setting the same size raises
            // no edit.
            set { if (MySize != value) { MySize = value; GlobalChange.ChangeValue(this, "Size"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Tear data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // A missing attribute keeps the default of 50; the value is not clamped to the
            // editor's 1-99 range here.
            if (N.Attributes["size"] != null) { MySize = new Percent(Tools.ToInt(N.Attributes["size"].Value)); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source shape is not a Tear, so copies must come from the same
            // shape type.
            Tear O = (Tear)NewShape;
            MySize = O.Size;
        }

        /// <summary>
        /// Saves the Tear to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            // The leading space lets this text be appended straight after the other attributes of
            // the element.
            XML.Append(" size=\"" + Size + "\"");
            return XML.ToString();
        }
    }

    /// <summary>
    /// A shape with multiple points.
    /// </summary>
    internal class RegularShape : Shape {
        /// <summary>
        /// The number of points in this shape
        /// </summary>
        int MyPoints = 6;

        /// <summary>
        /// Creates a new RegularShape
        /// </summary>
        public RegularShape() { }

        /// <summary>
        /// Creates a new RegularShape
        /// </summary>
        /// <param name="N">Node that contains RegularShape data</param>
        public RegularShape(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new RegularShape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        public RegularShape(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.RegularShape; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new RegularShape(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("RegularShape"); }

        /// <summary>
        /// Generates the elements of the RegularShape
        /// </summary>
        /// <param name="Ratio"></param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // Vertices lie on a circle of radius 50 around (50, 50), starting at the top; with 6
            // points each step turns 60 degrees.
            List<ShapeElement> L = new List<ShapeElement>();

            // Amount of space to rotate per point
            double DeltaAngle = (System.Math.PI * 2) / MyPoints;
            double Theta = 0;
            double X1, Y1, X2, Y2;
            for (int I = 0; I < MyPoints; I++) {
                // Subtracting a quarter turn puts the first vertex at the top, since y grows
                // downward.
                Theta = (I * DeltaAngle) - (System.Math.PI / 2);
                // Rounding each end point keeps shared corners between neighbouring sides
                // identical.
                X1 = 50 + Tools.RoundDouble(50 * System.Math.Cos(Theta));
                Y1 = 50 + Tools.RoundDouble(50 * System.Math.Sin(Theta));
                X2 = 50 + Tools.RoundDouble(50 * System.Math.Cos(Theta + DeltaAngle));
                Y2 = 50 + Tools.RoundDouble(50 * System.Math.Sin(Theta + DeltaAngle));
                L.Add(new ShapeLine(X1, Y1, X2, Y2));
            }
            // Points of zero would divide by zero above and give no sides; the editor limits
            // Points to 3-40 but loading does not.
            L.Add(new ShapeClose());
            return L;
        }

        /// <summary>
        /// Number of points in the shape
        /// </summary>
        [Editable(Min = 3, Max = 40, Help = "~PointsHelp")]
        public int Points {
            get { return MyPoints; }
            set { if (MyPoints != value) { MyPoints = value; GlobalChange.ChangeValue(this, "Points"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains RegularShape data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // A missing attribute keeps the default of 6 points; the loaded value is not
            // range-checked.
            if (N.Attributes["points"] != null) { MyPoints = Tools.ToInt(N.Attributes["points"].Value); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            RegularShape O = (RegularShape)NewShape;
            MyPoints = O.Points;
        }

        /// <summary>
        /// Saves the RegularShape to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" points=\"" + Points + "\"");
            return XML.ToString();
        }
    }
}
