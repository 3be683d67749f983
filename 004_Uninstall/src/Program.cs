/*
 * Entry point: takes the target name from the first argument or the executable's folder name,
 * loads settings and language tables, calls Tools.CloseApp and shows UninstallForm.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Uninstall.Languages;

namespace Uninstall
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			string FileName = null;
			if (args.Length > 0)
			{
				FileName = args[0];
			}
			else
			{
				// A folder named "Foo.Bar" yields "Foo", because the folder name is stripped like
				// an extension.
				FileName = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(Application.ExecutablePath));
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			if (FileName != null)
			{
				// Settings load before languages so Lang can read DalreTo.Language.
				DalreTo.Load();
				Lang.Load("Uninstall.Languages");
				Tools.CloseApp(FileName);
				Application.Run(new UninstallForm(FileName));
			}
			return 0;
		}
	}
}
