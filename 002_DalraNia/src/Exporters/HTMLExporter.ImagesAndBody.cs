/*
 * Collects per-image export details and shared feature flags from sprite frames, writes icon
 * files, and builds the script text that emits the page body. The AddImageEI overloads find or
 * create an ExporterImageDetails entry, keyed by library item name in a dictionary the caller
 * owns. They then widen that entry's zoom bounds from the sprite's frames, or from the scene or
 * loader size when no sprite is given. AddGridImage does the same for grid thumbnails under a
 * separate "_Thumb" key. GetBody returns JavaScript statements that append HTML to a variable B,
 * so its output is script code rather than markup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using DalraNia.Controls;

namespace DalraNia.Exporters
{
	partial class HTMLExporter
	{
		/// <summary>
		/// Hands back its input unchanged.
		/// </summary>
		private static string Base64ToString(string Source)
		{
			return Source;
		}

		/// <summary>
		/// Walks every frame of the sprite. Opacity and rotation set both the class-wide flags and
		/// this entry's flags, while skew and flips set only the class-wide flags. The library
		/// indexer is used without a Contains check, so the item must exist; the six-argument
		/// overload checks this before calling here.
		/// </summary>
		private static void AddImageEI (ISceneHolder MyMovie, ExporterImageDetails EI, Sprite S)
		{
			EI.ItemType = MyMovie.Library[S.ItemName].Type;
			ILibraryItem Item = MyMovie.Library[S.ItemName];
			if (Item is Shape || Item is Shapes)
				EI.IsShape = true;

			if (Item.Type == LibraryItemTypes.Button || Item.Type == LibraryItemTypes.ToggleButton)
				EI.HasMouseOver = ((Button) Item).UseMouseOver;
			
			for (int I = 0; I < S.Count; I++)
			{
				Frame CurrFrame = S[I];
				if (CurrFrame.Opacity < 100)
				{
					HasOpacity = true;
					EI.HasOpacity = true;
				}
				// A frame counts as rotating with a nonzero angle or at least one full rotation.
				if (CurrFrame.Angle != 0 || CurrFrame.Rotations > 0)
				{
					HasRotate = true;
					EI.HasRotate = true;
				}
				if (CurrFrame.SkewX != 0 || CurrFrame.SkewY != 0)
					HasSkew = true;

				// Absolute values are used so flipped frames count at their size. For example,
				// frames with ZoomX -150 and ZoomY 80, starting from lower bounds, give MaxZoom
				// 150, MaxZoomX 150 and MaxZoomY 80.
				if (Math.Abs(CurrFrame.ZoomX) > EI.MaxZoom) EI.MaxZoom = Math.Abs(CurrFrame.ZoomX);
				if (Math.Abs(CurrFrame.ZoomY) > EI.MaxZoom) EI.MaxZoom = Math.Abs(CurrFrame.ZoomY);

				if (Math.Abs(CurrFrame.ZoomX) > EI.MaxZoomX) EI.MaxZoomX = Math.Abs(CurrFrame.ZoomX);
				if (Math.Abs(CurrFrame.ZoomY) > EI.MaxZoomY) EI.MaxZoomY = Math.Abs(CurrFrame.ZoomY);

				// Unlike the max checks, the signed zoom values are passed here.
				EI.AddAverageSize(CurrFrame.ZoomX, CurrFrame.ZoomY);

				if (CurrFrame.ZoomX < 0) HasFlipH = true;
				// A vertical flip also turns on rotation support, even when no frame has an angle.
				if (CurrFrame.ZoomY < 0)
				{
					HasFlipV = true;
					HasRotate = true;
				}
			}
		}

		/// <summary>
		/// Returns null when the name is empty or not in the library. In that case a non-null
		/// sprite still feeds the shared flags through AddSpriteEI. Preload is only ever switched
		/// on for an existing entry, never off, so one preloading caller is enough to keep the
		/// entry preloaded.
		/// </summary>
		private static ExporterImageDetails AddImageEI (ISceneHolder MyMovie, Sprite S, string ItemName, Dictionary<string, ExporterImageDetails> ImageDetails, bool InLoader, bool Preload)
		{
			ExporterImageDetails EI = null;
			if (!string.IsNullOrEmpty(ItemName) && MyMovie.Library.Contains(ItemName))
			{
				if (ImageDetails.ContainsKey (ItemName))
				{
					EI = ImageDetails[ItemName];
					if (Preload) EI.Preload = true;
				}
				else
				{
					EI = new ExporterImageDetails();
					EI.Preload = Preload;
					ILibraryItem Item = MyMovie.Library[ItemName];

					if (Item is BitmapItem)
					{
						// Export settings are copied only when the entry is created; items that
						// are not bitmaps keep the defaults.
						EI.ImageExport = ((BitmapItem) Item).Export;
						EI.ImageQuality = ((BitmapItem) Item).JpegQuality;
					}
					ImageDetails.Add (ItemName, EI);
				}

				// With no sprite, the bounds come from the scene or loader size instead of frame
				// zooms.
				if (S == null)
					AddImageEI(MyMovie, EI, InLoader);
				else
					AddImageEI(MyMovie, EI, S);
			}
			else if (S != null) AddSpriteEI(S);
			return EI;
		}
			
		/// <summary>
		/// Thumbnail entries live under the name plus "_Thumb", apart from any full-size entry
		/// under the plain name. Bounds are set only when the entry is first created, and an
		/// existing entry is returned untouched. No sprite flags are gathered here.
		/// </summary>
		private static ExporterImageDetails AddGridImage (ISceneHolder MyMovie, Sprite S, string ItemName, Dictionary<string, ExporterImageDetails> ImageDetails, int Width, int Height)
		{
			ExporterImageDetails EI = null;
			if (!string.IsNullOrEmpty(ItemName))
			{
				
				if (MyMovie.Library.Contains(ItemName))
				{
					if (ImageDetails.ContainsKey(ItemName + "_Thumb"))
					{
						EI = ImageDetails[ItemName + "_Thumb"];
					}
					else
					{
						EI = new ExporterImageDetails();

						ILibraryItem Item = MyMovie.Library[ItemName];

						if (Item is BitmapItem)
						{
							EI.ImageExport = ((BitmapItem) Item).Export;
							EI.ImageQuality = ((BitmapItem) Item).JpegQuality;
						}
						
						EI.Preload = false;

						ImageDetails.Add (ItemName + "_Thumb", EI);

						// Reads the grid from the sprite's own item, not from ItemName. A new
						// entry therefore needs a non-null sprite whose item is an ImageGrid.
						ImageGrid MyGrid = (ImageGrid) MyMovie.Library[S.ItemName];

						// For example, ImageWidth 200 and ImageHeight 150 give MaxZoom 2, MaxZoomX
						// 2 and MaxZoomY 1.5, if the bounds start lower.
						if (MyGrid.ImageWidth * 0.01 > EI.MaxZoom) EI.MaxZoom = MyGrid.ImageWidth * 0.01;
						if (MyGrid.ImageHeight * 0.01 > EI.MaxZoom) EI.MaxZoom = MyGrid.ImageHeight * 0.01;

						if (MyGrid.ImageWidth * 0.01 > EI.MaxZoomX) EI.MaxZoomX = MyGrid.ImageWidth * 0.01;
						if (MyGrid.ImageHeight * 0.01 > EI.MaxZoomY) EI.MaxZoomY = MyGrid.ImageHeight * 0.01;

						EI.AddAverageSize (MyGrid.ImageWidth * 0.01, MyGrid.ImageHeight * 0.01);
					}
				}
			}
			return EI;
		}

		/// <summary>
		/// Only raises bounds, never lowers them. When InLoader is true but the holder is not a
		/// movie, the scene-size branch is used.
		/// </summary>
		private static void AddImageEI (ISceneHolder SceneHolder, ExporterImageDetails EI, bool InLoader)
		{
			if (InLoader && SceneHolder.ChangeName == ISceneNames.Movie)
			{
				// The loader's fallback size is 120, which becomes 1.2. If the loader bar is
				// shown, its width is used instead; for example, width 300 raises all three bounds
				// to 3.
				int By = 120;
				// The cast relies on ChangeName identifying a Movie.
				Movie MyMovie = (Movie) SceneHolder;
				if (MyMovie.Loader.ShowLoaderBar) By = (int) MyMovie.Loader.LoaderBarSize.X;
				if (By * 0.01 > EI.MaxZoom) EI.MaxZoom = By * 0.01;
				if (By * 0.01 > EI.MaxZoom) EI.MaxZoom = By * 0.01;
				if (By * 0.01 > EI.MaxZoomX) EI.MaxZoomX = By * 0.01;
				if (By * 0.01 > EI.MaxZoomY) EI.MaxZoomY = By * 0.01;
				EI.Loader = true;
			}
			else
			{
				// For example, an 800 by 600 scene raises MaxZoom to 8, MaxZoomX to 8 and MaxZoomY
				// to 6.
				if (SceneHolder.Width * 0.01 > EI.MaxZoom) EI.MaxZoom = SceneHolder.Width * 0.01;
				if (SceneHolder.Height * 0.01 > EI.MaxZoom) EI.MaxZoom = SceneHolder.Height * 0.01;

				if (SceneHolder.Width * 0.01 > EI.MaxZoomX) EI.MaxZoomX = SceneHolder.Width * 0.01;
				if (SceneHolder.Height * 0.01 > EI.MaxZoomY) EI.MaxZoomY = SceneHolder.Height * 0.01;
			}
		}

		/// <summary>
		/// Applies the same class-wide flag rules as the sprite overload of AddImageEI, for sprites
		/// with no entry to update.
		/// </summary>
		private static void AddSpriteEI (Sprite S)
		{
			for (int I = 0; I < S.Count; I++)
			{
				Frame CurrFrame = S[I];
				if (CurrFrame.Opacity < 100)
					HasOpacity = true;
				if (CurrFrame.Angle != 0 || CurrFrame.Rotations > 0)
					HasRotate = true;
				if (CurrFrame.SkewX != 0 || CurrFrame.SkewY != 0)
					HasSkew = true;

				if (CurrFrame.ZoomX < 0) HasFlipH = true;
				if (CurrFrame.ZoomY < 0)
				{
					HasFlipV = true;
					HasRotate = true;
				}
			}
		}

		/// <summary>
		/// Returns null when no icon is set or the icon item is not a bitmap with a value.
		/// Otherwise it returns two link tags, each ended by E.
		/// </summary>
		private static string SaveIcon(Movie MyMovie, string ImageFolder, string ImageFolderName, string E)
		{
			if (!string.IsNullOrEmpty(MyMovie.Icon))
			{
				// Indexed without a Contains check, so the icon name must exist in the library.
				ILibraryItem Item = MyMovie.Library [MyMovie.Icon];

				if ((Item is BitmapItem) && Item.Value != null)
				{
					StringBuilder B = new StringBuilder();

					// The slash is added only for the href; ImageFolder is joined to file names
					// directly, so it must already end with a separator.
					if (!string.IsNullOrEmpty(ImageFolderName)) ImageFolderName = ImageFolderName + "/";

					// The icon is drawn centred into a 16 by 16 image. Each graphics object is
					// disposed before its image is saved, and each image after saving.
					RenderImage R16 = new RenderImage(16, 16);
					RenderGraphics RG = RenderGraphics.FromImage(R16);

					Art.DrawImageInCentre (RG, (RenderImage) Item.Value, new Rectangle(0, 0, 16, 16));
					RG.Dispose();
						
					R16.SaveICO(ImageFolder + "Icon16.ico");
					R16.Dispose();

					B.Append("<link rel=\"shortcut icon\" href=\"" + Tools.AttEncode (ImageFolderName + "Icon16.ico") + "\" />" + E);

					RenderImage R144 = new RenderImage(144, 144);
					RG = RenderGraphics.FromImage(R144);

					Art.DrawImageInCentre (RG, (RenderImage) Item.Value, new Rectangle(0, 0, 144, 144));
					RG.Dispose();

					ImageCompress.SaveRenderImage(R144, ImageFolder + "Icon144.png", ImageExport.ImageExportAuto, false);
					R144.Dispose();

					B.Append("<link rel=\"apple-touch-icon\" href=\"" + Tools.AttEncode (ImageFolderName + "Icon144.png") + "\" />" + E);

					return B.ToString();
				}
			}
			return null;
		}

		static private string GetBody(Movie MyMovie, Dictionary<string, string> RepeatStyle, Dictionary<string, string> RepeatButtons, Dictionary<string, string> RepeatCheckboxes, Dictionary<string, string> SoundsUsed, Dictionary<string, ExporterImageDetails> ImageDetails, string Name, string ImageFolderName, WebAppExport App, string E, string ER)
		{
			StringBuilder B = new StringBuilder();
			Dictionary<ILibraryItem, String> ScrollingDivs = new Dictionary<ILibraryItem,string>();

			// The emitted body tag calls Load after a 100 ms timeout. Resize and orientation
			// change both call OnResize, and drag start is cancelled.
			B.Append ("B+=\"<body onload=\\\"window.setTimeout('" + GetFunctionName ("Load") + "();', 100);\\\" onresize=\\\"" + GetFunctionName ("OnResize") + "();\\\" onorientationchange=\\\"" + GetFunctionName ("OnResize") + "();\\\" ondragstart=\\\"return false;\\\"");
			

			// OnClick fires on mouse up unless UseRelease is set and OnRelease is present. In that
			// case OnRelease takes mouse up, and OnClick moves to the mouse-down handler. MouseUp
			// is spliced in as a script variable, so the attribute name is chosen at run time.
			if (string.IsNullOrEmpty(MyMovie.OnRelease) || !MyMovie.UseRelease)
			{
				if (!string.IsNullOrEmpty(MyMovie.OnClick))
					B.Append(" \"+MouseUp+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + "\\\" style=\\\"cursor:pointer;\\\"");
			}
			else
			{
				if (!string.IsNullOrEmpty(MyMovie.OnRelease))
					B.Append(" \"+MouseUp+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnRelease", MyMovie.OnRelease) + "\\\" style=\\\"cursor:pointer;\\\"");
			}

			string GestureCode = null;
			// When gestures are not allowed, StopBubble is appended to the mouse-down and
			// mouse-move handlers.
			if (!MyMovie.AllowGestures)
			{
				GestureCode = "return " + GetFunctionName ("StopBubble") + "(event);";
			}

			// With keys in use, mouse down calls focus() first. Both branches otherwise mirror
			// each other.
			if (HasKeys)
			{
				if (MyMovie.UseRelease && !string.IsNullOrEmpty(MyMovie.OnRelease) && !string.IsNullOrEmpty(MyMovie.OnClick))
				{
					B.Append(" \"+MouseDown+\"=\\\"focus();var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + GestureCode + "\\\"");
				}
				else
				{
					B.Append(" \"+MouseDown+\"=\\\"focus();var m=" + GetFunctionName("GetMouse") + "(event);" + GestureCode + "\\\"");
				}
			}
			else
			{
				if (MyMovie.UseRelease && !string.IsNullOrEmpty(MyMovie.OnRelease) && !string.IsNullOrEmpty(MyMovie.OnClick))
				{
					B.Append(" \"+MouseDown+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnClick", MyMovie.OnClick) + GestureCode + "\\\"");
				}
				else
				{
					B.Append(" \"+MouseDown+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);" + GestureCode + "\\\"");
				}
			}

			// Priority for the move handler: OnMove first, then mouse-position tracking when
			// HasMouseButton is set, then gesture blocking alone. If none applies, no handler is
			// emitted.
			if (!string.IsNullOrEmpty(MyMovie.OnMove))
			{
				B.Append(" \"+MouseMove+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);var X=m.X,Y=m.Y,MouseButton=" + GetFunctionName("GetButton") + "(event);" + GetMouseButtonFunction("Movie_OnMove", MyMovie.OnMove) + GestureCode + "\\\"");
			}
			else if (HasMouseButton)
			{
				B.Append(" \"+MouseMove+\"=\\\"var m=" + GetFunctionName("GetMouse") + "(event);" + GestureCode + "\\\"");
			}
			else if (GestureCode != null)
			{
				B.Append(" \"+MouseMove+\"=\\\"" + GestureCode + "\\\"");
			}


			// The key handlers call GetKey by its plain name, while the mouse helpers go through
			// GetFunctionName.
			if (!string.IsNullOrEmpty(MyMovie.OnKeyPress))
			{
				B.Append(" onkeydown=\\\"var Key=GetKey(event);" + GetKeyButtonFunction("Movie_OnKeyPress", MyMovie.OnKeyPress, false) + "\\\"");
			}
			if (!string.IsNullOrEmpty(MyMovie.OnKeyRelease))
			{
				B.Append(" onkeyup=\\\"var Key=GetKey(event);" + GetKeyButtonFunction("Movie_OnKeyRelease", MyMovie.OnKeyRelease, false) + "\\\"");
			}

			B.Append (">" + ER + "\";" + E);

			// For each sound, the emitted script chooses at run time. Web Audio emits nothing,
			// HTML audio emits an audio element, and otherwise a Flash object is emitted. Only the
			// opening of that object tag differs for IE; the shared tail that follows carries the
			// id and the parameters.
			if (SoundsUsed.Count > 0)
			{
				foreach (KeyValuePair<string, string> P in SoundsUsed)
				{
					B.Append ("if(HasWebAudio){}else if(HasAudio){" + E);
					B.Append ("B+=\"<audio id=\\\"Sound_" + P.Key + "\\\" preload=\\\"auto\\\" autobuffer=\\\"true\\\" ></audio>" + ER + "\";" + E);
					B.Append ("}else{" + E);

					B.Append ("if(IE>-1){" + E);
					B.Append ("B+=\"<object classid=\\\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\\\"" + ER + "\";" + E);
					B.Append ("}else{" + E);
					B.Append ("B+=\"<object type=\\\"application/x-shockwave-flash\\\" data=\\\"\"+MF+\"AV.swf\\\"" + ER + "\";" + E);
					B.Append("}" + E);

					B.Append ("B+=\"id=\\\"Sound_" + P.Key + "\\\" style=\\\"display:block;width:1px;height:1px;top:-1px;\\\" ><param name=\\\"movie\\\" value=\\\"\"+MF+\"AV.swf\\\" /><param name=\\\"allowScriptAccess\\\" value=\\\"always\\\" /><param name=\\\"FlashVars\\\" value=\\\"DetailsId=" + GetVariableName((string) P.Key) + "&BaseUrl=\"+escape(document.location)+\"\\\" />" + ER + "\";" + E);
					B.Append ("B+=\"</object>" + ER + "\";" + E);

					B.Append ("}" + E);
				}
			}

			// A background div without an image is still emitted when any movie-level mouse
			// handler exists.
			if (string.IsNullOrEmpty(MyMovie.BackgroundImage))
				if (!string.IsNullOrEmpty(MyMovie.OnClick) || !string.IsNullOrEmpty(MyMovie.OnMove) || !string.IsNullOrEmpty(MyMovie.OnRelease))
					B.Append("B+=\"<div id=\\\"Background\\\" style=\\\"display:block;left:0;top:0;\\\"></div>" + ER + "\";" + E);

			if (!string.IsNullOrEmpty(MyMovie.BackgroundImage))
			{
				B.Append("B+=\"<div id=\\\"Background\\\" style=\\\"display:block;left:0;top:0;\\\">" + ER + "\";" + E);
				// Tile modes use a div; all other scale modes use an img element.
				switch (MyMovie.BackgroundImageScale)
				{
					case BackImageScale.Tile:
					case BackImageScale.TileHorizontal:
					case BackImageScale.TileVertical:
						B.Append("B+=\"<div id=\\\"BackgroundI\\\" ></div>" + ER + "\";" + E);
						break;
					default:
						B.Append("B+=\"<img id=\\\"BackgroundI\\\" />" + ER + "\";" + E);
						break;
				}
				B.Append("B+=\"</div>" + ER + "\";" + E);
			}
				
			// Loader markup is emitted only for loader types other than Blank and None, and is
			// further gated at run time by ShowLoader.
			if (MyMovie.Loader.LoaderType != LoaderTypes.Blank && MyMovie.Loader.LoaderType != LoaderTypes.None)
			{
				B.Append("if(ShowLoader){" + E);
				B.Append("B+=\"" + MyMovie.Loader.ToHTML(MyMovie.Library, App) + ER + "\";" + E);
				B.Append("}" + E);
			}

			// ScrollingDivs is local to this method and is not read again after this call.
			B.Append (GetSceneHolderBody (MyMovie, null, RepeatStyle, RepeatButtons, RepeatCheckboxes, ScrollingDivs, ImageDetails, App, E, ER));

			if (Debug)
				B.Append("B+=\"<div id=\\\"Debug\\\" style=\\\"display:block;color:#00FF00;\\\"></div>" + ER + "\";" + E);

			B.Append ("B+=\"</\"+\"body></html>" + ER + "\";" + E);

			return B.ToString();
		}
	}
}
