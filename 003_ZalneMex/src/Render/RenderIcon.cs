/*
 * Holds one System.Drawing Icon, which can be loaded from an embedded resource, a stream, a file
 * path, an existing Icon or a native handle, and hands it out, writes it to a file and disposes
 * it. The field can stay null, and Save and Dispose both check for that.
 */
using System;
using System.Drawing;
using System.IO;

namespace ZalneMex.Render
{
    /// <summary>
    /// Wrapper around a GDI icon
    /// </summary>
    public class RenderIcon : IDisposable
    {
        Icon MyIcon;

        public RenderIcon(Type NewType, string Location)
        {
            MyIcon = new Icon(NewType, Location);
        }

        public RenderIcon(Stream Source)
        {
            MyIcon = new Icon(Source);
        }

        /// <summary>
        /// A null or empty path creates no icon, so GetIcon returns null and Save writes nothing.
        /// </summary>
        public RenderIcon(string Location)
        {
            if (!string.IsNullOrEmpty(Location))
            {
                MyIcon = new Icon(Location);
            }
        }

        public RenderIcon(Icon NewIcon)
        {
            MyIcon = NewIcon;
        }

        public RenderIcon(IntPtr H)
        {
            MyIcon = Icon.FromHandle(H);
        }

        public Icon GetIcon()
        {
            return MyIcon;
        }

        public void Save(string Filename)
        {
            if (MyIcon != null)
            {
                // FileMode.Create truncates an existing file of that name.
                FileStream F = File.Open(Filename, FileMode.Create, FileAccess.Write);
                MyIcon.Save(F);
                F.Close();
            }
        }

        public void Dispose()
        {
            if (MyIcon != null)
            {
                MyIcon.Dispose();
                // Clearing the field makes a second Dispose a no-op, and a later Save writes no
                // file.
                MyIcon = null;
            }
        }
    }
}
