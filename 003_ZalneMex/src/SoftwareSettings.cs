using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Forms;

namespace ZalneMex
{
    /// <summary>
    /// Class for any generic functions that should be in every software package
    /// </summary>
    public class SoftwareSettings
    {
        /// <summary>
        /// Loads this software package settings from the app data directory
        /// </summary>
        public static void Load(string SoftwareName, string NewLCode)
        {
            // Must be set before AppDirectory is read, since both folder paths end in MyName.
            MyName = SoftwareName;
            MyLCode = NewLCode;

            // Set defaults from the settings.xml file
            string FileN = AppDirectory + "Settings.xml";
            if (File.Exists(FileN) == true)
            {
                // Load the file, ignoring errors
                try
                {
                    string Data = Tools.Load(FileN);
                    XmlDocument Doc = new XmlDocument();
                    Doc.LoadXml(Data);
                    // Each child element of the root becomes one entry, named by the element with
                    // its text as the value. Add throws on a repeated name, and the catch then
                    // ends loading with the earlier entries kept.
                    for (XmlNode Node = Doc.DocumentElement.FirstChild; Node != null; Node = Node.NextSibling)
                    {
                        MyValues.Add(Node.Name, Node.InnerText);
                    }
                }
                catch
                {
                }
            }

            // Every Load counts one more use and writes Settings.xml at once, which creates the
            // folder on a first run.
            Usage++;
            Save();

            // And load the global app data directory settings as well
            FileN = GlobalAppDirectory + "GlobalSettings.xml";
            // This check runs against the global folder before AllowGlobalDir is cleared. Once it
            // is cleared, GlobalAppDirectory and every later SaveGlobal use the local folder for
            // the rest of the run.
            if (File.Exists(FileN) == false)
            {
                // Copy it from the local directory
                FileN = AppDirectory + "GlobalSettings.xml";

                // And don't allow the global directory anymore
                AllowGlobalDir = false;
            }
            if (File.Exists(FileN) == true)
            {
                // Load the file, ignoring errors
                try
                {
                    string Data = Tools.Load(FileN);
                    XmlDocument Doc = new XmlDocument();
                    Doc.LoadXml(Data);
                    for (XmlNode Node = Doc.DocumentElement.FirstChild; Node != null; Node = Node.NextSibling)
                    {
                        MyGlobalValues.Add(Node.Name, Node.InnerText);
                    }
                }
                catch
                {
                }
            }
            else
            {
                // With no file in either place, an empty one is written to the local folder so
                // later runs find it.
                SaveGlobal(); // to make an empty one
            }
        }

        /// <summary>
        /// Returns the global app data directory
        /// </summary>
        public static string GlobalAppDirectory
        {
            get
            {
                // Once false, this stays false for the process, since nothing here sets it back.
                if (AllowGlobalDir == false)
                {
                    // Sorry, if it was busy before, then we need to use the old school location
                    return AppDirectory;
                }
                else
                {
                    return SystemInformation.GlobalAppFolder + Path.DirectorySeparatorChar + "Drarevex Studios" + Path.DirectorySeparatorChar + MyName + Path.DirectorySeparatorChar;
                }
            }
        }

