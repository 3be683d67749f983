using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Drarevex.Installer
{
  static class Program
  {
    static int Main( string[] Args )
    {
      string szPath = null;
      if( Args != null && Args.Length > 0 ) {
        szPath = Args[0];
      }
      try {
        string[] aszEmbeddedInstallers = Assembly.GetExecutingAssembly().GetManifestResourceNames();
        Stream InstallerStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "EInstaller.dll" );
        byte[] abyInstallerStreamBuffer = new byte[InstallerStream.Length];
        InstallerStream.Read( abyInstallerStreamBuffer, 0, (int)InstallerStream.Length );
        InstallerStream.Close();
        Assembly InstallerAssembly = Assembly.Load( abyInstallerStreamBuffer );
        Type InstallerFormType = InstallerAssembly.GetType( "EInstaller.InstallForm" );
        MethodInfo RunningTypeRunMethod = InstallerFormType.GetMethod( "Run" );
        // Run must be public and static with a single parameter; szPath stays null when no
        // argument was given.
        RunningTypeRunMethod.Invoke( null, new object[] { (object)szPath } );
      }
      catch( System.Exception e ) {
        // Any failure lands here, including a missing resource, type or method, and is shown as a
        // message box.
        MessageBox.Show( ( e is TargetInvocationException && e.InnerException != null ) ? e.InnerException.Message : e.Message, "Drarevex Installer", MessageBoxButtons.OK, MessageBoxIcon.Error );
      }
      return 0;
    }
  }
}
