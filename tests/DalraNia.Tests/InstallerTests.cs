using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DalraNia.Tests
{
	public class InstallerTests
	{
		[Fact]
		public void BootstrapperRunsTheEmbeddedInstallerWhichCopiesTheProgramFiles()
		{
			// A fresh folder for each run, so leftovers from an earlier run can't make the file
			// checks pass. It is removed in the finally block.
			string Folder = Path.Combine(Path.GetTempPath(), "DrarevexInstallTest" + Guid.NewGuid().ToString("N"));
			Form Shown = null;
			string[] Files = null;
			string Result = null;
			// A Windows Forms timer ticks on this thread's message loop, so it fires while the
			// installer's dialog runs inside the entry point call below.
			Timer Poll = new Timer();
			Poll.Interval = 200;
			Poll.Tick += delegate
			{
				if (Shown == null)
				{
					// Clicks Install on the dialog that Run opened.
					Shown = Application.OpenForms.Cast<Form>().FirstOrDefault(Each => Each.GetType().FullName == "EInstaller.InstallForm");
					if (Shown != null)
						Shown.Controls.OfType<Button>().First().PerformClick();
				}
				else if (Shown.Controls.OfType<Button>().First().Text == "Close")
				{
					// The button reads "Close" only after installing has ended. Names and labels
					// are read before the click that closes the dialog.
					Poll.Stop();
					Files = Shown.GetType().Assembly.GetManifestResourceNames();
					Result = string.Join("\n", Shown.Controls.OfType<Label>().Select(Each => Each.Text));
					Shown.Controls.OfType<Button>().First().PerformClick();
				}
			};
			Poll.Start();
			try
			{
				// The bootstrapper's own start: resource EInstaller.dll, type EInstaller.InstallForm, Run(Folder).
				Assembly.Load("DrarevexInstaller").EntryPoint.Invoke(null, new object[] { new string[] { Folder } });

				Assert.Contains("Installation complete.", Result);
				Assert.Contains("EInstaller.Files.Uninstall.exe", Files);
				// Each embedded file should land under its resource name minus the prefix, so
				// "EInstaller.Files.lame" becomes "lame".
				foreach (string Each in Files)
					Assert.True(File.Exists(Path.Combine(Folder, Each.Substring("EInstaller.Files.".Length))), Each);
				// The editor runs the encoder from beside itself, so it must run from there.
				Process Lame = Process.Start(new ProcessStartInfo(Path.Combine(Folder, "lame"), "--version") { UseShellExecute = false, RedirectStandardOutput = true });
				Assert.Contains("LAME", Lame.StandardOutput.ReadToEnd());
			}
			finally
			{
				Poll.Dispose();
				if (Directory.Exists(Folder))
					Directory.Delete(Folder, true);
			}
		}
	}
}
