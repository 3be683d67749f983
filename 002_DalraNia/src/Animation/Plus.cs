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
    /// A plus-sign shape
    /// </summary>
    internal class Plus : Shape {
        /// <summary>
        /// The size of the plus-sign part of the shape
        /// </summary>
        Percent MySize = new Percent(66);

        /// <summary>
        /// Creates a new Plus
        /// </summary>
        public Plus() { }

        /// <summary>
        /// Creates a new Plus
        /// </summary>
        /// <param name="N">Node that contains Plus data</param>
        public Plus(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Plus
        /// </summary>
        /// <param name="NewPlus">Plus to copy</param>
        public Plus(Shape NewPlus) : base(NewPlus) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Plus; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Plus(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Plus"); }

        /// <summary>
        /// Generates the set of ShapeElements based off the shape characteristics.
        /// </summary>
        /// <param name="Ratio">The percentage (0-100) to show of the shape.</param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // S is the width of each corner notch; Size 66 gives S 33, so the arms span 33 to 67
            // across the 0-100 box.
            int S = (int)Size / 2;
            List<ShapeElement> L = new List<ShapeElement>();
            // The twelve lines walk the outline clockwise from the top-left of the top arm, each
            // starting at the previous end point.
            L.Add(new ShapeLine(S, 0, 100 - S, 0));
            L.Add(new ShapeLine(100 - S, 0, 100 - S, S));
            L.Add(new ShapeLine(100 - S, S, 100, S));
            L.Add(new ShapeLine(100, S, 100, 100 - S));
            L.Add(new ShapeLine(100, 100 - S, 100 - S, 100 - S));
            L.Add(new ShapeLine(100 - S, 100 - S, 100 - S, 100));
            L.Add(new ShapeLine(100 - S, 100, S, 100));
            L.Add(new ShapeLine(S, 100, S, 100 - S));
            L.Add(new ShapeLine(S, 100 - S, 0, 100 - S));
            L.Add(new ShapeLine(0, 100 - S, 0, S));
            L.Add(new ShapeLine(0, S, S, S));
            L.Add(new ShapeLine(S, S, S, 0));
            L.Add(new ShapeClose());
            return L;
        }

        /// <summary>
        /// The percentage of the +-shape; or, the size of the middle portion of the shape
        /// </summary>
        [EditableAttribute(Min = 1, Max = 99, Help = "~SizeHelp")]
        public Percent Size {
            get { return MySize; }
            set { if (MySize != value) { MySize = value; GlobalChange.ChangeValue(this, "Size"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Plus data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // A missing attribute keeps the default of 66; the value is not clamped to 1-99 here.
            if (N.Attributes["size"] != null) { MySize = new Percent(Tools.ToInt(N.Attributes["size"].Value)); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a Plus.
            Plus O = (Plus)NewShape;
            MySize = O.Size;
        }

        /// <summary>
        /// Saves the Plus to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" size=\"" + Size + "\"");
            return XML.ToString();
        }
    }
}