        /// <summary>
        /// Returns the app data directory
        /// </summary>
        public static string AppDirectory
        {
            get
            {
                return SystemInformation.AppFolder + Path.DirectorySeparatorChar + "Drarevex Studios" + Path.DirectorySeparatorChar + MyName + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Saves the software settings to the app data directory
        /// </summary>
        public static void Save()
        {
            // Write the ini file, ignoring errors
            string FileN = null;
            try
            {
                // Make sure the directory exists
                string Dir = AppDirectory;
                if (System.IO.Directory.Exists(Dir) == false)
                {
                    System.IO.Directory.CreateDirectory(Dir);
                }

                // Build the file contents
                FileN = AppDirectory + "Settings.xml";
                StringBuilder Data = new StringBuilder();
                Data.Append("<Settings>\r\n");
                foreach (KeyValuePair<string, string> Item in MyValues)
                {
                    Data.Append("\t<" + Tools.AttEncode(Item.Key) + ">" + Tools.XmlEncode(Item.Value) + "</" + Tools.AttEncode(Item.Key) + ">\r\n");
                }
                Data.Append("</Settings>\r\n");

                // Save it
                Tools.Save(FileN, Data.ToString());
            }
            catch (Exception e)
            {
                // The message is shown at most once per process and only after language strings
                // are loaded. A failure before that is silent and leaves the one message unused.
                if (SaveWarning == true && Lang.Count > 0)
                {
                    SaveWarning = false;

                    // Show message
                    MessageForm.Show(Lang.Get("ErrorSettingsFile", AppDirectory, e.Message), Lang.Get("Preferences"), "Folder", MessageBoxButtons.OK);

                    // Track details
                    Tools.Track("Temp Exception (" + Tools.Version.Build + ") Save Software Settings Warning " + e.Message);
                }
            }
        }

        /// <summary>
        /// Saves the global software settings to the global app data directory
        /// </summary>
        public static void SaveGlobal()
        {
            string Dir = GlobalAppDirectory;
            // Declared outside the try so the catch can write the same text to the local folder.
            StringBuilder Data = new StringBuilder();

            // Write the ini file, ignoring errors
            try
            {
                // Make sure the directory exists
                if (System.IO.Directory.Exists(Dir) == false)
                {
                    System.IO.Directory.CreateDirectory(Dir);
                }

                // Build the file contents
                string FileN = GlobalAppDirectory + "GlobalSettings.xml";
                Data.Append("<Settings>\r\n");
                foreach (KeyValuePair<string, string> Item in MyGlobalValues)
                {
                    Data.Append("\t<" + Tools.AttEncode(Item.Key) + ">" + Tools.XmlEncode(Item.Value) + "</" + Tools.AttEncode(Item.Key) + ">\r\n");
                }
                Data.Append("</Settings>\r\n");

                // Save it
                Tools.Save(FileN, Data.ToString());
            }
            catch (Exception e)
            {
                // Stop using it!
                AllowGlobalDir = false;

                // Try to copy it to the local directory instead
                try
                {
                    Dir = AppDirectory;
                    if (System.IO.Directory.Exists(Dir) == false)
                    {
                        System.IO.Directory.CreateDirectory(Dir);
                    }

                    string FileN = AppDirectory + "GlobalSettings.xml";

                    // Save it
                    Tools.Save(FileN, Data.ToString());
                }
                catch
                {
                    Tools.Track("Temp Exception (" + Tools.Version.Build + ") Save Software Settings " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the software name, for example PDFEdit
        /// </summary>
        public static string SoftwareName
        {
            get { return MyName; }
        }

        /// <summary>
        /// Returns the full software name, for example Drarevex PDFEdit
        /// </summary>
        public static string FullSoftwareName
        {
            get { return "Drarevex " + MyName; }
        }

        /// <summary>
        /// Gets a string value from the settings, or null if missing
        /// </summary>
        public static string GetString(string Name)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return MyValues[Name];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a string value from the settings, or null is missing
        /// </summary>
        public static string GetGlobalString(string Name)
        {
            if (MyGlobalValues.ContainsKey(Name) == true)
            {
                return MyGlobalValues[Name];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a string value from the settings, or Default is missing
        /// </summary>
        public static string GetString(string Name, string Default)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return MyValues[Name];
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets a string value in the settings
        /// </summary>
        public static void SetString(string Name, string Value)
        {
            // A null value removes the entry, so the getters then return null or the caller's
            // default.
            if (Value == null)
            {
                // Remove
                if (MyValues.ContainsKey(Name) == true)
                {
                    MyValues.Remove(Name);
                }
            }
            else
            {
                if (MyValues.ContainsKey(Name) == true)
                {
                    MyValues[Name] = Value;
                }
                else
                {
                    MyValues.Add(Name, Value);
                }
            }
        }

        /// <summary>
        /// Gets a string value from the settings, or Default is missing
        /// </summary>
        public static string GetGlobalString(string Name, string Default)
        {
            if (MyGlobalValues.ContainsKey(Name) == true)
            {
                return MyGlobalValues[Name];
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets a string value in the settings
        /// </summary>
        public static void SetGlobalString(string Name, string Value)
        {
            if (Value == null)
            {
                // Remove
                if (MyGlobalValues.ContainsKey(Name) == true)
                {
                    MyGlobalValues.Remove(Name);
                }
            }
            else
            {
                if (MyGlobalValues.ContainsKey(Name) == true)
                {
                    MyGlobalValues[Name] = Value;
                }
                else
                {
                    MyGlobalValues.Add(Name, Value);
                }
            }
        }

        /// <summary>
        /// Gets a color value from the settings, or Default if missing
        /// </summary>
        public static System.Drawing.Color GetColor(string Name, Color Default)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                // Convert back to a color
                return Tools.ToColor(MyValues[Name], Default);
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets a color value in the settings
        /// </summary>
        public static void SetColor(string Name, Color Value)
        {
            // Convert to a string to save
            if (MyValues.ContainsKey(Name) == true)
            {
                MyValues[Name] = Tools.FromColor(Value);
            }
            else
            {
                MyValues.Add(Name, Tools.FromColor(Value));
            }
        }

        /// <summary>
        /// Gets a double value from the settings, or 0 if missing
        /// </summary>
        public static double GetDouble(string Name)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return Tools.ToDouble(MyValues[Name]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets a double value from the settings, or Default if missing
        /// </summary>
        public static double GetDouble(string Name, double Default)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return Tools.ToDouble(MyValues[Name]);
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets a double value in the settings
        /// </summary>
        public static void SetDouble(string Name, double Value)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                // Written in the current culture's number format.
                MyValues[Name] = Value.ToString();
            }
            else
            {
                MyValues.Add(Name, Value.ToString());
            }
        }

        /// <summary>
        /// Gets an integer value from the settings, or 0 if missing
        /// </summary>
        public static int GetInteger(string Name)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return Tools.ToInt(MyValues[Name]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets an integer value from the settings, or Default if missing
        /// </summary>
        public static int GetInteger(string Name, int Default)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return Tools.ToInt(MyValues[Name]);
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets an integer value in the settings
        /// </summary>
        public static void SetInteger(string Name, int Value)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                MyValues[Name] = Value.ToString();
            }
            else
            {
                MyValues.Add(Name, Value.ToString());
            }
        }

        /// <summary>
        /// Gets a Boolean value from the settings, or false if missing
        /// </summary>
        public static bool GetBoolean(string Name)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                // Convert.ToBoolean accepts only "True" or "False" in any case, so any other
                // stored text throws FormatException.
                return System.Convert.ToBoolean(MyValues[Name]);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a Boolean value from the settings, or Default if missing
        /// </summary>
        public static bool GetBoolean(string Name, bool Default)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                return System.Convert.ToBoolean(MyValues[Name]);
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Sets a Boolean value in the settings
        /// </summary>
        public static void SetBoolean(string Name, bool Value)
        {
            if (MyValues.ContainsKey(Name) == true)
            {
                // bool.ToString writes "True" or "False", which GetBoolean reads back.
                MyValues[Name] = Value.ToString();
            }
            else
            {
                MyValues.Add(Name, Value.ToString());
            }
        }

        /// <summary>
        /// Returns the usage counter
        /// </summary>
        public static int Usage
        {
            get { return GetInteger("Usage"); }
            set { SetInteger("Usage", value); }
        }

        /// <summary>
        /// Returns if the app should autorestart on a fatal error
        /// </summary>
        public static bool RestartOnFatalError
        {
            // Defaults to true everywhere except on Mac.
            get { return GetBoolean("RestartOnFatalError", !Tools.IsRunningOnMac); }
            set { SetBoolean("RestartOnFatalError", value); }
        }

        /// <summary>
        /// Returns the number of days left in the evaluation
        /// </summary>
        public static int GetT()
        {
            DateTime Now = DateTime.Now;

            // Get trial information from disk
            string TI = GetGlobalString("T" + VersionExt);
            if (string.IsNullOrEmpty(TI) == true)
            {
                TI = Tools.DateToString(Now);
                TI = TI + '-' + TI;
                SetGlobalString("T" + VersionExt, TI);
                SaveGlobal();
            }
            // The record is "start-lastseen", so DateToString must never emit '-'. A dash inside a
            // date makes the split give more than two parts, which counts as tampering.
            string[] TIs = TI.Split('-');
            if (TIs.Length != 2)
            {
                Tools.Track(Tools.PlatformCode + "TrialFail1");
                // Overwrites the record with two default dates, so the start read back is
                // DateTime's earliest value and the days left computed from it fall far below
                // zero.
                TI = Tools.DateToString(new DateTime()) + '-' + Tools.DateToString(new DateTime());
                SetGlobalString("T" + VersionExt, TI);
                SaveGlobal();
                throw new Exception("~TTamper");
            }
            DateTime One = Tools.StringToDateTime(TIs[0]).Date;
            DateTime Two = Tools.StringToDateTime(TIs[1]).Date;
            // Dates must satisfy start <= last seen <= now. A clock set back before the last
            // recorded run, or a start later than the last run, counts as tampering.
            if (Two < One || Now < Two || Now < One)
            {
                Tools.Track(Tools.PlatformCode + "TrialFail2");
                TI = Tools.DateToString(new DateTime()) + '-' + Tools.DateToString(new DateTime());
                SetGlobalString("T" + VersionExt, TI);
                SaveGlobal();
                throw new Exception("~TTamper");
            }

            // Update the active times on disk
            TI = Tools.DateToString(One) + '-' + Tools.DateToString(Now);
            SetGlobalString("T" + VersionExt, TI);
            SaveGlobal();

            // Now compute
            int Left = (One.AddDays(TDur) - Now).Days;
            // GetCheckT keeps its own copy of the same record in a separate file. Both must give
            // the same count, or the record is reset and an exception is thrown.
            int CheckLeft = GetCheckT();
            if (Left != CheckLeft)
            {
                Tools.Track(Tools.PlatformCode + "TrialFail3");
                TI = Tools.DateToString(new DateTime()) + '-' + Tools.DateToString(new DateTime());
                SetGlobalString("T" + VersionExt, TI);
                SaveGlobal();
                throw new Exception("~TTamper");
            }
            return Left;
        }

        /// <summary>
        /// Gets the trial duration
        /// </summary>
        public static int TDur
        {
            get
            {
                string TD = GetGlobalString("TD" + VersionExt);
                // A missing duration is stored as "A" and saved. "A" and any unknown code give 30
                // days, "B" gives 60 and "D" 180.
                if (string.IsNullOrEmpty(TD) == true)
                {
                    SetGlobalString("TD" + VersionExt, "A");
                    SaveGlobal();
                }
                else if (TD == "B") return 60;
                else if (TD == "D") return 180;
                return 30; // Default
            }
        }

        /// <summary>
        /// Gets the directory to store trial files in
        /// </summary>
        private static string GetTDir()
        {
            // Follows the same switch as GlobalAppDirectory, but returns the base folder without
            // the subfolders AppDirectory adds.
            if (AllowGlobalDir == true)
            {
                return Render.SystemInformation.GlobalAppFolder;
            }
            else
            {
                return Render.SystemInformation.AppFolder;
            }
        }

        /// <summary>
        /// Returns the number of days left in the trial
        /// </summary>
        private static int GetCheckT()
        {
            DateTime Now = DateTime.Now;
            string TheData = null;

            // Get the dir name
            string TheOne = GetGlobalString("TL" + VersionExt);
            if (string.IsNullOrEmpty(TheOne) == true)
            {
                TheOne = "Apps";
                SetGlobalString("TL" + VersionExt, Tools.Mix(TheOne));
                SaveGlobal();
            }
            else
            {
                TheOne = Tools.UnMix(TheOne);
            }

            // Get the dir
            string FD = GetTDir();

            // Initialize if needed
            string ReadF = FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt";
            if (System.IO.File.Exists(ReadF) == true)
            {
                TheData = Tools.Load(FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt");
            }

            // Make sure the directory exists
            if (System.IO.Directory.Exists(FD + System.IO.Path.DirectorySeparatorChar + TheOne) == false)
            {
                System.IO.Directory.CreateDirectory(FD + System.IO.Path.DirectorySeparatorChar + TheOne);
            }

            // Get trial information from disk
            if (string.IsNullOrEmpty(TheData) == true)
            {
                TheData = Tools.DateToString(Now);
                TheData = TheData + '-' + TheData;
                Tools.Save(FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt", TheData);
            }
            string[] TIs = TheData.Split('-');
            if (TIs.Length != 2)
            {
                TheData = Tools.DateToString(new DateTime()) + '-' + Tools.DateToString(new DateTime());
                Tools.Save(FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt", TheData);
                throw new Exception("~TTamper");
            }
            DateTime One = Tools.StringToDateTime(TIs[0]).Date;
            DateTime Two = Tools.StringToDateTime(TIs[1]).Date;
            if (Two < One || Now < Two || Now < One)
            {
                TheData = Tools.DateToString(new DateTime()) + '-' + Tools.DateToString(new DateTime());
                Tools.Save(FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt", TheData);
                throw new Exception("~TTamper");
            }

            // Update the active times on disk
            TheData = Tools.DateToString(One) + '-' + Tools.DateToString(Now);
            Tools.Save(FD + System.IO.Path.DirectorySeparatorChar + TheOne + Path.DirectorySeparatorChar + "T" + VersionExt + ".txt", TheData);

            // Now compute
            int Left = (One.AddDays(TDur) - Now).Days;
            return Left;
        }

        /// <summary>
        /// Returns the about logo
        /// </summary>
        public static RenderImage Logo2
        {
            get { return MyLogo2; }
            set { MyLogo2 = value; }
        }

        /// <summary>
        /// Returns the splash logo
        /// </summary>
        public static RenderImage Logo
        {
            get { return MyLogo; }
            set { MyLogo = value; }
        }

        /// <summary>
        /// Returns the app icon
        /// </summary>
        public static ZalneMex.Render.RenderIcon Icon
        {
            get { return MyIcon; }
            set { MyIcon = value; }
        }

        /// <summary>
        /// Returns the standard dialog size for this package
        /// </summary>
        public static Size DialogSize
        {
            get { return new System.Drawing.Size(600, 425); }
        }

        /// <summary>
        /// Returns the package author
        /// </summary>
        public static string Author
        {
            get
            {
                string s = GetString("Author");
                // An empty author falls back to PCName.
                if (string.IsNullOrEmpty(s) == true) s = PCName;
                return s;
            }
            set { SetString("Author", value); }
        }

        /// <summary>
        /// Returns the PC name of the user
        /// </summary>
        public static string PCName
        {
            get
            {
                string s = GetString("PCName");
                if (string.IsNullOrEmpty(s) == true)
                {
                    if (Tools.IsRunningOnMac == true)
                    {
                        return Environment.UserName;
                    }
                    else
                    {
                        return Reg.ReadM64(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\RegisteredOwner");
                    }
                }
                return s;
            }
            set { SetString("PCName", value); }
        }

        /// <summary>
        /// Returns the PC name of the organization
        /// </summary>
        public static string PCOrganization
        {
            get
            {
                string s = GetString("PCOrganization");
                if (string.IsNullOrEmpty(s) == true)
                {
                    if (Tools.IsRunningOnMac == true)
                    {
                        return Environment.MachineName;
                    }
                    else
                    {
                        s = Reg.ReadM64(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\RegisteredOrganization");
                        // When no organization is registered, the Windows product name is used
                        // instead.
                        if (s == null || s.Length == 0) return Reg.ReadM64(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProductName");
                        else return s;
                    }
                }
                return s;
            }
            set { SetString("PCOrganization", value); }
        }

        /// <summary>
        /// Returns the license spec code in a candidate license key
        /// </summary>
        public static int HS(string NewLK)
        {
            int Check = -1;
            HC(NewLK, false, ref Check);
            return Check;
        }

        /// <summary>
        /// Returns true if the new license key is valid
        /// </summary>
        public static bool HC(string NewLK)
        {
            int Check = -1;
            return HC(NewLK, false, ref Check);
        }

        /// <summary>
        /// Returns true if the new license key is valid
        /// </summary>
        public static bool HC(string NewLK, bool AllowOld, ref int Spec)
        {
            // Keys are exactly 12 characters: ten encoded letters, then two check letters. Any
            // other length is rejected without tracking or delay.
            if (string.IsNullOrEmpty(NewLK) == false && NewLK.Length == 12)
            {
                // Decrypt the key to make sure it was issued from us correctly
                string CD = NewLK.Substring(10, 2);
                // The last check letter sets the shift, 'A' (65) giving 0 and 'B' giving 1. Each
                // of the first ten letters moves back by AE*AE plus seven per position and is
                // wrapped by adding 26.
                int AE = CD[1] - 65;
                string NM = "";
                int CC = 0;
                string NM64 = NewLK.Substring(0, 10);
                for (int i = 0; i < NM64.Length; i++)
                {
                    CC = NM64[i] - 65 - AE * AE - i * 7;
                    while (CC < 0)
                    {
                        CC += 26;
                    }
                    NM += ((char)(CC + 65)).ToString();
                }

                // Check the CD
                if (GetCD(NM) != CD)
                {
                    Tools.Track(Tools.PlatformCode + "BadCDKey," + NewLK);
                    // Every rejection waits 100 ms, and DoEvents keeps the window responsive
                    // during the wait.
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return false;
                }

                // Check the validity of the specs
                int Version = Convert.ToInt32(ToNum(NM.Substring(2, 2)));
                int SVersion = Convert.ToInt32(ToNum(NM.Substring(4, 1)));
                if (Version < 1 || Version > 14 || (AllowOld == false && SVersion != Tools.Version.Major))
                {
                    Tools.Track(Tools.PlatformCode + "BadKeyVersion," + NewLK);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return false;
                }

                // Valid, now produce the return values
                Spec = Version;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the new license key is valid
        /// </summary>
        public static bool HCO(string NewLK)
        {
            int Temp = -1;
            return HC(NewLK, true, ref Temp);
        }

        /// <summary>
        /// Converts a string to a number
        /// </summary>
        /// <returns></returns>
        private static long ToNum(string N)
        {
            long Mult = 1;
            long Total = 0;
            for (int i = N.Length - 1; i >= 0; i--)
            {
                // Base 26 with 'A' as 0, most significant letter first: "BC" gives 1*26 + 2 = 28.
                Total = Total + ((N[i] - 65) * Mult);
                Mult = Mult * 26;
            }
            return Total;
        }

        /// <summary>
        /// Returns true if active, also sets HOn
        /// </summary>
        public static bool HA
        {
            get
            {
                // Tools.HOn is set whether or not the key passes.
                bool St = HC(LK);
                Tools.HOn = true;
                return St;
            }
        }

        /// <summary>
        /// Returns the language code that this software was built in
        /// </summary>
        public static string LCode
        {
            get { return MyLCode; }
        }

        /// <summary>
        /// Returns the version extension
        /// </summary>
        private static string VersionExt
        {
            get
            {
                // Major version 1 or lower uses unsuffixed names ("T", "LicenseKey"). Version 3
                // uses "T3" and "LicenseKey3", so each major version keeps its own trial and key.
                if (Tools.Version.Major <= 1) return "";
                return Tools.Version.Major.ToString();
            }
        }

        /// <summary>
        /// Access to the license key (null if none)
        /// </summary>
        public static string LK
        {
            get
            {
                // The stored value unmixes to "key,machine id,version,spec", as written by SetLK.
                string LKF = GetGlobalString("LicenseKey" + VersionExt);
                if (string.IsNullOrEmpty(LKF) == true) return null;
                if (LKF[0] != 6)
                {
                    Tools.Track(Tools.PlatformCode + "BadMixKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    Render.SystemInformation.DoEvents();
                    return null;
                }
                string LKF2 = Tools.UnMix(LKF);
                if (string.IsNullOrEmpty(LKF2) == true) return null;
                string[] Parts = LKF2.Split(',');
                if (Parts.Length != 4)
                {
                    Tools.Track(Tools.PlatformCode + "BadKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
                if (string.IsNullOrEmpty(Parts[0]) == true || Parts[0].Length != 12)
                {
                    Tools.Track(Tools.PlatformCode + "BadLengthKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
                // The key counts only on the machine whose Windows id was stored with it. Reading
                // LK is also what fills LVersion and LSpec, so both stay 0 until LK is read with a
                // matching id and are reset to 0 on a mismatch.
                if (Parts[1] == Reg.ReadWindowsId())
                {
                    MyLVersion = Tools.ToInt(Parts[2]);
                    MyLSpec = Tools.ToInt(Parts[3]);
                    return Parts[0];
                }
                else
                {
                    Tools.Track(Tools.PlatformCode + "BadIdKey," + LKF);
                    MyLVersion = 0;
                    MyLSpec = 0;
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
            }
        }

        /// <summary>
        /// Access to the upgrade license key (null if none)
        /// </summary>
        public static string UpLK
        {
            get
            {
                string LKF = GetGlobalString("UpgradeKey" + VersionExt);
                if (string.IsNullOrEmpty(LKF) == true) return null;
                if (LKF[0] != 6)
                {
                    Tools.Track(Tools.PlatformCode + "BadMixUpKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    Render.SystemInformation.DoEvents();
                    return null;
                }
                string LKF2 = Tools.UnMix(LKF);
                if (string.IsNullOrEmpty(LKF2) == true) return null;
                string[] Parts = LKF2.Split(',');
                // Upgrade keys carry only the key and the machine id, so exactly two parts.
                if (Parts.Length != 2)
                {
                    Tools.Track(Tools.PlatformCode + "BadUpKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
                if (string.IsNullOrEmpty(Parts[0]) == true || Parts[0].Length != 12)
                {
                    Tools.Track(Tools.PlatformCode + "BadLengthUpKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
                if (Parts[1] == Reg.ReadWindowsId())
                {
                    return Parts[0];
                }
                else
                {
                    Tools.Track(Tools.PlatformCode + "BadIdUpKey," + LKF);
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the extra check digits for a string
        /// </summary>
        private static string GetCD(string Value)
        {
            int Sum = 0;
            for (int i = 0; i < Value.Length; i++)
            {
                Sum += (Value[i] - 65);
            }
            // The sum of letter values modulo 676, written as two base-26 letters. A sum of 30
            // gives "BE", and 700 wraps to 24, which gives "AY".
            return GetNum(Convert.ToInt64(Sum % 676), 2); // Last 2 chars, 26*26 values
        }

        /// <summary>
        /// Converts number to string
        /// </summary>
        private static string GetNum(long N, int L)
        {
            string RV = null;
            long Al = 0;
            // Builds digits from the lowest up. Zero produces no digit and is padded to "AA"
            // below, and a number needing more than L digits is not cut.
            while (N > 0)
            {
                Al = N / 26;
                RV = ((char)(65 + (N - (26 * Al)))).ToString() + RV;
                N = Al;
            }
            // Left-pads with 'A', the zero digit, up to length L.
            while (RV == null || RV.Length < L)
            {
                RV = "A" + RV;
            }
            return RV;
        }

        /// <summary>
        /// Sets the license key ("" if none)
        /// </summary>
        public static void SetLK(string K, int NewVersion, int NewSpec)
        {
            // Any value that is not exactly 12 characters clears the stored key. Nothing reaches
            // disk here, so SaveGlobal must follow.
            if (K == null || K.Length != 12)
            {
                SetGlobalString("LicenseKey" + VersionExt, null);
            }
            else
            {
                // Binds the key to this machine's Windows id, and LK rejects it under any other
                // id.
                SetGlobalString("LicenseKey" + VersionExt, Tools.Mix(K + "," + Reg.ReadWindowsId() + "," + NewVersion + "," + NewSpec));
            }
        }

        /// <summary>
        /// Sets the upgrade license key ("" if none)
        /// </summary>
        public static void SetUpLK(string K)
        {
            if (K == null || K.Length != 12)
            {
                SetGlobalString("UpgradeKey" + VersionExt, null);
            }
            else
            {
                // Same binding as SetLK, without version or spec; SaveGlobal must follow.
                SetGlobalString("UpgradeKey" + VersionExt, Tools.Mix(K + "," + Reg.ReadWindowsId()));
            }
        }

        /// <summary>
        /// Access to the licensed version (0 if none)
        /// </summary>
        public static int LVersion
        {
            get { return MyLVersion; }
        }

        /// <summary>
        /// Access to the license spec (0 if none)
        /// </summary>
        public static int LSpec
        {
            get { return MyLSpec; }
        }

        /// <summary>
        /// Returns the URL for checking for updates
        /// </summary>
        public static string UpdateUrl
        {
            get { return MyUpdateUrl; }
            set { MyUpdateUrl = value; }
        }

        /// <summary>
        /// Returns the recent directory, or the my documents folder
        /// </summary>
        public static string GetRecentDirectory()
        {
            string FN = GetString("Recent1");
            if (string.IsNullOrEmpty(FN) == true)
            {
                return Render.SystemInformation.MyDocumentsFolder;
            }
            else
            {
                // Recent1 holds the latest file, so its folder is offered.
                return Path.GetDirectoryName(FN);
            }
        }

        /// <summary>
        /// Adds a recent file to the top
        /// </summary>
        public static void AddRecent(string Filename)
        {
            if (string.IsNullOrEmpty(Filename) == false)
            {
                List<string> FilenList = new List<string>();
                string R = null;
                // Reads all ten slots and drops any that already hold Filename. Empty slots come
                // back as null and are kept, so order is preserved.
                for (int i = 0; i < 10; i++)
                {
                    R = GetString("Recent" + (i + 1));
                    if (R != Filename)
                    {
                        FilenList.Add(R);
                    }
                }
                // Insert
                FilenList.Insert(0, Filename);
                // Save
                for (int i = 0; i < 10; i++)
                {
                    // Writes back only the first ten entries, so when Filename is new the eleventh
                    // is dropped. A null entry removes its slot.
                    SetString("Recent" + (i + 1), FilenList[i]);
                }
            }
        }

        private static Dictionary<string, string> MyValues = new Dictionary<string, string>();
        private static Dictionary<string, string> MyGlobalValues = new Dictionary<string, string>();
        private static string MyName = null;
        private static string MyLCode = "CU";
        private static string MyUpdateUrl = null;
        private static int MyLVersion = 0;
        private static int MyLSpec = 0;
        /// <summary>
        /// Cleared after the first save-failure message.
        /// </summary>
        private static bool SaveWarning = true;
        /// <summary>
        /// Cleared when the global folder can't be used, as described at GlobalAppDirectory.
        /// </summary>
        private static bool AllowGlobalDir = true;
        private static RenderImage MyLogo2 = null;
        private static RenderImage MyLogo = null;
        private static RenderIcon MyIcon = null;
    }
}
