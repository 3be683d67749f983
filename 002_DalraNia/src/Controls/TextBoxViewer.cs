/*
 * Draws a string inside a render control, with optional vertical scrolling, word wrap, rotation
 * and opacity. OnResize lays out the scroll bar and text box, then measures the text to set the
 * scroll range. OnRender draws the text shifted up by the scroll value. Changing Content resets
 * the scroll and runs layout and repaint, going through Invoke when called off the control's
 * thread.
 */
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using DalraNia.Animation;
using ZalneMex;

namespace DalraNia.Controls
{
	class TextBoxViewer : RenderControl
	{
		#region MyData

		private string MyScriptId;
		private string MyText;
		private ScrollPlus MyScroll = new ScrollPlus();
		private double MyAngle;
		/// <summary>
		/// Text area set in OnResize. It leaves out the scroll bar's width when scrolling is on,
		/// and OnRender clips to its width.
		/// </summary>
		private Rectangle Box = new Rectangle();

		private WebFont MyFont = new WebFont("", FontBase.Normal);
		private double MyZoomY = 1;
		/// <summary>
		/// A 0–100 scale. OnRender passes it to Tools.GetArgbPart with the factor 2.55, and 100 ×
		/// 2.55 = 255.
		/// </summary>
		private double MyOpacity = 100;
		private bool CanScroll;
		private bool CanScale = true;
		private bool AllowWrap = true;

		#endregion
		#region Constructors

		public TextBoxViewer(string NewText, bool NewScroll, bool NewScale, bool NewWrap)
		{
			this.CanScroll = NewScroll;
			this.CanScale = NewScale;
			this.AllowWrap = NewWrap;
			// Top alignment keeps the scroll offset measured from the first line.
			this.MyFont.VerticalAlign = VAligns.Top;

			if (this.CanScroll)
			{
				this.Controls.Add(MyScroll);
				this.MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
			}
			else
			{
				// Without scrolling, the scroll bar is never added to Controls and the control is
				// disabled.
				this.Enabled = false;
			}

			this.MyText = NewText;
		}

		#endregion
		#region Properties

		public WebFont WebFont
		{
			get
			{
				return MyFont;
			}
			set
			{

				// Both branches build a new WebFont from value. When scrolling is on, the new
				// font's alignment is forced to Top.
				if (value.VerticalAlign != VAligns.Top && this.CanScroll == true)
				{
					this.MyFont = new WebFont(value);
					this.MyFont.VerticalAlign = VAligns.Top;
				}
				else
				{
					this.MyFont = new WebFont(value);

				}
			}
		}
		public int FontSize
		{
			get
			{
				// Returns 0 whenever scaling is off, and the setter then ignores new values.
				if (CanScale)
				{
					return MyFont.FontSize;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				if (CanScale == true && MyFont.FontSize != value)
				{
					MyFont.FontSize = value;
					// Changing the size re-runs OnResize so the scroll range matches the new text
					// height.
					this.OnResize();
					this.Invalidate();
				}
			}
		}
		public double ZoomY
		{
			get
			{
				return MyZoomY;
			}
			set
			{
				// Unlike FontSize, this setter triggers no layout; the new zoom is used at the
				// next OnResize or render.
				if (CanScale)
				{
					MyZoomY = value;
				}
				else
				{
					MyZoomY = 1;
				}
			}
		}
		public double Opacity
		{
			get
			{
				return MyOpacity;
			}
			set
			{
				MyOpacity = value;
			}
		}
		public double Angle
		{
			get
			{
				return MyAngle;
			}
			set
			{
				MyAngle = value;
			}
		}

		private void MyScroll_OnValueChanged(object Value)
		{
			this.Invalidate();
		}

		public string ScriptId
		{
			get
			{
				return MyScriptId;
			}
			set
			{
				MyScriptId = value;
			}
		}
		public string Content
		{
			get
			{
				return MyText;
			}
			set
			{
				if (MyText != value)
				{
					MyText = value;
					// New text starts scrolled to the top.
					MyScroll.Value = 0;
					if (this.InvokeRequired)
					{
						this.Invoke(new VEmpty(this.OnResize));
					}
					else
					{
						this.OnResize();
					}
					if (this.InvokeRequired)
					{
						this.Invoke(new VEmpty(this.Invalidate));
					}
					else
					{
						this.Invalidate();
					}
				}
			}
		}
		protected override void OnResize()
		{
			if (this.Width > 0 && this.Height > 0)
			{
				int ScrollWidth = Tools.VScrollWidth;
				// The scroll bar always sits at the right edge with a 1-pixel gap, for example
				// width 200 and ScrollWidth 17 give x = 182.
				MyScroll.Bounds = new Rectangle(this.Width - ScrollWidth - 1, 0, ScrollWidth, this.Height);
				if (CanScroll == true)
				{
					this.Box = new Rectangle(0, 0, this.Width - ScrollWidth - 1, this.Height - 1);
				}
				else
				{
					this.Box = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				}

				RenderGraphics MyGraphics = this.CreateGraphics();

				SizeF Size;
				if (AllowWrap == true)
				{
					// Wrapped text is measured against the box width. Unwrapped text gets 10000 in
					// both directions, so only explicit line breaks split it.
					Size = this.MyFont.Measure(MyGraphics, MyText, new Size(Box.Width, 10000), this.MyZoomY, false, false);
				}
				else
				{
					Size = this.MyFont.Measure(MyGraphics, MyText, new Size(10000, 10000), this.MyZoomY, false, false);
				}

				// The range is the overflow height, for example text 500 high in a box 199 high
				// gives a maximum of 301.
				if (CanScroll == true && Size.Height > Box.Height)
				{
					this.MyScroll.Maximum = (int)Size.Height - Box.Height;
					this.MyScroll.Visible = true;
				}
				else
				{
					this.MyScroll.Maximum = 0;
					this.MyScroll.Visible = false;
				}
				MyGraphics.Dispose();
			}
		}
		public override void OnRender(RenderEvent e)
		{
			base.OnRender(e);

			if (this.Width > 0 && this.Height > 0)
			{
				e.Graphics.SaveState();
				// Clipping to Box.Width keeps text from being drawn under the scroll bar.
				e.Graphics.ClipRectangle(new Rectangle(0, 0, this.Box.Width, this.Height));

				RenderBrush Brush = new RenderBrush(System.Drawing.Color.FromArgb(Tools.GetArgbPart(this.Opacity, 2.55), this.ForeColor));

				if (CanScroll == true)
				{
					this.MyFont.Render(e.Graphics, this.MyText, Brush, new Rectangle(Box.Left, Box.Top - (int)this.MyScroll.Value, Box.Width, Box.Height), this.MyZoomY, false, false, false, AllowWrap);
				}
				else
				{
					// Rotation is used only without scrolling. Its own SaveState and RestoreState
					// pair sits inside the outer pair, so the final RestoreState undoes the clip.
					if (this.MyAngle != 0)
					{
						e.Graphics.SaveState();
						e.Graphics.RotateTransformAt((float)this.MyAngle, this.Width / 2, this.Height / 2);
					}

					this.MyFont.Render(e.Graphics, this.MyText, Brush, new Rectangle(0, 0, this.Width - 1, this.Height - 1), this.MyZoomY, false, false, false, AllowWrap);

					if (this.MyAngle != 0)
					{
						e.Graphics.RestoreState();
					}
				}
				Brush.Dispose();
				e.Graphics.RestoreState();
			}
		}

		#endregion
	}
}
