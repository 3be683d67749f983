/*
 * Draws a horizontal bar that shows where Value sits between Min and Max, as a green fill over a
 * shadow background. The Value setter clamps into range and repaints only on a real change.
 */
using System.Drawing;

using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls {
	public class DrarevexProgress : RenderControl {
		private int MyValue;
		private int MyMin;
		private int MyMax = 100;

		public DrarevexProgress() {
		}

		public int Min {
			get {
				return MyMin;
			}
			set {
				MyMin = value;
			}
		}
		public int Max {
			get {
				return MyMax;
			}
			set {
				MyMax = value;
			}
		}
		public int Value {
			get {
				return MyValue;
			}
			set {
				// Min is checked before Max, so if Min is above Max the value ends up as Max.
				// Setting Min or Max does not re-clamp or repaint.
				if (value < Min) {
					value = Min;
				}
				if (value > Max) {
					value = Max;
				}

				if (MyValue != value) {
					MyValue = value;
					this.Invalidate();
				}
			}
		}

		public override void OnRender(RenderEvent e) {
			var rc = new Rectangle(0, 0, Width - 1, Height - 1);

			// For example, Min 0, Max 200 and Value 50 give 0.25. A width of 101 makes rc.Width
			// 100, so the green part is 25 pixels wide.
			double val = ((float)MyValue - (float)Min) / ((float)Max - (float)Min);
			int cx = Tools.RoundDouble(rc.Width * val);

			e.Graphics.FillFlatRectangle(ArtColors.ShadowBrush, rc);
			e.Graphics.FillFlatRectangle(IconColors.GreenBrush, new Rectangle(rc.Left, rc.Top, cx, rc.Height));
		}
	}
}
