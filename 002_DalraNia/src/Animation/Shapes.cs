using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;

namespace DalraNia.Animation
{
    /// <summary>
    /// Base class for library shapes that consist of one or more inner shapes. A shape
    /// can be saved to xml, duplicated and exported as VML or SVG path data.
    /// </summary>
    class Shapes : ILibraryItem, IEditableObject
    {
        #region Constructors & shared stuff

        /// <summary>
        /// Library folder; null when the xml node carried no "folder" attribute, in which case
        /// ToXml writes no folder attribute.
        /// </summary>
        string MyFolder;

        public Shapes()
        {
        }

        public Shapes(XmlNode N)
        {
            if (N.Attributes["folder"] != null)
            {
                MyFolder = N.Attributes["folder"].Value;
            }
            // Virtual call from the constructor: a child's override runs before the child's own
            // constructor body, so it must not rely on fields that body sets.
            LoadCustomValues(N);
        }

        public Shapes(Shapes NewShape)
        {
            MyFolder = NewShape.Folder;
            // Same rule as LoadCustomValues: the child's override runs before the child's
            // constructor body.
            CopyCustomValues(NewShape);
        }

        /// <summary>Returns whether or not this object has Script Id</summary>
        public bool HasScriptId
        {
           get { return false; }
        }

        /// <summary>Returns whether or not this object has Vertical Text</summary>
        public bool HasVerticalText
        {
           get { return false; }
        }

        /// <summary>Returns whether or not there is an overwritten WebPage</summary>
        public bool HasWebPage
        {
           get { return false; }
        }

        /// <summary>Returns whether or not this object has an outer line</summary>
        public bool HasOuterBorder
        {
           get { return false; }
        }

        /// <summary>Angle of allowed rotation positions: 45 or '0' for 8 rotation positions around, 60 for 6 positions, 90 for 4 positions or 'null' or negative for no contraint.</summary>
        public int RotateDivision
        {
           get { return 0; }
        }

        #endregion

        #region Shortcuts for allowance and contains states

        /// <summary>Whether the object is allowed in the Timeline</summary>
        public bool AllowInTimeline
        {
            get { return true; }
        }

        /// <summary>Whether or not the shape can be reloaded</summary>
        public bool AllowReload
        {
            get { return false; }
        }

        /// <summary>Whether or not the shape can be renamed</summary>
        public bool AllowRename
        {
            get { return true; }
        }

        /// <summary>Whether or not the shape can be saved</summary>
        public bool AllowSave
        {
            get { return true; }
        }

        /// <summary>Whether the object is allowed in a movie</summary>
        public bool AllowInMovie
        {
            get { return true; }
        }

        /// <summary>Whether or not the image can be converted to raster image</summary>
        public bool AllowConvertToImage
        {
            get { return true; }
        }

        /// <summary>Whether or not the image contains images</summary>
        public bool ContainsImages
        {
            get { return false; }
        }

        /// <summary>Whether or not the image contains a certain animation image file</summary>
        public bool ContainsImage(string Image)
        {
            return false;
        }

        /// <summary>Whether or not the objects can be flipped</summary>
        public bool AllowFlip
        {
            get { return true; }
        }

        /// <summary>Whether or not the object can be skewed</summary>
        public bool AllowSkew
        {
            get { return true; }
        }

        /// <summary>Location of the object in the library</summary>
        public string Folder
        {
            get
            {
                return MyFolder;
            }
            set
            {
                MyFolder = value;
            }
        }

        /// <summary>Default size of this object</summary>
        public virtual Size DefaultSize
        {
            get {
                return new Size(100,100);
            }
        }

        /// <summary><see cref="ILibraryItem.Type"/></summary>
        public virtual LibraryItemTypes Type
        {
            get {
                return LibraryItemTypes.Triangle;
            }
        }

        /// <summary><see cref="ILibraryItem.Duplicate"/></summary>
        public virtual ILibraryItem Duplicate()
        {
            // Child classes must override this, or a duplicate comes back as a plain Shapes and
            // loses its type and custom values.
            return new Shapes(this);
        }

        #endregion


        #region ShapeElements
        /// <summary>
        /// Lists the list of shpae elements of an inner shape at this index
        /// </summary>
        /// <param name="Index">Index of the shape</param>
        /// <param name="Ratio">Ratio of width to height</param>
        public virtual List<ShapeElement> GetElements(int Index, double Ratio)
        {
            // The base returns null, so GetVML and GetSVG throw on Elements.Count unless a child
            // overrides this.
            return null;
        }
        #endregion

