/*
 * Hosts a VideoPlayer and a MovieControl playback bar inside a render control and relays events
 * both ways between them. Bar actions (pause, resume, restart, seek, volume) call into the player,
 * and player events update the bar's position and playing state. While the video child is hidden,
 * OnRender paints black, an optional preview image and a play glyph. OnResize fits the video to
 * the available area at its aspect ratio, above the bar when ShowControls is on.
 */
using System;
using ZalneMex.Render;
using DalraNia.Controls;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using ZalneMex;
using System.Windows.Forms;
using System.Drawing;

namespace DalraNia.AudioVideo
{
    class VideoPlayerHolder : RenderControl
    {
        public event VObjectString OnError;
        public event VObject OnStopping;
        public event VObject OnEnding;
        private VideoPlayer MyVideo = new VideoPlayer();

        /// <summary>
        /// Pixel height of the playback bar. OnResize subtracts it from the video area only when
        /// ShowControls is true.
        /// </summary>
        private int ControlsHeight = 28;

        private bool MyShowControls;

        private MovieControl MyControls = new MovieControl();

        RenderImage MyPreviewImage;
        private BackImageScale MyPreviewImagescale = BackImageScale.ScaleToFitSameRatio;

        /// <summary>
        /// Both children start hidden. The bar appears through ShowControls, and the video appears
        /// through Play or FileName.
        /// </summary>
        public VideoPlayerHolder()
        {
            Controls.Add(MyVideo);
            Controls.Add(MyControls);

            MyControls.ShowFullscreen = false;
            MyControls.ShowVolume = true;
            MyControls.ShowTime = true;
            MyControls.Visible = false;

            MyControls.OnRestart += new VEmpty(MyControls_OnRestart);
            MyControls.OnPause += new VEmpty(MyControls_OnPause);
            MyControls.OnResume += new VEmpty(MyControls_OnResume);
            MyControls.OnSelectFrame += new VDouble(MyControls_OnSelectFrame);
            MyControls.SetPosition(0, 0);
            MyControls.OnVolumeChanged += new VEmpty(MyControls_OnVolumeChanged);

            MyVideo.OnError += new VObjectString(MyVideo_OnError);
            MyVideo.OnStopping += new VObject(MyVideo_OnStopping);
            MyVideo.OnEnding += new VObject(MyVideo_OnEnding);
            MyVideo.OnPositionChanged += new VObject(MyVideo_OnPositionChanged);
            MyVideo.OnRatioChanged += new VObject(MyVideo_OnRatioChanged);
            MyVideo.OnPause += new VObject(MyVideo_OnPause);
            MyVideo.OnResume += new VObject(MyVideo_OnResume);

            MyVideo.Visible = false;
        }

        /// <summary>
        /// With a preview image, the video is hidden and rewound, so OnRender shows the preview
        /// again. Without one, the video stays visible.
        /// </summary>
        void MyVideo_OnEnding(object Value)
        {
            if (PreviewImage != null)
            {
                // Only set visible false if we have a preview Image, otherwise the movie will just disapear
                MyVideo.Visible = false;
                MyVideo.CurrentPosition = 0;
            }
            if (OnEnding!= null)
            {
                OnEnding(this);
            }
        }

        public RenderImage PreviewImage
        {
            set
            {
                MyPreviewImage = value;
            }
            get 
            {
                return MyPreviewImage;
            }
        }

        public BackImageScale PreviewImageScale
        {
            set
            {
                MyPreviewImagescale = value;
            }
            get
            {
                return MyPreviewImagescale;
            }
        }

        void MyVideo_OnResume(object Value)
        {
            MyControls.SetPlaying(true);
        }

        void MyVideo_OnPause(object Value)
        {
            MyControls.SetPlaying(false);
        }

        void MyControls_OnVolumeChanged()
        {
            MyVideo.Volume = MyControls.Volume;
        }

        /// <summary>
        /// The value is read back after setting so the bar shows the clamped value. For example,
        /// 150 displays as 100.
        /// </summary>
        public int Volume
        {
            set
            {
                MyVideo.Volume = value;
                MyControls.Volume = MyVideo.Volume;
            }
            get
            {
                return MyVideo.Volume;
            }
        }

        private void MyVideo_OnRatioChanged(object Value)
        {
            OnResize();
        }

        /// <summary>
        /// While the player is not running, its timer does not publish positions, so the bar is
        /// moved directly.
        /// </summary>
        void MyControls_OnSelectFrame(double Value)
        {
            MyVideo.CurrentPosition = Value;
            if (MyVideo.Running == false)
            {
                MyControls.SetPosition(Value, MyControls.Duration);
            }
        }

        /// <summary>
        /// Fires at most once per tenth of a second from the player's timer, and updates both the
        /// bar's position and its duration.
        /// </summary>
        private void MyVideo_OnPositionChanged(object Value)
        {
            MyControls.SetPosition(MyVideo.CurrentPosition, MyVideo.Duration);
        }

        void MyControls_OnResume()
        {
            Play();
        }

        /// <summary>
        /// The bar's pause button maps to Stop. The player remembers the last published position,
        /// and Play seeks back to it.
        /// </summary>
        void MyControls_OnPause()
        {
            Stop();
        }

