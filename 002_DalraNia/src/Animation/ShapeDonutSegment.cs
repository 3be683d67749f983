using System;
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
    /// A segment of a donut shape
    /// </summary>
    internal class DonutSegment : Shape {
        /// <summary>
        /// The starting angle of the donut.
        /// </summary>
        int MyStartAngle = 0;

        /// <summary>
        /// The radius of the hole in the donut.
        /// </summary>
        Percent MyInnerRadius = new Percent(50);

        /// <summary>
        /// The sweep angle of the donut.
        /// </summary>
        int MySweepAngle = 90;

        /// <summary>
        /// Creates a new DonutSegment
        /// </summary>
        public DonutSegment() { }

        /// <summary>
        /// Creates a new DonutSegment
        /// </summary>
        /// <param name="N">Node that contains DonutSegment data</param>
        public DonutSegment(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new DonutSegment
        /// </summary>
        /// <param name="NewShape">DonutSegment to copy</param>
        public DonutSegment(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.DonutSegment; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new DonutSegment(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("DonutSegment"); }

        /// <summary>
        /// Actually expand to the steps
        /// </summary>
        /// <param name="Ratio">Percentage along duration (0-100)</param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // The outer ring has radius 50 around (50, 50); the hole radius is half of
            // InnerRadius, so 50 percent gives IR 25.
            List<ShapeElement> L = new List<ShapeElement>();

            int IR = (int)InnerRadius / 2;
            // One end of the circle
            double X1;
            double Y1;
            double X3;
            double Y3;

            // The other end of the circle.
            double X2;
            double Y2;
            double X4;
            double Y4;

            // Adding 270 makes a start angle of 0 point straight up; the modulo keeps 360 equal to
            // 0.
            int Start = (StartAngle + 270) % 360;
            double RadStart = Start * DegreesToRadians;
            double RadSize = SweepAngle * DegreesToRadians;
            // Points 1 and 2 are the outer ends of the segment, points 3 and 4 the inner ends at
            // the same angles.
            X1 = 50 + (50 * System.Math.Cos(RadStart));
            Y1 = 50 + (50 * System.Math.Sin(RadStart));
            X2 = 50 + (50 * System.Math.Cos(RadStart + RadSize));
            Y2 = 50 + (50 * System.Math.Sin(RadStart + RadSize));
            X3 = 50 + (IR * System.Math.Cos(RadStart));
            Y3 = 50 + (IR * System.Math.Sin(RadStart));
            X4 = 50 + (IR * System.Math.Cos(RadStart + RadSize));
            Y4 = 50 + (IR * System.Math.Sin(RadStart + RadSize));

            // The path runs inward along the far edge, back along the hole, out along the near
            // edge and round the outer arc, so each piece starts where the last ended.
            L.Add(new ShapeLine(X2, Y2, X4, Y4));
            // The inner arc is drawn with a negative sweep from the far end so it travels back
            // towards the start angle.
            L.Add(new ShapeArc(50 - IR, 50 - IR, IR * 2, IR * 2, Start + SweepAngle, -SweepAngle));
            L.Add(new ShapeLine(X3, Y3, X1, Y1));
            L.Add(new ShapeArc(0, 0, 100, 100, Start, SweepAngle));
            // A sweep of 360 or more would let the ends overlap; the editor limits it to 1-359 but
            // loading does not.
            L.Add(new ShapeClose());

            return L;
        }        

        /// <summary>
        /// Size of the inner hole.
        /// </summary>
        [EditableAttribute(Min = 1, Max = 99, Help = "~InnerRadiusHelp")]
        public Percent InnerRadius {
            get { return MyInnerRadius; }
            set { if (MyInnerRadius != value) { MyInnerRadius = value; GlobalChange.ChangeValue(this, "InnerRadius"); } }
        }

        /// <summary>
        /// Angle for the start of the donut
        /// </summary>
        [EditableAttribute(Min = 0, Max = 360, Help = "~StartAngleHelp")]
        public int StartAngle {
            get { return MyStartAngle; }
            set { if (MyStartAngle != value) { MyStartAngle = value; GlobalChange.ChangeValue(this, "StartAngle"); } }
        }

        /// <summary>
        /// Angle for the length of the donut; the angle between StartAngle and StartAngle + SweepAngle is drawn
        /// </summary>
        [EditableAttribute(Min = 1, Max = 359, Help = "~SweepAngleHelp")]
        public int SweepAngle {
            get { return MySweepAngle; }
            set { if (MySweepAngle != value) { MySweepAngle = value; GlobalChange.ChangeValue(this, "SweepAngle"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains DonutSegment data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            if (N.Attributes["innerradius"] != null) { MyInnerRadius = new Percent(Tools.ToInt(N.Attributes["innerradius"].Value)); }
            // Missing attributes keep the defaults of 50 percent, 0 degrees and 90 degrees; none
            // are range-checked.
            if (N.Attributes["startangle"] != null) { MyStartAngle = Tools.ToInt(N.Attributes["startangle"].Value); }
            if (N.Attributes["sweepangle"] != null) { MySweepAngle = Tools.ToInt(N.Attributes["sweepangle"].Value); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a DonutSegment.
            DonutSegment O = (DonutSegment)NewShape;
            MyInnerRadius = O.InnerRadius;
            MyStartAngle = O.StartAngle;
            MySweepAngle = O.SweepAngle;
        }

        /// <summary>
        /// Saves the DonutSegment to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" innerradius=\"" + InnerRadius + "\"");
            XML.Append(" startangle=\"" + StartAngle + "\"");
            XML.Append(" sweepangle=\"" + SweepAngle + "\"");
            return XML.ToString();
        }
    }

    /// <summary>
    /// A  donut shape
    /// </summary>
    internal class Donut : Shape {
        /// <summary>
        /// The radius of the hole in the donut.
        /// </summary>
        Percent MyInnerRadius = new Percent(50);

        /// <summary>
        /// Creates a new Donut
        /// </summary>
        public Donut() { }

        /// <summary>
        /// Creates a new Donut
        /// </summary>
        /// <param name="N">Node that contains Donut data</param>
        public Donut(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Donut
        /// </summary>
        /// <param name="NewShape">Donut to copy</param>
        public Donut(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Donut; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Donut(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Donut"); }

        /// <summary>
        /// Actually expand to the steps
        /// </summary>
        /// <param name="Ratio">Percentage along duration (0-100)</param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // The ring is two closed circles, outer then inner, each made of two half arcs; with
            // InnerRadius 50, R is 25 and the hole spans 25 to 75.
            List<ShapeElement> L = new List<ShapeElement>();
            int R = 50 - (int)InnerRadius / 2;
            L.Add(new ShapeArc(0, 0, 100, 100, 0, 180));
            L.Add(new ShapeArc(0, 0, 100, 100, 180, 180));
            // Closing after each circle keeps the outer and inner outlines as separate figures so
            // the hole can stay open.
            L.Add(new ShapeClose());
            L.Add(new ShapeArc(R, R, 100 - R - R, 100 - R - R, 0, 180));
            L.Add(new ShapeArc(R, R, 100 - R - R, 100 - R - R, 180, 180));
            L.Add(new ShapeClose());            
            return L;
        }        

        /// <summary>
        /// Size of the inner hole.
        /// </summary>
        [EditableAttribute(Min = 1, Max = 99, Help = "~InnerRadiusHelp")]
        public Percent InnerRadius {
            get { return MyInnerRadius; }
            set { if (MyInnerRadius != value) { MyInnerRadius = value; GlobalChange.ChangeValue(this, "InnerRadius"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Donut data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // A missing attribute keeps the default of 50; the value is not clamped here.
            if (N.Attributes["innerradius"] != null) { MyInnerRadius = new Percent(Tools.ToInt(N.Attributes["innerradius"].Value)); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a Donut.
            Donut O = (Donut)NewShape;
            MyInnerRadius = O.InnerRadius;
        }

        /// <summary>
        /// Saves the Donut to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" innerradius=\"" + InnerRadius + "\"");            
            return XML.ToString();
        }
    }
}
