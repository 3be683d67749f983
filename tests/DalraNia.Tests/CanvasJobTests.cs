using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Controls;
using DalraNia.Forms;
using Xunit;
using ZalneMex;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using static DalraNia.Tests.Reach;

namespace DalraNia.Tests
{
    /// <summary>
    /// The editor's jobs on the canvas, the timeline and the scenes, run as the main window runs
    /// them: the AnimatorForm that P.Main opens after the trial dialog, its menu commands by id,
    /// the menus of the canvas and the timeline rows, and the result read off the movie.
    /// </summary>
    public class CanvasJobTests
    {
        static CanvasJobTests()
        {
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// Builds the main window as P.Main does, on an STA thread, with an empty movie, and runs
        /// the job on it.
        /// </summary>
        static void Run(Action<AnimatorForm, MovieEditor> Job)
        {
            Exception Error = null;
            Thread Runner = new Thread(() =>
            {
                try
                {
                    SoftwareSettings.Load("DalraNiaTests", "DT");
                    SoftwareSettings.SetString("LastFile", "");
                    using (StreamReader Reader = new StreamReader(typeof(P).Assembly.GetManifestResourceStream("DalraNia.Languages." + LanguageNames.USEnglish + ".xml")))
                    {
                        Lang.Add(Reader.ReadToEnd());
                    }
                    Icons.Load();
                    AnimatorForm F = new AnimatorForm(null);
                    try
                    {
                        Job(F, (MovieEditor)Field(F, "MyMovie"));
                    }
                    finally
                    {
                        Detach(F);
                        F.Dispose();
                    }
                }
                catch (Exception E)
                {
                    Error = E;
                }
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Runner.Join();
            if (Error != null)
            {
                throw new Exception(Error.ToString());
            }
        }

        /// <summary>
        /// The program has one main window for its whole run; each test makes its own, so the
        /// static events it joined (errors, changes, focus, language) let go of it afterwards.
        /// </summary>
        static void Detach(AnimatorForm F)
        {
            foreach (Assembly A in new Assembly[] { typeof(P).Assembly, typeof(RenderForm).Assembly })
            {
                foreach (Type T in A.GetTypes())
                {
                    foreach (FieldInfo Event in T.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                    {
                        if (typeof(Delegate).IsAssignableFrom(Event.FieldType) && !T.ContainsGenericParameters && Event.GetValue(null) != null)
                        {
                            Delegate All = (Delegate)Event.GetValue(null);
                            foreach (Delegate One in All.GetInvocationList())
                            {
                                RenderControl Control = One.Target as RenderControl;
                                if (One.Target == F || One.Target == F.ToolBar || (Control != null && Control.Controls.HostControl == F))
                                {
                                    All = Delegate.Remove(All, One);
                                }
                            }
                            Event.SetValue(null, All);
                        }
                    }
                }
            }
        }

        static object Call(object O, string Name, params object[] Args)
        {
            try
            {
                return O.GetType().GetMethod(Name, Any).Invoke(O, Args);
            }
            catch (TargetInvocationException E)
            {
                throw E.InnerException;
            }
        }

        static ChangeManager Change(MovieEditor M)
        {
            return LocalChange.Get(M.Movie);
        }

        /// <summary>
        /// Adds a box to the library from the Shapes menu and drops it on the canvas, as a drag
        /// from the library does.
        /// </summary>
        static Frame DropBox(AnimatorForm F, MovieEditor M)
        {
            Menu(F, "AddRectangle");
            Library L = M.Movie.Library;
            string Name = L[L.Count - 1];
            System.Windows.Forms.DataObject Data = new System.Windows.Forms.DataObject(new NamedObject(Name, L[Name]));
            M.OnDragDrop(new RenderDragEvent(new System.Windows.Forms.DragEventArgs(Data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy)));
            return (Frame)Change(M).SelectedFrame;
        }

        static TimelineLayer LayerRow(AnimatorForm F, Layer L)
        {
            TimelineScroll Scroll = (TimelineScroll)Field(F, "MyScrollTimeLine");
            foreach (TimelineLayer Row in (List<TimelineLayer>)Field(Scroll.TimeLine, "MyLayers"))
            {
                if (Row.Layer == L)
                {
                    return Row;
                }
            }
            return null;
        }

        /// <summary>
        /// Clicks the dialog button with the given id, as the user does.
        /// </summary>
        static void Click(RenderForm Form, string Id)
        {
            ZalneMex.Controls.PushButton Button = Find(Form.Controls, Id);
            Button.OnMouseDown(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
            Button.OnMouseUp(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
        }

        /// <summary>
        /// Opens the value editor of a row of the Properties panel, as a click on the row's button
        /// does.
        /// </summary>
        static void EditRow(AnimatorForm F, string Row, Action<RenderForm> Change)
        {
            ZalneMex.Controls.PropertyEditor Properties = (ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties");
            RenderControl Input = ((Dictionary<string, RenderControl>)Field(Properties, "MyHInputs"))[Row];
            Answer(F, Change, () => Call(Input, Input.GetType().GetMethod("MyMore_Click", Any) != null ? "MyMore_Click" : "OnMoreClick", (object)null));
        }

        /// <summary>
        /// Runs Opener, which shows a dialog; the dialog is changed and confirmed from a timer.
        /// </summary>
        static void Answer(AnimatorForm F, Action<RenderForm> Change, Action Opener)
        {
            System.Windows.Forms.Timer Changer = new System.Windows.Forms.Timer();
            Changer.Interval = 100;
            Changer.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms)
                {
                    if (Open is RenderForm && Open != F && Open.Visible)
                    {
                        Changer.Stop();
                        Change((RenderForm)Open);
                        return;
                    }
                }
            };
            Changer.Start();
            Opener();
            Changer.Dispose();
        }

        /// <summary>
        /// Types the text into a source editor and clicks its OK button.
        /// </summary>
        static Action<RenderForm> Type(string Text)
        {
            return D =>
            {
                ((ZalneMex.Controls.TextBoxPlus)Field(D, "MyValue")).Text = Text;
                Press(D, "OK");
            };
        }

        /// <summary>
        /// Clicks a dialog button, as the button row does.
        /// </summary>
        static void Press(RenderForm D, string Id)
        {
            typeof(RenderForm).GetMethod("MyDialogButtons_OnClick", Any).Invoke(D, new object[] { null, Id });
        }

        /// <summary>
        /// Presses the keys on the main window, as the form gets them from WinForms.
        /// </summary>
        static bool PressKey(AnimatorForm F, Keys Key)
        {
            return (bool)Call(F, "OnBaseCmdKeyPressed", ZalneMex.Menus.ShortcutKey.Parse(Key));
        }

        static int IndexOf(Scene S, Layer L)
        {
            for (int i = 0; i < S.LayerCount; i++)
            {
                if (S[i] == L)
                {
                    return i;
                }
            }
            return -1;
        }

        [Fact]
        public void BoxDroppedOnTheCanvasIsEditedFromItsMenuAndUndone()
        {
            Run((F, M) =>
            {
                Change(M).Time = 5;
                Frame B = DropBox(F, M);
                Scene S = M.Movie.CurrentScene;
                Assert.Same(B, S[0][0][0]);
                Assert.Equal(5, B.Time);
                Assert.Equal(1, B.ZoomX, 6);

                Call(M, "OnMenuPress", null, "FlipHorizontal");
                Assert.Equal(-1, B.ZoomX, 6);
                Call(M, "OnMenuPress", null, "Transition");
                Assert.False(B.Transition);
                Call(M, "OnMenuPress", null, "Duplicate");
                Assert.Equal(2, S[0].Count);

                Menu(F, "Undo");
                Assert.Equal(1, S[0].Count);
                Menu(F, "Undo");
                Assert.True(B.Transition);
                Menu(F, "Undo");
                Assert.Equal(1, B.ZoomX, 6);
                Menu(F, "Undo");
                Assert.Equal(0, S[0].Count);
                Menu(F, "Redo");
                Assert.Equal(1, S[0].Count);
            });
        }

        [Fact]
        public void EditCommandsMoveResizeRotateDuplicateAndDelete()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                double X = B.X;
                Assert.True(F.RunShortcut("MoveRight"), "MoveRight");
                Assert.True(F.RunShortcut("MoveFastDown"), "MoveFastDown");
                Assert.True(F.RunShortcut("IncreaseWidth"), "IncreaseWidth");
                Assert.True(F.RunShortcut("RotateClockwise"), "RotateClockwise");
                Assert.Equal(X + 1, B.X, 6);
                Assert.Equal(1.01, B.ZoomX, 6);
                Assert.NotEqual(0, (double)B.Angle);
                Menu(F, "Undo");
                Menu(F, "Undo");
                Menu(F, "Undo");
                Menu(F, "Undo");
                Assert.Equal(X, B.X, 6);
                Assert.Equal(1, B.ZoomX, 6);

                Layer L = M.Movie.CurrentScene[0];
                Assert.True(F.RunShortcut("Duplicate"), "Duplicate");
                Assert.Equal(2, L.Count);
                Menu(F, "SelectNone");
                Assert.Null(Change(M).SelectedFrame);
                Menu(F, "SelectAll");
                Assert.Equal(2, Change(M).SelectedFrameCount);
                F.RunShortcut("Delete");
                Assert.Equal(0, L[0].Count + L[1].Count);
                // Each deleted frame is its own undo step.
                Menu(F, "Undo");
                Menu(F, "Undo");
                Assert.Equal(2, L[0].Count + L[1].Count);
            });
        }

        [Fact]
        public void ANewChangeAfterAnUndoLeavesNothingToRedo()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                double X = B.X;
                F.RunShortcut("MoveRight");
                F.RunShortcut("IncreaseWidth");
                Menu(F, "Undo");
                F.RunShortcut("MoveRight");
                Menu(F, "Redo");
                Assert.Equal(X + 2, B.X, 6);
                Assert.Equal(1, B.ZoomX, 6);
            });
        }

