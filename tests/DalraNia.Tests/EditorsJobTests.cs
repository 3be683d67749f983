using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using DalraNia.Forms;
using DalraNia.VectorDrawing;
using Xunit;
using ZalneMex;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// The drawing editor and the image editor, opened from the main window's menus as the
    /// program opens them, driven through their own commands while they are shown, and read back
    /// from the library item, the saved file or the pixels.
    /// </summary>
    public class EditorsJobTests
    {
        static EditorsJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        static Queue<KeyValuePair<Type, Action<RenderForm>>> MySteps = new Queue<KeyValuePair<Type, Action<RenderForm>>>();
        static Exception MyStepError;

        /// <summary>
        /// Builds the main window as P.Main does, on an STA thread, and runs the job on it. The
        /// steps queued with Step run from a timer, each once a form of its type is shown.
        /// </summary>
        static void Run(Action<AnimatorForm> Job)
        {
            Exception Error = null;
            MyStepError = null;
            MySteps.Clear();
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Stepper = new System.Windows.Forms.Timer();
                Stepper.Interval = 100;
                Stepper.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form F in System.Windows.Forms.Application.OpenForms)
                    {
                        if (MySteps.Count > 0 && MySteps.Peek().Key.IsInstanceOfType(F) && F.Visible)
                        {
                            Action<RenderForm> Next = MySteps.Dequeue().Value;
                            // The step runs after the tick, so a dialog it opens gets ticks too.
                            F.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    Next((RenderForm)F);
                                }
                                catch (Exception E)
                                {
                                    MyStepError = MyStepError ?? E;
                                    MySteps.Clear();
                                    foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                                    {
                                        Open.Close();
                                    }
                                }
                            }));
                            return;
                        }
                    }
                };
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
                    Stepper.Start();
                    Job(F);
                    Stepper.Dispose();
                    F.Dispose();
                }
                catch (Exception E)
                {
                    Error = E;
                }
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Assert.True(Runner.Join(60000), "the editor did not close");
            if (MyStepError != null || Error != null)
            {
                throw new Exception((MyStepError ?? Error).ToString());
            }
        }

        /// <summary>
        /// Queues what the user does in the next shown form of type T.
        /// </summary>
        static void Step<T>(Action<T> Job) where T : RenderForm
        {
            MySteps.Enqueue(new KeyValuePair<Type, Action<RenderForm>>(typeof(T), F => Job((T)F)));
        }

        /// <summary>
        /// Clicks the dialog button with the given id.
        /// </summary>
        static void Click(RenderForm F, string Id)
        {
            typeof(RenderForm).GetMethod("MyDialogButtons_OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { null, Id });
        }

        static void Drag(RenderControl C, int X1, int Y1, int X2, int Y2)
        {
            C.OnMouseDown(new RenderMouseEvent(X1, Y1, MouseButtons.Left, 1));
            C.OnMouseMove(new RenderMouseEvent((X1 + X2) / 2, (Y1 + Y2) / 2, MouseButtons.Left, 0));
            C.OnMouseMove(new RenderMouseEvent(X2, Y2, MouseButtons.Left, 0));
            C.OnMouseUp(new RenderMouseEvent(X2, Y2, MouseButtons.Left, 1));
        }

        static Drawing LibraryDrawing(AnimatorForm F)
        {
            Library L = ((MovieEditor)Field(F, "MyMovie")).Movie.Library;
            foreach (ILibraryItem Item in L.Items.Values)
            {
                if (Item is Drawing)
                {
                    return (Drawing)Item;
                }
            }
            return null;
        }

        [Fact]
        public void DrawingFromTheLibraryMenuDrawsMovesUndoesAndEntersTheLibrary()
        {
            Run(F =>
            {
                Step<DrawingForm>(D =>
                {
                    DrawShapeViewer V = (DrawShapeViewer)Field(D, "MyDrawViewer");
                    V.Zoom = 100;
                    // Pixel (500, 450) is drawing point (100, 50): the page starts 400 pixels in.
                    Menu(D, "DrawBox");
                    Drag(V, 500, 450, 600, 550);
                    Assert.Equal(4, V.Data[0][0].Count);
                    Assert.Equal(new Rectangle(100, 50, 100, 100), V.Data.GetBounds());
                    Menu(D, "MoveShape");
                    V.OnMouseMove(new RenderMouseEvent(500, 500, MouseButtons.None, 0));
                    Drag(V, 500, 500, 540, 520);
                    Assert.Equal(new Rectangle(140, 70, 100, 100), V.Data.GetBounds());
                    Menu(D, "Undo");
                    Assert.Equal(new PointF(100, 50), V.Data[0][0][0].A);
                    Menu(D, "DrawLines");
                    Assert.Equal(2, V.Data.Count);
                    Menu(D, "Undo");
                    Assert.Equal(1, V.Data.Count);
                    // New starts an empty drawing, in the layer list too, and can be undone.
                    Menu(D, "New");
                    Assert.Equal(0, V.Data.CountLines);
                    Assert.Same(V.Data, ((DrawingLayers)Field(D, "MyLayers")).Data);
                    Menu(D, "Undo");
                    Assert.Equal(1, V.Data.CountLines);
                    // The new drawing takes the movie's grid colour; a drawing made later without
                    // one keeps the usual default.
                    Assert.Equal(Color.Red, V.Data.GridColor);
                    Assert.Equal(ZalneMex.Utilities.IconColors.LightBlue, new DrawingData().GridColor);
                    Menu(D, "Quit");
                });
                ((MovieEditor)Field(F, "MyMovie")).Movie.GridColor = Color.Red;
                Menu(F, "Drawing");
                Drawing Item = LibraryDrawing(F);
                Assert.NotNull(Item);
                Assert.Equal(new Size(100, 100), Item.DefaultSize);
            });
        }

        [Fact]
        public void DrawingLayerListDuplicatesRenamesWithoutBannedCharactersAndDeletes()
        {
            Run(F =>
            {
                Step<DrawingForm>(D =>
                {
                    DrawShapeViewer V = (DrawShapeViewer)Field(D, "MyDrawViewer");
                    DrawingLayers Layers = (DrawingLayers)Field(D, "MyLayers");
                    V.Zoom = 100;
                    Menu(D, "DrawBox");
                    Drag(V, 500, 450, 600, 550);
                    Layers.RunMenuId((ZalneMex.Controls.NestItem)Layers.Controls[0], "Duplicate");
                    Assert.Equal(2, V.Data.Count);
                    Assert.Equal(4, V.Data[1][0].Count);
                    ZalneMex.Controls.NestItem Top = (ZalneMex.Controls.NestItem)Layers.Controls[0];
                    string Name = (string)typeof(DrawingLayers).GetMethod("DrawingLayers_OnRenamed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Layers, new object[] { Top, "Big/Box?" });
                    Assert.Equal("BigBox", Name);
                    Assert.Equal("BigBox", V.Data[1].Name);
                    Layers.RunMenuId((ZalneMex.Controls.NestItem)Layers.Controls[0], "Delete");
                    Assert.Equal(1, V.Data.Count);
                    Menu(D, "Undo");
                    Assert.Equal(2, V.Data.Count);
                    Menu(D, "Quit");
                });
                Menu(F, "Drawing");
            });
        }

        [Fact]
        public void DrawingSavedAsHdrwAndSvgOpensBackResizesAndRefusesADamagedSvg()
        {
            string Dir = Path.Combine(Path.GetTempPath(), "EditorsJobTests");
            Directory.CreateDirectory(Dir);
            Run(F =>
            {
                Step<DrawingForm>(D =>
                {
                    DrawShapeViewer V = (DrawShapeViewer)Field(D, "MyDrawViewer");
                    V.Zoom = 100;
                    Menu(D, "DrawBox");
                    Drag(V, 500, 450, 600, 550);
                    // Save As writes by the extension the dialog returns; Open reads the file
                    // back in full before the viewer gets it.
                    V.Data.SaveDrarevex(Path.Combine(Dir, "Box.hdrw"));
                    V.Data.SaveSVG(Path.Combine(Dir, "Box.svg"));
                    Assert.True(new DrawingData(Path.Combine(Dir, "Box.hdrw"), 100).Match(V.Data));
                    DrawingData FromSvg = new DrawingData(Path.Combine(Dir, "Box.svg"), 100);
                    Assert.Equal(new Size(100, 100), FromSvg.GetBounds().Size);
                    V.OpenData(FromSvg);
                    File.WriteAllText(Path.Combine(Dir, "Damaged.svg"), "<svg><path d=\"M 0 0 L 10");
                    Assert.ThrowsAny<Exception>(() => new DrawingData(Path.Combine(Dir, "Damaged.svg"), 100));
                    // After z the pen is back at the start of the subpath, so the relative m that
                    // follows puts the second square 20 to the right of the first.
                    File.WriteAllText(Path.Combine(Dir, "Two.svg"), "<svg><path d=\"M 0 0 h 10 v 10 z m 20 0 h 10 v 10 z\"/></svg>");
                    Assert.Equal(new Size(30, 10), new DrawingData(Path.Combine(Dir, "Two.svg"), 100).GetBounds().Size);
                    // A gradient that takes its stops from another keeps its own direction: top to
                    // bottom is 90 degrees.
                    File.WriteAllText(Path.Combine(Dir, "Gradient.svg"), "<svg xmlns:xlink=\"http://www.w3.org/1999/xlink\"><defs><linearGradient id=\"a\"><stop offset=\"0\" stop-color=\"#ff0000\"/><stop offset=\"1\" stop-color=\"#0000ff\"/></linearGradient>" +
                        "<linearGradient id=\"b\" xlink:href=\"#a\" x1=\"0\" y1=\"0\" x2=\"0\" y2=\"1\"/></defs><path d=\"M 0 0 h 10 v 10 h -10 z\" fill=\"url(#b)\"/></svg>");
                    Assert.Equal(90, new DrawingData(Path.Combine(Dir, "Gradient.svg"), 100)[0].GradientAngle.Value, 6);
                    // A line that does not join the one before it still ends at its own end when
                    // that end shares an x with the previous end.
                    DrawingLayer Apart = new DrawingLayer();
                    Apart.IsClosed = false;
                    Apart.Add(new DrawingLines(new List<DrawingLine> { new DrawingLine(new PointF(0, 0), new PointF(10, 0)), new DrawingLine(new PointF(20, 5), new PointF(10, 20)) }));
                    DrawingData ApartData = new DrawingData();
                    ApartData.Add(Apart);
                    ApartData.SaveSVG(Path.Combine(Dir, "Apart.svg"));
                    DrawingData ApartBack = new DrawingData(Path.Combine(Dir, "Apart.svg"), 100);
                    Assert.Equal(new PointF(10, 20), ApartBack[0][0][ApartBack[0][0].Count - 1].B);
                    Step<ResizeDrawingForm>(R =>
                    {
                        ((ZalneMex.Controls.PropertyInteger)Field(R, "MyWidth")).Value = new Percent(200);
                        ((ZalneMex.Controls.PropertyInteger)Field(R, "MyHeight")).Value = new Percent(200);
                        Click(R, "OK");
                    });
                    // The border grows as the drawing does.
                    V.Data[0].BorderWidth = 3;
                    Menu(D, "Resize");
                    Assert.Equal(200, V.Data.GetBounds().Width);
                    Assert.Equal(6, V.Data[0].BorderWidth);
                    Menu(D, "Undo");
                    Assert.Equal(100, V.Data.GetBounds().Width);
                    Menu(D, "Quit");
                });
                Menu(F, "Drawing");
                Drawing Item = LibraryDrawing(F);
                Assert.Equal(new Size(100, 100), Item.DefaultSize);
                // Edit on the drawing's property opens the editor on a copy; the changed copy
                // comes back for the item, the item's own data stays as it was.
                Step<DrawingForm>(D =>
                {
                    DrawShapeViewer V = (DrawShapeViewer)Field(D, "MyDrawViewer");
                    Menu(D, "DrawBox");
                    Drag(V, 400, 400, 450, 450);
                    Menu(D, "Quit");
                });
                DrawingData Edited = (DrawingData)typeof(AnimatorForm).GetMethod("MyProperties_OnCustomEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { Item.DrawingData });
                Assert.Equal(new Rectangle(0, 0, 200, 150), Edited.GetBounds());
                Assert.Equal(1, Item.DrawingData[0].Count);
            });
        }

        /// <summary>
        /// Library > Image: the new-image dialog makes a 40 by 30 image of the colour given, the
        /// image editor opens on it, the job runs there and Quit hands the image back to the
        /// library item.
        /// </summary>
        static BitmapItem EditNewImage(AnimatorForm F, Color Back, Action<ImageForm, ImageEditor> Job)
        {
            Step<NewImageForm>(N =>
            {
                ((ZalneMex.Controls.PropertyInteger)Field(N, "MyWidth")).Value = new Percent(40);
                ((ZalneMex.Controls.PropertyInteger)Field(N, "MyHeight")).Value = new Percent(30);
                ((ZalneMex.Controls.PropertyColor)Field(N, "MyBackColor")).Value = Back;
                Click(N, "OK");
            });
            Step<ImageForm>(I =>
            {
                ImageEditor E = (ImageEditor)Field(I, "MyImageEditor");
                E.Zoom = 100;
                Job(I, E);
                Menu(I, "Quit");
            });
            Menu(F, "AddImage");
            Library L = ((MovieEditor)Field(F, "MyMovie")).Movie.Library;
            foreach (ILibraryItem Item in L.Items.Values)
            {
                if (Item is BitmapItem)
                {
                    return (BitmapItem)Item;
                }
            }
            return null;
        }

        static void AssertColor(Color Expected, RenderImage Image, int X, int Y)
        {
            Color C = Image.GetColor(X, Y);
            Assert.Equal(Expected.ToArgb(), C.ToArgb());
        }

        [Fact]
        public void ImagePaintedFilledPickedCroppedAndSavedReturnsToTheLibrary()
        {
            string Png = Path.Combine(Path.GetTempPath(), "EditorsJobTests.png");
            BitmapItem Item = null;
            Run(F =>
            {
                Item = EditNewImage(F, Color.White, (I, E) =>
                {
                    Menu(I, "DrawBox");
                    E.ToolProperties.FillType = FillTypes.Solid;
                    E.ToolProperties.Color = Color.Red;
                    E.ToolProperties.BorderWidth = 0;
                    Drag(E, 5, 5, 25, 20);
                    AssertColor(Color.Red, E.FinalImage, 15, 12);
                    AssertColor(Color.White, E.FinalImage, 35, 25);
                    Menu(I, "FloodFill");
                    E.ToolProperties.Color = Color.Blue;
                    E.OnMouseDown(new RenderMouseEvent(35, 25, MouseButtons.Left, 1));
                    E.OnMouseUp(new RenderMouseEvent(35, 25, MouseButtons.Left, 1));
                    AssertColor(Color.Blue, E.FinalImage, 1, 1);
                    AssertColor(Color.Red, E.FinalImage, 15, 12);
                    Menu(I, "ColorDropper");
                    E.OnMouseDown(new RenderMouseEvent(15, 12, MouseButtons.Left, 1));
                    E.OnMouseUp(new RenderMouseEvent(15, 12, MouseButtons.Left, 1));
                    Assert.Equal(Color.Red.ToArgb(), E.ToolProperties.Color.ToArgb());
                    Menu(I, "Undo");
                    AssertColor(Color.White, E.FinalImage, 1, 1);
                    Menu(I, "Redo");
                    AssertColor(Color.Blue, E.FinalImage, 1, 1);
                    // At zoom 200 a 4 pixel eraser along image row 6 clears rows 4 to 8 only.
                    Menu(I, "Erase");
                    E.ToolProperties.Width = 4;
                    E.ToolProperties.Opacity = new Percent(100);
                    E.Zoom = 200;
                    Drag(E, 10, 12, 70, 12);
                    Assert.Equal(0, E.FinalImage.GetColor(20, 6).A);
                    AssertColor(Color.Red, E.FinalImage, 20, 9);
                    Menu(I, "Undo");
                    E.Zoom = 100;
                    Menu(I, "Crop");
                    E.ToolProperties.Shape = ImageCuts.DrawBox;
                    Drag(E, 10, 10, 30, 20);
                    Assert.Equal(new Size(20, 10), new Size(E.FinalImage.Width, E.FinalImage.Height));
                    // Save As writes the final image to the PNG the dialog names.
                    E.FinalImage.Save(Png);
                    Step<NewImageForm>(N =>
                    {
                        ((ZalneMex.Controls.PropertyInteger)Field(N, "MyWidth")).Value = new Percent(50);
                        Click(N, "OK");
                    });
                    Menu(I, "New");
                    Assert.Equal(50, E.FinalImage.Width);
                    Menu(I, "Undo");
                });
            });
            Assert.Equal(20, Item.Bitmap.Width);
            using (Bitmap Saved = new Bitmap(Png))
            {
                Assert.Equal(new Size(20, 10), Saved.Size);
                Assert.Equal(Color.Red.ToArgb(), Saved.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void ImageCutoutAndCircleCropKeepOnlyWhatLiesInside()
        {
            Run(F =>
            {
                EditNewImage(F, Color.Red, (I, E) =>
                {
                    Menu(I, "Cutout");
                    E.ToolProperties.Shape = ImageCuts.DrawBox;
                    Drag(E, 10, 10, 30, 20);
                    Assert.Equal(new Size(40, 30), new Size(E.FinalImage.Width, E.FinalImage.Height));
                    AssertColor(Color.Red, E.FinalImage, 20, 15);
                    Assert.Equal(0, E.FinalImage.GetColor(5, 5).A);
                    Menu(I, "Undo");
                    Menu(I, "Crop");
                    E.ToolProperties.Shape = ImageCuts.DrawCircle;
                    Drag(E, 10, 0, 30, 20);
                    Assert.Equal(new Size(20, 20), new Size(E.FinalImage.Width, E.FinalImage.Height));
                    AssertColor(Color.Red, E.FinalImage, 10, 10);
                    Assert.Equal(0, E.FinalImage.GetColor(1, 1).A);
                    // A polyline crop, then a polyline cutout, finished by a double-click on the
                    // last corner of a triangle.
                    foreach (string Tool in new[] { "Crop", "Cutout" })
                    {
                        Menu(I, "Undo");
                        Menu(I, Tool);
                        E.ToolProperties.Shape = ImageCuts.DrawLine;
                        foreach (Point P in new[] { new Point(0, 0), new Point(20, 0), new Point(0, 20), new Point(0, 20) })
                        {
                            E.OnMouseDown(new RenderMouseEvent(P.X, P.Y, MouseButtons.Left, 1));
                            E.OnMouseUp(new RenderMouseEvent(P.X, P.Y, MouseButtons.Left, 1));
                        }
                        E.OnDoubleClick();
                        AssertColor(Color.Red, E.FinalImage, 3, 3);
                        Assert.Equal(0, E.FinalImage.GetColor(17, 17).A);
                    }
                    Assert.Equal(new Size(40, 30), new Size(E.FinalImage.Width, E.FinalImage.Height));
                });
            });
        }

        [Fact]
        public void ImageFiltersChangeThePixelsAsTheirDialogsSay()
        {
            Run(F =>
            {
                EditNewImage(F, Color.FromArgb(200, 100, 50), (I, E) =>
                {
                    Menu(I, "Negative");
                    AssertColor(Color.FromArgb(55, 155, 205), E.FinalImage, 10, 10);
                    Menu(I, "Undo");
                    Menu(I, "Grayscale");
                    Color G = E.FinalImage.GetColor(10, 10);
                    Assert.True(G.R == G.G && G.G == G.B && G.R > 50 && G.R < 200, G.ToString());
                    Menu(I, "Undo");
                    Step<FilterStrengthForm>(S =>
                    {
                        ((ZalneMex.Controls.PropertyPercent)Field(S, "MyWidth")).Value = new Percent(20);
                        Click(S, "OK");
                    });
                    Menu(I, "Brighten");
                    AssertColor(Color.FromArgb(220, 120, 70), E.FinalImage, 10, 10);
                    Step<FilterColorStrengthForm>(S => Click(S, "OK"));
                    Menu(I, "Tint");
                    Assert.NotEqual(Color.FromArgb(220, 120, 70).ToArgb(), E.FinalImage.GetColor(10, 10).ToArgb());
                    Step<FilterStrengthForm>(S => Click(S, "OK"));
                    Menu(I, "Blur");
                    Step<FilterEasingForm>(S =>
                    {
                        ((ZalneMex.Controls.PropertyEasing)Field(S, "MyStrength")).Value = new Easing(45);
                        Click(S, "OK");
                    });
                    Menu(I, "TiltX");
                    Assert.Equal(29, E.FinalImage.Width);
                });
            });
        }

        [Fact]
        public void ImageResizedFlippedAndRotated()
        {
            Run(F =>
            {
                BitmapItem Item = EditNewImage(F, Color.White, (I, E) =>
                {
                    Menu(I, "DrawBox");
                    E.ToolProperties.FillType = FillTypes.Solid;
                    E.ToolProperties.Color = Color.Red;
                    E.ToolProperties.BorderWidth = 0;
                    Drag(E, 0, 0, 10, 10);
                    Menu(I, "FlipHorizontal");
                    AssertColor(Color.Red, E.FinalImage, 35, 5);
                    AssertColor(Color.White, E.FinalImage, 5, 5);
                    Menu(I, "RotateClockwise");
                    Assert.Equal(new Size(30, 40), new Size(E.FinalImage.Width, E.FinalImage.Height));
                    AssertColor(Color.Red, E.FinalImage, 25, 35);
                    // Cancel leaves the size as it was, whatever the dialog was given.
                    Step<ResizeImageForm>(R =>
                    {
                        ((ZalneMex.Controls.PropertyInteger)Field(R, "MyWidth")).Value = new Percent(15);
                        Click(R, "Cancel");
                    });
                    Menu(I, "Resize");
                    Assert.Equal(new Size(30, 40), new Size(E.FinalImage.Width, E.FinalImage.Height));
                    Step<ResizeImageForm>(R =>
                    {
                        ((ZalneMex.Controls.PropertyInteger)Field(R, "MyWidth")).Value = new Percent(15);
                        ((ZalneMex.Controls.PropertyInteger)Field(R, "MyHeight")).Value = new Percent(20);
                        Click(R, "OK");
                    });
                    Menu(I, "Resize");
                });
                Assert.Equal(new Size(15, 20), new Size(Item.Bitmap.Width, Item.Bitmap.Height));
            });
        }
    }
}
