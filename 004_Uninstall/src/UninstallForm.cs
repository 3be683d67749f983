/*
 * Runs a one-window uninstaller that moves from Warning to Installing and then to Finished or
 * Failed, with one button whose click meaning depends on that state. Starting the uninstall spawns
 * a thread that only marshals Install back onto the UI thread. There, shortcuts, registry entries
 * and the product folder are removed in three steps that match the progress bar's Max of 3. Pause
 * pumps messages between steps so the bar repaints, and closing is refused while Installing.
 * Product files are deleted by a hidden batch script that retries each deletion until the file is
 * gone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;

using Uninstall.Languages;
using Uninstall.Controls;
using Uninstall.Utilities;

namespace Uninstall
{
	public class UninstallForm : Form
	{
		private PushButton MyNext = new PushButton();
		private Controls.Progress MyProgress = new Progress();
		private int TotalSteps = 0;
		private InstallStates State = InstallStates.Warning;
		private string MyError;
		private string MyProductName = "Untitled";

		private Color LightColor = Color.FromArgb(216, 244, 251);

		public UninstallForm(string NewName)
		{
			try
			{
				BackColor = Color.FromArgb(128, 222, 243);
				Icon = new Icon(typeof(UninstallForm), "Installer.ico");

				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);

				MyProductName = NewName;

				Text = MyProductName + " " + Lang.Get("Uninstaller");

				// There is one increment per step in Install; the three Value++ calls there must
				// stay in step with this count for the bar to fill.
				TotalSteps++;
				TotalSteps++;
				TotalSteps++;

				MyProgress.Max = TotalSteps;
				MyProgress.IsPercent = false;

				FormBorderStyle = FormBorderStyle.Fixed3D;
				StartPosition = FormStartPosition.CenterScreen;
				MinimizeBox = false;
				MaximizeBox = false;

				Controls.Add(MyProgress);
				MyProgress.Value = 0;
				MyProgress.Visible = false;

				Controls.Add(MyNext);
				MyNext.Text = new LangText("~Uninstall");
				MyNext.Click += new VObject(MyNext_Click);

				ClientSize = SoftwareSettings.DialogSize;
				BringToFront();

				DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
				DalreTo.OnChanged += new VEmpty(DalreTo_OnChanged);

				Tools.Track("Uninstaller");
			}
			catch (Exception e)
			{
				// A failure during setup still leaves a usable window: Fail switches to the Failed
				// state, which shows this error text and a Close button.
				MyError = Lang.Get("ErrorLoad") + "\r\n" + e.Message;
				Tools.Track("Error," + e.ToString());
				Fail();
			}
		}

		private void DalreTo_OnChanged()
		{
			// Events may arrive off the UI thread, so Invoke re-enters this method on the UI
			// thread before Refresh runs.
			if (InvokeRequired)
			{
				Invoke(new VEmpty(DalreTo_OnChanged));
				return;
			}

			DalreTo.Refresh();
		}

		private void DalreTo_OnLanguageChanged()
		{
			Text = MyProductName + " " + Lang.Get("Uninstaller");

			Invalidate();
		}

		private void MyNext_Click(object sender)
		{
			switch (State)
			{
				case InstallStates.Warning:
					MyNext.Enabled = false;
					MyNext.Text = new LangText("~Uninstalling");

					State = InstallStates.Installing;
					MyProgress.Visible = true;
					Invalidate();

					// The worker thread only calls OnTick, which hands Install to the UI thread
					// through Invoke and waits for it.
					ThreadStart Starter = new ThreadStart(OnTick);
					Thread Thread = new Thread(Starter);
					Thread.Start();
					break;

				case InstallStates.Failed:
					Close();
					break;

				case InstallStates.Finished:
					Close();
					break;
			}
		}

		private void OnTick()
		{
			if (InvokeRequired)
			{
				Invoke(new VEmpty(Install));
				return;
			}

			Install();
		}

		private void Pause()
		{
			// Install runs on the UI thread, so DoEvents lets pending paints from the Value change
			// through before the 200 ms sleep.
			Application.DoEvents();
			Thread.Sleep(200);
		}

		private string GetProgramFiles()
		{
			// Removing ' (x86)' maps a path such as C:\Program Files (x86) to C:\Program Files.
			return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace(" (x86)", "");
		}

		private void Install()
		{
			Application.DoEvents();

			try
			{
				string UninstallPath = GetProgramFiles() + "\\Contoso Apps\\";
				string StartFile = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\" + MyProductName + ".lnk";
				string DesktopFile = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + MyProductName + ".lnk";

				if (File.Exists(StartFile))
					File.Delete(StartFile);
				if (File.Exists(DesktopFile))
					File.Delete(DesktopFile);

				MyProgress.Value++;

				Pause();

				RemoveRegistry();

				MyProgress.Value++;

				Pause();

				BatchRemove(UninstallPath);

				MyProgress.Value++;

				Pause();

				MyNext.Enabled = true;
				MyNext.Focus();
				MyNext.Text = new LangText("~Close");
				// Finished lets the next click close the form and lifts the block in OnClosing.
				State = InstallStates.Finished;

				MyProgress.Visible = false;
				Invalidate();
			}
			catch (Exception e)
			{
				MyError = Lang.Get("Error") + "\r\n" + e.Message;
				Tools.Track("Error," + e.ToString());
				Fail();
			}
		}

		private void RemoveRegistry()
		{
			Tools.RemoveReg(MyProductName);

			// Fiddle
			if (MyProductName.EndsWith(" 1"))
				Tools.RemoveReg(MyProductName.Substring(0, MyProductName.Length - 2));
		}

		private void Fail()
		{
			MyNext.Enabled = true;
			MyNext.Text = new LangText("~Close");
			State = InstallStates.Failed;

			MyProgress.Visible = false;
			Invalidate();
		}

		private string EscapeBatch(string Value)
		{
			// Percent signs are doubled so the batch interpreter treats them as literal characters
			// in paths.
			return Value.Replace("%", "%%");
		}

		private void BatchRemove(string Dir)
		{
			if (Directory.Exists(Dir + MyProductName))
			{
				string BatchFile = Path.GetTempPath() + "uninws.bat";

				string Text = "";
				string[] Files = Directory.GetFiles(Dir + MyProductName);
				for (int i = 0; i < Files.Length; i++)
				{
					// Each file gets a numbered loop label that retries del until the file no
					// longer exists. With two files the script holds Repeat0 and Repeat1.
					Text += ":Repeat" + i + @"
del """ + EscapeBatch(Files[i]) + @"""
if exist """ + EscapeBatch(Files[i]) + @""" goto Repeat" + i
	+ @"
";
				}

				// When the product folder is the only subdirectory, the parent vendor folder is
				// removed too. In both branches the script deletes itself last.
				if (Directory.GetDirectories(Dir).Length == 1)
				{
					Text += @"rmdir """ + EscapeBatch(Dir + MyProductName) + @"""
rmdir """ + EscapeBatch(Dir) + @"""
del """ + EscapeBatch(BatchFile) + @"""
";
				}
				else
				{
					Text += @"rmdir """ + EscapeBatch(Dir + MyProductName) + @"""
del """ + EscapeBatch(BatchFile) + @"""
";
				}

				StreamWriter SW = new StreamWriter(BatchFile);
				SW.WriteLine(Text);
				SW.Close();

				ProcessStartInfo Info = new ProcessStartInfo(BatchFile);
				Info.WindowStyle = ProcessWindowStyle.Hidden;

				// The process is started but not awaited, so removal can still be running after
				// Install reports Finished.
				Process.Start(Info);
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (State == InstallStates.Installing)
				e.Cancel = true;
			base.OnClosing(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Turning TopMost on and then off raises the window above others once without keeping
			// it on top.
			this.TopMost = true;
			this.TopMost = false;

			base.OnLoad(e);
		}

		protected override void OnResize(EventArgs e)
		{
			MyProgress.Bounds = new Rectangle(18, 110, ClientSize.Width - 36, 30);
			// The button is 100 pixels wide and sits 12 pixels from the right edge, below the
			// 265-tall panel that ends at y 340.
			MyNext.Bounds = new Rectangle(ClientSize.Width - 112, 350, 100, 40);
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (SoftwareSettings.DialogBackground != null)
				e.Graphics.DrawImage(SoftwareSettings.DialogBackground, 0, 0, ClientSize.Width, ClientSize.Height);

			Art.Smooth(e.Graphics);

			Rectangle Icon = new Rectangle(15, 15, 50, 50);
			Rectangle Headline = new Rectangle(80, 15, ClientSize.Width - 105, 33);
			Rectangle Subline = new Rectangle(80, 50, ClientSize.Width - 105, 15);

			Art.DrawImageInCentre(e.Graphics, SoftwareSettings.InstallBoxIcon, Icon);

			Version Version = Tools.Version;
			Art.DrawTextInCenterLeft(e.Graphics, MyProductName + " " + Lang.Get("Uninstall"), Headline.Height * 0.95f, Art.ShadowBrush, new Rectangle(Headline.Left + 1, Headline.Top + 1, Headline.Width, Headline.Height));
			Art.DrawTextInCenterLeft(e.Graphics, MyProductName + " " + Lang.Get("Uninstall"), Headline.Height * 0.95f, Brushes.Black, Headline);
			Art.DrawTextInCenterLeft(e.Graphics, Version.Major + "." + Version.Minor + "." + Version.Build, Subline.Height * 0.9f, Brushes.Black, Subline);


			Rectangle Menu = new Rectangle(10, 75, ClientSize.Width - 20, 265);
			Art.FillRoundRectangle(e.Graphics, Art.MenuBrush, Menu);

			Rectangle MainArea = new Rectangle(Menu.Left + 8, Menu.Top + 8, Menu.Width - 16, Menu.Height - 16);
			// The panel text follows State, so each state change must be followed by Invalidate
			// for the new text to show.
			switch (State)
			{
				case InstallStates.Warning:
					Art.DrawTextLeft(e.Graphics, Lang.Get("UninstallInstructions", MyProductName), 16f, Brushes.Black, MainArea);
					break;

				case InstallStates.Failed:
					Art.DrawTextLeft(e.Graphics, MyError, 12.5f, Brushes.Black, MainArea);
					break;

				case InstallStates.Installing:
					Art.DrawTextLeft(e.Graphics, Lang.Get("Uninstalling"), 16f, Brushes.Black, MainArea);
					break;

				case InstallStates.Finished:
					Art.DrawTextLeft(e.Graphics, Lang.Get("Complete"), 16f, Brushes.Black, MainArea);
					break;
			}

			base.OnPaint(e);
		}
	}
}
