using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using Xunit;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// The help menu's and the maker's web jobs from the main window that P.Main opens after the
    /// trial dialog: demos, clip art, the update notice, feedback and the licence server reach the
    /// replacement server in stubs/WebServer through the program's own proxy setting; without it
    /// the code's own errors show. The language jobs switch and save word lists.
    /// </summary>
    public class HelpJobTests
    {
        static HelpJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        List<string> Messages = new List<string>();
        /// <summary>
        /// Acts on a visible modal dialog other than a message box and returns true when it did;
        /// a message box gets the button Reply names for its text.
        /// </summary>
        Func<RenderForm, bool> Answer = Form => false;
        Func<string, string> Reply = Text => Text.Contains("?") ? "AutoNo" : "AutoOK";

        void Run(Action<AnimatorForm> Job)
        {
            Exception Error = null;
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Answerer = new System.Windows.Forms.Timer();
                Answerer.Interval = 100;
                Answerer.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms)
                    {
                        RenderForm Form = Open as RenderForm;
                        if (Form is MessageForm && Form.Visible)
                        {
                            string Text = (string)Field(Form, "MyMessage");
                            Messages.Add(Text);
                            typeof(RenderForm).GetMethod("MyDialogButtons_OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, Reply(Text) });
                            return;
                        }
                        if (Form != null && Form.Visible && Form.Modal && Answer(Form))
                        {
                            return;
                        }
                    }
                };
                Answerer.Start();
                try
                {
                    SoftwareSettings.Load("Animator", "AN");
                    SoftwareSettings.SetString("LastFile", "");
                    using (StreamReader Reader = new StreamReader(typeof(P).Assembly.GetManifestResourceStream("DalraNia.Languages." + LanguageNames.USEnglish + ".xml")))
                    {
                        Lang.Add(Reader.ReadToEnd());
                    }
                    Icons.Load();
                    AnimatorForm F = new AnimatorForm(null);
                    Job(F);
                    F.Dispose();
                }
                catch (Exception E)
                {
                    Error = E;
                }
                Answerer.Dispose();
                foreach (Type T in new Type[] { typeof(DemosForm), typeof(DalraNia.Forms.ClipArtForm) })
                {
                    RenderForm Gallery = (RenderForm)T.GetField("MyForm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    if (Gallery != null)
                    {
                        Gallery.Dispose();
                    }
                }
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Assert.True(Runner.Join(60000), "a dialog did not close");
            if (Error != null)
            {
                throw new Exception(Error.ToString());
            }
        }

        /// <summary>
        /// Starts stubs/WebServer on a free port of this machine and points the proxy setting at
        /// it, as the Internet settings dialog does; what the server logs is kept in Log.
        /// </summary>
        Process Server;
        List<string> Log = new List<string>();

        int StartServer(string Files = null)
        {
            TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
            Free.Start();
            int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
            Free.Stop();
            DirectoryInfo Folder = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(HelpJobTests).Assembly.CodeBase).LocalPath));
            while (!Directory.Exists(Path.Combine(Folder.FullName, "stubs")))
            {
                Folder = Folder.Parent;
            }
            ProcessStartInfo Start = new ProcessStartInfo("python3", "\"" + Path.Combine(Folder.FullName, "stubs", "WebServer", "server.py") + "\" " + Port + (Files == null ? "" : " \"" + Files + "\""));
            Start.UseShellExecute = false;
            Start.RedirectStandardOutput = true;
            Start.RedirectStandardError = true;
            Server = Process.Start(Start);
            Server.ErrorDataReceived += (s, e) => { lock (Log) { Log.Add(e.Data); } };
            Server.BeginErrorReadLine();
            Assert.StartsWith("Serving", Server.StandardOutput.ReadLine());
            return Port;
        }

        static void UseProxy(int Port)
        {
            SoftwareSettings.SetBoolean("OverrideProxy", true);
            SoftwareSettings.SetString("ProxyAddress", "http://127.0.0.1");
            SoftwareSettings.SetInteger("ProxyPort", Port);
        }

        void Stop()
        {
            SoftwareSettings.SetBoolean("OverrideProxy", false);
            SoftwareSettings.SetString("LastFile", "");
            SoftwareSettings.Save();
            if (Server != null)
            {
                Server.Kill();
                Server.WaitForExit();
            }
        }

        static T Find<T>(ControlList List) where T : RenderControl
        {
            for (int I = 0; I < List.Count; I++)
            {
                T Inner = List[I] as T ?? Find<T>(List[I].Controls);
                if (Inner != null)
                {
                    return Inner;
                }
            }
            return null;
        }

        /// <summary>
        /// Clicks the first tile of a gallery dialog once its list has loaded and been laid out.
        /// </summary>
        static bool ClickTile<T>(RenderForm Form) where T : RenderControl
        {
            T Tile = Find<T>(Form.Controls);
            if (Tile == null || Tile.Width == 0)
            {
                return false;
            }
            Tile.OnMouseDown(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
            Tile.OnMouseUp(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
            return true;
        }

        static Library Lib(AnimatorForm F)
        {
            return ((MovieEditor)Field(F, "MyMovie")).Movie.Library;
        }

        [Fact]
        public void DemoDownloadsAndOpens()
        {
            string Downloaded = ZalneMex.Render.SystemInformation.DownloadFolder + "Circle.hani";
            Answer = Form => Form is DemosForm && ClickTile<DemoButton>(Form);
            try
            {
                UseProxy(StartServer());
                Run(F =>
                {
                    Menu(F, "Demos");
                    Assert.NotNull(Lib(F)["Circle1"]);
                    Assert.StartsWith("Circle.hani", F.Text);
                });
                Assert.Empty(Messages);
            }
            finally
            {
                Stop();
                File.Delete(Downloaded);
            }
        }

        [Fact]
        public void ClipArtImageIsImported()
        {
            string Downloaded = ZalneMex.Render.SystemInformation.DownloadFolder + "Star.png";
            Answer = Form => Form is DalraNia.Forms.ClipArtForm && ClickTile<ClipArtButton>(Form);
            try
            {
                UseProxy(StartServer());
                Run(F =>
                {
                    Menu(F, "ClipArt");
                    Assert.IsType<BitmapItem>(Lib(F)["Star"]);
                });
                Assert.Empty(Messages);
            }
            finally
            {
                Stop();
                File.Delete(Downloaded);
            }
        }

        /// <summary>
        /// A PAD file naming a newer version makes the main window, run as P.Main runs it, ask
        /// after the background check; Yes opens the update dialog, which downloads the installer
        /// the file names, and OK on "ready to install" starts it and ends Application.Run.
        /// </summary>
        [Fact]
        public void UpdateIsAnnouncedDownloadedAndItsInstallerEndsTheEditor()
        {
            string Files = Path.Combine(Path.GetTempPath(), "HelpJobTests" + Guid.NewGuid().ToString("N"));
            string Installer = Path.Combine(ZalneMex.Render.SystemInformation.TempFolder, "HelpJobTestsSetup.exe");
            string Newer = new Version(Tools.Version.Major, Tools.Version.Minor + 1, 0).ToString();
            Directory.CreateDirectory(Path.Combine(Files, "Downloads"));
            File.WriteAllText(Path.Combine(Files, "Downloads", "DalraNia" + Tools.Version.Major + "PAD.xml"), "<XML_DIZ_INFO><Program_Info><Program_Version>" + Newer + "</Program_Version></Program_Info><Web_Info><Download_URLs><Primary_Download_URL>http://updates.example/Downloads/HelpJobTestsSetup.exe</Primary_Download_URL></Download_URLs></Web_Info></XML_DIZ_INFO>");
            // A managed file with no entry point: mono starts it and it ends at once.
            File.Copy(typeof(Update).Assembly.Location, Path.Combine(Files, "Downloads", "HelpJobTestsSetup.exe"));
            Reply = Text => "AutoYes";
            Answer = Form =>
            {
                if (!(Form is Update) || (UpdatePage)Field(Form, "MyPage") < UpdatePage.Error)
                {
                    return false;
                }
                ((Update)Form).OnDialogButton("OK");
                return true;
            };
            try
            {
                UseProxy(StartServer(Files));
                SoftwareSettings.UpdateUrl = "http://updates.example/Download.aspx?Name=Downloads/DalraNia" + Tools.Version.Major + "PAD.xml";
                SoftwareSettings.SetString("LastUpdateCheck", "2000.01.01 00:00:00");
                Run(F =>
                {
                    Update.BackgroundCheck();
                    System.Windows.Forms.Application.Run(F);
                });
                Assert.Equal(new string[] { Lang.Get("Update") + " " + Newer + "\r\n\r\n" + Lang.Get("UpdateAvailable") }, Messages);
                Assert.Equal(File.ReadAllBytes(typeof(Update).Assembly.Location), File.ReadAllBytes(Installer));
            }
            finally
            {
                SoftwareSettings.UpdateUrl = null;
                Stop();
                Directory.Delete(Files, true);
                File.Delete(Installer);
            }
        }

        /// <summary>
        /// Ticking "Use proxy" in the preferences shows its address and port rows below it at once.
        /// </summary>
        [Fact]
        public void UseProxyShowsItsRowsWhenTicked()
        {
            try
            {
                Run(F =>
                {
                    DalraNia.Forms.PreferencesForm Form = DalraNia.Forms.PreferencesForm.Create();
                    PropertyBoolean Proxy = (PropertyBoolean)Field(Form, "MyOverrideProxy");
                    Proxy.Value = true;
                    Assert.True(((RenderControl)Field(Form, "MyProxyAddress")).Top > Proxy.Top);
                    Form.Dispose();
                });
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void FeedbackReachesTheServer()
        {
            try
            {
                UseProxy(StartServer());
                Run(F => Assert.True(Tools.Feedback(F, "Works well", "Version 1")));
                Thread.Sleep(200);
                lock (Log)
                {
                    Assert.Contains(Log, Line => Line != null && Line.Contains("feedback: Works well Details=Version 1"));
                }
            }
            finally
            {
                Stop();
            }
        }

        /// <summary>
        /// Downloaded text is read 128 bytes at a time; a two-byte character cut by a read comes
        /// back whole.
        /// </summary>
        [Fact]
        public void DownloadedTextKeepsItsCharacters()
        {
            string Files = Path.Combine(Path.GetTempPath(), "HelpJobTests" + Guid.NewGuid().ToString("N"));
            string Text = "a" + new string('\u00e9', 100);
            Directory.CreateDirectory(Files);
            File.WriteAllText(Path.Combine(Files, "Words.txt"), Text);
            try
            {
                UseProxy(StartServer(Files));
                Run(F => Assert.Equal(Text, Tools.DownloadText("http://www.studio.example/Words.txt")));
            }
            finally
            {
                Stop();
                Directory.Delete(Files, true);
            }
        }

        /// <summary>
        /// The about box shows the version page, and its licence page the trial state: no key is
        /// active, so one can be entered and there is nothing to deactivate.
        /// </summary>
        [Fact]
        public void AboutShowsTheTrialState()
        {
            Run(F =>
            {
                CustomerFeedback About = CustomerFeedback.Create(true);
                Assert.Equal(LPage.Warning, (LPage)Field(About, "MyPage"));
                typeof(CustomerFeedback).GetMethod("MyNext_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(About, new object[] { null });
                Assert.Equal(LPage.LK, (LPage)Field(About, "MyPage"));
                Assert.True(((RenderControl)Field(About, "MyK")).Enabled);
                Assert.False(((RenderControl)Field(About, "MyD")).Visible);
                Assert.False(SoftwareSettings.HA);
                About.Dispose();
            });
        }

        /// <summary>
        /// The licence server's stand-in refuses activation and deactivation of any key, so the
        /// trial check stays as it was.
        /// </summary>
        [Fact]
        public void LicenceServerRefuses()
        {
            try
            {
                UseProxy(StartServer());
                Run(F =>
                {
                    int Version = 0, Spec = 0;
                    Assert.False(CustomerFeedback.A(F, "ABCDEFGHJKLM", null, ref Version, ref Spec));
                    Assert.False(CustomerFeedback.D(F, "ABCDEFGHJKLM"));
                    Assert.False(SoftwareSettings.HA);
                });
                Assert.Equal(2, Messages.Count);
                Assert.StartsWith(Lang.Get("ErrorActivateInvalid"), Messages[0]);
                Assert.StartsWith(Lang.Get("ErrorActivateInvalid"), Messages[1]);
            }
            finally
            {
                Stop();
            }
        }

        /// <summary>
        /// With the proxy pointing at a port where nothing listens, each job shows the code's own
        /// error and the editor goes on working.
        /// </summary>
        [Fact]
        public void WithoutTheServerErrorsShowAndTheEditorStaysUsable()
        {
            List<string> Galleries = new List<string>();
            Answer = Form =>
            {
                GridViewer List = Find<GridViewer>(Form.Controls);
                if (List == null || List.Error == null)
                {
                    return false;
                }
                Galleries.Add(List.Error);
                Form.Close();
                return true;
            };
            try
            {
                TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
                Free.Start();
                UseProxy(((IPEndPoint)Free.LocalEndpoint).Port);
                Free.Stop();
                SoftwareSettings.UpdateUrl = "http://updates.example/Download.aspx?Name=Downloads/DalraNia" + Tools.Version.Major + "PAD.xml";
                Run(F =>
                {
                    Menu(F, "Demos");
                    Menu(F, "ClipArt");
                    Assert.False(Tools.Feedback(F, "Works well"));
                    Assert.ThrowsAny<WebException>(() => Update.Check());
                    Menu(F, "AddCircle");
                    Assert.Equal(1, Lib(F).Count);
                });
                Assert.Equal(2, Galleries.Count);
                Assert.Single(Messages);
                Assert.StartsWith(Lang.Get("ErrorFeedback"), Messages[0]);
            }
            finally
            {
                SoftwareSettings.UpdateUrl = null;
                Stop();
            }
        }

        /// <summary>
        /// Choosing a language with a word list switches the words; the language editor's words are
        /// saved to the user's Languages folder, which Lang.Load reads first at the next start.
        /// </summary>
        [Fact]
        public void LanguageSwitchesAndEditedWordsAreSaved()
        {
            string Saved = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar + "German.xml";
            try
            {
                Run(F =>
                {
                    Lang.Add("<Language name=\"German\"><Word name=\"Save\">Speichern</Word></Language>");
                    DalreTo.Language = LanguageNames.USEnglish;
                    DalreTo.Language = LanguageNames.German;
                    Assert.Equal("Speichern", Lang.Get("Save"));

                    LanguageEditor Editor = LanguageEditor.Create("~Save");
                    ((TextBoxPlus)Field(Editor, "MyValue")).Text = "Sichern";
                    Editor.OnDialogButton("OK");
                    Assert.Equal("Sichern", Lang.Get("Save"));
                });
                Assert.Contains("<Word name=\"Save\">Sichern</Word>", File.ReadAllText(Saved));
            }
            finally
            {
                DalreTo.Language = LanguageNames.USEnglish;
                File.Delete(Saved);
            }
        }
    }
}
