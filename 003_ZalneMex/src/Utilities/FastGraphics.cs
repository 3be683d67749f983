using System;
using System.Drawing;
using ZalneMex.Render;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZalneMex.Utilities
{
	/// <summary>
	/// Copies a bitmap directly onto a window through GDI BitBlt instead of going through GDI+
	/// drawing.
	/// </summary>
	internal class FastGraphics
	{
		public static void DrawRenderImage(Graphics Canvas, RenderImage NewB, Rectangle Box)
		{
			// Empty images or boxes are skipped before any handle is taken, since nothing would be
			// drawn.
			if (NewB.Width > 0 & NewB.Height > 0 & Box.Width > 0 & Box.Height > 0) {
				// gdi32 is not there on the second platform: GDI+ copies the image instead.
				if (Tools.IsRunningOnMac) {
					Canvas.DrawImage(NewB.GetNative(), Box.Left, Box.Top, NewB.Width, NewB.Height);
					return;
				}
				IntPtr MyDC = Canvas.GetHdc();
				IntPtr NewDC = Native.CreateCompatibleDC(MyDC);
				// A new HBITMAP is created on every call. It is selected into the memory DC, and
				// the previous object is saved so it can be restored.
				IntPtr G = Native.SelectObject(NewDC, NewB.GetHbitmap());
				// Copies at the image's own size, not at Box's size, so Box supplies only the
				// position.
				BitBlt(MyDC, Box.Left, Box.Top, NewB.Width, NewB.Height, NewDC, 0, 0, TernaryRasterOperations.SRCCOPY);
				// Restoring the original object hands back the HBITMAP, which is then deleted. A
				// selected bitmap cannot be deleted, so this step must come before DeleteObject.
				IntPtr X = Native.SelectObject(NewDC, G);
				Native.DeleteObject(X);
				Native.DeleteDC(NewDC);
				// The HDC must be released before Canvas is used again, because GDI+ calls on the
				// Graphics fail while it is held.
				Canvas.ReleaseHdc(MyDC);
			}
		}

		public enum TernaryRasterOperations : uint
		{
			/// <summary>dest = source</summary>
			SRCCOPY = 0x00CC0020,
			/// <summary>dest = source OR dest</summary>
			SRCPAINT = 0x00EE0086,
			/// <summary>dest = source AND dest</summary>
			SRCAND = 0x008800C6,
			/// <summary>dest = source XOR dest</summary>
			SRCINVERT = 0x00660046,
			/// <summary>dest = source AND (NOT dest)</summary>
			SRCERASE = 0x00440328,
			/// <summary>dest = (NOT source)</summary>
			NOTSRCCOPY = 0x00330008,
			/// <summary>dest = (NOT src) AND (NOT dest)</summary>
			NOTSRCERASE = 0x001100A6,
			/// <summary>dest = (source AND pattern)</summary>
			MERGECOPY = 0x00C000CA,
			/// <summary>dest = (NOT source) OR dest</summary>
			MERGEPAINT = 0x00BB0226,
			/// <summary>dest = pattern</summary>
			PATCOPY = 0x00F00021,
			/// <summary>dest = DPSnoo</summary>
			PATPAINT = 0x00FB0A09,
			/// <summary>dest = pattern XOR dest</summary>
			PATINVERT = 0x005A0049,
			/// <summary>dest = (NOT dest)</summary>
			DSTINVERT = 0x00550009,
			/// <summary>dest = BLACK</summary>
			BLACKNESS = 0x00000042,
			/// <summary>dest = WHITE</summary>
			WHITENESS = 0x00FF0062,
		}
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, TernaryRasterOperations RasterOp);
	}
}
