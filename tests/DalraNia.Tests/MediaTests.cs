using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DalraNia.Animation;
using DalraNia.AudioVideo;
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
        public void ImportedWavBecomesAnMp3SoundItem()
        {
            SoundItem Item = ImportWav();
            byte[] Sound = (byte[])Item.Value;
            Assert.Equal(LibraryItemTypes.Sound, Item.Type);
            // An MPEG audio frame starts with eleven set bits.
            Assert.True(Sound.Length > 1000);
            Assert.Equal(0xFF, Sound[0]);
            Assert.Equal(0xE0, Sound[1] & 0xE0);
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

        [Fact]
        public void PlayerSoundAndVideoPlayAndTheirPositionAdvances()
        {
            byte[] Silent;
            using (Stream S = typeof(Audio).Assembly.GetManifestResourceStream(typeof(Audio), "Silent.mp3"))
            {
                Silent = new BinaryReader(S).ReadBytes((int)S.Length);
            }
            AudioPlayer Preload = new AudioPlayer(Silent);
            Assert.False(Preload.HasError);
            Assert.True(Preload.Duration > 0);
            Preload.Dispose();

            AudioPlayer Sound = new AudioPlayer((byte[])ImportWav().Value);
            Assert.False(Sound.HasError);
            Assert.InRange(Sound.Duration, 0.9, 1.3);
            Sound.Play();
            Thread.Sleep(300);
            Sound.Pause();
            double Paused = Sound.CurrentPosition;
            Assert.True(Paused > 0.2);
            Thread.Sleep(200);
            Assert.Equal(Paused, Sound.CurrentPosition);
            Sound.Resume();
            Thread.Sleep(200);
            Assert.True(Sound.CurrentPosition > Paused);
            Sound.Dispose();

            string Mp3 = Path.Combine(Folder, "Video.mp3");
            File.WriteAllBytes(Mp3, Silent);
            VideoPlayer Video = new VideoPlayer();
            string Error = null;
            Video.OnError += (Sender, Text) => Error = Text;
            Video.FileName = Mp3;
            Thread.Sleep(300);
            Assert.Null(Error);
            Assert.True(Video.CurrentPosition > 0.2);
            Video.Dispose();
        }

        [Fact]
        public void HtmlExportMediaIsAtHand()
        {
            // The export re-encodes each sound at the chosen rate and copies the player fallback
            // from DalraNia.exe's resources as AV.swf.
            string Wav = MakeWav();
            string Mp3 = Path.ChangeExtension(Wav, ".mp3");
            string Sound = Path.Combine(Folder, "Sound_Tone.mp3");
            Lame.WavToMp3(Wav, Mp3);
            Lame.CompressMP3(Mp3, Sound, "Hz16");
            Assert.True(new FileInfo(Sound).Length > 0);
            using (Stream S = typeof(HTMLExporter).Assembly.GetManifestResourceStream("DalraNia.AudioVideo.FlashVideo.swf"))
            {
                Assert.Equal((byte)'F', (byte)S.ReadByte());
            }
        }
    }
}
