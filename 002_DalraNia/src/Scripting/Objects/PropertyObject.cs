/*
 * Exposes one reflected property to scripts and reads or writes it on a chosen target. In foreign
 * mode the target is always Owner. Otherwise it depends on the receiver passed in. Any reflection
 * failure is logged and rethrown as an ErrorException carrying a LangText key.
 */
using System;
using System.Reflection;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// Summary description for PropertyObject.
	/// </summary>
	public sealed class PropertyObject : ObjectBase
	{
		private PropertyInfo P;
		private bool MyForeign;
		public object Owner;
		public PropertyObject(MemberInfo MI,Engine NewEngine,bool NewForeign) : base("Property",NewEngine)
		{
			// MI must be a PropertyInfo, or this cast throws.
			P = (PropertyInfo)MI;
			MyForeign = NewForeign;
		}

		public ScriptObject getPropertyValue(ScriptObject thisArg)
		{
			try
			{
				if (MyForeign)
				{
					// Static getters ignore the target, so DeclaringType is passed only to fill
					// the argument.
					if (P.GetGetMethod().IsStatic)
						return Evaluate.ToScriptObject(P.GetValue(P.DeclaringType,null),engine);
					else
						return Evaluate.ToScriptObject(P.GetValue(Owner,null),engine);
				}
				else
				{
					if (P.GetGetMethod().IsStatic)
						return Evaluate.ToScriptObject(P.GetValue(P.DeclaringType,null),engine);
					else if ((thisArg == null)||(thisArg == this))
						return (ScriptObject)P.GetValue(engine.GetGlobalObject(P.DeclaringType),null);
					else if (thisArg.GetValue() == null)
						return (ScriptObject)P.GetValue(thisArg,null);
					else if (thisArg is ForeignObject)
						return Evaluate.ToScriptObject(P.GetValue(thisArg.GetValue(),null),engine);
					else
						return Evaluate.ToScriptObject(P.GetValue(thisArg,null),engine);
				}
			}
			catch (Exception Exp)
			{
				ZalneMex.Tools.WriteLine(Exp);
				throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableGet,"+P.Name),engine));
			}
		}

		public void setPropertyValue(ScriptObject thisArg,ScriptObject NewValue)
		{
			try
			{
				// A null receiver targets the engine's global object for the declaring type.
				if (MyForeign)
					P.SetValue(Owner,NewValue,null);
				else if (thisArg == null) 
					P.SetValue(engine.GetGlobalObject(P.DeclaringType),NewValue,null);
				else if (thisArg is ForeignObject)
					P.SetValue(thisArg.GetValue(),NewValue,null);
				else
					P.SetValue(thisArg,NewValue,null);
			}
			catch (Exception Exp)
			{
				ZalneMex.Tools.WriteLine(Exp);
				throw new ErrorException(new ErrorObject(new LangText("~ErrorPropertySet,"+NewValue),engine));
			}
		}
	}
}
