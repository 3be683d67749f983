/*
 * Holds the paint settings for one element: fill color or gradient id, stroke color and width,
 * three opacities and a dash length. The node constructor layers its sources in order. It starts
 * from the owner-dependent default, applies the style sheet base (parent, tag, classes), then the
 * fill, stroke and width attributes, the style attribute, and finally the opacity and dasharray
 * attributes, each layer overriding the one before. Each *Set flag records a value given
 * explicitly through SetStyle. SVGStyleSheet.AddBase reads these flags to decide what to copy when
 * this style serves as a base for another.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex;
using DalraNia.Controls;

namespace DalraNia.SVG
{
    class SVGStyle
    {
        public bool DashLengthSet;
        public bool FillSet;
        public bool StrokeSet;
        public bool StrokeWidthSet;
        public bool OpacitySet;
        public bool FillOpacitySet;
        public bool StrokeOpacitySet;
        string MyFillId;
        double MyDashLength;
        Color MyFill = RenderColors.Transparent;
        Color MyStroke = RenderColors.Transparent;
        double MyStrokeWidth = 1;
        double MyStrokeOpacity = 1;
        double MyFillOpacity = 1;
        double MyOpacity = 1;
        public SVGStyle(XmlNode Node, ISVGObject NewOwner, SVGStyleSheet SS)
        {
            // Path owners start with a black fill; every other owner keeps the transparent
            // default.
            if (NewOwner.Type == SVGObjectTypes.Path)
                MyFill = RenderColors.Black;
            // The base is applied before the node's own attributes, so the node's attributes
            // override inherited and selector values.
            SS.SetBase(Node, NewOwner, this);
            if (Node.Attributes["fill"] != null)
                SetStyle("fill", Node.Attributes["fill"].Value);
            if (Node.Attributes["stroke"] != null)
                SetStyle("stroke", Node.Attributes["stroke"].Value);
            if (Node.Attributes["stroke-width"] != null)
                SetStyle("stroke-width", Node.Attributes["stroke-width"].Value);
            // The style attribute is parsed after fill, stroke and stroke-width, so it overrides
            // them. The opacity, stroke-opacity, fill-opacity and dasharray attributes come later
            // and override it: style="opacity:0.5" with opacity="0.8" ends at 0.8.
            if (Node.Attributes["style"] != null)
                Parse(Node.Attributes["style"].Value);
            if (Node.Attributes["opacity"] != null)
                SetStyle("opacity", Node.Attributes["opacity"].Value);
            if (Node.Attributes["stroke-opacity"] != null)
                SetStyle("stroke-opacity", Node.Attributes["stroke-opacity"].Value);
            if (Node.Attributes["fill-opacity"] != null)
                SetStyle("fill-opacity", Node.Attributes["fill-opacity"].Value);
            if (Node.Attributes["stroke-dasharray"] != null)
                SetStyle("stroke-dasharray", Node.Attributes["stroke-dasharray"].Value);
        }
        /// <summary>
        /// Used for style sheet rules: only the declaration text is parsed, with no owner defaults
        /// and no base.
        /// </summary>
        public SVGStyle(string Body)
        {
            Parse(Body);
        }
        /// <summary>
        /// A call with an empty name or an empty value changes nothing. The name is trimmed and
        /// lowercased before matching, and unknown names are ignored.
        /// </summary>
        void SetStyle(string Name, string Value)
        {
            if (!string.IsNullOrEmpty(Name)&&!string.IsNullOrEmpty(Value))
            {
                switch(Tools.StringToLower(Name.Trim()))
                {
                    case "stroke":
                        // An unreadable color keeps the current stroke.
                        MyStroke = Tools.ToWebColor(Value, MyStroke);
                        StrokeSet = true;
                        break;
                    case "stroke-width":
                        MyStrokeWidth = Tools.ToDouble(Value);
                        // A width strictly between 0 and 1 is raised to 1, so 0.5 becomes 1 while
                        // 0 stays 0.
                        if(MyStrokeWidth>0&&MyStrokeWidth<1)
                            MyStrokeWidth=1;
                        StrokeWidthSet = true;
                        break;
                    case "fill":
                        // An exact "none" makes the fill transparent without raising FillSet, so
                        // AddBase will not pass it on. A url(...) value records a gradient id,
                        // raises FillSet and leaves the color unchanged.
                        if (Value != "none")
                        {
                            Value = Value.Trim();
                            if (Value.StartsWith("url"))
                                SetFillId(Value);
                            else
                                MyFill = Tools.ToWebColor(Value, MyFill);
                            FillSet = true;
                        }
                        else
                            MyFill = RenderColors.Transparent;
                        break;
                    case "opacity":
                        MyOpacity=Tools.ToDouble(Value);
                        // The opacity is clamped to [0,1]: 1.5 becomes 1 and -0.2 becomes 0. The
                        // two opacity cases below clamp the same way.
                        if (MyOpacity < 0)
                            MyOpacity = 0;
                        else if (MyOpacity > 1)
                            MyOpacity = 1;
                        OpacitySet = true;
                        break;
                    case "stroke-opacity":
                        MyStrokeOpacity=Tools.ToDouble(Value);
                        if (MyStrokeOpacity < 0)
                            MyStrokeOpacity = 0;
                        else if (MyStrokeOpacity > 1)
                            MyStrokeOpacity = 1;
                        StrokeOpacitySet = true;
                        break;
                    case "fill-opacity":
                        MyFillOpacity=Tools.ToDouble(Value);
                        if (MyFillOpacity < 0)
                            MyFillOpacity = 0;
                        else if (MyFillOpacity > 1)
                            MyFillOpacity = 1;
                        FillOpacitySet = true;
                        break;
                    case "stroke-dasharray":
                        // The dash pattern is reduced to its average length, split on single
                        // spaces: "4 2" gives (4+2)/2 = 3.
                        string[] Lengths = Value.Split(' ');
                        double Total=0;
                        for (int PathIndex = 0; PathIndex < Lengths.Length; PathIndex++)
                            Total += Tools.ToDouble(Lengths[PathIndex]);
                        MyDashLength = Total / Lengths.Length;
                        DashLengthSet = true;
                        break;
                }
            }
        }
        public double DashLength
        {
            get { return MyDashLength; }
            set { MyDashLength = value; }
        }
        /// <summary>
        /// Takes the text between the first '(' and the last ')', trims it and drops a leading '#',
        /// so "url(#g1)" gives "g1". Without both parentheses, FillId is left unchanged.
        /// </summary>
        void SetFillId(string Value)
        {
            int Start = Value.IndexOf('(');
            int End = Value.LastIndexOf(')');
            if (Start > -1 && End > -1)
            {
                string Id=Value.Substring(Start+1, End - Start-1).Trim();
                if (Id.StartsWith("#"))
                    Id = Id.Substring(1);
                MyFillId = Id;
            }
        }
        /// <summary>
        /// Splits "name:value;" declarations the same way as SVGStop. Spaces are removed from names
        /// and kept in values, and a final declaration without ';' is still applied.
        /// </summary>
        void Parse(string Body)
        {
            if (!string.IsNullOrEmpty(Body))
            {
                bool NameSection = true;
                StringBuilder Name = new StringBuilder();
                StringBuilder Value = new StringBuilder();
                for (int i = 0; i < Body.Length; i++)
                {
                    char C = Body[i];
                    switch (C)
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                            break;
                        case ':':
                            NameSection = false;
                            break;
                        case ';':
                            NameSection = true;
                            SetStyle(Name.ToString(), Value.ToString());
                            Name.Length = 0;
                            Value.Length = 0;
                            break;
                        case ' ':
                            if (!NameSection)
                                Value.Append(C);
                            break;
                        default:
                            if (NameSection)
                                Name.Append(C);
                            else
                                Value.Append(C);
                            break;
                    }
                }
                if (Name.Length > 0)
                    SetStyle(Name.ToString(), Value.ToString());
            }
        }
        /// <summary>
        /// The setters below are used by SVGStyleSheet.AddBase and do not raise the *Set flags, so
        /// a value copied in through them is not itself marked as set.
        /// </summary>
        public string FillId
        {
            get { return MyFillId; }
            set { MyFillId = value; }
        }
        public Color Fill
        {
            get { return MyFill; }
            set { MyFill = value; }
        }
        public Color Stroke
        {
            get { return MyStroke; }
            set { MyStroke = value; }
        }
        public double StrokeWidth
        {
            get { return MyStrokeWidth; }
            set { MyStrokeWidth = value; }
        }
        public double StrokeOpacity
        {
            get { return MyStrokeOpacity; }
            set { MyStrokeOpacity = value; }
        }
        public double FillOpacity
        {
            get { return MyFillOpacity; }
            set { MyFillOpacity = value; }
        }
        public double Opacity
        {
            get { return MyOpacity; }
            set { MyOpacity = value; }
        }
    }
}
