// Stand-in for QuartzTypeLib, the COM interop of Windows' DirectShow (quartz.dll), which does not
// exist off Windows. It is a plain media device that plays nothing: it accepts a file, keeps the
// state its callers read (running, paused or stopped, a position that advances with time while
// running, the volume) and takes the duration and picture size from the file's header where it
// gives them (MP3, WAV, MP4). Only the members that DalraNia calls are here.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace QuartzTypeLib
{
	public interface IMediaControl
	{
		void Run();
		void Pause();
		void Stop();
	}

	public interface IBasicAudio
	{
		/// <summary>
		/// Hundredths of a decibel, from -10000 (silent) to 0 (full).
		/// </summary>
		int Volume { get; set; }
	}

	public interface IVideoWindow
	{
		int Owner { set; }
		int WindowStyle { set; }
		int Visible { set; }
		void SetWindowPosition(int Left, int Top, int Width, int Height);
		void GetMaxIdealImageSize(out int Width, out int Height);
	}

	public interface IMediaEvent
	{
		void GetEvent(out int EventCode, out int Param1, out int Param2, int Timeout);
		void FreeEventParams(int EventCode, int Param1, int Param2);
	}

	public interface IMediaEventEx : IMediaEvent
	{
		void SetNotifyWindow(int Hwnd, int Message, int Instance);
	}

	public interface IMediaPosition
	{
		double Duration { get; }
		double CurrentPosition { get; set; }
	}

	public class FilgraphManager : IMediaControl, IBasicAudio, IVideoWindow, IMediaEventEx, IMediaPosition
	{
		private const int EC_COMPLETE = 1;

		private bool MyRunning;
		private bool MyCompleteSent;
		private double MyPosition;
		private double MyDuration;
		private int MyWidth;
		private int MyHeight;
		private Stopwatch MyClock = new Stopwatch();

		public void RenderFile(string FileName)
		{
			// Streams from the web are accepted without a header; a local file must exist.
			if (FileName.StartsWith("http://") || FileName.StartsWith("https://"))
			{
				return;
			}
			byte[] Data = File.ReadAllBytes(FileName);
			if (!ReadWave(Data) && !ReadMP4(Data, 0, Data.Length))
			{
				ReadMP3(Data);
			}
		}

		#region IMediaControl

		public void Run()
		{
			MyPosition = CurrentPosition;
			MyClock.Restart();
			MyRunning = true;
		}

		public void Pause()
		{
			MyPosition = CurrentPosition;
			MyRunning = false;
		}

		public void Stop()
		{
			Pause();
		}

		#endregion

		#region IBasicAudio, IVideoWindow

		public int Volume { get; set; }

		public int Owner { set { } }

		public int WindowStyle { set { } }

		public int Visible { set { } }

		public void SetWindowPosition(int Left, int Top, int Width, int Height)
		{
		}

		public void GetMaxIdealImageSize(out int Width, out int Height)
		{
			Width = MyWidth;
			Height = MyHeight;
		}

		#endregion

		#region IMediaEventEx, IMediaPosition

		public void GetEvent(out int EventCode, out int Param1, out int Param2, int Timeout)
		{
			Param1 = 0;
			Param2 = 0;
			// The only event kept is the end of the stream, given once per pass.
			if (MyDuration > 0 && CurrentPosition >= MyDuration && !MyCompleteSent)
			{
				MyCompleteSent = true;
				EventCode = EC_COMPLETE;
				return;
			}
			throw new TimeoutException("No media event.");
		}

		public void FreeEventParams(int EventCode, int Param1, int Param2)
		{
		}

		public void SetNotifyWindow(int Hwnd, int Message, int Instance)
		{
		}

		public double Duration
		{
			get
			{
				return MyDuration;
			}
		}

		public double CurrentPosition
		{
			get
			{
				double Position = MyPosition + (MyRunning ? MyClock.Elapsed.TotalSeconds : 0);
				return MyDuration > 0 ? Math.Min(Position, MyDuration) : Position;
			}
			set
			{
				MyPosition = Math.Max(0, MyDuration > 0 ? Math.Min(value, MyDuration) : value);
				MyCompleteSent = false;
				MyClock.Restart();
			}
		}

		#endregion

		#region File headers

		private static int Big(byte[] Data, int At, int Count)
		{
			int R = 0;
			for (int I = 0; I < Count; I++)
			{
				R = (R << 8) | Data[At + I];
			}
			return R;
		}

		private static string Tag(byte[] Data, int At)
		{
			return At + 4 <= Data.Length ? Encoding.ASCII.GetString(Data, At, 4) : "";
		}

		/// <summary>
		/// RIFF WAVE: the fmt chunk gives the bytes per second, the data chunk the length.
		/// </summary>
		private bool ReadWave(byte[] Data)
		{
			if (Tag(Data, 0) != "RIFF" || Tag(Data, 8) != "WAVE")
			{
				return false;
			}
			int ByteRate = 0;
			for (int At = 12; At + 8 <= Data.Length; At += 8 + ((BitConverter.ToInt32(Data, At + 4) + 1) & ~1))
			{
				if (Tag(Data, At) == "fmt " && At + 16 <= Data.Length)
				{
					ByteRate = BitConverter.ToInt32(Data, At + 12);
				}
				else if (Tag(Data, At) == "data" && ByteRate > 0)
				{
					MyDuration = (double)BitConverter.ToUInt32(Data, At + 4) / ByteRate;
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// MP4 / QuickTime: walks the boxes for the movie header (time scale and duration) and
		/// the track headers (picture size, 16.16 fixed point).
		/// </summary>
		private bool ReadMP4(byte[] Data, int Start, int End)
		{
			bool Found = false;
			for (int At = Start; At + 8 <= End; )
			{
				int Size = Big(Data, At, 4);
				string Type = Tag(Data, At + 4);
				if (Size < 8 || At + Size > End)
				{
					break;
				}
				if (Type == "moov" || Type == "trak")
				{
					Found |= ReadMP4(Data, At + 8, At + Size);
				}
				else if (Type == "mvhd")
				{
					bool Long = Data[At + 8] == 1;
					int Scale = Big(Data, At + (Long ? 28 : 20), 4);
					long Length = Long ? ((long)Big(Data, At + 32, 4) << 32) | (uint)Big(Data, At + 36, 4) : (uint)Big(Data, At + 24, 4);
					MyDuration = Scale > 0 ? (double)Length / Scale : 0;
					Found = true;
				}
				else if (Type == "tkhd" && Big(Data, At + Size - 8, 2) > 0)
				{
					MyWidth = Big(Data, At + Size - 8, 2);
					MyHeight = Big(Data, At + Size - 4, 2);
				}
				At += Size;
			}
			return Found;
		}

		/// <summary>
		/// MPEG audio layer III: skips an ID3v2 tag, reads the first frame header, then takes the
		/// frame count from a Xing/Info header or, lacking one, the constant bit rate.
		/// </summary>
		private void ReadMP3(byte[] Data)
		{
			int At = 0;
			if (Tag(Data, 0).StartsWith("ID3") && Data.Length > 10)
			{
				At = 10 + ((Data[6] & 127) << 21 | (Data[7] & 127) << 14 | (Data[8] & 127) << 7 | (Data[9] & 127));
			}
			while (At + 4 <= Data.Length && !(Data[At] == 0xFF && (Data[At + 1] & 0xE6) == 0xE2))
			{
				At++;
			}
			int Version = At + 4 <= Data.Length ? (Data[At + 1] >> 3) & 3 : 1;
			if (Version == 1)
			{
				return;
			}
			int[] Rates = Version == 3 ? new int[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 } : new int[] { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
			int[] Samples = { 11025, 12000, 8000, 0 };
			int BitRate = Rates[Data[At + 2] >> 4] * 1000;
			int SampleRate = Samples[(Data[At + 2] >> 2) & 3] * (Version == 3 ? 4 : Version == 2 ? 2 : 1);
			if (SampleRate == 0)
			{
				return;
			}
			bool Mono = (Data[At + 3] >> 6) == 3;
			int Xing = At + 4 + (Version == 3 ? (Mono ? 17 : 32) : (Mono ? 9 : 17));
			string Id = Tag(Data, Xing);
			if ((Id == "Xing" || Id == "Info") && Xing + 12 <= Data.Length && (Data[Xing + 7] & 1) == 1)
			{
				MyDuration = (double)(uint)Big(Data, Xing + 8, 4) * (Version == 3 ? 1152 : 576) / SampleRate;
			}
			else if (BitRate > 0)
			{
				MyDuration = (Data.Length - At) * 8.0 / BitRate;
			}
		}

		#endregion
	}

	public class FilgraphManagerClass : FilgraphManager
	{
	}
}
