using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// The update check and the update dialog. The PAD file
    /// (Portable Application Description XML) at SoftwareSettings.UpdateUrl gives the newest
    /// version in Program_Info/Program_Version, the installer in
    /// Web_Info/Download_URLs/Primary_Download_URL and the product page in
    /// Web_Info/Application_URLs/Application_Info_URL. A newer minor version is downloaded and
    /// installed; a newer major version opens the product page.
    /// </summary>
    public class Update : RenderForm
    {
        /// <summary>
        /// Raised once by the background check with the new version's text.
        /// </summary>
        public static event VString OnUpdateFound;
        /// <summary>
        /// Asked before the installer starts and the program ends; true means the work is saved or
        /// may be dropped.
        /// </summary>
        public static event BoolEmpty OnCheckSave;
        private static Thread MyBackground;

        private UpdatePage MyPage;
        private Version MyVersion;
        private string MyDownloadUrl;
        private string MyInfoUrl;
        private string MyError;
        private CacheDownload MyDownload;
        private System.Windows.Forms.Timer MyTimer = new System.Windows.Forms.Timer();
        private volatile UpdatePage MyChecked = UpdatePage.Checking;
        private Rectangle MyInner;

        #region CHECK
        /// <summary>
        /// Starts the quiet check on its own thread, as often as the CheckForUpdates preference
        /// (Daily, Weekly, Monthly or Never) allows. Without network it finds nothing.
        /// </summary>
        public static void BackgroundCheck()
        {
            string Every = SoftwareSettings.GetString("CheckForUpdates", "Monthly");
            int Days = Every == "Daily" ? 1 : Every == "Weekly" ? 7 : 30;
            DateTime Last = Tools.StringToDateTime(SoftwareSettings.GetString("LastUpdateCheck", "2000.01.01 00:00:00"));
            if (Every == "Never" || (DateTime.Now.Date - Last.Date).TotalDays < Days || MyBackground != null)
            {
                return;
            }
            MyBackground = SafeThread.Start(new VEmpty(Background));
            MyBackground.IsBackground = true;
        }

        public static void StopBackground()
        {
            if (MyBackground != null && MyBackground.IsAlive)
            {
                MyBackground.Abort();
            }
            MyBackground = null;
        }

        /// <summary>
        /// The check may end before the main form listens, so a found version waits until a
        /// handler is attached and, for a form, until its window exists. A file that cannot be
        /// read is tried again at the next start.
        /// </summary>
        private static void Background()
        {
            try
            {
                string NewVersion = Check();
                SoftwareSettings.SetString("LastUpdateCheck", Tools.DateTimeToString(DateTime.Now));
                if (NewVersion == null)
                {
                    return;
                }
                VString Handler = OnUpdateFound;
                while (Handler == null || (Handler.Target is System.Windows.Forms.Control && !((System.Windows.Forms.Control)Handler.Target).IsHandleCreated))
                {
                    Thread.Sleep(500);
                    Handler = OnUpdateFound;
                }
                Handler(NewVersion);
            }
            catch (ThreadAbortException) { }
            catch (Exception E)
            {
                Tools.WriteLine(E);
            }
        }

        /// <summary>
        /// Returns the text of the version in the PAD file when it is newer than Tools.Version,
        /// else null; it throws when the file cannot be read.
        /// </summary>
        public static string Check()
        {
            string DownloadUrl;
            string InfoUrl;
            Version NewVersion = ReadPad(out DownloadUrl, out InfoUrl);
            return NewVersion > Tools.Version ? NewVersion.ToString() : null;
        }

        private static Version ReadPad(out string DownloadUrl, out string InfoUrl)
        {
            XmlDocument Pad = new XmlDocument();
            if (new Uri(SoftwareSettings.UpdateUrl).IsFile)
            {
                Pad.LoadXml(Tools.Load(new Uri(SoftwareSettings.UpdateUrl).LocalPath));
            }
            else
            {
                Pad.LoadXml(Tools.DownloadText(SoftwareSettings.UpdateUrl));
            }
            DownloadUrl = GetText(Pad, "//Web_Info/Download_URLs/Primary_Download_URL");
            InfoUrl = GetText(Pad, "//Web_Info/Application_URLs/Application_Info_URL");
            return new Version(GetText(Pad, "//Program_Info/Program_Version"));
        }

        private static string GetText(XmlDocument Pad, string Path)
        {
            XmlNode N = Pad.SelectSingleNode(Path);
            return N == null ? null : N.InnerText.Trim();
        }
        #endregion

        #region DIALOG
        /// <summary>
        /// With Start the dialog checks at once; otherwise it waits for OK on its start page.
        /// </summary>
        public static Update Create(bool Start)
        {
            return new Update(Start);
        }

        public Update(bool Start)
            : base(false, false)
        {
            MyTimer.Interval = 200;
            Text = Lang.Get("Update");
            Icon = ImageManager.GetIconFromImage("Update");
            AddDefaultDialogButton(DialogButtonTypes.OK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            SetInnerSize(new Size(450, (int)(Art.TextHeight * 7)));
            CenterParent();
            if (Start)
            {
                StartCheck();
            }
        }

        /// <summary>
        /// The PAD file is read on a thread; the timer, on the UI thread, turns its result into the
        /// next page and follows the download.
        /// </summary>
        private void StartCheck()
        {
            MyPage = UpdatePage.Checking;
            MyTimer.Tick += new EventHandler(MyTimer_Tick);
            MyTimer.Start();
            SafeThread.Start(new VEmpty(DialogCheck)).IsBackground = true;
        }

        private void DialogCheck()
        {
            try
            {
                MyVersion = ReadPad(out MyDownloadUrl, out MyInfoUrl);
                if (MyVersion <= Tools.Version)
                {
                    MyChecked = UpdatePage.UpToDate;
                }
                else if (MyVersion.Major > Tools.Version.Major || string.IsNullOrEmpty(MyDownloadUrl))
                {
                    MyChecked = UpdatePage.MajorUpdate;
                }
                else
                {
                    MyChecked = UpdatePage.Downloading;
                }
            }
            catch (Exception E)
            {
                MyError = E.Message;
                MyChecked = UpdatePage.Error;
            }
        }

        private void MyTimer_Tick(object sender, EventArgs e)
        {
            if (MyPage == UpdatePage.Checking && MyChecked != UpdatePage.Checking)
            {
                MyPage = MyChecked;
                if (MyPage == UpdatePage.Downloading)
                {
                    string Name = Path.GetFileName(new Uri(MyDownloadUrl).AbsolutePath);
                    MyDownload = new CacheDownload(MyDownloadUrl, SystemInformation.TempFolder + Path.DirectorySeparatorChar + Name);
                }
            }
            else if (MyPage == UpdatePage.Downloading && (MyDownload.Success || MyDownload.Failed))
            {
                MyError = MyDownload.Error;
                MyPage = MyDownload.Success ? UpdatePage.Install : UpdatePage.Error;
            }
            if (MyPage != UpdatePage.Checking && MyPage != UpdatePage.Downloading)
            {
                MyTimer.Stop();
            }
            AddInvalidate();
        }

        /// <summary>
        /// OK moves the dialog on: check, install (after OnCheckSave agrees) or open the product
        /// page; on the other pages it closes. Install closes it with Yes, upon which the caller
        /// ends the program.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            switch (MyPage)
            {
                case UpdatePage.Start:
                    StartCheck();
                    AddInvalidate();
                    return;
                case UpdatePage.Checking:
                case UpdatePage.Downloading:
                    return;
                case UpdatePage.Install:
                    if (OnCheckSave != null && !OnCheckSave())
                    {
                        return;
                    }
                    Process.Start(new ProcessStartInfo(MyDownload.Filename) { UseShellExecute = true });
                    DialogResult = DialogResult.Yes;
                    Close();
                    return;
                case UpdatePage.MajorUpdate:
                    if (!string.IsNullOrEmpty(MyInfoUrl))
                    {
                        Tools.OpenWebBrowser(new Uri(MyInfoUrl));
                    }
                    break;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            MyTimer.Dispose();
            if (MyDownload != null && !MyDownload.Success)
            {
                MyDownload.Cancel();
            }
            base.OnClosing(e);
        }

        private string PageText
        {
            get
            {
                switch (MyPage)
                {
                    case UpdatePage.Checking:
                        return Lang.Get("UpdateChecking");
                    case UpdatePage.UpToDate:
                        return Lang.Get("UpdateUpToDate", Tools.Version.ToString());
                    case UpdatePage.Downloading:
                        string Progress = Lang.Get("Update") + " " + MyVersion + "\r\n" + Tools.BytesToMeg(MyDownload.Position);
                        if (MyDownload.Length > 0)
                        {
                            Progress += " / " + Tools.BytesToMeg(MyDownload.Length);
                        }
                        return Progress;
                    case UpdatePage.Error:
                        return Lang.Get("ErrorUpdate") + "\r\n\r\n" + MyError;
                    case UpdatePage.Install:
                        return Lang.Get("UpdateInstall", MyVersion.ToString());
                    case UpdatePage.MajorUpdate:
                        return Lang.Get("UpdateMajor", MyVersion.ToString());
                    default:
                        return Lang.Get("CheckForUpdatesHelp");
                }
            }
        }

        /// <summary>
        /// Reading InnerBounds also places the dialog buttons.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            MyInner = InnerBounds;
            base.OnResize(e);
        }

        protected override void OnRender(RenderEvent e)
        {
            base.OnRender(e);
            Rectangle B = MyInner;
            int IconSize = (int)(Art.TextHeight * 3);
            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Update"), new Rectangle(B.Left + Art.Gap, B.Top + Art.Gap, IconSize, IconSize));
            Rectangle TextBox = new Rectangle(B.Left + IconSize + Art.Gap * 2, B.Top + Art.Gap, B.Width - IconSize - Art.Gap * 3, B.Height - Art.Gap * 2);
            Art.DrawTextLeft(e.Graphics, PageText, Art.TextHeight, ArtColors.TextBrush, TextBox);
            if (MyPage == UpdatePage.Downloading && MyDownload.Length > 0)
            {
                Rectangle Bar = new Rectangle(TextBox.Left, TextBox.Bottom - (int)Art.TextHeight, TextBox.Width, (int)Art.TextHeight);
                e.Graphics.FillRectangle(ArtColors.ControlDarkBrush, Bar);
                e.Graphics.FillRectangle(ArtColors.HighlightBrush, new Rectangle(Bar.Left, Bar.Top, (int)(Bar.Width * ((float)MyDownload.Position / MyDownload.Length)), Bar.Height));
            }
        }
        #endregion
    }
}
