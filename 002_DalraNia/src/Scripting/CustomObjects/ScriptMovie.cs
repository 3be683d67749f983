namespace DalraNia.Scripting.CustomObjects
{
    using DalraNia;
    using DalraNia.Animation;
    using DalraNia.AudioVideo;
    using DalraNia.Controls;
    using DalraNia.Scripting;
    using DalraNia.Scripting.Objects;
    using ZalneMex;
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the registries and sound players for the Movie given to its constructor, and reads
    /// scenes, library items and cookies through that movie. The render form supplies fullscreen
    /// state and the render control supplies the available size.
    /// </summary>
    internal class ScriptMovie
    {
        /// <summary>
        /// Set only by PlayClip. It is cleared by Play, Stop, GotoAndPlay, GotoAndStop, PlayLoop,
        /// PlayThenLoop and every scene-changing method, but not by Pause or Resume.
        /// </summary>
        public bool InClip;
        /// <summary>
        /// Set by PlayLoop and PlayThenLoop, which also store the loop bounds in StartFrame and
        /// EndFrame. The same methods that clear InClip clear it, and none of the methods here set
        /// both flags at once.
        /// </summary>
        public bool InClipLoop;
        /// <summary>
        /// Backing field of Playing; write through the property so that OnPlayingChanged fires.
        /// </summary>
        private bool MyPlaying;
        /// <summary>
        /// Main-timeline position, which can hold a fractional frame. The Frame property raises
        /// position events, while SetTime and SetFrame write here directly and raise none.
        /// </summary>
        private double MyFrame;
        /// <summary>
        /// End bound for clips and loops. PlayThenLoop is the one caller that leaves MyStartFrame
        /// different from the frame playback starts at.
        /// </summary>
        private double MyEndFrame;
        private double MyStartFrame;
        /// <summary>
        /// Zero-based index of the current scene, updated by every scene-changing method. It is
        /// compared with each option viewer's Scene so that grouping only affects the visible
        /// scene. GetSceneIndex does not read it; it searches the movie's scene list instead.
        /// </summary>
        public int CurrentSceneIndex;
        /// <summary>
        /// Whole part of the last frame reported through OnPositionChanged. It starts at -1 so that
        /// the first Frame assignment, even to 0, raises the event.
        /// </summary>
        private int MyLastPosition;
        private Movie MyMovie;
        /// <summary>
        /// Errors in the order they were recorded; AddError drops an error equal to the one stored
        /// just before it.
        /// </summary>
        private List<string> MyErrors;
        /// <summary>
        /// Audio players keyed by library item name, created lazily by GetSoundPlayer. The same
        /// dictionary is handed to the scene and timeline sound routines. ClearSounds stops,
        /// disposes and empties it.
        /// </summary>
        private Dictionary<string, AudioPlayer> MySounds;
        /// <summary>
        /// Maps a script id to its runtime object. GetScriptObject checks this dictionary before
        /// MyStateIds, so an id present in both resolves here.
        /// </summary>
        private Dictionary<string, object> MyScriptIds;
        /// <summary>
        /// Maps a script id to an ItemState; this is the second place GetScriptObject and
        /// TestScriptId look.
        /// </summary>
        private Dictionary<string, ItemState> MyStateIds;
        /// <summary>
        /// Unkeyed list of registered objects. The option-group logic reads only its
        /// InputCheckboxViewer entries.
        /// </summary>
        private List<object> MyGroupIds;
        private RenderForm MyForm;
        private RenderControl MyControl;
        /// <summary>
        /// The most recently stored error, used only to skip immediate repeats.
        /// </summary>
        private string LastError;

        /// <summary>
        /// Raised by the Frame setter with the new whole frame and the current scene's LastTime.
        /// </summary>
        public event VIntInt OnPositionChanged;

        /// <summary>
        /// Raised by Debug with the script's message.
        /// </summary>
        public event VString OnAddDebug;

        /// <summary>
        /// Raised by RunScript with a composed id such as "Send_OnClick" and the button's script
        /// text.
        /// </summary>
        public event VStringString OnRunScript;

        /// <summary>
        /// Raised with the ScriptXML object once TOpenXML has parsed, or TOpenXMLUrl has opened,
        /// the XML.
        /// </summary>
        public event VObject OnXMLComplete;

        /// <summary>
        /// Raised with a URL, a target (null, "Top", "New" or a frame name) and, for POST submits,
        /// the form values. The web methods do nothing when no handler is attached.
        /// </summary>
        public event VStringStringDic OnOpenWebPage;

        /// <summary>
        /// Raised by the Playing setter, and only when the value actually changes.
        /// </summary>
        public event VBoolean OnPlayingChanged;

        /// <summary>
        /// The first argument is true for the relative ScrollBy and false for the absolute
        /// ScrollTo.
        /// </summary>
        public event VBooleanIntInt OnScroll;

        /// <summary>
        /// NewForm may be null, because Fullscreen and FullscreenToggle check for that. NewControl
        /// and NewMovie are dereferenced without checks and must be set.
        /// </summary>
        public ScriptMovie(RenderForm NewForm, RenderControl NewControl, Movie NewMovie)
        {
            this.MyLastPosition = -1;
            this.MyErrors = new List<string>();
            this.MySounds = new Dictionary<string, AudioPlayer>();
            this.MyScriptIds = new Dictionary<string, object>();
            this.MyStateIds = new Dictionary<string, ItemState>();
            this.MyGroupIds = new List<object>();
            this.MyForm = NewForm;
            this.MyControl = NewControl;
            this.MyMovie = NewMovie;
        }

        /// <summary>
        /// Stores an error unless it equals the one stored just before, so a script that fails
        /// every frame adds one entry rather than one per frame. For example, A, A, B, A is stored
        /// as A, B, A.
        /// </summary>
        public void AddError(string Error)
        {
            if (this.LastError != Error)
            {
                this.MyErrors.Add(Error);
                this.LastError = Error;
            }
        }

        /// <summary>
        /// No duplicate check is made; SetOption and GetSceneInputValues scan the whole list on
        /// each call.
        /// </summary>
        public void AddGroupId(object Value)
        {
            this.MyGroupIds.Add(Value);
        }

        /// <summary>
        /// Null or empty ids are ignored, and the first object registered under an id is kept.
        /// Later registrations of the same id are dropped without any error.
        /// </summary>
        public void AddScriptId(string NewId, object Value)
        {
            if (!string.IsNullOrEmpty(NewId) && !this.MyScriptIds.ContainsKey(NewId))
            {
                this.MyScriptIds.Add(NewId, Value);
            }
        }

        /// <summary>
        /// The first state for an id wins. Unlike AddScriptId, the id is not checked for null, and
        /// Dictionary.ContainsKey throws ArgumentNullException for a null key.
        /// </summary>
        public void AddState(string NewId, ItemState State)
        {
            if (!this.MyStateIds.ContainsKey(NewId))
            {
                this.MyStateIds.Add(NewId, State);
            }
        }

        /// <summary>
        /// Empties all three registries together. Script ids, states and group objects must be
        /// registered again before scripts can use them.
        /// </summary>
        public void ClearScriptIds()
        {
            this.MyScriptIds.Clear();
            this.MyStateIds.Clear();
            this.MyGroupIds.Clear();
        }

        /// <summary>
        /// Each cached player is stopped and disposed before the cache is cleared, so no sound
        /// keeps playing from a player that can no longer be reached. GetSoundPlayer builds fresh
        /// players on the next request.
        /// </summary>
        public void ClearSounds()
        {
            foreach (KeyValuePair<string, AudioPlayer> pair in this.MySounds)
            {
                pair.Value.Stop();
                pair.Value.Dispose();
            }
            this.MySounds.Clear();
        }

        /// <summary>
        /// Checks script ids only, not states, so it can return false for an id that TestScriptId
        /// accepts.
        /// </summary>
        public bool ContainsScriptId(string NewId)
        {
            return this.MyScriptIds.ContainsKey(NewId);
        }

        /// <summary>
        /// Returns the newest stored error, or null when there is none; reading it does not remove
        /// it.
        /// </summary>
        public string GetLatestError()
        {
            if (this.MyErrors.Count > 0)
            {
                return this.MyErrors[this.MyErrors.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Looks in script ids only and uses the indexer, which throws KeyNotFoundException for an
        /// absent id, including an id registered only as a state.
        /// </summary>
        public object GetScriptId(string NewId)
        {
            return this.MyScriptIds[NewId];
        }

        /// <summary>
        /// Looks in script ids first, then in states. Returns null when neither holds the id, which
        /// TestType then reports as type "null".
        /// </summary>
        private object GetScriptObject(string ScriptId)
        {
            if (this.MyScriptIds.ContainsKey(ScriptId))
            {
                return this.MyScriptIds[ScriptId];
            }
            if (this.MyStateIds.ContainsKey(ScriptId))
            {
                return this.MyStateIds[ScriptId];
            }
            return null;
        }

        /// <summary>
        /// Returns the live dictionary held in the field, so callers see later changes and can
        /// alter the registry.
        /// </summary>
        public Dictionary<string, ItemState> GetStates()
        {
            return this.MyStateIds;
        }

        /// <summary>
        /// Accepts an id present in either registry. Otherwise it records ErrorScriptIdNotFound
        /// with the id and returns false.
        /// </summary>
        public bool TestScriptId(string NewId)
        {
            if (!this.MyScriptIds.ContainsKey(NewId) && !this.MyStateIds.ContainsKey(NewId))
            {
                this.AddError(Lang.Get("ErrorScriptIdNotFound", new object[] { NewId ?? "" }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches the runtime type's short Name by exact string. Namespaces are ignored, and a
        /// subclass with another name fails. The error lists the function, the expected name, and
        /// the actual name or "null".
        /// </summary>
        public bool TestType(string FunctionName, object NewObject, string ExpectedType)
        {
            if ((NewObject != null) && (NewObject.GetType().Name == ExpectedType))
            {
                return true;
            }
            if (NewObject == null)
            {
                this.AddError(Lang.Get("ErrorWrongType", new object[] { FunctionName, ExpectedType, "null" }));
            }
            else
            {
                this.AddError(Lang.Get("ErrorWrongType", new object[] { FunctionName, ExpectedType, NewObject.GetType().Name }));
            }
            return false;
        }

        /// <summary>
        /// Same check, but the error shows ErrorTypeName in place of the expected type. Examples
        /// are "function(XML){...}" for FunctionObject or the localized "TextBox" for
        /// TextBoxViewer.
        /// </summary>
        public bool TestType(string FunctionName, object NewObject, string ExpectedType, string ErrorTypeName)
        {
            if ((NewObject != null) && (NewObject.GetType().Name == ExpectedType))
            {
                return true;
            }
            if (NewObject == null)
            {
                this.AddError(Lang.Get("ErrorWrongType", new object[] { FunctionName, ErrorTypeName, "null" }));
            }
            else
            {
                this.AddError(Lang.Get("ErrorWrongType", new object[] { FunctionName, ErrorTypeName, NewObject.GetType().Name }));
            }
            return false;
        }

        /// <summary>
        /// Hands a button script to the host through OnRunScript; without a handler the script is
        /// dropped.
        /// </summary>
        private void RunScript(string TempID, string Script)
        {
            if (this.OnRunScript != null)
            {
                this.OnRunScript(TempID, Script);
            }
        }

        [Declared(Foreign=true)]
        public void OpenXML(string Name, object Function)
        {
            if (this.TestType("OpenXML", Name, "String") && this.TestType("OpenXML", Function, "FunctionObject", "function(XML){...}"))
            {
                ILibraryItem item = this.MyMovie.Library[Name];
                if ((item == null) || (item.Type != LibraryItemTypes.XMLFile))
                {
                    this.AddError(Lang.Get("ErrorXMLNotFound", new object[] { Name }));
                }
                else if ((item as XMLFile).LinkFile == LinkOnlyFileTypes.External)
                {
                    VObject start = new VObject(this.TOpenXML);
                    SafeThread.Start(start, new object[] { Name, Function });
                }
                else
                {
                    this.AddError(Lang.Get("ErrorXMLNotFound", new object[] { Name }));
                }
            }
        }

        [Declared(Foreign=true)]
        public void OpenXMLUrl(string Url, object Function)
        {
            if (this.TestType("OpenXMLUrl", Url, "String", "http://") && this.TestType("OpenXMLUrl", Function, "FunctionObject", "function(XML){...}"))
            {
                VObject start = new VObject(this.TOpenXMLUrl);
                SafeThread.Start(start, new object[] { Url, Function });
            }
        }

        /// <summary>
        /// Unpacks the name and function in the order OpenXML packed them and looks the library
        /// item up again by name. It then parses the item's XML text into a new ScriptXML that
        /// carries the callback and raises OnXMLComplete with it. The callback itself is not called
        /// here.
        /// </summary>
        private void TOpenXML(object OValues)
        {
            object[] objArray = (object[]) OValues;
            string str = (string) objArray[0];
            FunctionObject function = (FunctionObject) objArray[1];
            ScriptXML mxml = new ScriptXML();
            mxml.Function = function;
            XMLFile file = (XMLFile) this.MyMovie.Library[str];
            mxml.Parse(file.XML.ToString());
            if (this.OnXMLComplete != null)
            {
                this.OnXMLComplete(mxml);
            }
        }

        /// <summary>
        /// Works like TOpenXML, except that the ScriptXML loads the XML from the URL through Open.
        /// </summary>
        private void TOpenXMLUrl(object OValues)
        {
            object[] objArray = (object[]) OValues;
            string url = (string) objArray[0];
            FunctionObject function = (FunctionObject) objArray[1];
            ScriptXML mxml = new ScriptXML();
            mxml.Function = function;
            mxml.Open(url);
            if (this.OnXMLComplete != null)
            {
                this.OnXMLComplete(mxml);
            }
        }

        [Declared(Foreign=true)]
        public void Play()
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.Playing = true;
        }

        [Declared(Foreign=true)]
        public void Stop()
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.Playing = false;
        }

        [Declared(Foreign=true)]
        public void Pause()
        {
            this.Playing = false;
        }

        [Declared(Foreign=true)]
        public void Resume()
        {
            this.Playing = true;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineSetTime(string ScriptID, double Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineSetTime", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.SetTime(ScriptID, Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineSetFrame(string ScriptID, int Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineSetFrame", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.SetFrame(ScriptID, Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineSetSpeed(string ScriptID, double Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineSetSpeed", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.SetSpeed(ScriptID, Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double TimelineGetTime(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineGetTime", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                return scriptObject.GetTime(ScriptID);
            }
            return 0.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public int TimelineGetFrame(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineGetframe", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                return scriptObject.GetFrame(ScriptID);
            }
            return 0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double TimelineGetSpeed(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineGetSpeed", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                return scriptObject.GetSpeed(ScriptID);
            }
            return 0.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineGotoAndPlay(string ScriptID, double Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineGotoAndPlay", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.GotoAndPlay(ScriptID, Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineGotoAndStop(string ScriptID, double Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineGotoAndStop", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.GotoAndStop(ScriptID, Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelinePlay(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelinePlay", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.Play(ScriptID);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelinePause(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelinePause", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.Pause(ScriptID);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineResume(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineResume", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.Resume(ScriptID);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelineStop(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelineStop", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.Stop(ScriptID);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelinePlayClip(string ScriptID, double Start, double End)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelinePlayClip", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.PlayClip(ScriptID, Start, End);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelinePlayLoop(string ScriptID, double Start, double End)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelinePlayLoop", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.PlayLoop(ScriptID, Start, End);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TimelinePlayThenLoop(string ScriptID, double Start, double StartLoop, double End)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TimelinePlayThenLoop", this.GetScriptObject(ScriptID), "Timeline"))
            {
                Timeline scriptObject = (Timeline) this.GetScriptObject(ScriptID);
                scriptObject.PlayThenLoop(ScriptID, Start, StartLoop, End);
            }
        }

        [Declared(Foreign=true)]
        public void GotoAndPlay(double Value)
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.Frame = Value;
            this.Playing = true;
        }

        [Declared(Foreign=true)]
        public void GotoAndStop(double Value)
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.Playing = false;
            this.Frame = Value;
        }

        [Declared(Foreign=true)]
        public void PlayClip(double Start, double End)
        {
            this.Frame = Start;
            this.MyEndFrame = End;
            this.InClip = true;
            this.InClipLoop = false;
            this.Playing = true;
        }

        [Declared(Foreign=true)]
        public void PlayLoop(double Start, double End)
        {
            this.MyStartFrame = Start;
            this.Frame = this.MyStartFrame;
            this.MyEndFrame = End;
            this.InClip = false;
            this.InClipLoop = true;
            this.Playing = true;
        }

        [Declared(Foreign=true)]
        public void PlayThenLoop(double Start, double StartLoop, double End)
        {
            this.MyStartFrame = Start;
            this.Frame = this.MyStartFrame;
            this.MyStartFrame = StartLoop;
            this.MyEndFrame = End;
            this.InClip = false;
            this.InClipLoop = true;
            this.Playing = true;
        }

        [Declared(Foreign=true)]
        public void Debug(string Message)
        {
            if (this.OnAddDebug != null)
            {
                this.OnAddDebug(Message);
            }
        }

        [Declared(Foreign=true)]
        public void SubmitGetUrl(string Url)
        {
            if (this.OnOpenWebPage != null)
            {
                Dictionary<string, string> sceneInputValues = this.GetSceneInputValues();
                if (sceneInputValues.Count == 0)
                {
                    throw new Exception("~ErrorInputsNotFound");
                }
                if (Url == null)
                {
                    Url = "";
                }
                int index = Url.IndexOf('?');
                if (index > -1)
                {
                    Url = Url.Substring(0, index);
                }
                Url = Url + "?";
                foreach (KeyValuePair<string, string> pair in sceneInputValues)
                {
                    // The last character is "?" only before the first pair, so each later pair
                    // gets an "&" separator.
                    if (Url[Url.Length - 1] != '?')
                    {
                        Url = Url + "&";
                    }
                    Url = Url + Tools.UrlEncode(pair.Key) + "=" + Tools.UrlEncode(pair.Value);
                }
                this.OnOpenWebPage(Url, null, null);
            }
        }

        [Declared(Foreign=true)]
        public void SubmitPostUrl(string Url)
        {
            if (this.OnOpenWebPage != null)
            {
                Dictionary<string, string> sceneInputValues = this.GetSceneInputValues();
                if (sceneInputValues.Count == 0)
                {
                    throw new Exception("~ErrorInputsNotFound");
                }
                this.OnOpenWebPage(Url, null, sceneInputValues);
            }
        }

        /// <summary>
        /// Makes option inputs single-choice: each other option viewer in MyGroupIds that belongs
        /// to the current scene and shares Option's group is unchecked. The caller's own viewer is
        /// skipped by reference. Option itself is not checked here, and nothing happens when the
        /// movie has no current scene.
        /// </summary>
        public void SetOption(InputCheckboxViewer Option)
        {
            if (this.MyMovie.CurrentScene != null)
            {
                for (int i = 0; i < this.MyGroupIds.Count; i++)
                {
                    if (!(this.MyGroupIds[i] is InputCheckboxViewer))
                    {
                        continue;
                    }
                    InputCheckboxViewer viewer = (InputCheckboxViewer) this.MyGroupIds[i];
                    // viewer.Scene is compared with the zero-based CurrentSceneIndex, so both must
                    // use the same numbering.
                    if ((((this.CurrentSceneIndex == viewer.Scene) && viewer.Option) && (viewer.OptionGroup == Option.OptionGroup)) && (Option != viewer))
                    {
                        viewer.UnCheck();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the current scene's form values, keyed by script id or group name, and the
        /// first entry for a key wins. Text, select, multiline, password and hidden inputs always
        /// contribute their InputGet value. Ungrouped checkboxes and options contribute only when
        /// checked, and grouped options are added in the second pass. Returns an empty dictionary
        /// when there is no current scene.
        /// </summary>
        private Dictionary<string, string> GetSceneInputValues()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (this.MyMovie.CurrentScene != null)
            {
                int num = 0;
                while (num < this.MyMovie.CurrentScene.LayerCount)
                {
                    int num2 = 0;
                    while (num2 < this.MyMovie.CurrentScene[num].Count)
                    {
                        Sprite sprite = this.MyMovie.CurrentScene[num][num2];
                        if (sprite.Count > 0)
                        {
                            // The sprite's library item decides what kind of input it is; sprites
                            // whose item name is not in the library are skipped.
                            ILibraryItem item = this.MyMovie.Library[sprite.ItemName];
                            if (item != null)
                            {
                                if (((((item.Type == LibraryItemTypes.InputSelect) || (item.Type == LibraryItemTypes.InputText)) || (item.Type == LibraryItemTypes.InputMultilineText)) || (item.Type == LibraryItemTypes.InputPassword)) || (item.Type == LibraryItemTypes.InputHidden))
                                {
                                    if (!string.IsNullOrEmpty(sprite.ScriptId) && !dictionary.ContainsKey(sprite.ScriptId))
                                    {
                                        // InputGet returns "" for a text field that still shows
                                        // its placeholder. It may record an error and return null
                                        // if the id is not registered.
                                        dictionary.Add(sprite.ScriptId, this.InputGet(sprite.ScriptId));
                                    }
                                }
                                else if (((item.Type == LibraryItemTypes.InputCheckbox) || (item.Type == LibraryItemTypes.InputOption)) && (string.IsNullOrEmpty((item as InputCheckbox).OptionGroup) && (!string.IsNullOrEmpty(sprite.ScriptId) && (!dictionary.ContainsKey(sprite.ScriptId) && this.InputGetChecked(sprite.ScriptId)))))
                                {
                                    // Reached only for a checked checkbox or option with an empty
                                    // OptionGroup. Grouped ones are handled by the loop below, so
                                    // that each group yields a single value.
                                    dictionary.Add(sprite.ScriptId, this.InputGet(sprite.ScriptId));
                                }
                            }
                        }
                        num2++;
                    }
                    num++;
                }
                // Gives one entry per group: the first checked option viewer of the current scene
                // in MyGroupIds supplies its InputCheckbox.Content under the group name. SetOption
                // unchecks the others when an option is chosen.
                for (int i = 0; i < this.MyGroupIds.Count; i++)
                {
                    if (!(this.MyGroupIds[i] is InputCheckboxViewer))
                    {
                        continue;
                    }
                    InputCheckboxViewer viewer = (InputCheckboxViewer) this.MyGroupIds[i];
                    if (((viewer.Scene == this.CurrentSceneIndex) && viewer.Option) && (viewer.Checked && !string.IsNullOrEmpty(viewer.OptionGroup)))
                    {
                        if (!dictionary.ContainsKey(viewer.OptionGroup))
                        {
                            dictionary.Add(viewer.OptionGroup, viewer.InputCheckbox.Content);
                        }
                    }
                }
            }
            return dictionary;
        }

        [Declared(Foreign=true)]
        public void GetUrl(string Url)
        {
            if (this.OnOpenWebPage != null)
            {
                this.OnOpenWebPage(Url, null, null);
            }
        }

        [Declared(Foreign=true)]
        public string GetQueryString(string Name)
        {
            return null;
        }

        [Declared(Foreign=true)]
        public void GetEMail(string EMail)
        {
            Tools.OpenWebBrowser(new Uri("mailto:" + EMail));
        }

        [Declared(Foreign=true)]
        public void GetTopUrl(string Url)
        {
            if (this.OnOpenWebPage != null)
            {
                this.OnOpenWebPage(Url, "Top", null);
            }
        }

        [Declared(Foreign=true)]
        public void GetNewUrl(string Url)
        {
            if (this.OnOpenWebPage != null)
            {
                this.OnOpenWebPage(Url, "New", null);
            }
        }

        [Declared(Foreign=true)]
        public void GetFrameUrl(string Url, string Frame)
        {
            if (this.OnOpenWebPage != null)
            {
                this.OnOpenWebPage(Url, Frame, null);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenYouTube(string ScriptId, string VideoId, bool Loop, bool AutoPlay, bool ShowControls)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenYouTube", this.GetScriptObject(ScriptId), "YouTubePlayer"))
            {
                YouTubePlayer scriptObject = (YouTubePlayer) this.GetScriptObject(ScriptId);
                scriptObject.Open(VideoId, Loop, AutoPlay, ShowControls);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenVimeo(string ScriptId, string VideoId, bool Loop, bool AutoPlay)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenVimeo", this.GetScriptObject(ScriptId), "VimeoPlayer"))
            {
                VimeoPlayer scriptObject = (VimeoPlayer) this.GetScriptObject(ScriptId);
                scriptObject.Open(VideoId, Loop, AutoPlay);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenPage(string ScriptID, string Url)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("OpenPage", this.GetScriptObject(ScriptID), "PageViewer"))
            {
                PageViewer scriptObject = (PageViewer) this.GetScriptObject(ScriptID);
                scriptObject.ForceUrl(Url);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void PageExecute(string ScriptID, string Script)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("PageExecute", this.GetScriptObject(ScriptID), "PageViewer"))
            {
                PageViewer scriptObject = (PageViewer) this.GetScriptObject(ScriptID);
                scriptObject.Navigate("javascript:" + Script, null);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ClosePage(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("ClosePage", this.GetScriptObject(ScriptID), "PageViewer"))
            {
                PageViewer scriptObject = (PageViewer) this.GetScriptObject(ScriptID);
                scriptObject.ForceUrl("about:blank");
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TextBoxSet(string ScriptID, string Text)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TextBoxSet", this.GetScriptObject(ScriptID), "TextBoxViewer", Lang.Get("TextBox")))
            {
                TextBoxViewer scriptObject = (TextBoxViewer) this.GetScriptObject(ScriptID);
                scriptObject.Content = Text;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public string TextBoxGet(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TextBoxGet", this.GetScriptObject(ScriptID), "TextBoxViewer", Lang.Get("TextBox")))
            {
                TextBoxViewer scriptObject = (TextBoxViewer) this.GetScriptObject(ScriptID);
                return scriptObject.Content;
            }
            return null;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void TextBoxSetFontSize(string ScriptID, double Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TextBoxSetFontSize", this.GetScriptObject(ScriptID), "TextBoxViewer", Lang.Get("TextBox")))
            {
                TextBoxViewer scriptObject = (TextBoxViewer) this.GetScriptObject(ScriptID);
                scriptObject.FontSize = (int) Math.Round(Value);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double TextBoxGetFontSize(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("TextBoxGetFontSize", this.GetScriptObject(ScriptID), "TextBoxViewer", Lang.Get("TextBox")))
            {
                TextBoxViewer scriptObject = (TextBoxViewer) this.GetScriptObject(ScriptID);
                return (double) scriptObject.FontSize;
            }
            return 0.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void HTMLSet(string ScriptID, string Text)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("HTMLSet", this.GetScriptId(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
            {
                HTMLItem scriptId = (HTMLItem) this.GetScriptId(ScriptID);
                scriptId.SetContent(ScriptID, Text);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public string HTMLGet(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("HTMLGet", this.GetScriptId(ScriptID), "HTMLItem", Lang.Get("HTMLItem")))
            {
                HTMLItem scriptId = (HTMLItem) this.GetScriptId(ScriptID);
                return scriptId.GetContent(ScriptID);
            }
            return null;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void InputSet(string ScriptID, string Text)
        {
            object scriptObject = this.GetScriptObject(ScriptID);
            if (this.TestScriptId(ScriptID))
            {
                if (scriptObject is InputHiddenViewer)
                {
                    InputHiddenViewer viewer = (InputHiddenViewer) this.GetScriptObject(ScriptID);
                    viewer.Content = Text;
                }
                else if (scriptObject is InputSelectViewer)
                {
                    InputSelectViewer viewer2 = (InputSelectViewer) this.GetScriptObject(ScriptID);
                    viewer2.Content = Text;
                }
                else if (scriptObject is InputCheckboxViewer)
                {
                    InputCheckboxViewer viewer3 = (InputCheckboxViewer) this.GetScriptObject(ScriptID);
                    viewer3.Content = Text;
                }
                else if (this.TestType("InputGet", this.GetScriptObject(ScriptID), "InputTextViewer", "Input"))
                {
                    InputTextViewer viewer4 = (InputTextViewer) this.GetScriptObject(ScriptID);
                    viewer4.Content = Text;
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public string InputGet(string ScriptID)
        {
            object scriptObject = this.GetScriptObject(ScriptID);
            if (this.TestScriptId(ScriptID))
            {
                if (scriptObject is InputHiddenViewer)
                {
                    InputHiddenViewer viewer = (InputHiddenViewer) this.GetScriptObject(ScriptID);
                    return viewer.Content;
                }
                if (scriptObject is InputSelectViewer)
                {
                    InputSelectViewer viewer2 = (InputSelectViewer) this.GetScriptObject(ScriptID);
                    return viewer2.Content;
                }
                if (scriptObject is InputCheckboxViewer)
                {
                    InputCheckboxViewer viewer3 = (InputCheckboxViewer) this.GetScriptObject(ScriptID);
                    return viewer3.Content;
                }
                if (this.TestType("InputGet", this.GetScriptObject(ScriptID), "InputTextViewer", "Input"))
                {
                    InputTextViewer viewer4 = (InputTextViewer) this.GetScriptObject(ScriptID);
                    if (viewer4.Content == viewer4.InputText.PlaceHolder)
                    {
                        return "";
                    }
                    return viewer4.Content;
                }
            }
            return null;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public bool InputGetChecked(string ScriptID)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("InputGetChecked", this.GetScriptObject(ScriptID), "InputCheckboxViewer", "Input"))
            {
                InputCheckboxViewer scriptObject = (InputCheckboxViewer) this.GetScriptObject(ScriptID);
                return scriptObject.Checked;
            }
            return false;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void InputSetChecked(string ScriptID, bool Value)
        {
            if (this.TestScriptId(ScriptID) && this.TestType("InputGetChecked", this.GetScriptObject(ScriptID), "InputCheckboxViewer", "Input"))
            {
                InputCheckboxViewer scriptObject = (InputCheckboxViewer) this.GetScriptObject(ScriptID);
                scriptObject.Checked = Value;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void InputFocus(string ScriptID)
        {
            object scriptObject = this.GetScriptObject(ScriptID);
            if (this.TestScriptId(ScriptID))
            {
                if (scriptObject is InputCheckboxViewer)
                {
                    InputCheckboxViewer viewer = (InputCheckboxViewer) this.GetScriptObject(ScriptID);
                    viewer.Focus();
                }
                else if (scriptObject is InputSelectViewer)
                {
                    InputSelectViewer viewer2 = (InputSelectViewer) this.GetScriptObject(ScriptID);
                    viewer2.Focus();
                }
                else if (this.TestType("InputGet", this.GetScriptObject(ScriptID), "InputTextViewer", "Input"))
                {
                    InputTextViewer viewer3 = (InputTextViewer) this.GetScriptObject(ScriptID);
                    viewer3.InputFocus();
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void SetCookie(string Name, string Text, int Days)
        {
            this.MyMovie.Cookies.SetCookie(Name, Text, Days);
        }

        [Declared(Foreign=true)]
        public string GetCookie(string Name)
        {
            return this.MyMovie.Cookies.GetCookie(Name);
        }

        [Declared(Foreign=true)]
        public void RemoveCookie(string Name)
        {
            this.MyMovie.Cookies.RemoveCookie(Name);
        }

        [Declared(Foreign=true)]
        public int GetMovieWidth()
        {
            return this.MyMovie.Width;
        }

        [Declared(Foreign=true)]
        public int GetMovieHeight()
        {
            return this.MyMovie.Height;
        }

        [Declared(Foreign=true)]
        public int GetAvailableWidth()
        {
            return this.MyControl.Width;
        }

        [Declared(Foreign=true)]
        public int GetAvailableHeight()
        {
            return this.MyControl.Height;
        }

        [Declared(Foreign=true)]
        public bool IsMovieTop()
        {
            return true;
        }

        [Declared(Foreign=true)]
        public bool IsDrarevex()
        {
            return true;
        }

        [Declared(Foreign=true)]
        public bool IsMobile()
        {
            return false;
        }

        [Declared(Foreign=true)]
        public bool CanAutoPlay()
        {
            return true;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ToggleButtonPress(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ToggleButtonPress", this.GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
            {
                Sprite scriptObject = (Sprite) this.GetScriptObject(ScriptId);
                scriptObject.Toggle = true;
                scriptObject.Pressed = true;
                ILibraryItem item = this.MyMovie.Library[scriptObject.ItemName];
                Button button = item as Button;
                if (!string.IsNullOrEmpty(button.OnClick))
                {
                    this.RunScript(ScriptId + "_OnClick", button.OnClick);
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ToggleButtonRelease(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ToggleButtonRelease", this.GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
            {
                Sprite scriptObject = (Sprite) this.GetScriptObject(ScriptId);
                scriptObject.Toggle = false;
                scriptObject.Pressed = false;
                ILibraryItem item = this.MyMovie.Library[scriptObject.ItemName];
                Button button = item as Button;
                if (button.UseRelease && !string.IsNullOrEmpty(button.OnRelease))
                {
                    this.RunScript(ScriptId + "_OnRelease", button.OnRelease);
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ToggleButtonToggle(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ToggleButtonToggle", this.GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
            {
                Sprite scriptObject = (Sprite) this.GetScriptObject(ScriptId);
                ILibraryItem item = this.MyMovie.Library[scriptObject.ItemName];
                Button button = item as Button;
                if (scriptObject.Toggle)
                {
                    scriptObject.Toggle = false;
                    scriptObject.Pressed = false;
                    if ((item as Button).UseRelease && !string.IsNullOrEmpty(button.OnRelease))
                    {
                        this.RunScript(ScriptId + "_OnRelease", button.OnRelease);
                    }
                }
                else
                {
                    scriptObject.Toggle = true;
                    scriptObject.Pressed = true;
                    if (!string.IsNullOrEmpty(button.OnClick))
                    {
                        this.RunScript(ScriptId + "_OnClick", button.OnClick);
                    }
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public bool ToggleButtonPressed(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ToggleButtonPressed", this.GetScriptObject(ScriptId), "Sprite", "ToggleButton"))
            {
                Sprite scriptObject = (Sprite) this.GetScriptObject(ScriptId);
                return scriptObject.Toggle;
            }
            return false;
        }

        [Declared(Foreign=true)]
        public void Fullscreen(bool Show)
        {
            if (this.MyForm != null)
            {
                this.MyForm.Fullscreen = Show;
            }
        }

        [Declared(Foreign=true)]
        public void FullscreenToggle()
        {
            if (this.MyForm != null)
            {
                this.MyForm.Fullscreen = !this.MyForm.Fullscreen;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void CloseYouTube(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("CloseYouTube", this.GetScriptObject(ScriptId), "YouTubePlayer"))
            {
                YouTubePlayer scriptObject = (YouTubePlayer) this.GetScriptObject(ScriptId);
                scriptObject.Stop();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void CloseVimeo(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("CloseVimeo", this.GetScriptObject(ScriptId), "VimeoPlayer"))
            {
                VimeoPlayer scriptObject = (VimeoPlayer) this.GetScriptObject(ScriptId);
                scriptObject.Stop();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenImageViewerIndex(string ScriptId, int Index)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageViewerIndex", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.OpenIndex(ScriptId, Index - 1);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenImageViewerImage(string ScriptId, string Image)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageViewerImage", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.OpenImage(ScriptId, Image);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerSetIndex(string ScriptId, int Index)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerSetIndex", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.OpenIndex(ScriptId, Index - 1);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerSetImage(string ScriptId, string Image)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerSetImage", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.OpenImage(ScriptId, Image);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public int ImageViewerGetIndex(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerGetIndex", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                return (scriptObject.GetIndex(ScriptId) + 1);
            }
            return 0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public string ImageViewerGetImage(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerGetImage", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                return scriptObject.GetImage(ScriptId);
            }
            return null;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public int ImageSequenceGetIndex(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceGetIndex", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                return (scriptObject.GetIndex(ScriptId) + 1);
            }
            return 0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double ImageSequenceGetSpeed(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceGetSpeed", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                return scriptObject.GetSpeed(ScriptId);
            }
            return 0.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public string ImageSequenceGetImage(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceGetImage", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                return scriptObject.GetImage(ScriptId);
            }
            return null;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerPlay(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerPlay", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                ImageViewerState state = scriptObject.GetIdDetails(ScriptId);
                state.CurrentPlaying = true;
                if (state.List == null || state.List.Count == 0)
                {
                    state.CurrentStateTime = scriptObject.WaitLength;
                }
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerStop(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerStop", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                ImageViewerState state = scriptObject.GetIdDetails(ScriptId);
                state.CurrentPlaying = false;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerAddUrl(string ScriptId, string Name, string Url)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerAddUrl", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.AddUrl(ScriptId, Name, Url);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceAddUrl(string ScriptId, string Name, string Url)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceAddUrl", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.AddUrl(ScriptId, Name, Url);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerFirst(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerFirst", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.First(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerLast(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerLast", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.Last(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerNext(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerNext", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.Next(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageViewerPrevious(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageViewerPrevious", this.GetScriptObject(ScriptId), "ImageViewer"))
            {
                ImageViewer scriptObject = (ImageViewer) this.GetScriptObject(ScriptId);
                scriptObject.Previous(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceSetIndex(string ScriptId, int Index)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceSetIndex", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.OpenIndex(ScriptId, Index - 1);
            }
        }

        [Declared(Foreign = true, HasScriptId = true)]
        public void ImageSequenceSetSpeed(string ScriptId, double Speed)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceSetSpeed", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.SetSpeed(ScriptId, Speed);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceSetImage(string ScriptId, string Image)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceSetImage", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.OpenImage(ScriptId, Image);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenImageSequenceIndex(string ScriptId, int Index)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageSequenceIndex", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.OpenIndex(ScriptId, Index - 1);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenImageSequenceImage(string ScriptId, string Image)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageSequenceImage", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.OpenImage(ScriptId, Image);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequencePlay(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequencePlay", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                ImageViewerState state = scriptObject.GetIdDetails(ScriptId);
                state.CurrentPlaying = true;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceStop(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceStop", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                ImageViewerState state = scriptObject.GetIdDetails(ScriptId);
                state.CurrentPlaying = false;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceFirst(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceFirst", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.First(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceLast(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceLast", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.Last(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequenceNext(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequenceNext", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.Next(ScriptId);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageSequencePrevious(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("ImageSequencePrevious", this.GetScriptObject(ScriptId), "ImageSequence"))
            {
                ImageSequence scriptObject = (ImageSequence) this.GetScriptObject(ScriptId);
                scriptObject.Previous(ScriptId);
            }
        }

        [Declared(Foreign=true)]
        public void GotoSceneIndex(int Index)
        {
            if ((Index > 0) && (Index <= this.MyMovie.SceneCount))
            {
                this.SetSceneIndex(Index);
            }
            else
            {
                this.AddError(Lang.Get("ErrorIndexOutOfRange", new object[] { Index, 1, this.MyMovie.SceneCount }));
            }
        }

        /// <summary>
        /// Clears the clip flags, moves to the zero-based scene, stores that index and resets Frame
        /// to 0. The Frame setter reads CurrentScene.LastTime, so Frame is reset only after
        /// MoveToScene. If the previous whole frame was already 0, OnPositionChanged does not fire.
        /// </summary>
        private void SetSceneIndex(int Index)
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.MyMovie.MoveToScene(this.MyMovie[Index - 1]);
            this.CurrentSceneIndex = Index - 1;
            this.Frame = 0.0;
        }

        [Declared(Foreign=true)]
        public void GotoSceneName(string Name)
        {
            this.InClip = false;
            this.InClipLoop = false;
            for (int i = 0; i < this.MyMovie.SceneCount; i++)
            {
                if (this.MyMovie[i].Name == Name)
                {
                    this.MyMovie.MoveToScene(this.MyMovie[i]);
                    this.CurrentSceneIndex = i;
                    this.Frame = 0.0;
                    return;
                }
            }
            this.AddError(Lang.Get("ErrorNameNotFound", new object[] { Name }));
        }

        [Declared(Foreign=true)]
        public void SceneFirst()
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.MyMovie.MoveToScene(this.MyMovie[0]);
            this.CurrentSceneIndex = 0;
            this.Frame = 0.0;
        }

        [Declared(Foreign=true)]
        public void SceneLast()
        {
            this.InClip = false;
            this.InClipLoop = false;
            this.MyMovie.MoveToScene(this.MyMovie[this.MyMovie.SceneCount - 1]);
            this.CurrentSceneIndex = this.MyMovie.SceneCount - 1;
            this.Frame = 0.0;
        }

        [Declared(Foreign=true)]
        public void SceneNext()
        {
            this.InClip = false;
            this.InClipLoop = false;
            for (int i = 0; i < this.MyMovie.SceneCount; i++)
            {
                if (this.MyMovie[i] == this.MyMovie.CurrentScene)
                {
                    int index = i + 1;
                    if (index >= this.MyMovie.SceneCount)
                    {
                        index = 0;
                    }
                    this.MyMovie.MoveToScene(this.MyMovie[index]);
                    this.CurrentSceneIndex = index;
                    this.Frame = 0.0;
                    return;
                }
            }
        }

        [Declared(Foreign=true)]
        public void ScenePrevious()
        {
            this.InClip = false;
            this.InClipLoop = false;
            for (int i = 0; i < this.MyMovie.SceneCount; i++)
            {
                if (this.MyMovie[i] == this.MyMovie.CurrentScene)
                {
                    int index = i - 1;
                    if (index < 0)
                    {
                        index = this.MyMovie.SceneCount - 1;
                    }
                    this.MyMovie.MoveToScene(this.MyMovie[index]);
                    this.CurrentSceneIndex = index;
                    this.Frame = 0.0;
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the current scene start its sounds using this class's player cache, and records any
        /// non-null message the scene returns as an error.
        /// </summary>
        public void PlayFrameSounds(int NewPlaySounds)
        {
            string message = this.MyMovie.CurrentScene.PlaySounds(NewPlaySounds, this.MySounds);
            if (message != null)
            {
                this.AddError(message);
            }
        }

        /// <summary>
        /// Does the same for a timeline's sounds, sharing the same cache, so a sound started here
        /// can be stopped through SoundStop.
        /// </summary>
        public void PlayTimelineSounds(Timeline NewTimeline)
        {
            string message = NewTimeline.PlaySounds(this.MySounds);
            if (message != null)
            {
                this.AddError(message);
            }
        }

        [Declared(Foreign=true)]
        public void SoundStop(string Sound)
        {
            if (this.MySounds.ContainsKey(Sound))
            {
                this.MySounds[Sound].Stop();
            }
        }

        [Declared(Foreign=true)]
        public void SoundPause(string Sound)
        {
            if (this.MySounds.ContainsKey(Sound))
            {
                this.MySounds[Sound].Pause();
            }
        }

        [Declared(Foreign=true)]
        public void SoundResume(string Sound)
        {
            if (this.MySounds.ContainsKey(Sound))
            {
                this.MySounds[Sound].Resume();
            }
            else
            {
                this.SoundPlay(Sound, false);
            }
        }

        [Declared(Foreign=true)]
        public void SoundPlay(string Sound, bool Loop)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                if (Loop)
                {
                    soundPlayer.PlayLoop();
                }
                else
                {
                    soundPlayer.Play();
                }
            }
        }

        /// <summary>
        /// Returns the cached player for a library name, or creates one. Embedded Sound items are
        /// built from their byte array, and SoundLink items are fetched through Cache.Get with the
        /// "mp3" extension. New players are cached even when they report an error, so the error is
        /// recorded once and later calls reuse the player. A failed download caches nothing, so the
        /// next call tries again. Unknown names record ErrorSoundNotFound.
        /// </summary>
        private AudioPlayer GetSoundPlayer(string Sound)
        {
            AudioPlayer player = null;
            if (this.MyMovie.Library.Contains(Sound))
            {
                ILibraryItem item = this.MyMovie.Library.Items[Sound];
                if (item.Type == LibraryItemTypes.Sound)
                {
                    if (this.MySounds.ContainsKey(Sound))
                    {
                        return this.MySounds[Sound];
                    }
                    byte[] value = (byte[]) (item as SoundItem).Value;
                    player = new AudioPlayer(value);
                    if (player.HasError)
                    {
                        this.AddError(player.Error);
                    }
                    this.MySounds.Add(Sound, player);
                }
                else if (item.Type == LibraryItemTypes.SoundLink)
                {
                    SoundItem item2 = (SoundItem) item;
                    if (!string.IsNullOrEmpty(item2.MP3Url))
                    {
                        if (this.MySounds.ContainsKey(Sound))
                        {
                            return this.MySounds[Sound];
                        }
                        if (string.IsNullOrEmpty(item2.MP3Url))
                        {
                            player = new AudioPlayer();
                            this.MySounds.Add(Sound, player);
                        }
                        else
                        {
                            string str2 = null;
                            // Cache.Get returns a local path or null, and may hand back a message
                            // through str2; that message is recorded only when the player itself
                            // loaded without error.
                            string path = Cache.Get(item2.MP3Url, "mp3", ref str2);
                            if (path != null)
                            {
                                player = new AudioPlayer(path);
                                if (player.HasError)
                                {
                                    this.AddError(player.Error);
                                }
                                else if (str2 != null)
                                {
                                    this.AddError(str2);
                                }
                                this.MySounds.Add(Sound, player);
                            }
                            else
                            {
                                this.AddError(Lang.Get("ErrorSoundDownloading"));
                            }
                        }
                    }
                }
            }
            else
            {
                this.AddError(Lang.Get("ErrorSoundNotFound", new object[] { Sound }));
            }
            return player;
        }

        [Declared(Foreign=true)]
        public double SoundGetDuration(string Sound)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                return soundPlayer.Duration;
            }
            return -1.0;
        }

        [Declared(Foreign=true)]
        public double SoundGetPosition(string Sound)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                return soundPlayer.CurrentPosition;
            }
            return -1.0;
        }

        [Declared(Foreign=true)]
        public void SoundSetPosition(string Sound, double Seconds)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                soundPlayer.CurrentPosition = Seconds;
            }
        }

        [Declared(Foreign=true)]
        public double SoundGetVolume(string Sound)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                return soundPlayer.Volume;
            }
            return -1.0;
        }

        [Declared(Foreign=true)]
        public void SoundSetVolume(string Sound, int Volume)
        {
            AudioPlayer soundPlayer = this.GetSoundPlayer(Sound);
            if (soundPlayer != null)
            {
                soundPlayer.Volume = Volume;
            }
        }

        [Declared(Foreign=true)]
        public double GetTime()
        {
            return this.MyFrame;
        }

        [Declared(Foreign=true)]
        public void SetTime(double value)
        {
            this.MyFrame = value;
        }

        [Declared(Foreign=true)]
        public int GetFrame()
        {
            return (int) this.MyFrame;
        }

        [Declared(Foreign=true)]
        public void SetFrame(int value)
        {
            this.MyFrame = value;
        }

        [Declared(Foreign=true)]
        public int GetSceneIndex()
        {
            for (int i = 0; i < this.MyMovie.SceneCount; i++)
            {
                if (this.MyMovie[i] == this.MyMovie.CurrentScene)
                {
                    return i + 1;
                }
            }
            throw new Exception((string) new LangText("~ErrorVariableGet"));
        }

        [Declared(Foreign=true)]
        public string GetSceneName()
        {
            for (int i = 0; i < this.MyMovie.SceneCount; i++)
            {
                if (this.MyMovie[i] == this.MyMovie.CurrentScene)
                {
                    return this.MyMovie[i].Name;
                }
            }
            throw new Exception((string) new LangText("~ErrorVariableGet"));
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoStop(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoStop", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Stop();
                scriptObject.Position = 0.0;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoPlay(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoPlay", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Position = 0.0;
                scriptObject.Resume();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoResume(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoResume", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Resume();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoPause(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoPause", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Stop();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double VideoGetDuration(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoGetDuration", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                return scriptObject.Duration;
            }
            return -1.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double VideoGetPosition(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoGetPosition", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                return scriptObject.Position;
            }
            return -1.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoSetPosition(string ScriptId, double Seconds)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoSetPosition", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Position = Seconds;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public double VideoGetVolume(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoGetVolume", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                return scriptObject.Volume;
            }
            return -1.0;
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void VideoSetVolume(string ScriptId, int Volume)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("VideoSetVolume", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Volume = Volume;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void OpenVideo(string ScriptId, string MP4Url, bool Loop, bool AutoPlay, bool ShowControls)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenVideo", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Open(MP4Url, Loop, AutoPlay, ShowControls);
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void CloseVideo(string ScriptId)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("CloseVideo", this.GetScriptObject(ScriptId), "VideoViewer"))
            {
                VideoViewer scriptObject = (VideoViewer) this.GetScriptObject(ScriptId);
                scriptObject.Close();
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageGridScrollBy(string ScriptId, int X, int Y)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageGridIndex", this.GetScriptObject(ScriptId), "ImageGridViewer"))
            {
                ImageGridViewer scriptObject = (ImageGridViewer) this.GetScriptObject(ScriptId);
                scriptObject.ScrollX += X;
                scriptObject.ScrollY += Y;
            }
        }

        [Declared(Foreign=true, HasScriptId=true)]
        public void ImageGridScrollTo(string ScriptId, int X, int Y)
        {
            if (this.TestScriptId(ScriptId) && this.TestType("OpenImageGridIndex", this.GetScriptObject(ScriptId), "ImageGridViewer"))
            {
                ImageGridViewer scriptObject = (ImageGridViewer) this.GetScriptObject(ScriptId);
                scriptObject.ScrollX = X;
                scriptObject.ScrollY = Y;
            }
        }

        [Declared(Foreign=true)]
        public void ScrollBy(int X, int Y)
        {
            if (this.OnScroll != null)
            {
                this.OnScroll(true, X, Y);
            }
        }

        [Declared(Foreign=true)]
        public void ScrollTo(int X, int Y)
        {
            if (this.OnScroll != null)
            {
                this.OnScroll(false, X, Y);
            }
        }

        /// <summary>
        /// Counts stored errors, so repeats collapsed by AddError are not counted.
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return this.MyErrors.Count;
            }
        }

        public bool HasError
        {
            get
            {
                return (this.MyErrors.Count > 0);
            }
        }

        /// <summary>
        /// The setter raises OnPlayingChanged only on a real change, so setting true while already
        /// playing is silent.
        /// </summary>
        public bool Playing
        {
            get
            {
                return this.MyPlaying;
            }
            set
            {
                if (this.MyPlaying != value)
                {
                    this.MyPlaying = value;
                    if (this.OnPlayingChanged != null)
                    {
                        this.OnPlayingChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// The setter always stores the exact value but raises OnPositionChanged only when the
        /// whole part changes: 3.2 to 3.9 is silent, while 3.9 to 4.1 reports 4. At that point it
        /// reads the movie's CurrentScene, so a current scene must exist whenever a handler is
        /// attached.
        /// </summary>
        public double Frame
        {
            get
            {
                return this.MyFrame;
            }
            set
            {
                this.MyFrame = value;
                int num = (int) this.MyFrame;
                if (num != this.MyLastPosition)
                {
                    this.MyLastPosition = num;
                    if (this.OnPositionChanged != null)
                    {
                        this.OnPositionChanged(num, this.MyMovie.CurrentScene.LastTime);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the loop bound written by PlayLoop and PlayThenLoop; the setter raises no events.
        /// </summary>
        public double StartFrame
        {
            get
            {
                return this.MyStartFrame;
            }
            set
            {
                this.MyStartFrame = value;
            }
        }

        /// <summary>
        /// Holds the end bound written by PlayClip, PlayLoop and PlayThenLoop; it is plain storage
        /// with no events.
        /// </summary>
        public double EndFrame
        {
            get
            {
                return this.MyEndFrame;
            }
            set
            {
                this.MyEndFrame = value;
            }
        }
    }
}
