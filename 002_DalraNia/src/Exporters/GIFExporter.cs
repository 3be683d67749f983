using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
	/// <summary>
	/// Summary description for GIFExporter.
	/// </summary>
	internal class GIFExporter
	{
		/// <summary>
		/// Builds an animated GIF by splicing the GIF that GDI+ saves for each frame. Each scene
		/// time unit gives one frame, and the range counts across all scenes.
		/// </summary>
		public static bool ToGIF(RenderForm NewParent, Movie MyMovie, string Name, string Folder, int ImageQuality, int StartFrame, int EndFrame, ref string NewTestPage, bool Debug)
		{
			if (StartFrame > EndFrame)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("FrameOrderWarning"), ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				Folder += Path.DirectorySeparatorChar;

			String MyFolder = Folder;

			NewTestPage = MyFolder;

			try
			{
				if (!Directory.Exists(MyFolder))
					Directory.CreateDirectory(MyFolder);
			}
			catch (Exception e)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + e.Message, ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			int Frame = 0;

			Scene MyOriginalScene = MyMovie.CurrentScene;

			FileStream MyStream = null;

			try
			{
				RenderImage MyCanvas = null;
				RenderGraphics MyRender = null;

				int NewWidth = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Width);
				int NewHeight = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Height);

				MemoryStream TempStream = new MemoryStream();

				// These are a 19-byte application extension block and an 8-byte graphic control
				// extension. Both are written as fixed bytes and inserted into each frame's data.
				// The extension's delay (bytes 4 and 5, low first) is 8 hundredths of a second,
				// the nearest to the movie's 12 frames a second.
				byte[] TempApplication = new byte[19];

				byte[] TempExtension = new byte[8];

				TempApplication[0] = 0x21;
				TempApplication[1] = 0xFF;
				TempApplication[2] = 0x0B;
				TempApplication[3] = 0x4E;
				TempApplication[4] = 0x45;
				TempApplication[5] = 0x54;
				TempApplication[6] = 0x53;
				TempApplication[7] = 0x43;
				TempApplication[8] = 0x41;
				TempApplication[9] = 0x50;
				TempApplication[10] = 0x45;
				TempApplication[11] = 0x32;
				TempApplication[12] = 0x2E;
				TempApplication[13] = 0x30;
				TempApplication[14] = 0x03;
				TempApplication[15] = 0x01;
				TempApplication[16] = 0x00;
				TempApplication[17] = 0x00;
				TempApplication[18] = 0x00;

				TempExtension[0] = 0x21;
				TempExtension[1] = 0xF9;
				TempExtension[2] = 0x04;
				TempExtension[3] = 0x09;
				TempExtension[4] = 0x08;
				TempExtension[5] = 0x00;
				TempExtension[6] = 0xFF;
				TempExtension[7] = 0x00;

				MyStream = File.Open(MyFolder + Name + ".gif", FileMode.Create, FileAccess.Write);
				BinaryWriter MyWriter = new BinaryWriter(MyStream);
				
				int TempFrame = 0;
				for (int i = 0; i < MyMovie.SceneCount; ++i)
				{
					Scene MyScene = MyMovie[i];
					MyMovie.MoveToScene(MyScene);

					for (Frame = 0;Frame <= MyScene.LastTime; ++Frame)
					{
						if ((TempFrame >= StartFrame) && (TempFrame <= EndFrame))
						{
							MyCanvas = new RenderImage(NewWidth, NewHeight);
							MyRender = RenderGraphics.FromImage(MyCanvas);
							MyRender.VerySmooth();

							MyMovie.Render(MyRender, new Rectangle(0, 0, NewWidth, NewHeight), Frame, null, false, false, false, null);

							MyRender.Dispose();

							MyCanvas.Save(TempStream, ImageFormat.Gif);
							byte[] NewGif = TempStream.ToArray();
							// The header and global colour table: 781 bytes for the 256 colours
							// GDI+ writes on Windows, fewer where the encoder sizes the table.
							int Prefix = 13 + ((NewGif[10] & 0x80) != 0 ? 3 << ((NewGif[10] & 7) + 1) : 0);

							// Only the first exported frame keeps the leading Prefix bytes of its
							// own GIF, the header and colour table, followed by the application
							// block.
							if (TempFrame == StartFrame)
							{
								MyWriter.Write(NewGif, 0, Prefix);
								MyWriter.Write(TempApplication ,0,19);
							}
							MyWriter.Write (TempExtension, 0, 8);

							// Every frame skips its prefix and drops its final byte, so only one
							// terminator is written, after the last frame in range (EndFrame may
							// lie past the movie's last frame, as "all frames" sets it).
							MyWriter.Write(NewGif, Prefix, NewGif.Length - Prefix - 1);

							// TempStream is reused between frames, so it is emptied here or the
							// next save would append to the previous image.
							TempStream.SetLength(0);
							MyCanvas.Dispose();
						}

						TempFrame ++;
					}
				}

				MyWriter.Write((byte)';');
				MyStream.Flush();
				MyStream.Close();
				MyWriter.Close();
			}
			catch (Exception e)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("ErrorSaveGIF") + "\r\n\r\n" + MyFolder + Name + ".gif\r\n\r\n" + e.Message, ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			// The scene is restored only on the success path.
			MyMovie.MoveToScene(MyOriginalScene);

			if (MyStream != null)
			{
				try
				{
					MyStream.Dispose();
				}
				catch
				{
				}
			}

			return true;
		}
	}
}