        [Fact]
        public void LayersAreAddedOrderedLockedAndDeletedFromTheirMenu()
        {
            Run((F, M) =>
            {
                Scene S = M.Movie.CurrentScene;
                Layer First = S[0];
                Menu(F, "AddLayer");
                Assert.Equal(2, S.LayerCount);
                Layer Second = Change(M).SelectedLayer;
                Assert.NotSame(First, Second);
                int Was = IndexOf(S, Second);

                Call(LayerRow(F, Second), "OnMenuPress", null, "SendToBack");
                Assert.Same(Second, S[1]);
                Menu(F, "Undo");
                Assert.Equal(Was, IndexOf(S, Second));

                Change(M).SelectedLayer = Second;
                Call(LayerRow(F, Second), "OnMenuPress", null, "Duplicate");
                Assert.Equal(3, S.LayerCount);
                Menu(F, "Undo");
                Assert.Equal(2, S.LayerCount);

                Change(M).SelectedLayer = Second;
                Call(LayerRow(F, Second), "OnMenuPress", null, "Lock");
                Assert.True(Second.Lock);
                Assert.Null(Change(M).SelectedLayer);

                Change(M).SelectedLayer = First;
                Call(LayerRow(F, First), "OnMenuPress", null, "DeleteLayer");
                Assert.Equal(1, S.LayerCount);
                Menu(F, "Undo");
                Assert.Equal(2, S.LayerCount);
                Assert.Same(First, S[Was == 0 ? 1 : 0]);
            });
        }

