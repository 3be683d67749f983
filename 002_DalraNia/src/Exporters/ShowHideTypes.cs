/*
 * Eight show and hide variants; Normal is zero and so the default.
 */
namespace DalraNia.Exporters
{
	internal enum ShowHideTypes
	{
		 Normal,
		 Shape,
		 Rotate90,
		 VText,
		 Rotate90HasOuterBorder,
		 Rotate90HasOuterBorderVText,
		 Rotate90VText,
		 WebPage
	}
}
