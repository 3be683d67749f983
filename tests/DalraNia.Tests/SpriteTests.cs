using System;
using System.Drawing;
using System.IO;
using DalraNia.Animation;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZalneMex.Render;

namespace DalraNia.Tests
{
    public class SpriteTests
    {
        static SpriteTests()
        {
            // The code's non-Windows path, as on a Mac: no kernel32/advapi32 here.
            ZalneMex.Tools.IsRunningOnMac = Environment.OSVersion.Platform == PlatformID.Unix;
        }

        // A box moving from (100,100) at time 0 to (300,200) at time 10 with EaseInQuad, written
        // as Sprite.ToXml and Frame.ToXml write it.
        const string SpriteXml =
            "\t\t<Sprite item=\"B\" scriptid=\"box1\">\r\n" +
            "\t\t\t<Frame time=\"0\" x=\"100.00\" y=\"100.00\" zoomx=\"1.00\" zoomy=\"1.00\" rotatedir=\"Clockwise\" easingtype=\"EaseInQuad\" visible=\"True\" transition=\"True\" />\r\n" +
            "\t\t\t<Frame time=\"10\" x=\"300.00\" y=\"200.00\" zoomx=\"1.00\" zoomy=\"1.00\" angle=\"90.00\" rotatedir=\"Clockwise\" visible=\"True\" transition=\"False\" />\r\n" +
            "\t\t</Sprite>\r\n";

        /// <summary>
        /// Loads a .hani file (a zip holding Animation.xml) the way the editor opens one.
        /// </summary>
        static Movie LoadMovie()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "SpriteTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "Animation.xml"),
                "<Movie width=\"600\" height=\"400\" scale=\"Fit\">\r\n<Library><Box name=\"B\" /></Library>\r\n" +
                "<Scene name=\"S\">\r\n\t\t<Layer name=\"L\" open=\"True\" lock=\"False\" hidden=\"False\" >\r\n" + SpriteXml +
                "\t\t</Layer>\r\n</Scene>\r\n</Movie>");
            string Hani = Folder + ".hani";
            new FastZip().CreateZip(Hani, Folder, false, null);
            Movie M = new Movie();
            M.Load(null, Hani);
            return M;
        }

        [Fact]
        public void MovieLoadsASpriteAndSavesItBackUnchanged()
        {
            Movie M = LoadMovie();
            Sprite S = M.CurrentScene[0][0];
            Assert.Equal("B", S.ItemName);
            Assert.Equal(2, S.Count);
            Assert.Same(S, S[1].Parent);
            Assert.Equal(SpriteXml, S.ToXml());
            Assert.Contains(SpriteXml, M.CurrentScene[0].ToXml());
        }

        [Fact]
        public void StateBetweenKeyframesFollowsTheFirstFramesEasing()
        {
            Sprite S = LoadMovie().CurrentScene[0][0];
            ItemState Middle = S.GetStateAt(5);
            // EaseInQuad at half time has covered a quarter of the way: not the linear midpoint.
            Assert.Equal(150, Middle.X, 6);
            Assert.Equal(125, Middle.Y, 6);
            Assert.Equal(22.5, Middle.Angle, 6);
            Assert.Null(S.GetStateAt(-1));
            // The last frame has no transition, so it holds.
            Assert.Equal(300, S.GetStateAt(50).X, 6);
        }

        [Fact]
        public void TransitionAngleTurnsTheWayItsDirectionSays()
        {
            Assert.Equal(360, Sprite.GetTransitionAngle(350, 10, 0, RotationDirection.Shortest, 0.5), 6);
            Assert.Equal(180, Sprite.GetTransitionAngle(350, 10, 0, RotationDirection.AntiClockwise, 0.5), 6);
            Assert.Equal(540, Sprite.GetTransitionAngle(0, 0, 3, RotationDirection.Clockwise, 0.5), 6);
        }

        [Fact]
        public void ClickOnTheRenderedSpriteHitsIt()
        {
            Movie M = LoadMovie();
            Sprite S = M.CurrentScene[0][0];
            RenderImage Image = new RenderImage(600, 400);
            RenderGraphics Canvas = RenderGraphics.FromImage(Image);
            M.Render(Canvas, new Rectangle(0, 0, 600, 400), 5, null, false, false, false, null);
            Canvas.Dispose();

            GrabDetails Hit = M.OnMouseMove(false, null, 150, 125);
            Assert.NotNull(Hit);
            Assert.Same(S, Hit.Sprite);
            Assert.Equal(GrabType.Over, Hit.Type);
            // The box is 100 wide around (150,125), so 60 to the right misses.
            Assert.Null(M.OnMouseMove(false, null, 210, 125));
            // The box was drawn where it was hit.
            Assert.NotEqual(Image.GetColor(599, 399), Image.GetColor(150, 125));
        }
    }
}
