/*
 * Builds one node of the help contents tree from an XML element. It recurses into nested Folder
 * elements, creates pages from Page elements and can then order the children by their displayed
 * text. A page is kept only when its version is not above Tools.Version, unless Tools.IsVersion4
 * and Tools.IsDebugPC both hold. A kept page or subfolder that reports new content sets this
 * folder's ContainsNew, so the flag rises to every ancestor. Children are read through Count and
 * the indexer, and Refresh passes a text refresh down the whole tree.
 */
using System;
using System.Collections.Generic;

using ZalneMex.Languages;
using ZalneMex.Render;

namespace ZalneMex.Help
{
    // Help folder data

    class HelpFolderData : IHelpItem
    {
        private LangText MyText;
        private RenderForm MyParent;

        private bool MySort;
        /// <summary>
        /// Set during construction when any included child page or subfolder reports ContainsNew;
        /// AddItem never updates it.
        /// </summary>
        private bool MyContainsNew;

        public bool ContainsNew
        {
            get
            {
                return MyContainsNew;
            }
        }

        public bool Folder
        {
            get
            {
                return true;
            }
        }

        public Version Version
        {
            get
            {
                return new Version(1, 0);
            }
        }

        private List<IHelpItem> MyItems = new List<IHelpItem>();

        public HelpFolderData(RenderForm NewControl)
        {
            MyParent = NewControl;
        }

        /// <summary>
        /// A missing name attribute leaves MyText null. Convert.ToBoolean throws on a sort value
        /// other than "true" or "false", in any letter case.
        /// </summary>
        public HelpFolderData(RenderForm NewControl, System.Xml.XmlNode N, string NewImages)
        {
            MyParent = NewControl;

            if (N.Attributes["name"] != null)
            {
                MyText = new LangText(N.Attributes["name"].Value);
            }

            if (N.Attributes["sort"] != null)
            {
                MySort = Convert.ToBoolean(N.Attributes["sort"].Value);
            }

            // Child nodes and content

            N = N.FirstChild;

            // Element names other than Folder and Page are skipped without error.
            while (N != null)
            {
                switch (N.Name)
                {
                        case "Folder":

                            HelpFolderData Folder = new HelpFolderData(MyParent, N, NewImages);
                            if (Folder.ContainsNew)
                            {
                                MyContainsNew = true;
                            }
                            MyItems.Add(Folder);
                            break;

                        case "Page":

                            HelpPageData Page = new HelpPageData(MyParent, N, NewImages);
                            // && binds tighter than ||, so a page newer than Tools.Version is
                            // still listed on a debug PC running version 4.
                            if (Page.Version <= Tools.Version || Tools.IsVersion4 && Tools.IsDebugPC)
                            {
                                if (Page.ContainsNew)
                                {
                                    MyContainsNew = true;
                                }
                                MyItems.Add(Page);
                            }
                            break;
                }

                N = N.NextSibling;
            }

            // Sort if desired

            if (MySort)
            {
                bool l;

                IHelpItem o = null;

                // Bubble sort that repeats passes until one makes no swap. Only strictly greater
                // pairs are swapped, so equal names keep their file order. Example: "b","A","c"
                // becomes "A","b","c" in the first pass, and the second pass makes no swap and
                // ends the loop.
                do
                {
                    l = false;
                    for (int i = 0; i < MyItems.Count - 1; i++)
                    {
                        LangText a = MyItems[i].Text;

                        if (string.Compare(a.Text, MyItems[i + 1].Text.Text, true) > 0)
                        {
                            o = MyItems[i];
                            MyItems[i] = MyItems[i + 1];
                            MyItems[i + 1] = o;

                            l = true;
                        }
                    }
                } while (l);
            }
        }

        /// <summary>
        /// Appends at the end without re-sorting and without touching ContainsNew.
        /// </summary>
        public void AddItem(IHelpItem NewItem)
        {
            MyItems.Add(NewItem);
        }

        public int Count
        {
            get
            {
                return MyItems.Count;
            }
        }

        public IHelpItem this[int Index]
        {
            get
            {
                return MyItems[Index];
            }
        }

        public string Icon
        {
            get
            {
                return "Folder";
            }
        }

        public LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
        }

        public void Refresh()
        {
            MyText.Refresh();
            for (int i = 0; i < MyItems.Count; i++)
            {
                MyItems[i].Refresh();
            }
        }
    }
}
