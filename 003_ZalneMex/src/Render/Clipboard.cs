using System;
using System.Linq;
using ZalneMex.Languages;
using ZalneMex.Forms;


namespace ZalneMex.Render
{
    /// <summary>Clipboard management</summary>
    public class Clipboard
    {
        // Mono's X11 clipboard says it holds an image but gives none back, so the last one set
        // here is kept for GetImage.
        private static System.Drawing.Image MyImage;

        /// <summary>Does the clipboard contain text? Risky because clipboard not be available</summary>
        /// <returns>If the clipboard contains text</returns>
        public static bool ContainsText()
        {
            //Should never fail, but just in case
            try
            {
                // The clipboard can be locked by another program, so any failure here counts as
                // having no text.
                return System.Windows.Forms.Clipboard.ContainsText();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Get the clipboard contents as text</summary>
        /// <returns>Text of the clipboard</returns>
        public static string GetText()
        {
            try
            {
                // Failures are shown to the user and null is returned, so callers must handle null
                // as well as text.
                return (System.Windows.Forms.Clipboard.GetText());
            }
            catch (Exception e)
            {
                MessageForm.Show(e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                return null;
            }
        }

        /// <summary>Set clipboard text</summary>
        /// <param name="Value">Set the text</param>
        public static void SetText(string Value)
        {
            try
            {
                // A failure is shown to the user and then ignored, so the clipboard may keep its
                // earlier contents.
                System.Windows.Forms.Clipboard.SetText(Value);
            }
            catch (Exception e)
            {
                MessageForm.Show(e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
            }
        }

        /// <summary>Set object</summary>
        /// <param name="Name">Name of the object</param>
        /// <param name="Value">Value to set</param>
        public static void SetData(string Name, object Value)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetData(Name, Value);
                MyImage = Value as System.Drawing.Image;
            }
            catch (Exception e)
            {
                MessageForm.Show(e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
            }
        }

        /// <summary>Does the clipboard contain the named object? Risky because clipboard not be available</summary>
        /// <param name="Name">Name of the object</param>
        /// <returns>If the clipboard contains the object</returns>
        public static bool ContainsData(string Name)
        {
            //Should never fail, but just in case
            try
            {
                // As with ContainsText, a locked clipboard or bad format counts as not containing
                // the object.
                return System.Windows.Forms.Clipboard.ContainsData(Name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Get the named object from the clipboard</summary>
        /// <param name="Name">Name of the object to get</param>
        /// <returns>Object of the clipboard</returns>
        public static object GetData(string Name)
        {
            try
            {
                return (System.Windows.Forms.Clipboard.GetData(Name));
            }
            catch (Exception e)
            {
                MessageForm.Show(e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                return null;
            }
        }

        /// <summary>Does the clipboard contain an image?</summary>
        /// <returns>If the clipboard contains an image</returns>
        public static bool ContainsImage()
        {
            //Should never fail, but just in case
            try
            {
                return System.Windows.Forms.Clipboard.ContainsImage();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Get the clipboard contents as an image</summary>
        /// <returns>Image of the clipboard</returns>
        public static RenderImage GetImage()
        {
            try
            {
                // When the clipboard has no image, a null is passed on to RenderImage rather than
                // returning null directly.
                return new RenderImage((System.Drawing.Bitmap)(System.Windows.Forms.Clipboard.GetImage() ?? MyImage));
            }
            catch (Exception e)
            {
                MessageForm.Show(e.Message, Lang.Get("Error"), "Error", MessageBoxButtons.OK);
                return null;
            }
        }
    }
}
