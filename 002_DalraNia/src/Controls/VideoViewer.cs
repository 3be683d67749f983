/*
 * Shows a video for one URL inside a render control and stands in for the player with drawn
 * placeholders. Open stores the URL and options after closing any current player. Play turns the
 * URL into a local file through ZalneMex.Cache. When a file is available, the file is loaded into
 * a VideoPlayerHolder child, created on first use; otherwise the cache's download status is kept.
 * While no player is visible, OnRender draws a black area with an optional preview image and then
 * a progress bar, the URL text, or a play glyph. When the tracked download succeeds, OnRender
 * points MyUrl at the downloaded file and calls Play again. The player's end and error events are
 * passed on to this control's own events.
 */
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Drawing;
using ZalneMex.Languages;
using ZalneMex.Controls;
using System.Windows.Forms;
using ZalneMex.Forms;
using ZalneMex.Menus;
using DalraNia.Animation;
using DalraNia.AudioVideo;

namespace DalraNia.Controls
{
    class VideoViewer :RenderControl
    {
        public event VObjectString OnError;
        public event VObject OnEnding;

        VideoPlayerHolder MyVideo = null;

        /// <summary>
        /// Holds the volume while no player exists; it is copied into the player when the player is
        /// created.
        /// </summary>
        int MyVolume = 100;

        string MyScriptId = null;

        public VideoViewer()
        {
            
        }

        public string ScriptId { get { return MyScriptId; } set { MyScriptId = value; } }

        /// <summary>
        /// Reads and writes go to the player once it exists; before that they use MyVolume.
        /// </summary>
        public int Volume
        {
            get { if (MyVideo == null) return MyVolume; else return MyVideo.Volume; }
            set { if (MyVideo == null) MyVolume = value; else MyVideo.Volume = value; }
        }

        string MyUrl = null;
        /// <summary>
        /// The URL that Play last handled, so repeated Play calls for the same URL do nothing.
        /// </summary>
        string PlayingUrl = null;
        bool MyLoop = false;
        bool MyAutoPlay = false;
        bool MyShowControls = false;
        Video MyVideoItem;
        /// <summary>
        /// Works only when MyUrl differs from PlayingUrl and the "ShowVideoPlayer" setting is on;
        /// PlayingUrl is updated either way. A non-null File from the cache is reported through
        /// OnError. A non-null Temp loads the player. Otherwise NewDownload is set so that OnRender
        /// reports a later failure once.
        /// </summary>
        public void Play()
        {
            if (PlayingUrl != MyUrl)
            {
                if (!string.IsNullOrEmpty(MyUrl) && SoftwareSettings.GetBoolean("ShowVideoPlayer", false))
                {
                    string File = null;                    string Temp = ZalneMex.Cache.Get(MyUrl, ref File);
                    
                    if (File != null && OnError != null) { OnError(this, File); }
                     
                    if (Temp != null)
                    {
                        if (MyVideo == null)
                        {
                            MyVideo = new VideoPlayerHolder();
                            MyVideo.Volume = MyVolume;
                            MyVideo.OnError += new VObjectString(MyVideo_OnError);
                            MyVideo.OnEnding += new VObject(MyVideo_OnEnding);
                            Controls.Add(MyVideo);
                            // Sizes the new player to the control straight away instead of waiting
                            // for the next resize.
                            OnResize();
                        }
                        MyVideo.Visible = true;
                        MyVideo.ShowControls = MyShowControls;
                        MyVideo.AutoPlay = MyAutoPlay;
                        MyVideo.PreviewImage = PreviewImage;
                        MyVideo.PreviewImageScale = PreviewImageScale;
                        MyVideo.FileName = Temp;
                    }
                    else
                    {
                        NewDownload = true;
                        Download = ZalneMex.Cache.GetStatus(MyUrl);
                    }
                }
                PlayingUrl = MyUrl;
            }
        }

        public void Resume()
        {
            if (MyVideo != null)
                MyVideo.Play();
        }

