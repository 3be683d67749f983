/*
 * Lists path element kinds and declares ISVGElement, which reports one kind plus a Relative flag.
 */
namespace DalraNia.SVG
{
	internal enum SVGElementTypes 
	{
		Close,
		Move,
		Line,
		Arc,
		Curve,
		QCurve,
		VLine,
		HLine
	}

	internal interface ISVGElement
	{
		SVGElementTypes Type { get; }
		bool Relative { get; }
	}
}
