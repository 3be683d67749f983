// What the job tests reach inside the program's forms with: fields, menu commands and dialog buttons.
using System;
using System.Reflection;
using ZalneMex.Controls;
using ZalneMex.Render;

namespace DalraNia.Tests
{
    static class Reach
    {
        /// <summary>
        /// A field of O, declared on its own class or on a base class.
        /// </summary>
        public static object Field(object O, string Name)
        {
            for (Type T = O.GetType(); T != null; T = T.BaseType)
            {
                FieldInfo I = T.GetField(Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (I != null)
                {
                    return I.GetValue(O);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a menu command by id, as a click on the menu item does.
        /// </summary>
        public static void Menu(object F, string Id)
        {
            F.GetType().GetMethod("OnToolBarSelect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(F, new object[] { null, Id });
        }

        /// <summary>
        /// The push button with the given id anywhere below List.
        /// </summary>
        public static PushButton Find(ControlList List, string Id)
        {
            for (int I = 0; I < List.Count; I++)
            {
                PushButton Button = List[I] as PushButton;
                if (Button == null || Button.Id != Id)
                {
                    Button = Find(List[I].Controls, Id);
                }
                if (Button != null)
                {
                    return Button;
                }
            }
            return null;
        }
    }
}
