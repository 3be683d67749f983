/*
 * Builds a stamp-like outline inside a 0 to 100 box by walking its sides in turn (top, right,
 * bottom, left) and emitting lines and arcs for the pattern chosen for each side, then closing the
 * path. Four edge styles and an edge size are held in fields. The editable properties change them
 * and report the change through GlobalChange, while loading and copying write the fields directly
 * without reporting. SaveCustomValues writes only values that differ from the field initializers,
 * and LoadCustomValues leaves a field alone when its attribute is missing, so a fresh instance
 * read back ends in the same state.
 */
using ZalneMex.Render;
using ZalneMex.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace DalraNia.Animation {
	/// <summary>
	/// Each side defaults to InsideCircle and the edge size to 5 percent; SaveCustomValues treats
	/// exactly these values as defaults, so changing an initializer here needs the matching check
	/// there.
	/// </summary>
	class Stamp : Shape {
		private StampEdges MyTopEdge = StampEdges.InsideCircle;
		private StampEdges MyBottomEdge = StampEdges.InsideCircle;
		private StampEdges MyLeftEdge = StampEdges.InsideCircle;
		private StampEdges MyRightEdge = StampEdges.InsideCircle;
		private ZalneMex.CustomValues.Percent MyEdgeSize = new ZalneMex.CustomValues.Percent(5);

		public Stamp() : base() {
		}
		public Stamp(System.Xml.XmlNode N) : base(N) {
		}
		public Stamp(Shape NewShape) : base(NewShape) {
		}
		public override LibraryItemTypes Type {
			get { return LibraryItemTypes.Stamp; }
		}

		public override ILibraryItem Duplicate() {
			return new Stamp(this);
		}

		/// <summary>
		/// The editor attribute limits the size to 1 to 25 percent, but the setter itself does not
		/// check the range. It notifies GlobalChange only when the value differs, so reassigning
		/// the same value raises nothing.
		/// </summary>
		[ZalneMex.Controls.Editable(Min = 1, Max = 25, Help = "~EdgeSizeHelp")]
		public ZalneMex.CustomValues.Percent EdgeSize {
			set {
				if (MyEdgeSize != value) {
					MyEdgeSize = value;
					ZalneMex.GlobalChange.ChangeValue(this, "EdgeSize");
				}
			}
			get { return MyEdgeSize; }
		}

		/// <summary>
		/// Each edge setter follows the EdgeSize pattern: store the value, then report the property
		/// name to GlobalChange, skipping the report when nothing changed.
		/// </summary>
		[ZalneMex.Controls.Editable(Help = "~TopEdgeHelp")]
		public StampEdges TopEdge {
			set {
				if (MyTopEdge != value) {
					MyTopEdge = value;
					ZalneMex.GlobalChange.ChangeValue(this, "TopEdge");
				}
			}
			get { return MyTopEdge; }
		}

		[ZalneMex.Controls.Editable(Help = "~RightEdgeHelp")]
		public StampEdges RightEdge {
			set {
				if (MyRightEdge != value) {
					MyRightEdge = value;
					ZalneMex.GlobalChange.ChangeValue(this, "RightEdge");
				}
			}
			get { return MyRightEdge; }
		}

		[ZalneMex.Controls.Editable(Help = "~BottomEdgeHelp")]
		public StampEdges BottomEdge {
			set {
				if (MyBottomEdge != value) {
					MyBottomEdge = value;
					ZalneMex.GlobalChange.ChangeValue(this, "BottomEdge");
				}
			}
			get { return MyBottomEdge; }
		}

		[ZalneMex.Controls.Editable(Help = "~LeftEdgeHelp")]
		public StampEdges LeftEdge {
			set {
				if (MyLeftEdge != value) {
					MyLeftEdge = value;
					ZalneMex.GlobalChange.ChangeValue(this, "LeftEdge");
				}
			}
			get { return MyLeftEdge; }
		}

		public override RenderImage GetEditorImage() {
			return ImageManager.Get("Stamp");
		}

		/// <summary>
		/// Coordinates run from 0 to 100 on both axes. Each side's pattern starts at a centring
		/// offset and repeats while a whole period still fits. The last point reached is kept in
		/// MyX/MyY and joined to the next corner by a straight line, so a side whose loop draws
		/// nothing becomes a plain straight edge.
		/// </summary>
		public override List<ShapeElement> GetElements(double Ratio) {
			// Ratio is used as a divisor and multiplier below, so a negative value is mirrored,
			// and zero, NaN or infinity fall back to 1 to keep every size finite and positive.
			if (Ratio < 0) {
				Ratio = -Ratio;
			}
			if (double.IsInfinity(Ratio) || Ratio == 0 || double.IsNaN(Ratio)) {
				Ratio = 1;
			}
			List<ShapeElement> E = new List<ShapeElement>();

			// The edge size is the pattern unit on both axes, and one axis is stretched by the
			// ratio. With EdgeSize 5: Ratio 2 gives TopMaxYPer 10 and TopMaxXPer 5, Ratio 0.5
			// gives TopMaxXPer 10 and TopMaxYPer 5, and Ratio 1 leaves both at 5.
			double TopMaxXPer = MyEdgeSize.Value;
			double TopMaxYPer = MyEdgeSize.Value;
			if (Ratio > 1) {
				TopMaxYPer = ZalneMex.Tools.RoundDouble(TopMaxYPer * Ratio);
			} else {
				TopMaxXPer = ZalneMex.Tools.RoundDouble(TopMaxXPer / Ratio);
			}
			double Half = TopMaxXPer * 0.5;
			double HalfY = TopMaxYPer * 0.5;
			double Quarter = TopMaxXPer * 0.25;
			double QuarterY = TopMaxYPer * 0.25;

			// These are starting offsets that centre the repeating pattern on a side. With a unit
			// of 5: OffSetX2 = GetOffset(100, 0, 10) = 0 because ten periods fill 100 exactly,
			// OffSetX = GetOffset(100, 5, 10) = 5, and MaxOffSet = GetOffset(100, 5, 5) = 2.5. The
			// ...2 offsets serve the wave and circle styles, OffSetX/Y the box style and
			// MaxOffSet/Y the triangle style.
			double MaxOffSet = this.GetOffset(100, TopMaxXPer, TopMaxXPer);
			double MaxOffSetY = this.GetOffset(100, TopMaxYPer, TopMaxYPer);
			double OffSetX = this.GetOffset(100, TopMaxXPer, TopMaxXPer * 2);
			double OffSetY = this.GetOffset(100, TopMaxYPer, TopMaxYPer * 2);
			double OffSetX2 = this.GetOffset(100, 0, TopMaxXPer * 2);
			double OffSetY2 = this.GetOffset(100, 0, TopMaxYPer * 2);

			// This is the depth of a tooth or wave measured inward from the edge: three quarters
			// of the unit, or 3.75 for a unit of 5. LeftWaveX is the same for the vertical sides.
			double BottomWaveY = TopMaxYPer * 0.75;
			double LeftWaveX = TopMaxXPer * 0.75;
			// One period of the wave, circle and box patterns is two units, while the triangle
			// pattern repeats every single unit.
			double MyWidth = TopMaxXPer * 2;

			double MyHeight = TopMaxYPer * 2;
			// This is the width of a circle notch along the top and bottom, taken from the
			// horizontal unit (7.5 for a unit of 5). MyWidthHalf is the same for the right and
			// left sides, taken from the vertical unit.
			double MyHeightHalf = TopMaxXPer * 1.5;
			double MyWidthHalf = TopMaxYPer * 1.5;

			double MyX = 0;
			double MyY = 0;

			// Circle bounds are one and a half times the tooth depth: 3.75 × 1.5 = 5.625 for a
			// unit of 5.
			double RightOutsideCircleWidth = LeftWaveX * 1.5;
			double RightOutsideCircleHeight = BottomWaveY * 1.5;
			// The top side runs left to right along y = 0. Every case leaves MyX at the end of its
			// last period, and MyY stays 0.
			switch (this.MyTopEdge) {
				case StampEdges.Wave:
					// Each period draws three arcs one unit wide and BottomWaveY high, whose boxes
					// start half a unit before X, half a unit after X, and half a unit before the
					// period's end.
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeArc(X - TopMaxXPer / 2, 0, TopMaxXPer, BottomWaveY, 270, 90));
						E.Add(new ShapeArc(X + TopMaxXPer / 2, 0, TopMaxXPer, BottomWaveY, 180, -180));
						E.Add(new ShapeArc(X + MyWidth - TopMaxXPer / 2, 0, TopMaxXPer, BottomWaveY, 180, 90));
						MyX = X + MyWidth;
					}
					break;
				case StampEdges.OutsideCircle:
					// The arcs at each end of the period are joined by a straight line at half the
					// circle height, which is 2.8125 for a unit of 5.
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeArc(X - MyHeightHalf / 2, 0, MyHeightHalf, RightOutsideCircleHeight, 270, 90));
						E.Add(new ShapeLine(X + MyHeightHalf / 2, RightOutsideCircleHeight * 0.5, X + MyWidth - MyHeightHalf / 2, RightOutsideCircleHeight * 0.5));
						E.Add(new ShapeArc(X + MyWidth - MyHeightHalf / 2, 0, MyHeightHalf, RightOutsideCircleHeight, 180, 90));
						MyX = X + MyWidth;
					}
					break;
				case StampEdges.InsideCircle:
					// Trace with a unit of 5 and X = 0: a line from 0 to 1.25, then an arc 7.5
					// wide and 5.625 high whose box is centred on y = 0, then a line from 8.75 to
					// 10. With OffSetX2 = 0 the loop runs for X = 0 to 90, ten periods ending
					// exactly at 100.
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeLine(X, 0, X + Quarter, 0));
						E.Add(new ShapeArc(X + Quarter, -(RightOutsideCircleHeight * 0.5), MyHeightHalf, RightOutsideCircleHeight, 180, -180));
						E.Add(new ShapeLine(X + MyHeightHalf + Quarter, 0, X + MyWidth, 0));
						MyX = X + MyWidth;
					}
					break;
				case StampEdges.Box:
					// Each period is a flat run, a notch 5 wide and 3.75 deep for a unit of 5
					// (from X+2.5 to X+7.5), and another flat run. The bound keeps a quarter unit
					// clear at the far end: starting at 5, the loop runs X = 5 to 85 and stops at
					// 95, leaving the corner line to cover 95 to 100.
					for (double X = OffSetX; X <= 100 - Quarter - MyWidth; X += MyWidth) {
						E.Add(new ShapeLine(X, 0, X + Half, 0));
						E.Add(new ShapeLine(X + Half, 0, X + Half, BottomWaveY));
						E.Add(new ShapeLine(X + Half, BottomWaveY, X + MyHeightHalf, BottomWaveY));
						E.Add(new ShapeLine(X + MyHeightHalf, BottomWaveY, X + MyHeightHalf, 0));
						E.Add(new ShapeLine(X + MyHeightHalf, 0, X + MyWidth, 0));
						MyX = X + MyWidth;
					}
					break;
				case StampEdges.Triangle:
					// Triangles step by one unit from MaxOffSet, each reaching BottomWaveY at its
					// midpoint. With a unit of 5 they start at 2.5, and the bound of 93.75 allows
					// 19 of them, ending at 97.5.
					for (double X = MaxOffSet; X <= 100 - Quarter - TopMaxXPer; X += TopMaxXPer) {
						E.Add(new ShapeLine(X, 0, X + TopMaxXPer / 2, BottomWaveY));
						E.Add(new ShapeLine(X + TopMaxXPer / 2, BottomWaveY, X + TopMaxXPer, 0));
						MyX = X + TopMaxXPer;
					}
					break;
			}
			// This joins the last pattern point to the top-right corner. When the loop ran no
			// period, it is the whole straight top edge from (0, 0).
			E.Add(new ShapeLine(MyX, MyY, 100, 0));
			MyX = 100;
			MyY = 0;

			// The right side runs top to bottom along x = 100, mirroring the top side with the
			// vertical unit, and its teeth reach inward to 100 - LeftWaveX.
			switch (this.MyRightEdge) {
				case StampEdges.Wave:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeArc(100 - LeftWaveX, Y - TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 0, 90));
						E.Add(new ShapeArc(100 - LeftWaveX, Y + TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 270, -180));
						E.Add(new ShapeArc(100 - LeftWaveX, Y + MyHeight - TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 270, 90));
						MyY = Y + MyHeight;
					}
					break;
				case StampEdges.OutsideCircle:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeArc(100 - RightOutsideCircleWidth, Y - MyWidthHalf / 2, RightOutsideCircleWidth, MyWidthHalf, 0, 90));
						E.Add(new ShapeLine(100 - RightOutsideCircleWidth * 0.5, Y + MyWidthHalf * 0.5, 100 - RightOutsideCircleWidth * 0.5, Y + MyHeight - MyWidthHalf * 0.5));
						E.Add(new ShapeArc(100 - RightOutsideCircleWidth, Y + MyHeight - MyWidthHalf * 0.5, RightOutsideCircleWidth, MyWidthHalf, 270, 90));
						MyY = Y + MyHeight;
					}
					break;
				case StampEdges.InsideCircle:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeLine(100, Y, 100, Y + QuarterY));
						E.Add(new ShapeArc(100 - RightOutsideCircleWidth / 2, Y + QuarterY, RightOutsideCircleWidth, MyWidthHalf, 270, -180));
						E.Add(new ShapeLine(100, Y + MyWidthHalf + QuarterY, 100, Y + MyHeight));
						MyY = Y + MyHeight;
					}
					break;
				case StampEdges.Box:
					for (double Y = OffSetY; Y <= 100 - QuarterY - MyHeight; Y += MyHeight) {
						E.Add(new ShapeLine(100, Y, 100, Y + HalfY));
						E.Add(new ShapeLine(100, Y + HalfY, 100 - LeftWaveX, Y + HalfY));
						E.Add(new ShapeLine(100 - LeftWaveX, Y + HalfY, 100 - LeftWaveX, Y + MyWidthHalf));
						E.Add(new ShapeLine(100 - LeftWaveX, Y + MyWidthHalf, 100, Y + MyWidthHalf));
						E.Add(new ShapeLine(100, Y + MyWidthHalf, 100, Y + MyHeight));
						MyY = Y + MyHeight;
					}
					break;
				case StampEdges.Triangle:
					for (double Y = MaxOffSetY; Y <= 100 - TopMaxYPer - QuarterY; Y += TopMaxYPer) {
						E.Add(new ShapeLine(100, Y, 100 - LeftWaveX, Y + TopMaxYPer / 2));
						E.Add(new ShapeLine(100 - LeftWaveX, Y + TopMaxYPer / 2, 100, Y + TopMaxYPer));
						MyY = Y + TopMaxYPer;
					}
					break;
			}

			// This joins the last right-side point to the bottom-right corner, or draws the whole
			// right edge when no period was emitted.
			E.Add(new ShapeLine(MyX, MyY, 100, 100));
			MyX = 100;
			MyY = 100;

			// The bottom side runs right to left along y = 100. X counts distance from the right
			// corner, so every coordinate is written as 100 - X, and MyX ends at the left end of
			// the last period.
			switch (this.MyBottomEdge) {
				case StampEdges.Wave:
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeArc(100 - X - TopMaxXPer / 2, 100 - BottomWaveY, TopMaxXPer, BottomWaveY, 90, 90));
						E.Add(new ShapeArc(100 - X - TopMaxXPer - TopMaxXPer / 2, 100 - BottomWaveY, TopMaxXPer, BottomWaveY, 0, -180));
						E.Add(new ShapeArc(100 - X - MyWidth - TopMaxXPer / 2, 100 - BottomWaveY, TopMaxXPer, BottomWaveY, 0, 90));
						MyX = 100 - X - MyWidth;
					}
					break;
				case StampEdges.OutsideCircle:
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeArc(100 - X - MyHeightHalf / 2, 100 - RightOutsideCircleHeight, MyHeightHalf, RightOutsideCircleHeight, 90, 90));
						E.Add(new ShapeLine(100 - X - MyHeightHalf / 2, 100 - RightOutsideCircleHeight * 0.5, 100 - X - MyWidth + MyHeightHalf / 2, 100 - RightOutsideCircleHeight * 0.5));
						E.Add(new ShapeArc(100 - X - MyWidth - MyHeightHalf / 2, 100 - RightOutsideCircleHeight, MyHeightHalf, RightOutsideCircleHeight, 0, 90));
						MyX = 100 - X - MyWidth;
					}
					break;
				case StampEdges.InsideCircle:
					for (double X = OffSetX2; X <= 100 - MyWidth; X += MyWidth) {
						E.Add(new ShapeLine(100 - X, 100, 100 - X - Quarter, 100));
						E.Add(new ShapeArc(100 - X - MyHeightHalf - Quarter, 100 - RightOutsideCircleHeight / 2, MyHeightHalf, RightOutsideCircleHeight, 0, -180));
						E.Add(new ShapeLine(100 - X - MyHeightHalf - Quarter, 100, 100 - X - MyWidth, 100));
						MyX = 100 - X - MyWidth;
					}
					break;
				case StampEdges.Box:
					for (double X = OffSetX; X <= 100 - Quarter - MyWidth; X += MyWidth) {
						E.Add(new ShapeLine(100 - X, 100, 100 - X - Half, 100));
						E.Add(new ShapeLine(100 - X - Half, 100, 100 - X - Half, 100 - BottomWaveY));
						E.Add(new ShapeLine(100 - X - Half, 100 - BottomWaveY, 100 - X - MyHeightHalf, 100 - BottomWaveY));
						E.Add(new ShapeLine(100 - X - MyHeightHalf, 100 - BottomWaveY, 100 - X - MyHeightHalf, 100));
						E.Add(new ShapeLine(100 - X - MyHeightHalf, 100, 100 - X - MyWidth, 100));
						MyX = 100 - X - MyWidth;
					}
					break;
				case StampEdges.Triangle:
					for (double X = MaxOffSet; X <= 100 - TopMaxXPer - Quarter; X += TopMaxXPer) {
						E.Add(new ShapeLine(100 - X, 100, 100 - X - TopMaxXPer / 2, 100 - BottomWaveY));
						E.Add(new ShapeLine(100 - X - TopMaxXPer / 2, 100 - BottomWaveY, 100 - X - TopMaxXPer, 100));
						MyX = 100 - X - TopMaxXPer;
					}
					break;
			}
			// This joins the last bottom point to the bottom-left corner, or draws the whole
			// bottom edge when no period was emitted.
			E.Add(new ShapeLine(MyX, MyY, 0, 100));
			MyX = 0;
			MyY = 100;

			// The left side runs bottom to top along x = 0, with Y measured up from the bottom
			// corner and written as 100 - Y.
			switch (this.MyLeftEdge) {
				case StampEdges.Wave:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeArc(0, 100 - Y - TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 180, 90));
						E.Add(new ShapeArc(0, 100 - Y - TopMaxYPer - TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 90, -180));
						E.Add(new ShapeArc(0, 100 - Y - MyHeight - TopMaxYPer / 2, LeftWaveX, TopMaxYPer, 90, 90));
						MyY = 100 - Y - MyHeight;
					}
					break;
				case StampEdges.OutsideCircle:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeArc(0, 100 - Y - MyWidthHalf / 2, RightOutsideCircleWidth, MyWidthHalf, 180, 90));
						E.Add(new ShapeLine(RightOutsideCircleWidth / 2, 100 - Y - MyWidthHalf / 2, RightOutsideCircleWidth / 2, 100 - Y - MyHeight + MyWidthHalf / 2));
						E.Add(new ShapeArc(0, 100 - Y - MyHeight - MyWidthHalf / 2, RightOutsideCircleWidth, MyWidthHalf, 90, 90));
						MyY = 100 - Y - MyHeight;
					}
					break;
				case StampEdges.InsideCircle:
					for (double Y = OffSetY2; Y <= 100 - MyHeight; Y += MyHeight) {
						E.Add(new ShapeLine(0, 100 - Y, 0, 100 - Y - QuarterY));
						E.Add(new ShapeArc(-(RightOutsideCircleWidth / 2), 100 - Y - MyWidthHalf - QuarterY, RightOutsideCircleWidth, MyWidthHalf, 90, -180));
						E.Add(new ShapeLine(0, 100 - Y - MyWidthHalf - QuarterY, 0, 100 - Y - MyHeight));
						MyY = 100 - Y - MyHeight;
					}
					break;
				case StampEdges.Box:
					for (double Y = OffSetY; Y <= 100 - QuarterY - MyHeight; Y += MyHeight) {
						E.Add(new ShapeLine(0, 100 - Y, 0, 100 - Y - HalfY));
						E.Add(new ShapeLine(0, 100 - Y - HalfY, LeftWaveX, 100 - Y - HalfY));
						E.Add(new ShapeLine(LeftWaveX, 100 - Y - HalfY, LeftWaveX, 100 - Y - MyWidthHalf));
						E.Add(new ShapeLine(LeftWaveX, 100 - Y - MyWidthHalf, 0, 100 - Y - MyWidthHalf));
						E.Add(new ShapeLine(0, 100 - Y - MyWidthHalf, 0, 100 - Y - MyHeight));
						MyY = 100 - Y - MyHeight;
					}
					break;
				case StampEdges.Triangle:
					for (double Y = MaxOffSetY; Y <= 100 - TopMaxYPer - QuarterY; Y += TopMaxYPer) {
						E.Add(new ShapeLine(0, 100 - Y, LeftWaveX, 100 - Y - TopMaxYPer / 2));
						E.Add(new ShapeLine(LeftWaveX, 100 - Y - TopMaxYPer / 2, 0, 100 - Y - TopMaxYPer));
						MyY = 100 - Y - TopMaxYPer;
					}
					break;
				default:
					E.Add(new ShapeLine(0, 100, 0, 0));
					break;
			}
			// This joins the last left-side point to the origin where the top side began, then
			// closes the path.
			E.Add(new ShapeLine(MyX, MyY, 0, 0));
			E.Add(new ShapeClose());
			return E;
		}

		/// <summary>
		/// Splits what is left over after whole steps into equal margins. Total minus Reduce is
		/// divided into whole steps, truncated by the int cast, and the remainder plus Reduce is
		/// halved. Example: GetOffset(100, 0, 14) gives 7 steps and remainder 2, so the offset is 1
		/// and a pattern with period 14 starts 1 in and ends 1 short.
		/// </summary>
		private double GetOffset(double Total, double Reduce, double Step) {
			double MaxTest = Total - Reduce;
			int Count = (int)(MaxTest / (double)(Step));
			double Remainder = MaxTest - Count * Step;
			return (Reduce + Remainder) / 2;
		}

		/// <summary>
		/// Reads optional attributes. A missing attribute, or one that fails to convert, leaves the
		/// field unchanged because the empty catch blocks swallow the exception. Enum names are
		/// matched ignoring case. Fields are set directly, so no GlobalChange notice is raised.
		/// </summary>
		protected internal override void LoadCustomValues(XmlNode N) {
			if (N.Attributes["edgesize"] != null) {
				try {
					this.MyEdgeSize = new ZalneMex.CustomValues.Percent(ZalneMex.Tools.ToInt(N.Attributes["edgesize"].Value));
				} catch { }
			}
			if (N.Attributes["topedge"] != null) {
				try {
					this.MyTopEdge = (StampEdges)Enum.Parse(typeof(StampEdges), N.Attributes["topedge"].Value, true);
				} catch { }
			}
			if (N.Attributes["bottomedge"] != null) {
				try {
					this.MyBottomEdge = (StampEdges)Enum.Parse(typeof(StampEdges), N.Attributes["bottomedge"].Value, true);
				} catch { }
			}
			if (N.Attributes["rightedge"] != null) {
				try {
					this.MyRightEdge = (StampEdges)Enum.Parse(typeof(StampEdges), N.Attributes["rightedge"].Value, true);
				} catch { }
			}
			if (N.Attributes["leftedge"] != null) {
				try {
					this.MyLeftEdge = (StampEdges)Enum.Parse(typeof(StampEdges), N.Attributes["leftedge"].Value, true);
				} catch { }
			}
		}
		/// <summary>
		/// Copies the edge settings from the given shape into this one, bypassing the setters. The
		/// argument must be a Stamp, or the cast throws.
		/// </summary>
		protected internal override void CopyCustomValues(Shape NewShape) {
			Stamp NewStamp = (Stamp)NewShape;
			this.MyTopEdge = NewStamp.TopEdge;
			this.MyBottomEdge = NewStamp.BottomEdge;
			this.MyLeftEdge = NewStamp.LeftEdge;
			this.MyRightEdge = NewStamp.RightEdge;
			this.MyEdgeSize = NewStamp.EdgeSize;
		}

		/// <summary>
		/// Returns attribute text with a leading space per attribute, writing only values that
		/// differ from the initial ones (5 and InsideCircle). Omitted attributes stay at those
		/// values when LoadCustomValues runs on a fresh instance. The attribute names match those
		/// LoadCustomValues reads.
		/// </summary>
		protected internal override string SaveCustomValues() {
			StringBuilder SB = new StringBuilder();
			if (this.MyEdgeSize.Value != 5) {
				SB.Append(" edgesize=\"" + this.MyEdgeSize.ToString() + "\"");
			}
			if (MyTopEdge != StampEdges.InsideCircle) {
				SB.Append(" topedge=\"" + this.MyTopEdge.ToString() + "\"");
			}
			if (MyBottomEdge != StampEdges.InsideCircle) {
				SB.Append(" bottomedge=\"" + this.MyBottomEdge.ToString() + "\"");
			}
			if (MyLeftEdge != StampEdges.InsideCircle) {
				SB.Append(" leftedge=\"" + this.MyLeftEdge.ToString() + "\"");
			}
			if (MyRightEdge != StampEdges.InsideCircle) {
				SB.Append(" rightedge=\"" + this.MyRightEdge.ToString() + "\"");
			}
			return SB.ToString();
		}
	}
}
