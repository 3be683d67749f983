// The settings shared by all Drarevex programs and their language, as in 004_Uninstall/src/DalreTo.cs,
// with the folder built for any platform and with StartRender/EndRender.
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZalneMex.Render;

namespace ZalneMex
{
	/// <summary>
	/// Static store of per-user settings kept in Settings.xml under the local application data
	/// folder; values live in memory as strings and reach disk only on Save.
	/// </summary>
	public class DalreTo
	{
		private static FileSystemWatcher MyWatcher = new FileSystemWatcher();
		private static Dictionary<string, string> MyValues = new Dictionary<string,string>();
		private static bool RefreshRequired = false;

		/// <summary>
		/// Raised after the language is set, or after Refresh reloads a changed file.
		/// </summary>
		public static event VEmpty OnLanguageChanged; 
		/// <summary>
		/// Raised on the watcher's thread as soon as Settings.xml changes; nothing is reloaded
		/// until Refresh is called.
		/// </summary>
		public static event VEmpty OnChanged; 
		/// <summary>
		/// Raised by StartRender and EndRender, which callers always pair around a change that
		/// touches many controls, so forms hold their repaint until the change is done.
		/// </summary>
		public static event VEmpty OnStartRender;
		public static event VEmpty OnEndRender;

		/// <summary>
		/// The vendor folder under the local application data, shared by every Drarevex program.
		/// </summary>
		private static string FolderName
		{
			get { return Path.Combine(SystemInformation.AppFolder, "Drarevex Studios"); }
		}

		public static void StartRender()
		{
			if (OnStartRender != null) { OnStartRender(); }
		}

		public static void EndRender()
		{
			if (OnEndRender != null) { OnEndRender(); }
		}

