/*
 * Loads XML from a URL or a string into a ScriptNode tree that scripts read through
 * documentElement. A numeric status reports the outcome. Open validates the URL, downloads the
 * text and parses it, stopping at the first step that fails. Parse works on text supplied
 * directly. The root is replaced only when loading succeeds and a document element exists.
 */
using System;
using System.Xml;

using DalraNia.Scripting.Objects;
using ZalneMex;

namespace DalraNia.Scripting.CustomObjects
{
    internal class ScriptXML : IDeclaredName
    {
        private string MyUrl;
        private ScriptNode MyRoot;
        private FunctionObject MyFunction;
        /// <summary>
        /// Status values set in the file: 200 on success or before any load, 1 for a URL that fails
        /// to parse, 400 when the download throws, and 2 when XML parsing fails. Tools.DownloadText
        /// may also write its own value.
        /// </summary>
        private int MyStatus = 200;

        public ScriptXML()
        {
        }

        public string Name 
        {
            get
            {
                return "XML";
            }
        }

        public FunctionObject Function
        {
            get
            {
                return MyFunction;
            }
            set
            {
                MyFunction = value;
            }
        }

        public void Open(string NewUrl)
        {
            MyUrl = NewUrl;
            MyStatus = 200;
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the parser from resolving external resources referenced by
            // the document.
            doc.XmlResolver = null;
            
            string TextDownload = null;

            // The Uri constructor is used only as a check; a URL it rejects sets status 1 and
            // skips the download.
            try
            {
                new Uri(NewUrl);
            }
            catch
            {
                MyStatus = 1;
            }

            if (MyStatus == 200)
            {
                try
                {
                    // The download call writes the status through its out parameter, so parsing
                    // below runs only if that call reports 200.
                    TextDownload = Tools.DownloadText(NewUrl, "GET", null, out MyStatus);
                }
                catch
                {
                    MyStatus = 400;
                }
            }

            // The previous root is kept when the load fails here, or when the document has no root
            // element.
            if (MyStatus == 200)
            {
                try
                {
                    doc.LoadXml(TextDownload);
                    if (doc.DocumentElement != null)
                    {
                        MyRoot = new ScriptNode(doc.DocumentElement, null);
                    }
                }
                catch
                {
                    MyStatus = 2;
                }
            }

        }

        /// <summary>
        /// Parse does not reset the status first, so a successful Parse leaves the value from the
        /// last failure in place.
        /// </summary>
        public void Parse(string NewXml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(NewXml);
                if (doc.DocumentElement != null)
                {
                    MyRoot = new ScriptNode(doc.DocumentElement, null);
                }
            }
            catch
            {
                // Any exception from loading or from building the tree gives status 2 and leaves
                // the previous root untouched.
                MyStatus = 2;
            }
        }

        [Declared(Foreign=true)]
        public ScriptNode documentElement
        {
            get
            {
                return MyRoot;
            }
            set
            {
                MyRoot = value;
            }
        }


        [Declared(Foreign=true)]
        public int status
        {
            get
            {
                return MyStatus;
            }
        }
    }
}
