/*
 * Loads per-language word tables from XML resources embedded in the entry assembly and looks up
 * display text by key. Lang keeps one LanguageWords per LanguageNames plus a current table chosen
 * from DalreTo.Language, falling back to USEnglish and then to an empty table. Text whose first
 * character is "~" is a key, and Parse resolves it, optionally putting comma-separated arguments
 * into {n} placeholders through Format. LangText pairs a key with its resolved text so the text
 * can be resolved again after the language changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Uninstall.Languages
{
	/// <summary>
	/// Equality and hashing use only the key, so two instances with the same key are equal even if
	/// they were resolved under different languages.
	/// </summary>
	public struct LangText
	{
		private string MyValue;
		private string MyText;

		public LangText(string NewValue)
		{
			MyValue = NewValue;
			if (MyValue != null)
			{
				// Resolved once, with whatever language is current at construction, and only
				// Refresh resolves it again.
				MyText = Lang.Parse(MyValue);
			}
			else
			{
				MyText = null;
			}
		}
		public bool IsEmpty
		{
			get
			{
				return string.IsNullOrEmpty(MyText);
			}
		}
		public override int GetHashCode()
		{
			if (MyValue != null)
			{
				return MyValue.GetHashCode();
			}
			else
			{
				return 0;
			}
		}
		public override bool Equals(object obj)
		{
			if (obj is LangText)
			{
				return ((LangText)obj).Value == MyValue;
			}
			return false;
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
		/// Returns the resolved text, or null when the value was built from null.
		/// </summary>
		public static implicit operator string(LangText x){
			return x.Text;
		}
		/// <summary>
		/// Because this is a struct, Refresh updates only this copy. Copies stored elsewhere keep
		/// their old text.
		/// </summary>
		public void Refresh()
		{
			if (MyValue != null)
			{
				MyText = Lang.Parse(MyValue);
			}
		}

		public string Value
		{
			get
			{
				return MyValue;
			}
		}
		public string Text
		{
			get
			{
				return MyText;
			}
		}
		public override string ToString()
		{
			return MyText;
		}
	}
	public class Lang
	{
		private static LanguageWords MyCurrentWords = null;
		private static Dictionary<LanguageNames, LanguageWords> MyLanguages = new Dictionary<LanguageNames,LanguageWords>();

		/// <summary>
		/// Results come out in enum value order, and the array is filled completely because every
		/// dictionary key is an enum value.
		/// </summary>
		public static LanguageNames[] GetLoaded()
		{
			LanguageNames[] MyReturn = new LanguageNames[MyLanguages.Count];
			int Index = 0;
			LanguageNames[] Values = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
			for (int i = 0; i < Values.Length; i++)
			{
				if (MyLanguages.ContainsKey(Values[i]))
				{
					MyReturn[Index] = Values[i];
					Index++;
				}
			}
			return MyReturn;
		}
		public static LangText[] GetLoadedNames()
		{
			LangText[] MyReturn = new LangText[MyLanguages.Count];
			int Index = 0;
			LanguageNames[] Values = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
			for (int i = 0; i < Values.Length; i++)
			{
				if (MyLanguages.ContainsKey(Values[i]))
				{
					// Each entry is the key "~" plus the language name, so it shows that
					// language's name as worded in the current table.
					MyReturn[Index] = new LangText("~" + Values[i].ToString());
					Index++;
				}
			}
			return MyReturn;
		}
		public static void Load(string Folder)
		{
			// Every enum name is tried, and languages without an embedded resource are skipped.
			Load(Folder, (LanguageNames[])Enum.GetValues(typeof(LanguageNames)));
		}
		public static void Load(string Folder, LanguageNames[] Names)
		{
			Assembly MyAssembly = null;
			Stream ContentStream = null;
			StreamReader Reader = null;
			string Text = null;
			for (int l = 0; l < Names.Length; l++)
			{
				MyAssembly = Assembly.GetEntryAssembly();
				// With Program's folder, French would be read from the resource
				// "Uninstall.Languages.French.xml".
				ContentStream = MyAssembly.GetManifestResourceStream(Folder + "." + Names[l] + ".xml");
				if (ContentStream != null)
				{
					Reader = new StreamReader(ContentStream);
					Text = Reader.ReadToEnd();
					Reader.Close();
					Add(Text);
				}
			}
		}
		public static void Add(string Source)
		{
			XmlDocument Dom = new XmlDocument();
			Dom.LoadXml(Source);
			Dictionary<string, string> DefaultWords = new Dictionary<string,string>();
			// The root's name attribute must match an enum name exactly in case, or Parse throws.
			// Adding a language that is already loaded also throws, and neither error is caught
			// here.
			LanguageNames LanguageType = (LanguageNames)Enum.Parse(typeof(LanguageNames), Dom.DocumentElement.Attributes["name"].Value);
			XmlNode Node = Dom.DocumentElement.FirstChild;
			while (Node != null)
			{
				// Words are read in document order, so a {~key} reference can only use a word
				// defined earlier in the same file.
				DefaultWords.Add(Node.Attributes["name"].Value, FixText(Node.InnerText, DefaultWords));
				Node = Node.NextSibling;
			}
			MyLanguages.Add(LanguageType, new LanguageWords(LanguageType, DefaultWords));
		}
		/// <summary>
		/// Cleans a word at load time. Leading spaces on each line and trailing whitespace are
		/// removed. Empty or numeric braces stay as {n} for Format, {~key} becomes the earlier word
		/// in single quotes, and other brace contents are kept without the braces. With App =
		/// "Tool", "Remove {~App} {0}" gives "Remove 'Tool' {0}".
		/// </summary>
		private static string FixText(string Text, Dictionary<string, string> DefaultWords)
		{
			if (string.IsNullOrEmpty(Text))
			{
				return Text;
			}
			StringBuilder MyText = new StringBuilder();
			StringBuilder MyWord = new StringBuilder();
			char MyChar;
			bool MyOn = false;
			// Starts true so spaces before the first text are skipped, and turns true again after
			// each CR or LF.
			bool PrevChar = true;
			for (int l = 0; l < Text.Length; l++)
			{
				MyChar = Text[l];
				if (MyChar == '{')
				{
					MyOn = true;
				}
				else if (MyChar == '}')
				{
					MyOn = false;
					if (MyWord.Length == 0 || char.IsNumber(MyWord[0]))
					{
						MyText.Append("{" + MyWord.ToString() + "}");
					}
					else if (MyWord.ToString().StartsWith("~"))
					{
						// An unknown or later-defined key throws KeyNotFoundException.
						MyText.Append("'" + DefaultWords[MyWord.ToString().Substring(1)] + "'");
					}
					else
					{
						MyText.Append(MyWord);
					}
					MyWord.Length = 0;
				}
				else if (MyOn)
				{
					MyWord.Append(MyChar);
				}
				else if (PrevChar && MyChar == ' ')
				{
					//Skip white space
				}
				else
				{
					PrevChar = MyChar == '\r' || MyChar == '\n';
					MyText.Append(MyChar);
				}
			}
			return MyText.ToString().TrimEnd();
		}
		public static void Add(LanguageNames Language, Dictionary<string, string> DefaultWords)
		{
			MyLanguages.Add(Language, new LanguageWords(Language, DefaultWords));
		}
		/// <summary>
		/// Picked lazily on first use; Refresh replaces it eagerly.
		/// </summary>
		private static LanguageWords CurrentWords
		{
			get
			{
				if (MyCurrentWords == null)
				{
					if (MyLanguages.ContainsKey(DalreTo.Language))
					{
						MyCurrentWords = MyLanguages[DalreTo.Language];
					}
					else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
					{
						MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
					}
					else
					{
						MyCurrentWords = new LanguageWords();
					}
				}
				return MyCurrentWords;
			}
		}
		public static void Refresh()
		{
			if (MyLanguages.ContainsKey(DalreTo.Language))
			{
				MyCurrentWords = MyLanguages[DalreTo.Language];
			}
			else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
			{
				MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
			}
			else
			{
				MyCurrentWords = new LanguageWords();
			}
		}
		/// <summary>
		/// "~Key" looks up Key, and "~Key,a,b" looks up Key with the arguments "a" and "b". Text
		/// without "~" is returned as is, or wrapped in question marks when Tools.IsDebugPC is
		/// true.
		/// </summary>
		public static string Parse(string Text)
		{
			if (string.IsNullOrEmpty(Text))
			{
				return Text;
			}
			if (Text.StartsWith("~"))
			{
				if (Text.IndexOf(',') > -1)
				{
					string[] Values = Text.Split(',');
					string[] Others = new string[Values.Length - 1];
					for (int i = 0; i < Others.Length; i++)
					{
						Others[i] = Values[i + 1];
					}
					return Get(Values[0].Substring(1), Others);
				}
				else
				{
					return Get(Text.Substring(1));
				}
			}
			else
			{
				if (Tools.IsDebugPC)
				{
					return "?" + Text + "?";
				}
				return Text;
			}
		}
		public static string Get(string Name)
		{
			if (CurrentWords.Contains(Name))
			{
				return CurrentWords.Get(Name);
			}
			else
			{
				// A missing key returns the key with a "!" in front instead of throwing.
				return "!" + Name;
			}
		}
		public static string Get(string Name, params object[] Values)
		{
			try
			{
				if (CurrentWords.Contains(Name))
				{
					string Sample = null;
					for (int i = 0; i < Values.Length; i++)
					{
						if (Values[i] is string)
						{
							Sample = (string)Values[i];
							// String arguments that begin with "~" are translated, which changes
							// the caller's array in place. An empty string argument throws here
							// and leads to the catch below.
							if (Sample != null && Sample[0] == '~')
							{
								Values[i] = Lang.Get(Sample.Substring(1));
							}
						}
					}
					return Format(CurrentWords.Get(Name), Values);
				}
				else
				{
					return "!" + Name;
				}
			}
			catch
			{
				// Any failure while substituting, such as a placeholder index past the arguments,
				// ends here.
				return "!Bad Language Value," + Name;
			}
		}
		/// <summary>
		/// Each {n} becomes Values[n].ToString(), with n read through Tools.ToInt. For example,
		/// "{0} of {1}" with "3" and "5" gives "3 of 5". Literal braces cannot be written.
		/// </summary>
		private static string Format(string Text, object[] Values)
		{
			StringBuilder MyText = new StringBuilder();
			StringBuilder MyWord = new StringBuilder();
			char MyChar;
			bool MyOn = false;
			for (int l = 0; l < Text.Length; l++)
			{
				MyChar = Text[l];
				if (MyChar == '{')
				{
					MyOn = true;
				}
				else if (MyChar == '}')
				{
					MyOn = false;
					MyText.Append(Values[Tools.ToInt(MyWord.ToString())].ToString());
					MyWord.Length = 0;
				}
				else if (MyOn)
				{
					MyWord.Append(MyChar);
				}
				else
				{
					MyText.Append(MyChar);
				}
			}
			return MyText.ToString();
		}
	}
}
