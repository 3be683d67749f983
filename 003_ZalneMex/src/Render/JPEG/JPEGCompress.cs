using System;
using System.Drawing.Imaging;
using System.IO;

namespace ZalneMex.Render.JPEG
{
    /// <summary>
    /// Saves a RenderImage as JPEG through the system encoder; Quality runs from 0 to 100.
    /// </summary>
    internal class JPEGCompress
    {
        public static void Save(RenderImage C, string Location, float Quality)
        {
            FileStream FS = File.Open(Location, FileMode.Create, FileAccess.Write);
            Save(C, FS, Quality);
            FS.Close();
        }

        /// <summary>
        /// Like PNGCompress, refuses data larger than the MaxBase64Size setting (in thousands of
        /// characters, 0 for no limit).
        /// </summary>
        public static string SaveToBase64(RenderImage C, float Quality)
        {
            MemoryStream MS = new MemoryStream();
            Save(C, MS, Quality);
            string S = Convert.ToBase64String(MS.ToArray());
            MS.Close();
            int MB = SoftwareSettings.GetInteger("MaxBase64Size", 48);
            if (MB > 0 && S.Length > MB * 1000)
                throw new Exception(Languages.Lang.Get("ErrorBase64TooLarge", S.Length / 1000, MB));
            return "data:image/jpeg;base64," + S;
        }

        private static void Save(RenderImage C, Stream FS, float Quality)
        {
            ImageCodecInfo Codec = null;
            foreach (ImageCodecInfo Info in ImageCodecInfo.GetImageEncoders())
            {
                if (Info.FormatID == ImageFormat.Jpeg.Guid) Codec = Info;
            }
            EncoderParameters Parameters = new EncoderParameters(1);
            Parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(0, Math.Min(100, Quality)));
            C.GetNative().Save(FS, Codec, Parameters);
        }
    }
}
