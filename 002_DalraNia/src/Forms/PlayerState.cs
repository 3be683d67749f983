/*
 * Four player modes; Playing is zero and so the default.
 */
namespace DalraNia.Forms
{
	internal enum PlayerState
	{
		Playing,
		PlayingTimeline,
		Debug,
		WebPage
	}
}
