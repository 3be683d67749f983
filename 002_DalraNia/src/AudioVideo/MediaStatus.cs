/*
 * Four media states; None is zero and so the default.
 */
namespace DalraNia.AudioVideo
{
	internal enum MediaStatus
	{
		None,
		Stopped,	
		Paused,		
		Running		
	}
}
