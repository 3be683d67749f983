/*
 * Generates the JavaScript prelude for a movie's HTML export. The returned text is itself script
 * whose statements mostly append, with B+=, pieces of the runtime source to a string B, so every
 * runtime statement sits inside a double-quoted literal and its quotes are escaped twice. A few
 * statements run at the outer level instead (declaring Total, testing HasWebAudio and IE), and
 * they decide which pieces B receives. The runtime part holds shared playback state, scene tables,
 * event and mouse helpers, a mouse mapper built for the movie's Scale mode, browser-specific style
 * helpers and a resize handler, with class-level flags choosing which helpers appear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using ZalneMex;
using DalraNia;
using DalraNia.Animation;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {

        /// <summary>
        /// Returns outer script text, not the runtime script itself: each B+= line becomes a piece
        /// of runtime source when the outer script runs. Inside those pieces, \\\" in C# yields \"
        /// in the output, which the outer literal turns into a plain quote in B. E is appended
        /// after each outer statement and ER after each inner one. Rate is only tested against -1,
        /// and only the count of SoundsUsed is read.
        /// </summary>
        private static string BasicFunctions(
            Movie MyMovie, string ObjectList, Dictionary<string, string> SoundsUsed,
            string ImageFolderName, int Rate, string E, string ER, bool HasScripts)
        {

            StringBuilder Data = new StringBuilder();

            // Declared in the outer script rather than appended to B, so Total belongs to the code
            // that builds B, not to the runtime script.
            Data.Append("var " + GetVariableName("Total") + "=0;" + E);

            // The quotes close the outer literal around +MF+, so the outer MF's value at build
            // time is copied into B as the string literal assigned to the runtime MF.
            Data.Append("B+=\"var MF=\\\"" + "\"+MF+\"" + "\\\";" + ER + "\";" + E);

            // Only a Rate of exactly -1 emits this declaration; any other value leaves FrameRate
            // undeclared by this method.
            if (Rate == -1)
            {
                Data.Append("B+=\"var " + GetVariableName("FrameRate") + "=1;" + ER + "\";" + E);
            }

            // CountFrames is a class-level flag; when it is set, the runtime gets two counters
            // that start at zero.
            if (CountFrames)
            {
                Data.Append("B+=\"var CountFrames=0,CountTime=0;" + ER + "\";" + E);
            }

            Data.Append("B+=\"var " + GetVariableName("CurrentScene") + ";" + ER + "\";" + E);

            Data.Append("B+=\"var " + GetVariableName("SceneLengths") + "=new Array(");
            // Lengths come from each scene's LastTime, comma-separated in scene order, so index i
            // matches scene i; three scenes of 100, 250 and 80 give new Array(100,250,80).
            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                if (i > 0) { Data.Append(","); }
                Data.Append(MyMovie[i].LastTime);
            }
            Data.Append(");" + ER + "\";" + E);

            Data.Append("B+=\"var " + GetVariableName("SceneNames") + "=new Array(");

            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                if (i > 0) { Data.Append(","); }
                // Names are escaped for both string levels: a quote becomes \\\" in the output,
                // the outer literal turns that into \" in B, and the runtime literal reads it as a
                // quote. A name Say "hi" therefore reaches the runtime unchanged.
                Data.Append("\\\"" + MyMovie[i].Name.Replace("\"", "\\\\\\\"") + "\\\"");
            }
            Data.Append(");" + ER + "\";" + E);

            // ObjectList is inserted verbatim after var, so it must already be a valid declaration
            // list with its quotes escaped for the outer literal.
            Data.Append("B+=\"var " + ObjectList + ";" + ER + "\";" + E);

            // HasVideo is a class-level flag; Poster starts as null.
            if (HasVideo)
            {
                Data.Append("B+=\"var " + GetVariableName("Poster") + "=null;" + ER + "\";" + E);
            }

            if (SoundsUsed.Count > 0)
            {
                // Emitted only when at least one sound is used, and wrapped in an outer if on
                // HasWebAudio, so B gets the AudioContext, with the webkit-prefixed constructor as
                // fallback, only when that outer value is truthy.
                Data.Append("if(HasWebAudio){B+=\"window.AudioContext=window.AudioContext||window.webkitAudioContext;var " + GetVariableName("AudioContext") + "=new AudioContext();" + ER + "\";}" + E);
            }

            Data.Append("B+=\"var " + GetVariableName("LTime") + "=new Date();" + ER + "\";" + E);

            // Rad is (2π)/360 = π/180 ≈ 0.01745, the factor that turns degrees into radians; 90
            // times Rad is about 1.5708.
            Data.Append("B+=\"var " + GetVariableName("Rad") + "=(Math.PI*2)/360," + GetVariableName("Time") + "=0;" + ER + "\";" + E);

            // LastWidth and LastHeight start at -1, which no page size equals, so the first
            // OnResize always sees a change and sets Resized. CurrentSceneLength reads scene 0, so
            // the movie needs at least one scene.
            Data.Append("B+=\"var " + GetVariableName("Timer") + "," + GetVariableName("LastIntTime") + "=-1," + GetVariableName("LastWidth") + "=-1," + GetVariableName("LastHeight") + "=-1," + GetVariableName("LastSpanGap") + "=0," + GetVariableName("Scene") + "=0," + GetVariableName("Scenes") + "=" + MyMovie.SceneCount + "," + GetVariableName("CurrentSceneLength") + "=" + MyMovie[0].LastTime + ";" + ER + "\";" + E);
            // Shared constants for the display values and the px unit, declared once for the
            // runtime code to reuse.
            Data.Append("B+=\"var " + GetVariableName("DisplayNone") + "=\\\"none\\\"," + GetVariableName("DisplayBlock") + "=\\\"block\\\"," + GetVariableName("PX") + "=\\\"px\\\";" + ER + "\";" + E);
            // IE is spliced in from the outer script's IE value, as MF is above, but without
            // quotes; LoaderIndex starts at zero.
            Data.Append("B+=\"var IE=\"+IE+\"," + GetVariableName("LoaderIndex") + "=0;" + ER + "\";" + E);
            // AutoPlay gives Playing its initial value. bool.ToString yields True or False, while
            // JavaScript only accepts the lower-case literals, so the text goes through
            // Tools.StringToLower before insertion.
            Data.Append("B+=\"var " + GetVariableName("Playing") + "=" + Tools.StringToLower(MyMovie.AutoPlay.ToString()) + "," + GetVariableName("Resized") + "=false;" + ER + "\";" + E);

            if (HasScripts)
            {
                // Clip, loop and time-range state is emitted only when the movie has scripts.
                Data.Append("B+=\"var " + GetVariableName("InClip") + "=false," + GetVariableName("InLoop") + "=false;" + ER + "\";" + E);
                Data.Append("B+=\"var " + GetVariableName("StartTime") + "=0," + GetVariableName("EndTime") + "=0;" + ER + "\";" + E);
            }
            // StopBubble uses the standard stopPropagation and preventDefault when they exist, and
            // also sets the older cancelBubble and returnValue properties. It always returns
            // false. It calls GetEvent, which is emitted further down; the name is resolved only
            // when StopBubble runs.
            Data.Append("B+=\"function " + GetFunctionName("StopBubble") + "(e){e=" + GetFunctionName("GetEvent") + "(e);if(e!=null){if(e.stopPropagation){e.stopPropagation();}if(e.preventDefault){e.preventDefault();}e.cancelBubble = true;e.returnValue=false;}return false;}" + ER + "\";" + E);

            if (HasKeys)
            {
                // GetKey prefers window.event.keyCode, then e.which, and returns 0 when neither
                // event is available.
                Data.Append("B+=\"function GetKey(e){if(window.event){return window.event.keyCode;}else if (e){return e.which;}else{return 0;}}" + ER + "\";" + E);
            }

            // Opens GetMouse without closing it: the Scale switch below adds the body lines that
            // map page coordinates to movie coordinates, and the statement after the switch closes
            // the function. On a touch event with no touches left, it returns the position saved
            // in LastMouse. PageWidth and PageHeight are declared further down at script level and
            // are read only when GetMouse is called.
            Data.Append("B+=\"var " + GetVariableName("LastMouse") + "=null;function " + GetFunctionName("GetMouse") + "(e){if(window.event){e=window.event;}if(e.touches){if(e.touches.length==0){return " + GetVariableName("LastMouse") + ";}e=e.touches[0];}var Mouse=new Object();Mouse.X=e.clientX;Mouse.Y=e.clientY;" + ER + "\";" + E);

            // Each case removes the offset and the scale at which the movie is drawn in that mode.
            // A Scale value without a case adds no lines, so page coordinates pass through
            // unchanged.
            switch (MyMovie.Scale)
            {

                // Centered: half the spare width and height is subtracted. A page 1000 wide with a
                // movie 800 wide gives an offset of 100, so a click at X 500 maps to 400.
                case MovieScale.Center:
                    Data.Append("B+=\"Mouse.X-=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y-=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    break;

                case MovieScale.Fill:
                    // Fill scales by the larger ratio, so the movie covers the page and overflows
                    // on one axis. Page 1000x600, movie 800x400: Scale = max(1.25, 1.5) = 1.5, the
                    // drawn width is 1200, and X maps to (X+100)/1.5, so 500 becomes 400.
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.Fit:
                    // Fit scales by the smaller ratio, so the whole movie shows. Page 1000x600,
                    // movie 800x400: Scale = min(1.25, 1.5) = 1.25, the drawn height is 500, and Y
                    // maps to (Y-50)/1.25, so 300 becomes 200.
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;         

                case MovieScale.Stretch:
                case MovieScale.HorizontalDocument:
                case MovieScale.VerticalDocument:
                    // These three modes scale each axis separately, with no offset. For the two
                    // document modes, OnResize derives one page dimension from the other, so
                    // ScaleX and ScaleY come out equal.
                    Data.Append("B+=\"var ScaleX=(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + ");" + ER + "\";" + E);
                    Data.Append("B+=\"var ScaleY=(" + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=Mouse.X/ScaleX;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=Mouse.Y/ScaleY;" + ER + "\";" + E);
                    break;

                case MovieScale.Top:
                    // Top centers only horizontally; Y needs no change.
                    Data.Append("B+=\"Mouse.X-=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;" + ER + "\";" + E);
                    break;

                case MovieScale.TopRight:
                    // Right-aligned modes subtract the whole spare width, not half of it.
                    Data.Append("B+=\"Mouse.X-=" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ";" + ER + "\";" + E);
                    break;

                case MovieScale.Right:
                    Data.Append("B+=\"Mouse.X-=" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ";" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y-=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    break;

                case MovieScale.BottomRight:
                    // BottomRight subtracts the whole spare width and height: page 1000x600 and
                    // movie 800x400 map a click at (900, 500) to (700, 300).
                    Data.Append("B+=\"Mouse.X-=" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ";" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y-=" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ";" + ER + "\";" + E);
                    break;

                case MovieScale.Bottom:
                    Data.Append("B+=\"Mouse.X-=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y-=" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ";" + ER + "\";" + E);
                    break;

                case MovieScale.BottomLeft:
                    // BottomLeft and Left keep X and shift only Y.
                    Data.Append("B+=\"Mouse.Y-=" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ";" + ER + "\";" + E);
                    break;

                case MovieScale.Left:
                    Data.Append("B+=\"Mouse.Y-=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    break;

                case MovieScale.FillTopLeft:
                    // In the anchored Fill and Fit cases, an axis pinned to the top or left is
                    // only divided by Scale. A right or bottom anchor subtracts the whole spare
                    // size first, and an axis without an anchor subtracts half of it.
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillTop:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillTopRight:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillRight:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillBottomRight:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillBottom:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillBottomLeft:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FillLeft:
                    Data.Append("B+=\"var Scale=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitTopLeft:
                    // Follows the same anchoring rules as the Fill cases above, with the smaller
                    // ratio as Scale.
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitTop:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitTopRight:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y/=Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitRight:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitBottomRight:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitBottom:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X=(Mouse.X-(" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)/Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitBottomLeft:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))/Scale;" + ER + "\";" + E);
                    break;

                case MovieScale.FitLeft:
                    Data.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.X/=Scale;" + ER + "\";" + E);
                    Data.Append("B+=\"Mouse.Y=(Mouse.Y-(" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)/Scale;" + ER + "\";" + E);
                    break;

            }

            // Closes GetMouse. The mapped position is stored in LastMouse before it is returned,
            // and a later touch event with no touches falls back to it.
            Data.Append("B+=\"" + GetVariableName("LastMouse") + "=Mouse;return Mouse;}" + ER + "\";" + E);

            if (HasMouseButton)
            {
                // GetButton returns 2 when which is 3 or, through the older button property, when
                // button is 2. It returns 1 otherwise, including when neither property is set to a
                // non-zero value.
                Data.Append("B+=\"function " + GetFunctionName("GetButton") + "(e){var R=false;if(!e){var e=window.event;}if(e.which){R=(e.which==3);}else if(e.button){R=(e.button==2);}if(R){return 2;}else{return 1;}}" + ER + "\";" + E);
            }

            // GetEvent returns window.event when the browser provides it, otherwise the argument
            // passed in; StopBubble relies on it.
            Data.Append("B+=\"function " + GetFunctionName("GetEvent") + "(e){if(window.event){return window.event;}else{return e;}}" + ER + "\";" + E);

            // Rounding snaps to the nearest multiple of 90, as the editor draws it. 100 gives
            // round(1.11)=1, so 90. 30 gives round(0.33)=0, so 0. 60 gives round(0.67)=1, so 90.
            Data.Append("B+=\"function " + GetFunctionName("ToNinety") + "(Angle){return 90*Math.round(Angle/90);}" + ER + "\";" + E);

            if (HasState)
            {
                // GetState builds a plain state object. SetBounds takes the left, top and size and
                // stores the center, so SetBounds(10, 20, 40, 60) gives X 30 and Y 50. The output
                // of AddStates follows it directly.
                Data.Append("B+=\"function " + GetFunctionName("GetState") + "(X,Y,W,H,A,O,V,SX,SY){var S=new Object();S.X=X;S.Y=Y;S.Width=W;S.Height=H;S.Angle=A;S.Opacity=O;S.Visible=V;S.SkewX=SX;S.SkewY=SY;S.SetBounds=function(L,T,W,H){this.Width=W;this.Height=H;this.X=L+(W/2);this.Y=T+(H/2);};S.SetCenter=function(X,Y){this.X=X;this.Y=Y;};S.SetSize=function(W,H){this.Width=W;this.Height=H;};return S;}" + ER + "\";" + E);
                Data.Append(AddStates(MyMovie));
            }

            // Easing scripts are appended after the helpers whatever the flags are.
            Data.Append(AddEasingScripts(MyMovie, E, ER));

            // This if belongs to the outer script: AddFilter reaches B only when IE is between 0
            // and 8, while the transform block below needs IE -1 or 9 and above, so no script gets
            // both.
            Data.Append("if(IE>-1&&IE<9){" + E);

            Data.Append("B+=\"function " + GetFunctionName("AddFilter") + "(Style,NewFilter){" + ER + "\";" + E);
            // AddFilter merges a new filter into a style string. When filter: is already present,
            // the new progid is inserted just after it, seven characters in, so 'filter: A;' with
            // NewFilter B becomes 'filter: progid:DXImageTransform.Microsoft.B A;'.
            Data.Append("B+=\"var Filter=Style.indexOf(\\\"filter:\\\");" + ER + "\";" + E);

            Data.Append("B+=\"if(Filter==-1){" + ER + "\";" + E);
            Data.Append("B+=\"Style+=\\\"filter: progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\";\\\";" + ER + "\";" + E);
            Data.Append("B+=\"}else{" + ER + "\";" + E);
            Data.Append("B+=\"Style=Style.substring(0,Filter+7)+\\\" progid:DXImageTransform.Microsoft.\\\"+NewFilter+Style.substring(Filter+7,Style.length);" + ER + "\";" + E);
            Data.Append("B+=\"}" + ER + "\";" + E);

            // The same merge for -ms-filter:', whose 12 characters include the opening quote. An
            // existing entry gets the new progid first, followed by a comma and a space.
            Data.Append("B+=\"var MSFilter=Style.indexOf(\\\"-ms-filter:'\\\");" + ER + "\";" + E);

            Data.Append("B+=\"if(MSFilter==-1){" + ER + "\";" + E);
            Data.Append("B+=\"Style+=\\\"-ms-filter:'progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\"';\\\";" + ER + "\";" + E);
            Data.Append("B+=\"}else{" + ER + "\";" + E);
            Data.Append("B+=\"Style=Style.substring(0,MSFilter+12)+\\\"progid:DXImageTransform.Microsoft.\\\"+NewFilter+\\\", \\\"+Style.substring(MSFilter+12,Style.length);" + ER + "\";" + E);
            Data.Append("B+=\"}" + ER + "\";" + E);
            Data.Append("B+=\"return Style;" + ER + "\";" + E);
            Data.Append("B+=\"}" + ER + "\";" + E);

            Data.Append("}" + E);

            // AddTransform is emitted only when something rotates, flips or skews, and only for IE
            // -1 or 9 and above.
            if (HasRotate || HasFlipH || HasFlipV || HasSkew)
            {

                Data.Append("if(IE==-1||IE>=9){" + E);

                // Prefix has five entries, matching the loop bound of 5 in AddTransform; the first
                // is empty and gives the unprefixed property.
                Data.Append("B+=\"var " + GetVariableName("Prefix") + "=new Array(\\\"\\\",\\\"-webkit-\\\",\\\"-moz-\\\",\\\"-o-\\\",\\\"-ms-\\\");" + ER + "\";" + E);
                Data.Append("B+=\"function " + GetFunctionName("AddTransform") + "(Style,NewTransform){" + ER + "\";" + E);
                // Each prefix is handled in turn, so a style ends up with one transform
                // declaration per prefix.
                Data.Append("B+=\"for(var i=0;i<5;i++){" + ER + "\";" + E);
                Data.Append("B+=\"var Trans=Style.indexOf(" + GetVariableName("Prefix") + "[i]+\\\"transform:\\\");" + ER + "\";" + E);
                Data.Append("B+=\"if(Trans==-1){" + ER + "\";" + E);
                Data.Append("B+=\"Style+=" + GetVariableName("Prefix") + "[i]+\\\"transform: \\\"+NewTransform+\\\";\\\";" + ER + "\";" + E);
                Data.Append("B+=\"}else{" + ER + "\";" + E);
                // The offset Prefix[i].length+10 lands just after the colon, since transform: is
                // 10 characters long. For -webkit- (8 characters), '-webkit-transform:
                // rotate(5deg);' gets scale(-1,1) inserted at 18, giving '-webkit-transform:
                // scale(-1,1) rotate(5deg);'.
                Data.Append("B+=\"Style=Style.substring(0,Trans+" + GetVariableName("Prefix") + "[i].length+10)+\\\" \\\"+NewTransform+Style.substring(Trans+" + GetVariableName("Prefix") + "[i].length+10,Style.length);" + ER + "\";" + E);
                Data.Append("B+=\"}" + ER + "\";" + E);
                Data.Append("B+=\"}" + ER + "\";" + E);
                Data.Append("B+=\"return Style;" + ER + "\";" + E);
                Data.Append("B+=\"}" + ER + "\";" + E);
                Data.Append("}" + E);

            }

            // Page size starts at zero, and OnResize fills it in.
            Data.Append("B+=\"var " + GetVariableName("PageWidth") + "=0," + GetVariableName("PageHeight") + "=0;" + ER + "\";" + E);
            // Sizes are read from the parent window's document. clientWidth is used when it is
            // positive; otherwise Max2 picks the larger of innerWidth and body.clientWidth.
            Data.Append("B+=\"function " + GetFunctionName("GetPageWidth") + "() {if (parent.document.documentElement.clientWidth > 0){return parent.document.documentElement.clientWidth;}else{return " + GetFunctionName("Max2") + "(parent.window.innerWidth, parent.document.body.clientWidth);}}" + ER + "\";" + E);
            Data.Append("B+=\"function " + GetFunctionName("GetPageHeight") + "() {if (parent.document.documentElement.clientHeight > 0){return parent.document.documentElement.clientHeight;}else{return " + GetFunctionName("Max2") + "(parent.window.innerHeight, parent.document.body.clientHeight);}}" + ER + "\";" + E);

            Data.Append("B+=\"function " + GetFunctionName("Max2") + "(Value1, Value2) {" + ER + "\";" + E);
            Data.Append("B+=\"var Value=0;" + ER + "\";" + E);
            // Max2 skips NaN values and starts from 0, so it never returns a negative number or
            // NaN: Max2(NaN, 768) is 768, and two unusable values give 0.
            Data.Append("B+=\"if (!isNaN(Value1) && Value1 > Value) {Value= Value1;}if (!isNaN(Value2) && Value2 > Value) {Value= Value2;}" + ER + "\";" + E);
            Data.Append("B+=\"return Value;" + ER + "\";" + E);
            Data.Append("B+=\"}" + ER + "\";" + E);

            // The OnResize versions differ only in how PageWidth and PageHeight are obtained. Each
            // sets Resized when the size differs from the last call, never clears it, and then
            // records the new size.
            switch (MyMovie.Scale)
            {

                case MovieScale.VerticalDocument:
                    // The ratio is computed in C# as a double, because integer division of 400 by
                    // 800 would give 0, and it is written in as a number. A movie of 800x400 on a
                    // page 1000 wide gives PageHeight 1000*0.5 = 500.
                    Data.Append("B+=\"function " + GetFunctionName("OnResize") + "() {" + GetVariableName("PageWidth") + "=" + GetFunctionName("GetPageWidth") + "();" + GetVariableName("PageHeight") + "=" + GetVariableName("PageWidth") + "*" + ToDoubleString((double)MyMovie.Height / MyMovie.Width) + ";if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" + GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" + GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" + GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}" + ER + "\";" + E);
                    break;

                case MovieScale.HorizontalDocument:
                    // The inverse case: the height comes from the page and the width follows, so a
                    // movie of 800x400 on a page 600 high gives PageWidth 600*2 = 1200.
                    Data.Append("B+=\"function " + GetFunctionName("OnResize") + "() {" + GetVariableName("PageHeight") + "=" + GetFunctionName("GetPageHeight") + "();" + GetVariableName("PageWidth") + "=" + GetVariableName("PageHeight") + "*" + ToDoubleString((double)MyMovie.Width / MyMovie.Height) + ";if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" + GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" + GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" + GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}" + ER + "\";" + E);
                    break;

                default:
                    Data.Append("B+=\"function " + GetFunctionName("OnResize") + "() {" + GetVariableName("PageWidth") + "=" + GetFunctionName("GetPageWidth") + "();" + GetVariableName("PageHeight") + "=" + GetFunctionName("GetPageHeight") + "();if(!" + GetVariableName("Resized") + "){" + GetVariableName("Resized") + "=" + GetVariableName("PageWidth") + "!=" + GetVariableName("LastWidth") + "||" + GetVariableName("PageHeight") + "!=" + GetVariableName("LastHeight") + ";}" + GetVariableName("LastWidth") + "=" + GetVariableName("PageWidth") + ";" + GetVariableName("LastHeight") + "=" + GetVariableName("PageHeight") + ";}" + ER + "\";" + E);
                    break;

            }

            // GetElement is a short wrapper around document.getElementById.
            Data.Append("B+=\"function " + GetFunctionName("GetElement") + "(Id) {return document.getElementById(Id);}" + ER + "\";" + E);

            return Data.ToString();

        }
    }
}
