/*
 * Holds shared static colours, brushes and pens for the custom controls. It also has factories
 * that build a button face and edge for a visual-style push button state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

namespace Uninstall.Utilities
{
	public class ArtColors
	{
		public static Color Highlight = Color.FromArgb(54, 86, 253);
		public static Color Focus = Color.FromArgb(112, 193, 254);

		/// <summary>
		/// White at alpha 100 of 255, drawn as the faint offset copy under button text.
		/// </summary>
		public static Brush GhostBrush = new SolidBrush(Color.FromArgb(100, 255, 255, 255));
		public static Brush FocusBrush = new SolidBrush(Focus);
		public static Brush HighlightBrush = new SolidBrush(Highlight);

		public static Color HighlightText = Color.White;
		public static Brush HighlightTextBrush = Brushes.White;

		public static Brush InputBrush = Brushes.White;
		public static Brush InputTextBrush = Brushes.Black;

		public static Pen HighlightTextPen = Pens.White;
		public static Pen InputEdgePen = new Pen(Color.FromArgb(106, 0, 0, 0));

		public static Brush GetButtonFace(Rectangle Box, PushButtonState State)
		{
			// Gradients run vertically; the hot face adds 180 degrees, so its light and dark ends
			// are swapped relative to Normal.
			float Angle = 90f;

			switch (State)
			{
				case PushButtonState.Normal:
					{
						return new LinearGradientBrush(Box, Art.Adjust(SystemColors.ButtonFace, 25), Art.Adjust(SystemColors.ButtonFace, -25), Angle);
					}
				case PushButtonState.Hot:
					{
						return new LinearGradientBrush(Box, Art.Adjust(Focus, 25), Art.Adjust(Focus, -25), Angle + 180);
					}
				case PushButtonState.Pressed:
					{
						return new SolidBrush(Art.Adjust(SystemColors.ButtonFace, -100));
					}

			}
			// Normal, Hot and Pressed each return a new brush per call; any other state, such as
			// Disabled, returns null.
			return null;
		}

		public static Pen GetButtonEdge(Rectangle Box, PushButtonState State)
		{
			switch (State)
			{
				case PushButtonState.Normal:
					{
						return new Pen(Art.Adjust(SystemColors.ButtonFace, -60));
					}
				case PushButtonState.Hot:
					{
						return new Pen(Art.Adjust(Focus, -60));
					}
				case PushButtonState.Pressed:
					{
						return new Pen(Color.Transparent);
					}
			}
			// The same rule holds for edges: the three handled states get a new pen, and the
			// pressed edge is fully transparent.
			return null;
		}
	}
}
