/*
 * Four ways to scale an image in a viewer; Center is zero.
 */
namespace DalraNia.Animation
{
	internal enum ImageViewScale
	{
		Center,
		Fill,
		Fit,
		Stretch
	}
}
