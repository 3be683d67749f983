/*
 * Defines a vector shape library item: its fill and border styling, its loading from and saving to
 * XML, and its conversion into a drawable path, VML or SVG path text, and an editor preview.
 * Subclasses supply the outline through GetElements as a list of start, line, arc and close
 * elements in a 0–100 coordinate space. GetPath, GetVML, GetSVG and GetSVG2 each walk that list
 * and translate it to their own format. The editable properties raise a global change notice only
 * when a value really changes. The XML constructor and ToXml share the same defaults, so
 * attributes left at a default are omitted on save and restored on load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Xml;
using System.ComponentModel;

namespace DalraNia.Animation
{
    /// <summary>
    /// Implements both the library item contract and the editor contract; most members answer with
    /// fixed values, and the virtual members are the extension points for concrete shapes.
    /// </summary>
    internal class Shape : ILibraryItem, ZalneMex.Controls.IEditableObject
    {
        /// <summary>
        /// Multiplying degrees by this factor gives radians, for example 180 × (π / 180) = π.
        /// </summary>
        internal const double DegreesToRadians = Math.PI / 180;

        // Editable fields
        private FillTypes MyFillType;
        /// <summary>
        /// These initial values are also the defaults that ToXml compares against when deciding
        /// which attributes to write.
        /// </summary>
        private Color MyColor = IconColors.Blue;
        private Color MyBorderColor = IconColors.DarkBlue;
        private Color MyGradientColor = IconColors.LightBlue;
        private BorderTypes MyBorderType = BorderTypes.None;
        private int MyBorderWidth = 1;
        private Degrees MyGradientAngle =  new Degrees(0);
        private Easing MyGradientCenterX =  new Easing(0);
        private Easing MyGradientCenterY = new Easing(0);

        // Non-editable
        private string MyFolder;

#region Construction

        /// <summary>
        /// Leaves every field at its initializer value; the XML and copy constructors build on
        /// these defaults.
        /// </summary>
        public Shape()
            : base()
        {

        }

        /// <summary>
        /// Reads each attribute only when it is present, so a missing attribute keeps the field
        /// default; this must stay in step with the skip conditions in ToXml.
        /// </summary>
        public Shape(XmlNode N)
            : this()
        {
            if (N.Attributes["folder"] != null)
                MyFolder = N.Attributes["folder"].Value;


            // The parsed color falls back to the same default that ToXml leaves out, so an
            // unreadable color behaves like an absent one.
            if (N.Attributes["color"] != null)
                MyColor = Tools.ToColor(N.Attributes["color"].Value, IconColors.Blue);

            if (N.Attributes["bordercolor"] != null)
                MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, IconColors.DarkBlue);

            if (N.Attributes["gradientcolor"] != null)
                MyGradientColor = Tools.ToColor(N.Attributes["gradientcolor"].Value, IconColors.LightBlue);

            if (N.Attributes["gradientangle"] != null)
                MyGradientAngle = new Degrees(N.Attributes["gradientangle"].Value);

            if (N.Attributes["borderwidth"] != null)
                MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);

            if (N.Attributes["gradientcenterx"] != null)
                MyGradientCenterX = new Easing(Tools.ToDouble(N.Attributes["gradientcenterx"].Value));

            if (N.Attributes["gradientcentery"] != null)
                MyGradientCenterY = new Easing(Tools.ToDouble(N.Attributes["gradientcentery"].Value));

            // An unknown or misspelled enum name is swallowed and leaves the field unchanged
            // instead of aborting the load.
            if (N.Attributes["filltype"] != null)
                try
                {
                    MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), N.Attributes["filltype"].Value);
                }
                catch { }

            if (N.Attributes["bordertype"] != null)
                try
                {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
                }
                catch { }

            // Runs last, after the shared attributes are set, so a subclass can read its own
            // attributes and may rely on the base values being loaded.
            LoadCustomValues(N);
        }

        /// <summary>
        /// Copy used by Duplicate; it reads through the public properties and then lets a subclass
        /// copy its extra state through CopyCustomValues.
        /// </summary>
        public Shape(Shape NewShape)
            : base()
        {
            MyColor = NewShape.Color;
            MyBorderColor = NewShape.BorderColor;
            MyGradientColor = NewShape.GradientColor;
            MyBorderWidth = NewShape.BorderWidth;
            MyFillType = NewShape.FillType;
            MyBorderType = NewShape.BorderType;
            MyGradientAngle = NewShape.GradientAngle;
            MyGradientCenterX = NewShape.GradientCenterX;
            MyGradientCenterY = NewShape.GradientCenterY;
            MyFolder = NewShape.Folder;
            CopyCustomValues(NewShape);
        }

        /// <summary>
        /// Fixed capability answers consulted by the library and editor; none of them depend on the
        /// shape's state.
        /// </summary>
        public bool HasScriptId { get { return false; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return false; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 0; } }

        public bool AllowInTimeline { get { return true; } }
        public bool AllowReload { get { return false; } }
        public bool AllowRename { get { return true; } }
        public bool AllowSave { get { return false; } }
        public bool AllowInMovie { get { return true; } }
        public bool AllowConvertToImage { get { return true; } }
        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }
        public bool AllowFlip { get { return true; } }
        public bool AllowSkew { get { return true; } }

        #endregion

#region Properties

        public string Folder
        {
            get { return MyFolder; }
            set { MyFolder = value; }
        }

        /// <summary>
        /// Subclasses can override this; the base size is a 100 × 100 square.
        /// </summary>
        public virtual Size DefaultSize { get { return new Size(100, 100); } }

        /// <summary>
        /// This value becomes the XML element name in ToXml, so a subclass that keeps it reports
        /// and saves itself under this name.
        /// </summary>
        public virtual LibraryItemTypes Type { get { return LibraryItemTypes.Triangle; } }

        /// <summary>
        /// Virtual, so a subclass can return its own type; the base version goes through the copy
        /// constructor, which also calls CopyCustomValues.
        /// </summary>
        public virtual ILibraryItem Duplicate()
        {
            return new Shape(this);
        }

        /// <summary>
        /// Supplies the outline in percent units of the target box; GetPath, GetVML and the SVG
        /// methods read L.Count directly, so they depend on an override returning a list.
        /// </summary>
        public virtual List<ShapeElement> GetElements(double Ratio)
        {
            return null;
        }

        #endregion

        #region Load and save

        /// <summary>
        /// Hooks for subclasses: load extra attributes, copy extra state, and emit extra attributes
        /// or child content for ToXml.
        /// </summary>
        protected internal virtual void LoadCustomValues(XmlNode N) { }

        protected internal virtual void CopyCustomValues(Shape NewShape) { }

        /// <summary>
        /// The returned text is appended right after the previous attribute's closing quote, so it
        /// must begin with its own space; null adds nothing.
        /// </summary>
        protected internal virtual string SaveCustomValues() { return null; }

        protected internal virtual string SaveCustomContent() { return null; }

        #endregion

        #region Editor
        #region Fill editor

        /// <summary>
        /// The names in Requires and RequiresValue refer to properties of this class by string, so
        /// renaming IsClosed, FillType, IsGradientFill or BorderType requires updating these
        /// attribute arguments.
        /// </summary>
        [Editable(Requires = new string[] { "IsClosed" }, Help = "~FillTypeHelp")]
        public FillTypes FillType
        {
            get { return MyFillType; }
            set
            {
                // The notice is raised only on a real change, so assigning the same value twice
                // produces no second change notice.
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }

        [Editable(RequiresValue = new string[] { "FillType", "Gradient" }, Help = "~GradientAngleHelp")]
        public Degrees GradientAngle
        {
            get { return MyGradientAngle; }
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
        /// The editor range is −50 to 50, and the field is shown only when the fill is a radial
        /// gradient; the values feed Art.CreateRadialGradient in RenderPreview.
        /// </summary>
        [Editable(Min=-50, Max=50, RequiresValue =new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterXHelp")]
        public Easing GradientCenterX
        {
            get { return MyGradientCenterX; }
            set
            {
                if (MyGradientCenterX != value)
                {
                    MyGradientCenterX = value;
                    GlobalChange.ChangeValue(this, "GradientCenterX");
                }
            }
        }

        [Editable(Min = -50, Max = 50, RequiresValue =new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterYHelp")]
        public Easing GradientCenterY
        {
            get { return MyGradientCenterY; }
            set
            {
                if (MyGradientCenterY != value)
                {
                    MyGradientCenterY = value;
                    GlobalChange.ChangeValue(this, "GradientCenterY");
                }
            }
        }

        [Editable(AllowAlpha = true, Requires = new string[] { "IsClosed" }, Help = "~ColorHelp")]
        public Color Color
        {
            get { return MyColor; }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }

        /// <summary>
        /// True for both linear and radial gradients; GradientColor's Requires uses it, so the
        /// second color is offered only for those two fill types.
        /// </summary>
        public bool IsGradientFill { get { return (FillType == FillTypes.Gradient) || (FillType == FillTypes.RadialGradient); } }

        [Editable(AllowAlpha = true, Requires = new string[] { "IsGradientFill" }, Help = "~GradientColorHelp")]
        public Color GradientColor
        {
            get { return MyGradientColor; }
            set
            {
                if (MyGradientColor != value)
                {
                    MyGradientColor = value;
                    GlobalChange.ChangeValue(this, "GradientColor");
                }
            }
        }
        
        #endregion

        #region border editor

        [Editable(Help = "~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get { return MyBorderType; }
            set
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }

        /// <summary>
        /// The "!None" value makes the border color and width editable only while some border type
        /// other than None is chosen.
        /// </summary>
        [Editable(AllowAlpha = true, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
        public Color BorderColor
        {
            get { return MyBorderColor; }
            set
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");

                }
            }
        }

        [Editable(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get { return MyBorderWidth; }
            set
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }
        #endregion
        #endregion
#region IEditable

        /// <summary>
        /// The editor value slot is unused by shapes: it always reads null and ignores assignments.
        /// </summary>
        public object Value { get { return null; } set { } }

        public void Dispose() { }

        /// <summary>
        /// Open shapes override this to false; that hides fill options in the editor, skips the
        /// fill and shadow in RenderPreview, and stops the SVG methods from appending a final Z.
        /// </summary>
        public virtual bool IsClosed { get { return true; } }

        #endregion

#region ILibraryItem
        public virtual RenderImage GetEditorImage() { return null; }
        /// <summary>
        /// The key is "~" plus the runtime class name, so each subclass gets its own display name
        /// in the same form as the Help keys.
        /// </summary>
        public LangText GetEditorName() { return new LangText("~" + GetType().Name); }
        public string SortName { get { return null; } }

        /// <summary>
        /// Writes one element indented by two tabs, named after Type; for example, a shape with
        /// only a red border type Dot gives name, bordercolor and bordertype attributes, because
        /// every other field still equals its default.
        /// </summary>
        public string ToXml(string Name)
        {
            System.Text.StringBuilder Sb = new System.Text.StringBuilder();
            // The name and folder pass through Tools.AttEncode because they are free text placed
            // inside quoted attributes.
            Sb.Append("\t\t<" + Type + " name=\"" + Tools.AttEncode(Name) + "\"");

            if (!string.IsNullOrEmpty(MyFolder))
                Sb.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");

            if (MyColor != IconColors.Blue)
                Sb.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");

            if (MyGradientColor != IconColors.LightBlue)
                Sb.Append(" gradientcolor=\"" + Tools.FromColor(MyGradientColor) + "\"");

            // Degrees and Easing are compared through their double value, so only a nonzero angle
            // or center offset is saved.
            if ((double)MyGradientAngle != 0)
                Sb.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");

            if ((double)MyGradientCenterX != 0)
                Sb.Append(" gradientcenterx=\"" + Tools.ToDoubleOrInt(MyGradientCenterX.Value) + "\"");

            if ((double)MyGradientCenterY != 0)
                Sb.Append(" gradientcentery=\"" + Tools.ToDoubleOrInt(MyGradientCenterY.Value) + "\"");

            if (MyBorderColor != IconColors.DarkBlue)
                Sb.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");

            // The fill type is written whenever it differs from Solid, and the border type
            // whenever it differs from None.
            if (MyFillType != FillTypes.Solid)
                Sb.Append(" filltype=\"" + MyFillType + "\"");

            if (MyBorderType != BorderTypes.None)
                Sb.Append(" bordertype=\"" + MyBorderType + "\"");

            if (MyBorderWidth != 1)
                Sb.Append(" borderwidth=\"" + MyBorderWidth + "\"");

            Sb.Append(SaveCustomValues());
            string s = SaveCustomContent();

            // With no custom content the element self-closes; otherwise it gets an open tag, the
            // content as given, and a matching closing tag.
            if (string.IsNullOrEmpty(s))
                Sb.Append(" />\r\n");
            else
            {
                Sb.Append(" >\r\n");
                Sb.Append(s);
                Sb.Append("\t\t</" +Type+ ">\r\n");
            }
            return Sb.ToString();
        }

        #endregion

        #region Get path for rendering, VML or SVG

        /// <summary>
        /// Uses the box's own width/height as the ratio; the division is done in double, so a zero
        /// height gives Infinity or NaN rather than an exception.
        /// </summary>
        public RenderPath GetPath(Rectangle Box)
        {
            return GetPath(Box, (double)Box.Width / Box.Height);
        }

        /// <summary>
        /// Maps each element from percent units into the box: x = Left + value / 100 × Width, so X1
        /// = 50 in a box at Left 10 and Width 200 lands at 110.
        /// </summary>
        public RenderPath GetPath(Rectangle Box, double Ratio)
        {
            Box = new Rectangle(Box.Left, Box.Top, Box.Width, Box.Height);
            List<ShapeElement> L = GetElements(Ratio);
            RenderPath P = new RenderPath();

            for (int i = 0; i < L.Count; i++)
                switch (L[i].Type)
                {
                    case ShapeElementTypes.Start:
                        P.StartFigure();
                        break;
                    case ShapeElementTypes.Line:
                        ShapeLine Sl = (ShapeLine)L[i];
                        // Each line is added with both of its end points converted separately;
                        // consecutive lines are not merged here.
                        P.AddLine(Box.Left + (float)(Sl.X1 / 100 * Box.Width), Box.Top + (float)(Sl.Y1 / 100 * Box.Height), Box.Left + (float)(Sl.X2 / 100 * Box.Width), Box.Top + (float)(Sl.Y2 / 100 * Box.Height));
                        break;
                    // Arcs are approximated by straight segments on the ellipse inscribed in the
                    // element's box, because the path is built only from lines.
                    case ShapeElementTypes.Arc:
                        ShapeArc Sa = (ShapeArc)L[i];
                        RectangleF Rect = new RectangleF(Box.Left + (float)(Sa.Left / 100 * Box.Width), Box.Top + (float)(Sa.Top / 100 * Box.Height), (float)(Sa.Width / 100 * Box.Width), (float)(Sa.Height / 100 * Box.Height));
                        double D1 = Sa.StartAngle * Art.FactorDegree2Radian;
                        double D2 = Sa.SweepAngle * Art.FactorDegree2Radian;
                        double PrevX, PrevY, CurX, CurY;
                        // Each segment spans 0.1 radian; a 90° sweep (about 1.571 rad) yields
                        // points at D1+0.1 through D1+1.5, so 15 segments, and a sweep under 0.1
                        // rad adds none.
                        float Division = .1f;
                        CurX = Rect.Left + Rect.Width * .5 + Rect.Width * .5 * Math.Cos(D1);
                        CurY = Rect.Top + Rect.Height * .5 + Rect.Height * .5 * Math.Sin(D1);

                        // Positive sweeps step the angle upward and negative sweeps step it
                        // downward, so the points follow the arc's direction in both cases.
                        if (D2 >= 0)
                            for (float Cursor = (float)D1 + Division; Cursor < D1 + D2; Cursor += Division)
                            {
                                PrevX = CurX;
                                PrevY = CurY;
                                CurX = Rect.Left + Rect.Width * .5 + Rect.Width * .5 * Math.Cos(Cursor);
                                CurY = Rect.Top + Rect.Height * .5 + Rect.Height * .5 * Math.Sin(Cursor);
                                P.AddLine((float)PrevX, (float)PrevY, (float)CurX, (float)CurY);
                            }
                        else
                            for (float Cursor = (float)D1 - Division; Cursor > D1 + D2; Cursor -= Division)
                            {
                                PrevX = CurX;
                                PrevY = CurY;
                                CurX = Rect.Left + Rect.Width * .5 + Rect.Width * .5 * Math.Cos(Cursor);
                                CurY = Rect.Top + Rect.Height * .5 + Rect.Height * .5 * Math.Sin(Cursor);
                                P.AddLine((float)PrevX, (float)PrevY, (float)CurX, (float)CurY);
                            }
                        break;
                    // Closing a figure joins its last point back to the start made by the
                    // preceding Start element.
                    case ShapeElementTypes.Close:
                        P.CloseFigure();
                        break;
                }
            return P;
        }

        /// <summary>
        /// VML coordinates here are integers at ten units per percent, so 12.34 becomes 123 and
        /// 12.35 rounds by Math.Round's rule.
        /// </summary>
        private int ScaleVML(double Value)
        {
            return (int)Math.Round(Value*10);
        }


        /// <summary>
        /// Builds a VML path: "m" moves, "l" draws lines, "at"/"wa" draw arcs, "x" closes and "e"
        /// ends; Offset is added before scaling and Ratio only reaches GetElements.
        /// </summary>
        public string GetVML(int Offset, double Ratio)
        {
            List<ShapeElement> L =GetElements(Ratio);
            // Fp holds the last emitted end point in scaled units, with (-1,-1) meaning no current
            // point, so a line that starts where the previous one ended skips its start point.
            Point Fp = new Point(-1, -1);
            System.Text.StringBuilder Points = new System.Text.StringBuilder();
            bool HasLast = false;
            for (int i = 0; i < L.Count; i++)
                switch (L[i].Type)
                {
                    case ShapeElementTypes.Start:
                        HasLast = false;
                        Fp = new Point(-1, -1);
                        break;
                    case ShapeElementTypes.Line:
                        ShapeLine Sl = (ShapeLine)L[i];
                        // Trace for lines (0,0)-(10,0) then (10,0)-(10,10) with Offset 0: the
                        // first emits "m 0,0 l 100,0"; the second matches Fp (100,0), so only " l
                        // 100,100" is added.
                        if (ScaleVML(Offset + Sl.X1)!=Fp.X || ScaleVML(Offset + Sl.Y1)!=Fp.Y)
                        {
                            if (HasLast)
                                Points.Append(" l");
                            else
                                Points.Append("m");
                            Points.Append(" " + ScaleVML(Offset + Sl.X1) + "," + ScaleVML(Offset + Sl.Y1));
                            HasLast = true;
                        }
                        if (HasLast)
                            Points.Append(" l");
                        Points.Append(" " + ScaleVML(Offset + Sl.X2) + "," + ScaleVML(Offset + Sl.Y2));
                        Fp = new Point(ScaleVML(Offset + Sl.X2),ScaleVML( Offset + Sl.Y2));
                        HasLast = true;
                        break;
                    case ShapeElementTypes.Arc:
                        ShapeArc Sa = (ShapeArc)L[i];
                        double D1 = Sa.StartAngle * Art.FactorDegree2Radian;
                        double D2 = Sa.SweepAngle * Art.FactorDegree2Radian;
                        // Uses the standard VML arc commands: "at" for counterclockwise when the
                        // sweep is negative and "wa" for clockwise otherwise, each followed by the
                        // bounding box and the start and end points.
                        if (D2 < 0)
                            Points.Append(" at ");
                        else
                            Points.Append(" wa ");
                        Points.Append(ScaleVML(Offset + Sa.Left) + "," + ScaleVML(Offset + Sa.Top) + "," + ScaleVML(Offset + Sa.Left + Sa.Width) + "," + ScaleVML(Offset + Sa.Top + Sa.Height));
                        // Start and end points lie on the ellipse at D1 and D1 + D2, measured from
                        // the box center with half the width and height as radii.
                        int X1 = ScaleVML(Offset + Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1));
                        int Y1 = ScaleVML(Offset + Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1));
                        int X2 = ScaleVML(Offset + Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1 + D2));
                        int Y2 = ScaleVML(Offset + Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1 + D2));
                        Points.Append("," + X1 + "," + Y1 + "," + X2 + "," + Y2);
                        // The arc's end point becomes the current point, so a following line
                        // starting there does not emit a separate move.
                        Fp = new Point(X2, Y2);
                        HasLast = true;
                        break;
                    case ShapeElementTypes.Close:
                        Points.Append(" x");
                        HasLast = false;
                        Fp = new Point(-1, -1);
                        break;
                }
            Points.Append(" e");
            return Points.ToString();
        }


        /// <summary>
        /// Builds SVG path data where only the X coordinates are scaled by Ratio and Offset is
        /// added to both axes, so a shape can be stretched horizontally without changing its
        /// element list.
        /// </summary>
        public string GetSVG(int Offset, double Ratio)
        {
            List<ShapeElement> L = GetElements(Ratio);
            PointD Fp = new PointD(-1,-1);
            System.Text.StringBuilder Points = new System.Text.StringBuilder();
            for (int i = 0; i < L.Count; i++)
                switch (L[i].Type)
                {
                    case ShapeElementTypes.Start:
                        Fp = new PointD(-1, -1);
                        break;
                    case ShapeElementTypes.Line:
                        ShapeLine Sl = (ShapeLine)L[i];
                        if (Tools.ToDoubleOrInt(Offset + Sl.X1*Ratio) != Tools.ToDoubleOrInt(Fp.X) || Tools.ToDoubleOrInt(Offset + Sl.Y1) != Tools.ToDoubleOrInt(Fp.Y))
                        {
                            // The (-1,-1) marker means no figure is open, so the first point is a
                            // move; otherwise the gap is bridged with a line.
                            if (Fp.X == -1 && Fp.Y == -1)
                                Points.Append(" M" + Tools.ToDoubleOrInt(Offset + Sl.X1*Ratio) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y1));
                            else
                                Points.Append(" L" + Tools.ToDoubleOrInt(Offset + Sl.X1*Ratio) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y1));
                        }

                        Points.Append(" L" + Tools.ToDoubleOrInt(Offset + Sl.X2*Ratio) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y2));
                        Fp = new PointD(Offset + Sl.X2*Ratio, Offset + Sl.Y2);
                        break;
                    case ShapeElementTypes.Arc:
                        ShapeArc Sa = (ShapeArc)L[i];
                        double D1 = Sa.StartAngle * Art.FactorDegree2Radian;
                        double D2 = Sa.SweepAngle * Art.FactorDegree2Radian;
                        double X1 = Offset + Ratio*( Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1));
                        double Y1 = Offset + Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1);
                        double X2 = Offset +Ratio*( Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1 + D2));
                        double Y2 =Offset+ Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1 + D2);
                        if (Tools.ToDoubleOrInt(X1) != Tools.ToDoubleOrInt(Fp.X) || Tools.ToDoubleOrInt(Y1) != Tools.ToDoubleOrInt(Fp.Y))
                        {
                            if (Fp.X == -1 && Fp.Y == -1)
                                Points.Append(" M" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                            else
                                Points.Append(" L" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                        }
                        // SVG arc parameters are: radii (X radius scaled by Ratio), rotation 0,
                        // the large-arc flag, the sweep flag and the end point.
                        Points.Append(" A" + Tools.ToDoubleOrInt(Sa.Width*Ratio*.5) + "," + Tools.ToDoubleOrInt(Sa.Height * .5) + " 0");
                        // The large-arc flag is 1 when the sweep covers half a turn or more, for
                        // example 270° or −180°, and 0 for anything smaller.
                        if (Sa.SweepAngle >= 180 || Sa.SweepAngle <= -180)
                            Points.Append(" 1");
                        else
                            Points.Append(" 0");
                        // The sweep flag follows the sign of the sweep: 1 for zero or positive
                        // angles, 0 for negative ones.
                        if (D2 < 0)
                            Points.Append(" 0");
                        else
                            Points.Append(" 1");
                        Points.Append(" " + Tools.ToDoubleOrInt(X2) + "," + Tools.ToDoubleOrInt(Y2));
                        Fp = new PointD(X2, Y2);
                        break;
                    case ShapeElementTypes.Close:
                        Points.Append(" Z");
                        Fp = new PointD(-1,-1);
                        break;
                }
            // For closed shapes a Z is added only when the path is still open, so shapes that
            // already ended with Close are not closed twice.
            if (IsClosed)
                if (Fp.X!=-1 || Fp.Y!=-1)
                    Points.Append(" Z");
            return Points.ToString();
        }

        /// <summary>
        /// Same output as GetSVG except that no coordinate or radius is multiplied by Ratio; Ratio
        /// only reaches GetElements.
        /// </summary>
        public string GetSVG2(int Offset, double Ratio)
        {
            List<ShapeElement> L = GetElements(Ratio);
            PointD Fp = new PointD(-1, -1);
            System.Text.StringBuilder Points = new System.Text.StringBuilder();
            for (int i = 0; i < L.Count; i++)
                switch (L[i].Type)
                {
                    case ShapeElementTypes.Start:
                        Fp = new PointD(-1, -1);
                        break;
                    case ShapeElementTypes.Line:
                        ShapeLine Sl = (ShapeLine)L[i];
                        if (Tools.ToDoubleOrInt(Offset + Sl.X1) != Tools.ToDoubleOrInt(Fp.X) || Tools.ToDoubleOrInt(Offset + Sl.Y1) != Tools.ToDoubleOrInt(Fp.Y))
                        {
                            if (Fp.X == -1 && Fp.Y == -1)
                                Points.Append(" M" + Tools.ToDoubleOrInt(Offset + Sl.X1) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y1));
                            else
                                Points.Append(" L" + Tools.ToDoubleOrInt(Offset + Sl.X1) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y1));
                        }

                        Points.Append(" L" + Tools.ToDoubleOrInt(Offset + Sl.X2) + "," + Tools.ToDoubleOrInt(Offset + Sl.Y2));
                        Fp = new PointD(Offset + Sl.X2, Offset + Sl.Y2);
                        break;
                    case ShapeElementTypes.Arc:
                        ShapeArc Sa = (ShapeArc)L[i];
                        double D1 = Sa.StartAngle * Art.FactorDegree2Radian;
                        double D2 = Sa.SweepAngle * Art.FactorDegree2Radian;
                        double X1 = Offset + Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1);
                        double Y1 = Offset + Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1);
                        double X2 = Offset + Sa.Left + Sa.Width * .5 + Sa.Width * .5 * Math.Cos(D1 + D2);
                        double Y2 = Offset + Sa.Top + Sa.Height * .5 + Sa.Height * .5 * Math.Sin(D1 + D2);
                        if (Tools.ToDoubleOrInt(X1) != Tools.ToDoubleOrInt(Fp.X) || Tools.ToDoubleOrInt(Y1) != Tools.ToDoubleOrInt(Fp.Y))
                        {
                            if (Fp.X == -1 && Fp.Y == -1)
                                Points.Append(" M" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                            else
                                Points.Append(" L" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                        }
                        Points.Append(" A" + Tools.ToDoubleOrInt(Sa.Width * .5) + "," + Tools.ToDoubleOrInt(Sa.Height * .5) + " 0");
                        if (Sa.SweepAngle >= 180 || Sa.SweepAngle <= -180)
                            Points.Append(" 1");
                        else
                            Points.Append(" 0");
                        if (D2 < 0)
                            Points.Append(" 0");
                        else
                            Points.Append(" 1");
                        Points.Append(" " + Tools.ToDoubleOrInt(X2) + "," + Tools.ToDoubleOrInt(Y2));
                        Fp = new PointD(X2, Y2);
                        break;
                    case ShapeElementTypes.Close:
                        Points.Append(" Z");
                        Fp = new PointD(-1, -1);
                        break;
                }
            if (IsClosed)
                if (Fp.X != -1 || Fp.Y != -1)
                    Points.Append(" Z");
            return Points.ToString();
        }

        #endregion

        #region Rendering


        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Draws a square icon the height of the row: a shadow offset by 3 pixels for closed
        /// shapes, the shape itself at 1 pixel in, then the name to its right.
        /// </summary>
        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            // The square uses Box.Height for both sides so the icon stays square whatever the row
            // width.
            Rectangle MyBox = new Rectangle(Box.Left+3, Box.Top+3, Box.Height - 2, Box.Height - 2);
            RenderPath Path = null;

            if (IsClosed)
            {
                Path = GetPath(MyBox);
                Canvas.FillPath(ArtColors.ShadowBrush, Path);
                MyBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            }
            else
                MyBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            Path = GetPath(MyBox);

            // Open shapes and fill type None get no fill; the brush is created for this one fill
            // and disposed right after.
            if (IsClosed && FillType!=FillTypes.None)
            {
                RenderBrush rb = null;
                if (FillType == FillTypes.Solid)
                    rb = new RenderBrush(Color);
                else
                    if (FillType == FillTypes.RadialGradient)
                        rb = Art.CreateRadialGradient(new Rectangle(MyBox.Left, MyBox.Top, MyBox.Width+1, MyBox.Height+1), Color, GradientColor, GradientCenterX.Value, GradientCenterY.Value);
                    else
                        rb = new RenderBrush(new Rectangle(MyBox.Left, MyBox.Top, MyBox.Width + 1, MyBox.Height + 1), Color, GradientColor, 90 + (float)GradientAngle);
                Canvas.FillPath(rb, Path);
                rb.Dispose();
            }

            if (BorderType != BorderTypes.None)
            {
                // The preview squeezes the border into 1–3 pixels: widths 1–3 give 1, 4–7 give 2,
                // and any other value, including 0 and 8 or more, gives 3.
                int Width = 0;
                if (BorderWidth > 0 && BorderWidth < 4)
                    Width = 1;
                else
                    if (BorderWidth >= 4 && BorderWidth < 8)
                        Width = 2;
                    else
                        Width = 3;
                
                RenderPen Pen = new RenderPen(BorderColor, Width);
                // Clipped miters with a limit of 1 keep sharp corners from sticking out past the
                // small preview square.
                Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
                Pen.MiterLimit = 1;
                // Only Dot and Dash change the dash style; any other border type draws with the
                // pen's default solid style.
                switch (BorderType)
                {
                    case BorderTypes.Dot:
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        break;
                    case BorderTypes.Dash:
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        break;
                }
                Canvas.DrawPath(Pen, Path);
                Pen.Dispose();
            }

            // The text area starts 4 pixels right of the square icon and takes the remaining width
            // of the row.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }



        #endregion

    }
}
