using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DalraNia.Forms;
using ZalneMex;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia
{
    /// <summary>
    /// Entry point. It sets up global error handlers first, then loads settings, languages and
    /// branding before any form opens.
    /// </summary>
    static class P
    {
        [STAThread]
        static void Main(string[] Args)
        {
            //Enable XP Style Interface
            Application.EnableVisualStyles();
            // This has to run before any window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);

            //Remove Critical Errors Popup If We're Debugging
            Tools.TurnOffCriticalErrors();
            Tools.SetCulture();

            //Always Ignore Foreign Thread Errors So
            //The Program Doesn't Crash During A Recording
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            // Handlers are attached before the try block, so errors raised while loading settings
            // still reach ShowError.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            try
            {
                //Load Application Path
                DalreTo.Load();

                //Apply the custom drawring functions
                Art.OnDrawDialogBack += DrawDialog.Render;
                Art.OnMeasureDialogMenu += DrawDialog.MenuBounds;

                //Load Software Settings
                SoftwareSettings.Load("Animator", "AN");
                SoftwareSettings.Logo = new RenderImage(typeof(P), "Images.DalraNia3.png");
                SoftwareSettings.Icon = new RenderIcon(typeof(P), "Images.DalraNia3.ico");
                SoftwareSettings.Logo2 = new RenderImage(typeof(P), "Images.DalraNia3.png");
                // A debug PC gets a different URL form for the update file. Both are tied to the
                // major version.
                if (Tools.IsDebugPC)
                {
                    SoftwareSettings.UpdateUrl = "http://updates.example/Content/Files/Downloads/DalraNia" + Tools.Version.Major + "PAD.xml";
                }
                else
                {
                    SoftwareSettings.UpdateUrl = "http://updates.example/Download.aspx?Name=Downloads/DalraNia" + Tools.Version.Major + "PAD.xml";
                }

                //Load Languages
                Lang.Load("DalraNia.Languages");

                //Load Representative System Images
                Icons.Load();

                //Check for update
                Update.BackgroundCheck();

                CustomerFeedback frm = new CustomerFeedback(false);
                // The main window only opens if this dialog returns true. Otherwise the cancel is
                // tracked and the program ends.
                bool CustomerFeedbackResult = frm.M();
                frm.Dispose();

                if (CustomerFeedbackResult == true)
                {
                    //Show the main window
                    string StartupFile = null;
                    if (Args.Length > 0)
                    {
                        StartupFile = Args[0];
                    }
                    // The keyboard filter must be installed before Application.Run so it sees the
                    // first messages.
                    Application.AddMessageFilter(new KeyboardInfo());
                    Application.Run(new AnimatorForm(StartupFile));

                    //Stop Checking For Updates
                    Update.StopBackground();
                }
                else
                {
                    Tools.Track(Tools.PlatformCode + "Cancel");
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception err)
            {
                //Write to log file if that's set
                Tools.WriteLine("Fatal Error:\r\n" + err.ToString());
                ShowError(err);
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Tools.WriteLine("Unhandled Error:\r\n" + e.ExceptionObject.ToString());
            //Check For Special Bluetooth Error
            if (!((Exception)e.ExceptionObject).StackTrace.Contains("SerialComm.ReceiveThread()"))
            {
                ShowError((Exception)e.ExceptionObject);
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            //Check For Special Bluetooth Error
            if (!e.Exception.StackTrace.Contains("SerialComm.ReceiveThread()"))
            {
                ShowError(e.Exception);
            }
        }

        /// <summary>
        /// The error dialog needs an STA thread, so errors from other threads are shown on a new
        /// STA thread.
        /// </summary>
        static void ShowError(Exception err)
        {
            //Check If Error And If We're Not In STA Mode
            if ((Thread.CurrentThread.GetApartmentState() != ApartmentState.STA))
            {
                SafeThread.StartSTA(new VObject(TSShowError), err);
            }
            else
            {
                TSShowError(err);
            }
        }

        static void TSShowError(Object err)
        {
            //Write to log file if that's set
            if (err != null)
            {
                Tools.WriteLine("Error:\r\n" + err.ToString());
            }

            //Show the last dialog
            bool Fatal = ErrorForm.ShowError((Exception)err);
            // Whatever the dialog reports, the program still exits afterwards.
            ErrorForm.LastChance(Fatal);

            //Exit the program
            Application.Exit();
        }
    }
}