        [Fact]
        public void KeyframesAreAddedShiftedAndDeletedOnTheTimeline()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                Sprite S = B.Parent;
                TimelineScroll Scroll = (TimelineScroll)Field(F, "MyScrollTimeLine");
                TimeLine Line = (TimeLine)Field(Scroll.TimeLine, "MyLine");
                // A right click on the sprite's row at frame 10: 20 px margin, then 8 px a frame,
                // below the script row and the layer row.
                Line.GetType().GetField("CurrentX", Any).SetValue(Line, 20 + 10 * Line.FrameWidth);
                Line.GetType().GetField("CurrentY", Any).SetValue(Line, Art.TimelineItemHeight + Art.TimelineSmallItemHeight + Art.TimelineItemHeight / 2);
                Call(Line, "OnSpriteMenuPress", null, "AddFrame");
                Assert.Equal(2, S.Count);
                Frame Second = S[1];
                Assert.Equal(10, Second.Time);

                Change(M).SelectedFrame = Second;
                Call(Line, "OnSpriteMenuPress", null, "IncreaseTime");
                Assert.Equal(11, Second.Time);
                Call(Line, "OnSpriteMenuPress", null, "Transition");
                Assert.NotEqual(B.Transition, Second.Transition);
                Menu(F, "Undo");
                Menu(F, "Undo");
                Assert.Equal(10, Second.Time);

