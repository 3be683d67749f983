using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Render;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// Movie > Export: the Export dialog's Export button on each tab (HTML, Image, GIF, AVI) with
    /// the exporters behind it, on a movie saved and opened as the editor does.
    /// </summary>
    public class ExportJobTests
    {
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "ExportJobTests" + Guid.NewGuid().ToString("N"));

        static ExportJobTests()
        {
            // The code's non-Windows path, as on a Mac: no kernel32/advapi32 here.
            Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
            Directory.CreateDirectory(Folder);
        }

        static Sprite AddSprite(Layer L, string Item, int Time1, double X1, int Time2, double X2)
        {
            Sprite S = new Sprite(L);
            S.ItemName = Item;
            foreach (int Time in Time2 > Time1 ? new int[] { Time1, Time2 } : new int[] { Time1 })
            {
                Frame F = new Frame(S);
                F.Time = Time;
                F.X = Time == Time1 ? X1 : X2;
                F.Y = 100;
                F.Visible = true;
                F.Transition = true;
                S.AddFrame(F);
            }
            L.AddSprite(S);
            return S;
        }

        /// <summary>
        /// A 400x300 movie: scene 1 (keyframes 0 and 10) holds a box moving right, a text, a blue
        /// bitmap and a button whose click script turns the page green; scene 2 (keyframes 0 and
        /// 4) moves the text. No sound: the HTML export copies the sound player from the entry
        /// assembly, which here is the test host. Saved to a .hani as the editor's Save writes it
        /// and opened again as the editor's Open reads it.
        /// </summary>
        static Movie MakeMovie()
        {
            Movie M = new Movie();
            M.Clear();
            M.Width = 400;
            M.Height = 300;
            string Box, Text, Button;
            M.Library.AddBox(out Box);
            M.Library.AddText("Hello", out Text);
            M.Library.AddButton("Press", out Button).OnClick = new Script("document.body.style.background='#00FF00';");
            Bitmap Blue = new Bitmap(40, 40);
            using (Graphics G = Graphics.FromImage(Blue))
            {
                G.Clear(Color.Blue);
            }
            string Image = M.Library.AddItem(new BitmapItem(new RenderImage(Blue)));

            Layer L = M.CurrentScene.AddLayer();
            AddSprite(L, Box, 0, 60, 10, 340);
            AddSprite(L, Text, 0, 200, 0, 0);
            AddSprite(L, Image, 0, 60, 0, 0).GetFrameAt(0).Y = 220;
            AddSprite(L, Button, 0, 300, 0, 0).GetFrameAt(0).Y = 220;
            Scene Two = new Scene(M);
            Two.Name = "Scene 2";
            M.AddScene(1, Two);
            AddSprite(Two.AddLayer(), Text, 0, 100, 4, 300);

            string Staging = Path.Combine(Folder, Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Staging);
            Tools.Save(Staging + "Animation.xml", M.ToXml());
            M.Library.SaveMedia(Staging + "Images" + Path.DirectorySeparatorChar);
            string Hani = Staging.TrimEnd(Path.DirectorySeparatorChar) + ".hani";
            new FastZip().CreateZip(Hani, Staging, true, null);
            Movie Opened = new Movie();
            Opened.Load(null, Hani);
            return Opened;
        }

        /// <summary>
        /// Opens the Export dialog on the movie as Movie > Export does, points the tab (0 HTML,
        /// 1 Image, 2 GIF, 3 AVI) at Out with "play after export" off, lets Change set the tab's
        /// other fields, then presses Export.
        /// </summary>
        static void Export(Movie M, int Tab, string Out, Action<Export> Change = null)
        {
            string[] Names = { "HTML", "Image", "GIF", "AVI" };
            // The export saves its settings to the user's settings file: they are put back after.
            Dictionary<string, string> Settings = (Dictionary<string, string>)typeof(SoftwareSettings).GetField("MyValues", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Dictionary<string, string> Old = new Dictionary<string, string>(Settings);
            Export Form = DalraNia.Forms.Export.Create(M, "Clip");
            try
            {
                ((TabPlus)Field(Form, "MyTabs")).SelectedIndex = Tab;
                ((PropertyFolder)Field(Form, "My" + Names[Tab] + "Output")).Value = Out;
                ((PropertyBoolean)Field(Form, "My" + Names[Tab] + "Play")).Value = false;
                if (Change != null)
                {
                    Change(Form);
                }
                Form.OnDialogButton("Export");
            }
            finally
            {
                Form.Dispose();
                Settings.Clear();
                foreach (KeyValuePair<string, string> Pair in Old)
                {
                    Settings.Add(Pair.Key, Pair.Value);
                }
                SoftwareSettings.Save();
            }
        }

        static string NewOut()
        {
            return Path.Combine(Folder, Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void HtmlExportWritesThePlayerPageItsTestPageAndTheMedia()
        {
            string Out = NewOut();
            Movie Quoted = MakeMovie();
            Quoted[1].Name = "Say \"hi\"";
            Export(Quoted, 0, Out);
            string Page = File.ReadAllText(Path.Combine(Out, "Clip.html"));
            Assert.Contains("var MF=\"Clip_Media/\";", Page);
            // A scene name is a string within the page's script string: its quotes are escaped for both.
            Assert.Contains("\\\"Say \\\\\\\"hi\\\\\\\"\\\"", Page);
            Assert.Contains("document.body.style.background='#00FF00';", Page);
            Assert.Contains("<iframe src=\"Clip.html\"", File.ReadAllText(Path.Combine(Out, "Test Page.html")));
            foreach (string Media in new string[] { "Image1.png", "Box_Box1.png", "Button_Button1.png", "ButtonPress_Button1.png" })
            {
                Assert.True(File.Exists(Path.Combine(Out, "Clip_Media", Media)), Media);
            }
            Assert.False(File.Exists(Path.Combine(Out, "Clip_Cache.appcache")));

            // The offline cache lists the media files the page needs, the movie's icon included;
            // embedded images go into the page instead of the media folder.
            Out = NewOut();
            Movie M = MakeMovie();
            M.Icon = "Image1";
            Export(M, 0, Out, Form =>
            {
                ((PropertyBoolean)Field(Form, "MyHTMLOfflineCache")).Value = true;
                ((PropertyBoolean)Field(Form, "MyHTMLEmbeddedImages")).Value = true;
                ((PropertyBoolean)Field(Form, "MyHTMLWebApp")).Value = true;
            });
            Page = File.ReadAllText(Path.Combine(Out, "Clip.html"));
            Assert.Contains("manifest=\"Clip_Cache.appcache\"", Page);
            Assert.Contains("<meta name=\"apple-mobile-web-app-capable\" content=\"yes\" />", Page);
            Assert.Contains("<link rel=\"apple-touch-icon\" href=\"Clip_Media/Icon144.png\" />", Page);
            string Cache = File.ReadAllText(Path.Combine(Out, "Clip_Cache.appcache"));
            Assert.StartsWith("CACHE MANIFEST", Cache);
            Assert.Contains("Clip_Media/Icon16.ico", Cache);
            // The favicon is a whole icon file, its mask rows included, so it opens as an icon.
            using (Icon Favicon = new Icon(Path.Combine(Out, "Clip_Media", "Icon16.ico")))
            {
                Assert.Equal(16, Favicon.Width);
            }
            Assert.DoesNotContain("Image1", Cache);
            Assert.False(File.Exists(Path.Combine(Out, "Clip_Media", "Image1.png")));
        }

        [Fact]
        public void ImageExportWritesOnePngPerFrameOrTheSingleFrame()
        {
            string Out = NewOut();
            Movie M = MakeMovie();
            Export(M, 1, Out);
            string[] Files = Directory.GetFiles(Path.Combine(Out, "Clip_ImageExport"));
            Assert.Equal(M.TotalFrames, Files.Length);
            using (Bitmap First = new Bitmap(Path.Combine(Out, "Clip_ImageExport", "Clip0.png")))
            using (Bitmap Tenth = new Bitmap(Path.Combine(Out, "Clip_ImageExport", "Clip10.png")))
            {
                Assert.Equal(new Size(400, 300), First.Size);
                // The box moves from x 60 at frame 0 to x 340 at frame 10.
                Assert.Equal(First.GetPixel(60, 100), Tenth.GetPixel(340, 100));
                Assert.NotEqual(First.GetPixel(60, 100), Tenth.GetPixel(60, 100));
            }

            Out = NewOut();
            Export(M, 1, Out, Form =>
            {
                ((PropertyBoolean)Field(Form, "MyImageAll")).Value = false;
                ((PropertyInteger)Field(Form, "MyImageStartFrame")).Value = 3;
                ((PropertyInteger)Field(Form, "MyImageEndFrame")).Value = 3;
            });
            Assert.Equal(new string[] { Path.Combine(Out, "Clip3.png") }, Directory.GetFiles(Out));
        }

        [Fact]
        public void GifExportHoldsOneImagePerMovieFrameAtTheMoviesSpeed()
        {
            string Out = NewOut();
            Movie M = MakeMovie();
            Export(M, 2, Out);
            byte[] Gif = File.ReadAllBytes(Path.Combine(Out, "Clip.gif"));
            Assert.Equal(400, BitConverter.ToInt16(Gif, 6));
            Assert.Equal(300, BitConverter.ToInt16(Gif, 8));
            // Walks the blocks after the header and colour table: extensions (0x21) and images
            // (0x2C, with their own colour table) up to the one trailer at the end.
            int At = 13 + ((Gif[10] & 0x80) != 0 ? 3 << ((Gif[10] & 7) + 1) : 0);
            int Images = 0;
            while (Gif[At] != ';')
            {
                Assert.True(Gif[At] == 0x21 || Gif[At] == 0x2C, "block at " + At);
                if (Gif[At] == 0x21 && Gif[At + 1] == 0xF9)
                {
                    // Each frame waits 8 hundredths of a second: the movie's 12 frames a second.
                    Assert.Equal(8, BitConverter.ToInt16(Gif, At + 4));
                }
                if (Gif[At] == 0x2C)
                {
                    Images++;
                    At += 9 + ((Gif[At + 9] & 0x80) != 0 ? 3 << ((Gif[At + 9] & 7) + 1) : 0);
                }
                At += 2;
                while (Gif[At] != 0)
                {
                    At += Gif[At] + 1;
                }
                At++;
            }
            Assert.Equal(Gif.Length - 1, At);
            Assert.Equal(M.TotalFrames, Images);
        }

        [Fact]
        public void AviExportHoldsTheMoviesFramesAtTheChosenRate()
        {
            string Out = NewOut();
            Movie M = MakeMovie();
            Export(M, 3, Out, Form => ((PropertyInteger)Field(Form, "MyAVIFrameRate")).Value = 24);
            byte[] Avi = File.ReadAllBytes(Path.Combine(Out, "Clip.avi"));
            string Text = Encoding.ASCII.GetString(Avi);
            int Header = Text.IndexOf("avih") + 8;
            int Stream = Text.IndexOf("strh") + 8;
            // At 24 fps each movie frame (12 a second) is sampled twice, the last of each scene
            // once, at 400x300.
            Assert.Equal(1000000 / 24, BitConverter.ToInt32(Avi, Header));
            Assert.Equal(2 * M[0].LastTime + 1 + 2 * M[1].LastTime + 1, BitConverter.ToInt32(Avi, Header + 16));
            Assert.Equal(400, BitConverter.ToInt32(Avi, Header + 32));
            Assert.Equal(300, BitConverter.ToInt32(Avi, Header + 36));
            Assert.Equal(24, BitConverter.ToInt32(Avi, Stream + 24));
            // The RIFF size counts every byte after itself.
            Assert.Equal(Avi.Length - 8, BitConverter.ToInt32(Avi, 4));
            // The first frame, stored bottom-up in BGR, shows the box around (60, 100) on white.
            int Pixels = Text.IndexOf("00db") + 8;
            Assert.Equal(400 * 300 * 3, BitConverter.ToInt32(Avi, Pixels - 4));
            Assert.NotEqual(255, Avi[Pixels + ((299 - 120) * 400 + 60) * 3]);
            Assert.Equal(255, Avi[Pixels + ((299 - 20) * 400 + 200) * 3 + 1]);
        }

        [Fact]
        public void StartAfterEndOrAnUnusableFolderGivesItsMessageAndWritesNothing()
        {
            string Out = NewOut();
            string NotAFolder = Path.Combine(Folder, "File" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(NotAFolder, "");
            List<string> Shown = new List<string>();
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Closer = new System.Windows.Forms.Timer();
                Closer.Interval = 100;
                Closer.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form F in System.Windows.Forms.Application.OpenForms)
                    {
                        if (F is ZalneMex.Forms.MessageForm && F.Visible)
                        {
                            Shown.Add((string)typeof(ZalneMex.Forms.MessageForm).GetField("MyMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(F));
                            F.Close();
                        }
                    }
                };
                Closer.Start();
                Export(MakeMovie(), 1, Out, Form =>
                {
                    ((PropertyBoolean)Field(Form, "MyImageAll")).Value = false;
                    ((PropertyInteger)Field(Form, "MyImageStartFrame")).Value = 5;
                    ((PropertyInteger)Field(Form, "MyImageEndFrame")).Value = 2;
                });
                Export(MakeMovie(), 3, Path.Combine(NotAFolder, "Out"));
                Closer.Dispose();
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Assert.True(Runner.Join(30000), "a message did not close");
            Assert.Equal(2, Shown.Count);
            Assert.Equal(ZalneMex.Languages.Lang.Get("FrameOrderWarning"), Shown[0]);
            Assert.StartsWith(ZalneMex.Languages.Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Path.Combine(NotAFolder, "Out"), Shown[1]);
            Assert.False(Directory.Exists(Out));
        }
    }
}
