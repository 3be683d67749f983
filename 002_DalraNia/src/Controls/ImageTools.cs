/*
 * Nine image editing tools; Crop is zero and so the default.
 */
namespace DalraNia.Controls
{
	internal enum ImageTools
	{
		Crop,
		Cutout,
		ColorDropper,
		Draw,
		DrawLine, 
		DrawCircle, 
		DrawBox,
		Erase,
		FloodFill
	}
}
