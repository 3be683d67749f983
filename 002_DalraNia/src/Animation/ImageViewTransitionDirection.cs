/*
 * Four transition directions; LeftToRight is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum ImageViewTransitionDirection
	{
		LeftToRight,
		RightToLeft,
		TopToBottom,
		BottomToTop
	}
	
}