                Change(M).SelectedFrame = Second;
                Call(Line, "OnSpriteMenuPress", null, "DeleteFrame");
                Assert.Equal(1, S.Count);
                Menu(F, "Undo");
                Assert.Equal(2, S.Count);
            });
        }

        [Fact]
        public void ScenesAreAddedInTheSceneListAndChosenFromTheDropDown()
        {
            Run((F, M) =>
            {
                string Refused = null;
                string Renamed = null;
                System.Windows.Forms.Timer Clicker = new System.Windows.Forms.Timer();
                Clicker.Interval = 100;
                Clicker.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms)
                    {
                        if (Open is SceneListForm && Open.Visible)
                        {
                            Clicker.Stop();
                            SceneListForm Dialog = (SceneListForm)Open;
                            Click(Dialog, "ShowList");
                            SceneListViewer Viewer = (SceneListViewer)Field(Dialog, "MyChooser");
                            Refused = (string)Call(Viewer, "SceneListViewer_OnRenamed", Viewer.FindObject(Dialog.SceneList[1]), "");
                            Renamed = (string)Call(Viewer, "SceneListViewer_OnRenamed", Viewer.FindObject(Dialog.SceneList[1]), "In/tro");
                            Click(Dialog, "AutoOK");
                        }
                    }
                };
                Clicker.Start();
                Menu(F, "Scenes");
                Clicker.Dispose();
                // An empty name is refused and the scene keeps its own; "/" is left out.
                Assert.Equal(Lang.Get("Scene") + "2", Refused);
                Assert.Equal("Intro", Renamed);

                Assert.Equal(2, M.Movie.SceneCount);
                Assert.Equal("Intro", M.Movie[1].Name);
                Assert.Equal(1, M.Movie[1].LayerCount);

                Call(F, "OnSceneMenuPress", null, "Intro");
                Assert.Same(M.Movie[1], M.Movie.CurrentScene);
                Assert.Equal("Intro", (string)((ZalneMex.Controls.EditPanel)Field(F, "MyPanelTimeLine")).SubText);

                Menu(F, "Undo");
                Assert.Equal(1, M.Movie.SceneCount);
            });
        }

        [Fact]
        public void SelectedBoxesAreAlignedAndTransformedTogether()
        {
            Run((F, M) =>
            {
                Frame A = DropBox(F, M);
                Frame B = DropBox(F, M);
                F.RunShortcut("MoveFastRight");
                F.RunShortcut("MoveFastDown");
                F.RunShortcut("IncreaseWidth");
                Menu(F, "SelectAll");
                Menu(F, "AlignLefts");
                Assert.Equal(A.X - A.ZoomX * 50, B.X - B.ZoomX * 50, 6);
                Assert.NotEqual(A.Y, B.Y);
                Menu(F, "Undo");
                Assert.NotEqual(A.X - A.ZoomX * 50, B.X - B.ZoomX * 50);

                // Transform with the ratio locked scales every selected frame both ways.
                Menu(F, "SelectAll");
                TransformForm T = TransformForm.Create(M.Movie);
                ZalneMex.Controls.PropertyBoolean Lock = (ZalneMex.Controls.PropertyBoolean)Field(T, "MyLockRatio");
                Lock.Value = true;
                Call(Lock, "MyCheckBox_OnChanged", (object)null);
                Call(Field(T, "MyWidth"), "MyMore_Click", null, 50);
                T.Dispose();
                Assert.Equal(1.5, A.ZoomX, 6);
                Assert.Equal(1.5, A.ZoomY, 6);
                Assert.Equal(1.515, B.ZoomX, 6);
                Assert.Equal(1.5, B.ZoomY, 6);
                Menu(F, "Undo");
                Assert.Equal(1, A.ZoomY, 6);
                Assert.Equal(1.01, B.ZoomX, 6);
            });
        }

        [Fact]
        public void FrameScriptsAreAddedShiftedAndTheTimeIsWalked()
        {
            Run((F, M) =>
            {
                TimelineScroll Scroll = (TimelineScroll)Field(F, "MyScrollTimeLine");
                TimeLine Line = (TimeLine)Field(Scroll.TimeLine, "MyLine");
                Line.GetType().GetField("CurrentX", Any).SetValue(Line, 20 + 10 * Line.FrameWidth);
                Call(Line, "OnScriptMenuPress", null, "AddScript");
                FrameScripts Scripts = M.Movie.CurrentScene.Scripts;
                Assert.Equal(1, Scripts.Count);
                Assert.Equal(10, Scripts[0].Time);
                Call(Line, "OnScriptMenuPress", null, "IncreaseTime");
                Assert.Equal(11, Scripts[0].Time);
                Menu(F, "Undo");
                Assert.Equal(10, Scripts[0].Time);

                // A later script chosen before the script row's menu button is the one its time
                // commands move.
                Line.GetType().GetField("CurrentX", Any).SetValue(Line, 20 + 20 * Line.FrameWidth);
                Call(Line, "OnScriptMenuPress", null, "AddScript");
                object Row = Field(Scroll.TimeLine, "MyScript");
                Call(Row, "MyMenuButton_Click", (object)null);
                Call(Row, "OnSpriteMenuPress", null, "IncreaseTime");
                Assert.Equal(new[] { 10, 21 }, new[] { Scripts[0].Time, Scripts[1].Time });
                Menu(F, "Undo");
                Menu(F, "Undo");
                Assert.Equal(1, Scripts.Count);

                int Was = Change(M).Time;
                Menu(F, "TimelineForward");
                Menu(F, "TimelineForward");
                Assert.Equal(Was + 2, Change(M).Time);
                Menu(F, "TimelineEnd");
                Assert.Equal(M.Movie.CurrentScene.LastTime, Change(M).Time);
                Menu(F, "TimelineStart");
                Menu(F, "TimelineBackward");
                Assert.Equal(0, Change(M).Time);

                Change(M).SelectedFrame = (ITimelineFrame)Scripts[0];
                Call(Line, "OnScriptMenuPress", null, "DeleteScript");
                Assert.Equal(0, Scripts.Count);
                Menu(F, "Undo");
                Assert.Equal(1, Scripts.Count);
            });
        }

        [Fact]
        public void GuideDraggedFromTheRulerIsKeptUnlessLockedAndCleared()
        {
            Run((F, M) =>
            {
                M.Movie.ShowGuide = true;
                M.Movie.LockGuide = false;
                System.Windows.Forms.DataObject Data = new System.Windows.Forms.DataObject(new ZalneMex.Controls.GuideDrag(true));
                M.OnDragDrop(new RenderDragEvent(new System.Windows.Forms.DragEventArgs(Data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy)));
                Assert.Equal(1, M.Movie.CurrentScene.GuideCount);
                Assert.True(M.Movie.CurrentScene.GetGuide(0).Vertical);

                GuideForm G = GuideForm.Create(M.Movie);
                ZalneMex.Controls.PropertyBoolean Lock = (ZalneMex.Controls.PropertyBoolean)Field(G, "MyLockGuide");
                Lock.Value = true;
                Call(Lock, "MyCheckBox_OnChanged", (object)null);
                G.Dispose();
                M.OnDragDrop(new RenderDragEvent(new System.Windows.Forms.DragEventArgs(Data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy)));
                Assert.Equal(1, M.Movie.CurrentScene.GuideCount);

                Menu(F, "ClearGuides");
                Assert.Equal(0, M.Movie.CurrentScene.GuideCount);
            });
        }

        [Fact]
        public void PreferenceIsKeptInTheSettingsFile()
        {
            Run((F, M) =>
            {
                PreferencesForm Form = PreferencesForm.Create();
                ZalneMex.Controls.PropertyInteger Size = (ZalneMex.Controls.PropertyInteger)Field(Form, "MyMaxBase64Size");
                Size.Value = 40;
                Call(Size, "MyMore_Click", null, 2);
                Form.Dispose();
                Assert.Contains("<MaxBase64Size>42</MaxBase64Size>", File.ReadAllText(SoftwareSettings.AppDirectory + "Settings.xml"));
            });
        }

        [Fact]
        public void ZoomStepsByTenBetweenTwentyAndFourHundred()
        {
            Run((F, M) =>
            {
                Menu(F, "ZoomPlus");
                Assert.Equal(110, M.Zoom);
                Assert.Equal("110%", (string)((ZalneMex.Controls.PanelLabel)Field(F, "ZoomLabel")).Text);
                for (int i = 0; i < 20; i++)
                {
                    Menu(F, "ZoomMinus");
                }
                Assert.Equal(20, M.Zoom);
            });
        }

        [Fact]
        public void GridDialogSetsSizeAndSnapsDroppedItems()
        {
            Run((F, M) =>
            {
                MovieGridForm Grid = MovieGridForm.Create(M.Movie);
                ZalneMex.Controls.PropertyInteger Size = (ZalneMex.Controls.PropertyInteger)Field(Grid, "MyGridSize");
                Size.Value = 28;
                Call(Size, "MyMore_Click", null, 2);
                ZalneMex.Controls.PropertyBoolean Snap = (ZalneMex.Controls.PropertyBoolean)Field(Grid, "MySnapToGrid");
                Snap.Value = true;
                Call(Snap, "MyCheckBox_OnChanged", (object)null);
                Click(Grid, "OK");
                Assert.Equal(ZalneMex.Render.DialogResult.OK, Grid.DialogResult);
                Grid.Dispose();
                Assert.Equal(30, M.Movie.GridSize);
                Assert.True(M.Movie.SnapToGrid);

                Frame B = DropBox(F, M);
                // A 100 wide box on a 30 grid: 90 wide, its centre 20 past a grid line.
                Assert.Equal(100 / 90.0, B.ZoomX, 6);
                Assert.Equal(20, (((int)B.X) % 30 + 30) % 30);
            });
        }

        [Fact]
        public void EditPasteAddsTheClipboardImageToTheLibrary()
        {
            Run((F, M) =>
            {
                int Count = M.Movie.Library.Count;
                ZalneMex.Render.Clipboard.SetData(System.Windows.Forms.DataFormats.Bitmap, new System.Drawing.Bitmap(12, 7));
                // Edit > Paste, as a click on the menu item runs it.
                ZalneMex.Menus.RenderMenuItem Item = ((ZalneMex.Menus.MenuBar)Field(F.ToolBar, "MyMenuBar"))["Paste"];
                Item.OnClick(Item, "Paste");
                Assert.Equal(Count + 1, M.Movie.Library.Count);
                BitmapItem Image = (BitmapItem)M.Movie.Library[M.Movie.Library[0]];
                Assert.Equal(12, Image.Size.X);
            });
        }

        [Fact]
        public void PropertyRowEditorsApplyTheirValueOnOk()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                EditRow(F, "Label", Type("Intro"));
                EditRow(F, "EasingType", D => Call(D, "SB_Click", new ZalneMex.Controls.EasingTypeButton(EasingTypes.EaseOutCubic)));
                Assert.Equal("Intro", B.Label);
                Assert.Equal(EasingTypes.EaseOutCubic, B.EasingType);

                Menu(F, "AddButton");
                DalraNia.Animation.Button Button = (DalraNia.Animation.Button)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                EditRow(F, "Color", D =>
                {
                    ((ZalneMex.Forms.ColorForm)D).Color = System.Drawing.Color.FromArgb(255, 10, 20, 30);
                    Press(D, "OK");
                });
                EditRow(F, "Font", D =>
                {
                    ((ZalneMex.Forms.FontForm)D).WebFont.FontSize = 31;
                    Press(D, "OK");
                });
                EditRow(F, "IconSymbol", D => Call(D, "SB_Click", new ZalneMex.Controls.SymbolButton(Symbols.Speech)));
                EditRow(F, "OnClick", Type("stop();"));
                Assert.Equal(System.Drawing.Color.FromArgb(255, 10, 20, 30), Button.Color);
                Assert.Equal(31, Button.Font.FontSize);
                Assert.Equal(Symbols.Speech, Button.IconSymbol);
                Assert.Equal("stop();", Button.OnClick.Value);
                // A number typed below the row's Min is raised to it when the box loses focus.
                ZalneMex.Controls.TextBoxPlus Points = (ZalneMex.Controls.TextBoxPlus)Field(((Dictionary<string, RenderControl>)Field(Field(F, "MyProperties"), "MyHInputs"))["Points"], "MyTextBox");
                Points.Focus();
                Points.Text = "1";
                Points.Blur();
                Assert.Equal(3, Button.Points);
                // The Next icon points right, its head in the right half.
                RenderImage Next = new RenderImage(20, 20);
                RenderGraphics.FromImage(Next).FillPath(RenderBrush.Black, ArtSymbols.Get(Symbols.Next, new System.Drawing.RectangleF(0, 0, 20, 20)));
                Assert.True(Next.GetColor(15, 6).A > 0 && Next.GetColor(4, 6).A == 0);

                Menu(F, "AddHTML");
                HTMLItem Html = (HTMLItem)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                EditRow(F, "HTML", Type("<b>Hi</b>"));
                Assert.Equal("<b>Hi</b>", Html.HTML.Value);

                Menu(F, "CSSFile");
                CSSFile Css = (CSSFile)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                EditRow(F, "CSS", Type("b { color: red; }"));
                Menu(F, "XMLFile");
                XMLFile Xml = (XMLFile)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                EditRow(F, "XML", Type("<a/>"));
                Assert.Equal("b { color: red; }", Css.CSS.Value);
                Assert.Equal("<a/>", Xml.XML.Value);

                Menu(F, "AddInputSelect");
                InputSelect Select = (InputSelect)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                int Options = Select.OptionList.Count;
                EditRow(F, "OptionList", D =>
                {
                    Press(D, "Add");
                    Press(D, "Close");
                });
                Assert.Equal(Options + 1, Select.OptionList.Count);

                BitmapItem Picture = M.Movie.Library.Add(new RenderImage(4, 4), null);
                Menu(F, "AddImageSequence");
                ImageSequence Sequence = (ImageSequence)((ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties")).GetObject();
                int Images = Sequence.ImageList.Count;
                EditRow(F, "ImageList", D =>
                {
                    System.Windows.Forms.Timer Chooser = new System.Windows.Forms.Timer();
                    Chooser.Interval = 100;
                    Chooser.Tick += (s, e) =>
                    {
                        foreach (System.Windows.Forms.Form Open in System.Windows.Forms.Application.OpenForms)
                        {
                            if (Open is ImageChooserForm && Open.Visible)
                            {
                                Chooser.Stop();
                                ((ZalneMex.Controls.Nest)Field(Open, "MyChooser")).FindObject(Picture).Chosen = true;
                                Press((RenderForm)Open, "Select");
                                return;
                            }
                        }
                    };
                    Chooser.Start();
                    Press(D, "Browse");
                    Chooser.Dispose();
                    Press(D, "AutoOK");
                });
                Assert.Equal(Images + 1, Sequence.ImageList.Count);
            });
        }

        /// <summary>
        /// A click on the middle of the clear button drawn in a row's text box empties it, and
        /// Undo brings the text back.
        /// </summary>
        [Fact]
        public void ClearButtonOfARowsTextBoxEmptiesItAndUndoBringsTheTextBack()
        {
            Run((F, M) =>
            {
                DropBox(F, M);
                ZalneMex.Controls.PropertyEditor Properties = (ZalneMex.Controls.PropertyEditor)Field(F, "MyProperties");
                ZalneMex.Controls.TextBoxPlus Box = (ZalneMex.Controls.TextBoxPlus)Field(((Dictionary<string, RenderControl>)Field(Properties, "MyHInputs"))["Label"], "MyTextBox");
                Box.Text = "Intro";
                RenderMouseEvent Middle = new RenderMouseEvent(Box.Width - (int)(Art.PropertyMediumHeight * 0.5F), Box.Height / 2, MouseButtons.Left, 0);
                Box.OnMouseEnter();
                Box.OnMouseMove(Middle);
                Box.OnMouseDown(Middle);
                Box.OnMouseUp(Middle);
                Assert.Equal("", Box.Text);
                Assert.True(Box.Undo());
                Assert.Equal("Intro", Box.Text);
            });
        }

        [Fact]
        public void ArrowKeyMovesTheSpriteSelectedOnTheCanvas()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                double X = B.X;
                Assert.True(PressKey(F, Keys.Right));
                Assert.Equal(X + 1, B.X, 6);
            });
        }

        [Fact]
        public void AltShiftArrowResizesTheSelectedSprite()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                Assert.True(PressKey(F, Keys.Alt | Keys.Shift | Keys.Right));
                Assert.Equal(1.01, B.ZoomX, 6);
            });
        }

        [Fact]
        public void ControlTOpensTransform()
        {
            Run((F, M) =>
            {
                DropBox(F, M);
                RenderForm Shown = null;
                bool Handled = false;
                Answer(F, D =>
                {
                    Shown = D;
                    D.Close();
                }, () => Handled = PressKey(F, Keys.Control | Keys.T));
                Assert.True(Handled);
                Assert.IsType<TransformForm>(Shown);
                Shown.Dispose();
            });
        }

        [Fact]
        public void SpriteTurnsWithTheRotateHandleDraggedClockwise()
        {
            Run((F, M) =>
            {
                Frame B = DropBox(F, M);
                RenderGraphics Canvas = RenderGraphics.FromImage(new RenderImage(M.Width, M.Height));
                M.OnRender(new RenderEvent(Canvas, new System.Drawing.Rectangle(0, 0, M.Width, M.Height)));
                Canvas.Dispose();
                // The handle stands 20 px right of the 100 px box; it is dragged a quarter turn
                // clockwise round the centre. Moves in the 0.2 s after the drop or the press are
                // taken for the jitter of a click. The sprite follows a little behind the mouse.
                System.Drawing.Point C = B.Parent.CenterGrab;
                Thread.Sleep(250);
                M.OnMouseMove(new RenderMouseEvent(C.X + 70, C.Y, MouseButtons.None, 0));
                M.OnMouseDown(new RenderMouseEvent(C.X + 70, C.Y, MouseButtons.Left, 0));
                Thread.Sleep(250);
                for (int A = 3; A <= 90; A += 3)
                {
                    M.OnMouseMove(new RenderMouseEvent(C.X + (int)Math.Round(70 * Math.Cos(A * Math.PI / 180)), C.Y + (int)Math.Round(70 * Math.Sin(A * Math.PI / 180)), MouseButtons.Left, 0));
                }
                M.OnMouseUp(new RenderMouseEvent(C.X, C.Y + 70, MouseButtons.Left, 0));
                Assert.InRange((double)B.Angle, 60, 90);
            });
        }
    }
}
