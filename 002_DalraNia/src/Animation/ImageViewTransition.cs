/*
 * Four viewer transition kinds; None is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum ImageViewTransition
	{
		None,
		Slide,
		SlideOver,
		Fade
	}
}
