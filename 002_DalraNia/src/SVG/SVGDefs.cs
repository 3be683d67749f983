/*
 * Parses an SVG defs element into child objects without drawing any of them. Load walks the
 * element's direct children and builds a group, use, path, shape, nested defs or gradient object
 * for each recognised name. It keeps each one in MyElements and registers it in the shared
 * SVGStyleSheet under its id, while style nodes go straight into that sheet. Render and Convert do
 * nothing, so these definitions reach output only when other objects look them up in the sheet by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalraNia.VectorDrawing;
using ZalneMex;
using ZalneMex.Render;

namespace DalraNia.SVG
{
    internal class SVGDefs : ISVGObject
    {
        private ISVGObject MyParent;
        private SVGStyle MyStyle;
        private string MyId;
        private List<ISVGObject> MyElements = new List<ISVGObject>();

        public SVGDefs() { }

        /// <summary>
        /// The style is built before Load runs, and each child is given this object as its parent,
        /// so the parent link and style already exist while the children load.
        /// </summary>
        public SVGDefs(XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
        {
            MyParent = NewParent;
            MyStyle = new SVGStyle(Node,this,SS);
            Load(Node, SS);
        }

        #region ISVGObject Members

        public string Id { get { return MyId; } }

        public SVGStyle Style { get { return MyStyle; } }

        public ISVGObject Parent { get { return MyParent; } }

        /// <summary>
        /// Element names are lowercased before matching, so "linearGradient" hits its case. Any
        /// name not listed, including "switch", which SVGGroup treats as a group, is skipped
        /// together with its whole subtree.
        /// </summary>
        private void Load(System.Xml.XmlNode Node,SVGStyleSheet SS)
        {
            if (Node.Attributes["id"] != null)
            {
                MyId = Node.Attributes["id"].Value;
            }
            XmlNode n = Node.FirstChild;
            ISVGObject d = null;
            while (n != null)
            {
                switch (Tools.StringToLower(n.Name))
                {
                    // A child is registered only after its constructor returns, so its own
                    // descendants are in the sheet before it is. Objects without an id stay in
                    // MyElements but cannot be looked up.
                    case "defs": d = new SVGDefs(n, this, SS); MyElements.Add(d);if(d.Id!=null){SS.Add(d.Id, d);} break;
                    case "g": d = new SVGGroup(n, this, SS); MyElements.Add(d);if(d.Id!=null){SS.Add(d.Id, d);} break;
                    case "use": d = new SVGUse(n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "path": d = new SVGPath(n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    // Basic shapes share the SVGPath constructor that takes the lowercased element
                    // name to choose the shape.
                    case "rect": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "circle": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "ellipse": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "polyline": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "polygon": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "line": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "style": SS.Add(n); break;
                    case "lineargradient":
                      d = new SVGLinearGradient(n, this, SS);
                      MyElements.Add(d);
                      if (d.Id != null)
                      {
                        SS.Add(d.Id, d);
                      }
                      break;
                    case "radialgradient":
                      d = new SVGRadialGradient(n, this, SS);
                      MyElements.Add(d);
                      if (d.Id != null)
                      {
                        SS.Add(d.Id, d);
                      }
                      break;
                    case "title": break;
                    case "desc": break;
                    case "#comment": break;
                    case "#significant-whitespace": break;
                    case "text": break;
                    case "inkscape:path-effect": break;
                }
                n = n.NextSibling;
            }
        }

        public SVGObjectTypes Type { get { return SVGObjectTypes.Defs; } }

        /// <summary>
        /// Draws nothing, so the children of defs are not drawn as part of the tree walk.
        /// </summary>
        public void Render(ZalneMex.Render.RenderGraphics Canvas) { }
        
        public void Convert(DrawingData Data,ConvertState State,int Quality){ }


        #endregion
    }
}
