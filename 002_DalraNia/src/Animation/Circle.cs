/*
 * Describes a circle as two half arcs over the full 0 to 100 box, one starting at 0 degrees and
 * one at 180, each sweeping 180. It adds no editable values of its own.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
    class Circle : Shape
    {
        public Circle()
        {
        }

        public Circle(XmlNode N)
            : base(N)
        {
        }

        public Circle(Shape NewShape)
            : base(NewShape)
        {
        }

        public override LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.Circle;
            }
        }

        public override ILibraryItem Duplicate()
        {
            return new Circle(this);
        }

        public override RenderImage GetEditorImage()
        {
            return ImageManager.Get("Circle");
        }

        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> NewElements = new List<ShapeElement>();
            // Each arc takes its bounds first, then its start angle and sweep, the same argument
            // order as the corner arcs in RoundBox.
            NewElements.Add(new ShapeArc(0, 0, 100, 100, 0, 180));
            NewElements.Add(new ShapeArc(0, 0, 100, 100, 180, 180));

            NewElements.Add(new ShapeClose());

            return NewElements;
        }
    }
}
