/*
 * Acts as the shared registry while a document loads. It maps ids to loaded objects so that href
 * references from uses and gradients can be resolved, and maps selectors to styles parsed from
 * style element text. SetBase layers parent, tag and class styles onto a style under construction,
 * with later layers overriding earlier ones. LoadTransform is a standalone static parser that
 * turns a transform attribute into a RenderMatrix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using ZalneMex;

namespace DalraNia.SVG
{
    class SVGStyleSheet
    {
        Dictionary<string, SVGStyle> MyStyles = new Dictionary<string, SVGStyle>();
        Dictionary<string, ISVGObject> MyObjects = new Dictionary<string, ISVGObject>();
        public SVGStyleSheet() { }
        /// <summary>
        /// Registering an id that already exists replaces the earlier object, so the last element
        /// with that id wins.
        /// </summary>
        public void Add(string Id,ISVGObject NewObject)
        {
            if (MyObjects.ContainsKey(Id))
                MyObjects.Remove(Id);
            MyObjects.Add(Id, NewObject);
        }
        /// <summary>
        /// Returns null for an unknown id; callers such as SVGUse then simply skip the reference.
        /// </summary>
        public ISVGObject GetObject(string Id)
        {
            if (MyObjects.ContainsKey(Id))
                return MyObjects[Id];
            return null;
        }
        /// <summary>
        /// Parses the element's text as "selector{declarations}" rules. Tabs, CR and LF are
        /// dropped, and spaces are removed from selectors but kept in bodies. Each '}' stores a
        /// rule, so "rect{fill:red} .x{stroke:blue}" yields the keys "rect" and ".x". Grouped
        /// selectors such as "a,b" stay one key.
        /// </summary>
        public void Add(XmlNode Node)
        {
            string Body=Node.InnerText;
            if (!string.IsNullOrEmpty(Body))
            {
                bool SelectorSection = true;
                StringBuilder Selector = new StringBuilder();
                StringBuilder Style = new StringBuilder();
                for (int i = 0; i < Body.Length; i++)
                {
                    char C = Body[i];
                    switch (C)
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                            break;
                        case '{':
                            SelectorSection = false;
                            break;
                        case '}':
                            SelectorSection = true;
                            Add(Selector.ToString(), new SVGStyle(Style.ToString()));
                            Selector.Length = 0;
                            Style.Length = 0;
                            break;
                        case ' ':
                            if (!SelectorSection)
                                Style.Append(C);
                            break;
                        default:
                            if (SelectorSection)
                                Selector.Append(C);
                            else
                                Style.Append(C);
                            break;
                    }
                }
                // A last rule without a closing '}' is still stored when it has both a selector
                // and a body.
                if(Selector.Length>0&&Style.Length>0)
                    Add(Selector.ToString(), new SVGStyle(Style.ToString()));
            }
        }
        /// <summary>
        /// The first rule for a selector is kept and later duplicates are ignored, which is the
        /// reverse of the id registry above.
        /// </summary>
        void Add(string NewSelector,SVGStyle NewStyle)
        {
            if (!MyStyles.ContainsKey(NewSelector))
                MyStyles.Add(NewSelector, NewStyle);
        }
        public void SetBase(XmlNode Node,ISVGObject SVGObject)
        {
            SetBase(Node, SVGObject, SVGObject.Style);
        }
        /// <summary>
        /// Layers in this order: parent style, then the tag rule, then class rules in attribute
        /// order, with each layer overriding the one before. The tag is lowercased before lookup,
        /// so only lowercase selector keys match it. Class names are split on single spaces, empty
        /// pieces are skipped, and each is looked up as "." + name.
        /// </summary>
        public void SetBase(XmlNode Node, ISVGObject SVGObject, SVGStyle Style)
        {
            if (SVGObject.Parent != null && SVGObject.Parent.Style != null)
                AddBase(Style, SVGObject.Parent.Style);
            if (MyStyles.ContainsKey(Tools.StringToLower(Node.Name)))
                AddBase(Style, MyStyles[Tools.StringToLower(Node.Name)]);
            if (Node.Attributes["class"] != null)
            {
                string Value=Node.Attributes["class"].Value;
                string[] Array = Value.Split(' ');
                for (int i = 0; i < Array.Length; i++)
                {
                    if (!string.IsNullOrEmpty(Array[i]))
                    {
                        string Class="."+Array[i];
                        if (MyStyles.ContainsKey(Class))
                            AddBase(Style, MyStyles[Class]);
                    }
                }
            }
        }
        /// <summary>
        /// Copies only the values flagged as explicitly set in AddStyle. The fill color and FillId
        /// travel together, so a plain color fill also replaces an earlier gradient id with
        /// AddStyle's FillId.
        /// </summary>
        void AddBase(SVGStyle BaseStyle,SVGStyle AddStyle)
        {
            if (AddStyle.FillSet)
            {
                BaseStyle.Fill = AddStyle.Fill;
                BaseStyle.FillId = AddStyle.FillId;
            }
            if (AddStyle.StrokeSet)
                BaseStyle.Stroke = AddStyle.Stroke;
            if(AddStyle.StrokeWidthSet)
                BaseStyle.StrokeWidth=AddStyle.StrokeWidth;
            if(AddStyle.StrokeOpacitySet)
                BaseStyle.StrokeOpacity=AddStyle.StrokeOpacity;
            if(AddStyle.FillOpacitySet)
                BaseStyle.FillOpacity=AddStyle.FillOpacity;
            if(AddStyle.OpacitySet)
                BaseStyle.Opacity=AddStyle.Opacity;
            if (AddStyle.DashLengthSet)
                BaseStyle.DashLength = AddStyle.DashLength;
        }
        /// <summary>
        /// Walks "name(args)" groups, using end as the position just after the previous ')'. The
        /// loop stops when no '(' follows, when a group has no ')', or at the end of the string.
        /// For "translate(10,20) scale(2)" it reads translate(10,20), then sets end to 16, reads
        /// scale with [2], sets end to 25 and stops. It returns null when no group is found.
        /// </summary>
        public static ZalneMex.Render.RenderMatrix LoadTransform(string Value)
        {
            ZalneMex.Render.RenderMatrix Result=null;
            int start=0;
            int end=0;
            int endInner=0;
            do
            {
                start=Value.IndexOf('(',end);
                // Requiring start > end means at least one character of name must come before the
                // '('; a string that begins with '(' yields null.
                if (start > end)
                {
                    endInner=Value.IndexOf(')',start);
                    if (endInner > start)
                    {
                        string Transform=Tools.StringToLower(Value.Substring(end,start-end).Trim());
                        string Inner=Value.Substring(start+1,endInner-start-1);
                        string[] Pieces=Inner.Split(new char[]{',',' '}, StringSplitOptions.RemoveEmptyEntries);
                        float[] Values=new float[Pieces.Length];
                        // If a piece fails to parse, the error is logged and that value and the
                        // ones after it stay 0, and the transform is still applied.
                        try
                        {
                            for (int i = 0; i < Pieces.Length; i++)
                                Values[i] = (float)Tools.ToDouble(Pieces[i]);
                        }
                        catch (Exception Ex)
                        {
                            Tools.WriteLine(Ex);
                            Tools.WriteLine("bad transform ");
                        }
                        // The matrix is created on the first group found, so an unknown transform
                        // name still produces a non-null result with nothing applied.
                        if (Result == null)
                            Result = new ZalneMex.Render.RenderMatrix();
                        switch (Transform)
                        {
                            case "translate":
                                if (Values.Length >= 2)
                                    Result.Translate(Values[0],Values[1]);
                                break;
                            case "rotate":
                                // With three values, the rotation is about the point (values[1],
                                // values[2]); with one, the plain Rotate call is used instead.
                                if (Values.Length >= 3)
                                    Result.RotateAt(Values[0],new PointF(Values[1],Values[2]));
                                else if (Values.Length >= 1)
                                    Result.Rotate(Values[0]);
                                break;
                            case "scale":
                                if (Values.Length >= 2)
                                    Result.Scale(Values[0],Values[1]);
                                else if (Values.Length >= 1)
                                    Result.Scale(Values[0],Values[0]);
                                break;
                            case "skewx":
                                // The angle is in degrees and is turned into a shear factor: 45
                                // gives tan(π/4) = 1. A missing angle gives 0, which is no shear.
                                float SkewXAngle = Values.Length >= 1 ? Values[0] : 0f;
                                ZalneMex.Render.RenderMatrix SkewX=new ZalneMex.Render.RenderMatrix(1f, 0f, (float)Math.Tan(Math.PI * (SkewXAngle / 180)), 1f, 0f, 0f);
                                Result.Multiply(SkewX);
                                break;
                            case "skewy":
                                float SkewYAngle = Values.Length >= 1 ? Values[0] : 0f;
                                ZalneMex.Render.RenderMatrix SkewY=new ZalneMex.Render.RenderMatrix(1f, (float)Math.Tan(Math.PI * (SkewYAngle / 180)), 0f, 1f, 0f, 0f);
                                Result.Multiply(SkewY);
                                break;
                            case "matrix":
                                // Fewer than six values leave the matrix untouched.
                                if (Values.Length >= 6)
                                {
                                    ZalneMex.Render.RenderMatrix Temp = new ZalneMex.Render.RenderMatrix(Values[0],Values[1],Values[2],Values[3],Values[4],Values[5]);
                                    Result.Multiply(Temp);
                                    Result.Before = true;
                                }
                                break;
                        }
                        end = endInner+1;
                    }
                    else
                        end = Value.Length;
                }
                else
                    end = Value.Length;
            }
            while (end<Value.Length);
            return Result;
        }
    }
}
