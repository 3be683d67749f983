/*
 * Contract for objects advanced by a time change, restarted by Reset, and given Sprite states.
 */
namespace DalraNia.Animation
{
	internal interface IAnimatedObject
	{
		void Update(double TimeChange);
		void Reset();
		void AddState(Sprite S);
	}
}
