/*
 * Plays a loaded Movie inside a render control, tying its scenes, sprites and library items to a
 * script engine and to hosted child controls. Assigning Movie rebuilds everything: a ScriptMovie
 * for playback state, viewer controls for text, input, video and page items, the animated item
 * list, and an Engine loaded with library scripts, movie handlers and per-frame functions. Start
 * runs the engine's top-level code and the start handler, then enters Loop on the UI thread, which
 * advances the frame at 12 per second. OnRender draws the movie, ends scenes, plays sounds and
 * fires frame scripts. Mouse, key, focus and video events reach cached script functions through
 * the RunScript overloads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex.Render;

using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Forms;
using System.Drawing;
using ZalneMex.Utilities;
using DalraNia.Scripting;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.CustomObjects;
using ZalneMex.Languages;

namespace DalraNia.Controls
{
	/// <summary>
	/// Needs the Movie property (or Load) to run before most members, since they read MyMovieScript
	/// and MyMovie without null checks.
	/// </summary>
	internal class MoviePlayer: RenderControl
	{
		/// <summary>
		/// Raised with the new playing flag, both when the ScriptMovie reports a change and when
		/// the loop starts or stops through ExitLoop.
		/// </summary>
		public event VBoolean OnPlayingChanged;
		/// <summary>
		/// The Movie setter sends 0 and the current scene's last time; changes reported by the
		/// ScriptMovie are passed on unchanged.
		/// </summary>
		public event VIntInt OnPositionChanged;
		/// <summary>
		/// Receives the ScriptMovie's debug text, plus error lines from the engine and video
		/// viewers prefixed with the localized word for error.
		/// </summary>
		public event VString OnAddDebug;
		public event VStringStringDic OnOpenWebPage;
		public event VBooleanIntInt OnScroll;

		/// <summary>
		/// Maps each sprite to the child control built for it in AddControlItems. The map is passed
		/// to Movie.Render on every render and is emptied in ClearControlItems, with handlers
		/// unhooked and controls disposed.
		/// </summary>
		private Dictionary<Sprite, IControl> MyControlItems = new Dictionary<Sprite, IControl>();
		/// <summary>
		/// Distinct animated library items, each listed once however many sprites use it; advanced
		/// on each loop tick and scanned for timelines in OnRender.
		/// </summary>
		private List<IAnimatedObject> MyAnimatedItems = new List<IAnimatedObject>();				
		private Movie   MyMovie = new Movie();
		/// <summary>
		/// Nesting count behind Freeze: each true assignment adds one and each false removes one,
		/// so paired calls can nest.
		/// </summary>
		private int MyFreeze = 0;
		/// <summary>
		/// Time of the previous loop tick; the gap to the next tick becomes the frame advance.
		/// </summary>
		private DateTime LastTime = DateTime.Now;
		private ScriptMovie MyMovieScript;
		private Document MyDocument;
		private Navigator MyNavigator;
		private Engine MyEngine;
		private FunctionObject MyUpdateFunction;
		private FunctionObject MyStartFunction;
		private FunctionObject MyEndFunction;
		/// <summary>
		/// True while no loop runs. Start enters Loop only when it is true, and StopLoop sets it
		/// back to end the loop.
		/// </summary>
		private bool MyExitLoop = true;
		/// <summary>
		/// Last whole frame for which sounds and frame scripts ran; -1 lets frame 0 count as new
		/// after a reset.
		/// </summary>
		private int MyLastPlaySounds = -1;
		private RenderControl MyHolder; 
        /// <summary>
        /// Pointer position at mouse down, used by OnMouseUp to measure an image viewer swipe.
        /// </summary>
        private Point MyStartGrab = new Point();
        /// <summary>
        /// Frame functions keyed "sceneIndex_time", filled in the Movie setter and looked up in
        /// OnRender by the current scene index and truncated frame.
        /// </summary>
        private Dictionary<string, FunctionObject> MyFrameFunctions = new Dictionary<string, FunctionObject>();
		/// <summary>
		/// Compiled event scripts keyed by the raw id passed to RunScript; an id is compiled once
		/// and later calls reuse that function.
		/// </summary>
		private Dictionary<string, FunctionObject> MyFunctions = new Dictionary<string, FunctionObject>();

		/// <summary>
		/// The holder is kept and handed to each ScriptMovie built later; no movie or script state
		/// exists yet.
		/// </summary>
		public MoviePlayer(RenderControl NewHolder)
		{
			MyHolder = NewHolder;
			IsSolid = true;
			ClipBounds = true;														
		}
		
		/// <summary>
		/// Loads into the existing Movie object, then assigns it back through the Movie property so
		/// the full rebuild in the setter runs for the loaded content.
		/// </summary>
		public void Load(string NewFilename)
		{
			MyMovie.Load(this, NewFilename);
			Movie = MyMovie;
		}

		/// <summary>
		/// Jumps the script movie to the scene at Index and sets it playing.
		/// </summary>
		public void SetScene(int Index)
		{
			MyMovieScript.GotoSceneIndex(Index);
			MyMovieScript.Play();
		}

		/// <summary>
		/// Reads the ScriptMovie's playing flag, so a movie must have been assigned first.
		/// </summary>
		public bool IsPlaying
		{
			get { return MyMovieScript.Playing; }
		}

		/// <summary>
		/// Reads true while any true assignment is unmatched. Example: true, true, false leaves the
		/// count at 1, still frozen; one more false ends it.
		/// </summary>
		public bool Freeze
		{
			get { return MyFreeze != 0; }
			set 
			{ 
				if(value) MyFreeze++;
				else MyFreeze--;
			}
		}

		public Movie Movie
		{
			get { return MyMovie; }
			set 
			{
				MyMovie = value;
				// && binds before ||, so the hand cursor shows when the movie has a click script,
				// or a release script together with UseRelease; otherwise the default cursor is
				// used.
				if(!string.IsNullOrEmpty(MyMovie.OnClick) || !string.IsNullOrEmpty(MyMovie.OnRelease) && MyMovie.UseRelease)
				{
					Cursor = RenderCursor.Hand;
				}
				else
				{
					Cursor = RenderCursor.Default;
				}

				// Listeners hear the reset to position 0, with the current scene's last time as
				// the second value.
				if(OnPositionChanged != null) 
				{
					if(MyMovie == null)  OnPositionChanged(0, 0); 
					else OnPositionChanged(0, MyMovie.CurrentScene.LastTime); 
				}
				// Handlers are unhooked from the previous ScriptMovie before it is replaced, so
				// its events no longer reach this player.
				if(MyMovieScript != null) 
				{
					MyMovieScript.OnPositionChanged -= new VIntInt(MyScript_OnPositionChanged);
					MyMovieScript.OnAddDebug -= new VString(MyMovieScript_OnAddDebug);
					MyMovieScript.OnRunScript -= new VStringString(RunScript);
					MyMovieScript.OnXMLComplete -= new VObject(MyMovieScript_OnXMLComplete);
                    MyMovieScript.OnOpenWebPage -= new VStringStringDic(MyMovieScript_OnOpenWebPage);
					MyMovieScript.OnPlayingChanged -= new VBoolean(MyMovieScript_OnPlayingChanged);	
					MyMovieScript.OnScroll -= new VBooleanIntInt(MyMovieScript_OnScroll);					
				}	
				MyMovieScript = new ScriptMovie(this.FindForm(), MyHolder, MyMovie);
				MyMovieScript.OnPositionChanged += new VIntInt(MyScript_OnPositionChanged);
				MyMovieScript.OnAddDebug += new VString(MyMovieScript_OnAddDebug);
				MyMovieScript.OnRunScript += new VStringString(RunScript);
				MyMovieScript.OnXMLComplete += new VObject(MyMovieScript_OnXMLComplete);
                MyMovieScript.OnOpenWebPage += new VStringStringDic(MyMovieScript_OnOpenWebPage);			
				MyMovieScript.OnPlayingChanged += new VBoolean(MyMovieScript_OnPlayingChanged);
				MyMovieScript.OnScroll += new VBooleanIntInt(MyMovieScript_OnScroll);
				// AddControlItems must come before the new engine is built. It begins with
				// ClearControlItems, which stops the current engine, sets MyEngine to null and
				// clears both function caches. It also registers the sprite states that are handed
				// to the engine further down.
				AddControlItems();
				AddAnimatedItems();
				// A fresh engine per movie. Library script files load first under their library
				// keys, then the movie's general script as "~General"; the handler and frame
				// functions are added after all of them.
				MyEngine = new Engine(null);
				MyEngine.Initialise();
				MyEngine.ScriptError += new Scripting.Objects.Errors.ScriptErrorEventHandler(MyEngine_ScriptError);
				Dictionary<string, ScriptFile> ScriptFiles = MyMovie.Library.GetScriptFiles();
         		foreach(KeyValuePair<string, ScriptFile> Item in ScriptFiles)
         		{
					MyEngine.AddScript(Item.Value.Script, Item.Key);
				}
                MyEngine.AddScript(MyMovie.General, "~General");
				// Each movie handler is compiled only when its text is non-empty; otherwise its
				// field is set to null so a function from the previous movie is not kept.
				if(!string.IsNullOrEmpty(MyMovie.OnUpdate))
				{
					MyUpdateFunction = MyEngine.AddFunction(MyMovie.OnUpdate, "~OnUpdate");
				}
				else
				{
					MyUpdateFunction = null;
				}
				if(!string.IsNullOrEmpty(MyMovie.OnStart))
				{
					MyStartFunction = MyEngine.AddFunction(MyMovie.OnStart, "~OnStart");
				}
				else
				{
					MyStartFunction = null;
				}
				if(!string.IsNullOrEmpty(MyMovie.OnEnd))
				{
					// The end handler is named by Lang.Get("OnEnd") rather than a fixed "~" name.
					MyEndFunction = MyEngine.AddFunction(MyMovie.OnEnd, Lang.Get("OnEnd"));
				}
				else
				{
					MyEndFunction = null;
				}
				FrameScripts Scripts = null;
                FunctionObject Function = null;
				// Walks every scene. The index whose scene is the current scene, compared by
				// reference, becomes CurrentSceneIndex, and each frame script is compiled under
				// "Frame" plus its time. Non-null results are stored as "i_Time"; scene 2 with a
				// script at time 15 gives key "2_15". A scene must not hold two scripts with the
				// same time, because Dictionary.Add throws on a repeated key.
				for(int i = 0; i < MyMovie.SceneCount; i++)
				{
					if(MyMovie[i] == MyMovie.CurrentScene)
					{
						MyMovieScript.CurrentSceneIndex = i;
					}
					Scripts = MyMovie[i].Scripts;
					for(int j = 0; j < Scripts.Count; j++)
					{
                        Function = MyEngine.AddFunction(Scripts[j].Script, Lang.Get("Frame") + " " + Scripts[j].Time);
                        if (Function != null)
                        {
                            MyFrameFunctions.Add(i + "_" + Scripts[j].Time, Function);
                        }
					}
				}
				// The ScriptMovie becomes the engine's global object, alongside document and
				// navigator objects and one named object per sprite state registered in
				// AddControlItems.
				MyEngine.AddGlobal(MyMovieScript);
				MyDocument = new Document();
                MyDocument.Movie = MyMovie;
				MyEngine.AddObject(MyDocument, "document");
				MyNavigator = new Navigator();
				MyEngine.AddObject(MyNavigator, "navigator");
				foreach(KeyValuePair<string, ItemState> Pair in MyMovieScript.GetStates())
				{
					MyEngine.AddObject(Pair.Value, Pair.Key);
				}
				// Script dialog requests go through the handlers below, which show the dialogs on
				// the UI thread.
				MyEngine.ScriptAlert += new ScriptAlertEventHandler(MyEngine_ScriptAlert);
				MyEngine.ScriptConfirm += new ScriptConfirmEventHandler(MyEngine_ScriptConfirm);
				MyEngine.ScriptPrompt += new ScriptPromptEventHandler(MyEngine_ScriptPrompt);
			}
		}		
		
        /// <summary>
        /// Forwards the script movie's scroll event unchanged; nothing is raised when no one
        /// listens.
        /// </summary>
        private void MyMovieScript_OnScroll(bool Value, int Value2, int Value3)
        {
            if (OnScroll != null)
            {
                OnScroll(Value, Value2, Value3);
            }
        }

		private void MyMovieScript_OnPlayingChanged(bool Value)
		{
			if(OnPlayingChanged != null)
			{
				OnPlayingChanged(Value);
			}
		}

		/// <summary>
		/// Treats the finished request as a ScriptXML, writes it to the console, then runs its
		/// callback function with the request wrapped as the only argument. A value of another type
		/// makes the cast throw.
		/// </summary>
		private void MyMovieScript_OnXMLComplete(object Value)
		{
			Console.WriteLine(Value);
			ScriptXML XML = (ScriptXML)Value;
			MyEngine.RunFunction(XML.Function, null, new ForeignObject(XML, MyEngine));
		}

        private void MyMovieScript_OnOpenWebPage(string Value1, string Value2, Dictionary<string, string> Dic)
        {
            if (OnOpenWebPage != null)
            {
                OnOpenWebPage(Value1, Value2, Dic);
            }
        }
        
        /// <summary>
        /// Runs a script with no arguments. On first use of TempId the text is compiled under a
        /// cleaned name: characters before the first underscore are kept only if they are letters
        /// or digits, and everything from that underscore on is kept. Example: "My Btn!_On Click"
        /// becomes "MyBtn_On Click". The result, even null, is cached under the raw TempId, so
        /// later calls with that id reuse it and ignore their ScriptText.
        /// </summary>
        private void RunScript(string TempId, string ScriptText)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                FunctionObject Function = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    Function = MyFunctions[TempId];
                }
                else
                {
                    StringBuilder NewId = new StringBuilder();
                    bool FoundUnderscore = false;
                    for (int i = 0; i < TempId.Length; i++)
                    {
                        char C = TempId[i];
                        if (C == '_')
                        {
                            FoundUnderscore = true;
                        }
                        if (FoundUnderscore || char.IsLetterOrDigit(C))
                        {
                            NewId.Append(C);
                        }
                    }
                    Function = MyEngine.AddFunction(ScriptText, NewId.ToString());
                    MyFunctions.Add(TempId, Function);
                }
                if (Function != null && MyEngine != null)
                {
                    MyEngine.RunFunction(Function, null, null);
                }
            }
        }

        /// <summary>
        /// Same caching as the no-argument overload, with "var Key=arguments[0];" placed before the
        /// text so the script reads the key code as Key. The prefix is part of the compiled text,
        /// and the key value is passed as a number on each run.
        /// </summary>
        private void RunScript(string TempId, string ScriptText, int KeyValue)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                ScriptText = "var Key=arguments[0];\r\n" + ScriptText;
                FunctionObject Function = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    Function = MyFunctions[TempId];
                }
                else
                {
                    StringBuilder NewId = new StringBuilder();
                    bool FoundUnderscore = false;
                    for (int i = 0; i < TempId.Length; i++)
                    {
                        char C = TempId[i];
                        if (C == '_')
                        {
                            FoundUnderscore = true;
                        }
                        if (FoundUnderscore || char.IsLetterOrDigit(C))
                        {
                            NewId.Append(C);
                        }
                    }
                    Function = MyEngine.AddFunction(ScriptText, NewId.ToString());
                    MyFunctions.Add(TempId, Function);
                }
                if (Function != null && MyEngine != null)
                {
                    MyEngine.RunFunction(Function, null, new NumberObject(KeyValue, MyEngine));
                }
            }
        }

        /// <summary>
        /// Mouse variant. Before running, it maps control coordinates into movie coordinates with
        /// the offset and zoom that GetZoom gives for the current size: with offset 10 and zoom 2,
        /// an X of 110 becomes (110 - 10) / 2 = 50. The script sees X, Y and MouseButton, which is
        /// 2 for the right button and 1 for any other, None included.
        /// </summary>
        private void RunScript(string TempId, string ScriptText, double XValue, double YValue, MouseButtons MouseButton)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                int OffsetX = 0;
                int OffsetY = 0;
                double ZoomX = 0;
                double ZoomY = 0;
                MyMovie.GetZoom(new Rectangle(0, 0, Size.Width, Size.Height), false, ref OffsetX, ref OffsetY, ref ZoomX, ref ZoomY);
                XValue = (XValue - OffsetX) / ZoomX;
                YValue = (YValue - OffsetY) / ZoomY;
                ScriptText = "var X=arguments[0],Y=arguments[1],MouseButton=arguments[2];\r\n" + ScriptText;
                FunctionObject Function = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    Function = MyFunctions[TempId];
                }
                else
                {
                    StringBuilder NewId = new StringBuilder();
                    bool FoundUnderscore = false;
                    for (int i = 0; i < TempId.Length; i++)
                    {
                        char C = TempId[i];
                        if (C == '_')
                        {
                            FoundUnderscore = true;
                        }
                        if (FoundUnderscore || char.IsLetterOrDigit(C))
                        {
                            NewId.Append(C);
                        }
                    }
                    Function = MyEngine.AddFunction(ScriptText, NewId.ToString());
                    MyFunctions.Add(TempId, Function);
                }
                if (Function != null && MyEngine != null)
                {
                    int Value = 1;
                    if (MouseButton == MouseButtons.Right)
                    {
                        Value = 2;
                    }
                    MyEngine.RunFunction(Function, null, new NumberObject(XValue, MyEngine), new NumberObject(YValue, MyEngine), new NumberObject(Value, MyEngine));
                }
            }
        }

        /// <summary>
        /// Image viewer variant: the script sees Index and Image. Callers pass a 1-based index with
        /// the image name, or 0 and null when the viewer's current image lies past its list.
        /// </summary>
        private void RunScript(string TempId, string ScriptText, int IndexValue, string ImageValue)
        {
            if (MyEngine != null && !string.IsNullOrEmpty(ScriptText))
            {
                ScriptText = "var Index=arguments[0],Image=arguments[1];\r\n" + ScriptText;
                FunctionObject Function = null;
                if (MyFunctions.ContainsKey(TempId))
                {
                    Function = MyFunctions[TempId];
                }
                else
                {
                    StringBuilder NewId = new StringBuilder();
                    bool FoundUnderscore = false;
                    for (int i = 0; i < TempId.Length; i++)
                    {
                        char C = TempId[i];
                        if (C == '_')
                        {
                            FoundUnderscore = true;
                        }
                        if (FoundUnderscore || char.IsLetterOrDigit(C))
                        {
                            NewId.Append(C);
                        }
                    }
                    Function = MyEngine.AddFunction(ScriptText, NewId.ToString());
                    MyFunctions.Add(TempId, Function);
                }
                if (Function != null && MyEngine != null)
                {
                    MyEngine.RunFunction(Function, null, new NumberObject(IndexValue, MyEngine), new StringObject(ImageValue, MyEngine));
                }
            }
        }

        
		/// <summary>
		/// Passes script movie debug text on to OnAddDebug listeners.
		/// </summary>
		private void MyMovieScript_OnAddDebug(string Value1)
		{
			if(OnAddDebug != null)
			{
				OnAddDebug(Value1);
			}
		}

		/// <summary>
		/// Engine errors are stored on the script movie, where DrawError paints the latest one with
		/// the count, and also sent to OnAddDebug with a localized prefix.
		/// </summary>
		private void MyEngine_ScriptError(object Sender, Scripting.Objects.Errors.ScriptErrorEventArgs Error)
		{
			MyMovieScript.AddError(Error.Message);
			if(OnAddDebug != null)
			{
				OnAddDebug(Lang.Get("Error") + ": " + Error.Message);
			}
		}

		/// <summary>
		/// The dialog data travels through MyAlertMessage, MyAlertValue and MyAlertResult rather
		/// than parameters. Invoke waits for the UI-thread method to finish, so MyAlertValue
		/// already holds the entered text, or null after Cancel, when it is returned.
		/// </summary>
		private string MyEngine_ScriptPrompt(string Message, string DefaultValue)
		{
			MyAlertMessage = Message;
			MyAlertValue = DefaultValue;
			if(InvokeRequired)
			{
				Invoke(new VEmpty(TSPrompt));
			}
			else
			{
				TSPrompt();
			}
			return MyAlertValue;
		}

		/// <summary>
		/// Returns the Yes choice from TSConfirm through MyAlertResult, reaching the UI thread the
		/// same way as the prompt.
		/// </summary>
		private bool MyEngine_ScriptConfirm(string Message)
		{
			MyAlertMessage = Message;
			if(InvokeRequired)
			{
				Invoke(new VEmpty(TSConfirm));
			}
			else
			{
				TSConfirm();
			}
			return MyAlertResult; 
		}

		/// <summary>
		/// Shows the message on the UI thread and returns once the box is closed.
		/// </summary>
		private void MyEngine_ScriptAlert(string Message)
		{
			MyAlertMessage = Message;
			if(InvokeRequired)
			{
				Invoke(new VEmpty(TSAlert));
			}
			else
			{
				TSAlert();
			}
		}

		/// <summary>
		/// Each dialog method raises Freeze while the modal box is open, so Loop skips advancing
		/// frames, animated items and the update script meanwhile. The title is the movie's title
		/// when set, otherwise the form's text.
		/// </summary>
		private void TSAlert()
		{
			Freeze = true;
			SystemInformation.DoEvents();
			string Title = FindForm().Text;
			if(!string.IsNullOrEmpty(MyMovie.Title)) Title = MyMovie.Title;                      
			MessageForm.Show(FindForm(), MyAlertMessage, Title, "Info", MessageBoxButtons.OK);
			Freeze = false;
		}

		private void TSConfirm()
		{
			Freeze = true;
			SystemInformation.DoEvents();
			string Title = FindForm().Text;
			if(!string.IsNullOrEmpty(MyMovie.Title)) Title = MyMovie.Title;                      
			DialogResult Result = MessageForm.Show(FindForm(), MyAlertMessage, Title, "Info", MessageBoxButtons.YesNo);
			MyAlertResult = (Result == DialogResult.Yes);
			Freeze = false;
		}

		/// <summary>
		/// Seeds the dialog with the default value; OK copies back what was entered, Cancel leaves
		/// null.
		/// </summary>
		private void TSPrompt()
		{
			Freeze = true;
			SystemInformation.DoEvents();
			string Title = FindForm().Text;
			if(!string.IsNullOrEmpty(MyMovie.Title)) Title = MyMovie.Title;                      
			MessageForm.PromptValue = MyAlertValue;
			DialogResult Result = MessageForm.Show(FindForm(), MyAlertMessage, Title, "Info", MessageBoxButtons.OKCancel);
			MyAlertResult = (Result == DialogResult.OK);
			if(MyAlertResult)
			{
				MyAlertValue = MessageForm.PromptValue;
			}
			else
			{
				MyAlertValue = null;
			}
			Freeze = false;
		}

		/// <summary>
		/// Forwards the script movie's position changes unchanged.
		/// </summary>
		private void MyScript_OnPositionChanged(int Value1, int Value2)
		{
			if(OnPositionChanged != null)
			{
				OnPositionChanged(Value1, Value2);
			}
		}

		/// <summary>
		/// Rebuilds the animated list in two passes over every sprite of every scene and layer. The
		/// first adds each distinct library item that is an IAnimatedObject once, using Found to
		/// skip repeats, and resets it. The second adds one state per sprite that uses such an
		/// item. An item shown by three sprites is reset once and gets three states, and every
		/// Reset runs before any AddState.
		/// </summary>
		private void AddAnimatedItems()
		{
			MyAnimatedItems.Clear();
			if(MyMovie != null)
			{
				Sprite Sp;
				ILibraryItem Item;
				Dictionary<ILibraryItem, bool> Found = new Dictionary<ILibraryItem,bool>();
				for(int i = 0; i < MyMovie.SceneCount; i++)
				{
					for(int j = 0; j < MyMovie[i].LayerCount; j++)
					{      
						for(int k = 0; k < MyMovie[i][j].Count; k++)
						{
							Sp = MyMovie[i][j][k];
							if(MyMovie.Library.Contains(Sp.ItemName))
							{
								Item = MyMovie.Library[Sp.ItemName];
								if(!Found.ContainsKey(Item) && Item is IAnimatedObject)
								{
									MyAnimatedItems.Add((IAnimatedObject)Item); 
									((IAnimatedObject)Item).Reset();
									Found.Add(Item, true);
								}
							}
						}
					}
				}

				for(int i = 0; i < MyMovie.SceneCount; i++)
				{
					for(int j = 0; j < MyMovie[i].LayerCount; j++)
					{      
						for(int k = 0; k < MyMovie[i][j].Count; k++)
						{
							Sp = MyMovie[i][j][k];
							if(MyMovie.Library.Contains(Sp.ItemName))
							{
								Item = MyMovie.Library[Sp.ItemName];
								if(Item is IAnimatedObject)
								{
									((IAnimatedObject)Item).AddState(Sp);
								}
							}
						}
					}
				}
			}
		}                                     
		

		/// <summary>
		/// Advances every animated item by the same frame delta as the loop tick, whether or not
		/// the movie is playing.
		/// </summary>
		private void UpdateAnimatedObjects(double TimeChange)
		{
			for(int i = 0; i < MyAnimatedItems.Count; i++)
			{
				MyAnimatedItems[i].Update(TimeChange);
			}
		}

		/// <summary>
		/// Clears Toggle and Pressed on every sprite of every scene, releasing all toggle buttons.
		/// </summary>
		public void UnToggle()
		{
			if(MyMovie != null)
			{
				for(int i = 0; i < MyMovie.SceneCount; i++)
				{
					for(int j = 0; j < MyMovie[i].LayerCount; j++)
					{      
						for(int k = 0; k < MyMovie[i][j].Count; k++)
						{
							MyMovie[i][j][k].Toggle = false;
							MyMovie[i][j][k].Pressed = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// A sprite qualifies when its item name is set and found in the library, InUse(name, true)
		/// holds and Count is above 0. Sprites in a layer are visited from last to first, and a
		/// ScriptId is registered only if not yet present, so when two sprites share an id the one
		/// later in the layer claims it.
		/// </summary>
		private void AddControlItems()
		{
			ClearControlItems();
			if(MyMovie != null)
			{
				Sprite Sp;
				ILibraryItem Item;
				YouTubePlayer YouTubePlayer = null;
				YouTube Movie = null;
				VimeoPlayer VimeoPlayer = null;
				Vimeo VimeoVideo = null;
				PageViewer MP = null;
                TextBoxViewer TV = null;
                ImageGridViewer IG = null;
				InputTextViewer IT = null;
				InputCheckboxViewer IC = null;
				InputHiddenViewer IH = null;
				InputSelectViewer IS = null;
				VideoViewer VPlayer = null;
				Video Vid = null;
				for(int i = 0; i < MyMovie.SceneCount; i++)
				{
					for(int j = 0; j < MyMovie[i].LayerCount; j++)
					{      
						for(int k = MyMovie[i][j].Count - 1; k >= 0; k--)
						{
							Sp = MyMovie[i][j][k];
							if(!string.IsNullOrEmpty(Sp.ItemName) && MyMovie.Library.Contains(Sp.ItemName) && MyMovie.InUse(Sp.ItemName, true) && Sp.Count > 0)
							{
								Item = MyMovie.Library[Sp.ItemName];
								// Only sprites not on the timeline that have a ScriptId the script
								// movie does not yet contain get a fresh ItemState; every other
								// sprite's state is set to null.
								if(!Sp.UseTimeline) 
								{  
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId)) 
									{
										Sp.State = new ItemState(Sp);
										MyMovieScript.AddState(Sp.ScriptId, Sp.State);
									}
									else
									{
										Sp.State = null;
									}
								}
								else Sp.State = null;
								// Image viewers, HTML items and toggle buttons get no hosted
								// control. Only their id is registered: with the library item for
								// the first two and with the sprite itself for toggle buttons.
								if(Item.Type == LibraryItemTypes.ImageViewer)
								{
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, Item);
									}
									// OnIndexChanged is subscribed only when the viewer has an
									// OnChange script, and once however many sprites show it.
									// Viewers without one raise no script events.
									ImageViewer IV = (ImageViewer)Item;	
									if(!string.IsNullOrEmpty(IV.OnChange))
									{
										IV.OnIndexChanged -= new VObjectString(IV_OnIndexChanged);
										IV.OnIndexChanged += new VObjectString(IV_OnIndexChanged);
									}
								}
								else if(Item.Type == LibraryItemTypes.HTML)
								{
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, Item);
									}
								}
								else if(Item.Type == LibraryItemTypes.ToggleButton)
								{
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, Sp);
									}
								}
								else if(Item.Type == LibraryItemTypes.TextBox)
								{
									// Text boxes get a viewer built from the item's value, scroll,
									// font scaling and wrap settings. Like every hosted control
									// here it starts hidden and is keyed by its sprite in
									// MyControlItems, which Render receives.
									TextBox Tb = (TextBox)Item; 
                                    TV = new TextBoxViewer((string)Tb.Value, Tb.Scroll, Tb.ScaleFontSize, Tb.AllowWrap);
									TV.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
                                        MyMovieScript.AddScriptId(Sp.ScriptId, TV);
									}
									TV.WebFont = ((TextBox)Item).Font;
									TV.ForeColor = ((TextBox)Item).Color;
									Controls.Add(TV);
									TV.Visible = false;
                                    MyControlItems.Add(Sp, TV);
								}
								else if(Item.Type == LibraryItemTypes.InputText || Item.Type == LibraryItemTypes.InputMultilineText || Item.Type == LibraryItemTypes.InputPassword)
								{
									// Text, multiline and password inputs share one viewer type;
									// focus, blur and key events are hooked here and unhooked in
									// ClearControlItems.
									InputText IText = (InputText)Item;                                
									IT = new InputTextViewer(IText);									
									IT.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, IT);
									}
									IT.OnFocus += new VObject(ITViewer_OnFocus);
									IT.OnBlur += new VObject(ITViewer_OnBlur);
									IT.OnKeyPressed += new VObjectInt(ITViewer_OnKeyPressed);
									Controls.Add(IT);
									IT.Visible = false;
                                    MyControlItems.Add(Sp, IT);
								}
                                else if (Item.Type == LibraryItemTypes.ImageGrid)
                                {
                                    ImageGrid Grid = (ImageGrid)Item;
                                    IG = new ImageGridViewer(Grid, MyMovie.Library);
                                    IG.ScriptId = Sp.ScriptId;
                                    if (Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
                                    {
                                        MyMovieScript.AddScriptId(Sp.ScriptId, IG);
                                    }
                                    Controls.Add(IG);
                                    IG.Visible = false;
                                    MyControlItems.Add(Sp, IG);
                                }
								else if(Item.Type == LibraryItemTypes.InputSelect)
								{
									InputSelect Select = (InputSelect)Item;                                
									IS = new InputSelectViewer(Select);									
									IS.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, IS);
									}
									IS.OnFocus += new VObject(ISViewer_OnFocus);
									IS.OnBlur += new VObject(ISViewer_OnBlur);
									IS.OnKeyPressed += new VObjectInt(ISViewer_OnKeyPressed);
									Controls.Add(IS);
									IS.Visible = false;
                                    MyControlItems.Add(Sp, IS);
								}
								else if(Item.Type == LibraryItemTypes.InputCheckbox || Item.Type == LibraryItemTypes.InputOption)
								{
									// Checkbox and option viewers also get the scene index i.
									// Options with a group are registered with AddGroupId, and
									// ICViewer_OnChange passes their changes to SetOption.
									InputCheckbox Check = (InputCheckbox)Item;                                
									IC = new InputCheckboxViewer(Check, i);
									IC.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, IC);
									}
                                    if (Check.Option && !string.IsNullOrEmpty(Check.OptionGroup))
                                    {
                                        MyMovieScript.AddGroupId(IC);
                                    }
									IC.OnFocus += new VObject(ICViewer_OnFocus);
									IC.OnBlur += new VObject(ICViewer_OnBlur);
									IC.OnChange += new VObject(ICViewer_OnChange);
									IC.OnKeyPressed += new VObjectInt(ICViewer_OnKeyPressed);
									Controls.Add(IC);
									IC.Visible = false;
                                    MyControlItems.Add(Sp, IC);
								}
								else if(Item.Type == LibraryItemTypes.InputHidden)
								{
									// Hidden inputs get a viewer that is never added to Controls.
									// It still sits in MyControlItems and is registered by script
									// id, so teardown disposes it.
									InputHidden Hid = (InputHidden)Item;
									IH = new InputHiddenViewer(Hid);
									IH.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, IH);
									}
                                    MyControlItems.Add(Sp, IH);
								}
								else if(Item.Type == LibraryItemTypes.YouTube)
								{
									// YouTube, video, Vimeo and page items each get a player with
									// placeholder bounds of 200 by 200 at (10,10); content is
									// opened only when its id or URL is non-empty.
									Movie = (YouTube)Item;  									
									YouTubePlayer = new YouTubePlayer();
									YouTubePlayer.Bounds = new Rectangle(10, 10, 200, 200);
									YouTubePlayer.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, YouTubePlayer);
									}
									if(!string.IsNullOrEmpty(Movie.VideoId))
									{
										YouTubePlayer.Open(Movie.VideoId, Movie.Loop, Movie.AutoPlay, Movie.ShowControls);
									}
									Controls.Add(YouTubePlayer);
									YouTubePlayer.Visible = false;
                                    MyControlItems.Add(Sp, YouTubePlayer);
								}
								else if(Item.Type == LibraryItemTypes.Video)
								{
									// Video viewers keep their Video item so VPlayer_OnEnding can
									// find its end script. A preview image is set only when the
									// named library entry is a BitmapItem.
									Vid = (Video)Item; 									
									VPlayer = new VideoViewer();
									VPlayer.Bounds = new Rectangle(10, 10, 200, 200);
									VPlayer.ScriptId = Sp.ScriptId;
									VPlayer.VideoItem = Vid;
									VPlayer.OnError += new VObjectString(VPlayer_OnError);
									VPlayer.OnEnding += new VObject(VPlayer_OnEnding);
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, VPlayer);
									}
									VPlayer.PreviewImageScale = Vid.PreviewImageScale;
									if(!string.IsNullOrEmpty(Vid.PreviewImage) && MyMovie.Library[Vid.PreviewImage] is BitmapItem)
									{
										VPlayer.PreviewImage = (RenderImage)MyMovie.Library[Vid.PreviewImage].Value;
									}
									if(!string.IsNullOrEmpty(Vid.MP4Url))
									{
										VPlayer.Open(Vid.MP4Url, Vid.Loop, Vid.AutoPlay, Vid.ShowControls);
									}
									Controls.Add(VPlayer);
									VPlayer.Visible = false;
                                    MyControlItems.Add(Sp, VPlayer);
								}
                                else if (Item.Type == LibraryItemTypes.Vimeo)
                                {
                                    VimeoVideo = (Vimeo)Item; 
                                    VimeoPlayer = new VimeoPlayer();
                                    VimeoPlayer.Bounds = new Rectangle(10, 10, 200, 200);
                                    VimeoPlayer.ScriptId = Sp.ScriptId;
                                    if (Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
                                    {
                                        MyMovieScript.AddScriptId(Sp.ScriptId, VimeoPlayer);
                                    }
                                    if (!string.IsNullOrEmpty(VimeoVideo.VideoId))
                                    {
                                        VimeoPlayer.Open(VimeoVideo.VideoId, VimeoVideo.Loop, VimeoVideo.AutoPlay);
                                    }
                                    Controls.Add(VimeoPlayer);
                                    VimeoPlayer.Visible = false;
                                    MyControlItems.Add(Sp, VimeoPlayer);
                                }
								else if(Item.Type == LibraryItemTypes.Page)
								{
									Page UrlPage = (Page)Item;                                
									// Page viewers receive the movie's file name.
									MP = new PageViewer(MyMovie.Filename);                                
									MP.Bounds = new Rectangle(10, 10, 200, 200);
									MP.ScriptId = Sp.ScriptId;
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, MP);
									}
									MP.ShowScrollbars = UrlPage.ShowScrollbars;
									if(!string.IsNullOrEmpty(UrlPage.Url))
									{
										MP.Open(UrlPage.Url, UrlPage.ShowScrollbars);
									}
									Controls.Add(MP);
									MP.Visible = false;
                                    MyControlItems.Add(Sp, MP);
								}
								else if(Item.HasScriptId && Sp.HasUseTimeline)
								{
									if(Sp.ScriptId != null && !MyMovieScript.ContainsScriptId(Sp.ScriptId))
									{
										MyMovieScript.AddScriptId(Sp.ScriptId, Item);
									}
								}								
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Video errors follow the same two paths as engine errors.
		/// </summary>
		private void VPlayer_OnError(object Value1, string Value2)
		{
			MyMovieScript.AddError(Value2);
			if(OnAddDebug != null)
			{
				OnAddDebug(Lang.Get("Error") + ": " + Value2);
			}
		}

		/// <summary>
		/// Runs the video's end script under "&lt;library name&gt;_OnEnd" when it has one.
		/// </summary>
		private void VPlayer_OnEnding(object Value1)
		{
			VideoViewer VPlayer = (VideoViewer)Value1;
			Video Vid = VPlayer.VideoItem;
			if(!string.IsNullOrEmpty(Vid.OnEnd))
			{
				RunScript(MyMovie.Library.GetName(Vid) + "_OnEnd", Vid.OnEnd);
			}
		}

		/// <summary>
		/// Runs the viewer's change script with the state for the given ScriptId: a 1-based index
		/// and the image name. CurrentImage 2 gives Index 3 and the third image's name; past the
		/// list, 0 and null are sent.
		/// </summary>
		private void IV_OnIndexChanged(object Sender, string ScriptId)
		{
			ImageViewer IV = (ImageViewer)Sender;
			if(!string.IsNullOrEmpty(IV.OnChange))
			{
				ImageViewerState State = IV.GetIdDetails(ScriptId);
				if(State.CurrentImage < IV.ImageList.Count)
				{
					RunScript(MyMovie.Library.GetName(IV) + "_OnChange", IV.OnChange, State.CurrentImage + 1, IV.ImageList[State.CurrentImage].Name);
				}
				else
				{
					RunScript(MyMovie.Library.GetName(IV) + "_OnChange", IV.OnChange, 0, null);
				}
			}
		}

		/// <summary>
		/// Each focus, blur and key handler checks the sender's type, then runs the item's script,
		/// if any, under "&lt;library name&gt;_&lt;event&gt;"; key handlers pass the key code on.
		/// </summary>
		private void ITViewer_OnBlur(object Value)
		{
			if(Value is InputTextViewer)
			{
				InputTextViewer IText = (InputTextViewer)Value;
				InputText IT = IText.InputText;
				if(!string.IsNullOrEmpty(IT.OnBlur))
				{
					RunScript(MyMovie.Library.GetName(IT) + "_OnBlur", IT.OnBlur);
				}
			}
		}
        
        private void ITViewer_OnKeyPressed(object Value, int Key)
        {
            if (Value is InputTextViewer)
            {
                InputTextViewer IText = (InputTextViewer)Value;
                InputText IT = IText.InputText;
                if (!string.IsNullOrEmpty(IT.OnKeyPress))
                {
                    RunScript(MyMovie.Library.GetName(IT) + "_OnKeyPress", IT.OnKeyPress, Key);
                }
            }
        }

		private void ITViewer_OnFocus(object Value)
		{
			if(Value is InputTextViewer)
			{
				InputTextViewer IText = (InputTextViewer)Value;
				InputText IT = IText.InputText;
				if(!string.IsNullOrEmpty(IT.OnFocus))
				{
					RunScript(MyMovie.Library.GetName(IT) + "_OnFocus", IT.OnFocus);
				}
			}
		}

		private void ISViewer_OnBlur(object Value)
		{
			if(Value is InputSelectViewer)
			{
				InputSelectViewer ISelect = (InputSelectViewer)Value;
				InputSelect IS = ISelect.InputSelect;
				if(!string.IsNullOrEmpty(IS.OnBlur))
				{
					RunScript(MyMovie.Library.GetName(IS) + "_OnBlur", IS.OnBlur);
				}
			}
		}

		private void ISViewer_OnKeyPressed(object Value, int Key)
		{
			if(Value is InputSelectViewer)
			{
				InputSelectViewer ISelect = (InputSelectViewer)Value;
				InputSelect IS = ISelect.InputSelect;
				if(!string.IsNullOrEmpty(IS.OnKeyPress))
				{
					RunScript(MyMovie.Library.GetName(IS) + "_OnKeyPress", IS.OnKeyPress, Key);
				}
			}
		}

		private void ISViewer_OnFocus(object Value)
		{
			if(Value is InputSelectViewer)
			{
				InputSelectViewer ISelect = (InputSelectViewer)Value;
				InputSelect IS = ISelect.InputSelect;
				if(!string.IsNullOrEmpty(IS.OnFocus))
				{
					RunScript(MyMovie.Library.GetName(IS) + "_OnFocus", IS.OnFocus);
				}
			}
		}

		private void ICViewer_OnBlur(object Value)
		{
			if(Value is InputCheckboxViewer)
			{
				InputCheckboxViewer ICheckbox = (InputCheckboxViewer)Value;
				InputCheckbox IC = ICheckbox.InputCheckbox;
				if(!string.IsNullOrEmpty(IC.OnBlur))
				{
					RunScript(MyMovie.Library.GetName(IC) + "_OnBlur", IC.OnBlur);
				}
			}
		}

		/// <summary>
		/// For an option in a group, SetOption runs before the item's change script.
		/// </summary>
		private void ICViewer_OnChange(object Value)
		{
			if(Value is InputCheckboxViewer)
			{
				InputCheckboxViewer ICheckbox = (InputCheckboxViewer)Value;
                if (ICheckbox.Option && !string.IsNullOrEmpty(ICheckbox.OptionGroup) && MyMovieScript != null)
                {
                    MyMovieScript.SetOption(ICheckbox);
                }
				InputCheckbox IC = ICheckbox.InputCheckbox;
				if(!string.IsNullOrEmpty(IC.OnChange))
				{
					RunScript(MyMovie.Library.GetName(IC) + "_OnChange", IC.OnChange);
				}
			}
		}

		private void ICViewer_OnKeyPressed(object Value, int Key)
		{
			if(Value is InputCheckboxViewer)
			{
				InputCheckboxViewer ICheckbox = (InputCheckboxViewer)Value;
				InputCheckbox IC = ICheckbox.InputCheckbox;
				if(!string.IsNullOrEmpty(IC.OnKeyPress))
				{
					RunScript(MyMovie.Library.GetName(IC) + "_OnKeyPress", IC.OnKeyPress, Key);
				}
			}
		}

		private void ICViewer_OnFocus(object Value)
		{
			if(Value is InputCheckboxViewer)
			{
				InputCheckboxViewer ICheckbox = (InputCheckboxViewer)Value;
				InputCheckbox IC = ICheckbox.InputCheckbox;
				if(!string.IsNullOrEmpty(IC.OnFocus))
				{
					RunScript(MyMovie.Library.GetName(IC) + "_OnFocus", IC.OnFocus);
				}
			}
		}


		public void ClearControlItems()
		{
			// Teardown runs in order. First the child controls and both function caches are
			// cleared. Then viewer handlers are unhooked and the viewers disposed, script ids and
			// sounds are dropped, and sprite states are cleared. The engine is stopped and
			// released next, the sound-frame tracker is reset so frame 0 fires again, and animated
			// items are reset last, image viewers unhooked from this player as they are.
			Controls.Clear();
            MyFunctions.Clear();
            MyFrameFunctions.Clear();
			foreach(KeyValuePair<Sprite, IControl> Pair in MyControlItems)
			{
				if(Pair.Value is InputTextViewer)
				{
					InputTextViewer IT = (InputTextViewer)Pair.Value;
					IT.OnFocus -= new VObject(ITViewer_OnFocus);
					IT.OnBlur -= new VObject(ITViewer_OnBlur);
					IT.OnKeyPressed -= new VObjectInt(ITViewer_OnKeyPressed);
				}
				else if(Pair.Value is InputSelectViewer)
				{
					InputSelectViewer IS = (InputSelectViewer)Pair.Value;
					IS.OnFocus -= new VObject(ISViewer_OnFocus);
					IS.OnBlur -= new VObject(ISViewer_OnBlur);
					IS.OnKeyPressed -= new VObjectInt(ISViewer_OnKeyPressed);
				}
				else if(Pair.Value is VideoViewer)
				{
					VideoViewer VPlayer = (VideoViewer)Pair.Value;
					VPlayer.OnError -= new VObjectString(VPlayer_OnError);
					VPlayer.OnEnding -= new VObject(VPlayer_OnEnding);
				}
				else if(Pair.Value is InputCheckboxViewer)
				{
					InputCheckboxViewer IC = (InputCheckboxViewer)Pair.Value;
					IC.OnFocus -= new VObject(ICViewer_OnFocus);
					IC.OnBlur -= new VObject(ICViewer_OnBlur);
					IC.OnChange -= new VObject(ICViewer_OnChange);
					IC.OnKeyPressed -= new VObjectInt(ICViewer_OnKeyPressed);
				}
				else if(Pair.Value is ImageViewer)
				{
					ImageViewer IV = (ImageViewer)Pair.Value;
					IV.OnIndexChanged -= new VObjectString(IV_OnIndexChanged);
				}
				Pair.Value.Dispose();
			}
			MyControlItems.Clear();
			if(MyMovieScript != null)
			{
				MyMovieScript.ClearScriptIds();
                MyMovieScript.ClearSounds();
			}
			for(int i = 0; i < MyMovie.SceneCount; i++)
			{
				for(int j = 0; j < MyMovie[i].LayerCount; j++)
				{      
					for(int k = 0; k < MyMovie[i][j].Count; k++)
					{
						Sprite Sp = MyMovie[i][j][k];
						Sp.State = null;
					}
				}
			}	
			if(MyEngine != null)
			{
				MyEngine.ScriptAlert -= new ScriptAlertEventHandler(MyEngine_ScriptAlert);
				MyEngine.ScriptConfirm -= new ScriptConfirmEventHandler(MyEngine_ScriptConfirm);
				MyEngine.ScriptPrompt -= new ScriptPromptEventHandler(MyEngine_ScriptPrompt);
				MyEngine.ScriptError -= new Scripting.Objects.Errors.ScriptErrorEventHandler(MyEngine_ScriptError);
                MyEngine.Stop();
				MyEngine = null;
			}
			MyLastPlaySounds = -1;
			for(int i = 0; i < MyAnimatedItems.Count; i++)
			{
				if(MyAnimatedItems[i] is ImageViewer) ((ImageViewer)MyAnimatedItems[i]).OnIndexChanged -= new VObjectString(IV_OnIndexChanged);
				MyAnimatedItems[i].Reset();
			}				
			ImageCache.ClearTemp();
		}
		
		/// <summary>
		/// Changing this value raises OnPlayingChanged with its inverse, so entering the loop
		/// reports true and leaving it reports false. Setting the same value again raises nothing.
		/// </summary>
		private bool ExitLoop
		{
			set
			{
				if(MyExitLoop != value)
				{
					MyExitLoop = value;
					if(OnPlayingChanged != null) 
					{
						OnPlayingChanged(!value);
					}
				}
			}
			get { return MyExitLoop; }
		}

		/// <summary>
		/// Clip flags are cleared on every call, but the rest runs only when no loop is active. The
		/// frame comes from LocalChange for the movie, and playing follows AutoPlay. The engine's
		/// top-level code runs once with AllowScriptId off, which is turned back on before the
		/// start handler runs. The loop is then launched through SafeThread.
		/// </summary>
		public void Start()
		{
			if(MyMovieScript != null) 
			{
				MyMovieScript.InClip = false;
				MyMovieScript.InClipLoop = false;
			}
			if(ExitLoop)
			{			
				if(MyMovieScript != null)
				{
					MyMovieScript.Frame = LocalChange.Get(MyMovie).Time;
					MyMovieScript.Playing = MyMovie.AutoPlay;
				}			
				if(MyEngine != null)
				{
					MyEngine.AllowScriptId = false;
					MyEngine.Run(false);
					MyEngine.AllowScriptId = true;
					if(MyStartFunction != null) MyEngine.RunFunction(MyStartFunction, null, null);
		        }
				SystemInformation.DoEvents();
				SafeThread.Start(new VEmpty(TStart));
			}
		}

		/// <summary>
		/// Leaves clip mode and sets playing.
		/// </summary>
		private void Play()
		{
            MyMovieScript.InClip = false;
            MyMovieScript.InClipLoop = false;
			MyMovieScript.Playing = true;
		}

		/// <summary>
		/// Rewinds to frame 0 only when the movie is stopped, not looping, and at or past the
		/// current scene's last time; otherwise play continues from the current frame.
		/// </summary>
		public void Resume()
		{
			if(!MyMovieScript.Playing && !MyMovie.Loop && MyMovieScript.Frame >= MyMovie.CurrentScene.LastTime)
			{
				MyMovieScript.Frame = 0;
			}
			MyMovieScript.Playing = true;
		}

		/// <summary>
		/// Off the UI thread, it hands Loop to the UI thread with Invoke, which blocks the caller
		/// for the loop's whole run. If Invoke throws, ExitLoop is set so the player reads as not
		/// running.
		/// </summary>
		private void TStart()
		{
			if(InvokeRequired)
			{
				try
				{
					Invoke(new VEmpty(Loop));
				}
				catch
				{
					ExitLoop = true;
				}
			}
			else
			{
				Loop();
			}
		}

		/// <summary>
		/// Runs on the UI thread and pumps messages with DoEvents on each pass. Input, painting and
		/// events are handled inside this loop until StopLoop or an Invoke failure sets ExitLoop.
		/// While frozen it only pumps messages.
		/// </summary>
		private void Loop()
		{
			if(ExitLoop)
			{
				LastTime = DateTime.Now;
				ExitLoop = false;
				do
				{
					if(Freeze)
					{
						SystemInformation.DoEvents();						
					}
					else
					{
						Invalidate();
						SystemInformation.DoEvents();
						DateTime NextTime = DateTime.Now;
						// Elapsed seconds times 12 gives frames, so 0.25 s advances 3 frames. The
						// frame moves only while playing, but animated items and the update script
						// get every tick.
						double ChangeTime = (NextTime - LastTime).TotalSeconds * 12;
						if(MyMovieScript.Playing) 
						{
							MyMovieScript.Frame += ChangeTime;
						}
						LastTime = NextTime;
						UpdateAnimatedObjects(ChangeTime);
						RunUpdateScript();
					}
				}while(!ExitLoop);			
			}
		}

		/// <summary>
		/// Both jumps do nothing before a movie has been assigned.
		/// </summary>
		public void GotoAndPlay(double Time)
		{
			if(MyMovieScript != null)
			{
				MyMovieScript.GotoAndPlay(Time);
			}
		}

		public void GotoAndStop(double Time)
		{
			if(MyMovieScript != null)
			{
				MyMovieScript.GotoAndStop(Time);
			}
		}

		/// <summary>
		/// Runs the movie's update function once per unfrozen loop tick, when one was compiled.
		/// </summary>
		private void RunUpdateScript()
		{
			if(MyUpdateFunction != null && MyEngine != null)
			{
				MyEngine.RunFunction(MyUpdateFunction, null, null);
			}	
		}

		/// <summary>
		/// Hides every hosted control; the controls stay registered in MyControlItems.
		/// </summary>
		public void HideControls()
		{
			foreach(KeyValuePair<Sprite, IControl> Pair in MyControlItems)
			{
				Pair.Value.Visible = false;
			}
		}

		/// <summary>
		/// Stop also leaves clip mode, which Pause does not. StopLoop ends the loop but leaves
		/// Playing unchanged.
		/// </summary>
		public void Stop()
		{
			MyMovieScript.InClip = false;
			MyMovieScript.InClipLoop = false;
			MyMovieScript.Playing = false;
		}

		public void StopLoop()
		{
			MyMovieScript.InClip = false;
			MyMovieScript.InClipLoop = false;
			ExitLoop = true;
		}

		/// <summary>
		/// Writes a trace line before the base disposal.
		/// </summary>
		public override void Dispose()
		{
			Tools.WriteLine("Dispose Movie Player");
			base.Dispose ();			
		}

		public void Pause()
		{
			MyMovieScript.Playing = false;
		}

		#region Tooltip

		/// <summary>
		/// Created with a 300 ms due time and period, but OnTimerTick disposes it on its first
		/// tick, so it acts as a single delay.
		/// </summary>
		private SafeTimer MyTipTimer;
		private string MyTooltip; 
		/// <summary>
		/// Inputs and outputs of the dialog handlers, shared between the engine callbacks and their
		/// UI-thread methods.
		/// </summary>
		private string MyAlertMessage;
		private string MyAlertValue;
		private bool MyAlertResult;

		/// <summary>
		/// Stores the text and starts the delay, or restarts an existing one, so the tip shows 300
		/// ms after the last start.
		/// </summary>
		private void StartTooltip(string Tooltip)
		{
			MyTooltip = Tooltip;
			if(MyTipTimer == null)
			{
				MyTipTimer = new SafeTimer(new VObject(OnTimerTick), 300, 300);
			}		
			else
			{
				ResetTooltip();
			}
		}

		/// <summary>
		/// If Change throws, the timer is dropped and the next StartTooltip creates a new one.
		/// </summary>
		private void ResetTooltip()
		{
			if(MyTipTimer != null)
			{
   				try { MyTipTimer.Change(300, 300); } catch { MyTipTimer = null; }
			}
		}

		/// <summary>
		/// Cancels any pending delay and hides a shown tip on the form.
		/// </summary>
		private void StopTooltip()
		{
			if(MyTipTimer != null)
			{   
				MyTipTimer.Dispose();  
				MyTipTimer = null; 
			}
			RenderForm Form = FindForm();
			if(Form != null) Form.HideTip();
		}

		/// <summary>
		/// Shows the tip only when the form exists, is not disposed, is visible and is the active
		/// form; exceptions from Invoke are swallowed.
		/// </summary>
		private void OnTimerTick(object State)
		{         
			if(MyTipTimer != null)
			{
				MyTipTimer.Dispose();  
				MyTipTimer = null;	
			}
			RenderForm Form = FindForm();
			if(Form != null && !Form.IsDisposed&& Form.Visible && Form == System.Windows.Forms.Form.ActiveForm) 
			{		
				if(InvokeRequired)
				{
					try { Invoke(new VEmpty(TSOnTimerTick)); } catch {}
				}
				else
				{
					TSOnTimerTick();
				}
			}         
		}

		/// <summary>
		/// An empty tooltip text shows nothing.
		/// </summary>
		private void TSOnTimerTick()
		{
			if(!string.IsNullOrEmpty(MyTooltip))
			{      
				RenderForm Form = FindForm();
				if(Form != null)
					Form.ShowTip(new LangText(MyTooltip));
			}
		}

		#endregion


		/// <summary>
		/// Unless a press is in progress, a move to (-1,-1), outside the control, is sent so
		/// OnMouseMove handles leaving the same way as moving off a sprite.
		/// </summary>
		public override void OnMouseLeave()
		{
			if(!Grabbed)
			{
				OnMouseMove(new RenderMouseEvent(-1, -1, MouseButtons.None, 0));
			}
			base.OnMouseLeave ();
		}
		
		
		/// <summary>
		/// Paints the latest error and the error count across the control's width when the script
		/// movie holds any error.
		/// </summary>
		private void DrawError(RenderGraphics Canvas)
		{
			if(MyMovieScript.HasError)
			{
				Art.DrawError(Canvas, MyMovieScript.GetLatestError(), MyMovieScript.ErrorCount, Width);
			}
		}

        /// <summary>
        /// The grab under the pointer from the last move, compared by reference to detect entering
        /// and leaving sprites; mouse down and up act on it.
        /// </summary>
        private GrabDetails CurrentOver;
		/// <summary>
		/// True from a press on a button, link or swipeable image viewer until its release; while
		/// true, moves leave hover state unchanged.
		/// </summary>
		private bool Grabbed = false;
		public override void OnMouseMove(RenderMouseEvent e)
		{
			bool RedoCanvas = false;
			if(!Grabbed)
			{
				// When over an interactive item show the hand pointer, else the default pointer
				GrabDetails Grab = MyMovie.OnMouseMove(false, null, e.X, e.Y);
				// Work is done only when the grab differs from the last one; an unchanged grab
				// just stops the tooltip.
				if(Grab != CurrentOver)
				{
					// When moving off a sprite with onmouseover
					// When moving onto a sprite with onmouseover
					// When moving onto a sprite
					// When moving off a sprite
					Sprite OldSprite = null;
					if(CurrentOver != null) OldSprite = CurrentOver.Sprite;
					ILibraryItem NewItem = null;
					if(Grab == null)
					{
						StopTooltip();
					}
					// Entering a new sprite: buttons and links with UseMouseOver get the Over flag
					// and a redraw, only buttons run an over script, and a tooltip starts when the
					// item has one. Any other item stops the tooltip.
					if(Grab != null && Grab.Sprite != OldSprite)
					{
						if(Grab.Sprite == null) NewItem = null;
						else NewItem = MyMovie.Library[Grab.Sprite.ItemName];
						if(NewItem != null)
						{
							if(NewItem is Button)
							{
								Button Bt = (Button)NewItem;
								if(Bt.UseMouseOver) 
								{
									Grab.Sprite.Over = true;
									RedoCanvas = true;
									if(!string.IsNullOrEmpty(Bt.OnOver))
									{
										RunScript(MyMovie.Library.GetName(Bt) + "_OnOver", Bt.OnOver);
									}
								}
								if(!string.IsNullOrEmpty(Bt.Tooltip))
								{
									StartTooltip(Bt.Tooltip);
								}
								else
								{
									StopTooltip();
								}
							}
                            else if (NewItem is Link)
                            {
                                Link Bt = (Link)NewItem;
                                if (Bt.UseMouseOver)
                                {
                                    Grab.Sprite.Over = true;
                                    RedoCanvas = true;
                                }
                                if (!string.IsNullOrEmpty(Bt.Tooltip))
                                {
                                    StartTooltip(Bt.Tooltip);
                                }
                                else
                                {
                                    StopTooltip();
                                }
                            }
							else
							{
								StopTooltip();
							}
						}						
					}
					if(Grab == null)
					{
						Cursor = RenderCursor.Default;
					}
					else
					{
						if(Grab.Sprite == null) NewItem = null;
						else NewItem = MyMovie.Library[Grab.Sprite.ItemName];
						if(NewItem != null)
						{
							// Hand cursor for buttons, toggle buttons and links, and for image
							// viewers that have a click script or allow swiping.
							if(NewItem.Type == LibraryItemTypes.Button || NewItem.Type == LibraryItemTypes.ToggleButton || NewItem.Type == LibraryItemTypes.Link || 
								(NewItem.Type == LibraryItemTypes.ImageViewer && (!string.IsNullOrEmpty(((ImageViewer)NewItem).OnClick) || ((ImageViewer)NewItem).AllowSwipe)))
							{
								Cursor = RenderCursor.Hand;
							}
							else
							{
								Cursor = RenderCursor.Default;
							}
						}
						else
						{
							Cursor = RenderCursor.Default;
						}
					}
					// Leaving the old sprite clears its Over flag and, for a button with
					// UseMouseOver, runs its out script.
					if(OldSprite != null)
					{
						if(Grab == null || Grab.Sprite != OldSprite)
						{
							NewItem = MyMovie.Library[OldSprite.ItemName];
							if(OldSprite.Over) 
							{
								OldSprite.Over = false;
								RedoCanvas = true;
							}
							if(NewItem != null && NewItem is Button)
							{
								Button Bt = (Button)NewItem;
								if(Bt.UseMouseOver && !string.IsNullOrEmpty(Bt.OnOut))
								{
									RunScript(MyMovie.Library.GetName(Bt) + "_OnOut", Bt.OnOut);
								}
							}
						}
					}
					CurrentOver = Grab;
				}
				else 
				{
					StopTooltip();
				}
			}
			else 
			{
				StopTooltip();
			}  
			// The movie's move script runs on every move, grabbed or not, with coordinates mapped
			// inside RunScript.
			if(!string.IsNullOrEmpty(MyMovie.OnMove))
			{
				RunScript("Movie_OnMove", MyMovie.OnMove, e.X, e.Y, e.Button);
			}
			if(RedoCanvas) Invalidate();
		}

		/// <summary>
		/// Runs the movie-level key press or release script with the key code as Key.
		/// </summary>
		public void RunOnKeyPress(int Key)
		{
			if(!string.IsNullOrEmpty(MyMovie.OnKeyPress))
			{
				RunScript("Movie_OnKeyPress", MyMovie.OnKeyPress, Key);
			}
		}

		public void RunOnKeyRelease(int Key)
		{
			if(!string.IsNullOrEmpty(MyMovie.OnKeyRelease))
			{
				RunScript("Movie_OnKeyRelease", MyMovie.OnKeyRelease, Key);
			}
		}

		/// <summary>
		/// Buttons and links become grabbed and pressed. A button runs its click script here only
		/// when it uses release and is not a toggle, leaving the release script to OnMouseUp. A
		/// swipeable image viewer is grabbed, with the start point kept. A press on a bitmap or on
		/// nothing counts as a press on the movie, whose click script runs here only in release
		/// mode.
		/// </summary>
		public override void OnMouseDown(RenderMouseEvent e)
		{
			bool OnBitmap = false;
			if(CurrentOver != null)
			{	
				ILibraryItem Item = MyMovie.Library[CurrentOver.Sprite.ItemName];
                MyStartGrab = new Point(e.X, e.Y);
				if(Item != null)
				{
					if(Item is Button)
					{
						Grabbed = true;
						CurrentOver.Sprite.Pressed = true;
						Button Bt = (Button)Item;
						if(Bt.UseRelease && !Bt.Toggle && !string.IsNullOrEmpty(Bt.OnClick))
						{
							RunScript(MyMovie.Library.GetName(Bt) + "_OnClick", Bt.OnClick);
						}
						Invalidate();
					}
                    else if (Item is Link)
                    {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;
                        Invalidate();
                    }
                    else if (Item is ImageViewer)
                    {
                        ImageViewer Iw = (ImageViewer)Item;
                        if (Iw.AllowSwipe)
                        {
                            Grabbed = true;
                        }
                    }
					else if(Item is BitmapItem)
					{
						OnBitmap = true;
					}
				}
			}
			else
			{
				OnBitmap = true;
			}
			if(OnBitmap && MyMovie.UseRelease && !string.IsNullOrEmpty(MyMovie.OnClick)) 
			{
				RunScript("Movie_OnClick", MyMovie.OnClick, e.X, e.Y, e.Button);
			}
			base.OnMouseDown (e);
		}        

		/// <summary>
		/// Toggle buttons: releasing an untoggled one sets Toggle and runs the click script.
		/// Releasing a toggled one clears Toggle and Pressed and runs the release script only when
		/// the button uses release; otherwise it stays toggled. Plain buttons clear Pressed, then
		/// run the release script in release mode or the click script otherwise.
		/// </summary>
		public override void OnMouseUp (RenderMouseEvent e)
		{	
			bool OnBitmap = false;
			if(CurrentOver != null)
			{	
				ILibraryItem Item = MyMovie.Library[CurrentOver.Sprite.ItemName];
				if(Item != null)
				{
					if(Item is Button)
					{
						Button Bt = (Button)Item;
						if(Bt.Toggle)
						{
							if(CurrentOver.Sprite.Toggle)
							{
								if(Bt.UseRelease)
								{
									CurrentOver.Sprite.Toggle = false;
									CurrentOver.Sprite.Pressed = false;
									if(Bt.UseRelease && !string.IsNullOrEmpty(Bt.OnRelease)) 
									{
										RunScript(MyMovie.Library.GetName(Bt) + "_OnRelease", Bt.OnRelease);
									}
								}
							}
							else
							{
								CurrentOver.Sprite.Toggle = true;
								if(!string.IsNullOrEmpty(Bt.OnClick))
								{
									RunScript(MyMovie.Library.GetName(Bt) + "_OnClick", Bt.OnClick);
								}
							}
						}
						else
						{
							CurrentOver.Sprite.Pressed = false;
							if(Bt.UseRelease)
							{
								CurrentOver.Sprite.Toggle = false;
								CurrentOver.Sprite.Pressed = false;
								if(!string.IsNullOrEmpty(Bt.OnRelease)) 
								{
									RunScript(MyMovie.Library.GetName(Bt) + "_OnRelease", Bt.OnRelease);
								}
							}
							else if(!string.IsNullOrEmpty(Bt.OnClick))
							{
								RunScript(MyMovie.Library.GetName(Bt) + "_OnClick", Bt.OnClick);
							}
						}
						Grabbed = false;
						Invalidate();
					}
                    else if (Item is Link)
                    {
                        CurrentOver.Sprite.Pressed = false;
                        Link Bt = (Link)Item;
                        if (!string.IsNullOrEmpty(Bt.OnClick))
                        {
                            RunScript(MyMovie.Library.GetName(Bt) + "_OnClick", Bt.OnClick);
                        }
                        Grabbed = false;
                        Invalidate();
                    }
                    else if (Item is ImageViewer)
                    {
                        Grabbed = false;
                        ImageViewer Iw = (ImageViewer)Item;
                        bool Ran = false;
                        // Movement beyond 20 pixels along the transition axis steps the viewer.
                        // For RightToLeft, and for viewers without a direction, a DeltaX of -35
                        // calls Next and +25 calls Previous; a move of 15 does neither, and the
                        // release counts as a click. LeftToRight swaps the two, and BottomToTop
                        // and TopToBottom do the same on DeltaY.
                        if (Iw.AllowSwipe)
                        {
                            int DeltaX = e.X - MyStartGrab.X;
                            int DeltaY = e.Y - MyStartGrab.Y;
                            int Min = 20;
                            if (Iw.HasDirection)
                            {
                                switch (Iw.TransitionDirection)
                                {
                                    case ImageViewTransitionDirection.RightToLeft:
                                        if (DeltaX < -Min)
                                        {
                                            Iw.Next(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        }
                                        if (DeltaX > Min)
                                        {
                                            Iw.Previous(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        }
                                        break;
                                    case ImageViewTransitionDirection.LeftToRight:
                                        if (DeltaX < -Min)
                                        {
                                            Iw.Previous(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        } if (DeltaX > Min)
                                        {
                                            Iw.Next(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        }
                                        break;
                                    case ImageViewTransitionDirection.BottomToTop:
                                        if (DeltaY < -Min)
                                        {
                                            Iw.Next(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        } if (DeltaY > Min)
                                        {
                                            Iw.Previous(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        }
                                        break;
                                    case ImageViewTransitionDirection.TopToBottom:
                                        if (DeltaY < -Min)
                                        {
                                            Iw.Previous(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        } if (DeltaY > Min)
                                        {
                                            Iw.Next(CurrentOver.Sprite.ScriptId);
                                            Ran = true;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                if (DeltaX < -Min)
                                {
                                    Iw.Next(CurrentOver.Sprite.ScriptId);
                                    Ran = true;
                                } if (DeltaX > Min)
                                {
                                    Iw.Previous(CurrentOver.Sprite.ScriptId);
                                    Ran = true;
                                }
                            }
                        }
                        // A release that did not step the viewer runs the click script with the
                        // image for this sprite, numbered from 1 like OnChange.
                        if (!Ran)
                        {
                            if (!string.IsNullOrEmpty(Iw.OnClick))
                            {
                                ImageViewerState State = Iw.GetIdDetails(CurrentOver.Sprite);
                                if (State.CurrentImage < Iw.ImageList.Count)
                                {
                                    RunScript(MyMovie.Library.GetName(Iw) + "_OnClick", Iw.OnClick, State.CurrentImage + 1, Iw.ImageList[State.CurrentImage].Name);
                                }
                                else
                                {
                                    RunScript(MyMovie.Library.GetName(Iw) + "_OnClick", Iw.OnClick, 0, null);
                                }
                            }
                        }
                    }
					else if(Item is BitmapItem)
					{
						OnBitmap = true;
					}
				}
			}    
			else
			{
				OnBitmap = true;
			}
			// On bitmaps or empty space, the movie gets its release script in release mode, where
			// its click ran at press, or its click script otherwise.
			if(OnBitmap)
			{
				if(MyMovie.UseRelease)
				{
					if(!string.IsNullOrEmpty(MyMovie.OnRelease))
					{
						RunScript("Movie_OnRelease", MyMovie.OnRelease, e.X, e.Y, e.Button);
					}
				}
				else if(!string.IsNullOrEmpty(MyMovie.OnClick))
				{
					RunScript("Movie_OnClick", MyMovie.OnClick, e.X, e.Y, e.Button);
				}
			}
			base.OnMouseUp(e);
		}
		
		/// <summary>
		/// Only while the loop runs and the movie plays is the frame checked against its end before
		/// drawing. A clip stops once the frame reaches EndFrame, and a clip loop restarts from
		/// StartFrame. Otherwise, going strictly past the scene's last time moves to the next scene
		/// at frame 0. On the last scene the movie loops the same way, or stops and runs the end
		/// function when an end script is set.
		/// </summary>
		public override void OnRender(RenderEvent e)
		{
			if(!ExitLoop)
			{
				if(MyMovieScript.Playing)
				{
					if(MyMovieScript.InClip)
					{
						if(MyMovieScript.Frame >= MyMovieScript.EndFrame)
						{
							Stop();
						}	
					}
					else if(MyMovieScript.InClipLoop)
					{
						if(MyMovieScript.Frame >= MyMovieScript.EndFrame)
						{
							MyMovieScript.PlayLoop(MyMovieScript.StartFrame, MyMovieScript.EndFrame);
						}
					}
					else
					{
						if(MyMovieScript.Frame > MyMovie.CurrentScene.LastTime)
						{
							if(MyMovie.CurrentScene != MyMovie[MyMovie.SceneCount - 1])
							{
								MyMovieScript.Frame = 0;
								MyMovieScript.SceneNext();
							}
							else
							{
								if(MyMovie.Loop)
								{
									MyMovieScript.Frame = 0;
									MyMovieScript.SceneNext();
								}
								else if(!string.IsNullOrEmpty(MyMovie.OnEnd))
								{
									Stop();
									if(MyEndFunction != null)
									{
										MyEngine.RunFunction(MyEndFunction, null, null);
									}
								}
								else
								{
									Stop();
								}
							}
						}
					}
				}
			}
			// Draws the movie at the current frame over the whole control, passing the hosted
			// controls.
			MyMovie.Render(e.Graphics, new Rectangle(0, 0, Size.Width, Size.Height), MyMovieScript.Frame, MyControlItems, false, false, false, null);
			// Sounds and frame scripts fire once per whole frame, when the truncated frame differs
			// from the last one handled: going from 6.8 to 7.3 fires frame 7 once. The lookup key
			// joins the current scene index and that frame, matching the keys built in the Movie
			// setter.
			int NewFrame = (int)MyMovieScript.Frame;
			if(NewFrame != MyLastPlaySounds)
			{				
				MyLastPlaySounds = NewFrame;
				MyMovieScript.PlayFrameSounds(NewFrame);
				if(MyEngine != null)
				{				
                    string Temp = MyMovieScript.CurrentSceneIndex + "_" + NewFrame;
                    if (MyFrameFunctions.ContainsKey(Temp) && MyFrameFunctions[Temp] != null)
					{
                        MyEngine.RunFunction(MyFrameFunctions[Temp], null, null);
					}			
				}
			}
			// Timeline sounds are handled on every render for each animated item that is a
			// Timeline.
			for(int i = 0; i < MyAnimatedItems.Count; i++)
			{
				if(MyAnimatedItems[i] is DalraNia.Animation.Timeline)
				{
					MyMovieScript.PlayTimelineSounds((Timeline)MyAnimatedItems[i]);
				}
			}			
			// Errors are painted over the movie before the base render.
			DrawError(e.Graphics);
			base.OnRender(e);
		}	
	}
}
