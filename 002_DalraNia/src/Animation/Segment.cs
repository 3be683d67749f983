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
    /// A pie segment shape
    /// </summary>
    internal class Segment : Shape {
        /// <summary>
        /// The starting angle of the Segment.
        /// </summary>
        int MyStartAngle = 0;

        /// <summary>
        /// The sweep angle of the Segment.
        /// </summary>
        int MySweepAngle = 90;

        /// <summary>
        /// Creates a new Segment
        /// </summary>
        public Segment() { }

        /// <summary>
        /// Creates a new Segment
        /// </summary>
        /// <param name="N">Node that contains Segment data</param>
        public Segment(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Segment
        /// </summary>
        /// <param name="NewShape">Segment to copy</param>
        public Segment(Shape NewShape) : base(NewShape) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Segment; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Segment(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Segment"); }

        /// <summary>
        /// Actually expand to the steps
        /// </summary>
        /// <param name="Ratio">Percentage along duration (0-100)</param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // The segment is a pie slice of a radius-50 circle centred at (50, 50).
            List<ShapeElement> L = new List<ShapeElement>();            

            // One end of the circle
            double X1;
            double Y1;            

            // The other end of the circle.
            double X2;
            double Y2;
            
            // Adding 270 makes a start angle of 0 point straight up; the modulo keeps 360 equal to
            // 0.
            int Start = (StartAngle + 270) % 360;
            double RadStart = Start * DegreesToRadians;
            double RadSize = SweepAngle * DegreesToRadians;
            X1 = 50 + (50 * System.Math.Cos(RadStart));
            Y1 = 50 + (50 * System.Math.Sin(RadStart));
            X2 = 50 + (50 * System.Math.Cos(RadStart + RadSize));
            Y2 = 50 + (50 * System.Math.Sin(RadStart + RadSize));            

            // The path goes in from the far edge to the centre and out to the near edge, then the
            // arc returns to the far edge.
            L.Add(new ShapeLine(X2, Y2, 50, 50));
            L.Add(new ShapeLine(50, 50, X1, Y1));
            L.Add(new ShapeArc(0, 0, 100, 100, Start, SweepAngle));                                                 
            L.Add(new ShapeClose());

            return L;
        }        

        /// <summary>
        /// Angle for the start of the Segment
        /// </summary>
        [EditableAttribute(Min = 0, Max = 360, Help = "~StartAngleHelp")]
        public int StartAngle {
            get { return MyStartAngle; }
            set { if (MyStartAngle != value) { MyStartAngle = value; GlobalChange.ChangeValue(this, "StartAngle"); } }
        }

        /// <summary>
        /// Angle for the length of the Segment; the angle between StartAngle and StartAngle + SweepAngle is drawn
        /// </summary>
        [EditableAttribute(Min = 1, Max = 359, Help = "~SweepAngleHelp")]
        public int SweepAngle {
            get { return MySweepAngle; }
            set { if (MySweepAngle != value) { MySweepAngle = value; GlobalChange.ChangeValue(this, "SweepAngle"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Segment data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // Missing attributes keep the defaults of 0 and 90 degrees; neither is range-checked.
            if (N.Attributes["startangle"] != null) { MyStartAngle = Tools.ToInt(N.Attributes["startangle"].Value); }
            if (N.Attributes["sweepangle"] != null) { MySweepAngle = Tools.ToInt(N.Attributes["sweepangle"].Value); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a Segment.
            Segment O = (Segment)NewShape;            
            MyStartAngle = O.StartAngle;
            MySweepAngle = O.SweepAngle;
        }

        /// <summary>
        /// Saves the Segment to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();            
            XML.Append(" startangle=\"" + StartAngle + "\"");
            XML.Append(" sweepangle=\"" + SweepAngle + "\"");
            return XML.ToString();
        }
    }
}
