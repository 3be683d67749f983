/*
 * A color picker dialog with three tabs. The first is a grid of the 216 colors built from six
 * levels per channel, ordered by ColorValue. The second is a color wheel with numeric opacity,
 * red, green, blue, hue, saturation and lightness fields and a hex code box. The third holds 100
 * custom swatches kept in SoftwareSettings. Every edit funnels into the Color setter, which
 * refreshes all fields from the new value while its handlers are detached and Busy is set. Create
 * hands out one shared instance until that instance is disposed, and OnResize lays out all three
 * tabs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;

namespace ZalneMex.Forms
{
	public class ColorForm : RenderForm
	{
		private bool MyAllowAlpha = false;
		/// <summary>
		/// Showing or hiding the opacity field shifts the red, green and blue rows, so a change
		/// reruns the layout immediately.
		/// </summary>
		public bool AllowAlpha
		{
			get { return MyAllowAlpha; }
			set
			{
				if (MyAllowAlpha != value)
				{
					MyAllowAlpha = value;
					MyAlpha.Visible = value;
					OnResize(null);
					Console.WriteLine(MyAllowAlpha);
				}
			}
		}


		private static ColorForm MyForm = null;
		/// <summary>
		/// Returns the existing shared dialog when there is one and only resets its starting color,
		/// so repeated calls never stack several color forms.
		/// </summary>
		public static ColorForm Create(Color NewColor)
		{
			if (MyForm == null)
			{
				MyForm = new ColorForm(NewColor);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
				MyForm.SetStartColor(NewColor);
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		/// <summary>
		/// MyOldColor is set before Color so the setter's AddDialogColors call receives the new
		/// color as both the old and the current value.
		/// </summary>
		protected void SetStartColor(Color NewColor)
		{
			AddDialogColors(NewColor, NewColor);
			MyOldColor = NewColor;
			Color = NewColor;
		}

		private TabPlus MyTabs = new TabPlus();
		private ControlNoSelect MyBasic = new ControlNoSelect();
		private ControlNoSelect MySwatches = new ControlNoSelect();
		private ControlNoSelect MyWheel = new ControlNoSelect();
		private List<ColorPot> MyPots = new List<ColorPot>();
		private List<ColorPot> MyCustomPots = new List<ColorPot>();
		private PushButton MyAddCustom = new PushButton();
		private PushButton MyClearCustom = new PushButton();

		private bool MyBusy = false;
		private bool Busy
		{
			get { return MyBusy; }
			set { MyBusy = value; }
		}

		private Color MyColor = RenderColors.Black;
		private RenderBrush MyBrush = new RenderBrush(RenderColors.Black);
		private Color MyOldColor = RenderColors.Black;
		private string MyTabSelected = SoftwareSettings.GetString("ColorTabSelected", "Basic");

		private PropertyInteger MyRed = new PropertyInteger();
		private PropertyInteger MyGreen = new PropertyInteger();
		private PropertyInteger MyBlue = new PropertyInteger();
		private PropertyInteger MyAlpha = new PropertyInteger();

		private PropertyInteger MyLightness = new PropertyInteger();
		private PropertyInteger MyHue = new PropertyInteger();
		private PropertyInteger MySaturation = new PropertyInteger();

		private TextBoxPlus MyCode = new TextBoxPlus();
		private ColorWheel MyColorWheel = new ColorWheel();


		/// <summary>
		/// Every path that changes the color ends here; MyColor, MyBrush and the fields are only
		/// written inside this setter.
		/// </summary>
		public Color Color
		{
			get { return MyColor; }
			set
			{
				// Busy blocks re-entry, because writing the wheel, the fields or the code box
				// below can raise change events that call back into this setter.
				if (Busy)
					return;
				Busy = true;
				Rendering = false;

				// Detaching stops each field assignment below from triggering its own handler; the
				// opacity handler stays attached and is stopped by Busy and by its value
				// comparison.
				MyRed.OnChanged -= MyRed_OnChanged;
				MyGreen.OnChanged -= MyGreen_OnChanged;
				MyBlue.OnChanged -= MyBlue_OnChanged;
				MyHue.OnChanged -= MyHue_OnChanged;
				MySaturation.OnChanged -= MySaturation_OnChanged;
				MyLightness.OnChanged -= MyLightness_OnChanged;

				MyColor = value;
				MyColorWheel.Color = value;
				MyBrush.Dispose();
				MyBrush = new RenderBrush(value);
				MyAlpha.Value = (int)new Percent(value.A);
				MyRed.Value = (int)new Percent(value.R);
				MyGreen.Value = (int)new Percent(value.G);
				MyBlue.Value = (int)new Percent(value.B);

				// Hue, saturation and lightness are read back from the wheel after its Color is
				// set, so the wheel does the conversion from RGB.
				MyLightness.Value = MyColorWheel.Lightness;
				MyHue.Value = MyColorWheel.Hue;
				MySaturation.Value = MyColorWheel.Saturation;

				AddDialogColors(MyOldColor, value);
				// Rewriting the code box raises TextChanged; MyCode_OnEnterPressed then finds the
				// text equal to the current color and does nothing.
				MyCode.Text = Tools.FromColor(value);

				MyHue.OnChanged += MyHue_OnChanged;
				MySaturation.OnChanged += MySaturation_OnChanged;
				MyLightness.OnChanged += MyLightness_OnChanged;

				MyRed.OnChanged += MyRed_OnChanged;
				MyGreen.OnChanged += MyGreen_OnChanged;
				MyBlue.OnChanged += MyBlue_OnChanged;
				Rendering = true;
				Busy = false;
			}
		}

		public ColorForm(Color NewColor)
			: base(false, false)
		{
			Icon = ImageManager.GetIconFromImage("Color");
			Text = Lang.Get("Color");
			DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
			AddDefaultDialogButton(DialogButtonTypes.AutoOK);
			AddDialogButton(DialogButtonTypes.AutoCancel);

			Controls.Add(MyTabs);

			MyTabs.AddPage(new LangText("~BasicColors"), "BasicColors", MyBasic);
			MyTabs.AddPage(new LangText("~AdvancedColors"), "AdvancedColors", MyWheel);
			MyWheel.Controls.Add(MyColorWheel);
			MyColorWheel.OnColorChanged += new VObject(MyColorWheel_OnColorChanged);
			MyTabs.AddPage(new LangText("~CustomColors"), "CustomColors", MySwatches);

			ColorPot P;
			int R = 0;
			int G = 0;
			int B = 0;

			// R steps fastest by 51 through 0, 51, 102, 153, 204 and 255 before wrapping into G
			// and then B, which yields exactly 6 × 6 × 6 = 216 colors.
			List<Color> Colors = new List<Color>();
			while (Colors.Count < 216)
			{
				Colors.Add(Color.FromArgb(R, G, B));
				R += 51;
				if (R > 255)
				{
					R = 0;
					G += 51;
					if (G > 255)
					{
						G = 0;
						B += 51;
					}
				}
			}

			Color C1;
			Color C2;
			// A plain bubble sort by ColorValue, run once per color so the list is fully ordered
			// before the swatches are created.
			for (int C = 0; C < Colors.Count; C++)
			{
				for (int C3 = 0; C3 < Colors.Count - 1; C3++)
				{
					C1 = Colors[C3];
					C2 = Colors[C3 + 1];
					if (ColorValue(C1) > ColorValue(C2))
					{
						Colors[C3] = C2;
						Colors[C3 + 1] = C1;
					}
				}
			}

			for (int C = 0; C < Colors.Count; C++)
			{
				P = new ColorPot();
				P.Color = Colors[C];
				P.Click += new VObject(P_Click);
				MyBasic.Controls.Add(P);
				P.Help = new LangText(Tools.FromColor(Colors[C]));
				MyPots.Add(P);
			}


			MyWheel.Controls.Add(MyAlpha);
			MyWheel.Controls.Add(MyRed);
			MyWheel.Controls.Add(MyGreen);
			MyWheel.Controls.Add(MyBlue);
			MyWheel.Controls.Add(MyHue);
			MyWheel.Controls.Add(MySaturation);
			MyWheel.Controls.Add(MyLightness);
			MyWheel.Controls.Add(MyCode);

			MyAlpha.NameWidth = 75;
			MyRed.NameWidth = 75;
			MyGreen.NameWidth = 75;
			MyBlue.NameWidth = 75;
			MyHue.NameWidth = 75;
			MySaturation.NameWidth = 75;
			MyLightness.NameWidth = 75;

			MySwatches.Controls.Add(MyClearCustom);
			MyClearCustom.Text = new LangText("~ClearCustomColors");
			MyClearCustom.Click += new VObject(MyClearCustom_Click);

			MySwatches.Controls.Add(MyAddCustom);
			MyAddCustom.Text = new LangText("~AddCustomColor");
			MyAddCustom.Click += new VObject(MyAddCustom_Click);

			// Saved swatches are a comma-separated list of color codes; an unreadable entry is
			// passed to ToColor with white as the default, and entries past the 100th are not
			// shown.
			string List = SoftwareSettings.GetString("CustomColorList");
			Color[] CustomColors = new Color[0];
			if (!String.IsNullOrEmpty(List))
			{
				string[] Values = List.Split(',');
				CustomColors = new Color[Values.Length];
				for (int C = 0; C < CustomColors.Length; C++)
				{
					CustomColors[C] = Tools.ToColor(Values[C], RenderColors.White);
				}
			}

			// Exactly 100 custom swatches always exist; white marks an unused one, which the add
			// and save logic relies on.
			for (int C = 0; C < 100; C++)
			{
				P = new ColorPot();
				if (C < CustomColors.Length)
					P.Color = CustomColors[C];
				else
					P.Color = RenderColors.White;
				P.AllowDrop = true;
				P.Click += new VObject(P_Click);
				P.DragDrop += new VObjectDrag(P_DragDrop);
				MySwatches.Controls.Add(P);
				P.Help = new LangText(Tools.FromColor(P.Color));
				MyCustomPots.Add(P);
			}

			MyCode.Text = Tools.FromColor(NewColor);

			MyRed.IsPercent = false;
			MyGreen.IsPercent = false;
			MyBlue.IsPercent = false;
			MyAlpha.IsPercent = false;
			MyAlpha.Max = 255;
			MyRed.Max = 255;
			MyGreen.Max = 255;
			MyBlue.Max = 255;
			MyHue.Max = 255;
			MySaturation.Max = 255;
			MyLightness.Max = 255;

			MyRed.Name = new LangText("~Red");
			MyGreen.Name = new LangText("~Green");
			MyBlue.Name = new LangText("~Blue");
			MyAlpha.Name = new LangText("~Opacity");
			MyLightness.Name = new LangText("~Lightness");
			MyHue.Name = new LangText("~Hue");
			MySaturation.Name = new LangText("~Saturation");

			// The first Color assignment fills every field before the handlers below are attached.
			MyOldColor = NewColor;
			Color = NewColor;

			MyRed.OnChanged += new VObject(MyRed_OnChanged);
			MyGreen.OnChanged += new VObject(MyGreen_OnChanged);
			MyBlue.OnChanged += new VObject(MyBlue_OnChanged);
			MyAlpha.OnChanged += new VObject(MyAlpha_OnChanged);

			MyHue.OnChanged += new VObject(MyHue_OnChanged);
			MySaturation.OnChanged += new VObject(MySaturation_OnChanged);
			MyLightness.OnChanged += new VObject(MyLightness_OnChanged);

			MyCode.OnEnterPressed += new VObject(MyCode_OnEnterPressed);
			MyCode.TextChanged += new VObject(MyCode_TextChanged);
			MyCode.LostFocus += new VObject(MyCode_LostFocus);

			// Reselects the last tab saved in the settings; when no page id matches, the tab
			// control keeps its own selection. The change handler is attached only afterwards, so
			// this restore does not write the setting back.
			for (int C = 0; C < MyTabs.Count; C++)
			{
				if (MyTabs[C].Id == MyTabSelected)
				{
					MyTabs.SelectedIndex = C;
					break;
				}
			}
			MyTabs.OnSelectedIndexChanged += new VObject(MyTabs_SelectedIndexChanged);
			Size = new Size(596, FindHeight(596));
			CenterParent();
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		private void MyColorWheel_OnColorChanged(object Value)
		{
			Color = MyColorWheel.Color;
		}

		private void Art_OnInterfaceSizeChanged()
		{
			Size = new Size(596, FindHeight(596));
		}

		/// <summary>
		/// Applies a typed code as soon as it reaches seven characters, the length of codes such as
		/// "#FFFFFF", but only while the user is typing in the box. The selection is saved and
		/// restored because the Color setter rewrites the text.
		/// </summary>
		private void MyCode_TextChanged(object sender)
		{
			if (MyCode.Focused)
			{
				if (MyCode.Text.Length == 7)
				{
					int begin = MyCode.SelectionStart;
					int len = MyCode.SelectionLength;
					MyCode_OnEnterPressed(null);
					MyCode.SelectionStart = begin;
					MyCode.SelectionLength = len;
				}
			}

		}

		protected override void Dispose(bool disposing)
		{
			// Removing freshly created delegates works because delegate equality compares target
			// and method, so the two events no longer call into this disposed form.
			DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			base.Dispose(disposing);
		}

		private void MyClearCustom_Click(object Value)
		{
			for (int C = 0; C < MyCustomPots.Count; C++)
			{
				MyCustomPots[C].Color = RenderColors.White;
				MyCustomPots[C].Help = new LangText("#FFFFFF");
			}
			SoftwareSettings.SetString("CustomColorList", "");
			SoftwareSettings.Save();
		}

		/// <summary>
		/// Saves the swatches up to the last non-white one, keeping white gaps in between. For
		/// example, with pot 0 red, pot 1 white and pot 2 blue, Count is 3 and all three codes are
		/// stored.
		/// </summary>
		private void P_DragDrop(object sender, RenderDragEvent e)
		{
			int Count = 0;
			for (int C = 0; C < MyCustomPots.Count; C++)
			{
				if (MyCustomPots[C].Color != RenderColors.White)
					Count = C + 1;
			}
			StringBuilder S = new StringBuilder();
			for (int C = 0; C < Count; C++)
			{
				if (C > 0)
					S.Append(",");
				S.Append(Tools.FromColor(MyCustomPots[C].Color));
			}
			SoftwareSettings.SetString("CustomColorList", S.ToString());
			SoftwareSettings.Save();
		}
		
		private void MyAddCustom_Click(object Value)
		{
			// Count becomes one past the last non-white swatch, and the new color goes right after
			// it.
			int Count = 0;
			for (int C = 0; C < MyCustomPots.Count; C++)
			{
				if (MyCustomPots[C].Color != RenderColors.White)
					Count = C + 1;
			}
			// When the last swatch is already used, every color shifts one place toward the start,
			// dropping the first, so Count drops from 100 to 99 and then returns to 100, which
			// writes into index 99.
			if (Count == MyCustomPots.Count)
			{
				for (int C = 0; C < MyCustomPots.Count - 1; C++)
				{
					MyCustomPots[C].Color = MyCustomPots[C + 1].Color;
					MyCustomPots[C].Help = MyCustomPots[C + 1].Help;
				}
				Count--;
			}
			Count++;
			// A white color added here is saved, but on the next pass it counts as an empty slot.
			MyCustomPots[Count - 1].Color = Color;
			MyCustomPots[Count - 1].Help = new LangText(Tools.FromColor(Color));
			StringBuilder S = new StringBuilder();
			for (int C = 0; C < Count; C++)
			{
				if (C > 0)
					S.Append(",");
				S.Append(Tools.FromColor(MyCustomPots[C].Color));
			}
			SoftwareSettings.SetString("CustomColorList", S.ToString());
			SoftwareSettings.Save();
		}

			
		/// <summary>
		/// Leaving the box applies whatever was typed; ToColor is passed black as its default.
		/// </summary>
		private void MyCode_LostFocus(object sender)
		{
			if (MyCode.Text != Tools.FromColor(Color))
			{
				Color = Tools.ToColor(MyCode.Text, RenderColors.Black);
			}
		}

		private void MyCode_OnEnterPressed(object Value)
		{
			if (MyCode.Text != Tools.FromColor(Color))
			{
				Color = Tools.ToColor(MyCode.Text, RenderColors.Black);
			}
		}

		/// <summary>
		/// Each of the three handlers below writes one channel into the wheel, then pushes the
		/// wheel's resulting color through the Color setter. The byte cast is within range because
		/// Max is 255.
		/// </summary>
		private void MyLightness_OnChanged(object Value)
		{
			MyColorWheel.Lightness = (byte)MyLightness.Value;
			MyColorWheel_OnColorChanged(MyColorWheel);
		}

		private void MySaturation_OnChanged(object Value)
		{
			MyColorWheel.Saturation = (byte)MySaturation.Value;
			MyColorWheel_OnColorChanged(MyColorWheel);
		}

		private void MyHue_OnChanged(object Value)
		{
			MyColorWheel.Hue = (byte)MyHue.Value;
			MyColorWheel_OnColorChanged(MyColorWheel);
		}

		private void MyAlpha_OnChanged(object Value)
		{
			// The comparison skips rebuilding the color when the field already matches, for
			// example when the setter itself just wrote it.
			if (MyColor.A != MyAlpha.Value)
			{
				Color = Color.FromArgb(MyAlpha.Value,
					(int)MyColor.R,
					(int)MyColor.G,
					(int)MyColor.B);
			}
		}

		private void MyBlue_OnChanged(object Value)
		{
			if (MyColor.B != MyBlue.Value)
			{
				Color = Color.FromArgb((int)MyColor.A,
					(int)MyColor.R,
					(int)MyColor.G,
					MyBlue.Value);
			}
		}

		private void MyGreen_OnChanged(object Value)
		{
			if (MyColor.G != MyGreen.Value)
			{
				Color = Color.FromArgb((int)MyColor.A,
					(int)MyColor.R,
					MyGreen.Value,
					(int)MyColor.B);
			}
		}

		private void MyRed_OnChanged(object Value)
		{
			if (MyColor.R != MyRed.Value)
			{
				Color = Color.FromArgb((int)MyColor.A,
					MyRed.Value,
					(int)MyColor.G,
					(int)MyColor.B);
			}
		}

		private void MyTabs_SelectedIndexChanged(object sender)
		{
			MyTabSelected = MyTabs.SelectedId;
			SoftwareSettings.SetString("ColorTabSelected", MyTabSelected);
			SoftwareSettings.Save();
		}
		
		public override void OnDialogOldColor()
		{
			Color = MyOldColor;
		}

		private void P_Click(object Value)
		{
			// Without opacity, a swatch's transparency is dropped, because Color.FromArgb with
			// three arguments gives an alpha of 255.
			if (AllowAlpha)
				Color = (Value as ColorPot).Color;
			else
			{
				Color D = (Value as ColorPot).Color;
				if (D.A < 255)
					D = Color.FromArgb(D.R,D.G,D.B);
				Color = D;
			}
			
		}


		/// <summary>
		/// Sorting key: the whole part picks a bucket from which channel strictly dominates or
		/// trails, and the fraction is the brightness from 0 to 1. For example, (255,0,0) gives
		/// 1.333, (255,255,0) falls to bucket 6 for 6.667, and gray (51,51,51) matches no test and
		/// gives 7.2.
		/// </summary>
		private float ColorValue(Color C)
		{
			float LightnessBonus = ((float)C.R + (float)C.G + (float)C.B) / 765f;
			if (C.R > C.G && C.R > C.B)
				return 1f + LightnessBonus;

			if (C.G < C.R && C.G < C.B)
				return 2f + LightnessBonus;

			if (C.B > C.R && C.B > C.G)
				return 3f + LightnessBonus;

			if (C.R < C.G && C.R < C.B)
				return 4f + LightnessBonus;

			if (C.G > C.R && C.G > C.B)
				return 5f + LightnessBonus;

			if (C.B < C.R && C.B < C.G)
				return 6f + LightnessBonus;

			return 7 + LightnessBonus;

		}
		
		private void DalreTo_OnLanguageChanged()
		{
			Text = Lang.Get("Color");
		}

		/// <summary>
		/// Estimates the height that fits the basic grid at the given width. For example, with a
		/// pot width of 20 and a border of 4, 596 − 5 − 20 − 8 = 563 gives 28 pots per row, so 216
		/// pots need 8 rows.
		/// </summary>
		private int FindHeight(int NewWidth)
		{
			int Border = ZalneMex.Render.SystemInformation.FormBorder;
			if (IsMaximized)
				Border = 0;


			int ColorWidth = NewWidth - 5 - Art.ColorPotWidth - Border - Border;
			int ColorsPerRow = (int)Math.Floor((float)ColorWidth / (float)Art.ColorPotWidth);
			int ColorRows = (int)Math.Ceiling((float)MyPots.Count / (float)ColorsPerRow);

			return InnerBounds.Top //Offset For Form
				+ Art.ColorPotWidth * ColorRows
				+ 5 + 5 //Offsets To Color Border
				+ 4 //Color Border
				+ Art.PanelTitleHeight //So the tabs dont board up with the colors
				+ Art.Gap
				+ Art.DialogButtonHeight //Dialog Height
				+ Border; // Frameborder Height
		}

		protected override void OnResize(EventArgs e)
		{
			Rendering = false;
			// The grid below wraps against the tab page's actual width, so its row count can
			// differ from the estimate in FindHeight.
			MyTabs.Bounds = InnerBounds;

			int Width = Art.ColorPotWidth;
			int Height = Art.ColorPotWidth;
			int X = 5;
			int Y = 5;

			for (int C = 0; C < MyPots.Count; C++)
			{
				MyPots[C].Bounds = new Rectangle(X, Y, Width, Height);
				X += Width;
				if (X > MyBasic.Width - 5 - Width)
				{
					X = 5;
					Y += Height;
				}
			}


			// Centers four field rows vertically, opacity plus red, green and blue, in the
			// advanced tab.
			int Yoffset = (MyWheel.Height - (MyRed.Height * 4) - (Art.Gap * 4)) / 2;
			int Y2 = Yoffset;

			const int WidthOffset = 150;

			if (AllowAlpha)
			{
				MyAlpha.Bounds = new Rectangle(0, Y2, WidthOffset, MyAlpha.Height);
				Y2 += MyAlpha.Height + Art.Gap + Art.Gap;
			}

			MyRed.Bounds = new Rectangle(0, Y2, WidthOffset, MyRed.Height);
			Y2 += MyRed.Height + Art.Gap;
			MyGreen.Bounds = new Rectangle(0, Y2, WidthOffset, MyGreen.Height);
			Y2 += MyGreen.Height + Art.Gap;
			MyBlue.Bounds = new Rectangle(0, Y2, WidthOffset, MyBlue.Height);
			Y2 += MyBlue.Height + Art.Gap;

			Y2 = Yoffset;
			MyHue.Bounds = new Rectangle(WidthOffset + Art.Gap, Y2, WidthOffset, MyHue.Height);
			Y2 += MyHue.Height + Art.Gap;
			MySaturation.Bounds = new Rectangle(WidthOffset + Art.Gap, Y2, WidthOffset, MySaturation.Height);
			Y2 += MySaturation.Height + Art.Gap;
			MyLightness.Bounds = new Rectangle(WidthOffset + Art.Gap, Y2, WidthOffset, MyLightness.Height);
			Y2 += MyLightness.Height + Art.Gap + Art.Gap;

			// The 75-pixel indent lines the code box up with the value part of the fields, whose
			// NameWidth is 75.
			MyCode.Bounds = new Rectangle(WidthOffset + Art.Gap + 75, Y2, WidthOffset - 75 , MyCode.Height);
			Y2 += MyCode.Height + Art.Gap;


			X = 5;
			Y = 5;

			for (int C = 0; C < MyCustomPots.Count; C++)
			{
				// Swatches that would start below the page's bottom are hidden rather than
				// clipped, so a short window shows fewer than 100.
				if (Y > MySwatches.Height - Height)
					MyCustomPots[C].Visible = false;
				else
				{
					MyCustomPots[C].Visible = true;

					MyCustomPots[C].Bounds = new Rectangle(X, Y, Width, Height);
					X += Width;
					if (X > MySwatches.Width - 5 - 32)
					{
						X = 5;
						Y += Height;
					}
				}
			}

			// Puts the two buttons below the last swatch row; this overrides the Y2 left over from
			// the advanced-tab layout.
			if (X > 0)
				Y2 = Y + Height;

			Y2 += Art.Gap + Art.Gap;
			MyClearCustom.Bounds = new Rectangle(5, Y2, Art.DialogButtonWidth, Art.DialogButtonHeight);
			MyAddCustom.Bounds = new Rectangle(5 + Art.DialogButtonWidth + Art.Gap, Y2, Art.DialogButtonWidth, Art.DialogButtonHeight);
			Y2 += MyAddCustom.Height + 10;


			// The wheel is a square whose side is the page height minus two gaps, placed against
			// the page's right edge.
			MyColorWheel.Bounds = new Rectangle(MyWheel.Right - MyWheel.Height + Art.Gap, Art.Gap, (MyWheel.Height - Art.Gap - Art.Gap), (MyWheel.Height - Art.Gap - Art.Gap));

			base.OnResize(e);
			Rendering = true;
		}
	}

	
}
