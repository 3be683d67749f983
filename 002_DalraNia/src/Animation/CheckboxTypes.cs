/*
 * Enumerates seven checkbox drawing styles, numbered from zero in declaration order.
 */
namespace DalraNia.Animation
{
	internal enum CheckboxTypes
	{
		Tick,
		TickAndCross,
		Cross,
		Circle,
		Square,
		CircleSlide,
		SquareSlide
	}
}
