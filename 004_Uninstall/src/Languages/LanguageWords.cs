/*
 * Holds the words for one language as a name-to-text dictionary, tagged with a LanguageNames
 * value. Callers should ask Contains before Get, because Get indexes the dictionary directly.
 */
using System.Collections.Generic;
using Uninstall.Controls;

namespace Uninstall.Languages
{
    internal class LanguageWords
    {
        private LanguageNames MyName;
        private Dictionary<string, string> MyWords;
        public LanguageWords()
        {
            MyWords = new Dictionary<string, string>();

        }
        /// <summary>
        /// Keeps the caller's dictionary itself, not a copy, so later changes to that dictionary
        /// show through Get and Contains.
        /// </summary>
        public LanguageWords(LanguageNames NewName, Dictionary<string, string> NewDefault)
        {
            MyName = NewName;
            MyWords = NewDefault;
        }
        public LanguageNames Name
        {
            get
            {
                return MyName;
            }
            set
            {
                MyName = value;
            }
        }

        public bool Contains(string Name)
        {
            return MyWords.ContainsKey(Name);
        }

        /// <summary>
        /// Throws KeyNotFoundException when Name is absent, so check Contains first.
        /// </summary>
        public string Get(string Name)
        {
            return MyWords[Name];
        }
    }
}
