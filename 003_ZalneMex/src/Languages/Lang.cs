/*
 * Keeps one table of translated words per language in a static dictionary and answers lookups
 * against the current language. Tables come from XML sources passed to Add: files under versioned
 * Languages folders, embedded resources and downloads. When a language is already loaded, later
 * sources only fill the keys it lacks. The current table is picked lazily from DalreTo.Language,
 * falling back to US English and then to an empty table, and Refresh picks it again; text
 * beginning with ~ names a word, and {n} marks in a word are filled from arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Text;
using ZalneMex.Forms;

namespace ZalneMex.Languages
{
    public class Lang
    {
        private static LanguageWords MyCurrentWords = null;
        /// <summary>
        /// Set by Load(string) for use by Reset.
        /// </summary>
        private static string MyFolder = null;
        private static Dictionary<LanguageNames, LanguageWords> MyLanguages = new Dictionary<LanguageNames, LanguageWords>();

        //===============================
        //Get Count
        //===============================

        public static int Count
        {
            get
            {
                return MyLanguages.Count;
            }
        }

        //===============================
        //Get Loaded
        //===============================

        public static LanguageNames[] GetLoaded()
        {
            // Results come out in enum declaration order, not load order, and the array is sized
            // to the number of loaded languages.
            LanguageNames[] R = new LanguageNames[MyLanguages.Count];
            int X = 0;
            LanguageNames[] Ns = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (int I = 0; I < Ns.Length; I++)
            {
                if (MyLanguages.ContainsKey(Ns[I]))
                {
                    R[X] = Ns[I];
                    X++;
                }
            }
            return R;
        }

        public static LangText[] GetLoadedNames()
        {
            LangText[] R = new LangText[MyLanguages.Count];
            int X = 0;
            LanguageNames[] Ns = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (int I = 0; I < Ns.Length; I++)
            {
                if (MyLanguages.ContainsKey(Ns[I]))
                {
                    // Each name carries the ~ prefix that Parse treats as a word key.
                    R[X] = new LangText("~" + Ns[I].ToString());
                    X++;
                }
            }
            return R;
        }

        //===============================
        //Reset
        //===============================

        public static void Reset()
        {
            // Reloads the current language from embedded resources. The table is removed first so
            // that Add builds a new one instead of only filling gaps. The old table is put back if
            // nothing was loaded, and then the current pointer moves to whichever table now holds
            // the name.
            if (CurrentWords == null)
                return;

            LanguageWords Old = CurrentWords;
            bool Removed = MyLanguages.Remove(Old.Name);
            Load(MyFolder, new LanguageNames[] { Old.Name });
            if (Removed && !MyLanguages.ContainsKey(Old.Name))
                MyLanguages.Add(Old.Name, Old);
            MyCurrentWords = MyLanguages[MyCurrentWords.Name];
        }

        //===============================
        //Get Values
        //===============================

        public static string[] GetValues()
        {
            if (CurrentWords == null)
                return new string[0];

            return CurrentWords.GetValues();
        }

        //===============================
        //Get Words
        //===============================

        public static string GetWords(string ID)
        {
            // Unlike Get, a missing word yields an empty string rather than a ! marker.
            if (CurrentWords == null || !CurrentWords.Contains(ID))
                return "";

            return CurrentWords.Get(ID);
        }

        //===============================
        //Set Words
        //===============================

        public static void SetWords(string ID, string Text)
        {
            if (CurrentWords != null)
                CurrentWords.Set(ID, Text);
        }

        //===============================
        //Get Words
        //===============================

        public static string GetWords(string ID, LanguageNames LangName)
        {
            if (MyLanguages.ContainsKey(LangName))
            {
                LanguageWords W = MyLanguages[LangName];
                if (W.Contains(ID))
                    return W.Get(ID);
                else
                    return "";
            }
            else
                return "";
        }

        //===============================
        //Save Temp
        //===============================

        public static void SaveTemp()
        {
            if (CurrentWords != null)
                CurrentWords.SaveTemp();
        }

        //===============================
        //Load
        //===============================

        public static void Load(Uri Url)
        {
            // The downloaded text goes through Add, so it only fills keys that an already loaded
            // language is missing.
            string S = Tools.DownloadText(Url.ToString());

            if (!string.IsNullOrEmpty(S) && S[0] == 65279) //remove byte order mark from string start
                S = S.Substring(1);

            Add(S);
        }

        public static void Load(string Folder)
        {
            MyFolder = Folder;

            string LangF;

            // Loading order sets priority, because Add only fills the missing keys of a loaded
            // language. Words in the application directory folder win over the folder beside the
            // executable, which win over embedded resources. Both folder names end in the major
            // version number.
            LangF = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major;

            if (Directory.Exists(LangF))
            {
                foreach (string F in Directory.GetFiles(LangF, "*.xml"))
                {
                    Add(Tools.Load(F));
                }
            }

            LangF = System.IO.Path.GetDirectoryName(ZalneMex.Render.SystemInformation.ExecutablePath) + System.IO.Path.DirectorySeparatorChar + "Languages" + Tools.Version.Major;

            if (Directory.Exists(LangF))
            {
                foreach (string F in Directory.GetFiles(LangF, "*.xml"))
                {
                    Add(Tools.Load(F));
                }
            }

            Load(Folder, (LanguageNames[])Enum.GetValues(typeof(LanguageNames)));
        }

        public static void Load(string Folder, LanguageNames[] Names)
        {
            //Set up variables

            Assembly MyAssembly = null;
            Stream S = null;
            StreamReader SR = null;
            string L = null;

            MyAssembly = Assembly.GetEntryAssembly();

            for (int I = 0; I < Names.Length; I++)
            {
                try
                {
                    // Resources are named Folder.Name.xml. A missing one is skipped, and any
                    // failure is logged so the remaining languages still load.
                    S = MyAssembly.GetManifestResourceStream(Folder + "." + Names[I] + ".xml");
                    if (S != null)
                    {
                        SR = new StreamReader(S);
                        L = SR.ReadToEnd();
                        SR.Close();

                        Add(L);
                    }
                }
                catch(Exception E)
                {
                    Tools.Track("Temp Exception (" + Tools.Version.Build + ") Load Lang " + Folder + "." + Names[I] + ".xml " + E.Message);
                }
            }
        }

        public static void Add(string Source)
        {
            try
            {
                XmlDocument D = new XmlDocument();
                D.XmlResolver = null;

                D.LoadXml(Source);

                Dictionary<string, string> SourceResult = new Dictionary<string, string>();

                LanguageNames N;
                XmlNode Node;

                // The root's name attribute must parse to a LanguageNames member, and every child
                // must carry a name attribute. A duplicate key makes Dictionary.Add throw, and any
                // exception discards the whole source and shows a message.
                N = (LanguageNames)Enum.Parse(typeof(LanguageNames), D.DocumentElement.Attributes["name"].Value);

                for (Node = D.DocumentElement.FirstChild; Node != null; Node = Node.NextSibling)
                {
                    SourceResult.Add(Node.Attributes["name"].Value, Node.InnerText);
                }

                Dictionary<string, string>.Enumerator SourceEnum = SourceResult.GetEnumerator();

                Dictionary<string, string> Result = new Dictionary<string, string>();

                while (SourceEnum.MoveNext())
                {
                    // Values are cleaned against the raw values of the same source, so {~Key}
                    // references resolve only to words in this file.
                    Result.Add(SourceEnum.Current.Key, FixText(SourceEnum.Current.Value, SourceResult));
                }

                if (!MyLanguages.ContainsKey(N))
                {
                    MyLanguages.Add(N, new LanguageWords(N, Result));
                }
                else
                {
                    LanguageWords W = MyLanguages[N];
                    Dictionary<string, string>.Enumerator Enum = Result.GetEnumerator();

                    while (Enum.MoveNext())
                    {
                        // Existing keys win: a later source only adds the words the loaded table
                        // does not have.
                        if (!W.Contains(Enum.Current.Key))
                            W.Set(Enum.Current.Key, Enum.Current.Value);
                    }
                }
            }
            catch (Exception E)
            {
                ZalneMex.Forms.MessageForm.Show("Unable to load language.\r\n\r\n" + E.Message, "Languages", (string)null, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Drops space characters at the start of the text and after each line break. Braces that
        /// are empty or whose content starts with a digit are kept as placeholders for Format;
        /// {~Key} becomes the raw value of Key in single quotes, and other braced text loses its
        /// braces. Trailing whitespace is then trimmed, so "  Press {~Save} for {0}" with Save =
        /// "Save" gives "Press 'Save' for {0}". An unknown {~Key} stays as ~Key, and text after an
        /// unclosed { is lost.
        /// </summary>
        private static string FixText(string Text, Dictionary<string, string> DefaultWords)
        {
            if (string.IsNullOrEmpty(Text))
                return Text;

            StringBuilder SB = new StringBuilder();
            StringBuilder SB2 = new StringBuilder();
            char C;
            bool AllBraceIn = false;
            bool First = true;
            for (int I = 0; I < Text.Length; I++)
            {
                C = Text[I];

                if (C == '{')
                {
                    AllBraceIn = true;
                }
                else if (C == '}')
                {
                    First = false;
                    AllBraceIn = false;
                    if (SB2.Length == 0 || char.IsNumber(SB2[0]))
                    {
                        SB.Append("{" + SB2.ToString() + "}");
                    }
                    else
                    {
                        if (SB2.ToString().StartsWith("~"))
                        {
                            if(DefaultWords.ContainsKey(SB2.ToString().Substring(1)))
                                SB.Append("'" + DefaultWords[SB2.ToString().Substring(1)] + "'");
                            else
                                SB.Append(SB2);
                        }
                        else
                            SB.Append(SB2);
                    }

                    SB2.Length = 0;
                    First = false;
                }
                else if (AllBraceIn)
                {
                    SB2.Append(C);
                }
                else if (!First || C != ' ')
                {
                    // First stays true after a line break, so the next line's leading spaces are
                    // skipped. A closing brace clears it, so spaces right after a leading
                    // placeholder are kept.
                    First = C == '\r' || C == '\n';
                    SB.Append(C);
                }
            }

            return SB.ToString().TrimEnd(new char[]{ });
        }

        public static void Add(LanguageNames Language, Dictionary<string, string> DefaultWords)
        {
            // Dictionary.Add throws if the language is already present; unlike the XML Add, this
            // does not merge.
            MyLanguages.Add(Language, new LanguageWords(Language, DefaultWords));
        }

        private static LanguageWords CurrentWords
        {
            get
            {
                // Chosen once and cached, so a later change of DalreTo.Language takes effect only
                // after Refresh or Reset.
                if (MyCurrentWords == null)
                {
                    if (MyLanguages.ContainsKey(DalreTo.Language))
                        MyCurrentWords = MyLanguages[DalreTo.Language];
                    else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
                        MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
                    else
                        MyCurrentWords = new LanguageWords();
                }
                return MyCurrentWords;
            }
        }

        public static void Refresh()
        {
            if (MyLanguages.ContainsKey(DalreTo.Language))
                MyCurrentWords = MyLanguages[DalreTo.Language];
            else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
                MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
            else
                MyCurrentWords = new LanguageWords();
        }

        //===============================
        //Parse
        //===============================

        public static string Parse(string Text)
        {
            if (string.IsNullOrEmpty(Text))
                return Text;

            // "~Key" looks up Key, and "~Key,a,b" looks up Key with "a" and "b" as format values.
            // Text without a leading ~ is returned unchanged.
            if (Text.StartsWith("~"))
            {
                if (Text.IndexOf(',') > -1)
                {
                    string[] Split = Text.Split(',');
                    string[] Values = new string[Split.Length - 1];

                    for (int I = 0; I < Values.Length; I++)
                        Values[I] = Split[I + 1];

                    return Lang.Get(Split[0].Substring(1), Values);
                }
                else
                    return Lang.Get(Text.Substring(1));
            }
            return Text;
        }

        //===============================
        //Get
        //===============================

        public static string Get(string Name)
        {
            // A missing word returns its name prefixed with !.
            if (CurrentWords.Contains(Name))
                return CurrentWords.Get(Name);
            else
                return "!" + Name;
        }

        public static string Get(string Name, params object[] Values)
        {
            try
            {
                if (CurrentWords.Contains(Name))
                {
                    string S = null;
                    for (int I = 0; I < Values.Length; I++)
                    {
                        // String arguments beginning with ~ are replaced by their own words. This
                        // writes into the Values array, so an array that a caller passes directly
                        // is changed.
                        if (Values[I] is string)
                        {
                            S = (string)Values[I];
                            if (!string.IsNullOrEmpty(S) && S[0] == '~')
                                Values[I] = Get(S.Substring(1));
                        }
                    }
                    return Format(CurrentWords.Get(Name), Values);
                }
                else
                    return "!" + Name;
            }
            catch
            {
                // Any failure while formatting, such as a placeholder index outside Values, yields
                // this marker instead of throwing.
                return "!Bad Language Value " + Name;
            }
        }

        /// <summary>
        /// Replaces each {n} with Values[n], where Tools.ToInt turns the braced text into an index,
        /// and copies characters outside braces. For example "Open {0} in {1}" with "a", "b" gives
        /// "Open a in b". Text after an unclosed { is dropped.
        /// </summary>
        private static string Format(string Text, object[] Values)
        {
            StringBuilder SB = new StringBuilder();
            StringBuilder SB2 = new StringBuilder();
            char C;
            bool Abc = false;

            for (int I = 0; I < Text.Length; I++)
            {
                C = Text[I];

                if (C == '{')
                {
                    Abc = true;
                }
                else if (C == '}')
                {
                    Abc = false;
                    SB.Append(Values[Tools.ToInt(SB2.ToString())]);
                    SB2.Length = 0;
                }
                else
                {
                    if (Abc)
                        SB2.Append(C);
                    else
                        SB.Append(C);
                }
            }

            return SB.ToString();
        }
    }
}
