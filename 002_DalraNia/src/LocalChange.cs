/*
 * Keeps one ChangeManager per scene holder, a shared drawing undo history, and a Saved flag stored
 * in the global change store.
 */
using ZalneMex;
using System.Collections.Generic;
using DalraNia.Animation;

namespace DalraNia
{
    class LocalChange
    {

        static Dictionary<ISceneHolder, ChangeManager> MyChanges = new Dictionary<ISceneHolder, ChangeManager>();

        /// <summary>
        /// Creates a manager named after the holder's ChangeName on first request, and returns that
        /// same manager on every later call for the same holder.
        /// </summary>
        public static ChangeManager Get(ISceneHolder Item)
        {
            if (MyChanges.ContainsKey(Item) == false)
            {
                MyChanges.Add(Item, new ChangeManager(Item.ChangeName));
            }
            return MyChanges[Item];
        }

        public static UndoHistory DrawingUndo = new UndoHistory("Drawing");

        /// <summary>
        /// Reads the "Saved" entry from GlobalChange; if nothing has been stored yet, the value
        /// reads as false.
        /// </summary>
        public static bool Saved
        {
            get
            {
                object Obj = GlobalChange.Get("Saved");
                if (Obj == null)
                {
                    return false;
                }
                return (bool)GlobalChange.Get("Saved");
            }
            set
            {
                GlobalChange.Set("Saved", value);
            }
        }
    }
}
