/*
 * ISVGObject is an SVG node with an id, a kind, a style and a parent. It renders to a canvas or
 * converts into DrawingData at a quality.
 */
using DalraNia.Exporters;
using DalraNia.VectorDrawing;
using ZalneMex.Render;
using System;

namespace DalraNia.SVG
{
	internal enum SVGObjectTypes
	{
		Group,Path,Defs,Use,
		LinearGradient,RadialGradient
	}

	internal interface ISVGObject
	{
		string Id { get;}
		SVGObjectTypes Type { get; }
		SVGStyle Style { get; }
		void Render(RenderGraphics Canvas);
		void Convert(DrawingData Data, ConvertState State, int Quality);
		ISVGObject Parent { get;}
	}
}
