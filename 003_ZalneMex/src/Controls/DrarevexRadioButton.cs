/*
 * Draws a focusable round radio indicator. A mouse press or Return checks it and raises Click, but
 * only when it was unchecked, so a press never unchecks it. Unchecking is done by setting Checked
 * from outside, and the setter repaints only when the value changes.
 */
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls {
	public class DrarevexRadioButton : RenderControl {
		private static RenderPen MyBorder = new RenderPen(RenderColors.White, 2.0f);

		public event VObject Click;

		private bool MyPressed;
		private bool MyOver;

		public DrarevexRadioButton() {
			this.Selectable = true;
			this.Cursor = RenderCursor.Hand;
		}

		public override void OnMouseEnter() {
			MyOver = true;
			this.Invalidate();
		}
		public override void OnMouseLeave() {
			MyOver = false;
			this.Invalidate();
		}

		protected override void OnGotFocus() {
			this.Invalidate();
		}

		protected override void OnLostFocus() {
			this.Invalidate();
		}

		public override void OnKeyDown(RenderKeyEvent e) {
			if (e.Key.IsReturn) {
				// Return on a control that is already checked does nothing and does not raise
				// Click.
				if (!Checked) {
					Checked = !Checked;

					if (Click != null) {
						Click(this);
					}
				}
			}
			else {
				base.OnKeyDown(e);
			}
		}

		public override void OnMouseDown(RenderMouseEvent e) {
			if (!Checked) {
				Checked = !Checked;
				if (Click != null) {
					Click(this);
				}
			}
			this.Focus();
		}

		public bool Checked {
			get {
				return MyPressed;
			}
			set {
				if (MyPressed != value) {
					MyPressed = value;
					this.Invalidate();
				}
			}
		}

		public override void OnRender(RenderEvent e) {
			// The circle's diameter comes from Height alone, whatever the Width.
			int cx = Height;

			var r = new Rectangle(0, 0, cx, cx);

			// A disabled control shows only the shadow circle, with no border and no dot, even
			// when checked.
			if (!Enabled) {
				e.Graphics.FillEllipse(ArtColors.ShadowBrush, r);
			}
			else {
				if (Focused) {
					e.Graphics.FillEllipse(IconColors.BlueBrush, r);
				}
				else if (MyOver) {
					e.Graphics.FillEllipse(IconColors.LightRedBrush, r);
				}
				else {
					e.Graphics.FillEllipse(IconColors.RedBrush, r);
				}

				e.Graphics.DrawEllipse(MyBorder, r);

				// The dot is inset 4 pixels on each side. For example, a Height of 20 gives a
				// 12-pixel dot at (4,4).
				if (this.Checked) {
					e.Graphics.FillEllipse(RenderBrush.White, r.Left + 4, r.Top + 4, r.Width - 8, r.Height - 8);
				}
			}
		}
	}
}
