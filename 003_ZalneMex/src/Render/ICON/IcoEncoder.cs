/*
 * Writes a RenderImage to a file as an icon holding one 32-bit image. The file is a 6-byte icon
 * header, one 16-byte directory entry, a 40-byte bitmap header, the pixels in bottom-up row order
 * and then an AND mask. Pixels are first copied out through the image's raw data pointer into a
 * buffer. The pointer is therefore released before any pixel bytes are written.
 */
using System;
using System.Drawing;
using System.Security.Permissions;
using System.IO;

namespace ZalneMex.Render.ICON
{
    class IcoEncoder
    {
        public static unsafe void Save(RenderImage Img, string _file)
        {
            FileStream fs = new FileStream(_file, FileMode.Create);

            BinaryWriter w = new BinaryWriter(fs);

            w.Write((UInt16)0);
            w.Write((UInt16)1);
            w.Write((UInt16)1);
            // The entry's width and height are single bytes, where 0 stands for 256 in the icon
            // format, so sizes of 256 or more are written as 0.
            if (Img.Width < 256)
            {
                w.Write((Byte)Img.Width);
            }
            else
            {
                w.Write((Byte)0);
            }
            if (Img.Height < 256)
            {
                w.Write((Byte)Img.Height);
            }
            else
            {
                w.Write((Byte)0);
            }
            w.Write((Byte)0);
            w.Write((Byte)0);
            w.Write((UInt16)1);
            w.Write((UInt16)32);
            // Image size is the 40-byte bitmap header plus 4 bytes per pixel plus the mask rows,
            // each padded to 4 bytes; 16×16 gives 40 + 1024 + 64 = 1128.
            int MaskSize = ((Img.Width + 31) / 32) * 4 * Img.Height;
            w.Write((uint)(40 + (Img.Width * Img.Height * 32 / 8) + MaskSize));
            // The image data starts at byte 22, which is the 6-byte header plus the 16-byte entry.
            w.Write((uint)22);
            w.Write((uint)40);
            w.Write((uint)Img.Width);
            // The bitmap header's height covers the colour image and the mask together, so it is
            // twice the icon's height.
            w.Write((uint)(Img.Height * 2));
            w.Write((UInt16)1);
            w.Write((UInt16)32);
            w.Write((uint)0);
            w.Write((uint)0);
            w.Write((uint)0);
            w.Write((uint)0);
            w.Write((uint)0);
            w.Write((uint)0);

            Color[,] buffer = new Color[Img.Width, Img.Height];

            // Each pixel is read as four bytes in blue, green, red, alpha order. The pointer steps
            // 4 bytes per pixel with no row padding, so rows are taken as packed back to back.
            byte* pData = ((byte*)((IntPtr)Img.CreatePointerToData()).ToPointer());
            for (int j = 0; j < Img.Height; j++)
            {
                for (int i = 0; i < Img.Width; i++)
                {
                    buffer[i, j] = Color.FromArgb(*(pData + 3), *(pData + 2), *(pData + 1), *(pData));
                    pData += 4;
                }
            }
            Img.ReleasePointerToData();

            // Rows are written from the bottom up, as bitmap data expects, with each pixel's bytes
            // in blue, green, red, alpha order.
            for (int j = Img.Height - 1; j >= 0; j--)
            {
                for (int i = 0; i < Img.Width; i++)
                {
                    w.Write(buffer[i, j].B);
                    w.Write(buffer[i, j].G);
                    w.Write(buffer[i, j].R);
                    w.Write(buffer[i, j].A);
                }
            }

            // An all-zero AND mask marks every pixel as drawn, leaving transparency to the alpha
            // bytes.
            w.Write(new byte[MaskSize]);

            w.Close();
            fs.Close();
        }

    }
}
