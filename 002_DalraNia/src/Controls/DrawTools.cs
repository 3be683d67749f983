/*
 * Ten drawing tool modes; Adjust is zero and so the default.
 */
namespace DalraNia.Controls
{
	internal enum DrawTools
	{
		Adjust,
		Draw,
		DrawLine,
		DrawCircle,
		DrawBox,
		MoveShape,
		RotateShape,
		ScaleShape,
		Erase,
		AddPoint
	}
}
