/*
 * Describes a rectangle with four rounded corners, each set by its own editable percent that
 * defaults to 10. GetElements builds one quarter arc per corner and scales one axis of every arc
 * by the aspect Ratio. The setters report edits through GlobalChange. The load, save and copy
 * overrides move the four percents through XML attributes and shape copies, and saving leaves out
 * any corner still at 10.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
    class RoundBox : Shape
    {
        /// <summary>
        /// All four corners start at 10, and SaveCustomValues compares against this same value to
        /// decide what to omit.
        /// </summary>
        private Percent MyTopLeftCorner = new Percent(10);
        private Percent MyTopRightCorner = new Percent(10);
        private Percent MyBottomLeftCorner = new Percent(10);
        private Percent MyBottomRightCorner = new Percent(10);

        public RoundBox()
        {
        }

        public RoundBox(XmlNode N)
            : base(N)
        {
        }

        public RoundBox(Shape NewShape)
            : base(NewShape)
        {
        }

        public override LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.RoundBox;
            }
        }

        public override ILibraryItem Duplicate()
        {
            return new RoundBox(this);
        }

        public override RenderImage GetEditorImage()
        {
            return ImageManager.Get("RoundRectangle");
        }

        /// <summary>
        /// Each arc is twice its corner percent across before Ratio scaling, so a corner of 0 gives
        /// a zero-size arc.
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> NewElements = new List<ShapeElement>();

            // If Ratio is above 1 it is inverted and shrinks the horizontal extent; otherwise
            // Ratio shrinks the vertical extent, and at exactly 1 both axes stay equal. With a
            // corner of 10, a Ratio of 2 becomes 0.5 and gives a top-left arc 10 wide and 20 tall,
            // while a Ratio of 0.5 gives one 20 wide and 10 tall.
            if (Ratio > 1)
            {
                Ratio = 1 / Ratio;

                // The start angles 180, 270, 0 and 90, each with a 90-degree sweep, take the
                // corners in the order top-left, top-right, bottom-right, bottom-left, so each arc
                // follows on around the outline before ShapeClose.
                NewElements.Add(new ShapeArc(0, 0, ((int)MyTopLeftCorner) * 2 * Ratio, ((int)MyTopLeftCorner) * 2, 180, 90));
                // Right and bottom arcs are offset by their own scaled width or height, so they
                // end flush at 100.
                NewElements.Add(new ShapeArc(100 - ((int)MyTopRightCorner) * 2 * Ratio, 0, ((int)MyTopRightCorner) * 2 * Ratio, ((int)MyTopRightCorner) * 2, 270, 90));
                NewElements.Add(new ShapeArc(100 - ((int)MyBottomRightCorner) * 2 * Ratio, 100 - ((int)MyBottomRightCorner) * 2, ((int)MyBottomRightCorner) * 2 * Ratio, ((int)MyBottomRightCorner) * 2, 0, 90));
                NewElements.Add(new ShapeArc(0, 100 - ((int)MyBottomLeftCorner) * 2, ((int)MyBottomLeftCorner) * 2 * Ratio, ((int)MyBottomLeftCorner) * 2, 90, 90));
            }
            else
            {
                NewElements.Add(new ShapeArc(0, 0, ((int)MyTopLeftCorner) * 2, ((int)MyTopLeftCorner) * 2 * Ratio, 180, 90));
                NewElements.Add(new ShapeArc(100 - ((int)MyTopRightCorner) * 2, 0, ((int)MyTopRightCorner) * 2, ((int)MyTopRightCorner) * 2 * Ratio, 270, 90));
                NewElements.Add(new ShapeArc(100 - ((int)MyBottomRightCorner) * 2, 100 - ((int)MyBottomRightCorner) * 2 * Ratio, ((int)MyBottomRightCorner) * 2, ((int)MyBottomRightCorner) * 2 * Ratio, 0, 90));
                NewElements.Add(new ShapeArc(0, 100 - ((int)MyBottomLeftCorner) * 2 * Ratio, ((int)MyBottomLeftCorner) * 2, ((int)MyBottomLeftCorner) * 2 * Ratio, 90, 90));
            }

            NewElements.Add(new ShapeClose());

            return NewElements;
        }

        /// <summary>
        /// The declared range of 0 to 50 keeps a corner's diameter, twice the percent, no wider
        /// than the box side of 100.
        /// </summary>
        [Editable(Min = 0, Max = 50, Help = "~TopLeftCornerHelp")]
        public Percent TopLeftCorner
        {
            get
            {
                return MyTopLeftCorner;
            }
            set
            {
                // As with the other three corners, only a differing value is stored and announced
                // under the property's name.
                if (MyTopLeftCorner != value)
                {
                    MyTopLeftCorner = value;
                    GlobalChange.ChangeValue(this, "TopLeftCorner");
                }
            }
        }

        [Editable(Min = 0, Max = 50, Help = "~TopRightCornerHelp")]
        public Percent TopRightCorner
        {
            get
            {
                return MyTopRightCorner;
            }
            set
            {
                if (MyTopRightCorner != value)
                {
                    MyTopRightCorner = value;
                    GlobalChange.ChangeValue(this, "TopRightCorner");
                }
            }
        }

        [Editable(Min = 0, Max = 50, Help = "~BottomLeftCornerHelp")]
        public Percent BottomLeftCorner
        {
            get
            {
                return MyBottomLeftCorner;
            }
            set
            {
                if (MyBottomLeftCorner != value)
                {
                    MyBottomLeftCorner = value;
                    GlobalChange.ChangeValue(this, "BottomLeftCorner");
                }
            }
        }

        [Editable(Min = 0, Max = 50, Help = "~BottomRightCornerHelp")]
        public Percent BottomRightCorner
        {
            get
            {
                return MyBottomRightCorner;
            }
            set
            {
                if (MyBottomRightCorner != value)
                {
                    MyBottomRightCorner = value;
                    GlobalChange.ChangeValue(this, "BottomRightCorner");
                }
            }
        }

        protected internal override void LoadCustomValues(XmlNode N)
        {
            // Each attribute is optional. A missing one leaves that corner unchanged, for example
            // at the field default of 10.
            if (N.Attributes["topleftcorner"] != null)
            {
                MyTopLeftCorner = new Percent(Tools.ToInt(N.Attributes["topleftcorner"].Value));
            }
            if (N.Attributes["toprightcorner"] != null)
            {
                MyTopRightCorner = new Percent(Tools.ToInt(N.Attributes["toprightcorner"].Value));
            }
            if (N.Attributes["bottomleftcorner"] != null)
            {
                MyBottomLeftCorner = new Percent(Tools.ToInt(N.Attributes["bottomleftcorner"].Value));
            }
            if (N.Attributes["bottomrightcorner"] != null)
            {
                MyBottomRightCorner = new Percent(Tools.ToInt(N.Attributes["bottomrightcorner"].Value));
            }
        }

        protected internal override void CopyCustomValues(Shape NewShape)
        {
            // Reads the four corners from NewShape into this object; the cast throws if NewShape
            // is not a RoundBox.
            RoundBox NewRoundBox = (RoundBox)NewShape;
            MyTopLeftCorner = NewRoundBox.TopLeftCorner;
            MyTopRightCorner = NewRoundBox.TopRightCorner;
            MyBottomLeftCorner = NewRoundBox.BottomLeftCorner;
            MyBottomRightCorner = NewRoundBox.BottomRightCorner;
        }

        protected internal override string SaveCustomValues()
        {
            StringBuilder Result = new StringBuilder();
            // A corner equal to 10 is left out. This still loads back correctly, because
            // LoadCustomValues keeps 10 when the attribute is missing. With all four corners at 10
            // the result is an empty string.
            if ((int)MyTopLeftCorner != 10)
            {
                Result.Append(" topleftcorner=\"" + MyTopLeftCorner.ToString() + "\"");
            }
            if ((int)MyTopRightCorner != 10)
            {
                Result.Append(" toprightcorner=\"" + MyTopRightCorner.ToString() + "\"");
            }
            if ((int)MyBottomLeftCorner != 10)
            {
                Result.Append(" bottomleftcorner=\"" + MyBottomLeftCorner.ToString() + "\"");
            }
            if ((int)MyBottomRightCorner != 10)
            {
                Result.Append(" bottomrightcorner=\"" + MyBottomRightCorner.ToString() + "\"");
            }
            return Result.ToString();
        }
    }
}
