/*
 * Holds a library folder's name and open flag, read from or written to a self-closing Folder
 * element that uses the same name and open attributes in both directions.
 */
using System;
using System.Xml;
using ZalneMex;

namespace DalraNia.Animation
{
	internal class LibraryFolder
	{
        private string MyName;
        /// <summary>
        /// A folder is open unless its open attribute says otherwise.
        /// </summary>
        private bool MyOpen = true;

		public LibraryFolder(string NewName)
		{
            this.MyName = NewName;
		}
        public LibraryFolder(XmlNode N)
        {
            if (N.Attributes["name"] != null)
            {
                this.MyName = N.Attributes["name"].Value;
            }
            if (N.Attributes["open"] != null)
            {
                this.MyOpen = Convert.ToBoolean(N.Attributes["open"].Value);
            }
        }
        public string Name
        {
            get
            {
                return this.MyName;
            }
            set
            {
                this.MyName = value;
            }
        }
        public bool Open
        {
            get
            {
                return this.MyOpen;
            }
            set
            {
                this.MyOpen = value;
            }
        }
        public string ToXml()
        {
            // Open is written as True or False, which Convert.ToBoolean reads back.
            return "\t\t<Folder name=\"" + Tools.AttEncode(Name) + "\" open=\"" + Open + "\" />\r\n";
        }
	}
}
