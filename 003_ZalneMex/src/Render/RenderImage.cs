/*
 * Holds one GDI+ Bitmap and exposes it for drawing, pixel reads, raw pixel access, native handles
 * and saving in several formats. Width and height are cached when the bitmap is set and refreshed
 * after RotateFlip. A null bitmap, from an empty path or after Dispose, makes the instance an
 * empty image: sizes read 0, colour reads return transparent, handle requests return zero and
 * saves do nothing. PNG, JPEG and icon output go to encoder classes that receive this wrapper
 * rather than the raw bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZalneMex.Render {
    public class RenderImage : IDisposable
    {
        private Bitmap MyBitmap;
        private int MyWidth;
        private int MyHeight;
        /// <summary>
        /// Lock data from the last CreatePointerToData, kept so that ReleasePointerToData can
        /// unlock the same region.
        /// </summary>
        private BitmapData MyData;

        public IntPtr CreatePointerToData() {
            if (MyBitmap == null) {
                return IntPtr.Zero;
            }
            // Locks the whole bitmap read-only as 32-bit ARGB, so callers read four bytes per
            // pixel from Scan0 whatever the stored format is. The bitmap stays locked, and
            // unusable for other GDI+ calls, until ReleasePointerToData.
            MyData = MyBitmap.LockBits(new Rectangle(0, 0, MyWidth, MyHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            return MyData.Scan0;
        }

        public void ReleasePointerToData() {
            if (MyData != null && MyBitmap != null) {
                MyBitmap.UnlockBits(MyData);
            }
        }

        public RenderImage(Type NewType, string Location) {
            // Loads the resource named Location from the assembly that defines NewType.
            MyBitmap = new Bitmap(NewType, Location);
            MyWidth = MyBitmap.Width;
            MyHeight = MyBitmap.Height;
        }

        public RenderImage(Stream Source) {
            // GDI+ keeps reading from Source for the bitmap's lifetime, so the stream must stay
            // open until this image is disposed.
            MyBitmap = new Bitmap(Source);
            MyWidth = MyBitmap.Width;
            MyHeight = MyBitmap.Height;
        }

        public RenderImage(string Location) {
            // A null or empty path leaves the bitmap null and the instance empty, rather than
            // throwing.
            if (!string.IsNullOrEmpty(Location)) {
                MyBitmap = new Bitmap(Location);
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        public RenderImage(Bitmap NewBitmap) {
            // Takes the given bitmap as its own: Dispose on this wrapper disposes it.
            MyBitmap = NewBitmap;
            if (MyBitmap != null) {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        public RenderImage(int NewWidth, int NewHeight) {
            MyBitmap = new Bitmap(NewWidth, NewHeight);
            if (MyBitmap != null) {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        public RenderImage(int NewWidth, int NewHeight, PixelFormat Format) {
            MyBitmap = new Bitmap(NewWidth, NewHeight, Format);
            if (MyBitmap != null) {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        public void RotateFlip(RotateFlipType RF) {
            if (MyBitmap != null) {
                MyBitmap.RotateFlip(RF);
                // A 90 or 270 degree turn swaps the sides, e.g. 100x50 becomes 50x100, so the
                // cached sizes are read again.
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        public Color GetColor(Point P) {
            if (MyBitmap == null) {
                return RenderColors.Transparent;
            }
            // GetPixel throws for coordinates outside 0..Width-1 and 0..Height-1.
            return MyBitmap.GetPixel(P.X, P.Y);
        }

        public Color GetColor(int X, int Y) {
            if (MyBitmap == null) {
                return RenderColors.Transparent;
            }
            return MyBitmap.GetPixel(X, Y);
        }

        /// <summary>
        /// The handle is a new GDI object owned by the caller, who must free it with DestroyIcon;
        /// GetHbitmap below likewise needs DeleteObject.
        /// </summary>
        public IntPtr GetHicon() {
            if (MyBitmap == null) {
                return IntPtr.Zero;
            }
            return MyBitmap.GetHicon();
        }

        public IntPtr GetHbitmap() {
            if (MyBitmap == null) {
                return IntPtr.Zero;
            }
            return MyBitmap.GetHbitmap();
        }

        public int Width {
            get {
                // Returns 0 once the bitmap is gone, even though the cached size is kept.
                if (MyBitmap == null) {
                    return 0;
                }
                return MyWidth;
            }
        }

        public int Height {
            get {
                if (MyBitmap == null) {
                    return 0;
                }
                return MyHeight;
            }
        }

        public Bitmap GetNative() {
            return MyBitmap;
        }

        public void Save(Stream Source, ImageFormat Format) {
            if (MyBitmap != null) {
                MyBitmap.Save(Source, Format);
            }
        }

        public void Save(string Location, ImageFormat Format) {
            if (MyBitmap != null) {
                MyBitmap.Save(Location, Format);
            }
        }

        public void SavePNG(string Location, int NewBits) {
            SavePNG(Location, NewBits, false);
        }

        public void SavePNG(string Location, int NewBits, bool Safe) {
            if (MyBitmap != null) {
                ZalneMex.Render.PNG.PNGCompress.SaveImage(this, Location, NewBits, Safe);
            }
        }

        public string SavePNGToBase64(int NewBits) {
            return SavePNGToBase64(NewBits, false);
        }

        /// <summary>
        /// Returns null for an empty image.
        /// </summary>
        public string SavePNGToBase64(int NewBits, bool Safe) {
            if (MyBitmap != null) {
                return ZalneMex.Render.PNG.PNGCompress.SaveImageToBase64(this, NewBits, Safe);
            }
            return null;
        }

        public void SaveICO(string Location) {
            if (MyBitmap != null) {
                ZalneMex.Render.ICON.IcoEncoder.Save(this, Location);
            }
        }

        /// <summary>
        /// Same as SavePNG with Safe set to true.
        /// </summary>
        public void SaveSafe(string Location, int NewBits) {
            if (MyBitmap != null) {
                ZalneMex.Render.PNG.PNGCompress.SaveImage(this, Location, NewBits, true);
            }
        }

        public void SaveJPEG(string Location, float Quality) {
            if (MyBitmap != null) {
                // Quality is multiplied by 100 before it reaches the encoder, e.g. 0.85 becomes
                // 85.
                ZalneMex.Render.JPEG.JPEGCompress.Save(this, Location, Quality * 100f);
            }
        }

        public string SaveJPEGToBase64(float Quality) {
            if (MyBitmap != null) {
                return ZalneMex.Render.JPEG.JPEGCompress.SaveToBase64(this, Quality * 100f);
            }
            return null;
        }

        public void Save(string Location) {
            if (MyBitmap != null) {
                MyBitmap.Save(Location);
            }
        }

        public RenderImage Duplicate() {
            if (MyBitmap == null) {
                return null;
            }
            // The clone is a separate Bitmap owned by the new wrapper, so disposing either copy
            // leaves the other usable.
            return new RenderImage((Bitmap)MyBitmap.Clone());
        }

        public void Dispose() {
            if (MyBitmap != null) {
                MyBitmap.Dispose();
                MyBitmap = null;
            }
        }

        public override string ToString() {
            // Reads the cached sizes directly, so after Dispose it still shows the last size
            // rather than 0.
            return "RenderImage (" + MyWidth + "," + MyHeight + ")";
        }
    }
}
