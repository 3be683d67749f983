/*
 * Four rotation direction choices; Shortest is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum RotationDirection
	{
		Shortest,
		Clockwise,
		AntiClockwise,
		Longest
	}
}
