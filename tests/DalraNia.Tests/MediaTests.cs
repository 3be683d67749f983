using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DalraNia.Animation;
using DalraNia.Exporters;
using Xunit;
using ZalneMex;

namespace DalraNia.Tests
{
    public class MediaTests
    {
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "MediaTests" + Guid.NewGuid().ToString("N"));

        static MediaTests()
        {
            Directory.CreateDirectory(Folder);
            // Lame runs the encoder from beside the executable, where the build puts it for
            // DalraNia.exe and for these tests; the test host's own folder is elsewhere.
            string Runner = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MediaTests).Assembly.CodeBase).LocalPath), "lame");
            typeof(Lame).GetField("MyFilename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Runner);
        }

        /// <summary>
        /// One second of a 16-bit mono tone, as a WAV file.
        /// </summary>
        static string MakeWav()
        {
            string Wav = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".wav");
            int Rate = 22050;
            using (BinaryWriter W = new BinaryWriter(File.Create(Wav)))
            {
                W.Write(Encoding.ASCII.GetBytes("RIFF"));
                W.Write(36 + Rate * 2);
                W.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                W.Write(16);
                W.Write((short)1);
                W.Write((short)1);
                W.Write(Rate);
                W.Write(Rate * 2);
                W.Write((short)2);
                W.Write((short)16);
                W.Write(Encoding.ASCII.GetBytes("data"));
                W.Write(Rate * 2);
                for (int I = 0; I < Rate; I++)
                {
                    W.Write((short)(8000 * Math.Sin(I * 0.1)));
                }
            }
            return Wav;
        }

        /// <summary>
        /// Imports a WAV the way the editor's Import does: encoded to MP3, then added to the library.
        /// </summary>
        static SoundItem ImportWav()
        {
            string Wav = MakeWav();
            string Mp3 = Path.ChangeExtension(Wav, ".mp3");
            Lame.WavToMp3(Wav, Mp3);
            return new Movie().Library.AddSound("Tone", Tools.LoadBytes(Mp3), Wav);
        }

        [Fact]
        public void SoundWaveformIsReadBackFromTheMp3()
        {
            SoundItem Item = ImportWav();
            List<int> Wave = Item.GetWaveData();
            for (int I = 0; I < 100 && Wave == null; I++)
            {
                Thread.Sleep(100);
                Wave = Item.GetWaveData();
            }
            Assert.NotNull(Wave);
            // Silence sits on the middle line; the tone swings round it.
            Assert.True(Wave.Max() - Wave.Min() > 10);
            Assert.InRange(Item.Seconds, 0.9, 1.3);
        }
    }
}
