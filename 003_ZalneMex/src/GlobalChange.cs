/*
 * A single static store maps names to objects and raises OnItemChanged when an entry is added,
 * replaced by an unequal value, or removed. The undo and redo flags live in that same store under
 * the name plus a suffix, so setting them also raises OnItemChanged. ChangeValue and
 * ChangeThreadValue only pass their arguments on to their own events.
 */
using System;
using System.Collections.Generic;

namespace ZalneMex
{
    public class GlobalChange
    {
        private static Dictionary<string, object> MyItems = new Dictionary<string, object>();

        public static UndoHistory Undo = new UndoHistory(null);

        public static event VObjectString OnValueChanged;
        public static event VObjectString OnThreadValueChanged;
        public static event VString OnItemChanged;

        public static void ChangeValue(object NewObject, string Value)
        {
            // With no handler attached, the call is skipped and nothing happens.
            if (OnValueChanged != null)
                OnValueChanged(NewObject, Value);
        }

        public static void ChangeThreadValue(object NewObject, string Value)
        {
            if (OnThreadValueChanged != null)
                OnThreadValueChanged(NewObject, Value);
        }

        public static object Get(string Name)
        {
            if (MyItems.ContainsKey(Name))
                return MyItems[Name];
            return null;
        }

        public static void Set(string Name, object NewItem)
        {
            // Setting null deletes the entry. Setting null for a name that is not present does
            // nothing and raises no event.
            if (NewItem == null)
            {
                if (MyItems.ContainsKey(Name))
                {
                    MyItems.Remove(Name);

                    if (OnItemChanged != null)
                        OnItemChanged(Name);
                }
                return;
            }

            if (MyItems.ContainsKey(Name))
            {
                // Equals runs on the stored value, so storing true over true raises no event.
                if (!MyItems[Name].Equals(NewItem))
                {
                    MyItems[Name] = NewItem;

                    if (OnItemChanged != null)
                        OnItemChanged(Name);
                }
            }
            else
            {
                MyItems.Add(Name, NewItem);

                if (OnItemChanged != null)
                    OnItemChanged(Name);
            }
        }

        #region Undo & Redo Helper

        public static bool GetCanUndo(String Name)
        {
            // For Name "Editor" this looks up "EditorCanUndo". A key that was never set reads as
            // false.
            object CanUndo = GlobalChange.Get(Name + "CanUndo");

            if (CanUndo == null)
                return false;
            return (bool)GlobalChange.Get(Name + "CanUndo");
        }

        public static void SetCanUndo(String Name, bool NewValue)
        {
            GlobalChange.Set(Name + "CanUndo", NewValue);
        }

        public static bool GetCanRedo(String Name)
        {
            object CanRedo = GlobalChange.Get(Name + "CanRedo");

            if (CanRedo == null)
                return false;
            return (bool)GlobalChange.Get(Name + "CanRedo");
        }

        public static void SetCanRedo(String Name, bool NewValue)
        {
            GlobalChange.Set(Name + "CanRedo", NewValue);
        }
        #endregion
    }
}
