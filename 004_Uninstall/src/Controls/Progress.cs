/*
 * Draws a rounded horizontal bar whose green fill grows with Value between Min and Max. Setting
 * Value clamps it and repaints only when it changes. OnPaint turns the value into a fraction of
 * the inner box width.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Uninstall.Utilities;

namespace Uninstall.Controls
{
	public class Progress : Control
	{
		public Progress()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			BackColor = Color.Transparent;

			Height = 30;
		}

		private string MyId;
		private int MyValue = 0;
		private int MyMin = 0;
		private bool MyIsPercent = true;
		private int MyMax = 100;

		public bool IsPercent
		{
			get { return MyIsPercent; }
			set { MyIsPercent = value; }
		}
		public int Min
		{
			get { return MyMin; }
			set { MyMin = value; }
		}
		public int Max
		{
			get { return MyMax; }
			set { MyMax = value; }
		}
		public int Value
		{
			get { return MyValue; }
			set
			{
				// Out-of-range values are clamped, not rejected: with Min 0 and Max 3, setting 5
				// stores 3. Changing Min or Max later leaves the stored value as it is.
				if (value < Min)
					value = Min;
				if (value > Max)
					value = Max;
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
				}
			}
		}
		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Art.Smooth(e.Graphics);

			// A quarter of the height is kept free above and below the box. At Height 30, Padding
			// is 7 and the box is 15 pixels tall, starting at y 7.
			int Padding = (int)(Height * 0.25);
			Rectangle Box = new Rectangle(0, Padding, Width - 1, Height - 1 - Padding - Padding);

			double Percent = ((float)MyValue - (float)Min) / ((float)Max - (float)Min);
			// With Value 1 of Max 3 and a box 463 wide, the fill is round(463 × 0.333) = 154
			// pixels.
			int PercentWidth = (int)Math.Round(Box.Width * Percent);

			if (Enabled)
			{
				Art.FillRoundRectangle(e.Graphics, ArtColors.InputBrush, Box, 0.5f);
				Art.FillRoundRectangle(e.Graphics, Brushes.LawnGreen, new Rectangle(Box.Left, Box.Top, PercentWidth, Box.Height), 0.5f);
				Art.FillRoundCutout(e.Graphics, Art.ShadowBrush, Box, 0.5f);
				Art.DrawRoundRectangle(e.Graphics, ArtColors.InputEdgePen, Box, 0.5f);
			}
		}
	}
}
