/*
 * Draws and drives a horizontal slider for a signed value, -100..100 by default, with the current
 * value printed in a left text column. Value clamps to Min..Max and raises OnChanged only on a
 * change; mouse presses and drags, arrow keys and named shortcuts all write through that setter
 * and then repaint. The track is filled between the zero mark and the knob, yellow below zero and
 * green otherwise.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Menus;
using ZalneMex.Utilities;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace ZalneMex.Controls
{
	public class SlideDirPlus : RenderControl, IKeyControl
	{
		private VObject de;
		public event VObject OnChanged
		{
			add { VObject d = de;
				VObject comparand;
				// Same retrying lock-free add and remove as the other events.
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Combine(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref de, value2, comparand); } while ((object)d != (object)comparand); }
			remove { VObject d = de;
				VObject comparand;
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Remove(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref de, value2, comparand); } while ((object)d != (object)comparand); }
		}

		private bool MyPressed = false;
		private string MyId;
		private bool MyOver;
		private int MyMin = -100;
		private int MyMax = 100;
		private bool MyIsPercent = false;

		public SlideDirPlus()
		{
			Selectable = true;
			Cursor = RenderCursor.Hand;
		}

		public bool IsPercent
		{
			get { return MyIsPercent; }
			set { MyIsPercent = value; }
		}

		public int Min
		{
			get { return MyMin; }
			// The Min and Max setters don't re-clamp the stored value.
			set { MyMin = value; }
		}

		public int Max
		{
			get { return MyMax; }
			set { MyMax = value; }
		}

		private int MyValue = 0;
		public int Value
		{
			get { return MyValue; }
			set
			{
				if (value < Min) value = Min;
				if (value > Max) value = Max;
				if (MyValue != value)
				{
					MyValue = value;
					// The setter doesn't repaint; each caller here calls Invalidate itself.
					if (de != null) de(this);
				}
			}
		}

		public string Id
		{
			get { return MyId; }
			set { MyId = value; }
		}

		protected override void OnGotFocus()
		{
			Invalidate();
		}

		protected override void OnLostFocus()
		{
			Invalidate();
		}

		public override void OnMouseEnter()
		{
			MyOver = true;
			Invalidate();
		}

		public override void OnMouseLeave()
		{
			MyOver = false;
			Invalidate();
		}

		public override void OnMouseDown(RenderMouseEvent e)
		{
			int Padding = (int)(Height * 0.75);
			int T = (int)(Art.TextHeight * 2.5);
			// Maps x across the area right of the text column T (2.5 text heights), trimming half
			// of Padding (three quarters of Height) at the left. With Width 300, Height 20 and
			// TextHeight 12, T is 30 and Padding 15; x 165 gives (165-30-7)/(300-15-30) = 128/255,
			// about 0.502, and times 200 that is about 100, so Value = -100 + 100 = 0.
			Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - T - Padding / 2) / (float)(Width - Padding - T)));
			Pressed = true;
			Focus();
			Invalidate();
		}

		public override void OnMouseMove(RenderMouseEvent e)
		{
			if (Pressed)
			{
				int Padding = (int)(Height * 0.75);
				int T = (int)(Art.TextHeight * 2.5);
				Value = Min + Tools.RoundDouble((Max - Min) * ((float)(e.X - T - Padding / 2) / (float)(Width - Padding - T)));
				Invalidate();
			}
		}

		public override void OnMouseUp(RenderMouseEvent e)
		{
			// Release ends dragging wherever the pointer is.
			Pressed = false;
			Invalidate();
		}

		public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
		{
			// IsLeft is tested before IsShiftLeft, so a key reporting both would take the 1-step
			// branch.
			if (keyData.IsLeft)
			{
				Value = Value - 1;
				Invalidate();
				return true;
			}
			if (keyData.IsRight)
			{
				Value = Value + 1;
				Invalidate();
				return true;
			}
			if (keyData.IsShiftLeft)
			{
				Value = Value - 5;
				Invalidate();
				return true;
			}
			if (keyData.IsShiftRight)
			{
				Value = Value + 5;
				Invalidate();
				return true;
			}
			if (keyData.IsHome)
			{
				Value = Min;
				Invalidate();
				return true;
			}
			if (keyData.IsEnd)
			{
				Value = Max;
				Invalidate();
				return true;
			}
			return false;
		}

		public KeyControlTypes AllowedKeyTypes
		{
			get
			{
				return KeyControlTypes.Move;
			}
		}

		public bool RunShortcut(string NewId)
		{
			// Home and End have no named shortcut here; only ProcessCmdKey handles them.
			switch (NewId)
			{
				case "MoveLeft":
					Value = Value - 1;
					Invalidate();
					return true;
				case "MoveRight":
					Value = Value + 1;
					Invalidate();
					return true;
				case "MoveFastLeft":
					Value = Value - 5;
					Invalidate();
					return true;
				case "MoveFastRight":
					Value = Value + 5;
					Invalidate();
					return true;
			}
			return false;
		}

		private bool Pressed
		{
			get { return MyPressed; }
			set { MyPressed = value; }
		}

		public override void OnRender(RenderEvent e)
		{
			string Append = null;
			if (IsPercent)
			{
				Append = "%";
			}
			int T = (int)(Art.TextHeight * 2.5);
			// Here Padding is the track's vertical inset, not the horizontal margin used in the
			// mouse mapping.
			int Padding = (int)(Height * 0.33);
			Rectangle R = new Rectangle(T, Padding, Width - 1 - T, Height - 1 - Padding - Padding);
			int Size = (int)(Height * 0.75);
			double NowOne = 0, NowTwo = 0;
			// With an empty or inverted range both fractions stay 0, which avoids division by zero
			// and puts the knob and zero mark at the left end.
			if (Max > Min)
			{
				NowOne = ((float)MyValue - (float)Min) / ((float)Max - (float)Min);
				NowTwo = (0 - (float)Min) / ((float)Max - (float)Min);
			}
			// Knob centre and zero mark in pixels from R.Left; the track is inset by half a knob
			// on each side so the knob stays inside R. With Width 300, Height 20 and T 30, R.Width
			// is 269 and Size 15; Value 20 in -100..100 gives 7 + round(254*0.6) = 159 and the
			// zero mark is 7 + 127 = 134, so green fills 25 px.
			int Dist = (Size / 2) + Tools.RoundDouble((R.Width - Size) * NowOne);
			int Dist2 = (Size / 2) + Tools.RoundDouble((R.Width - Size) * NowTwo);
			Rectangle Position = new Rectangle(R.Left + Dist - Size / 2, (Height - Size) / 2, Size, Size);
			// A disabled slider draws nothing.
			if (Enabled)
			{
				e.Graphics.FillFlatRectangle(ArtColors.InputBrush, new Rectangle(R.Left + Size / 2, R.Top, R.Width - Size, R.Height));
				if (Value < 0)
				{
					// Below zero the fill runs from the knob rightward to the zero mark, width
					// Dist2 - Dist.
					e.Graphics.FillFlatRectangle(IconColors.YellowBrush, new Rectangle(R.Left + Dist, R.Top, -Dist + Dist2, R.Height));
				}
				else
				{
					e.Graphics.FillFlatRectangle(IconColors.GreenBrush, new Rectangle(R.Left + Dist2, R.Top, Dist - Dist2, R.Height));
				}
				e.Graphics.DrawLine(ArtColors.ControlDarkPen, R.Left + Dist2, R.Top, R.Left + Dist2, R.Bottom);
				if (MyOver)
				{
					e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen, new Rectangle(R.Left + Size / 2, R.Top, R.Width - Size, R.Height));
				}
				// Knob style precedence: pressed, then focused, then hovered.
				if (Pressed)
				{
					Art.DrawCircleButton(e.Graphics, Position, PushButtonState.Pressed);
				}
				else if (Focused)
				{
					Art.DrawCircleButton(e.Graphics, Position, PushButtonState.Focus);
				}
				else if (MyOver)
				{
					Art.DrawCircleButton(e.Graphics, Position, PushButtonState.ControlOver);
				}
				else
				{
					Art.DrawCircleButton(e.Graphics, Position, PushButtonState.Normal);
				}
				if (Value > 0)
				{
					// Positive values get an explicit "+"; zero and negatives print as they are,
					// with "%" appended when IsPercent is set.
					Art.DrawTextInCenter(e.Graphics, "+" + Value.ToString() + Append, Art.TextHeight, ArtColors.TextBrush, new Rectangle(0, 0, T, Height));
				}
				else
				{
					Art.DrawTextInCenter(e.Graphics, Value.ToString() + Append, Art.TextHeight, ArtColors.TextBrush, new Rectangle(0, 0, T, Height));
				}
			}
		}
	}
}
