using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Uninstall;
using Uninstall.Controls;
using Uninstall.Languages;
using Xunit;

namespace DalraNia.Tests
{
	public class UninstallTests
	{
		// The paths as UninstallForm builds them.
		private static readonly string Dir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Replace(" (x86)", "") + "\\Contoso Apps\\";
		private static readonly string Batch = Path.GetTempPath() + "uninws.bat";

		/// <summary>
		/// Runs Uninstall.exe from its start in an application domain of its own, as a new process
		/// would, clicks Uninstall when asked, and closes the dialog once it is no longer
		/// uninstalling. Returns the title, button text, state, error and the Error word.
		/// </summary>
		public class Driver : MarshalByRefObject
		{
			public string[] Run(string Name, bool Uninstall)
			{
				UninstallForm Shown = null;
				string[] Result = null;
				Timer Poll = new Timer();
				Poll.Interval = 200;
				Poll.Tick += delegate
				{
					if (Shown == null)
					{
						Shown = Application.OpenForms.OfType<UninstallForm>().FirstOrDefault();
						// A mouse release on the button is the user's click.
						if (Shown != null && Uninstall)
							typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Shown.Controls.OfType<PushButton>().First(), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
					}
					else if (Field(Shown, "State") != "Installing")
					{
						Poll.Stop();
						Result = new string[] { Shown.Text, Shown.Controls.OfType<PushButton>().First().Text, Field(Shown, "State"), Field(Shown, "MyError"), Lang.Get("Error") };
						Shown.Close();
					}
				};
				Poll.Start();
				AppDomain.CurrentDomain.ExecuteAssembly(typeof(UninstallForm).Assembly.Location, new string[] { Name });
				return Result;
			}

			private static string Field(UninstallForm Form, string Name)
			{
				return Convert.ToString(typeof(UninstallForm).GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form));
			}
		}

		private static string[] RunUninstaller(string Name, bool Uninstall)
		{
			AppDomainSetup Setup = new AppDomainSetup();
			Setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			AppDomain Domain = AppDomain.CreateDomain(Name, null, Setup);
			try
			{
				return ((Driver)Domain.CreateInstanceAndUnwrap(typeof(Driver).Assembly.FullName, typeof(Driver).FullName)).Run(Name, Uninstall);
			}
			finally
			{
				AppDomain.Unload(Domain);
			}
		}

		/// <summary>
		/// Prepares an install folder with two files where the uninstaller looks for it.
		/// </summary>
		private static string Prepare()
		{
			string Name = "DrarevexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
			if (File.Exists(Batch))
				File.Delete(Batch);
			Directory.CreateDirectory(Dir);
			Directory.CreateDirectory(Dir + Name);
			File.WriteAllText(Path.Combine(Dir + Name, Name + ".exe"), "");
			File.WriteAllText(Path.Combine(Dir + Name, "100% ZalneMex.dll"), "");
			return Name;
		}

		private static void CleanUp(string Name)
		{
			if (Directory.Exists(Dir + Name))
				Directory.Delete(Dir + Name, true);
			if (Directory.Exists(Dir) && Directory.GetFileSystemEntries(Dir).Length == 0)
				Directory.Delete(Dir);
			if (File.Exists(Batch))
				File.Delete(Batch);
			else if (Directory.Exists(Batch))
				Directory.Delete(Batch);
		}

		[Fact]
		public void StartClosesTheRunningProductThenShowsTheDialog()
		{
			string Name = "DrarevexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string Copy = Path.Combine(Path.GetTempPath(), Name + ".exe");
			// A running program whose file name starts with the product name.
			File.Copy("/bin/sleep", Copy);
			Process Running = Process.Start(Copy, "60");
			try
			{
				string[] Shown = RunUninstaller(Name, false);

				Assert.True(Running.HasExited);
				Assert.Equal(Name + " Uninstaller", Shown[0]);
				Assert.Equal("Uninstall", Shown[1]);
			}
			finally
			{
				if (!Running.HasExited)
					Running.Kill();
				File.Delete(Copy);
			}
		}

		[Fact]
		public void UninstallRemovesTheShortcutAndSchedulesEveryFile()
		{
			string Name = Prepare();
			string Shortcut = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + Name + ".lnk";
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			File.WriteAllText(Shortcut, "");
			try
			{
				string[] Shown = RunUninstaller(Name, true);

				Assert.False(File.Exists(Shortcut));
				string Text = File.ReadAllText(Batch);
				foreach (string Each in Directory.GetFiles(Dir + Name))
					Assert.Contains("del \"" + Each.Replace("%", "%%") + "\"", Text);
				Assert.Contains("rmdir \"" + Dir + Name + "\"", Text);
				// Where the batch cannot be started (no cmd.exe), the error is shown instead of
				// Complete.
				Assert.True(Shown[2] == "Finished" || Shown[3].StartsWith(Shown[4] + "\r\n"));
			}
			finally
			{
				File.Delete(Shortcut);
				CleanUp(Name);
			}
		}

		[Fact]
		public void FailureShowsTheErrorAndClose()
		{
			string Name = Prepare();
			// A folder where the removal batch is to be written.
			Directory.CreateDirectory(Batch);
			try
			{
				string[] Shown = RunUninstaller(Name, true);

				Assert.Equal("Failed", Shown[2]);
				Assert.StartsWith(Shown[4] + "\r\n", Shown[3]);
				Assert.Equal("Close", Shown[1]);
				Assert.Equal(2, Directory.GetFiles(Dir + Name).Length);
			}
			finally
			{
				CleanUp(Name);
			}
		}
	}
}
