/*
 * Renders the player's control strip: restart, pause/play or refresh, a scenes menu button, a time
 * progress bar or read-only address box, an optional mute button with volume bar, and a fullscreen
 * button. Clicks and bar selections are turned into the public events. The host pushes state in
 * through SetPosition, SetPlaying, ShowControls and SetScenes. OnResize lays the children out from
 * left to right and from the right edge inward. SetScenes reads the ShowCookies, ShowCache and
 * ShowDebug flags at call time, so set those flags before it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalraNia.Animation;
using DalraNia.Forms;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls
{
    class MovieControl : RenderControl
    {
        //Event To Tell Program When The Debug Is Pressed
        public event VEmpty OnDebug;

        /// <summary>
        /// Raised when the "ClearCookies" item is chosen in the scenes popup menu.
        /// </summary>
        public event VEmpty OnClearCookies;

        //Event To Tell Program When The Pause Is Pressed
        public event VEmpty OnPause;

        //Event To Tell Program When The Refresh Is Pressed
        public event VEmpty OnRefresh;

        //Event To Tell Program When The Restart Is Pressed
        public event VEmpty OnRestart;

        //Event To Tell Program When The Resume Is Pressed
        public event VEmpty OnResume;

        //Event To Tell Program When The Fullscreen Is Pressed
        public event VEmpty OnFullscreen;

        //Event To Tell Program When A Scene Is Selected
        public event VInt OnScene;

        //Event to Tell the program when the volume control is moved
        public event VEmpty OnVolumeChanged;

        //Event To Tell Program When A Position On The Progress Bar Is Selected
        public event VDouble OnSelectFrame;

        //Play And Pause Buttons
        MovieButton MyPause = new MovieButton();
        /// <summary>
        /// Shares its bounds with MyPause in OnResize. ShowControls makes only one of the two
        /// visible, showing refresh only in the WebPage state.
        /// </summary>
        MovieButton MyRefresh = new MovieButton();

        //Restart Button (Goes To Beginning)
        MovieButton MyRestart = new MovieButton();

        //Button For Muting The Volume
        MovieButton MyAudio = new MovieButton();

        //Movie Progress bar (shows progress and duration)
        MovieProgress MyProgress = new MovieProgress();
        /// <summary>
        /// Holds the volume level. It starts at 100, the mute button toggles it between 0 and 100,
        /// and the Volume getter rounds it to an int.
        /// </summary>
        MovieProgress MyAudioProgress = new MovieProgress();

        //Button For Showing Full Screen
        MovieButton MyFullscreen = new MovieButton();

        //Button for showing Scenes menu
        MovieButton MyScenes = new MovieButton();

        //Current position and duration of the movie
        double MyPosition;
        /// <summary>
        /// Starts at 0. SetPosition updates the progress bar's Max only when a different duration
        /// arrives.
        /// </summary>
        double MyDuration;

        //Debug popup menu for scenes and options
        PopupMenu MyMenu = new PopupMenu();

        //Checkbox To Determine If The Debug Item
        //Should Be Shown In Scene View Menu
        bool MyShowDebug;

        //Checkbox To Determine If The Cache Item
        //Should Be Shown In Scene View Menu
        bool MyShowCache;

        //Checkbox To Determine If The Cookies Item
        //Should Be Shown In Scene View Menu
        bool MyShowCookies;

        //Checkbox to show scene menu
        bool MyShowScenes;

        //Checkbox To Determine If The Volume Item
        //Should Be Shown In Scene View Menu
        bool MyShowVolume;

        //Test Box To Show Play Document Name
        TextBoxPlus MyAddress = new TextBoxPlus();

        //Set of Scenes in the current player
        SceneList MySceneList = new SceneList();
        
        /// <summary>
        /// Children are added and wired here. Refresh, scenes, address, mute and volume bar start
        /// hidden until ShowControls, ShowScenes, ShowVolume or SetScenes reveal them.
        /// </summary>
        public MovieControl()
        {

            //Set Control To Solid
            IsSolid = true;
            ClipBounds = true;

            //Add Restart Button To The Panel
            Controls.Add(MyRestart);
            MyRestart.Help = new LangText("~Restart");
            MyRestart.Symbol = Symbols.NeckBrace;
            MyRestart.Click += new VObject(MyRestart_Click);

            //Add Pause Buttons To The Panel
            Controls.Add(MyPause);
            MyPause.Help = new LangText("~Pause");
            MyPause.Symbol = Symbols.MediaPause;
            MyPause.Click += new VObject(MyPause_Click);

            //Add Refresh Button To The Panel
            Controls.Add(MyRefresh);
            MyRefresh.Help = new LangText("~Refresh");
            MyRefresh.Symbol = Symbols.ArrowUturnLeft;
            MyRefresh.Click += new VObject(MyRefresh_Click);
            MyRefresh.Visible = false;

            //Scene Players
            Controls.Add(MyScenes);
            MyScenes.Visible = false;
            MyScenes.Help = new LangText("~Scenes");
            MyScenes.Image = ImageManager.Get("Scene");
            MyScenes.Click += new VObject(MyScenes_Click);

            //Add Scene Progress Bar
            Controls.Add(MyProgress);
            MyProgress.ShowTime = true;
            MyProgress.OnSelect += new VDouble(MyProgress_OnSelect);

            //Add Text box for viewing address
            Controls.Add(MyAddress);
            MyAddress.Visible = false;
            MyAddress.ReadOnly = true;

            Controls.Add(MyAudio);
            MyAudio.Help = new LangText("~Volume");
            MyAudio.Symbol = Symbols.SpeakerLoud;
            MyAudio.Click += new VObject(MyAudio_Click);
            MyAudio.Visible = false;

            Controls.Add(MyAudioProgress);
            MyAudioProgress.OnSelect += new VDouble(MyAudioProgress_OnSelect);
            MyAudioProgress.Visible = false;
            MyAudioProgress.ShowText = false;
            // Starts at full volume, which keeps the speaker-loud symbol set above consistent with
            // the level.
            MyAudioProgress.Value = 100;

            //Add Fullscreen Button
            Controls.Add(MyFullscreen);
            MyFullscreen.Help = new LangText("~Fullscreen");
            MyFullscreen.Symbol = Symbols.ViewFullscreen;
            MyFullscreen.Click += new VObject(MyFullscreen_Click);
        }

        /// <summary>
        /// Any nonzero level goes to 0 and 0 goes to 100, so a level of 40 returns as 100 rather
        /// than 40 after unmuting. The level is changed before OnVolumeChanged fires, so handlers
        /// reading Volume see the new value.
        /// </summary>
        void MyAudio_Click(object Value)
        {
            if (MyAudioProgress.Value > 0)
            {
                MyAudioProgress.Value = 0;
            }
            else
            {
                MyAudioProgress.Value = 100;
            }
            if (OnVolumeChanged != null)
            {
                OnVolumeChanged();
            }
            if (MyAudioProgress.Value == 0)
            {
                MyAudio.Symbol = Symbols.SpeakerMuted;
            }
            else
            {
                MyAudio.Symbol = Symbols.SpeakerLoud;
            }
        }

        public bool ShowSeconds
        {
            get
            {
                return MyProgress.ShowSeconds;
            }
            set
            {
                MyProgress.ShowSeconds = value;
            }
        }

        /// <summary>
        /// Read only when SetScenes builds the menu, so changing it afterwards has no effect until
        /// SetScenes is called again.
        /// </summary>
        public bool ShowCookies
        {
            get
            {
                return MyShowCookies;
            }
            set
            {
                MyShowCookies = value;
            }
        }

        public bool ShowDebug
        {
            get
            {
                return MyShowDebug;
            }
            set
            {
                MyShowDebug = value;
            }
        }

        public bool ShowCache
        {
            get
            {
                return MyShowCache;
            }
            set
            {
                MyShowCache = value;
            }
        }

        public bool ShowTime
        {
            get
            {
                return MyProgress.ShowTime;
            }
            set
            {
                MyProgress.ShowTime = value;
            }
        }

        /// <summary>
        /// The getter rounds the bar value, so 49.6 reads as 50. Unlike the mute click and a bar
        /// selection, the setter raises no OnVolumeChanged; it only syncs the speaker symbol.
        /// </summary>
        public int Volume
        {
            get
            {
                return (int)Math.Round(MyAudioProgress.Value);
            }
            set
            {
                MyAudioProgress.Value = value;

                if (MyAudioProgress.Value == 0)
                {
                    MyAudio.Symbol = Symbols.SpeakerMuted;
                }
                else
                {
                    MyAudio.Symbol = Symbols.SpeakerLoud;
                }
            }
        }

        //Function To Show Controls In The Player
        public void ShowControls(PlayerState State)
        {
            // Each state sets visibility outright. Playing and Debug show the scenes button
            // whatever ShowScenes holds, and a state not listed changes nothing. Layout depends on
            // MyScenes.Visible but is recomputed only in OnResize, not here.
            switch (State)
            {
                case PlayerState.Playing:
                    MyPause.Visible = true;
                    MyRefresh.Visible = false;
                    MyRestart.Visible = true;

                    MyProgress.Visible = true;

                    MyAddress.Visible = false;

                    MyScenes.Visible = true;
                    break;
                case PlayerState.PlayingTimeline:
                    MyPause.Visible = true;
                    MyRefresh.Visible = false;
                    MyRestart.Visible = true;

                    MyProgress.Visible = true;

                    MyAddress.Visible = false;

                    MyScenes.Visible = false;
                    break;
                case PlayerState.Debug:
                    MyPause.Visible = false;
                    MyRestart.Visible = true;

                    MyProgress.Visible = false;

                    MyAddress.Visible = false;

                    MyScenes.Visible = true;
                    MyRefresh.Visible = false;
                    break;
                case PlayerState.WebPage:
                    MyPause.Visible = false;
                    MyRestart.Visible = true;

                    MyProgress.Visible = false;

                    MyAddress.Visible = true;

                    MyScenes.Visible = false;
                    MyRefresh.Visible = true;
                    break;
            }
        }

        void MyScenes_Click(object Value)
        {
            // Opens the scene menu anchored at the centre of the scenes button.
            Controls.HostControl.ShowPopup(MyMenu, MyScenes, new Point(MyScenes.Width / 2, MyScenes.Height / 2));
        }

        void MyFullscreen_Click(object Value)
        {
            if (OnFullscreen != null)
            {
                OnFullscreen();
            }
        }

        /// <summary>
        /// Passes the progress bar's selected value straight through as the frame position, with no
        /// clamping against the duration.
        /// </summary>
        void MyProgress_OnSelect(double Value)
        {
            if (OnSelectFrame != null)
            { 
                OnSelectFrame(Value); 
            }
        }

        /// <summary>
        /// The Value argument is not used; the symbol is decided from the bar's current value after
        /// the volume event has fired.
        /// </summary>
        void MyAudioProgress_OnSelect(double Value)
        {
            if (OnVolumeChanged != null)
            {
                OnVolumeChanged();
            }

            if (MyAudioProgress.Value == 0)
            {
                MyAudio.Symbol = Symbols.SpeakerMuted;
            }
            else
            {
                MyAudio.Symbol = Symbols.SpeakerLoud;
            }
        }

        void MyRestart_Click(object Value)
        {
            if (OnRestart != null)
            {
                OnRestart();
            }
        }

        public double Duration
        {
            get
            {
                return MyDuration;
            }
        }

        /// <summary>
        /// The position is clamped to the duration, so SetPosition(130, 120) stores 120. Repainting
        /// only happens while visible, and it is marshalled through Invoke when a host exists and
        /// the call comes from another thread.
        /// </summary>
        public void SetPosition(double NewPosition, double NewDuration)
        {
            if (NewPosition > NewDuration)
            {
                NewPosition = NewDuration;
            }
            MyPosition = NewPosition;
            if(MyDuration != NewDuration)
            {
                MyDuration = NewDuration;
                MyProgress.Max = MyDuration;
            }
            MyProgress.Value = MyPosition;
            if(Visible)
            {
                if((Controls.HostControl != null) && InvokeRequired)
                {
                    Invoke(new VEmpty(this.Invalidate));
                }
                else
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Changes only the button symbol and raises no event. MyPause_Click reads this symbol to
        /// decide between pause and resume, so calling this keeps clicks in step with the host's
        /// real state.
        /// </summary>
        public void SetPlaying(bool IsPlaying)
        {
            if (IsPlaying)
            {
                MyPause.Symbol = Symbols.MediaPause;
            }
            else
            {
                MyPause.Symbol = Symbols.MediaPlay;
            }
        }

        void MyPause_Click(object Value)
        {
            // The current symbol is the only record of play state: the pause symbol means playing,
            // so a click pauses; otherwise it resumes.
            if(MyPause.Symbol == Symbols.MediaPause)
            {
                MyPause.Symbol = Symbols.MediaPlay;
                if(OnPause != null)
                {
                    OnPause();
                }
            }
            else
            {
                MyPause.Symbol = Symbols.MediaPause;
                if (OnResume != null)
                {
                    OnResume();
                }
            }
        }

        void MyRefresh_Click(object Value)
        {
            if(OnRefresh != null)
            {
                OnRefresh();
            }
        }

        public bool ShowScenes
        {
            get
            {
                return MyShowScenes;
            }
            set
            {
                // Sets visibility directly. A later SetScenes or ShowControls call overrides it,
                // and the layout only follows after OnResize.
                MyShowScenes = value;
                MyScenes.Visible = value;
            }
        }

        public bool ShowVolume
        {
            get
            {
                return MyShowVolume;
            }
            set
            {
                // MyShowVolume also decides whether OnResize reserves width for the volume
                // controls.
                MyShowVolume = value;
                MyAudio.Visible = value;
                MyAudioProgress.Visible = value;
            }
        }

        /// <summary>
        /// Rebuilds the popup menu from scratch: one item per scene, using the name as both text
        /// and id, then the optional cookies, cache and debug items. It calls OnResize at the end
        /// so the progress bar shifts when the scenes button appears or disappears.
        /// </summary>
        public void SetScenes(SceneList NewScenes)
        {
            MyShowScenes = true;
            MySceneList = NewScenes;
            MyMenu.Clear();

            // The type test is false for null, so a null list produces no scene items and is
            // stored as the current list.
            if (NewScenes is SceneList)
            {
                for (int x = 0; x < NewScenes.Count; x++)
                {
                    // Scene names double as menu ids. A scene called "Debug", "ClearCookies" or
                    // "ClearCache" is therefore handled as that command in OnMenuPress, and
                    // duplicate names resolve to the first match.
                    MyMenu.AddItem(new RenderMenuItem 
                        (
                        NewScenes[x].Name, 
                        NewScenes[x].Name, 
                        ImageManager.Get("Scene"), 
                        OnMenuPress
                        ));
                }
            }

            if (ShowCookies)
            {
                MyMenu.AddItem(new RenderMenuItem("~ClearCookies", "ClearCookies", ImageManager.Get("Delete"), OnMenuPress));
            }

            if (ShowCache)
            {
                MyMenu.AddItem(new RenderMenuItem("~ClearCache", "ClearCache", ImageManager.Get("Delete"), OnMenuPress));
            }

            if (ShowDebug)
            {
                MyMenu.AddItem(new RenderMenuItem("~Debug", "Debug", ImageManager.Get("Script"), OnMenuPress));
            }

            // A single scene with debug off hides the button, even when cookie or cache items were
            // added to the menu.
            MyScenes.Visible = ShowDebug || ((NewScenes is SceneList) && (NewScenes.Count > 1));
            OnResize();
        }

        public bool ShowFullscreen
        {
            get
            {
                return MyFullscreen.Visible;
            }
            set
            {
                MyFullscreen.Visible = value;
            }
        }

        /// <summary>
        /// The ids "Debug" and "ClearCookies" raise events, while "ClearCache" clears the cache
        /// directly. Any other id is looked up by name and reported as a one-based index, so
        /// choosing the second scene sends 2. Without an OnScene handler no lookup is done.
        /// </summary>
        void OnMenuPress(object Sender, string MenuId)
        {
            if (MenuId == "Debug")
            {
                if (OnDebug != null)
                {
                    OnDebug();
                }
            }
            else if (MenuId == "ClearCookies")
            {
                if (OnClearCookies != null)
                {
                    OnClearCookies();
                }
            }
            else if (MenuId == "ClearCache")
            {
                Cache.Clear();
            }
            else
            {
                if (OnScene != null)
                {
                    for (int x = 0; x < MySceneList.Count; x++)
                    {
                        if (MySceneList[x].Name == MenuId)
                        {
                            OnScene(x + 1);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Worked example with Height 24 and Width 400: size = 24 - 2 - 2 + 1 = 21. Restart sits at
        /// x 2, pause/refresh at 25, and scenes at 48 when visible, leaving xpos at 71. The
        /// right-hand controls grow w from the right edge.
        /// </summary>
        protected override void OnResize()
        {
            int spacing = 2;
            int size = Height - spacing - spacing + 1;

            int xpos = spacing;
            MyRestart.Bounds = new Rectangle(xpos, spacing, size, size);
            xpos += spacing + size;

            MyPause.Bounds = new Rectangle(xpos, spacing, size, size);
            MyRefresh.Bounds = new Rectangle(xpos, spacing, size, size);
            xpos += spacing + size;

            if (MyScenes.Visible)
            {
                MyScenes.Bounds = new Rectangle(xpos, spacing, size, size);
                xpos += spacing + size;
            }

            int w = spacing;
            if (MyFullscreen.Visible)
            {
                // Reserves two button widths, so with size 21 w becomes 44 and fullscreen sits at
                // 400 - 42 + 6 = 364.
                w += size + size;
                MyFullscreen.Bounds = new Rectangle(Size.Width - size - size + 6, spacing, size, size);
            }

            if (MyShowVolume)
            {
                // The volume area takes 22% of the width, at least two button widths: 400 gives
                // 88, while 150 gives 33, which is raised to 42.
                int volumeWidth = (int)(Width * 0.22);
                if (volumeWidth < (size + size))
                {
                    volumeWidth = size + size;
                }
                // With w 44 and volumeWidth 88, the mute button sits at 268 and the bar at 289
                // with width 67; w then grows to 132.
                MyAudio.Bounds = new Rectangle(Size.Width - w - volumeWidth, spacing, size, size);
                MyAudioProgress.Bounds = new Rectangle(Size.Width - w - volumeWidth + size, spacing, volumeWidth - size, size);
                w += volumeWidth;
            }

            // The progress bar fills the gap between xpos and w and is inset vertically: in the
            // example it spans x 71, width 197, height 17. The address box gets the same gap minus
            // spacing, so width 195 and height 21.
            MyProgress.Bounds = new Rectangle(xpos, spacing + spacing, Width - xpos - w, size - spacing - spacing);
            MyAddress.Bounds = new Rectangle(xpos, spacing, Width - spacing - xpos - w, size);
        }

        public string Address
        {
            get
            {
                return MyAddress.Text;
            }
            set
            {
                MyAddress.Text = value;
            }
        }

        public override void OnRender(RenderEvent e)
        {
            // Fills the whole control black before the base class draws the children on top.
            e.Graphics.FillFlatRectangle(RenderBrush.Black, new Rectangle(0, 0, Width, Height));
            base.OnRender(e);
        }

        /// <summary>
        /// Assumes 12 frames per second: frame 1500 gives 125 seconds, split into 2 minutes and 5
        /// seconds, giving "2:05".
        /// </summary>
        string ToTime(int Frame)
        {
            int seconds = (int)(Frame / 12.0);
            int min = 0;
            if (seconds > 59)
            {
                min = seconds / 60;
                seconds -= min * 60;
            }
            return min + ":" + string.Format("{0:00}", seconds);
        }
    }
}
