/*
 * Six stamp edge styles; None is zero and so the default.
 */
namespace DalraNia.Animation
{
	internal enum StampEdges
	{
		None,
		Triangle,
		Box,
		InsideCircle,
		OutsideCircle,
		Wave
	}
}
