/*
 * Shows a picker of online demos. The constructor starts a background download of an XML list for
 * the current language. Each usable entry becomes a DemoButton in a grid inside a scroll area. A
 * click closes the form with an OK result and DemoUrl set to that button's reference. LoadDemos
 * runs on a SafeThread and hands the downloaded text to LoadXML on the UI thread, and a failure at
 * either stage shows up as the grid's Error text. Create reuses a live instance and only calls
 * LoadMax on it, so the list is downloaded once per instance.
 */
using ZalneMex.Render;
using System.Xml;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    public class DemosForm : RenderForm
    {
        /// <summary>
        /// Set by Create and cleared by MyForm_Disposed, so at most one picker exists at a time.
        /// </summary>
        private static DemosForm MyForm;
        private ScrollControl MyScroll = new ScrollControl();
        private GridViewer MyList = new GridViewer();
        /// <summary>
        /// Stays null until a button is clicked. The setter lets it be assigned from outside as
        /// well.
        /// </summary>
        private string MyDemoUrl;

        public static DemosForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new DemosForm();
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }
            return MyForm;
        }

        public string DemoUrl
        {
            get
            {
                return MyDemoUrl;
            }
            set
            {
                MyDemoUrl = value;
            }
        }

        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }

        public DemosForm()
            : base(true, false)
        {
            this.Icon = ImageManager.GetIconFromImage("Download");
            this.Text = Lang.Get("Demos");

            MyList.GridSize = GridSizes.Demo;
            // The grid shows "Loading" until LoadDemos clears it after the download.
            MyList.Info = Lang.Get("Loading");

            this.Controls.Add(MyScroll);
            MyScroll.Control = MyList;

            SetInnerSize(new System.Drawing.Size(600, 400));
            CenterParent();
            LoadMax(true);

            Tools.Track(Tools.PlatformCode + "Demos");
            // Static subscription that is removed when the form is disposed. Any image that finishes
            // loading repaints this form.
            ImageCache.OnImageLoaded += new VString(DemoButton_OnImageLoaded);
            // The handler is removed with a fresh delegate to the same method, which .NET delegate
            // equality matches to the one added above.
            this.Disposed += delegate { ImageCache.OnImageLoaded -= new VString(DemoButton_OnImageLoaded); };
            // The download is started last, after the form is sized and the image handler is
            // attached.
            SafeThread.Start(new VEmpty(LoadDemos));
        }

        /// <summary>
        /// Runs on whichever thread loaded the image. The repaint is passed to the UI thread with
        /// Invoke when that is needed.
        /// </summary>
        private void DemoButton_OnImageLoaded(string Url)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VEmpty(this.Invalidate));
                return;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Runs on the background thread. The language value is converted to text and URL-encoded
        /// into the query. Parsing goes through Invoke because LoadXML creates controls and adds
        /// them to the grid. An exception from building the URL, downloading or invoking replaces
        /// the Loading text with the exception message.
        /// </summary>
        private void LoadDemos()
        {
            try
            {
                string MyUrl = "http://www.demo-gallery.example/xml.aspx?Task=GetAllRecords&Data=AnimatorGallery&Language=" + Tools.UrlEncode(((object)DalreTo.Language).ToString());
                Tools.WriteLine(MyUrl);
                string Source = Tools.DownloadText(MyUrl);
                MyList.Info = null;
                if (this.InvokeRequired)
                {
                    this.Invoke(new VString(LoadXML), Source);
                }
                else
                {
                    LoadXML(Source);
                }
            }
            catch (System.Exception ex)
            {
                MyList.Info = null;
                MyList.Error = ex.Message;
            }
        }

        /// <summary>
        /// The root's children are walked from the last one back to the first, so buttons are added
        /// in reverse document order. An entry is kept only when both its Reference and Title are
        /// non-empty. If parsing fails, the message is shown and tracked with the build number, and
        /// buttons already added stay. The grid is refreshed and the form repainted in every case.
        /// </summary>
        private void LoadXML(string Source)
        {
            try
            {
                XmlDocument MyXml = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the downloaded text
                // are not fetched.
                MyXml.XmlResolver = null;
                MyXml.LoadXml(Source);
                XmlNode MyNode;
                DemoButton MyDemoButton;
                for (MyNode = MyXml.DocumentElement.LastChild; MyNode != null; MyNode = MyNode.PreviousSibling)
                {
                    MyDemoButton = new DemoButton(MyNode);
                    if (!string.IsNullOrEmpty(MyDemoButton.Reference) && !string.IsNullOrEmpty(MyDemoButton.Title))
                    {
                        MyList.Add(MyDemoButton);
                        MyDemoButton.Click += new VObject(B_Click);
                    }
                }
            }
            catch(System.Exception ex)
            {
                MyList.Error = ex.Message;
                Tools.Track("Temp Exception (" + Tools.Version.Build + ") Bad Demo XML " + ex.Message);
            }
            MyList.Refresh();
            this.Invalidate();
        }

        /// <summary>
        /// Value is the clicked DemoButton. Its Reference is stored before Close so the caller can
        /// read DemoUrl once the dialog returns OK.
        /// </summary>
        private void B_Click(object Value)
        {
            DemoButton MyDemoButton = (DemoButton)Value;
            this.DialogResult = Render.DialogResult.OK;
            MyDemoUrl = MyDemoButton.Reference;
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
