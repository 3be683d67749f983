/*
 * Plays a Vimeo video by its id in an embedded web browser, and paints a placeholder whenever that
 * browser is not showing. Open only builds the player URL; Play loads it, but only when the
 * ShowVideoPlayer setting is on. Stop hides the browser and blanks it. PlayingUrl records what
 * Play last handled, so repeated Play calls with the same URL do nothing.
 */
using System.Drawing;
using ZalneMex.Render;
using ZalneMex;
using System.Windows.Forms;

namespace DalraNia.Controls
{
    internal class VimeoPlayer:ZalneMex.Render.RenderControl
    {
        ZalneMex.Render.BaseWebBrowser MyBrowser;

        string MyScriptId;
        string MyUrl;
        /// <summary>
        /// The URL last handled by Play, cleared by Stop.
        /// </summary>
        string PlayingUrl;
        /// <summary>
        /// The id passed to Open; the placeholder shows it as the title.
        /// </summary>
        string MyVideoId;
        public VimeoPlayer()
        {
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
        /// While the browser is visible, base rendering is used. Otherwise a placeholder is painted
        /// on a black background.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            ZalneMex.Render.RenderGraphics G = e.Graphics;
            if (MyBrowser != null && MyBrowser.Visible)
            {
                base.OnRender(e);
            }
            else
            {
                Rectangle ClientRectangle = new Rectangle(0, 0, Width, Height);
                G.FillFlatRectangle(ZalneMex.Render.RenderBrush.Black, ClientRectangle);
                // Sizes the centre symbol box: at most 64, at least 4 smaller than each side, and
                // never below 4. A 50x100 control gives 46.
                int Size = 64;
                if (Size > ClientRectangle.Width - 4)
                    Size = ClientRectangle.Width - 4;
                if (Size > ClientRectangle.Height - 4)
                    Size = ClientRectangle.Height - 4;
                if (Size < 4)
                    Size = 4;



                int ButtonHeight = ZalneMex.Utilities.Art.DialogButtonHeight;
                // The play button is 80% of the button height, capped at a quarter of the width
                // inside the gaps.
                int PlayWidth = (int)(ButtonHeight * 0.8);
                bool OK = true;
                int Gap = ZalneMex.Utilities.Art.Gap;
                if (PlayWidth > (Width - Gap - Gap) / 4)
                    PlayWidth = (Width - Gap - Gap) / 4;

                if (!string.IsNullOrEmpty(MyVideoId))
                {
                    // With an id, a preview area sits above a bottom bar of button height. The bar
                    // holds the play symbol at the left, the title after it and the Vimeo image in
                    // a square at the right.
                    Rectangle Bounds = new Rectangle(ClientRectangle.Left + Gap, ClientRectangle.Top + Gap, Width - Gap - Gap, Height - Gap - Gap - ButtonHeight);
                    Rectangle RB = new Rectangle(ClientRectangle.Left + Gap, ClientRectangle.Bottom - Gap - ButtonHeight, Width - Gap - Gap, ButtonHeight);
                    RectangleF PlayButtonBounds = new RectangleF(ClientRectangle.Left + Gap + 2, RB.Top + (ButtonHeight - PlayWidth) / 2, PlayWidth, PlayWidth);
                    Rectangle TitleBounds = new Rectangle(ClientRectangle.Left + Gap + PlayWidth + 3, RB.Top + 2, Width - 4 - PlayWidth - Gap - Gap, ButtonHeight - 3);

                    // Each piece is drawn only when its box has a positive size, so a very small
                    // control skips some of them.
                    OK = Bounds.Width > 0 && Bounds.Height > 0;
                    if (OK)
                    {
                        // With the video player setting on, the preview is plain black; otherwise
                        // it is a blank-video drawing.
                        if (ZalneMex.SoftwareSettings.GetBoolean("ShowVideoPlayer", false))
                        {
                            e.Graphics.FillFlatRectangle(ZalneMex.Render.RenderBrush.Black, Bounds);
                        }
                        else
                            ZalneMex.Utilities.Art.DrawBlankVideo(e.Graphics, Bounds);
                    }
                    OK = PlayButtonBounds.Width > 0 && PlayButtonBounds.Height > 0;
                    if (OK)
                    {
                        G.FillPath(ZalneMex.Render.RenderBrush.White, ZalneMex.Utilities.ArtSymbols.Get(ZalneMex.Utilities.Symbols.PlaySolid, PlayButtonBounds));
                    }
                    ZalneMex.Utilities.Art.DrawImageInCentre(e.Graphics, ZalneMex.Utilities.ImageManager.Get("Vimeo"), new Rectangle(RB.Right - RB.Height + 2, RB.Top + 2, RB.Height - 2, RB.Height - 2));
                    OK = !string.IsNullOrEmpty(MyVideoId) && TitleBounds.Width > 0 && TitleBounds.Height > 0;
                    if (OK)
                    {
                        string TitleText = MyVideoId;
                        ZalneMex.Utilities.Art.DrawTextInCenterLeft(G, TitleText, ZalneMex.Utilities.Art.TextHeight, RenderBrush.White, TitleBounds);
                    }
                }
                else
                {
                    // Without an id, only a play symbol half the box size is drawn, centred in the
                    // control.
                    G.FillPath(ZalneMex.Render.RenderBrush.White, ZalneMex.Utilities.ArtSymbols.Get(ZalneMex.Utilities.Symbols.PlaySolid, new RectangleF(ClientRectangle.Left + (ClientRectangle.Width - Size) / 2 + Size / 4, ClientRectangle.Top + (ClientRectangle.Height - Size) / 2 + Size / 4, Size / 2, Size / 2)));
                }
            }
        }

