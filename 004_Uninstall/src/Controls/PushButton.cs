/*
 * Owner-drawn button that paints its own face through Art.DrawButton and raises its own Click
 * event with the sender. In normal mode it shows pressed while the mouse or Return key is down,
 * and it fires on release. With Hold set it acts as a toggle, flipping HoldValue and firing as
 * soon as the mouse goes down. Hover and focus choose the hot look, and the caption is a LangText
 * that is refreshed when the language changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Uninstall.Languages;
using Uninstall.Utilities;

namespace Uninstall.Controls
{
	public class PushButton : Control
	{
		public event VObject Click;

		public PushButton()
		{
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			BackColor = Color.Transparent;

			Cursor = Cursors.Hand;

			// When the language changes, MyText.Refresh re-reads the caption so the text follows
			// the current language.
			DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			MyOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			MyOver = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		private void DalreTo_OnLanguageChanged()
		{
			MyText.Refresh();
			Invalidate();
		}

		private void Lang_OnChanged()
		{
		}

		private string MyTextValue;
		private bool MyPressed;
		private string MyId;
		private bool MyHold = false;
		private bool MyHoldValue = false;
		private bool MyOver = false;
		private LangText MyText;

		public LangText Text
		{
			get { return MyText; }
			set
			{
				if ((string)value != MyTextValue)
				{
					MyText = value;
					Invalidate();
				}
			}
		}
		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}
		public bool HoldValue
		{
			get { return MyHoldValue; }
			set
			{
				// Clearing the held state also releases the pressed look; setting it to true
				// leaves Pressed untouched.
				MyHoldValue = value;
				if (value == false)
					MyPressed = false;
			}
		}
		public bool Hold
		{
			get { return MyHold; }
			set { MyHold = value; }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				Pressed = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// On the keyboard path with Hold set, Return toggles HoldValue through its setter,
				// which clears Pressed when the toggle turns off. Click fires on key up in both
				// modes.
				if (Hold == false)
					Pressed = false;
				else
					HoldValue = !HoldValue;

				if (Click != null)
					Click(this);

				Invalidate();
			}
			base.OnKeyUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (Hold == false)
			{
				Pressed = true;
			}
			else
			{
				// This writes the field directly, so the setter's Pressed reset is skipped.
				// Pressed only turns on here and is cleared in OnMouseUp when HoldValue ended up
				// false.
				MyHoldValue = !HoldValue;
				if (HoldValue == true)
					Pressed = true;
			}

			Focus();
			Invalidate();

			// Toggle buttons fire on mouse down, and OnMouseUp only fires Click when Hold is off,
			// so a toggle click is raised once.
			if (Hold)
			{
				if (Click != null)
					Click(this);

				OnClick(null);
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (Hold == false || HoldValue == false)
				Pressed = false;
			Invalidate();

			if (Hold == false)
			{
				if (Click != null)
					Click(this);
			}
		}

		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Art.Smooth(e.Graphics);

			// Draw Background.
			Rectangle Box = new Rectangle(0, 0, Width, Height);
			Rectangle TextArea = new Rectangle();
			{
				int Gap = 3;
				// The outline is inset by 3 pixels, and the text band is 80% of its height,
				// starting 10% down. At Height 40 the outline is 34 tall, so TextArea starts at y
				// 6 and is 27 tall.
				Rectangle Outline = new Rectangle(Gap, Gap, Box.Width - Gap - Gap, Box.Height - Gap - Gap);
				TextArea = new Rectangle(Outline.Left, Outline.Top + (int)Math.Round((Outline.Height * 0.1f)), Outline.Width, (int)Math.Round(Outline.Height * 0.8f));
			}

			if (Enabled == false)
			{
				Art.DrawButton(e.Graphics, Box, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
			}
			else
			{
				if (Pressed == true)
					Art.DrawButton(e.Graphics, Box, System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
				else
				{
					if (Focused || MyOver)
						Art.DrawButton(e.Graphics, Box, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
					else
						Art.DrawButton(e.Graphics, Box, System.Windows.Forms.VisualStyles.PushButtonState.Normal);
				}
			}

			// Draw Text.
			if (string.IsNullOrEmpty((string)Text) == false)
			{
				if (Enabled == true)
				{
					// A translucent copy one pixel down and right is drawn first, which gives the
					// caption a raised edge.
					Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Art.TextHeight, ArtColors.GhostBrush, new Rectangle(TextArea.Left + 1, TextArea.Top + 1, TextArea.Width, TextArea.Height));
					if (Pressed == true)
						Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Art.TextHeight, ArtColors.HighlightTextBrush, TextArea);
					else
						Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Art.TextHeight, SystemBrushes.ControlText, TextArea);
				}
				else
					Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Art.TextHeight, Art.ShadowBrush, TextArea);
			}
		}
	}
}
