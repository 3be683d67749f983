/*
 * Runs an image slideshow item: a template ImageList with styling and timing settings, loaded from
 * XML attributes and written back by ToXml, plus one ImageViewerState per placed Sprite.
 * GetIdDetails(Sprite) creates each sprite's state on first use and also files it by ScriptId. The
 * string-keyed navigation and query methods can only find a state once that has happened. Update
 * moves every state from Waiting for WaitLength to Transition for TransitionLength and back to
 * Waiting, advancing the image index at each switch. OnIndexChanged reports every index move with
 * the script id, and Reset discards all states so they are rebuilt from the template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml; 

using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex;

namespace DalraNia.Animation
{
    /// <summary>
    /// Holds settings shared by every placed copy of one library item; the per-copy playback
    /// position lives in ImageViewerState objects kept in the two dictionaries below.
    /// </summary>
    class ImageViewer : ILibraryItem, IEditableObject, IAnimatedObject
    {
        /// <summary>
        /// These initial values must stay in step with ToXml, which leaves out any attribute equal
        /// to them, and with the fallback colours in the XML constructor; changing one default
        /// without the others changes how saved files load.
        /// </summary>
        Color MyColor = RenderColors.LightGray;
        Color MyBorderColor = RenderColors.DarkGray;

        BasicFillTypes MyFillType = BasicFillTypes.Solid;
        BorderTypes MyBorderType = BorderTypes.Single;
        Int32 MyBorderWidth = 1;
        Int32 MyPadding = 1;

        /// <summary>
        /// Template list: each new instance state gets a Duplicate of it, so AddUrl on one instance
        /// never reaches the template or other instances.
        /// </summary>
        ImageList MyImageList = new ImageList();
        ImageViewTransitionDirection MyTransitionDirection = ImageViewTransitionDirection.RightToLeft;
        ImageViewTransition MyImageTransition = ImageViewTransition.Slide;
        /// <summary>
        /// Durations are compared against sums of the TimeChange values passed to Update, so they
        /// use whatever unit the caller ticks in; ToXml treats 12 and 60 as the defaults.
        /// </summary>
        Double MyTransitionLength = 12;
        Double MyWaitLength = 60;
        Boolean MyAutoPlay = true;
        Boolean MyLoop = true;

        /// <summary>
        /// Every sprite that has asked for its state, keyed by the Sprite object itself; Update
        /// iterates this dictionary.
        /// </summary>
        Dictionary<Sprite, ImageViewerState> MyDetails = new Dictionary<Sprite, ImageViewerState>();
        /// <summary>
        /// The same state objects filed by ScriptId, so only the first sprite registered for an id
        /// is reachable by name; all sprites with a null or empty id share a single entry, the
        /// first such sprite's state.
        /// </summary>
        Dictionary<String, ImageViewerState> MyIdDetails = new Dictionary<String, ImageViewerState>();

        Percent MyEasingStrength = new Percent(100);

        public String BodyId;

        /// <summary>
        /// Raised with this viewer and the affected script id whenever an instance's current index
        /// changes, whether by a navigation call or by Update.
        /// </summary>
        public event VObjectString OnIndexChanged;

        /// <summary>
        /// Fixed answers to the library's capability queries; they are the same for every image
        /// viewer.
        /// </summary>
        public Boolean HasScriptId { get { return true; } }
        public Boolean HasVerticalText { get { return false; } }
        public Boolean HasWebPage { get { return false; } }
        public Boolean HasOuterBorder { get { return false; } }
        public Int32 RotateDivision { get { return 90; } }

        public Boolean AllowInTimeline { get { return false; } }
        public Boolean AllowReload { get { return false; } }
        public Boolean AllowRename { get { return true; } }
        public Boolean AllowSave { get { return false; } }
        public Boolean AllowInMovie { get { return true; } }
        public Boolean AllowConvertToImage { get { return false; } }

        public Boolean ContainsImages { get { return true; } }
        public Boolean ContainsImage(String Image)
        {
            return (MyImageList != null) && (MyImageList.Contains(Image));
        }
        
        public Boolean AllowFlip { get { return false; } }
        public Boolean AllowSkew { get { return false; } }

        /// <summary>
        /// Registers the sprite's state ahead of use; the returned state is discarded.
        /// </summary>
        public void AddState(Sprite NewSprite)
        {
            this.GetIdDetails(NewSprite);
        }

        /// <summary>
        /// Returns the sprite's state, creating it under the lock on first call so two threads
        /// cannot add the same sprite twice.
        /// </summary>
        public ImageViewerState GetIdDetails(Sprite NewSprite)
        {
            ImageViewerState Result;
            lock (this)
            {
                if (!MyDetails.ContainsKey(NewSprite))
                {
                    Result = new ImageViewerState();
                    // Playing is decided once, at creation: a later AutoPlay change does not start
                    // or stop states that already exist.
                    Result.CurrentPlaying = MyAutoPlay;
                    Result.List = MyImageList.Duplicate();
                    MyDetails.Add(NewSprite, Result);

                    // A later sprite with an id already present still gets its own state, which
                    // Update drives, but name-based calls keep reaching the first sprite's state.
                    if (!String.IsNullOrEmpty(NewSprite.ScriptId))
                    {
                        if (!MyIdDetails.ContainsKey(NewSprite.ScriptId))
                        {
                            MyIdDetails.Add(NewSprite.ScriptId, Result);
                        }
                    }
                    else
                    {
                        if (!MyIdDetails.ContainsKey(""))
                        {
                            MyIdDetails.Add("", Result);
                        }
                    }
                }
            }
            // Read after the lock is released; the entry exists by now because it was either
            // present or just added.
            return MyDetails[NewSprite];
        }

        public Double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// A null id is treated like an empty one, matching how sprites without an id were filed;
        /// returns null when no sprite has registered that id, and the callers below use the result
        /// without checking, so a state must already exist.
        /// </summary>
        public ImageViewerState GetIdDetails(String NewId)
        {
            if (NewId == null) { NewId = ""; }
            if (MyIdDetails.ContainsKey(NewId))
            {
                return MyIdDetails[NewId];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Appends to this instance's own copied list only; the template and other instances are
        /// unchanged.
        /// </summary>
        public void AddUrl(String ScriptId, String Name, String Url)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            MyDetails.List.Value.Add(new ImageListItem(Name, Url));
        }

        /// <summary>
        /// Clears the added URLs from the template list that new instances copy and from the lists
        /// already copied into existing instance states.
        /// </summary>
        public void ClearUrls()
        {
            MyImageList.ClearUrls();
            // The lock keeps GetIdDetails from adding a sprite while the dictionary is being
            // enumerated.
            lock (this)
            {
                foreach (ImageViewerState S in MyDetails.Values)
                {
                    S.List.ClearUrls();
                }
            }
        }

        /// <summary>
        /// Only acts while Waiting, so calls made during a transition are ignored. Without Loop it
        /// stops at the last image; with Loop, on 3 images index 2 becomes 3 and wraps to 0.
        /// Zeroing the time makes Update measure the new transition from this moment.
        /// </summary>
        public void Next(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if (MyDetails.CurrentState == ImageViewState.Waiting)
            {
                if (this.Loop || MyDetails.CurrentImage < (MyDetails.List.Count-1))
                {
                    MyDetails.CurrentStateTime = 0;
                    MyDetails.LastImage = MyDetails.CurrentImage;
                    MyDetails.CurrentImage += 1;
                    if (MyDetails.CurrentImage >= MyDetails.List.Count)
                    {
                        MyDetails.CurrentImage = 0;
                    }
                    MyDetails.CurrentState = ImageViewState.Transition;
                    if (this.OnIndexChanged != null)
                    {
                        this.OnIndexChanged(this, ScriptId);
                    }
                }
            }
        }

        /// <summary>
        /// MoveNext is set false to mark the step as backward. With Loop on, index 0 wraps to Count
        /// - 1, so with 4 images it goes to 3; without Loop nothing happens at 0.
        /// </summary>
        public void Previous(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if (MyDetails.CurrentState == ImageViewState.Waiting)
            {
                if (this.Loop || MyDetails.CurrentImage > 0)
                {
                    MyDetails.MoveNext = false;
                    MyDetails.CurrentStateTime = 0;
                    MyDetails.LastImage = MyDetails.CurrentImage;
                    MyDetails.CurrentImage -= 1;
                    if (MyDetails.CurrentImage < 0)
                    {
                        MyDetails.CurrentImage = MyDetails.List.Count - 1;
                    }
                    MyDetails.CurrentState = ImageViewState.Transition;
                    if (this.OnIndexChanged != null)
                    {
                        this.OnIndexChanged(this, ScriptId);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when already on the first image or mid-transition; jumping back counts as a
        /// backward move.
        /// </summary>
        public void First(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if (MyDetails.CurrentState == ImageViewState.Waiting)
            {
                if (MyDetails.CurrentImage != 0)
                {
                    MyDetails.MoveNext = false;
                    MyDetails.CurrentStateTime = 0;
                    MyDetails.LastImage = MyDetails.CurrentImage;
                    MyDetails.CurrentImage = 0;
                    MyDetails.CurrentState = ImageViewState.Transition;
                    if (this.OnIndexChanged != null)
                    {
                        this.OnIndexChanged(this, ScriptId);
                    }
                }
            }
        }

        /// <summary>
        /// Target is Count - 1; the jump is marked as forward through MoveNext.
        /// </summary>
        public void Last(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if (MyDetails.CurrentState == ImageViewState.Waiting)
            {
                if (MyDetails.CurrentImage != (MyDetails.List.Count-1))
                {
                    MyDetails.MoveNext = true;
                    MyDetails.CurrentStateTime = 0;
                    MyDetails.LastImage = MyDetails.CurrentImage;
                    MyDetails.CurrentImage = MyDetails.List.Count - 1;
                    MyDetails.CurrentState = ImageViewState.Transition;
                    if (this.OnIndexChanged != null)
                    {
                        this.OnIndexChanged(this, ScriptId);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other moves this one has no Waiting check, so it can interrupt a running
        /// transition and restart its timer. MoveNext is left as it was. An index equal to the
        /// current one or outside 0..Count-1 is ignored silently.
        /// </summary>
        public void OpenIndex(String ScriptId, Int32 Index)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if ((MyDetails.CurrentImage != Index) && (Index >= 0) && (Index < MyDetails.List.Count))
            {
                MyDetails.LastImage = MyDetails.CurrentImage;
                MyDetails.CurrentImage = Index;
                MyDetails.CurrentState = ImageViewState.Transition;
                MyDetails.CurrentStateTime = 0;
                if (this.OnIndexChanged != null)
                {
                    this.OnIndexChanged(this, ScriptId);
                }
            }
        }

        /// <summary>
        /// Linear search by Name; the first match wins, and an unknown name changes nothing.
        /// </summary>
        public void OpenImage(String ScriptId, String Name)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            for (Int32 i = 0; i < MyDetails.List.Count; i++)
            {
                if (MyDetails.List[i].Name == Name) 
                {
                    this.OpenIndex(ScriptId, i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the current image's Name rather than its URL, or null when the instance's list
        /// is empty.
        /// </summary>
        public String GetImage(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            if (MyDetails.List.Count == 0)
            {
                return null;
            }
            else
            {
                return MyDetails.List[MyDetails.CurrentImage].Name;
            }
        }

        public Int32 GetIndex(String ScriptId)
        {
            ImageViewerState MyDetails = this.GetIdDetails(ScriptId);
            return MyDetails.CurrentImage;
        }

        /// <summary>
        /// Advances every registered instance by TimeChange. GetIdDetails re-enters the same lock,
        /// which C# allows on the same thread, and only returns the existing state here. Event
        /// handlers run while the lock is held.
        /// </summary>
        public void Update(Double TimeChange)
        {
            lock (this)
            {
                Dictionary<Sprite, ImageViewerState>.Enumerator Enumerator;
                ImageViewerState MyDetails;
                Int32 OldImage;

                Enumerator = this.MyDetails.GetEnumerator();
                while (Enumerator.MoveNext())
                {
                    MyDetails = this.GetIdDetails(Enumerator.Current.Key);
                    OldImage = MyDetails.CurrentImage;                  
                    // A stopped instance is still carried to the end of a transition already in
                    // progress, so it never freezes halfway between two images.
                    if (MyDetails.CurrentPlaying || (MyDetails.CurrentState == ImageViewState.Transition))
                    {
                        // Hidden sprites accumulate no time, so their wait or transition resumes
                        // where it left off when they become visible.
                        if (Enumerator.Current.Key.IsCurrentVisible)
                        {
                            MyDetails.CurrentStateTime += TimeChange;
                            switch (MyDetails.CurrentState)
                            {
                                case ImageViewState.Waiting:
                                    MyDetails.MoveNext = true;

                                    // Time must strictly exceed WaitLength: with WaitLength 60 and
                                    // TimeChange 1, the switch happens on the 61st tick. Without
                                    // Loop the last image keeps waiting indefinitely. Any
                                    // overshoot past the limit is dropped when the time resets to
                                    // 0.
                                    if ((this.Loop || (MyDetails.CurrentImage < (MyDetails.List.Count - 1))) && (MyDetails.CurrentStateTime > this.WaitLength))
                                    {
                                        MyDetails.CurrentStateTime = 0;
                                        MyDetails.LastImage = MyDetails.CurrentImage;
                                        MyDetails.CurrentImage += 1;
                                        if (MyDetails.CurrentImage >= MyDetails.List.Count)
                                        {
                                            MyDetails.CurrentImage = 0;
                                        }
                                        MyDetails.CurrentState = ImageViewState.Transition;
                                    }
                                    break;
                                case ImageViewState.Transition:
                                    // With TransitionLength 12 and ticks of 1, the transition ends
                                    // on the 13th tick. The index does not change here; it already
                                    // moved when the transition began.
                                    if (MyDetails.CurrentStateTime > this.TransitionLength)
                                    {
                                        MyDetails.CurrentStateTime = 0;
                                        MyDetails.CurrentState = ImageViewState.Waiting;
                                        MyDetails.MoveNext = true;
                                    }
                                    break;
                            }
                        }
                    }
                    // Compares against the index saved before this tick, so only the
                    // Waiting-to-Transition step fires here. The sprite's own ScriptId is passed,
                    // which is null or empty for sprites without one.
                    if (OldImage != MyDetails.CurrentImage)
                    {
                        if (this.OnIndexChanged != null)
                        {
                            this.OnIndexChanged(this, Enumerator.Current.Key.ScriptId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every instance state and the template's added URLs; the next GetIdDetails call
        /// builds fresh states from the template.
        /// </summary>
        public void Reset()
        {
            MyDetails.Clear();
            MyIdDetails.Clear();
            MyImageList.ClearUrls();
        }

        public ImageViewer() { }
        /// <summary>
        /// Every attribute is optional, and a missing one keeps the field default. Enum attributes
        /// are parsed inside empty catches, so unknown names also keep the default. filltype and
        /// bordertype must match the enum case exactly; the others ignore case. Convert.ToBoolean
        /// accepts only "True" or "False" in any case and throws on other text.
        /// </summary>
        public ImageViewer(XmlNode N)
        {
            if (N.Attributes["folder"] != null) { MyFolder = N.Attributes["folder"].Value; }
            if (N.Attributes["color"] != null) { MyColor = Tools.ToColor(N.Attributes["color"].Value, RenderColors.LightGray); }
            if (N.Attributes["bordercolor"] != null) { MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, RenderColors.DarkGray); }
            if (N.Attributes["borderwidth"] != null) { MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value); }
            if (N.Attributes["transitionlength"] != null) { MyTransitionLength = Tools.ToDouble(N.Attributes["transitionlength"].Value); }
            if (N.Attributes["waitlength"] != null) { MyWaitLength = Tools.ToDouble(N.Attributes["waitlength"].Value); }
            if (N.Attributes["padding"] != null) { MyPadding = Tools.ToInt(N.Attributes["padding"].Value); }
            if (N.Attributes["autoplay"] != null) { MyAutoPlay = Convert.ToBoolean(N.Attributes["autoplay"].Value); }
            if (N.Attributes["loop"] != null) { MyLoop = Convert.ToBoolean(N.Attributes["loop"].Value); }
            if (N.Attributes["allowswipe"] != null) { MyAllowSwipe = Convert.ToBoolean(N.Attributes["allowswipe"].Value); }

            if (N.Attributes["filltype"] != null) { try { MyFillType = (BasicFillTypes)Enum.Parse(typeof(BasicFillTypes), N.Attributes["filltype"].Value); } catch{} }
            if (N.Attributes["bordertype"] != null) { try { MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value); } catch { } }
            if (N.Attributes["imagescale"] != null) { try { MyImageScale = (ImageViewScale)Enum.Parse(typeof(ImageViewScale), N.Attributes["imagescale"].Value, true); } catch { } }
            if (N.Attributes["transitiondirection"] != null) { try { MyTransitionDirection = (ImageViewTransitionDirection)Enum.Parse(typeof(ImageViewTransitionDirection), N.Attributes["transitiondirection"].Value, true); } catch { } }
            if (N.Attributes["imagetransition"] != null) { try { MyImageTransition = (ImageViewTransition)Enum.Parse(typeof(ImageViewTransition), N.Attributes["imagetransition"].Value, true); } catch { } }
            if (N.Attributes["onclick"] != null) { MyOnClick = new Script(N.Attributes["onclick"].Value); }
            if (N.Attributes["onchange"] != null) { MyOnChange = new Script(N.Attributes["onchange"].Value); }
            if (N.Attributes["easingtype"] != null) { try { MyEasingType = (EasingTypes)Enum.Parse(typeof(EasingTypes), N.Attributes["easingtype"].Value, true); } catch { } }
            if (N.Attributes["easingstrength"] != null) { MyEasingStrength = new Percent(Tools.ToInt(N.Attributes["easingstrength"].Value)); }
            
            // Only a child element named ImageList is used, and each one found replaces the list,
            // so the last wins; other children are skipped.
            for (XmlNode CurNode = N.FirstChild; CurNode != null; CurNode = CurNode.NextSibling)
            {
                switch (CurNode.Name)
                {
                    case "ImageList": MyImageList = new ImageList(CurNode); break;
                }
            }
        }

        /// <summary>
        /// Copies every setting and takes its own Duplicate of the template list. Instance states
        /// and OnIndexChanged subscribers are not copied, so the copy starts with no placed
        /// instances.
        /// </summary>
        public ImageViewer(ImageViewer NewImageViewer)
        {
            MyEasingStrength = NewImageViewer.EasingStrength;
            MyEasingType = NewImageViewer.EasingType;
            MyColor = NewImageViewer.Color;
            MyBorderColor = NewImageViewer.BorderColor;
            MyBorderWidth = NewImageViewer.BorderWidth;
            MyPadding = NewImageViewer.Padding;
            MyFillType = NewImageViewer.FillType;
            MyBorderType = NewImageViewer.BorderType;
            MyFolder = NewImageViewer.Folder;
            MyImageScale = NewImageViewer.ImageScale;
            MyTransitionDirection = NewImageViewer.TransitionDirection;
            MyImageTransition = NewImageViewer.ImageTransition;
            MyTransitionLength = NewImageViewer.TransitionLength;
            MyWaitLength = NewImageViewer.WaitLength;
            MyAutoPlay = NewImageViewer.AutoPlay;
            MyLoop = NewImageViewer.Loop;
            MyAllowSwipe = NewImageViewer.AllowSwipe;
            MyOnClick = NewImageViewer.OnClick;
            MyOnChange = NewImageViewer.OnChange;
            MyImageList = NewImageViewer.ImageList.Duplicate();
        }

        String MyFolder;

        public String Folder { get { return MyFolder; } set { MyFolder = value; } }
        /// <summary>
        /// Initial size for a newly placed viewer: 300 by 200.
        /// </summary>
        public Size DefaultSize { get { return new Size(300, 200); } }
        public LibraryItemTypes Type { get { return LibraryItemTypes.ImageViewer; } }
        public ILibraryItem Duplicate() { return new ImageViewer(this); }

        ImageViewScale MyImageScale;
        Boolean MyAllowSwipe;
        Script MyOnClick;
        Script MyOnChange;
        EasingTypes MyEasingType;

        /// <summary>
        /// Setters report edits through GlobalChange.ChangeValue with the property name. Most skip
        /// the report when the value is unchanged, but OnClick and OnChange always report.
        /// Replacing the list affects only states created afterwards, because existing states hold
        /// copies.
        /// </summary>
        [Editable(Custom = true, Icon = "ImageSequence", Help = "~ImageListHelp")]
        public ImageList ImageList { get { return MyImageList; } set { if (MyImageList != value) { MyImageList = value; GlobalChange.ChangeValue(this, "ImageList"); } } }

        [Editable(Help = "~OnClickHelp")]
        public Script OnClick { get { return MyOnClick; } set { MyOnClick = value; GlobalChange.ChangeValue(this, "OnClick"); } }

        [Editable(Help = "~OnChangeHelp")]
        public Script OnChange { get { return MyOnChange; } set { MyOnChange = value; GlobalChange.ChangeValue(this, "OnChange"); } }

        [Editable(Help = "~FillTypeHelp")]
        public BasicFillTypes FillType { get { return MyFillType; } set { if (MyFillType != value) { MyFillType = value; GlobalChange.ChangeValue(this, "FillType"); } } }

        [Editable(Help = "~ColorHelp")]
        public Color Color { get { return MyColor; } set { if (MyColor != value) { MyColor = value; GlobalChange.ChangeValue(this, "Color"); } } }

        [Editable(Help = "~BorderTypeHelp")]
        public BorderTypes BorderType { get { return MyBorderType; } set { if (MyBorderType != value) { MyBorderType = value; GlobalChange.ChangeValue(this, "BorderType"); } } }

        [Editable(RequiresValue = new String[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
        public Color BorderColor { get { return MyBorderColor; } set { if (MyBorderColor != value) { MyBorderColor = value; GlobalChange.ChangeValue(this, "BorderColor"); } } }

        [Editable(Min = 0, Max = 100, RequiresValue = new String[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public Int32 BorderWidth { get { return MyBorderWidth; } set { if (MyBorderWidth != value) { MyBorderWidth = value; GlobalChange.ChangeValue(this, "BorderWidth"); } } }

        [Editable(Min = 0, Max = 100, Help = "~PaddingHelp")]
        public Int32 Padding { get { return MyPadding; } set { if (MyPadding != value) { MyPadding = value; GlobalChange.ChangeValue(this, "Padding"); } } }

        [Editable(Help = "~ImageViewerAutoPlayHelp")]
        public Boolean AutoPlay { get { return MyAutoPlay; } set { if (MyAutoPlay != value) { MyAutoPlay = value; GlobalChange.ChangeValue(this, "AutoPlay"); } } }

        [Editable(Help = "~ImageViewerLoopHelp")]
        public Boolean Loop { get { return MyLoop; } set { if (MyLoop != value) { MyLoop = value; GlobalChange.ChangeValue(this, "Loop"); } } }

        [Editable(Help = "~AllowSwipeHelp", Version = 2)]
        public Boolean AllowSwipe { get { return MyAllowSwipe; } set { if (MyAllowSwipe != value) { MyAllowSwipe = value; GlobalChange.ChangeValue(this, "AllowSwipe"); } } }

        [Editable(Help = "~ImageScaleHelp")]
        public ImageViewScale ImageScale { get { return MyImageScale; } set { if (MyImageScale != value) { MyImageScale = value; GlobalChange.ChangeValue(this, "ImageScale"); } } }

        [Editable(Help = "~ImageTransitionHelp")]
        public ImageViewTransition ImageTransition { get { return MyImageTransition; } set { if (MyImageTransition != value) { MyImageTransition = value; GlobalChange.ChangeValue(this, "ImageTransition"); } } }

        /// <summary>
        /// Named in TransitionDirection's Editable Requires; true only for Slide and SlideOver.
        /// </summary>
        public Boolean HasDirection { get { return ((MyImageTransition == ImageViewTransition.Slide) || (MyImageTransition == ImageViewTransition.SlideOver)); } }

        [Editable(Requires = new String[] { "HasDirection" }, Help = "~TransitionDirectionHelp")]
        public ImageViewTransitionDirection TransitionDirection { get { return MyTransitionDirection; } set { if (MyTransitionDirection != value) { MyTransitionDirection = value; GlobalChange.ChangeValue(this, "TransitionDirection"); } } }

        [Editable(Min = 0, RequiresValue = new String[] { "ImageTransition", "!None" }, Help = "~TransitionLengthHelp")]
        public Double TransitionLength { get { return MyTransitionLength; } set { if (MyTransitionLength != value) { MyTransitionLength = value; GlobalChange.ChangeValue(this, "TransitionLength"); } } }

        [Editable(Min = 1, Help = "~WaitLengthHelp")]
        public Double WaitLength { get { return MyWaitLength; } set { if (MyWaitLength != value) { MyWaitLength = value; GlobalChange.ChangeValue(this, "WaitLength"); } } }

        [Editable(Help = "~ImageViewerEasingTypeHelp")]
        public EasingTypes EasingType { get { return MyEasingType; } set { if (MyEasingType != value) { MyEasingType = value; GlobalChange.ChangeValue(this, "EasingType"); } } }
        /// <summary>
        /// Named, negated, in EasingStrength's Editable Requires.
        /// </summary>
        public Boolean Linear { get { return MyEasingType == EasingTypes.Linear; } }

        [Editable(Min = 0, Max = 100, Requires = new String[] { "!Linear" }, Help = "~EasingStrengthHelp")]
        public Percent EasingStrength { get { return MyEasingStrength; } set { if (MyEasingStrength != value) { MyEasingStrength = value; GlobalChange.ChangeValue(this, "EasingStrength"); } } }

        public Object Value { get { return null; } set { } }
        public void Dispose() { }

        public RenderImage GetEditorImage() { return ImageManager.Get("ImageViewer"); }
        public LangText GetEditorName() { return new LangText("~" + this.GetType().Name); }
        /// <summary>
        /// Writes only attributes that differ from the field defaults, using the same names the XML
        /// constructor reads, so a round trip restores the settings. Text values go through
        /// Tools.AttEncode. Enum values are written by ToString, which Enum.Parse reads back.
        /// </summary>
        public String ToXml(String Name)
        {
            StringBuilder Result = new StringBuilder();
            Result.Append("\t\t<ImageViewer name=\"" + Tools.AttEncode(Name) + "\"");
            if (!String.IsNullOrEmpty(MyFolder)) { Result.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\""); }
            if (MyColor != RenderColors.LightGray) { Result.Append(" color=\"" + Tools.FromColor(MyColor) + "\""); }
            if (MyBorderColor != RenderColors.DarkGray) { Result.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\""); }
            if (MyFillType != BasicFillTypes.Solid) { Result.Append(" filltype=\"" + MyFillType.ToString() + "\""); }
            if (MyBorderType != BorderTypes.Single) { Result.Append(" bordertype=\"" + MyBorderType.ToString() + "\""); }
            if (MyBorderWidth != 1) { Result.Append(" borderwidth=\"" + MyBorderWidth + "\""); }
            if (MyPadding != 1) { Result.Append(" padding=\"" + MyPadding + "\""); }
            if (MyImageScale != ImageViewScale.Center) { Result.Append(" imagescale=\"" + MyImageScale.ToString() + "\""); }
            if (MyImageTransition != ImageViewTransition.Slide) { Result.Append(" imagetransition=\"" + MyImageTransition.ToString() + "\""); }
            if (MyTransitionDirection != ImageViewTransitionDirection.RightToLeft) { Result.Append(" transitiondirection=\"" + MyTransitionDirection.ToString() + "\""); }
            if (MyTransitionLength != 12) { Result.Append(" transitionlength=\"" + MyTransitionLength + "\""); }
            if (MyWaitLength != 60) { Result.Append(" waitlength=\"" + MyWaitLength + "\""); }
            if (!MyAutoPlay) { Result.Append(" autoplay=\"" + MyAutoPlay + "\""); }
            if (!MyLoop) { Result.Append(" loop=\"" + MyLoop + "\""); }
            // AllowSwipe defaults to false, so the attribute appears only when it is true;
            // AutoPlay and Loop are the reverse.
            if (MyAllowSwipe) { Result.Append(" allowswipe=\"" + MyAllowSwipe + "\""); }
            if (this.EasingStrength != 100) { Result.Append(" easingstrength=\"" + this.EasingStrength + "\""); }
            if (MyEasingType != EasingTypes.Linear) { Result.Append(" easingtype=\"" + this.EasingType + "\""); }
            if (!String.IsNullOrEmpty(MyOnClick)) { Result.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\""); }
            if (!String.IsNullOrEmpty(MyOnChange)) { Result.Append(" onchange=\"" + Tools.AttEncode(MyOnChange) + "\""); }
            Result.Append(" >\r\n");

            // An empty list writes no ImageList element; on load the viewer then keeps the empty
            // list from its field initializer.
            if (MyImageList.Count > 0) { Result.Append(MyImageList.ToXml()); }

            Result.Append("\t\t</ImageViewer>\r\n");
            return Result.ToString();
        }

        /// <summary>
        /// Compares only the five visual settings (border colour, type and width, fill colour and
        /// type); timing, transition and image list are ignored.
        /// </summary>
        public Boolean MatchesStyle(ImageViewer NewImageViewer)
        {
            return (NewImageViewer.BorderColor == this.BorderColor && NewImageViewer.BorderType == this.BorderType && NewImageViewer.BorderWidth == this.BorderWidth && NewImageViewer.Color == this.Color && NewImageViewer.FillType == this.FillType);
        }

        public String SortName { get { return null; } }


        /// <summary>
        /// Draws a Box.Height square thumbnail at the left of Box. The shadow is offset 2 pixels
        /// right and down from the square, and the name and script id are drawn to its right. Only
        /// a Solid fill paints the background. State is used only when it is a Library, to look up
        /// the first image by name.
        /// </summary>
        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, String Name, String ScriptId, RenderBrush TextBrush, Object State)
        {
            //Shadow
            Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));

            //Picture
            Rectangle BoxBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            if (this.FillType != BasicFillTypes.None)
            {
                RenderBrush MyBrush = null;
                if (this.FillType == BasicFillTypes.Solid) { MyBrush = new RenderBrush(this.Color); }

                if (MyBrush != null)
                {
                    Canvas.FillRectangle(MyBrush, BoxBox);
                    MyBrush.Dispose();
                }
            }
            if (this.ImageList.Count > 0 && State is Library)
            {
                ILibraryItem Image;
                Image = ((Library)State)[this.ImageList[0].Name];
                // Draws only when the name resolves to an Image library item with a loaded
                // RenderImage, centred 2 pixels inside the square.
                if ((Image != null) && (Image.Type == LibraryItemTypes.Image))
                {
                    RenderImage RI;
                    RI = (RenderImage)Image.Value;
                    if (RI != null) { Art.DrawImageInCentre(Canvas, RI, new Rectangle(BoxBox.Left + 2, BoxBox.Top + 2, BoxBox.Width - 4, BoxBox.Height - 4)); }
                }
            }

            if (this.BorderType != BorderTypes.Single)
            {
                Int32 BorderWidth = 0;
                // Scales the configured width down for the small preview: 1–3 gives a 1 pixel pen,
                // 4–7 gives 2, and anything else gives 3. For example, BorderWidth 5 draws a 2
                // pixel pen.
                if ((this.BorderWidth > 0) && (this.BorderWidth < 4)) { BorderWidth = 1; }
                else if ((this.BorderWidth >= 4) && (this.BorderWidth < 8)) { BorderWidth = 2; }
                else { BorderWidth = 3; }

                RenderPen MyBorderPen = new RenderPen(this.BorderColor, BorderWidth);
                // Only Dotted and Dashed change the dash style; any other type keeps the pen's
                // default.
                switch (this.BorderType)
                {
                    case BorderTypes.Dotted: MyBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot; break;
                    case BorderTypes.Dashed: MyBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash; break;
                }

                Canvas.DrawRectangle(MyBorderPen, BoxBox);
                MyBorderPen.Dispose();
            }

            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

    }

    /// <summary>
    /// Runtime position of one placed viewer: its own copy of the image list, the current and
    /// previous index, the phase and the time spent in it. LastImage stays -1 until the first move.
    /// CurrentPlaying's initial true is overwritten from AutoPlay when GetIdDetails creates the
    /// state.
    /// </summary>
    class ImageViewerState
    {
        Int32 MyCurrentImage;
        Int32 MyLastImage = -1;
        ImageViewState MyCurrentState;
        Double MyCurrentStateTime;
        Double MySpeed = 1;
        Boolean MyCurrentPlaying = true;
        Boolean MyMoveNext = true;
        ImageList MyList;

        public ImageList List { get { return MyList; } set { MyList = value; } }
        public Boolean MoveNext { get { return MyMoveNext; } set { MyMoveNext = value; } }
        public Boolean CurrentPlaying { get { return MyCurrentPlaying; } set { MyCurrentPlaying = value; } }
        public Double Speed { get { return MySpeed; } set { MySpeed = value; } }
        public Double CurrentStateTime { get { return MyCurrentStateTime; } set { MyCurrentStateTime = value; } }
        public ImageViewState CurrentState { get { return MyCurrentState; } set { MyCurrentState = value; } }
        public Int32 CurrentImage { get { return MyCurrentImage; } set { MyCurrentImage = value;} }
        public Int32 LastImage { get { return MyLastImage; } set { MyLastImage = value; } }
    }
}