        /// <summary>
        /// Acts only when MyUrl differs from the URL last played. On first use the browser is
        /// created hidden on a black page and sized at once. PlayingUrl is recorded even when the
        /// setting is off or the URL is empty, so further calls do nothing until MyUrl changes.
        /// </summary>
        public void Play()
        {
            if (PlayingUrl != MyUrl)
            {
                if (!string.IsNullOrEmpty(MyUrl) && ZalneMex.SoftwareSettings.GetBoolean("ShowVideoPlayer", false))
                {
                    if (MyBrowser == null)
                    {
                        MyBrowser = new BaseWebBrowser();
                        MyBrowser.Visible = false;
                        MyBrowser.ScrollBarsEnabled = false;
                        MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";
                        Controls.Add(MyBrowser);
                        OnResize();
                    }
                    MyBrowser.Navigate(MyUrl);
                    MyBrowser.Visible = true;
                }
                PlayingUrl = MyUrl;
            }
        }

        /// <summary>
        /// Runs only when something was played and a browser exists. It forgets the URL, hides the
        /// browser and blanks it to black, so the next Play loads again.
        /// </summary>
        public void Stop()
        {
            if (PlayingUrl != null && MyBrowser != null)
            {
                PlayingUrl = null;
                MyBrowser.Visible = false;
                MyBrowser.DocumentText = "<html><body style=\"overflow:hidden;background-color:black;\"></body></html>";
            }
        }

        /// <summary>
        /// Builds the player URL from the id with title, byline and portrait turned off, plus
        /// optional loop and autoplay parameters. Nothing loads until Play is called, and an empty
        /// id leaves MyUrl null.
        /// </summary>
        public void Open(string VideoId, bool Loop, bool AutoPlay)
        {
            MyUrl = null;
            MyVideoId = VideoId;
            if (!string.IsNullOrEmpty(VideoId))
            {
                MyUrl = "http://player.vimeo.com/video/" + VideoId + "?title=0&byline=0&portrait=0";
                if (Loop)
                    MyUrl += "&loop=1";
                if (AutoPlay)
                    MyUrl += "&autoplay=1";
            }
        }

        /// <summary>
        /// Sets the browser's bounds in host coordinates from PointToHost, at this control's size.
        /// </summary>
        protected override void OnResize()
        {
            if (MyBrowser != null)
            {
                System.Drawing.Point P = PointToHost();
                MyBrowser.Bounds = new System.Drawing.Rectangle(P.X, P.Y, Width, Height);
            }
        }
    }
}
