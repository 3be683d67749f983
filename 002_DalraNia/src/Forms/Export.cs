/*
 * Implements the export dialog, which turns one movie into HTML, a numbered image sequence, an
 * animated GIF or an AVI, with one tab per format. Create keeps a single instance and retargets it
 * at a new movie instead of building a second form. Each tab's controls are filled from
 * SoftwareSettings in the constructor, and the matching fields ending in Value hold the last
 * committed values. An export handler copies the controls into those fields, chooses the output
 * folder and frame range, and calls the format's exporter. Only when that exporter reports success
 * are the values saved, the dialog closed and the result optionally opened.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Forms
{
	internal class Export : RenderForm
	{
		/// <summary>
		/// Movie being exported; set by the constructor and replaced by SetMovie when the dialog is
		/// reused.
		/// </summary>
		Movie MyMovie;
		/// <summary>
		/// Name passed through unchanged to every exporter call.
		/// </summary>
		string MyName;
		/// <summary>
		/// Single live instance handed out by Create; reset to null when that instance is disposed.
		/// </summary>
		static Export MyForm;

		/// <summary>
		/// Returns the one shared dialog: the first call constructs it and hooks Disposed, and
		/// later calls repoint the existing form at the new movie through SetMovie, then call
		/// LoadMax.
		/// </summary>
		public static Export Create(Movie NewMovie, string NewName)
		{
			if (MyForm == null)
			{
				MyForm = new Export(NewMovie, NewName);
				MyForm.Disposed += MyForm_Disposed;
			}
			else
			{
				MyForm.SetMovie(NewMovie, NewName);
				MyForm.LoadMax();
			}

			return MyForm;
		}

		/// <summary>
		/// Clearing the static reference here makes the next Create build a fresh form rather than
		/// return a disposed one.
		/// </summary>
		static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		/// <summary>
		/// Setting read on every access, so a change takes effect without reopening the dialog;
		/// when false, all movies share the single folder in MyOutputValue.
		/// </summary>
		bool AllowIndividualOutput
		{
			get { return SoftwareSettings.GetBoolean("AllowIndividualOutput", false); }
		}
		/// <summary>
		/// Chooses the folder an export writes to. Individual output must be allowed and the movie
		/// must have a non-empty OutputFolder that exists; otherwise the shared MyOutputValue is
		/// returned. For example, a movie folder that was deleted yields the shared folder.
		/// </summary>
		string GetOutputFolder(Movie NewMovie)
		{
			string Out = MyOutputValue;
			if (!string.IsNullOrEmpty(NewMovie.OutputFolder) && AllowIndividualOutput)
			{
				// An exception from the existence check is swallowed, leaving Out at the shared
				// folder.
				try
				{
					if (Directory.Exists(NewMovie.OutputFolder))
					{
						Out = NewMovie.OutputFolder;
					}
				}
				catch { }
			}

			return Out;
		}

		/// <summary>
		/// Puts the same resolved folder into all four tabs, so a folder picked on one tab is also
		/// shown on the others.
		/// </summary>
		void UpdateOutputFolders()
		{
			string Out = GetOutputFolder(MyMovie);

			MyHTMLOutput.Value = Out;
			MyImageOutput.Value = Out;
			MyGIFOutput.Value = Out;
			MyAVIOutput.Value = Out;
		}
		/// <summary>
		/// Retargets the reused dialog at another movie: refreshes output folders, raises every
		/// frame-range maximum to the new frame count and, for each tab whose All option is on,
		/// resets the range to cover the whole movie. Stored ranges of tabs with All off are left
		/// as they are.
		/// </summary>
		public void SetMovie(Movie NewMovie, string NewName)
		{
			MyMovie = NewMovie;
			MyName = NewName;

			UpdateOutputFolders();

			// Example: a movie with 120 frames gives every start and end control a maximum of 120,
			// and an All tab shows the range 0 to 120.
			int NewMax = NewMovie.TotalFrames;
			MyImageStartFrame.Max = NewMax;
			MyImageEndFrame.Max = NewMax;
			MyAVIStartFrame.Max = NewMax;
			MyAVIEndFrame.Max = NewMax;
			MyGIFStartFrame.Max = NewMax;
			MyGIFEndFrame.Max = NewMax;

			if (MyImageAllValue)
			{
				MyImageStartFrame.Value = 0;
				MyImageEndFrame.Value = NewMax;
			}
			if (MyAVIAllValue)
			{
				MyAVIStartFrame.Value = 0;
				MyAVIEndFrame.Value = NewMax;
			}
			if (MyGIFAllValue)
			{
				MyGIFStartFrame.Value = 0;
				MyGIFEndFrame.Value = NewMax;
			}
		}
		/// <summary>
		/// Builds the four tab pages in a fixed order: create each control, load its stored setting
		/// into the matching field, then add, lay out and configure it. The movie-dependent values
		/// (frame maximum, output folder) are computed once and shared by all tabs.
		/// </summary>
		public Export(Movie NewMovie, string NewName)
			: base(true, false)
		{
			LMHTML = new LayoutManager();
			LMImage = new LayoutManager();
			LMGIF = new LayoutManager();
			LMAVI = new LayoutManager();
			MyTabs = new TabPlus();
			MyHTML = new ControlNoSelect();
			MyImage = new ControlNoSelect();
			MyGIF = new ControlNoSelect();
			MyAVI = new ControlNoSelect();
			// Id of the tab to reopen on, defaulting to the HTML page; it is matched against page
			// ids further down.
			MyTabSelected = SoftwareSettings.GetString("TabSelected", "HTML");

			MyHTMLImageQuality = new PropertyInteger();
			MyHTMLImageQualityValue = SoftwareSettings.GetInteger("HTMLImageQuality", 100);
			MyHTMLImageFolder = new PropertyString();
			MyHTMLFrameRate = new PropertyChoice();
			MyHTMLFrameRateValue = SoftwareSettings.GetString("HTMLFrameRate", "DynamicFrameRate");
			MyHTMLAudioQuality = new PropertyChoice();
			MyHTMLAudioQualityValue = SoftwareSettings.GetString("HTMLAudioQuality", "Hz16");
			MyHTMLImageFolderValue = SoftwareSettings.GetString("HTMLImageFolder", "{Name}_Media");
			MyHTMLOutput = new PropertyFolder();
			// Default shared folder when nothing is stored yet: a folder named after the software
			// plus " Export", inside the Documents folder, with a trailing separator.
			MyOutputValue = SoftwareSettings.GetString("ExportOutput", SystemInformation.MyDocumentsFolder + Path.DirectorySeparatorChar + SoftwareSettings.FullSoftwareName + " Export" + Path.DirectorySeparatorChar);
			MyHTMLPlay = new PropertyBoolean();
			MyHTMLPlayValue = SoftwareSettings.GetBoolean("HTMLPlay", true);

			MyImagePlay = new PropertyBoolean();
			MyImagePlayValue = SoftwareSettings.GetBoolean("ImagePlay", true);

			MyGIFPlay = new PropertyBoolean();
			MyGIFPlayValue = SoftwareSettings.GetBoolean("GIFPlay", true);

			MyAVIPlay = new PropertyBoolean();
			MyAVIPlayValue = SoftwareSettings.GetBoolean("AVIPlay", true);

			MyHTMLWebApp = new PropertyBoolean();
			MyHTMLOfflineCache = new PropertyBoolean();
			MyHTMLEmbeddedImages = new PropertyBoolean();

			MyHTMLWebAppValue = SoftwareSettings.GetBoolean("HTMLWebApp", false);
			MyHTMLEmbeddedImagesValue = SoftwareSettings.GetBoolean("HTMLEmbeddedImages", false);
			MyHTMLOfflineCacheValue = SoftwareSettings.GetBoolean("HTMLOfflineCache", false);

			MyImageImageQuality = new PropertyInteger();
			MyImageImageQualityValue = SoftwareSettings.GetInteger("ImageImageQuality", 100);
			MyImageStartFrame = new PropertyInteger();
			MyImageStartFrameValue = SoftwareSettings.GetInteger("ImageStartFrame", 0);
			MyImageEndFrame = new PropertyInteger();
			MyImageEndFrameValue = SoftwareSettings.GetInteger("ImageEndFrame", 0);
			MyImageOutput = new PropertyFolder();
			MyImageAll = new PropertyBoolean();
			MyImageAllValue = SoftwareSettings.GetBoolean("ImageAll", true);

			MyGIFImageQuality = new PropertyInteger();
			MyGIFImageQualityValue = SoftwareSettings.GetInteger("GIFImageQuality", 100);
			MyGIFStartFrame = new PropertyInteger();
			MyGIFStartFrameValue = SoftwareSettings.GetInteger("GIFStartFrame", 0);
			MyGIFEndFrame = new PropertyInteger();
			MyGIFEndFrameValue = SoftwareSettings.GetInteger("GIFEndFrame", 0);
			MyGIFOutput = new PropertyFolder();
			MyGIFAll = new PropertyBoolean();
			MyGIFAllValue = SoftwareSettings.GetBoolean("GIFAll", true);

			MyAVIImageQuality = new PropertyInteger();
			MyAVIImageQualityValue = SoftwareSettings.GetInteger("AVIImageQuality", 100);
			MyAVIFrameRate = new PropertyInteger();
			MyAVIFrameRateValue = SoftwareSettings.GetInteger("AVIFrameRate", 12);
			MyAVIStartFrame = new PropertyInteger();
			MyAVIStartFrameValue = SoftwareSettings.GetInteger("AVIStartFrame", 0);
			MyAVIEndFrame = new PropertyInteger();
			MyAVIEndFrameValue = SoftwareSettings.GetInteger("AVIEndFrame", 0);
			MyAVIOutput = new PropertyFolder();
			MyAVIAll = new PropertyBoolean();
			MyAVIAllValue = SoftwareSettings.GetBoolean("AVIAll", true);

			// Read once here and used for every frame control below.
			int NewMax = NewMovie.TotalFrames;
			// Resolved before the tabs are built so each folder control starts with the same
			// value.
			string OutputFolder = GetOutputFolder(NewMovie);

			Icon = ImageManager.GetIconFromImage("Export");
			MyMovie = NewMovie;
			MyName = NewName;

			AddDefaultDialogButton(DialogButtonTypes.Cancel);
			AddDialogButton(DialogButtonTypes.Export);
			AddDialogButton(DialogButtonTypes.OpenOutputFolder);

			Controls.Add(MyTabs);
			MyTabs.AddPage(new LangText("~HTML"), "HTML", MyHTML);

			// These four controls treat their integer value as a percentage; all are limited to 10
			// to 200 below.
			MyAVIImageQuality.IsPercent = true;
			MyHTMLImageQuality.IsPercent = true;
			MyGIFImageQuality.IsPercent = true;
			MyImageImageQuality.IsPercent = true;

			MyHTML.Controls.Add(MyHTMLImageQuality);
			MyHTML.Controls.Add(MyHTMLFrameRate);
			MyHTML.Controls.Add(MyHTMLAudioQuality);
			MyHTML.Controls.Add(MyHTMLImageFolder);
			MyHTML.Controls.Add(MyHTMLOutput);
			MyHTML.Controls.Add(MyHTMLWebApp);
			MyHTML.Controls.Add(MyHTMLOfflineCache);
			MyHTML.Controls.Add(MyHTMLEmbeddedImages);
			MyHTML.Controls.Add(MyHTMLPlay);
			LMHTML.AddInput(MyHTMLImageQuality);
			LMHTML.AddInput(MyHTMLFrameRate);
			LMHTML.AddInput(MyHTMLAudioQuality);
			LMHTML.AddInput(MyHTMLImageFolder);
			LMHTML.AddInput(MyHTMLOutput);
			LMHTML.AddInput(MyHTMLWebApp);
			LMHTML.AddInput(MyHTMLOfflineCache);
			LMHTML.AddInput(MyHTMLEmbeddedImages);
			LMHTML.AddInput(MyHTMLPlay);
			// Each page arranges its inputs again through its LayoutManager whenever the page is
			// resized.
			MyHTML.SizeChanged += MyHTML_SizeChanged;

			MyHTMLImageFolder.Value			   = MyHTMLImageFolderValue;
			MyHTMLImageFolder.Name             = new LangText("~ImageFolder");
			MyHTMLImageFolder.Help             = new LangText("~ImageFolderHelp");

			MyHTMLImageQuality.Min			   = 10;
			MyHTMLImageQuality.Max			   = 200;
			MyHTMLImageQuality.Value           = new Percent(MyHTMLImageQualityValue);
			MyHTMLImageQuality.Name            = new LangText("~ImageQuality");
			MyHTMLImageQuality.Help            = new LangText("~ImageQualityHelp");

			MyHTMLFrameRate.Choice		       = new LangText[] { new LangText("~DynamicFrameRate"),
																  new LangText("12"),
																  new LangText("18"),
																  new LangText("24"),
																  new LangText("36"),
																  new LangText("48"),
																  new LangText("~MaxFrameRate") };
			MyHTMLFrameRate.Value              = MyHTMLFrameRateValue;
			MyHTMLFrameRate.Name               = new LangText("~FrameRate");
			MyHTMLFrameRate.Help               = new LangText("~FrameRateHelp");

			MyHTMLAudioQuality.Choice		   = new LangText[] { new LangText("~Hz8"),
																  new LangText("~Hz11.025"),
																  new LangText("~Hz12"),
																  new LangText("~Hz16"),
																  new LangText("~Hz22.05"),
																  new LangText("~Hz24"),
																  new LangText("~Hz32"),
																  new LangText("~Hz44.1"),
																  new LangText("~Hz48") };
			MyHTMLAudioQuality.Value           = MyHTMLAudioQualityValue;
			MyHTMLAudioQuality.Name            = new LangText("~AudioQuality");
			MyHTMLAudioQuality.Help            = new LangText("~AudioQualityHelp");

			MyHTMLOutput.Value                 = OutputFolder;
			MyHTMLOutput.Name                  = new LangText("~OutputFolder");
			MyHTMLOutput.Help                  = new LangText("~OutputFolderHelp");

			MyHTMLPlay.Value                   = MyHTMLPlayValue;
			MyHTMLPlay.Name                    = new LangText("~PlayAfterExport");
			MyHTMLPlay.Help                    = new LangText("~PlayAfterExportHelp");

			MyHTMLWebApp.Value                 = MyHTMLWebAppValue;
			MyHTMLWebApp.Name                  = new LangText("~WebApp");
			MyHTMLWebApp.Help                  = new LangText("~WebAppHelp");

			MyHTMLOfflineCache.Value           = MyHTMLOfflineCacheValue;
			MyHTMLOfflineCache.Name            = new LangText("~OfflineCache");
			MyHTMLOfflineCache.Help            = new LangText("~OfflineCacheHelp");

			MyHTMLEmbeddedImages.Value         = MyHTMLEmbeddedImagesValue;
			MyHTMLEmbeddedImages.Name          = new LangText("~EmbeddedImages");
			MyHTMLEmbeddedImages.Help          = new LangText("~EmbeddedImagesHelp");


			MyTabs.AddPage(new LangText("~Image"), "Image", MyImage);
			MyImage.Controls.Add(MyImageImageQuality);
			MyImage.Controls.Add(MyImageAll);
			MyImage.Controls.Add(MyImageStartFrame);
			MyImage.Controls.Add(MyImageEndFrame);
			MyImage.Controls.Add(MyImageOutput);
			MyImage.Controls.Add(MyImagePlay);
			LMImage.AddInput(MyImageImageQuality);
			LMImage.AddInput(MyImageAll);
			LMImage.AddInput(MyImageStartFrame);
			LMImage.AddInput(MyImageEndFrame);
			LMImage.AddInput(MyImageOutput);
			LMImage.AddInput(MyImagePlay);

			MyImageImageQuality.Max            = 200;
			MyImageImageQuality.Min            = 10;
			MyImageImageQuality.Value          = new Percent(MyImageImageQualityValue);
			MyImageImageQuality.Name           = new LangText("~ImageSize");
			MyImageImageQuality.Help           = new LangText("~ImageSizeHelp");

			MyImageStartFrame.Max              = NewMax;
			MyImageStartFrame.Min              = 0;
			MyImageStartFrame.Value            = MyImageStartFrameValue;
			MyImageStartFrame.Name             = new LangText("~StartFrame");
			MyImageStartFrame.Help             = new LangText("~StartFrameHelp");

			MyImageEndFrame.Max                = NewMax;
			MyImageEndFrame.Min                = 0;
			MyImageEndFrame.Value              = MyImageEndFrameValue;
			MyImageEndFrame.Name               = new LangText("~EndFrame");
			MyImageEndFrame.Help               = new LangText("~EndFrameHelp");

			MyImageOutput.Value                = OutputFolder;
			MyImageOutput.Name                 = new LangText("~OutputFolder");
			MyImageOutput.Help                 = new LangText("~OutputFolderHelp");

			MyImagePlay.Value                  = MyImagePlayValue;
			MyImagePlay.Name                   = new LangText("~ShowAfterExport");
			MyImagePlay.Help                   = new LangText("~ShowAfterExportHelp");

			MyImageAll.Value                   = MyImageAllValue;
			MyImageAll.Name                    = new LangText("~AllFrames");
			MyImageAll.Help                    = new LangText("~AllFramesHelp");
			MyImageAll.OnChanged               += MyImageAll_OnChanged;
			// Called directly once so the start and end controls are enabled or disabled to match
			// the loaded All setting before the form is shown; the subscription above covers later
			// changes.
			MyImageAll_OnChanged(MyImageAll);

			MyImage.SizeChanged += MyImage_SizeChanged;

			MyTabs.AddPage(new LangText("~GIF"), "GIF", MyGIF);
			MyGIF.Controls.Add(MyGIFImageQuality);
			MyGIF.Controls.Add(MyGIFAll);
			MyGIF.Controls.Add(MyGIFStartFrame);
			MyGIF.Controls.Add(MyGIFEndFrame);
			MyGIF.Controls.Add(MyGIFOutput);
			MyGIF.Controls.Add(MyGIFPlay);
			LMGIF.AddInput(MyGIFImageQuality);
			LMGIF.AddInput(MyGIFAll);
			LMGIF.AddInput(MyGIFStartFrame);
			LMGIF.AddInput(MyGIFEndFrame);
			LMGIF.AddInput(MyGIFOutput);
			LMGIF.AddInput(MyGIFPlay);

			MyGIFImageQuality.Max              = 200;
			MyGIFImageQuality.Min              = 10;
			MyGIFImageQuality.Value            = new Percent(MyGIFImageQualityValue);
			MyGIFImageQuality.Name             = new LangText("~GIFSize");
			MyGIFImageQuality.Help             = new LangText("~ImageSizeHelp");

			MyGIFStartFrame.Max                = NewMax;
			MyGIFStartFrame.Min                = 0;
			MyGIFStartFrame.Value              = MyGIFStartFrameValue;
			MyGIFStartFrame.Name               = new LangText("~StartFrame");
			MyGIFStartFrame.Help               = new LangText("~StartFrameHelp");

			MyGIFEndFrame.Max                  = NewMax;
			MyGIFEndFrame.Min                  = 0;
			MyGIFEndFrame.Value                = MyGIFEndFrameValue;
			MyGIFEndFrame.Name                 = new LangText("~EndFrame");
			MyGIFEndFrame.Help                 = new LangText("~EndFrameHelp");

			MyGIFOutput.Value                  = OutputFolder;
			MyGIFOutput.Name                   = new LangText("~OutputFolder");
			MyGIFOutput.Help                   = new LangText("~OutputFolderHelp");

			MyGIFPlay.Value                    = MyGIFPlayValue;
			MyGIFPlay.Name                     = new LangText("~ShowAfterExport");
			MyGIFPlay.Help                     = new LangText("~ShowAfterExportHelp");

			MyGIFAll.Value                     = MyGIFAllValue;
			MyGIFAll.Name                      = new LangText("~AllFrames");
			MyGIFAll.Help                      = new LangText("~AllFramesHelp");
			MyGIFAll.OnChanged                 += MyGIFAll_OnChanged;
			MyGIFAll_OnChanged(MyGIFAll);

			MyGIF.SizeChanged += MyGIF_SizeChanged;

			MyTabs.AddPage(new LangText("~AVI"), "AVI", MyAVI);
			MyAVI.Controls.Add(MyAVIImageQuality);
			MyAVI.Controls.Add(MyAVIFrameRate);
			MyAVI.Controls.Add(MyAVIAll);
			MyAVI.Controls.Add(MyAVIStartFrame);
			MyAVI.Controls.Add(MyAVIEndFrame);
			MyAVI.Controls.Add(MyAVIOutput);
			MyAVI.Controls.Add(MyAVIPlay);
			LMAVI.AddInput(MyAVIImageQuality);
			LMAVI.AddInput(MyAVIFrameRate);
			LMAVI.AddInput(MyAVIAll);
			LMAVI.AddInput(MyAVIStartFrame);
			LMAVI.AddInput(MyAVIEndFrame);
			LMAVI.AddInput(MyAVIOutput);
			LMAVI.AddInput(MyAVIPlay);

			MyAVIImageQuality.Max              = 200;
			MyAVIImageQuality.Min              = 10;
			MyAVIImageQuality.Value            = new Percent(MyAVIImageQualityValue);
			MyAVIImageQuality.Name             = new LangText("~AVISize");
			MyAVIImageQuality.Help             = new LangText("~ImageSizeHelp");

			// AVI frame rate is an integer from 1 to 50, defaulting to 12 from settings.
			MyAVIFrameRate.Max                 = 50;
			MyAVIFrameRate.Min                 = 1;
			MyAVIFrameRate.Value               = MyAVIFrameRateValue;
			MyAVIFrameRate.Name                = new LangText("~FrameRate");
			MyAVIFrameRate.Help                = new LangText("~FrameRateHelp");

			MyAVIStartFrame.Max                = NewMax;
			MyAVIStartFrame.Min                = 0;
			MyAVIStartFrame.Value              = MyAVIStartFrameValue;
			MyAVIStartFrame.Name               = new LangText("~StartFrame");
			MyAVIStartFrame.Help               = new LangText("~StartFrameHelp");

			MyAVIEndFrame.Max                  = NewMax;
			MyAVIEndFrame.Min                  = 0;
			MyAVIEndFrame.Value                = MyAVIEndFrameValue;
			MyAVIEndFrame.Name                 = new LangText("~EndFrame");
			MyAVIEndFrame.Help                 = new LangText("~EndFrameHelp");

			MyAVIOutput.Value                  = OutputFolder;
			MyAVIOutput.Name                   = new LangText("~OutputFolder");
			MyAVIOutput.Help                   = new LangText("~OutputFolderHelp");

			MyAVIPlay.Value                    = MyAVIPlayValue;
			MyAVIPlay.Name                     = new LangText("~PlayAfterExport");
			MyAVIPlay.Help                     = new LangText("~PlayAfterExportHelp");

			MyAVIAll.Value                     = MyAVIAllValue;
			MyAVIAll.Name                      = new LangText("~AllFrames");
			MyAVIAll.Help                      = new LangText("~AllFramesHelp");
			MyAVIAll.OnChanged                 += MyAVIAll_OnChanged;
			MyAVIAll_OnChanged(MyAVIAll);

			MyAVI.SizeChanged += MyAVI_SizeChanged;

			// When All is on, the whole-movie range replaces the start and end values loaded from
			// settings, so the controls show 0 to the frame count.
			if (MyImageAllValue)
			{
				MyImageStartFrame.Value = 0;
				MyImageEndFrame.Value = NewMax;
			}
			if (MyAVIAllValue)
			{
				MyAVIStartFrame.Value = 0;
				MyAVIEndFrame.Value = NewMax;
			}
			if (MyGIFAllValue)
			{
				MyGIFStartFrame.Value = 0;
				MyGIFEndFrame.Value = NewMax;
			}

			// Restores the last selected tab by id; if no page id matches, SelectedIndex is left
			// as the tab control set it.
			for (int a = 0; a < MyTabs.Count; a++)
			{
				if (MyTabs[a].Id == MyTabSelected)
				{
					MyTabs.SelectedIndex = a;
					break;
				}
			}
			MyTabs.SelectPage();
			// Subscribed only after the initial selection, so restoring the tab does not write and
			// save the setting again.
			MyTabs.OnSelectedIndexChanged += MyTabs_SelectedIndexChanged;

		

			CenterParent();
			Text = Lang.Get("Export");

			// The client width comes from the tab strip, and the height is derived from the HTML
			// page's layout at that width.
			int Width = MyTabs.FindTabWidth();
			SetInnerSize(new Size(Width, FindHeight(Width)));
			// The starting size becomes the minimum, so the form can grow but not shrink below its
			// laid-out size.
			MinimumSize = new Size(this.Width, Height);
			LoadMax(true);

			// Both handlers hook static events and recompute the size; they are detached in
			// Export_Disposed so the static events stop referring to this form once it is
			// disposed.
			Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
			DalreTo.OnLanguageChanged += DalreTo_OnLanguageChanged;
			Disposed += Export_Disposed;
		}

		/// <summary>
		/// Undoes the two static event subscriptions made at the end of the constructor.
		/// </summary>
		void Export_Disposed(object sender, EventArgs e)
		{
			Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
			DalreTo.OnLanguageChanged -= DalreTo_OnLanguageChanged;
		}




		/// <summary>
		/// One layout manager per tab page, each owning the vertical arrangement of that page's
		/// inputs.
		/// </summary>
		LayoutManager LMHTML;
		LayoutManager LMImage;
		LayoutManager LMGIF;
		LayoutManager LMAVI;
		TabPlus MyTabs;
		ControlNoSelect MyHTML;
		ControlNoSelect MyImage;
		ControlNoSelect MyGIF;
		ControlNoSelect MyAVI;
		/// <summary>
		/// Id of the currently selected tab, kept in step with the "TabSelected" setting.
		/// </summary>
		string MyTabSelected;

		PropertyInteger MyHTMLImageQuality;
		/// <summary>
		/// Each field ending in Value holds the last committed value of its control. It is loaded
		/// from settings in the constructor, overwritten from the control when that tab exports,
		/// and written back to settings only when the export succeeds.
		/// </summary>
		int MyHTMLImageQualityValue;
		PropertyString MyHTMLImageFolder;
		PropertyChoice MyHTMLFrameRate;
		string MyHTMLFrameRateValue;
		PropertyChoice MyHTMLAudioQuality;
		string MyHTMLAudioQualityValue;
		string MyHTMLImageFolderValue;
		PropertyFolder MyHTMLOutput;
		/// <summary>
		/// Shared output folder used when individual output is off, and as the fallback when a
		/// movie's own folder is unusable.
		/// </summary>
		string MyOutputValue;
		PropertyBoolean MyHTMLPlay;
		bool MyHTMLPlayValue;
		PropertyBoolean MyImagePlay;
		bool MyImagePlayValue;
		PropertyBoolean MyGIFPlay;
		bool MyGIFPlayValue;
		PropertyBoolean MyAVIPlay;
		bool MyAVIPlayValue;
		PropertyBoolean MyHTMLWebApp;
		PropertyBoolean MyHTMLOfflineCache;
		PropertyBoolean MyHTMLEmbeddedImages;
		bool MyHTMLWebAppValue;
		bool MyHTMLEmbeddedImagesValue;
		bool MyHTMLOfflineCacheValue;

		PropertyInteger MyImageImageQuality;
		int MyImageImageQualityValue;
		PropertyInteger MyImageStartFrame;
		int MyImageStartFrameValue;
		PropertyInteger MyImageEndFrame;
		int MyImageEndFrameValue;
		PropertyFolder MyImageOutput;
		PropertyBoolean MyImageAll;
		bool MyImageAllValue;

		PropertyInteger MyGIFImageQuality;
		int MyGIFImageQualityValue;
		PropertyInteger MyGIFStartFrame;
		int MyGIFStartFrameValue;
		PropertyInteger MyGIFEndFrame;
		int MyGIFEndFrameValue;
		PropertyFolder MyGIFOutput;
		PropertyBoolean MyGIFAll;
		bool MyGIFAllValue;

		PropertyInteger MyAVIImageQuality;
		int MyAVIImageQualityValue;
		PropertyInteger MyAVIFrameRate;
		int MyAVIFrameRateValue;
		PropertyInteger MyAVIStartFrame;
		int MyAVIStartFrameValue;
		PropertyInteger MyAVIEndFrame;
		int MyAVIEndFrameValue;
		PropertyFolder MyAVIOutput;
		PropertyBoolean MyAVIAll;
		bool MyAVIAllValue;


		/// <summary>
		/// Dispatches the dialog buttons. Export runs the handler of the selected tab, and
		/// OpenOutputFolder hands that tab's folder path to Process.Start. An unknown tab id does
		/// nothing.
		/// </summary>
		public override void OnDialogButton(string Id)
		{
			if (Id == "Export")
			{
				switch (MyTabs.SelectedId)
				{
					case "HTML":
						MyHTMLExport_Click(null);
						return;
					case "Image":
						MyImageExport_Click(null);
						return;
					case "GIF":
						MyGIFExport_Click(null);
						return;
					case "AVI":
						MyAVIExport_Click(null);
						return;
				}
			}
			else if (Id == "OpenOutputFolder")
			{
				// Any failure to open the folder, such as a missing path, is swallowed with no
				// message.
				try
				{
					switch (MyTabs.SelectedId)
					{
						case "HTML":
							Process.Start(MyHTMLOutput.Value);
							break;
						case "Image":
							Process.Start(MyImageOutput.Value);
							break;
						case "GIF":
							Process.Start(MyGIFOutput.Value);
							break;
						case "AVI":
							Process.Start(MyAVIOutput.Value);
							break;
					}
				}
				catch { }

			}
		}

		/// <summary>
		/// Language changes can change label widths, so the form is resized with the same width and
		/// height calculation as the constructor.
		/// </summary>
		void DalreTo_OnLanguageChanged()
		{
			int Width = MyTabs.FindTabWidth();
			SetInnerSize(new Size(Width, FindHeight(Width)));
		}

		/// <summary>
		/// Height is the HTML layout measured at the width minus 4, plus the panel title height, 4
		/// more and three gaps. Example: if the layout measures 300, the title is 20 and the gap is
		/// 6, the result is 300 + 20 + 4 + 18 = 342. Only the HTML page is measured, so the other
		/// pages get the same height.
		/// </summary>
		int FindHeight(int NewWidth)
		{
			return LMHTML.GetHeight(NewWidth - 4) + Art.PanelTitleHeight + 4 + Art.Gap * 3;
		}
		/// <summary>
		/// Same resize as on a language change, here triggered by a change in interface size.
		/// </summary>
		void Art_OnInterfaceSizeChanged()
		{
			int Width = MyTabs.FindTabWidth();
			SetInnerSize(new Size(Width, FindHeight(Width)));
		}

		/// <summary>
		/// Disables manual start and end entry while All is on; the Value argument is ignored and
		/// the control is read directly.
		/// </summary>
		void MyAVIAll_OnChanged(object Value)
		{
			MyAVIStartFrame.Enabled = !MyAVIAll.Value;
			MyAVIEndFrame.Enabled = !MyAVIAll.Value;
		}

		void MyGIFAll_OnChanged(object Value)
		{
			MyGIFStartFrame.Enabled = !MyGIFAll.Value;
			MyGIFEndFrame.Enabled = !MyGIFAll.Value;
		}

		void MyImageAll_OnChanged(object Value)
		{
			MyImageStartFrame.Enabled = !MyImageAll.Value;
			MyImageEndFrame.Enabled = !MyImageAll.Value;
		}

		/// <summary>
		/// Saves the selected tab right away, independent of any export, so the dialog reopens on
		/// it.
		/// </summary>
		void MyTabs_SelectedIndexChanged(object sender)
		{
			MyTabSelected = MyTabs.SelectedId;
			SoftwareSettings.SetString("TabSelected", MyTabSelected);
			SoftwareSettings.Save();
		}

		/// <summary>
		/// Runs the HTML export. It commits the HTML controls to their fields, settles the output
		/// folder, builds the WebAppExport options and calls HTMLExporter.ToHtml, which fills
		/// FileName. On success the HTML settings are saved, the dialog closes and, if requested,
		/// the file is opened.
		/// </summary>
		void MyHTMLExport_Click(object Value)
		{
			MyHTMLImageQualityValue = MyHTMLImageQuality.Value;
			MyHTMLFrameRateValue = MyHTMLFrameRate.Value;
			MyHTMLAudioQualityValue = MyHTMLAudioQuality.Value;
			MyHTMLImageFolderValue = MyHTMLImageFolder.Value;
			// With individual output off, the folder typed here becomes the new shared folder and
			// its setting is updated; with it on, the folder is stored on the movie instead.
			if (!AllowIndividualOutput)
			{
				if (MyOutputValue != MyHTMLOutput.Value)
				{
					MyOutputValue = MyHTMLOutput.Value;
					SoftwareSettings.SetString("ExportOutput", MyOutputValue);
				}
			}
			else
			{
				MyMovie.OutputFolder = MyHTMLOutput.Value;
			}

			// Re-resolves the folder and copies it to all tabs. If individual output is on and the
			// typed folder does not exist, GetOutputFolder falls back to the shared folder, so the
			// fields switch back to it and the export goes there.
			UpdateOutputFolders();

			MyHTMLEmbeddedImagesValue = MyHTMLEmbeddedImages.Value;
			MyHTMLOfflineCacheValue = MyHTMLOfflineCache.Value;
			MyHTMLWebAppValue = MyHTMLWebApp.Value;
			MyHTMLPlayValue = MyHTMLPlay.Value;

			string FileName = null;

			// Puts the dialog into its exporting state before the long call; the matching reset to
			// false runs after the exporter returns, whether it succeeded or failed.
			SetDialogExportState(true);
			Exporters.WebAppExport NewWebApp = new Exporters.WebAppExport();
			NewWebApp.AllowEmbeddedImages = MyHTMLEmbeddedImagesValue;
			NewWebApp.AllowCacheOffline = MyHTMLOfflineCacheValue;
			NewWebApp.AllowWebApp = MyHTMLWebAppValue;
			// Lets pending UI messages run so the state change is shown before the export blocks.
			SystemInformation.DoEvents();

			string OutputFolder = GetOutputFolder(MyMovie);

			// FileName is passed by ref and filled by the exporter; it is opened afterward only
			// when the call returns true.
			if (Exporters.HTMLExporter.ToHtml(this, MyMovie, MyName, OutputFolder, MyHTMLImageFolderValue, MyHTMLImageQualityValue, MyHTMLFrameRateValue, MyHTMLAudioQualityValue, NewWebApp, ref FileName))
			{
				// Settings are saved only after a successful export, so a failed or cancelled run
				// leaves the stored defaults unchanged, apart from the shared folder setting set
				// above.
				SoftwareSettings.SetInteger("HTMLImageQuality", MyHTMLImageQualityValue);
				SoftwareSettings.SetString("HTMLFrameRate", MyHTMLFrameRateValue);
				SoftwareSettings.SetString("HTMLAudioQuality", MyHTMLAudioQualityValue);
				SoftwareSettings.SetString("HTMLImageFolder", MyHTMLImageFolderValue);
				SoftwareSettings.SetBoolean("HTMLWebApp", MyHTMLWebAppValue);
				SoftwareSettings.SetBoolean("HTMLOfflineCache", MyHTMLOfflineCacheValue);
				SoftwareSettings.SetBoolean("HTMLEmbeddedImages", MyHTMLEmbeddedImagesValue);
				SoftwareSettings.SetBoolean("HTMLPlay", MyHTMLPlayValue);

				SoftwareSettings.Save();

				Close();

				// The exported file is handed to Process.Start after the dialog closes, and any
				// launch error is ignored.
				if (MyHTMLPlayValue)
				{
					try
					{
						Process.Start(FileName);
					}
					catch { }
				}

			}
			SetDialogExportState(false);
		}

		/// <summary>
		/// Image sequence export. It follows the same steps as the HTML handler, but also resolves
		/// a frame range and saves the range settings on success.
		/// </summary>
		void MyImageExport_Click(object Value)
		{
			MyImageImageQualityValue = MyImageImageQuality.Value;
			if (!AllowIndividualOutput)
			{
				if (MyOutputValue != MyImageOutput.Value)
				{
					MyOutputValue = MyImageOutput.Value;
					SoftwareSettings.SetString("ExportOutput", MyOutputValue);
				}
			}
			else
			{
				MyMovie.OutputFolder = MyImageOutput.Value;
			}

			UpdateOutputFolders();

			MyImagePlayValue = MyImagePlay.Value;
			MyImageStartFrameValue = MyImageStartFrame.Value;
			MyImageEndFrameValue = MyImageEndFrame.Value;
			MyImageAllValue = MyImageAll.Value;
			string FileName = null;

			// Example: with All on and 120 frames the exporter gets 0 to 120; with All off, the
			// values typed into the start and end controls are passed as they are.
			int StartFrame = MyImageStartFrameValue;
			int EndFrame = MyImageEndFrameValue;
			if (MyImageAllValue)
			{
				StartFrame = 0;
				EndFrame = MyMovie.TotalFrames;
			}

			SetDialogExportState(true);
			SystemInformation.DoEvents();

			string OutputFolder = GetOutputFolder(MyMovie);

			if (Exporters.ImageExporter.ToImage(this, MyMovie, MyName, OutputFolder, MyImageImageQualityValue, StartFrame, EndFrame, ref FileName, false))
			{
				SoftwareSettings.SetInteger("ImageImageQuality", MyImageImageQualityValue);
				SoftwareSettings.SetBoolean("ImagePlay", MyImagePlayValue);

				SoftwareSettings.SetBoolean("ImageAll", MyImageAllValue);
				// The start and end values stored here are the values in the controls, not the
				// whole-movie range used when All is on.
				SoftwareSettings.SetInteger("ImageStartFrame", MyImageStartFrameValue);
				SoftwareSettings.SetInteger("ImageEndFrame", MyImageEndFrameValue);


				SoftwareSettings.Save();

				Close();

				if (MyImagePlayValue)
				{
					try
					{
						Process.Start(FileName);
					}
					catch { }
				}

			}
			SetDialogExportState(false);
		}

		/// <summary>
		/// GIF export, using the same steps and frame-range rule as the image export, through
		/// GIFExporter.ToGIF.
		/// </summary>
		void MyGIFExport_Click(object Value)
		{
			MyGIFImageQualityValue = MyGIFImageQuality.Value;
			if (!AllowIndividualOutput)
			{
				if (MyOutputValue != MyGIFOutput.Value)
				{
					MyOutputValue = MyGIFOutput.Value;
					SoftwareSettings.SetString("ExportOutput", MyOutputValue);
				}
			}
			else
			{
				MyMovie.OutputFolder = MyGIFOutput.Value;
			}
			UpdateOutputFolders();

			MyGIFPlayValue = MyGIFPlay.Value;
			MyGIFStartFrameValue = MyGIFStartFrame.Value;
			MyGIFEndFrameValue = MyGIFEndFrame.Value;
			MyGIFAllValue = MyGIFAll.Value;

			// All overrides the typed range with 0 to the movie's frame count.
			int StartFrame = MyGIFStartFrameValue;
			int EndFrame = MyGIFEndFrameValue;
			if (MyGIFAllValue)
			{
				StartFrame = 0;
				EndFrame = MyMovie.TotalFrames;
			}

			string FileName = null;
			SetDialogExportState(true);
			SystemInformation.DoEvents();

			string OutputFolder = GetOutputFolder(MyMovie);

			if (Exporters.GIFExporter.ToGIF(this, MyMovie, MyName, OutputFolder, MyGIFImageQualityValue, StartFrame, EndFrame, ref FileName, false))
			{
				SoftwareSettings.SetInteger("GIFImageQuality", MyGIFImageQualityValue);
				SoftwareSettings.SetBoolean("GIFPlay", MyGIFPlayValue);

				SoftwareSettings.SetBoolean("GIFAll", MyGIFAllValue);
				SoftwareSettings.SetInteger("GIFStartFrame", MyGIFStartFrameValue);
				SoftwareSettings.SetInteger("GIFEndFrame", MyGIFEndFrameValue);

				SoftwareSettings.Save();

				Close();

				if (MyGIFPlayValue)
				{
					try
					{
						Process.Start(FileName);
					}
					catch { }
				}

			}
			SetDialogExportState(false);
		}

		/// <summary>
		/// AVI export. It follows the image and GIF steps but also commits and saves the frame
		/// rate, which is passed to AVIExporter.ToAVI with the range.
		/// </summary>
		void MyAVIExport_Click(object Value)
		{
			MyAVIImageQualityValue = MyAVIImageQuality.Value;
			MyAVIFrameRateValue = MyAVIFrameRate.Value;
			if (!AllowIndividualOutput)
			{
				if (MyOutputValue != MyAVIOutput.Value)
				{
					MyOutputValue = MyAVIOutput.Value;
					SoftwareSettings.SetString("ExportOutput", MyOutputValue);
				}
			}
			else
			{
				MyMovie.OutputFolder = MyAVIOutput.Value;
			}
			UpdateOutputFolders();
			MyAVIPlayValue = MyAVIPlay.Value;
			MyAVIStartFrameValue = MyAVIStartFrame.Value;
			MyAVIEndFrameValue = MyAVIEndFrame.Value;
			MyAVIAllValue = MyAVIAll.Value;

			// Same range rule as the other handlers: All replaces the typed values with 0 to
			// TotalFrames.
			int StartFrame = MyAVIStartFrameValue;
			int EndFrame = MyAVIEndFrameValue;
			if (MyAVIAllValue)
			{
				StartFrame = 0;
				EndFrame = MyMovie.TotalFrames;
			}

			string FileName = null;
			SetDialogExportState(true);
			SystemInformation.DoEvents();

			string OutputFolder = GetOutputFolder(MyMovie);

			if (Exporters.AVIExporter.ToAVI(this, MyMovie, MyName, OutputFolder, MyAVIImageQualityValue, MyAVIFrameRateValue, StartFrame, EndFrame, ref FileName, false))
			{
				SoftwareSettings.SetInteger("AVIImageQuality", MyAVIImageQualityValue);
				SoftwareSettings.SetInteger("AVIFrameRate", MyAVIFrameRateValue);
				SoftwareSettings.SetBoolean("AVIPlay", MyAVIPlayValue);
				SoftwareSettings.SetBoolean("AVIAll", MyAVIAllValue);
				SoftwareSettings.SetInteger("AVIStartFrame", MyAVIStartFrameValue);
				SoftwareSettings.SetInteger("AVIEndFrame", MyAVIEndFrameValue);

				SoftwareSettings.Save();

				Close();
				if (MyAVIPlayValue)
				{
					try
					{
						Process.Start(FileName);
					}
					catch { }
				}
			}
			SetDialogExportState(false);
		}

		/// <summary>
		/// Arranges the HTML inputs inside the page, offset by one gap from its top left and sized
		/// to the full page size.
		/// </summary>
		void MyHTML_SizeChanged(object sender)
		{
			LMHTML.Arrange(new Rectangle(Art.Gap, Art.Gap, MyHTML.Width, MyHTML.Height));
		}
		void MyImage_SizeChanged(object sender)
		{
			LMImage.Arrange(new Rectangle(Art.Gap, Art.Gap, MyImage.Width, MyImage.Height));
		}
		void MyGIF_SizeChanged(object sender)
		{
			LMGIF.Arrange(new Rectangle(Art.Gap, Art.Gap, MyGIF.Width, MyGIF.Height));
		}
		void MyAVI_SizeChanged(object sender)
		{
			LMAVI.Arrange(new Rectangle(Art.Gap, Art.Gap, MyAVI.Width, MyAVI.Height));
		}

		/// <summary>
		/// Resizes the tab control to the inner bounds before the base resize runs.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			// Rendering is switched off while the tab bounds are set and the base resize runs,
			// then switched back on.
			Rendering = false;
			MyTabs.Bounds = InnerBounds;

			base.OnResize(e);

			Rendering = true;
		}
	}

}
