using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;
using ZalneMex;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using DalraNia.AudioVideo;
using DalraNia.Exporters;

namespace DalraNia.Animation
{
    /// <summary>
    /// One placed copy of a library item on a layer: its keyframes kept in time order, the name of
    /// the item it shows, its script id and editor flags. Render works out the in-between pose at a
    /// time and keeps its place on the screen, which hit-testing and the grab handles then use.
    /// The class name is checked by the script runtime, so it must stay Sprite.
    /// </summary>
    class Sprite : IUndoItemList
    {
        Layer MyParent;
        List<Frame> MyFrames = new List<Frame>();
        string MyItemName;
        string MyScriptId;
        bool MyUseTimeline = true;
        bool MyLock;
        bool MyHidden;

        // Player state, never saved.
        bool MyOver;
        bool MyPressed;
        bool MyToggle;
        ItemState MyState;

        // Where the last Render put the sprite on the screen: centre, signed size (negative means
        // flipped), angle and skew. Hit-testing and the grab handles work from these.
        Frame MyCurrentFrame;
        bool MyIsCurrentVisible;
        double MyScreenX;
        double MyScreenY;
        double MyScreenWidth;
        double MyScreenHeight;
        double MyScreenAngle;
        bool MyIsLine;

        /// <summary>
        /// Half the side of a grab handle in pixels, and the distance of the rotate handle from
        /// the right edge, on the frame's x axis that the editor measures its angle from.
        /// </summary>
        const int GrabSize = 4;
        const int RotateGap = 20;

        public Sprite(Layer NewParent)
        {
            MyParent = NewParent;
        }

        /// <summary>
        /// Reads a Sprite element: the attributes item, scriptid, usetimeline, lock and hidden,
        /// and each Frame child in any letter case. Missing attributes keep the defaults.
        /// </summary>
        public Sprite(Layer NewParent, XmlNode N)
        {
            MyParent = NewParent;
            if (N.Attributes["item"] != null) MyItemName = N.Attributes["item"].Value;
            if (N.Attributes["scriptid"] != null) MyScriptId = N.Attributes["scriptid"].Value;
            if (N.Attributes["usetimeline"] != null) MyUseTimeline = Convert.ToBoolean(N.Attributes["usetimeline"].Value);
            if (N.Attributes["lock"] != null) MyLock = Convert.ToBoolean(N.Attributes["lock"].Value);
            if (N.Attributes["hidden"] != null) MyHidden = Convert.ToBoolean(N.Attributes["hidden"].Value);
            XmlNode C = N.FirstChild;
            while (C != null)
            {
                switch (Tools.StringToLower(C.Name))
                {
                    case "frame":
                        MyFrames.Add(new Frame(this, C));
                        break;
                }
                C = C.NextSibling;
            }
            Sort();
        }

        /// <summary>
        /// Deep copy: every frame is duplicated with this sprite as its owner. Player state is not
        /// copied.
        /// </summary>
        public Sprite(Sprite Copy, Layer NewParent)
        {
            MyParent = NewParent;
            MyItemName = Copy.ItemName;
            MyScriptId = Copy.ScriptId;
            MyUseTimeline = Copy.UseTimeline;
            MyLock = Copy.Lock;
            MyHidden = Copy.Hidden;
            for (int i = 0; i < Copy.Count; i++)
            {
                MyFrames.Add(Copy[i].Duplicate(this));
            }
        }

        public Sprite Duplicate(Layer NewParent)
        {
            return new Sprite(this, NewParent);
        }

