// The product's installer: 001's bootstrapper loads
// this assembly from its resource EInstaller.dll and calls InstallForm.Run. It copies the editor's
// program files, embedded here as EInstaller.Files.<name>, into the folder that 004's UninstallForm
// removes, in the manner of that dialog.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace EInstaller
{
	/// <summary>
	/// Stages of the install shown to the user.
	/// </summary>
	internal enum InstallStates
	{
		Warning, Installing, Finished, Failed
	}

	public class InstallForm : Form
	{
		private const string FilePrefix = "EInstaller.Files.";

		private Button MyNext = new Button();
		private ProgressBar MyProgress = new ProgressBar();
		private Label MyHeadline = new Label();
		private Label MyInfo = new Label();
		private InstallStates State = InstallStates.Warning;
		private string MyProductName = "DalraNia";
		private string MyFolder;
		private string[] MyFiles;

		/// <summary>
		/// Called by the bootstrapper with its first argument; null installs into Program Files.
		/// </summary>
		public static void Run(string Path)
		{
			Application.EnableVisualStyles();
			Application.Run(new InstallForm(Path));
		}

		public InstallForm(string NewFolder)
		{
			BackColor = Color.FromArgb(128, 222, 243);
			Text = MyProductName + " Installer";
			FormBorderStyle = FormBorderStyle.Fixed3D;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = false;
			MaximizeBox = false;

			// The folder UninstallForm removes, with " (x86)" dropped as it does, unless one is given.
			MyFolder = NewFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace(" (x86)", "") + "\\Contoso Apps\\" + MyProductName + "\\";
			MyFiles = Array.FindAll(typeof(InstallForm).Assembly.GetManifestResourceNames(), Name => Name.StartsWith(FilePrefix));

			MyHeadline.Font = new Font(Font.FontFamily, 18f);
			MyHeadline.Text = MyProductName + " Install";
			MyInfo.BackColor = Color.FromArgb(216, 244, 251);
			MyInfo.Padding = new Padding(8);
			MyInfo.Font = new Font(Font.FontFamily, 11f);
			MyInfo.Text = "This installs " + MyProductName + " into\r\n" + MyFolder + "\r\n\r\nClick Install to continue.";

			// One step for each file.
			MyProgress.Maximum = Math.Max(MyFiles.Length, 1);
			MyProgress.Visible = false;

			MyNext.Text = "Install";
			MyNext.Click += new EventHandler(MyNext_Click);

			Controls.Add(MyHeadline);
			Controls.Add(MyProgress);
			Controls.Add(MyInfo);
			Controls.Add(MyNext);
			ClientSize = new Size(400, 500);
		}

		/// <summary>
		/// One button drives the whole flow: Warning starts the copy, Failed or Finished closes the
		/// form.
		/// </summary>
		private void MyNext_Click(object sender, EventArgs e)
		{
			switch (State)
			{
				case InstallStates.Warning:
					MyNext.Enabled = false;
					MyNext.Text = "Installing...";
					State = InstallStates.Installing;
					MyProgress.Visible = true;
					new Thread(new ThreadStart(OnTick)).Start();
					break;

				case InstallStates.Failed:
				case InstallStates.Finished:
					Close();
					break;
			}
		}

		/// <summary>
		/// The worker thread only hands Install back to the UI thread.
		/// </summary>
		private void OnTick()
		{
			Invoke(new MethodInvoker(Install));
		}

		private void Install()
		{
			Application.DoEvents();

			try
			{
				Directory.CreateDirectory(MyFolder);
				for (int i = 0; i < MyFiles.Length; i++)
				{
					// Each file takes the resource's name less the prefix, e.g. DalraNia.exe.
					using (Stream Source = typeof(InstallForm).Assembly.GetManifestResourceStream(MyFiles[i]))
					using (Stream Target = File.Create(Path.Combine(MyFolder, MyFiles[i].Substring(FilePrefix.Length))))
					{
						Source.CopyTo(Target);
					}
					// lame, the encoder the editor runs from beside itself, stays executable off Windows.
					if (MyFiles[i] == FilePrefix + "lame" && Environment.OSVersion.Platform == PlatformID.Unix)
						Process.Start("chmod", "755 \"" + Path.Combine(MyFolder, "lame").Replace('\\', '/') + "\"").WaitForExit();
					MyProgress.Value++;
					Application.DoEvents();
				}
				MyInfo.Text = "Installation complete.";
				State = InstallStates.Finished;
			}
			catch (Exception e)
			{
				MyInfo.Text = "The installation could not be completed:\r\n" + e.Message;
				State = InstallStates.Failed;
			}

			MyNext.Enabled = true;
			MyNext.Focus();
			MyNext.Text = "Close";
			MyProgress.Visible = false;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing is blocked while files are copied so the install cannot stop halfway.
			if (State == InstallStates.Installing)
				e.Cancel = true;
			base.OnClosing(e);
		}

		protected override void OnResize(EventArgs e)
		{
			MyHeadline.Bounds = new Rectangle(15, 15, ClientSize.Width - 30, 45);
			MyInfo.Bounds = new Rectangle(10, 75, ClientSize.Width - 20, 265);
			MyProgress.Bounds = new Rectangle(18, 290, ClientSize.Width - 36, 30);
			MyNext.Bounds = new Rectangle(ClientSize.Width - 112, 350, 100, 40);
			base.OnResize(e);
		}
	}
}
