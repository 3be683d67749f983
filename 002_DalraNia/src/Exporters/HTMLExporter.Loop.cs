/*
 * Generates the exported page's per-tick JavaScript function as a series of B+="..."; statements,
 * so the returned text is itself script that assembles the runtime code into a variable B. The
 * generated function measures elapsed wall time and advances a frame clock counted at 12 units per
 * second. It then handles scene ends and, inside a switch on the current scene, emits show or hide
 * calls for each drawable sprite with interpolated position, scale, opacity, angle and skew. After
 * the switch it fires frame scripts and sound cues once per whole frame, runs the optional update
 * hook and re-arms itself with setTimeout. Timeline items met along the way are collected and
 * passed to LoopTimeline, whose output follows the function.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Diagnostics;
using DalraNia.Animation;
using ZalneMex.CustomValues;

namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        /// <summary>
        /// E is appended after each generated statement and ER inside each string literal, so every
        /// emitted line ends with ER inside the quotes and E after the semicolon. Rate selects the
        /// timeout. A value of 1 gives a fixed 1 ms delay, -1 reads the runtime FrameRate variable,
        /// and any other value is written in as the target delay in milliseconds. HasScripts adds
        /// clip and loop range handling. The class-level flags CountFrames, HasSkew,
        /// HasFrameScripts and HasMovieTimelineSounds are read here, so they must hold their final
        /// values before this is called.
        /// </summary>
        private static string Loop(Movie MyMovie, Dictionary<string, string> RepeatStyle, string E, string ER, bool HasScripts, int Rate)
        {
            // Every emitted chunk has the shape B+="...";, so quotes meant for the runtime are
            // written here as \\\", which produces \" inside the generated literal.
            StringBuilder b = new StringBuilder();
            // The movie's update hook is wrapped in its own function ahead of Loop so the loop can
            // call it at the end of each tick; without OnUpdate neither the function nor the call
            // is emitted.
            if (!string.IsNullOrEmpty(MyMovie.OnUpdate))
            {
                // AddScriptToB writes the body's statements and receives the same E and ER
                // suffixes, so its lines join this output in the same B+= form.
                b.Append("B+=\"function " + GetFunctionName("Update") + "(){" + ER + "\";" + E);
                AddScriptToB(b, MyMovie.OnUpdate, E, ER);
                b.Append("B+=\"}" + ER + "\";" + E);
            }
            // Keyed by ItemName, so each timeline is registered only the first time a sprite uses
            // it; timelines with no scenes are never added. The dictionary feeds LoopTimeline
            // after the function is closed.
            Dictionary<string, TimelineData> Timelines = new Dictionary<string, TimelineData>();
            b.Append("B+=\"function " + GetFunctionName("Loop") + "(){" + ER + "\";" + E);
            // Document-scaled movies compare the live page width or height with the stored value
            // on every tick and call OnResize when they differ, so resizes are caught by polling.
            if (MyMovie.Scale == MovieScale.VerticalDocument)
            {
                b.Append("B+=\"if(" + GetFunctionName("GetPageWidth") + "()!=" + GetVariableName("PageWidth") + "){" + GetFunctionName("OnResize") + "();}" + ER + "\";" + E);
            }
            else if (MyMovie.Scale == MovieScale.HorizontalDocument)
            {
                b.Append("B+=\"if(" + GetFunctionName("GetPageHeight") + "()!=" + GetVariableName("PageHeight") + "){" + GetFunctionName("OnResize") + "();}" + ER + "\";" + E);
            }
            b.Append("B+=\"if(" + GetVariableName("Resized") + "){" + GetFunctionName("ResizedLoop") + "();}" + ER + "\";" + E);
            // Span is wall-clock milliseconds since the previous tick; LTime is replaced straight
            // afterwards so the next tick measures from this moment.
            b.Append("B+=\"var CTime=new Date();" + ER + "\";" + E);
            b.Append("B+=\"var Span=CTime.getTime()-" + GetVariableName("LTime") + ".getTime();" + ER + "\";" + E);
            b.Append("B+=\"" + GetVariableName("LTime") + "=CTime;" + ER + "\";" + E);
            // SpanGap is the delay handed to setTimeout at the end of the tick. For any Rate other
            // than 1 it compensates for drift: the target, minus this tick's elapsed time, plus
            // the previous gap, clamped between 1 and the target. Example with target 40 and last
            // gap 40: a 50 ms span gives 40-50+40=30, which shortens the next wait. A 30 ms span
            // gives 50, which is clamped to 40.
            if (Rate == 1)
            {
                b.Append("B+=\"var SpanGap=1;" + ER + "\";" + E);
            }
            else if (Rate == -1)
            {
                // With Rate -1 the target is read from FrameRate when the page runs, so it can
                // change without re-exporting.
                b.Append("B+=\"var SpanGap=Math.min(" + GetVariableName("FrameRate") + ",Math.max(1," + GetVariableName("FrameRate") + "-Span+" + GetVariableName("LastSpanGap") + "));" + ER + "\";" + E);
            }
            else
            {
                b.Append("B+=\"var SpanGap=Math.min(" + Rate + ",Math.max(1," + Rate + "-Span+" + GetVariableName("LastSpanGap") + "));" + ER + "\";" + E);
            }
            // Stored so the next tick's compensation starts from the gap that was actually used.
            b.Append("B+=\"" + GetVariableName("LastSpanGap") + "=SpanGap;" + ER + "\";" + E);
            // Converts milliseconds to frame units at 12 per second, so 125 ms becomes 1.5, which
            // is then capped to 1. Because of the cap, Time never advances more than one unit per
            // tick. A stalled page therefore slows the animation instead of jumping, and IntTime
            // moves by at most one per tick through advancement alone.
            b.Append("B+=\"Span=(Span/1000)*12;" + ER + "\";" + E);
            b.Append("B+=\"if(Span>1){Span=1;};" + ER + "\";" + E);
            // Time only advances while Playing; every keyframe range check below compares against
            // it.
            b.Append("B+=\"if(" + GetVariableName("Playing") + "){" + GetVariableName("Time") + "+=Span;}" + ER + "\";" + E);
            if (HasScripts)
            {
                // With scripts, a clip plays up to EndTime and stops there, while a loop range
                // wraps back to StartTime. Through LoopCode, either mode also keeps the scene-end
                // handling below from firing.
                b.Append("B+=\"if(" + GetVariableName("InClip") + "&&" + GetVariableName("Time") + ">=" + GetVariableName("EndTime") + "){" + GetVariableName("Time") + "=" + GetVariableName("EndTime") + ";" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
                b.Append("B+=\"if(" + GetVariableName("InLoop") + "&&" + GetVariableName("Time") + ">=" + GetVariableName("EndTime") + "){" + GetVariableName("Time") + "=" + GetVariableName("StartTime") + ";}" + ER + "\";" + E);
            }
            // LoopCode is appended to the scene-end tests. When HasScripts is false it stays null
            // and concatenates as nothing, so each test reduces to Time>CurrentSceneLength.
            string LoopCode = null;
            if (HasScripts)
            {
                LoopCode = "&&" + GetVariableName("Playing") + "&&!" + GetVariableName("InClip") + "&&!" + GetVariableName("InLoop");
            }
            // In a looping movie with several scenes, overrunning a scene moves to the next one,
            // resets Time and calls Loop again at once so the new scene is drawn on this tick. The
            // return stops the outer call before it schedules a second timer, since the nested
            // call arms its own.
            if (MyMovie.Loop)
            {
                if (MyMovie.SceneCount > 1)
                {
                    b.Append("B+=\"if(" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + LoopCode + "){" + GetFunctionName("NextScene") + "();" + GetVariableName("Time") + "=0;" + GetFunctionName("Loop") + "();return;}" + ER + "\";" + E);
                }
                else
                {
                    // A single-scene looping movie just rewinds Time to 0 and carries on with the
                    // same tick.
                    b.Append("B+=\"if(" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + LoopCode + "){" + GetVariableName("Time") + "=0;}" + ER + "\";" + E);
                }
            }
            else
            {
                if (!MyMovie.Loop)
                {
                    // A non-looping movie opens a block on scene overrun. With several scenes,
                    // earlier scenes advance as in the looping case, and only the last scene falls
                    // into the else that stops playback. That is why two closing braces are
                    // emitted below instead of one.
                    b.Append("B+=\"if(" + GetVariableName("Time") + ">" + GetVariableName("CurrentSceneLength") + LoopCode + "){" + ER + "\";" + E);
                    if (MyMovie.SceneCount > 1)
                    {
                        b.Append("B+=\"if(" + GetVariableName("Scene") + "<" + GetVariableName("Scenes") + "-1){" + GetFunctionName("NextScene") + "();" + GetVariableName("Time") + "=0;" + GetFunctionName("Loop") + "();return;}else{" + ER + "\";" + E);
                    }
                    // The Playing guard makes the stop, and OnEnd when present, happen once. Later
                    // ticks see Playing as false and skip the block, and Time stays where it
                    // stopped.
                    if (!string.IsNullOrEmpty(MyMovie.OnEnd))
                    {
                        AddScriptToB(b, "if(" + GetVariableName("Playing") + "){" + GetVariableName("Playing") + "=false;" + MyMovie.OnEnd + "}", E, ER);
                    }
                    else
                    {
                        b.Append("B+=\"if(" + GetVariableName("Playing") + "){" + GetVariableName("Playing") + "=false;}" + ER + "\";" + E);
                    }
                    // Closes the overrun if, plus the else of the scene-index test when there are
                    // several scenes.
                    if (MyMovie.SceneCount > 1)
                    {
                        b.Append("B+=\"}}" + ER + "\";" + E);
                    }
                    else
                    {
                        b.Append("B+=\"}" + ER + "\";" + E);
                    }
                }
            }
            // CountTime accumulates frame units for the debug readout written near the end of the
            // function.
            if (CountFrames)
            {
                b.Append("B+=\"CountTime+=Span;" + ER + "\";" + E);
            }
            // Pos is the eased 0-to-1 progress through the current keyframe segment, NX and NY are
            // the interpolated position, and NA is the arc angle. They are declared once per tick
            // and reused by every sprite's code.
            b.Append("B+=\"var Pos=0,NX,NY,NA;" + ER + "\";" + E);
            // ScaleX and ScaleY turn zoom factors into the values passed to the show calls, so a
            // zoom of 1.5 becomes 150. ScaleY is reassigned per keyframed sprite, and lines get 0
            // so they have no height.
            int ScaleX = 100, ScaleY = 100;
            b.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
            string SpriteId = null;
            for (int i = 0; i < MyMovie.SceneCount; i++)
            {
                Scene s = MyMovie[i];
                // Case labels are the scene indices, matching the Scene variable the runtime
                // switches on; only the current scene's sprites are updated on a tick.
                b.Append("B+=\"case " + i + ":" + ER + "\";" + E);
                // Layers and sprites are walked from the highest index down, so each scene's calls
                // are emitted in that reverse order.
                for (int l = s.LayerCount - 1; l >= 0; l--)
                {
                    if (s[l].HasVisibleSprites())
                    {
                        for (int o = s[l].Count - 1; o >= 0; o--)
                        {
                            Sprite o0 = s[l][o];
                            // A sprite produces code only if it has at least one frame and names
                            // an item that is present in the library.
                            if (o0.Count > 0 && !string.IsNullOrEmpty(o0.ItemName) && MyMovie.Library.Contains(o0.ItemName))
                            {
                                // SpriteId encodes the scene, layer and sprite index, so scene 0,
                                // layer 2, sprite 1 gives C0L2S1. It is written bare in ShowSprite
                                // and HideSprite calls and as a quoted string in timeline and
                                // viewer calls.
                                SpriteId = "C" + i + "L" + l + "S" + o;
                                ILibraryItem o1 = MyMovie.Library[o0.ItemName];
                                // Sprites that are not on the timeline and are bound to a script
                                // object take every property from that object on each tick instead
                                // of from keyframes.
                                if (!o0.UseTimeline && o0.StateFrame != null && !string.IsNullOrEmpty(o0.ScriptId))
                                {
                                    Frame f = o0.StateFrame;
                                    // Timeline registration is repeated in the keyframe branch, so
                                    // a timeline is collected whichever kind of sprite uses it.
                                    if (o1.Type == LibraryItemTypes.Timeline && !Timelines.ContainsKey(o0.ItemName) && ((Timeline)o1).TimelineData.SceneCount > 0)
                                    {
                                        Timelines.Add(o0.ItemName, ((Timeline)o1).TimelineData);
                                    }
                                    // Sounds, sound links and hidden inputs have nothing to draw
                                    // and are skipped here; sounds are cued in the sound switch
                                    // further down.
                                    if (o1.Type != LibraryItemTypes.Sound && o1.Type != LibraryItemTypes.SoundLink && o1.Type != LibraryItemTypes.InputHidden)
                                    {
                                        if (o1 is Timeline)
                                        {
                                            // The whole script-driven sprite becomes one generated
                                            // line: an if on Visible that hides the sprite, else a
                                            // show call built by the following appends and closed
                                            // after the viewer update.
                                            b.Append("B+=\"if(!" + f.ScriptId + ".Visible){" + GetFunctionName("HideTimeline" + o0.ItemName) + "(\\\"" + SpriteId + "\\\");}else{");
                                        }
                                        else
                                        {
                                            b.Append("B+=\"if(!" + f.ScriptId + ".Visible){" + GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(o1) + "," + SpriteId + ");}else{");
                                        }
                                        if (o1 is Timeline)
                                        {
                                            b.Append(GetFunctionName("ShowTimeline" + o0.ItemName) + "(\\\"" + SpriteId + "\\\"");
                                        }
                                        else
                                        {
                                            b.Append(GetFunctionName("ShowSprite") + "(" + (int)GetShowHideType(o1) + "," + SpriteId);
                                        }
                                        b.Append("," + f.ScriptId + ".X," + f.ScriptId + ".Y");
                                        // Lines pass a height of 0; other items pass the script
                                        // object's Width and Height.
                                        if (o1.Type == LibraryItemTypes.Line)
                                        {
                                            b.Append("," + f.ScriptId + ".Width,0");
                                        }
                                        else
                                        {
                                            b.Append("," + f.ScriptId + ".Width," + f.ScriptId + ".Height");
                                        }
                                        b.Append("," + f.ScriptId + ".Opacity");
                                        // A RotateDivision of 360 always passes angle 0, a
                                        // division of 90 snaps the live angle through the runtime
                                        // ToNinety function, and any other value passes the angle
                                        // unchanged.
                                        if (o1.RotateDivision == 360)
                                        {
                                            b.Append(",0");
                                        }
                                        else if (o1.RotateDivision == 90)
                                        {
                                            b.Append("," + GetFunctionName("ToNinety") + "(" + f.ScriptId + ".Angle)");
                                        }
                                        else
                                        {
                                            b.Append("," + f.ScriptId + ".Angle");
                                        }
                                        // Skew arguments are added only when HasSkew is set, so
                                        // the positions of any later arguments shift with that
                                        // flag.
                                        if (HasSkew)
                                        {
                                            b.Append("," + f.ScriptId + ".SkewX");
                                            b.Append("," + f.ScriptId + ".SkewY");
                                        }
                                        // FontBorderParams adds item-specific trailing arguments
                                        // after the common ones, before the call is closed.
                                        b.Append(FontBorderParams(o1, SpriteId));
                                        b.Append(");");
                                        // Image viewers, sequences and grids also get their own
                                        // per-item update with the tick's Span, emitted only
                                        // inside the visible branch.
                                        if (o1.Type == LibraryItemTypes.ImageViewer)
                                        {
                                            b.Append(GetFunctionName("IVUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);");
                                        }
                                        else if (o1.Type == LibraryItemTypes.ImageSequence)
                                        {
                                            b.Append(GetFunctionName("ISUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);");
                                        }
                                        else if (o1.Type == LibraryItemTypes.ImageGrid)
                                        {
                                            b.Append(GetFunctionName("IGUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);");
                                        }
                                        b.Append("}" + ER + "\";" + E);
                                    }
                                }
                                else
                                {
                                    if (o1.Type == LibraryItemTypes.Timeline && !Timelines.ContainsKey(o0.ItemName) && ((Timeline)o1).TimelineData.SceneCount > 0)
                                    {
                                        Timelines.Add(o0.ItemName, ((Timeline)o1).TimelineData);
                                    }
                                    if (o1.Type != LibraryItemTypes.Sound && o1.Type != LibraryItemTypes.SoundLink && o1.Type != LibraryItemTypes.InputHidden)
                                    {
                                        // ScaleY is shared across sprites, so it is reset to 100
                                        // for every non-line item. Otherwise a line handled
                                        // earlier would flatten every later sprite.
                                        if (o1.Type == LibraryItemTypes.Line)
                                        {
                                            ScaleY = 0;
                                        }
                                        else
                                        {
                                            ScaleY = 100;
                                        }
                                        // Before the first keyframe's time the sprite is hidden;
                                        // when the first keyframe is at 0 no such check is
                                        // emitted.
                                        if (o0[0].Time > 0)
                                        {
                                            if (o1 is Timeline)
                                            {
                                                b.Append("B+=\"if(" + GetVariableName("Time") + "<" + o0[0].Time + "){" + GetFunctionName("HideTimeline" + o0.ItemName) + "(\\\"" + SpriteId + "\\\");}" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                b.Append("B+=\"if(" + GetVariableName("Time") + "<" + o0[0].Time + "){" + GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(o1) + "," + SpriteId + ");}" + ER + "\";" + E);
                                            }
                                        }
                                        // Each keyframe emits one generated line covering a
                                        // half-open range up to the next keyframe's time, and the
                                        // last keyframe covers everything from its time onward.
                                        // With keyframes at 0, 12 and 24 the ranges are [0,12),
                                        // [12,24) and 24 upward.
                                        for (int i0 = 0; i0 < o0.Count; i0++)
                                        {
                                            Frame f0 = o0[i0];
                                            // nextFrame is null only for the last keyframe, which
                                            // selects the open-ended range and static values.
                                            Frame nextFrame; if (i0 < o0.Count - 1) { nextFrame = o0[i0 + 1]; } else { nextFrame = null; }
                                            if (nextFrame != null)
                                            {
                                                b.Append("B+=\"if(" + GetVariableName("Time") + ">=" + f0.Time + "&&" + GetVariableName("Time") + "<" + nextFrame.Time + "){");
                                                // Pos is computed only for transitions whose values
                                                // change. Example: keyframes at 12 and 24 with Time
                                                // at 18 give Pos=(18-12)/12=0.5.
                                                if (f0.Transition && HasMoved(f0, nextFrame))
                                                {
                                                    b.Append("Pos=(" + GetVariableName("Time") + "-" + f0.Time + ")/" + (nextFrame.Time - f0.Time) + ";");
                                                    // A strength of 100 applies the easing function
                                                    // fully, where the function's name is the enum
                                                    // member's name. Strengths between 0 and 100 blend
                                                    // linear and eased progress, so 40 gives
                                                    // 0.6*Pos+0.4*Ease(Pos). A strength of 0, or no
                                                    // easing, leaves Pos linear.
                                                    if (f0.EasingType != EasingTypes.None && f0.EasingStrength == 100)
                                                    {
                                                        b.Append("Pos=" + GetFunctionName(f0.EasingType.ToString()) + "(Pos);");
                                                    }
                                                    else if (f0.EasingType != EasingTypes.None && f0.EasingStrength > 0)
                                                    {
                                                        b.Append("Pos=(" + (1.0 - (0.01 * f0.EasingStrength)) + "*Pos)+(" + (0.01 * f0.EasingStrength) + "*" + GetFunctionName(f0.EasingType.ToString()) + "(Pos));");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                b.Append("B+=\"if(" + GetVariableName("Time") + ">=" + f0.Time + "){");
                                            }
                                            if (f0.Visible)
                                            {
                                                if (nextFrame != null && f0.Transition)
                                                {
                                                    // A curved transition on a timeline-bound frame
                                                    // follows a circular arc from GetCurve. NA runs from
                                                    // StartAngle through SweepAngle as Pos goes from 0
                                                    // to 1 and is scaled by the Rad variable. NX and NY
                                                    // are the centre plus the radius times its cosine
                                                    // and sine. When both points coincide, the
                                                    // straight-line code is used instead.
                                                    if (f0.Curve != 0 && nextFrame != null && f0.UseTimeline)
                                                    {
                                                        if (f0.X != nextFrame.X || f0.Y != nextFrame.Y)
                                                        {
                                                            CurveDetails CD = ZalneMex.Tools.GetCurve(f0.X, f0.Y, nextFrame.X, nextFrame.Y, f0.Curve);
                                                            b.Append("NA=(" + ToDoubleString(CD.StartAngle) + "+(Pos*" + ToDoubleString(CD.SweepAngle) + "))*" + GetVariableName("Rad") + ";");
                                                            b.Append("NX=" + ToDoubleString(CD.Center.X) + "+(" + ToDoubleString(CD.Radius) + "*Math.cos(NA));");
                                                            b.Append("NY=" + ToDoubleString(CD.Center.Y) + "+(" + ToDoubleString(CD.Radius) + "*Math.sin(NA));");
                                                        }
                                                        else
                                                        {
                                                            // Axes that do not change are emitted as constants,
                                                            // so the runtime skips the multiplication.
                                                            if (f0.X == nextFrame.X)
                                                            {
                                                                b.Append("NX=" + ToDoubleString(f0.X) + ";");
                                                            }
                                                            else
                                                            {
                                                                b.Append("NX=" + ToDoubleString(f0.X) + "+(Pos*" + ToDoubleString(nextFrame.X - f0.X) + ");");
                                                            }
                                                            if (f0.Y == nextFrame.Y)
                                                            {
                                                                b.Append("NY=" + ToDoubleString(f0.Y) + ";");
                                                            }
                                                            else
                                                            {
                                                                b.Append("NY=" + ToDoubleString(f0.Y) + "+(Pos*" + ToDoubleString(nextFrame.Y - f0.Y) + ");");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without a curve each axis moves linearly, so X
                                                        // going from 100 to 160 gives NX=100+(Pos*60).
                                                        if (f0.X == nextFrame.X)
                                                        {
                                                            b.Append("NX=" + ToDoubleString(f0.X) + ";");
                                                        }
                                                        else
                                                        {
                                                            b.Append("NX=" + ToDoubleString(f0.X) + "+(Pos*" + ToDoubleString(nextFrame.X - f0.X) + ");");
                                                        }
                                                        if (f0.Y == nextFrame.Y)
                                                        {
                                                            b.Append("NY=" + ToDoubleString(f0.Y) + ";");
                                                        }
                                                        else
                                                        {
                                                            b.Append("NY=" + ToDoubleString(f0.Y) + "+(Pos*" + ToDoubleString(nextFrame.Y - f0.Y) + ");");
                                                        }
                                                    }
                                                }
                                                // Timelines are addressed by a function specific to
                                                // the item name and a quoted id; other items use the
                                                // shared ShowSprite with a type code from
                                                // GetShowHideType.
                                                if (o1 is Timeline)
                                                {
                                                    b.Append(GetFunctionName("ShowTimeline" + o0.ItemName) + "(\\\"" + SpriteId + "\\\"");
                                                }
                                                else
                                                {
                                                    b.Append(GetFunctionName("ShowSprite") + "(" + (int)GetShowHideType(o1) + "," + SpriteId);
                                                }
                                                // Last keyframes and frames without a transition
                                                // pass literal values from this keyframe; otherwise
                                                // the arguments are expressions in NX, NY and Pos.
                                                if (nextFrame == null || !f0.Transition)
                                                {
                                                    b.Append("," + ToDoubleString(f0.X) + "," + ToDoubleString(f0.Y));
                                                    // When the item does not allow flipping, zoom is
                                                    // passed as its absolute value, so a negative zoom
                                                    // does not mirror it.
                                                    if (!o1.AllowFlip)
                                                    {
                                                        b.Append("," + ToDoubleString(Math.Abs(f0.ZoomX) * ScaleX) + "," + ToDoubleString(Math.Abs(f0.ZoomY) * ScaleY));
                                                    }
                                                    else
                                                    {
                                                        b.Append("," + ToDoubleString(f0.ZoomX * ScaleX) + "," + ToDoubleString(f0.ZoomY * ScaleY));
                                                    }
                                                    b.Append("," + f0.Opacity);
                                                    // In the static case a division of 90 is snapped at
                                                    // export time by the C# ToNinety, while the animated
                                                    // case wraps the runtime function.
                                                    if (o1.RotateDivision == 360)
                                                    {
                                                        b.Append(",0");
                                                    }
                                                    else if (o1.RotateDivision == 90)
                                                    {
                                                        b.Append("," + ToNinety(f0.Angle));
                                                    }
                                                    else
                                                    {
                                                        b.Append("," + ToDoubleString(f0.Angle));
                                                    }
                                                    if (HasSkew)
                                                    {
                                                        b.Append("," + f0.SkewX);
                                                        b.Append("," + f0.SkewY);
                                                    }
                                                }
                                                else
                                                {
                                                    b.Append(",NX,NY");
                                                    if (!o1.AllowFlip)
                                                    {
                                                        // Each zoom axis interpolates between the two
                                                        // keyframes' scaled values, so a zoom going from 1
                                                        // to 2 gives 100+(Pos*100); equal values become
                                                        // constants.
                                                        if (f0.ZoomX == nextFrame.ZoomX)
                                                        {
                                                            b.Append("," + ToDoubleString(Math.Abs(f0.ZoomX) * ScaleX));
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + ToDoubleString(Math.Abs(f0.ZoomX) * ScaleX) + "+(Pos*" + ToDoubleString(Math.Abs(nextFrame.ZoomX) * ScaleX - Math.Abs(f0.ZoomX) * ScaleX) + ")");
                                                        }
                                                        if (f0.ZoomY == nextFrame.ZoomY)
                                                        {
                                                            b.Append("," + ToDoubleString(Math.Abs(f0.ZoomY) * ScaleY));
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + ToDoubleString(Math.Abs(f0.ZoomY) * ScaleY) + "+(Pos*" + ToDoubleString(Math.Abs(nextFrame.ZoomY) * ScaleY - Math.Abs(f0.ZoomY) * ScaleY) + ")");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (f0.ZoomX == nextFrame.ZoomX)
                                                        {
                                                            b.Append("," + ToDoubleString(f0.ZoomX * ScaleX));
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + ToDoubleString(f0.ZoomX * ScaleX) + "+(Pos*" + ToDoubleString(nextFrame.ZoomX * ScaleX - f0.ZoomX * ScaleX) + ")");
                                                        }
                                                        if (f0.ZoomY == nextFrame.ZoomY)
                                                        {
                                                            b.Append("," + ToDoubleString(f0.ZoomY * ScaleY));
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + ToDoubleString(f0.ZoomY * ScaleY) + "+(Pos*" + ToDoubleString(nextFrame.ZoomY * ScaleY - f0.ZoomY * ScaleY) + ")");
                                                        }
                                                    }
                                                    if (f0.Opacity == nextFrame.Opacity)
                                                    {
                                                        b.Append("," + f0.Opacity);
                                                    }
                                                    else
                                                    {
                                                        // Opacity interpolates over the integer difference
                                                        // between the two keyframes.
                                                        b.Append("," + f0.Opacity + "+(Pos*" + ToDoubleString((int)nextFrame.Opacity - (int)f0.Opacity) + ")");
                                                    }
                                                    // CalculateRotate may adjust NextA for the rotation
                                                    // direction and reports whether it did; the emitted
                                                    // start value is still f0.Angle.
                                                    double NextA = nextFrame.Angle;
                                                    double FirstA = f0.Angle;
                                                    bool Changed = CalculateRotate(f0.RotateDir, ref FirstA, ref NextA);
                                                    // Scrolling text boxes and a division of 360 always
                                                    // pass angle 0.
                                                    if (o1.Type == LibraryItemTypes.TextBox && ((DalraNia.Animation.TextBox)o1).Scroll)
                                                    {
                                                        b.Append(",0");
                                                    }
                                                    else if (o1.RotateDivision == 360)
                                                    {
                                                        b.Append(",0");
                                                    }
                                                    else if (o1.RotateDivision == 0)
                                                    {
                                                        // A RotateDivision of 0 rotates freely. With no
                                                        // extra turns the angle goes straight to NextA.
                                                        // Otherwise whole turns are added when
                                                        // CalculateRotate changed the target and subtracted
                                                        // when it did not. Example: from 10 to a NextA of 30
                                                        // with 2 turns and Changed true gives 10+(Pos*740).
                                                        if (f0.Rotations == 0)
                                                        {
                                                            if (f0.Angle == NextA)
                                                            {
                                                                b.Append("," + ToDoubleString(f0.Angle));
                                                            }
                                                            else
                                                            {
                                                                b.Append("," + ToDoubleString(f0.Angle) + "+(Pos*" + ToDoubleString((NextA - f0.Angle)) + ")");
                                                            }
                                                        }
                                                        else if (Changed)
                                                        {
                                                            b.Append("," + ToDoubleString(f0.Angle) + "+(Pos*" + ToDoubleString(NextA + (f0.Rotations * 360) - f0.Angle) + ")");
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + ToDoubleString(f0.Angle) + "+(Pos*" + ToDoubleString(NextA - (f0.Rotations * 360) - f0.Angle) + ")");
                                                        }
                                                    }
                                                    else if (f0.Rotations == 0)
                                                    {
                                                        // Other divisions animate the angle inside the
                                                        // runtime ToNinety call; an unchanged angle is
                                                        // snapped once at export time.
                                                        if (f0.Angle == NextA)
                                                        {
                                                            b.Append("," + ToNinety(f0.Angle));
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + GetFunctionName("ToNinety") + "(" + f0.Angle + "+(Pos*" + ToDoubleString((NextA - f0.Angle)) + "))");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With extra turns, this branch takes the direction
                                                        // from RotateDir rather than from Changed. Clockwise
                                                        // adds the turns and any other direction subtracts
                                                        // them. From 0 to a NextA of 90 with one turn,
                                                        // clockwise gives 450, otherwise -270.
                                                        if (f0.RotateDir == RotationDirection.Clockwise)
                                                        {
                                                            b.Append("," + GetFunctionName("ToNinety") + "(" + f0.Angle + "+(Pos*" + ToDoubleString(NextA + (f0.Rotations * 360) - f0.Angle) + "))");
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + GetFunctionName("ToNinety") + "(" + f0.Angle + "+(Pos*" + ToDoubleString(NextA - (f0.Rotations * 360) - f0.Angle) + "))");
                                                        }
                                                    }
                                                    // Skew interpolates per axis in the same way as
                                                    // zoom, with constants for unchanged axes.
                                                    if (HasSkew)
                                                    {
                                                        if (nextFrame.SkewX == f0.SkewX)
                                                        {
                                                            b.Append("," + f0.SkewX);
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + f0.SkewX + "+(Pos*" + (nextFrame.SkewX - f0.SkewX) + ")");
                                                        }
                                                        if (nextFrame.SkewY == f0.SkewY)
                                                        {
                                                            b.Append("," + f0.SkewY);
                                                        }
                                                        else
                                                        {
                                                            b.Append("," + f0.SkewY + "+(Pos*" + (nextFrame.SkewY - f0.SkewY) + ")");
                                                        }
                                                    }
                                                }
                                                b.Append(FontBorderParams(o1, SpriteId));
                                                b.Append(");");
                                                // In the keyframe path each viewer, sequence and
                                                // grid update call is passed through IsSpriteVisible
                                                // together with the sprite and the Time variable
                                                // name. The ?? "" keeps a null name from reaching
                                                // it.
                                                if (o1.Type == LibraryItemTypes.ImageViewer)
                                                {
                                                    b.Append(IsSpriteVisible(o0, GetVariableName("Time") ?? "", GetFunctionName("IVUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);"));
                                                }
                                                else if (o1.Type == LibraryItemTypes.ImageSequence)
                                                {
                                                    b.Append(IsSpriteVisible(o0, GetVariableName("Time") ?? "", GetFunctionName("ISUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);"));
                                                }
                                                else if (o1.Type == LibraryItemTypes.ImageGrid)
                                                {
                                                    b.Append(IsSpriteVisible(o0, GetVariableName("Time") ?? "", GetFunctionName("IGUpdate" + o0.ItemName) + "(" + SpriteId + ",\\\"" + SpriteId + "\\\",Span);"));
                                                }
                                            }
                                            else
                                            {
                                                // An invisible keyframe hides the sprite for its
                                                // whole range.
                                                if (o1 is Timeline)
                                                {
                                                    b.Append(GetFunctionName("HideTimeline" + o0.ItemName) + "(\\\"" + SpriteId + "\\\");");
                                                }
                                                else
                                                {
                                                    b.Append(GetFunctionName("HideSprite") + "(" + (int)GetShowHideType(o1) + "," + SpriteId + ");");
                                                }
                                            }
                                            // Closes both the time-range if and the generated
                                            // string literal.
                                            b.Append("}" + ER + "\";" + E);
                                        }
                                    }
                                }
                                // Every timeline item with scenes gets a per-tick TUpdate call
                                // with the tick's Span, whether its sprite is script-driven or
                                // keyframed, passed through IsSpriteVisible like the viewer
                                // updates.
                                if (o1.Type == LibraryItemTypes.Timeline && ((Timeline)o1).TimelineData.SceneCount > 0)
                                {
                                    b.Append("B+=\"" + IsSpriteVisible(o0, GetVariableName("Time") ?? "", GetFunctionName("TUpdate" + o0.ItemName) + "(\\\"" + SpriteId + "\\\",Span);") + ER + "\";" + E);
                                }
                            }
                        }
                    }
                }
                // Each scene's case ends with a break, so only one scene's sprites are touched per
                // tick.
                b.Append("B+=\"break;" + ER + "\";" + E);
            }
            b.Append("B+=\"}" + ER + "\";" + E);
            // IntTime is the whole frame number. The block opened here runs only when it differs
            // from the previous tick's value, so frame scripts and sound cues fire once per frame
            // rather than on every tick within it. Because Span is capped at 1, normal advancement
            // reaches every whole frame, but resets to 0 or StartTime can skip some.
            b.Append("B+=\"var IntTime=parseInt(" + GetVariableName("Time") + ");if(IntTime!=" + GetVariableName("LastIntTime") + "){" + GetVariableName("LastIntTime") + "=IntTime;" + ER + "\";" + E);
            if (HasFrameScripts)
            {
                b.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
                // Only scenes that have scripts get a case. Script functions are named by scene
                // and script index, so the third script of scene 1 calls Frame_1_2 when IntTime
                // equals its time. Empty scripts get no check.
                for (int s = 0; s < MyMovie.SceneCount; s++)
                {
                    Scene s0 = MyMovie[s];
                    if (s0.Scripts.Count > 0)
                    {
                        b.Append("B+=\"case " + s + ":" + ER + "\";" + E);
                        for (int s1 = 0; s1 < s0.Scripts.Count; s1++)
                        {
                            ScriptFrame sc = s0.Scripts[s1];
                            if (!string.IsNullOrEmpty(sc.Script))
                            {
                                b.Append("B+=\"if(IntTime==" + sc.Time + "){" + GetFunctionName("Frame_" + s + "_" + s1) + "();}" + ER + "\";" + E);
                            }
                        }
                        b.Append("B+=\"break;" + ER + "\";" + E);
                    }
                }
                b.Append("B+=\"}" + ER + "\";" + E);
            }
            // Sound sprites cue playback at each keyframe's time. A keyframe with Play on starts
            // the sound and passes its loop flag through, and the sound is named by ItemName as a
            // quoted string.
            if (HasMovieTimelineSounds)
            {
                b.Append("B+=\"switch(" + GetVariableName("Scene") + "){" + ER + "\";" + E);
                for (int i = 0; i < MyMovie.SceneCount; i++)
                {
                    Scene s = MyMovie[i];
                    b.Append("B+=\"case " + i + ":" + ER + "\";" + E);
                    // Every scene gets a case here even when it has no sounds, unlike the
                    // frame-script switch.
                    for (int l = s.LayerCount - 1; l >= 0; l--)
                    {
                        for (int o = s[l].Count - 1; o >= 0; o--)
                        {
                            Sprite o0 = s[l][o];
                            if (o0.Count > 0)
                            {
                                ILibraryItem o1 = MyMovie.Library[o0.ItemName];
                                if (o1 != null)
                                {
                                    if (o1.Type == LibraryItemTypes.Sound || o1.Type == LibraryItemTypes.SoundLink)
                                    {
                                        for (int i0 = 0; i0 < o0.Count; i0++)
                                        {
                                            Frame f0 = o0[i0];
                                            if (f0.Play)
                                            {
                                                if (f0.Loop)
                                                {
                                                    b.Append("B+=\"if(IntTime==" + f0.Time + "){SoundPlay(\\\"" + o0.ItemName + "\\\",true);}" + ER + "\";" + E);
                                                }
                                                else
                                                {
                                                    b.Append("B+=\"if(IntTime==" + f0.Time + "){SoundPlay(\\\"" + o0.ItemName + "\\\",false);}" + ER + "\";" + E);
                                                }
                                            }
                                            else
                                            {
                                                // A keyframe with Play off stops that sound at its
                                                // time.
                                                b.Append("B+=\"if(IntTime==" + f0.Time + "){SoundStop(\\\"" + o0.ItemName + "\\\");}" + ER + "\";" + E);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    b.Append("B+=\"break;" + ER + "\";" + E);
                }
                b.Append("B+=\"}" + ER + "\";" + E);
            }
            // Closes the block that runs only when the whole frame number changed.
            b.Append("B+=\"}" + ER + "\";" + E);
            // The update hook runs after every sprite has been positioned for this tick.
            if (!string.IsNullOrEmpty(MyMovie.OnUpdate))
            {
                b.Append("B+=\"" + GetFunctionName("Update") + "();" + ER + "\";" + E);
            }
            // CountTime is in frame units, so 12*CountFrames/CountTime is ticks per second. The
            // readout stops refreshing once CountTime reaches 100, which is about 8.3 seconds of
            // counted time, and it writes into the element with id Debug.
            if (CountFrames)
            {
                b.Append("B+=\"CountFrames++;" + ER + "\";" + E);
                b.Append("B+=\"if(" + GetVariableName("Time") + "!=0&&CountTime<100){document.getElementById(\\\"Debug\\\").innerHTML=CountFrames+\\\" \\\"+CountTime.toFixed(2)+\\\" = \\\"+(12*CountFrames/CountTime).toFixed(4);}" + ER + "\";" + E);
            }
            // Re-arms the loop with the delay computed earlier and keeps the handle in Timer. The
            // early-return paths above rely on their nested Loop call to arm it instead.
            b.Append("B+=\"" + GetVariableName("Timer") + "=window.setTimeout(\\\"" + GetFunctionName("Loop") + "();\\\",SpanGap);" + ER + "\";" + E);
            b.Append("B+=\"}" + ER + "\";" + E);
            // Timeline functions are appended after Loop is closed, built from the items gathered
            // during the sprite pass.
            b.Append(LoopTimeline(Timelines, E, ER));
            return b.ToString();
        }
    }
}
