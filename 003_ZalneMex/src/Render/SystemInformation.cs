using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Render
{
	/// <summary>
	/// This class contains static methods which describe the current system
	/// being used.
	/// </summary>
	public class SystemInformation
	{

        public static void Exit()
        {
            System.Windows.Forms.Application.Exit();
        }

		/// <summary>
		/// This method returns the current location of the mouse, in screen coordinates
		/// </summary>
		public static Point CursorPosition
		{
			get { return System.Windows.Forms.Cursor.Position; }
		}

		/// <summary>
		/// This method returns the height of the title bar.
		/// If the height is less than the minimum (20), then that is returned instead
		/// </summary>
		public static int TitleHeight    
		{
			// Never returns less than 20, even when the system caption height is smaller.
			get
			{
				int nReturn = System.Windows.Forms.SystemInformation.CaptionHeight;
				if(nReturn < 20)
				{
					nReturn = 20;
				}

				return nReturn;
			}
		}

		/// <summary>
		/// This method returns the width of the form border.
		/// </summary>
		public static int FormBorder
		{
			get
			{
				// Fixed at 6 pixels whatever the system border width is.
				return 6;
			}
		}

		/// <summary>
		/// This method returns the width of the vertical scroll bar.
        /// The system width is reduced by 4 and then enlarged in proportion
        /// to the interface size.
		/// </summary>
        public static int VerticalScrollBarWidth
		{
			get
			{
                // Example: a system width of 17 with InterfaceSize 10 gives 17 - 4 + 8 = 21; the
                // cast truncates the scaled part toward zero.
                return System.Windows.Forms.SystemInformation.VerticalScrollBarWidth - 4 + (int)(ZalneMex.Utilities.Art.InterfaceSize * 0.8);
			}
		}

		/// <summary>
		/// This method returns the height of the horizontal scroll bar.
        /// The system height is reduced by 4 and then enlarged in proportion
        /// to the interface size.
		/// </summary>
        public static int HorizontalScrollBarHeight
		{
			get
			{
                // Same formula as VerticalScrollBarWidth, applied to the system horizontal bar
                // height.
                return System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight - 4 + (int)(ZalneMex.Utilities.Art.InterfaceSize * 0.8);
			}
		}


		/// <summary>
		/// This method returns the area that a control can use on a particular display.
		/// </summary>
		/// <param name="Control"></param>
		/// <returns></returns>
		public static Rectangle GetWorkingArea(BaseControl Control)
		{
            return System.Windows.Forms.Screen.GetWorkingArea(Control);
		}

		/// <summary>
		/// This method returns the area that a form can use on a particular display.
		/// </summary>
		/// <param name="Control"></param>
		/// <returns></returns>
		public static Rectangle GetWorkingArea(RenderForm Control)
		{
            return System.Windows.Forms.Screen.GetWorkingArea(Control);
		}

		/// <summary>
		/// This method returns the working area of a all the monitors
		/// </summary>
		/// <returns></returns>
		public static Rectangle[] GetAllWorkingAreas()
		{
            // One rectangle per screen, in the order Screen.AllScreens gives them, without
            // taskbars and docked bars.
            Screen[] Screens = System.Windows.Forms.Screen.AllScreens;
			Rectangle[] AllAreas = new Rectangle[Screens.Length];
            for (int i = 0; i < Screens.Length; i++)
			{
				AllAreas[i] = Screens[i].WorkingArea;
			}
			return AllAreas;
		}

		/// <summary>
		/// This method "Does Events", for use by WaitCursors.  (so they can actually spin)
		/// </summary>
		public static void DoEvents()
		{
			// Runs pending window messages on the calling thread, so it belongs on the UI thread;
			// events may re-enter the caller while it runs.
			System.Windows.Forms.Application.DoEvents();
		}
		

		/// <summary>
		/// Returns the executable path of the current process.
		/// </summary>
		public static string ExecutablePath
		{
			get
			{
                return System.Windows.Forms.Application.ExecutablePath;
			}
		}

		/// <summary>
		/// Returns the user's downloads folder, with a trailing separator.
		/// </summary>
		public static string DownloadFolder
		{
			get
			{
                // Derived from the documents path by text replacement, so every "Documents" in the
                // path becomes "Downloads", and a documents folder under another name is returned
                // unchanged.
                string Download = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                Download = Download.Replace("Documents", "Downloads");
                // The trailing separator is always added, unlike TempFolder, which strips it.
                return Download + System.IO.Path.DirectorySeparatorChar;
			}
		}

        /// <summary>
        /// Returns the user's documents folder.
        /// </summary>
        public static string MyDocumentsFolder
        {
            get
            {
                string Personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                return Personal;
            }
        }

        /// <summary>
        /// Returns the user's local application data folder.
        /// </summary>
        public static string AppFolder
        {
            get
            {
                string LocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                return LocalAppData;
            }
        }

        /// <summary>
        /// Returns the application data folder shared by all users.
        /// </summary>
        public static string GlobalAppFolder
        {
            get
            {
                string GlobalAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                return GlobalAppData;
            }
        }


        /// <summary>
        /// Returns the temp folder, without a trailing separator.
        /// </summary>
        public static string TempFolder
        {
            get
            {
                string Temp = System.IO.Path.GetTempPath();
                // GetTempPath normally ends with a separator; only one is removed, so callers must
                // add their own before a file name.
                if (Temp[Temp.Length - 1] == System.IO.Path.DirectorySeparatorChar)
                {
                    Temp = Temp.Substring(0, Temp.Length - 1);
                }

                return Temp;
            }
        }
	}
}
