/*
 * Four cut drawing modes whose names also appear in ImageTools.
 */
namespace DalraNia.Controls
{
	internal enum ImageCuts
	{
		Draw,
		DrawLine, 
		DrawBox, 
		DrawCircle
	}
}
