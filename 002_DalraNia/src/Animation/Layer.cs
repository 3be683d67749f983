/*
 * A Layer holds an ordered list of sprites inside a scene and caches the largest sprite LastTime
 * as its own LastTime. It is built empty, from an XML Layer node, or as a copy of another layer,
 * and every constructor subscribes to the shared GlobalChange event. Sprite and timeline-frame
 * notifications then recompute the cached time and broadcast "LastTime" when it changes. Edits
 * through AddSprite, AddItem, RemoveSprite and RemoveItem recompute the time directly and
 * broadcast "AddItem" or "RemoveItem". Rendering and sound playback walk sprites from the last
 * index to the first, while mouse hit testing walks from the first and stops at the first grab.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Drawing;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Languages;
using DalraNia.AudioVideo;


namespace DalraNia.Animation
{
    class Layer : IUndoItemList
    {
        /// <summary>
        /// Cached maximum of the sprites' LastTime values, 0 when the layer is empty.
        /// </summary>
        int MyLastTime;
        bool MyLock;
        bool MyHidden;
        Scene MyParent;
        List<Sprite> MySprites = new List<Sprite>();
        bool MyOpen = true;
        string MyName = "Layer";

        public Layer(Scene NewParent)
        {
            MyParent = NewParent;
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        /// <summary>
        /// Returns false at the first differing field. Sprites are compared pairwise by index, so
        /// the same sprites in a different order do not match.
        /// </summary>
        public bool Match(Layer OldLayer)
        {
            if (MyLastTime != OldLayer.LastTime) return false;
            if (MyOpen != OldLayer.Open) return false;
            if (MyLock != OldLayer.Lock) return false;
            if (MyHidden != OldLayer.Hidden) return false;
            if (MyName != OldLayer.Name) return false;
            if (MySprites.Count != OldLayer.Count) return false;

            for (int i = 0; i < MySprites.Count; i++)
            {
                if (!MySprites[i].Match(OldLayer[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Receives every GlobalChange notification. Any sprite reporting AddItem, RemoveItem,
        /// LastTime or UseTimeline, or any timeline frame reporting Time, triggers a recomputation
        /// over this layer's own sprites; every other notification returns early.
        /// </summary>
        void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value1 is Sprite)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "LastTime":
                    case "UseTimeline":
                        break;
                    default:
                        return;
                }

                // Takes the maximum over the sprites, for example LastTime values 10, 25 and 7
                // give 25.
                int tmpLast = 0;
                for (int i = 0; i < MySprites.Count; i++)
                {
                    if (MySprites[i].LastTime > tmpLast) tmpLast = MySprites[i].LastTime;
                }

                // Broadcasts only on a real change, so an unchanged maximum raises no further
                // "LastTime" event.
                if (MyLastTime != tmpLast)
                {
                    MyLastTime = tmpLast;
                    GlobalChange.ChangeValue(this, "LastTime");
                }
            }
            else if (Value1 is ITimelineFrame)
            {
                switch ((string)Value2)
                {
                    case "Time":
                        int tmpLast = 0;
                        for (int i = 0; i < MySprites.Count; i++)
                        {
                            if (MySprites[i].LastTime > tmpLast) tmpLast = MySprites[i].LastTime;
                        }

                        if (MyLastTime != tmpLast)
                        {
                            MyLastTime = tmpLast;
                            GlobalChange.ChangeValue(this, "LastTime");
                        }
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Attributes are optional and keep their defaults when absent (open true, name "Layer").
        /// Convert.ToBoolean throws on text other than true or false.
        /// </summary>
        public Layer(Scene NewParent, XmlNode N)
        {
            MyParent = NewParent;
            XmlNode MyNode = N.FirstChild;

            if (N.Attributes["open"] != null) MyOpen = Convert.ToBoolean(N.Attributes["open"].Value);
            if (N.Attributes["lock"] != null) MyLock = Convert.ToBoolean(N.Attributes["lock"].Value);
            if (N.Attributes["hidden"] != null) MyHidden = Convert.ToBoolean(N.Attributes["hidden"].Value);
            if (N.Attributes["name"] != null) MyName = N.Attributes["name"].Value;

            while (MyNode != null)
            {
                // Child element names are lower-cased before matching, and only "sprite" children
                // are loaded; others are skipped.
                switch (Tools.StringToLower(MyNode.Name))
                {
                    case "sprite":
                        Sprite newS = new Sprite(this, MyNode);
                        MySprites.Add(newS);

                        // Sprites are appended in document order, which keeps the order written by
                        // ToXml.
                        if (newS.LastTime > MyLastTime) MyLastTime = newS.LastTime;
                        break;
                }
                MyNode = MyNode.NextSibling;
            }
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        public Scene Parent
        {
            get { return MyParent; }
        }

        /// <summary>
        /// The setter casts, so assigning anything but a Scene throws InvalidCastException.
        /// </summary>
        public object ParentItem
        {
            get { return MyParent; }
            set { MyParent = (Scene)value; }
        }

        public string Name
        {
            get { return MyName; }
            set 
            {
                // Unlike Lock and Hidden, a "Name" notification is sent only when the value
                // actually differs.
                if (MyName != value)
                {
                    MyName = value;
                    GlobalChange.ChangeValue(this, "Name");
                }
            }
        }

        public Layer Duplicate()
        {
            return Duplicate(MyParent);
        }

        public Layer Duplicate(Scene NewParent)
        {
            return new Layer(this, NewParent);
        }

        public Layer(Layer Copy, Scene NewParent)
        {

            MyParent = NewParent;

            // Copying into a different scene keeps the name. Within the same scene the copy gets
            // the lowest free numbered suffix. For example, copying "Sky" tries "Sky <Copy>(1)",
            // then "(2)" while taken, where <Copy> is the localized word.
            if (NewParent != Copy.Parent) MyName = Copy.Name;
            else
            {
                string strCopy = Lang.Get("Copy");
                string oldName = Copy.Name;
                int findIndex = oldName.IndexOf(" " + strCopy + "(");

                // A name already carrying the copy suffix is trimmed back to its base. Copying
                // "Sky <Copy>(1)" therefore yields "Sky <Copy>(2)", not a nested suffix.
                if (findIndex > -1 && oldName.EndsWith(")")) oldName = oldName.Substring(0, findIndex);

                int newIndex = 0;
                bool findMatch = false;
                do
                {
                    findMatch = false;
                    newIndex = newIndex + 1;
                    for (int i = 0; i < MyParent.LayerCount; i++)
                    {
                        if (MyParent[i].Name == oldName + " " + strCopy + "(" + newIndex + ")")
                        {
                            findMatch = true;
                            break;
                        }
                    }
                }
                while (findMatch);

                MyName = oldName + " " + strCopy + "(" + newIndex + ")";
            }

            // Copy Sprites
            for (int i = 0; i < Copy.Count; i++)
            {
                // Each sprite is duplicated with this layer as owner, preserving order, and
                // LastTime is taken as the running maximum.
                Sprite newS = Copy[i].Duplicate(this);

                MySprites.Add(newS);
                if (newS.LastTime > MyLastTime) MyLastTime = newS.LastTime;
            }
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        /// <summary>
        /// Open raises no notification, unlike Lock and Hidden.
        /// </summary>
        public bool Open
        {
            get { return MyOpen; }
            set { MyOpen = value; }
        }

        public bool Lock
        {
            get { return MyLock; }
            set 
            {
                // Broadcasts on every assignment, even when the value is unchanged.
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

        public GrabDetails OnMouseMove(ISceneHolder MyMovie, bool Edit, int X, int Y)
        {
            // In edit mode, locked or hidden layers are skipped for hit testing. Outside edit mode
            // every layer is tested.
            if ((!Edit) || (!Lock && !Hidden))
            {

                GrabDetails OldGrab = null;
                for (int i = 0; i < MySprites.Count; i++)
                {
                    OldGrab = MySprites[i].OnMouseMove(MyMovie, Edit, X, Y);
                    if (OldGrab != null) return OldGrab;
                }
            }

            return null;
        }

        /// <summary>
        /// A sprite counts as visible when it has at least one item and its first item is not a
        /// sound. Empty sprites are ignored.
        /// </summary>
        public bool HasVisibleSprites()
        {
            for (int i = 0; i < MySprites.Count; i++)
            {
                if (MySprites[i].Count > 0)
                {
                    if (!MySprites[i][0].IsSound) return true;
                }
            }
            return false;
        }

        public int LastTime
        {
            get { return MyLastTime; }
        }

        public void AddSprite(Sprite NewSprite)
        {
            // Inserting at index 0 puts the sprite where Render and RenderObjects reach it last.
            MySprites.Insert(0, NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }

        public void AddSprite(int NewIndex, Sprite NewSprite)
        {
            // List.Insert throws for an index beyond Count; AddItem clamps instead.
            MySprites.Insert(NewIndex, NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }

        public void RemoveSprite(Sprite NewSprite)
        {
            // List.Remove drops the first equal entry, and "RemoveItem" is broadcast even if
            // nothing was removed.
            MySprites.Remove(NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "RemoveItem");
        }

        public int Count
        {
            get { return MySprites.Count; }
        }
        
        public Sprite this[int Index]
        {
            get { return MySprites[Index]; }
        }
        
        public string ToXml()
        {
            StringBuilder OutText = new StringBuilder();

            // Booleans are written as "True" or "False", which Convert.ToBoolean in the XML
            // constructor reads back. Only the name needs XML encoding.
            OutText.Append("\t\t<Layer name=\"" + Tools.XmlEncode(Name) + "\" open=\"" + Open + "\" lock=\"" + Lock + "\" hidden=\"" + Hidden + "\" >\r\n");

            for (int i = 0; i < MySprites.Count; i++)
            {
                OutText.Append(MySprites[i].ToXml());
            }
            OutText.Append("\t\t</Layer>\r\n");

            return OutText.ToString(); ;
        }

        #region ----------Drawing------------
        /// <summary>
        /// Scans sprites from last to first and returns the first non-null string a sprite gives
        /// back. Sprites after that one in the scan are not visited.
        /// </summary>
        public string PlaySounds(int Time, Library Lib, Dictionary<string, AudioPlayer> Sounds)
        {
            string Video = null;

            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                Video = MySprites[i].PlaySounds(Time, Lib, Sounds);
                if (Video != null) return Video;
            }

            return Video;
        }
        #endregion

        public void Render(RenderGraphics Canvas, Rectangle Bounds, double Time, Library Lib, int BLeft, int BTop, double ZoomX, double ZoomY, ref bool HasObject, bool Edit, ParentPosition ParentPos)
        {
            // Hidden only suppresses drawing in edit mode; during playback hidden layers still
            // render.
            if (Edit && Hidden) return;

            bool newOK = false;
            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                MySprites[i].Render(Canvas, Bounds, Time, Lib, BLeft, BTop, ZoomX, ZoomY, out newOK, Edit, ParentPos);
                // HasObject is only ever set to true, never reset, so the caller must initialise
                // it and may share it across layers.
                if (newOK) HasObject = true;
            }

        }

        /// <summary>
        /// Unlike Render, this draws in edit mode even when the layer is hidden.
        /// </summary>
        public void RenderObjects(RenderGraphics Canvas, Rectangle Bounds, double Time, Library Lib, int BLeft, int BTop, double ZoomX, double ZoomY, Dictionary<Sprite, IControl> ControlItems, bool Edit, ParentPosition ParentPos)
        {
            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                MySprites[i].RenderObjects(Canvas, Bounds, Time, Lib, BLeft, BTop, ZoomX, ZoomY, ControlItems, Edit, ParentPos);
            }

        }

        #region IUndoItem Members

        public void AddItem(int Index, object NewItem)
        {
            // An index past the end is clamped to an append. A negative index still makes Insert
            // throw.
            if (Index >= MySprites.Count) Index = MySprites.Count;
            MySprites.Insert(Index, (Sprite)NewItem);

            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }

        /// <summary>
        /// Recomputes the cached maximum without broadcasting "LastTime"; callers broadcast
        /// "AddItem" or "RemoveItem" instead.
        /// </summary>
        private void UpdateLastTime()
        {
            int tmpLast = 0;
            for (int i = 0; i < MySprites.Count; i++)
            {
                if (MySprites[i].LastTime > tmpLast) tmpLast = MySprites[i].LastTime;
            }
            MyLastTime = tmpLast;
        }

        public void RemoveItem(object NewItem)
        {
            for (int i = 0; i < MySprites.Count; i++)
            {
                // Removes only the first matching entry. When no entry matches, nothing changes
                // and nothing is broadcast, unlike RemoveSprite.
                if (MySprites[i] == (Sprite)NewItem)
                {
                    MySprites.RemoveAt(i);

                    UpdateLastTime();
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    return;
                }
            }
        }


        #endregion
    }
}
