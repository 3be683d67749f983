/*
 * Plays an audio file through a DirectShow filter graph, driven from a hidden native window. The
 * constructor renders the file and caches the graph's control, position, volume and event
 * interfaces, and the graph posts WM_GRAPHNOTIFY to that window. WndProc reads each event; on
 * completion it stops, rewinds, marks the player stopped and raises Ending. Play, Pause, Resume
 * and Stop both drive the graph and keep their own status field, and PausePosition carries the
 * seek point from Pause to Resume.
 */
using System;
using System.Windows.Forms;
using ZalneMex;
using ZalneMex.Render;
using QuartzTypeLib;
using System.Threading;
using System.IO;
using System.Reflection;

namespace DalraNia.AudioVideo
{
    class Audio : NativeWindow
    {
        VObject EndingHandlers;
        /// <summary>
        /// Handlers are added and removed without a lock: if another thread changes EndingHandlers
        /// between the read and the CompareExchange, the loop reads again and retries.
        /// </summary>
        public event VObject Ending
        {
            add
            {
                VObject mev, mev2;
                do
                {
                    mev = EndingHandlers;
                    mev2 = (VObject)System.Delegate.Combine(mev, value);
                }
                while (Interlocked.CompareExchange(ref EndingHandlers, mev2, mev) != mev);
            }
            remove
            {
                VObject mev, mev2;
                do
                {
                    mev = EndingHandlers;
                    mev2 = (VObject)System.Delegate.Remove(mev, value);
                }
                while (Interlocked.CompareExchange(ref EndingHandlers, mev2, mev) != mev);
            }
        }

        #region Get and set

        /// <summary>
        /// Set only by this class's own calls and by WndProc; the graph's real state is never
        /// queried, so Playing and Stopped report what was last requested.
        /// </summary>
        private MediaStatus m_CurrentStatus;

        private const int EC_COMPLETE = 1;
        private const int WM_APP = 0x8000;
        private const int WM_GRAPHNOTIFY = WM_APP + 1;

        private FilgraphManager m_objFilterGraph;
        private IBasicAudio m_objBasicAudio;

        private IMediaEvent m_objMediaEvent;
        private IMediaEventEx m_objMediaEventEx;
        private IMediaPosition m_objMediaPosition;
        private IMediaControl m_objMediaControl;

        private static bool Loaded;

        /// <summary>
        /// A null file name builds an empty graph with no file rendered.
        /// </summary>
        public Audio(string NewFilename)
        {
            try
            {
                CreateHandle(new CreateParams { Caption = "" });

                m_objFilterGraph = new FilgraphManagerClass();
                if (NewFilename != null)
                {
                    m_objFilterGraph.RenderFile(NewFilename);
                }

                m_objBasicAudio = m_objFilterGraph as IBasicAudio;
                m_objMediaEvent = m_objFilterGraph as IMediaEvent;
                m_objMediaEventEx = m_objFilterGraph as IMediaEventEx;
                // Routes graph events to this window's handle as WM_GRAPHNOTIFY messages, which
                // WndProc handles.
                m_objMediaEventEx.SetNotifyWindow((int)Handle, WM_GRAPHNOTIFY, 0);
                m_objMediaPosition = m_objFilterGraph as IMediaPosition;
                m_objMediaControl = (IMediaControl)m_objFilterGraph;
            }
            catch
            {
                // On any failure only the volume interface is cleared; the other fields keep
                // whatever was assigned before the exception.
                m_objBasicAudio = null;
            }
        }

        /// <summary>
        /// Runs at most once per process, because Loaded is set before any work, even if extraction
        /// or playback fails. It writes the embedded Silent.mp3 to the temp folder if the file is
        /// not there yet, then plays it and disposes the player.
        /// </summary>
        public static void PreloadAudio()
        {
            if (Loaded == false)
            {
                Tools.WriteLine("Preload Audio");
                Loaded = true;
                string Filename = ZalneMex.Render.SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Silent.mp3";
                if (File.Exists(Filename) == false)
                {
                    try
                    {
                        Assembly ThisAssembly = Assembly.GetCallingAssembly();
                        Stream S = ThisAssembly.GetManifestResourceStream(typeof(Audio), "Silent.mp3");
                        byte[] B = new byte[S.Length];
                        S.Read(B, 0, B.Length);
                        S.Dispose();
                        Tools.SaveBytes(Filename, B);
                    } catch
                    {
                    }
                }
                if (File.Exists(Filename))
                {
                    Tools.WriteLine("Play Silent");
                    Audio A = new Audio(Filename);
                    A.Play();
                    A.Dispose();
                }
            }
        }

