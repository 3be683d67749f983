using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Xunit;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Tests
{
    public class UtilitiesTests
    {
        static int DarkPixels(RenderImage Image, Rectangle Box)
        {
            int Count = 0;
            for (int Y = Math.Max(0, Box.Top); Y < Math.Min(Image.Height, Box.Bottom); Y++)
                for (int X = Math.Max(0, Box.Left); X < Math.Min(Image.Width, Box.Right); X++)
                    if (Image.GetColor(X, Y).R < 128) Count++;
            return Count;
        }

        [Fact]
        public void ArtMeasuresTextAndDrawsItInsideItsBox()
        {
            RenderImage Image = new RenderImage(300, 60);
            RenderGraphics Canvas = RenderGraphics.FromImage(Image);
            Canvas.Clear(Color.White);
            RenderFont Font = Art.GetFont(Art.TextHeight);
            Assert.True(Art.MeasureRenderText(Canvas, "Hello Hello", Font, 1000).Width > Art.MeasureRenderText(Canvas, "Hello", Font, 1000).Width);

            Rectangle Box = new Rectangle(10, 10, 100, 30);
            Art.DrawTextInCenterLeft(Canvas, "Hello", Art.TextHeight, RenderBrush.Black, Box);
            Assert.True(DarkPixels(Image, Box) > 0);
            Assert.Equal(DarkPixels(Image, Box), DarkPixels(Image, new Rectangle(0, 0, 300, 60)));
        }

        [Fact]
        public void ArtShrinksAWordThatIsWiderThanItsBox()
        {
            RenderImage Image = new RenderImage(300, 60);
            RenderGraphics Canvas = RenderGraphics.FromImage(Image);
            Canvas.Clear(Color.White);
            Art.DrawTextLeft(Canvas, "Averyveryverylongword", 30, RenderBrush.Black, new Rectangle(0, 0, 80, 40));
            Assert.True(DarkPixels(Image, new Rectangle(0, 0, 80, 40)) > 0);
            Assert.Equal(0, DarkPixels(Image, new Rectangle(82, 0, 218, 60)));
        }

        [Fact]
        public void InterfaceSizeIsClampedAnnouncedAndSavedInTheSettingsFile()
        {
            SoftwareSettings.Load("DalraNiaTests", "DT");
            Art.InterfaceSize = 3;
            int Changes = 0;
            VEmpty Count = () => Changes++;
            Art.OnInterfaceSizeChanged += Count;
            float Before = Art.TextHeight;
            Art.InterfaceSize = 12;
            Art.OnInterfaceSizeChanged -= Count;
            SoftwareSettings.Save();

            Assert.Equal(10, Art.InterfaceSize);
            Assert.Equal(1, Changes);
            Assert.True(Art.TextHeight > Before);
            XmlDocument Doc = new XmlDocument();
            Doc.Load(SoftwareSettings.AppDirectory + "Settings.xml");
            Assert.Equal("10", Doc.DocumentElement["InterfaceSize"].InnerText);
        }

        [Fact]
        public void DalreToLanguageRoundTripsThroughTheSharedSettingsFile()
        {
            DalreTo.Load();
            LanguageNames Old = DalreTo.Language;
            LanguageNames New = Old == LanguageNames.German ? LanguageNames.French : LanguageNames.German;
            int Changes = 0;
            VEmpty Count = () => Changes++;
            DalreTo.OnLanguageChanged += Count;
            try
            {
                DalreTo.Language = New;
                DalreTo.Load();
                Assert.Equal(New.ToString(), DalreTo.GetString("Language"));
                Assert.Equal(1, Changes);
            }
            finally
            {
                DalreTo.OnLanguageChanged -= Count;
                DalreTo.Language = Old;
            }
        }

        [Theory]
        [InlineData(8)]
        [InlineData(24)]
        [InlineData(32)]
        public void PngLoadsBackWithTheSamePixels(int Bits)
        {
            Color[] Colors = { Color.Red, Color.FromArgb(255, 0, 128, 255), Color.Transparent, Color.FromArgb(128, 10, 20, 30) };
            RenderImage Image = new RenderImage(8, 4);
            for (int Y = 0; Y < 4; Y++)
                for (int X = 0; X < 8; X++)
                    Image.GetNative().SetPixel(X, Y, Colors[(X + Y) % 4]);
            string File = Path.Combine(Path.GetTempPath(), "UtilitiesTests" + Bits + ".png");
            Image.SavePNG(File, Bits);

            using (Bitmap Loaded = new Bitmap(File))
            {
                Assert.Equal(new Size(8, 4), Loaded.Size);
                for (int Y = 0; Y < 4; Y++)
                    for (int X = 0; X < 8; X++)
                    {
                        Color Expected = Colors[(X + Y) % 4];
                        Color Actual = Loaded.GetPixel(X, Y);
                        if (Bits == 24) Expected = Color.FromArgb(255, Expected);
                        Assert.Equal(Expected.A, Actual.A);
                        if (Expected.A == 255) Assert.Equal(Expected.ToArgb(), Actual.ToArgb());
                    }
            }
        }
    }
}
