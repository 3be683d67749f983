using System.Collections.Generic;
using System.Drawing;
using Xunit;
using ZalneMex;
using ZalneMex.Menus;
using ZalneMex.Render;

namespace DalraNia.Tests
{
    /// <summary>
    /// RenderForm's dispatch to its RenderControls: painting, hit tests, tabbing, the wheel and
    /// invalidation, driven through the form's own Base handlers as BaseForm calls them.
    /// </summary>
    public class RenderCoreTests
    {
        class HostForm : RenderForm
        {
            public HostForm() : base(true, true)
            {
                Size = new Size(300, 240);
            }
            public void Paint(RenderEvent e) { OnBasePaint(e); }
            public void Down(int X, int Y) { OnBaseMouseDown(new RenderMouseEvent(X, Y, ZalneMex.Render.MouseButtons.Left, 0)); }
            public void Wheel(int X, int Y, int Delta) { OnBaseMouseWheel(new RenderMouseEvent(X, Y, ZalneMex.Render.MouseButtons.None, Delta)); }
            public bool Command(Keys Key) { return OnBaseCmdKeyPressed(ShortcutKey.Parse(Key)); }
        }

        class Probe : RenderControl
        {
            public string Name;
            public Color Fill;
            public List<string> Log;
            public Probe(string NewName, Color NewFill, List<string> NewLog, Rectangle NewBounds)
            {
                Name = NewName;
                Fill = NewFill;
                Log = NewLog;
                Bounds = NewBounds;
            }
            public override void OnRender(RenderEvent e)
            {
                Log.Add(Name);
                e.Graphics.FillFlatRectangle(new RenderBrush(Fill), 0, 0, Width, Height);
                base.OnRender(e);
            }
            public override void OnMouseDown(RenderMouseEvent e)
            {
                Log.Add(Name + " down " + e.X + "," + e.Y);
                base.OnMouseDown(e);
            }
            public override void OnMouseWheel(RenderMouseEvent e)
            {
                Log.Add(Name + " wheel " + e.X + "," + e.Y + "," + e.Delta);
            }
        }

        /// <summary>
        /// Root covers the form; P at (20,40) 100x80 inside it clips its children; A at (10,10)
        /// 40x40 and B at (30,30) 150x150 inside P, so B overlaps A and runs past P.
        /// </summary>
        static Probe Tree(HostForm Form, List<string> Log, out Probe A, out Probe B)
        {
            Probe Root = new Probe("R", Color.White, Log, new Rectangle(0, 0, 300, 240));
            Probe P = new Probe("P", Color.Lime, Log, new Rectangle(20, 40, 100, 80));
            P.ClipBounds = true;
            A = new Probe("A", Color.Red, Log, new Rectangle(10, 10, 40, 40));
            B = new Probe("B", Color.Blue, Log, new Rectangle(30, 30, 150, 150));
            P.Controls.Add(A);
            P.Controls.Add(B);
            Root.Controls.Add(P);
            Form.Controls.Add(Root);
            return Root;
        }

        [Fact]
        public void NestedControlsPaintInOrderAndClipToTheirParent()
        {
            List<string> Log = new List<string>();
            using (HostForm Form = new HostForm())
            using (RenderImage Image = new RenderImage(300, 240))
            {
                Probe A, B;
                Tree(Form, Log, out A, out B);
                RenderGraphics Canvas = RenderGraphics.FromImage(Image);
                Canvas.ClipRectangle(new Rectangle(0, 0, 300, 240), GraphicsClipTypes.Intersect);
                Form.Paint(new RenderEvent(Canvas, new Rectangle(0, 0, 300, 240)));
                Canvas.Dispose();
                Assert.Equal(new[] { "R", "P", "A", "B" }, Log.FindAll(S => S.Length == 1).ToArray());
                Assert.Equal(Color.Red.ToArgb(), Image.GetColor(35, 55).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), Image.GetColor(60, 80).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), Image.GetColor(25, 110).ToArgb());
                Assert.Equal(Color.White.ToArgb(), Image.GetColor(150, 100).ToArgb());
            }
        }

        [Fact]
        public void ClickGoesToTheDeepestControlInItsOwnCoordinates()
        {
            List<string> Log = new List<string>();
            using (HostForm Form = new HostForm())
            {
                Probe A, B;
                Tree(Form, Log, out A, out B);
                object Sender = null;
                B.MouseDown += (S, E) => Sender = S;
                Form.Down(100, 100);
                Assert.Equal(new[] { "B down 50,30" }, Log.ToArray());
                Assert.Same(B, Sender);
            }
        }

        [Fact]
        public void TabMovesFocusThroughVisibleEnabledSelectableControls()
        {
            List<string> Log = new List<string>();
            using (HostForm Form = new HostForm())
            {
                Probe S1 = new Probe("S1", Color.Red, Log, new Rectangle(10, 40, 20, 20));
                Probe Box = new Probe("Box", Color.Lime, Log, new Rectangle(40, 40, 200, 100));
                Probe Hidden = new Probe("Hidden", Color.Red, Log, new Rectangle(0, 0, 20, 20));
                Probe Off = new Probe("Off", Color.Red, Log, new Rectangle(30, 0, 20, 20));
                Probe S2 = new Probe("S2", Color.Red, Log, new Rectangle(60, 0, 20, 20));
                S1.Selectable = Hidden.Selectable = Off.Selectable = S2.Selectable = true;
                Hidden.Visible = false;
                Off.Enabled = false;
                Box.Controls.Add(Hidden);
                Box.Controls.Add(Off);
                Box.Controls.Add(S2);
                Form.Controls.Add(S1);
                Form.Controls.Add(Box);
                S1.Focus();
                Assert.True(Form.Command(Keys.Tab));
                Assert.Same(S2, Tools.ActiveControl);
                Assert.True(S2.Focused);
                Assert.False(S1.Focused);
                Assert.True(Form.Command(Keys.Shift | Keys.Tab));
                Assert.Same(S1, Tools.ActiveControl);
                Assert.False(S2.Focused);
            }
        }

        [Fact]
        public void WheelReachesTheNearestAncestorThatAllowsIt()
        {
            List<string> Log = new List<string>();
            using (HostForm Form = new HostForm())
            {
                Probe Outer = new Probe("Outer", Color.Lime, Log, new Rectangle(10, 40, 200, 150));
                Probe Scroller = new Probe("Scroller", Color.Lime, Log, new Rectangle(10, 10, 150, 100));
                Probe Inner = new Probe("Inner", Color.Red, Log, new Rectangle(5, 5, 50, 50));
                Outer.AllowWheel = true;
                Scroller.AllowWheel = true;
                Scroller.Controls.Add(Inner);
                Outer.Controls.Add(Scroller);
                Form.Controls.Add(Outer);
                Form.Wheel(30, 60, -120);
                Assert.Equal(new[] { "Scroller wheel 10,10,-120" }, Log.ToArray());
            }
        }

        [Fact]
        public void InvalidateReachesTheFormClippedByClippingAncestors()
        {
            List<string> Log = new List<string>();
            using (HostForm Form = new HostForm())
            {
                Probe A, B;
                Tree(Form, Log, out A, out B);
                Form.Show();
                List<Rectangle> Areas = new List<Rectangle>();
                Form.Invalidated += (S, E) => Areas.Add(E.InvalidRect);
                B.Invalidate();
                Assert.Equal(new[] { new Rectangle(50, 70, 70, 50) }, Areas.ToArray());
            }
        }
    }
}
