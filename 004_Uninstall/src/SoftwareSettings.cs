/*
 * Supplies fixed product names, a fixed dialog size and two bitmaps read from resources embedded
 * next to the Tools type. Each bitmap is created on first access and then reused.
 */
using System.Drawing;

namespace Uninstall
{
	class SoftwareSettings
	{
		public static string SoftwareName
		{
			get
			{
				return "Uninstaller";
			}
		}
		public static string FullSoftwareName
		{
			get
			{
				return "Drarevex " + SoftwareName;
			}
		}
		private static Bitmap MyDialogBackground;
		public static Bitmap DialogBackground
		{
			get
			{
				if (MyDialogBackground == null)
				{
					// The resource name is resolved against the namespace of Tools, and a missing
					// resource throws instead of returning null.
					MyDialogBackground = new Bitmap(typeof(Tools), "Images.Dialog.png");
				}
				return SoftwareSettings.MyDialogBackground;
			}
		}
		private static Bitmap MyInstallBoxIcon;
		public static Bitmap InstallBoxIcon
		{
			get
			{
				if (MyInstallBoxIcon == null)
				{
					MyInstallBoxIcon = new Bitmap(typeof(Tools), "Images.InstallBox.png");
				}
				return SoftwareSettings.MyInstallBoxIcon;
			}
		}
		public static Size DialogSize
		{
			get
			{
				// Fixed at 400 by 500 pixels.
				return new Size(400, 500);
			}
		}
	}
}
