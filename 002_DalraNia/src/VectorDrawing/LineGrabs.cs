/*
 * Parts of a line that IDrawingShape.Contains reports; None is zero.
 */
namespace DalraNia.VectorDrawing
{
	internal enum LineGrabs
	{
		None,
		A,
		B,
		Line,
		Fill
	}
}
