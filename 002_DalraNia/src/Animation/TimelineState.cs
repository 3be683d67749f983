/*
 * Holds the mutable playback position and mode for one sprite's timeline, read and written by
 * Timeline, and applies no checks of its own.
 */
namespace DalraNia.Animation
{
    internal class TimelineState
    {
        /// <summary>
        /// Defaults to normal forward speed; Timeline overwrites it with the timeline's configured
        /// speed when the state is created.
        /// </summary>
        private double MySpeed = 1;
        double MyFrame;
        /// <summary>
        /// -1 means no frame has sounded yet, so the first PlaySounds call at frame 0 counts as a
        /// change.
        /// </summary>
        int MyLastPlaySounds = -1;
        public int LastPlaySound
        {
            get
            {
                return MyLastPlaySounds;
            }
            set
            {
                MyLastPlaySounds = value;
            }
        }
        public double Speed
        {
            get
            {
                return MySpeed;
            }
            set
            {
                MySpeed = value;
            }
        }
        /// <summary>
        /// These are the clip and loop bounds: EndFrame is the stop or wrap point, and StartFrame
        /// is where a loop returns to.
        /// </summary>
        double MyStartFrame;
        double MyEndFrame;

        public double StartFrame
        {
            get
            {
                return MyStartFrame;
            }
            set
            {
                MyStartFrame = value;
            }
        }
        public double EndFrame
        {
            get
            {
                return MyEndFrame;
            }
            set
            {
                MyEndFrame = value;
            }
        }

        bool MyPlaying;

        /// <summary>
        /// InClip and InClipLoop choose how Update treats EndFrame; Timeline's methods set at most
        /// one of them at a time.
        /// </summary>
        bool MyInClip;
        public bool InClip
        {
            get
            {
                return MyInClip;
            }
            set
            {
                MyInClip = value;
            }
        }

        bool MyInClipLoop;
        public bool InClipLoop
        {
            get
            {
                return MyInClipLoop;
            }
            set
            {
                MyInClipLoop = value;
            }
        }

        public bool Playing
        {
            get
            {
                return MyPlaying;
            }
            set
            {
                MyPlaying = value;
            }
        }
        public double Frame
        {
            get
            {
                return MyFrame;
            }
            set
            {
                MyFrame = value;
            }
        }
    }
}
