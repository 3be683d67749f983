/*
 * Three icon kinds; None is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum IconTypes
	{
		None,
		Image,
		Symbol
	}
}