        #region ILibraryItem implementation

        /// <summary>
        /// Loads the custom values from the xml node. Mandatory to implement for all children.
        /// </summary>
        protected internal virtual void LoadCustomValues(XmlNode N)
        {
        }

        /// <summary>
        /// Copies the custom values. Mandatory to implement for all children.
        /// </summary>
        protected internal virtual void CopyCustomValues(Shapes NewShape)
        {
        }

        /// <summary>
        /// Used to save custom attributes to a file. Mandatory to inmplement for all children.
        /// </summary>
        protected internal virtual String SaveCustomValues()
        {
            return null;
        }

        /// <summary>
        /// Used to save any custom information in the tags to a file. Should be implemented for all children, but since this value is mostly an empty string, this is not mandatory.
        /// </summary>
        protected internal virtual String SaveCustomContent()
        {
            return null;
        }

        public object Value { get { return null; } set { } }

        #endregion


        #region Rendering helpers

        public void Dispose()
        {
        }

        /// <summary>
        /// Gets the image for this setting, used in the editor. Use RenderPreview instead.
        /// </summary>
        public virtual RenderImage GetEditorImage()
        {
            return null;
        }

        /// <summary>
        /// Gets the name for this setting, used in the editor.
        /// </summary>
        public ZalneMex.Languages.LangText GetEditorName()
        {
            // The leading "~" is part of the text key passed to LangText; the key is the runtime
            // type name, so it names the child class.
            return new ZalneMex.Languages.LangText("~" + GetType().Name);
        }

