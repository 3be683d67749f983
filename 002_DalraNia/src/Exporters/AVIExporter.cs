/*
 * Renders a range of a movie into one AVI file, scaled by ImageQuality, and creates the folder if
 * it is missing. It walks every scene twice with the same time step. The first pass only counts
 * the frames in range, so AviWriter can be opened with that total. The second pass moves to each
 * scene, renders each in-range time to a fresh canvas and adds it. Each failure shows a message
 * and returns false; on success the scene shown before the export is restored.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
	/// <summary>
	/// Summary description for AVIExporter.
	/// </summary>
	internal class AVIExporter
	{
		public static bool ToAVI(RenderForm NewParent, Movie MyMovie, string Name, string Folder, int ImageQuality, int FrameRate, int StartFrame, int EndFrame, ref string NewTestPage, bool Debug)
		{
			if (StartFrame > EndFrame)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("FrameOrderWarning"), ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			if (!Folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				Folder += System.IO.Path.DirectorySeparatorChar;

			String MyFolder = Folder;

			try
			{
				if (!System.IO.Directory.Exists(MyFolder))
					System.IO.Directory.CreateDirectory(MyFolder);
			}
			catch (Exception e)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("ErrorOutputFolder") + "\r\n\r\n" + Folder + "\r\n\r\n" + e.Message, ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			Scene MyOriginalScene = MyMovie.CurrentScene;

			try
			{
				RenderImage MyCanvas = null;
				RenderGraphics MyRender = null;

				int NewWidth = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Width);
				int NewHeight = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Height);
				// Width rounds down to a multiple of 4 and height to an even number: at 50% of 550
				// by 401, the ceilings 275 and 201 become 272 and 200.
				NewWidth = 4 * (NewWidth / 4);
				NewHeight = 2 * (NewHeight/2);

				// Movie time runs at 12 units a second, so at 24 fps each step is 0.5 and every
				// movie frame yields two video frames.
				double TimePerFrame = 12.0 / FrameRate;

				NewTestPage = MyFolder + Name + ".avi";

				double FrameCount = 0.0;
				
				// Frame carries on across scenes while t restarts in each scene, so StartFrame and
				// EndFrame count movie time over the whole movie.
				double Frame = 0.0;
				for (int i = 0; i < MyMovie.SceneCount; ++i)
				{
					Scene MyScene = MyMovie[i];

					for (double t = 0.0; t <= MyScene.LastTime; t += TimePerFrame)
					{
						if ((Frame >= StartFrame) && (Frame <= EndFrame))
							FrameCount += 1;

						Frame += TimePerFrame;
					}
				}

				AviWriter MyWriter = new AviWriter(NewTestPage, null, NewWidth, NewHeight, (int)Math.Ceiling(FrameCount), FrameRate);

				Frame = 0;
				for (int i = 0; i < MyMovie.SceneCount; ++i)
				{
					Scene MyScene = MyMovie[i];
					MyMovie.MoveToScene(MyScene);

					for (double t = 0.0; t <= MyScene.LastTime; t += TimePerFrame)
					{
						if ((Frame >= StartFrame) && (Frame <= EndFrame))
						{
							MyCanvas = new RenderImage(NewWidth, NewHeight);
							MyRender = RenderGraphics.FromImage(MyCanvas);
							MyRender.VerySmooth();

							MyMovie.Render(MyRender, new Rectangle(0, 0, NewWidth, NewHeight), t, null, false, false, false, null);

							MyRender.Dispose();

							MyWriter.AddImage(MyCanvas);
							MyCanvas.Dispose();
						}

						Frame += TimePerFrame;
					}
				}

				MyWriter.close();
			}
			catch (Exception e)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("ErrorSaveAVI") + "\r\n\r\n" + MyFolder + Name + ".avi\r\n\r\n" + e.Message, ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			MyMovie.MoveToScene(MyOriginalScene);

			return true;
		}
	}
}
