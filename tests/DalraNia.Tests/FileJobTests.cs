using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using ICSharpCode.SharpZipLib.Zip;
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
    /// The File menu's jobs run on the main window as P.Main builds it after the trial dialog:
    /// the commands the menus call, the methods the file dialogs lead to, and the Yes/No/Cancel
    /// answers given on the message boxes the code shows.
    /// </summary>
    public class FileJobTests
    {
        /// <summary>
        /// A fresh folder per run, so files from earlier runs or other test classes never meet
        /// these tests.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "FileJobTests" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once before any test, so the settings, icons and English word list are in place
        /// before a form is built. The asserts then compare against the same Lang.Get text the
        /// message boxes show.
        /// </summary>
        static FileJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
            Directory.CreateDirectory(Folder);
            SoftwareSettings.Load("DalraNiaTests", "DT");
            Icons.Load();
            using (StreamReader Reader = new StreamReader(typeof(P).Assembly.GetManifestResourceStream("DalraNia.Languages.USEnglish.xml")))
            {
                Lang.Add(Reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Runs a job on an STA thread, as the editor runs; each message box the job shows is
        /// answered with the next of the given buttons and its text is handed back.
        /// </summary>
        static List<string> Run(Action Job, params string[] Answers)
        {
            // Written only on the runner thread and read only after Join, so it needs no lock.
            List<string> Shown = new List<string>();
            Exception Error = null;
            Thread Runner = new Thread(() =>
            {
                // Made on the STA thread, so its ticks arrive through that thread's message loop.
                // That includes the loop a modal message box runs while the job waits on it.
                System.Windows.Forms.Timer Clicker = new System.Windows.Forms.Timer();
                Clicker.Interval = 100;
                Clicker.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form F in System.Windows.Forms.Application.OpenForms)
                    {
                        // A box that is open but not yet laid out has no width; it is left for a
                        // later tick.
                        if (F is MessageForm && F.Visible && F.Width > 0)
                        {
                            Shown.Add((string)typeof(MessageForm).GetField("MyMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(F));
                            // Answers are used in the order the boxes appear. Any box past the
                            // last given answer gets AutoOK.
                            string Id = Shown.Count <= Answers.Length ? Answers[Shown.Count - 1] : "AutoOK";
                            // A box without the named button, such as an OK-only error, falls back
                            // to AutoCancel.
                            PushButton Button = Find(((MessageForm)F).Controls, Id) ?? Find(((MessageForm)F).Controls, "AutoCancel");
                            // A press needs both the down and the up event.
                            Button.OnMouseDown(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            Button.OnMouseUp(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            // One box per tick; a box the answer leads to is handled on a later
                            // tick, 100 ms on.
                            return;
                        }
                    }
                };
                Clicker.Start();
                try
                {
                    Job();
                }
                catch (Exception E)
                {
                    // Kept and rethrown on the test thread. An exception left unhandled on the
                    // runner thread would end the whole test process.
                    Error = E;
                }
                // Stopped after the job, so no tick reaches a form the job has disposed.
                Clicker.Dispose();
            });
            // The forms, timers and dialogs need a single-threaded apartment.
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            // A box that no answer closes fails the test after 60 seconds instead of hanging the
            // run.
            Assert.True(Runner.Join(60000), "a dialog did not close");
            if (Error != null)
            {
                // Rethrows the job's own exception with its original stack trace.
                ExceptionDispatchInfo.Capture(Error).Throw();
            }
            return Shown;
        }

        /// <summary>
        /// The main window as P.Main opens it when no file is given and none was open last time.
        /// </summary>
        static AnimatorForm Start()
        {
            // With LastFile cleared, the constructor opens an empty movie. The second start in the
            // save test leaves it set and gets the last file back.
            SoftwareSettings.SetString("LastFile", "");
            return new AnimatorForm(null);
        }

        /// <summary>
        /// Picks the first non-public instance method with this name and number of arguments;
        /// overloads with the same count are not told apart.
        /// </summary>
        static object Call(AnimatorForm Form, string Name, params object[] Args)
        {
            foreach (MethodInfo M in typeof(AnimatorForm).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (M.Name == Name && M.GetParameters().Length == Args.Length)
                {
                    try
                    {
                        return M.Invoke(Form, Args);
                    }
                    catch (TargetInvocationException E)
                    {
                        // Unwraps reflection's wrapper, so asserts and the test report see the
                        // job's own exception.
                        ExceptionDispatchInfo.Capture(E.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException(Name);
        }

        static Movie MovieOf(AnimatorForm Form)
        {
            return (Movie)((MovieEditor)typeof(AnimatorForm).GetField("MyMovie", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form)).Movie;
        }

        /// <summary>
        /// Adds the library item the menu command makes and places it on the timeline at the
        /// given time, as the library does when the user adds it to the movie.
        /// </summary>
        static void Place(AnimatorForm Form, string Name, int Time)
        {
            // The time is set before the add, because the add places the item at the current time.
            LocalChange.Get(MovieOf(Form)).Time = Time;
            Call(Form, "MyLibrary_OnAddSprite", null, Name);
        }

        /// <summary>
        /// A movie with a circle, a text, a bitmap and a sound, each on the timeline, saved under
        /// a new name as Save As does once the dialog gives it.
        /// </summary>
        static string MakeMovie(AnimatorForm Form)
        {
            Movie M = MovieOf(Form);
            // The toolbar adds library items; the later calls use the names the library gives
            // them, Circle1 and Text1.
            Form.GetType().GetMethod("OnToolBarSelect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, "AddCircle" });
            Form.GetType().GetMethod("OnToolBarSelect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, "AddText" });
            // A 20 by 10 image, which the library names Image1.
            RenderImage Picture = new RenderImage(20, 10);
            M.Library.Add(Picture, null);
            using (Stream Mp3 = typeof(P).Assembly.GetManifestResourceStream("DalraNia.AudioVideo.Silent.mp3"))
            {
                byte[] Bytes = new byte[Mp3.Length];
                Mp3.Read(Bytes, 0, Bytes.Length);
                M.Library.AddSound("Tone", Bytes, null);
            }
            Place(Form, "Circle1", 0);
            Place(Form, "Text1", 5);
            Place(Form, "Image1", 10);
            Place(Form, "Tone", 0);
            // Set directly in place of the Save As dialog. The random name keeps two movies made
            // in one test apart.
            M.Filename = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".hani");
            Call(Form, "Save", false);
            return M.Filename;
        }

        /// <summary>
        /// Library entries sorted by name, then every frame in layer, sprite and frame order, e.g.
        /// "Tone:Sound 0/Text1@5,X,Y". Placement order therefore shows; library order does not.
        /// </summary>
        static string Describe(Movie M)
        {
            List<string> Parts = new List<string>();
            for (int I = 0; I < M.Library.Count; I++)
            {
                Parts.Add(M.Library[I] + ":" + M.Library[M.Library[I]].Type);
            }
            // Only the library part is sorted; the frames are added after.
            Parts.Sort();
            for (int L = 0; L < M.CurrentScene.LayerCount; L++)
            {
                for (int S = 0; S < M.CurrentScene[L].Count; S++)
                {
                    Sprite Item = M.CurrentScene[L][S];
                    for (int F = 0; F < Item.Count; F++)
                    {
                        Parts.Add(L + "/" + Item.ItemName + "@" + Item[F].Time + "," + Item[F].X + "," + Item[F].Y);
                    }
                }
            }
            return string.Join(" ", Parts);
        }

        [Fact]
        public void BuildsAnimatorFormAsPMainDoesAfterTheDialogAndFindsAnEmptyMovieWithOneLayerAndAnEmptyLibrary()
        {
            Run(() =>
            {
                AnimatorForm Form = Start();
                Movie M = MovieOf(Form);
                Assert.Null(M.Filename);
                Assert.Equal(1, M.SceneCount);
                Assert.Equal(1, M.CurrentScene.LayerCount);
                Assert.Equal(0, M.Library.Count);
                // A new movie counts as saved, so closing it or choosing New asks nothing.
                Assert.True(LocalChange.Saved);
                Assert.StartsWith("Untitled.hani : ", Form.Text);
                Form.Dispose();
            });
        }

        [Fact]
        public void NewAsksToSaveThenCancelKeepsTheMovieAndNoEmptiesItAndItsUndo()
        {
            List<string> Shown = Run(() =>
            {
                AnimatorForm Form = Start();
                Movie M = MovieOf(Form);
                Call(Form, "OnToolBarSelect", null, "AddCircle");
                Place(Form, "Circle1", 0);
                Call(Form, "OnToolBarSelect", null, "AddLayer");
                Assert.True(GlobalChange.GetCanUndo("Movie"));

                // Answered Cancel: the movie, its library and its second layer stay.
                Call(Form, "OnToolBarSelect", null, "New");
                Assert.Equal(1, M.Library.Count);
                Assert.Equal(2, M.CurrentScene.LayerCount);

                // Answered No: the movie is emptied without saving.
                Call(Form, "OnToolBarSelect", null, "New");
                Assert.Equal(0, M.Library.Count);
                Assert.Equal(1, M.CurrentScene.LayerCount);
                Assert.Equal(0, M.CurrentScene[0].Count);
                // New also empties the undo history.
                Assert.False(GlobalChange.GetCanUndo("Movie"));
                Assert.StartsWith("Untitled.hani : ", Form.Text);
                Form.Dispose();
            }, "AutoCancel", "AutoNo");
            Assert.Equal(new string[] { Lang.Get("SaveWarning"), Lang.Get("SaveWarning") }, Shown);
        }

        [Fact]
        public void SavedMovieIsAZipOfTheXmlAndOneFilePerMediaItemAndOpensWithTheSameItemsAndFrames()
        {
            string File = null;
            string Before = null;
            Run(() =>
            {
                AnimatorForm Form = Start();
                File = MakeMovie(Form);
                Before = Describe(MovieOf(Form));
                Assert.Contains("0/Text1@5,", Before);
                Assert.Contains("Tone:Sound", Before);
                Assert.True(LocalChange.Saved);
                Form.Dispose();
            });
            List<string> Entries = new List<string>();
            using (ZipFile Zip = new ZipFile(File))
            {
                foreach (ZipEntry Entry in Zip)
                {
                    Entries.Add(Entry.Name);
                }
            }
            Entries.Sort();
            // Only media items get a file; the circle and the text live in the XML. The sound is
            // stored under Images/ too.
            Assert.Equal(new string[] { "Animation.xml", "Images/Image1.png", "Images/Tone.mp3" }, Entries.ToArray());

            Run(() =>
            {
                AnimatorForm Form = Start();
                Call(Form, "LoadMovie", File);
                Movie M = MovieOf(Form);
                Assert.Equal(Before, Describe(M));
                Assert.Equal(4, M.Library.Count);
                Assert.StartsWith(Path.GetFileName(File) + " : ", Form.Text);
                Assert.Equal(File, SoftwareSettings.GetString("Recent1"));
                Form.Dispose();

                // The next start opens the same file again.
                Form = new AnimatorForm(null);
                Assert.Equal(File, MovieOf(Form).Filename);
                Assert.Equal(Before, Describe(MovieOf(Form)));
                Form.Dispose();
            });
        }

        [Fact]
        public void OpenRefusesAVideoWithTheCodesMessageAndADamagedMovieLeavesTheEditorUsable()
        {
            string Damaged = Path.Combine(Folder, "Damaged.hani");
            System.IO.File.WriteAllText(Damaged, "not a zip");
            List<string> Shown = Run(() =>
            {
                AnimatorForm Form = Start();
                Movie M = MovieOf(Form);
                Call(Form, "OnToolBarSelect", null, "AddCircle");
                Place(Form, "Circle1", 0);
                // The file need not exist: the video is refused by its extension, and the movie
                // keeps its one item.
                Call(Form, "LoadMovie", Path.Combine(Folder, "Clip.mp4"));
                Assert.Equal(1, M.Library.Count);

                Call(Form, "LoadMovie", Damaged);
                Call(Form, "OnToolBarSelect", null, "AddText");
                Place(Form, "Text1", 0);
                // The failed load leaves a first layer without the circle, and the editor still
                // adds and places items.
                Assert.Equal("Text1", M.CurrentScene[0][0].ItemName);
                Form.Dispose();
            });
            Assert.Equal(2, Shown.Count);
            Assert.Equal(Lang.Get("UnknownVideoExtension", "Clip.mp4"), Shown[0]);
            Assert.StartsWith(Lang.Get("ErrorLoadMovie", "Damaged.hani"), Shown[1]);
        }

        [Fact]
        public void AMovieWhoseXmlFailsPartWayLeavesTheEditorUsable()
        {
            string Staging = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Staging);
            // The archive holds only an XML file whose attribute value makes reading stop partway.
            System.IO.File.WriteAllText(Path.Combine(Staging, "Animation.xml"), "<Movie loop=\"yes\"></Movie>");
            string Broken = Path.Combine(Folder, "Broken.hani");
            new FastZip().CreateZip(Broken, Staging, true, null);
            List<string> Shown = Run(() =>
            {
                AnimatorForm Form = Start();
                Call(Form, "LoadMovie", Broken);
                Call(Form, "OnToolBarSelect", null, "AddText");
                Place(Form, "Text1", 0);
                Assert.Equal("Text1", MovieOf(Form).CurrentScene[0][0].ItemName);
                Form.Dispose();
            });
            Assert.StartsWith(Lang.Get("ErrorLoadMovie", "Broken.hani"), Shown[0]);
        }

        [Fact]
        public void ImportLibraryAddsTheOtherMoviesItemsKeepsTheScenesAndMarksTheMovieChanged()
        {
            Run(() =>
            {
                AnimatorForm Form = Start();
                string Other = MakeMovie(Form);
                Call(Form, "NewMovie");
                Call(Form, "OnToolBarSelect", null, "AddRectangle");
                Place(Form, "Rectangle1", 3);
                string Scenes = Describe(MovieOf(Form));
                MovieOf(Form).Filename = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".hani");
                // Saved first, so the unsaved state after the import comes from the import alone.
                Call(Form, "Save", false);

                Call(Form, "LoadLibrary", Other);
                // The imported items are a change to save.
                Assert.False(LocalChange.Saved);
                Movie M = MovieOf(Form);
                // The four imported items plus Rectangle1.
                Assert.Equal(5, M.Library.Count);
                Assert.Equal(LibraryItemTypes.Sound, M.Library["Tone"].Type);
                Assert.Equal(LibraryItemTypes.Image, M.Library["Image1"].Type);
                // Compares only from the first frame ("0/") on, since the library parts differ
                // while the frames must not.
                Assert.Equal(Scenes.Substring(Scenes.IndexOf("0/")), Describe(M).Substring(Describe(M).IndexOf("0/")));
                Form.Dispose();
            });
        }

        [Fact]
        public void ClosingWithUnsavedChangesAsksAndCancelKeepsTheWindow()
        {
            List<string> Shown = Run(() =>
            {
                AnimatorForm Form = Start();
                CancelEventArgs Closing = new CancelEventArgs();
                // An unchanged movie closes without a box.
                Call(Form, "OnClosing", Closing);
                Assert.False(Closing.Cancel);

                Call(Form, "OnToolBarSelect", null, "AddCircle");
                // The first box is answered Cancel, which cancels the close. Cancel stays set on
                // these arguments, so fresh ones are made for the next close, which is answered
                // No.
                Call(Form, "OnClosing", Closing);
                Assert.True(Closing.Cancel);
                Closing = new CancelEventArgs();
                Call(Form, "OnClosing", Closing);
                Assert.False(Closing.Cancel);
                Form.Dispose();
            }, "AutoCancel", "AutoNo");
            Assert.Equal(2, Shown.Count);
        }

        [Fact]
        public void ClosingWhenTheSaveFailsKeepsTheWindow()
        {
            List<string> Shown = Run(() =>
            {
                AnimatorForm Form = Start();
                Call(Form, "OnToolBarSelect", null, "AddCircle");
                // The folder "Gone" is never made, so the save fails. Yes to the prompt leads to
                // the error box, which gets AutoOK.
                MovieOf(Form).Filename = Path.Combine(Folder, "Gone", "Movie.hani");
                CancelEventArgs Closing = new CancelEventArgs();
                Call(Form, "OnClosing", Closing);
                Assert.True(Closing.Cancel);
                Assert.False(LocalChange.Saved);
                Form.Dispose();
            }, "AutoYes");
            Assert.Equal(2, Shown.Count);
            Assert.StartsWith(Lang.Get("ErrorSave"), Shown[1]);
        }

        [Fact]
        public void AutosaveWritesANamedMovieAndBackupsKeepTheEarlierFileBesideIt()
        {
            string File = null;
            Run(() =>
            {
                AnimatorForm Form = Start();
                File = MakeMovie(Form);
                Call(Form, "OnToolBarSelect", null, "AddRectangle");
                SoftwareSettings.SetBoolean("AutoBackup", true);
                SoftwareSettings.SetBoolean("AutoBackupMovieFolder", true);
                try
                {
                    Call(Form, "MySaveManager_OnSave");
                }
                finally
                {
                    // Settings outlive the test, so AutoBackup is turned off even when the save
                    // throws.
                    SoftwareSettings.SetBoolean("AutoBackup", false);
                }
                Assert.True(LocalChange.Saved);
                Form.Dispose();
            });
            // The backup sits beside the movie as "<name> <Copy word>(1).hani".
            string Copy = Path.Combine(Folder, Path.GetFileNameWithoutExtension(File) + " " + Lang.Get("Copy") + "(1).hani");
            Assert.True(System.IO.File.Exists(Copy));
            // The copy holds the earlier file: the saved movie has the extra rectangle and is
            // larger.
            Assert.True(new FileInfo(File).Length > new FileInfo(Copy).Length);
        }
    }
}
