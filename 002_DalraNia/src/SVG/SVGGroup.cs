/*
 * Loads an SVG group subtree and then either draws it or converts it into DrawingData. Load reads
 * the group's transform and id, builds a child object for each recognised element and registers
 * ids in a shared SVGStyleSheet; LoadFromXml and Load(XmlNode) create that sheet fresh for a whole
 * document. Render scopes the transform with the canvas save and restore pair. Convert carries the
 * accumulated matrix down the tree in a ConvertState and puts the parent's matrix back after each
 * group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using DalraNia.VectorDrawing;
using ZalneMex;
using ZalneMex.Render;
using System.IO;

namespace DalraNia.SVG
{
  /// <summary>
  /// Carries the matrix accumulated from the root down to the object being converted; one instance
  /// is passed through the whole Convert walk.
  /// </summary>
  internal class ConvertState
  {
    public RenderMatrix Transform
    {
      get { return MyTransform; }
      set { MyTransform = value; }
    }

    private RenderMatrix MyTransform = new RenderMatrix();
  }

  internal class SVGGroup : ISVGObject
    {
        private ISVGObject MyParent;
        private SVGStyle MyStyle;
        private string MyId;
        private List<ISVGObject> MyElements = new List<ISVGObject>();
        private RenderMatrix MyTransform = new RenderMatrix();

        public SVGGroup() { }

        public SVGGroup(System.Xml.XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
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
        /// The reader has no XmlResolver, so external DTDs and entities are not fetched, while
        /// ProhibitDtd false lets a document with a DOCTYPE load instead of throwing. The root
        /// element is then loaded as this group.
        /// </summary>
        public void LoadFromXml(string Source)
        {
            StringReader sr = new StringReader(Source.Trim());

            XmlReaderSettings set = new XmlReaderSettings();
            set.ProhibitDtd = false;
            set.XmlResolver = null;

            XmlReader xr = XmlReader.Create(sr, set);

            XmlDocument x = new XmlDocument();
            x.Load(xr);
            this.Load(x.DocumentElement);
        }

        /// <summary>
        /// Each call starts a new style sheet, so ids and style rules from earlier loads are not
        /// visible to this one.
        /// </summary>
        public void Load(XmlNode Node)
        {
            SVGStyleSheet SS = new SVGStyleSheet();
            Load(Node, SS);
        }

        /// <summary>
        /// The transform is read before the children are built; when the attribute is missing, the
        /// matrix from the field initialiser is kept.
        /// </summary>
        private void Load(System.Xml.XmlNode Node,SVGStyleSheet SS)
        {
            if (Node.Attributes["transform"] != null)
            {
              MyTransform = SVGStyleSheet.LoadTransform(Node.Attributes["transform"].Value);
            }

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
                    case "defs": d = new SVGDefs(n, this,SS); MyElements.Add(d);if(d.Id!=null){SS.Add(d.Id, d);} break;
                    // "switch" is loaded like a plain group, so all of its children are kept and
                    // drawn instead of one being picked.
                    case "g": case "switch": d = new SVGGroup(n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "use": d = new SVGUse(n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "path": d = new SVGPath(n, this, SS); MyElements.Add(d);if(d.Id!=null){SS.Add(d.Id, d); } break;
                    case "rect": case "circle": case "ellipse": case "polyline": case "polygon": case "line": d = new SVGPath(Tools.StringToLower(n.Name), n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
                    case "style": SS.Add(n); break;
                    case "lineargradient": d = new SVGLinearGradient(n, this, SS); MyElements.Add(d); if (d.Id != null) { SS.Add(d.Id, d); } break;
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

        public SVGObjectTypes Type { get { return SVGObjectTypes.Group; } }

        public void Render(ZalneMex.Render.RenderGraphics Canvas)
        {
          // SaveState comes first so the transform multiplied in below is undone by RestoreState
          // before the next sibling draws.
          Canvas.SaveState();
            if (MyTransform != null)
            {
              Canvas.MultiplyTransform(MyTransform);
            }
            for (int i = 0; i < MyElements.Count; i++)
            {
                this.MyElements[i].Render(Canvas);
            }
            Canvas.RestoreState();
        }

      /// <summary>
      /// Entry point for a whole tree: the walk starts from a new ConvertState, so the root begins
      /// with a newly constructed RenderMatrix.
      /// </summary>
      public void Convert(DrawingData Data, int Quality)
      {
        ConvertState state = new ConvertState();
        Convert(Data, state, Quality);
      }

        public void Convert(DrawingData Data, ConvertState State, int Quality)
        {
          // The parent's matrix is kept by reference and restored at the end, so every sibling
          // group starts from the same parent matrix.
          RenderMatrix original = State.Transform;
          if (MyTransform != null)
          {
            // The parent's matrix is duplicated before multiplying, so the matrix object the
            // caller still holds is not changed in place; this group's transform is applied on top
            // of the parent's.
            RenderMatrix copy = State.Transform.Duplicate();
            copy.Multiply(MyTransform);
            State.Transform = copy;
          }

            for (int i = 0; i < MyElements.Count; i++)
            {
                this.MyElements[i].Convert(Data, State, Quality);
            }

          State.Transform = original;
        }
        #endregion
    }
}
