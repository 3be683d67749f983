/*
 * Displays a URL in one of two ways, chosen by the ShowWebBrowser setting on each navigation and
 * resize. One is an embedded web browser; the other is a WebViewer paired with its own scrollbar.
 * Navigate loads only when the URL differs from the current one. Reload and ForceUrl clear the
 * stored URL first so that a load is forced. Each display control is created lazily on first use,
 * and the control not in use is hidden. OnResize then sizes whichever is active.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using ZalneMex.Render;
using System.Windows.Forms;

namespace DalraNia.Controls
{
    internal class PageViewer:BaseControl
    {
        WebViewer MyViewer;
        ZalneMex.Render.BaseWebBrowser MyBrowser;

        string MyScriptId;
        string MyUrl;
        ZalneMex.Controls.ScrollPlusControl MyScroll;
        bool MyShowScrollbars=false;
        string MyFrame;
        /// <summary>
        /// Post data from the last Navigate call, which Reload sends again.
        /// </summary>
        Dictionary<string, string> MyPost;

        public PageViewer(string NewBaseUrl)
        {
            SetStyle(ZalneMex.Render.ControlStyles.SupportsTransparentBackColor, true);
            BackColor = ZalneMex.RenderColors.Transparent;
        }

        /// <summary>
        /// Scrolling shifts the viewer up by the scroll value inside this control.
        /// </summary>
        void MyScroll_OnValueChanged(object Value)
        {
            MyViewer.Top = -MyScroll.Value;
        }

        public string ScriptId
        {
            get { return MyScriptId; }
            set
            {
                MyScriptId = value;
            }
        }

        /// <summary>
        /// Toggling also lays the control out again, because the viewer's width depends on whether
        /// the bar takes space.
        /// </summary>
        public bool ShowScrollbars
        {
            get { return MyShowScrollbars; }
            set
            {
                if (MyShowScrollbars!=value)
                {
                    MyShowScrollbars=value;
                    if (MyScroll != null)
                        MyScroll.Visible = value;
                    OnResize(null);
                }
            }
        }

        public string FrameName
        {
            get { return MyFrame; }
            set
            {
                // Stored so that a viewer created later gets the same frame name.
                MyFrame = value;
                if (MyViewer!=null)
                    MyViewer.FrameName=value;
            }
        }

         /// <summary>
         /// Clears MyUrl first so Navigate's unchanged-URL check cannot skip the load. It then
         /// loads the same URL again with the stored post data.
         /// </summary>
         public void Reload()
        {
             string TmpUrl = MyUrl;
             MyUrl = null;
             ForceUrl(TmpUrl, MyPost);
        }

        /// <summary>
        /// Forgetting MyUrl makes Navigate load even when the URL has not changed.
        /// </summary>
        public void ForceUrl(string NewUrl)
        {
            MyUrl = null;
            Navigate(NewUrl, null);
        }

        public void ForceUrl(string NewUrl, Dictionary<string, string> Post)
        {
            MyUrl = null;
            Navigate(NewUrl, Post);
        }

        /// <summary>
        /// Post is always stored, but nothing else happens when the URL equals the current one.
        /// Otherwise the setting picks the browser or the viewer, the other one is hidden, and the
        /// chosen one is created on first use.
        /// </summary>
        public void Navigate(string value, Dictionary<string, string> Post)
        {
            MyPost = Post;
            if (MyUrl != value)
            {
                MyUrl = value;
                if (SoftwareSettings.GetBoolean("ShowWebBrowser", false))
                {
                    if (MyBrowser == null)
                    {
                        MyBrowser = new BaseWebBrowser();
                        MyBrowser.Visible = false;
                        MyBrowser.ScrollBarsEnabled = ShowScrollbars;
                        Controls.Add(MyBrowser);
                    }
                    if (MyViewer != null)
                        MyViewer.Visible = false;
                    if (MyScroll != null)
                        MyScroll.Visible = false;
                    if (!string.IsNullOrEmpty(MyUrl))
                    {
                        // With post data the browser navigates to the URL directly. Without it,
                        // the browser loads a wrapper page whose full-size iframe shows the URL,
                        // and the iframe's scrolling attribute follows ShowScrollbars.
                        if (Post != null)
                        {
                            MyBrowser.Navigate(MyUrl, Post);
                        }
                        else
                        {
                            StringBuilder S = new StringBuilder();
                            S.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
                            S.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" style=\"overflow:hidden;\">");
                            S.Append("<body style=\"overflow:hidden;border:0;background-color:transparent;\">");
                            S.Append("<iframe src=\"" + Tools.AttEncode(MyUrl) + "\" frameborder=0 style=\"position:absolute;left:0;top:0;width:100%;height:100%;overflow:hidden;border:0;background-color:transparent;\" allowtransparency=\"true\"");
                            S.Append(" allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen");
                            if (ShowScrollbars)
                                S.Append(" scrolling=\"auto\"");
                            else
                                S.Append(" scrolling=\"no\"");
                            S.Append(" ></iframe></body></html>");
                            MyBrowser.DocumentText = S.ToString();
                        }
                    }
                    else
                        MyBrowser.DocumentText = "<html></html>";
                    // A null URL or "about:blank" (in any letter case) hides the browser. An empty
                    // URL still gets the empty page but stays visible.
                    if (MyUrl == null || MyUrl.ToLower() == "about:blank")
                        MyBrowser.Visible = false;
                    else
                        MyBrowser.Visible = true;
                }
                else
                {
                    if (MyBrowser != null)
                        MyBrowser.Visible = false;
                    // The viewer and its scrollbar are created together, so MyScroll is non-null
                    // whenever MyViewer is.
                    if (MyViewer == null)
                    {
                        MyViewer = new WebViewer();
                        MyScroll = new ZalneMex.Controls.ScrollPlusControl();
                        MyScroll.Maximum = 0;
                        MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
                        MyScroll.Visible = ShowScrollbars;
                        MyViewer.FrameName = MyFrame;
                        Controls.Add(MyViewer);
                        Controls.Add(MyScroll);
                    }
                    MyScroll.Visible = ShowScrollbars;
                    MyViewer.Url = MyUrl;
                    MyViewer.Post(Post);
                    if (MyUrl == null || MyUrl.ToLower() == "about:blank")
                        MyViewer.Visible = false;
                    else
                        MyViewer.Visible = true;

                }
                // A newly loaded page starts scrolled to the top.
                if (MyScroll != null)
                    MyScroll.Value=0;
                OnResize(null);
            }
        }

        public void Open(string NewUrl, bool NewShowScrollbars)
        {
            ShowScrollbars=NewShowScrollbars;
            Navigate(NewUrl, null);
        }

        /// <summary>
        /// In browser mode the browser just fills the control.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (SoftwareSettings.GetBoolean("ShowWebBrowser", false))
            {
                if (MyBrowser != null)
                    MyBrowser.Size = Size;
                return;
            }
            int VertWidth = Tools.VScrollWidth;
            if (MyViewer!=null)
            {
                // With scrollbars, the viewer is narrowed by the bar width and made as tall as its
                // content, but never shorter than the control. Any excess height becomes the
                // scroll range: content 900 pixels high in a 600-pixel control gives a maximum of
                // 300.
                if (ShowScrollbars)
                    MyViewer.Size = new System.Drawing.Size(Width - VertWidth, Math.Max(Height, MyViewer.GetHeight(Width - VertWidth)));
                else
                    MyViewer.Size = new System.Drawing.Size(Width, Height);
            }
            if (MyScroll != null)
            {
                if (MyViewer.Height > Height)
                    MyScroll.Maximum = MyViewer.Height - Height;
                else
                    MyScroll.Maximum = 0;
                MyScroll.Bounds = new System.Drawing.Rectangle(Width - VertWidth, 0, VertWidth, Height);
            }
        }
    }
}
