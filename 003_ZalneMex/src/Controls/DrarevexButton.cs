/*
 * Draws a clickable, focusable button by hand. Mouse, Return-key and command-key handlers set a
 * pressed flag and raise Click. Each change of hover, focus, press or language calls Invalidate so
 * that OnRender repaints. OnRender chooses one fill colour in a fixed order (disabled, pressed,
 * focused, hovered, default) and then centres the localized text.
 */
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls {
	public class DrarevexButton : RenderControl {
		private static RenderPen MyBorder = new RenderPen(RenderColors.White, 2.0f);

		public event VObject Click;

		private bool MyPressed;
		private bool MyOver;
		private LangText MyText;

		public DrarevexButton() {
			this.Selectable = true;
			this.Cursor = RenderCursor.Hand;
			this.IsSolid = true;

			DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
		}

		public override void OnMouseEnter() {
			MyOver = true;
			this.Invalidate();
		}
		public override void OnMouseLeave() {
			MyOver = false;
			this.Invalidate();
		}

		/// <summary>
		/// Re-reads the text for the new language, then repaints.
		/// </summary>
		void DalreTo_OnLanguageChanged() {
			MyText.Refresh();
			this.Invalidate();
		}

		public LangText Text {
			get {
				return MyText;
			}
			set {
				MyText = value;
			}
		}

		protected override void OnGotFocus() {
			this.Invalidate();
		}

		protected override void OnLostFocus() {
			this.Invalidate();
		}

		public override void OnKeyDown(RenderKeyEvent e) {
			if (e.Key.IsReturn) {
				Pressed = true;
				this.Invalidate();
			}
			else {
				base.OnKeyDown(e);
			}
		}

		/// <summary>
		/// A Return release ends the press that OnKeyDown began and raises Click. Other key
		/// releases are not passed to the base class here.
		/// </summary>
		public override void OnKeyUp(RenderKeyEvent e) {
			if (e.Key.IsReturn) {
				Pressed = false;
				if (Click != null) {
					Click(this);
				}
				this.Invalidate();
			}
		}

		public override void OnMouseDown(RenderMouseEvent e) {
			Pressed = true;
			this.Focus();
			this.Invalidate();
		}

		/// <summary>
		/// The press always clears on release, but Click is raised only if the pointer is still
		/// inside the control, so dragging off before releasing cancels the click.
		/// </summary>
		public override void OnMouseUp(RenderMouseEvent e) {
			Pressed = false;
			this.Invalidate();

			if (new Rectangle(0, 0, Width, Height).Contains(e.Location)) {
				if (Click != null) {
					Click(this);
				}
			}
		}

		/// <summary>
		/// Return as a command key raises Click and returns true to mark the key as handled. Other
		/// keys fall through to the base class.
		/// </summary>
		public override bool ProcessCmdKey(ShortcutKey keyData) {
			if (keyData.IsReturn) {
				if (Click != null) {
					Click(this);
				}
				return true;
			}
			else {
				return base.ProcessCmdKey(keyData);
			}
		}

		private bool Pressed {
			get {
				return MyPressed;
			}
			set {
				MyPressed = value;
			}
		}

		public override void OnRender(RenderEvent e) {
			var r = new Rectangle(0, 0, Width, Height);
			int cx = 2;

			// The text box is inset 2 pixels on the left and top and 4 pixels on the right and
			// bottom. For example, a 100x30 button gives a box at (2,2) that is 94x24.
			var rc = new Rectangle(cx, cx, r.Width - cx - cx - 2, r.Height - cx - cx - 2);


			RenderBrush brush = RenderBrush.White;

			// A disabled button gets a shadow fill, no border and red text. An enabled one uses
			// white text.
			if (!Enabled) {
				e.Graphics.FillFlatRectangle(ArtColors.ShadowBrush, r);

				brush = IconColors.RedBrush;
			}
			else {
				if (Pressed) {
					e.Graphics.FillFlatRectangle(IconColors.DarkBlueBrush, r);
				}
				else if (Focused) {
					e.Graphics.FillFlatRectangle(IconColors.BlueBrush, r);
				}
				else if (MyOver) {
					e.Graphics.FillFlatRectangle(IconColors.LightRedBrush, r);
				}
				else {
					e.Graphics.FillFlatRectangle(IconColors.RedBrush, r);
				}

				e.Graphics.DrawRectangle(MyBorder, r);
			}

			if (!string.IsNullOrEmpty(Text)) { 
				Art.DrawBoldTextInCenter(e.Graphics, Text, Art.TextHeight, brush, rc);
			}
		}
	}
}
