/*
 * Stores one drawing layer: an ordered list of shape contours that share one fill and border
 * style. A layer can be loaded from XML, saved back to XML, written out as an SVG path, and drawn
 * as an editor preview. Refresh must run after shapes change. It recomputes the cached Bounds and
 * rebuilds the element list, in a 0..100 coordinate space, that GetElements and GetPath read.
 * Style setters raise a GlobalChange notification only when the value actually changes.
 * Constructors, LoadStyle, the duplicate constructor and the IsClosed setter write the fields
 * directly and raise none.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using ZalneMex;
using ZalneMex.Utilities;
using DalraNia.Animation;
using ZalneMex.Controls;
using System.Drawing.Drawing2D;
using System.Xml;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace DalraNia.VectorDrawing
{
	/// <summary>
	/// Data structure for holding zero, one or many path contours.
	/// </summary>
	class DrawingLayer : IEditableObject, IUndoItemList, INestChoose
	{
		/// <summary>
		/// Shape order matters. Refresh, ToSVG and ToXml walk this list front to back, and Match
		/// compares two layers index by index.
		/// </summary>
		private List<IDrawingShape> MyShapes = new List<IDrawingShape>();
		/// <summary>
		/// These three colour defaults must stay equal to the fallbacks in LoadStyle and the
		/// defaults ToXml checks. ToXml leaves out a colour that equals its default, and a load
		/// without that attribute restores it from here.
		/// </summary>
		private Color MyColor = IconColors.Blue;
		private Color MyBorderColor = IconColors.DarkBlue;
		private Color MyGradientColor = IconColors.LightBlue;
		private BorderTypes MyBorderType = BorderTypes.None;
		private int MyBorderWidth = 1;
		/// <summary>
		/// Cached layer bounds. Only Refresh updates them, so they stay an empty rectangle until
		/// the first Refresh.
		/// </summary>
		private RectangleF MyBounds = new RectangleF();
		/// <summary>
		/// No initializer, so it holds the enum's default value until LoadStyle or the setter
		/// changes it.
		/// </summary>
		private FillTypes MyFillType;
		private string MyName;
		/// <summary>
		/// Rebuilt from scratch by every Refresh. GetElements hands out this same list object.
		/// </summary>
		private List<ShapeElement> MyElements = new List<ShapeElement>();
		private bool MyChosen;
		private Degrees MyGradientAngle = new Degrees(0);
		private bool MyIsClosed = true;
		/// <summary>
		/// Lets the first Refresh fill in Bounds without raising a "Bounds" change notification.
		/// </summary>
		private bool MyIsFirstRefresh = true;
		/// <summary>
		/// Focal offsets for a radial gradient, as percent relative to the centre. ToSVG adds 50 to
		/// them, and the editor limits them to -50..50.
		/// </summary>
		private Easing MyGradientCenterX = new Easing(0);
		private Easing MyGradientCenterY = new Easing(0);
	

		/// <summary>
		/// Creates an empty layer with the default style. Shapes are added later through Add or
		/// AddItem.
		/// </summary>
		public DrawingLayer()
		{
		}

		/// <summary>
		/// Constructor that loads a path from an XML node.
		/// </summary>
		/// <param name="N">XML node containing the path.</param>
		public DrawingLayer(XmlNode N)
		{
			// Style attributes are read first; the type attribute and child nodes follow.
			LoadStyle(N);

			// Backwards compatibility.
			if (N.Attributes["type"] != null && N.Attributes["type"].Value != "Shape")
			{
				// A type other than "Shape" (for example "Lines") marks the layer open. A missing
				// type attribute leaves it closed. The field is set directly, so the border type
				// just read by LoadStyle is kept and not forced to Solid.
				MyIsClosed = false;
			}
			
			if (N.Attributes["name"] != null)
			{
				MyName = N.Attributes["name"].Value;
			}

			// Read child nodes.
			for (XmlNode Shape = N.FirstChild ; Shape != null ; Shape = Shape.NextSibling)
			{
				// Child nodes with any other name are skipped silently.
				if (Shape.Name == "Shape")
				{
					MyShapes.Add(new DrawingShape(Shape));
                }
				else if (Shape.Name == "Lines")
				{
					// Backwards compatibility.
					MyShapes.Add(new DrawingLines(Shape));
				}
			}
		}

		/// <summary>
		/// Load style from XML node.
		/// </summary>
		/// <param name="N">Xml node.</param>
		public void LoadStyle(XmlNode N)
		{
			if (N.Attributes["color"] != null)
			{
				// A colour attribute that is present but fails to convert takes the same default
				// that the field initializer uses.
				MyColor = Tools.ToColor(N.Attributes["color"].Value, IconColors.Blue);
			}

			if (N.Attributes["bordercolor"] != null)
			{
				MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, IconColors.DarkBlue);
			}

			if (N.Attributes["gradientcolor"] != null)
			{
				MyGradientColor = Tools.ToColor(N.Attributes["gradientcolor"].Value, IconColors.LightBlue);
			}

			if (N.Attributes["gradientangle"] != null)
			{
				// Degrees is built from the raw attribute text.
				MyGradientAngle = new Degrees(N.Attributes["gradientangle"].Value);
			}

			if (N.Attributes["borderwidth"] != null)
			{
				MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
			}

			if (N.Attributes["gradientcenterx"] != null)
			{
				MyGradientCenterX = new Easing(Tools.ToDouble(N.Attributes["gradientcenterx"].Value));
			}

			if (N.Attributes["gradientcentery"] != null)
			{
				MyGradientCenterY = new Easing(Tools.ToDouble(N.Attributes["gradientcentery"].Value));
			}
			
			// Backwards compatibility.
			if (N.Attributes["filltype"] != null)
			{
				// Enum.Parse throws on a name that is not a member. The empty catch keeps the
				// previous fill type in that case, so an unknown value does not stop the load.
				try
				{
					MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), N.Attributes["filltype"].Value);
				}
				catch
				{
				}
			}
			
			if (N.Attributes["bordertype"] != null)
			{
				try
				{
					// An unknown border type name is also ignored, which leaves the current border
					// type unchanged.
					MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Test if the style in this layer is similair to another style.
		/// All objects in a layer do not have to have the same style, 
		/// so theres no point in comparing two layers' styles directly.
		/// Instead, check if they are filled or unfilled, and if their
		/// borders are similair.
		/// </summary>
		/// <param name="NewLayer">New object to test.</param>
		/// <returns>True if the styles are similair.</returns>
		public bool MatchStyle(DrawingLayer NewLayer)
		{
			// Only the other layer's fill type is checked here. A Gradient or RadialGradient layer
			// never matches, while Solid and None both pass.
			if (NewLayer.FillType != FillTypes.Solid && NewLayer.FillType != FillTypes.None)
			{
				return false;
			}
			// The border settings, fill colour and open/closed state must all be equal. Gradient
			// colour, angle and centre are not compared.
			if (NewLayer.BorderColor != BorderColor || NewLayer.BorderType != BorderType || NewLayer.BorderWidth != BorderWidth ||
				NewLayer.Color != Color || NewLayer.IsClosed != IsClosed)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Check if a new layer overlaps with this layer.
		/// Breaks at the first object overlapping.
		/// </summary>
		/// <param name="NewLayer">New layer.</param>
		/// <returns>True if the objects overlaps.</returns>
		public bool Overlap(DrawingLayer NewLayer)
		{
			// Test for all shapes in the new layer.
			for (int c = 0 ; c < NewLayer.Count ; c++)
			{
				// Test for all shapes in this layer.
				for (int s = 0 ; s < MyShapes.Count ; s++)
				{
					// Compares bounding rectangles only. Two shapes whose boxes intersect count as
					// overlapping even if their contours never touch. A layer with no shapes on
					// either side returns false.
					if (NewLayer[c].GetBounds().IntersectsWith(MyShapes[s].GetBounds()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Scale all lines in this layer.
		/// </summary>
		/// <param name="ScaleX">Horizontal scale factor.</param>
		/// <param name="ScaleY">Vertical scale factor.</param>
		public void Scale(double ScaleX, double ScaleY)
		{
			// The border width scales by the length of the (ScaleX, ScaleY) vector over sqrt(2),
			// then rounds. For example, ScaleX = ScaleY = 2 gives a factor of 2, so width 3
			// becomes 6, and ScaleX = 2, ScaleY = 1 gives about 1.58, so width 3 becomes 5.
			MyBorderWidth = (int)Math.Round((double)MyBorderWidth * Math.Sqrt((ScaleX * ScaleX + ScaleY * ScaleY) / 2));
			// Each shape is scaled in its own coordinates. Bounds and elements keep their old
			// values until Refresh runs again.
			for (int i = 0 ; i < MyShapes.Count ; i++)
			{
				MyShapes[i].Scale(ScaleX, ScaleY);
			}
		}

		public string Name
		{
			get
			{
				return MyName;
			}
			set
			{
				MyName = value;
			}
		}

		public bool IsClosed
		{
			get
			{
				return MyIsClosed;
			}
			set
			{
				MyIsClosed = value;
				// Opening a layer forces a solid border, because ToSVG writes fill="none" for open
				// layers and only a stroke remains visible. This setter, unlike the others, raises
				// no GlobalChange notification.
				if (!value)
				{
					MyBorderType = BorderTypes.Solid;
				}
			}
		}

		[Editable(Requires = new string[]{"IsClosed"}, Help = "~FillTypeHelp")]
		public FillTypes FillType
		{
			get
			{
				return MyFillType;
			}
			set
			{
				// The equality guard keeps a repeated assignment of the same value from raising a
				// change notification. Every editable setter below uses the same pattern.
				if (MyFillType != value)
				{
					MyFillType = value;
					GlobalChange.ChangeValue(this, "FillType");
				}
			}
		}

		[Editable(RequiresValue = new string[]{"FillType", "Gradient"}, Help = "~GradientAngleHelp")]
		public Degrees GradientAngle
		{
			get
			{
				return MyGradientAngle;
			}
			set
			{
				if (MyGradientAngle != value)
				{
					MyGradientAngle = value;
					GlobalChange.ChangeValue(this, "GradientAngle");
				}
			}
		}

		/// <summary>
		/// With the +50 offset in ToSVG, the -50..50 range maps the focal point onto 0%..100% of
		/// the box. For example, -20 becomes fx="30%".
		/// </summary>
		[Editable(Min = -50, Max = 50, RequiresValue = new string[]{"FillType", "RadialGradient"}, Help = "~GradientCenterXHelp")]
		public Easing GradientCenterX
		{
			get
			{
				return MyGradientCenterX;
			}
			set
			{
				if (MyGradientCenterX != value)
				{
					MyGradientCenterX = value;
					GlobalChange.ChangeValue(this, "GradientCenterX");
				}
			}
		}

		[Editable(Min = -50, Max = 50, RequiresValue = new string[]{"FillType", "RadialGradient"}, Help = "~GradientCenterYHelp")]
		public Easing GradientCenterY
		{
			get
			{
				return MyGradientCenterY;
			}
			set
			{
				if (MyGradientCenterY != value)
				{
					MyGradientCenterY = value;
					GlobalChange.ChangeValue(this, "GradientCenterY");
				}
			}
		}

		[Editable(AllowAlpha = true, Requires = new string[]{"IsClosed"}, Help = "~ColorHelp")]
		public Color Color
		{
			get
			{
				return MyColor;
			}
			set
			{
				if (MyColor != value)
				{
					MyColor = value;
					GlobalChange.ChangeValue(this, "Color");
				}
			}
		}
		
		public bool IsGradientFill
		{
			get
			{
				// An open layer never counts as gradient-filled, even when FillType is a gradient.
				return (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient) && IsClosed;
			}
		}

		[Editable(AllowAlpha = true, Requires = new string[]{"IsGradientFill"}, Help = "~GradientColorHelp")]
		public Color GradientColor
		{
			get
			{
				return MyGradientColor;
			}
			set
			{
				if (MyGradientColor != value)
				{
					MyGradientColor = value;
					GlobalChange.ChangeValue(this, "GradientColor");
				}
			}
		}

		[Editable(Help = "~BorderTypeHelp")]
		public BorderTypes BorderType
		{
			get
			{
				return MyBorderType;
			}
			set
			{
				if (MyBorderType != value)
				{
					MyBorderType = value;
					GlobalChange.ChangeValue(this, "BorderType");
				}
			}
		}

		[Editable(AllowAlpha = true, RequiresValue = new string[]{"BorderType", "!None"}, Help = "~BorderColorHelp")]
		public Color BorderColor
		{
			get
			{
				return MyBorderColor;
			}
			set
			{
				if (MyBorderColor != value)
				{
					MyBorderColor = value;
					GlobalChange.ChangeValue(this, "BorderColor");
				}
			}
		}

		[Editable(Min = 0, Max = 100, RequiresValue = new string[]{"BorderType", "!None"}, Help = "~BorderWidthHelp")]
		public int BorderWidth
		{
			get
			{
				return MyBorderWidth;
			}
			set
			{
				if (MyBorderWidth != value)
				{
					MyBorderWidth = value;
					GlobalChange.ChangeValue(this, "BorderWidth");
				}
			}
		}

		/// <summary>
		/// The bounds of all the shapes in this layer.
		/// </summary>
		public RectangleF Bounds
		{
			get
			{
				return MyBounds;
			}
		}

		/// <summary>
		/// Builds the union of the shape bounds, starting from the first shape and stretching each
		/// edge outward. Example: first (0,0,10,10) and second (5,-2,10,4). The right edge grows to
		/// 15 and the top moves to -2, which gives (0,-2,15,12).
		/// </summary>
		private RectangleF GetBounds()
		{
			RectangleF Result = new RectangleF();

			// Check first shape.
			if (MyShapes.Count > 0)
			{
				Result = MyShapes[0].GetBounds();
			}

			// Check all shapes.
			RectangleF R;
			for (int i = 1 ; i < MyShapes.Count ; i++)
			{
				// Shapes after the first are skipped when they have no lines, so empty contours do
				// not pull the union toward their bounds.
				if (MyShapes[i].Count > 0)
				{					
					R = MyShapes[i].GetBounds();
					if (R.Right > Result.Right)
					{
						Result.Width += (R.Right - Result.Right);
					}
					if (R.Bottom > Result.Bottom)
					{
						Result.Height += (R.Bottom - Result.Bottom);
					}
					if (R.Left < Result.Left)
					{
						Result.Width += (Result.Left - R.Left);
						Result.X = R.Left;
					}
					if (R.Top < Result.Top)
					{
						Result.Height += (Result.Top - R.Top);
						Result.Y = R.Top;
					}
				}
			}
			// A zero width or height is raised to 1, so the 100 / width and 100 / height scales in
			// Refresh stay finite. A single horizontal line, for example, gets height 1.
			if (Result.Width == 0)
			{
				Result.Width = 1;
			}
			if (Result.Height == 0)
			{
				Result.Height = 1;
			}
			return Result;
		}

		/// <summary>
		/// Duplicate this layer.
		/// </summary>
		/// <param name="NewLayer">Layer to duplicate.</param>
		public DrawingLayer(DrawingLayer NewLayer)
		{
			// Duplicate all shapes.
			for (int i = 0 ; i < NewLayer.Count ; i++)
			{
				// Each shape is added through its own Duplicate rather than by reusing the same
				// shape objects.
				Add(NewLayer[i].Duplicate());
			}

			// Duplicate style information.
			MyName = NewLayer.Name;
			// Style is copied into the fields, bypassing the setters, so no change notifications
			// fire. Bounds and elements are not copied, so the duplicate needs Refresh before
			// GetPath or ToSVG.
			MyColor = NewLayer.Color;
			MyBorderColor = NewLayer.BorderColor;
			MyGradientColor = NewLayer.GradientColor;
			MyBorderWidth = NewLayer.BorderWidth;
			MyFillType = NewLayer.FillType;
			MyBorderType = NewLayer.BorderType;
			MyGradientAngle = NewLayer.GradientAngle;
			MyIsClosed = NewLayer.IsClosed;
			MyGradientCenterX = NewLayer.GradientCenterX;
			MyGradientCenterY = NewLayer.GradientCenterY;
		}
		
		/// <summary>
		/// Duplicate this layer.
		/// </summary>
		/// <returns>Duplicate.</returns>
		public DrawingLayer Duplicate()
		{
			return new DrawingLayer(this);
		}

		/// <summary>
		/// Does all contours have the exact same points as another list of contours?
		/// </summary>
		/// <param name="NewData">List of contours to compare.</param>
		/// <returns>True if they match.</returns>
		public bool Match(DrawingLayer NewData)
		{
			// Checks run from cheap to expensive: shape count, name, every style value, then each
			// shape in order. The same shapes in a different order do not match.
			if (MyShapes.Count != NewData.Count)
			{
				return false;
			}
			if (Name != NewData.Name)
			{
				return false;
			}
			if (NewData.Color != Color || NewData.BorderColor != BorderColor || 
				NewData.GradientColor != GradientColor || NewData.BorderWidth != BorderWidth ||
				NewData.FillType != FillType || NewData.BorderType != BorderType ||
				NewData.GradientCenterX != GradientCenterX || NewData.GradientCenterY != GradientCenterY ||
				NewData.GradientAngle != GradientAngle || NewData.IsClosed != IsClosed)
			{
				return false;
			}
			for (int i = 0 ; i < MyShapes.Count ; i++)
			{
				if (!MyShapes[i].Match(NewData[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Number of shapes in this layer.
		/// </summary>
		public int Count
		{
			get
			{
				return MyShapes.Count; 
			}
		}

		/// <summary>
		/// Total number of lines in this layer.
		/// </summary>
		public int CountLines
		{
			get
			{
				int Result = 0;
				for (int i = 0 ; i < MyShapes.Count ; i++)
				{
					// Sums the line count of every shape.
					Result += MyShapes[i].Count;
				}
				return Result;
			}
		}

		/// <summary>
		/// Add a new shape.
		/// </summary>
		/// <param name="NewShape">New shape.</param>
		public void Add(IDrawingShape NewShape)
		{
			MyShapes.Add(NewShape);
		}

		/// <summary>
		/// Remove a shape.
		/// </summary>
		/// <param name="Index">Shape index.</param>
		public void Remove(int Index)
		{
			// List.RemoveAt throws ArgumentOutOfRangeException for an index outside 0..Count-1.
			MyShapes.RemoveAt(Index);
		}
		
		/// <summary>
		/// Get a shape.
		/// </summary>
		public IDrawingShape this[int Index]
		{
			get
			{
				return MyShapes[Index];
			}
		}

		/// <summary>
		/// Remove useless lines and shapes.
		/// </summary>
		public void Clean()
		{
			IDrawingShape Shape = null;

			// The loop walks backwards so that RemoveAt does not shift shapes that have not been
			// visited yet.
			for (int i = MyShapes.Count - 1 ; i >= 0 ; i--)
			{
				Shape = MyShapes[i];
				Shape.Clean();
				// A shape that its own Clean emptied is dropped from the layer.
				if (Shape.Count == 0)
				{
					MyShapes.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Clean all points of the shapes in this layer.
		/// </summary>
		/// <param name="Quality">Quality (lower values gives more cleaning).</param>
		public void LightClean(int Quality)
		{
			IDrawingShape Shape = null;

			for (int i = MyShapes.Count - 1 ; i >= 0 ; i--)
			{
				Shape = MyShapes[i];
				// Quality goes straight to each shape, and a shape left with no lines is removed,
				// as in Clean.
				Shape.LightClean(Quality);
				if (Shape.Count == 0)
				{
					MyShapes.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Refresh lines into shape elements.
		/// </summary>
		public void Refresh()
		{
			// Recomputes the bounds, then converts every line into normalised coordinates where
			// the bounds span 0..100 on both axes. Example: bounds (10,20,50,25) give scales 2 and
			// 4, so point (35,30) becomes (50,40).
			if (MyShapes.Count == 0)
			{
				MyBounds = new RectangleF();
			}
			else
			{
				MyBounds = GetBounds();
			}
			MyElements.Clear();

			if (MyShapes.Count > 0)
			{
				IDrawingShape Shape = null;
				DrawingLine Line = null;
				RectangleF LineR;
				double ScaleX = 100.0 / MyBounds.Width;
				double ScaleY = 100.0 / MyBounds.Height;
				for (int i = 0 ; i < MyShapes.Count ; i++)
				{
					Shape = MyShapes[i];
					// An open marker goes before every open shape except the first. Every closed
					// shape ends with a close element.
					if (i > 0 && !Shape.IsClosed)
					{
						MyElements.Add(new ShapeOpen());
					}
					for (int j = 0 ; j < Shape.Count ; j++)
					{
						Line = Shape[j];
						// Adjust 0 marks a straight line. Any other value is treated as an arc,
						// described by its enclosing rectangle and its start and sweep angles.
						if (Line.Adjust == 0)
						{
							MyElements.Add(new ShapeLine((Line.A.X - MyBounds.Left) * ScaleX, (Line.A.Y - MyBounds.Top) * ScaleY,
								(Line.B.X - MyBounds.Left) * ScaleX, (Line.B.Y - MyBounds.Top) * ScaleY));
						}
						else
						{
							LineR = Line.GetArcBounds();
							MyElements.Add(new ShapeArc((LineR.Left - MyBounds.Left) * ScaleX,
								(LineR.Top - MyBounds.Top) * ScaleY, LineR.Width * ScaleX, LineR.Height * ScaleY,
								Line.GetStartAngle(), Line.GetSweepAngle()));
						}
					}
					if (Shape.IsClosed)
					{
						MyElements.Add(new ShapeClose());
					}
				}
			}

			// After the first Refresh, every call notifies "Bounds", even when the bounds did not
			// change.
			if (!MyIsFirstRefresh)
			{
				GlobalChange.ChangeValue(this, "Bounds");
			}
			MyIsFirstRefresh = false;
		}

		/// <summary>
		/// Create SVG tags and data.
		/// </summary>
		/// <param name="Left">Horizontal translation.</param>
		/// <param name="Top">Vertical translation.</param>
		/// <param name="Index">Index for gradient ID tag.</param>
		/// <returns>SVG.</returns>
		public string ToSVG(int Left, int Top, int Index)
		{
			StringBuilder Result = new StringBuilder();

			// A defs block is written for both gradient types. For an open layer it stays empty,
			// because both branches inside need IsClosed.
			if (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient)
			{
				Result.Append("<defs>\r\n");
				if (IsClosed && FillType == FillTypes.Gradient)
				{
					// The angle is shifted by 90 degrees and turned into radians. The gradient
					// runs between two opposite points on a radius-50 circle around (50%,50%).
					// Angle 0 gives x1=50% y1=0% to x2=50% y2=100%, so Color sits at the top.
					double GradientDegrees = (double)(GradientAngle + 90) * (Math.PI / 180.0);

					int X1 = 50 + (int)(50.0 * Math.Cos(GradientDegrees));
					int Y1 = 50 + (int)(50.0 * Math.Sin(GradientDegrees));
					int X2 = 50 + (int)(50.0 * Math.Cos(GradientDegrees + Math.PI));
					int Y2 = 50 + (int)(50.0 * Math.Sin(GradientDegrees + Math.PI));

					Result.Append("<linearGradient id=\"Gradient" + Index +  "\" x1=\"" + X2 + "%\" y1=\"" + Y2 +
						"%\" x2=\"" + X1 + "%\" y2=\"" + Y1 + "%\" ><stop offset=\"0%\" style=\"stop-color:" +
						Tools.FromSolidColor(Color) + ";stop-opacity:" + Tools.ToMoney((double)Color.A / 255.0) +
						";\"/><stop offset=\"100%\" style=\"stop-color:" + Tools.FromSolidColor(GradientColor) + ";stop-opacity:" +
						Tools.ToMoney((double)GradientColor.A / 255.0) + ";\"/></linearGradient>\r\n");
				}
				else if (IsClosed && FillType == FillTypes.RadialGradient)
				{
					// (int)Math.Sqrt(5000) is 70: the distance from the centre to a corner of a
					// 100 by 100 box, truncated, so the gradient reaches the corners.
					int Radius = (int)Math.Sqrt(5000);
					Result.Append("<radialGradient id=\"Gradient" + Index + "\" cx=\"50%\" cy=\"50%\" r=\"" + Radius + "%\" fx=\"" +
						Tools.ToDoubleOrInt((double)GradientCenterX + 50) + "%\" fy=\"" + Tools.ToDoubleOrInt((double)GradientCenterY + 50) +
						"%\"><stop offset=\"0%\" style=\"stop-color:" + Tools.FromSolidColor(Color) +
						";stop-opacity:" + Tools.ToMoney((double)Color.A / 255.0) +
						";\"/><stop offset=\"100%\" style=\"stop-color:" + Tools.FromSolidColor(GradientColor) +
						";stop-opacity:" + Tools.ToMoney((double)GradientColor.A / 255.0) + ";\"/></radialGradient>\r\n");
				}
				Result.Append("</defs>\r\n");
			}

			// Contours.
			Result.Append("<path id=\"" + Tools.AttEncode(Name) + "\" d=\"");
			for (int i = 0 ; i < MyShapes.Count ; i++)
			{
				Result.Append(GetSVGPathData(Left, Top, MyShapes[i]));
			}
			Result.Append("\"");

			// Color.
			if (IsClosed && FillType != FillTypes.None)
			{
				// The even-odd rule makes contours nested inside one another cut holes, because
				// all shapes share this single path.
				Result.Append(" fill-rule=\"evenodd\"");
				if (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient)
				{
					Result.Append(" fill=\"url(#Gradient" + Index + ")\"");
				}
				else
				{
					Result.Append(" fill=\"" + Tools.FromSolidColor(Color) + "\"");
					// Colour alpha 0..255 maps to opacity 0..1. For example, A = 128 gives about
					// 0.5.
					Result.Append(" fill-opacity=\"" + Tools.ToMoney((double)Color.A / 255.0) + "\"");
				}
			}
			else
			{
				Result.Append(" fill=\"none\"");
			}

			// Border.
			if (BorderType != BorderTypes.None)
			{
				Result.Append(" stroke=\"" + Tools.FromSolidColor(BorderColor) + "\"");
				Result.Append(" stroke-opacity=\"" + Tools.ToMoney((double)BorderColor.A / 255.0) + "\"");
				Result.Append(" stroke-width=\"" + ToDoubleString(BorderWidth) + "\"");
				if (BorderType == BorderTypes.Dotted)
				{
					// A dotted border uses dashes and gaps equal to the width, and a dashed border
					// uses twice the width. A width of 3 gives "3 3" and "6 6".
					Result.Append(" stroke-dasharray=\"" + ToDoubleString(BorderWidth) + " " + ToDoubleString(BorderWidth) + "\"");
				}
				if (BorderType == BorderTypes.Dashed)
				{
					Result.Append(" stroke-dasharray=\"" + ToDoubleString(BorderWidth * 2) + " " + ToDoubleString(BorderWidth * 2) + "\"");
				}
			}
			else
			{
				Result.Append(" stroke=\"none\"");
			}

			Result.Append(" />\r\n");
			return Result.ToString();
		}

		private string GetSVGPathData(int Left, int Top, IDrawingShape Shape)
		{
			// Compare holds the untranslated end of the last segment written. The value (-1,-1)
			// means nothing has been written yet, so the first point becomes M and any later gap
			// becomes L.
			PointD Compare = new PointD(-1, -1);
			StringBuilder Result = new StringBuilder();
			double StartX, StartY, EndX, EndY;

			for (int j = 0 ; j < Shape.Count ; j++)
			{
				DrawingLine Line = Shape[j];

				if (Line.Adjust == 0)
				{
					// Check start.
					if (Tools.ToDoubleOrInt(Line.A.X) != Tools.ToDoubleOrInt(Compare.X) ||
						Tools.ToDoubleOrInt(Line.A.Y) != Tools.ToDoubleOrInt(Compare.Y))
					{
						if (Compare.X == -1 && Compare.Y == -1)
						{
							Result.Append(" M" + Tools.ToDoubleOrInt(Line.A.X - Left) + "," + Tools.ToDoubleOrInt(Line.A.Y - Top));
						}
						else
						{
							Result.Append(" L" + Tools.ToDoubleOrInt(Line.A.X - Left) + "," + Tools.ToDoubleOrInt(Line.A.Y - Top));	
						}
					}

					// Check end.
					if (Tools.ToDoubleOrInt(Line.B.X) == Tools.ToDoubleOrInt(Line.A.X))
					{
						// Vertical and horizontal segments use the shorter V and H commands. Each
						// carries only the one absolute coordinate that changes.
						Result.Append(" V" + Tools.ToDoubleOrInt(Line.B.Y - Top));
					}
					else if (Tools.ToDoubleOrInt(Line.B.Y) == Tools.ToDoubleOrInt(Line.A.Y))
					{
						Result.Append(" H" + Tools.ToDoubleOrInt(Line.B.X - Left));
					}
					else
					{
						Result.Append(" L" + Tools.ToDoubleOrInt(Line.B.X - Left) + "," + Tools.ToDoubleOrInt(Line.B.Y - Top));
					}
					// The untranslated end point is stored, because the next comparison uses
					// untranslated coordinates.
					Compare = new PointD(Line.B.X, Line.B.Y);
				}
				else
				{
					// Arc.
					RectangleF LineR = Line.GetArcBounds();

					// Arcs are skipped while the cached layer Bounds has neither a positive width
					// nor a positive height. That is the case before the first Refresh, so ToSVG
					// should follow a Refresh.
					if (Bounds.Width <= 0 && Bounds.Height <= 0)
					{
						continue;
					}

					double StartAngle = (double)Line.GetStartAngle() * Math.PI / 180.0;
					double SweepAngle = (double)Line.GetSweepAngle() * Math.PI / 180.0;
					// The end points lie on the ellipse inscribed in the arc rectangle. Example: a
					// rectangle (0,0,20,10) with start angle 0 gives a start point of (20,5).
					StartX = LineR.Left + LineR.Width * 0.5 + (LineR.Width * 0.5) * Math.Cos(StartAngle);
					StartY = LineR.Top + LineR.Height * 0.5 + (LineR.Height * 0.5) * Math.Sin(StartAngle);
					EndX = LineR.Left + LineR.Width * 0.5 + (LineR.Width * 0.5) * Math.Cos(StartAngle + SweepAngle);
					EndY = LineR.Top + LineR.Height * 0.5 + (LineR.Height * 0.5) * Math.Sin(StartAngle + SweepAngle);
			
					// Check start.
					if (Tools.ToDoubleOrInt(StartX) != Tools.ToDoubleOrInt(Compare.X) || Tools.ToDoubleOrInt(StartY) != Tools.ToDoubleOrInt(Compare.Y))
					{
						if (Compare.X == -1 && Compare.Y == -1)
						{
							Result.Append(" M" + Tools.ToDoubleOrInt(StartX - Left) + "," + Tools.ToDoubleOrInt(StartY - Top));
						}
						else
						{
							Result.Append(" L" + Tools.ToDoubleOrInt(StartX - Left) + "," + Tools.ToDoubleOrInt(StartY - Top));
						}
					}

					// SVG arc parameters: radii, x-axis rotation 0, the large-arc flag (1 when the
					// sweep is at least 180 degrees either way), then the sweep flag (1 for a
					// positive sweep). A 270° sweep writes "1 1", and -90° writes "0 0".
					Result.Append(" A" + Tools.ToDoubleOrInt(LineR.Width * 0.5) + "," + Tools.ToDoubleOrInt(LineR.Height * 0.5) + " 0");
					if (SweepAngle >= Math.PI || SweepAngle <= -Math.PI)
					{
						Result.Append(" 1");
					}
					else
					{
						Result.Append(" 0");
					}

					if (SweepAngle < 0)
					{
						Result.Append(" 0");
					}
					else
					{
						Result.Append(" 1");
					}
					
					Result.Append(" " + Tools.ToDoubleOrInt(EndX - Left) + "," + Tools.ToDoubleOrInt(EndY - Top));
					Compare = new PointD(EndX, EndY);
				}
			}

			// Close shape.
			if (IsClosed)
			{
				// Z is written only if the shape produced at least one point, so an empty shape
				// adds nothing.
				if (Compare.X != -1 || Compare.Y != -1)
				{
					Result.Append(" Z");
				}
			}

			return Result.ToString();
		}

		private static string ToDoubleString(double Value)
		{
			// Removes a ".00" substring from the ToMoney text, so whole widths print without it.
			return Tools.ToMoney(Value).Replace(".00", "");
		}

		/// <summary>
		/// Create XML.
		/// </summary>
		/// <returns>XML.</returns>
		public string ToXml()
		{
			// Start layer node.
			StringBuilder Result = new StringBuilder();
			// Produces the form that the XML constructor reads back: type "Shape" for closed
			// layers and "Lines" for open ones.
			Result.Append("\t\t<Layer name=\"" + Tools.AttEncode(Name) + "\"");
			if (IsClosed)
			{
				Result.Append(" type=\"Shape\"");
			}
			else
			{
				Result.Append(" type=\"Lines\"");
			}

			// Fill info.
			if (IsClosed)
			{
				// Fill attributes are written only for closed layers. A filltype is left out when
				// it is Solid, and each colour or gradient value is left out when it equals its
				// field default.
				if (FillType != FillTypes.Solid || !IsClosed)
				{
					Result.Append(" filltype=\"" + FillType.ToString() + "\"");
				}
				if (Color != IconColors.Blue)
				{
					Result.Append(" color=\"" + Tools.FromColor(Color) + "\"");
				}
				if (GradientColor != IconColors.LightBlue)
				{	
					Result.Append(" gradientcolor=\"" + Tools.FromColor(GradientColor) + "\"");
				}
				// Gradient angle and centre values are written only when they are non-zero, the
				// same values the fields start with.
				if (MyGradientAngle != 0)
				{
					Result.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");
				}
				if (MyGradientCenterX != 0)
				{
					Result.Append(" gradientcenterx=\"" + Tools.ToDoubleOrInt(MyGradientCenterX.Value) + "\"");
				}
				if (MyGradientCenterY != 0)
				{
					Result.Append(" gradientcentery=\"" + Tools.ToDoubleOrInt(MyGradientCenterY.Value) + "\"");
				}
			}

			// Border info.
			if (BorderColor != IconColors.DarkBlue)
			{
				Result.Append(" bordercolor=\"" + Tools.FromColor(BorderColor) + "\"");
			}
			// Border attributes are left out when they equal the field defaults (DarkBlue, None,
			// 1), so a reload restores the same values.
			if (BorderType != BorderTypes.None)
			{
				Result.Append(" bordertype=\"" + BorderType.ToString() + "\"");
			}
			if (BorderWidth != 1)
			{
				Result.Append(" borderwidth=\"" + BorderWidth.ToString() + "\"");
			}
			Result.Append(">\r\n");
			
			// Lines.
			for (int i = 0 ; i < MyShapes.Count ; i++)
			{
				// Each shape writes its own child node, in list order.
				Result.Append(MyShapes[i].ToXml());
			}
			
			// End layer node.
			Result.Append("\t\t</Layer>\r\n");
			return Result.ToString();
		}

		public override string ToString()
		{
			return "DrawingLayer[" + MyShapes.Count + " Shapes]";
		}

		/// <summary>
		/// Get a list of shape elements that describes the lines in this layer.
		/// Need to call Refresh() first to update this list.
		/// </summary>
		/// <returns>Shape elements.</returns>
		public List<ShapeElement> GetElements()
		{
			// Returns the live list that Refresh clears and refills, not a copy, so callers see
			// the next Refresh.
			return MyElements;
		}

		/// <summary>
		/// Create a render path out-of the shape elements in this layer.
		/// Call after Refresh() has been called.
		/// </summary>
		public RenderPath GetPath(Rectangle Box)
		{
			// Elements are in 0..100 space and are mapped into Box as Left + value / 100 * Width.
			// Example: box (10,10,40,40) maps element x 50 to 30.
			Box = new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height);
			List<ShapeElement> Elements = GetElements();
			RenderPath Result = new RenderPath();
			for (int i = 0 ; i < Elements.Count ; i++)
			{
				switch (Elements[i].Type)
				{
					case ShapeElementTypes.Line:
						ShapeLine LineElement = (ShapeLine)Elements[i];
						Result.AddLine(Box.Left + (float)(((double)LineElement.X1 / 100.0) * (double)Box.Width), 
							Box.Top + (float)(((double)LineElement.Y1 / 100.0) * (double)Box.Height),
							Box.Left + (float)(((double)LineElement.X2 / 100.0) * (double)Box.Width), 
							Box.Top + (float)(((double)LineElement.Y2 / 100.0) * (double)Box.Height));
						break;

					case ShapeElementTypes.Arc:
						ShapeArc ArcElement = (ShapeArc)Elements[i];
						RectangleF R = new RectangleF(Box.Left + (float)(((double)ArcElement.Left / 100.0) * (double)Box.Width), 
							Box.Top + (float)(((double)ArcElement.Top / 100.0) * (double)Box.Height),
							(float)(((double)ArcElement.Width / 100.0) * (double)Box.Width), 
							(float)(((double)ArcElement.Height / 100.0) * (double)Box.Height));
						double StartDegrees = (double)ArcElement.StartAngle * (Math.PI / 180.0);
						double SweepDegrees = (double)ArcElement.SweepAngle * (Math.PI / 180.0);
						double StartX, StartY;
						// Arcs are flattened into straight chords, one every 0.1 radian. A 90°
						// sweep (about 1.571 radians) yields 15 segments.
						float Increment = 0.1f;
						StartX = R.Left + (R.Width / 2.0) + (R.Width / 2.0) * Math.Cos(StartDegrees);
						StartY = R.Top + (R.Height / 2.0) + (R.Height / 2.0) * Math.Sin(StartDegrees);
						// A negative sweep steps the angle downwards, and a positive one steps it
						// upwards. Each step adds a chord from the previous point.
						if (SweepDegrees < 0)
						{
							// Clockwise.
							for (float Radians = (float)StartDegrees - Increment ; Radians > StartDegrees + SweepDegrees ; Radians -= Increment)
							{
								double OldStartX = StartX;
								double OldStartY = StartY;
								StartX = R.Left + (R.Width / 2.0) + (R.Width / 2.0) * Math.Cos(Radians);
								StartY = R.Top + (R.Height / 2.0) + (R.Height / 2.0) * Math.Sin(Radians);
								
								Result.AddLine((float)OldStartX, (float)OldStartY, (float)StartX, (float)StartY);
							}
						}
						else
						{
							// Counter-clockwise.
							StartX = R.Left + (R.Width / 2.0) + (R.Width / 2.0) * Math.Cos(StartDegrees);
							StartY = R.Top + (R.Height / 2.0) + (R.Height / 2.0) * Math.Sin(StartDegrees);
							for (float Radians = (float)StartDegrees + Increment ; Radians < StartDegrees + SweepDegrees ; Radians += Increment)
							{
								double OldStartX = StartX;
								double OldStartY = StartY;
								StartX = R.Left + (R.Width / 2.0) + (R.Width / 2.0) * Math.Cos(Radians);
								StartY = R.Top + (R.Height / 2.0) + (R.Height / 2.0) * Math.Sin(Radians);
								
								Result.AddLine((float)OldStartX, (float)OldStartY, (float)StartX, (float)StartY);
							}
						}
						break;

					case ShapeElementTypes.Close:
						// Close and Start map onto the figure calls of the render path. Element
						// types with no case here add nothing.
						Result.CloseFigure();
						break;

					case ShapeElementTypes.Start:
						Result.StartFigure();
						break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Get the image for the layer on the editor.
		/// Must return null if no such image exist.
		/// </summary>
		/// <returns>Editor image.</returns>
		public RenderImage GetEditorImage()
		{
			// Layers have no editor image, so null is returned as the summary requires.
			return null;
		}

		/// <summary>
		/// Get the editor name.
		/// </summary>
		public LangText GetEditorName()
		{
			// Builds a language key from "~" and the runtime type name, the same "~" prefix used
			// by the Help keys.
			return new LangText("~" + GetType().Name);
		}

		/// <summary>
		/// Get the image ratio for the preview image.
		/// </summary>
		/// <returns>Image ration (for instance 3.0).</returns>
		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// Draw a preview for this object.
		/// </summary>
		/// <param name="Name">Displayable name, or null.</param>
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
		{
			if (!string.IsNullOrEmpty(ScriptId))
			{
				// A script id is shown on a second line, in quotes, under the name.
				Name = Name + "\r\n\"" + ScriptId + "\"";
			}

			// Shadow.
			Rectangle R = new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2);
			RenderPath P = null;
			if (IsClosed)
			{
				P = GetPath(R);
				Canvas.FillPath(ArtColors.ShadowBrush, P);
				R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			}
			else
			{
				R = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
			}

			// Path.
			P = GetPath(R);

			// Fill.
			if (IsClosed && FillType != FillTypes.None)
			{
				RenderBrush B = null;
				if (FillType == FillTypes.Solid)
				{
					B = new RenderBrush(Color);
				}
				else if (FillType == FillTypes.RadialGradient)
				{
					// Both gradient brushes cover the square plus one pixel. The linear brush adds
					// 90 to the angle, as ToSVG does.
					B = Art.CreateRadialGradient(new Rectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, GradientCenterX.Value, GradientCenterY.Value);
				}
				else 
				{
					B = new RenderBrush(new Rectangle(R.Left, R.Top, R.Width + 1, R.Height + 1), Color, GradientColor, 90 + (float)GradientAngle);
				}
				Canvas.FillPath(B, P);
				// The brush is disposed right after the fill. The pen below is handled the same
				// way.
				B.Dispose();
			}

			// Border.
			if (BorderType != BorderTypes.None)
			{
				int Border = 0;
				// The border width is shrunk to a preview pen of 1, 2 or 3 pixels. Widths 1–3 give
				// 1, 4–7 give 2, and 8 or more give 3.
				if (BorderWidth > 0 && BorderWidth < 4)
				{
					Border = 1;
				}
				else if (BorderWidth >= 4 && BorderWidth < 8)
				{
					Border = 2;
				}
				else 
				{
					Border = 3;
				}
				RenderPen Pen = new RenderPen(BorderColor, Border);
				Pen.LineJoin = LineJoin.MiterClipped;
				Pen.MiterLimit = 1;
				switch (BorderType)
				{
					case BorderTypes.Dotted:
						Pen.DashStyle = DashStyle.Dot;
						break;
					case BorderTypes.Dashed:
						Pen.DashStyle = DashStyle.Dash;
						break;
				}
				Canvas.DrawPath(Pen, P);
				Pen.Dispose();					
			}

			// Name.
			if (Name != null)
			{
				// The name is drawn to the right of the preview square, 4 pixels past it.
				Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
			}
		}

		#region IUndoItemList Members

		/// <summary>
		/// Add a new child item.
		/// </summary>
		/// <param name="NewItem">Item to add.</param>
		public void AddItem(int Index, object NewItem)
		{
			// Inserts at the given position. List.Insert throws if Index is below 0 or above
			// Count.
			MyShapes.Insert(Index, (IDrawingShape)NewItem);
		}

		/// <summary>
		/// Remove a child item.
		/// </summary>
		/// <param name="NewItem">Item to remove.</param>
		public void RemoveItem(object NewItem)
		{
			// Removes the first reference-equal shape. List.Remove does nothing if the shape is
			// not in the layer.
			MyShapes.Remove((IDrawingShape)NewItem);
		}

		#endregion

		#region INestChoose Members

		/// <summary>
		/// Not in use.
		/// </summary>
		public object ParentItem
		{
			get
			{
				// ParentItem always reads null, and assignments to it are discarded.
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Multichoosing not allowed.
		/// </summary>
		public bool AllowMultiChoose
		{
			get
			{
				// The chooser gets false, so only one layer can be chosen at a time.
				return false;
			}
		}

		/// <summary>
		/// Is this item chosen?
		/// </summary>
		public bool Chosen
		{
			get
			{
				return MyChosen;
			}
			set
			{
				// Only stores the flag. No change notification is raised here.
				MyChosen = value;
			}
		}

		#endregion
	}
}
