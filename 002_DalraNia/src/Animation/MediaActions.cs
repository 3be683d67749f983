/*
 * Four media commands; Play is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum MediaActions
	{
		Play,
		Pause,
		Restart,
		Stop
	}
}
