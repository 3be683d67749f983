/*
 * ShapeElement reports only its kind, one of the four ShapeElementTypes values.
 */
using System;

namespace DalraNia.Animation
{
	internal interface ShapeElement
	{
		ShapeElementTypes Type { get;}
	}

	internal enum ShapeElementTypes
	{
		Line,
		Arc,
		Close,
		Start
	}
}
