/*
 * Turns a rendered image into Base64 text of its PNG bytes and rejects any result longer than a
 * configured limit.
 */
using System;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.IO;
using ZalneMex.Render.ICON;
using ZalneMex.Languages;

namespace ZalneMex.Render.BASE64
{
    class InlineEncoder
    {
        public String Convert(RenderImage C)
        {
            MemoryStream stream = new MemoryStream();
            C.Save(stream, ImageFormat.Png);
            string Base64Text = System.Convert.ToBase64String(stream.ToArray());
            stream.Close();
            stream.Dispose();
            // MaxBase64Size, default 48, counts thousands of characters, and zero or less turns
            // the check off. With 48, a 50500-character result exceeds 48000 and throws, with 50
            // and 48 in the message after integer division.
            int MBase64Size = SoftwareSettings.GetInteger("MaxBase64Size", 48);
            if (MBase64Size > 0)
            {
                if (Base64Text.Length > (MBase64Size * 1000))
                {
                    throw new Exception(Lang.Get("ErrorBase64TooLarge", Base64Text.Length / 1000, MBase64Size));
                }
            }
            return Base64Text;
        }
    }
}
