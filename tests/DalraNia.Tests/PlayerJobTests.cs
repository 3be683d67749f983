using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using DalraNia.Forms;
using DalraNia.Scripting.CustomObjects;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// The player's jobs as the editor runs them: a movie file opened by the main window, Movie >
    /// Play (or the timeline window's Play), and the playing window read after a while, then
    /// closed as its close button does.
    /// </summary>
    public class PlayerJobTests
    {
        static PlayerJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        static string Frame(int Time, int X, int Y, bool Transition)
        {
            return "<Frame time=\"" + Time + "\" x=\"" + X + "\" y=\"" + Y + "\" zoomx=\"1.00\" zoomy=\"1.00\" visible=\"True\" transition=\"" + Transition + "\" />";
        }

        static string Scene(string Name, string Sprites, string Scripts)
        {
            return "<Scene name=\"" + Name + "\"><Layer name=\"L\" open=\"True\" lock=\"False\" hidden=\"False\" >" + Sprites + "</Layer>" + Scripts + "</Scene>\r\n";
        }

        /// <summary>
        /// Writes a .hani (a zip holding Animation.xml, and the library script file lib.js and the
        /// sound snd.mp3 when given) and returns its path.
        /// </summary>
        static string Hani(string Attributes, string Library, string Scenes, string LibraryScript = null, byte[] Sound = null)
        {
            string Folder = Path.Combine(Path.GetTempPath(), "PlayerJobTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "Images"));
            if (LibraryScript != null)
            {
                File.WriteAllText(Path.Combine(Folder, "Images", "lib.js"), LibraryScript);
            }
            if (Sound != null)
            {
                File.WriteAllBytes(Path.Combine(Folder, "Images", "snd.mp3"), Sound);
            }
            File.WriteAllText(Path.Combine(Folder, "Animation.xml"), "<Movie width=\"600\" height=\"400\" scale=\"Fit\" " + Attributes + ">\r\n<Library>" + Library + "</Library>\r\n" + Scenes + "</Movie>");
            new FastZip().CreateZip(Folder + ".hani", Folder, true, null);
            return Folder + ".hani";
        }

        static void Call(object O, string Name, params object[] Args)
        {
            O.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(O, Args);
        }

        /// <summary>
        /// Opens the movie in the main window as P.Main does with a file argument, and runs Job on
        /// it; once a window of type T has played for Milliseconds, Check runs on it and it is
        /// closed.
        /// </summary>
        static void Play<T>(string Hani, Action<AnimatorForm> Job, int Milliseconds, Action<T> Check) where T : RenderForm
        {
            Exception Error = null;
            bool Checked = false;
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Closer = new System.Windows.Forms.Timer();
                try
                {
                    SoftwareSettings.Load("Animator", "AN");
                    SoftwareSettings.SetString("LastFile", "");
                    using (StreamReader Reader = new StreamReader(typeof(P).Assembly.GetManifestResourceStream("DalraNia.Languages." + LanguageNames.USEnglish + ".xml")))
                    {
                        Lang.Add(Reader.ReadToEnd());
                    }
                    Icons.Load();
                    AnimatorForm F = new AnimatorForm(Hani);
                    Closer.Interval = Milliseconds;
                    Closer.Tick += (s, e) =>
                    {
                        foreach (System.Windows.Forms.Form Shown in System.Windows.Forms.Application.OpenForms)
                        {
                            if (Shown is T)
                            {
                                Closer.Stop();
                                try
                                {
                                    Check((T)Shown);
                                    Checked = true;
                                }
                                catch (Exception E)
                                {
                                    Error = E;
                                }
                                Shown.Close();
                                return;
                            }
                        }
                    };
                    Closer.Start();
                    Job(F);
                    F.Dispose();
                }
                catch (Exception E)
                {
                    Error = E;
                }
                Closer.Dispose();
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.IsBackground = true;
            Runner.Start();
            Assert.True(Runner.Join(60000), "the player did not close");
            Assert.Null(Error);
            Assert.True(Checked, "no player was shown");
        }

        static ScriptMovie Script(Player P)
        {
            return (ScriptMovie)Field(Field(P, "MyMovie"), "MyMovieScript");
        }

        [Fact]
        public void PlayRunsAFrameScriptThatSetsATextBoxJumpsSceneAndKeepsACookie()
        {
            string Movie = Hani("loop=\"False\" autoplay=\"True\"", "<Box name=\"B\" /><TextBox name=\"T\">Original</TextBox>",
                Scene("First", "<Sprite item=\"B\">" + Frame(0, 100, 100, true) + Frame(30, 500, 300, false) + "</Sprite>",
                    "<Scripts><Script time=\"3\">TextBoxSet('msg', 'Hello from the frame');\nSetCookie('seen', 'yes', 1);\nGotoSceneName('Second');</Script></Scripts>") +
                Scene("Second", "<Sprite item=\"T\" scriptid=\"msg\">" + Frame(0, 300, 200, false) + Frame(100, 300, 200, false) + "</Sprite>", ""));
            Play<Player>(Movie, F => Menu(F, "Play"), 1500, P =>
            {
                Assert.Equal("Second", P.Movie.CurrentScene.Name);
                Assert.Equal("Hello from the frame", Script(P).TextBoxGet("msg"));
                Assert.True(Script(P).Playing);
                // The scene menu moves back to the first scene.
                Call(P, "MyControls_OnScene", 1);
                Assert.Equal("First", P.Movie.CurrentScene.Name);
            });
            Assert.Contains("seen", File.ReadAllText(Movie.Substring(0, Movie.Length - 5) + "_Cookies.xml"));
        }

        [Fact]
        public void TheControlsPauseSeekResumeAndRestartAndAClickRunsAButtonScript()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\"", "<Button name=\"Go\" onclick=\"Debug('clicked');\" />",
                Scene("S", "<Sprite item=\"Go\">" + Frame(0, 300, 200, true) + Frame(100, 300, 200, false) + "</Sprite>", ""));
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                ScriptMovie S = Script(P);
                Call(P, "MyControls_OnPause");
                Assert.False(S.Playing);
                Call(P, "MyControls_OnSelectFrame", 50.0);
                Assert.Equal(50, S.Frame);
                Assert.False(S.Playing);
                Call(P, "MyControls_OnResume");
                Assert.True(S.Playing);
                Call(P, "MyControls_OnRestart");
                Assert.Equal(0, S.Frame);
                MoviePlayer M = (MoviePlayer)Field(P, "MyMovie");
                RenderMouseEvent Centre = new RenderMouseEvent(M.Width / 2, M.Height / 2, MouseButtons.Left, 0);
                M.OnMouseMove(Centre);
                M.OnMouseDown(Centre);
                M.OnMouseUp(Centre);
                Assert.Contains("clicked", Field(P, "MyDebugText").ToString());
            });
        }

        [Fact]
        public void LibraryScriptFilesAndTheGeneralOnStartAndOnEndScriptsRun()
        {
            string Movie = Hani("loop=\"False\" autoplay=\"True\" general=\"var Greeting = Hello();\" onstart=\"Debug(Greeting + ' start');\" onend=\"Debug('end');\"",
                "<ScriptFile name=\"lib\" /><Box name=\"B\" />", Scene("S", "<Sprite item=\"B\">" + Frame(0, 100, 100, true) + Frame(6, 200, 100, false) + "</Sprite>", ""),
                "function Hello() { return 'hi'; }");
            Play<Player>(Movie, F => Menu(F, "Play"), 1500, P =>
            {
                Assert.Equal("hi start\r\nend\r\n", Field(P, "MyDebugText").ToString());
                Assert.False(Script(P).Playing);
            });
        }

        [Fact]
        public void ASoundOnTheTimelinePlaysWhenThePlayerReachesIt()
        {
            MemoryStream Mp3 = new MemoryStream();
            typeof(P).Assembly.GetManifestResourceStream("DalraNia.AudioVideo.Silent.mp3").CopyTo(Mp3);
            string Movie = Hani("loop=\"True\" autoplay=\"True\"", "<Sound name=\"snd\" /><Box name=\"B\" />",
                Scene("S", "<Sprite item=\"snd\"><Frame time=\"0\" play=\"True\" loop=\"True\" /></Sprite><Sprite item=\"B\">" + Frame(0, 100, 100, true) + Frame(50, 200, 100, false) + "</Sprite>", ""),
                null, Mp3.ToArray());
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                DalraNia.AudioVideo.AudioPlayer Sound = ((System.Collections.Generic.Dictionary<string, DalraNia.AudioVideo.AudioPlayer>)Field(Script(P), "MySounds"))["snd"];
                Assert.False(Sound.HasError);
                Assert.True(Sound.CurrentPosition > 0);
            });
        }

        [Fact]
        public void AScriptPromptAnsweredWithOKHandsBackItsText()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\" onstart=\"Debug(prompt('Name?', 'Bob'));\"", "<Box name=\"B\" />",
                Scene("S", "<Sprite item=\"B\">" + Frame(0, 100, 100, true) + Frame(50, 200, 100, false) + "</Sprite>", ""));
            Play<Player>(Movie, F =>
            {
                System.Windows.Forms.Timer Answer = new System.Windows.Forms.Timer();
                Answer.Interval = 100;
                Answer.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form Shown in System.Windows.Forms.Application.OpenForms)
                    {
                        ZalneMex.Controls.PushButton OK = Shown is ZalneMex.Forms.MessageForm && Shown.Visible ? Find(((RenderForm)Shown).Controls, "AutoOK") : null;
                        if (OK != null && OK.Width > 0)
                        {
                            Answer.Stop();
                            OK.OnMouseDown(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            OK.OnMouseUp(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            return;
                        }
                    }
                };
                Answer.Start();
                Menu(F, "Play");
                Answer.Dispose();
            }, 1500, P =>
            {
                Assert.Equal("Bob\r\n", Field(P, "MyDebugText").ToString());
            });
        }

        [Fact]
        public void AnImageViewerShownTwiceRunsItsChangeScriptOnceAndIsLetGoWhenThePlayerCloses()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\" general=\"var Changes = 0;\" onstart=\"ImageViewerNext('a');\"", "<ImageViewer name=\"V\" autoplay=\"False\" onchange=\"Changes++; Debug('changed ' + Changes);\" />",
                Scene("S", "<Sprite item=\"V\" scriptid=\"a\">" + Frame(0, 100, 100, true) + Frame(50, 200, 100, false) + "</Sprite><Sprite item=\"V\" scriptid=\"b\">" + Frame(0, 300, 100, false) + "</Sprite>", ""));
            ImageViewer Viewer = null;
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                Assert.Equal("changed 1\r\n", Field(P, "MyDebugText").ToString());
                Viewer = (ImageViewer)P.Movie.Library["V"];
            });
            Assert.Null(Field(Viewer, "OnIndexChanged"));
        }

        [Fact]
        public void ALinkDrawsItsTextInItsOverColourWhenHoveredAndAnHTMLItemItsText()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\"",
                "<Link name=\"L\" color=\"#0000FF\" overcolor=\"#FF0000\" usemouseover=\"True\" fontsize=\"20\">Open page</Link><HTML name=\"H\" color=\"#FFFF00\">&lt;b&gt;Hello&lt;/b&gt; &lt;i&gt;italic&lt;/i&gt;</HTML>",
                Scene("S", "<Sprite item=\"L\">" + Frame(0, 300, 200, true) + Frame(100, 300, 200, false) + "</Sprite><Sprite item=\"H\">" + Frame(0, 300, 320, true) + Frame(100, 300, 320, false) + "</Sprite>", ""));
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                MoviePlayer M = (MoviePlayer)Field(P, "MyMovie");
                Func<Func<Color, bool>, Rectangle> Find = Match =>
                {
                    // What the player draws, and the box around the pixels that match.
                    RenderImage Image = new RenderImage(M.Width, M.Height);
                    RenderGraphics Canvas = RenderGraphics.FromImage(Image);
                    M.OnRender(new RenderEvent(Canvas, new Rectangle(0, 0, M.Width, M.Height)));
                    Canvas.Dispose();
                    Rectangle Box = Rectangle.Empty;
                    for (int X = 0; X < M.Width; X++)
                    {
                        for (int Y = 0; Y < M.Height; Y++)
                        {
                            if (Match(Image.GetColor(X, Y)))
                            {
                                Box = Box.IsEmpty ? new Rectangle(X, Y, 1, 1) : Rectangle.Union(Box, new Rectangle(X, Y, 1, 1));
                            }
                        }
                    }
                    return Box;
                };
                Assert.False(Find(C => C.B > 200 && C.R < 60 && C.G < 60).IsEmpty);
                Rectangle Fill = Find(C => C.R > 240 && C.G > 240 && C.B < 20);
                Rectangle Text = Find(C => C.R < 60 && C.G < 60 && C.B < 60);
                Assert.True(Fill.Contains(Text) && !Text.IsEmpty, Fill + " " + Text);
                RenderMouseEvent Centre = new RenderMouseEvent(M.Width / 2, M.Height / 2, MouseButtons.Left, 0);
                M.OnMouseMove(Centre);
                Assert.False(Find(C => C.R > 200 && C.G < 60 && C.B < 60).IsEmpty);
                Assert.True(Find(C => C.B > 200 && C.R < 60 && C.G < 60).IsEmpty);
            });
        }

        [Fact]
        public void OnUpdateMovesASpriteWhileThePlayerRuns()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\" onupdate=\"box1.X = GetTime() * 10 + 100;\"", "<Box name=\"B\" /><Circle name=\"C\" />",
                Scene("S", "<Sprite item=\"B\" scriptid=\"box1\" usetimeline=\"False\">" + Frame(0, 100, 120, false) + "</Sprite><Sprite item=\"C\">" + Frame(0, 300, 320, true) + Frame(100, 300, 320, false) + "</Sprite>", ""));
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                double X = P.Movie.CurrentScene[0][0].State.X;
                Assert.True(X > 100);
                Assert.Equal(Script(P).Frame * 10 + 100, X, 6);
            });
        }

        [Fact]
        public void AScriptWithASyntaxErrorShowsItInTheDebugLogAndTheMovieGoesOn()
        {
            string Movie = Hani("loop=\"True\" autoplay=\"True\" general=\"var a = 1;&#10;var b = (a + ;&#10;\"", "<Box name=\"B\" />",
                Scene("S", "<Sprite item=\"B\">" + Frame(0, 100, 100, true) + Frame(30, 500, 300, false) + "</Sprite>", ""));
            Play<Player>(Movie, F => Menu(F, "Play"), 1000, P =>
            {
                Assert.True(Script(P).Frame > 1);
                Call(P, "MyControls_OnDebug");
                Assert.Equal(Lang.Get("Error") + ": " + Lang.Parse("~General") + " : " + new LangText("~ErrorUnexpectedInBracket,;").Text + "\r\n", ((ZalneMex.Controls.TextBoxPlus)Field(P, "MyDebug")).Text);
            });
        }

        [Fact]
        public void TheTimelineWindowPreviewsTheNestedTimeline()
        {
            string Movie = Hani("", "<Timeline name=\"TL\"><Data width=\"200\" height=\"200\" loop=\"True\" autoplay=\"True\">" +
                Scene("S", "<Sprite item=\"B\">" + Frame(0, 10, 10, true) + Frame(50, 190, 190, false) + "</Sprite>", "") + "</Data></Timeline><Box name=\"B\" />",
                Scene("S", "<Sprite item=\"TL\">" + Frame(0, 300, 200, false) + "</Sprite>", ""));
            Play<TimelinePlayer>(Movie, F =>
            {
                Movie M = (Movie)((MovieEditor)Field(F, "MyMovie")).Movie;
                TimelineForm T = TimelineForm.Create(((Timeline)M.Library["TL"]).TimelineData, M);
                Call(T, "OnToolBarSelect", null, "Play");
                T.Dispose();
            }, 1000, P =>
            {
                TimelineMoviePlayer Preview = (TimelineMoviePlayer)Field(P, "MyMovie");
                Assert.True(Preview.IsPlaying);
                Assert.True((double)Field(Preview, "Frame") > 1);
            });
        }
    }
}
