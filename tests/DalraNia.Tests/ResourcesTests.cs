using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;
using ZalneMex;
using ZalneMex.Languages;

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
