/*
 * Modal player window that plays a TimelineData through a TimelineMoviePlayer inside a
 * TimelineMoviePlayerHolder, with an optional MovieControl strip along the bottom. The static Show
 * reuses one form in MyPlayer. It assigns the movie, which sizes the window to the movie and the
 * screen, then shows the form as a dialog; playback starts in OnShown and stops in OnClosing.
 * Events run both ways: the strip's pause, resume, restart, seek and fullscreen requests call into
 * the player, and the player's playing and position changes update the strip. The
 * ShowMovieControls setting decides both the window size and the layout in OnResize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Languages;

using DalraNia.Controls;
using DalraNia.Animation;
using DalraNia.AudioVideo;
using ZalneMex;

namespace DalraNia.Forms
{
    class TimelinePlayer : RenderForm
    {
        #region Vars
        private TimelineMoviePlayer MyMovie;
        static TimelinePlayer MyPlayer = null;
        private MovieControl MyControls;
        private TimelineMoviePlayerHolder MyHolder = new TimelineMoviePlayerHolder();
        private Scene MyStartScene;
        #endregion
        public TimelinePlayer() : base()
        {
            ControlsHeight = 28;

            Icon = ImageManager.GetIconFromImage("Play");

            CenterParent();

            string RegVer = Tools.Version.ToString();


            this.Text = Lang.Get("Timeline");

            Controls.Add(MyHolder);

            // The player is built against the holder and then set as the holder's control, so each
            // refers to the other.
            MyMovie = new TimelineMoviePlayer(MyHolder);
            MyHolder.Control = MyMovie;

            bool ShowControls = SoftwareSettings.GetBoolean("ShowMovieControls", true);
            MyControls = new MovieControl();

            MyControls.ShowControls(PlayerState.PlayingTimeline);
            MyControls.ShowSeconds = true;

            Controls.Add(MyControls);

            MyControls.OnPause += new VEmpty(MyControls_OnPause);
            MyControls.OnResume += new VEmpty(MyControls_OnResume);
            MyControls.OnRestart += new VEmpty(MyControls_OnRestart);

            // Visibility follows the setting read above, and the Movie setter sets it again each
            // time a movie is assigned.
            MyControls.Visible = ShowControls;

            MyControls.OnSelectFrame += new VDouble(MyControls_OnSelectFrame);
            MyControls.OnFullscreen += new VEmpty(MyControls_OnFullscreen);

            MyMovie.OnPlayingChanged += new VBoolean(MyMovie_OnPlayingChanged);
            MyMovie.OnPositionChanged += new VIntInt(MyMovie_OnPositionChanged);

            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);

        }
        /// <summary>
        /// Height in pixels of the control strip, used both when sizing the window in the Movie
        /// setter and when splitting InnerBounds in OnResize.
        /// </summary>
        int ControlsHeight;

        private void DalreTo_OnLanguageChanged()
        {
            this.Text = Lang.Get("Timeline");
        }
        private void HideControls()
        {
            MyMovie.HideControls();
        }
        private void MyControls_OnFullscreen()
        {
            Rendering = false;
            // Fullscreen is flipped while rendering is off, and rendering is turned back on
            // afterwards.
            Fullscreen = !Fullscreen;
            Rendering = true;
        }
        /// <summary>
        /// Seeking keeps the current state: a jump during playback keeps playing from Value, and
        /// otherwise the player moves there and stays stopped.
        /// </summary>
        private void MyControls_OnSelectFrame(double Value)
        {
            if (MyMovie.IsPlaying)
            {
                MyMovie.GotoAndPlay(Value);
            }
            else
            {
                MyMovie.GotoAndStop(Value);
            }
        }
        private void MyMovie_OnPositionChanged(int Value1, int Value2)
        {
            MyControls.SetPosition(Value1, Value2);
        }
        private void MyMovie_OnPlayingChanged(bool Value)
        {
            MyControls.SetPlaying(Value);
        }
        private void MyControls_OnRestart()
        {
            // Restart always plays from position 0, even when the movie was paused.
            MyMovie.GotoAndPlay(0);
        }

        private void MyControls_OnResume()
        {
            MyMovie.Resume();
        }

        private void MyControls_OnPause()
        {
            MyMovie.Pause();
        }
        #region Functions
        public TimelineData Movie
        {
            get
            {
                return MyMovie.Movie;
            }
            // Sizes the window from the movie's Scale. VerticalDocument takes the width and three
            // quarters of it as the height, HorizontalDocument takes the height and four thirds of
            // it as the width, and other scales use the movie's own size. ControlsHeight is added
            // to the height when the strip is shown, so a VerticalDocument 800 wide with controls
            // gives 800 by 628.
            set
            {
                MyMovie.Movie = value;
                MyStartScene = MyMovie.Movie.CurrentScene;

                Size NewSize = new Size(600, 400);

                MyControls.ShowDebug = false;

                float Scalar;
                Rectangle WorkingArea;

                if (!SoftwareSettings.GetBoolean("ShowMovieControls", true))
                {
                    MyControls.Visible = false;
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:
                            NewSize = new Size(MyMovie.Movie.Width, (int)((float)MyMovie.Movie.Width * .75));
                            break;
                        case MovieScale.HorizontalDocument:
                            NewSize = new Size((int)((float)MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height);
                            break;
                        default:
                            NewSize = new Size(MyMovie.Movie.Width, MyMovie.Movie.Height);
                            break;
                    }
                }
                else
                {
                    MyControls.Visible = true;
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:
                            NewSize = new Size(MyMovie.Movie.Width, (int)((float)MyMovie.Movie.Width * .75) + ControlsHeight);
                            break;
                        case MovieScale.HorizontalDocument:
                            NewSize = new Size((int)((float)MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height + ControlsHeight);
                            break;
                        default:
                            NewSize = new Size(MyMovie.Movie.Width, MyMovie.Movie.Height + ControlsHeight);
                            break;
                    }
                }

                    Scalar = 1;
                    // The working area is looked up through MyPlayer, so MyPlayer must already
                    // hold this form before Movie is set, as Show arranges.
                    WorkingArea = ZalneMex.Render.SystemInformation.GetWorkingArea(MyPlayer);


                    // The width is fitted first with a 25 pixel margin, then the height with a 50
                    // pixel margin, each keeping the aspect ratio; the strip height is already
                    // included, so it is scaled as well. For example, a 1600 by 900 movie with
                    // controls is 1600 by 928, and in a 1280 by 1000 working area Scalar is 1255 /
                    // 1600 = 0.784375, giving 1255 by 727, which is within the 950 height limit.
                    if (NewSize.Width > WorkingArea.Width - 25)
                    {
                        Scalar = ((float)WorkingArea.Width - 25f) / ((float)NewSize.Width);
                        NewSize = new Size((int)((float)NewSize.Width * Scalar), (int)((float)NewSize.Height * Scalar));
                    }
                    if (NewSize.Height > WorkingArea.Height - 50)
                    {
                        Scalar = ((float)WorkingArea.Height - 50f) / ((float)NewSize.Height);
                        NewSize = new Size((int)((float)NewSize.Width * Scalar), (int)((float)NewSize.Height * Scalar));
                    }

                SetInnerSize(new Size(NewSize.Width, NewSize.Height));
                MyHolder.Scale = MyMovie.Movie.Scale;
            }

        }
        protected override void OnShown(EventArgs e)
        {
            // Playback starts only once the window is shown, after the Movie setter has sized it.
            MyMovie.Start();
            base.OnShown(e);
        }
        #endregion
        #region Core
        public static void Show(RenderForm Parent, TimelineData NewMovie)
        {
            // Audio is preloaded before the dialog opens whenever the movie's library has any.
            if (NewMovie.Library.HasAudio)
            {
                AudioPlayer.PreloadAudio();
            }

            if (MyPlayer == null)
            {
                MyPlayer = new TimelinePlayer();
                MyPlayer.Disposed += new EventHandler(MyPlayer_Disposed);
            }
            MyPlayer.Movie = NewMovie;
            MyPlayer.ShowDialog(Parent);
            // Mono raises Shown on a form's first show only, so there the player is not reused.
            if (Tools.IsRunningOnMac && MyPlayer != null) MyPlayer.Dispose();
        }
        /// <summary>
        /// Any disposal, including the Mac disposal in Show, clears MyPlayer so that the next Show
        /// builds a new form.
        /// </summary>
        private static void MyPlayer_Disposed(object sender, EventArgs e)
        {
            MyPlayer = null;
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The loop is stopped and the player's control items and toggle are cleared before the
            // base closing runs.
            MyMovie.StopLoop();
            MyMovie.ClearControlItems();
            MyMovie.UnToggle();
            base.OnClosing(e);
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // Without controls the holder fills the inner area. With them, the bottom
            // ControlsHeight pixels go to the strip: a 600 by 428 inner area gives a 600 by 400
            // holder above a 600 by 28 strip starting at Bottom - 28.
            if (!SoftwareSettings.GetBoolean("ShowMovieControls", true))
            {
                MyHolder.Bounds = InnerBounds;
            }
            else
            {
                MyHolder.Bounds = new Rectangle(InnerBounds.Left, InnerBounds.Top, InnerBounds.Width, InnerBounds.Height - ControlsHeight);
                MyControls.Bounds = new Rectangle(InnerBounds.Left, InnerBounds.Bottom - ControlsHeight, InnerBounds.Width, ControlsHeight);
            }

            base.OnResize(e);
            Rendering = true;
        }


        #endregion
    }
}
