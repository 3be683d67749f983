/*
 * Plays a Movie inside a modal form, with a strip of playback controls along the bottom, and can
 * swap the movie area for a read-only debug log or an embedded web page. Events from MovieControl
 * drive the MoviePlayer: pause, resume, seek, scene change, restart and fullscreen. Events from
 * the player flow back to update the controls' position and playing state, to feed the debug log,
 * and to open pages or scroll the holder. SetState switches between the three views and freezes
 * the movie while it is hidden. One static instance is reused by Show, which assigns the Movie
 * (resetting the log and sizing the window) before showing it as a dialog.
 */
using System;
using System.Collections.Generic;

using System.Text;

using System.Windows.Forms;
using System.Drawing;
using ZalneMex;
using DalraNia;
using DalraNia.Animation;
using ZalneMex.Utilities;
using DalraNia.Controls;
using ZalneMex.Render;
using ZalneMex.Menus;
using ZalneMex.Controls;
using ZalneMex.Languages;
using System.ComponentModel;
using SystemInformation = ZalneMex.Render.SystemInformation;

namespace DalraNia.Forms
{
    /// <summary>
    /// MyDebug and MyPage are created lazily by SetState the first time their state is entered, so
    /// most code that touches them checks for null first.
    /// </summary>
    class Player : RenderForm
    {
        MoviePlayerHolder MyHolder = new MoviePlayerHolder();

        private MoviePlayer MyMovie;
        /// <summary>
        /// The single shared instance is created by Show and set back to null when the form is
        /// disposed, so the next Show builds a fresh one.
        /// </summary>
        private static Player MyPlayer = null;
        private MovieControl MyControls;
        /// <summary>
        /// Holds the enum's zero value until the Movie setter calls SetState(Playing); SetState
        /// acts only when the new state differs from this one.
        /// </summary>
        private PlayerState State;
        private TextBoxPlus MyDebug;
        private PageViewer MyPage;
        /// <summary>
        /// Pixel height of the controls strip, reserved below the holder in OnResize and added to
        /// the window height in the Movie setter when controls are shown.
        /// </summary>
        private int ControlsHeight = 28;
        StringBuilder MyDebugText = new StringBuilder();
        /// <summary>
        /// The last debug message received, compared with the next one so that consecutive repeats
        /// are dropped.
        /// </summary>
        string MyLastDebugMessage;

        public Player()
            : base(true, false)
        {
            Icon = ImageManager.GetIconFromImage("Play");
            CenterParent();

            string Version = Tools.Version.ToString();


            Text = Lang.Get("Player");

            Controls.Add(MyHolder);
            // The player and its holder reference each other: the player is built on the holder
            // and then assigned back as the holder's control.
            MyMovie = new MoviePlayer(MyHolder);
            MyHolder.Control = MyMovie;
            // This setting sets the initial visibility here, and both the Movie setter and
            // OnResize read it again when laying out.
            bool ShowMovieControls = SoftwareSettings.GetBoolean("ShowMovieControls", true);

            MyControls = new MovieControl();
            MyControls.ShowSeconds = true;
            Controls.Add(MyControls);
            MyControls.OnPause += MyControls_OnPause;
            MyControls.OnRefresh += MyControls_OnRefresh;
            MyControls.OnResume += MyControls_OnResume;
            MyControls.OnRestart += MyControls_OnRestart;

            MyControls.Visible = ShowMovieControls;
            MyControls.OnSelectFrame += new VDouble(MyControls_OnSelectFrame);

            MyControls.OnFullscreen += new VEmpty(MyControls_OnFullscreen);
            MyControls.OnScene += new VInt(MyControls_OnScene);
            MyControls.OnDebug += new VEmpty(MyControls_OnDebug);
            MyControls.OnClearCookies += new VEmpty(MyControls_OnClearCookies);

            MyMovie.OnPlayingChanged += new VBoolean(MyMovie_OnPlayingChanged);
            MyMovie.OnPositionChanged += new VIntInt(MyMovie_OnPositionChanged);
            MyMovie.OnAddDebug += new VString(MyMovie_OnAddDebug);
            MyMovie.OnOpenWebPage += MyMovie_OnOpenWebPage;
            MyMovie.OnScroll += MyMovie_OnScroll;
        }

        /// <summary>
        /// When ScrollBy is true the two values are a relative offset; otherwise they are an
        /// absolute position.
        /// </summary>
        void MyMovie_OnScroll(bool ScrollBy, int Value2, int Value3)
        {
            if (ScrollBy)
            {
                MyHolder.ScrollBy(Value2, Value3);
            }
            else
            {
                MyHolder.ScrollTo(Value2, Value3);
            }
        }

