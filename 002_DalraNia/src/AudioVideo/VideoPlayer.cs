/*
 * A Windows Forms control that plays one media file through a DirectShow filter graph (Quartz COM
 * interop) and reports progress through events. Setting FileName tears down any previous graph
 * with Clear, builds a new graph for the file, attaches the renderer window as a child of this
 * control, and starts playback at once. Two paths feed state back: graph notifications arrive as a
 * private window message handled in WndProc, and a SafeTimer, active while Running is true, calls
 * TSUpdate to publish the position. Play, Pause and Stop drive the graph and keep m_CurrentStatus
 * in step. While stopped, the position is served from MyLastPositionD instead of the graph.
 */
using System;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex.Languages;

namespace DalraNia.AudioVideo
{
    class VideoPlayer : BaseControl
    {
        /// <summary>
        /// The DirectShow constants follow the Win32 and DirectShow headers. WM_GRAPHNOTIFY is a
        /// private message id that SetNotifyWindow asks the graph to post, and WndProc matches on
        /// it.
        /// </summary>
        const int WM_APP = 0x8000;
        const int WM_GRAPHNOTIFY = WM_APP + 1;
        const int EC_COMPLETE = 0x01;
        /// <summary>
        /// These window styles are combined when the renderer window is made a child of this
        /// control, so it is drawn inside the control's client area.
        /// </summary>
        const int WS_CHILD = 0x40000000;
        const int WS_CLIPCHILDREN = 0x02000000;

        /// <summary>
        /// Each event is raised only when it has a subscriber. OnError passes a localized message
        /// text from Lang.Get.
        /// </summary>
        public event VObject OnPositionChanged;
        public event VObject OnStarting;
        public event VObject OnStopping;
        public event VObject OnEnding;
        public event VObject OnPause;
        public event VObject OnResume;
        public event VObject OnRatioChanged;
        public event VObjectString OnError;

        private bool MyAutoPlay = true;

        private string MyFileName;
        private Size MyVideoSize;

        private bool MyRunning;

        /// <summary>
        /// Every interface below is obtained by casting the same FilgraphManager instance. All of
        /// them are set together in FileName and cleared together in Clear.
        /// </summary>
        private QuartzTypeLib.FilgraphManager m_objFilterGraph;
        private QuartzTypeLib.IBasicAudio m_objBasicAudio;
        private QuartzTypeLib.IVideoWindow m_objVideoWindow;
        private QuartzTypeLib.IMediaEvent m_objMediaEvent;
        private QuartzTypeLib.IMediaEventEx m_objMediaEventEx;
        private QuartzTypeLib.IMediaPosition m_objMediaPosition;
        private QuartzTypeLib.IMediaControl m_objMediaControl;

        // Local Enumartor
        private enum MediaStatus
        {
            /// <summary>
            /// None is the default before any file is loaded. Duration and CurrentPosition report 0
            /// for it.
            /// </summary>
            None,
            Stopped,
            Paused,
            Running
        }
        /// <summary>
        /// WndProc, Play, Stop and CurrentPosition all branch on this field. Only Play, Pause,
        /// Stop, Clear, FileName and the end-of-stream branch of WndProc change it.
        /// </summary>
        private MediaStatus m_CurrentStatus;

        // Timer for progress indication
        private SafeTimer MyTimer = null;

        public VideoPlayer()
        {
        }

