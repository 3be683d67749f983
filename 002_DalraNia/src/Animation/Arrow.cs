/*
 * Describes a right-pointing arrow outline made of straight segments in a 0 to 100 coordinate box.
 * One editable percent sets both the shaft thickness and the head length. GetElements turns that
 * percent into the outline. The load, save and copy overrides carry it through XML attributes and
 * shape copies, and the Size setter reports edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
    class Arrow : Shape
    {
        /// <summary>
        /// Starts at 50, which also stays in place when the XML has no size attribute.
        /// </summary>
        private Percent MySize = new Percent(50);

        public Arrow()
        {
        }

        public Arrow(XmlNode N)
            : base(N)
        {
        }

        public Arrow(Shape NewArrow)
            : base(NewArrow)
        {
        }

        public override LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.Arrow;
            }
        }

        public override ILibraryItem Duplicate()
        {
            return new Arrow(this);
        }

        public override RenderImage GetEditorImage()
        {
            return ImageManager.Get("Arrow");
        }

        public override List<ShapeElement> GetElements(double Ratio)
        {
            // With Size 50 the shaft half-thickness ksize is 17, the head length ksize2 is 37 and
            // the head half-height ksize3 is 37. Capping ksize3 at 50 keeps the head inside 0 to
            // 100 vertically, since Size 99 would otherwise give 74.
            int ksize = (int)((int)Size * 0.35);
            int ksize2 = (int)((int)Size * 0.75);
            int ksize3 = (int)Math.Min(50, (int)Size * 0.75);

            List<ShapeElement> NewElements = new List<ShapeElement>();
            // Starts at the tip (100,50) and runs down the lower head edge, along the shaft
            // bottom, across the tail at x=0, back along the shaft top and up the upper head edge
            // to the tip.
            NewElements.Add(new ShapeLine(100, 50, 100 - ksize2, 50 + ksize3));
            NewElements.Add(new ShapeLine(100 - ksize2, 50 + ksize3, 100 - ksize2, 50 + ksize));
            NewElements.Add(new ShapeLine(100 - ksize2, 50 + ksize, 0, 50 + ksize));
            NewElements.Add(new ShapeLine(0, 50 + ksize, 0, 50 - ksize));
            NewElements.Add(new ShapeLine(0, 50 - ksize, 100 - ksize2, 50 - ksize));
            NewElements.Add(new ShapeLine(100 - ksize2, 50 - ksize, 100 - ksize2, 50 - ksize3));
            NewElements.Add(new ShapeLine(100 - ksize2, 50 - ksize3, 100, 50));

            NewElements.Add(new ShapeClose());

            return NewElements;
        }

        [Editable(Min = 5, Max = 99, Help = "~SizeHelp")]
        public Percent Size
        {
            get
            {
                return MySize;
            }
            set
            {
                // Only a differing value is stored and reported, so assigning the same value sends
                // no change notice.
                if (MySize != value)
                {
                    MySize = value;
                    GlobalChange.ChangeValue(this, "Size");
                }
            }
        }

        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N.Attributes["size"] != null)
            {
                MySize = new Percent(Tools.ToInt(N.Attributes["size"].Value));
            }
        }

        protected internal override void CopyCustomValues(Shape NewShape)
        {
            Arrow NewArrow = (Arrow)NewShape;
            MySize = NewArrow.Size;
        }

        protected internal override string SaveCustomValues()
        {
            StringBuilder Result = new StringBuilder();
            // Writes size every time, even at the default of 50, with a leading space before the
            // attribute name.
            Result.Append(" size=\"" + Size.ToString() + "\"");
            return Result.ToString();
        }
    }
}
