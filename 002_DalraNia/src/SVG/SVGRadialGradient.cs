/*
 * Reads a radialGradient XML element into one start and one end color and opacity, and a center
 * point with flags marking percent units. The constructor records the href target id without its
 * leading '#', then Load reads attributes and child stop elements. UpdateLink runs later, once the
 * style sheet holds the referenced object, and copies values from it. Render and Convert do
 * nothing, so other code reads the properties directly.
 */
using System;
using System.Collections.Generic;
using ZalneMex;
using DalraNia.VectorDrawing;
using System.Drawing;

namespace DalraNia.SVG
{
    class SVGRadialGradient : ISVGObject
    {
        ISVGObject MyParent;
        SVGStyle MyStyle;
        string MyId;
        string MyLink;
        Color MyStartColor = RenderColors.Black;
        Color MyEndColor = RenderColors.Black;
        double MyStartOpacity = 1;
        double MyEndOpacity = 1;
        /// <summary>
        /// The center defaults to 50 with both percent flags set, which is 50%,50% until an
        /// attribute replaces it.
        /// </summary>
        double MyCX = 50;
        double MyCY = 50;
        bool MyCXPercent = true;
        bool MyCYPercent = true;
        public SVGRadialGradient() { }
        public SVGRadialGradient(System.Xml.XmlNode Node,ISVGObject NewParent,SVGStyleSheet SS)
        {
            MyParent = NewParent;
            // Only the id is kept here; resolving it is deferred to UpdateLink, because the target
            // may not be registered yet.
            if (Node.Attributes["xlink:href"] != null)
            {
                MyLink = Node.Attributes["xlink:href"].Value;
                if (MyLink.StartsWith("#"))
                    MyLink = MyLink.Substring(1);
            }
            Load(Node,SS);
        }
        /// <summary>
        /// Resolves the href against the style sheet. The linked gradient is resolved first so
        /// chains copy final values. MyLink is cleared before recursing so each gradient resolves at
        /// most once; this also ends a cycle after one pass.
        /// </summary>
        public void UpdateLink(SVGStyleSheet SS)
        {
            if (!string.IsNullOrEmpty(MyLink))
            {
                ISVGObject Object = SS.GetObject(MyLink);
                MyLink = null;
                if (Object != null && Object.Type == SVGObjectTypes.RadialGradient)
                {
                    SVGRadialGradient LinearGradient = (SVGRadialGradient)Object;
                    LinearGradient.UpdateLink(SS);
                    MyStartColor = LinearGradient.StartColor;
                    MyEndColor = LinearGradient.EndColor;
                    MyStartOpacity = LinearGradient.StartOpacity;
                    MyEndOpacity = LinearGradient.EndOpacity;
                    MyCX = LinearGradient.CX;
                    MyCY = LinearGradient.CY;
                    MyCXPercent = LinearGradient.CXPercent;
                    MyCYPercent = LinearGradient.CYPercent;
                }
                else if (Object != null && Object.Type == SVGObjectTypes.LinearGradient)
                {
                    SVGLinearGradient LinearGradient = (SVGLinearGradient)Object;
                    LinearGradient.UpdateLink(SS);
                    MyStartColor = LinearGradient.StartColor;
                    MyEndColor = LinearGradient.EndColor;
                    MyStartOpacity = LinearGradient.StartOpacity;
                    MyEndOpacity = LinearGradient.EndOpacity;
                }
                MyLink = null;
            }
        }
        public string Id
        {
            get { return MyId; }
        }
        public Color StartColor
        {
            get { return MyStartColor; }
        }
        public Color EndColor
        {
            get { return MyEndColor; }
        }
        public double StartOpacity
        {
            get { return MyStartOpacity; }
        }
        public double EndOpacity
        {
            get { return MyEndOpacity; }
        }
        public double CX
        {
            get { return MyCX; }
        }
        public double CY
        {
            get { return MyCY; }
        }
        public bool CXPercent
        {
            get { return MyCXPercent; }
        }
        public bool CYPercent
        {
            get { return MyCYPercent; }
        }
        public SVGStyle Style
        {
            get { return MyStyle; }
        }
        public ISVGObject Parent
        {
            get { return MyParent; }
        }
        void Load(System.Xml.XmlNode Node, SVGStyleSheet SS)
        {
            if (Node.Attributes["id"] != null)
                MyId = Node.Attributes["id"].Value;
            // A value without '%' clears the percent flag. No attribute ever sets the flag back,
            // so once cleared it stays false for the rest of Load.
            if (Node.Attributes["cx"] != null)
            {
                string Value = Node.Attributes["cx"].Value;
                if (Value.IndexOf('%') == -1)
                    MyCXPercent = false;
                MyCX = Tools.ToDouble(Value);
            }
            if (Node.Attributes["cy"] != null)
            {
                string Value = Node.Attributes["cy"].Value;
                if (Value.IndexOf('%') == -1)
                    MyCYPercent = false;
                MyCY = Tools.ToDouble(Value);
            }
            // fx and fy are read after cx and cy and overwrite the same fields, so the focal point
            // wins when both are given. With cx="50%" and fx="30", MyCX ends as 30 and MyCXPercent
            // becomes false.
            if (Node.Attributes["fx"] != null)
            {
                string Value = Node.Attributes["fx"].Value;
                if (Value.IndexOf('%') == -1)
                    MyCXPercent = false;
                MyCX = Tools.ToDouble(Value);
            }
            if (Node.Attributes["fy"] != null)
            {
                string Value = Node.Attributes["fy"].Value;
                if (Value.IndexOf('%') == -1)
                    MyCYPercent = false;
                MyCY = Tools.ToDouble(Value);
            }
            // Walks the direct children only, matching element names case-insensitively; every
            // element other than "stop" is skipped.
            System.Xml.XmlNode Child = Node.FirstChild;
            List<SVGStop> Stops = new List<SVGStop>();
            while(Child!=null)
            {
                switch (Tools.StringToLower(Child.Name))
                {
                    case "stop":
                        Stops.Add(new SVGStop(Child));
                        break;
                }
                Child = Child.NextSibling;
            }
            // Only the first and last stops are used, and stop offsets play no part. Middle stops
            // are dropped, and with no stops the colors stay black at opacity 1.
            if(Stops.Count>0)
            {
                MyStartColor = Stops[0].Color;
                MyEndColor = Stops[Stops.Count - 1].Color;
                MyStartOpacity = Stops[0].Opacity;
                MyEndOpacity = Stops[Stops.Count - 1].Opacity;
            }
        }
        public SVGObjectTypes Type
        {
            get { return SVGObjectTypes.RadialGradient; }
        }
        public void Render(ZalneMex.Render.RenderGraphics Canvas)
        {
        }
        public void Convert(DrawingData Data,ConvertState State,int Quality)
        {
        }
    }
}
