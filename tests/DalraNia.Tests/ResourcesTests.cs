using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Tests
{
    public class ResourcesTests
    {
        static readonly Assembly Editor = typeof(P).Assembly;

        /// <summary>
        /// Lang.Load reads "Folder.LanguageName.xml" from the entry assembly, DalraNia.exe; the test
        /// host is not that, so the same resource is read from the editor assembly and handed to
        /// Lang.Add as Lang.Load does.
        /// </summary>
        static void LoadEnglish()
        {
            using (StreamReader Reader = new StreamReader(Editor.GetManifestResourceStream("DalraNia.Languages" + "." + LanguageNames.USEnglish + ".xml")))
            {
                Lang.Add(Reader.ReadToEnd());
            }
        }

        static string SourceFolder(string Name)
        {
            DirectoryInfo Folder = new DirectoryInfo(Path.GetDirectoryName(new System.Uri(typeof(ResourcesTests).Assembly.CodeBase).LocalPath));
            while (!Directory.Exists(Path.Combine(Folder.FullName, Name)))
            {
                Folder = Folder.Parent;
            }
            return Path.Combine(Folder.FullName, Name, "src");
        }

        /// <summary>
        /// The keys the code names in full: the first text given to Lang.Get/GetWords and every
        /// "~Key" or "~Key,values" literal, with comments left out.
        /// </summary>
        static SortedSet<string> LiteralKeys()
        {
            Regex Tokens = new Regex("@\"(?:\"\"|[^\"])*\"|\"(?:\\\\.|[^\"\\\\\\n])*\"|'(?:\\\\.|[^'\\\\\\n])+'|//[^\\n]*|/\\*[\\s\\S]*?\\*/");
            Regex Get = new Regex("Lang\\s*\\.\\s*(?:Get|GetWords)\\s*\\(\\s*\"([^\"\\\\]+)\"");
            Regex Tilde = new Regex("\"~([^\",\\\\]+)");
            SortedSet<string> Keys = new SortedSet<string>();
            foreach (string Part in new string[] { "002_DalraNia", "003_ZalneMex" })
            {
                foreach (string File in Directory.GetFiles(SourceFolder(Part), "*.cs", SearchOption.AllDirectories))
                {
                    string Code = Tokens.Replace(System.IO.File.ReadAllText(File), M => M.Value.StartsWith("/") ? "" : M.Value);
                    foreach (Match M in Get.Matches(Code))
                    {
                        Keys.Add(M.Groups[1].Value);
                    }
                    foreach (Match M in Tilde.Matches(Code))
                    {
                        Keys.Add(M.Groups[1].Value);
                    }
                }
            }
            return Keys;
        }

        [Fact]
        public void EnglishHasAWordForEveryKeyTheCodeNames()
        {
            LoadEnglish();
            SortedSet<string> Keys = LiteralKeys();
            Assert.True(Keys.Count > 700);
            List<string> Missing = new List<string>();
            foreach (string Key in Keys)
            {
                if (Lang.GetWords(Key, LanguageNames.USEnglish) == "")
                {
                    Missing.Add(Key);
                }
            }
            Assert.Empty(Missing);
        }

        [Fact]
        public void EveryRegisteredIconAndTheLogoLoad()
        {
            // Any icon missing from the resources throws here, which stops the editor's start.
            Icons.Load();
            Assert.NotNull(ImageManager.Get("Folder"));
            Assert.NotNull(ImageManager.Get("Play"));
            Assert.NotNull(new RenderImage(typeof(P), "Images.DalraNia3.png"));
            Assert.NotNull(new RenderIcon(typeof(P), "Images.DalraNia3.ico"));
        }

        [Fact]
        public void HelpContentsOpenOnAPageAndUseKnownWords()
        {
            LoadEnglish();
            // The help menu passes the entry assembly's name + ".Help.Help.xml".
            XmlDocument Help = new XmlDocument();
            Help.Load(Editor.GetManifestResourceStream(Editor.GetName().Name + ".Help.Help.xml"));
            Assert.Equal("Page", Help.DocumentElement.FirstChild.Name);
            foreach (XmlNode Node in Help.SelectNodes("//@name|//Title|//Text"))
            {
                string Value = Node.Value ?? Node.InnerText;
                Assert.StartsWith("~", Value);
                Assert.NotEqual("", Lang.GetWords(Value.Substring(1), LanguageNames.USEnglish));
            }
        }
    }
}
