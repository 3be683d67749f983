/*
 * Two public enums; LinkOnlyFileTypes lacks Embedded, so its External is 1 while
 * LinkFileTypes.External is 2.
 */
namespace DalraNia.Animation
{
	public enum LinkFileTypes
	{
		None,
		Embedded,
		External
	}

	public enum LinkOnlyFileTypes
	{
		None,
		External
	}
}
