using System.Collections.Generic;

using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia {

	namespace Animation {

		// A rectangular shape
		class Box : Shape {
			public Box() {
			}

			public Box(System.Xml.XmlNode N)
				: base(N) {
			}

			public Box(Shape NewShape)
				: base(NewShape) {
			}

			// Return the type of this item
			public override LibraryItemTypes Type {
				get {
					return LibraryItemTypes.Box;
				}
			}

			// Create a copy of this shape
			public override ILibraryItem Duplicate() {
				// The copy is made through the Shape copy constructor, so it stays a Box rather
				// than a plain Shape.
				return new Box(this);
			}

			// Return the image to use for this item
			public override RenderImage GetEditorImage() {
				return ImageManager.Get("Rectangle");
			}

			// Return the shape's elements
			public override List<ShapeElement> GetElements(double Ratio) {
				List<ShapeElement> NewValues = new List<ShapeElement>();
				// The outline is drawn in a 0 to 100 square clockwise from the top left corner,
				// and Ratio does not change it.
				NewValues.Add(new ShapeLine(0, 0, 100, 0));
				NewValues.Add(new ShapeLine(100, 0, 100, 100));
				NewValues.Add(new ShapeLine(100, 100, 0, 100));
				NewValues.Add(new ShapeLine(0, 100, 0, 0));
				// Closing the path lets the shape be filled as well as stroked.
				NewValues.Add(new ShapeClose());
				return NewValues;
			}
		}
	} //Animation
}
