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
    /// A diamond shape
    /// </summary>
    internal class Diamond : Shape {
        /// <summary>
        /// The size of the diamond
        /// </summary>
        Easing MySize = new Easing(0);

        /// <summary>
        /// Creates a new Diamond
        /// </summary>
        public Diamond() { }

        /// <summary>
        /// Creates a new Diamond
        /// </summary>
        /// <param name="N">Node that contains Diamond data</param>
        public Diamond(XmlNode N) : base(N) { }

        /// <summary>
        /// Creates a new Diamond
        /// </summary>
        /// <param name="NewDiamond">Diamond to copy</param>
        public Diamond(Shape NewDiamond) : base(NewDiamond) { }

        /// <summary>
        /// The type of library item.
        /// </summary>
        public override LibraryItemTypes Type { get { return LibraryItemTypes.Diamond; } }

        /// <summary>
        /// Creates a new copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ILibraryItem Duplicate() { return new Diamond(this); }

        /// <summary>
        /// Get an image of this item to display in the animation editor.
        /// </summary>
        /// <returns></returns>
        public override RenderImage GetEditorImage() { return ImageManager.Get("Diamond"); }

        /// <summary>
        /// Actually expand to the steps
        /// </summary>
        /// <param name="Ratio">Percentage along duration (0-100)</param>
        public override List<ShapeElement> GetElements(double Ratio) {
            // Coordinates are in a 0-100 box; the left and right corners move down by Size, so
            // Size 20 puts them at y 70 and Size -20 at y 30.
            List<ShapeElement> L = new List<ShapeElement>();
            // Top and bottom points
            L.Add(new ShapeLine(50, 0, 100, 50 + (double)Size));
            // Each line starts where the previous one ended, so the four sides form one closed
            // path.
            L.Add(new ShapeLine(100, 50 + (double)Size, 50, 100));
            L.Add(new ShapeLine(50, 100, 0, 50 + (double)Size));
            L.Add(new ShapeLine(0, 50 + (double)Size, 50, 0));
            L.Add(new ShapeClose());
            return L;
        }       

        /// <summary>
        /// Size of the shape
        /// </summary>
        [EditableAttribute(Min = -50, Max = 50, Help = "~SizeHelp")]
        public Easing Size {
            get { return MySize; }
            // The change is only reported when the value differs.
            set { if (MySize != value) { MySize = value; GlobalChange.ChangeValue(this, "Size"); } }
        }

        /// <summary>
        /// Loads the custom values from the node
        /// </summary>
        /// <param name="N">Node that contains Diamond data</param>
        protected internal override void LoadCustomValues(XmlNode N) {
            // A missing attribute keeps the default of 0, a symmetric diamond; the loaded value is
            // not clamped to -50..50.
            if (N.Attributes["size"] != null) { MySize = new Easing (Tools.ToInt(N.Attributes["size"].Value)); }
        }

        /// <summary>
        /// Saves the original shape into this shape
        /// </summary>
        /// <param name="NewShape">Shape to copy</param>
        protected internal override void CopyCustomValues(Shape NewShape) {
            // The cast throws if the source is not a Diamond.
            Diamond O = (Diamond)NewShape;
            MySize = O.Size;
        }

        /// <summary>
        /// Saves the Diamond to an XML node,
        /// giving back all the XML text for this element
        /// </summary>
        protected internal override string SaveCustomValues() {
            StringBuilder XML = new StringBuilder();
            XML.Append(" size=\"" + Size + "\"");
            return XML.ToString();
        }
    }
}
