/*
 * Builds the text of a JavaScript block that defines the runtime helpers a movie's scripts need,
 * and returns it as one string for the HTML export. AddScripts emits only the helpers whose keys
 * appear in ScriptsUsed, then adds the shared support code that those helpers turn on through
 * local flags. The support code covers the ScriptId lookup table, the XML request queue, the
 * RunRelease variable, BoolToInt and ClearPlaceHolders. Most emitted lines are JavaScript
 * statements of the form B+="..." that add function source to a string B. Some lines are plain
 * JavaScript if/else wrappers, so the browser decides at run time which variant of the video and
 * sound helpers goes into B. Audio helpers from GetAudioFunctions are added whenever SoundsUsed is
 * non-empty, even if no script keys were given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Returns the generated JavaScript as a single string, or an empty string when both
        /// ScriptsUsed and SoundsUsed are empty. Only the keys of ScriptsUsed are matched, always
        /// in lower case, and a key with no case below adds nothing. NewMovie supplies the baked-in
        /// width and height, and the scene, layer and sprite tree walked for the ScriptId table and
        /// the placeholder clearing. Output order follows the dictionary's enumeration order, and
        /// the support code comes after every selected helper.
        /// </summary>
        private static string AddScripts(Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> SoundsUsed, Movie NewMovie, string ImageFolderName)
        {
            // Collects every emitted statement. Each fragment ends with ER inside the B+= string
            // literal and E after the closing quote and semicolon. This keeps the JavaScript added
            // to B and the outer statements that build it separated the same way throughout.
            StringBuilder Building = new StringBuilder();

            // The whole per-script section, including the video and sound wrappers, depends on at
            // least one script key being present. The GetAudioFunctions call at the end sits
            // outside this check.
            if (ScriptsUsed.Count > 0)
            {
                // Set by each case whose emitted function calls FindScriptId. When it is true, the
                // ScriptId_ variables and FindScriptId itself are emitted after the loop; without
                // them those helpers would look up an undefined name.
                bool Control = false;
                // Set by the YouTube and Vimeo open helpers. Both build their URL with BoolToInt,
                // so either one is enough to emit BoolToInt.
                bool YouTube = false;
                // Set by the toggle-button helpers so the shared RunRelease variable is declared.
                // HasButton declares it too.
                bool RunRelease = false;
                // Takes the value of HasPlaceHolder from the submit helpers. When it is true, the
                // ClearPlaceHolders function that those helpers call is emitted.
                bool MoveNext = false;
                // Set by either XML key. It emits OpenXMLUrl and its queue functions once, however
                // many XML helpers were requested.
                bool XML = false;

                foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                {
                    // Escaping works on three levels. For example, \\\"Details\\\" in this C#
                    // source becomes \"Details\" in the emitted text, and when the browser runs
                    // B+="...", B holds "Details" with plain quotes. Regex backslashes likewise
                    // need four in C# to end up as one in B.
                    switch (S.Key)
                    {
                        // The Timeline helpers all resolve the sprite's element id through
                        // FindScriptId, then change the state object stored on window under that
                        // id plus "Details". Play clears the clip and loop modes before setting
                        // Playing; Resume and Pause only change Playing.
                        case "timelineplay":
                            Building.Append("B+=\"function TimelinePlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinestop":
                            Building.Append("B+=\"function TimelineStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Playing=false;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelineresume":
                            Building.Append("B+=\"function TimelineResume(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinepause":
                            Building.Append("B+=\"function TimelinePause(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // GotoAndPlay and GotoAndStop set Time directly and leave the clip and
                        // loop modes off. Only Playing differs between them.
                        case "timelinegotoandplay":
                            Building.Append("B+=\"function TimelineGotoAndPlay(ScriptId,NewTime){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Time=NewTime;Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinegotoandstop":
                            Building.Append("B+=\"function TimelineGotoAndStop(ScriptId,NewTime){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=false;Details.Time=NewTime;Details.Playing=false;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Clip mode plays from NewStart and stops at EndTime. Loop mode also
                        // records StartTime so playback can return there, and Time and StartTime
                        // are both set to NewStart.
                        case "timelineplayclip":
                            Building.Append("B+=\"function TimelinePlayClip(ScriptId,NewStart,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=true;Details.InLoop=false;Details.Time=NewStart;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelineplayloop":
                            Building.Append("B+=\"function TimelinePlayLoop(ScriptId,NewStart,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=true;Details.Time=NewStart;Details.StartTime=NewStart;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // PlayThenLoop starts at NewStart but stores NewStartLoop as StartTime.
                        // For example, (0, 30, 60) plays frames 0 to 60 once, then repeats 30 to
                        // 60.
                        case "timelineplaythenloop":
                            Building.Append("B+=\"function TimelinePlayThenLoop(ScriptId,NewStart,NewStartLoop,NewEnd){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.InClip=false;Details.InLoop=true;Details.Time=NewStart;Details.StartTime=NewStartLoop;Details.EndTime=NewEnd;Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinegettime":
                            Building.Append("B+=\"function TimelineGetTime(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Time;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinesettime":
                            Building.Append("B+=\"function TimelineSetTime(ScriptId,Frame){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Time=Frame;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // GetFrame passes Time through parseInt, so a fractional time reads back
                        // as a whole frame; for example, Time 12.7 returns 12. SetFrame applies
                        // parseInt on the way in, whereas SetTime stores the value as given.
                        case "timelinegetframe":
                            Building.Append("B+=\"function TimelineGetFrame(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return parseInt(Details.Time);}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinesetframe":
                            Building.Append("B+=\"function TimelineSetFrame(ScriptId,Frame){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Time=parseInt(Frame);}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinegetspeed":
                            Building.Append("B+=\"function TimelineGetSpeed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Speed;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "timelinesetspeed":
                            Building.Append("B+=\"function TimelineSetSpeed(ScriptId,Speed){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Speed=Speed;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // The movie-level controls below mirror the Timeline helpers but take no
                        // ScriptId. They write to the main timeline globals whose names come from
                        // GetVariableName, so they need neither FindScriptId nor Control.
                        case "play":
                            Building.Append("B+=\"function Play(){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        case "stop":
                            Building.Append("B+=\"function Stop(){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
                            break;
                        case "resume":
                            Building.Append("B+=\"function Resume(){" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        case "pause":
                            Building.Append("B+=\"function Pause(){" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
                            break;
                        case "gotoandplay":
                            Building.Append("B+=\"function GotoAndPlay(NewTime){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewTime;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        case "gotoandstop":
                            Building.Append("B+=\"function GotoAndStop(NewTime){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewTime;" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
                            break;
                        case "playclip":
                            Building.Append("B+=\"function PlayClip(NewStart,NewEnd){" + GetVariableName("InClip") + "=true;" + GetVariableName("InLoop") + "=false;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        case "playloop":
                            Building.Append("B+=\"function PlayLoop(NewStart,NewEnd){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=true;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("StartTime") + "=NewStart;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        case "playthenloop":
                            Building.Append("B+=\"function PlayThenLoop(NewStart,NewStartLoop,NewEnd){" + GetVariableName("InClip") + "=false;" + GetVariableName("InLoop") + "=true;" + GetVariableName("Time") + "=NewStart;" + GetVariableName("StartTime") + "=NewStartLoop;" + GetVariableName("EndTime") + "=NewEnd;" + GetVariableName("Playing") + "=true;}" + ER + "\";" + E);
                            break;
                        // Debug is emitted with an empty body, so calls to Debug in the exported
                        // movie do nothing.
                        case "debug":
                            Building.Append("B+=\"function Debug(M){}" + ER + "\";" + E);
                            break;
                        // GetUrl navigates the parent window, GetTopUrl the top window and
                        // GetNewUrl a newly opened window. GetFrameUrl navigates a named frame
                        // under top and does nothing when no frame has that name.
                        case "geturl":
                            Building.Append("B+=\"function GetUrl(NewUrl){parent.location=NewUrl;}" + ER + "\";" + E);
                            break;
                        // GetQueryString builds a case-insensitive regex around the escaped name,
                        // escaping dots, pluses and asterisks, then replaces the whole search
                        // string with the first capture. For example, with a search of ?id=5&x=1
                        // and Name "x", the result is "1". When the name is absent, the optional
                        // group matches nothing and the result is an empty string.
                        case "getquerystring":
                            Building.Append("B+=\"function GetQueryString(Name){var U=document.location;return unescape(U.search.replace(new RegExp(\\\"^(?:.*[&\\\\\\\\?]\\\" + escape(Name).replace(/[\\\\.\\\\+\\\\*]/g, \\\"\\\\\\\\$&\\\") + \\\"(?:\\\\\\\\=([^&]*))?)?.*$\\\", \\\"i\\\"), \\\"$1\\\"));}" + ER + "\";" + E);
                            break;
                        case "getemail":
                            Building.Append("B+=\"function GetEMail(NewEMail){parent.location='mailto:'+NewEMail;}" + ER + "\";" + E);
                            break;
                        case "gettopurl":
                            Building.Append("B+=\"function GetTopUrl(NewUrl){top.location=NewUrl;}" + ER + "\";" + E);
                            break;
                        case "getnewurl":
                            Building.Append("B+=\"function GetNewUrl(NewUrl){window.open(NewUrl);}" + ER + "\";" + E);
                            break;
                        case "getframeurl":
                            Building.Append("B+=\"function GetFrameUrl(NewUrl,FrameId){var F=top.frames[FrameId];if(F!=undefined){F.location=NewUrl;}}" + ER + "\";" + E);
                            break;
                        // Builds a YouTube embed URL and assigns it to the element's src and
                        // title. Loop, AutoPlay and ShowControls become 0 or 1 through BoolToInt,
                        // and playlist repeats VideoId. Closing sets both src and title to
                        // about:blank.
                        case "openyoutube":
                            Building.Append("B+=\"function OpenYouTube(ScriptId,VideoId,Loop,AutoPlay,ShowControls){var NewSrc=\\\"http://www.youtube.com/embed/\\\"+VideoId+\\\"?version=3&iv_load_policy=3&rel=0&showinfo=0&showsearch=0&modestbranding=1&loop=\\\"+" + GetFunctionName("BoolToInt") + "(Loop)+\\\"&playlist=\\\"+VideoId+\\\"&autoplay=\\\"+" + GetFunctionName("BoolToInt") + "(AutoPlay)+\\\"&controls=\\\"+" + GetFunctionName("BoolToInt") + "(ShowControls);var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=NewSrc;Details.src=NewSrc;}" + ER + "\";" + E);
                            Control = true;
                            YouTube = true;
                            break;
                        case "closeyoutube":
                            Building.Append("B+=\"function CloseYouTube(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=\\\"about:blank\\\";Details.src=\\\"about:blank\\\";}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // The Vimeo helper follows the same pattern as YouTube with a
                        // player.vimeo.com URL and no controls flag. It sets YouTube because it
                        // also needs BoolToInt.
                        case "openvimeo":
                            Building.Append("B+=\"function OpenVimeo(ScriptId,VideoId,Loop,AutoPlay){var NewSrc=\\\"http://player.vimeo.com/video/\\\"+VideoId+\\\"?title=0&byline=0&portrait=0&loop=\\\"+" + GetFunctionName("BoolToInt") + "(Loop)+\\\"&autoplay=\\\"+" + GetFunctionName("BoolToInt") + "(AutoPlay);var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=NewSrc;Details.src=NewSrc;}" + ER + "\";" + E);
                            Control = true;
                            YouTube = true;
                            break;
                        case "closevimeo":
                            Building.Append("B+=\"function CloseVimeo(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.title=\\\"about:blank\\\";Details.src=\\\"about:blank\\\";}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // User-facing image indexes are 1-based, so Index-- converts them. For
                        // example, Index 3 selects array slot 2. IVSetImg is called only when the
                        // slot lies in 0 to length-1 and differs from the image already shown.
                        case "openimageviewerindex":
                            Building.Append("B+=\"function OpenImageViewerIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Looks up the first name in ImgNames that equals Image and uses its
                        // position. If no name matches, Index stays at -1 and nothing changes.
                        case "openimageviewerimage":
                            Building.Append("B+=\"function OpenImageViewerImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewersetindex":
                            Building.Append("B+=\"function ImageViewerSetIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewersetimage":
                            Building.Append("B+=\"function ImageViewerSetImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Returns the shown slot plus one to keep the 1-based numbering. GetImage
                        // returns 0 instead of a name when the list is empty.
                        case "imageviewergetindex":
                            Building.Append("B+=\"function ImageViewerGetIndex(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Img+1;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewergetimage":
                            Building.Append("B+=\"function ImageViewerGetImage(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Imgs.length==0){return 0;}else{return Details.ImgNames[Details.Img];}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Appends to the three parallel arrays Imgs, ImgNames and ImgUrls
                        // together, so the same index refers to the same image in each. The
                        // ImageSequence variant below does the same.
                        case "imagevieweraddurl":
                            Building.Append("B+=\"function ImageViewerAddUrl(ScriptId,Name,Url){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Imgs.push(Url);Details.ImgNames.push(Name);Details.ImgUrls.push(true);}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequenceaddurl":
                            Building.Append("B+=\"function ImageSequenceAddUrl(ScriptId,Name,Url){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Imgs.push(Url);Details.ImgNames.push(Name);Details.ImgUrls.push(true);}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Starting playback while State is "Waiting" also sets StateTime to a
                        // fixed value.
                        case "imageviewerplay":
                            Building.Append("B+=\"function ImageViewerPlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;if(Details.State==\\\"Waiting\\\"){Details.StateTime=1000000;}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewerstop":
                            Building.Append("B+=\"function ImageViewerStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Next and Previous act only while State is "Waiting", and they wrap only
                        // when Loop is set. For example, with 4 images, Img 3 and Loop on, Next
                        // moves to 4, which wraps to 0. With Loop off and Img 3, Next does
                        // nothing.
                        case "imageviewernext":
                            Building.Append("B+=\"function ImageViewerNext(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img<Details.Imgs.length-1)){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Previous wraps from -1 to the last slot. It also clears Details.MoveNext
                        // before calling IVSetImg, which First does as well.
                        case "imageviewerprevious":
                            Building.Append("B+=\"function ImageViewerPrevious(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&(Details.Loop||Details.Img>0)){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewerlast":
                            Building.Append("B+=\"function ImageViewerLast(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&Details.Img!=Details.Imgs.length-1){Details.Img=Details.Imgs.length-1;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imageviewerfirst":
                            Building.Append("B+=\"function ImageViewerFirst(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.State==\\\"Waiting\\\"&&Details.Img!=0){Details.Img=0;Details.MoveNext=false;" + GetFunctionName("IVSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img,false);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencegetindex":
                            Building.Append("B+=\"function ImageSequenceGetIndex(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Img+1;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencegetspeed":
                            Building.Append("B+=\"function ImageSequenceGetSpeed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Speed;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencegetimage":
                            Building.Append("B+=\"function ImageSequenceGetImage(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Imgs.length==0){return 0;}else{return Details.ImgNames[Details.Img];}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // The ImageSequence helpers repeat the image-viewer index rules but call
                        // ISSetImg with three arguments. Their Next, Previous, First and Last
                        // helpers do not check State.
                        case "openimagesequenceindex":
                            Building.Append("B+=\"function OpenImageSequenceIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "openimagesequenceimage":
                            Building.Append("B+=\"function OpenImageSequenceImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencesetindex":
                            Building.Append("B+=\"function ImageSequenceSetIndex(ScriptId,Index){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Index--;if(Index>-1&&Index<Details.Imgs.length&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencesetspeed":
                            Building.Append("B+=\"function ImageSequenceSetSpeed(ScriptId,Speed){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Speed=Speed;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencesetimage":
                            Building.Append("B+=\"function ImageSequenceSetImage(ScriptId,Image){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];var Index=-1;for(var i=0;i<Details.ImgNames.length;i++){if(Details.ImgNames[i]==Image){Index=i;break;}}if(Index>-1&&Index!=Details.Img){" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Index);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequenceplay":
                            Building.Append("B+=\"function ImageSequencePlay(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=true;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencestop":
                            Building.Append("B+=\"function ImageSequenceStop(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];Details.Playing=false;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Next and Previous use the same wrapping rule as the image viewer. For
                        // example, with 4 images, Img 0 and Loop on, Previous goes to -1 and then
                        // to slot 3.
                        case "imagesequencenext":
                            Building.Append("B+=\"function ImageSequenceNext(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Loop||Details.Img<Details.Imgs.length-1){Details.Img++;if(Details.Img>=Details.Imgs.length){Details.Img=0;}" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequenceprevious":
                            Building.Append("B+=\"function ImageSequencePrevious(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Loop||Details.Img>0){Details.Img--;if(Details.Img<0){Details.Img=Details.Imgs.length-1;}" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencelast":
                            Building.Append("B+=\"function ImageSequenceLast(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Img!=Details.Imgs.length-1){Details.Img=Details.Imgs.length-1;" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "imagesequencefirst":
                            Building.Append("B+=\"function ImageSequenceFirst(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];if(Details.Img!=0){Details.Img=0;" + GetFunctionName("ISSetImg") + "(Id," + GetFunctionName("GetElement") + "(Id),Details.Img);}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // OpenPage and ClosePage set src and title on the sprite's element.
                        // PageExecute runs the Script string through eval in that element's
                        // contentWindow.
                        case "openpage":
                            Building.Append("B+=\"function OpenPage(ScriptId,Url){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=Url;Details.title=Url;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "closepage":
                            Building.Append("B+=\"function ClosePage(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=\\\"about:blank\\\";Details.title=\\\"about:blank\\\";}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "pageexecute":
                            Building.Append("B+=\"function PageExecute(ScriptId,Script){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.contentWindow.eval(Script);}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Moves down firstChild until it reaches a TD or DIV node, which holds the
                        // text. Newlines become <br /> and carriage returns are removed, so
                        // "a\r\nb" is stored as "a<br />b". A missing element returns early.
                        case "textboxset":
                            Building.Append("B+=\"function TextBoxSet(ScriptId,Text){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}while(Details!=null&&Details.nodeName.toUpperCase()!='TD'&&Details.nodeName.toUpperCase()!='DIV'){Details=Details.firstChild};if(Text!=null){Text=Text.toString().replace(/\\\\n/g,'<br />').replace(/\\\\r/g,'');}Details.innerHTML=Text;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Reverses TextBoxSet's conversion: both <br /> and <br> become \r\n. The
                        // result is null when no element is found.
                        case "textboxget":
                            Building.Append("B+=\"function TextBoxGet(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}while(Details!=null&&Details.nodeName.toUpperCase()!='TD'&&Details.nodeName.toUpperCase()!='DIV'){Details=Details.firstChild};var Text=Details.innerHTML;if(Text!=null){Text=Text.replace(/<br \\\\/>/g,'\\\\r\\\\n').replace(/<br>/g,'\\\\r\\\\n');}return Text;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // The font size is kept on window under the id plus "FontSize". A new size
                        // is stored only when the current value is non-zero, so a zero value
                        // cannot be changed from script.
                        case "textboxsetfontsize":
                            Building.Append("B+=\"function TextBoxSetFontSize(ScriptId,FontSize){if(window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]!=0){window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"]=FontSize;}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "textboxgetfontsize":
                            Building.Append("B+=\"function TextBoxGetFontSize(ScriptId){return window[" + GetFunctionName("FindScriptId") + "(ScriptId)+\\\"FontSize\\\"];}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "htmlset":
                            Building.Append("B+=\"function HTMLSet(ScriptId,Text){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return;}Details.innerHTML=Text;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "htmlget":
                            Building.Append("B+=\"function HTMLGet(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));if(Details==null){return null;}return Details.innerHTML;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // An element with a src is treated as image-based, and its text lives on a
                        // companion element named id plus 'Hidden'. If that element's alt equals
                        // its value, the placeholder is showing, so value is replaced along with
                        // alt.
                        case "inputset":
                            Building.Append("B+=\"function InputSet(ScriptId,Text){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');if(Details!=null){if(Details.alt==Details.value){Details.value=Text;}Details.alt=Text;}};if(Details!=null){Details.value=Text;}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // With placeholders in the export, a value equal to alt is placeholder
                        // text and reads back as an empty string. Without them, the value is
                        // returned as it is. The image-based path returns the Hidden element's alt
                        // in both variants.
                        case "inputget":
                            if (HasPlaceHolder)
                            {
                                Building.Append("B+=\"function InputGet(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');return Details.alt;};if(Details.alt==Details.value){return '';}else{return Details.value;}}" + ER + "\";" + E);
                            }
                            else
                            {
                                Building.Append("B+=\"function InputGet(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){Details=" + GetFunctionName("GetElement") + "(DetailsId+'Hidden');return Details.alt;};return Details.value;}" + ER + "\";" + E);
                            }
                            Control = true;
                            break;
                        // For image-based inputs the checked state is kept on window under the id
                        // plus 'Checked'. Setting it fires onmouseup only when the state would
                        // change, so the element's own handler does the flip; otherwise checked is
                        // set and onchange is fired.
                        case "inputgetchecked":
                            Building.Append("B+=\"function InputGetChecked(ScriptId){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){return window[DetailsId+'Checked'];};return Details.checked;}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "inputsetchecked":
                            Building.Append("B+=\"function InputSetChecked(ScriptId,Checked){var DetailsId=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(DetailsId);if(Details.src){if(window[DetailsId+'Checked']!=Checked){Details.onmouseup();}return;};Details.checked=Checked;Details.onchange();}" + ER + "\";" + E);
                            Control = true;
                            break;
                        case "inputfocus":
                            Building.Append("B+=\"function InputFocus(ScriptId){var Details=" + GetFunctionName("GetElement") + "(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.focus();}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Press simulates mousedown followed by mouseup, and only when the button
                        // is not already toggled, so repeated presses do not undo each other.
                        case "togglebuttonpress":
                            Building.Append("B+=\"function ToggleButtonPress(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(!Toggle){Details.onmousedown();Details.onmouseup();}}" + ER + "\";" + E);
                            Control = true;
                            break;
                        // Release clears the Toggle flag, then holds RunRelease true only while
                        // onmouseout runs, so that handler can treat the call as a scripted
                        // release. RunRelease is reset right afterward.
                        case "togglebuttonrelease":
                            Building.Append("B+=\"function ToggleButtonRelease(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(Toggle){window[Id+\\\"Toggle\\\"]=false;" + GetVariableName("RunRelease") + "=true;Details.onmouseout();" + GetVariableName("RunRelease") + "=false;}}" + ER + "\";" + E);
                            Control = true;
                            RunRelease = true;
                            break;
                        case "togglebuttontoggle":
                            Building.Append("B+=\"function ToggleButtonToggle(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);var Toggle=window[Id+\\\"Toggle\\\"];if(Toggle){window[Id+\\\"Toggle\\\"]=false;" + GetVariableName("RunRelease") + "=true;Details.onmouseout();" + GetVariableName("RunRelease") + "=false;}else{Details.onmousedown();Details.onmouseup();}}" + ER + "\";" + E);
                            Control = true;
                            RunRelease = true;
                            break;
                        case "togglebuttonpressed":
                            Building.Append("B+=\"function ToggleButtonPressed(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=" + GetFunctionName("GetElement") + "(Id);return window[Id+\\\"Toggle\\\"];}" + ER + "\";" + E);
                            Control = true;
                            RunRelease = true;
                            break;
                        // Scene helpers go through LoadScene with 0-based indexes. ScenePrevious
                        // wraps from scene 0 to Scenes-1, and GotoSceneIndex takes a 1-based
                        // index; for example, 2 loads index 1.
                        case "scenenext":
                            Building.Append("B+=\"function SceneNext(){" + GetFunctionName("NextScene") + "();}" + ER + "\";" + E);
                            break;
                        case "sceneprevious":
                            Building.Append("B+=\"function ScenePrevious(){if(" + GetVariableName("Scene") + ">0){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scene") + "-1);}else{" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scenes") + "-1);}}" + ER + "\";" + E);
                            break;
                        case "scenelast":
                            Building.Append("B+=\"function SceneLast(){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scenes") + "-1);}" + ER + "\";" + E);
                            break;
                        case "scenefirst":
                            Building.Append("B+=\"function SceneFirst(){" + GetFunctionName("LoadScene") + "(0);}" + ER + "\";" + E);
                            break;
                        case "gotosceneindex":
                            Building.Append("B+=\"function GotoSceneIndex(Index){" + GetFunctionName("LoadScene") + "(Index-1);}" + ER + "\";" + E);
                            break;
                        // Calls LoadScene for each scene whose name equals Name, and stays silent
                        // when none does.
                        case "gotoscenename":
                            Building.Append("B+=\"function GotoSceneName(Name){for(var i=0;i<" + GetVariableName("SceneNames") + ".length;i++){if(" + GetVariableName("SceneNames") + "[i]==Name){" + GetFunctionName("LoadScene") + "(i);}}}" + ER + "\";" + E);
                            break;
                        // Uses the first fullscreen request or exit method the browser exposes.
                        // Without any, Show opens the page in a new window named 'fs' sized to the
                        // screen, and hiding closes the top window.
                        case "fullscreen":
                            Building.Append("B+=\"function Fullscreen(Show){var el=document.documentElement;var CM;if(Show){CM=el.requestFullScreen||el.webkitRequestFullScreen||el.mozRequestFullScreen||el.msRequestFullScreen||el.oRequestFullScreen;}else{el=document;CM=el.cancelFullScreen||el.webkitCancelFullScreen||el.mozCancelFullScreen||el.exitFullscreen||el.msExitFullscreen;}if(CM){CM.call(el);}else{if(Show){window.open(document.location,'fs','fullscreen=yes,left=0,top=0,width='+screen.width+',height='+screen.height);}else{window.top.close();}}}" + ER + "\";" + E);
                            break;
                        // The movie counts as fullscreen when the document reports it, when the
                        // page fills the screen, or when the top window is named 'fs'. For
                        // example, a 1920x1080 page on a 1920x1080 screen passes PageHeight>1079
                        // and PageWidth>1919, so Show is false and the toggle exits.
                        case "fullscreentoggle":
                            Building.Append("B+=\"function FullscreenToggle(){var el=document.documentElement;var Show=!((document.fullScreenElement&&document.fullScreenElement!==null)||(document.mozFullScreen||document.webkitIsFullScreen)||(" + GetVariableName("PageHeight") + ">screen.height-1&&" + GetVariableName("PageWidth") + ">screen.width-1)||window.top.name=='fs');var CM;if(Show){CM=el.requestFullScreen||el.webkitRequestFullScreen||el.mozRequestFullScreen||el.msRequestFullScreen||el.oRequestFullScreen;}else{el=document;CM=el.cancelFullScreen||el.webkitCancelFullScreen||el.mozCancelFullScreen||el.exitFullscreen||el.msExitFullscreen;}if(CM){CM.call(el);}else{if(Show){window.open(document.location,'fs', 'fullscreen=yes,left=0,top=0,width='+screen.width+',height='+screen.height)}else{window.top.close('fs');}}}" + ER + "\";" + E);
                            break;
                        case "gettime":
                            Building.Append("B+=\"function GetTime(){return " + GetVariableName("Time") + ";}" + ER + "\";" + E);
                            break;
                        case "settime":
                            Building.Append("B+=\"function SetTime(Frame){" + GetVariableName("Time") + "=Frame;}" + ER + "\";" + E);
                            break;
                        case "getframe":
                            Building.Append("B+=\"function GetFrame(){return parseInt(" + GetVariableName("Time") + ");}" + ER + "\";" + E);
                            break;
                        case "setframe":
                            Building.Append("B+=\"function SetFrame(Frame){" + GetVariableName("Time") + "=parseInt(Frame);}" + ER + "\";" + E);
                            break;
                        // Scene indexes are reported 1-based, and GetSceneName reads SceneNames at
                        // the current 0-based Scene.
                        case "getsceneindex":
                            Building.Append("B+=\"function GetSceneIndex(){return " + GetVariableName("Scene") + "+1;}" + ER + "\";" + E);
                            break;
                        case "getscenename":
                            Building.Append("B+=\"function GetSceneName(){return " + GetVariableName("SceneNames") + "[" + GetVariableName("Scene") + "];}" + ER + "\";" + E);
                            break;
                        // Submits the form with id 'M' plus the current scene number; for example,
                        // scene 2 uses 'M2'. With placeholders, ClearPlaceHolders runs first so
                        // that placeholder text still in an input is not sent as its value.
                        case "submitgeturl":
                            if (HasPlaceHolder)
                            {
                                Building.Append("B+=\"function SubmitGetUrl(NewUrl){" + GetVariableName("ClearPlaceHolders") + "();var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='get';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
                            }
                            else
                            {
                                Building.Append("B+=\"function SubmitGetUrl(NewUrl){var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='get';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
                            }
                            // MoveNext is assigned rather than only set true. Both submit cases
                            // assign the same HasPlaceHolder value, so the order they appear in
                            // does not matter.
                            MoveNext = HasPlaceHolder;
                            break;
                        case "submitposturl":
                            if (HasPlaceHolder)
                            {
                                Building.Append("B+=\"function SubmitPostUrl(NewUrl){" + GetVariableName("ClearPlaceHolders") + "();var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='post';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
                            }
                            else
                            {
                                Building.Append("B+=\"function SubmitPostUrl(NewUrl){var F=document.getElementById('M'+" + GetVariableName("Scene") + ");F.method='post';F.action=NewUrl;F.submit();}" + ER + "\";" + E);
                            }
                            MoveNext = HasPlaceHolder;
                            break;
                        // SetCookie escapes the text and sets expiry Days ahead in UTC.
                        // RemoveCookie writes an empty value that expired one day ago.
                        case "setcookie":
                            Building.Append("B+=\"function SetCookie(Name,Text,Days){var E=new Date();E.setDate(E.getDate()+Days);var C=escape(Text) + ((E==null) ? \\\"\\\" : \\\"; expires=\\\"+E.toUTCString());document.cookie=Name+\\\"=\\\"+C;}" + ER + "\";" + E);
                            break;
                        // Splits document.cookie on semicolons, trims whitespace around each name,
                        // and returns the unescaped value of the first match. It returns null when
                        // no cookie has that name.
                        case "getcookie":
                            Building.Append("B+=\"function GetCookie(Name){var i,x,y,C=document.cookie.split(\\\";\\\");for (i=0;i<C.length;i++){x=C[i].substr(0,C[i].indexOf(\\\"=\\\"));y=C[i].substr(C[i].indexOf(\\\"=\\\")+1);x=x.replace(/^\\\\s+|\\\\s+$/g,\\\"\\\");if (x==Name){return unescape(y);}}return null;}" + ER + "\";" + E);
                            break;
                        case "removecookie":
                            Building.Append("B+=\"function RemoveCookie(Name){var E=new Date();E.setDate(E.getDate()-1);var C=((E==null) ? \\\"\\\" : \\\"; expires=\\\"+E.toUTCString());document.cookie=Name+\\\"=\\\"+C;}" + ER + "\";" + E);
                            break;
                        // Width and height are written into the script as literals at export time.
                        // The Available helpers instead return the runtime PageWidth and
                        // PageHeight globals.
                        case "getmoviewidth":
                            Building.Append("B+=\"function GetMovieWidth(){return " + NewMovie.Width + ";}" + ER + "\";" + E);
                            break;
                        case "getmovieheight":
                            Building.Append("B+=\"function GetMovieHeight(){return " + NewMovie.Height + ";}" + ER + "\";" + E);
                            break;
                        case "getavailablewidth":
                            Building.Append("B+=\"function GetAvailableWidth(){return " + GetVariableName("PageWidth") + ";}" + ER + "\";" + E);
                            break;
                        case "getavailableheight":
                            Building.Append("B+=\"function GetAvailableHeight(){return " + GetVariableName("PageHeight") + ";}" + ER + "\";" + E);
                            break;
                        case "ismovietop":
                            Building.Append("B+=\"function IsMovieTop(){return parent==top;}" + ER + "\";" + E);
                            break;
                        case "isdrarevex":
                            Building.Append("B+=\"function IsDrarevex(){return false;}" + ER + "\";" + E);
                            break;
                        // A desktop flag in sessionStorage returns false and a mobile flag in
                        // localStorage returns true, in that order. Only after both checks does it
                        // search the lower-cased user agent for a fixed list of mobile tokens.
                        case "ismobile":
                            Building.Append("B+=\"function IsMobile(){if(sessionStorage&&sessionStorage.desktop){return false;}if(localStorage&&localStorage.mobile){return true;}var mobile = new Array(\\\"iphone\\\",\\\"ipad\\\",\\\"android\\\",\\\"blackberry\\\",\\\"nokia\\\",\\\"opera mini\\\",\\\"windows mobile\\\",\\\"windows phone\\\",\\\"iemobile\\\");for (var i=0;i<mobile.length;i++){if(navigator.userAgent.toLowerCase().indexOf(mobile[i])>0){return true;}}return false;}" + ER + "\";" + E);
                            break;
                        // CanAutoPlay returns false for the same user-agent tokens that IsMobile
                        // checks. It does not read the storage flags.
                        case "canautoplay":
                            Building.Append("B+=\"function CanAutoPlay(){var mobile = new Array(\\\"iphone\\\",\\\"ipad\\\",\\\"android\\\",\\\"blackberry\\\",\\\"nokia\\\",\\\"opera mini\\\",\\\"windows mobile\\\",\\\"windows phone\\\",\\\"iemobile\\\");for (var i=0;i<mobile.length;i++){if(navigator.userAgent.toLowerCase().indexOf(mobile[i])>0){return false;}}return true;}" + ER + "\";" + E);
                            break;
                        // OpenXML prefixes the name with MF and appends ".xml" before passing it
                        // to OpenXMLUrl. The openxmlurl key adds nothing here because OpenXMLUrl
                        // is emitted with the XML support code below.
                        case "openxml":
                            XML = true;
                            Building.Append("B+=\"function OpenXML(Name,Function){OpenXMLUrl(MF+Name+\\\".xml\\\",Function);}" + ER + "\";" + E);
                            break;
                        case "openxmlurl":
                            XML = true;
                            break;
                        case "scrollby":
                            Building.Append("B+=\"function ScrollBy(X,Y){window.scrollBy(X,Y);}" + ER + "\";" + E);
                            break;
                        case "scrollto":
                            Building.Append("B+=\"function ScrollTo(X,Y){window.scrollTo(X,Y);}" + ER + "\";" + E);
                            break;
                    }
                }

                // Emitted only when the export has video. The plain if(HasVideo) wrapper runs in
                // the browser, so only one of the two VideoX sets is added to B.
                if (HasVideo)
                {
                    Building.Append("if(HasVideo){" + E);

                    foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                    {
                        switch (S.Key)
                        {
                            // This branch drives the media element directly. Volume is clamped to
                            // 0–100 and scaled by .01; for example, 150 becomes 100, giving 1.0,
                            // and -5 becomes 0.
                            case "videosetvolume":
                                Building.Append("B+=\"function VideoSetVolume(ScriptId,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.volume=Volume*.01;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetvolume":
                                Building.Append("B+=\"function VideoGetVolume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.volume*100;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videosetposition":
                                Building.Append("B+=\"function VideoSetPosition(ScriptId,Seconds){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.currentTime=Seconds;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetposition":
                                Building.Append("B+=\"function VideoGetPosition(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.currentTime;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetduration":
                                Building.Append("B+=\"function VideoGetDuration(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));return Details.duration;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            // VideoPlay calls play and then sets currentTime to 0, so it restarts
                            // from the beginning. VideoResume only calls play, and VideoStop
                            // pauses and rewinds.
                            case "videoplay":
                                Building.Append("B+=\"function VideoPlay(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.play();Details.currentTime=0;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videoresume":
                                Building.Append("B+=\"function VideoResume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.play();}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videopause":
                                Building.Append("B+=\"function VideoPause(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.pause();}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videostop":
                                Building.Append("B+=\"function VideoStop(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.pause();Details.currentTime=0;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "closevideo":
                                Building.Append("B+=\"function CloseVideo(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.src=null;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "openvideo":
                                Building.Append("B+=\"function OpenVideo(ScriptId,MP4Url,Loop, AutoPlay,ShowControls){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.loop=Loop;Details.autoplay=AutoPlay;Details.src=MP4Url;Details.controls=ShowControls;}" + ER + "\";" + E);
                                Control = true;
                                break;
                        }
                    }

                    // The fallback branch sends pipe-separated text commands through the element's
                    // JSMessage and reads volume, position and duration from the Details object
                    // instead of the element. For example, setting volume 40 sends 'SetVolume|40'.
                    Building.Append("}else{" + E);

                    foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                    {
                        switch (S.Key)
                        {
                            case "videosetvolume":
                                Building.Append("B+=\"function VideoSetVolume(ScriptId,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('SetVolume|'+Volume);}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetvolume":
                                Building.Append("B+=\"function VideoGetVolume(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Volume;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videosetposition":
                                Building.Append("B+=\"function VideoSetPosition(ScriptId,Seconds){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('SetPosition|'+Seconds);}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetposition":
                                Building.Append("B+=\"function VideoGetPosition(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Position;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videogetduration":
                                Building.Append("B+=\"function VideoGetDuration(ScriptId){var Id=" + GetFunctionName("FindScriptId") + "(ScriptId);var Details=window[Id+\\\"Details\\\"];return Details.Duration;}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videoplay":
                                Building.Append("B+=\"function VideoPlay(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Play');}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videoresume":
                                Building.Append("B+=\"function VideoResume(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Resume');}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videopause":
                                Building.Append("B+=\"function VideoPause(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Pause');}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "videostop":
                                Building.Append("B+=\"function VideoStop(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Stop');}" + ER + "\";" + E);
                                Control = true;
                                break;
                            case "closevideo":
                                Building.Append("B+=\"function CloseVideo(ScriptId){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Close');}" + ER + "\";" + E);
                                Control = true;
                                break;
                            // Fields are sent in a fixed order: URL, loop, autoplay, then
                            // controls.
                            case "openvideo":
                                Building.Append("B+=\"function OpenVideo(ScriptId,MP4Url,Loop, AutoPlay,ShowControls){var Details=document.getElementById(" + GetFunctionName("FindScriptId") + "(ScriptId));Details.JSMessage('Open|'+MP4Url+'|'+Loop+'|'+AutoPlay+'|'+ShowControls);}" + ER + "\";" + E);
                                Control = true;
                                break;
                        }
                    }

                    Building.Append("}" + E);
                }

                // Three browser-side branches choose the sound helpers: Web Audio first, then the
                // audio element, then JSMessage. These wrappers sit inside the ScriptsUsed check
                // and use GetAudioObject, which is added at the end.
                if (SoundsUsed.Count > 0)
                {
                    Building.Append("if(HasWebAudio){" + E);

                    foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                    {
                        switch (S.Key)
                        {
                            // In Web Audio, volume goes through the gain node, clamped to 0–100
                            // and scaled by .01.
                            case "soundsetvolume":
                                Building.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Gain.gain.value=Volume*.01;}" + ER + "\";" + E);
                                break;
                            case "soundgetvolume":
                                Building.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Gain.gain.value*100;}" + ER + "\";" + E);
                                break;
                            // Stores the new offset in Details.Pause. When a source is currently
                            // set, it calls SoundResume so playback continues from there.
                            case "soundsetposition":
                                Building.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Pause=Seconds;if(Details.Source!=null){SoundResume(Sound);}}" + ER + "\";" + E);
                                break;
                            // Returns 0 when no source is set. Otherwise it takes the seconds
                            // since Details.Start and subtracts the buffer duration until the
                            // value fits. For example, 25 seconds with a 10-second buffer gives
                            // 25, 15, then 5. The duration>0 test keeps a zero-length buffer from
                            // looping forever.
                            case "soundgetposition":
                                Building.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source==null){return 0};var End=new Date();var Pause=(End.getTime()-Details.Start.getTime())/1000;while(Pause>Details.Buffer.duration&&Details.Buffer.duration>0){Pause-=Details.Buffer.duration;}return Pause;}" + ER + "\";" + E);
                                break;
                            case "soundgetduration":
                                Building.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Buffer.duration;}" + ER + "\";" + E);
                                break;
                        }
                    }

                    Building.Append("}else if(HasAudio){" + E);

                    foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                    {
                        switch (S.Key)
                        {
                            // The audio-element branch maps each call onto the element's volume,
                            // currentTime and duration. Volume uses the same 0–100 clamping and
                            // scaling.
                            case "soundsetvolume":
                                Building.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.volume=Volume*.01;}" + ER + "\";" + E);
                                break;
                            case "soundgetvolume":
                                Building.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.volume*100;}" + ER + "\";" + E);
                                break;
                            case "soundsetposition":
                                Building.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.currentTime=Seconds;}" + ER + "\";" + E);
                                break;
                            case "soundgetposition":
                                Building.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.currentTime;}" + ER + "\";" + E);
                                break;
                            case "soundgetduration":
                                Building.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Element.duration;}" + ER + "\";" + E);
                                break;
                        }
                    }

                    Building.Append("}else{" + E);

                    foreach (KeyValuePair<string, bool> S in ScriptsUsed)
                    {
                        switch (S.Key)
                        {
                            // The last branch sends 'SetVolume|' and 'SetPosition|' messages, and
                            // reads Volume, Position and Duration from the Details object.
                            case "soundsetvolume":
                                Building.Append("B+=\"function SoundSetVolume(Sound,Volume){if(Volume>100){Volume=100;}if(Volume<0){Volume=0;}var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.JSMessage('SetVolume|'+Volume);}" + ER + "\";" + E);
                                break;
                            case "soundgetvolume":
                                Building.Append("B+=\"function SoundGetVolume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Volume;}" + ER + "\";" + E);
                                break;
                            case "soundsetposition":
                                Building.Append("B+=\"function SoundSetPosition(Sound,Seconds){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.JSMessage('SetPosition|'+Seconds);}" + ER + "\";" + E);
                                break;
                            case "soundgetposition":
                                Building.Append("B+=\"function SoundGetPosition(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Position;}" + ER + "\";" + E);
                                break;
                            case "soundgetduration":
                                Building.Append("B+=\"function SoundGetDuration(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);return Details.Duration;}" + ER + "\";" + E);
                                break;
                        }
                    }

                    Building.Append("}" + E);
                }

                // XMLs and XMLFs are parallel arrays: a request and its callback share the same
                // index. Every push and removal keeps both arrays the same length.
                if (XML)
                {
                    Building.Append("B+=\"var " + GetVariableName("XMLs") + "=new Array()," + GetVariableName("XMLFs") + "=new Array();" + ER + "\";" + E);
                    // Tries XMLHttpRequest first and falls back to the two ActiveX names, leaving
                    // XMLRequest false if none can be created. A created request is queued with
                    // its callback and sent as an asynchronous GET, with ReceiveXML as the state
                    // handler.
                    Building.Append("B+=\"function OpenXMLUrl(Url,Function){" + ER + "\";" + E);
                    Building.Append("B+=\"var XMLRequest=false;if(window.XMLHttpRequest && !(window.ActiveXObject)){try{XMLRequest=new XMLHttpRequest();}catch(e){XMLRequest=false;}}else if(window.ActiveXObject){try{XMLRequest = new ActiveXObject(\\\"Msxml2.XMLHTTP\\\");}catch(e){try{XMLRequest = new ActiveXObject(\\\"Microsoft.XMLHTTP\\\");}catch(e){XMLRequest=false;}}}" + ER + "\";" + E);
                    Building.Append("B+=\"if(XMLRequest){" + GetVariableName("XMLs") + ".push(XMLRequest);" + GetVariableName("XMLFs") + ".push(Function);XMLRequest.onreadystatechange=" + GetFunctionName("ReceiveXML") + ";XMLRequest.open(\\\"GET\\\",Url,true);XMLRequest.send();}else{" + GetVariableName("XMLFs") + "[i].call(this," + GetFunctionName("CreateXML") + "(-1,null));" + GetFunctionName("RemoveXML") + "(" + GetVariableName("XMLs") + ".length-1);}" + ER + "\";" + E);
                    Building.Append("B+=\"}" + ER + "\";" + E);
                    // Every request shares this handler, so it scans the whole queue. It goes from
                    // the last index down, which means RemoveXML(i) only shifts entries it has
                    // already visited. Each request in readyState 4 gets its callback with the
                    // wrapped result and is then removed.
                    Building.Append("B+=\"function " + GetFunctionName("ReceiveXML") + "(){for(var i=" + GetVariableName("XMLs") + ".length-1;i>=0;i--){if(" + GetVariableName("XMLs") + "[i]!=null){if(" + GetVariableName("XMLs") + "[i].readyState==4){" + GetVariableName("XMLFs") + "[i].call(this," + GetFunctionName("CreateXML") + "(" + GetVariableName("XMLs") + "[i].status," + GetVariableName("XMLs") + "[i]));" + GetFunctionName("RemoveXML") + "(i);}}}}" + ER + "\";" + E);
                    // Wraps the status and the response's documentElement in a plain object, using
                    // null when there is no response XML. Status 12007 is reported as 0.
                    Building.Append("B+=\"function " + GetFunctionName("CreateXML") + "(Status,Root){var XML=new Object();if(Status==12007){Status=0;}XML.status=Status;if(Root!=null&&Root.responseXML!=null){XML.documentElement=Root.responseXML.documentElement;}else{XML.documentElement=null;};return XML;}" + ER + "\";" + E);
                    // Rebuilds both arrays without the given index rather than splicing them, then
                    // replaces the globals, so the two arrays stay aligned.
                    Building.Append("B+=\"function " + GetFunctionName("RemoveXML") + "(Index){var NewXMLs=new Array(),NewXMLFs=new Array();for(var i=0;i<" + GetVariableName("XMLs") + ".length;i++){if(i!=Index){NewXMLs.push(" + GetVariableName("XMLs") + "[i]);NewXMLFs.push(" + GetVariableName("XMLFs") + "[i]);}}" + GetVariableName("XMLs") + "=NewXMLs;" + GetVariableName("XMLFs") + "=NewXMLFs;}" + ER + "\";" + E);
                }
                if (RunRelease || HasButton)
                {
                    Building.Append("B+=\"var " + GetVariableName("RunRelease") + "=false;" + ER + "\";" + E);
                }
                if (YouTube)
                {
                    Building.Append("B+=\"function " + GetFunctionName("BoolToInt") + "(Value){if(Value){return 1}else{return 0;}}" + ER + "\";" + E);
                }
                // The function opener and closer are B+= lines, but the if(!HasPlaceHolders)
                // wrapper runs in the browser. When HasPlaceHolders is true there, the emitted
                // ClearPlaceHolders has an empty body.
                if (MoveNext)
                {
                    Building.Append("B+=\"function " + GetVariableName("ClearPlaceHolders") + "(){" + ER + "\";" + E);
                    Building.Append("if(!" + GetVariableName("HasPlaceHolders") + "){" + E);
                    // Checks every sprite, walking layers and sprites from last to first. It only
                    // considers sprites with entries and a library item name found in the library.
                    for (int S = 0; S < NewMovie.SceneCount; S++)
                    {
                        Scene NewScene = NewMovie[S];
                        for (int L = NewScene.LayerCount - 1; L >= 0; L--)
                        {
                            for (int I = NewScene[L].Count - 1; I >= 0; I--)
                            {
                                Sprite MovieSprite = NewScene[L][I];
                                if (MovieSprite.Count > 0 && !String.IsNullOrEmpty(MovieSprite.ItemName) && NewMovie.Library.Contains(MovieSprite.ItemName))
                                {
                                    ILibraryItem Item = NewMovie.Library[MovieSprite.ItemName];
                                    if (Item.Type == LibraryItemTypes.InputText)
                                    {
                                        InputText I2 = (InputText)Item;
                                        // Only inputs with no content and a placeholder get a
                                        // check. The input's variable name is C, scene, L, layer,
                                        // S, sprite; for example, scene 0, layer 2, sprite 1 gives
                                        // C0L2S1. Its value is blanked while it still equals alt,
                                        // meaning the placeholder is showing.
                                        if (String.IsNullOrEmpty(I2.GetContent()) && !String.IsNullOrEmpty(I2.PlaceHolder))
                                        {
                                            Building.Append("B+=\"if(C" + S + "L" + L + "S" + I + ".alt==C" + S + "L" + L + "S" + I + ".value){C" + S + "L" + L + "S" + I + ".value='';}" + ER + "\";" + E);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    Building.Append("}" + E);
                    Building.Append("B+=\"}" + ER + "\";" + E);
                }
                // Builds one var statement mapping each ScriptId to the sprite's element id. For
                // example, ScriptId "Logo" at scene 1, layer 0, sprite 3 gives
                // ScriptId_Logo="C1L0S3". FindScriptId("Logo") then returns "C1L0S3", and Timeline
                // helpers read window["C1L0S3Details"].
                if (Control)
                {
                    // Writes "var " before the first entry and a comma before each later one. If
                    // no sprite qualifies, no var statement is written at all.
                    bool First = true;
                    for (int S = 0; S < NewMovie.SceneCount; S++)
                    {
                        Scene NewScene = NewMovie[S];
                        for (int L = 0; L < NewScene.LayerCount; L++)
                        {
                            for (int I = 0; I < NewScene[L].Count; I++)
                            {
                                // Sprites whose library lookup gives null, whose item has no
                                // ScriptId, or whose ScriptId is empty are left out of the table.
                                ILibraryItem Item = NewMovie.Library[NewScene[L][I].ItemName];
                                Sprite MovieSprite = NewScene[L][I];
                                if (Item != null && Item.HasScriptId && !String.IsNullOrEmpty(MovieSprite.ScriptId))
                                {
                                    if (First)
                                    {
                                        Building.Append("B+=\"var ");
                                        First = false;
                                    }
                                    else
                                    {
                                        Building.Append(",");
                                    }
                                    Building.Append("ScriptId_" + MovieSprite.ScriptId + "=\\\"C" + S + "L" + L + "S" + I + "\\\"");
                                }
                            }
                        }
                    }
                    // Closes the var statement only if it was opened. FindScriptId is emitted
                    // either way and returns undefined for an unknown Id.
                    if (!First)
                    {
                        Building.Append(";" + ER + "\";" + E);
                    }
                    Building.Append("B+=\"function " + GetFunctionName("FindScriptId") + "(Id){return window[\\\"ScriptId_\\\"+Id];}" + ER + "\";" + E);
                }
            }
            // Adds the audio support functions whenever sounds exist, independent of the script
            // keys. GetAudioObject and the other audio functions the sound wrappers call come from
            // here.
            if (SoundsUsed.Count > 0)
            {
                Building.Append(GetAudioFunctions(E, ER));
            }

            return Building.ToString();
        }
    }
}
