/*
 * Holds one keyframe of a sprite's animation: centre position, zoom, skew, angle, opacity, easing
 * settings, visibility and start time, plus play and loop flags used when the parent is a sound. A
 * frame is built empty for a parent Sprite, read from the attributes of an XML node, or copied
 * from another frame, and ToXml writes the attributes back, leaving out most of those still at
 * their defaults. Property setters report edits through GlobalChange.ChangeValue, naming the
 * changed property and any derived ones such as Location, Size or XY. Several properties defer to
 * the parent Sprite or walk up its Parent chain, and IsVisibleAt relies on the frame's position in
 * the parent's indexed frame list. ParentPosition is a separate plain holder of position values.
 */
using System;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
    /// <summary>
    /// Frame has some of the properties below Sprites
    /// Including:
    /// Location - X,Y and Width,Height
    /// Opacity
    /// Angle
    /// Location
    /// </summary>
    class Frame : IEditableObject, ITimelineFrame
    {
        /// <summary>
        /// MyX and MyY are the centre of the frame: Location subtracts half the size from them and
        /// CenterBounds hands them out directly as the centre.
        /// </summary>
        private double MyX;
        private double MyY;
        /// <summary>
        /// A zoom of 1 stands for a size of 100 units, since Size and CenterBounds multiply zoom by
        /// 100.
        /// </summary>
        private double MyZoomX = 1;
        private double MyZoomY = 1;
        private Easing MySkewX = new Easing();
        private Easing MySkewY = new Easing();
        private int MyRotations;
        private Degrees MyAngle = new Degrees(0);
        private Percent MyOpacity = new Percent(100);
        private RotationDirection MyRotateDir;
        private int MyTime;
        private bool MyVisible;
        private Percent MyEasingStrength = new Percent(100);
        private bool MyLoop;
        private EasingTypes MyEasingType;
        /// <summary>
        /// New frames start with Transition on, but the XML constructor sets it to false when the
        /// attribute is missing, so ToXml always writes it.
        /// </summary>
        private bool MyTransition = true;
        /// <summary>
        /// Play defaults to true and ToXml writes it only when false, so a missing attribute reads
        /// back as true.
        /// </summary>
        private bool MyPlay = true;
        private Sprite MyParent;
        private string MyLabel;
        private Easing MyCurve = new Easing(0);

        /// <summary>
        /// Creates a frame with every value at its field default for the given parent; the parent
        /// may be null.
        /// </summary>
        public Frame(Sprite NewParent)
        {
            MyParent = NewParent;
            if (NewParent != null && NewParent.Parent != null && NewParent.Parent.Parent != null)
            {
                Library Library = NewParent.Parent.Parent.Parent.Library;
            }
        }

        /// <summary>
        /// Reads each value from an optional attribute of the node; missing attributes keep the
        /// field defaults, except rotatedir, which becomes Clockwise, and transition, which becomes
        /// false. Enum values that fail to parse are ignored and leave the enum's default, while
        /// bool.Parse and Convert.ToBoolean throw on text they cannot read.
        /// </summary>
        public Frame(Sprite NewParent, System.Xml.XmlNode N)
        {
            MyParent = NewParent;
            if (N.Attributes["x"] != null)
            {
                MyX = ZalneMex.Tools.ToDouble(N.Attributes["x"].Value);
            }
            if (N.Attributes["y"] != null)
            {
                MyY = ZalneMex.Tools.ToDouble(N.Attributes["y"].Value);
            }
            if (N.Attributes["zoomx"] != null)
            {
                MyZoomX = ZalneMex.Tools.ToDouble(N.Attributes["zoomx"].Value);
            }
            if (N.Attributes["zoomy"] != null)
            {
                MyZoomY = ZalneMex.Tools.ToDouble(N.Attributes["zoomy"].Value);
            }
            if (N.Attributes["skewx"] != null)
            {
                MySkewX = new Easing(ZalneMex.Tools.ToInt(N.Attributes["skewx"].Value));
            }
            if (N.Attributes["skewy"] != null)
            {
                MySkewY = new Easing(ZalneMex.Tools.ToInt(N.Attributes["skewy"].Value));
            }
            if (N.Attributes["angle"] != null)
            {
                MyAngle = new Degrees(N.Attributes["angle"].Value);
            }
            if (N.Attributes["curve"] != null)
            {
                MyCurve.Value = ZalneMex.Tools.ToDouble(N.Attributes["curve"].Value);
            }
            if (N.Attributes["rotatedir"] != null)
            {
                try
                {
                    this.MyRotateDir = (RotationDirection)Enum.Parse(typeof(RotationDirection), N.Attributes["rotatedir"].Value, true);
                }
                catch
                {
                }
            }
            else
            {
                this.MyRotateDir = RotationDirection.Clockwise;
            }
            if (N.Attributes["easingtype"] != null)
            {
                try
                {
                    this.MyEasingType = (EasingTypes)Enum.Parse(typeof(EasingTypes), N.Attributes["easingtype"].Value, true);
                }
                catch
                {
                }
            }
            if (N.Attributes["rotations"] != null)
            {
                MyRotations = ZalneMex.Tools.ToInt(N.Attributes["rotations"].Value);
            }
            if (N.Attributes["opacity"] != null)
            {
                MyOpacity = new Percent(ZalneMex.Tools.ToInt(N.Attributes["opacity"].Value));
            }
            // An explicit easingstrength wins, and the older signed ease attribute is read only
            // when it is absent. The sign picks the easing type and ten times the size gives the
            // strength: ease 2.5 gives EaseOut at 25 percent, ease -3 gives EaseIn at 30 percent,
            // and ease 0 changes nothing.
            if (N.Attributes["easingstrength"] != null)
            {
                MyEasingStrength = new Percent(ZalneMex.Tools.ToInt(N.Attributes["easingstrength"].Value));
            }
            else if (N.Attributes["ease"] != null)
            {
                // For compatibility
                double Ease = ZalneMex.Tools.ToDouble(N.Attributes["ease"].Value);
                if (Ease > 0)
                {
                    MyEasingType = EasingTypes.EaseOut;
                    MyEasingStrength = new Percent((int)Math.Round(Ease * 10));
                }
                else if (Ease < 0)
                {
                    MyEasingType = EasingTypes.EaseIn;
                    MyEasingStrength = new Percent((int)Math.Round((-Ease) * 10));
                }
            }
            if (N.Attributes["visible"] != null)
            {
                MyVisible = bool.Parse(N.Attributes["visible"].Value);
            }
            if (N.Attributes["label"] != null)
            {
                MyLabel = N.Attributes["label"].Value;
            }
            // Missing transition means false here, unlike the true default given to a frame made
            // in code.
            if (N.Attributes["transition"] != null)
            {
                this.MyTransition = Convert.ToBoolean(N.Attributes["transition"].Value);
            }
            else
            {
                this.MyTransition = false;
            }
            if (N.Attributes["play"] != null)
            {
                this.MyPlay = Convert.ToBoolean(N.Attributes["play"].Value);
            }
            if (N.Attributes["loop"] != null)
            {
                MyLoop = Convert.ToBoolean(N.Attributes["loop"].Value);
            }
            if (N.Attributes["time"] != null)
            {
                MyTime = ZalneMex.Tools.ToInt(N.Attributes["time"].Value);
            }
            if (NewParent != null && NewParent.Parent != null && NewParent.Parent.Parent != null)
            {
                Library Library = NewParent.Parent.Parent.Parent.Library;
            }
        }

        /// <summary>
        /// Compares all nineteen stored values with another frame and returns false at the first
        /// difference; Parent is not compared. Transition on the other frame is read through its
        /// property, which also folds in that frame's UseTimeline.
        /// </summary>
        public bool Match(Frame OldFrame)
        {
            if (MyOpacity != OldFrame.Opacity)
            {
                return false;
            }
            if (MyEasingStrength != OldFrame.EasingStrength)
            {
                return false;
            }
            if (MyAngle != OldFrame.Angle)
            {
                return false;
            }
            if (MyCurve != OldFrame.Curve)
            {
                return false;
            }
            if (MyRotateDir != OldFrame.RotateDir)
            {
                return false;
            }
            if (MyEasingType != OldFrame.EasingType)
            {
                return false;
            }
            if (MyRotations != OldFrame.Rotations)
            {
                return false;
            }
            if (MyTime != OldFrame.Time)
            {
                return false;
            }
            if (MyTransition != OldFrame.Transition)
            {
                return false;
            }
            if (MyVisible != OldFrame.Visible)
            {
                return false;
            }
            if (MyPlay != OldFrame.Play)
            {
                return false;
            }
            if (MyLabel != OldFrame.Label)
            {
                return false;
            }
            if (MyLoop != OldFrame.Loop)
            {
                return false;
            }
            if (MyX != OldFrame.X)
            {
                return false;
            }
            if (MyY != OldFrame.Y)
            {
                return false;
            }
            if (MyZoomX != OldFrame.ZoomX)
            {
                return false;
            }
            if (MyZoomY != OldFrame.ZoomY)
            {
                return false;
            }
            if (MySkewX != OldFrame.SkewX)
            {
                return false;
            }
            if (MySkewY != OldFrame.SkewY)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies every value from another frame onto a new parent by direct field assignment, so
        /// no change notifications are raised. Transition is read through the property, so the copy
        /// stores false whenever the source's parent does not use the timeline.
        /// </summary>
        public Frame(Frame Copy, Sprite NewParent)
        {
            MyParent = NewParent;
            MyOpacity = Copy.Opacity;
            MyEasingStrength = Copy.EasingStrength;
            MyAngle = Copy.Angle;
            MyCurve = Copy.Curve;
            MyRotateDir = Copy.RotateDir;
            MyEasingType = Copy.EasingType;
            MyRotations = Copy.Rotations;
            MyTime = Copy.Time;
            MyTransition = Copy.Transition;
            MyVisible = Copy.Visible;
            MyPlay = Copy.Play;
            MyLoop = Copy.Loop;
            MyLabel = Copy.Label;
            MyX = Copy.X;
            MyY = Copy.Y;
            MyZoomX = Copy.ZoomX;
            MyZoomY = Copy.ZoomY;
            MySkewX = Copy.SkewX;
            MySkewY = Copy.SkewY;
        }

        #region IEditable Members

        public bool IsScript
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Walks four levels up the parent chain and returns null if any of the first three links
        /// is missing; the fourth-level result may itself be null.
        /// </summary>
        public ISceneHolder FindHolder
        {
            get
            {
                if (Parent != null && Parent.Parent != null && Parent.Parent.Parent != null)
                {
                    return Parent.Parent.Parent.Parent;
                }
                return null;
            }
        }

        /// <summary>
        /// Hidden is true when the sprite or its own parent is hidden, or when the third ancestor
        /// is not Chosen and either has no parent or that parent holds more than one scene. With a
        /// single scene, an unchosen third ancestor does not hide the frame.
        /// </summary>
        public bool Hidden
        {
            get
            {
                if (Parent != null)
                {
                    if (Parent.Hidden)
                    {
                        return true;
                    }
                    if (Parent.Parent != null)
                    {
                        if (Parent.Parent.Hidden)
                        {
                            return true;
                        }
                        if (Parent.Parent.Parent != null && !Parent.Parent.Parent.Chosen)
                        {
                            if (Parent.Parent.Parent.Parent == null || Parent.Parent.Parent.Parent.SceneCount > 1)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only the sprite and its direct parent are checked for Lock; higher ancestors are not.
        /// </summary>
        public bool Locked
        {
            get
            {
                if (Parent != null)
                {
                    if (Parent.Lock)
                    {
                        return true;
                    }
                    if (Parent.Parent != null)
                    {
                        if (Parent.Parent.Lock)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same as the copy constructor: no notifications, and Transition is copied as combined
        /// with UseTimeline.
        /// </summary>
        public Frame Duplicate(Sprite NewParent)
        {
            return new Frame(this, NewParent);
        }

        public Sprite Parent
        {
            get
            {
                return MyParent;
            }
            set
            {
                MyParent = value;
            }
        }

        /// <summary>
        /// IsSound, AllowSkew and IsTimeline all report false when the frame has no parent and
        /// otherwise pass through the parent's value.
        /// </summary>
        public bool IsSound
        {
            get
            {
                if (MyParent == null)
                {
                    return false;
                }
                return MyParent.IsSound;
            }
        }

        public bool AllowSkew
        {
            get
            {
                if (MyParent == null)
                {
                    return false;
                }
                return MyParent.AllowSkew;
            }
        }

        public bool IsTimeline
        {
            get
            {
                if (MyParent == null)
                {
                    return false;
                }
                return MyParent.IsTimeline;
            }
        }

        /// <summary>
        /// Clamps the zoom to the range -100 to 100, so 150 becomes 100 and -250 becomes -100. It
        /// notifies even when the value is unchanged, and also raises Size and XY because both are
        /// derived from zoom.
        /// </summary>
        public double ZoomX
        {
            get
            {
                return MyZoomX;
            }
            set
            {
                if (value < -100)
                {
                    value = -100;
                }
                if (value > 100)
                {
                    value = 100;
                }
                MyZoomX = value;
                GlobalChange.ChangeValue(this, "ZoomX");
                GlobalChange.ChangeValue(this, "Size");
                GlobalChange.ChangeValue(this, "XY");
            }
        }

        /// <summary>
        /// Same clamping and notifications as ZoomX, for the vertical axis.
        /// </summary>
        public double ZoomY
        {
            get
            {
                return MyZoomY;
            }
            set
            {
                if (value < -100)
                {
                    value = -100;
                }
                if (value > 100)
                {
                    value = 100;
                }
                MyZoomY = value;
                GlobalChange.ChangeValue(this, "ZoomY");
                GlobalChange.ChangeValue(this, "Size");
                GlobalChange.ChangeValue(this, "XY");
            }
        }

        public bool HasScriptId
        {
            get
            {
                return MyParent != null && MyParent.HasScriptId;
            }
        }

        public bool HasUseTimeline
        {
            get
            {
                return MyParent != null && MyParent.HasUseTimeline;
            }
        }

        /// <summary>
        /// The timeline flag belongs to the parent sprite: without a parent it reads as true and
        /// writes are dropped.
        /// </summary>
        [EditableAttribute(Requires = new string[] { "!IsSound", "HasUseTimeline" }, Help = "~UseTimelineHelp")]
        public bool UseTimeline
        {
            get
            {
                if (MyParent == null)
                {
                    return true;
                }
                else
                {
                    return MyParent.UseTimeline;
                }
            }
            set
            {
                if (MyParent != null)
                {
                    MyParent.UseTimeline = value;
                }
            }
        }

        /// <summary>
        /// The getter wraps the parent's id, or an empty id without a parent. A new id is stored
        /// only when it differs and is empty, unknown to FindScriptId, or already the parent's own
        /// id; an id held by another sprite is rejected silently with no notification.
        /// </summary>
        [EditableAttribute(Requires = new string[] { "HasScriptId" }, Help = "~ScriptIdHelp")]
        public ScriptId ScriptId
        {
            get
            {
                if (MyParent != null)
                {
                    return new ScriptId(MyParent.ScriptId);
                }
                return new ScriptId("");
            }
            set
            {
                if (MyParent != null)
                {
                    if (MyParent.ScriptId != value.Value)
                    {
                        Sprite SpriteWithThatScriptId = MyParent.FindScriptId(value.Value);
                        if (string.IsNullOrEmpty(value.Value) || SpriteWithThatScriptId == null || SpriteWithThatScriptId == MyParent)
                        {
                            MyParent.ScriptId = value.Value;
                            GlobalChange.ChangeValue(this, "ScriptId");
                        }
                    }
                }
            }
        }

        [EditableAttribute(Requires = new string[] { "!IsSound", "UseTimeline" }, Help = "~LabelHelp")]
        public string Label
        {
            get
            {
                return MyLabel;
            }
            set
            {
                if (MyLabel != value)
                {
                    MyLabel = value;
                    GlobalChange.ChangeValue(this, "Label");
                }
            }
        }

        [EditableAttribute(Requires = new string[] { "!IsSound" }, Help = "~VisibleHelp")]
        public bool Visible
        {
            get
            {
                return MyVisible;
            }
            set
            {
                if (MyVisible != value)
                {
                    MyVisible = value;
                    GlobalChange.ChangeValue(this, "Visible");
                }
            }
        }

        /// <summary>
        /// Location is the top-left corner: centre minus half the size. With X = 200 and ZoomX =
        /// 1.5, half the width is 75, so the corner is 125. Math.Abs keeps the same corner for
        /// negative zoom. The setter moves the centre back out by the same half size and always
        /// notifies.
        /// </summary>
        [EditableAttribute(Min = -10000, Max = 10000, Requires = new string[] { "!IsSound" }, Help = "~LocationHelp")]
        public PixelSize Location
        {
            get
            {
                return new PixelSize(X - Math.Abs(ZoomX * 50), Y - Math.Abs(ZoomY * 50));
            }
            set
            {
                MyX = (value.X + Math.Abs(MyZoomX * 50));
                MyY = (value.Y + Math.Abs(MyZoomY * 50));
                GlobalChange.ChangeValue(this, "X");
                GlobalChange.ChangeValue(this, "Y");
                GlobalChange.ChangeValue(this, "XY");
            }
        }

        [EditableAttribute(Requires = new string[] { "!IsSound" }, ReadOnly = true, XY = true)]
        public PixelSize XY
        {
            get
            {
                return new PixelSize(this.X, this.Y);
            }
        }

        /// <summary>
        /// Width and height are zoom times 100, so setting a width of 250 gives ZoomX 2.5. This
        /// setter writes the fields directly and skips the -100 to 100 clamp used by ZoomX.
        /// </summary>
        public CenterBound CenterBounds
        {
            get
            {
                return new CenterBound(X, Y, ZoomX * 100, ZoomY * 100);
            }
            set
            {
                MyX = value.CenterX;
                MyY = value.CenterY;
                MyZoomX = value.Width * 0.01;
                MyZoomY = value.Height * 0.01;
                GlobalChange.ChangeValue(this, "Location");
                GlobalChange.ChangeValue(this, "Size");
                GlobalChange.ChangeValue(this, "XY");

            }
        }

        /// <summary>
        /// Resizes while keeping the top-left corner fixed. A zero dimension becomes 1 or -1,
        /// following the sign of the current zoom, so zoom never reaches 0. The old corner is
        /// captured before the zoom changes, then assigned back through Location, which recomputes
        /// the centre.
        /// </summary>
        [EditableAttribute(Min = -10000, Max = 10000, Requires = new string[] { "!IsSound" }, Help = "~FrameSizeHelp")]
        public PixelSize Size
        {
            get
            {
                return new PixelSize(ZoomX * 100, ZoomY * 100);
            }
            set
            {
                if (value.X == 0)
                {
                    if (ZoomX < 0)
                    {
                        value.X = -1;
                    }
                    else
                    {
                        value.X = 1;
                    }
                }
                if (value.Y == 0)
                {
                    if (ZoomY < 0)
                    {
                        value.Y = -1;
                    }
                    else
                    {
                        value.Y = 1;
                    }
                }
                // Example: X = 100 and ZoomX = 1 give a left edge of 50; a new width of 200 sets
                // ZoomX to 2, and restoring the corner moves X to 50 + 100 = 150.
                PixelSize OldLocation = new PixelSize(X - Math.Abs(ZoomX * 50), Y - Math.Abs(ZoomY * 50));
                // The new zoom is written straight to the field, so it is not clamped to 100 the
                // way the ZoomX setter would clamp it.
                MyZoomX = value.X * 0.01;
                MyZoomY = value.Y * 0.01;
                Location = OldLocation;
                GlobalChange.ChangeValue(this, "ZoomX");
                GlobalChange.ChangeValue(this, "ZoomY");
                GlobalChange.ChangeValue(this, "XY");
            }
        }

        /// <summary>
        /// Without the timeline, only a visible frame at time 0 counts. With the timeline, a
        /// visible frame that has started is shown until the next frame in the parent's list
        /// starts. With frames at 0 and 1000, time 500 shows the first and time 1000 shows the
        /// second. A frame not found in the parent's list returns false.
        /// </summary>
        public bool IsVisibleAt(double MovieTime)
        {
            if (UseTimeline)
            {
                if (Visible && MovieTime >= Time)
                {
                    // The loop finds this frame by reference, so the answer depends on the order
                    // of frames in the parent, not on sorting by Time here.
                    for (int i = 0; i < Parent.Count; i++)
                    {
                        if (Parent[i] == this)
                        {
                            if (i == Parent.Count - 1)
                            {
                                return true;
                            }
                            // Only the next entry in the list is checked, so a later start time
                            // for that entry ends this frame's span.
                            if (Parent[i + 1].Time > MovieTime)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                return Visible && Time == 0;
            }
            return false;
        }

        /// <summary>
        /// Play and Loop only matter for sound parents; their Requires lists include IsSound.
        /// </summary>
        [EditableAttribute(Requires = new string[] { "IsSound" }, Help = "~SoundPlayPropertyHelp")]
        public bool Play
        {
            get
            {
                return MyPlay;
            }
            set
            {
                if (MyPlay != value)
                {
                    MyPlay = value;
                    GlobalChange.ChangeValue(this, "Play");
                }
            }
        }

        [EditableAttribute(Requires = new string[] { "Play", "IsSound" }, Help = "~SoundLoopHelp")]
        public bool Loop
        {
            get
            {
                return MyLoop;
            }
            set
            {
                if (MyLoop != value)
                {
                    MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }

        /// <summary>
        /// Stored as given; no range check is done here beyond the editor's Min and Max.
        /// </summary>
        [EditableAttribute(Min = 0, Max = 100, Requires = new string[] { "Visible", "!IsSound" }, Help = "~OpacityHelp")]
        public Percent Opacity
        {
            get
            {
                return MyOpacity;
            }
            set
            {
                if (MyOpacity != value)
                {
                    MyOpacity = value;
                    GlobalChange.ChangeValue(this, "Opacity");
                }
            }
        }

        /// <summary>
        /// Wraps the angle into the range 0 up to 360 before storing: -30 becomes 330 and 725
        /// becomes 5. The passed value is adjusted in place and always notifies, even when
        /// unchanged.
        /// </summary>
        [EditableAttribute(Requires = new string[] { "!IsSound" }, Help = "~RotationHelp")]
        public Degrees Angle
        {
            get
            {
                return MyAngle;
            }
            set
            {
                while (value.Value < 0)
                {
                    value.Value += 360;
                }
                while (value.Value >= 360)
                {
                    value.Value -= 360;
                }
                MyAngle = value;
                GlobalChange.ChangeValue(this, "Angle");
            }
        }

        /// <summary>
        /// Because the stored angle is below 360, the quarter-turn snap can still return 360: an
        /// angle of 350 gives floor(395 / 90) = 4, so 360 rather than 0.
        /// </summary>
        public Degrees ActualAngle
        {
            get
            {
                if (MyParent != null)
                {
                    int Div = MyParent.RotateDivision;
                    double TheA = MyAngle.Value;
                    // A RotateDivision of 360 means no rotation at all. A division of 90 snaps the
                    // angle to the nearest quarter turn. Example: 200 gives (200+45)/90 = 2.72,
                    // floored to 2, so the result is 180. Any other division returns the raw angle.
                    if (Div == 360)
                    {
                        return new Degrees(0);
                    }
                    else if (Div == 90)
                    {
                        return new Degrees(90 * (int)Math.Floor((TheA + (double)45) / (double)90));
                    }
                }
                return MyAngle;
            }
        }

        [EditableAttribute(Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline" }, Help = "~RotateDirHelp")]
        public RotationDirection RotateDir
        {
            get
            {
                return MyRotateDir;
            }
            set
            {
                if (MyRotateDir != value)
                {
                    MyRotateDir = value;
                    GlobalChange.ChangeValue(this, "RotateDir");
                }
            }
        }

        /// <summary>
        /// The setter does not clamp; ToXml writes this value only when it is above zero.
        /// </summary>
        [EditableAttribute(Min = 0, Max = 100, Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline" }, Help = "~RotationsHelp")]
        public int Rotations
        {
            get
            {
                return MyRotations;
            }
            set
            {
                if (MyRotations != value)
                {
                    MyRotations = value;
                    GlobalChange.ChangeValue(this, "Rotations");
                }
            }
        }

        /// <summary>
        /// Skew is stored as an Easing value; ToXml writes it only when its Value is nonzero.
        /// </summary>
        [EditableAttribute(Min = -99, Max = 99, Requires = new string[] { "AllowSkew" }, Help = "~SkewXHelp")]
        public Easing SkewX
        {
            get
            {
                return MySkewX;
            }
            set
            {
                if (MySkewX != value)
                {
                    MySkewX = value;
                    GlobalChange.ChangeValue(this, "SkewX");
                }
            }
        }

        [EditableAttribute(Min = -99, Max = 99, Requires = new string[] { "AllowSkew" }, Help = "~SkewYHelp")]
        public Easing SkewY
        {
            get
            {
                return MySkewY;
            }
            set
            {
                if (MySkewY != value)
                {
                    MySkewY = value;
                    GlobalChange.ChangeValue(this, "SkewY");
                }
            }
        }

        /// <summary>
        /// Notifies only on a real change and also raises Location and XY, which are derived from
        /// the centre.
        /// </summary>
        public double X
        {
            get
            {
                return MyX;
            }
            set
            {
                if (MyX != value)
                {
                    MyX = value;
                    GlobalChange.ChangeValue(this, "X");
                    GlobalChange.ChangeValue(this, "Location");
                    GlobalChange.ChangeValue(this, "XY");
                }
            }
        }

        /// <summary>
        /// Same change check and notifications as X, for the vertical axis.
        /// </summary>
        public double Y
        {
            get
            {
                return MyY;
            }
            set
            {
                if (MyY != value)
                {
                    MyY = value;
                    GlobalChange.ChangeValue(this, "Y");
                    GlobalChange.ChangeValue(this, "Location");
                    GlobalChange.ChangeValue(this, "XY");
                }
            }
        }

        [EditableAttribute(Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline" }, Help = "~EasingTypeHelp")]
        public EasingTypes EasingType
        {
            get
            {
                return MyEasingType;
            }
            set
            {
                if (MyEasingType != value)
                {
                    MyEasingType = value;
                    GlobalChange.ChangeValue(this, "EasingType");
                }
            }
        }

        /// <summary>
        /// Read-only helper used by the "!Linear" requirement on EasingStrength, so the strength is
        /// editable only for non-linear easing.
        /// </summary>
        public bool Linear
        {
            get
            {
                return MyEasingType == EasingTypes.Linear;
            }
        }

        /// <summary>
        /// Stored as a Percent; ToXml leaves it out when it equals 100, matching the field default.
        /// </summary>
        [EditableAttribute(Min = 0, Max = 100, Requires = new string[] { "Visible", "!IsSound", "!Linear", "UseTimeline", "Transition" }, Help = "~EasingStrengthHelp")]
        public Percent EasingStrength
        {
            get
            {
                return MyEasingStrength;
            }
            set
            {
                if (MyEasingStrength != value)
                {
                    MyEasingStrength = value;
                    GlobalChange.ChangeValue(this, "EasingStrength");
                }
            }
        }

        /// <summary>
        /// Curve defaults to 0 and is written to XML only when nonzero.
        /// </summary>
        [EditableAttribute(Min = -100, Max = 100, Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline" }, Help = "~CurveHelp", Version = 3)]
        public Easing Curve
        {
            get
            {
                return MyCurve;
            }
            set
            {
                if (MyCurve != value)
                {
                    MyCurve = value;
                    GlobalChange.ChangeValue(this, "Curve");
                }
            }
        }

        /// <summary>
        /// The getter reports false whenever the timeline is off, whatever is stored. ToXml writes
        /// the stored field, so the saved value survives turning the timeline off and on.
        /// </summary>
        [EditableAttribute(Requires = new string[] { "Visible", "!IsSound", "UseTimeline" }, Help = "~TransitionHelp")]
        public bool Transition
        {
            get
            {
                return (MyTransition && UseTimeline);
            }
            set
            {
                if (MyTransition != value)
                {
                    MyTransition = value;
                    GlobalChange.ChangeValue(this, "Transition");
                }
            }
        }

        /// <summary>
        /// No change check or range check; the setter always notifies.
        /// </summary>
        public int Time
        {
            get
            {
                return MyTime;
            }
            set
            {
                MyTime = value;
                GlobalChange.ChangeValue(this, "Time");
            }
        }

        #endregion

        #region IEditableObject Members

        /// <summary>
        /// Writes a single self-closing Frame element, indented by three tabs and ending in CRLF.
        /// time, x, y, zoomx, zoomy, rotatedir and transition are always written. The others are
        /// written only when they differ from the value the XML constructor would use when the
        /// attribute is missing: empty label, zero skew, angle and curve, 100 opacity and strength,
        /// not visible, playing and not looping.
        /// </summary>
        public string ToXml()
        {
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            Result.Append("\t\t\t<Frame");
            if (!string.IsNullOrEmpty(Label))
            {
                // The label test uses the property but writes the field; both return the same
                // stored string.
                Result.Append(" label=\"" + Tools.XmlEncode(MyLabel) + "\"");
            }
            Result.Append(" time=\"" + Time + "\"");
            Result.Append(" x=\"" + Tools.ToMoney(X) + "\"");
            Result.Append(" y=\"" + Tools.ToMoney(Y) + "\"");
            Result.Append(" zoomx=\"" + Tools.ToMoney(ZoomX) + "\"");
            Result.Append(" zoomy=\"" + Tools.ToMoney(ZoomY) + "\"");
            if (SkewX.Value != 0)
            {
                Result.Append(" skewx=\"" + Tools.ToMoney(SkewX.Value) + "\"");
            }
            if (SkewY.Value != 0)
            {
                Result.Append(" skewy=\"" + Tools.ToMoney(SkewY.Value) + "\"");
            }
            if (Angle.Value != 0)
            {
                Result.Append(" angle=\"" + Angle.ToString() + "\"");
            }
            if (Opacity.Value != 100)
            {
                Result.Append(" opacity=\"" + Opacity + "\"");
            }
            if (EasingStrength.Value != 100)
            {
                Result.Append(" easingstrength=\"" + EasingStrength + "\"");
            }
            if (Curve.Value != 0)
            {
                Result.Append(" curve=\"" + Tools.ToMoney(Curve.Value) + "\"");
            }
            Result.Append(" rotatedir=\"" + RotateDir + "\"");
            // Only non-linear easing types are written.
            if (MyEasingType != EasingTypes.Linear)
            {
                Result.Append(" easingtype=\"" + EasingType + "\"");
            }
            if (Rotations > 0)
            {
                Result.Append(" rotations=\"" + Rotations + "\"");
            }

            if (Visible)
            {
                Result.Append(" visible=\"" + Visible + "\"");
            }
            Result.Append(" transition=\"" + MyTransition + "\"");
            if (!Play)
            {
                Result.Append(" play=\"" + Play + "\"");
            }
            if (Loop)
            {
                Result.Append(" loop=\"" + Loop + "\"");
            }
            Result.Append(" />\r\n");
            return Result.ToString();
        }

        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("Frame");
        }

        public LangText GetEditorName()
        {
            // The name key is a tilde followed by the runtime type name, for example "~Frame" for
            // this class.
            return new LangText("~" + GetType().Name);
        }

        #endregion

        #region ITimelineControl Members

        /// <summary>
        /// Returns 1, so the editor image is drawn square.
        /// </summary>
        public double GetEditorImageRatio()
        {
            return 1;
        }

        #endregion


        #region ITimelineControl Members

        public void RenderPreview(RenderGraphics Canvas, System.Drawing.Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
        }

        #endregion
    }

    /// <summary>
    /// Plain holder of a parent's position, size, angle, opacity and zoom. The field initializers
    /// are always replaced, since the only constructor assigns all eight fields.
    /// </summary>
    class ParentPosition
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public double Angle;
        public double Opacity = 100;
        public double ZoomX = 1;
        public double ZoomY = 1;

        public ParentPosition(double NewX, double NewY, double NewWidth, double NewHeight, double NewAngle, double NewOpacity, double NewZoomX, double NewZoomY)
        {
            X = NewX;
            Y = NewY;
            Width = NewWidth;
            Height = NewHeight;
            Angle = NewAngle;
            Opacity = NewOpacity;
            ZoomX = NewZoomX;
            ZoomY = NewZoomY;
        }
    }

}
