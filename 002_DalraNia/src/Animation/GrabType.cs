namespace DalraNia.Animation
{
	/// <summary>
	/// Names the grab points on an item; None is zero and so the default value.
	/// </summary>
	internal enum GrabType
	{
		None,
		Over,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		BottomLeft,
		Left,
		Rotate,
		StartLine,
		EndLine
	}
}
