/*
 * Plain script Object value built on ObjectBase with the name "Object" or a given name.
 */
using System;

namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// Summary description for ScriptObjectObject.
	/// </summary>
	public sealed class ScriptObjectObject : ObjectBase
	{
		public ScriptObjectObject(string NewName,Engine NewEngine) : base(NewName,NewEngine)
		{
		}
		public ScriptObjectObject(Engine NewEngine) : base("Object",NewEngine)
		{
		}
		public ScriptObjectObject(object NewValue,Engine NewEngine,string NewHelpfulName) : base("Object",NewEngine)
		{
			SetValue(NewValue);
		}

		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Object(RunBlock RB,ScriptObject NewValue)
		{
			// The Object constructor returns a non-null argument unchanged; null produces a new
			// instance with no name and no engine.
			if (NewValue == null) return new ScriptObjectObject((string)null,(Engine)null);
			return NewValue;
		}

	}
}
