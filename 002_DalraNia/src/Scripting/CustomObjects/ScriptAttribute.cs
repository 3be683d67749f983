/*
 * Exposes XML attributes to scripts. Members marked with the Declared attribute and Foreign = true
 * form the script-visible surface. ScriptAttribute is one read-only name/value pair.
 * ScriptAttributes copies every attribute of an XmlNode into a list and a dictionary. The list
 * keeps document order for lookup by index, and the dictionary serves lookup by name.
 */
using System.Collections.Generic;
using System.Xml;

using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.CustomObjects
{
    internal class ScriptAttribute: IDeclaredName
    {
        private string MyName;
        private string MyValue;

        public ScriptAttribute()
        {
        }

        public ScriptAttribute(string NewName, string NewValue)
        {
            MyName = NewName;
            MyValue = NewValue;
        }

        [Declared(Foreign = true)]
        public string name
        {
            get
            {
                return MyName;
            }
        }

        [Declared(Foreign = true)]
        public string value
        {
            get
            {
                return MyValue;
            }
        }

        public string Name
        {
            get
            {
                return "XMLAttribute";
            }
        }
    }

    internal class ScriptAttributes : IDeclaredName
    {
        /// <summary>
        /// Both collections hold the same objects, so Count and length agree for any object built
        /// from a node.
        /// </summary>
        private List<ScriptAttribute> MyValues = new List<ScriptAttribute>();
        private Dictionary<string, ScriptAttribute> MyDValues = new Dictionary<string, ScriptAttribute>();

        public ScriptAttributes()
        {
        }

        /// <summary>
        /// N.Attributes must not be null; ScriptNode checks this before calling.
        /// </summary>
        public ScriptAttributes(XmlNode N)
        {
            System.Collections.IEnumerator myEnumerator = N.Attributes.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                XmlAttribute entry = (XmlAttribute) myEnumerator.Current;
                ScriptAttribute NewObj = new ScriptAttribute(entry.Name, entry.Value); 
                // Dictionary.Add throws on a repeated key, so a node cannot produce two entries
                // with the same name.
                MyDValues.Add(entry.Name, NewObj);
                MyValues.Add(NewObj);
            }

        }


        [Declared(Foreign = true)]
        public int length
        {
            get
            {
                return MyDValues.Count;
            }
        }             

        public bool Contains(string  Name)
        {
            return MyDValues.ContainsKey(Name);
        }

        /// <summary>
        /// The indexer throws for an unknown name, while getNamedItem returns null for it.
        /// </summary>
        public ScriptAttribute this[string Name]
        {
            get
            {
                return MyDValues[Name];
            }
        }

        [Declared(Foreign = true)]
        public ScriptAttribute getNamedItem(string Name)
        {
            if(MyDValues.ContainsKey(Name))
                return MyDValues[Name];
            return null;
        }

        [Declared(Foreign = true)]
        public ScriptAttribute item(int Index)
        {
            // Out-of-range indexes return null rather than throwing; item(-1) and item(length)
            // both give null.
            if (Index >= 0 && Index < MyValues.Count)
                return MyValues[Index];
            return null;
        }


        public string Name
        {
            get
            {
                return "Attr";
            }
        }
    }

}
