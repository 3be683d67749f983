/*
 * Three text effects; None is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum TextEffects
	{
		None,
		Shadow,
		Cutout
	}
}