        /// <summary>
        /// Returns -1 while no player exists; Position below does the same, and its setter ignores
        /// the value.
        /// </summary>
        public double Duration
        {
            get
            {
                if (MyVideo != null)
                    return MyVideo.Duration;
                return -1;
            }
        }

        public double Position
        {
            get
            {
                if (MyVideo != null)
                    return MyVideo.CurrentPosition;
                return -1;
            }
            set
            {
                if (MyVideo != null)
                    MyVideo.CurrentPosition = value;
            }
        }
        
        public Video VideoItem
        {
            get { return MyVideoItem; }
            set { MyVideoItem = value; }
        }

        /// <summary>
        /// When looping, the player simply plays again and OnEnding is not raised.
        /// </summary>
        private void MyVideo_OnEnding(object Value)
        {

            if (MyLoop)
                MyVideo.Play();
            else
                if (OnEnding != null)
                    OnEnding(this);
        }

        void MyVideo_OnError(object Value1, string Value2)
        {
            if (OnError != null)
                OnError(this, Value2);
        }

        /// <summary>
        /// Does nothing unless a URL has been played and a player exists.
        /// </summary>
        public void Stop()
        {
            if (PlayingUrl != null && MyVideo != null)
                MyVideo.Stop();
        }

        /// <summary>
        /// Clears the URLs and the download status, then removes and disposes the player. All of
        /// this runs only when both a played URL and a player exist.
        /// </summary>
        public void Close()
        {
            if (PlayingUrl != null && MyVideo != null)
            {
                PlayingUrl = null;
                MyUrl = null;
                Download = null;
                MyVideo.Stop();
                Controls.Remove(MyVideo);
                MyVideo.Dispose();
                MyVideo = null;
            }
        }


        public RenderImage PreviewImage { get { return MyPreviewImage; } set { MyPreviewImage = value; } }
        RenderImage MyPreviewImage = null;

        public BackImageScale PreviewImageScale { get { return MyPreviewImagescale; } set { MyPreviewImagescale = value; } }

        BackImageScale MyPreviewImagescale = BackImageScale.Hien;

        /// <summary>
        /// Closes any current player first, then stores the new settings; nothing plays until Play
        /// is called.
        /// </summary>
        public void Open(string MP4Url, bool Loop, bool AutoPlay, bool NewShowControls)
        {
            Close();
            MyUrl = MP4Url;
            MyLoop = Loop;
            MyAutoPlay = AutoPlay;
            MyShowControls = NewShowControls;
        }

