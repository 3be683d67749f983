/*
 * Keeps an ordered list of image entries, each a Name with an optional Url, and offers lookup,
 * reordering and removal by index. Entries load from Value child elements and are written back the
 * same way carrying names only, so Urls are not saved; ClearUrls drops the entries that have one.
 * Equality has two meanings: Equals needs the very same list instance, while == compares names in
 * order. The Value property hands out the live list, so callers can change it directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ZalneMex.CustomValues
{
    public class ImageList
    {
        #region Private Variables
        private List<ImageListItem> MyValue = new List<ImageListItem>();
        #endregion

        #region ImageList Constructor
        public ImageList()
        {
        }


        public ImageList(List<ImageListItem> NewValue)
        {
            // Keeps the caller's list itself, not a copy, so later changes through either side are
            // seen by both.
            MyValue = NewValue;
        }


        public ImageList(XmlNode M)
        {
            for (XmlNode N = M.FirstChild; N != null; N = N.NextSibling)
            {
                switch (N.Name)
                {
                    case "Value":

                        // Children with any other name are ignored; loaded entries have a null
                        // Url.
                        MyValue.Add(new ImageListItem(N.InnerText, null));
                        break;
                }
            }
        }
        #endregion

        #region Public Properties

        public bool Contains(string Image)
        {
            for (int x = 0; x < MyValue.Count; x++)
            {
                // Matches on Name only; the first hit ends the search.
                if (MyValue[x].Name == Image)
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearUrls()
        {
            // Walks backward so removing an entry does not shift the ones still to be checked.
            for (int x = MyValue.Count - 1; x >= 0; x--)
            {
                if (!string.IsNullOrEmpty(MyValue[x].Url))
                {
                    MyValue.RemoveAt(x);
                }
            }
        }

        public ImageList Duplicate()
        {
            ImageList Out = new ImageList();

            for (int x = 0; x < MyValue.Count; x++)
            {
                // The new list gets its own copies of the entry structs, so reordering or removing
                // in one list leaves the other alone.
                Out.Value.Add(MyValue[x]);
            }
            return Out;
        }

        public void Reverse()
        {
            MyValue.Reverse();
        }

        public void Remove(int Index)
        {
            MyValue.RemoveAt(Index);
        }


        public void MoveToTop(int Index)
        {
            ImageListItem Temp = MyValue[Index];
            MyValue.RemoveAt(Index);

            MyValue.Insert(0, Temp);
        }


        public void MoveToEnd(int Index)
        {
            ImageListItem Temp = MyValue[Index];
            MyValue.RemoveAt(Index);

            MyValue.Add(Temp);
        }


        public void MoveUp(int Index)
        {
            ImageListItem Temp = MyValue[Index];
            MyValue.RemoveAt(Index);

            // Index must be at least 1: index 0 would make Insert get -1 and throw.
            MyValue.Insert(Index - 1, Temp);
        }
        
        
        public void MoveDown(int Index)
        {
            ImageListItem Temp = MyValue[Index];
            MyValue.RemoveAt(Index);

            // After removal the list is one shorter, so Index may be at most Count - 2 of the
            // original list.
            MyValue.Insert(Index + 1, Temp);
        }


        public void Move(int FromIndex, int ToIndex)
        {
            ImageListItem Temp = MyValue[FromIndex];
            MyValue.RemoveAt(FromIndex);

            // ToIndex counts in the shortened list: for A,B,C,D, Move(0, 2) removes A to get B,C,D
            // and inserts it to give B,C,A,D.
            MyValue.Insert(ToIndex, Temp);
        }




        public int Count
        {
            get
            {
                return MyValue.Count;
            }
        }


        public ImageListItem this[int Index]
        {
            get
            {
                return MyValue[Index];
            }
            
            set
            {
                MyValue[Index] = value;
            }
        }


        public List<ImageListItem> Value
        {
            get
            {
                return MyValue;
            }
            set
            {
                MyValue = value;
            }
        }
        #endregion


        #region Math Functions
        public override int GetHashCode()
        {
            return MyValue.GetHashCode();
        }


        public override bool Equals(object obj)
        {
            // True only when both objects hold the same List instance, unlike ==.
            return (obj is ImageList && (((ImageList)obj).Value == MyValue));
        }


        public static bool operator ==(ImageList x, ImageList y)
        {
            if ((object)x == null && (object)y != null)
            {
                return false;
            }
            else if((object)y == null && (object)x != null)
            {
                return false;
            }
            else if ((object)x == null && (object)y == null)
            {
                return true;
            }
            else
            {
                // Two non-null lists are equal when they have the same count and the same Name at
                // each position; Urls are not compared.
                if (x.Value.Count != y.Value.Count)
                {
                    return false;
                }

                for (int x1 = 0; x1 < x.Value.Count; x1++)
                {
                    if (x.Value[x1].Name != y.Value[x1].Name)
                    {
                        return false;
                    }
                }

                return true;
            }
        }


        public static bool operator !=(ImageList x, ImageList y)
        {
            return !(x == y);
        }
        #endregion



        public override string ToString()
        {
            return "ImageList [" + MyValue.Count + " Images]";
        }

        #region ToXml
        public string ToXml()
        {
            return ToXml("ImageList");
        }


        public string ToXml(string Name)
        {
            StringBuilder Result = new StringBuilder();

            Result.Append("\t\t\t<" + Name + ">\r\n");

            for (int x = 0; x < MyValue.Count; x++)
            {
                // Only Name is written, passed through Tools.XmlEncode, each as a Value element
                // that the XmlNode constructor reads back.
                Result.Append("\t\t\t\t<Value>" + Tools.XmlEncode(MyValue[x].Name) + "</Value>\r\n");
            }

            Result.Append("\t\t\t</" + Name + ">\r\n");

            return Result.ToString();
        }
        #endregion
    }


    public struct ImageListItem
    {
        public string Name;
        public string Url;


        public ImageListItem(string NewName, string NewUrl)
        {
            Name = NewName;
            Url = NewUrl;
        }
    }
}
