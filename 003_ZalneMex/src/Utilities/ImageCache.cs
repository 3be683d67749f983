using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using ZalneMex.Utilities;
using ZalneMex.Render;
using System.Threading;
using System.Drawing;

namespace ZalneMex.Utilities
{
    /// <summary>
    /// In-memory cache of web images keyed by URL; entries live until ClearTemp removes Temp ones
    /// and are otherwise kept for the life of the process.
    /// </summary>
    public class ImageCache
    {
        /// <summary>
        /// This event will get called when the image has been fully loaded.
        /// </summary>
        public static event VString OnImageLoaded;

        /// <summary>
        /// This is the dictionary that holds all of the image caches of the images which are being downloaded.  (if the images are dynamic)
        /// </summary>
        private static Dictionary<string, ImageCacheItem> MyImages = new Dictionary<string, ImageCacheItem>();

        public static RenderForm UIForm;

        /// <summary>
        /// This method will immediately return, with or without a cached image, and at the same
        /// time download the image from the web
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="NewType"></param>
        /// <returns></returns>
        public static RenderImage GetImage(string Url, CacheTypes NewType)
        {
            // The dictionary is read and written both here and on download threads under a lock.
            lock (MyImages)
            {
                if (MyImages.ContainsKey(Url))
                {
                    return MyImages[Url].Image;
                }
                else
                {
                    // A placeholder is added before the download starts, so repeated calls for the
                    // same URL return null until it finishes instead of starting another download; if
                    // the download fails, the placeholder stays and the URL never downloads again.
                    MyImages.Add(Url, new ImageCacheItem(null, NewType));
                    SafeThread.Start(new VObject(DownloadImage), Url);
                    return null;
                }
            }
        }

        /// <summary>
        /// This method is a safe thread for downloading images from the Web
        /// </summary>
        private static void DownloadImage(object OUrl)
        {
            string Url = (string)OUrl;
            try
            {
                HttpWebRequest WebRequest = (HttpWebRequest)Tools.CreateWebRequest(Url);


                WebRequest.AllowAutoRedirect = true;
                WebRequest.UseDefaultCredentials = true;
                WebRequest.Timeout = 30000;

                WebResponse WebResponse = WebRequest.GetResponse();

                ZalneMex.Render.RenderImage NewTS = TSFromStream(WebResponse.GetResponseStream());

                WebResponse.Close();

                // Raised on the download thread, not the UI thread, so handlers must marshal
                // before touching controls.
                lock (MyImages)
                {
                    MyImages[Url].Image = NewTS;
                }

                if (OnImageLoaded != null)
                {
                    OnImageLoaded(Url);
                }
            }
            catch(Exception E)
            {
                // Every failure, including timeouts after 30 seconds, is only written to the
                // console; the caller sees no error and keeps getting null.
                Console.WriteLine(E);
            }
        }
        
        /// <summary>
        /// This method creates an image from the given stream.
        /// </summary>
        /// <param name="Stream"></param>
        /// <returns></returns>
        private static ZalneMex.Render.RenderImage TSFromStream(object Stream)
        {
            return new ZalneMex.Render.RenderImage((System.IO.Stream)Stream);
        }

        /// <summary>
        /// This method clears the temp cache (not really downloaded from the temp folder, stored in memory)
        /// </summary>
        public static void ClearTemp()
        {
            lock (MyImages)
            {
            Dictionary<string, ImageCacheItem>.Enumerator Enumerator = MyImages.GetEnumerator();

            // Keys are gathered first because removing entries while enumerating the dictionary
            // would invalidate the enumerator.
            List<string> ToRemove = new List<string>();

            while (Enumerator.MoveNext())
            {
                if (Enumerator.Current.Value.Type == CacheTypes.Temp)
                {
                    ToRemove.Add(Enumerator.Current.Key);
                    // Entries still downloading have no image yet and are only removed.
                    if (Enumerator.Current.Value.Image != null)
                    {
                        Enumerator.Current.Value.Image.Dispose();
                        Enumerator.Current.Value.Image = null;
                    }
                }
            }

            for (int i = 0; i < ToRemove.Count; i++)
            { 
               MyImages.Remove(ToRemove[i]);
            }
            }
        }
    }

    /// <summary>
    /// Each ImageCache Item is this
    /// </summary>
    class ImageCacheItem
    {
        /// <summary>
        /// Null until the download completes, and reset to null when ClearTemp disposes it.
        /// </summary>
        public RenderImage Image;
        public CacheTypes Type;
        public ImageCacheItem(RenderImage NewImage, CacheTypes NewType)
        {
            this.Image = NewImage;
            this.Type = NewType;
        }
    }
}
