/*
 * Enumerates four fill kinds; Solid, not None, is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum FillTypes
	{
		Solid,
		None,
		Gradient,
		RadialGradient
	}
}