        /// <summary>
        /// The zero timeout makes GetEvent return at once, and FreeEventParams releases what
        /// GetEvent allocated. Errors are ignored and base.WndProc always runs.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GRAPHNOTIFY)
            {
                try
                {
                    int EvCode, P1, P2;
                    m_objMediaEventEx.GetEvent(out EvCode, out P1, out P2, 0);
                    m_objMediaEventEx.FreeEventParams(EvCode, P1, P2);

                    if (EvCode == EC_COMPLETE)
                    {
                        m_objMediaControl.Stop();
                        // Rewinding to 0 means a later Play or Resume starts from the beginning.
                        m_objMediaPosition.CurrentPosition = 0;
                        m_CurrentStatus = MediaStatus.Stopped;
                        if (EndingHandlers != null)
                        {
                            EndingHandlers(this);
                        }
                    }
                }
                catch
                {
                    // Go on...
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Maps a 0 to 100 percent scale onto IBasicAudio's range of -10000 to 0, in hundredths of
        /// a decibel. Example: setting 50 stores (50 - 100) * 100 = -5000, and reading -5000 gives
        /// (-5000 + 10000) / 100 = 50. Values outside 0 to 100 are clamped.
        /// </summary>
        public int Volume
        {
            get
            {
                return ((m_objBasicAudio == null) ? 0 : (((m_objBasicAudio.Volume + 10000) / 100)));
            }

            set
            {
                if (m_objBasicAudio != null)
                {
                    if (value < 0)
                        value = 0;
                    if (value > 100)
                        value = 100;
                    m_objBasicAudio.Volume = (value - 100) * 100;
                }
            }
        }

        /// <summary>
        /// In seconds, as reported by IMediaPosition; 0 when no graph is available.
        /// </summary>
        public double Duration
        {
            get
            {
                return ((m_objMediaPosition == null) ? 0 : m_objMediaPosition.Duration);
            }
        }

        public double CurrentPosition
        {
            get
            {
                return (m_objMediaPosition == null) ? 0 : m_objMediaPosition.CurrentPosition;
            }
            // Negative seek positions are clamped to 0, and any error from the graph is ignored.
            set
            {
                if (m_objMediaPosition != null)
                {
                    try
                    {
                        if (value < 0)
                        {
                            value = 0;
                        }
                        m_objMediaPosition.CurrentPosition = value;
                    }
                    catch
                    {
                    }
                }
            }
        }

        public bool Playing
        {
            get
            {
                return (m_CurrentStatus == MediaStatus.Running);
            }
        }

        public bool Stopped
        {
            get
            {
                return (m_CurrentStatus == MediaStatus.Stopped);
            }
        }

        /// <summary>
        /// Notifications are detached before the interface references are dropped, so the window
        /// gets no further graph events.
        /// </summary>
        public void Clear()
        {
            if (m_objMediaControl != null)
            {
                m_objMediaControl.Stop();
            }

            m_CurrentStatus = MediaStatus.Stopped;

            if (m_objMediaEventEx != null)
            {
                m_objMediaEventEx.SetNotifyWindow(0, 0, 0);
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
        /// Clear nulls m_objMediaControl, so a second Dispose, for example from the finalizer, does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_objMediaControl != null)
            {
                Clear();
                ReleaseHandle();
            }
        }

        ~Audio()
        {
            Dispose();
        }
        #endregion

        #region Control

        /// <summary>
        /// Always restarts from the beginning and forgets any pause point.
        /// </summary>
        public void Play()
        {
            if (m_objMediaControl != null)
            {
                PausePosition = 0;
                CurrentPosition = 0;
                m_objMediaControl.Run();
                m_CurrentStatus = MediaStatus.Running;
            }
        }

        /// <summary>
        /// Seeks to Value, in seconds, before running.
        /// </summary>
        public void Play(double Value)
        {
            if (m_objMediaControl != null)
            {
                PausePosition = 0;
                CurrentPosition = Value;
                m_objMediaControl.Run();
                m_CurrentStatus = MediaStatus.Running;
            }
        }

        /// <summary>
        /// Runs the graph without seeking or updating the status, so Playing and Stopped stay as
        /// they were.
        /// </summary>
        public void Test()
        {
            if (m_objMediaControl != null)
            {
                PausePosition = 0;
                m_objMediaControl.Run();
            }
        }

        /// <summary>
        /// Set by Pause and reset to 0 by Play, Play(Value), Test and Stop, so Resume after Stop
        /// starts at 0.
        /// </summary>
        double PausePosition;

        public void Stop()
        {
            if (m_objMediaControl != null)
            {
                PausePosition = 0;
                m_objMediaControl.Stop();
                m_CurrentStatus = MediaStatus.Stopped;
            }
        }

        public void Pause()
        {
            if (m_objMediaControl!=null)
            {
                PausePosition = CurrentPosition;
                m_objMediaControl.Pause();
                m_CurrentStatus = MediaStatus.Paused;
            }
        }

        /// <summary>
        /// Seeks back to the position saved by Pause, for example 12.5 seconds, and runs from there
        /// as a fresh Play.
        /// </summary>
        public void Resume()
        {
            Play(PausePosition);
        }
        #endregion
    }
}
