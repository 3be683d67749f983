/*
 * Nine alignment positions, listed row by row from top-left to bottom-right.
 */
namespace DalraNia.Animation
{
	internal enum IconAligns
	{
		TopLeft, 
		Top,
		TopRight, 
		Left, 
		Center, 
		Right,
		BottomLeft, 
		Bottom,
		BottomRight 
	}
}
