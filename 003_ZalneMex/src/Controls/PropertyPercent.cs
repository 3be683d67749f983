/*
 * Wraps a SlidePlus slider and a PropertyName label into one property row for percent values. The
 * label sits in a fixed left column and the slider fills the rest, while Min, Max, IsPercent,
 * NotifyOnRelease and Help pass straight through to those children. Slider changes come back out
 * as OnChanged with this row as the sender, and Value converts between the slider's integer and
 * Percent.
 */
using System;
using ZalneMex;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.CustomValues;

namespace ZalneMex.Controls
{
	public class PropertyPercent : RenderControl, PropertyInput
	{
		private VObject df;
		public event VObject OnChanged
		{
			add { VObject d = df;
				VObject comparand;
				// Lock-free subscribe: if another thread replaced df between the read and
				// CompareExchange, the loop retries with the newer list so no handler is lost;
				// remove works the same way.
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Combine(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref df, value2, comparand); } while ((object)d != (object)comparand); }
			remove { VObject d = df;
				VObject comparand;
				do { comparand = d; VObject value2 = (VObject)System.Delegate.Remove(comparand, value); d = System.Threading.Interlocked.CompareExchange<VObject>(ref df, value2, comparand); } while ((object)d != (object)comparand); }
		}

		PropertyName MyName = new PropertyName();
		SlidePlus MySlider = new SlidePlus();

		public PropertyPercent()
		{
			Controls.Add(MyName);
			Controls.Add(MySlider);
			// The 0 to 100 range is only a starting point; the Min and Max properties below
			// overwrite it on the slider.
			MySlider.Min = 0;
			MySlider.Max = 100;
			MySlider.IsPercent = true;
			MySlider.OnChanged += new VObject(MySlider_OnChanged);
			Height = Art.PropertyMediumHeight;
			// Subscribes to static events on DalreTo and Art that keep this instance alive;
			// nothing shown ever unsubscribes.
			DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		public override void Dispose()
		{
			DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			// Handlers come off the static events before the base disposes, so those events stop
			// calling into this row.
			base.Dispose();
		}

		private void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
		}

		public LangText Help
		{
			get
			{
				return MyName.Help;
			}
			set
			{
				MyName.Help = value;
			}
		}

		public bool NotifyOnRelease
		{
			get
			{
				return MySlider.NotifyOnRelease;
			}
			set
			{
				MySlider.NotifyOnRelease = value;
			}
		}

		public bool IsPercent
		{
			get
			{
				return MySlider.IsPercent;
			}
			set
			{
				MySlider.IsPercent = value;
			}
		}

		public override void OnMouseDown(RenderMouseEvent e)
		{
			// Clicking anywhere on the row, including the label, moves keyboard focus to the
			// slider.
			MySlider.Focus();
			base.OnMouseDown(e);
		}

		public int Min
		{
			get { return MySlider.Min; }
			set { MySlider.Min = value; }
		}

		public int Max
		{
			get { return MySlider.Max; }
			set { MySlider.Max = value; }
		}

		private void MySlider_OnChanged(object Value)
		{
			// The slider's value argument is dropped; listeners receive this row instead.
			if (df != null) df(this);
		}

		private void DalreTo_OnLanguageChanged()
		{
			MyName.Refresh();
			Invalidate();
		}

		public LangText Name
		{
			get
			{
				return MyName.Text;
			}
			set
			{
				MyName.Text = value;
			}
		}

		public ZalneMex.CustomValues.Percent Value
		{
			get
			{
				return new Percent((int)MySlider.Value);
			}
			set
			{
				// Writes only on a real change, so assigning the current value leaves the slider
				// alone; the value passes through the Percent constructor and back to int before
				// it is stored.
				if (MySlider.Value != (int)value)
				{
					MySlider.Value = (int)new Percent((int)value);
				}
			}
		}

		protected override void OnResize()
		{
			// The label gets a fixed 125-pixel column; with Width 400 the slider starts at x 125
			// and is 275 wide.
			MyName.Bounds = new Rectangle(0, 0, 125, Height);
			MySlider.Bounds = new Rectangle(125, (Height - MySlider.Height) / 2, Width - 125, Height);
		}
	}
}
