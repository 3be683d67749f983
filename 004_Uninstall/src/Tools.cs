/*
 * Static helpers used across the program: downloading text over HTTP, escaping text for URLs, XML
 * and attributes, lenient number parsing, saving a file, closing other running copies of a program
 * and deleting its Windows uninstall registry key. Every download goes through CreateWebRequest,
 * so the static Timeout, ContentType and cookie container apply to all requests. Track builds its
 * query with UrlEncode and sends it with DownloadText on a separate thread. All settings are
 * static fields, so a change made by one caller affects every later request.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using Uninstall.Languages;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

namespace Uninstall
{
    internal class Tools
    {
        /// <summary>
        /// Request timeout in milliseconds, applied to each request CreateWebRequest builds; POST
        /// requests in DownloadText replace it with 30000.
        /// </summary>
        public static int Timeout
        {
            get
            {
                return MyTimeout;
            }
            set
            {
                MyTimeout = value;
            }
        }

        /// <summary>
        /// One cookie container shared by every HTTP request, so cookies set by one response are
        /// sent with later requests.
        /// </summary>
        private static CookieContainer MyCookies = new CookieContainer();

        private static string MyContentType = "application/x-www-form-urlencoded";

        /// <summary>
        /// Content type sent with POST bodies; the default is form-urlencoded.
        /// </summary>
        public static string ContentType {
            get
            {
                return MyContentType;
            }
            set
            {
                MyContentType = value;
            }
        }

        /// <summary>
        /// Default of 120000 ms gives GET requests a two-minute timeout.
        /// </summary>
        private static int MyTimeout = 120000;

        /// <summary>
        /// Reads the version of the entry assembly, which is used in the user agent and in tracking
        /// calls.
        /// </summary>
        public static Version Version
        {
            get
            {
                Assembly A = System.Reflection.Assembly.GetEntryAssembly();
                AssemblyName AN = A.GetName();
                return AN.Version;
            }
        }

        /// <summary>
        /// Shorthand for a GET request with no body.
        /// </summary>
        public static string DownloadText(string Url)
        {
            return DownloadText(Url, "GET", null);
        }

        /// <summary>
        /// Every request uses the current Windows credentials; the HTTP-only settings below apply
        /// only when the URL yields an HttpWebRequest.
        /// </summary>
        public static WebRequest CreateWebRequest(string Url)
        {
            WebRequest WR = null;
            WR = WebRequest.Create(Url);
            WR.Timeout = Timeout;
            WR.UseDefaultCredentials = true;
            // Follows redirects, buffers the request body, opens a new connection per request and
            // attaches the shared cookie container.
            if (WR is HttpWebRequest)
            {
                ((HttpWebRequest)WR).AllowAutoRedirect = true;
                ((HttpWebRequest)WR).AllowWriteStreamBuffering = true;
                ((HttpWebRequest)WR).KeepAlive = false;
                ((HttpWebRequest)WR).CookieContainer = MyCookies;
                // Sends the current UI culture as Accept-Language and builds a user agent from the
                // software name, major and full version, OS version and CLR version.
                WR.Headers.Add("Accept-Language:" + CultureInfo.CurrentCulture.Name);
                ((HttpWebRequest)WR).UserAgent = SoftwareSettings.FullSoftwareName + " " + Version.Major + " (Zentro " + Version + "; " + Environment.OSVersion.ToString() + "; .NET CLR " + Environment.Version.ToString() + "; )";
            }
            return WR;
        }

        /// <summary>
        /// Sends the request, optionally with a body, and returns the whole response decoded as
        /// UTF-8. Method is compared without regard to case, and any value other than "post" leaves
        /// the request on its default method. PostData must not be null when posting, because it is
        /// encoded directly.
        /// </summary>
        public static string DownloadText(string Url, string Method, string PostData)
        {
            WebRequest WR = CreateWebRequest(Url);

            string Result = "";
            if (Method.ToLower() == "post")
            {
                // The body is encoded as ASCII, so characters outside ASCII should already be
                // escaped, for example with UrlEncode.
                System.Text.ASCIIEncoding Encoding = new System.Text.ASCIIEncoding();
                byte[] Data = Encoding.GetBytes(PostData);

                WR.Method = "POST";
                WR.ContentType = Tools.ContentType;
                WR.ContentLength = Data.Length;
                // POST requests get a fixed 30-second timeout that replaces the Timeout set in
                // CreateWebRequest.
                WR.Timeout = 30000;
                Stream NewStream = WR.GetRequestStream();
                NewStream.Write(Data, 0, Data.Length);
                NewStream.Close();
            }
            WebResponse WP = null;
            WP = WR.GetResponse();
            Stream S = WP.GetResponseStream();
            byte[] Buffer = new byte[128];
            int Bytes = 0;
            System.Text.Encoding Enc = System.Text.Encoding.UTF8;


            System.Text.StringBuilder SB = new StringBuilder();
            System.Text.Decoder Dec = Enc.GetDecoder();
            char[] Chars = new char[Enc.GetMaxCharCount(128)];
            // Each 128-byte block goes through one decoder, which keeps the bytes of a multi-byte
            // UTF-8 character split across blocks until the block that completes it.
            do
            {
                Bytes = S.Read(Buffer, 0, 128);
                int CharCount = Dec.GetChars(Buffer, 0, Bytes, Chars, 0, Bytes == 0);
                SB.Append(Chars, 0, CharCount);
            } while (Bytes > 0);
            Result = SB.ToString();
            S.Close();
            return Result;
        }

        /// <summary>
        /// Formats a value as two uppercase hex digits, first clamping it to 0..255. For example,
        /// 171 gives L=10 and R=11, so the result is "AB"; -5 gives "00" and 300 gives "FF".
        /// </summary>
        public static string IntToHex(int NewInt)
        {
            if (NewInt < 0) { NewInt = 0; }
            if (NewInt > 255) { NewInt = 255; }
            // L is the high nibble and R the low nibble.
            int L = NewInt / 16;
            int R = NewInt - L * 16;
            string Result = null;
            // Adding 48 maps 0..9 to '0'..'9', and adding 55 maps 10..15 to 'A'..'F'.
            if (L < 10)
            {
                Result = Result + (char)(L + 48);
            }
            else
            {
                Result = Result + (char)(L + 55);
            }
            if (R < 10)
            {
                Result = Result + (char)(R + 48);
            }
            else
            {
                Result = Result + (char)(R + 55);
            }
            return Result;
        }

        /// <summary>
        /// Percent-encodes every character except ASCII letters and digits, working on the UTF-8
        /// bytes of each char. A space becomes "%20", and 'é' (UTF-8 bytes C3 A9) becomes "%C3%A9".
        /// A null input gives an empty string.
        /// </summary>
        public static string UrlEncode(string Text)
        {
            if (Text == null) { return ""; }
            System.Text.StringBuilder SB = new StringBuilder();
            for (int I = 0; I < Text.Length; I++)
            {
                byte[] UDataBytes = System.Text.Encoding.UTF8.GetBytes(Text[I].ToString());
                // A single-byte result means an ASCII character, which is kept only if it is a
                // letter or digit.
                if (UDataBytes.Length == 1)
                {
                    if (Char.IsLetterOrDigit((char)UDataBytes[0]))
                    {
                        SB.Append((char)UDataBytes[0]);
                    }
                    else
                    {
                        SB.Append("%" + IntToHex(UDataBytes[0]));
                    }
                }
                else
                {
                    // A multi-byte character has every one of its bytes escaped.
                    for (int J = 0; J < UDataBytes.Length; J++)
                    {
                        SB.Append("%" + IntToHex(UDataBytes[J]));
                    }
                }
            }

            return SB.ToString();
        }

        /// <summary>
        /// Starts a background thread that reports the page name, and returns without waiting. On
        /// machines where IsDebugPC is true, nothing is sent.
        /// </summary>
        public static void Track(string NewPage)
        {
            if (IsDebugPC == false)
            {
                Thread NewThread = new Thread(new ParameterizedThreadStart(TSTrack));
                NewThread.Start(NewPage);
            }
        }

        /// <summary>
        /// Runs on the thread started by Track. Every exception is swallowed, so a failed report
        /// never reaches the caller or ends the process.
        /// </summary>
        private static void TSTrack(object NewPage)
        {
            try
            {
                string Page = "?S=" + SoftwareSettings.SoftwareName + "&T=" + (string)NewPage;
                // The query is capped at 300 characters, followed by "...", before it is encoded.
                if (Page.Length > 300)
                {
                    Page = Page.Substring(0, 300) + "...";
                }
                // The whole query is encoded as one value, so its own '?', '=' and '&' become %3F,
                // %3D and %26.
                string S = "http://www.zentro.example/XML.aspx?Task=Track&Page=" + UrlEncode(Page);
                S = S + "&Software=" + UrlEncode(SoftwareSettings.FullSoftwareName + " " + Version);
                DownloadText(S);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Escapes the five XML special characters as entities and writes control characters below
        /// 32 as numeric references, so a tab becomes "&amp;#9;". A null input returns null.
        /// </summary>
        public static string XmlEncode(string Text)
        {
            if (Text != null)
            {
                System.Text.StringBuilder SB = new StringBuilder();
                for (int I = 0; I < Text.Length; I++)
                {
                    switch (Text[I])
                    {
                        case '"':
                            SB.Append("&quot;");
                            break;
                        case '\'':
                            SB.Append("&apos;");
                            break;
                        case '&':
                            SB.Append("&amp;");
                            break;
                        case '<':
                            SB.Append("&lt;");
                            break;
                        case '>':
                            SB.Append("&gt;");
                            break;
                        // '=' falls through to the default branch and is copied unchanged.
                        case '=':
                        default:
                            if (Text[I] > 31)
                            {
                                SB.Append(Text[I]);
                            }
                            else
                            {
                                SB.Append("&#" + (int)Text[I] + ";");
                            }
                            break;
                            
                    }
                }
                return SB.ToString();
            }
            return null;
        }
        /// <summary>
        /// Parses a number by scanning from the right and ignoring characters other than digits,
        /// '.', ',' and '-'. For "12.5": '5' gives 5 (f=10), '.' divides to 0.5 and resets f to 1,
        /// then '2' and '1' add 2 and 10, giving 12.5. A '-' ends the scan and negates the value,
        /// so "-3" gives -3. Both '.' and ',' act as the decimal mark.
        /// </summary>
        public static double ToDouble(string Value)
        {
            double f = 1;
            double Result = 0.0;
            for (int i = Value.Length - 1; i >= 0; --i)
            {
                if (Char.IsDigit(Value[i]))
                {
                    Result += f * (Value[i] - '0');
                    f *= 10.0;
                }
                else if (Value[i] == '.' || Value[i] == ',')
                {
                    Result /= f;
                    f = 1;
                }
                else if (Value[i] == '-')
                {
                    // Digits to the left of the '-' are ignored.
                    return -(Result);
                }
            }
            return Result;
        }
        /// <summary>
        /// Returns the integer part of a number by scanning from the right; every character other
        /// than a digit or '.' is skipped, including '-'. For "12.5": '5' gives 5, '.' resets
        /// Result to 0, then '2' and '1' give 12.
        /// </summary>
        public static int ToInt(string Value)
        {
            int Result = 0;
            int f = 1;
            for (int i = Value.Length - 1; i > -1; i--)
            {
                int x = (int)Value[i];
                // 48..57 are the character codes of '0'..'9'.
                if (x > 47 && x < 58)
                {
                    Result += f * (x - 48);
                    f *= 10;
                }
                else if (x == 46)
                {
                    // A '.' throws away the digits already read, which were the fraction.
                    Result = 0;
                    f = 1;
                }
            }
            return Result;
        }


        /// <summary>
        /// Writes Source plus a line break, replacing any existing file, in StreamWriter's default
        /// UTF-8 encoding.
        /// </summary>
        public static void Save(string FileName, string Source)
        {
            StreamWriter SR = new StreamWriter(FileName);
            SR.WriteLine(Source);
            SR.Close();
        }

        /// <summary>
        /// Like XmlEncode but for attribute values: apostrophes are left as they are and
        /// backslashes are doubled. A null input returns null.
        /// </summary>
        public static string AttEncode(string Text)
        {
            if (Text != null)
            {
                System.Text.StringBuilder SB = new StringBuilder();
                for (int I = 0; I < Text.Length; I++)
                {
                    switch (Text[I])
                    {
                        case '"':
                            SB.Append("&quot;");
                            break;
                        case '&':
                            SB.Append("&amp;");
                            break;
                        case '<':
                            SB.Append("&lt;");
                            break;
                        case '>':
                            SB.Append("&gt;");
                            break;
                        case '\\':
                            SB.Append("\\\\");
                            break;
                        case '=':
                        default:
                            if (Text[I] > 31)
                            {
                                SB.Append(Text[I]);
                            }
                            else
                            {
                                SB.Append("&#" + (int)Text[I] + ";");
                            }
                            break;
                    }
                }
                return SB.ToString();
            }
            return null;
        }

        /// <summary>
        /// True only when the machine name equals one of two fixed names; Track sends nothing on
        /// those machines.
        /// </summary>
        public static bool IsDebugPC
        {
            get
            {
                return ( Environment.MachineName == "WORKSTATION-A" || Environment.MachineName == "WORKSTATION-B");
            }
        }

        /// <summary>
        /// Closes every other running process whose executable file name starts with Name and ends
        /// in ".exe", leaving out ".vshost.exe" hosts and this process. For each match, the loop
        /// asks the main window to close, waits one second and shows a localized warning, repeating
        /// until the process exits. The call therefore blocks until the user closes each match.
        /// </summary>
        public static void CloseApp(string Name)
        {
            try
            {
                Process[] PArray = Process.GetProcesses();
                string R = null;
                int CurrentId = Process.GetCurrentProcess().Id;
                for (int I = 0; I < PArray.Length; I++)
                {
                    try
                    {
                        // Reading MainModule can throw for processes this one cannot inspect; the
                        // inner catch skips that process and moves on to the next.
                        R = System.IO.Path.GetFileName(PArray[I].MainModule.FileName);
                        if (R.StartsWith(Name) && R.EndsWith(".exe") && !R.EndsWith(".vshost.exe") && PArray[I].Id != CurrentId)
                        {
                            while (!PArray[I].HasExited)
                            {
                                PArray[I].CloseMainWindow();
                                PArray[I].WaitForExit(1000);
                                if (!PArray[I].HasExited)
                                {
                                    MessageBox.Show(Lang.Get("WaitingProcess", PArray[I].ProcessName), Lang.Get("Waiting"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }
                    }
                    catch { };
                }
            }
            catch { };
        }

        /// <summary>
        /// Deletes Product's entry under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall
        /// in the 64-bit registry view. RegDeleteKeyEx reports failure through its return code,
        /// which is discarded, so a missing key or denied access ends silently.
        /// </summary>
        public static void RemoveReg(string Product)
        {
            uint HKEY_LOCAL_MACHINE = 0x80000002;
            string KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + Product;
            try
            {
                // RegDeleteKeyEx removes only a key with no subkeys.
                RegDeleteKeyEx((UIntPtr)HKEY_LOCAL_MACHINE, KEY, KEY_WOW64_64KEY | KEY_QUERY_VALUE | KEY_ALL_ACCESS, 0);
            }
            catch { }
          
        }    

        /// <summary>
        /// Registry access flags passed as samDesired; KEY_WOW64_64KEY selects the 64-bit view even
        /// from a 32-bit process.
        /// </summary>
        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_WOW64_64KEY = 0x0100;
        private const int KEY_ALL_ACCESS = 0x3f;

        /// <summary>
        /// Unicode import of the Win32 registry delete call; the result is a Win32 error code, with
        /// 0 meaning success.
        /// </summary>
        [DllImportAttribute("advapi32.dll", EntryPoint = "RegDeleteKeyEx", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint RegDeleteKeyEx(
            UIntPtr hKey,
            string lpKeyName,
            int samDesired,
            int Reserved);
    }
}
