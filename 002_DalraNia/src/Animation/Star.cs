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
    /// A star shape.
    /// </summary>
    internal class Star : Shape {
        /// <summary>
        /// The number of points in this shape
        /// </summary>
        int MyPoints = 5;

        /// <summary>
        /// Radius to the outer points
        /// </summary>
        Percent MyLargeRadius = new Percent(100);

        /// <summary>
        /// Radius to the inner points
        /// </summary>
        Percent MySmallRadius = new Percent(50);

        /// <summary>
        /// Creates a new Star
        /// </summary>
        public Star() { }

        /// <summary>
        /// Creates a new Star
        /// </summary>
        /// <param name="N">Node that contains Star data</param>
        public Star(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Star
        /// </summary>
        /// <param name="NewShape">Star to copy</param>
        public Star(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Star; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Star(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Star"); }

        /// <summary>
        /// Generates the elements of the Star
        /// </summary>
        /// <param name="Ratio"></param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // Each point adds two lines: out-tip to the inner notch halfway between tips, then to
            // the next tip; 5 points give 10 lines.
            List<ShapeElement> L = new List<ShapeElement>();

            int X1, Y1, X2, Y2, X3, Y3;
            // Radii are half the percentages, so 100 percent reaches the box edge at 50 and the
            // default small radius gives 25.
            int SmallR = (int)SmallRadius / 2;
            int LargeR = (int)LargeRadius / 2;
            // Amount of space to rotate per point
            double DeltaAngle = (System.Math.PI * 2) / MyPoints;
            double Theta = 0;
            for (int I = 0; I < MyPoints; I++) {
                // Subtracting a quarter turn puts the first tip at the top, since y grows
                // downward.
                Theta = (I * DeltaAngle) - (System.Math.PI / 2);
                // Rounding each point keeps the shared tip between iterations identical.
                X1 = 50 + Tools.RoundDouble(LargeR * System.Math.Cos(Theta));
                Y1 = 50 + Tools.RoundDouble(LargeR * System.Math.Sin(Theta));
                X2 = 50 + Tools.RoundDouble(SmallR * System.Math.Cos(Theta + DeltaAngle / 2));
                Y2 = 50 + Tools.RoundDouble(SmallR * System.Math.Sin(Theta + DeltaAngle / 2));
                X3 = 50 + Tools.RoundDouble(LargeR * System.Math.Cos(Theta + DeltaAngle));
                Y3 = 50 + Tools.RoundDouble(LargeR * System.Math.Sin(Theta + DeltaAngle));
                L.Add(new ShapeLine(X1, Y1, X2, Y2));
                L.Add(new ShapeLine(X2, Y2, X3, Y3));
            }
            // Points of zero would divide by zero; the editor limits Points to 3-40 but loading
            // does not.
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
        /// Radius to the inner points
        /// </summary>
        [EditableAttribute(Min = 10, Max = 100, Help = "~SmallRadiusHelp")]
        public Percent SmallRadius {
            get { return MySmallRadius; }
            set { if (MySmallRadius != value) { MySmallRadius = value; GlobalChange.ChangeValue(this, "SmallRadius"); } }
        }

        /// <summary>
        /// Radius to the outer points
        /// </summary>
        [EditableAttribute(Min = 10, Max = 100, Help = "~LargeRadiusHelp")]
        public Percent LargeRadius {
            get { return MyLargeRadius; }
            set { if (MyLargeRadius != value) { MyLargeRadius = value; GlobalChange.ChangeValue(this, "LargeRadius"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Star data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // Missing attributes keep the defaults of 5 points, 50 and 100 percent; none are
            // range-checked.
            if (N.Attributes["points"] != null) { MyPoints = Tools.ToInt(N.Attributes["points"].Value); }
            if (N.Attributes["smallradius"] != null) { MySmallRadius = new Percent(Tools.ToInt(N.Attributes["smallradius"].Value)); }
            if (N.Attributes["largeradius"] != null) { MyLargeRadius = new Percent(Tools.ToInt(N.Attributes["largeradius"].Value)); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a Star.
            Star O = (Star)NewShape;
            MyPoints = O.Points;
            MyLargeRadius = O.LargeRadius;
            MySmallRadius = O.SmallRadius;
        }

        /// <summary>
        /// Saves the Star to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" points=\"" + Points + "\"");
            XML.Append(" smallradius=\"" + SmallRadius + "\"");
            XML.Append(" largeradius=\"" + LargeRadius + "\"");
            return XML.ToString();
        }
    }
}
