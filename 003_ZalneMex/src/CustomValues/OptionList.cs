/*
 * Keeps an ordered list of option items with reordering helpers, text-based equality and XML
 * round-tripping. ToXml writes one Value element per item, with its id and, when the item is
 * selected, selected="true"; the XmlNode constructor reads those Value children back. Item order
 * matters for both equality and output.
 */
namespace ZalneMex.CustomValues
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    public class OptionList
    {
        private List<OptionListItem> MyValue = new List<OptionListItem>();

        public OptionList()
        {
        }

        /// <summary>
        /// Stores the given list itself, so later changes through either reference are seen by
        /// both.
        /// </summary>
        public OptionList(List<OptionListItem> NewValue)
        {
            MyValue = NewValue;
        }

        public OptionList(XmlNode M)
        {
            // Only child nodes named Value become items; whitespace, comments and other elements
            // are skipped.
            for (var C = M.FirstChild; C != null; C = C.NextSibling)
            {
                switch (C.Name)
                {
                    case "Value":
                        MyValue.Add(new OptionListItem(C));
                        break;
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on OptionText; ids are not checked.
        /// </summary>
        public bool Contains(string Text)
        {
            for (int i = 0; i < MyValue.Count; i++)
            {
                if (MyValue[i].OptionText == Text)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the list but not the items, so editing an item in the copy changes the original
        /// too.
        /// </summary>
        public OptionList Duplicate()
        {
            OptionList Output = new OptionList();
            for (int i = 0; i < MyValue.Count; i++)
            {
                Output.Value.Add(MyValue[i]);
            }
            return Output;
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
            var Item = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(0, Item);
        }
        public void MoveToEnd(int Index)
        {
            var Item = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Add(Item);
        }
        /// <summary>
        /// Index must be at least 1, or Insert throws ArgumentOutOfRangeException.
        /// </summary>
        public void MoveUp(int Index)
        {
            var Item = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(Index - 1, Item);
        }
        /// <summary>
        /// Index must be below Count - 1: after the removal the list is one shorter, so inserting
        /// at Index + 1 past its end throws.
        /// </summary>
        public void MoveDown(int Index)
        {
            var Item = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(Index + 1, Item);
        }
        /// <summary>
        /// ToIndex counts positions after the removal: in A,B,C, Move(0, 2) removes A, leaving B,C,
        /// then inserts at 2, giving B,C,A.
        /// </summary>
        public void Move(int FromIndex, int ToIndex)
        {
            var Item = MyValue[FromIndex];
            MyValue.RemoveAt(FromIndex);
            MyValue.Insert(ToIndex, Item);
        }


        public int Count
        {
            get { return MyValue.Count; }
        }

        public OptionListItem this[int Index]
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



        public List<OptionListItem> Value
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

        public override int GetHashCode()
        {
            return MyValue.GetHashCode();
        }

        /// <summary>
        /// True only when both share the same list instance, unlike ==, which compares texts item
        /// by item.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is OptionList)
                return ((OptionList)obj).Value == MyValue;
            return false;
        }

        /// <summary>
        /// Two nulls are equal; one null against a non-null is not. Otherwise lists match when they
        /// have the same count and the same OptionText at each position, ignoring ids and
        /// selection, so [a,b] equals [a,b] but not [b,a].
        /// </summary>
        public static bool operator ==(OptionList x, OptionList y)
        {
            if ((object)x == null && (object)y != null)
            {
                return false;
            }
            if ((object)y == null && (object)x != null)
            {
                return false;
            }
            if ((object)x == null && (object)y == null)
            {
                return true;
            }
            if (x.Value.Count != y.Value.Count)
            {
                return false;
            }
            for (int i = 0; i < x.Value.Count; i++)
            {
                if (x.Value[i].OptionText != y.Value[i].OptionText)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator !=(OptionList x, OptionList y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            return "OptionList [" + MyValue.Count.ToString() + " Options]";
        }

        public string ToXml()
        {
            return ToXml("OptionList");
        }

        /// <summary>
        /// Name becomes the wrapping element. Ids go through AttEncode and texts through XmlEncode,
        /// and selected appears only on selected items, matching what OptionListItem reads back.
        /// </summary>
        public string ToXml(string Name)
        {
            var Output = new StringBuilder();
            Output.Append("\t\t\t" + @"<" + Name + ">" + "\r\n");
            for (int i = 0; i < MyValue.Count; i++)
            {
                if (MyValue[i].OptionSelected)
                {
                    Output.Append("\t\t\t\t" + @"<Value id=""" + Tools.AttEncode(MyValue[i].OptionId) + @""" selected=""true"">" + Tools.XmlEncode(MyValue[i].OptionText) + @"</" + "Value" + ">" + "\r\n");
                }
                else
                {
                    Output.Append("\t\t\t\t" + @"<Value id=""" + Tools.AttEncode(MyValue[i].OptionId) + @""">" + Tools.XmlEncode(MyValue[i].OptionText) + @"</" + "Value" + ">" + "\r\n");
                }
            }
            Output.Append("\t\t\t" + @"</" + Name + ">" + "\r\n");
            return Output.ToString();
        }
    }
}