        void MyControls_OnClearCookies()
        {
            if (MyMovie.Movie != null)
            {
                MyMovie.Movie.Cookies.DeleteAll();
            }
        }

        void MyControls_OnRefresh()
        {
            MyPage.Reload();
        }
        

        /// <summary>
        /// Value1 is used as the URL and Value2 as the frame name. SetState must run before
        /// ForceUrl because it creates MyPage on first use. Rendering stays off so that the view
        /// switch and the navigation show up together.
        /// </summary>
        void MyMovie_OnOpenWebPage(string Value1, string Value2, Dictionary<string, string> Dic)
        {
            Controls.HostControl.Rendering = false;
            SetState(PlayerState.WebPage);
            MyPage.ForceUrl(Value1, Dic);
            MyPage.FrameName = Value2;
            MyControls.Address = Value1;
            Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// Messages are always appended to the buffer, even outside the Debug view, so that the
        /// textbox created later by SetState starts with the full log. The textbox is refreshed
        /// only while it is visible, using Invoke when the call comes from another thread.
        /// </summary>
        void MyMovie_OnAddDebug(string Value1)
        {
            if (Value1 != MyLastDebugMessage)
            {
                MyLastDebugMessage = Value1;
                DebugText.Append(Value1 + "\r\n");
                if (State == PlayerState.Debug)
                {
                    if (InvokeRequired)
                    {
                        Invoke(new VEmpty(TSAddDebug));
                    }
                    else
                    {
                        TSAddDebug();
                    }
                }
            }
        }

        StringBuilder DebugText
        {
            get
            {
                return MyDebugText;
            }
        }

        /// <summary>
        /// Replaces the textbox contents with the whole buffer. It has to run on the form's thread,
        /// which is why MyMovie_OnAddDebug marshals the call.
        /// </summary>
        private void TSAddDebug()
        {
            MyDebug.Text = MyDebugText.ToString();
            Invalidate();
        }


        void MyControls_OnDebug()
        {
            SetState(PlayerState.Debug);
        }

        /// <summary>
        /// Changing to the current state does nothing. Otherwise rendering is suspended while
        /// visibility is rearranged, then AddInvalidate queues a redraw before rendering resumes.
        /// </summary>
        void SetState(PlayerState NewState)
        {
            if (State != NewState)
            {
                State = NewState;
                Controls.HostControl.Rendering = false;
                switch (NewState)
                {
                    case PlayerState.Playing:
                        MyMovie.Visible = true;
                        MyControls.ShowControls(NewState);
                        // Clears Freeze repeatedly until it reads false, so playback always
                        // resumes unfrozen.
                        while (MyMovie.Freeze)
                        {
                            MyMovie.Freeze = false;
                        }
                        if (MyDebug != null)
                        {
                            MyDebug.Visible = false;
                        }
                        if (MyPage != null)
                        {
                            MyPage.Visible = false;
                            // The hidden page is sent to about:blank, so no content from the
                            // earlier page stays loaded behind the movie.
                            MyPage.ForceUrl("about:blank");
                        }
                        break;
                    case PlayerState.Debug:
                        // The textbox is built on the first entry into Debug and is filled with
                        // everything logged so far.
                        if (MyDebug == null)
                        {
                            MyDebug = new TextBoxPlus();
                            MyDebug.Multiline = true;
                            MyDebug.ReadOnly = true;
                            MyDebug.Text = MyDebugText.ToString();
                            Controls.Add(MyDebug);
                        }
                        MyDebug.Visible = true;
                        if (!MyMovie.Freeze)
                        {
                            MyMovie.Freeze = true;
                        }
                        MyMovie.Visible = false;
                        HideControls();
                        if (MyPage != null)
                        {
                            MyPage.Visible = false;
                            MyPage.ForceUrl("about:blank");
                        }
                        MyControls.ShowControls(NewState);
                        // OnResize is called on every entry into Debug, so the textbox always
                        // takes the holder's current bounds.
                        OnResize(null);
                        SystemInformation.DoEvents();
                        break;
                    case PlayerState.WebPage:
                        // The page viewer is created once and sized right away. Later entries into
                        // WebPage depend on OnResize having already kept its bounds in line with
                        // the holder.
                        if (MyPage == null)
                        {
                            MyPage = new PageViewer(null);
                            MyPage.ShowScrollbars = true;
                            Controls.Add(MyPage);
                            OnResize(null);
                        }
                        MyPage.Visible = true;
                        // The movie is frozen while the page covers it and is unfrozen again only
                        // by SetState(Playing).
                        if (!MyMovie.Freeze)
                        {
                            MyMovie.Freeze = true;
                        }
                        MyMovie.Visible = false;
                        HideControls();
                        if (MyDebug != null)
                        {
                            MyDebug.Visible = false;
                        }
                        MyControls.ShowControls(NewState);
                        SystemInformation.DoEvents();
                        break;
                    default:
                        break;
                }
                AddInvalidate();
                Controls.HostControl.Rendering = true;
            }
        }

        private void HideControls()
        {
            MyMovie.HideControls();
        }

        void MyControls_OnScene(int Index)
        {
            MyMovie.SetScene(Index);
        }

        void MyControls_OnFullscreen()
        {
            // Rendering is turned off around the toggle so that the window's size change is drawn
            // in a single pass.
            Rendering = false;
            Fullscreen = !Fullscreen;
            Rendering = true;
        }

        /// <summary>
        /// Escape only leaves fullscreen and never enters it, while F11 toggles either way.
        /// Returning true marks the key as handled, and other keys go to the base class.
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            if (keyData.IsEscape && Fullscreen)
            {
                MyControls_OnFullscreen();
                return true;
            }
            if (keyData.IsF11)
            {
                MyControls_OnFullscreen();
                return true;
            }
            return base.OnBaseCmdKeyPressed(keyData);
        }

