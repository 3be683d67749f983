/*
 * Two viewer states; Waiting is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum ImageViewState
	{
		Waiting,
		Transition
	}
}
