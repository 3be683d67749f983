/*
 * Shows an InputText as a TextBoxPlus child that fills the control, copying its flags, text,
 * colours, font and length limit at construction. When the input starts empty, the placeholder is
 * placed in the box as real text, and the focus handlers swap it out and back. Focus, blur and key
 * events from the box are raised again with this viewer as the sender. ZoomY rescales the box font
 * from the stored base size.
 */
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.CustomValues;
using DalraNia.Animation;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ZalneMex;
using ZalneMex.Controls;

namespace DalraNia.Controls
{
	class InputTextViewer : RenderControl
	{
		#region MyData

		public event VObject OnFocus;
		public event VObject OnBlur;
		public event VObjectInt OnKeyPressed;

		private WebFont MyFont = new WebFont("", FontBase.Normal);
		private double MyZoomY = 1;
		private string MyScriptId;
		/// <summary>
		/// Unscaled base size taken from the InputText font; ZoomY multiplies it.
		/// </summary>
		private double FontSize = 12;
		private bool CanScale = true;
		private System.Drawing.Color MyBorderColor = System.Drawing.Color.DarkGray;
		/// <summary>
		/// Set only when the input starts empty. Otherwise it stays null, and the focus handlers
		/// never swap text.
		/// </summary>
		private string MyPlaceHolder;

		private TextBoxPlus MyTextBox = new TextBoxPlus();
		private InputText MyInputText;

		#endregion
		#region Constructors

		public InputTextViewer(InputText NewInputText)
		{
			MyInputText = NewInputText;

			this.CanScale = NewInputText.ScaleFontSize;

			this.MyTextBox.AllowClear = true;
			this.MyTextBox.Multiline = NewInputText.Multiline;
			this.MyTextBox.ReadOnly = NewInputText.ReadOnly;
			this.MyTextBox.Password = NewInputText.Password;

			if (string.IsNullOrEmpty(NewInputText.GetContent()))
			{
				this.MyPlaceHolder = NewInputText.PlaceHolder;
				this.MyTextBox.Text = NewInputText.PlaceHolder;
			}
			else
			{
				this.MyTextBox.Password = NewInputText.Password;
				this.MyTextBox.Text = NewInputText.GetContent();
			}

			this.Controls.Add(this.MyTextBox);
			// Custom colours apply only when UseNativeStyle is false; the hover and focus colours
			// also need their own flags.
			if (NewInputText.UseNativeStyle == false)
			{
				this.MyTextBox.Customize(NewInputText.BackColor, NewInputText.FontColor, NewInputText.BorderType, NewInputText.BorderColor, NewInputText.BorderWidth);
				if (NewInputText.UseMouseOver)
				{
					this.MyTextBox.CustomizeOver(NewInputText.BackOverColor, NewInputText.FontOverColor, NewInputText.BorderOverColor);
				}
				if (NewInputText.UseFocus)
				{
					this.MyTextBox.CustomizeFocus(NewInputText.BackFocusColor, NewInputText.FontFocusColor, NewInputText.BorderFocusColor);
				}
			}

			this.MyTextBox.FontName = NewInputText.Font.GetFontName();
			this.MyTextBox.FontSize = (float)NewInputText.Font.FontSize;
			this.FontSize = NewInputText.Font.FontSize;

			this.MyTextBox.GotFocus += new VObject(this.MyTextBox_GotFocus);
			this.MyTextBox.LostFocus += new VObject(this.MyTextBox_LostFocus);
			this.MyTextBox.OnKeyPressed += new VObjectInt(this.MyTextBox_OnKeyPressed);

			// A MaxLength of zero or less leaves the box's own limit untouched.
			if (NewInputText.MaxLength > 0)
			{
				this.MyTextBox.MaxLength = NewInputText.MaxLength;
			}
		}

		#endregion
		#region Properties

		public InputText InputText
		{
			get
			{
				return MyInputText;
			}
		}

		private void MyTextBox_OnKeyPressed(object Value1, int Value2)
		{
			if (OnKeyPressed != null)
			{
				this.OnKeyPressed(this, Value2);
			}
		}
		/// <summary>
		/// Puts the placeholder back when the box is left empty. Password is switched off so the
		/// placeholder reads as plain text.
		/// </summary>
		private void MyTextBox_LostFocus(object Value)
		{
			if (string.IsNullOrEmpty(this.MyPlaceHolder) == false && this.MyTextBox.Text == "")
			{
				this.MyTextBox.Password = false;
				this.MyTextBox.Text = this.MyPlaceHolder;
			}
			if (this.OnBlur != null)
			{
				this.OnBlur(this);
			}
		}
		/// <summary>
		/// The match is on text, so any content equal to the placeholder is cleared on focus. The
		/// Password flag is then restored from the InputText.
		/// </summary>
		private void MyTextBox_GotFocus(object Value)
		{
			if (string.IsNullOrEmpty(this.MyPlaceHolder) == false && this.MyTextBox.Text == this.MyPlaceHolder)
			{
				this.MyTextBox.Text = "";
				this.MyTextBox.Password = this.MyInputText.Password;
			}
			if (this.OnFocus != null)
			{
				this.OnFocus(this);
			}
		}
		public void InputFocus()
		{
			this.MyTextBox.Focus();
		}

		public WebFont WebFont
		{
			get
			{
				return MyFont;
			}
			set
			{
				MyFont = value;
			}
		}
		public System.Drawing.Color BorderColor
		{
			get
			{
				return MyBorderColor;
			}
			set
			{
				MyBorderColor = value;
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
				// With scaling off, the zoom is pinned to 1. The box font is recomputed either
				// way, for example base 12 × zoom 1.5 = 18.
				if (CanScale)
				{
					MyZoomY = value;
				}
				else
				{
					MyZoomY = 1;
				}
				this.MyTextBox.FontSize = (float)(this.FontSize * this.MyZoomY);
			}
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
		/// <summary>
		/// Reads the box text directly, so the placeholder is returned while it is showing.
		/// </summary>
		public string Content
		{
			get
			{
				return this.MyTextBox.Text;
			}
			set
			{
				if (this.MyTextBox.Text != value)
				{
					this.MyTextBox.Text = value;
				}
			}
		}
		protected override void OnResize()
		{
			// Zero-sized layouts are skipped; otherwise the child box takes the full control size.
			if (this.Width > 0 && this.Height > 0)
			{
				this.MyTextBox.Size = this.Size;
			}
		}

		#endregion
	}
}
