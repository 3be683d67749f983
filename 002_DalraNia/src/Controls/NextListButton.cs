/*
 * Draws a paging button with a left or right triangle above a page-number label, and raises Click
 * on a completed mouse or Return-key press. Hover, focus and pressed state change only the frame
 * and the brush, and each change invalidates the button for a redraw.
 */
using System.Drawing;
using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls {
	public class NextListButton : RenderControl {
		public event VObject Click;
		private bool MyForwards = true,MyPressed,MyOver;
		private int MyPage = 1;

		/// <summary>
		/// NewPage is used only for the label, and NewForwards picks the arrow direction.
		/// </summary>
		public NextListButton(int NewPage, bool NewForwards) {
			MyForwards = NewForwards;
			MyPage = NewPage;
			Selectable = true;
			Cursor = RenderCursor.Hand;
		}

		protected override void OnGotFocus() {
			Invalidate();
		}

		protected override void OnLostFocus() {
			Invalidate();
		}

		public override void OnMouseEnter() {
			MyOver = true;
			Invalidate();
		}
		public override void OnMouseLeave() {
			MyOver = false;
			Invalidate();
		}
		public override void OnMouseDown(RenderMouseEvent e) {
			Pressed = true;
			Invalidate();
		}
		public override void OnMouseUp(RenderMouseEvent e) {
			Pressed = false;
			Invalidate();
			// Click fires only for a release inside the bounds, so dragging off the button cancels
			// it.
			if(new Rectangle(0, 0, Width, Height).Contains(e.Location) && Click != null) { Click(this); }
		}

		private bool Pressed {
			get { return MyPressed; }
			set { MyPressed = value; }
		}
		public override void OnKeyDown(RenderKeyEvent e) {
			if(e.Key.IsReturn) {
				Pressed = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}
		public override void OnKeyUp(RenderKeyEvent e) {
			if(e.Key.IsReturn) {
				Pressed = false;
				if(Click != null) { Click(this); }
				Invalidate();
			}
		}

		public override void OnRender(RenderEvent e) {
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			RectangleF trect = new RectangleF(2, 2, Width - 4 - Art.ShadowOffset, Height - 4 - Art.ShadowOffset);
			if(Enabled) {
				if(Pressed) {
					Art.DrawButton(e.Graphics, rect, PushButtonState.Pressed);
				} else if(Focused) {
					Art.DrawButton(e.Graphics, rect, PushButtonState.Hot);
				} else if(MyOver) {
					Art.DrawButton(e.Graphics, rect, PushButtonState.Normal);
				}
			}
			// The inner area is split 75/25, with the label strip at the bottom and the arrow area
			// above it.
			Rectangle rect1 = new Rectangle((int)trect.Left, (int)(trect.Top + (trect.Height * 0.75)), (int)trect.Width, (int)(trect.Height * 0.25));//Page No. etc
			Rectangle rect2 = new Rectangle((int)trect.Left, (int)trect.Top, (int)trect.Width, (int)(trect.Height * 0.75));
			// The arrow takes the centred half of the upper area. For a 100x75 area, the arrow is
			// 50 wide and 37 high and is offset 25 and 18 pixels, with fractions truncated.
			rect2 = new Rectangle(rect2.Left + (int)(rect2.Width * 0.25), rect2.Top + (int)(rect2.Height * 0.25), (int)(rect2.Width * 0.5), (int)(rect2.Height * 0.5));
			if(MyForwards) {
				e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, Pressed, !Enabled), ArtSymbols.Get(Symbols.TriangleRight, rect2));
			} else {
				e.Graphics.FillPath(ArtColors.GetTextBrush(MyOver || Focused, Pressed, !Enabled), ArtSymbols.Get(Symbols.TriangleLeft, rect2));
			}
			// The label is the "PageNumber" language entry, formatted with the page number.
			Art.DrawTextInCenter(e.Graphics, Lang.Get("PageNumber", MyPage), Art.TextHeight, ArtColors.GetTextBrush(MyOver || Focused, Pressed, !Enabled), rect1);
		}

	}
}
