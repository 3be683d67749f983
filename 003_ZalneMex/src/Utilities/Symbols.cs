namespace ZalneMex.Utilities
{
    /// <summary>
    /// Icons drawn by ArtSymbols.Get. None must stay 0: buttons leave their symbol unset and test
    /// it against None. Buttons save the symbol by name, so names are part of the file format.
    /// </summary>
    public enum Symbols
    {
        None,
        RoundClose, Speech, RoundTick, Next, Previous, Parent, Plus, Minus, Maximize, Divide, Close, Info,
        Help, Padlock, Folder, UpDelta, DownDelta, RightDelta, LeftDelta, Up, Down, TopLeft, TopRight,
        BottomLeft, BottomRight, Search, UpDown, LeftRight, Size, Right, Left, Top, Bottom, Loop, Basket,
        Tick, RSS, Card, Print, Home, Download, Refresh, Keyboard, Play, Pause, Stop, FastForward, Rewind,
        NextChapter, PreviousChapter, LastChapter, FirstChapter, Record, Man, Woman, Boy, Girl, Family,
        Children, Staff, Sound, Mute, Music, Movie, List, File, Time, CD, CutHorizontal, CutVertical, Eye,
        SpaceShip, ZoomIn, ZoomOut, RotateACW, RotateCW, Star, Spike, Mail, Key, Lock, Sun, Mountain, Star8,
        Star16, Cog, Shutdown, Cursor, Enter, ParentFolder, Delete, More, Moon, BarChart, MacCommand,
        MacShift, MacAlt,
        // Names used by controls; ArtSymbols draws each as the shape of the same meaning, except
        // NeckBrace, which has no shape.
        Accept, Cancel, CheckMark, Cross, DownAngle, RightAngle, DownCaret, RightCaret, TriangleLeft,
        TriangleRight, MediaPlay, MediaPause, PlaySolid, NeckBrace, ArrowUturnLeft, SpeakerLoud,
        SpeakerMuted, ViewFullscreen, Video, VideoPlayStop
    }
}
