/*
 * Contract for a value in the script engine. It belongs to an Engine and offers members named
 * after the standard JavaScript object members, such as toString, valueOf, hasOwnProperty,
 * prototype and constructor. It reads and writes indexed values and a raw object value, applies
 * operators through Operate with an ElementTypes value, and reads or writes named sub-values
 * through a RunBlock. It is disposable.
 */
using System;
using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Objects
{
	public interface ScriptObject : IDisposable
	{
		Engine engine { get;}
		ScriptObject toString();
		ScriptObject toLocaleString();
		ScriptObject valueOf();
		ScriptObject hasOwnProperty(ScriptObject Name);
		bool hasProperty(string Name);
		bool defined { get;set;}
		ScriptObject isPrototypeOf(ScriptObject Val);
		bool isError { get;}
		ScriptObject propertyIsEnumerable(ScriptObject Name);
		ScriptObject GetValue(int Index);
		void SetValue(int Index,ScriptObject NewValue);
		object GetValue();
		void SetValue(object NewValue);
		ScriptObject prototype { get;}
		ScriptObject constructor { get;}
		bool isEnumerable { get;}
		string className { get;}
		/// <summary>
		/// The overload with A takes a second operand; the other overload takes none.
		/// </summary>
		ScriptObject Operate(ElementTypes E,ScriptObject A);
		ScriptObject Operate(ElementTypes E);
		void initialise(RunBlock RB);
		ScriptObject getSubValue(string Name,RunBlock RB);
		void setSubValue(string Name,RunBlock RB,ScriptObject NewValue);
		bool remove(string Name);
		bool native { get;}
	}
}
