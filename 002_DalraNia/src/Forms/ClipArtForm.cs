using System.Xml;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using DalraNia.Controls;

namespace DalraNia.Forms
{
    /// <summary>
    /// Single-instance clip art gallery, the DemosForm pattern with ClipArtButton tiles. The
    /// gallery is a media RSS feed whose address is the "ClipArtUrl" setting; it is downloaded on
    /// a background thread, and ImageUrl holds the picture chosen.
    /// </summary>
    class ClipArtForm : RenderForm
    {
        private static ClipArtForm MyForm;
        private ScrollControl MyScroll = new ScrollControl();
        private GridViewer MyList = new GridViewer();
        private string MyImageUrl;

        /// <summary>
        /// A second call returns the open form and calls LoadMax on it instead of building another.
        /// </summary>
        public static ClipArtForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new ClipArtForm();
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }
            return MyForm;
        }

        public string ImageUrl
        {
            get
            {
                return MyImageUrl;
            }
        }

        /// <summary>
        /// Clearing the slot lets the next Create build a new form once this one is disposed.
        /// </summary>
        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }

        public ClipArtForm()
            : base(true, false)
        {
            this.Icon = ImageManager.GetIconFromImage("ClipArt");
            this.Text = Lang.Get("ClipArt");

            MyList.GridSize = GridSizes.Demo;
            MyList.Info = Lang.Get("Loading");

            this.Controls.Add(MyScroll);
            MyScroll.Control = MyList;

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            // The handler is removed on Disposed, so later image loads never invalidate a disposed
            // form.
            ImageCache.OnImageLoaded += new VString(ClipArtButton_OnImageLoaded);
            this.Disposed += delegate { ImageCache.OnImageLoaded -= new VString(ClipArtButton_OnImageLoaded); };
            // The download runs off the UI thread, so the form shows at once with the loading
            // text.
            SafeThread.Start(new VEmpty(LoadClipArt));
        }

        private void ClipArtButton_OnImageLoaded(string Url)
        {
            // Images arrive on other threads, and Invalidate must run on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new VEmpty(this.Invalidate));
                return;
            }
            this.Invalidate();
        }

        private void LoadClipArt()
        {
            try
            {
                string Source = Tools.DownloadText(SoftwareSettings.GetString("ClipArtUrl", "http://www.clipart-gallery.example/rss.xml"));
                MyList.Info = null;
                if (this.InvokeRequired)
                {
                    // The feed is parsed and the tiles are added on the UI thread. Invoke waits
                    // until that is done.
                    this.Invoke(new VString(LoadXML), Source);
                }
                else
                {
                    LoadXML(Source);
                }
            }
            catch (System.Exception ex)
            {
                // On a failed download, the error message replaces the loading text.
                MyList.Info = null;
                MyList.Error = ex.Message;
            }
        }

        /// <summary>
        /// Each item element of the feed becomes a tile; items without a picture address are
        /// dropped.
        /// </summary>
        private void LoadXML(string Source)
        {
            try
            {
                XmlDocument MyXml = new XmlDocument();
                // With no resolver, external entities and DTDs named by the downloaded feed are
                // never fetched.
                MyXml.XmlResolver = null;
                MyXml.LoadXml(Source);
                foreach (XmlNode MyNode in MyXml.GetElementsByTagName("item"))
                {
                    ClipArtButton MyButton = new ClipArtButton(MyNode);
                    if (!string.IsNullOrEmpty(MyButton.Url))
                    {
                        MyList.Add(MyButton);
                        MyButton.Click += new VObject(B_Click);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MyList.Error = ex.Message;
            }
            // This runs after a parse error too, so the error text gets shown.
            MyList.Refresh();
            this.Invalidate();
        }

        private void B_Click(object Value)
        {
            // The result is set before Close so that the caller reads OK.
            this.DialogResult = ZalneMex.Render.DialogResult.OK;
            MyImageUrl = ((ClipArtButton)Value).Url;
            this.Close();
        }

        protected override void OnResize(System.EventArgs e)
        {
            Rendering = false;
            MyScroll.Bounds = InnerBounds;
            Rendering = true;
            base.OnResize(e);
        }
    }
}
