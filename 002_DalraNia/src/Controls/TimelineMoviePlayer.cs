/*
 * Plays a timeline movie inside a render control. Assigning Movie builds a hosted control for each
 * eligible sprite and gathers the animated library items. Start launches a loop that keeps
 * invalidating the control and advances a fractional frame counter at 12 frames per wall-clock
 * second. Each render wraps or stops at the end of the current scene, paints the background and
 * the movie at the current frame, and plays that frame's sounds whenever the whole-number frame
 * changes. Mouse handlers hit-test through the movie to drive hover state, cursors, tooltips,
 * button press and toggle state, and swiping in image viewers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using DalraNia.Animation;
using DalraNia.AudioVideo;

namespace DalraNia.Controls {
    internal class TimelineMoviePlayer : RenderControl {
        #region Properties

        /// <summary>
        /// Sound players keyed by string, filled by the current scene's PlaySounds. ClearSounds
        /// stops and disposes every one before emptying the dictionary.
        /// </summary>
        private Dictionary<string, AudioPlayer> MySounds = new Dictionary<string, AudioPlayer>();
        /// <summary>
        /// Maps each eligible sprite to the hosted control created for it. It is keyed by sprite,
        /// so two sprites using the same library item get separate controls. The map is passed to
        /// the movie's Render call.
        /// </summary>
        private Dictionary<Sprite, IControl> MyControlItems = new Dictionary<Sprite, IControl>();
        /// <summary>
        /// Distinct animated library items referenced by any sprite. The loop advances each one by
        /// the elapsed time, measured in frames.
        /// </summary>
        private List<IAnimatedObject> MyAnimatedItems = new List<IAnimatedObject>();

        /// <summary>
        /// Raised with the new play state. It fires both from the play and stop calls and when the
        /// loop starts or ends through ExitLoop.
        /// </summary>
        public event VBoolean OnPlayingChanged;

        /// <summary>
        /// Raised with the whole-number current frame and the current scene's LastTime. Listeners
        /// get (0, 0) when the movie is cleared.
        /// </summary>
        public event VIntInt OnPositionChanged;

        private TimelineData MyMovie;
        private DateTime LastTime = DateTime.Now;
        /// <summary>
        /// Fractional frame position. The loop adds elapsed seconds times 12, and renders, sounds
        /// and events use its truncated value.
        /// </summary>
        private double Frame;
        private bool Playing;
        /// <summary>
        /// True while no playback loop is running. Start and Loop begin a loop only when it is
        /// true.
        /// </summary>
        private bool MyExitLoop = true;
        /// <summary>
        /// Last whole frame whose sounds were played. A value of -1 means none yet, so the next
        /// render plays the sounds of the frame it shows, including frame 0.
        /// </summary>
        private int MyLastPlaySounds = -1;
        private RenderControl MyHolder;
        #endregion

        public TimelineMoviePlayer(RenderControl NewHolder) {
            MyHolder = NewHolder;
            IsSolid = true;
            ClipBounds = true;
        }

        /// <summary>
        /// Loads into the movie object that is already assigned, so a movie must be set first.
        /// Reassigning it through Movie then reruns the setter, which rebuilds hosted controls and
        /// animated items for the loaded content.
        /// </summary>
        public void Load(string NewFilename) {
            MyMovie.Load(this, NewFilename);
            Movie = MyMovie;
        }
        public void SetScene(Scene NewScene) {
            MyMovie.MoveToTime(0, NewScene);
        }
        public bool IsPlaying {
            get {
                return Playing;
            }
        }
        public TimelineData Movie {
            get {
                return MyMovie;
            }
            // Resets the cursor, reports the new range and rebuilds all per-movie state.
            // ClearControlItems runs after MyMovie is replaced, so the sprite states it nulls
            // belong to the new movie, while the animated items it resets are still those of the
            // previous one until AddAnimatedItems replaces them.
            set {
                MyMovie = value;
                Cursor = RenderCursor.Default;
                if (OnPositionChanged != null) {
                    if (MyMovie == null) {
                        OnPositionChanged(0, 0);
                    }
                    else {
                        // Position starts at 0, and the range ends at the current scene's
                        // LastTime.
                        OnPositionChanged(0, MyMovie.CurrentScene.LastTime);
                    }
                }
                AddControlItems();
                AddAnimatedItems();
            }
        }
        /// <summary>
        /// Rebuilds MyAnimatedItems in two passes over every sprite of every scene and layer. The
        /// first pass adds each animated library item once and resets it. The second calls AddState
        /// once per referencing sprite, so an item used by three sprites receives three states, all
        /// added after every item has been reset.
        /// </summary>
        private void AddAnimatedItems() {
            MyAnimatedItems.Clear();
            if(MyMovie != null){
                Sprite MySprite;
                ILibraryItem LibItem;
                // Used as a set of items already added; only the keys matter.
                Dictionary<ILibraryItem, bool> SpriteLocations = new Dictionary<ILibraryItem, bool>();
                for(int SceneIndex=0;SceneIndex<MyMovie.SceneCount;SceneIndex++){
                    for(int LayerIndex=0;LayerIndex<MyMovie[SceneIndex].LayerCount;LayerIndex++){
                        for (int SpriteIndex = 0; SpriteIndex < MyMovie[SceneIndex][LayerIndex].Count; SpriteIndex++) {
                            MySprite = MyMovie[SceneIndex][LayerIndex][SpriteIndex];
                            if (MyMovie.Library.Contains(MySprite.ItemName)) {
                                LibItem = MyMovie.Library[MySprite.ItemName];
                                if (!SpriteLocations.ContainsKey(LibItem)) {
                                    if (LibItem is IAnimatedObject) {
                                        MyAnimatedItems.Add((IAnimatedObject)LibItem);
                                        ((IAnimatedObject)LibItem).Reset();
                                        SpriteLocations.Add(LibItem, true);
                                    }
                                }
                            }
                        }
                    }
                }
                for (int SceneIndex = 0; SceneIndex < MyMovie.SceneCount; SceneIndex++) {
                    for (int LayerIndex = 0; LayerIndex < MyMovie[SceneIndex].LayerCount; LayerIndex++) {
                        for (int SpriteIndex = 0; SpriteIndex < MyMovie[SceneIndex][LayerIndex].Count; SpriteIndex++) {
                            MySprite = MyMovie[SceneIndex][LayerIndex][SpriteIndex];
                            if (MyMovie.Library.Contains(MySprite.ItemName)) {
                                LibItem = MyMovie.Library[MySprite.ItemName];
                                if (LibItem is IAnimatedObject) {
                                    ((IAnimatedObject)LibItem).AddState(MySprite);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Advances every collected animated item by the same amount, given in frames (seconds
        /// times 12) by the loop.
        /// </summary>
        private void UpdateAnimatedObjects(double TimeChange) {
            for (int Looper = 0; Looper < MyAnimatedItems.Count; Looper++) {
                MyAnimatedItems[Looper].Update(TimeChange);
            }
        }

        /// <summary>
        /// Clears Toggle and Pressed on every sprite in every scene and layer. Does nothing when no
        /// movie is set.
        /// </summary>
        public void UnToggle() {
            if(MyMovie != null){
                for (int Scene = 0; Scene < MyMovie.SceneCount; Scene++) {
                    for (int Layer = 0; Layer < MyMovie[Scene].LayerCount; Layer++) {
                        for (int Looper = 0; Looper < MyMovie[Scene][Layer].Count; Looper++) {
                            MyMovie[Scene][Layer][Looper].Toggle = false;
                            MyMovie[Scene][Layer][Looper].Pressed = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Discards the previous hosted controls, then creates one viewer per eligible sprite,
        /// keeping it hidden and mapped to that sprite. A sprite qualifies only when its ItemName
        /// is non-empty, names a library item, passes InUse, has a Count above zero, and its item
        /// type is not one of the five excluded types. Types matched by no branch get no control.
        /// </summary>
        private void AddControlItems() {
            ClearControlItems();
            if(MyMovie != null){
                Sprite MySprite;
                ILibraryItem LibItem;
                YouTubePlayer NewYouTube = null;
                YouTube YouTube;
                VimeoPlayer NewVimeo = null;
                Vimeo Vimeo;
                PageViewer NewPage = null;
                TextBoxViewer NewTextBox = null;
                InputTextViewer NewInputText = null;
                InputCheckboxViewer NewInputCheckbox = null;
                InputHiddenViewer NewInputHidden = null;
                VideoViewer NewVideo = null;
                Video Video;
                Page Page;
                for (int SceneIndex = 0; SceneIndex < MyMovie.SceneCount; SceneIndex++) {
                    for (int LayerIndex = 0; LayerIndex < MyMovie[SceneIndex].LayerCount; LayerIndex++) {
                        // Sprites in each layer are visited from last to first, so their controls
                        // are added to Controls in reverse sprite order.
                        for (int SpriteIndex = MyMovie[SceneIndex][LayerIndex].Count - 1; SpriteIndex >= 0; SpriteIndex--) {
                            MySprite = MyMovie[SceneIndex][LayerIndex][SpriteIndex];
                            if (!string.IsNullOrEmpty(MySprite.ItemName)) {
                                if (MyMovie.Library.Contains(MySprite.ItemName)) {
                                    if (MyMovie.InUse(MySprite.ItemName, true)) {
                                        if (MySprite.Count > 0) {
                                            LibItem = MyMovie.Library[MySprite.ItemName];
                                            // Excludes image viewers, HTML, image sequences, image
                                            // grids and toggle buttons. Only the types handled by
                                            // the branches below get a hosted control.
                                            if (LibItem.Type != LibraryItemTypes.ImageViewer)
                                                if (LibItem.Type != LibraryItemTypes.HTML)
                                                    if (LibItem.Type != LibraryItemTypes.ImageSequence)
                                                        if (LibItem.Type != LibraryItemTypes.ImageGrid)
                                                            if (LibItem.Type != LibraryItemTypes.ToggleButton) {
                                                                if (LibItem.Type == LibraryItemTypes.TextBox) {
                                                                    TextBox T = (TextBox)LibItem;
                                                                    NewTextBox = new TextBoxViewer((string)T.Value, T.Scroll, T.ScaleFontSize, T.AllowWrap);
                                                                    NewTextBox.ScriptId = MySprite.ScriptId;
                                                                    NewTextBox.WebFont = ((TextBox)LibItem).Font;
                                                                    NewTextBox.ForeColor = ((TextBox)LibItem).Color;
                                                                    // New viewers start hidden. HideControls can hide
                                                                    // them again later, and the sprite map is passed to
                                                                    // the movie's Render.
                                                                    base.Controls.Add(NewTextBox);
                                                                    NewTextBox.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewTextBox);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.InputText || LibItem.Type == LibraryItemTypes.InputSelect || LibItem.Type == LibraryItemTypes.InputMultilineText || LibItem.Type == LibraryItemTypes.InputPassword) {
                                                                    InputText I = (InputText)LibItem;
                                                                    NewInputText = new InputTextViewer(I);
                                                                    NewInputText.ScriptId = MySprite.ScriptId;
                                                                    base.Controls.Add(NewInputText);
                                                                    NewInputText.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewInputText);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.InputCheckbox || LibItem.Type == LibraryItemTypes.InputOption) {
                                                                    InputCheckbox I = (InputCheckbox)LibItem;
                                                                    NewInputCheckbox = new InputCheckboxViewer(I, SceneIndex);
                                                                    NewInputCheckbox.ScriptId = MySprite.ScriptId;
                                                                    base.Controls.Add(NewInputCheckbox);
                                                                    NewInputCheckbox.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewInputCheckbox);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.InputHidden) {
                                                                    // Hidden inputs are mapped to their sprite but never
                                                                    // added to Controls, unlike the other viewers.
                                                                    InputHidden H = (InputHidden)LibItem;
                                                                    NewInputHidden = new InputHiddenViewer(H);
                                                                    NewInputHidden.ScriptId = MySprite.ScriptId;
                                                                    MyControlItems.Add(MySprite, NewInputHidden);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.YouTube) {
                                                                    YouTube = (YouTube)LibItem;
                                                                    NewYouTube = new YouTubePlayer();
                                                                    // Fixed starting bounds, the same for the YouTube,
                                                                    // video, Vimeo and page viewers.
                                                                    NewYouTube.Bounds = new Rectangle(10, 10, 200, 200);
                                                                    NewYouTube.ScriptId = MySprite.ScriptId;
                                                                    if (!string.IsNullOrEmpty(YouTube.VideoId)) {
                                                                        NewYouTube.Open(YouTube.VideoId, YouTube.Loop, YouTube.AutoPlay, YouTube.ShowControls);
                                                                    }
                                                                    base.Controls.Add(NewYouTube);
                                                                    NewYouTube.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewYouTube);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.Video) {
                                                                    Video = (Video)LibItem;
                                                                    NewVideo = new VideoViewer();
                                                                    NewVideo.Bounds = new Rectangle(10, 10, 200, 200);
                                                                    NewVideo.ScriptId = MySprite.ScriptId;
                                                                    NewVideo.PreviewImageScale = Video.PreviewImageScale;
                                                                    // The preview image is set only when the named
                                                                    // library entry is a BitmapItem; that entry's Value
                                                                    // is used as the image.
                                                                    if (!string.IsNullOrEmpty(Video.PreviewImage) && MyMovie.Library[Video.PreviewImage] is BitmapItem) {
                                                                        NewVideo.PreviewImage = (RenderImage)MyMovie.Library[Video.PreviewImage].Value;
                                                                    }
                                                                    if (!string.IsNullOrEmpty(Video.MP4Url)) {
                                                                        // Opening is skipped when the MP4 URL is empty,
                                                                        // which leaves the viewer created but unopened.
                                                                        NewVideo.Open(Video.MP4Url, Video.Loop, Video.AutoPlay, false);
                                                                    }
                                                                    base.Controls.Add(NewVideo);
                                                                    NewVideo.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewVideo);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.Vimeo) {
                                                                    Vimeo = (Vimeo)LibItem;
                                                                    NewVimeo = new VimeoPlayer();
                                                                    NewVimeo.Bounds = new Rectangle(10, 10, 200, 200);
                                                                    NewVimeo.ScriptId = MySprite.ScriptId;
                                                                    if (!string.IsNullOrEmpty(Vimeo.VideoId)) {
                                                                        NewVimeo.Open(Vimeo.VideoId, Vimeo.Loop, Vimeo.AutoPlay);
                                                                    }
                                                                    base.Controls.Add(NewVimeo);
                                                                    NewVimeo.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewVimeo);
                                                                }
                                                                else if (LibItem.Type == LibraryItemTypes.Page) {
                                                                    Page = (Page)LibItem;
                                                                    // The page viewer is constructed with the movie's
                                                                    // filename.
                                                                    NewPage = new PageViewer(MyMovie.Filename);
                                                                    NewPage.Bounds = new Rectangle(10, 10, 200, 200);
                                                                    NewPage.ScriptId = MySprite.ScriptId;
                                                                    NewPage.ShowScrollbars = Page.ShowScrollbars;
                                                                    if (!string.IsNullOrEmpty(Page.Url)) {
                                                                        NewPage.Open(Page.Url, Page.ShowScrollbars);
                                                                    }
                                                                    base.Controls.Add(NewPage);
                                                                    NewPage.Visible = false;
                                                                    MyControlItems.Add(MySprite, NewPage);
                                                                }
                                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stops and then disposes each sound player, and empties the dictionary, so the next
        /// PlaySounds call starts with no players.
        /// </summary>
        public void ClearSounds() {
            foreach (KeyValuePair<string, AudioPlayer> Item in MySounds) {
                Item.Value.Stop();
                Item.Value.Dispose();
            }
            MySounds.Clear();
        }
        /// <summary>
        /// Resets everything built from the current movie. It removes child controls, disposes
        /// every mapped control, clears sounds and nulls each sprite's State. It also resets the
        /// sound frame marker and the animated items, and clears the temporary image cache. The
        /// animated list itself is kept; AddAnimatedItems clears it.
        /// </summary>
        public void ClearControlItems() {
            // Child controls are removed before the mapped ones are disposed. Hidden inputs exist
            // only in the map and are disposed there.
            Controls.Clear();
            foreach (IControl Item in MyControlItems.Values) {
                Item.Dispose();
            }
            MyControlItems.Clear();
            ClearSounds();
            Sprite MySprite;
            if (MyMovie != null) {
                for (int SceneIndex = 0; SceneIndex < MyMovie.SceneCount; SceneIndex++) {
                    for (int LayerIndex = 0; LayerIndex < MyMovie[SceneIndex].LayerCount; LayerIndex++) {
                        for (int SpriteIndex = 0; SpriteIndex < MyMovie[SceneIndex][LayerIndex].Count; SpriteIndex++) {
                            MySprite = MyMovie[SceneIndex][LayerIndex][SpriteIndex];
                            MySprite.State = null;
                        }
                    }
                }
            }
            // Back to -1, so the next render replays the sounds of whatever frame it shows.
            MyLastPlaySounds = -1;
            for (int i = 0; i < MyAnimatedItems.Count; i++) {
                MyAnimatedItems[i].Reset();
            }
            ImageCache.ClearTemp();
        }

        /// <summary>
        /// Setting a different value raises OnPlayingChanged with the opposite value: false means a
        /// loop is running, so listeners see true. Assigning the same value again raises nothing.
        /// </summary>
        private bool ExitLoop{
            get {
                return MyExitLoop;
            }
            set {
                if (MyExitLoop != value) {
                    MyExitLoop = value;
                    if (OnPlayingChanged != null) {
                        OnPlayingChanged(!value);
                    }
                }
            }
        }
        /// <summary>
        /// Where the main loop related to playing the movie starts.
        /// </summary>
        public void Start() {
            // Starts only when no loop is running, so repeated calls during playback are ignored.
            if (ExitLoop) {
                // The starting frame comes from LocalChange.Get(MyMovie).Time, not from the
                // current Frame.
                Frame = LocalChange.Get(MyMovie).Time;
                if (OnPositionChanged != null) {
                    OnPositionChanged((int)Frame, MyMovie.CurrentScene.LastTime);
                }
                Playing = true;
                if (OnPlayingChanged != null) {
                    OnPlayingChanged(Playing);
                }
                SystemInformation.DoEvents();
                // TStart is handed to SafeThread.Start; TStart then moves the loop onto the
                // control's thread when needed.
                SafeThread.Start(TStart);
            }
        }
        /// <summary>
        /// Runs Loop on the control's thread. When called from another thread it uses Invoke, which
        /// blocks until the loop ends. If the Invoke throws, ExitLoop is set to true, which reports
        /// playing as false to listeners.
        /// </summary>
        private void TStart() {
            if (InvokeRequired) {
                try {
                    Invoke(new VEmpty(Loop));
                }
                catch {
                    ExitLoop = true;
                }
            }
            else {
                Loop();
            }
        }
        /// <summary>
        /// Render loop on the control's thread. Each pass invalidates, pumps pending events so
        /// input and painting run between passes, and measures wall-clock time since the last pass
        /// in frames. It advances Frame only while Playing, but animated items advance even while
        /// paused. The loop ends after the pass in which ExitLoop becomes true.
        /// </summary>
        private void Loop() {
            if (ExitLoop) {
                // Resetting LastTime first keeps time since construction or since a previous loop
                // out of the first step.
                LastTime = DateTime.Now;
                ExitLoop = false;
                do {
                    Invalidate();
                    SystemInformation.DoEvents();
                    DateTime ThisTime = DateTime.Now;
                    const double FPS = 12.0d;
                    // Elapsed seconds times 12 gives frames. For example, 0.25 s between passes
                    // gives 3.0 frames and 0.1 s gives 1.2, so Frame keeps the fractional part.
                    double RenderTime = (ThisTime - LastTime).TotalSeconds * FPS;
                    if (Playing) {
                        Frame += RenderTime;
                        if (OnPositionChanged != null) {
                            OnPositionChanged((int)Frame, MyMovie.CurrentScene.LastTime);
                        }
                    }
                    LastTime = ThisTime;
                    // Called whether or not Playing is true, so animated items keep moving while
                    // the timeline is paused.
                    UpdateAnimatedObjects(RenderTime);
                } while (!ExitLoop);
            }
        }
        /// <summary>
        /// Hides every mapped control, including hidden inputs.
        /// </summary>
        public void HideControls() {
            foreach (IControl Item in MyControlItems.Values) {
                Item.Visible = false;
            }
        }
        /// <summary>
        /// Truncates the target to a whole frame (12.7 becomes 12) and sets Playing. Frame advances
        /// only while the loop started by Start is running.
        /// </summary>
        public void GotoAndPlay(double Value) {
            Frame = (int)Value;
            if (OnPositionChanged != null) {
                OnPositionChanged((int)Frame, MyMovie.CurrentScene.LastTime);
            }
            Playing = true;
            if (OnPlayingChanged != null) {
                OnPlayingChanged(Playing);
            }
        }
        /// <summary>
        /// Uses the same truncation as GotoAndPlay but leaves playback paused on that frame. If the
        /// loop is running, it keeps rendering and updating animated items.
        /// </summary>
        public void GotoAndStop(double Value) {
            Frame = (int)Value;
            if (OnPositionChanged != null) {
                OnPositionChanged((int)Frame, MyMovie.CurrentScene.LastTime);
            }
            Playing = false;
            if (OnPlayingChanged != null) {
                OnPlayingChanged(Playing);
            }
        }
        /// <summary>
        /// Clears Playing only; the render loop keeps running until StopLoop.
        /// </summary>
        public void Stop() {
            Playing = false;
            if (OnPlayingChanged != null) {
                OnPlayingChanged(Playing);
            }
        }
        /// <summary>
        /// Makes the loop exit after its current pass and raises OnPlayingChanged(false) if a loop
        /// was running. Playing is left unchanged.
        /// </summary>
        public void StopLoop() {
            ExitLoop = true;
        }
        public override void Dispose() {
            Tools.WriteLine("Dispose Timeline Movie Player");
            base.Dispose();
        }
        public void Pause() {
            Playing = false;
            if (OnPlayingChanged != null) {
                OnPlayingChanged(Playing);
            }
        }
        /// <summary>
        /// Rewinds only when playback is paused, the movie does not loop and the scene end has been
        /// reached. For example, with LastTime 100 and Frame 100.4 it restarts from 0. Otherwise
        /// the frame is kept and playback continues from it.
        /// </summary>
        public void Resume() {
            if (Playing || MyMovie.Loop) {
            }
            else {
                if (Frame >= MyMovie.CurrentScene.LastTime) {
                    Frame = 0.0d;
                }
            }
            Playing = true;
            if (OnPlayingChanged != null) {
                OnPlayingChanged(Playing);
            }
        }

        #region Tooltips

        private SafeTimer MyTipTimer;
        private string MyTooltip;
        /// <summary>
        /// Stores the text and arms a timer whose first tick comes 300 ms later. If the timer
        /// already exists, the call restarts that delay, so the count runs from the latest call.
        /// </summary>
        private void StartTooltip(string Tooltip) {
            MyTooltip = Tooltip;
            if (MyTipTimer == null) {
                MyTipTimer = new SafeTimer(OnTimerTick, 300, 300);
            }
            else {
                ResetTooltip();
            }
        }
        private void ResetTooltip() {
            if (MyTipTimer != null) {
                try {
                    MyTipTimer.Change(300, 300);
                }
                catch {
                    // If rescheduling throws, the timer reference is dropped, so the next
                    // StartTooltip creates a new timer.
                    MyTipTimer = null;
                }
            }
        }
        /// <summary>
        /// Cancels any pending tip and hides a tip the owning form is already showing.
        /// </summary>
        private void StopTooltip() {
            if (MyTipTimer != null) {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            RenderForm MyForm = FindForm();
            if (MyForm != null) {
                MyForm.HideTip();
            }
        }
        /// <summary>
        /// Timer callback. The timer is disposed on its first tick, so each arming shows at most
        /// one tip. The tip is shown only when the form exists, is not disposed, is visible and is
        /// the active form. The work is marshalled to the control's thread when needed, and an
        /// Invoke failure is ignored.
        /// </summary>
        private void OnTimerTick(object State) {
            if (MyTipTimer != null) {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            RenderForm MyForm = FindForm();
            if (MyForm != null && !MyForm.IsDisposed && MyForm.Visible && System.Windows.Forms.Form.ActiveForm == MyForm) {
                if (InvokeRequired) {
                    try {
                        Invoke(new VEmpty(TSOnTimerTick));
                    }
                    catch {
                    }
                }
                else {
                    TSOnTimerTick();
                }
            }
        }
        /// <summary>
        /// Shows the stored text when it is non-empty.
        /// </summary>
        private void TSOnTimerTick() {
            if (!string.IsNullOrEmpty(MyTooltip)) {
                RenderForm MyForm = FindForm();
                if (MyForm != null) {
                    MyForm.ShowTip(new LangText(MyTooltip));
                }
            }
        }
        #endregion
        /// <summary>
        /// Unless a press is in progress, replays a move at (-1, -1). This runs the hover logic for
        /// a point outside the control, which can clear Over, the cursor and the tooltip.
        /// </summary>
        public override void OnMouseLeave() {
            if (!Grabbed) {
                OnMouseMove(new RenderMouseEvent(-1, -1, MouseButtons.None, 0));
            }
            base.OnMouseLeave();
        }
        /// <summary>
        /// Pointer position at mouse down; OnMouseUp measures the swipe distance from it.
        /// </summary>
        private Point MyStartGrab = new Point();
        /// <summary>
        /// True between a mouse down on a button, link or swipeable image viewer and the mouse up
        /// that releases it. While it is true, hover tracking is skipped.
        /// </summary>
        private bool Grabbed;
        /// <summary>
        /// Hit result from the last hover change; mouse down and mouse up act on its sprite.
        /// </summary>
        private DalraNia.Animation.GrabDetails CurrentOver;
        /// <summary>
        /// Handles the mouse move event.
        /// </summary>
        public override void OnMouseMove(RenderMouseEvent e) {
            // The movie hit-tests the point. When the result differs from CurrentOver, the new
            // sprite may gain Over and a tooltip, the cursor is chosen, and the old sprite loses
            // Over. A redraw is requested only when an Over flag changes.
            bool RenderAgain = false;
            if (!Grabbed) {
                GrabDetails NewItem = MyMovie.OnMouseMove(false, null, e.X, e.Y);
                // When the hit result matches the previous one, only the tooltip is stopped, in
                // the else branch below.
                if (NewItem != CurrentOver) {
                    Sprite OldItem = null;
                    if (CurrentOver != null) {
                        OldItem = CurrentOver.Sprite;
                    }
                    ILibraryItem T = null;
                    if (NewItem == null) {
                        StopTooltip();
                    }
                    if (NewItem != null) {
                        // Over and the tooltip change only when the pointer reaches a different
                        // sprite. A button or link sets Over only if UseMouseOver is on, and
                        // starts its tooltip only if the text is non-empty.
                        if (NewItem.Sprite != OldItem) {
                            if (NewItem.Sprite == null) {
                                T = null;
                            }
                            else {
                                T = MyMovie.Library[NewItem.Sprite.ItemName];
                            }
                            if (T != null) {
                                if (T is DalraNia.Animation.Button) {
                                    Button Button = (Button)T;
                                    if (Button.UseMouseOver) {
                                        NewItem.Sprite.Over = true;
                                        RenderAgain = true;
                                    }
                                    if (!string.IsNullOrEmpty(Button.Tooltip)) {
                                        StartTooltip(Button.Tooltip);
                                    }
                                    else {
                                        StopTooltip();
                                    }
                                }
                                else if (T is DalraNia.Animation.Link) {
                                    Link Link = (Link)T;
                                    if (Link.UseMouseOver) {
                                        NewItem.Sprite.Over = true;
                                        RenderAgain = true;
                                    }
                                    if (!string.IsNullOrEmpty(Link.Tooltip)) {
                                        StartTooltip(Link.Tooltip);
                                    }
                                    else {
                                        StopTooltip();
                                    }
                                }
                                else {
                                    StopTooltip();
                                }
                            }
                        }
                    }
                    if (NewItem == null) {
                        Cursor = RenderCursor.Default;
                    }
                    else {
                        if (NewItem.Sprite == null) {
                            T = null;
                        }
                        else {
                            T = MyMovie.Library[NewItem.Sprite.ItemName];
                        }
                        if (T != null) {
                            // A hand cursor marks clickable items: buttons, toggle buttons, links,
                            // and image viewers that have an OnClick value or allow swiping.
                            // Anything else, or no item, gets the default cursor.
                            if (T.Type == LibraryItemTypes.Button || T.Type == LibraryItemTypes.ToggleButton || T.Type == LibraryItemTypes.Link || (T.Type == LibraryItemTypes.ImageViewer && (!string.IsNullOrEmpty((string)((ImageViewer)T).OnClick) || ((ImageViewer)T).AllowSwipe))) {
                                Cursor = RenderCursor.Hand;
                            }
                            else {
                                Cursor = RenderCursor.Default;
                            }
                        }
                        else {
                            Cursor = RenderCursor.Default;
                        }
                    }
                    // The previous sprite loses Over when the pointer left it for empty space or
                    // for another sprite. A redraw is requested only if Over was actually set.
                    if (OldItem != null) {
                        if (NewItem == null || NewItem.Sprite != OldItem) {
                            T = MyMovie.Library[OldItem.ItemName];
                            if (OldItem.Over) {
                                OldItem.Over = false;
                                RenderAgain = true;
                            }
                        }
                    }
                    CurrentOver = NewItem;
                }
                else {
                    StopTooltip();
                }
            }
            else {
                StopTooltip();
            }
            if (RenderAgain) {
                Invalidate();
            }
        }
        /// <summary>
        /// Handles the mouse down event.
        /// </summary>
        public override void OnMouseDown(RenderMouseEvent e) {
            // Records the start point for any hovered item. Buttons and links become pressed and
            // grabbed, with a redraw. A swipeable image viewer is only grabbed, and other items
            // are left alone.
            if (CurrentOver != null) {
                ILibraryItem Item = MyMovie.Library[CurrentOver.Sprite.ItemName];
                MyStartGrab = new Point(e.X, e.Y);
                if (Item != null) {
                    if (Item is DalraNia.Animation.Button) {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;
                        Invalidate();
                    }
                    else if (Item is DalraNia.Animation.Link) {
                        Grabbed = true;
                        CurrentOver.Sprite.Pressed = true;
                        Invalidate();
                    }
                    else if (Item is DalraNia.Animation.ImageViewer) {
                        ImageViewer ImageViewer = (ImageViewer)Item;
                        if (ImageViewer.AllowSwipe) {
                            Grabbed = true;
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        public override void OnMouseUp(RenderMouseEvent e) {
            // Releases the grab for buttons, links and image viewers and applies the result. Other
            // items only pass the event on to the base handler.
            if (CurrentOver != null) {
                ILibraryItem Item = MyMovie.Library[CurrentOver.Sprite.ItemName];
                if (Item != null) {
                    if (Item is DalraNia.Animation.Button) {
                        DalraNia.Animation.Button Button = (DalraNia.Animation.Button)Item;
                        // For toggle buttons, the first release latches Toggle, while Pressed
                        // stays true from mouse down. A release on an already latched sprite
                        // unlatches it only when UseRelease is set; otherwise it stays latched.
                        if (Button.Toggle) {
                            if (CurrentOver.Sprite.Toggle) {
                                if (Button.UseRelease) {
                                    CurrentOver.Sprite.Toggle = false;
                                    CurrentOver.Sprite.Pressed = false;
                                }
                            }
                            else {
                                CurrentOver.Sprite.Toggle = true;
                            }
                        }
                        else {
                            // For plain buttons, Pressed is cleared on release, and UseRelease
                            // also clears Toggle.
                            CurrentOver.Sprite.Pressed = false;
                            if (Button.UseRelease) {
                                CurrentOver.Sprite.Toggle = false;
                                CurrentOver.Sprite.Pressed = false;
                            }
                        }
                        Grabbed = false;
                        Invalidate();
                    }
                    else if (Item is DalraNia.Animation.Link) {
                        CurrentOver.Sprite.Pressed = false;
                        Grabbed = false;
                        Invalidate();
                    }
                    else if (Item is DalraNia.Animation.ImageViewer) {
                        Grabbed = false;
                        ImageViewer ImageViewer = (ImageViewer)Item;
                        if(ImageViewer.AllowSwipe){
                            // Swipe vector in pixels, from the mouse-down point to the release
                            // point.
                            int MoveX = e.X - MyStartGrab.X;
                            int MoveY = e.Y - MyStartGrab.Y;
                            // Movement must exceed 20 pixels; exactly 20 does nothing. For
                            // example, with RightToLeft, down at x 100 and up at x 70 gives MoveX
                            // -30, which is below -20, so Next is called with the sprite's
                            // ScriptId.
                            int Dif = 20;
                            if (ImageViewer.HasDirection) {
                                switch (ImageViewer.TransitionDirection) {
                                    case ImageViewTransitionDirection.RightToLeft:
                                        if (MoveX < -Dif) {
                                            ImageViewer.Next(CurrentOver.Sprite.ScriptId);
                                        }
                                        if (MoveX > Dif) {
                                            ImageViewer.Previous(CurrentOver.Sprite.ScriptId);
                                        }
                                        break;
                                    case ImageViewTransitionDirection.LeftToRight:
                                        if (MoveX < -Dif) {
                                            ImageViewer.Previous(CurrentOver.Sprite.ScriptId);
                                        }
                                        if (MoveX > Dif) {
                                            ImageViewer.Next(CurrentOver.Sprite.ScriptId);
                                        }
                                        break;
                                    case ImageViewTransitionDirection.BottomToTop:
                                        if (MoveY < -Dif) {
                                            ImageViewer.Next(CurrentOver.Sprite.ScriptId);
                                        }
                                        if (MoveY > Dif) {
                                            ImageViewer.Previous(CurrentOver.Sprite.ScriptId);
                                        }
                                        break;
                                    case ImageViewTransitionDirection.TopToBottom:
                                        if (MoveY < -Dif) {
                                            ImageViewer.Previous(CurrentOver.Sprite.ScriptId);
                                        }
                                        if (MoveY > Dif) {
                                            ImageViewer.Next(CurrentOver.Sprite.ScriptId);
                                        }
                                        break;
                                }
                            }
                            else {
                                // Without a direction the viewer behaves like RightToLeft: a
                                // leftward swipe calls Next and a rightward one calls Previous.
                                if(MoveX < -Dif){
                                    ImageViewer.Next(CurrentOver.Sprite.ScriptId);
                                }
                                if(MoveX > Dif){
                                    ImageViewer.Previous(CurrentOver.Sprite.ScriptId);
                                }
                            }
                        }
                    }
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Paints one frame. It handles the scene end, fills the background, renders the movie at
        /// the fractional Frame with the hosted-control map, then plays sounds for a newly reached
        /// whole frame. With no movie, only the base rendering runs.
        /// </summary>
        public override void OnRender(RenderEvent e) {
            if (MyMovie == null) {
                base.OnRender(e);
                return;
            }
            // End-of-scene handling runs only while a loop is running and playing. Frame must pass
            // LastTime, not just reach it: with LastTime 100, Frame 100.0 still renders, while
            // 100.3 wraps to 0 when looping or stops playback otherwise.
            if (!ExitLoop) {
                if (Playing) {
                    if (Frame > MyMovie.CurrentScene.LastTime) {
                        if (MyMovie.Loop) {
                            Frame = 0;
                            if (OnPositionChanged != null) {
                                OnPositionChanged((int)Frame, MyMovie.CurrentScene.LastTime);
                            }
                        }
                        else {
                            Stop();
                        }
                    }
                }
            }
            // A transparent background is drawn as a white and dark gray hatch; otherwise the
            // parent's BackColor fills the bounds.
            if (MyMovie.Parent.TransparentBackground) {
                RenderBrush br = new RenderBrush(HatchStyle.LightDownwardDiagonal, RenderColors.White, RenderColors.DarkGray);
                e.Graphics.FillRectangle(br, Bounds);
                br.Dispose();
            }
            else {
                RenderBrush br = new RenderBrush(MyMovie.Parent.BackColor);
                e.Graphics.FillRectangle(br, Bounds);
                br.Dispose();
            }
            // The movie is rendered in local coordinates covering the whole control size.
            MyMovie.Render(e.Graphics, new Rectangle(0, 0, Size.Width, Size.Height), Frame, MyControlItems, false, false, false, null);
            // Sounds fire once per whole-frame change, not once per render. Renders at Frame 5.2
            // and 5.9 both truncate to 5, so only the first plays frame 5's sounds. Wrapping from
            // 100 to 0 plays frame 0's sounds again.
            int NewPlaySounds = (int)Frame;
            if (NewPlaySounds != MyLastPlaySounds) {
                MyLastPlaySounds = NewPlaySounds;
                PlayFrameSounds(NewPlaySounds);
            }
            base.OnRender(e);
        }
        /// <summary>
        /// Delegates to the current scene, passing the shared MySounds dictionary that ClearSounds
        /// later stops and disposes. Calling it directly does not update MyLastPlaySounds.
        /// </summary>
        public void PlayFrameSounds(int NewPlaySounds) {
            MyMovie.CurrentScene.PlaySounds(NewPlaySounds, MySounds);
        }
    }
}
