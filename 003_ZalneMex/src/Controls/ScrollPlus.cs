/*
 * Draws and drives a scroll bar that is horizontal when wider than tall and vertical otherwise.
 * Value is kept within Minimum..Maximum, and OnValueChanged fires only when it actually changes.
 * OnMouseMove records which zone the pointer is over, OnMouseDown turns that hover into a press,
 * and OnMouseUp or OnMouseLeave clears it. A press on an end button starts a timer that steps
 * Value, a thumb press drags it, and a track press jumps it. On Mac there are no end buttons, so
 * the thumb travels the whole length; elsewhere two square buttons the size of the short side take
 * the ends.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex.Menus;

namespace ZalneMex.Controls
{
	public class ScrollPlus : ControlNoSelect
	{
		private VObject dd;
		public event VObject OnValueChanged
		{
			add { VObject d = dd;
				VObject comparand;
				// Same retrying lock-free add and remove as in the other controls: the exchange
				// repeats until no other thread changed dd in between.
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Combine(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref dd, value2, comparand); } while ((object)d != (object)comparand); }
			remove { VObject d = dd;
				VObject comparand;
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Remove(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref dd, value2, comparand); } while ((object)d != (object)comparand); }
		}

		private int MyValue = 0;
		private int MyMinimum = 0;
		private int MyMaximum = 100;
		/// <summary>
		/// Step applied on each timer tick while an end button is held.
		/// </summary>
		private int MySmallChange = 5;

		public ScrollPlus()
		{
			IsSolid = true;
			ClipBounds = true;
		}

		public int SmallChange
		{
			get { return MySmallChange; }
			set { MySmallChange = value; }
		}

		/// <summary>
		/// Zone codes shared by hover (MyOver) and press (MyPress): -1 none, 0 bare track, 1 the
		/// button at the left or top end, 2 the thumb, 3 the button at the right or bottom end.
		/// </summary>
		private int MyOver = -1;
		private int MyPress = -1;
		/// <summary>
		/// Offset from the thumb's leading edge to the point where the drag began, on whichever
		/// axis is in use; it keeps the cursor at the same spot on the thumb while dragging.
		/// </summary>
		private int MyDiffY = -1;
		private int MyDiffX = -1;
		/// <summary>
		/// Reference point for measuring drag distance; it is reset after each applied step.
		/// </summary>
		private Point MyGrabPoint = new Point();

		public int Value
		{
			get { return MyValue; }
			set
			{
				// Out-of-range writes are clamped rather than rejected, so 120 with Maximum 100
				// stores 100; an unchanged result raises no event and no repaint.
				if (value < Minimum) value = Minimum;
				if (value > Maximum) value = Maximum;
				if (MyValue != value)
				{
					MyValue = value;
					Invalidate();
					if (dd != null) dd(this);
				}
			}
		}

		public int Minimum
		{
			get { return MyMinimum; }
			// Changing Minimum neither re-clamps Value nor repaints; the new bound only applies on
			// the next Value write.
			set { MyMinimum = value; }
		}

		public int Maximum
		{
			get { return MyMaximum; }
			set
			{
				if (MyMaximum != value)
				{
					MyMaximum = value;
					// Lowering Maximum below the current value pulls Value down through its
					// setter, so OnValueChanged fires as well.
					if (MyValue > MyMaximum) Value = MyMaximum;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Thumb length is the long side L scaled by L/(L+Maximum), at least 20 px and at most 90%
		/// of the room between the end buttons. Non-Mac horizontal with Width 200, Height 20 and
		/// Maximum 100: 200*200/300 is about 133, the cap is (200-40)*0.9 = 144, so the result is
		/// 133. A larger Maximum gives a shorter thumb.
		/// </summary>
		private int BarLength
		{
			get
			{
				if (Tools.IsRunningOnMac)
				{
					if (Width > Height)
					{
						return (int)Math.Min(Width * 0.9, Math.Max(20, Width * ((float)Width / (float)(Width + Maximum))));
					}
					else
					{
						return (int)Math.Min(Height * 0.9, Math.Max(20, Height * ((float)Height / (float)(Height + Maximum))));
					}
				}
				else
				{
					if (Width > Height)
					{
						return (int)Math.Min((Width - Height - Height) * 0.9, Math.Max(20, Width * ((float)Width / (float)(Width + Maximum))));
					}
					else
					{
						return (int)Math.Min((Height - Width - Width) * 0.9, Math.Max(20, Height * ((float)Height / (float)(Height + Maximum))));
					}
				}
			}
		}

		public override void OnMouseLeave()
		{
			// Also stops any repeat timer, so a held button stops stepping once the pointer
			// leaves; it repaints only if something was highlighted or pressed.
			if (MyOver != -1 || MyPress != -1)
			{
				MyOver = -1;
				MyPress = -1;
				StopTimer();
				Invalidate();
			}
		}

		public override void OnMouseDown(RenderMouseEvent e)
		{
			// Acts only on a zone found by the last OnMouseMove; with MyOver at -1 (no move yet,
			// or just after a leave) the press is ignored.
			if (MyOver > -1)
			{
				MyPress = MyOver;
				// Hover is cleared because rendering checks hover before press, and the pressed
				// style would otherwise never show.
				MyOver = -1;
				Invalidate();
				if (MyPress == 1 || MyPress == 3)
				{
					// The press itself does not change Value; only the timer ticks step it.
					StartTimer();
				}
				if (MyPress == 2)
				{
					MyGrabPoint = new Point(e.X, e.Y);
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							// Thumb start is 1 + round(Value/(Maximum-Minimum) * free travel); the
							// press's offset from that start is kept for dragging.
							int BarPos = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - BarLength - 3)));
							MyDiffX = e.X - BarPos;
						}
						else
						{
							int BarPos = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - BarLength - 3)));
							MyDiffY = e.Y - BarPos;
						}
					}
					else
					{
						if (Width > Height)
						{
							// The same rule with the first end button's width added. With Width
							// 200, Height 20, a thumb of 133 and Value 50 in 0..100, free travel
							// is 200-20-20-133-1 = 26, so the start is 20+1+13 = 34, and a press
							// at x 50 gives MyDiffX 16.
							int BarPos = Height + 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - Height - Height - BarLength - 1)));
							MyDiffX = e.X - BarPos;
						}
						else
						{
							int BarPos = Width + 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - Width - Width - BarLength - 1)));
							MyDiffY = e.Y - BarPos;
						}
					}
				}
				if (MyPress == 0)
				{
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							// Track click: the value is chosen so the thumb's centre lands under
							// the cursor, and the setter clamps clicks beyond either end.
							Value = Tools.RoundDouble((Maximum - Minimum) * ((float)(e.X - 1 - BarLength / 2) / (float)((Width - BarLength - 3f))));
						}
						else
						{
							Value = Tools.RoundDouble((Maximum - Minimum) * ((float)(e.Y - 1 - BarLength / 2) / (float)((Height - BarLength - 3f))));
						}
					}
					else
					{
						if (Width > Height)
						{
							// With Width 200, Height 20 and Maximum 1000 (thumb 33, free travel
							// 126) and the thumb at 0, a click at x 150 gives
							// 1000*(150-20-16)/126, about 904.8, rounded to 905; BarLength/2 uses
							// integer division.
							Value = Tools.RoundDouble((Maximum - Minimum) * ((float)(e.X - Height - BarLength / 2) / (float)((Width - Height - Height - BarLength - 1f))));
						}
						else
						{
							Value = Tools.RoundDouble((Maximum - Minimum) * ((float)(e.Y - Width - BarLength / 2) / (float)((Height - Width - Width - BarLength - 1f))));
						}
					}
				}
			}
		}

		private SafeTimer MyTimer;
		private void StartTimer()
		{
			if (MyTimer == null)
			{
				// Created only when none exists, so repeated starts never stack timers; StopTimer
				// disposes it and nulls it so the next press gets a new one.
				MyTimer = new SafeTimer(new VObject(OnTick), 1, 50);
			}
		}
		private void StopTimer()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}
		private void OnTick(object state)
		{
			// A tick arriving off the control's thread is marshalled through Invoke before Value
			// is touched.
			if (InvokeRequired)
			{
				Invoke(new VEmpty(TSTick));
				return;
			}
			TSTick();
		}

		private void TSTick()
		{
			if (MyPress == 1)
			{
				// The left or top button decreases Value and the right or bottom one increases it;
				// the Value setter clamps at both ends.
				Value -= SmallChange;
			}
			if (MyPress == 3)
			{
				Value += SmallChange;
			}
		}

		public override void OnMouseUp(RenderMouseEvent e)
		{
			// Only button and thumb presses (codes above 0) are cleared here; a track press leaves
			// MyPress at 0, which OnMouseMove treats the same as no press.
			if (MyPress > 0)
			{
				MyPress = -1;
				StopTimer();
				// Re-runs hit testing at the release point, so the hover highlight and cursor are
				// right without waiting for the next move.
				OnMouseMove(e);
			}
			base.OnMouseUp(e);
		}

		public override void OnMouseMove(RenderMouseEvent e)
		{
			// An empty or inverted range disables all interaction and keeps the Maximum-Minimum
			// divisors below from being zero.
			if (Maximum > Minimum)
			{
				if (MyPress > 0)
				{
					if (MyPress == 2)
					{
						if (Tools.IsRunningOnMac)
						{
							if (Width > Height)
							{
								int Distance = e.X - MyGrabPoint.X;
								// The pixel distance is converted to value units and truncated
								// toward zero, so movement worth less than one unit is ignored
								// until it adds up.
								Distance = (int)((Maximum - Minimum) * ((float)Distance / (float)((Width - BarLength - 3f))));
								if (Distance != 0)
								{
									int NewValue = Value + Distance;
									if (NewValue < Minimum) NewValue = Minimum;
									if (NewValue > Maximum) NewValue = Maximum;
									int BarPos = 1 + Tools.RoundDouble(((float)NewValue / (float)(Maximum - Minimum)) * ((Width - BarLength - 3)));
									// The grab point moves to where the cursor would sit on the
									// moved thumb, so the next move is measured from the thumb's
									// new place rather than from the original press.
									MyGrabPoint = new Point(BarPos + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else
							{
								int Distance = e.Y - MyGrabPoint.Y;
								Distance = (int)((Maximum - Minimum) * ((float)Distance / (float)((Height - BarLength - 3f))));
								if (Distance != 0)
								{
									int NewValue = Value + Distance;
									if (NewValue < Minimum) NewValue = Minimum;
									if (NewValue > Maximum) NewValue = Maximum;
									int BarPos = 1 + Tools.RoundDouble(((float)NewValue / (float)(Maximum - Minimum)) * ((Height - BarLength - 3)));
									MyGrabPoint = new Point(MyGrabPoint.X, BarPos + MyDiffY);
									Value = NewValue;
								}
							}
						}
						else
						{
							if (Width > Height)
							{
								int Distance = e.X - MyGrabPoint.X;
								// With free travel 26 and a range of 100, one pixel is worth about
								// 3.85 units, so a 2 px move gives (int)7.69 = 7.
								Distance = (int)((Maximum - Minimum) * ((float)Distance / (float)((Width - Height - Height - BarLength - 1f))));
								if (Distance != 0)
								{
									int NewValue = Value + Distance;
									if (NewValue < Minimum) NewValue = Minimum;
									if (NewValue > Maximum) NewValue = Maximum;
									int BarPos = Height + 1 + Tools.RoundDouble(((float)NewValue / (float)(Maximum - Minimum)) * ((Width - Height - Height - BarLength - 1)));
									MyGrabPoint = new Point(BarPos + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else
							{
								int Distance = e.Y - MyGrabPoint.Y;
								Distance = (int)((Maximum - Minimum) * ((float)Distance / (float)((Height - Width - Width - BarLength - 1f))));
								if (Distance != 0)
								{
									int NewValue = Value + Distance;
									if (NewValue < Minimum) NewValue = Minimum;
									if (NewValue > Maximum) NewValue = Maximum;
									int BarPos = Width + 1 + Tools.RoundDouble(((float)NewValue / (float)(Maximum - Minimum)) * ((Height - Width - Width - BarLength - 1)));
									MyGrabPoint = new Point(MyGrabPoint.X, BarPos + MyDiffY);
									Value = NewValue;
								}
							}
						}
					}
				}
				else
				{
					// Kept so the control repaints only when the hovered zone changes.
					int LastOver = MyOver;
					if (Tools.IsRunningOnMac)
					{
						if (Width > Height)
						{
							Rectangle BarRect = new Rectangle();
							{
								BarRect.X = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - BarLength - 3)));
								BarRect.Y = 1;
								BarRect.Width = BarLength;
								BarRect.Height = Height - 3;
							}
							// Mac has only two zones: the thumb (2) or the rest of the track (0).
							if (BarRect.Contains(e.X, e.Y)) MyOver = 2; else MyOver = 0;
						}
						else
						{
							Rectangle BarRect = new Rectangle();
							{
								BarRect.X = 1;
								BarRect.Y = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - BarLength - 3)));
								BarRect.Width = Width - 3;
								BarRect.Height = BarLength;
							}
							if (BarRect.Contains(e.X, e.Y)) MyOver = 2; else MyOver = 0;
						}
					}
					else
					{
						if (Width > Height)
						{
							Rectangle PlusRect = new Rectangle();
							{
								PlusRect.X = 0;
								PlusRect.Y = 0;
								// End-button hit boxes are 2 px larger than the drawn buttons and
								// are tested before the thumb, so they win where they overlap it.
								PlusRect.Width = Height + 2;
								PlusRect.Height = Height + 2;
							}
							Rectangle MinusRect = new Rectangle();
							{
								MinusRect.X = Width - Height - 1;
								MinusRect.Y = 0;
								MinusRect.Width = Height + 2;
								MinusRect.Height = Height + 2;
							}
							Rectangle BarRect = new Rectangle();
							{
								BarRect.X = Height + 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - Height - Height - BarLength - 1)));
								BarRect.Y = 0;
								BarRect.Width = BarLength;
								BarRect.Height = Height + 2;
							}
							if (PlusRect.Contains(e.X, e.Y)) MyOver = 1; else if (MinusRect.Contains(e.X, e.Y)) MyOver = 3; else if (BarRect.Contains(e.X, e.Y)) MyOver = 2; else MyOver = 0;
						}
						else
						{
							Rectangle PlusRect = new Rectangle();
							{
								PlusRect.X = 0;
								PlusRect.Y = 0;
								PlusRect.Width = Width + 2;
								PlusRect.Height = Width + 2;
							}
							Rectangle MinusRect = new Rectangle();
							{
								MinusRect.X = 0;
								MinusRect.Y = Height - Width - 1;
								MinusRect.Width = Width + 2;
								MinusRect.Height = Width + 2;
							}
							Rectangle BarRect = new Rectangle();
							{
								BarRect.X = 0;
								BarRect.Y = Width + 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - Width - Width - BarLength - 1)));
								BarRect.Width = Width + 2;
								BarRect.Height = BarLength;
							}
							if (PlusRect.Contains(e.X, e.Y)) MyOver = 1; else if (MinusRect.Contains(e.X, e.Y)) MyOver = 3; else if (BarRect.Contains(e.X, e.Y)) MyOver = 2; else MyOver = 0;
						}
					}
					// Hand cursor over the buttons and thumb, arrow over the bare track.
					if (MyOver > 0) Cursor = RenderCursor.Hand; else Cursor = RenderCursor.Arrow;
					if (LastOver != MyOver) Invalidate();
				}
			}
		}

		public override void OnRender(RenderEvent e)
		{
			// With no range nothing is drawn, not even the background.
			if (Maximum > Minimum)
			{
				if (Tools.IsRunningOnMac)
				{
					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new Rectangle(0, 0, Width, Height));
					Rectangle BarRect = new Rectangle();
					if (Width > Height)
					{
						BarRect.X = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - BarLength - 3)));
						BarRect.Y = 1;
						BarRect.Width = BarLength;
						BarRect.Height = Height - 3 - 1;
					}
					else
					{
						BarRect.X = 1;
						BarRect.Y = 1 + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - BarLength - 3)));
						BarRect.Width = Width - 3 - 1;
						BarRect.Height = BarLength;
					}
					if (MyOver == 2 || MyPress == 2)
					{
						// The thumb uses the highlight brush while hovered or dragged.
						Art.FillRoundRectangle(e.Graphics, ArtColors.CurrentGUI.GetBrush(100), BarRect, 0.5f);
					}
					else
					{
						Art.FillRoundRectangle(e.Graphics, ArtColors.ControlDarkBrush, BarRect, 0.5f);
					}
				}
				else
				{
					// Fill Back
					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new Rectangle(0, 0, Width, Height));
					if (Width > Height)
					{
						// Minus
						Rectangle MinusRect = new Rectangle();
						{
							MinusRect.X = 0;
							MinusRect.Y = 0;
							MinusRect.Width = Height;
							MinusRect.Height = Height;
						}
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Normal);
						}
						// The arrow glyph is drawn inside the button, inset 1 px at the top left
						// and 4 px smaller overall.
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.LeftDelta, new Rectangle(MinusRect.Left + 1, MinusRect.Top + 1, MinusRect.Width - 4, MinusRect.Height - 4)));
						// Plus
						Rectangle PlusRect = new Rectangle();
						{
							PlusRect.X = Width - Height;
							PlusRect.Y = 0;
							PlusRect.Width = Height;
							PlusRect.Height = Height;
						}
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.RightDelta, new Rectangle(PlusRect.Left + 1, PlusRect.Top + 1, PlusRect.Width - 4, PlusRect.Height - 4)));
						// Bar
						Rectangle BarRect = new Rectangle();
						{
							// The drawn thumb is inset from its hit box: 2 px shorter than
							// BarLength and 1 px in from the track edge.
							BarRect.X = Height + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Width - Height - Height - BarLength))) + 1;
							BarRect.Y = 1;
							BarRect.Width = BarLength -2;
							BarRect.Height = Height - 2;
						}
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Normal);
						}
					}
					else
					{
						// Plus
						Rectangle PlusRect = new Rectangle();
						{
							PlusRect.X = 0;
							PlusRect.Y = 0;
							PlusRect.Width = Width;
							PlusRect.Height = Width;
						}
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, PlusRect, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.UpDelta, new Rectangle(PlusRect.Left + 1, PlusRect.Top + 1, PlusRect.Width - 4, PlusRect.Height - 4)));
						// Minus
						Rectangle MinusRect = new Rectangle();
						{
							MinusRect.X = 0;
							MinusRect.Y = Height - Width;
							MinusRect.Width = Width;
							MinusRect.Height = Width;
						}
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, MinusRect, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.DownDelta, new Rectangle(MinusRect.Left + 1, MinusRect.Top + 1, MinusRect.Width - 4, MinusRect.Height - 4)));
						// Bar
						Rectangle BarRect = new Rectangle();
						{
							BarRect.X = 1;
							BarRect.Y = Width + Tools.RoundDouble(((float)Value / (float)(Maximum - Minimum)) * ((Height - Width - Width - BarLength))) + 1;
							BarRect.Width = Width - 2;
							BarRect.Height = BarLength - 2;
						}
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, BarRect, PushButtonState.Normal);
						}
					}
				}
			}
		}
	}
}
