/*
 * Copies an XmlNode and all its descendants into a tree of script-visible nodes. The constructor
 * reads the node's name, value, type and attributes. It then builds a child for each XML child,
 * depth first, and links each child to its neighbours. The script-visible members only read this
 * copy.
 */
using System.Collections.Generic;
using System.Xml;

using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.CustomObjects
{
    internal class ScriptNode : IDeclaredName
    {
        private string MyNodeName;
        private string MyNodeValue;
        private ScriptAttributes MyAttributes;
        private ScriptNode MyNextSibling;
        private ScriptNode MyPreviousSibling;
        private ScriptNode MyParent;
        /// <summary>
        /// Stores XmlNodeType as its integer value, so scripts compare numbers.
        /// </summary>
        private int MyNodeType;
        private List<ScriptNode> MyNodes = new List<ScriptNode>();

        public ScriptNode()
        {
        }

        public ScriptNode(XmlNode N, ScriptNode NewParent)
        {
            MyParent = NewParent;
            MyNodeName = N.Name;
            MyNodeValue = N.Value;
            MyNodeType = (int)N.NodeType;
            // Only nodes whose Attributes collection is not null get an attributes object; for the
            // others the attributes property returns null.
            if (N.Attributes != null)
            {
                MyAttributes = new ScriptAttributes(N);
            }

            // Each child is constructed with this node as parent, which recursively copies the
            // whole subtree.
            for (XmlNode i = N.FirstChild; i != null; i = i.NextSibling)
            {
                MyNodes.Add(new ScriptNode(i, this));
            }

            // Sibling links are set only after every child exists. With children A, B, C: A gets
            // (null, B), B gets (A, C), C gets (B, null).
            for (int i = 0; i < MyNodes.Count; i++)
            {
                ScriptNode NextNode = null, PrevNode = null;
                if (i > 0)
                    PrevNode = MyNodes[i - 1];
                if (i < MyNodes.Count - 1)
                    NextNode = MyNodes[i + 1];

                MyNodes[i].SetSiblings(PrevNode, NextNode);
            }
        }

        internal void SetSiblings(ScriptNode NewPrevious, ScriptNode NewNext)
        {
            MyNextSibling = NewNext;
            MyPreviousSibling = NewPrevious;
        }

        [Declared(Foreign = true)]
        public ScriptAttributes attributes
        {
            get
            {
                return MyAttributes;
            }
        }

        [Declared(Foreign = true)]
        public string nodeName
        {
            get
            {
                return MyNodeName;
            }
        }

        [Declared(Foreign = true)]
        public string nodeValue
        {
            get
            {
                return MyNodeValue;
            }
        }

        [Declared(Foreign = true)]
        public int nodeType
        {
            get
            {
                return MyNodeType;
            }
        }

        [Declared(Foreign = true)]
        public ScriptNode parentNode
        {
            get
            {
                return MyParent;
            }
        }

        /// <summary>
        /// Returns null when the node has no children; lastChild does the same.
        /// </summary>
        [Declared(Foreign=true)]
        public ScriptNode firstChild
        {
            get
            {
                if (MyNodes.Count > 0)
                    return MyNodes[0];
                return null;
            }
        }


        [Declared(Foreign = true)]
        public ScriptNode lastChild
        {
            get
            {
                if (MyNodes.Count > 0)
                    return MyNodes[MyNodes.Count-1];
                return null;
            }
        }
        [Declared(Foreign = true)]
        public ScriptNode previousSibling
        {
            get
            {
                return MyPreviousSibling;
            }
        }


        [Declared(Foreign = true)]
        public ScriptNode nextSibling
        {
            get
            {
                return MyNextSibling;
            }
        }



        public string Name
        {
            get
            {
                return "XMLNode";
            }
        }
    }

}
