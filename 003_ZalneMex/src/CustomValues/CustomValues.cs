/*
 * Declares the enums for font bases, font kinds, horizontal and vertical alignment, and the
 * Scripts list of script actions. Each enum has implicit values from 0 in declaration order.
 */
namespace ZalneMex.CustomValues
{
    #region ENUMS

    public enum FontBase
    {
        /// <summary>
        /// The first line's four members take values 0 to 3, and the second line continues from
        /// Absolute at 4 to InputBlue at 11.
        /// </summary>
        Normal, Link, Button, Input,
        Absolute, Relative, Arial, MSSans, SansSerif, Verdana, Subtext, InputBlue
    }

    public enum FontTypes
    {
        Standard, WebSafe, GoogleFont, Custom
    }

    public enum HAligns
    {
        /// <summary>
        /// Left, Center and Right are 0, 1 and 2, so an unset HAligns field reads as Left; VAligns
        /// likewise defaults to Top.
        /// </summary>
        Left, Center, Right
    }

    public enum VAligns
    {
        Top, Middle, Bottom
    }

    public enum Scripts
    {
        /// <summary>
        /// None is 0 and is the value of an unassigned Scripts field. Inserting or reordering
        /// members changes the number of every member after that point, so a numeric value kept
        /// elsewhere would then name a different action.
        /// </summary>
        None, Play, Stop, GotoAndPlay, GotoAndStop, PlayClip, PlayLoop, PlayThenLoop, Pause, Resume,
        GetEMail, GetQueryString, GetUrl, GetTopUrl, GetNewUrl, GetFrameUrl, OpenYouTube, CloseYouTube,
        SoundStop, SoundPause, SoundPlay, SoundResume, SoundGetDuration, SoundGetPosition, SoundSetPosition,
        SoundSetVolume, SoundGetVolume, OpenPage, OpenVimeo, CloseVimeo,
        OpenImageViewerIndex, OpenImageViewerImage, ImageViewerSetIndex, ImageViewerSetImage,
        ImageViewerGetIndex, ImageViewerGetImage, ImageViewerPlay, ImageViewerStop, ImageViewerNext,
        ImageViewerPrevious, ImageViewerFirst, ImageViewerLast,
        GotoSceneIndex, GotoSceneName, SceneFirst, SceneLast, SceneNext, ScenePrevious,
        OpenImageSequenceIndex, OpenImageSequenceImage, ImageSequenceSetIndex, ImageSequenceSetImage,
        ImageSequenceGetIndex, ImageSequenceGetImage, ImageSequencePlay, ImageSequenceStop, ImageSequenceNext,
        ImageSequencePrevious, ImageSequenceFirst, ImageSequenceLast, ImageSequenceSetSpeed, ImageSequenceGetSpeed,
        TextBoxSet, TextBoxGet, TextBoxSetFontSize, TextBoxGetFontSize,
        ToggleButtonPress, ToggleButtonRelease, ToggleButtonToggle, ToggleButtonPressed,
        Fullscreen, FullscreenToggle, Debug, GetTime, SetTime, GetFrame, SetFrame, GetSceneIndex, GetSceneName,
        ClosePage, InputSet, InputGet, InputSetChecked, InputGetChecked, InputFocus, SubmitGetUrl, SubmitPostUrl,
        GetCookie, SetCookie, RemoveCookie, GetMovieWidth, GetMovieHeight, GetAvailableWidth, GetAvailableHeight,
        ImageViewerAddUrl, ImageSequenceAddUrl, OpenXML, OpenXMLUrl,
        TimelinePlay, TimelineStop, TimelineGotoAndPlay, TimelineGotoAndStop, TimelinePlayClip, TimelinePlayLoop,
        TimelinePlayThenLoop, TimelineGetTime, TimelineSetTime, TimelineGetFrame, TimelineSetFrame, TimelinePause,
        TimelineResume, TimelineGetSpeed, TimelineSetSpeed,
        VideoStop, VideoPause, VideoPlay, VideoResume, VideoGetDuration, VideoGetPosition, VideoSetPosition,
        OpenVideo, CloseVideo, VideoSetVolume, VideoGetVolume,
        HTMLGet, HTMLSet, IsMovieTop, PageExecute, IsDrarevex, IsMobile, CanAutoPlay,
        /// <summary>
        /// ScrollTo and ScrollBy sit last, so members added after them leave all earlier numbers
        /// unchanged.
        /// </summary>
        ImageGridScrollBy, ImageGridScrollTo, ScrollTo, ScrollBy
    }

    #endregion
}
