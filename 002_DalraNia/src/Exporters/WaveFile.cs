/*
 * Reads a RIFF WAVE file into 16-bit sample values and turns them into waveform data. The
 * constructor reads three chunks in order, Riff, then Fmt, then Data, each reader continuing from
 * where the previous one left the stream. Any failure is swallowed, so the object simply ends up
 * with no samples. Draw renders a small waveform image. The two GetDrawData methods return sample
 * heights from 0 to 199 along with the clip length in seconds.
 */
using System;
using ZalneMex.Render;
using System.IO;
using System.Collections.Generic;
using ZalneMex.Utilities;

namespace DalraNia.Exporters
{
	internal class WaveFile
    {

        /*
         * Riff is 12 bytes long
         * 0 - 4 RiffID
         *
         * 4 - 8 RiffSize
         * 8 - 12 RiffFormat ("WAVE")
         *
         * Fmt
         * 12 - 16 Fmt ID
         * 16 - 20 Fmt Size
         * 20 - 22 
         * 22 - 24
         * 24 - 28
         * 28 - 32
         * 32 - 34
         * 34 - 36
         * 
         * Data
         * 36 - 40 
         * 40 - 44
         * 
         */

        private Riff m_Riff;
        /// <summary>
        /// These stay null when the file cannot be opened. When a chunk read fails, m_Data exists
        /// but NumSamples stays 0, and Draw and both GetDrawData methods check for both cases.
        /// </summary>
        private Fmt m_Fmt;
        private Data m_Data;

		public WaveFile(string inFilepath)
		{
			FileStream fs = null;
			try
			{
				FileInfo fi = new FileInfo(inFilepath);
				fs = fi.OpenRead();

				m_Riff = new Riff();
				m_Fmt = new Fmt();
				m_Data = new Data();

				m_Riff.ReadRiff(fs);
				m_Fmt.ReadFmt(fs);
				m_Data.ReadData(fs);
			}
			catch { }
			// The stream is closed whether or not reading succeeded, because the catch lets
			// control reach this line.
			if (fs != null) fs.Close();
        }

		public RenderImage Draw()
		{
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				// Sample width relative to 16 bits, so 16-bit audio gives 1 and 8-bit gives 0.5.
				double size = m_Fmt.BitsPerSample / 16.0;
				int skip = 30;

				short samp = m_Data[0];
				int yOffset = 26;
				float x = 0;
				// Maps -32768..32767 to 0..25 with integer division before the float conversion,
				// so a silent sample of 0 lands on 13, the centre line.
				float y = ((samp + 32768) * yOffset) / 65536;

				// Divides the Int16 count by values per second. 16-bit stereo at 44100 Hz with
				// 441000 samples gives 441000 / (44100 * 2 * 1) = 5 s. 8-bit mono at 8000 Hz for
				// one second is 8000 bytes read as 4000 values, and 4000 / (8000 * 1 * 0.5) = 1 s.
				double Seconds = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * size);
				int oneSecond = 8;
				// The image is 96 pixels per second, so a 5 s clip is 480 pixels wide and 26 high.
				int totalWidth = (int)Math.Ceiling(Seconds * 12 * oneSecond);

                RenderImage BMP = new RenderImage(totalWidth, yOffset);
                RenderGraphics Canvas = RenderGraphics.FromImage(BMP);
                Canvas.Smooth();

                Canvas.DrawLine(IconColors.BluePen, 0, yOffset / 2, totalWidth, yOffset / 2);
				// Samples per pixel column. When this is below 2, the loop step falls back to 1.
				skip = m_Data.NumSamples / totalWidth;

				// The step is half the samples per column, giving about two points per pixel, and
				// x is i / skip so each sample index maps back to its column. For example, 441000
				// samples over 480 pixels give skip 918 and a step of 459.
				for (int i = 0; i < m_Data.NumSamples; i += Math.Max(1, skip / 2))
				{
					samp = m_Data[i];
					int yy = ((samp + 32768) * yOffset) / 65536;
					Canvas.DrawLine(IconColors.BluePen, x, y, i / (float)skip, yy);
					x = i / (float)skip;
					y = yy;
				}

                Canvas.Dispose();