        /// <summary>
        /// Seeking keeps the current mode: a playing movie continues from the new frame and a
        /// stopped one stays stopped there.
        /// </summary>
        void MyControls_OnSelectFrame(double Value)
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

        void MyMovie_OnPositionChanged(int Value1, int Value2)
        {
            MyControls.SetPosition(Value1, Value2);
        }

        void MyMovie_OnPlayingChanged(bool Value)
        {
            MyControls.SetPlaying(Value);
        }

        /// <summary>
        /// The scene that was current when the movie was assigned; restart returns to it.
        /// </summary>
        Scene MyStartScene;

        /// <summary>
        /// From Debug or WebPage, restart only returns to the movie view without seeking. While
        /// Playing, it goes back to the start scene and plays from position 0.
        /// </summary>
        void MyControls_OnRestart()
        {
            if (State != PlayerState.Playing)
            {
                SetState(PlayerState.Playing);
                return;
            }
            MyMovie.Movie.MoveToScene(MyStartScene);
            MyMovie.GotoAndPlay(0);
        }

        void MyControls_OnResume()
        {
            MyMovie.Resume();
        }

        void MyControls_OnPause()
        {
            MyMovie.Pause();
        }

        /// <summary>
        /// The setter clears the debug log, loads the movie, records its start scene, shows the
        /// movie view, configures the controls and finally sizes the window to fit the movie.
        /// </summary>
        public Movie Movie
        {
            get
            {
                return MyMovie.Movie;
            }
            set
            {
                // Clearing the last message as well keeps the new movie's first debug line from
                // being dropped as a duplicate of the previous movie's last one.
                MyDebugText.Length = 0;
                MyLastDebugMessage = null;
                if (MyDebug != null)
                {
                    MyDebug.Text = "";
                }
                MyMovie.Movie = value;
                MyStartScene = MyMovie.Movie.CurrentScene;
                SetState(PlayerState.Playing);

                // Every branch below replaces this initial size.
                Size CenterSize = new Size(600, 400);
                MyControls.ShowDebug = true;
                MyControls.ShowCookies = true;
                MyControls.ShowCache = true;
                MyControls.SetScenes(MyMovie.Movie.SceneList);

                if (SoftwareSettings.GetBoolean("ShowMovieControls", true) == false)
                {
                    MyControls.Visible = false;

                    // Document scales get a 4:3 frame derived from one side. A VerticalDocument
                    // 800 wide becomes 800x600, and a HorizontalDocument 600 high becomes 800x600
                    // (600/0.75). Any other scale uses the movie's own size.
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:

                            CenterSize = new Size(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75));
                            break;
                        case MovieScale.HorizontalDocument:
                            CenterSize = new Size((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height);
                            break;
                        default:
                            CenterSize = new Size(MyMovie.Movie.Width, MyMovie.Movie.Height);
                            break;
                    }
                }
                else
                {
                    MyControls.Visible = true;


                    // These are the same sizes with ControlsHeight added, so an 800-wide
                    // VerticalDocument becomes 800x628.
                    switch (MyMovie.Movie.Scale)
                    {
                        case MovieScale.VerticalDocument:

                            CenterSize = new Size(MyMovie.Movie.Width, (int)(MyMovie.Movie.Width * 0.75) +ControlsHeight);
                            break;
                        case MovieScale.HorizontalDocument:
                            CenterSize = new Size((int)(MyMovie.Movie.Height / 0.75), MyMovie.Movie.Height + ControlsHeight);
                            break;
                        default:
                            CenterSize = new Size(MyMovie.Movie.Width, MyMovie.Movie.Height + ControlsHeight);
                            break;
                    }
                }
                // The size is shrunk to leave 25 px of horizontal and 50 px of vertical margin.
                // Against a 1280x1024 area, 1600x1228 scales by 1255/1600=0.784 to 1255x963, which
                // already fits the 974 height limit. The height check uses the size after width
                // scaling, and scaling only shrinks, so both limits hold.
                float Scale = 1.0f;
                Rectangle WorkingArea = SystemInformation.GetWorkingArea(MyPlayer);
                if (CenterSize.Width > WorkingArea.Width - 25)
                {
                    Scale = (float)(WorkingArea.Width - 25) / (float)(CenterSize.Width);
                    CenterSize = new Size((int)(CenterSize.Width * Scale), (int)(CenterSize.Height * Scale));
                }
                if (CenterSize.Height > WorkingArea.Height - 50)
                {
                    Scale = (float)(WorkingArea.Height - 50) / (float)(CenterSize.Height);
                    CenterSize = new Size((int)(CenterSize.Width * Scale), (int)(CenterSize.Height * Scale));
                }
                // Sets the inner (client) area rather than the outer window size.
                SetInnerSize(new Size(CenterSize.Width, CenterSize.Height));
                MyHolder.Scale = MyMovie.Movie.Scale;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            MyMovie.Start();
            base.OnShown(e);
        }

