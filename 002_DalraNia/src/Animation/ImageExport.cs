/*
 * Six image export formats; ImageExportAuto is zero and so the default.
 */
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
	internal enum ImageExport
	{
		ImageExportAuto,
		ImageExportPNG32,
		ImageExportPNG24,
		ImageExportPNG8,
		ImageExportSafePNG8,
		ImageExportJPEG
	}
}
