/*
 * Contract for a vector shape made of DrawingLine segments read by index up to Count. Lines are
 * added as objects or as point pairs, and SetA and SetB replace an endpoint by index. A shape can
 * close, clean, scale, duplicate, report its bounds and serialise to XML, and Contains tests a
 * point, returning an int and setting an out LineGrabs.
 */
using System;
using System.Drawing;
using DalraNia.SVG;
using ZalneMex.Render;

namespace DalraNia.VectorDrawing
{
	internal interface IDrawingShape
	{
		bool IsClosed { get;}
		int Count { get;}
		DrawingLine this[int Index] { get;}
		IDrawingShape Duplicate();
		RectangleF GetBounds();
		bool Match(IDrawingShape Shape);
		void Clean();
		void LightClean(int Quality);
		void Scale(double ScaleX,double ScaleY);
		void Close();
		void SetA(int Index,PointF NewPoint);
		void SetB(int Index,PointF NewPoint);
		Point Move { get; set; }
		Size ScalePoints { get; set; }
		float Rotate { get; set; }
		bool FlipV { get; set; }
		bool FlipH { get; set; }
		void Remove(int Index);
		void AddPointToLine(int Index);
		int Contains(int X,int Y,out LineGrabs Grab);
		void Add(DrawingLine NewLine);
		void Add(Point NewA,Point NewB);
		string ToXml();
	}
}