        /// <summary>
        /// Returns the object represented in xml, that can be saved in xml and loaded
        /// again through LoadFromXML.
        /// 
        /// IMPORTANT: Please remember to implement the LoadCustomValues and the 
        /// CopyCustomValues class to load in xml correctly.
        /// </summary>
        public String ToXml(string Name)
        {
            StringBuilder Values = new StringBuilder();
            // Type is used as the element name, so loading must map the same enum name back to the
            // class. Only the name and folder are attribute-encoded here; SaveCustomValues must
            // encode its own values and start with a space.
            Values.Append("\t\t<" + Type + " name=\"" + Tools.AttEncode(Name) + "\"");
            if (string.IsNullOrEmpty(MyFolder) == false)
            {
                Values.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            // Appending null to a StringBuilder adds nothing, so the base null result is harmless.
            Values.Append(SaveCustomValues());
            string Content = SaveCustomContent();
            // Null or empty content gives a self-closing tag; any other content goes between an
            // open and a close tag and must supply its own line breaks.
            if (string.IsNullOrEmpty(Content))
            {
                Values.Append(" />\r\n");
            } else
            {
                Values.Append(" >\r\n");
                Values.Append(Content);
                Values.Append("\t\t</" + Type + ">\r\n");
            }
            return Values.ToString();
        }



        public virtual int Count
        {
            get
            {
                return 0;
            }
        }

        public virtual bool IsClosed(int Index)
        {
            return true;
        }

        public virtual bool IsEmpty(int Index)
        {
            return false;
        }

        public virtual Color BorderColor(int Index)
        {
            return RenderColors.Black;
        }

        public virtual Color GradientColor(int Index)
        {
            return RenderColors.Gray;
        }

        public virtual Color Color(int Index)
        {
            return RenderColors.White;
        }

        public virtual Easing GradientCenterX(int Index)
        {
            return new Easing(0);
        }

        public virtual Easing GradientCenterY(int Index)
        {
            return new Easing(0);
        }

        public virtual BorderTypes BorderType(int Index)
        {
            return BorderTypes.Solid;
        }

        public virtual int BorderWidth(int Index)
        {
            return 1;
        }

        public virtual Degrees GradientAngle(int Index)
        {
            return new Degrees(0);
        }

        public virtual FillTypes FillType(int Index)
        {
            return FillTypes.Solid;
        }

        public virtual Rectangle Bounds(int Index)
        {
            return new Rectangle();
        }

        public virtual Rectangle AllBounds
        {
            get { return new Rectangle(); }
        }

        public string SortName
        {
            get
            {
                return null;
            }
        }

        #endregion


        #region Storing of properties



        /// <summary>Sees if there is an inner gradient</summary>
        public bool HasGradient
        {
            get
            {
                // Only shapes that are not empty count, so an empty inner shape set to a gradient
                // does not make the shape gradient.
                for (int i = 0; i < Count; i++)
                {
                    if (!IsEmpty(i))
                    {
                        if (FillType(i) == FillTypes.Gradient || FillType(i) == FillTypes.RadialGradient)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the maximum border width of this inner shape
        /// </summary>
        public int GetMaxBorderWidth()
        {
            // Starts at 0, so a shape with no visible bordered parts, or with Count 0, reports
            // width 0.
            int Max = 0;
            int Value = 0;
            for (int i = 0; i < Count; i++)
            {
                if (!IsEmpty(i) && BorderType(i) != BorderTypes.None)
                {
                    Value = BorderWidth(i);
                    if (Value > Max) Max = Value;
                }
            }
            return Max;
        }

        #endregion

        #region Rendering to object

        /// <summary>Gets the path of the object</summary>
        public RenderPath GetPath(int Index, Rectangle Box)
        {
            // A Box with Height 0 gives an infinite or NaN ratio, since double division does not
            // throw.
            return GetPath(Index, Box, (double)Box.Width / (double)Box.Height);
        }

        /// <summary>Gets the path of the object</summary>
        public virtual RenderPath GetPath(int Index, Rectangle Box, double Ratio)
        {
            // The base has no path; children that render must override this overload.
            return null;
        }
        
        /// <summary>
        /// Gets the VML definition of this shape
        /// </summary>
        public string GetVML(int Index, int Offset, double Ratio)
        {
            List<ShapeElement> Elements = GetElements(Index, Ratio);
            ShapeLine Line;
            ShapeArc Arc;
            // (-1,-1) marks "no current point", so the first Line always emits its start point.
            Point LastVMLPoint = new Point(-1, -1);
            StringBuilder Result = new StringBuilder();
            // False means the next point is written as a move; true means a line-to ("l") prefix
            // is needed.
            bool First = false;

            double X1, X2;
            double Y1, Y2;

            int C1x, C1y, C2x, C2y;

            Rectangle Bounds = this.Bounds(Index);
            Rectangle AllBounds = this.AllBounds;
            // Scales the inner shape's 0..100 element coordinates into its share of the whole
            // shape. For example, Bounds width 50 in AllBounds width 200 gives RatioX 0.25. An
            // AllBounds of width or height 0 gives infinity or NaN here.
            double RatioX = (double)Bounds.Width / (double)AllBounds.Width;
            double RatioY = (double)Bounds.Height / (double)AllBounds.Height;
            // Percent offset of the inner shape in the whole shape, plus Offset. For example,
            // Offset 0, Bounds.Left 50, AllBounds.Left 0 and width 200 give LeftOffset 25.
            double LeftOffset = (double)Offset + 100.0 * ((double)(Bounds.Left - AllBounds.Left) / (double)AllBounds.Width);
            double TopOffset = (double)Offset + 100.0 * ((double)(Bounds.Top - AllBounds.Top) / (double)AllBounds.Height);

            for (int i = 0; i < Elements.Count; i++)
            {
                ShapeElementTypes Type = Elements[i].Type;
                switch(Type)
                {
                    case ShapeElementTypes.Start:
                        First = false;
                        LastVMLPoint = new Point(-1, -1);
                        break;
                    case ShapeElementTypes.Line:
                        Line = (ShapeLine)Elements[i];
                        X1 = LeftOffset + Line.X1 * RatioX;
                        X2 = LeftOffset + Line.X2 * RatioX;
                        Y1 = TopOffset + Line.Y1 * RatioY;
                        Y2 = TopOffset + Line.Y2 * RatioY;
                        // The start point is written only when it differs from the last end point
                        // after scaling. Joined segments then form one polyline instead of
                        // repeating the point.
                        if (ScaleVML(X1) != LastVMLPoint.X || ScaleVML(Y1) != LastVMLPoint.Y)
                        {
                            if (First)
                            {
                                Result.Append(" l");
                            } else
                            {
                                Result.Append("m");
                            }
                            Result.Append(" " + ScaleVML(X1) + "," + ScaleVML(Y1));
                            First = true;
                        }
                        if (First)
                        {
                            // After the start point, or after the previous segment, the end point
                            // needs its own "l". The first branch already set First to true, so
                            // this always adds the prefix.
                            Result.Append(" l");
                        }
                        Result.Append(" " + ScaleVML(X2) + "," + ScaleVML(Y2));
                        LastVMLPoint = new Point(ScaleVML(X2), ScaleVML(Y2));
                        First = true;
                        break;
                    case ShapeElementTypes.Arc:
                        Arc = (ShapeArc)Elements[i];
                        double Start = Arc.StartAngle * (Math.PI / 180.0);
                        double Sweep = Arc.SweepAngle * (Math.PI / 180.0);
                        // A negative sweep uses "at" (counter-clockwise) and a positive or zero
                        // sweep uses "wa" (clockwise). Both take the bounding box, then the start
                        // and end points on the ellipse.
                        if (Sweep < 0)
                        {
                            Result.Append(" at ");
                        } else
                        {
                            Result.Append(" wa ");
                        }
                        X1 = LeftOffset + Arc.Left * RatioX;
                        Y1 = TopOffset + Arc.Top * RatioY;
                        double Width = Arc.Width * RatioX;
                        double Height = Arc.Height * RatioY;
                        Result.Append(ScaleVML(X1) + "," + ScaleVML(Y1) + "," + ScaleVML(X1 + Width) + "," + ScaleVML(Y1 + Height));
                        // Start point on the ellipse: the center plus the half-axes times cos/sin
                        // of the angle. For example, X1 0, Width 20 and angle 0 give X 20, scaled
                        // to 200.
                        C1x = ScaleVML(X1 + Width * 0.5 + Width * 0.5 * Math.Cos(Start));
                        C1y = ScaleVML(Y1 + Height * 0.5 + Height * 0.5 * Math.Sin(Start));
                        C2x = ScaleVML(X1 + Width * 0.5 + Width * 0.5 * Math.Cos(Start + Sweep));
                        C2y = ScaleVML(Y1 + Height * 0.5 + Height * 0.5 * Math.Sin(Start + Sweep));
                        Result.Append("," + C1x + "," + C1y + "," + C2x + "," + C2y);
                        // The arc end becomes the current point, so a Line starting there does not
                        // emit a duplicate start.
                        LastVMLPoint = new Point(C2x, C2y);
                        First = true;
                        break;
                    case ShapeElementTypes.Close:
                        Result.Append(" x");
                        First = false;
                        LastVMLPoint = new Point(-1, -1);
                        break;
                }
            }
            // "e" ends the VML path; it is appended even when Elements is empty.
            Result.Append(" e");
            return Result.ToString();
        }

        int ScaleVML(double Value)
        {
            // VML coordinates are in tenths, rounded to integers. For example, 12.34 becomes 123
            // and 12.35 becomes 124, since Math.Round rounds to even only at exact .5.
            return (int)Math.Round(Value * 10.0);
        }



        /// <summary><see cref="IEditableObject.GetEditorImageRatio"/></summary>
        public double GetEditorImageRatio()
        {
            return 1.0;
        }

        public string GetSVG(int Index, int Offset, double Ratio)
        {
            List<ShapeElement> Elements = GetElements(Index, Ratio);
            ShapeLine Line;
            ShapeArc Arc;
            // (-1,-1) marks "no current point"; a real point at exactly (-1,-1) would be taken for
            // that marker.
            ZalneMex.Utilities.PointD LastPoint = new ZalneMex.Utilities.PointD(-1, -1);
            StringBuilder Result = new StringBuilder();

            double X1, X2, X3, X4;
            double Y1, Y2, Y3, Y4;

            Rectangle Bounds = this.Bounds(Index);
            Rectangle AllBounds = this.AllBounds;
            double RatioX = (double)Bounds.Width / (double)AllBounds.Width;
            double RatioY = (double)Bounds.Height / (double)AllBounds.Height;
            double LeftOffset = (double)Offset + 100.0 * ((double)(Bounds.Left - AllBounds.Left) / (double)AllBounds.Width);
            double TopOffset = (double)Offset + 100.0 * ((double)(Bounds.Top - AllBounds.Top) / (double)AllBounds.Height);

            for (int i = 0; i < Elements.Count; i++)
            {
                ShapeElementTypes Type = Elements[i].Type;
                switch (Type)
                {
                    case ShapeElementTypes.Start:
                        LastPoint = new ZalneMex.Utilities.PointD(-1, -1);
                        break;
                    case ShapeElementTypes.Line:
                        Line = (ShapeLine)Elements[i];
                        X1 = LeftOffset + Line.X1 * RatioX;
                        X2 = LeftOffset + Line.X2 * RatioX;
                        Y1 = TopOffset + Line.Y1 * RatioY;
                        Y2 = TopOffset + Line.Y2 * RatioY;
                        // Compares the formatted values, so points that print the same count as
                        // joined and no extra M or L is written.
                        if (Tools.ToDoubleOrInt(X1) != Tools.ToDoubleOrInt(LastPoint.X) || Tools.ToDoubleOrInt(Y1) != Tools.ToDoubleOrInt(LastPoint.Y))
                        {
                            // With no current point the start becomes a move; otherwise a line
                            // joins the gap from the last end.
                            if (LastPoint.X == -1 && LastPoint.Y == -1)
                            {
                                Result.Append(" M" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                            } else
                            {
                                Result.Append(" L" + Tools.ToDoubleOrInt(X1) + "," + Tools.ToDoubleOrInt(Y1));
                            }
                        }
                        Result.Append(" L" + Tools.ToDoubleOrInt(X2) + "," + Tools.ToDoubleOrInt(Y2));
                        LastPoint = new ZalneMex.Utilities.PointD(X2, Y2);
                        break;
                    case ShapeElementTypes.Arc:
                        Arc = (ShapeArc)Elements[i];
                        double Start = Arc.StartAngle * (Math.PI / 180.0);
                        double Sweep = Arc.SweepAngle * (Math.PI / 180.0);
                        X1 = LeftOffset + Arc.Left * RatioX;
                        Y1 = TopOffset + Arc.Top * RatioY;
                        double Width = Arc.Width * RatioX;
                        double Height = Arc.Height * RatioY;
                        X3 = X1 + Width * 0.5 + Width * 0.5 * Math.Cos(Start);
                        Y3 = Y1 + Height * 0.5 + Height * 0.5 * Math.Sin(Start);
                        X4 = X1 + Width * 0.5 + Width * 0.5 * Math.Cos(Start + Sweep);
                        Y4 = Y1 + Height * 0.5 + Height * 0.5 * Math.Sin(Start + Sweep);
                        if (Tools.ToDoubleOrInt(X3) != Tools.ToDoubleOrInt(LastPoint.X) || Tools.ToDoubleOrInt(Y3) != Tools.ToDoubleOrInt(LastPoint.Y))
                        {
                            if (LastPoint.X == -1 && LastPoint.Y == -1)
                            {
                                Result.Append(" M" + Tools.ToDoubleOrInt(X3) + "," + Tools.ToDoubleOrInt(Y3));
                            } else
                            {
                                Result.Append(" L" + Tools.ToDoubleOrInt(X3) + "," + Tools.ToDoubleOrInt(Y3));
                            }
                        }
                        // SVG arc radii are the half width and half height, with x-axis rotation
                        // 0.
                        Result.Append(" A" + Tools.ToDoubleOrInt(Width * 0.5) + "," + Tools.ToDoubleOrInt(Height * 0.5) + " 0");
                        // Large-arc flag: set for sweeps of 180 degrees or more either way. SVG
                        // itself picks the arc from the end points, unlike VML.
                        if (Arc.SweepAngle >= 180 || Arc.SweepAngle <= -180)
                        {
                            Result.Append(" 1");
                        } else
                        {
                            Result.Append(" 0");
                        }
                        // Sweep flag 1 is the positive-angle direction in SVG's y-down space,
                        // matching the VML "wa" choice above.
                        if (Sweep < 0)
                        {
                            Result.Append(" 0");
                        } else
                        {
                            Result.Append(" 1");
                        }
                        Result.Append(" " + Tools.ToDoubleOrInt(X4) + "," + Tools.ToDoubleOrInt(Y4));
                        LastPoint = new ZalneMex.Utilities.PointD(X4, Y4);
                        break;
                    case ShapeElementTypes.Close:
                        Result.Append(" Z");
                        LastPoint = new ZalneMex.Utilities.PointD(-1, -1);
                        break;
                }
            }

            // Closed shapes get a final Z unless an explicit Close element already reset the
            // current point, so Z is not written twice.
            if (IsClosed(Index))
            {
                if (LastPoint.X != -1 || LastPoint.Y != -1)
                {
                    Result.Append(" Z");   
                }
            }

            return Result.ToString();
        }
        #endregion
        public virtual void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
        }
    }
}
