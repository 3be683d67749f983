/*
 * Win32 GDI imports for creating memory device contexts, selecting objects into them and freeing
 * both; a DC from CreateCompatibleDC is released with DeleteDC, other GDI objects with
 * DeleteObject.
 */
using System;
using System.Runtime.InteropServices;
using ZalneMex.Render;

namespace ZalneMex.Utilities
{
    class Native
    {
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll", ExactSpelling=true)]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll", ExactSpelling=true, SetLastError=true)]
		public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr Canvas);
		
	}
}
