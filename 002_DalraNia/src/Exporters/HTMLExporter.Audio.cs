/*
 * Generates the JavaScript for an exported page's sound support. Each emitted statement has the
 * form B+="..."; so the outer page script builds an inner script in B, and the plain if/else
 * emitted by GetAudioFunctions picks one of three audio implementations at run time.
 * AddAudioVarObjects declares a Details variable per sound, AddAudioObjects fills each one and
 * registers it by name, and GetAudioFunctions supplies that registry and the LoadSound,
 * SoundLoaded, SoundPlay, SoundStop, SoundPause and SoundResume functions, which look sounds up by
 * name. Loading adds one to LoaderIndex per sound, either when loading finishes or when a timeout
 * fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        #region Audio

        /// <summary>
        /// Declares one global Details variable per sound. Only the dictionary keys are read, and
        /// the same keys must be passed to AddAudioObjects so that each declared variable is later
        /// assigned.
        /// </summary>
        private static string AddAudioVarObjects(Dictionary<string, string> SoundsUsed)
        {
            StringBuilder SB = new StringBuilder();

            foreach (KeyValuePair<string, string> Item in SoundsUsed)
            {
                SB.Append("B+=\"var " + GetVariableName(Item.Key) + "Details;" + ER + "\";" + E);
            }

            return SB.ToString();
        }

        /// <summary>
        /// For each key, builds the sound's state object and registers it under the key. The inner
        /// script must create the registry arrays from GetAudioFunctions before these calls run, or
        /// push would fail on an undefined array.
        /// </summary>
        private static string AddAudioObjects(Dictionary<string, string> SoundsUsed)
        {
            StringBuilder SB = new StringBuilder();

            foreach (KeyValuePair<string, string> Item in SoundsUsed)
            {
                // The C# sequence \\\" becomes \" in the outer string and a plain quote in the
                // inner script. For example, key Bell yields a lookup of the element Sound_Bell.
                // Because new is applied to the function expression, the function runs once as a
                // constructor and yields a single object.
                SB.Append("B+=\"" + GetVariableName(Item.Key) + "Details=new function " + GetFunctionName("CreateA") + 
                    "(){this.Volume=100;this.Position=0;this.Duration=0;this.Timer=0;this.Buffer=null;this.Source=null;this.Gain=null;this.Start=new Date();Pause=0;this.Element=" + GetFunctionName("GetElement") + 
                    "(\\\"Sound_" + Item.Key + "\\\");};" + ER + "\";" + E);
                SB.Append("B+=\"" + GetFunctionName("AddSoundObject") + "(\\\"" + Item.Key + "\\\"," + GetVariableName(Item.Key) + "Details);" + ER + "\";" + E);
            }

            return SB.ToString();
        }

        private static string GetAudioFunctions(string E, string ER)
        {
            StringBuilder SB = new StringBuilder();

            // AudioNames and AudioObjects are parallel arrays. AddSoundObject pushes to both, so a
            // name and its Details share an index. GetAudioObject searches them linearly, returns
            // the first match for a duplicated name, and returns null for an unknown one.
            SB.Append("B+=\"var " + GetVariableName("AudioNames") + "=new Array();" + ER + "\";" + E);
            SB.Append("B+=\"var " + GetVariableName("AudioObjects") + "=new Array();" + ER + "\";" + E);
            SB.Append("B+=\"function " + GetFunctionName("GetAudioObject") + "(Sound){var i=0;for(var i;i<" + GetVariableName("AudioNames") + ".length;i++){if(" + GetVariableName("AudioNames") + "[i]==Sound){return " + GetVariableName("AudioObjects") + "[i];}}return null;}" + ER + "\";" + E);
            SB.Append("B+=\"function " + GetFunctionName("AddSoundObject") + "(Name,Details){" + GetVariableName("AudioNames") + ".push(Name);" + GetVariableName("AudioObjects") + ".push(Details);}" + ER + "\";" + E);

            // This condition is not appended to B, so the page's HasWebAudio and HasAudio flags
            // decide which branch's function definitions enter the inner script. Each branch
            // defines the same six function names.
            SB.Append("if(HasWebAudio){" + E);

            // The timeout fires after Wait milliseconds and calls SoundLoaded even if the request
            // never completes, so one failed sound cannot stall the LoaderIndex count.
            SB.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,Url,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(\\\"" + GetFunctionName("SoundLoaded") + "('\\\"+Sound+\\\"');\\\",Wait);" + ER + "\";" + E);

            // With a null Url the path is MF+'Sound_'+Sound+'.mp3', for example
            // MF+'Sound_Bell.mp3'. A decode error has no handler, which leaves the count to the
            // timeout. The gain node is created only after decoding succeeds.
            SB.Append("B+=\"var r=new XMLHttpRequest();if(Url==null){r.open('GET',MF+'Sound_'+Sound+'.mp3',true);}else{r.open('GET',Url,true);}r.responseType='arraybuffer';r.onload=function(){" + GetVariableName("AudioContext") + ".decodeAudioData(r.response, function(buffer){" + GetFunctionName("SoundLoaded") + "(Sound);Details.Buffer=buffer;Details.Gain=" + GetVariableName("AudioContext") + ".createGain();}, null);};r.send();}" + ER + "\";" + E);

            // Timer>0 is the guard that stops LoaderIndex from being counted twice for one sound;
            // it is reset to 0 once the sound has been counted.
            SB.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);Details.Timer=0;" + GetVariableName("LoaderIndex") + "++;}}" + ER + "\";" + E);

            // A new buffer source is made on every play because a Web Audio source node can be
            // started only once. Any running source is stopped first so that two copies never
            // overlap.
            SB.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Source.stop(0);};Details.Source=" + GetVariableName("AudioContext") + ".createBufferSource();Details.Source.buffer=Details.Buffer;Details.Source.connect(Details.Gain);Details.Gain.connect(" + GetVariableName("AudioContext") + ".destination);Details.Source.loop=Loop;Details.Source.start(0);Details.Pause=0;Details.Start=new Date();}" + ER + "\";" + E);
            SB.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Source.stop(0);Details.Source=null;}Details.Pause=0;}" + ER + "\";" + E);
            // Elapsed seconds are folded into the clip length by repeated subtraction. For
            // example, with a 4 s buffer and 9.5 s elapsed, Pause becomes 5.5 and then 1.5. The
            // duration>0 test prevents an endless loop. The loop flag is saved because the source
            // is discarded.
            SB.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Source!=null){Details.Loop=Details.Source.loop;Details.Source.stop(0);Details.Source=null;}var End=new Date();Details.Pause=(End.getTime()-Details.Start.getTime())/1000;while(Details.Pause>Details.Buffer.duration&&Details.Buffer.duration>0){Details.Pause-=Details.Buffer.duration;}}" + ER + "\";" + E);
            // Start is moved back by Pause seconds so a later pause measures from the clip's real
            // origin. Loop is taken from a source that still exists, or else from the flag that
            // SoundPause saved when it cleared the source.
            SB.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);var Loop=Details.Loop==true;Details.Loop=false;if(Details.Source!=null){Loop=Details.Source.loop;Details.Source.stop(0);};Details.Source=" + GetVariableName("AudioContext") + ".createBufferSource();Details.Source.buffer=Details.Buffer;Details.Source.connect(Details.Gain);Details.Gain.connect(" + GetVariableName("AudioContext") + ".destination);Details.Source.loop=Loop;Details.Source.start(0,Details.Pause);Details.Start=new Date(new Date().getTime()-Details.Pause*1000);Details.Pause=0;}" + ER + "\";" + E);

            SB.Append("}else if(HasAudio){" + E);

            // Both listeners are attached before src is set so the load cannot finish unobserved.
            // A load error counts the same as success.
            SB.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,Url,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(\\\"" + GetFunctionName("SoundLoaded") + "('\\\"+Sound+\\\"');\\\",Wait);if(Details.Element.addEventListener){Details.Element.addEventListener('loadeddata',function(){" + GetFunctionName("SoundLoaded") + "(Sound);},false);Details.Element.addEventListener('error',function(){" + GetFunctionName("SoundLoaded") + "(Sound);},false);}" +
                                          "if(Url==null){Details.Element.src=MF+'Sound_'+Sound+'.mp3';}else{Details.Element.src=Url;}}" + ER + "\";" + E);

            // Whichever of the timeout, loadeddata or error reaches this first counts the sound.
            // The Timer reset makes later arrivals do nothing.
            SB.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);Details.Timer=0;" + GetVariableName("LoaderIndex") + "++;if(Details.Element.removeEventListener){Details.Element.removeEventListener('loadeddata'," + GetFunctionName("SoundLoaded") + ",false);Details.Element.removeEventListener('error'," + GetFunctionName("SoundLoaded") + ",false);}}};" + ER + "\";" + E);
            // Where the element has no loop property, looping relies on an ended listener that
            // calls AudioLoop. Setting currentTime is wrapped in try so that a throw there does
            // not stop play() from running.
            SB.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Element.loop!=undefined){Details.Element.loop=Loop;}else{" +
                                      "if(Details.Element.addEventListener){if(Loop){Details.Element.addEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}else{Details.Element.removeEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}}}" + 
                                      "try{Details.Element.currentTime=0;}catch(e){}Details.Element.play();}" + ER + "\";" + E);
            // Stopping only pauses the element. The rewind to the start happens in the next
            // SoundPlay.
            SB.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Element.loop==undefined&&Details.Element.removeEventListener){Details.Element.removeEventListener('ended', " + GetVariableName("AudioLoop") + ", false);}else{Details.Element.loop=false;}Details.Element.pause();}" + ER + "\";" + E);
            // The element keeps its own playback position, so pause and resume need none of the
            // time bookkeeping done in the Web Audio branch.
            SB.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.pause();}" + ER + "\";" + E);
            SB.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Element.play();}" + ER + "\";" + E);

            SB.Append("}else{" + E);

            // The fallback timeout here is one fifth of Wait, for example 2000 ms for 10000. The
            // element is driven by pipe-separated JSMessage commands, and the try keeps an element
            // without JSMessage from throwing.
            SB.Append("B+=\"function " + GetFunctionName("LoadSound") + "(Sound,Url,Wait){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);Details.Timer=window.setTimeout(\\\"" + GetFunctionName("SoundLoaded") + "('\\\"+Sound+\\\"');\\\",Wait/5);" +
                                      "try{if(Url==null){Details.Element.JSMessage(\\\"Open|\\\"+MF+\\\"Sound_\\\"+Sound+\\\".mp3|false|false|false\\\");}else{Details.Element.JSMessage(\\\"Open|\\\"+Url+\\\"|false|false|false\\\");}}catch(err){}}" + ER + "\";" + E);

            // Nothing in this branch wires a load event, so only the timeout triggers this count.
            SB.Append("B+=\"function " + GetFunctionName("SoundLoaded") + "(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);if(Details.Timer>0){window.clearTimeout(Details.Timer);" + GetVariableName("LoaderIndex") + "++;}};" + ER + "\";" + E);

            // Loop is sent before Play so that playback starts with the requested looping. Each
            // call is guarded like the load in this branch.
            SB.Append("B+=\"function SoundPlay(Sound,Loop){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Loop|'+Loop);Details.Element.JSMessage('Play');}catch(err){}}" + ER + "\";" + E);
            SB.Append("B+=\"function SoundStop(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Loop|false');Details.Element.JSMessage('Stop');}catch(err){}}" + ER + "\";" + E);
            SB.Append("B+=\"function SoundPause(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Pause');}catch(err){}}" + ER + "\";" + E);
            SB.Append("B+=\"function SoundResume(Sound){var Details=" + GetFunctionName("GetAudioObject") + "(Sound);try{Details.Element.JSMessage('Resume');}catch(err){}}" + ER + "\";" + E);

            SB.Append("}" + E);

            return SB.ToString();
        }

        #endregion
    }
}
