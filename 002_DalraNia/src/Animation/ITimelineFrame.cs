/*
 * Contract for one timeline frame of a parent Sprite: its time, position, zoom, skew easings,
 * angle, opacity and visibility flags. IsVisibleAt tests a movie time, FindHolder reaches the
 * owning ISceneHolder, and ToXml serialises the frame.
 */
using ZalneMex.CustomValues;

namespace DalraNia.Animation
{
	internal interface ITimelineFrame
	{
		int Time { get; set; }
		Sprite Parent { get; }
		bool IsScript { get;}
		Degrees Angle { get; set; }
		Degrees ActualAngle { get; }
		bool Hidden { get; }
		bool Locked { get; }
		bool Transition { get; set; }
		bool Visible { get; set; }
		bool UseTimeline { get; set; }
		double X { get; set; }
		double Y { get; set; }
		double ZoomX { get; set; }
		double ZoomY { get; set; }
		Easing SkewX { get; set; }
		Easing SkewY { get; set; }
		Percent Opacity { get; set; }
		CenterBound CenterBounds { get; set; }
		ISceneHolder FindHolder { get; }
		bool IsVisibleAt(double MovieTime);
		string ToXml();
	}
}
