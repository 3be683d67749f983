/*
 * Keeps the editing selection for one scene name: a set of selected timeline frames with one main
 * frame among them, plus the selected layer and the current time. The main frame, the layer and
 * the time are stored in GlobalChange under keys made from the scene name plus a suffix. The
 * multi-frame set is held locally, so the methods here keep the two in step. Setting a layer drops
 * a main frame that does not fit it, and selecting a frame moves the layer to that frame's own.
 * The selection can be read back as frame arrays, as time offsets from the main frame, as distinct
 * sprites, or as an XML block that groups sprite frames in scene order.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ZalneMex;
using DalraNia;
using DalraNia.Animation;
using DalraNia.Controls;

namespace DalraNia
{
    class ChangeManager
    {
        /// <summary>
        /// String concatenation turns this into the prefix of every GlobalChange key used here, and
        /// it also names the undo history.
        /// </summary>
        ISceneNames MyName;
        public UndoHistory Undo;
        /// <summary>
        /// Used as a set: every stored value is true and only the keys matter. It can hold frames
        /// besides the main frame, which is kept in GlobalChange.
        /// </summary>
        Dictionary<ITimelineFrame, bool> MySelectedFrames = new Dictionary<ITimelineFrame, bool>();

        public ChangeManager(ISceneNames NewName)
        {
            MyName = NewName;
            Undo = new UndoHistory(MyName.ToString());
        }

        public int SelectedFrameCount
        {
            get
            {
                return MySelectedFrames.Count;
            }
        }
        /// <summary>
        /// Assigning replaces the whole multi-selection with just this frame, or with nothing for
        /// null. The layer is moved first. If the old main frame does not fit the new layer, the
        /// layer setter nulls it, and the clear and Set below then install the new frame.
        /// </summary>
        public ITimelineFrame SelectedFrame
        {
            get
            {
                return (ITimelineFrame)GlobalChange.Get(MyName + "SelectedFrame");
            }
            set
            {
                if (value != null && value.Parent != null)
                {
                    SelectedLayer = ((Sprite)value.Parent).Parent;
                }
                
                this.MySelectedFrames.Clear();
                if (value != null)
                {
                    MySelectedFrames.Add(value, true);
                }
                GlobalChange.Set(MyName + "SelectedFrame", value);
            }
        }

        /// <summary>
        /// Adds a frame to the multi-selection and makes it the main frame. GlobalChange is written
        /// directly rather than through the SelectedFrame setter, because the setter would clear
        /// the frames already selected.
        /// </summary>
        public void SelectFrame(ITimelineFrame NewFrame)
        {
            if (NewFrame == null)
            {
                return;
            }

            if (!MySelectedFrames.ContainsKey(NewFrame))
            {
                MySelectedFrames.Add(NewFrame, true);
            }

            if (SelectedFrame != NewFrame)
            {
                // The new main frame is stored before the layer changes. The SelectedLayer
                // setter's check then sees a frame on the matching layer and keeps it. Setting the
                // layer first could null the old main frame, and that would clear the whole set,
                // including the frame just added.
                GlobalChange.Set(MyName + "SelectedFrame", NewFrame);

                if (NewFrame != null)
                {
                    // Script frames get a null layer; the SelectedLayer setter keeps a script main
                    // frame only while the layer is null.
                    if (NewFrame.IsScript)
                    {
                        SelectedLayer = null;

                    }
                    else
                    {
                        SelectedLayer = ((Sprite)NewFrame.Parent).Parent;
                    }
                }
            }
        }
        public bool HasSelectedFrame(ITimelineFrame NewFrame)
        {
            if (NewFrame == null)
            {
                return false;
            }
            return MySelectedFrames.ContainsKey(NewFrame);
        }

        /// <summary>
        /// Returns the selected frames in the dictionary's enumeration order. With IncludeMain
        /// false, the main frame is skipped and the array is one shorter, so three selected frames
        /// give two. The sizing counts on the main frame being in the set.
        /// </summary>
        public ITimelineFrame[] GetSelectedFrames(bool IncludeMain)
        {
            if (MySelectedFrames.Count == 0)
            {
                return new ITimelineFrame[0];
            }

            ITimelineFrame Main = SelectedFrame;
            ITimelineFrame[] Out;
            if (IncludeMain)
            {
                Out = new ITimelineFrame[MySelectedFrames.Count];
            }
            else
            {
                Out = new ITimelineFrame[MySelectedFrames.Count - 1];
            }

            // Out is empty when only the main frame is selected and it is excluded, and the loop
            // is then skipped.
            if (Out.Length > 0)
            {
                Dictionary<ITimelineFrame, bool>.Enumerator Enum = MySelectedFrames.GetEnumerator();
                int Count = 0;
                while (Enum.MoveNext())
                {
                    if (!IncludeMain && Enum.Current.Key == Main)
                    {
                        continue;
                    }

                    Out[Count] = Enum.Current.Key;

                    Count++;
                }
            }

            return Out;
        }

        /// <summary>
        /// Maps each selected frame to its time minus the main frame's time. With the main frame at
        /// 10 and another frame at 14, the values are 0 and 4. A main frame must be selected,
        /// because its Time is read without a null check.
        /// </summary>
        public Dictionary<ITimelineFrame, int> GetSelectedTimeOffsets()
        {
            Dictionary<ITimelineFrame, bool>.Enumerator Enum = MySelectedFrames.GetEnumerator();
            Dictionary<ITimelineFrame, int> Out = new Dictionary<ITimelineFrame, int>();
            int Base = SelectedFrame.Time;

            while (Enum.MoveNext())
            {
                Out.Add(Enum.Current.Key, Enum.Current.Key.Time - Base);
            }

            return Out;
        }

        /// <summary>
        /// Collects the distinct parent sprites of the selected frames in first-seen order. The
        /// dictionary answers whether a sprite was already seen, and the list keeps the order.
        /// Frames without a parent add nothing.
        /// </summary>
        public Sprite[] GetSelectedSprites(bool IncludeMain)
        {
            if (MySelectedFrames.Count == 0)
            {
                return new Sprite[0];
            }

            ITimelineFrame Main = SelectedFrame;
            List<Sprite> Sprites = new List<Sprite>();
            Dictionary<Sprite, bool> DictSprites = new Dictionary<Sprite, bool>();


            Dictionary<ITimelineFrame, bool>.Enumerator Enum = MySelectedFrames.GetEnumerator();
            while (Enum.MoveNext())
            {
                if (!IncludeMain && Enum.Current.Key == Main)
                {
                    continue;
                }

                if (Enum.Current.Key.Parent != null)
                {
                    if (!DictSprites.ContainsKey((Sprite)Enum.Current.Key.Parent))
                    {
                        Sprites.Add((Sprite)Enum.Current.Key.Parent);
                        DictSprites.Add((Sprite)Enum.Current.Key.Parent, true);
                    }
                }
            }
            Sprite[] Out = new Sprite[Sprites.Count];
            for (int Count = 0; Count < Sprites.Count; Count++)
            {
                Out[Count] = Sprites[Count];
            }


            return Out;
        }

        /// <summary>
        /// Serializes the selection as a Frames element stamped with the main frame's time. Script
        /// frames go inside one Scripts element, and sprite frames follow, grouped under one Sprite
        /// element per parent sprite.
        /// </summary>
        public string GetSelectedXml() {
            if (this.SelectedFrame == null)
            {
                // With no main frame, the result is an empty Frames element at time 0.
                return "<Frames time=\"0\" />";
            }
            ISceneHolder Scene = SelectedFrame.FindHolder;
            Dictionary<Sprite, int> SpriteOrder = new Dictionary<Sprite, int>();
            // Numbers every sprite of the current scene with a running position, layer 0 first.
            // Two sprites in layer 0 and one in layer 1 get 0, 1 and 2.
            int Pos = 0;
            for (int Layer = 0; Layer < Scene.CurrentScene.LayerCount; Layer++)
            {
                for (int Item = 0; Item < Scene.CurrentScene[Layer].Count; Item++)
                {
                    SpriteOrder.Add(Scene.CurrentScene[Layer][Item], Pos);
                    Pos++;
                }
            }

            ITimelineFrame[] Frames = GetSelectedFrames(true);
            List<ITimelineFrame> Scripts = new List<ITimelineFrame>();
            List<ITimelineFrame> Sprites = new List<ITimelineFrame>();
            for (int Count = 0; Count < Frames.Length; Count++)
            {
                if (Frames[Count].IsScript)
                {
                    Scripts.Add(Frames[Count]);
                }
                else
                {
                    Sprites.Add(Frames[Count]);
                }
            }

            ITimelineFrame Swap;
            Sprite SpriteA;
            Sprite SpriteB;

            // Bubble sort of the sprite frames by their sprite's position, repeated until a pass
            // makes no swap. Equal positions never swap, so frames of one sprite keep their
            // relative order. When every sprite is in SpriteOrder, frames of one sprite end up
            // adjacent, which the grouping below relies on. A pair with a sprite missing from
            // SpriteOrder is left as it is.
            bool RunAgain = false;
            do
            {
                RunAgain = false;
                for (int Count = 0; Count < Sprites.Count - 1; Count++)
                {
                    SpriteA = (Sprite)Sprites[Count].Parent;
                    SpriteB = (Sprite)Sprites[Count + 1].Parent;

                    if (SpriteOrder.ContainsKey(SpriteA) && SpriteOrder.ContainsKey(SpriteB) && SpriteOrder[SpriteA] > SpriteOrder[SpriteB])
                    {
                        RunAgain = true;
                        Swap = Sprites[Count];
                        Sprites[Count] = Sprites[Count + 1];
                        Sprites[Count + 1] = Swap;
                    }
                }
            } while (RunAgain);


            StringBuilder Out = new StringBuilder();
            Sprite OldSprite;
            Sprite Sprite = null;

            bool OnSprite = false;
            Out.Append("\t<Frames time=\"" + SelectedFrame.Time + "\">\r\n");
            if (Scripts.Count > 0)
            {
                Out.Append("\t\t<Scripts>\r\n");
                for (int Count = 0; Count < Scripts.Count; Count++)
                {
                    Out.Append(Scripts[Count].ToXml());
                }
                Out.Append("\t\t</Scripts>\r\n");
            }

            // A new Sprite element opens whenever the parent sprite differs from the previous
            // frame's, and the prior element is closed first. OnSprite records that one was
            // opened, so the last one is closed after the loop.
            for (int Count = 0; Count < Sprites.Count; Count++)
            {
                OldSprite = (Sprite)Sprites[Count].Parent;
                if (Sprite != OldSprite)
                {
                    OnSprite = true;
                    if (Sprite != null)
                    {
                        Out.Append("\t\t</Sprite>\r\n");
                    }
                    Out.Append("\t\t<Sprite item=\"" + Tools.XmlEncode(OldSprite.ItemName) + "\">\r\n");
                    Sprite = OldSprite;
                }

                Out.Append(Sprites[Count].ToXml());
            }

            if (OnSprite)
            {
                Out.Append("\t\t</Sprite>\r\n");
            }
            Out.Append("</Frames>\r\n");

            return Out.ToString();
        }




        /// <summary>
        /// Removes a frame from the selection. If it was the main frame, the first remaining frame
        /// in enumeration order becomes the main frame, or the selection is cleared when none
        /// remain.
        /// </summary>
        public void DeselectFrame(ITimelineFrame NewFrame)
        {
            if (NewFrame == null)
            {
                return;
            }
            ITimelineFrame OldFrame = this.SelectedFrame;
            if (MySelectedFrames.ContainsKey(NewFrame))
            {
                MySelectedFrames.Remove(NewFrame);
            }
            if (NewFrame == OldFrame)
            {
                if (MySelectedFrames.Count == 0)
                {
                    SelectedFrame = null;
                    return;
                }

                // The promotion goes through GlobalChange.Set rather than the SelectedFrame
                // setter, so the remaining frames stay selected. The layer then follows the new
                // main frame, as in SelectFrame.
                Dictionary<ITimelineFrame, bool>.Enumerator Enum = MySelectedFrames.GetEnumerator();
                Enum.MoveNext();

                NewFrame = Enum.Current.Key;
                GlobalChange.Set(MyName + "SelectedFrame", NewFrame);

                if (NewFrame != null)
                {
                    SelectedLayer = NewFrame.IsScript ? null : ((Sprite)NewFrame.Parent).Parent;
                }
            }
            else
            {
                // Reached for any frame other than the main one, whether or not it was in the set.
                // The main frame stays unchanged and the frame is passed to
                // GlobalChange.ChangeValue under the name Selected.
                GlobalChange.ChangeValue(NewFrame, "Selected");
            }

        }

        /// <summary>
        /// Reads 0 when no time has been stored. Writes are clamped to the range 0 to
        /// TimeLine.MaxFrame, so -5 is stored as 0.
        /// </summary>
        public int Time
        {
            get
            {
                object O = GlobalChange.Get(MyName + "Time");
                if (O == null)
                {
                    return 0;
                }
                return (int)GlobalChange.Get(MyName + "Time");
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > TimeLine.MaxFrame)
                {
                    value = TimeLine.MaxFrame;
                }
                GlobalChange.Set(MyName + "Time", value);

            }
        }

        /// <summary>
        /// Setting a layer keeps the main frame only if it fits. A script frame survives only when
        /// the layer is null, and a sprite frame only when its sprite's parent equals the new
        /// layer. Otherwise SelectedFrame is set to null, which also clears every frame in the
        /// multi-selection.
        /// </summary>
        public Layer SelectedLayer
        {
            get
            {
                return (Layer)GlobalChange.Get(MyName + "SelectedLayer");
            }
            set
            {
                GlobalChange.Set(MyName + "SelectedLayer", value);

                if (SelectedFrame != null)
                {
                    if (SelectedFrame.IsScript)
                    {
                        if (value != null)
                        {
                            SelectedFrame = null;
                        }
                    }
                    else
                    {
                        if (((Sprite)SelectedFrame.Parent).Parent != value)
                        {
                            SelectedFrame = null;
                        }
                    }
                }
            }
        }
    }
}
