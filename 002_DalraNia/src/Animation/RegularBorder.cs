/*
 * Describes a ring shape made of two concentric regular polygons with the same number of corners,
 * both centred at (50, 50). The outer polygon has radius 50, the inner one is scaled by
 * InnerRadius, and each is returned as a closed path of lines. Points and InnerRadius are editable
 * properties that announce their changes. The same two values are loaded from, copied between and
 * saved to the points and innerradius attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using System.Xml;
using ZalneMex.CustomValues;
using ZalneMex;

namespace DalraNia.Animation
{
	internal class RegularBorder: Shape
	{
        /// <summary>
        /// By default there are six corners and an inner radius of 50 percent.
        /// </summary>
        private int MyPoints = 6;
        private Percent MyInnerRadius = new Percent(50);

		public RegularBorder()
		{
		}
        public RegularBorder(XmlNode N)
            : base(N)
        {
        }
        public RegularBorder(Shape NewShape)
            : base(NewShape)
        {
        }
		#region ILibraryItem Members

		public override LibraryItemTypes Type { get { return LibraryItemTypes.RegularBorder; } }
		public override ILibraryItem Duplicate()
		{
			return new RegularBorder(this);
		}
		public override RenderImage GetEditorImage() { return ImageManager.Get("RegularBorder"); }
		#endregion
		public override List<ShapeElement> GetElements(double Ratio)
		{
            List<ShapeElement> Out = new List<ShapeElement>();
			double X1, Y1, X2, Y2;
			// B is the angle step, a full turn of 2π split by the corner count; with 6 points it
			// is 60 degrees.
			double B = 6.28318530717959 / MyPoints;
			double Alpha = 0;
            // Half the inner radius value, using integer division, is the inner polygon's radius
            // on the same 100-unit box in which the outer one uses 50. A value of 50 gives 25.
            int z = ((int)InnerRadius) / 2;

			// use angles because we want an odd number at the bottom
			for (int I = 0; I < MyPoints; I++)
			{
				Alpha = I * B + 3 * Math.PI / 2;
                X1 = 50 + Tools.RoundDouble(50 * Math.Cos(Alpha));
                Y1 = 50 + Tools.RoundDouble(50 * Math.Sin(Alpha));
                X2 = 50 + Tools.RoundDouble(50 * Math.Cos(Alpha + B));
                Y2 = 50 + Tools.RoundDouble(50 * Math.Sin(Alpha + B));
                Out.Add(new ShapeLine(X1, Y1, X2, Y2));
			}
            // Closing the outer ring here makes the inner ring start a separate closed path.
            Out.Add(new ShapeClose());
			for (int I = 0; I < MyPoints; I++)
			{
				Alpha = I * B + 3 * Math.PI / 2;
                X1 = 50 + Tools.RoundDouble(z * Math.Cos(Alpha));
                Y1 = 50 + Tools.RoundDouble(z * Math.Sin(Alpha));
                X2 = 50 + Tools.RoundDouble(z * Math.Cos(Alpha + B));
                Y2 = 50 + Tools.RoundDouble(z * Math.Sin(Alpha + B));
                Out.Add(new ShapeLine(X1, Y1, X2, Y2));
			}
            Out.Add(new ShapeClose());
			return Out;
		}
		[Editable(Min=3, Max=40, Help="~PointsHelp")]
        public int Points
        {
            get { return this.MyPoints; }
            set
            {
                if (this.MyPoints != value)
                {
                    this.MyPoints = value;
                    GlobalChange.ChangeValue(this, "Points");
                }
            }
        }
        [Editable(Min = 1, Max = 99, Help = "~InnerRadiusHelp")]
        public Percent InnerRadius
        {
            get { return this.MyInnerRadius; }
            set
            {
                if (this.MyInnerRadius != value)
                {
                    this.MyInnerRadius = value;
                    GlobalChange.ChangeValue(this, "InnerRadius");
                }
            }
        }
        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N.Attributes["points"] != null)
            {
                // A missing attribute leaves the current value unchanged.
                this.MyPoints = Tools.ToInt(N.Attributes["points"].Value);
            }
            if (N.Attributes["innerradius"] != null)
            {
                this.MyInnerRadius = new Percent(Tools.ToInt(N.Attributes["innerradius"].Value));
            }
        }
        protected internal override void CopyCustomValues(Shape NewShape)
        {
            RegularBorder Rect = (RegularBorder)NewShape;
            this.MyPoints = Rect.Points;
            this.MyInnerRadius = Rect.InnerRadius;
        }
        /// <summary>
        /// These attribute names match the ones LoadCustomValues reads.
        /// </summary>
        protected internal override string SaveCustomValues()
        {
            StringBuilder Out = new StringBuilder();
            Out.Append(" points=\"" + Points + "\"");
            Out.Append(" innerradius=\"" + InnerRadius + "\"");
            return Out.ToString();
        }
	}
}
