/*
 * Keeps two process-wide lookup tables keyed by string, one for images and one for icons, shared
 * by every caller through static methods. Ids are first-come: adding an id that already exists
 * does nothing. GetIconFromImage turns a stored image into an icon on first request and stores the
 * result in the icon table, so later requests for that id return the same icon without converting
 * again.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace ZalneMex.Utilities
{
    public class ImageManager
    {
        private static Dictionary<string, RenderImage> MyImages = new Dictionary<string, RenderImage>();
        private static Dictionary<string, RenderIcon> MyIcons = new Dictionary<string, RenderIcon>();

        /// <summary>
        /// The first image stored under an id stays; later calls with the same id leave it in
        /// place.
        /// </summary>
        public static void Add(string NewId, RenderImage NewImage)
        {
            if (!MyImages.ContainsKey(NewId))
            {
                MyImages.Add(NewId, NewImage);
            }
        }

        public static RenderImage Get(string NewId)
        {
            if (NewId != null && MyImages.ContainsKey(NewId))
            {
                return MyImages[NewId];
            }
            else
            {
                return null;
            }
        }

        public static void AddIcon(string NewId, RenderIcon NewImage)
        {
            if (!ImageManager.MyIcons.ContainsKey(NewId))
            {
                ImageManager.MyIcons.Add(NewId, NewImage);
            }
        }

        public static RenderIcon GetIcon(string NewId)
        {
            if (ImageManager.MyIcons.ContainsKey(NewId))
            {
                return ImageManager.MyIcons[NewId];
            }
            else
            {
                return null;
            }
        }

        public static RenderIcon GetIconFromImage(string NewId)
        {

            if (ImageManager.MyIcons.ContainsKey(NewId))
            {
                return ImageManager.MyIcons[NewId];
            }

            if (ImageManager.MyImages.ContainsKey(NewId))
            {
                RenderImage Img = ImageManager.MyImages[NewId];
                IntPtr NewHandle = Img.GetHicon();
                // A zero handle means no icon; nothing is cached, so the next call tries the
                // conversion again.
                if (NewHandle == IntPtr.Zero) return null;

                RenderIcon Icon = new RenderIcon(NewHandle);
                ImageManager.MyIcons.Add(NewId, Icon);
                return Icon;
            }

            return null;
        }
    }
}
