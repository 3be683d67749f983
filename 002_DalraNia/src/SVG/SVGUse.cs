/*
 * Represents a use element. At load time it resolves its href once through the style sheet to an
 * object already registered there, then renders or converts that object under its own transform.
 * The referenced object must be registered before this element loads; otherwise MyElements stays
 * empty and nothing is drawn. The style is built before Load, with this object as its owner.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using DalraNia.VectorDrawing;

namespace DalraNia.SVG
{
    class SVGUse : ISVGObject
    {
        ISVGObject MyParent;
        SVGStyle MyStyle;
        string MyId;
        List<ISVGObject> MyElements = new List<ISVGObject>();
        /// <summary>
        /// This matrix is replaced by the LoadTransform result when a transform attribute exists,
        /// and that result can be null; Render and Convert check for null.
        /// </summary>
        ZalneMex.Render.RenderMatrix MyTransform = new ZalneMex.Render.RenderMatrix();
        public SVGUse() { }
        public SVGUse(System.Xml.XmlNode Node,ISVGObject NewParent,SVGStyleSheet SS)
        {
            MyParent = NewParent;
            MyStyle = new SVGStyle(Node,this,SS);
            Load(Node,SS);
        }
        public string Id
        {
            get { return MyId; }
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
            if (Node.Attributes["transform"] != null)
                MyTransform = SVGStyleSheet.LoadTransform(Node.Attributes["transform"].Value);
            if (Node.Attributes["id"] != null)
                MyId = Node.Attributes["id"].Value;
            if (Node.Attributes["xlink:href"] != null)
            {
                string Id = Node.Attributes["xlink:href"].Value;
                if (Id.StartsWith("#"))
                    Id = Id.Substring(1);
                ISVGObject Element = SS.GetObject(Id);
                if(Element!=null)
                    MyElements.Add(Element);
            }
        }
        public SVGObjectTypes Type
        {
            get { return SVGObjectTypes.Use; }
        }
        public void Render(ZalneMex.Render.RenderGraphics Canvas)
        {
            // Saving and restoring the canvas state keeps this transform from affecting later
            // siblings.
            Canvas.SaveState();
            if (MyTransform != null)
                Canvas.MultiplyTransform(MyTransform);
            for (int i = 0; i < MyElements.Count;i++)
                MyElements[i].Render(Canvas);
            Canvas.RestoreState();
        }
        public void Convert(DrawingData Data, ConvertState State, int Quality)
        {
            // The shared transform is duplicated before multiplying, so the state's matrix is not
            // altered in place. The original is put back afterwards, even if a child replaced
            // State.Transform.
            ZalneMex.Render.RenderMatrix OldMatrix = State.Transform;
            if (MyTransform != null)
            {
                ZalneMex.Render.RenderMatrix New = State.Transform.Duplicate();
                New.Multiply(MyTransform);
                State.Transform = New;
            }
            for (int i = 0; i < MyElements.Count; i++)
                MyElements[i].Convert(Data,State,Quality);
            State.Transform = OldMatrix;
        }
    }
}
