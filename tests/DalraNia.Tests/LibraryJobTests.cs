using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using Xunit;
using ZalneMex;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using NestItem = ZalneMex.Controls.NestItem;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// The library's jobs as the main window runs them: the AnimatorForm that P.Main opens after
    /// the trial dialog, its menu commands by id, the library panel's item and folder menus, and
    /// every dialog the job opens answered as a user would; and the fatal error report.
    /// </summary>
    public class LibraryJobTests
    {
        static LibraryJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        /// <summary>
        /// What each message box said, in order.
        /// </summary>
        List<string> Messages = new List<string>();
        /// <summary>
        /// Answers for the dialogs the job opens, taken in order: each is a click on the dialog
        /// button with that label, or the window's close box when it has no such button.
        /// </summary>
        Queue<string> Answers = new Queue<string>();
        /// <summary>
        /// The type of each dialog answered, in order.
        /// </summary>
        List<string> Dialogs = new List<string>();

        void Run(Action<AnimatorForm, Library, LibraryViewer> Job)
        {
            Exception Error = null;
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Answerer = new System.Windows.Forms.Timer();
                Answerer.Interval = 100;
                Answerer.Tick += (s, e) =>
                {
                    // The dialog opened last is the one on top.
                    RenderForm Form = null;
                    foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms)
                    {
                        if (Open is RenderForm && !Open.InvokeRequired && Open.Visible && Open.Modal)
                        {
                            Form = (RenderForm)Open;
                        }
                    }
                    if (Form != null)
                    {
                        // A dialog nobody expected is cancelled, so the test fails on its result.
                        string Answer = Answers.Count > 0 ? Answers.Dequeue() : "Cancel";
                        Dialogs.Add(Form.GetType().Name);
                        if (Form is MessageForm)
                        {
                            Messages.Add((string)Field(Form, "MyMessage"));
                        }
                        // The button is pressed after the tick, as a dialog it opens runs its own loop.
                        Form.BeginInvoke(new Action(() => Click(Form, "~" + Answer)));
                    }
                };
                Answerer.Start();
                try
                {
                    SoftwareSettings.Load("Animator", "AN");
                    SoftwareSettings.SetString("LastFile", "");
                    SoftwareSettings.SetString("LibarySort", "SortNone");
                    using (StreamReader Reader = new StreamReader(typeof(P).Assembly.GetManifestResourceStream("DalraNia.Languages." + LanguageNames.USEnglish + ".xml")))
                    {
                        Lang.Add(Reader.ReadToEnd());
                    }
                    Icons.Load();
                    AnimatorForm F = new AnimatorForm(null);
                    Job(F, ((MovieEditor)Field(F, "MyMovie")).Movie.Library, (LibraryViewer)Field(F, "MyLibrary"));
                    F.Dispose();
                }
                catch (Exception E)
                {
                    Error = E;
                }
                Answerer.Dispose();
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Assert.True(Runner.Join(60000), "the job did not end; dialogs answered: " + string.Join(",", Dialogs));
            if (Error != null)
            {
                throw new Exception(Error.ToString());
            }
        }

        static void Click(RenderForm Form, string Label)
        {
            ZalneMex.Controls.PushButton Button = Find(Form.Controls, Label);
            if (Button == null)
            {
                Form.Close();
                return;
            }
            typeof(RenderForm).GetMethod("MyDialogButtons_OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Button, Button.Id });
        }

        static ZalneMex.Controls.PushButton Find(ControlList List, string Label)
        {
            for (int I = 0; I < List.Count; I++)
            {
                ZalneMex.Controls.PushButton Button = List[I] as ZalneMex.Controls.PushButton;
                if (Button != null && Button.Text.Value == Label)
                {
                    return Button;
                }
                Button = Find(List[I].Controls, Label);
                if (Button != null)
                {
                    return Button;
                }
            }
            return null;
        }

        static object Call(object O, string Name, params object[] Args)
        {
            Type[] Types = Array.ConvertAll(Args, A => A.GetType());
            try
            {
                return O.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance, null, Types, null).Invoke(O, Args);
            }
            catch (TargetInvocationException E)
            {
                throw E.InnerException;
            }
        }

        /// <summary>
        /// Chooses an entry of the library panel's menu on the item's node, as ShowMenu leaves it.
        /// </summary>
        static void ItemMenu(LibraryViewer L, object Item, string Id, bool Folder = false)
        {
            NestItem Node = L.FindObject(Item);
            typeof(LibraryViewer).GetField("CurrentNestItem", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(L, Node);
            typeof(LibraryViewer).GetField("CurrentId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(L, Node.Id);
            if (!Folder)
            {
                typeof(LibraryViewer).GetField("CurrentItem", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(L, Item);
            }
            Call(L, Folder ? "OnFolderMenuPress" : "OnMenuPress", L, Id);
        }

        /// <summary>
        /// A press and release of the mouse button at a point of the main window, as BaseForm hands them on.
        /// </summary>
        static void Mouse(AnimatorForm F, Point P, ZalneMex.Render.MouseButtons Button = ZalneMex.Render.MouseButtons.Left)
        {
            foreach (string Name in new[] { "OnBaseMouseMove", "OnBaseMouseDown", "OnBaseMouseUp" })
            {
                typeof(RenderForm).GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { new RenderMouseEvent(P.X, P.Y, Name == "OnBaseMouseMove" ? ZalneMex.Render.MouseButtons.None : Button, 0) });
            }
        }

        static bool Key(AnimatorForm F, params Keys[] Pressed)
        {
            return (bool)typeof(AnimatorForm).GetMethod("OnBaseCmdKeyPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { new ZalneMex.Menus.ShortcutKey(Pressed) });
        }

        static object Shown(AnimatorForm F)
        {
            return ((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
        }

        static object Chosen(LibraryViewer L)
        {
            List<NestItem> Items = L.GetChosen();
            return Items.Count == 1 ? Items[0].Object : null;
        }

        /// <summary>
        /// The movie at the current time, drawn as the canvas draws it.
        /// </summary>
        static int[] Drawn(AnimatorForm F)
        {
            Movie M = (Movie)((MovieEditor)Field(F, "MyMovie")).Movie;
            RenderImage Image = new RenderImage(M.Width, M.Height);
            RenderGraphics G = RenderGraphics.FromImage(Image);
            M.Render(G, new Rectangle(0, 0, M.Width, M.Height), LocalChange.Get(M).Time, null, false, false, true, null);
            G.Dispose();
            Bitmap B = Image.GetNative();
            BitmapData Data = B.LockBits(new Rectangle(0, 0, B.Width, B.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] Pixels = new int[B.Width * B.Height];
            System.Runtime.InteropServices.Marshal.Copy(Data.Scan0, Pixels, 0, Pixels.Length);
            B.UnlockBits(Data);
            Image.Dispose();
            return Pixels;
        }

        static int Changed(int[] Before, int[] After)
        {
            int Count = 0;
            for (int I = 0; I < Before.Length; I++)
            {
                if (Before[I] != After[I])
                {
                    Count++;
                }
            }
            return Count;
        }

        [Theory]
        [InlineData("L5", "AddRectangle,AddRoundRectangle,AddCircle,AddLine,AddTriangle,AddRightTriangle,AddStar,AddSegment,AddDonut,AddDonutSegment,AddArrow,AddPlus,AddDiamond,AddRegularShape,AddRegularBorder,AddTear,AddStamp")]
        [InlineData("L6", "AddText,AddTextBox")]
        [InlineData("L7", "AddButton,AddToggleButton,AddLink")]
        [InlineData("L8", "AddInputText,AddInputPassword,AddInputHidden,AddInputMultilineText,AddInputCheckbox,AddInputOption,AddInputSelect")]
        [InlineData("L9", "AddImageGrid")]
        [InlineData("L11", "AddVideo,AddYouTube,AddVimeo")]
        [InlineData("L12", "AddPage,AddHTML")]
        public void EachItemIsSelectedShownAndDrawsOnTheCanvas(string Job, string Ids)
        {
            Run((F, Lib, L) =>
            {
                foreach (string Id in Ids.Split(','))
                {
                    Menu(F, Id);
                    ILibraryItem Item = Lib[Lib[0]];
                    Assert.True(Chosen(L) == Item && Shown(F) == Item, Job + " " + Id);
                    Layer Target = (Layer)((MovieEditor)Field(F, "MyMovie")).Movie.CurrentScene[0];
                    int Sprites = Target.Count;
                    int[] Before = Drawn(F);
                    ItemMenu(L, Item, "AddToTimeline");
                    Assert.Equal(Sprites + 1, Target.Count);
                    Assert.True(Changed(Before, Drawn(F)) > 0, Job + " " + Id + " draws nothing");
                    Menu(F, "Undo");
                    Assert.Equal(0, Changed(Before, Drawn(F)));
                }
            });
        }

        [Fact]
        public void ThePanelAnswersKeysAndClicks()
        {
            Run((F, Lib, L) =>
            {
                // Library > Folder by its shortcut; the items added next go into it.
                Assert.True(Key(F, Keys.Control, Keys.Shift, Keys.F));
                NestItem Folder = L.FindObject(Lib.GetFolder(0));
                Menu(F, "AddCircle");
                Menu(F, "AddStar");
                NestItem Circle = L.FindObject(Lib["Circle1"]);
                // A click on the folder's arrow closes it, and again opens it.
                Point Arrow = Folder.PointToHost(new Point(Folder.Height / 2, Folder.Height / 2));
                Mouse(F, Arrow);
                Assert.False(Circle.Visible);
                Mouse(F, Arrow);
                Assert.True(Circle.Visible);
                // A click shows the item; F2 renames it in place and Return keeps the name the library allows.
                Point Middle = Circle.PointToHost(new Point(Circle.Width / 2, Circle.Height / 2));
                Mouse(F, Middle);
                Assert.Same(Circle.Object, Shown(F));
                Assert.True(Key(F, Keys.F2));
                ZalneMex.Tools.ActiveControl.Text = "Big*Circle";
                foreach (string Name in new[] { "OnBaseKeyDown", "OnBaseKeyUp" })
                {
                    typeof(RenderForm).GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { new RenderKeyEvent(new ZalneMex.Menus.ShortcutKey(Keys.Return)) });
                }
                Assert.Same(Circle.Object, Lib["BigCircle"]);
                // Its menu's third entry, Duplicate.
                Mouse(F, Middle, ZalneMex.Render.MouseButtons.Right);
                Mouse(F, ZalneMex.Tools.ActivePopupControl.PointToHost(new Point(20, ZalneMex.Utilities.Art.MenuItemHeight * 5 / 2)));
                Assert.Equal(3, Lib.Count);
                // A text item's row has no label to rename: F2 opens no rename box on it.
                Menu(F, "AddText");
                NestItem Text = L.FindObject(Lib["Text1"]);
                Mouse(F, Text.PointToHost(new Point(Text.Width / 2, Text.Height / 2)));
                Key(F, Keys.F2);
                Assert.IsNotType<ZalneMex.Controls.TextBoxPlus>(ZalneMex.Tools.ActiveControl);
            });
        }

        [Fact]
        public void AFatalErrorIsShownThenTheUnsavedMovieIsOfferedForSaving()
        {
            Answers.Enqueue("OK");
            Answers.Enqueue("No");
            Run((F, Lib, L) =>
            {
                SoftwareSettings.RestartOnFatalError = false;
                Menu(F, "AddStar");
                // What P's error handlers run on the program's thread.
                typeof(P).GetMethod("TSShowError", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new InvalidOperationException("Broken") });
            });
            Assert.Equal(new[] { "ErrorForm", "MessageForm" }, Dialogs);
            Assert.Equal(new[] { Lang.Get("SaveWarning") }, Messages);
        }

        [Fact]
        public void SelectGetsItsOptionsFromTheOptionList()
        {
            Answers.Enqueue("Add");
            Answers.Enqueue("Add");
            Answers.Enqueue("Close");
            Run((F, Lib, L) =>
            {
                Menu(F, "AddInputSelect");
                InputSelect Select = (InputSelect)Lib[Lib[0]];
                int Before = Select.OptionList.Count;
                ZalneMex.CustomValues.OptionList List = (ZalneMex.CustomValues.OptionList)Call(F, "MyProperties_OnCustomEdit", Select.OptionList);
                Assert.Equal(Before + 2, List.Count);
                Assert.Equal(Lang.Get("Option") + " " + (Before + 2), List[Before + 1].OptionText);
            });
        }

        [Fact]
        public void FoldersSortRenameDuplicateAndMove()
        {
            Run((F, Lib, L) =>
            {
                Menu(F, "AddStar");
                Menu(F, "AddCircle");
                Menu(F, "AddFolder");
                LibraryFolder Folder = Lib.GetFolder(0);
                Assert.Same(Folder, Chosen(L));
                Menu(F, "SortAlphabetically");
                Assert.Equal(new[] { "Circle1", "Star1" }, new[] { Lib[0], Lib[1] });
                Menu(F, "SortNone");

                ILibraryItem Star = Lib["Star1"];
                Assert.Equal("BigStar", Call(L, "LibraryViewer_OnRenamed", L.FindObject(Star), "Big*Star"));
                Assert.Same(Star, Lib["BigStar"]);
                Assert.NotEqual("Circle1", Call(L, "LibraryViewer_OnRenamed", L.FindObject(Star), "Circle1"));
                Assert.IsType<Circle>(Lib["Circle1"]);

                ItemMenu(L, Star, "Duplicate");
                Assert.Equal(3, Lib.Count);
                Assert.IsType<Star>(Chosen(L));
                Assert.NotSame(Star, Chosen(L));

                ItemMenu(L, Star, "0", true);
                Assert.Equal(Folder.Name, Star.Folder);
                Assert.Same(L.FindObject(Star), L.FindObject(Folder)[0]);
                ItemMenu(L, Star, "RemoveFromFolder", true);
                Assert.Null(Star.Folder);
            });
        }

        [Fact]
        public void DeletingAnItemInUseAsksFirst()
        {
            Answers.Enqueue("No");
            Answers.Enqueue("Yes");
            Run((F, Lib, L) =>
            {
                Menu(F, "AddStar");
                Menu(F, "AddCircle");
                ItemMenu(L, Lib["Circle1"], "Delete");
                Assert.False(Lib.Contains("Circle1"));
                ItemMenu(L, Lib["Star1"], "AddToTimeline");
                ItemMenu(L, Lib["Star1"], "Delete");
                Assert.True(Lib.Contains("Star1"));
                ItemMenu(L, Lib["Star1"], "Delete");
                Assert.False(Lib.Contains("Star1"));
            });
            Assert.Equal(new[] { Lang.Get("LibraryDeleteWarning", "Star1"), Lang.Get("LibraryDeleteWarning", "Star1") }, Messages);
        }

        static string Folder()
        {
            string Dir = Path.Combine(Path.GetTempPath(), "LibraryJobTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            return Dir + Path.DirectorySeparatorChar;
        }

        static string MakeImage(string Name, ImageFormat Format, int Size)
        {
            Bitmap B = new Bitmap(Size, Size / 2);
            Graphics G = Graphics.FromImage(B);
            G.Clear(Color.Red);
            G.Dispose();
            B.Save(Name, Format);
            B.Dispose();
            return Name;
        }

        /// <summary>
        /// A second of silence as 8 kHz mono PCM.
        /// </summary>
        static string MakeWav(string Name)
        {
            BinaryWriter W = new BinaryWriter(File.Create(Name));
            W.Write("RIFF".ToCharArray()); W.Write(36 + 16000); W.Write("WAVEfmt ".ToCharArray());
            W.Write(16); W.Write((short)1); W.Write((short)1); W.Write(8000); W.Write(16000); W.Write((short)2); W.Write((short)16);
            W.Write("data".ToCharArray()); W.Write(16000); W.Write(new byte[16000]);
            W.Close();
            return Name;
        }

        [Fact]
        public void ImportMakesTheRightItemForEachFile()
        {
            string Dir = Folder();
            string[] Files =
            {
                MakeImage(Dir + "a.png", ImageFormat.Png, 40), MakeImage(Dir + "b.jpg", ImageFormat.Jpeg, 40), MakeImage(Dir + "c.gif", ImageFormat.Gif, 40),
                MakeImage(Dir + "d.bmp", ImageFormat.Bmp, 40), MakeImage(Dir + "e.tif", ImageFormat.Tiff, 40), MakeWav(Dir + "f.wav"),
                Dir + "g.svg", Dir + "h.js", Dir + "i.css", Dir + "j.xml"
            };
            File.WriteAllText(Dir + "g.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"50\"><rect x=\"10\" y=\"10\" width=\"80\" height=\"30\" fill=\"#ff0000\"/></svg>");
            File.WriteAllText(Dir + "h.js", "var A = 1;");
            File.WriteAllText(Dir + "i.css", "p { color: red; }");
            File.WriteAllText(Dir + "j.xml", "<a><b/></a>");
            Answers.Enqueue("OK");
            // The encoder stand-in lies beside the program, which here is the test host.
            typeof(P).Assembly.GetType("DalraNia.Exporters.Lame").GetField("MyFilename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(Path.GetDirectoryName(typeof(P).Assembly.Location), "lame"));
            Run((F, Lib, L) =>
            {
                Call(F, "Import", new object[] { Files });
                Assert.True(Messages.Count == 0, string.Join(",", Messages));
                Assert.Equal(new[] { 40, 20 }, new[] { ((BitmapItem)Lib["e"]).DefaultSize.Width, ((BitmapItem)Lib["e"]).DefaultSize.Height });
                foreach (string Name in new[] { "a", "b", "c", "d" })
                {
                    Assert.IsType<BitmapItem>(Lib[Name]);
                }
                Assert.True(((byte[])Lib["f"].Value).Length > 0);
                Assert.IsType<DalraNia.Animation.Drawing>(Lib["g"]);
                Assert.Equal("var A = 1;", ((ZalneMex.CustomValues.Script)Lib["h"].Value).Value);
                Assert.IsType<CSSFile>(Lib["i"]);
                Assert.Same(Lib["j"], Chosen(L));
                Assert.Same(Lib["j"], Shown(F));
                Assert.Equal(LinkOnlyFileTypes.External, ((XMLFile)Lib["j"]).LinkFile);

                // A drawing saved out as .hdrw comes back in as a drawing.
                ((DalraNia.Animation.Drawing)Lib["g"]).Save(Dir + "k.hdrw");
                Call(F, "Import", new object[] { new[] { Dir + "k.hdrw" } });
                Assert.Equal(Lib["g"].DefaultSize, Lib["k"].DefaultSize);
            });
            Assert.Equal(new[] { "ImportQualityForm" }, Dialogs);
        }

        [Fact]
        public void ImportRefusesADuplicateNameUnlessConfirmedAndReportsABadFile()
        {
            string Dir = Folder();
            string Png = MakeImage(Dir + "a.png", ImageFormat.Png, 40);
            File.WriteAllText(Dir + "noextension", "x");
            File.WriteAllText(Dir + "broken.png", "not an image");
            Answers.Enqueue("No");
            Answers.Enqueue("OK");
            Answers.Enqueue("OK");
            Answers.Enqueue("Close");
            Answers.Enqueue("Yes");
            Run((F, Lib, L) =>
            {
                Call(F, "Import", new object[] { new[] { Png } });
                ILibraryItem First = Lib["a"];
                Call(F, "Import", new object[] { new[] { Png, Dir + "noextension", Dir + "broken.png" } });
                Assert.Same(First, Lib["a"]);
                Assert.Equal(1, Lib.Count);
                // The timeline window's import replaces the item once the user confirms.
                Menu(F, "AddTimeline");
                DalraNia.Forms.TimelineForm T = DalraNia.Forms.TimelineForm.Create(((Timeline)Lib["Timeline1"]).TimelineData, (Movie)((MovieEditor)Field(F, "MyMovie")).Movie);
                Call(T, "Import", new object[] { new[] { Png } });
                T.Dispose();
                Assert.NotSame(First, Lib["a"]);
            });
            Assert.Equal(new[] { Lang.Get("ErrorFileExists", "a"), Lang.Get("ErrorFile") + "\r\n\r\nnoextension", Lang.Get("ErrorFile") + "\r\n\r\n" + Lang.Get("ErrorInvalidImage"), Lang.Get("ErrorFileExists", "a") }, Messages);
        }

        [Fact]
        public void ItemsReloadFromTheirSourceAndConvertToImages()
        {
            string Dir = Folder();
            string Png = MakeImage(Dir + "a.png", ImageFormat.Png, 40);
            File.WriteAllText(Dir + "s.js", "var A = 1;");
            Answers.Enqueue("OK");
            Run((F, Lib, L) =>
            {
                Call(F, "Import", new object[] { new[] { Png, Dir + "s.js" } });
                MakeImage(Png, ImageFormat.Png, 60);
                File.WriteAllText(Dir + "s.js", "var A = 2;");
                ItemMenu(L, Lib["a"], "Reload");
                ItemMenu(L, Lib["s"], "Reload");
                Assert.Equal(60, Lib["a"].DefaultSize.Width);
                Assert.Equal("var A = 2;", ((ZalneMex.CustomValues.Script)Lib["s"].Value).Value);

                ItemMenu(L, Lib["a"], "Edit");
                Assert.Same(Lib["a"], Shown(F));

                Menu(F, "AddStar");
                ItemMenu(L, Lib["Star1"], "ConvertToImage");
                BitmapItem Image = (BitmapItem)Chosen(L);
                Assert.Equal(new Size(100, 100), Image.DefaultSize);
                Assert.Same(Image, Shown(F));
            });
        }

        [Fact]
        public void ScriptAndSoundItemsSaveOutAsTheSaveCommandWritesThem()
        {
            string Dir = Folder();
            File.WriteAllText(Dir + "s.js", "var A = 1;");
            typeof(P).Assembly.GetType("DalraNia.Exporters.Lame").GetField("MyFilename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(Path.GetDirectoryName(typeof(P).Assembly.Location), "lame"));
            Run((F, Lib, L) =>
            {
                Call(F, "Import", new object[] { new[] { Dir + "s.js", MakeWav(Dir + "f.wav") } });
                // The Save command's writes, once its file dialog has returned the name.
                ZalneMex.Tools.Save(Dir + "out.js", ((ZalneMex.CustomValues.Script)Lib["s"].Value).Value);
                Assert.Equal("var A = 1;", File.ReadAllText(Dir + "out.js").TrimEnd());
                byte[] Mp3 = (byte[])Lib["f"].Value;
                ZalneMex.Tools.SaveBytes(Dir + "out.mp3", Mp3);
                Assert.Equal(Mp3, File.ReadAllBytes(Dir + "out.mp3"));
                DalraNia.Exporters.Lame.MP3ToWav(Dir + "out.mp3", Dir + "out.wav");
                double Seconds = 0;
                new DalraNia.Exporters.WaveFile(Dir + "out.wav").GetDrawData(ref Seconds);
                Assert.InRange(Seconds, 0.9, 1.2);
            });
        }

        [Fact]
        public void AnImportedSoundsRowShowsItsNameOverMostOfTheRow()
        {
            string Dir = Folder();
            typeof(P).Assembly.GetType("DalraNia.Exporters.Lame").GetField("MyFilename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(Path.GetDirectoryName(typeof(P).Assembly.Location), "lame"));
            Run((F, Lib, L) =>
            {
                Call(F, "Import", new object[] { new[] { MakeWav(Dir + "Beep.wav") } });
                L.Refresh();
                NestItem Row = L.FindObject(Lib["Beep"]);
                RenderImage Image = new RenderImage(Row.Width, Row.Height);
                RenderGraphics G = RenderGraphics.FromImage(Image);
                Row.OnRender(new RenderEvent(G, new Rectangle(0, 0, Row.Width, Row.Height)));
                G.Dispose();
                // The lines of the row that hold any ink: name and quoted id, not a few pixels.
                Bitmap B = Image.GetNative();
                int First = -1, Last = -1;
                for (int Y = 0; Y < B.Height; Y++)
                {
                    for (int X = 0; X < B.Width; X++)
                    {
                        if (B.GetPixel(X, Y).A > 0)
                        {
                            First = First < 0 ? Y : First;
                            Last = Y;
                        }
                    }
                }
                Image.Dispose();
                Assert.True(Last - First > Row.Height / 2, "ink from " + First + " to " + Last + " of " + Row.Height);
            });
        }

        [Fact]
        public void NewImageOpensABlankBitmapInTheImageEditor()
        {
            Answers.Enqueue("OK");
            Answers.Enqueue("Close");
            Run((F, Lib, L) =>
            {
                Size Expected = new Size(SoftwareSettings.GetInteger("NewImageWidth", 300), SoftwareSettings.GetInteger("NewImageHeight", 200));
                Menu(F, "AddImage");
                BitmapItem Image = (BitmapItem)Lib[Lib[0]];
                Assert.Equal(Expected, Image.DefaultSize);
                Assert.Same(Image, Chosen(L));
            });
            Assert.Equal(new[] { "NewImageForm", "ImageForm" }, Dialogs);
        }

        [Fact]
        public void NestedTimelineOpensItsEditorWithOneLayer()
        {
            Answers.Enqueue("Close");
            Run((F, Lib, L) =>
            {
                Menu(F, "AddTimeline");
                Timeline T = (Timeline)Lib["Timeline1"];
                Assert.Equal(1, T.TimelineData.CurrentScene.LayerCount);
                Assert.Same(T, Shown(F));
            });
            Assert.Equal(new[] { "TimelineForm" }, Dialogs);
        }

        [Fact]
        public void TheTimelineWindowsObjectsMenuAddsEachObject()
        {
            Answers.Enqueue("Close");
            Run((F, Lib, L) =>
            {
                Menu(F, "AddTimeline");
                Movie M = (Movie)((MovieEditor)Field(F, "MyMovie")).Movie;
                DalraNia.Forms.TimelineForm T = DalraNia.Forms.TimelineForm.Create(((Timeline)Lib["Timeline1"]).TimelineData, M);
                // Each entry adds its item to the movie's library and shows it in the window's
                // properties; items a timeline cannot hold are not listed in its library panel.
                foreach (string Id in new[] { "AddSoundLink", "AddVideo", "AddHTML", "AddInputCheckbox", "AddInputOption" })
                {
                    int Count = Lib.Count;
                    Menu(T, Id);
                    Assert.True(Lib.Count == Count + 1 && ((ZalneMex.Controls.PropertyEditor)Field(T, "MyProperties")).GetObject() == Lib[Lib[0]], Id);
                }
                T.Dispose();
            });
        }
    }
}
