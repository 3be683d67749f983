/*
 * Scale modes that ISceneHolder.Scale returns; the last three rows repeat the same eight positions
 * as plain, Fill and Fit variants.
 */
namespace DalraNia.Animation
{
	internal enum MovieScale
	{
		None,
		Center,
		Fill,
		Fit,
		Stretch,
		HorizontalDocument,
		VerticalDocument,
		TopLeft, Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left,
		FillTopLeft, FillTop, FillTopRight, FillRight, FillBottomRight, FillBottom, FillBottomLeft, FillLeft,
		FitTopLeft, FitTop, FitTopRight, FitRight, FitBottomRight, FitBottom, FitBottomLeft, FitLeft
}
}
