/*
 * Lists language phrase keys from Lang.GetValues as a filterable Nest. Search stores a query, and
 * Refresh rebuilds the item list only when the query has changed, then lays it out. A non-empty
 * query is split into letter-and-digit words, and a key stays only when every word occurs in the
 * lowercased key, its text in the current language or its US English text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    class PhraseViewer :
        Nest
    {
        string MyQuery;
        /// <summary>
        /// Starts with a value that differs from the initial null query, so the first Refresh
        /// always loads.
        /// </summary>
        string MyLastQuery = "?";
        public PhraseViewer()
        {
        }
        public override void Refresh()
        {
            Reload();
            Arrange();
        }

        public void Search(string Query)
        {
            MyQuery = Query;
            Refresh();
        }

        public List<string> SplitSearch(string Query)
        {
            List<string> Results = new List<string>();
            // The appended space ends the last word so the loop adds it. Example: "open, file2"
            // gives "open" and "file2".
            Query = Tools.StringToLower(Query) + " ";
            char c;
            StringBuilder NewWord = new StringBuilder();
            for (int i = 0; i < Query.Length; i++)
            {
                c = Query[i];
                if (char.IsLetterOrDigit(c))
                    NewWord.Append(c);
                else
                {
                    if (NewWord.Length > 0)
                    {
                        Results.Add(NewWord.ToString());
                        NewWord.Length = 0;
                    }
                }
            }
            return Results;
        }

        private void Reload()
        {
            if (MyLastQuery == MyQuery)
                return;
            MyLastQuery = MyQuery;
            Clear();

            string[] Al = Lang.GetValues();
            // A null or empty query lists every key.
            if (string.IsNullOrEmpty(MyQuery))
            {
                for (int i = 0; i < Al.Length; i++)
                    Add(new NestItem("Swap", new LangText(Al[i])));
                return;
            }
            List<string> LSplit = SplitSearch(MyQuery);

            string s;
            bool b1 = false;
            bool b2 = true;
            for (int i = 0; i < Al.Length; i++)
            {
                s = Al[i];
                b2 = true;
                // A query made only of separators gives no words, so every key passes.
                for (int j = 0; j < LSplit.Count; j++)
                {
                    b1 = false;
                    if (Tools.StringToLower(s).IndexOf(LSplit[j]) > -1)
                        b1 = true;
                    else if (Tools.StringToLower(Lang.GetWords(s)).IndexOf(LSplit[j]) > -1)
                        b1 = true;
                    else if (Tools.StringToLower(Lang.GetWords(s, LanguageNames.USEnglish)).IndexOf(LSplit[j]) > -1)
                        b1 = true;
                    if (!b1)
                    {
                        b2 = false;
                        break;
                    }
                }
                if (b2)
                    Add(new NestItem("Swap", new LangText(Al[i])));
            }
        }
    }
}
