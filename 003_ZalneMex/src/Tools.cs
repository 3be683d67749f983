/*
 * Static helpers shared across the program: text, number and date conversion, encoders for URLs
 * and markup, color parsing and formatting, geometry for arcs, angles and hit-testing, file I/O,
 * and HTTP access. HTTP requests are built by CreateWebRequest, which applies the proxy,
 * credential and cookie settings. DownloadText sends a request and decodes the reply, and it makes
 * callers wait on the DownloadBusy and HadResponse flags. Track and Feedback send their reports
 * through DownloadText. ActiveControl holds the focused control and raises OnFocusChanged when it
 * changes. IsVersion4, IsDebugPC, the font lists and the US culture are computed on first use and
 * cached in static fields.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Drawing.Text;
using ZalneMex.Languages;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Reflection;
using ZalneMex.Render;
using ZalneMex.Forms;
using ZalneMex.Utilities;
using System.Diagnostics.CodeAnalysis;
using ZalneMex.CustomValues;

namespace ZalneMex
{
	//*********************************************************************//
	//* The Tools class is storage for static data and                    *//
	//* helpful functions that can be accesed from anywhere at any time.  *//
	//*********************************************************************//
	[SuppressMessage("Microsoft.Maintainability", "CA1506")] // Avoid calling excessively classes

	public class Tools
	{
		#region VARIABLES
		/// <summary>
		/// Any Unix platform counts here, not only PlatformID.MacOSX, so the Mac code paths also
		/// run on other Unix-like systems.
		/// </summary>
		public static bool IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
		/// <summary>
		/// Three-state cache for IsVersion4, so the version check runs only once.
		/// </summary>
		private static int MyIsVersion4 = 0; // 1 true, -1 false, 0 unknown
		
		/// <summary>
		/// A fixed culture for StringToLower and StringToUpper, so case mapping does not change
		/// with the user's culture settings.
		/// </summary>
		private static CultureInfo CI = new CultureInfo("en");

		public static bool FileManagerChecking = false;

		public static bool HOn = false;
		public static bool FileManagerMonitoring = false;

		private static string MyContentType = "application/x-www-form-urlencoded";
		private static int MyTimeout = 30000;

		private static string[] MyFontList = null;
		private static string[] MyWebSafeFontList = null;
		private static CookieContainer MyCookies = new CookieContainer();
		/// <summary>
		/// Seeded with the current second, so there are only 60 possible seeds and two instances
		/// started in the same second produce the same sequence.
		/// </summary>
		public static Random Rnd = new Random(DateTime.Now.Second);

		private const int SEM_FAILCRITICALERRORS = 1;

		/// <summary>
		/// Set while DownloadText is reading a reply; other callers of DownloadText wait in a loop
		/// while it is set.
		/// </summary>
		private static bool DownloadBusy = false;
		/// <summary>
		/// Set after the first completed download. From then on the wait loops in DownloadText no
		/// longer block, even while DownloadBusy is set.
		/// </summary>
		private static bool HadResponse = false;

		private static RenderControl MyActiveControl = null;
		private static RenderControl MyActivePopupControl = null;
		/// <summary>
		/// Three-state cache for IsDebugPC, filled on the first read.
		/// </summary>
		private static int MyIsDebugPC = 0;// 1 yes,-1 no, 0 not set yet
		#endregion

		#region FUNCTIONS
		[DllImport("kernel32.dll")]
		static extern int SetErrorMode(int uMode);
		/// <summary>
		/// Backing delegate for OnFocusChanged; the ActiveControl setter invokes it.
		/// </summary>
		private static VEmpty fc;
		public static event VEmpty OnFocusChanged
		{
			add
			{
				// Lock-free add: the new combined delegate is built from a snapshot, and
				// CompareExchange stores it only if fc still equals that snapshot. Otherwise the
				// loop retries with the value another thread stored, so handlers added at the same
				// time are not lost.
				VEmpty a = fc;
				VEmpty b;
				do
				{
					b = a;
					VEmpty c = (VEmpty)Delegate.Combine(b, value);
					a = Interlocked.CompareExchange<VEmpty>(ref fc, c, b);
				}
				while(a != b);
			}
			remove
			{
				// Same compare-and-swap retry as in add, but it removes the handler from the
				// snapshot.
				VEmpty a = fc;
				VEmpty b;
				do
				{
					b = a;
					VEmpty c = (VEmpty)Delegate.Remove(b,value);
					a = Interlocked.CompareExchange<VEmpty>(ref fc, c, b);
				}
				while(a != b);
			}
		}


		public static string PlatformCode
		{
			get
			{
				// The result is the platform prefix plus the entry assembly's major version, e.g.
				// a major version of 4 on Windows gives "Win4".
				if(Tools.IsRunningOnMac)
				{
					return "Mac" + Tools.Version.Major;
				}
				else
				{
					return "Win" + Tools.Version.Major;
				}
			}

		}


		public static bool HasVideoPlayer
		{
			get
			{
				return true;
			}

		}


		#region VERSIONS
		public static bool IsVersion4
		{
			get
			{
				// Computed on the first read only; a debug machine counts as version 4 whatever
				// the assembly version is.
				if (MyIsVersion4 == 0)
				{
					if (Tools.Version.Major >= 4 || Tools.IsDebugPC)
					{
						MyIsVersion4 = 1;
					}
					else
					{
						MyIsVersion4 = -1;
					}
				}
				return MyIsVersion4 == 1;
			}
		}
		#endregion

		#region BASIC
		public static void DeleteDirectory(string Dir)
		{
			// Depth-first: subdirectories and files are removed first, because Directory.Delete
			// without the recursive flag requires an empty directory.
			foreach (string Subdir in Directory.GetDirectories(Dir))
			{
				DeleteDirectory(Subdir);
			}

			foreach (string file in Directory.GetFiles(Dir))
			{
				File.Delete(file);
			}

			Directory.Delete(Dir);
		}

		public static void WriteLine(object Text)
		{
			Console.WriteLine(Text);
		}

		public static string StringToLower(string Value)
		{
			// Null and empty values are returned unchanged instead of throwing.
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}

			return Value.ToLower(CI);
		}

		public static string StringToUpper(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}

			return Value.ToUpper(CI);
		}


		/// <summary>
		/// Case-insensitive bubble sort done in place: the array passed in is reordered and
		/// returned as the same array. Passes repeat until one pass makes no swap. Arrays with zero
		/// or one element return at once, and a null array throws.
		/// </summary>
		public static string[] Sort(string[] Values)
		{
			string Temp;
			bool Sorting = false;
			do
			{
				Sorting = false;
				for (int i = 0; i < Values.Length - 1; i++)
				{
					if (string.Compare(Values[i], Values[i + 1], true) > 0) // ignoring case
					{
						Temp = Values[i];
						Values[i] = Values[i + 1];
						Values[i + 1] = Temp;
						Sorting = true;
					}
				}
			} while (Sorting);

			return Values;
		}

		public static string BytesToMeg(long Bytes)
		{
			// The thresholds are powers of 1024, and the value is shown with one decimal place.
			// For example, 1536 bytes gives 1.5 followed by the localized "Kilobytes" word. Values
			// under 1024 are printed as a whole number with "Bytes".
			float Value = Bytes;

			if (Value < (1024))
			{
				return Value + " " + Lang.Get("Bytes");
			}
			else if (Value < (1024 * 1024))
			{
				return string.Format("{0:F1}", (Value / ((float)1024))) + " " + Lang.Get("Kilobytes");
			}
			else if (Value < (1024 * 1024) * 1024)
			{
				return string.Format("{0:F1}", (Value / ((float)(1024 * 1024)))) + " " + Lang.Get("Megabytes");
			}
			else
			{
				return string.Format("{0:F1}", (Value / ((float)1024 * 1024 * 1024))) + " " + Lang.Get("Gigabytes");
			}
		}
		#endregion

		#region APPEARENCE
		public static int VScrollWidth
		{
			get
			{
				// On the Mac path the system scrollbar size is scaled to three quarters using
				// integer division, so 16 becomes 12 and 17 also becomes 12.
				if (IsRunningOnMac)
				{
					return ((SystemInformation.VerticalScrollBarWidth * 3) / 4);
				}
				else
				{
					return SystemInformation.VerticalScrollBarWidth;
				}

			}
		}

		public static int HScrollHeight
		{
			get
			{
				if (IsRunningOnMac)
				{
					return ((SystemInformation.HorizontalScrollBarHeight * 3) / 4);
				}
				else
				{
					return SystemInformation.HorizontalScrollBarHeight;
				}
			}
		}
		#endregion

		#region GEOMETRY
		/// <summary>
		/// Fits a circular arc through A and B. The arc angle q is pi*|Adjust|/100, so an Adjust of
		/// 100 gives a half circle. h is the distance from the chord midpoint to the center,
		/// (l/2)/tan(q/2), and Radius is (l/2)/sin(q/2). Trace for A(0,0), B(2,0), Adjust 50:
		/// q=pi/2, h=1, Radius about 1.414, Center (1,1), StartAngle 225 and SweepAngle 90, so the
		/// arc starts at A and ends at B. The sign of Adjust picks the side the center lies on.
		/// </summary>
		public static CurveDetails GetCurve(double AX, double AY, double BX, double BY, double Adjust)
		{
			CurveDetails Details=new CurveDetails();

			double Angle = GetAngleRad(AX, AY, BX, BY);
			double l = Math.Sqrt((BX - AX) * (BX - AX) + (BY - AY) * (BY - AY));
			double q = Math.PI * (Math.Abs(Adjust) / 100.0);
			double tq = Math.Tan(q * 0.5);
			double sq = Math.Sin(q * 0.5);

			double h=0.0;
			// When Adjust is 0, both tan and sin are 0, so h and Radius stay 0 instead of dividing
			// by zero.
			if (tq != 0.0)
			{
					h = ((l * 0.5) / tq);
			}
			
			Details.Radius = 0.0;
			if (sq != 0.0)
				{
					Details.Radius = ((l * 0.5) / sq);
				}

			PointD C = new PointD((BX + AX) * 0.5, ( BY + AY) * 0.5);
			double AngleAdjust = Math.PI/2.0;
			if (Adjust < 0)
			{
				AngleAdjust = -AngleAdjust;
			}

			Details.Center.X = C.X + h * Math.Cos(Angle + AngleAdjust);
			Details.Center.Y = C.Y + h * Math.Sin(Angle + AngleAdjust);

			double R = (Angle - AngleAdjust) - (q * 0.5);
			Details.StartAngle = (float)(R/Math.PI*180.0);
			Details.SweepAngle=(float)(q/Math.PI*180.0);
			// For a negative Adjust the arc is drawn from the other end: the start moves by the
			// sweep and the sweep reverses, so the arc still joins A and B.
			if (Adjust < 0)
			{
				Details.StartAngle += Details.SweepAngle;
				Details.SweepAngle = -Details.SweepAngle;
			}

			return Details;

		}
		/// <summary>
		/// Returns the signed perpendicular distance from (X,Y) to the infinite line through LA and
		/// LB. It divides the cross product of the two offsets by the length of LA to LB. For
		/// example, LA (0,0), LB (10,0) and point (3,4) give -40/10 = -4. The sign shows the side
		/// of the line. When LA equals LB the result is 0.
		/// </summary>
		public static double GetDistToLine(float X, float Y, PointF LA, PointF LB)
		{
			float d1x = X - LA.X;
			float d1y = Y - LA.Y;

			float d2x = LB.X - LA.X;
			float d2y = LB.Y - LA.Y;

			float n = d2x * d2x + d2y * d2y;
			if (n <= 0.0f)
			{
				return 0.0;
			}

			return (d1x * d2y - d2x * d1y) / Math.Sqrt(n);


		}

		public static RenderCursor GetAngleCursor(double Ang)
		{
			// The angle is first wrapped into [0, 360), e.g. -30 becomes 330.
			while (Ang < 0)
				Ang += 360.0;

			while (Ang >= 360)
				Ang -= 360.0;

			// Four 45-degree sectors, each 22.5 degrees to either side of the axes and diagonals,
			// choose the resize cursor. For example, 30 degrees gives SizeNWSE, 100 degrees gives
			// SizeNS, and 350 degrees gives SizeWE. Opposite directions share a cursor.
			double AddDeg = 22.5;
			if (Ang > 360.0 - AddDeg || Ang <= AddDeg || (Ang > 180 - AddDeg && Ang <= 180 + AddDeg))
			{
				return RenderCursor.SizeWE;
			}
			else
				if ((Ang > AddDeg && Ang <= 90 - AddDeg) || (Ang > 180 + AddDeg && Ang <= 270 - AddDeg))
				{
					return RenderCursor.SizeNWSE;
				}
				else
					if ((Ang > 90 - AddDeg && Ang <= 90 + AddDeg) || (Ang > 270 - AddDeg && Ang <= 270 + AddDeg))
					{
						return RenderCursor.SizeNS;
					}
					else
					{
						return RenderCursor.SizeNESW;
					}

		}



		public static double GetAngle(double X1, double Y1, double X2, double Y2)
		{

			double Value;

			// The arctangent of the slope only covers -90 to 90 degrees, so the branches below add
			// 180 or 360 to fix the quadrant. The constant converts radians to degrees. Examples
			// from (0,0): to (1,1) gives 45, to (-1,1) gives 135, to (1,-1) gives 315, and to
			// (1,0) gives 360 rather than 0.
			Value = Math.Atan(((Y2 - Y1) / (X2 - X1)));

			Value *= 57.29577951308232;

			if (X2 < X1)
			{
				Value = 180.0 + Value;
			}
			else if (Y2 <= Y1)
			{
				Value = 360.0 + Value;
			}

			return Value;
		}

		public static double GetAngleRad(double X1, double Y1, double X2, double Y2)
		{

			double Value;

			// Same quadrant correction as GetAngle, but in radians; GetCurve uses it for the chord
			// direction.
			Value = Math.Atan(((Y2 - Y1) / (X2 - X1)));

			if (X2 < X1)
			{
				Value = Math.PI + Value;
			}
			else if (Y2 <= Y1)
			{
				Value = 2.0 * Math.PI + Value;
			}

			return Value;
		}


		public static RenderControl ActiveControl
		{
			get
			{
				return Tools.MyActiveControl;
			}
			set
			{
				// Only a real change does anything: the old control is blurred before the new one
				// is stored, and then OnFocusChanged subscribers run. Assigning the same control
				// again fires nothing.
				if (Tools.MyActiveControl != value)
				{
					if (Tools.MyActiveControl != null)
					{
						Tools.MyActiveControl.Blur();
					}
					Tools.MyActiveControl = value;
					if (fc != null)
						fc();
				}
			}
		}

		public static RenderControl ActivePopupControl
		{
			get
			{
				return Tools.MyActivePopupControl;
			}
			set
			{
				// Same blur-on-change rule as ActiveControl, but no event is raised.
				if (Tools.MyActivePopupControl != value)
				{
					if (Tools.MyActivePopupControl != null)
					{
						Tools.MyActivePopupControl.Blur();
					}
					Tools.MyActivePopupControl = value;
				}
			}
		}

		/// <summary>
		/// Hit-tests the screen cursor position against the form's controls and their descendants,
		/// and returns the deepest selectable control found. Controls are tested in collection
		/// order. A later match replaces an earlier one, and a deeper selectable match from
		/// FindOver replaces its parent.
		/// </summary>
		public static RenderControl FindOverControl(RenderForm F)
		{
			Point P = SystemInformation.CursorPosition;
			Rectangle Rect;
			RenderControl RetVar = null;

			for (int i = 0; i < F.Controls.Count; i++)
			{
				RenderControl C = F.Controls[i];
				Rect = C.RectangleToScreen(new Rectangle(0, 0, C.Width, C.Height));

				if (Rect.Contains(P))
				{
					if (C.Selectable)
					{
						RetVar = C;
					}

					// A hit on a control with no children ends the scan, so siblings after it in
					// the collection are not tested.
					if (C.Controls.Count == 0)
					{
						break;
					}

					RenderControl LastControl = FindOver(C, P);
					if (LastControl != null)
					{
						RetVar = LastControl;
					}
				}
			}

			return RetVar;
		}

		/// <summary>
		/// Recursive step of FindOverControl with the same rules; it returns null when no
		/// selectable control under P is found at this level or below.
		/// </summary>
		private static RenderControl FindOver(RenderControl Parent, Point P)
		{
			Rectangle Rect;
			RenderControl RetVar = null;

			for (int i = 0; i < Parent.Controls.Count; i++)
			{
				RenderControl C = Parent.Controls[i];
				Rect = C.RectangleToScreen(new Rectangle(0, 0, C.Width, C.Height));

				if (Rect.Contains(P))
				{
					if (C.Selectable)
					{
						RetVar = C;
					}

					if (C.Controls.Count == 0)
					{
						break;
					}

					RenderControl LastControl = FindOver(C, P);
					if (LastControl != null)
					{
						RetVar = LastControl;
					}
				}
			}
			return RetVar;
		}

		#endregion

		#region IS BETA
		public static bool IsBeta
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region IS DEBUG
		public static bool IsDebugPC
		{
			get
			{
				// The machine name is compared once against a fixed list and the answer is cached,
				// so later reads are just a field comparison.
				if (MyIsDebugPC == 0)
				{
					if (System.Environment.MachineName == "devbox-mac.example" || 
						System.Environment.MachineName == "DEVBOX-PC" ||
						System.Environment.MachineName == "DEVBOX-PC2" ||
						System.Environment.MachineName == "DEVBOX")
					{
						MyIsDebugPC = 1;
					}
					else
					{
						MyIsDebugPC = -1;
					}
				}
				return MyIsDebugPC == 1;
			}
		}
		#endregion

		#region TRACK
		public static void Track(string NewPage)
		{
			// Tracking is skipped on debug machines. On other machines the request runs on a
			// separate thread through SafeThread, so the caller does not wait on the network.
			if (!IsDebugPC)
			{
				SafeThread.Start(TSTrack, NewPage);
			}
		}

		/// <summary>
		/// Builds the page and software query from SoftwareSettings and the entry assembly version,
		/// URL-encodes it, and fetches it with DownloadText. The reply is ignored, and every
		/// failure is swallowed.
		/// </summary>
		public static void TSTrack(object NewPage)
		{
			try
			{
				string Url = "?S=" + SoftwareSettings.SoftwareName + "&T=" + (string)(NewPage);

				string URL1 = "http://www.studio.example/XML.aspx?Task=Track&Page=" + Tools.UrlEncode(Url);
				string URL2 = URL1;

				URL2 += "&Software=" + Tools.UrlEncode(SoftwareSettings.FullSoftwareName + " " + Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build);
				Tools.DownloadText(URL2);
			}
			catch { }
		}

		#endregion



		#region RESTART
		public static void Restart()
		{
			Tools.WriteLine("Start");
			try
			{
				// Starts a new instance of the executable and then kills the current process. If
				// starting the new instance throws, the kill is not reached and the current
				// process keeps running.
				ProcessStartInfo StartInfo = new ProcessStartInfo(SystemInformation.ExecutablePath);
				StartInfo.UseShellExecute=true;
				Process.Start(StartInfo);
				Process.GetCurrentProcess().Kill();
			}
			catch { }
		}
		#endregion

		#region TURNOFFCRITICALERRORS
		public static void TurnOffCriticalErrors()
		{
			// SetErrorMode is a Windows kernel32 call, so it is only made when not running on a
			// Unix platform.
			if (!Tools.IsRunningOnMac)
			{
				Tools.SafeTurnOffCriticalErrors();
			}
		}

		/// <exception cref="SecurityException">UnmanagedCode, ie. this only works when marked as fully trusted FullTrust</exception>
		private static void SafeTurnOffCriticalErrors()
		{
			// With SEM_FAILCRITICALERRORS, Windows does not show its critical-error dialogs and
			// returns the error to the process instead.
			Tools.SetErrorMode(SEM_FAILCRITICALERRORS);
		}
		#endregion

		#region COLOR FUNCTIONS
		/// <summary>
		/// Scales a component and clamps it to the 0..255 byte range after truncation. For example,
		/// 0.5 * 300 gives 150, 2 * 200 gives 255, and -0.1 * 10 gives 0.
		/// </summary>
		public static int GetArgbPart(double Value, double Multiply)
		{
			int RetVar = (int)(Value * Multiply);
			if (RetVar < 0)
			{
				RetVar = 0;
			}
			else if (RetVar > 255)
			{
				RetVar = 255;
			}

			return RetVar;
		}
		#endregion

		#region GET FONTS
		/// <summary>
		/// Fixed list built on the first call; later calls return the same array instance, so
		/// changes callers make to it persist.
		/// </summary>
		public static string[] GetWebSafeFontList()
		{
			if (Tools.MyWebSafeFontList == null)
			{
				Tools.MyWebSafeFontList = new string[] {"Arial", "ArialBlack", "ComicSans", "CourierNew", "Impact", "LucidaConsole", "LucidaSans", "Palatino", "Tahoma", "Verdana", "SansSerif","Serif"  };
			}
			return Tools.MyWebSafeFontList;
		}

		/// <summary>
		/// The installed font family names are read once and cached. Fonts installed later do not
		/// appear until the process restarts.
		/// </summary>
		public static string[] GetFontList()
		{
			if (Tools.MyFontList == null)
			{
				FontFamily[] Ff =(FontFamily[])FontFamily.Families;
				Tools.MyFontList = new string[Ff.Length];
				for (int i = 0; i < Ff.Length; i++)
				{
					Tools.MyFontList[i] = Ff[i].Name;
				}
			}
			return Tools.MyFontList;
		}

		#endregion

		#region ADD SPACES TO NAME
		/// <summary>
		/// Inserts a space before every uppercase letter except the first character. For example,
		/// "BackColor" becomes "Back Color", and "ABC" becomes "A B C".
		/// </summary>
		public static string AddSpacesToName(string Name)
		{
			if (string.IsNullOrEmpty(Name))
			{
				return Name;
			}

			System.Text.StringBuilder Temp = new System.Text.StringBuilder();
			for (int i = 0; i < Name.Length; i++)
			{
				if (i > 0 && char.IsUpper(Name[i]))
				{
					Temp.Append(' ');
				}
				Temp.Append(Name[i]);
			}
			return Temp.ToString();
		}
		#endregion

		#region FEEDBACK
		/// <summary>
		/// Sends the message in the query string together with the account and the software
		/// version. A send is reported to Track as "FeedbackSent" or "FeedbackFailed". On failure,
		/// the exception message is shown to the user and false is returned instead of throwing.
		/// </summary>
		public static bool Feedback(RenderForm Parent, string NewMessage)
		{
			bool RetVar;

			try
			{
				string URL = "http://www.studio.example/XML.aspx?Task=Feedback&Message=" + Tools.UrlEncode(NewMessage);

				if (SoftwareSettings.HA)
				{
					URL += "&Account=" + SoftwareSettings.LK;
				}
				else
				{
					URL += "&Account=Unknown";
				}

				URL += "&Software=" + SoftwareSettings.SoftwareName + " " + Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build;
				Tools.DownloadText(URL);
				Tools.Track("FeedbackSent");
				RetVar = true;
			}
			catch (Exception Exc)
			{
				Tools.Track("FeedbackFailed");

				MessageForm.Show(Parent, Lang.Get("ErrorFeedback") + "\r\n\r\n" + Exc.Message, Lang.Get("Feedback"), "Feedback", MessageBoxButtons.OK);
				RetVar = false;
			}
			return RetVar;
		}

		/// <summary>
		/// Like the other overload, but the details are sent as a form-encoded POST body of the
		/// shape Details=&lt;encoded&gt;. When the details are null, an empty body is posted.
		/// </summary>
		public static bool Feedback(RenderForm Parent, string NewMessage,string NewDetails)
		{
			bool RetVar;

			if (NewDetails != null)
			{
				NewDetails = "Details=" + Tools.UrlEncode(NewDetails);
			}

			try
			{
				string URL1 = "http://www.studio.example/XML.aspx?Task=Feedback&Message=" + Tools.UrlEncode(NewMessage);

				if (SoftwareSettings.HA)
				{
					URL1 += "&Account=" + SoftwareSettings.LK;
				}
				else
				{
					URL1 += "&Account=Unknown";
				}

				URL1 += "&Software=" + SoftwareSettings.SoftwareName + " " + Tools.Version.Major + "." + Tools.Version.Minor + "." + Tools.Version.Build;
				Tools.DownloadText(URL1,"POST",NewDetails ?? "");
				Tools.Track("FeedbackSent");
				RetVar = true;
			}
			catch (Exception Exc)
			{
				Tools.Track("FeedbackFailed");

				MessageForm.Show(Parent, Lang.Get("ErrorFeedback") + "\r\n\r\n" + Exc.Message, Lang.Get("Feedback"), "Feedback", MessageBoxButtons.OK);
				RetVar = false;
			}
			return RetVar;
		}

		#endregion

		#region URL ENCODE
		///<summary>Encodes a string to be sent in a URL.</summary>
		public static string UrlEncode(string Text)
		{
			// Each character is encoded on its own as UTF-8. Single-byte letters and digits pass
			// through, and every other byte becomes %XX in uppercase hex. For example, "a b"
			// becomes "a%20b", and "é" becomes "%C3%A9". Null gives an empty string.
			if (Text == null)
			{
				return "";
			}
			StringBuilder SB = new StringBuilder();
			byte[] Bytes;

			for (int i = 0; i < Text.Length; i++)
			{
				Bytes = System.Text.Encoding.UTF8.GetBytes(Text[i].ToString());
				if (Bytes.Length == 1)
				{
					if (char.IsLetterOrDigit((char)Bytes[0]))
					{
						SB.Append((char)Bytes[0]);
					}
					else
					{
						SB.Append("%" + IntToHex((int)Bytes[0]));
					}
				}
				else
				{
					for (int e = 0; e < Bytes.Length; e++)
					{
						SB.Append("%" + IntToHex((int)Bytes[e]));
					}
				}
			}
			return SB.ToString();
		}
		#endregion

		#region OPEN WEB BROWSER
		/// <summary>
		/// The URL is handed to the operating system to open. Any failure is shown as a localized
		/// message instead of being thrown.
		/// </summary>
		public static void OpenWebBrowser(Uri NewUrl)
		{
			try
			{

				Process.Start(NewUrl.ToString());
			}
			catch
			{
				MessageForm.Show(Lang.Get("ErrorOpenUrl", NewUrl.ToString()), Lang.Get("OpenUrl"), "Error", MessageBoxButtons.OK);
			}

		}
		#endregion

		#region DATE TIME TO STRING
		public static string DateTimeToString(DateTime DT)
		{
			// Fixed layout of year.month.day hour:minute:second with zero padding, independent of
			// culture. StringToDateTime reads the same layout back.
			return (string.Format("{0:0000}", DT.Year) + "."
				+ string.Format("{0:00}", DT.Month) + "."
				+ string.Format("{0:00}", DT.Day) + " "
				+ string.Format("{0:00}", DT.Hour) + ":"
				+ string.Format("{0:00}", DT.Minute) + ":"
				+ string.Format("{0:00}", DT.Second));
		}
		#endregion

		#region STRING TO DATE TIME
		public static DateTime StringToDateTime(string DT)
		{
			int Year = 1, Month = 1, Day = 1, Hour = 0, Minute = 0, Second = 0;

			int Pos;
			string[] StringParts;
			string Left, Right;
			string[] DateParts, TimeParts;

			try
			{

				// Without a space, the text is a time alone if it contains a colon, otherwise a
				// date alone. Missing parts keep their defaults of year 1, month 1, day 1 and time
				// 0. For example, "12:30" gives 12:30:00 on the first day of year 1.
				Pos = DT.IndexOf(' ');
				if (Pos == -1)
				{
					Pos = DT.IndexOf(':');
					if (Pos >= 0)
					{
						StringParts = DT.Split(new char[] { ':' });
						if (StringParts.Length > 0)
						{
							Hour = Tools.ToInt(StringParts[0]);
						}
						if (StringParts.Length > 1)
						{
							Minute = Tools.ToInt(StringParts[1]);
						}
						if (StringParts.Length > 2)
						{
							Second = Tools.ToInt(StringParts[2]);
						}
					}
					else
					{
						StringParts = DT.Split(new char[] { '.' });
						if (StringParts.Length > 0)
						{
							Year = Tools.ToInt(StringParts[0]);
						}
						if (StringParts.Length > 1)
						{
							Month = Tools.ToInt(StringParts[1]);
						}
						if (StringParts.Length > 2)
						{
							Day = Tools.ToInt(StringParts[2]);
						}
					}
					// Year 0 is not valid for DateTime, so year values under 1 are raised to 1.
					// Invalid months or days still throw and fall into the catch.
					if (Year < 1)
					{
						Year = 1;
					}
					return new DateTime(Year, Month, Day, Hour, Minute, Second);
				}

				Left = DT.Substring(0, Pos);
				Right = DT.Substring(Pos + 1);

				DateParts = Left.Split(new char[] { '.' });
				if (DateParts.Length > 0)
				{
					Year = Tools.ToInt(DateParts[0]);
				}
				if (DateParts.Length > 1)
				{
					Month = Tools.ToInt(DateParts[1]);
				}
				if (DateParts.Length > 2)
				{
					Day = Tools.ToInt(DateParts[2]);
				}

				TimeParts = Right.Split(new char[] { ':' });
				if (TimeParts.Length > 0)
				{
					Hour = Tools.ToInt(TimeParts[0]);
				}
				if (TimeParts.Length > 1)
				{
					Minute = Tools.ToInt(TimeParts[1]);
				}
				if (TimeParts.Length > 2)
				{
					Second = Tools.ToInt(TimeParts[2]);
				}
				if (Year < 1)
				{
					Year = 1;
				}
				return new DateTime(Year, Month, Day, Hour, Minute, Second);

			}
			catch (Exception Exc)
			{
				Tools.WriteLine(Exc);
				return new DateTime(1, 1, 1);
			}
		}
		#endregion

		#region TIME TO STRING
		public static string TimeToString(TimeSpan DT)
		{
			// Milliseconds are appended only when they are nonzero. Whole days are not included,
			// because Hours is only 0..23: a span of 25 hours prints as "01:00:00".
			if (DT.Milliseconds != 0)
			{
				return (string.Format("{0:00}", DT.Hours) + ":"
				+ string.Format("{0:00}", DT.Minutes) + ":"
				+ string.Format("{0:00}", DT.Seconds) + "."
				+ string.Format("{0:000}", DT.Milliseconds));
			}
			else
			{
				return (string.Format("{0:00}", DT.Hours) + ":"
				+ string.Format("{0:00}", DT.Minutes) + ":"
				+ string.Format("{0:00}", DT.Seconds));
			}

		}
		#endregion

		#region STRING TO TIME
		public static TimeSpan StringToTime(string DT)
		{
			int Hour = 0, Minute = 0, Second = 0, Milli = 0, Day = 0;
			string[] L;

			string[] T;

			try
			{
				// An optional leading day count before a space is supported. For example, "1
				// 02:03:04.5" gives 1 day, 2 h, 3 min, 4 s, and 5 ms, because the fraction is read
				// as a whole number of milliseconds, not as a decimal.
				L = DT.Split(new char[] { ' ' });
				string Time = "";
				if (L.Length == 1)
				{
					Time = DT;
				}
				else
				{
					Day = Tools.ToInt(L[0]);
					Time = L[1];
				}

				T = Time.Split(new char[] { ':' });
				if (T.Length > 0)
				{
					Hour = Tools.ToInt(T[0]);
				}
				if (T.Length > 1)
				{
					Minute = Tools.ToInt(T[1]);
				}
				if (T.Length > 2)
				{
					string[] Sec = T[2].Split(new char[] { '.' });
					Second = Tools.ToInt(Sec[0]);
					if (Sec.Length > 1)
					{
						Milli = Tools.ToInt(Sec[1]);
					}
				}

				return new TimeSpan(Day, Hour, Minute, Second, Milli);
			}
			catch (Exception Exc)
			{
				Tools.WriteLine(Exc);
				return new TimeSpan(0);
			}
		}
		#endregion

		#region DATE TO STRING
		public static string DateToString(DateTime DT)
		{
			return (string.Format("{0:0000}", DT.Year) + "."
				+ string.Format("{0:00}", DT.Month) + "."
				+ string.Format("{0:00}", DT.Day));
		}
		#endregion

		#region ATTR ENCODE
		///<summary>Encodes a string to be sent in an attribute.</summary>
		public static string AttEncode(string Text)
		{
			// Produces text for use inside a quoted attribute. Newlines, backslashes and any other
			// character below 32 become numeric references such as &#10;, and quote, ampersand and
			// angle brackets become named entities. Apostrophes are left as they are. Null stays
			// null.
			if (Text == null)
			{
				return null;
			}
			StringBuilder SB = new StringBuilder();

			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
				{
					case ((char)10):
						SB.Append("&#" + (int)Text[i] + ";");
						break;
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
						SB.Append("&#" + (int)Text[i] + ";");
						break;
					default:
						if (Text[i] > ((char)31))
						{
							SB.Append(Text[i]);
						}
						else
						{
							SB.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}

			return SB.ToString();
		}
		#endregion

		#region HTML ENCODE
		///<summary>Encodes a string to be sent in a HTML element.</summary>
		public static string HtmlEncode(string Text)
		{
			// Newlines become <br /> and carriage returns are dropped, so "\r\n" yields a single
			// break. Other characters below 32, such as tab, become numeric references like &#9;.
			if (Text == null)
			{
				return null;
			}
			StringBuilder SB = new StringBuilder();

			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
				{
					case ((char)10):
						SB.Append("<br />");
						break;
					case ((char)13):
						break;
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
					default:
						if (Text[i] > ((char)31))
						{
							SB.Append(Text[i]);
						}
						else
						{
							SB.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}

			return SB.ToString();
		}
		#endregion

		#region VERSION
		/// <summary>
		/// The version of the entry assembly, i.e. the running application, read again on every
		/// access.
		/// </summary>
		public static Version Version
		{
			get
			{
				Assembly A = Assembly.GetEntryAssembly();
				return A.GetName().Version;
			}
		}

		/// <summary>
		/// The version of the assembly that contains this class, which can differ from the
		/// application's version.
		/// </summary>
		public static Version VersionDrarevex
		{
			get
			{
				Assembly A = Assembly.GetExecutingAssembly();
				return A.GetName().Version;
			}
		}
		#endregion

		#region SAVE - LOAD
		public static void Save(string FileName, string Source)
		{
			// WriteLine appends a line terminator, so the file ends with one extra newline
			// compared with Source.
			StreamWriter Writer = new StreamWriter(FileName);
			Writer.WriteLine(Source);
			Writer.Close();
		}

		public static string Load(string FileName)
		{
			StreamReader Reader = new StreamReader(FileName);
			string Value = Reader.ReadToEnd();
			Reader.Close();
			return Value;
		}

		public static byte[] LoadBytes(string Filename)
		{
			return File.ReadAllBytes(Filename);
		}

		public static void SaveBytes(string FileName, byte[] Source)
		{
			// A null array writes nothing and leaves any existing file untouched.
			if (Source != null)
			{
				File.WriteAllBytes(FileName, Source);
			}

		}

		public static void SaveStream(string FileName, Stream Source)
		{
			FileStream Writer = File.Open(FileName, FileMode.Create, FileAccess.Write);
			int Count = 0;
			byte[] B = new byte[1024];

			// The source is rewound before copying, so it must be seekable. It is then copied in 1
			// KB chunks until a read returns 0.
			Source.Seek(0, SeekOrigin.Begin);

			do
			{
				Count = Source.Read(B, 0, 1024);
				Writer.Write(B, 0, Count);
			} while (Count > 0);

			Writer.Close();
		}
		#endregion

		#region TO DOUBLE
		/// <summary>
		/// Scans from right to left. Digits accumulate with a growing place value, and a '.' or ','
		/// divides the total so far into a fraction. A '-' returns the negated value at once,
		/// ignoring everything to its left. Trace for "12.5": 5, then 0.5, then 2.5, then 12.5.
		/// Other characters are skipped, so "1a2" gives 12.
		/// </summary>
		public static double ToDouble(string Value)
		{
			double Multi = 1.0;
			double D = 0.0;

			for (int i = Value.Length - 1; i >= 0; i--)
			{
				if (char.IsDigit(Value[i]))
				{
					D += (double)((Value[i] - '0') * Multi);
					Multi *= 10;
				}
				else
				{
					if (D > 0.0)
					{
						if (Value[i] == 'e' || Value[i] == 'E')
						{
							try
							{
								return Convert.ToDouble(Value);
							}
							catch { }
						}
					}
					if ((Value[i] == '.') || (Value[i] == ','))
					{
						D = D / ((double)Multi);
						Multi = 1.0;
					}
					else if (Value[i] == '-')
					{
						return -D;
					}
				}
			}
			return D;
		}
		#endregion

		#region TO INT
		/// <summary>
		/// Scans from right to left and skips anything that is not a digit, so "1,000" gives 1000
		/// and " 42 " gives 42. The sign comes only from a leading '-'. A null value throws.
		/// </summary>
		public static int ToInt(string Value)
		{
			int RetVar = 0;
			int Mul = 1;
			int Ch;// A wee bit faster than a char
			for (int i = Value.Length - 1; i > -1; i--)
			{
				Ch = Value[i];
				if (Ch > '/' && Ch < ':')
				{
					RetVar = RetVar + (Mul * (Ch - '0'));
					Mul *= 10;
				}
				else
					if (Ch == '.')
					{
						// drop any digits after a decimal point
						RetVar = 0;
						Mul = 1;
					}
			}
			if (Value.StartsWith("-"))
			{
				return -RetVar;
			}
			else
			{
				return RetVar;
			}
		}
		#endregion

		#region TO MONEY
		public static string ToMoney(float Value)
		{
			// Always two decimals, formatted with the current culture's decimal separator, which
			// SetCulture can fix to '.'.
			return String.Format("{0:F2}", Value);
		}

		public static string ToMoney(double Value)
		{
			return String.Format("{0:F2}", Value);
		}
		#endregion

		#region SET US CULTURE
		public static void SetCulture()
		{
			// Applies the cached US culture to the application, so number formatting uses '.' as
			// decimal separator and no grouping.
			System.Windows.Forms.Application.CurrentCulture = Tools.GetCulture();
		}

		private static CultureInfo USCulture = null;
		/// <summary>
		/// Built once and then reused: en-US, with the decimal separator forced to '.' and the
		/// group separator removed, so 1234.5 prints as "1234.5".
		/// </summary>
		private static CultureInfo GetCulture()
		{
			if (Tools.USCulture == null)
			{
				Tools.USCulture = new System.Globalization.CultureInfo("en-US");
				Tools.USCulture.NumberFormat.NumberDecimalSeparator = ".";
				Tools.USCulture.NumberFormat.NumberGroupSeparator = "";
			}

			return Tools.USCulture;
		}
		#endregion

		#region ROUND DOUBLE
		/// <summary>
		/// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, 2.4 gives 2. Casting to int
		/// first truncates toward zero, and the comparisons then adjust by one.
		/// </summary>
		public static int RoundDouble(double Value)
		{
			int RetVar = (int)Value;

			if (Value < 0)
			{
				if (Value <= (((double)RetVar) - 0.5))
				{
					RetVar--;
				}
			}
			else if (Value >= (((double)RetVar) + 0.5))
			{
				RetVar++;
			}

			return RetVar;
		}
		#endregion

		#region DOUBLE OR INT
		public static string ToDoubleOrInt(double Value)
		{
			string RetVar;

			// Formats with two decimals and then trims trailing zeros, and the point too when both
			// decimals are zero. For example, 3.5 gives "3.5", 3 gives "3", and 10 gives "10".
			// Values that need more precision are rounded to two decimals.
			RetVar = string.Format("{0:F2}", Value);
			if (RetVar.EndsWith("0"))
			{
				RetVar = RetVar.Substring(0, RetVar.Length - 1);

				if (RetVar.EndsWith("0"))
				{
					RetVar = RetVar.Substring(0, RetVar.Length - 1);
					if (RetVar.EndsWith("."))
					{
						RetVar = RetVar.Substring(0, RetVar.Length - 1);
					}
				}
			}
			return RetVar;
		}
		#endregion

		#region XML ENCODE
		/// <summary>
		/// XML-escapes quotes, the apostrophe, ampersand and angle brackets. All characters below
		/// 32, newlines included, become numeric references. Null stays null.
		/// </summary>
		public static string XmlEncode(string Text)
		{
			if (Text == null)
			{
				return null;
			}
			StringBuilder SB = new StringBuilder();

			for (int i = 0; i < Text.Length; i++)
			{
				switch (Text[i])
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
					default:
						if (Text[i] > ((char)31))
						{
							SB.Append(Text[i]);
						}
						else
						{
							SB.Append("&#" + (int)Text[i] + ";");
						}
						break;
				}
			}

			return SB.ToString();
		}
		#endregion

		#region FROM COLOR
		///<summary>Returns a string format for the specific color which will include the alphachannel.</summary>
		public static string FromColor(Color NewColor)
		{
			// Alpha is written only when the color is not fully opaque. For example, opaque red
			// gives "#FF0000", and red with alpha 128 gives "#80FF0000". ToColor reads both forms
			// back.
			string RetVar = "#";
			if (NewColor.A < 255)
			{
				RetVar += IntToHex(NewColor.A);
			}
			RetVar += IntToHex(NewColor.R);
			RetVar += IntToHex(NewColor.G);
			RetVar += IntToHex(NewColor.B);
			return RetVar;
		}

		///<summary>Returns a string format for the specific color without the alphachannel.</summary>
		public static string FromSolidColor(Color NewColor)
		{
			string RetVar = "#";
			RetVar += IntToHex(NewColor.R);
			RetVar += IntToHex(NewColor.G);
			RetVar += IntToHex(NewColor.B);
			return RetVar;
		}
		#endregion

		#region FromColor



		public static Color ToWebColor(string NewColor, Color DefaultColor)
		{
			// Chooses a parser by prefix: '#' goes to hex, "rgb" goes to the rgb() form, and
			// "none" in any case gives transparent. Anything else is looked up as a named color.
			// DefaultColor is not used for unknown names.
			NewColor = NewColor.Trim();

			if (NewColor.StartsWith("#"))
			{
				return Tools.ToColor(NewColor, DefaultColor);
			}
			else
				if (NewColor.StartsWith("rgb"))
				{
					return Tools.ToColorFromRGB(NewColor, DefaultColor);
				}
				else
				{
					if (Tools.StringToLower(NewColor) == "none")
					{
						return RenderColors.Transparent;
					}
					else
					{
						return Color.FromName(NewColor);
					}
				}
		}

		#region ToWebColorFromRGB
		public static Color ToColorFromRGB(string NewColor, Color DefaultColor)
		{
			// Reads the text between the first '(' and the last ')'. Exactly three comma-separated
			// parts are required; otherwise, for example with a fourth alpha part, DefaultColor is
			// returned. ToInt skips spaces, so "rgb(255, 0, 10)" works.
			int Start = NewColor.IndexOf('(');
			int Stop = NewColor.LastIndexOf(')');
			string[] Colors;
			if (Start > -1 && Stop > -1)
			{
				string Temp = NewColor.Substring(Start + 1, Stop - Start - 1);

				Colors = Temp.Split(new char[] { ',' });
				if (Colors.Length == 3)
				{
					return Color.FromArgb(Tools.ToInt(Colors[0]), Tools.ToInt(Colors[1]), Tools.ToInt(Colors[2]));
				}

			}

			return DefaultColor;
		}
		#endregion

		#region ToWebColor
		///<summary>Returns a color for a string in webcolor format, .</summary>
		public static Color ToColor(string NewColor, Color DefaultColor)
		{
			int A = 255;
			int R = 0;
			int G = 0;
			int B = 0;

			if (NewColor.StartsWith("#"))
			{
				NewColor = NewColor.Substring(1, NewColor.Length - 1).Trim();
			}

			// Accepts 3, 4, 6 or 8 hex digits after an optional '#'. The short forms double each
			// digit, so "f80" gives (255, 136, 0). The 4- and 8-digit forms put alpha first. Any
			// other length returns DefaultColor.
			if (NewColor.Length == 6)
			{
				R = Tools.HexToInt(NewColor.Substring(0, 2));
				G = Tools.HexToInt(NewColor.Substring(2, 2));
				B = Tools.HexToInt(NewColor.Substring(4, 2));
				return Color.FromArgb(R, G, B);
			}
			else
				if (NewColor.Length == 3)
				{
					R = Tools.HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
					G = Tools.HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
					B = Tools.HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));
					return Color.FromArgb(R, G, B);
				}
				else
					if (NewColor.Length == 4)
					{
						A = Tools.HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
						R = Tools.HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
						G = Tools.HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));
						B = Tools.HexToInt(NewColor.Substring(3, 1) + NewColor.Substring(3, 1));
						return Color.FromArgb(A, R, G, B);
					}
					else
						if (NewColor.Length == 8)
						{
							A = Tools.HexToInt(NewColor.Substring(0, 2));
							R = Tools.HexToInt(NewColor.Substring(2, 2));
							G = Tools.HexToInt(NewColor.Substring(4, 2));
							B = Tools.HexToInt(NewColor.Substring(6, 2));
							return Color.FromArgb(A, R, G, B);
						}
						else
						{
							return DefaultColor;
						}
		}

		#endregion

		#region HEX TO INT
		///<summary>Converts a hex value into an int value.</summary>
		public static int HexToInt(string NewHex)
		{
			int Value = 0;
			int Mul = 1;

			// Lowercased first, so 'A'..'F' match the 'a'..'f' branch, where subtracting 87 maps
			// 'a' to 10. Other characters add nothing but still use up a place: "1f" gives 31, and
			// "1g" gives 16.
			NewHex = Tools.StringToLower(NewHex);

			for (int i = NewHex.Length - 1; i >= 0; i--)
			{
				char C = NewHex[i];
				if (C >= 'a' && C <= 'f')
				{
					Value = Value + ((C - 87) * Mul);
				}

				if (C >= '0' && C <= '9')
				{
					Value = Value + ((C - 48) * Mul);
				}
				Mul = Mul * 16;
			}

			return Value;
		}
		#endregion

		#region INT TO HEX
		///<summary>Converts an int into a HEX value.</summary>
		public static string IntToHex(int NewInt)
		{
			// Input is clamped to 0..255, so the result is always exactly two uppercase hex
			// digits. For example, 171 gives "AB", and 300 gives "FF". Adding 55 maps 10 to 'A'.
			if (NewInt < 0)
			{
				NewInt = 0;
			}

			if (NewInt > 255)
			{
				NewInt = 255;
			}

			int First = (NewInt) / 16;
			int Second = (NewInt) - (First * 16);
			string RetVar = null;

			if (First < 10)
			{
				RetVar = RetVar + (char)(First + 48);
			}
			else
			{
				RetVar = RetVar + (char)(First + 55);
			}
			if (Second < 10)
			{
				RetVar = RetVar + (char)(Second + 48);
			}
			else
			{
				RetVar = RetVar + (char)(Second + 55);
			}
			return RetVar;
		}
		#endregion
		#endregion

		#region CHECK CONNECTION
		/// <summary>
		/// Tries a first well-known host and then a second one, with an 8-second timeout each. True
		/// is returned as soon as either answers. Only the second failure is reported through
		/// Error, with the host name removed from its message, and it is thrown when ThrowError is
		/// set.
		/// </summary>
		public static bool InternetCheckConnection(bool ThrowError, ref string Error)
		{
			try
			{
				HttpWebRequest Connection = (HttpWebRequest)CreateWebRequest("http://www.google.com");
				Connection.Timeout = 8000;

				WebResponse Response = Connection.GetResponse();
				Response.Close();
				return true;
			}
			catch (Exception Exc)
			{
				Tools.WriteLine(Exc);
			}


			try
			{
				HttpWebRequest Connection = (HttpWebRequest)CreateWebRequest("http://www.yahoo.com");
				Connection.AllowAutoRedirect=true;
				Connection.UseDefaultCredentials = true;
				Connection.Timeout = 8000;

				WebResponse Response = Connection.GetResponse();
				Response.Close();
				return true;
			}
			catch (Exception Exc)
			{
				Tools.WriteLine(Exc);
				Error = Exc.Message;
				Error = Error.Replace(": 'www.yahoo.com'", "");
				if (ThrowError)
				{
					throw new Exception(Error);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Single check against the caller's URL. On failure the message is stored in Error, and
		/// the exception is either rethrown or turned into false.
		/// </summary>
		public static bool InternetCheckConnection(string CheckUrl, bool ThrowError, ref string Error)
		{
			try
			{
				HttpWebRequest Connection = (HttpWebRequest)CreateWebRequest(CheckUrl);
				Connection.Timeout = 8000;

				WebResponse Response = Connection.GetResponse();
				Response.Close();
				return true;
			}
			catch (Exception Exc)
			{
				Error = Exc.Message;
				Tools.WriteLine(Exc);
				if (ThrowError)
				{
					throw Exc;
				}
				else
				{
					return false;
				}
			}
		}
		#endregion

		#region TIMEOUT
		/// <summary>
		/// In milliseconds; CreateWebRequest applies it to both the connect and the read/write
		/// timeout.
		/// </summary>
		public static int Timeout
		{
			get
			{
				return Tools.MyTimeout;
			}
			set
			{
				Tools.MyTimeout = value;
			}
		}
		#endregion

		#region CONTENT TYPE
		/// <summary>
		/// Content type sent with POST requests in DownloadText; it is form-encoded by default.
		/// </summary>
		public static string ContentType
		{
			get
			{
				return Tools.MyContentType;
			}
			set
			{
				Tools.MyContentType = value;
			}
		}
		#endregion

		#region DOWNLOAD TEXT
		public static string DownloadText(string Url)
		{
			return DownloadText(Url, "GET", null);
		}

		/// <summary>
		/// Applies the settings to every request. With OverrideProxy, the proxy URI is the address
		/// plus ":" plus the port, e.g. port 8080 gives "&lt;address&gt;:8080". With OverrideAuth,
		/// the stored password is passed through UnMix, and the credentials go to the proxy if one
		/// was set, otherwise to the request. Without OverrideAuth, the default credentials are
		/// used.
		/// </summary>
		public static WebRequest CreateWebRequest(string Url)
		{
			HttpWebRequest Req = null;
			Req = (HttpWebRequest)WebRequest.Create(Url);
			Req.Timeout = Tools.Timeout;
			Req.ReadWriteTimeout = Tools.Timeout;
			try
			{
				WebProxy Proxy = null;
				if (SoftwareSettings.GetBoolean("OverrideProxy", false))
				{
					string Proxynm = SoftwareSettings.GetString("ProxyAddress", null);
					if (!string.IsNullOrEmpty(Proxynm))
					{
						Proxy = new WebProxy();
						Proxy.Address = new Uri(Proxynm + ":" + SoftwareSettings.GetInteger("ProxyPort", 80));
						Req.Proxy = Proxy;
					}
				}


				if (SoftwareSettings.GetBoolean("OverrideAuth", false))
				{
					string Usernm = SoftwareSettings.GetString("AuthUsername", null);
					string Passnm = Tools.UnMix(SoftwareSettings.GetString("AuthPassword", null));
					if (!string.IsNullOrEmpty(Usernm) && !string.IsNullOrEmpty(Passnm))
					{
						if (Proxy != null)
						{
							Proxy.Credentials = new NetworkCredential(Usernm, Passnm);
						}
						else
						{
							Req.Credentials = new NetworkCredential(Usernm, Passnm);
						}
						Req.PreAuthenticate = true;
					}
				}
				else
				{
					Req.UseDefaultCredentials = true;
				}
			}
			catch (UriFormatException)
			{
				throw new Exception(Lang.Get("ErrorProxyAddress"));
			}
			catch (Exception Exc)
			{
				throw new Exception(Lang.Get("ErrorInternetSettings") + "\r\n" + Exc.Message);
			}

			if (Req != null)
			{
				Req.AllowAutoRedirect = true;
				Req.AllowWriteStreamBuffering = true;
				Req.KeepAlive = false;
				// One shared cookie container is used for all requests, so cookies set by one
				// reply are sent with later requests in the same process.
				Req.CookieContainer = MyCookies;
				Req.Headers.Add("Accept-Language:" + CultureInfo.CurrentCulture.Name);

				string OSInfo = System.Environment.OSVersion.Platform + "";
				// The platform name "Unix" is reported as Mac OS X in the user agent; every other
				// platform uses the full OS version string.
				if (OSInfo == "Unix")
				{
					OSInfo = "Mac OS X " + Environment.OSVersion.Version.ToString();
				}
				else
				{
					OSInfo = Environment.OSVersion.ToString();
				}

				Req.UserAgent = Assembly.GetEntryAssembly().GetName().Name
					+ " (Drarevex " + Tools.Version
					+ "; " + OSInfo
					+ "; .NET CLR " + Environment.Version.ToString()
					+ "; Usage " + SoftwareSettings.Usage
					+ " )";
			}

			return Req;
		}

		public static void SaveResourceContent(string ResFilename, string ToFilename)
		{
			// The resource name is the entry assembly name with spaces removed and one trailing
			// digit dropped, plus "." and the file name. For example, "My App2" with "a.txt" looks
			// up "MyApp.a.txt". The content is copied in 1 KB chunks to a newly created file.
			Assembly EntryAssembly = Assembly.GetEntryAssembly();
			string AssemblyName = EntryAssembly.GetName().Name.Replace(" ", "");
			if (char.IsDigit(AssemblyName[AssemblyName.Length - 1]))
			{
				AssemblyName = AssemblyName.Substring(0, AssemblyName.Length - 1);
			}
			string ResourceName = AssemblyName + "." + ResFilename;

			Stream Rs = EntryAssembly.GetManifestResourceStream(ResourceName);
			BinaryReader Reader = new BinaryReader(Rs);
			byte[] Buff = new byte[1024];

			FileStream Fs = File.Open(ToFilename, System.IO.FileMode.Create);
			int Count = Reader.Read(Buff, 0, 1024);

			while (Count > 0)
			{
				Fs.Write(Buff, 0, Count);
				Count = Reader.Read(Buff, 0, 1024);
			}
			Fs.Close();
			Reader.Close();
		}

		public static string DownloadText(string Url, string Method, string PostData)
		{
			// Waits while another download is marked busy. It polls every 100 ms and pumps events
			// so the UI stays responsive. Once any download has completed, HadResponse stays true
			// and this wait no longer holds.
			while (DownloadBusy && !HadResponse)
			{
				Thread.Sleep(100);

				SystemInformation.DoEvents();
			}

			DownloadBusy = true;

			WebResponse Response = null;
			string Value = "";
			try
			{

				WebRequest Request = CreateWebRequest(Url);

				// For POST, the body is ASCII-encoded, the length header is set from it, and the
				// timeout is forced to 30 s, overriding Timeout.
				if (Tools.StringToLower(Method) == "post")
				{
					ASCIIEncoding Encoding = new ASCIIEncoding();
					byte[] PostBytes = Encoding.GetBytes(PostData);
					Request.Method = "POST";
					Request.ContentType = ContentType;
					Request.ContentLength = PostBytes.Length;

					Request.Timeout = 30000;
					Stream NewStream = Request.GetRequestStream();
					NewStream.Write(PostBytes, 0, PostBytes.Length);
					NewStream.Close();
				}


				Response = Request.GetResponse();
				Stream ResponseStream = Response.GetResponseStream();
				byte[] Bytes = new byte[128];
				int BytesRead = 0;

				// A stateful Decoder is used so that a multi-byte UTF-8 character split across two
				// 128-byte reads is decoded correctly. The last call, with zero bytes read,
				// flushes anything left in it.
				Encoding Coder = Encoding.UTF8;
				Decoder Dec = Coder.GetDecoder();
				char[] Chars = new char[Coder.GetMaxCharCount(128)];

				StringBuilder Builder = new StringBuilder();

				do
				{
					BytesRead = ResponseStream.Read(Bytes, 0, 128);
					Builder.Append(Chars, 0, Dec.GetChars(Bytes, 0, BytesRead, Chars, 0, BytesRead == 0));
				}
				while (BytesRead > 0);

				Value = Builder.ToString();
				ResponseStream.Close();
				DownloadBusy = false;
				HadResponse = true;

			}
			catch (Exception Exc)
			{
				// The busy flag is cleared before rethrowing, so a failed download does not keep
				// other callers waiting.
				DownloadBusy = false;
				throw Exc;
			}
			return Value;
		}

		public static string DownloadText(string Url, string Method, string PostData, out int Status)
		{
			// Same as the three-argument DownloadText, but it also reports an HTTP status. On
			// success the status is 200.
			Status = 200;

			while (DownloadBusy && !HadResponse)
			{
				Thread.Sleep(100);

				SystemInformation.DoEvents();
			}

			DownloadBusy = true;

			WebResponse Response = null;
			string Value = "";
			try
			{

				WebRequest Request = CreateWebRequest(Url);

				if (Tools.StringToLower(Method) == "post")
				{
					ASCIIEncoding Encoding = new ASCIIEncoding();
					byte[] PostBytes = Encoding.GetBytes(PostData);
					Request.Method = "POST";
					Request.ContentType = ContentType;
					Request.ContentLength = PostBytes.Length;

					Request.Timeout = 30000;
					Stream NewStream = Request.GetRequestStream();
					NewStream.Write(PostBytes, 0, PostBytes.Length);
					NewStream.Close();
				}


				Response = Request.GetResponse();
				Stream ResponseStream = Response.GetResponseStream();
				byte[] Bytes = new byte[128];
				int BytesRead = 0;

				Encoding Coder = Encoding.UTF8;
				Decoder Dec = Coder.GetDecoder();
				char[] Chars = new char[Coder.GetMaxCharCount(128)];

				StringBuilder Builder = new StringBuilder();

				do
				{
					BytesRead = ResponseStream.Read(Bytes, 0, 128);
					Builder.Append(Chars, 0, Dec.GetChars(Bytes, 0, BytesRead, Chars, 0, BytesRead == 0));
				}
				while (BytesRead > 0);

				Value = Builder.ToString();
				ResponseStream.Close();
				DownloadBusy = false;
				HadResponse = true;

			}
			catch (Exception Exc)
			{
				// The status is taken from the HTTP response carried by a WebException. When there
				// is none, for example on a DNS or timeout failure, 404 is reported, and the
				// exception is still rethrown.
				WebException WebExc = Exc as WebException;
				if (Response == null && WebExc != null)
				{
					Response = WebExc.Response;
				}
				if (Response is HttpWebResponse)
				{
					Status = (int)((HttpWebResponse)Response).StatusCode;
				}
				else
				{
					Status = 404;
				}

				DownloadBusy = false;
				throw Exc;
			}
			return Value;
		}
		#endregion

		#region MIX - UNMIX
		/// <summary>
		/// Reversible character shift. A marker character 6 is written first. Then each pair of
		/// characters is written in swapped order, and each character is raised by an amount that
		/// depends on its index. For example, "ab" gives the marker followed by "dc": 'b' + 2 and
		/// 'a' + 2. UnMix reverses this exactly.
		/// </summary>
		public static string Mix(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}
			StringBuilder Temp = new StringBuilder();
			Temp.Append((char)6);// just something, pretty unique
			int Ch = 0;
			for (int i = 0; i < Value.Length; i = i + 2)
			{
				if (i < Value.Length - 1)
				{
					Ch = Value[i + 1];
					Ch = Ch + (i % 7);

					switch (i % 3)
					{
						case 0: Ch = Ch + 2; break;
						case 1: Ch = Ch + 2; break;
						case 2: Ch = Ch + 1; break;
					}

					Temp.Append(((char)Ch).ToString());
				}
				Ch = Value[i];

				Ch = Ch + (i % 13);

				switch (i % 3)
				{
					case 0: Ch = Ch + 2; break;
					case 1: Ch = Ch + 7; break;
					case 2: Ch = Ch + 5; break;
				}
				Temp.Append(((char)Ch).ToString());
			}

			return Temp.ToString();
		}

		public static string UnMix(string Value)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return Value;
			}


			// Text that does not start with the marker is returned unchanged, so plain values pass
			// through.
			if (Value[0] != 6)
			{
				return Value;
			}

			bool WasCrLf = false;

			// A trailing CRLF is removed together with the marker before decoding and restored
			// afterwards.
			if (Value.EndsWith("\r\n"))
			{
				WasCrLf = true;
				Value = Value.Substring(1, Value.Length - 3);
			}
			else
			{
				Value = Value.Substring(1);
			}

			StringBuilder Temp = new StringBuilder();
			int Ch = 0;
			// Reverses Mix pair by pair. The second character of each pair gets the index % 13
			// shift removed, and the first character gets the index % 7 shift removed. They are
			// appended in swapped order, so the original order is restored: for "dc", 'c' - 2
			// gives 'a', then 'd' - 2 gives 'b'.
			for (int i = 0; i < Value.Length; i = i + 2)
			{
				if (i < Value.Length - 1)
				{
					Ch = Value[i + 1];
					Ch = Ch - (i % 13);

					switch (i % 3)
					{
						case 0: Ch = Ch - 2; break;
						case 1: Ch = Ch - 7; break;
						case 2: Ch = Ch - 5; break;
					}
					Temp.Append(((char)Ch).ToString());
				}
				Ch = Value[i];

				// With an odd length, the final single character was written by Mix with only the
				// index % 13 shift, so that shift is the one removed here.
				if (i == Value.Length - 1)
				{
					Ch = Ch - (i % 13);

					switch (i % 3)
					{
						case 0: Ch = Ch - 2; break;
						case 1: Ch = Ch - 7; break;
						case 2: Ch = Ch - 5; break;
					}
				}
				else
				{
					Ch = Ch - (i % 7);

					switch (i % 3)
					{
						case 0: Ch = Ch - 2; break;
						case 1: Ch = Ch - 2; break;
						case 2: Ch = Ch - 1; break;
					}
				}
				Temp.Append(((char)Ch).ToString());
			}

			if (WasCrLf)
			{
				Temp.Append("\r\n");
			}
			return Temp.ToString();
		}
		#endregion

		#region ROTATE POINT
		/// <summary>Rotate a points angle around a specified location</summary>
		/// <param name="X">Point X</param>
		/// <param name="Y">Point Y</param>
		/// <param name="CenterX">Center X</param>
		/// <param name="CenterY">Center Y</param>
		/// <param name="Angle">Angle</param>
		public static void RotatePointAround(ref double X, ref double Y, double CenterX, double CenterY, double Angle)
		{

			// Moves the point so that the center is at the origin, rotates it there, and moves it
			// back.
			double Tempx = X - CenterX;
			double TempY = Y - CenterY;

			RotatePoint(ref Tempx, ref TempY, Angle);

			X = Tempx + CenterX;
			Y = TempY + CenterY;
		}

		/// <summary>Rotate a points angle around a specified location</summary>
		/// <param name="X">Point X</param>
		/// <param name="Y">Point Y</param>
		/// <param name="Angle">Angle</param>
		public static void RotatePoint(ref double X, ref double Y, double Angle)
		{
			// Standard 2D rotation matrix applied to the angle after scaling by
			// Art.FactorDegree2Radian. For example, a scaled angle of pi/2 turns (1,0) into (0,1),
			// up to rounding.
			double NewAngle = Angle * Art.FactorDegree2Radian;

			double CosA = Math.Cos(NewAngle);
			double SinA = Math.Sin(NewAngle);

			double NewX = (CosA * X) - (SinA * Y);
			double NewY = (SinA * X) + (CosA * Y);

			X = NewX;
			Y = NewY;


		}

		#endregion

		#endregion
	}
}
