/*
 * Holds the export settings for one image, together with a running average of its sizes.
 */
using DalraNia.Animation;

namespace DalraNia.Exporters
{
	/// <summary>
	/// Summary description for ExporterImageDetails.
	/// </summary>
	internal class ExporterImageDetails
	{
		public ExporterImageDetails()
		{
		}

		public double MaxZoom;

		public double MaxZoomX;

		public double MaxZoomY;
		
		int TotalAve;

		public double AveWidth;

		public double AveHeight;

		/// <summary>
		/// Rebuilds the total from the old mean and count, so widths of 100 and then 200 give means
		/// of 100 and then 150.
		/// </summary>
		public void AddAverageSize(double NewWidth, double NewHeight)
		{
			double TempWidth = AveWidth * TotalAve + NewWidth;
			double TempHeight = AveHeight * TotalAve + NewHeight;
			TotalAve += 1;
			AveWidth = TempWidth / TotalAve;
			AveHeight = TempHeight / TotalAve;
		}

		public double AveRatio
		{
			get
			{
				// With no height recorded, the ratio falls back to 1.0 instead of dividing by
				// zero.
				if (AveHeight == 0.0)
					return 1.0;
				else
					return AveWidth / AveHeight;
			}
		}

		public bool HasRotate;

		public bool HasMouseOver;

		public bool HasOpacity;

		public bool Loader;

		public bool Preload = true;

		public int ImageQuality = 100;

		public LibraryItemTypes ItemType;

		public bool IsShape;

		public bool BackgroundImage;

		public ImageExport ImageExport;
	}
}
