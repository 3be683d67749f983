/*
 * Loads a help tree from an XML manifest resource of the entry assembly and answers text searches
 * over it. The constructor fills a root folder with the top-level Folder and Page nodes, keeping a
 * page only if its version is allowed. Search splits the query into lowercase words. It first
 * collects items from pages that contain every word, then items from other pages with a weight
 * penalty. It then may add a "did you mean" entry built by scoring the unknown words against a
 * cached word-count dictionary of all item text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Reflection;

namespace ZalneMex.Help {
    /// <summary>
    /// Root of the help content, with the search and suggestion logic over it.
    /// </summary>
    class HelpData {
        /// <summary>
        /// Folder holding the top-level items; the count, indexer and first-page lookup look only
        /// at this level.
        /// </summary>
        HelpFolderData MyRoot;
        ZalneMex.Render.RenderForm MyParent;
        /// <summary>
        /// The cached dictionary is rebuilt by GetWords whenever it is null or this value differs
        /// from the current DalreTo.Language.
        /// </summary>
        LanguageNames MyWordsLanguage = LanguageNames.USEnglish;
        /// <summary>
        /// Counts of every word found in item text, keyed by lowercase word.
        /// </summary>
        Dictionary<string, int> MyWords;

        /// <summary>
        /// File is a manifest resource name. If the entry assembly has no such resource, the tree
        /// stays empty. Malformed XML makes LoadXml throw.
        /// </summary>
        public HelpData(ZalneMex.Render.RenderForm NewParent, string File, string NewImages) {
            MyRoot = new HelpFolderData(NewParent);
            MyParent = NewParent;

            Assembly OHelpStream = null;
            Stream OLibraryStream = null;
            StreamReader HelpStream = null;
            string HelpText = null;
            OHelpStream = Assembly.GetEntryAssembly();
            OLibraryStream = OHelpStream.GetManifestResourceStream(File);
            if (OLibraryStream != null) {
                HelpStream = new StreamReader(OLibraryStream);
                HelpText = HelpStream.ReadToEnd();
                HelpStream.Close();
            }
            
            if (HelpText != null) {
                XmlDocument Doc = new XmlDocument();
                Doc.LoadXml(HelpText);
                // Only direct children of the document element are read; nodes other than Folder
                // and Page are ignored.
                for (XmlNode Node = Doc.DocumentElement.FirstChild; Node != null; Node = Node.NextSibling) {
                    switch (Node.Name) {
                        case "Folder": MyRoot.AddItem(new HelpFolderData(MyParent, Node, NewImages)); break;
                        case "Page":
                            HelpPageData P = new HelpPageData(MyParent, Node, NewImages);
                            // A page newer than Tools.Version is kept only when both IsVersion4
                            // and IsDebugPC are true.
                            if (P.Version <= Tools.Version || (Tools.IsVersion4 && Tools.IsDebugPC)) {
                                MyRoot.AddItem(P);
                            }
                            break;
                    }
                }
            }
        }

        public void Refresh() {
            MyRoot.Refresh();
        }

        /// <summary>
        /// ReturnedWords is cleared and refilled with the parsed query words, so the caller gets
        /// them back. Results keep tree order: all-word pages first, then partial pages. A
        /// suggestion entry goes to index 0 only when some query word was unknown and DidYouMean
        /// returned at least one word.
        /// </summary>
        public List<HelpSearchResult> Search(string Query, List<string> ReturnedWords) {
            List<HelpSearchResult> Found = new List<HelpSearchResult>();
            ReturnedWords.Clear();
            ParseQuery(Query, ReturnedWords);
            if (ReturnedWords.Count > 0) {
                SearchItem(MyRoot, Found, ReturnedWords);
                SearchOtherItem(MyRoot, Found, ReturnedWords);
                bool N = false;
                List<string> SuggestWords = DidYouMean(ReturnedWords, ref N);
                if (N && SuggestWords.Count > 0) {
                    Found.Insert(0, new HelpSearchResult(SuggestWords));
                }
            }
            return Found;
        }

        /// <summary>
        /// Builds the word counts lazily and reuses them while the language check passes.
        /// </summary>
        Dictionary<string, int> GetWords() {
            if (MyWords == null || MyWordsLanguage != ZalneMex.DalreTo.Language) {
                MyWords = new Dictionary<string,int>();
                GetSearchWords(MyRoot, MyWords);
            }
            return MyWords;
        }

        /// <summary>
        /// Known words are copied to the result as they are. For an unknown word, Found is set to
        /// true and every dictionary key is scored character by character, with L being the query
        /// letters left after position q. A same-position match adds 10+L. A query letter matching
        /// the key one place later, or one place earlier (from q 2 on), adds 3. Anything else
        /// subtracts 6+L. For "helo" against "help" that gives 14+13+12-7 = 32.
        /// </summary>
        List<string> DidYouMean(List<string> Words, ref bool Found) {
            Dictionary<string, int>.Enumerator Enu;
            List<string> Checked = new List<string>();
            int NewWeight = 0;
            int BestWeight = 0;
            int L = 0;
            string BestWord = null;
            string ToCheck;
            string ToCheckWord;
            Dictionary<string, int> SearchWords = GetWords();
            for (int i = 0; i < Words.Count; i++) {
                ToCheckWord = Words[i];
                if (SearchWords.ContainsKey(ToCheckWord)) {
                    Checked.Add(ToCheckWord);
                } else {
                    // Found is only ever set to true here, so the caller must start it at false.
                    Found = true;
                    Enu = SearchWords.GetEnumerator();
                    BestWeight = 0;
                    BestWord = null;
                    while (Enu.MoveNext()) {
                        NewWeight = 0;
                        ToCheck = Enu.Current.Key;
                        for (int q = 0; q < ToCheck.Length || q < ToCheckWord.Length; q++) {
                            L = ToCheckWord.Length - q;
                            if (L < 0) {
                                L = 0;
                            }
                            if (q < ToCheck.Length && q < ToCheckWord.Length && ToCheck[q] == ToCheckWord[q]) {
                                NewWeight += (10 + L);
                            } else if (q-1 > 0 && q - 1 < ToCheck.Length && q < ToCheckWord.Length && ToCheck[q - 1] == ToCheckWord[q]) {
                                NewWeight += (3);
                            } else if (q + 1 > 0 && q + 1 < ToCheck.Length && q < ToCheckWord.Length && ToCheck[q + 1] == ToCheckWord[q]) {
                                NewWeight += (3);
                            } else {
                                NewWeight -= (6 + L);
                            }
                        }
                        // The length penalty is applied only to a candidate already ahead of the
                        // best. It is 4 per extra letter if the key is longer and 2 per missing
                        // letter if it is shorter. Since the best starts at 0, keys scoring 0 or
                        // less are never suggested, and on a tie the first key enumerated stays.
                        if (NewWeight > BestWeight) {
                            if (ToCheck.Length > ToCheckWord.Length) {
                                NewWeight -= 4 * (Math.Abs(ToCheck.Length - ToCheckWord.Length));
                            } else if (ToCheck.Length < ToCheckWord.Length) {
                                NewWeight -= 2 * (Math.Abs(ToCheck.Length - ToCheckWord.Length));
                            }
                            if (NewWeight > BestWeight) {
                                BestWeight = NewWeight;
                                BestWord = ToCheck;
                            }
                        }
                    }
                    if (BestWord != null) {
                        Checked.Add(BestWord);
                    }
                }
            }
            return Checked;
        }

        /// <summary>
        /// The text is lowercased and split at every non-letter, so digits act as separators.
        /// Duplicates are then removed, keeping the first occurrence.
        /// </summary>
        static void ParseQuery(string Text, List<string> W) {
            if (!String.IsNullOrEmpty(Text)) {
                Text = Text.ToLower();
                StringBuilder Word = new StringBuilder();
                for (int i = 0; i < Text.Length; i++) {
                    if (char.IsLetter(Text[i])) {
                        Word.Append(Text[i]);
                    } else {
                        if (Word.Length > 0) {
                            W.Add(Word.ToString());
                            Word.Length = 0;
                        }
                    }
                }
                if (Word.Length > 0) {
                    W.Add(Word.ToString());
                }
            }
            for (int k = W.Count - 1; k > 0; k--) {
                for (int j = k - 1; j >= 0; j--) {
                    if (W[k] == W[j]) {
                        W.RemoveAt(k);
                        j = 0;
                    }
                }
            }
            // Words shorter than the minimum are dropped: 1 for a single word, 2 for several, but
            // never above the longest word length minus one. "a help" loses "a", while "a to be"
            // keeps everything because the cap lowers the minimum to 1.
            int MaxWord = 0;
            for (int i = W.Count - 1; i >= 0; i--) {
                if (W[i].Length > MaxWord) {
                    MaxWord = W[i].Length;
                }
            }
            int Min = 1;
            if (W.Count > 1) {
                Min = 2;
            } else if (W.Count > 2) {
                Min = 3;
            }
            if (Min > MaxWord - 1) {
                Min = MaxWord - 1;
            }
            for (int i = W.Count - 1; i >= 0; i--) {
                if (W[i].Length < Min) {
                    W.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Walks folders recursively and adds words only from page items whose version is at most
        /// Tools.Version.
        /// </summary>
        void GetSearchWords(IHelpItem Item, Dictionary<string, int> NewWords) {
            if (Item is HelpFolderData) {
                HelpFolderData F = (HelpFolderData)Item;
                for (int i = 0; i < F.Count; i++) {
                    GetSearchWords(F[i], NewWords);
                }
            } else if (Item is HelpPageData) {
                HelpPageData F = (HelpPageData)Item;
                for (int i = 0; i < F.Count; i++) {
                    if (F[i].Version <= Tools.Version) {
                        F[i].GetSearchWords(NewWords);
                    }
                }
            }
        }

        /// <summary>
        /// Lowercases with Tools.StringToLower and splits at anything that is not a letter or
        /// digit, adding 1 to the count of each piece.
        /// </summary>
        public static void ParseSearchWords(Dictionary<string, int> NewWords, string NewText) {
            if (String.IsNullOrEmpty(NewText)) {
                return;
            }
            NewText = Tools.StringToLower(NewText);
            StringBuilder Text = new StringBuilder();
            char C;
            string Word;
            for (int i = 0; i < NewText.Length; i++) {
                C = NewText[i];
                if (char.IsLetterOrDigit(C)) {
                    Text.Append(C);
                } else {
                    Word = Text.ToString();
                    Text.Length = 0;
                    if (NewWords.ContainsKey(Word)) {
                        NewWords[Word]++;
                    } else {
                        NewWords.Add(Word, 1);
                    }
                }
            }
            // The last word has no separator after it, so it is counted here.
            if (Text.Length > 0) {
                Word = Text.ToString();
                Text.Length = 0;
                if (NewWords.ContainsKey(Word)) {
                    NewWords[Word]++;
                } else {
                    NewWords.Add(Word, 1);
                }
            }
        }

        /// <summary>
        /// Only pages containing every word contribute: one result for each allowed item that
        /// matches the words.
        /// </summary>
        void SearchItem(IHelpItem Item, List<HelpSearchResult> Res, List<string> Words) {
            if (Item is HelpFolderData) {
                HelpFolderData F = (HelpFolderData)Item;
                for (int i = 0; i < F.Count; i++) {
                    SearchItem(F[i], Res, Words);
                }
            } else if (Item is HelpPageData) {
                HelpPageData P = (HelpPageData)Item;
                if (P.ContainsAll(Words)) {
                    for (int i = 0; i < P.Count; i++) {
                        if (P[i].Version <= Tools.Version && P[i].Contains(Words)) {
                            Res.Add(new HelpSearchResult(P, i));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Covers the pages SearchItem skipped. Their matching items are added with their weight
        /// lowered by 1000, so they score below all full-page matches.
        /// </summary>
        void SearchOtherItem(IHelpItem Item, List<HelpSearchResult> Res, List<string> Words) {
            if (Item is HelpFolderData) {
                HelpFolderData F = (HelpFolderData)Item;
                for (int i = 0; i < F.Count; i++) {
                    SearchOtherItem(F[i], Res, Words);
                }
            } else if (Item is HelpPageData) {
                HelpPageData P = (HelpPageData)Item;
                HelpSearchResult Other = null;
                if (!P.ContainsAll(Words)) {
                    for (int i = 0; i < P.Count; i++) {
                        if (P[i].Version <= Tools.Version && P[i].Contains(Words)) {
                            Other = new HelpSearchResult(P, i);
                            Other.Weight -= 1000;
                            Res.Add(Other);
                        }
                    }
                }
            }
        }

        public int Count { get { return MyRoot.Count; } }
        public IHelpItem this[int Index] { get { return (IHelpItem)MyRoot[Index]; } }

        /// <summary>
        /// Returns the first top-level item that is not a folder, or null; pages inside folders are
        /// not searched.
        /// </summary>
        public HelpPageData GetFirstPage() {
            for (int i = 0; i < MyRoot.Count; i++) {
                if (!MyRoot[i].Folder) {
                    return (HelpPageData)MyRoot[i];
                }
            }
            return null;
        }
    }
}