        public bool AutoPlay
        {
            set
            {
                MyAutoPlay = value;
            }
            get
            {
                return MyAutoPlay;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (m_objVideoWindow != null)
            {
                m_objVideoWindow.SetWindowPosition(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
            }
        }

        /// <summary>
        /// Both paint overrides draw nothing. The renderer window, sized to the client area,
        /// supplies the picture.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Make sure that the MovieTick is running
        /// </summary>
        public bool Running
        {
            get
            {
                return MyRunning;
            }
            // Setting true creates the timer only if none exists, so repeated sets keep a single
            // timer. Setting false disposes it, which ends OnTick calls and therefore
            // OnPositionChanged updates.
            set
            {
                MyRunning = value;
                if (value)
                {
                    if (MyTimer == null)
                    {
                        MyTimer = new SafeTimer(new VObject(OnTick), 200, 200);
                    }
                }
                else
                {
                    if (MyTimer != null)
                    {
                        MyTimer.Dispose();
                        MyTimer = null;
                    }
                }
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Any mouse activation toggles playback. It pauses while running and plays from the
            // Paused or Stopped state, raising OnPause or OnResume to match.
            if (m.Msg == 0x0021) // WM_MOUSEACTIVATE
            {
                if (m_CurrentStatus == MediaStatus.Running)
                {
                    Pause();
                    if (OnPause != null)
                    {
                        OnPause(this);
                    }
                }
                else if (m_CurrentStatus == MediaStatus.Paused || m_CurrentStatus == MediaStatus.Stopped)
                {
                    Play();
                    if (OnResume != null)
                    {
                        OnResume(this);
                    }
                }
            }
            else if (m.Msg == WM_GRAPHNOTIFY)
            {
                // When AutoPlay is off, the first graph notification after loading stops the
                // playback that FileName started. TSUpdate runs first so MyLastPositionD holds the
                // reached position, which CurrentPosition reports while stopped. AutoPlay is then
                // set back to true, so later notifications do not stop again.
                if (MyAutoPlay == false)
                {
                    TSUpdate();
                    Stop();
                    MyAutoPlay = true;
                    if (OnPause != null)
                    {
                        OnPause(this);
                    }
                }

                try
                {
                    // A timeout of 0 makes GetEvent return without waiting. Each message reads a
                    // single event, and its parameters are released before evCode is examined.
                    int evCode, lParam1, lParam2;

                    // Get all the events
                    m_objMediaEventEx.GetEvent(out evCode, out lParam1, out lParam2, 0);

                    // Always free the parameters
                    m_objMediaEventEx.FreeEventParams(evCode, lParam1, lParam2);

                    // At end of stream the graph is stopped and rewound, and the remembered
                    // position is zeroed so Play will not seek back to the end. Running is
                    // cleared, then OnStopping is raised before OnEnding.
                    if (evCode == EC_COMPLETE)
                    {
                        m_objMediaControl.Stop();
                        m_objMediaPosition.CurrentPosition = 0;
                        MyLastPositionD = 0;
                        m_CurrentStatus = MediaStatus.Stopped;
                        Running = false;
                        if (OnStopping != null)
                        {
                            OnStopping(this);
                        }
                        if (OnEnding != null)
                        {
                            OnEnding(this);
                        }
                    }
                }
                catch
                {
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Get and set the curren volume between 0 and 100
        /// </summary>
        public int Volume
        {
            get
            {
                if (m_objBasicAudio == null)
                {
                    return 100;
                }
                else
                {
                    // IBasicAudio volume runs from -10000 (silence) to 0 (full). The mapping is
                    // linear, so -10000 gives 0, -2500 gives 75 and 0 gives 100. With no audio
                    // interface, 100 is reported.
                    return (m_objBasicAudio.Volume + 10000) / 100;
                }
            }
            set
            {
                if (m_objBasicAudio != null)
                {
                    // Out-of-range input is clamped to 0..100, then mapped back with (value - 100)
                    // * 100, so 100 becomes 0 and 0 becomes -10000. Nothing is stored when no
                    // graph is loaded.
                    if (value > 100)
                    {
                        value = 100;
                    }
                    else if (value < 0)
                    {
                        value = 0;
                    }
                    try
                    {
                        m_objBasicAudio.Volume = (value - 100) * 100;
                    }
                    catch
                    {
                        if (OnError != null)
                        {
                            OnError(this, Lang.Get("ErrorVideoVolume"));
                        }
                    }
                }
            }
        }

        public string FileName
        {
            set
            {
                MyFileName = value;
                // Clear runs even for a null or empty name, so assigning one unloads the current
                // file.
                Clear();

                string FileType = null;

                try
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Magic Header
                        try
                        {
                            // The header sniff only produces FileType, which appears in the codec
                            // error message. Its failures are written to the console and do not
                            // stop loading.
                            if (System.IO.File.Exists(value))
                            {
                            
                                System.IO.FileStream reader = System.IO.File.Open(value, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                                if (reader.Length > 30)
                                {
                                    byte[] Header = new byte[30];
                                    reader.Read(Header, 0, 30);

                                    string Type = "";
                                    // Bytes 16 to 19 and 20 to 23 are each read as characters,
                                    // joined with a space and upper-cased. FileType stays null if
                                    // the file has 30 bytes or fewer or cannot be read.
                                    for (int i = 16; i < 20; i++)
                                    {
                                        Type += (char)Header[i];
                                    }
                                    Type += " ";
                                    for (int i = 20; i < 24; i++)
                                    {
                                        Type += (char)Header[i];
                                    }
                                    FileType = Tools.StringToUpper(Type);
                                    Console.WriteLine(FileType);
                                }
                                reader.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }


                        int width = 0;
                        int height = 0;

                        // RenderFile builds the whole graph for the file. If it throws, control
                        // passes straight to the outer catch with no interfaces assigned.
                        m_objFilterGraph = new QuartzTypeLib.FilgraphManager();
                        m_objFilterGraph.RenderFile(value);
                        m_objBasicAudio = m_objFilterGraph as QuartzTypeLib.IBasicAudio;
                        // If the renderer window cannot be set up, m_objVideoWindow is left null.
                        // Playback then continues without a picture, and VideoSize becomes 0 by 0.
                        try
                        {
                            m_objVideoWindow = m_objFilterGraph as QuartzTypeLib.IVideoWindow;
                            m_objVideoWindow.Owner = (int)Handle;
                            m_objVideoWindow.WindowStyle = WS_CHILD | WS_CLIPCHILDREN;
                            m_objVideoWindow.SetWindowPosition(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
                        }
                        catch (Exception)
                        {
                            m_objVideoWindow = null;
                        }
                        m_objMediaEvent = m_objFilterGraph as QuartzTypeLib.IMediaEvent;
                        m_objMediaEventEx = m_objFilterGraph as QuartzTypeLib.IMediaEventEx;
                        // This routes graph events to this control's handle as WM_GRAPHNOTIFY. It
                        // needs Handle, which creates the window if it does not yet exist.
                        m_objMediaEventEx.SetNotifyWindow((int)Handle, WM_GRAPHNOTIFY, 0);
                        m_objMediaPosition = m_objFilterGraph as QuartzTypeLib.IMediaPosition;
                        m_objMediaControl = m_objFilterGraph;
                        // The graph starts immediately regardless of AutoPlay. WndProc stops it on
                        // the first notification when AutoPlay is off.
                        m_objMediaControl.Run();
                        m_CurrentStatus = MediaStatus.Running;
                        // Volume is set only after Run, so each newly loaded file starts at full
                        // volume.
                        Volume = 100;

                        // Get & Set Video Size 
                        if (m_objVideoWindow != null)
                        {
                            m_objVideoWindow.GetMaxIdealImageSize(out width, out height);
                        }
                        MyVideoSize = new Size(width, height);


                        // OnRatioChanged is raised after MyVideoSize is set, so a subscriber
                        // reading VideoRatio sees the new size.
                        if (OnRatioChanged != null)
                        {
                            OnRatioChanged(this);
                        }

                        if (OnStarting != null)
                        {
                            OnStarting(this);
                        }

                        // Running is set last, so the position timer starts only after the graph
                        // runs and both events have been raised.
                        Running = true;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported in order of specificity. A message containing that
                    // HRESULT text gives the codec message with FileType, a missing file gives
                    // not-found, and anything else gives the generic message. No subscriber means
                    // the failure is silent.
                    if (OnError != null)
                    {
                        if (ex.Message.IndexOf("0x80040265") > -1)
                        {
                            OnError(this, Lang.Get("ErrorVideoFileCodec", FileType));
                            return;
                        }
                        try
                        {
                            if (System.IO.File.Exists(value) == false)
                            {
                                OnError(this, Lang.Get("ErrorVideoFileNotFound"));
                                return;
                            }
                        }
                        catch
                        {
                        }
                        OnError(this, Lang.Get("ErrorVideoFile"));
                    }
                }
            }
            get
            {
                return MyFileName;
            }
        }

        /// <summary>
        /// MyLastPosition holds the last published position in tenths of a second, and -1 forces
        /// the next TSUpdate to publish. MyLastPositionD holds the same position in seconds, or -1
        /// when there is none.
        /// </summary>
        private int MyLastPosition = -1;
        private double MyLastPositionD = -1;
        /// <summary>
        /// Runs on the timer's callback. It is skipped once the control is disposed, marshals
        /// TSUpdate onto the UI thread with Invoke when needed, and swallows any exception.
        /// </summary>
        private void OnTick(object Sender)
        {
            if (!IsDisposed)
            {
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new VEmpty(TSUpdate));
                    }
                    else
                    {
                        TSUpdate();
                    }
                }
                catch
                {
                }
            }
        }

        private void TSUpdate()
        {
            // Positions are compared in tenths, so OnPositionChanged fires at most once per tenth.
            // For example, 12.34 s and 12.36 s both give 123, so only the first raises the event.
            int Position = (int)(10 * CurrentPosition);
            if (Position != MyLastPosition)
            {
                if (OnPositionChanged != null)
                {
                    OnPositionChanged(this);
                }
                MyLastPosition = Position;
                // Stores the position in seconds, rounded to tenths. For example, 12.3 s is stored
                // as 12.3, and that is what CurrentPosition returns while stopped.
                MyLastPositionD = Position / 10.0;
            }
            // This covers the case where the position reaches Duration without an end-of-stream
            // notification. It only stops the timer and raises OnStopping; the graph state is not
            // changed here.
            if (Running == true)
            {
                try
                {
                    if (Duration > 0 && CurrentPosition >= Duration)
                    {
                        Running = false;
                        if (OnStopping != null)
                        {
                            OnStopping(this);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The order matters. Running is stopped first, then the graph is stopped and detached from
        /// this window so no further WM_GRAPHNOTIFY arrives. Next the renderer window is hidden and
        /// unparented, and only then are the references dropped.
        /// </summary>
        public void Clear()
        {
            Running = false;
            MyLastPosition = -1;
            MyLastPositionD = -1;
            if (m_objMediaControl != null)
            {
                m_objMediaControl.Stop();
            }
            m_CurrentStatus = MediaStatus.Stopped;
            if (m_objMediaEventEx != null)
            {
                m_objMediaEventEx.SetNotifyWindow(0, 0, 0);
            }

            if (m_objVideoWindow != null)
            {
                m_objVideoWindow.Visible = 0;
                m_objVideoWindow.Owner = 0;
            }

            if (m_objMediaControl != null)
            {
                m_objMediaControl = null;
            }
            if (m_objMediaPosition != null)
            {
                m_objMediaPosition = null;
            }

            if (m_objMediaEventEx != null)
            {
                m_objMediaEventEx = null;
            }
            if (m_objMediaEvent != null)
            {
                m_objMediaEvent = null;
            }

            if (m_objVideoWindow != null)
            {
                m_objVideoWindow = null;
            }

            if (m_objBasicAudio != null)
            {
                m_objBasicAudio = null;
            }

            if (m_objFilterGraph != null)
            {
                m_objFilterGraph = null;
            }
        }

        /// <summary>
        /// Calling Clear here detaches the graph's notifications and renderer window from this
        /// handle before the control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Clear();
            base.Dispose(disposing);
        }

        public double Duration
        {
            get
            {
                try
                {
                    // Returns 0 when no graph is loaded, before any file is loaded, or when the
                    // graph throws. TSUpdate's Duration > 0 check relies on this.
                    if (m_objMediaPosition == null || m_CurrentStatus == MediaStatus.None)
                    {
                        return 0;
                    }
                    else
                    {
                        return m_objMediaPosition.Duration;
                    }
                }
                catch
                {
                    return 0;
                }
            }
        }

        public double CurrentPosition
        {
            get
            {
                try
                {
                    if (m_objMediaPosition == null || m_CurrentStatus == MediaStatus.None)
                    {
                        return 0;
                    }
                    else if (m_CurrentStatus == MediaStatus.Stopped)
                    {
                        // Well, it should return 0 but it does not. It returns the end position.
                        return MyLastPositionD;
                    }
                    else
                    {
                        return m_objMediaPosition.CurrentPosition;
                    }
                }
                catch
                {
                    return 0;
                }
            }
            // Clamps into 0..Duration, so with Duration 60, 75 becomes 60 and -3 becomes 0. With
            // no graph, Duration is 0, so every value becomes 0.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > Duration)
                {
                    value = Duration;
                }
                if (m_objMediaPosition != null)
                {
                    // While stopped, the value is also remembered, so the getter reports it and
                    // Play seeks to it after Run.
                    if (m_CurrentStatus == MediaStatus.Stopped)
                    {
                        // Well, it should return 0 but it does not. It returns the end position.
                        MyLastPositionD = value;
                    }
                    m_objMediaPosition.CurrentPosition = value;
                }
            }
        }


        /// <summary>
        /// Only the graph is rewound to 0. MyLastPositionD keeps the last published position, so
        /// CurrentPosition still reports it, and Play seeks back there if the whole seconds differ.
        /// Stop assumes m_objMediaPosition is set whenever m_objMediaControl is; FileName assigns
        /// both together.
        /// </summary>
        public void Stop()
        {
            Running = false;
            if (m_objMediaControl != null)
            {
                m_objMediaControl.Stop();
                m_objMediaPosition.CurrentPosition = 0;
                m_CurrentStatus = MediaStatus.Stopped;
            }
        }

        public void Play()
        {
            if (m_objMediaControl != null)
            {
                try
                {
                    // After Run from the Stopped state, the graph is moved to the remembered
                    // position when it differs in whole seconds. For example, remembered 42.7
                    // against graph 0 gives 42 != 0, so it seeks to 42.7. A remembered value of -1
                    // or 0 never causes a seek.
                    m_objMediaControl.Run();
                    // Fix a bug
                    if (MyLastPositionD > -1 && m_CurrentStatus == MediaStatus.Stopped && (int)m_objMediaPosition.CurrentPosition != (int)MyLastPositionD)
                    {
                        m_objMediaPosition.CurrentPosition = MyLastPositionD;
                    }
                    m_CurrentStatus = MediaStatus.Running;
                    Running = true;
                }
                catch
                {
                    if (OnError != null)
                    {
                        OnError(this, Lang.Get("ErrorVideoPlay"));
                    }
                }
            }
        }

        /// <summary>
        /// Pause does not clear Running, so the timer keeps calling TSUpdate and reading the
        /// position from the graph.
        /// </summary>
        public void Pause()
        {
            if (m_objMediaControl != null)
            {
                m_objMediaControl.Pause();
                m_CurrentStatus = MediaStatus.Paused;
            }
        }

        public bool IsPaused
        {
            get
            {
                return (m_CurrentStatus == MediaStatus.Paused);
            }
        }

        /// <summary>
        /// The stored size is returned only while a graph is loaded; otherwise it is an empty Size.
        /// </summary>
        public Size VideoSize
        {
            get
            {
                if (m_objMediaControl != null)
                {
                    return MyVideoSize;
                }
                else
                {
                    return new Size();
                }
            }
        }

        public float VideoRatio
        {
            get
            {
                if (m_objMediaControl != null)
                {
                    // Width divided by height, so 640 by 480 gives 1.333. With no graph loaded,
                    // the fixed 1.33 is returned instead.
                    return (float)MyVideoSize.Width / (float)MyVideoSize.Height;
                }
                else
                {
                    return 1.33f;
                }
            }
        }
    }
}