        /// <summary>
        /// Rewinds through this class's CurrentPosition, which also moves the bar, then plays and
        /// sets the bar to its playing state.
        /// </summary>
        void MyControls_OnRestart()
        {
            CurrentPosition = 0;
            Play();
            MyControls.SetPlaying(true);
        }

        /// <summary>
        /// A click plays only once a file name has been set, and it also switches the bar to its
        /// playing state.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            if (string.IsNullOrEmpty(MyVideo.FileName) == false)
            {
                Play();
                MyControls.SetPlaying(true);
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The video is made visible before playing, so a hidden video reappears over the preview.
        /// </summary>
        public void Play()
        {
            if (MyVideo.Visible == false)
            {
                MyVideo.Visible = true;
            }
            MyVideo.Play();
        }
        public void Stop()
        {
            MyVideo.Stop();
        }
        private void MyVideo_OnStopping(object Value)
        {
            if (OnStopping != null)
            {
                OnStopping(this);
            }
        }
        /// <summary>
        /// Hiding the video lets OnRender paint the black background and play glyph in its place.
        /// Value2 is the player's localized message.
        /// </summary>
        private void MyVideo_OnError(object Value1, string Value2)
        {
            MyVideo.Visible = false;
            if (OnError != null)
            {
                OnError(this, Value2);
            }
        }
        /// <summary>
        /// Only a real change toggles the bar and reruns the layout, so assigning the same value
        /// does nothing.
        /// </summary>
        public bool ShowControls
        {
            get
            {
                return MyShowControls;
            }
            set
            {
                if (MyShowControls != value)
                {
                    MyShowControls = value;
                    MyControls.Visible = value;
                    OnResize();
                }
            }
        }

        public bool AutoPlay
        {
            set
            {
                MyVideo.AutoPlay = value;
            }
            get
            {
                return MyVideo.AutoPlay;
            }
        }

        /// <summary>
        /// Reads back the player's value after setting it, so the bar shows the clamped position.
        /// </summary>
        public double CurrentPosition
        {
            get
            {
                return MyVideo.CurrentPosition;
            }
            set
            {
                MyVideo.CurrentPosition = value;
                MyControls.SetPosition(MyVideo.CurrentPosition, MyVideo.Duration);
            }
        }

        public double Duration
        {
            get
            {
                return MyVideo.Duration;
            }
        }

        public string FileName
        {
            get
            {
                return MyVideo.FileName;
            }
            set
            {
                // With AutoPlay on, the video is shown before loading. With it off, it stays
                // hidden and OnRender shows the preview until Play.
                if (AutoPlay &&  MyVideo.Visible == false)
                {
                    MyVideo.Visible = true;
                }
                MyVideo.FileName = value;
            }
        }

        /// <summary>
        /// These steps run only while the video child is hidden, since the visible player window
        /// covers this area. The preview is drawn clipped to the control between SaveState and
        /// RestoreState. The last argument tells DrawVideoPlay whether a preview is present.
        /// </summary>
        public override void OnRender(RenderEvent e)
        {
            if (MyVideo.Visible == false)
            {
                Rectangle rc = new Rectangle(0, 0, Width, Height);
                e.Graphics.FillFlatRectangle(RenderBrush.Black, rc);
                if (PreviewImage != null)
                {
                    e.Graphics.SaveState();
                    e.Graphics.ClipRectangle(new Rectangle(0, 0, Width, Height), GraphicsClipTypes.Replace);
                    Art.DrawBackImageScale(e.Graphics, PreviewImage, rc, rc.Width, rc.Height, rc, PreviewImageScale, false);
                    e.Graphics.RestoreState();
                }
                Art.DrawVideoPlay(e.Graphics, rc, (PreviewImage != null));
            }
            base.OnRender(e);
        }

        protected override void OnResize()
        {
            // The video rectangle starts from this control's origin converted by PointToHost. The
            // bar's bounds use local coordinates.
            Point pt = PointToHost(new Point(0, 0));
            Rectangle Bounds;
            if (ShowControls== true)
            {
                Bounds = new Rectangle(pt.X, pt.Y, Width, Height - ControlsHeight);
                MyControls.Bounds = new Rectangle(0, Height - ControlsHeight, Width, ControlsHeight);
            }
            else
            {
                Bounds = new Rectangle(pt.X, pt.Y, Width, Height);
            }

            // The video is letterboxed and centred. Take a 600 by 300 area at ratio 1.333: because
            // 1.333 < 2, its width is 300 * 1.333 = 400 and it is offset 100 from the left. For a
            // 400 by 300 area at ratio 1.778, its height is 400 / 1.778 = 225 and it is offset 37
            // from the top.
            if (MyVideo.VideoRatio < (float)Bounds.Width / (float)Bounds.Height)
            {
                int k = (int)(Bounds.Height * MyVideo.VideoRatio);
                MyVideo.Bounds = new Rectangle(Bounds.Left + ((Bounds.Width - k) / 2), Bounds.Top, k, Bounds.Height);
            }
            else
            {
                int k = (int)(Bounds.Width / MyVideo.VideoRatio);
                MyVideo.Bounds = new Rectangle(Bounds.Left, Bounds.Top + ((Bounds.Height - k) / 2), Bounds.Width, k);
            }
            base.OnResize();
        }
    }



}
