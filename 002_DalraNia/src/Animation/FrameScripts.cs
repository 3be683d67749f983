/*
 * Holds the script frames of one Scene as a list of ScriptFrame objects, read from XML child
 * elements or copied from another FrameScripts, and written back out with ToXML. Frames are added,
 * inserted, removed and reordered here. Each of those edits reports to GlobalChange under a
 * property name, and AddItem also moves the selection in the scene holder reached through the
 * parent Scene. LastTime reads the final list entry, so it depends on Sort having put the frames
 * in time order.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using ZalneMex;
using System.Xml;


#endregion

namespace DalraNia.Animation
{
    class FrameScripts: IUndoItemList
    {
        /// <summary>
        /// Owning scene. ParentItem can replace it, and FindHolder and FindMovie reach the scene
        /// holder through it.
        /// </summary>
        Scene MyParent;
        List<ScriptFrame> MyFrames = new List<ScriptFrame>();


        public FrameScripts(Scene NewParent)
        {
            MyParent = NewParent;
        }

        public FrameScripts(Scene NewParent, XmlNode N)
        {
            MyParent = NewParent;
            XmlNode C = N.FirstChild;


            ScriptFrame F;
            // Only a frame whose Time equals the last one kept is dropped, so times 0, 5, 5, 3
            // load as 0, 5, 3, while repeats that are not adjacent, such as 0, 5, 3, 5, all stay.
            int LastTime = -1;
            while (C != null)
            {
                // Children with any other name are passed over without error.
                switch (Tools.StringToLower(C.Name))
                { 
                    case "script":
                        F = new ScriptFrame(C, this);
                        if (F.Time != LastTime)
                        {
                            MyFrames.Add(F);
                            LastTime = F.Time;
                        }
                        break;
                }
                C = C.NextSibling;
            }
        }
        public ScriptFrame GetFirstScript()
        {
            if (MyFrames.Count == 0)
            {
                return null;
            }
            return MyFrames[0];
        }


        /// <summary>
        /// True only when both lists have the same length and each pair at the same index matches
        /// by ScriptFrame.Match, so the same frames in a different order do not match.
        /// </summary>
        public bool Match(FrameScripts OldSprite)
        {
            if (MyFrames.Count != OldSprite.Count)
            {
                return false;
            }
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (!MyFrames[i].Match(OldSprite[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public object ParentItem
        {
            get { return MyParent; }
            // The cast means any object that is not a Scene throws InvalidCastException.
            set { MyParent = (Scene)value; }
        }

        public Scene Parent
        {
            get { return (MyParent); }
        }
        public ScriptFrame this[int Index]
        {
            get
            {
                return MyFrames[Index];
            }
        }
        public ISceneHolder FindHolder
        {
            get
            {
                if (Parent != null && Parent.Parent != null)
                {
                    return Parent.Parent;
                }
                return null;
            }
        }

        /// <summary>
        /// Appends at the end without sorting, so call Sort before relying on LastTime.
        /// </summary>
        public void AddFrame(ScriptFrame NewFrame)
        {
            MyFrames.Add(NewFrame);
            GlobalChange.ChangeValue(this, "AddItem");
        }

        public void RemoveFrame(ScriptFrame NewFrame)
        {
            MyFrames.Remove(NewFrame);
            // The change is reported even when the frame was not in the list, because List.Remove
            // just returns false then.
            GlobalChange.ChangeValue(this, "RemoveItem");
        }

        public bool HasFrame(int Time)
        {
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i].Time == Time)
                {
                    return true;
                }
            }
            return false;
        }

        


        /// <summary>
        /// Each frame is copied through its own Duplicate and given this new collection as its
        /// owner.
        /// </summary>
        public FrameScripts(FrameScripts Copy, Scene NewParent)
        {
            MyParent = NewParent;
            for (int i = 0; i < Copy.Count; i++)
            {
                MyFrames.Add(Copy[i].Duplicate(this));
            }
        }

        public FrameScripts Duplicate(Scene NewParent)
        {
            return new FrameScripts(this, NewParent);
        }

        /// <summary>
        /// Bubble sort: passes repeat until one makes no swap, and the strict &gt; keeps frames
        /// with equal times in their order. Times 5, 2, 8 become 2, 5, 8 in the first pass, and the
        /// second pass finds nothing to swap and ends the loop. The change is raised only if at
        /// least one swap happened.
        /// </summary>
        public void Sort()
        {
            ScriptFrame Temp = null;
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




        public int Count
        {
            get
            {
                return MyFrames.Count;
            }
        }

        /// <summary>
        /// One past the last frame's time, so frames at 0, 10, 24 give 25, and an empty list gives
        /// 0.
        /// </summary>
        public int LastTime
        {
            get
            {
                if (MyFrames.Count == 0)
                {
                    return 0; 
                }
                return MyFrames[MyFrames.Count - 1].Time+1;
            }
        }

        ISceneHolder FindMovie()
        {
            if (Parent != null)
            {
                return Parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// Index may equal Count to append. Any index outside 0..Count is ignored and raises no
        /// change. The inserted frame becomes the selected frame of the holder found by FindMovie.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (Index <= MyFrames.Count && Index >= 0)
            {
                MyFrames.Insert(Index, (ScriptFrame)NewItem);
                LocalChange.Get(FindMovie()).SelectedFrame = (ITimelineFrame)NewItem;
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }

        /// <summary>
        /// Removes only the first entry equal to the given object and raises the change only if one
        /// was found.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            for (int i = 0; i < MyFrames.Count; i++)
            {
                if (MyFrames[i] == (ScriptFrame)NewItem)
                {
                    MyFrames.RemoveAt(i);
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    return; 
                }
            }
               
        }



        /// <summary>
        /// Each frame writes its own element inside a Scripts element, indented with tabs and
        /// ending lines with CRLF.
        /// </summary>
        public string ToXML()
        {
            StringBuilder S = new StringBuilder();
            S.Append("\t\t<Scripts>\r\n");
            for (int i = 0; i < MyFrames.Count; i++)
            {
                S.Append(MyFrames[i].ToXml());
            }
            S.Append("\t\t</Scripts>\r\n");
            return S.ToString();
        }


    }
}
