using System;
using System.Collections.Generic;
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;
using System.Drawing.Imaging;

namespace DalraNia.Controls
{
    /// <summary>
    /// Static filters over 32-bit pixels, read as four bytes per pixel in the order blue, green,
    /// red, alpha, with rows packed width*4 bytes apart. Every method except the four flip and
    /// rotate helpers returns the input instance itself when GetNative() is null. Otherwise they
    /// build and return a new RenderImage and leave the source's pixels as they were.
    /// </summary>
    class ImageEffects
    {
        /// <summary>
        /// The kernel weights sum to 1, so a flat area keeps its value. For example, with a centre
        /// of 100 and four neighbours of 80, the result is 5*100 - 4*80 = 180, which exaggerates
        /// the edge.
        /// </summary>
        public static RenderImage Sharpen(RenderImage img)
        {
            return Apply(img, new int[,] { { 0, -1, 0 }, { -1, 5, -1 }, { 0, -1, 0 } });
        }

        /// <summary>
        /// The weights sum to 25 for an interior pixel, and Apply divides by that sum, so this is a
        /// weighted average with the centre counting 9/25.
        /// </summary>
        public static RenderImage Blur(RenderImage img)
        {
            return Apply(img, new int[,] { { 1, 3, 1 }, { 3, 9, 3 }, { 1, 3, 1 } });
        }

        /// <summary>
        /// Convolves every pixel with a square kernel and divides by the sum of only those weights
        /// whose cells fall inside the image. Kernel row x maps to image rows and column y to image
        /// columns. Each channel, alpha included, is summed separately and clamped to 0..255.
        /// </summary>
        unsafe static RenderImage Apply(RenderImage rimg, int[,] kernel)
        {
            int i, ii;
            byte* pixel;
            byte* result;
            byte* neighbour;
            int numKernels, scaledX, scaledY, kernelValue;
            int newR, newG, newB, newA;

            if (rimg.GetNative() == null)
            {
                return rimg;
            }

            // The kernel must be square, have an odd side from 3 to 25, and have a single centre
            // cell; anything else throws ArgumentException before any pixel is touched.
            if ((kernel.GetLength(0) != kernel.GetLength(1)) || (kernel.GetLength(0) < 3) || (kernel.GetLength(0) > 25) || ((kernel.GetLength(0) % 2) == 0))
            {
                throw (new ArgumentException());
            }

            numKernels = kernel.GetLength(0);

            int width = rimg.Width;
            int height = rimg.Height;

            RenderImage num = new RenderImage(width, height);
            int len = width * 4;

            int xx, startX;
            // Half the kernel side, so kernel index startX sits over the pixel being computed. A
            // 3x3 kernel gives 1, which means offsets of -1..+1.
            startX = numKernels >> 1;

            try
            {
                // The source and result pointers advance together, 4 bytes per pixel. Neighbours
                // are then reached by offsets from the current source pointer instead of absolute
                // addresses.
                IntPtr por = rimg.CreatePointerToData();
                pixel = (byte*)por.ToPointer();
                result = (byte*)(num.CreatePointerToData().ToPointer());

                for (i = 0; i < height; i++)
                    for (ii = 0; ii < width; ii++)
                    {
                        // alphaSum is the sum of the kernel weights actually used, not an alpha
                        // value. It shrinks at borders: for Blur at the top-left corner only cells
                        // [1,1]=9, [1,2]=3, [2,1]=3 and [2,2]=1 are inside, giving 16 instead of
                        // 25.
                        int alphaSum = 0;
                        newA = 0;
                        newR = 0;
                        newG = 0;
                        newB = 0;

                        for (int x = 0; x < numKernels; x++)
                        {
                            scaledX = x - startX;
                            xx = i + scaledX;
                            // Rows above the image are skipped. Once a row is below the image,
                            // every later kernel row is too, so the loop breaks instead of
                            // continuing.
                            if (xx < 0) continue;
                            if (xx >= height) break;
                            for (int y = 0; y < numKernels; y++)
                            {
                                scaledY = y - startX;
                                int yy = ii + scaledY;
                                // Columns outside the image are skipped individually, because the
                                // inner loop can re-enter the image after leaving it only on the
                                // left side.
                                if ((yy < 0) || (yy >= width)) continue;
                                kernelValue = kernel[x, y];
                                // The offset is applied to the moving source pointer: scaledX
                                // whole rows of len bytes, plus scaledY pixels of 4 bytes. This is
                                // only valid because the bounds checks above have already kept xx
                                // and yy inside the image.
                                neighbour = pixel + (scaledX * len) + (scaledY * 4);
                                alphaSum += kernelValue;
                                newA += kernelValue * neighbour[3];
                                newR += kernelValue * neighbour[2];
                                newG += kernelValue * neighbour[1];
                                newB += kernelValue * neighbour[0];
                            }
                        }
                        // A zero weight sum leaves the raw weighted totals undivided. This guards
                        // the integer division against a divide-by-zero.
                        if (alphaSum != 0)
                        {
                            newA /= alphaSum;
                            newR /= alphaSum;
                            newG /= alphaSum;
                            newB /= alphaSum;
                        }
                        // Each channel is clamped to 0..255 before the byte cast, so Sharpen
                        // overshoots such as 300 become 255 and -20 becomes 0 rather than
                        // wrapping.
                        byte* result2 = result + 3;
                        *result2 = (byte)((newA <= 255) ? ((newA < 0) ? 0 : newA) : 255);
                        result2 = result + 2;
                        *result2 = (byte)((newR <= 255) ? ((newR < 0) ? 0 : newR) : 255);
                        result2 = result + 1;
                        *result2 = (byte)((newG <= 255) ? ((newG < 0) ? 0 : newG) : 255);
                        result2 = result;
                        *result2 = (byte)((newB <= 255) ? ((newB < 0) ? 0 : newB) : 255);
                        // Both pointers step one pixel. At the end of a row they land exactly on
                        // the next row's first pixel, because rows are treated as packed with no
                        // padding.
                        result += 4;
                        pixel += 4;
                    }
            }
            catch { }
            // Both images are released after the try block, so a data pointer obtained inside it
            // is always handed back.
            num.ReleasePointerToData();
            rimg.ReleasePointerToData();
            return num;
        }

