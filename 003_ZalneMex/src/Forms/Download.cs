using System;
using System.Drawing;
using System.IO;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// Fetches one URL into the user's downloads
    /// folder with a progress bar. ShowDialog returns OK once the file is complete, and Filename
    /// is then the local file.
    /// </summary>
    public class Download : RenderForm
    {
        private string MyUrl;
        private string MyFilename;
        private CacheDownload MyDownload;
        private System.Windows.Forms.Timer MyTimer = new System.Windows.Forms.Timer();
        private Rectangle MyInner;

        public static Download Create(string NewUrl)
        {
            return new Download(NewUrl);
        }

        public Download(string NewUrl)
            : base(false, false)
        {
            MyUrl = NewUrl;
            MyFilename = SystemInformation.DownloadFolder + Path.GetFileName(Uri.UnescapeDataString(new Uri(NewUrl).AbsolutePath));
            Text = Lang.Get("Downloading");
            Icon = ImageManager.GetIconFromImage("Import");
            AddDialogButton(DialogButtonTypes.AutoCancel);
            SetInnerSize(new Size(450, (int)(Art.TextHeight * 6)));
            CenterParent();
        }

        public string Filename
        {
            get { return MyFilename; }
        }

        protected override void OnShown(EventArgs e)
        {
            // The transfer starts only when the window is shown, so a dialog that is created but
            // never opened fetches nothing.
            MyDownload = new CacheDownload(MyUrl, MyFilename);
            // The timer ticks on the UI thread, so Tick can close the form and show a message
            // directly.
            MyTimer.Interval = 200;
            MyTimer.Tick += new EventHandler(MyTimer_Tick);
            MyTimer.Start();
            base.OnShown(e);
        }

        /// <summary>
        /// Closes with OK when the file is complete; a failure is shown and closes with Cancel.
        /// </summary>
        private void MyTimer_Tick(object sender, EventArgs e)
        {
            if (MyDownload.Success)
            {
                MyTimer.Stop();
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (MyDownload.Failed)
            {
                // Stopped before the message box, because the modal box keeps pumping messages and
                // another tick would report the same failure again.
                MyTimer.Stop();
                MessageForm.Show(this, MyDownload.Error, Text, "Error", MessageBoxButtons.OK);
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else
            {
                AddInvalidate();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            MyTimer.Dispose();
            // MyDownload is null when the form closes before it is shown. Closing early through
            // Cancel or the close box stops the transfer, and a finished file is kept.
            if (MyDownload != null && !MyDownload.Success)
            {
                MyDownload.Cancel();
            }
            base.OnClosing(e);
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
            Rectangle Line = new Rectangle(B.Left + Art.Gap, B.Top + Art.Gap, B.Width - Art.Gap * 2, (int)(Art.TextHeight * 2));
            string Progress = Path.GetFileName(MyFilename);
            if (MyDownload != null)
            {
                Progress += "  " + Tools.BytesToMeg(MyDownload.Position);
                // Without a known length (0 or less), only the bytes received so far are shown.
                if (MyDownload.Length > 0)
                {
                    Progress += " / " + Tools.BytesToMeg(MyDownload.Length);
                }
            }
            Art.DrawTextInCenterLeft(e.Graphics, Progress, Art.TextHeight, ArtColors.TextBrush, Line);

            Rectangle Bar = new Rectangle(Line.Left, Line.Bottom + Art.Gap, Line.Width, (int)Art.TextHeight);
            e.Graphics.FillRectangle(ArtColors.ControlDarkBrush, Bar);
            if (MyDownload != null && MyDownload.Length > 0)
            {
                // The float cast keeps the ratio from being truncated to 0 before the end. For
                // example, 1 000 000 of 4 000 000 bytes on a 400-pixel bar fills 100 pixels.
                e.Graphics.FillRectangle(ArtColors.HighlightBrush, new Rectangle(Bar.Left, Bar.Top, (int)(Bar.Width * ((float)MyDownload.Position / MyDownload.Length)), Bar.Height));
            }
        }
    }
}