        public override void OnRender(RenderEvent e)
        {
            RenderGraphics g = e.Graphics;
            

            // A visible player covers the control, so only the child controls are drawn.
            if (MyVideo != null && MyVideo.Visible)
            {
                base.OnRender(e);
                return;
            }
            
            Rectangle FullRec = new Rectangle(0,0,Width,Height);
            
            g.FillFlatRectangle(RenderBrush.Black, FullRec);
            
            if (PreviewImage != null)
            {
                g.SaveState();
                g.ClipRectangle(new Rectangle(0, 0, Width, Height), GraphicsClipTypes.Intersect);
                Art.DrawBackImageScale(g, PreviewImage, FullRec, FullRec.Width, FullRec.Height, FullRec, PreviewImageScale, false);
                g.RestoreState();
            }
            
            int iconSize = 64;
            if (iconSize > FullRec.Width / 2)
                iconSize = FullRec.Width / 2;
            if (iconSize > FullRec.Height / 2)
                iconSize = FullRec.Height / 2;
            if (iconSize < 4)
                iconSize = 4;
            
            int ControlHeight = ZalneMex.Utilities.Art.DialogButtonHeight;
            // The icon side is 80% of the dialog button height, capped at a quarter of the width
            // inside the borders. For example, a height of 30 gives 24, but a width of 60 with
            // borders of 4 caps it at 52 / 4 = 13.
            int IconInset = (int)(ControlHeight * 0.8);
            int Border = ZalneMex.Utilities.Art.Gap;

            if (IconInset > (Width - Border - Border) / 4)
                IconInset = (Width - Border - Border) / 4;
            

            if (Download != null)
            {
                if (!Download.Success)
                {
                    Rectangle rec = Art.DrawVideoPlay(e.Graphics, FullRec, PreviewImage != null);
                    // NewDownload makes sure a failed download raises OnError only once, not on
                    // every repaint.
                    if (Download.Failed)
                    {
                        if (NewDownload)
                        {
                            NewDownload = false;
                            if (OnError != null)
                                OnError(this, Download.Error);
                        }
                    }
                    else
                    {
                        // The progress bar sits below the play glyph's rectangle, a tenth of its
                        // height below it and a tenth of its height tall.
                        Rectangle BorderRec = new Rectangle(rec.Left, rec.Bottom + rec.Height / 10, rec.Width, rec.Height / 10);
                        g.FillFlatRectangle(RenderBrush.DarkerGray, BorderRec);

                        // The check on Length avoids dividing by zero. Position 250 of Length 1000
                        // on a 200-pixel bar fills 50 pixels.
                        if (Download.Length > 0)
                            g.FillFlatRectangle(ZalneMex.Utilities.IconColors.GreenBrush, new Rectangle(BorderRec.Left, BorderRec.Top, (int)(BorderRec.Width * ((float)Download.Position / Download.Length)), BorderRec.Height));
                        g.DrawRectangle(RenderPen.White, BorderRec);

                    }
                }
                else
                {
                    // Once the download has succeeded, its file replaces the URL; because this
                    // differs from PlayingUrl, Play resolves it again and can now load the player.
                    MyUrl = Download.Filename;
                    Play();
                }
            }
            else if (!string.IsNullOrEmpty(MyUrl))
            {
                // Splits the area inside the borders into a preview area and a control strip of
                // DialogButtonHeight at the bottom, which holds the icon and the URL text.
                Rectangle PreviewRec = new Rectangle(
                    FullRec.Left + Border, FullRec.Top + Border,
                    Width - Border - Border,Height - Border - Border - ControlHeight);
                Rectangle ControlRec = new Rectangle(
                    FullRec.Left + Border,FullRec.Bottom - Border - ControlHeight,
                    Width - Border - Border, ControlHeight);
                RectangleF IconRect = new RectangleF(
                    FullRec.Left + Border + 2,ControlRec.Top + (ControlHeight - IconInset) / 2,
                    IconInset, IconInset);
                Rectangle TextRec = new Rectangle(
                    FullRec.Left + Border + IconInset + 3,ControlRec.Top + 2,
                    Width - 4 - IconInset - Border - Border, ControlHeight - 3);
                
                if(PreviewImage == null && PreviewRec.Width > 0 && PreviewRec.Height > 0)
                    ZalneMex.Utilities.Art.DrawBlankVideo(e.Graphics, PreviewRec);

                if (IconRect.Width > 0 && IconRect.Height > 0)
                    ZalneMex.Utilities.Art.DrawVideoPlay(e.Graphics, FullRec, PreviewImage != null);

                if (!string.IsNullOrEmpty(MyUrl) && TextRec.Width > 0 && TextRec.Height > 0)
                {
                    string Text = MyUrl;
                    Art.DrawTextInCenterLeft(g, Text, Art.TextHeight, RenderBrush.White, TextRec);
                }
            }
            else
            {
                ZalneMex.Utilities.Art.DrawVideoPlay(e.Graphics, FullRec, PreviewImage != null);                
            }
        }

        ZalneMex.CacheDownload Download;
        bool NewDownload;

        /// <summary>
        /// Repaints only while a download is being tracked, so the progress bar and the check for
        /// completion in OnRender get a chance to run.
        /// </summary>
        public void UpdateDownload()
        {
            if (Download != null)
                Invalidate();
        }

        /// <summary>
        /// Keeps the player filling the whole control.
        /// </summary>
        protected override void OnResize()
        {
            if (MyVideo != null)
            {
                MyVideo.Size = Size;
            }
            base.OnResize();
        }

    }
}