        public unsafe static RenderImage Grayscale(RenderImage NewImage)
        {
            byte avg;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // An unweighted mean of red, green and blue. For example, (90 + 60 + 30) /
                        // 3 = 60 is written to all three colour bytes, while alpha is copied
                        // unchanged.
                        avg = (byte)((pixel[2] + pixel[1] + pixel[0]) / 3);
                        result[3] = pixel[3];
                        result[2] = avg;
                        result[1] = avg;
                        result[0] = avg;
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }


        public unsafe static RenderImage Negative(RenderImage NewImage)
        {
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);

            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        result[3] = pixel[3];
                        // Each colour byte becomes 255 minus itself (200 becomes 55), so applying
                        // Negative twice restores the colours. Alpha is copied as is.
                        result[2] = (byte)(255 - (byte)(pixel[2]));
                        result[1] = (byte)(255 - (byte)(pixel[1]));
                        result[0] = (byte)(255 - (byte)(pixel[0]));
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public unsafe static RenderImage Noise(RenderImage NewImage, int Strength)
        {
            int avg = 0;
            int len;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);

            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                // len is 2*Strength+1. If Tools.Rnd.Next(len) returns 0..len-1, the shift added to
                // each channel spans -Strength..+Strength. For example, with Strength 10 a red
                // value of 250 becomes 240..260 and is then clamped to 255.
                len = Strength + Strength + 1;
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        result[3] = pixel[3];
                        // Fully transparent pixels get their alpha copied but no colour bytes
                        // written, so noise is only drawn where something is visible.
                        if (pixel[3] > 0)
                        {
                            // Each channel draws its own random number, so red, blue and green are
                            // shifted independently instead of by one shared amount.
                            avg = ((byte)(pixel[2]) - Strength) + Tools.Rnd.Next(len);
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[2] = (byte)(avg);
                            avg = ((byte)(pixel[0]) - Strength) + Tools.Rnd.Next(len);
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[0] = (byte)(avg);
                            avg = ((byte)(pixel[1]) - Strength) + Tools.Rnd.Next(len);
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[1] = (byte)(avg);
                        }
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public unsafe static RenderImage Tint(RenderImage NewImage, Color Col, int Strength)
        {
            int avg = 0;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            // Strength is a percentage of the tint colour that is added to each channel. For
            // example, Col.R = 200 at Strength 50 adds round(100.0) = 100 to red. A negative
            // Strength makes the amounts negative, and the clamps then keep results at 0 or above.
            int R = (int)Math.Round((Col.R * (Strength / 100f)));
            int G = (int)Math.Round((Col.G * (Strength / 100f)));
            int B = (int)Math.Round((Col.B * (Strength / 100f)));

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        result[3] = pixel[3];
                        // Transparent pixels keep their copied alpha and are not tinted.
                        if (pixel[3] > 0)
                        {
                            avg = pixel[2] + R;
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[2] = (byte)(avg);
                            avg = pixel[0] + B;
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[0] = (byte)(avg);
                            avg = pixel[1] + G;
                            if (avg < 0)
                                avg = 0;
                            if (avg > 255)
                                avg = 255;
                            result[1] = (byte)(avg);
                        }
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        /// <summary>
        /// Subtracts the mask's alpha from the image's alpha pixel by pixel, so opaque mask areas
        /// cut holes. The mask is walked in step with NewImage using NewImage's width and height.
        /// </summary>
        public unsafe static RenderImage Erase(RenderImage NewImage, RenderImage Mask)
        {
            int i=0;
            byte* pixel;
            byte* result;
            byte* pixel2;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();

                IntPtr pointer2 = Mask.CreatePointerToData();
                pixel2 = (byte*)pointer2.ToPointer();

                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        byte A = pixel2[3];
                        // For example, a source alpha of 200 and a mask alpha of 150 leave 50. A
                        // mask alpha at or above the source alpha clamps to 0, which fully erases
                        // the pixel.
                        i = pixel[3] - A;

                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[3] = (byte)i;
                        // Colour is copied only where some alpha remains. Erased pixels get alpha
                        // 0 and their colour bytes are not written.
                        if (i > 0)
                        {
                            result[2] = pixel[2];
                            result[1] = pixel[1];
                            result[0] = pixel[0];
                        }
                        pixel += 4;
                        result += 4;
                        pixel2 += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            Mask.ReleasePointerToData();
            return (newBitmap);
        }

        public unsafe static RenderImage Brighten(RenderImage NewImage, int Value)
        {
            int i;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // Alpha passes through, and Value is added to red, blue and green alike. A
                        // negative Value darkens the pixel, and each sum is clamped to 0..255.
                        result[3] = pixel[3];
                        i = pixel[2];
                        i = i + Value;
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[2] = (byte)i;

                        i = pixel[0];
                        i = i + Value;
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[0] = (byte)i;

                        i = pixel[1];
                        i = i + Value;
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[1] = (byte)i;

                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch
            {
            }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public unsafe static RenderImage Contrast(RenderImage NewImage, int Value)
        {
            int i;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        result[3] = pixel[3];
                        i = pixel[2];
                        // Scales each channel's distance from mid-grey 128 by (100 - Value)/100.
                        // For example, with Value 50 a channel of 200 becomes 128 + 72*0.5 = 164.
                        // Value 0 leaves the image unchanged, Value 100 flattens every channel to
                        // 128, and a negative Value widens the spread before clamping.
                        i = 128 + Tools.RoundDouble((i - 128) * ((100 - Value) / 100.0));
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[2] = (byte)i;

                        i = pixel[1];
                        i = 128 + Tools.RoundDouble((i - 128) * ((100 - Value) / 100.0));
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[1] = (byte)i;

                        i = pixel[0];
                        i = 128 + Tools.RoundDouble((i - 128) * ((100 - Value) / 100.0));
                        if (i < 0)
                            i = 0;
                        if (i > 255)
                            i = 255;
                        result[0] = (byte)i;

                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch
            {
            }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public unsafe static RenderImage Shadow(RenderImage NewImage)
        {
            byte i;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w, h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // The shadow keeps the shape's opacity at 60% and makes the colour black.
                        // For example, alpha 200 gives 200*6/10 = 120. The multiplication is done
                        // in int, so it cannot overflow the byte before dividing.
                        i = (byte)(pixel[3] * 6 / 10);
                        result[3] = i;
                        result[2] = 0;
                        result[1] = 0;
                        result[0] = 0;
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch
            {
            }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public unsafe static RenderImage Sepia(RenderImage NewImage)
        {
            byte Value;
            byte* pixel;
            byte* result;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newBitmap = new RenderImage(w,h);
            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                pixel = (byte*)pointer1.ToPointer();
                result = (byte*)(newBitmap.CreatePointerToData()).ToPointer();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        result[3] = pixel[3];
                        // The luminance weights sum to 1.0, so Value stays in 0..255 and the byte
                        // cast only drops the fraction.
                        Value = (byte)(0.299 * pixel[2] + 0.587 * pixel[1] + 0.114 * pixel[0]);
                        // From the grey level, red is raised by 49, green lowered by 14 and blue
                        // lowered by 56, each capped at the ends of the byte range. For example,
                        // Value 100 gives red 149, green 86 and blue 44.
                        result[2] = (byte)((Value > 206) ? 255 : Value + 49);
                        result[1] = (byte)((Value < 14) ? 0 : Value - 14);
                        result[0] = (byte)((Value < 56) ? 0 : Value - 56);
                        pixel += 4;
                        result += 4;
                    }
                }
            }
            catch { }
            newBitmap.ReleasePointerToData();
            NewImage.ReleasePointerToData();
            return newBitmap;
        }

        public static RenderImage FlipHorizontal(RenderImage NewImage)
        {
            // The flip works on a duplicate, so the caller's image is left unchanged.
            RenderImage img = NewImage.Duplicate();
            img.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return img;
        }

        public static RenderImage FlipVertical(RenderImage NewImage)
        {
            RenderImage img = NewImage.Duplicate();
            // Rotate180FlipX is the same transform as RotateNoneFlipY, so this mirrors top to
            // bottom.
            img.RotateFlip(RotateFlipType.Rotate180FlipX);
            return img;
        }

        public static RenderImage RotateClockwise(RenderImage NewImage)
        {
            RenderImage img = NewImage.Duplicate();
            img.RotateFlip(RotateFlipType.Rotate90FlipNone);
            return img;
        }

        public static RenderImage RotateAnticlockwise(RenderImage NewImage)
        {
            RenderImage img = NewImage.Duplicate();
            img.RotateFlip(RotateFlipType.Rotate270FlipNone);
            return img;
        }

        /// <summary>
        /// Fakes a rotation about the vertical axis. Columns are compressed horizontally by
        /// cos(angle), and each column is squeezed vertically about its centre by an amount that
        /// grows with its distance from the full-height edge. The sign of Amount picks which edge
        /// stays full height.
        /// </summary>
        public unsafe static RenderImage TiltX(RenderImage NewImage, int Amount)
        {
            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int width = NewImage.Width;
            int height = NewImage.Height;

            float relScale = 0;
            float offset = 0;
            int x = 0, rest = 0;
            Color a;
            Color b;
            // Amount is read in degrees and only its magnitude sets the angle.
            double rad = ((Math.Abs(Amount) / 180d) * Math.PI);

            // For example, a width of 100 at Amount 60 gives cos 0.5 and an output 50 pixels wide.
            int tiltWidth = (int)(Math.Ceiling(width * Math.Cos(rad)));
            RenderImage newImage = new RenderImage(tiltWidth, height);

            // aa holds the source as Colors indexed [column, row]. bb is the target grid, sized to
            // the source even though only its first tiltWidth columns are written out. Its default
            // entries have alpha 0, which marks them as empty.
            Color[,] aa = new Color[NewImage.Width, NewImage.Height];
            Color[,] bb = new Color[NewImage.Width, NewImage.Height];

            try
            {
                byte* ptr = (byte*)NewImage.CreatePointerToData().ToPointer();
                for (int y = 0; y < height; y++)
                    for (int i = 0; i < width; i++)
                    {
                        aa[i, y] = Color.FromArgb(ptr[3], ptr[2], ptr[1], ptr[0]);
                        ptr += 4;
                    }
            }
            catch { }
            NewImage.ReleasePointerToData();

            int i_2 = 0;
            // Source columns are visited right to left, since the source index is width-1-i_1. i_2
            // is the column's distance from the edge that stays full height.
            for (int i_1 = 0; i_1 < width; i_1++)
            {
                // For a negative Amount, the rightmost source column maps to the last output
                // column, and columns further left are placed nearer the start by i_2*cos.
                if (Amount < 0)
                {
                    i_2 = i_1;
                    rest = (int)(Math.Round(tiltWidth - 1 - i_2 * Math.Cos(rad)));
                }
                else
                {
                    // For a non-negative Amount, i_2 equals the source column index, so source
                    // column 0 stays at output column 0 at full height.
                    i_2 = width - 1 - i_1;
                    rest = (int)(Math.Round(i_2 * Math.Cos(rad)));
                }
                if (rest < 0) rest = 0;

                // relScale drops from 1 toward 1 - 0.5*sin as i_2 grows, and offset centres the
                // shortened column. For example, with width and height 100 and Amount 60, column
                // 50 gets a scale of about 0.78 and an offset of about 10.8, so its 100 rows land
                // on rows 11..88.
                relScale = (float)(1 - 0.5 * i_2 * Math.Sin(rad) / width);
                offset = (float)(((height) - relScale * height) / 2f);

                for (int i = 0; i < height; i++)
                {
                    // Here x is the target row inside column rest.
                    x = (int)(Math.Round(offset + i * relScale));

                    // The first pixel to reach an empty target cell is stored as is. Later source
                    // pixels that round to the same cell are averaged into it channel by channel,
                    // which smooths the squeeze.
                    if (bb[rest, x].A == 0)
                        bb[rest, x] = aa[width - 1 - i_1, i];
                    else
                    {
                        a = aa[width - 1 - i_1, i];
                        b = bb[rest, x];
                        bb[rest, x] = Color.FromArgb((a.A + b.A) / 2, (a.R + b.R) / 2, (a.G + b.G) / 2, (a.B + b.B) / 2);
                    }
                }
            }
            try
            {
                byte* ptr = (byte*)newImage.CreatePointerToData().ToPointer();
                // Only the first tiltWidth columns of bb are copied into the narrower output
                // image.
                for (int i = 0; i < height; i++)
                    for (int i2 = 0; i2 < tiltWidth; i2++)
                    {
                        ptr[3] = bb[i2, i].A;
                        ptr[2] = bb[i2, i].R;
                        ptr[1] = bb[i2, i].G;
                        ptr[0] = bb[i2, i].B;
                        ptr += 4;
                    }
            }
            catch { }
            newImage.ReleasePointerToData();
            return newImage;
        }

        /// <summary>
        /// Does the same as TiltX with rows and columns swapped. Rows are compressed vertically by
        /// cos(angle), and each row is squeezed horizontally about its centre.
        /// </summary>
        public unsafe static RenderImage TiltY(RenderImage NewImage, int Amount)
        {
            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int width = NewImage.Width;
            int height = NewImage.Height;

            float relScale = 0;
            float offset = 0;
            int y = 0, rest = 0;
            Color a;
            Color b;
            double rad = ((Math.Abs(Amount) / 180d) * Math.PI);

            int tiltHeight = (int)(Math.Ceiling(height * Math.Cos(rad)));
            RenderImage newImage = new RenderImage(width, tiltHeight);

            Color[,] aa = new Color[NewImage.Width, NewImage.Height];
            Color[,] bb = new Color[NewImage.Width, NewImage.Height];

            try
            {
                byte* ptr = (byte*)NewImage.CreatePointerToData().ToPointer();
                for (int i2 = 0; i2 < height; i2++)
                    for (int i1 = 0; i1 < width; i1++)
                    {
                        aa[i1, i2] = Color.FromArgb(ptr[3], ptr[2], ptr[1], ptr[0]);
                        ptr += 4;
                    }
            }
            catch { }
            NewImage.ReleasePointerToData();

            int i_2 = 0;
            // Source rows are visited bottom to top. For a negative Amount the bottom row stays
            // full width at the last output row, otherwise the top row stays full width at row 0.
            for (int i_1 = 0; i_1 < height; i_1++)
            {
                if (Amount < 0)
                {
                    i_2 = i_1;
                    rest = (int)(Math.Round(tiltHeight - 1 - i_2 * Math.Cos(rad)));
                }
                else
                {
                    i_2 = height - 1 - i_1;
                    rest = (int)(Math.Round(i_2 * Math.Cos(rad)));
                }
                if (rest < 0) rest = 0;

                relScale = (float)(1 - 0.5 * i_2 * Math.Sin(rad) / height);
                offset = (float)(((width) - relScale * width) / 2f);

                for (int i = 0; i < width; i++)
                {
                    // Despite its name, y is a target column here. bb is indexed [column, row], so
                    // the shrunken row's pixels go to bb[y, rest].
                    y = (int)(Math.Round(offset + i * relScale));

                    // As in TiltX, an empty cell takes the pixel directly, and an occupied one is
                    // replaced by the channel-wise average of both.
                    if (bb[y, rest].A == 0)
                        bb[y, rest] = aa[i, height - 1 - i_1];
                    else
                    {
                        a = aa[i, height - 1 - i_1];
                        b = bb[y, rest];
                        bb[y, rest] = Color.FromArgb((a.A + b.A) / 2, (a.R + b.R) / 2, (a.G + b.G) / 2, (a.B + b.B) / 2);
                    }
                }
            }
            try
            {
                byte* ptr = (byte*)newImage.CreatePointerToData().ToPointer();
                for (int i2 = 0; i2 < tiltHeight; i2++)
                    for (int i1 = 0; i1 < width; i1++)
                    {
                        ptr[3] = bb[i1, i2].A;
                        ptr[2] = bb[i1, i2].R;
                        ptr[1] = bb[i1, i2].G;
                        ptr[0] = bb[i1, i2].B;
                        ptr += 4;
                    }
            }
            catch { }
            newImage.ReleasePointerToData();
            return newImage;
        }

        /// <summary>
        /// Breadth-first flood fill on a Color copy of the image, starting at (X, Y) and spreading
        /// through all eight neighbours. A pixel is filled with C if it matches the colour read at
        /// the start point within Tolerance per channel.
        /// </summary>
        public unsafe static RenderImage FloodFill(RenderImage NewImage, int X, int Y,
            Color C, int Tolerance)
        {
            int x, y;
            byte* ptr;

            if (NewImage.GetNative() == null)
            {
                return NewImage;
            }

            int w = NewImage.Width;
            int h = NewImage.Height;

            RenderImage newImage = new RenderImage(w, h);
            // CB is indexed [x, y]. The fill is done on this copy and then written into a fresh
            // image, so NewImage itself is never painted.
            Color[,] CB = new Color[NewImage.Width, NewImage.Height];

            try
            {
                IntPtr pointer1 = NewImage.CreatePointerToData();
                ptr = (byte*)pointer1.ToPointer();

                for (int yy = 0; yy < h; yy++)
                    for (int xx = 0; xx < w; xx++)
                    {
                        CB[xx, yy] = Color.FromArgb(ptr[3], ptr[2], ptr[1], ptr[0]);
                        ptr += 4;
                    }
            }
            catch { }

            NewImage.ReleasePointerToData();

            // The reference colour is read from the image after its pointer has been released. It
            // is read once and stays fixed, even though the start pixel is repainted on the first
            // step.
            Color BackColor = NewImage.GetColor(X, Y);
            Queue<Point> FillPoints = new Queue<Point>();
            // AddedPoints records every point ever enqueued. This ensures each pixel is queued at
            // most once, so the loop below runs at most width*height times, even if C itself
            // matches BackColor.
            Dictionary<Point, bool> AddedPoints = new Dictionary<Point, bool>();
            Point p = new Point(X, Y);
            FillPoints.Enqueue(p);
            AddedPoints.Add(p, true);
            // Each call handles exactly one queued point, so the loop ends only when no newly
            // matched neighbours are left.
            while (FillPoints.Count > 0)
            {
                ProcessFillQueue(CB, C, BackColor, Tolerance,
                    FillPoints, AddedPoints);
            }

            try
            {
                byte* ptr2 = (byte*)newImage.CreatePointerToData().ToPointer();
                for (y = 0; y < h; y++)
                    for (x = 0; x < w; x++)
                    {
                        ptr2[3] = CB[x, y].A;
                        ptr2[2] = CB[x, y].R;
                        ptr2[1] = CB[x, y].G;
                        ptr2[0] = CB[x, y].B;
                        ptr2 += 4;
                    }
            }
            catch { }
            newImage.ReleasePointerToData();
            return newImage;
        }

        /// <summary>
        /// Tests one dequeued point against BackColor. If it matches, the point is painted and its
        /// unseen in-bounds neighbours are queued. A non-matching point is dropped without
        /// spreading any further.
        /// </summary>
        private static void ProcessFillQueue(Color[,] CB, Color ForeColor, Color BackColor, int Tolerance, Queue<Point> PointQueue, Dictionary<Point, bool> AddedPoints)
        {
            Point p = PointQueue.Dequeue(); // get the first element off the queue
            Color pixel = CB[p.X, p.Y];  // get the pixel color
            // The tolerance is an inclusive band on each of A, R, G and B separately. For example,
            // with a BackColor red of 100 and Tolerance 10, reds from 90 to 110 match. With
            // Tolerance 0 only an exact equality match counts.
            if (pixel == BackColor || (Tolerance > 0 && pixel.A >= BackColor.A - Tolerance && pixel.A <= BackColor.A + Tolerance && pixel.R >= BackColor.R - Tolerance && pixel.R <= BackColor.R + Tolerance && pixel.G >= BackColor.G - Tolerance && pixel.G <= BackColor.G + Tolerance && pixel.B >= BackColor.B - Tolerance && pixel.B <= BackColor.B + Tolerance)) // if the pixel is the back color
            {
                CB[p.X, p.Y] = ForeColor;  // set the fill color, to stop multiple entries of this pixel

                // add the eight pixels around p (p is the pixel we just colored)
                for (int y = p.X - 1; y <= p.X + 1; y++)
                {
                    // The loop names are swapped: y walks X coordinates and x walks Y coordinates.
                    // This is why the new point is built as Point(y, x).
                    for (int x = p.Y - 1; x <= p.Y + 1; x++)
                    {
                        if (y == p.X && x == p.Y) continue; // itself
                        // Neighbours past the left, top, right or bottom of CB are skipped.
                        // GetUpperBound gives width-1 for dimension 0 and height-1 for dimension
                        // 1.
                        if (y < 0 || x < 0 || y > CB.GetUpperBound(0) || x > CB.GetUpperBound(1)) continue;
                        Point newP = new Point(y, x);
                        // Points are marked as added when queued, not when processed. This keeps a
                        // pixel reachable from several matched neighbours from being queued twice.
                        if (!AddedPoints.ContainsKey(newP))
                        {
                            AddedPoints.Add(newP, true);
                            PointQueue.Enqueue(newP);
                        }
                    }
                }
            }
        }

    }
}
