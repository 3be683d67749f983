/*
 * Tracks which keys are currently held by watching key-down and key-up window messages in a
 * message filter, storing them in a static set that the static queries read; the state only
 * changes while an instance is registered as an application message filter.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ZalneMex.Render;
using Keys = ZalneMex.Render.Keys;

namespace ZalneMex.Utilities
{
	public class KeyboardInfo : IMessageFilter
	{
		private const int WM_KEYDOWN     = 0x100;
		private const int WM_SYSKEYDOWN  = 0x104;
		private const int WM_KEYUP       = 0x101;
		private const int WM_SYSKEYUP    = 0x105;

		static private Dictionary<Keys, bool> MyKeys = new Dictionary<Keys, bool>();
        public bool PreFilterMessage(ref Message m)
        {
			if(m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
			{
                Keys C = (Keys)((int)m.WParam);
				if(!MyKeys.ContainsKey(C))
				{
					MyKeys.Add(C, true);
				}
			} 
			else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
			{
				Keys C = (Keys)((int)m.WParam);
				if(MyKeys.ContainsKey(C))
				{
					MyKeys.Remove(C);
				}
			}
			// Returning false lets every message continue to its window; the filter only observes.
			return false;
		}

		static public bool IsPressed(Keys K)
		{
			return MyKeys.ContainsKey(K);
		}

		static public bool IsAddPressed
		{
			get
			{
				return MyKeys.ContainsKey(Keys.ShiftKey) ;
			}
		}
		
		static public bool IsRemovePressed
		{
			get
			{
				return MyKeys.ContainsKey(Keys.ControlKey) ;
			}
		}
	}

}
