/*
 * Four grid arrangement modes; Vertical is zero and so the default value.
 */
namespace DalraNia.Animation
{
	internal enum GridArrangeTypes
	{
		Vertical,
		Horizontal,
		VerticalScroll,
		HorizontalScroll
	}
}
