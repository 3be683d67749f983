/*
 * Stands for one named member of a script object as a property reference: reads and writes go to
 * getSubValue and setSubValue on that object, with null as the second argument. Any exception from
 * either call is logged and rethrown as a script error naming the member.
 */
using System;

using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	public sealed class LinkPropertyObject : ObjectBase
	{
		private ScriptObject MyGlobal; // Ecma 8.7.1
		private string MemberName;
		
		public LinkPropertyObject(string NewMemberName, ScriptObject FO, Engine NewEngine) : base("Property", NewEngine)
		{
			MemberName = NewMemberName;
			MyGlobal = FO;
		}

		public ScriptObject getPropertyValue()
		{
			try
			{
				// Ecma 8.7.1.3
				return MyGlobal.getSubValue(MemberName, null);
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
				throw (new ErrorException(new ErrorObject(new LangText("~ErrorVariableGet," + MemberName), engine)));
			}
		}

		public void setPropertyValue(ScriptObject NewValue)
		{
			try
			{
				MyGlobal.setSubValue(MemberName, null, NewValue);
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
				throw (new ErrorException(new ErrorObject(new LangText("~ErrorPropertySet," + MemberName), engine)));
			}
		}
	}
}