        /// <summary>
        /// Compares the stored values, then the frames in order.
        /// </summary>
        public bool Match(Sprite OldSprite)
        {
            if (MyItemName != OldSprite.ItemName) return false;
            if (MyScriptId != OldSprite.ScriptId) return false;
            if (MyUseTimeline != OldSprite.UseTimeline) return false;
            if (MyLock != OldSprite.Lock) return false;
            if (MyHidden != OldSprite.Hidden) return false;
            if (MyFrames.Count != OldSprite.Count) return false;
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (!MyFrames[i].Match(OldSprite[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Flags equal to their defaults are left out; the XML constructor reads them back.
        /// </summary>
        public string ToXml()
        {
            StringBuilder OutText = new StringBuilder();
            OutText.Append("\t\t<Sprite item=\"" + Tools.XmlEncode(MyItemName) + "\"");
            if (!string.IsNullOrEmpty(MyScriptId)) OutText.Append(" scriptid=\"" + Tools.XmlEncode(MyScriptId) + "\"");
            if (!MyUseTimeline) OutText.Append(" usetimeline=\"" + MyUseTimeline + "\"");
            if (MyLock) OutText.Append(" lock=\"" + MyLock + "\"");
            if (MyHidden) OutText.Append(" hidden=\"" + MyHidden + "\"");
            OutText.Append(">\r\n");
            for (int i = 0; i < MyFrames.Count; i++)
            {
                OutText.Append(MyFrames[i].ToXml());
            }
            OutText.Append("\t\t</Sprite>\r\n");
            return OutText.ToString();
        }

        #region Properties

        public Layer Parent
        {
            get { return MyParent; }
        }

        public object ParentItem
        {
            get { return MyParent; }
            set { MyParent = (Layer)value; }
        }

        public ISceneHolder FindHolder
        {
            get
            {
                if (MyParent != null && MyParent.Parent != null)
                {
                    return MyParent.Parent.Parent;
                }
                return null;
            }
        }

        public Sprite FindScriptId(string NewId)
        {
            ISceneHolder Holder = FindHolder;
            if (Holder == null) return null;
            return Holder.FindScriptId(NewId);
        }

        /// <summary>
        /// The name of the library item shown; the key into the library.
        /// </summary>
        public string ItemName
        {
            get { return MyItemName; }
            set
            {
                if (MyItemName != value)
                {
                    MyItemName = value;
                    GlobalChange.ChangeValue(this, "ItemName");
                }
            }
        }

        public string ScriptId
        {
            get { return MyScriptId; }
            set
            {
                if (MyScriptId != value)
                {
                    MyScriptId = value;
                    GlobalChange.ChangeValue(this, "ScriptId");
                }
            }
        }

        /// <summary>
        /// False means the sprite has a single pose (the frame at time 0) for the whole scene,
        /// which scripts may change through State.
        /// </summary>
        public bool UseTimeline
        {
            get { return MyUseTimeline; }
            set
            {
                if (MyUseTimeline != value)
                {
                    MyUseTimeline = value;
                    GlobalChange.ChangeValue(this, "UseTimeline");
                }
            }
        }

        public bool Lock
        {
            get { return MyLock; }
            set
            {
                MyLock = value;
                GlobalChange.ChangeValue(this, "Lock");
            }
        }

        public bool Hidden
        {
            get { return MyHidden; }
            set
            {
                MyHidden = value;
                GlobalChange.ChangeValue(this, "Hidden");
            }
        }

        public bool Over
        {
            get { return MyOver; }
            set { MyOver = value; }
        }

        public bool Pressed
        {
            get { return MyPressed; }
            set { MyPressed = value; }
        }

        public bool Toggle
        {
            get { return MyToggle; }
            set { MyToggle = value; }
        }

        /// <summary>
        /// The scripted pose of a sprite that does not use the timeline; null when none is set.
        /// </summary>
        public ItemState State
        {
            get { return MyState; }
            set { MyState = value; }
        }

        ILibraryItem FindItem
        {
            get
            {
                ISceneHolder Holder = FindHolder;
                if (Holder == null || Holder.Library == null) return null;
                return Holder.Library[MyItemName];
            }
        }

        public bool AllowSkew
        {
            get { return FindItem != null && FindItem.AllowSkew; }
        }

        public bool HasScriptId
        {
            get { return FindItem != null && FindItem.HasScriptId; }
        }

        public int RotateDivision
        {
            get
            {
                if (FindItem == null) return 0;
                return FindItem.RotateDivision;
            }
        }

        public bool IsSound
        {
            get { return FindHolder != null && FindHolder.Library != null && FindHolder.Library.IsSound(MyItemName); }
        }

        public bool IsTimeline
        {
            get { return FindHolder != null && FindHolder.Library != null && FindHolder.Library.IsTimeline(MyItemName); }
        }

        /// <summary>
        /// Whether the UseTimeline choice is offered: any item that exists and is not a sound.
        /// </summary>
        public bool HasUseTimeline
        {
            get { return FindItem != null && !IsSound; }
        }

        /// <summary>
        /// The single pose of a sprite that does not use the timeline: its frame at time 0.
        /// </summary>
        public Frame StateFrame
        {
            get
            {
                for (int i = 0; i < MyFrames.Count; i++)
                {
                    if (MyFrames[i].Time == 0) return MyFrames[i];
                }
                return null;
            }
        }

        /// <summary>
        /// The keyframe in force when the sprite was last rendered, or null.
        /// </summary>
        public Frame CurrentFrame
        {
            get { return MyCurrentFrame; }
        }

        /// <summary>
        /// Whether the last Render showed the sprite.
        /// </summary>
        public bool IsCurrentVisible
        {
            get { return MyIsCurrentVisible; }
        }

        /// <summary>
        /// The on-screen centre from the last Render, which rotate drags turn around.
        /// </summary>
        public Point CenterGrab
        {
            get { return new Point(Tools.RoundDouble(MyScreenX), Tools.RoundDouble(MyScreenY)); }
        }

        #endregion

        #region Frame list

        public int Count
        {
            get { return MyFrames.Count; }
        }

        public Frame this[int Index]
        {
            get { return MyFrames[Index]; }
        }

        /// <summary>
        /// Appends without sorting; call Sort afterwards.
        /// </summary>
        public void AddFrame(Frame NewFrame)
        {
            MyFrames.Add(NewFrame);
            GlobalChange.ChangeValue(this, "AddItem");
        }

        public void RemoveFrame(ITimelineFrame NewFrame)
        {
            MyFrames.Remove((Frame)NewFrame);
            GlobalChange.ChangeValue(this, "RemoveItem");
        }

        public bool HasFrame(int Time)
        {
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i].Time == Time) return true;
            }
            return false;
        }

        /// <summary>
        /// Stable bubble sort by Time; raises "LastTime" only when something moved.
        /// </summary>
        public void Sort()
        {
            Frame Temp = null;
            bool Done = false;
            bool Changed = false;
            do
            {
                Done = false;
                for (int i = 0; i < MyFrames.Count - 1; i++)
                {
                    if (MyFrames[i].Time > MyFrames[i + 1].Time)
                    {
                        Temp = MyFrames[i];
                        MyFrames[i] = MyFrames[i + 1];
                        MyFrames[i + 1] = Temp;
                        Done = true;
                        Changed = true;
                    }
                }
            } while (Done);
            if (Changed)
            {
                GlobalChange.ChangeValue(this, "LastTime");
            }
        }

        /// <summary>
        /// One past the last frame's time, or 0 with no frames. A sprite that does not use the
        /// timeline holds one pose for the whole scene and so does not lengthen it.
        /// </summary>
        public int LastTime
        {
            get
            {
                if (MyFrames.Count == 0 || !MyUseTimeline) return 0;
                return MyFrames[MyFrames.Count - 1].Time + 1;
            }
        }

        /// <summary>
        /// Undo hook; the inserted frame is also selected.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (Index <= MyFrames.Count && Index >= 0)
            {
                MyFrames.Insert(Index, (Frame)NewItem);
                if (FindHolder != null) LocalChange.Get(FindHolder).SelectedFrame = (ITimelineFrame)NewItem;
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }

        public void RemoveItem(object NewItem)
        {
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i] == (Frame)NewItem)
                {
                    MyFrames.RemoveAt(i);
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    return;
                }
            }
        }

        #endregion

        #region State at a time

        /// <summary>
        /// The keyframe in force at Time: the last frame at or before it, or the frame at 0 when
        /// the sprite does not use the timeline.
        /// </summary>
        public Frame GetFrameAt(double Time)
        {
            if (!MyUseTimeline) return StateFrame;
            Frame Found = null;
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i].Time <= Time) Found = MyFrames[i];
                else break;
            }
            return Found;
        }

        /// <summary>
        /// The pose at Time, or null when the sprite has no frame in force yet. Between a frame
        /// with a transition and the next one, position, size, skew, opacity and angle move by the
        /// first frame's easing (on an arc when it has a curve); otherwise the frame is held.
        /// Width and Height are the frame size, ZoomX*100 by ZoomY*100.
        /// </summary>
        public ItemState GetStateAt(double Time)
        {
            if (!MyUseTimeline)
            {
                if (MyState != null) return MyState;
                if (StateFrame == null) return null;
                return new ItemState(this);
            }
            Frame OldFrame = null;
            Frame NewFrame = null;
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i].Time <= Time)
                {
                    OldFrame = MyFrames[i];
                }
                else
                {
                    NewFrame = MyFrames[i];
                    break;
                }
            }
            if (OldFrame == null) return null;
            ItemState S = new ItemState(this);
            double TimePer = 0;
            if (NewFrame != null && OldFrame.Transition)
            {
                TimePer = EasingFunctions.Calculate(OldFrame.EasingType, (Time - OldFrame.Time) / (double)(NewFrame.Time - OldFrame.Time), (double)OldFrame.EasingStrength);
            }
            else
            {
                NewFrame = OldFrame;
            }
            if (OldFrame.Transition && (double)OldFrame.Curve != 0 && (OldFrame.X != NewFrame.X || OldFrame.Y != NewFrame.Y))
            {
                CurveDetails Details = Tools.GetCurve(OldFrame.X, OldFrame.Y, NewFrame.X, NewFrame.Y, (double)OldFrame.Curve);
                double Angle = (Details.StartAngle + (Details.SweepAngle * TimePer)) * (Math.PI / 180d);
                S.X = Details.Center.X + Details.Radius * Math.Cos(Angle);
                S.Y = Details.Center.Y + Details.Radius * Math.Sin(Angle);
            }
            else
            {
                S.X = OldFrame.X + TimePer * (NewFrame.X - OldFrame.X);
                S.Y = OldFrame.Y + TimePer * (NewFrame.Y - OldFrame.Y);
            }
            S.Width = (OldFrame.ZoomX + TimePer * (NewFrame.ZoomX - OldFrame.ZoomX)) * 100;
            S.Height = (OldFrame.ZoomY + TimePer * (NewFrame.ZoomY - OldFrame.ZoomY)) * 100;
            if (AllowSkew)
            {
                S.SkewX = (double)OldFrame.SkewX + TimePer * ((double)NewFrame.SkewX - (double)OldFrame.SkewX);
                S.SkewY = (double)OldFrame.SkewY + TimePer * ((double)NewFrame.SkewY - (double)OldFrame.SkewY);
            }
            S.Opacity = Math.Max(0, Math.Min(100, (double)OldFrame.Opacity + TimePer * ((double)NewFrame.Opacity - (double)OldFrame.Opacity)));
            S.Angle = GetTransitionAngle((double)OldFrame.Angle, (double)NewFrame.Angle, OldFrame.Rotations, OldFrame.RotateDir, TimePer);
            S.Visible = OldFrame.Visible;
            return S;
        }

        /// <summary>
        /// The angle a fraction TimePer of the way from Old to New. The direction decides which
        /// way round the circle it turns (Shortest and Longest compare both ways), and each extra
        /// rotation adds a full turn in that direction.
        /// </summary>
        public static double GetTransitionAngle(double Old, double New, int Rotations, RotationDirection Dir, double TimePer)
        {
            double End = New;
            bool IsClockwise = false;
            double Forward = End >= Old ? End - Old : End + 360 - Old;
            double Backward = 360 - Forward;
            switch (Dir)
            {
                case RotationDirection.Clockwise:
                    IsClockwise = true;
                    break;
                case RotationDirection.Shortest:
                    IsClockwise = Forward < Backward;
                    break;
                case RotationDirection.Longest:
                    IsClockwise = Forward > Backward;
                    break;
            }
            if (IsClockwise)
            {
                if (End < Old) End += 360;
                End += Rotations * 360;
            }
            else
            {
                if (End > Old) End -= 360;
                End -= Rotations * 360;
            }
            return Old + TimePer * (End - Old);
        }

        /// <summary>
        /// The angle used for drawing: a RotateDivision of 360 means no rotation, 90 snaps to
        /// quarter turns (as Frame.ActualAngle).
        /// </summary>
        double GetActualAngle(double Angle)
        {
            int Div = RotateDivision;
            if (Div == 360) return 0;
            if (Div == 90) return 90 * (int)Math.Floor((Angle + 45d) / 90d);
            return Angle;
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Starts, loops or stops this sprite's sound when it has a frame exactly at Time. Players
        /// are shared by item name through Sounds. Returns an error text, or null.
        /// </summary>
        public string PlaySounds(int Time, Library Lib, Dictionary<string, AudioPlayer> Sounds)
        {
            if (Lib == null || !Lib.IsSound(MyItemName)) return null;
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i].Time != Time) continue;
                Frame F = MyFrames[i];
                AudioPlayer Player = null;
                if (Sounds.ContainsKey(MyItemName))
                {
                    Player = Sounds[MyItemName];
                }
                else
                {
                    SoundItem Sound = (SoundItem)Lib[MyItemName];
                    if (Sound.Type == LibraryItemTypes.Sound)
                    {
                        Player = new AudioPlayer((byte[])Sound.Value);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Sound.MP3Url)) return null;
                        string Message = null;
                        string Path = Cache.Get(Sound.MP3Url, "mp3", ref Message);
                        if (Path == null) return Lang.Get("ErrorSoundDownloading");
                        Player = new AudioPlayer(Path);
                    }
                    Sounds.Add(MyItemName, Player);
                }
                if (!F.Play) Player.Stop();
                else if (F.Loop) Player.PlayLoop();
                else Player.Play();
                if (Player.HasError) return Player.Error;
                return null;
            }
            return null;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Items the player shows through a hosted control rather than by drawing.
        /// </summary>
        static bool IsControlItem(LibraryItemTypes Type)
        {
            switch (Type)
            {
                case LibraryItemTypes.TextBox:
                case LibraryItemTypes.InputText:
                case LibraryItemTypes.InputMultilineText:
                case LibraryItemTypes.InputPassword:
                case LibraryItemTypes.InputSelect:
                case LibraryItemTypes.InputCheckbox:
                case LibraryItemTypes.InputOption:
                case LibraryItemTypes.InputHidden:
                case LibraryItemTypes.ImageGrid:
                case LibraryItemTypes.YouTube:
                case LibraryItemTypes.Vimeo:
                case LibraryItemTypes.Video:
                case LibraryItemTypes.Page:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Works out the pose at Time and keeps its screen place; returns false when the sprite
        /// is not shown.
        /// </summary>
        bool UpdateScreen(double Time, Library Lib, int BLeft, int BTop, double ZoomX, double ZoomY, bool Edit, out ItemState S, out ILibraryItem LibItem)
        {
            MyIsCurrentVisible = false;
            MyCurrentFrame = GetFrameAt(Time);
            S = null;
            LibItem = Lib == null ? null : Lib[MyItemName];
            if (LibItem == null || (Edit && MyHidden)) return false;
            if (LibItem.Type == LibraryItemTypes.Sound || LibItem.Type == LibraryItemTypes.SoundLink) return false;
            S = GetStateAt(Time);
            if (S == null || !S.Visible) return false;
            MyIsLine = LibItem.Type == LibraryItemTypes.Line;
            MyScreenX = BLeft + S.X * ZoomX;
            MyScreenY = BTop + S.Y * ZoomY;
            MyScreenWidth = S.Width * ZoomX;
            MyScreenHeight = S.Height * ZoomY;
            MyScreenAngle = GetActualAngle(S.Angle);
            MyIsCurrentVisible = true;
            return true;
        }

        /// <summary>
        /// The unrotated on-screen box, with a positive size.
        /// </summary>
        Rectangle ScreenBox
        {
            get
            {
                int W = Math.Max(1, Tools.RoundDouble(Math.Abs(MyScreenWidth)));
                int H = Math.Max(1, Tools.RoundDouble(Math.Abs(MyScreenHeight)));
                return new Rectangle(Tools.RoundDouble(MyScreenX - W / 2d), Tools.RoundDouble(MyScreenY - H / 2d), W, H);
            }
        }

        public void Render(RenderGraphics Canvas, Rectangle Bounds, double Time, Library Lib, int BLeft, int BTop, double ZoomX, double ZoomY, out bool HasObject, bool Edit, ParentPosition ParentPos)
        {
            HasObject = false;
            ItemState S;
            ILibraryItem LibItem;
            if (!UpdateScreen(Time, Lib, BLeft, BTop, ZoomX, ZoomY, Edit, out S, out LibItem)) return;
            bool IsControl = IsControlItem(LibItem.Type);
            HasObject = IsControl;
            // In the player a hosted control draws itself; RenderObjects places it.
            if (IsControl && !Edit) return;

            double Opacity = S.Opacity;
            if (ParentPos != null) Opacity = Opacity * ParentPos.Opacity / 100d;
            float Alpha = (float)(Opacity / 100d);
            Rectangle Box = ScreenBox;
            float CX = (float)MyScreenX;
            float CY = (float)MyScreenY;

            Canvas.SaveState();
            Canvas.RotateTransformAt((float)MyScreenAngle, CX, CY);
            Canvas.SkewTransformAt((float)S.SkewX, (float)S.SkewY, CX, CY);
            // A negative size mirrors the item about its centre.
            float FlipX = MyScreenWidth < 0 ? -1f : 1f;
            float FlipY = MyScreenHeight < 0 ? -1f : 1f;
            if (FlipX < 0 || FlipY < 0)
            {
                Canvas.MultiplyTransform(new RenderMatrix(FlipX, 0, 0, FlipY, CX - FlipX * CX, CY - FlipY * CY));
            }

            RenderImage Image = null;
            bool DisposeImage = true;
            Size ImageSize = new Size(Box.Width, Box.Height);
            switch (LibItem.Type)
            {
                case LibraryItemTypes.Image:
                    Image = (RenderImage)LibItem.Value;
                    DisposeImage = false;
                    break;
                case LibraryItemTypes.Text:
                    Image = PNGRender.TextImage((Text)LibItem, ImageSize, ZoomX, ZoomY);
                    break;
                case LibraryItemTypes.Button:
                case LibraryItemTypes.ToggleButton:
                    if (MyPressed || MyToggle) Image = PNGRender.ButtonPressImage(Lib, (Button)LibItem, ImageSize, ZoomX, ZoomY, false);
                    else if (MyOver) Image = PNGRender.ButtonOverImage(Lib, (Button)LibItem, ImageSize, ZoomX, ZoomY, false);
                    else Image = PNGRender.ButtonImage(Lib, (Button)LibItem, ImageSize, ZoomX, ZoomY, false);
                    break;
                case LibraryItemTypes.Drawing:
                    Image = PNGRender.Drawing(Lib, (Drawing)LibItem, ImageSize);
                    break;
                case LibraryItemTypes.Video:
                    Image = PNGRender.VideoImage(Lib, (Video)LibItem, ImageSize, ZoomX, ZoomY, true);
                    break;
                case LibraryItemTypes.InputCheckbox:
                case LibraryItemTypes.InputOption:
                    Image = PNGRender.CheckboxImage((InputCheckbox)LibItem, ImageSize, ZoomX, ZoomY, false, false, false);
                    break;
                case LibraryItemTypes.Line:
                    RenderLine(Canvas, (Line)LibItem, Box, Math.Min(Math.Abs(ZoomX), Math.Abs(ZoomY)), Alpha);
                    break;
                case LibraryItemTypes.ImageViewer:
                case LibraryItemTypes.ImageSequence:
                    RenderImageList(Canvas, LibItem, Lib, Box, Alpha, Edit);
                    break;
                case LibraryItemTypes.Link:
                    Link L = (Link)LibItem;
                    Color LinkColor = MyPressed ? L.PressColor : (MyOver ? L.OverColor : L.Color);
                    RenderBrush LinkBrush = new RenderBrush(Color.FromArgb((int)(LinkColor.A * Alpha), LinkColor));
                    L.Font.Render(Canvas, L.Content, LinkBrush, Box, ZoomY, false, false, false, true);
                    LinkBrush.Dispose();
                    break;
                case LibraryItemTypes.HTML:
                    RenderHTML(Canvas, (HTMLItem)LibItem, Box, Math.Min(Math.Abs(ZoomX), Math.Abs(ZoomY)), Alpha, Edit);
                    break;
                case LibraryItemTypes.Timeline:
                    Timeline T = (Timeline)LibItem;
                    double TimelineTime = Edit ? 0 : T.GetIdDetails(this).Frame;
                    Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
                    T.TimelineData.Render(Canvas, Box, TimelineTime, null, false, true, false,
                        new ParentPosition(S.X, S.Y, S.Width, S.Height, MyScreenAngle, Opacity, ZoomX, ZoomY));
                    break;
                default:
                    if (LibItem is Shape)
                    {
                        Image = PNGRender.ShapeImage((Shape)LibItem, Box.Width, Box.Height);
                    }
                    else
                    {
                        RenderPlaceholder(Canvas, LibItem, Box);
                    }
                    break;
            }
            if (Image != null)
            {
                Canvas.DrawImage(Image, Box, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, Alpha);
                if (DisposeImage) Image.Dispose();
            }
            Canvas.RestoreState();
        }

        /// <summary>
        /// A line runs along the width through the centre, so its two ends are the StartLine and
        /// EndLine grabs.
        /// </summary>
        void RenderLine(RenderGraphics Canvas, Line LineItem, Rectangle Box, double Zoom, float Alpha)
        {
            if (LineItem.BorderType == BorderTypes.None) return;
            Color C = Color.FromArgb((int)(LineItem.BorderColor.A * Alpha), LineItem.BorderColor);
            RenderPen Pen = new RenderPen(C, (float)Math.Max(1, LineItem.BorderWidth * Zoom));
            float MidY = Box.Top + Box.Height / 2f;
            Canvas.DrawLine(Pen, (float)Box.Left, MidY, (float)Box.Right, MidY);
            Pen.Dispose();
        }

        /// <summary>
        /// An image viewer or sequence shows its current image; in the editor, or before the
        /// player has a state, the first image of its list.
        /// </summary>
        void RenderImageList(RenderGraphics Canvas, ILibraryItem LibItem, Library Lib, Rectangle Box, float Alpha, bool Edit)
        {
            ImageList List;
            ImageViewScale Scale;
            ImageViewerState State = null;
            if (LibItem is ImageViewer)
            {
                List = ((ImageViewer)LibItem).ImageList;
                Scale = ((ImageViewer)LibItem).ImageScale;
                if (!Edit) State = ((ImageViewer)LibItem).GetIdDetails(this);
            }
            else
            {
                List = ((ImageSequence)LibItem).ImageList;
                Scale = ((ImageSequence)LibItem).ImageScale;
                if (!Edit) State = ((ImageSequence)LibItem).GetIdDetails(this);
            }
            int Index = 0;
            if (State != null && State.List != null)
            {
                List = State.List;
                Index = State.CurrentImage;
            }
            if (List == null || Index < 0 || Index >= List.Count) return;
            BitmapItem B = Lib[List[Index].Name] as BitmapItem;
            if (B == null) return;
            Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
            DrawImage(Canvas, (RenderImage)B.Value, Box, Scale, Alpha);
        }

        /// <summary>
        /// An HTML item shows its fill, its border and its text with the tags left out; in the
        /// player, the content a script has set for its id.
        /// </summary>
        void RenderHTML(RenderGraphics Canvas, HTMLItem Item, Rectangle Box, double Zoom, float Alpha, bool Edit)
        {
            if (Item.FillType == BasicFillTypes.Solid)
            {
                RenderBrush Back = new RenderBrush(Color.FromArgb((int)(Item.Color.A * Alpha), Item.Color));
                Canvas.FillRectangle(Back, Box);
                Back.Dispose();
            }
            if (Item.BorderType != BorderTypes.None && Item.BorderWidth > 0)
            {
                RenderPen Pen = new RenderPen(Color.FromArgb((int)(Item.BorderColor.A * Alpha), Item.BorderColor), (float)Math.Max(1, Item.BorderWidth * Zoom));
                Canvas.DrawRectangle(Pen, Box);
                Pen.Dispose();
            }
            string Html = (Edit ? Item.HTML.Value : Item.GetContent(MyScriptId)) ?? "";
            RenderBrush TextBrush = new RenderBrush(Color.FromArgb((int)(255 * Alpha), Color.Black));
            Box.Inflate(-(int)(Item.Padding * Zoom), -(int)(Item.Padding * Zoom));
            ZalneMex.Utilities.Art.DrawTextLeft(Canvas, System.Text.RegularExpressions.Regex.Replace(Html, "<[^>]*>", ""), (float)(ZalneMex.Utilities.Art.TextHeight * Zoom), TextBrush, Box);
            TextBrush.Dispose();
        }

        /// <summary>
        /// Items with nothing to draw in the editor (hosted controls, web items, files) show a
        /// light box with their editor icon.
        /// </summary>
        void RenderPlaceholder(RenderGraphics Canvas, ILibraryItem LibItem, Rectangle Box)
        {
            RenderBrush Back = new RenderBrush(Color.FromArgb(60, Color.Gray));
            Canvas.FillRectangle(Back, Box);
            Back.Dispose();
            RenderPen Pen = new RenderPen(Color.Gray);
            Canvas.DrawRectangle(Pen, Box);
            Pen.Dispose();
            ZalneMex.Controls.IEditableObject Editable = LibItem as ZalneMex.Controls.IEditableObject;
            if (Editable != null)
            {
                RenderImage Icon = Editable.GetEditorImage();
                if (Icon != null && Icon.Width <= Box.Width && Icon.Height <= Box.Height)
                {
                    Canvas.DrawImage(Icon, Box.Left + (Box.Width - Icon.Width) / 2, Box.Top + (Box.Height - Icon.Height) / 2, Icon.Width, Icon.Height);
                }
            }
        }

        /// <summary>
        /// Places this sprite's hosted control, if any, over its box and shows it while the
        /// sprite is visible.
        /// </summary>
        public void RenderObjects(RenderGraphics Canvas, Rectangle Bounds, double Time, Library Lib, int BLeft, int BTop, double ZoomX, double ZoomY, Dictionary<Sprite, IControl> ControlItems, bool Edit, ParentPosition ParentPos)
        {
            if (ControlItems == null || !ControlItems.ContainsKey(this)) return;
            IControl Control = ControlItems[this];
            ItemState S;
            ILibraryItem LibItem;
            bool Show = UpdateScreen(Time, Lib, BLeft, BTop, ZoomX, ZoomY, Edit, out S, out LibItem);
            if (Show)
            {
                Rectangle Box = ScreenBox;
                RenderControl R = Control as RenderControl;
                System.Windows.Forms.Control W = Control as System.Windows.Forms.Control;
                if (R != null && R.Bounds != Box) R.Bounds = Box;
                else if (W != null && W.Bounds != Box) W.Bounds = Box;
            }
            if (Control.Visible != Show) Control.Visible = Show;
        }

        /// <summary>
        /// The i-th image of a grid's list, from the library; null when it is not an image.
        /// </summary>
        public static RenderImage GetImage(ImageGrid Grid, Library Lib, int Index)
        {
            if (Grid.ImageList == null || Index < 0 || Index >= Grid.ImageList.Count) return null;
            BitmapItem B = Lib[Grid.ImageList[Index].Name] as BitmapItem;
            if (B == null) return null;
            return (RenderImage)B.Value;
        }

        /// <summary>
        /// Draws an image into Box: Center keeps its size, Fit shows all of it, Fill covers the
        /// box (the caller clips), Stretch fills the box exactly. Opacity runs from 0 to 1.
        /// </summary>
        public static void DrawImage(RenderGraphics Canvas, RenderImage Image, Rectangle Box, ImageViewScale Scale, double Opacity)
        {
            if (Image == null || Image.Width == 0 || Image.Height == 0) return;
            double W = Image.Width;
            double H = Image.Height;
            double Ratio = 1;
            switch (Scale)
            {
                case ImageViewScale.Fit:
                    Ratio = Math.Min(Box.Width / W, Box.Height / H);
                    break;
                case ImageViewScale.Fill:
                    Ratio = Math.Max(Box.Width / W, Box.Height / H);
                    break;
            }
            Rectangle Dest = Box;
            if (Scale != ImageViewScale.Stretch)
            {
                int DW = Tools.RoundDouble(W * Ratio);
                int DH = Tools.RoundDouble(H * Ratio);
                Dest = new Rectangle(Box.Left + (Box.Width - DW) / 2, Box.Top + (Box.Height - DH) / 2, DW, DH);
            }
            Canvas.DrawImage(Image, Dest, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, (float)Opacity);
        }

        #endregion

        #region Grabs and hit-testing

        /// <summary>
        /// A screen point turned into the sprite's own axes, relative to its centre.
        /// </summary>
        PointF ToLocal(double X, double Y)
        {
            double A = -MyScreenAngle * Math.PI / 180d;
            double DX = X - MyScreenX;
            double DY = Y - MyScreenY;
            return new PointF((float)(DX * Math.Cos(A) - DY * Math.Sin(A)), (float)(DX * Math.Sin(A) + DY * Math.Cos(A)));
        }

        /// <summary>
        /// A point in the sprite's own axes turned back into screen space.
        /// </summary>
        PointF ToScreen(double LX, double LY)
        {
            double A = MyScreenAngle * Math.PI / 180d;
            return new PointF((float)(MyScreenX + LX * Math.Cos(A) - LY * Math.Sin(A)), (float)(MyScreenY + LX * Math.Sin(A) + LY * Math.Cos(A)));
        }

        /// <summary>
        /// The grab handles in the sprite's own axes, in the order of the GrabType values they
        /// stand for.
        /// </summary>
        List<KeyValuePair<GrabType, PointF>> GetHandles()
        {
            float W = (float)Math.Abs(MyScreenWidth) / 2f;
            float H = (float)Math.Abs(MyScreenHeight) / 2f;
            List<KeyValuePair<GrabType, PointF>> Handles = new List<KeyValuePair<GrabType, PointF>>();
            if (MyIsLine)
            {
                Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.StartLine, new PointF(-W, 0)));
                Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.EndLine, new PointF(W, 0)));
                return Handles;
            }
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.TopLeft, new PointF(-W, -H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.Top, new PointF(0, -H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.TopRight, new PointF(W, -H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.Right, new PointF(W, 0)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.BottomRight, new PointF(W, H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.Bottom, new PointF(0, H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.BottomLeft, new PointF(-W, H)));
            Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.Left, new PointF(-W, 0)));
            if (RotateDivision != 360)
            {
                Handles.Add(new KeyValuePair<GrabType, PointF>(GrabType.Rotate, new PointF(W + RotateGap, 0)));
            }
            return Handles;
        }

        /// <summary>
        /// What of this sprite lies under the screen point X,Y as last rendered: a handle of the
        /// selected sprite in the editor, else Over inside its box (near the line for a line
        /// item), else null. Locked sprites are not grabbed in the editor.
        /// </summary>
        public GrabDetails OnMouseMove(ISceneHolder MyMovie, bool Edit, int X, int Y)
        {
            if (!MyIsCurrentVisible || (Edit && MyLock)) return null;
            PointF L = ToLocal(X, Y);
            Point P = new Point(X, Y);
            if (Edit && MyMovie != null && MyCurrentFrame != null)
            {
                ITimelineFrame Selected = LocalChange.Get(MyMovie).SelectedFrame;
                if (Selected != null && Selected.Parent == this)
                {
                    foreach (KeyValuePair<GrabType, PointF> Handle in GetHandles())
                    {
                        if (Math.Abs(L.X - Handle.Value.X) <= GrabSize + 1 && Math.Abs(L.Y - Handle.Value.Y) <= GrabSize + 1)
                        {
                            return new GrabDetails(this, P, Handle.Key);
                        }
                    }
                }
            }
            double HalfW = Math.Abs(MyScreenWidth) / 2d;
            double HalfH = MyIsLine ? GrabSize : Math.Abs(MyScreenHeight) / 2d;
            if (Math.Abs(L.X) <= HalfW && Math.Abs(L.Y) <= HalfH)
            {
                return new GrabDetails(this, P, GrabType.Over);
            }
            return null;
        }

        PointF[] GetOutline()
        {
            float W = (float)Math.Abs(MyScreenWidth) / 2f;
            float H = MyIsLine ? 0 : (float)Math.Abs(MyScreenHeight) / 2f;
            return new PointF[] { ToScreen(-W, -H), ToScreen(W, -H), ToScreen(W, H), ToScreen(-W, H) };
        }

        void DrawOutline(RenderGraphics Canvas, RenderPen Pen)
        {
            PointF[] Corners = GetOutline();
            for (int i = 0; i < Corners.Length; i++)
            {
                Canvas.DrawLine(Pen, Corners[i], Corners[(i + 1) % Corners.Length]);
            }
        }

        /// <summary>
        /// The outline and handles of the selected sprite. While it is being dragged only the
        /// outline is drawn.
        /// </summary>
        public void RenderGrab(ISceneHolder MyMovie, RenderGraphics Canvas, bool NewGrabbed)
        {
            if (!MyIsCurrentVisible) return;
            RenderPen Pen = new RenderPen(Color.Black);
            DrawOutline(Canvas, Pen);
            if (!NewGrabbed)
            {
                RenderBrush Fill = new RenderBrush(Color.White);
                foreach (KeyValuePair<GrabType, PointF> Handle in GetHandles())
                {
                    PointF C = ToScreen(Handle.Value.X, Handle.Value.Y);
                    Rectangle R = new Rectangle(Tools.RoundDouble(C.X) - GrabSize, Tools.RoundDouble(C.Y) - GrabSize, GrabSize * 2, GrabSize * 2);
                    if (Handle.Key == GrabType.Rotate)
                    {
                        Canvas.DrawLine(Pen, ToScreen(Handle.Value.X - RotateGap, 0), C);
                        Canvas.FillEllipse(Fill, R);
                        Canvas.DrawEllipse(Pen, R);
                    }
                    else
                    {
                        Canvas.FillRectangle(Fill, R);
                        Canvas.DrawRectangle(Pen, R);
                    }
                }
                Fill.Dispose();
            }
            Pen.Dispose();
        }

        /// <summary>
        /// The outline of another selected sprite.
        /// </summary>
        public void RenderOtherGrab(RenderGraphics Canvas, bool NewGrabbed)
        {
            if (!MyIsCurrentVisible) return;
            RenderPen Pen = new RenderPen(Color.Gray);
            DrawOutline(Canvas, Pen);
            Pen.Dispose();
        }

        /// <summary>
        /// The frame in force when the sprite's on-screen outline meets the marquee Box, else
        /// null.
        /// </summary>
        public Frame IsFrameInSelection(Rectangle Box)
        {
            if (!MyIsCurrentVisible || MyCurrentFrame == null) return null;
            PointF[] Corners = GetOutline();
            float Left = Corners[0].X, Right = Corners[0].X, Top = Corners[0].Y, Bottom = Corners[0].Y;
            for (int i = 1; i < Corners.Length; i++)
            {
                Left = Math.Min(Left, Corners[i].X);
                Right = Math.Max(Right, Corners[i].X);
                Top = Math.Min(Top, Corners[i].Y);
                Bottom = Math.Max(Bottom, Corners[i].Y);
            }
            if (RectangleF.FromLTRB(Left, Top, Right + 1, Bottom + 1).IntersectsWith(Box)) return MyCurrentFrame;
            return null;
        }

        #endregion
    }
}
