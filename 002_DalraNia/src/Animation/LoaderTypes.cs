/*
 * Four loader kinds; None is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum LoaderTypes
	{
		None,
		Blank,
		Basic,
		Custom
	}
}
