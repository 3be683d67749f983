/*
 * Pairs a name with any object, plus a Spare slot that the constructor leaves null.
 */
using System;

namespace ZalneMex.CustomValues
{
    public class NamedObject
    {
        public string Name;
        public object Object;
        public object Spare;

        public NamedObject(string NewName, object NewObject)
        {
            Name = NewName;
            Object = NewObject;
        }
    }
}
