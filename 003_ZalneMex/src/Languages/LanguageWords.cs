/*
 * Holds a language's translations as a key-to-text dictionary and writes it out as an XML file of
 * Word elements inside a Language element named after the language. LangText pairs one key with
 * the text that Lang.Parse makes from it. A key can therefore be passed wherever display text is
 * wanted, and Refresh re-resolves it after the active words change. LanguageWords is filled
 * through Set or by handing it a ready dictionary. It is read through Contains and Get, and
 * GetValues lists its keys in sorted order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace ZalneMex.Languages
{
    /// <summary>
    /// Value is the key as given and Text is the parsed result. Text is computed once in the
    /// constructor and again only on Refresh, so it can be stale until Refresh is called.
    /// </summary>
    public struct LangText
    {
        string MyValue;
        string MyText;

        /// <summary>
        /// A null key leaves both fields null and skips parsing, so IsEmpty is true and both
        /// ToString and the string conversion return null.
        /// </summary>
        public LangText(string NewValue)
        {
            MyValue = NewValue;
            if (MyValue != null)
            {
                MyText = Lang.Parse(MyValue);
            }
            else
            {
                MyText = null;
            }
        }

        public bool IsEmpty
        {
            get { return String.IsNullOrEmpty(MyText); }
        }

        /// <summary>
        /// Hashing and equality use only the key, never the parsed text. Two instances built from
        /// the same key match even if only one was refreshed. A null key hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return MyValue != null ? MyValue.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            if (obj is LangText)
            {
                return ((LangText)obj).Value == MyValue;
            }
            else
            {
                return false;
            }
        }

        public static bool operator ==(LangText x, LangText y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(LangText x, LangText y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Yields the parsed text, not the key, so assigning a LangText to a string gives what is
        /// shown to the user.
        /// </summary>
        public static implicit operator string(LangText x)
        {
            return x.Text;
        }

        /// <summary>
        /// Lets a key be given where a LangText is expected, e.g. "~Left" in a list of choices.
        /// </summary>
        public static implicit operator LangText(string x)
        {
            return new LangText(x);
        }

        public void Refresh()
        {
            if (MyValue != null) MyText = Lang.Parse(MyValue);
        }

        public string Value
        {
            get { return MyValue; }
        }

        public string Text
        {
            get { return MyText; }
        }

        public override string ToString()
        {
            return MyText;
        }
    }

    /// <summary>
    /// The dictionary maps each word key to its text, and MyName labels the language and names the
    /// file that SaveTemp writes.
    /// </summary>
    class LanguageWords
    {
        Dictionary<string, string> MyWords;
        LanguageNames MyName;

        public LanguageWords()
        {
            MyWords = new Dictionary<string, string>();
        }

        public LanguageWords(LanguageNames NewName, Dictionary<string, string> NewDefault)
        {
            MyName = NewName;
            // The given dictionary is kept by reference, not copied, so later Set calls also
            // change the caller's dictionary.
            MyWords = NewDefault;
        }

        public LanguageNames Name
        {
            get { return MyName; }
            set { MyName = value; }
        }

        /// <summary>
        /// Returns the keys, not the texts, sorted case-insensitively by swapping neighbours until
        /// a full pass makes no swap. For keys "b", "A", "c", the first pass swaps to "A", "b", "c"
        /// and the second pass finds nothing to swap, so the loop stops. An empty dictionary yields
        /// an empty array.
        /// </summary>
        public string[] GetValues()
        {
            string[] ret = new string[MyWords.Count];
            int count = 0;
            Dictionary<string, string>.Enumerator enu = MyWords.GetEnumerator();
            while (enu.MoveNext())
            {
                ret[count] = enu.Current.Key;
                count++;
            }
            string[] tmp = new string[count];
            for (int i = 0; i < count; i++)
            {
                tmp[i] = ret[i];
            }
            ret = tmp;

            // Bubble sort!
            string store = null;
            bool modified;
            do
            {
                modified = false;
                for (int i = 0; i < ret.Length - 1; i++)
                {
                    if (String.Compare(ret[i], ret[i + 1], true) > 0)
                    {
                        store = ret[i];
                        ret[i] = ret[i + 1];
                        ret[i + 1] = store;
                        modified = true;
                    }
                }
            } while (modified);
            return ret;
        }

        public bool Contains(string Name)
        {
            return MyWords.ContainsKey(Name);
        }

        public string Get(string Name)
        {
            // The dictionary indexer throws KeyNotFoundException for a missing key, so check
            // Contains first when the key may be absent.
            return MyWords[Name];
        }

        /// <summary>
        /// Adds the key or overwrites its existing text, so a duplicate key never throws.
        /// </summary>
        public void Set(string ID, string Text)
        {
            if (MyWords.ContainsKey(ID))
            {
                MyWords[ID] = Text;
            }
            else
            {
                MyWords.Add(ID, Text);
            }
        }

        /// <summary>
        /// Writes into a folder under the application directory whose name ends with
        /// Tools.Version's major number, giving each major version its own files. The folder is
        /// created on first save, and the file is named after the language.
        /// </summary>
        public void SaveTemp()
        {
            string FilePath = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar;
            if (!Directory.Exists(FilePath))
            {
                Directory.CreateDirectory(FilePath);
            }
            StringBuilder text = new StringBuilder();
            Dictionary<string, string>.Enumerator enu = MyWords.GetEnumerator();
            // Entries are written in dictionary enumeration order, not in the sorted order that
            // GetValues returns.
            text.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            text.Append("<Language name=\"" + MyName + "\">\r\n");
            while (enu.MoveNext())
            {
                text.Append("\t<Word name=\"" + enu.Current.Key + "\">" + Tools.XmlEncode(enu.Current.Value) + "</Word>\r\n");
            }
            text.Append("</Language>\r\n");
            Tools.Save(FilePath + MyName + ".xml", text.ToString());
        }

        /// <summary>
        /// Writes the same XML as SaveTemp, but to the given path and without creating any folder.
        /// </summary>
        public void Save(string FN)
        {
            StringBuilder text = new StringBuilder();
            Dictionary<string, string>.Enumerator enu = MyWords.GetEnumerator();
            text.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            text.Append("<Language name=\"" + MyName + "\">\r\n");
            while (enu.MoveNext())
            {
                text.Append("\t<Word name=\"" + enu.Current.Key + "\">" + Tools.XmlEncode(enu.Current.Value) + "</Word>\r\n");
            }
            text.Append("</Language>\r\n");
            Tools.Save(FN, text.ToString());
        }
    }
}
