using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalneMex
{
    /// <summary>
    /// Keeps web files (videos, sounds) in a folder under the
    /// application directory. Get returns the local path of a file that is ready and otherwise
    /// starts its download in the background and returns null; GetStatus gives that download.
    /// </summary>
    public static class Cache
    {
        private static Dictionary<string, CacheDownload> MyDownloads = new Dictionary<string, CacheDownload>();

        public static string Folder
        {
            get { return SoftwareSettings.AppDirectory + "Cache" + Path.DirectorySeparatorChar; }
        }

        public static string Get(string Url, ref string Message)
        {
            return Get(Url, null, ref Message);
        }

        /// <summary>
        /// A local file is returned as it is. A failed download sets Message to its error, and
        /// is not tried again until Clear.
        /// </summary>
        public static string Get(string Url, string Extension, ref string Message)
        {
            if (File.Exists(Url))
            {
                return Url;
            }
            string Filename = GetFilename(Url, Extension);
            if (File.Exists(Filename))
            {
                return Filename;
            }
            lock (MyDownloads)
            {
                CacheDownload Download;
                if (MyDownloads.TryGetValue(Url, out Download))
                {
                    if (Download.Failed)
                    {
                        Message = Download.Error;
                    }
                }
                else
                {
                    MyDownloads.Add(Url, new CacheDownload(Url, Filename));
                }
            }
            return null;
        }

        public static CacheDownload GetStatus(string Url)
        {
            lock (MyDownloads)
            {
                CacheDownload Download;
                MyDownloads.TryGetValue(Url, out Download);
                return Download;
            }
        }

        /// <summary>
        /// Forgets every download and deletes the cached files; files still being written are
        /// left alone.
        /// </summary>
        public static void Clear()
        {
            lock (MyDownloads)
            {
                MyDownloads.Clear();
            }
            if (Directory.Exists(Folder))
            {
                foreach (string File in Directory.GetFiles(Folder))
                {
                    try
                    {
                        System.IO.File.Delete(File);
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// The name is a hash of the URL, so each URL has one file; the extension comes from the
        /// caller or from the URL's path.
        /// </summary>
        private static string GetFilename(string Url, string Extension)
        {
            if (string.IsNullOrEmpty(Extension))
            {
                string Last = Url.Split('?')[0];
                Last = Last.Substring(Last.LastIndexOf('/') + 1);
                Extension = Last.IndexOf('.') > -1 ? Last.Substring(Last.LastIndexOf('.') + 1) : null;
            }
            StringBuilder Name = new StringBuilder();
            using (MD5 Hash = MD5.Create())
            {
                foreach (byte B in Hash.ComputeHash(Encoding.UTF8.GetBytes(Url)))
                {
                    Name.Append(B.ToString("x2"));
                }
            }
            if (!string.IsNullOrEmpty(Extension))
            {
                Name.Append("." + Extension);
            }
            return Folder + Name;
        }
    }
}
