using System;
using System.IO;
using System.Net;

namespace ZalneMex
{
    /// <summary>
    /// One file download that runs on its own thread.
    /// Position and Length report progress; Success or Failed (with Error) tell how it ended, and
    /// Filename is the local file once it succeeded. The file is written under a temporary name
    /// and renamed at the end, so a partial file never stands under Filename.
    /// </summary>
    public class CacheDownload
    {
        private string MyUrl;
        private string MyFilename;
        private long MyLength;
        private long MyPosition;
        private bool MySuccess;
        private bool MyFailed;
        private bool MyCancel;
        private string MyError;

        public CacheDownload(string NewUrl, string NewFilename)
        {
            MyUrl = NewUrl;
            MyFilename = NewFilename;
            SafeThread.Start(new VEmpty(Run)).IsBackground = true;
        }

        /// <summary>
        /// File URLs are read directly; web URLs go through Tools.CreateWebRequest, so the proxy
        /// and login preferences apply.
        /// </summary>
        private void Run()
        {
            string Temp = MyFilename + ".part";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(MyFilename));
                Uri Url = new Uri(MyUrl);
                WebRequest Request = Url.IsFile ? WebRequest.Create(Url) : Tools.CreateWebRequest(MyUrl);
                using (WebResponse Response = Request.GetResponse())
                using (Stream Input = Response.GetResponseStream())
                using (FileStream Output = File.Create(Temp))
                {
                    MyLength = Response.ContentLength;
                    byte[] Buffer = new byte[65536];
                    int Count = Input.Read(Buffer, 0, Buffer.Length);
                    while (Count > 0 && !MyCancel)
                    {
                        Output.Write(Buffer, 0, Count);
                        MyPosition += Count;
                        Count = Input.Read(Buffer, 0, Buffer.Length);
                    }
                }
                if (MyCancel)
                {
                    File.Delete(Temp);
                    MyError = "Cancelled";
                    MyFailed = true;
                    return;
                }
                if (File.Exists(MyFilename))
                {
                    File.Delete(MyFilename);
                }
                File.Move(Temp, MyFilename);
                MySuccess = true;
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                MyError = E.Message;
                MyFailed = true;
            }
        }

        /// <summary>
        /// Stops the download at the next block; it then ends as failed.
        /// </summary>
        public void Cancel()
        {
            MyCancel = true;
        }

        public string Url
        {
            get { return MyUrl; }
        }

        public string Filename
        {
            get { return MyFilename; }
        }

        /// <summary>
        /// The size the server announced, or -1 when it is unknown.
        /// </summary>
        public long Length
        {
            get { return MyLength; }
        }

        public long Position
        {
            get { return MyPosition; }
        }

        public bool Success
        {
            get { return MySuccess; }
        }

        public bool Failed
        {
            get { return MyFailed; }
        }

        public string Error
        {
            get { return MyError; }
        }
    }
}