				return BMP;
			}
			return null;
		}

		public List<int> GetDrawData600(ref double Seconds)
		{
			List<int> Ret = new List<int>();
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				double size = m_Fmt.BitsPerSample / 16.0;
				int skip = 30;

				short samp = m_Data[0];
				int yOffset = 200;

				Seconds = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * size);
				// The width is fixed, so about 600 values come back whatever the length. 441000
				// samples give skip 1470, a step of 735 and 600 values.
				int totalWidth = 600 / 2;
				skip = m_Data.NumSamples / totalWidth;

				for (int i = 0; i < m_Data.NumSamples; i += Math.Max(1, skip / 2))
				{
					samp = m_Data[i];
					int yy = ((samp + 32768) * yOffset) / 65536;
					Ret.Add(yy);
				}
			}
			else
			{
				Seconds = 0;
			}
			return Ret;
		}
		public List<int> GetDrawData(ref double Seconds)
		{
			List<int> Ret = new List<int>();
			if (m_Data != null && m_Data.NumSamples > 0)
			{
				double size = m_Fmt.BitsPerSample / 16.0;
				int skip = 30;

				short samp = m_Data[0];
				int yOffset = 200;

				Seconds = (double)m_Data.NumSamples / (m_Fmt.SamplesPerSec * m_Fmt.Channels * size);
				// 100 columns per second, with at least one column for a very short clip.
				int totalWidth = Math.Max(1, (int)Math.Round(Seconds * 100));
				skip = m_Data.NumSamples / totalWidth;

				// A 5 s clip at 44100 Hz in 16-bit stereo gives width 500, skip 882, a step of 441
				// and 1000 values, about 200 per second.
				for (int i = 0; i < m_Data.NumSamples; i += Math.Max(1, skip / 2))
				{
					samp = m_Data[i];
					int yy = ((samp + 32768) * yOffset) / 65536;
					Ret.Add(yy);
				}
			}
			else
			{
				// Seconds is always assigned, and it is 0 for a missing or empty file.
				Seconds = 0;
			}
			return Ret;
		}
		private class Riff
		{
			private byte[] m_RiffID;
			private UInt32 m_RiffSize;
			private byte[] m_RiffFormat;

			public Riff()
			{
				m_RiffID = new byte[4];
				m_RiffFormat = new byte[4];
			}

			public void ReadRiff(FileStream inFS)
			{
				inFS.Read(m_RiffID, 0, 4);
				// Only the first byte of each chunk id is checked: R here, and f and d in the
				// other two readers.
				if (m_RiffID[0] != 'R') throw new Exception("Riff ID Not Valid");

				// ReadUInt32 reads little-endian, the byte order RIFF uses for its sizes.
				BinaryReader br = new BinaryReader(inFS);
				m_RiffSize = br.ReadUInt32();
				inFS.Read(m_RiffFormat, 0, 4);
			}

			public byte[] RiffID { get { return m_RiffID; } }
			public UInt32 RiffSize { get { return m_RiffSize; } }
			public byte[] RiffFormat { get { return m_RiffFormat; } }
		}

		private class Fmt
		{
			private byte[] m_FmtID;
			private UInt32 m_FmtSize;
			private UInt16 m_FmtTag;
			private UInt16 m_Channels;
			private UInt32 m_SamplesPerSec;
			private UInt32 m_AverageBytesPerSec;
			private UInt16 m_BlockAlign;
			private UInt16 m_BitsPerSample;

			public Fmt()
			{
				m_FmtID = new byte[4];
			}

			public void ReadFmt(FileStream inFS)
			{
				inFS.Read(m_FmtID, 0, 4);
				if (m_FmtID[0] != 'f') throw new Exception("Format ID Not Valid");

				BinaryReader br = new BinaryReader(inFS);
				m_FmtSize = br.ReadUInt32();
				m_FmtTag = br.ReadUInt16();
				m_Channels = br.ReadUInt16();
				m_SamplesPerSec = br.ReadUInt32();
				m_AverageBytesPerSec = br.ReadUInt32();
				m_BlockAlign = br.ReadUInt16();
				m_BitsPerSample = br.ReadUInt16();

				// 17 + FmtSize + 3 is 20 + FmtSize from the file start. That is the end of the fmt
				// chunk when it directly follows the 12-byte RIFF header, so a 16-byte fmt body
				// gives offset 36, where the data chunk sits in the layout above.
				inFS.Seek(17 + (uint)m_FmtSize + 3, SeekOrigin.Begin);
			}

			public byte[] FmtID { get { return m_FmtID; } }
			public UInt32 FmtSize { get { return m_FmtSize; } }
			public UInt16 FmtTag { get { return m_FmtTag; } }
			public UInt16 Channels { get { return m_Channels; } }
			public UInt32 SamplesPerSec { get { return m_SamplesPerSec; } }
			public UInt32 AverageBytesPerSec { get { return m_AverageBytesPerSec; } }
			public UInt16 BlockAlign { get { return m_BlockAlign; } }
			public UInt16 BitsPerSample { get { return m_BitsPerSample; } }
		}

		private class Data
		{
			private byte[] m_DataID;
			private UInt32 m_DataSize;
			private Int16[] m_Data;
			private int m_NumSamples;

			public Data()
			{
				m_DataID = new byte[4];
			}

			public void ReadData(FileStream inFS)
			{
				inFS.Read(m_DataID, 0, 4);
				if (m_DataID[0] != 'd') throw new Exception("Data ID Not Valid");

				BinaryReader br = new BinaryReader(inFS);

				m_DataSize = br.ReadUInt32();
				// Sample data starts right after the data size field, wherever the fmt chunk ended.
				inFS.Seek(0, SeekOrigin.Current);
				long available = Math.Max(0L, inFS.Length - inFS.Position);
				// The sample count is limited by the bytes actually left in the file, at two bytes
				// per value, so a DataSize of 1000 with 600 bytes left gives 300. Every value is
				// read as a signed 16-bit number whatever BitsPerSample says, with channels
				// interleaved.
				m_NumSamples = (int)(Math.Min((long)m_DataSize, available) / 2);
				m_Data = new Int16[m_NumSamples];

				for (int i = 0; i < m_NumSamples; i++) m_Data[i] = br.ReadInt16();
			}

			public byte[] DataID { get { return m_DataID; } }
			public UInt32 DataSize { get { return m_DataSize; } }
			public Int16 this[int pos] { get { return m_Data[pos]; } }
			public int NumSamples { get { return m_NumSamples; } }
		}
    }
}
