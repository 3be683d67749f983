/*
 * Deflate pending-output buffer whose base class is given a 65536-byte capacity.
 */
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace ZalneMex.Render.PNG
{
    internal class DeflaterPending : PendingBuffer
    {
        public DeflaterPending() : base(65536)
        {
        }
    }
}
