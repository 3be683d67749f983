/*
 * Writes each frame in a range of a movie as a separate PNG, scaled by ImageQuality. Frames are
 * numbered across all scenes in order, one per whole time unit, and that number goes into each
 * file name. Failures show a message and return false; on success the scene shown before the
 * export is restored.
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
	/// Summary description for ImageExporter.
	/// </summary>
	internal class ImageExporter
	{
		public static bool ToImage(RenderForm NewParent, Movie MyMovie, string Name, string Folder, int ImageQuality, int StartFrame, int EndFrame, ref string NewTestPage, bool Debug)
		{
			if (StartFrame > EndFrame)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("FrameOrderWarning"), ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			if (!Folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				Folder += System.IO.Path.DirectorySeparatorChar;

			String MyFolder = Folder;

			// A range of more than one frame goes into its own subfolder, while a single frame is
			// saved straight into Folder.
			if (StartFrame < EndFrame)
				MyFolder += Name + "_ImageExport" + System.IO.Path.DirectorySeparatorChar;

			NewTestPage = MyFolder;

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

			int Frame = 0;

			Scene MyOriginalScene = MyMovie.CurrentScene;

			try
			{
				RenderImage MyCanvas = null;
				RenderGraphics MyRender = null;

				int NewWidth = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Width);
				int NewHeight = (int)Math.Ceiling((ImageQuality / 100.0f) * MyMovie.Height);
				
				// TempFrame runs across scenes while Frame restarts in each one. With last times
				// of 2 and 3, the second scene's frames 0 to 3 are saved as Name3 to Name6.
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

							// Without a transparent background the canvas is filled with the back
							// colour first, so the saved image carries the movie's background.
							if (!MyMovie.TransparentBackground)
								MyRender.Clear(MyMovie.BackColor);
								
							MyRender.VerySmooth();

							MyMovie.Render(MyRender, new Rectangle(0, 0, NewWidth, NewHeight), Frame, null, false, true, false, null);

							MyRender.Dispose();

							MyCanvas.Save(MyFolder + Name + TempFrame.ToString() + ".png", ImageFormat.Png);
							MyCanvas.Dispose();
						}

						TempFrame ++;
					}
				}
			}
			catch (Exception e)
			{
				ZalneMex.Forms.MessageForm.Show(NewParent, ZalneMex.Languages.Lang.Get("ErrorSaveImage") + "\r\n\r\n" + MyFolder + Name + Frame.ToString() + ".png\r\n\r\n" + e.Message, ZalneMex.Languages.Lang.Get("Export"), "Export");
				return false;
			}

			MyMovie.MoveToScene(MyOriginalScene);

			return true;
		}
	}
}