		public static void Load()
		{
			string FolderPath = FolderName;
			if (!Directory.Exists(FolderPath)) { Directory.CreateDirectory(FolderPath); }
			// The folder is watched, not the file, so the watcher can start before Settings.xml
			// exists; the handler filters by name.
			MyWatcher.Path = FolderPath;
			MyWatcher.IncludeSubdirectories = false;
			MyWatcher.Changed += MyWatcher_Changed;
			MyWatcher.EnableRaisingEvents = true;
			LoadValues();
		}
		private static void LoadValues()
		{
			// Cleared first, so a missing or unreadable file leaves every key at its default
			// instead of keeping stale values.
			MyValues.Clear();
			string FilePath = Path.Combine(FolderName, "Settings.xml");
			if (File.Exists(FilePath))
			{
				try
				{
					XmlDocument Dom = new XmlDocument();
					// With no resolver, external entities and DTDs in the file are not fetched
					// while it loads.
					Dom.XmlResolver = null;
					Dom.Load(FilePath);
					XmlNode Node = (XmlNode)Dom.DocumentElement.FirstChild;
					while (Node != null)
					{
						// Add throws on a repeated element name; the catch below then stops
						// loading, and only the keys read before the repeat are kept.
						MyValues.Add(Node.Name, Node.InnerText);
						Node = (XmlNode)Node.NextSibling;
					}
				}
				catch { }//Do not throw...
			}
		}
		/// <summary>
		/// Runs on a thread-pool thread, so it only sets a flag and raises OnChanged; the reload
		/// happens in Refresh on the caller's thread.
		/// </summary>
		private static void MyWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			if (e.Name == "Settings.xml")
			{
				// A single save can raise several Changed events; the flag lets Refresh reload
				// just once for all of them.
				RefreshRequired = true;
				if(OnChanged!=null){OnChanged();}
			}
		}
		public static void Refresh()
		{
			// Clearing MyLanguage makes the Language getter read the reloaded value again before
			// the word list is switched.
			if (RefreshRequired)
			{
				RefreshRequired = false;
				MyLanguage = null;
				LoadValues();
				Languages.Lang.Refresh();
				if (OnLanguageChanged != null) { OnLanguageChanged(); }
			}
		}
		public static void Save()
		{
			// Turned off during the write so this process's own save does not mark the file as
			// changed and trigger a reload.
			MyWatcher.EnableRaisingEvents = false;
			try
			{
				string FolderPath = FolderName;
				if (!Directory.Exists(FolderPath)) { Directory.CreateDirectory(FolderPath); }
				string FilePath = Path.Combine(FolderName, "Settings.xml");
				StringBuilder Text = new StringBuilder();
				Text.Append(@"<Settings>" + (char)(13) + (char)(10));
				Dictionary<string, string>.Enumerator KeyValue = MyValues.GetEnumerator();
				while (KeyValue.MoveNext())
				{
					// Keys are written as element names, so a key must be a valid XML name or the
					// file will not load again.
					Text.Append("\t<" + Tools.AttEncode(KeyValue.Current.Key) + ">" + Tools.XmlEncode(KeyValue.Current.Value) + "</" + Tools.AttEncode(KeyValue.Current.Key) + ">" + (char)(13) + (char)(10));
				}
				Text.Append(@"</Settings>" + (char)(13) + (char)(10));
				Tools.Save(FilePath, Text.ToString());
			}
			catch { }
			MyWatcher.EnableRaisingEvents = true;
		}
		public static string GetString(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return MyValues[Name];
			}
			else
			{
				return null;
			}
		}
		public static string GetString(string Name, string Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return MyValues[Name];
			}
			else
			{
				return Default;
			}
		}
		/// <summary>
		/// A null value removes the key, so getters then return their defaults.
		/// </summary>
		public static void SetString(string Name, string Value)
		{
			if (Value == null)
			{
				if (MyValues.ContainsKey(Name))
				{
					MyValues.Remove(Name);
				}
			}
			else
			{
				if (MyValues.ContainsKey(Name))
				{
					MyValues[Name] = Value;
				}
				else
				{
					MyValues.Add(Name, Value);
				}
			}
		}
		public static double GetDouble(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToDouble(MyValues[Name]);
			}
			else
			{
				return 0;
			}
		}
		public static double GetDouble(string Name, double Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToDouble(MyValues[Name]);
			}
			else
			{
				return Default;
			}
		}
		public static void SetDouble(string Name, double Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				// The comma is turned into a point so the stored value is the same under any
				// culture, e.g. 1,5 is saved as 1.5.
				MyValues[Name] = Value.ToString().Replace(',', '.');
			}
			else
			{
				MyValues.Add(Name, Value.ToString().Replace(',', '.'));
			}
		}
		public static int GetInteger(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToInt(MyValues[Name]);
			}
			else
			{
				return 0;
			}
		}
		public static int GetInteger(string Name, int Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Tools.ToInt(MyValues[Name]);
			}
			else
			{
				return Default;
			}
		}
		public static void SetInteger(string Name, int Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value.ToString();
			}
			else
			{
				MyValues.Add(Name, Value.ToString());
			}
		}
		public static bool GetBoolean(string Name)
		{
			if (MyValues.ContainsKey(Name))
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case; any other
				// stored text throws.
				return Convert.ToBoolean(MyValues[Name]);
			}
			else
			{
				return false;
			}
		}
		public static bool GetBoolean(string Name, bool Default)
		{
			if (MyValues.ContainsKey(Name))
			{
				return Convert.ToBoolean(MyValues[Name]);
			}
			else
			{
				return Default;
			}
		}
		public static void SetBoolean(string Name, bool Value)
		{
			if (MyValues.ContainsKey(Name))
			{
				MyValues[Name] = Value.ToString();
			}
			else
			{
				MyValues.Add(Name, Value.ToString());
			}
		}

		/// <summary>
		/// Null means not yet read; the getter fills it and the saved MyLanguageValue from the
		/// stored setting or the system culture.
		/// </summary>
		private static string MyLanguage = null;
		private static LanguageNames MyLanguageValue = LanguageNames.USEnglish;
		public static LanguageNames Language
		{
			get
			{
				if (MyLanguage == null)
				{
					MyLanguage = GetString("Language");
					if (string.IsNullOrEmpty(MyLanguage))
					{
						MyLanguageValue = FindLanguage();
						MyLanguage = MyLanguageValue.ToString();
					}
					else
					{
						try
						{
							// An unknown stored name keeps the previous value, which starts as
							// USEnglish.
							MyLanguageValue = (LanguageNames)Enum.Parse(typeof(LanguageNames), MyLanguage, true);
						}
						catch { }
					}
				}
				return MyLanguageValue;
			}
			set
			{
				// Setting the current language again does nothing, so there is no save and no
				// event.
				if (MyLanguage != value.ToString())
				{
					MyLanguage = value.ToString();
					MyLanguageValue = value;
					SetString("Language", MyLanguage);
					Languages.Lang.Refresh();
					if (OnLanguageChanged != null) { OnLanguageChanged(); }
					// Saved last, after the word list and listeners are updated, with the watcher
					// off during the write.
					Save();
				}
			}
		}
		/// <summary>
		/// Picks the language from the two-letter code of the current culture; any code not listed
		/// falls back to US English.
		/// </summary>
		private static LanguageNames FindLanguage()
		{
			switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
			{
				case "ar": return LanguageNames.Arabic;//Arabic
				case "bg": return LanguageNames.Bulgarian;//Bulgarian
				case "ca": return LanguageNames.Catalan;//Catalan
				// Every "zh" culture maps to Simplified Chinese.
				case "zh": return LanguageNames.ChineseSimplified;//Chinese Simplsified
				case "cs": return LanguageNames.Czech;//Czech
				case "da": return LanguageNames.Danish;//Danish
				case "nl": return LanguageNames.Dutch;//Dutch
				case "en": return LanguageNames.USEnglish;//English
				case "et": return LanguageNames.Estonian;//Estonian
				case "fi": return LanguageNames.Finnish;//Finnish
				case "fr": return LanguageNames.French;//French
				case "de": return LanguageNames.German;//German
				case "el": return LanguageNames.Greek;//Greek
				case "ht": return LanguageNames.HaitianCreole;//Haitian Creole
				case "he": return LanguageNames.Hebrew;//Hebrew
				case "hi": return LanguageNames.Hindi;//Hindi
				case "hu": return LanguageNames.Hungarian;//Hungarian
				case "id": return LanguageNames.Indonesian;//Indonesian
				case "it": return LanguageNames.Italian;//Italian
				case "ja": return LanguageNames.Japanese;//Japanese
				case "ko": return LanguageNames.Korean;//Korean
				case "lv": return LanguageNames.Latvian;//Latvian
				case "lt": return LanguageNames.Lithuanian;//Lithuanian
				case "no": return LanguageNames.Norwegian;//Norwegian
				case "pl": return LanguageNames.Polish;//Polish
				case "pt": return LanguageNames.Portuguese;//Portuguese
				case "ro": return LanguageNames.Romanian;//Romanian
				case "ru": return LanguageNames.Russian;//Russian
				case "sk": return LanguageNames.Slovak;//Slovak
				case "sl": return LanguageNames.Slovenian;//Slovenian
				case "es": return LanguageNames.Spanish;//Spanish
				case "sv": return LanguageNames.Swedish;//Swedish
				case "th": return LanguageNames.Thai;//Thai
				case "tr": return LanguageNames.Turkish;//Turkish
				case "uk": return LanguageNames.Ukrainian;//Ukrainian
				case "vi": return LanguageNames.Vietnamese;//Vietnamese
				case "fa": return LanguageNames.Persian;//Persian			
			}
			return LanguageNames.USEnglish;//Use English as the default
		}
	}
}