        /// <summary>
        /// Audio is preloaded before the form appears when the movie's library has audio.
        /// ShowDialog blocks until the player is closed.
        /// </summary>
        public static void Show(RenderForm Parent, Movie NewMovie)
        {
            if (NewMovie.Library.HasAudio)
            {
                DalraNia.AudioVideo.AudioPlayer.PreloadAudio();
            }
            if (MyPlayer == null)
            {
                MyPlayer = new Player();
                // Clearing the static on dispose makes the next Show create a new form.
                MyPlayer.Disposed += new EventHandler(MyPlayer_Disposed);
            }
            MyPlayer.Movie = NewMovie;
            MyPlayer.ShowDialog(Parent);    
            // Mono raises Shown on a form's first show only, so there the player is not reused.
            if (Tools.IsRunningOnMac && MyPlayer != null) MyPlayer.Dispose();
        }

        static void MyPlayer_Disposed(object sender, EventArgs e)
        {
            MyPlayer = null;
        }

        /// <summary>
        /// Stops the movie loop, clears its control items and undoes its toggled state, then saves
        /// the current movie's cookies before the form closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            MyMovie.StopLoop();
            MyMovie.ClearControlItems();
            MyMovie.UnToggle();
            MyMovie.Movie.Cookies.Save();
            base.OnClosing(e);
        }

        /// <summary>
        /// Only the first key of the combination is passed to the movie, as an int code.
        /// </summary>
        protected override void OnBaseKeyDown(RenderKeyEvent e)
        {
            MyMovie.RunOnKeyPress((int)e.Key.GetFirstKey());
            base.OnBaseKeyDown(e);
        }

        protected override void OnBaseKeyUp(RenderKeyEvent e)
        {
            MyMovie.RunOnKeyRelease((int)e.Key.GetFirstKey());
            base.OnBaseKeyUp(e);
        }

        /// <summary>
        /// With controls hidden, the holder fills the inner area. Otherwise the controls strip
        /// takes the bottom ControlsHeight pixels: an 800x628 inner area gives an 800x600 holder
        /// with the strip at 600–628. The debug box and page viewer always get the holder's bounds.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            if (SoftwareSettings.GetBoolean("ShowMovieControls", true) == false)
            {
                MyHolder.Bounds = InnerBounds;
            }
            else
            {
                MyHolder.Bounds = new Rectangle(InnerBounds.Left, InnerBounds.Top, InnerBounds.Width, InnerBounds.Height - ControlsHeight);
                MyControls.Bounds = new Rectangle(InnerBounds.Left, InnerBounds.Bottom - ControlsHeight, InnerBounds.Width, ControlsHeight);
            }
            if (MyDebug != null)
            {
                MyDebug.Bounds = MyHolder.Bounds;
            }
            if (MyPage != null)
            {
                MyPage.Bounds = MyHolder.Bounds;
            }
            base.OnResize(e);
            Rendering = true;
        }
    }
}
