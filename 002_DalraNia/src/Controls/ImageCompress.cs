/*
 * Writes a RenderImage as a JPEG or PNG, either to a file or as a Base64 string, choosing the PNG
 * bit depth from the export setting. In automatic mode GetColorList scans the raw pixels to count
 * distinct colours and detect transparency, and the save methods pick 8-bit PNG for few colours,
 * 32-bit when transparency is found, and otherwise 24-bit, or JPEG in the file path when allowed.
 * The Base64 and file variants use different colour thresholds for opaque images.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using ZalneMex.Render;
using DalraNia.Animation;

namespace DalraNia.Controls
{
    class ImageCompress
    {
        /// <summary>
        /// JPEG quality is clamped to the range 0.01 to 1 before saving, so 0 becomes 0.01 and 1.5
        /// becomes 1; the requested value is logged first.
        /// </summary>
        public static string SaveBase64Jpeg(RenderImage B, float Quality)
        {
            ZalneMex.Tools.WriteLine(Quality);
            if (Quality < 0.01) Quality = 0.01f;
            if (Quality > 1) Quality = 1;
            return B.SaveJPEGToBase64(Quality);
        }

        /// <summary>
        /// Same clamping as SaveBase64Jpeg, writing to a file instead of a string.
        /// </summary>
        public static void SaveJpeg(RenderImage B, string Filename, float Quality)
        {
            ZalneMex.Tools.WriteLine(Quality);
            if (Quality < 0.01) Quality = 0.01f;
            if (Quality > 1) Quality = 1;
            B.SaveJPEG(Filename, Quality);
        }

        /// <summary>
        /// Filename is not used; the image is encoded in automatic mode.
        /// </summary>
        public static string SaveBase64Image(RenderImage C, string Filename)
        {
            return SaveBase64Image(C, ImageExport.ImageExportAuto);
        }

        /// <summary>
        /// Returns null for an export value not listed in the switch.
        /// </summary>
        public static string SaveBase64Image(RenderImage C, ImageExport Export)
        {
            bool HasAlpha = false; Dictionary<Color, int> ColorList = null;
            switch (Export)
            {
                case ImageExport.ImageExportPNG32:
                    return C.SavePNGToBase64(32);

                case ImageExport.ImageExportPNG24:
                    return C.SavePNGToBase64(24);

                case ImageExport.ImageExportPNG8:
                    return C.SavePNGToBase64(8);

                case ImageExport.ImageExportSafePNG8:
                    return C.SavePNGToBase64(8, true); // slower


                case ImageExport.ImageExportAuto:
                    HasAlpha = false;
                    ColorList = GetColorList(C, Export, out HasAlpha);
                    // Opaque images qualify for 8-bit with under 10000 colours, translucent ones
                    // only with under 1000; e.g. 3000 opaque colours gives 8-bit, while 3000
                    // colours with alpha gives 32-bit.
                    if (ColorList.Count < 1000 && HasAlpha) return C.SavePNGToBase64(8);
                    if (ColorList.Count < 10000 && !HasAlpha) return C.SavePNGToBase64(8);
                    if (HasAlpha) return C.SavePNGToBase64(32);
                    return C.SavePNGToBase64(24);

                default:
                    return null;
            }
        }


        public static string SaveRenderImage(RenderImage C, string Filename)
        {
            return SaveRenderImage(C, Filename, ImageExport.ImageExportAuto, false);
        }

        /// <summary>
        /// Returns the extension actually written, "png" or "jpg"; the caller needs it because
        /// automatic mode may switch to JPEG.
        /// </summary>
        public static string SaveRenderImage(RenderImage C, string Filename, ImageExport Export, bool AllowJpg)
        {
            string Extension = "png";
            bool HasAlpha = false; Dictionary<Color, int> ColorList = null;
            switch (Export)
            {
                case ImageExport.ImageExportPNG32:
                    C.SavePNG(Filename, 32); break;

                case ImageExport.ImageExportPNG24:
                    C.SavePNG(Filename, 24); break;

                case ImageExport.ImageExportPNG8:
                    C.SavePNG(Filename, 8); break;

                case ImageExport.ImageExportSafePNG8:
                    C.SavePNG(Filename, 8, true);break; // slower
                    
                case ImageExport.ImageExportAuto:
                    HasAlpha = false;
                    ColorList = GetColorList(C, Export, out HasAlpha);
                    // The opaque threshold here is 5000 colours, lower than the 10000 used for
                    // Base64 output.
                    if (ColorList.Count < 1000 && HasAlpha) C.SavePNG(Filename, 8);
                    else if (ColorList.Count < 5000 && !HasAlpha) C.SavePNG(Filename, 8);
                    else if (HasAlpha) C.SavePNG(Filename, 32);
                    else
                    {
                        if (AllowJpg == true)
                        {
                            // Every ".png" in the path is replaced; a path without it keeps its
                            // name even though JPEG data at fixed quality 0.85 is written.
                            Filename = Filename.Replace(".png", ".jpg");
                            Extension = "jpg";
                            C.SaveJPEG(Filename, 0.85f);
                        }
                        else
                            C.SavePNG(Filename, 24);
                    }
                    break;

            }
            return Extension;
        }


        /// <summary>
        /// Counts distinct colours and reports whether any pixel counts as translucent; a null or
        /// zero-sized image yields an empty dictionary and HasAlpha false.
        /// </summary>
        unsafe private static Dictionary<Color, int> GetColorList(RenderImage NewImage, ImageExport Export, out bool HasAlpha)
        {
            Dictionary<Color, int> ColorList = new Dictionary<Color, int>();
            if (NewImage == null || NewImage.Width == 0 || NewImage.Height == 0) { HasAlpha = false; return ColorList; }
            int Width = NewImage.Width;
            int Height = NewImage.Height;
            HasAlpha = false;

            // Any exception ends the scan and the colours counted so far are returned.
            try
            {
                Color C;
                // The buffer is walked as Width*Height consecutive 4-byte pixels with no row
                // padding, reading the bytes as blue, green, red, alpha.
                byte* Ptr = (byte*)NewImage.CreatePointerToData();
                for (int j=0;j<Height;j++)
                {
                    for (int i = 0; i < Width; i++)
                    {
                        C = Color.FromArgb(*(Ptr + 3), *(Ptr + 2), *(Ptr + 1), *(Ptr + 0));
                        if (!ColorList.ContainsKey(C))
                        {
                            if (C.A < 255)
                            {
                                // In automatic mode a translucent pixel on the outer border with
                                // alpha 100 or more does not count as transparency, so an edge
                                // pixel of alpha 150 is ignored while alpha 50 on the edge or 200
                                // in the interior sets HasAlpha.
                                if (Export == ImageExport.ImageExportAuto &&
                                    (i == 0 || j == 0 || i == Width - 1 || j == Height - 1) && C.A >= 100)
                                {
                                }
                                else
                                {
                                    HasAlpha = true;
                                }
                                ColorList.Add(C, 0);
                            }
                            else
                                ColorList.Add(C, 2);
                        }
                        else
                        {
                            ColorList[C]++;
                            // Repeated colours re-apply the same border rule, since a colour first
                            // seen on the border may later appear inside the image.
                            if (C.A < 255 && !(Export == ImageExport.ImageExportAuto &&
                                (i == 0 || j == 0 || i == Width - 1 || j == Height - 1) && C.A >= 100))
                                HasAlpha = true;
                        }
                        Ptr += 4;
                    }
                }
                NewImage.ReleasePointerToData();
            }
            catch { }
            return ColorList;
        }

    }
}
