/*
 * Implements ScriptObject directly as a named prototype holding two name-to-value tables. Script
 * assignments go into MyVariables. Values added with setFixedSubValue go into MyFixedVariables and
 * cannot be removed. Lookups check the script table first, so a script value hides a fixed one
 * with the same name. hasOwnProperty and propertyIsEnumerable consult only the fixed table, while
 * remove touches only the script table. Operate supports concatenation with strings, equality,
 * typeof and void, and throws ErrorException for everything else.
 */
using System;
using DalraNia.Scripting.Objects.Errors;
using System.Collections;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// Summary description for Prototype.
	/// </summary>
	public sealed class Prototype : ScriptObject, IDisposable
	{
		private Hashtable MyVariables = new Hashtable();
		private Hashtable MyFixedVariables = new Hashtable();
		private string MyName = "Unknown";
		public string Name
		{
			get {return MyName;}
		}
		private ScriptObject MyConstructor;
		public bool native
		{
			get{return true;}
		}
		
		[Declared]
		public ScriptObject constructor 
		{ 
			get {return MyConstructor;}
			set 
			{
				// Only a FunctionObject or the engine's Null may become the constructor; any other
				// value throws with its class name in the message.
				if ((value is FunctionObject)||(value == engine.global.Null))
					MyConstructor = value; 
				else
					throw new ErrorException(new ErrorObject("Constructors can not be '"+value.className+"' objects.",engine));
			}
		}
		public Prototype(string NewName,FunctionObject NewConstructor)
		{
			// The engine comes from the constructor function, so NewConstructor must not be null.
			MyEngine = NewConstructor.engine;
			MyConstructor = NewConstructor;
			MyName = NewName;
		}
		public Prototype(string NewName,Engine NewEngine)
		{
			MyEngine = NewEngine;
			MyConstructor = null;
			MyName = NewName;
		}

		private Engine MyEngine;

		public Engine engine
		{
			get
			{
				return MyEngine;
			}
		}

		public ScriptObject hasOwnProperty(ScriptObject Name)
		{
			if (MyFixedVariables.ContainsKey(Evaluate.GetString(Name)))
				return new BooleanObject(true,engine);
			else
				return new BooleanObject(false,engine);
		}
		public ScriptObject isPrototypeOf(ScriptObject Val)
		{
			// className here is always "Prototype", so this is true only when Val also reports
			// "Prototype".
			return new BooleanObject(className == Val.className,engine);
		}
		public ScriptObject propertyIsEnumerable(ScriptObject Name)
		{
			if (MyFixedVariables.ContainsKey(Evaluate.GetString(Name)))
				return new BooleanObject(((ScriptObject)MyFixedVariables[Evaluate.GetString(Name)]).isEnumerable,engine);
			else
				return new BooleanObject(false,engine);
		}

		public ScriptObject getSubValue(string Name,RunBlock RB)
		{
			if (MyVariables.ContainsKey(Name)) 
			{//Found General Script
				return (ScriptObject)MyVariables[Name];
			}
			else if (MyFixedVariables.ContainsKey(Name)) 
			{//Applies to all
				return (ScriptObject)MyFixedVariables[Name];
			}
			else
				return engine.global.undefined;
		}


		public void setSubValue(string Name,RunBlock RB,ScriptObject NewValue)
		{
			if (MyVariables.ContainsKey(Name)) 
			{
				// Removing before Add lets an existing name be replaced instead of making Add
				// throw.
				MyVariables.Remove(Name);
			}
			MyVariables.Add(Name,NewValue);
		}

		public void setFixedSubValue(string Name,ScriptObject NewValue)
		{
			// Hashtable.Add throws on a duplicate name, so each fixed value can be set only once.
			MyFixedVariables.Add(Name,NewValue);
		}

		public void Dispose()
		{
		}

		public string className
		{
			get {return "Prototype";}
			set {}
		}
		public bool isEnumerable
		{
			get {return false;}
		}

		public ScriptObject GetValue(int index)
		{
			//Shouldn't be called unless 'cast' on purpose
			return engine.global.undefined;	
		}

		public void SetValue(int index,ScriptObject NewValue)
		{
			//Shouldn't be called unless 'cast' on purpose
		}

		public object GetValue()
		{
			// Returning itself makes equality in Operate compare this instance with the other
			// operand's value.
			return this;
		}
		
		public void SetValue(object NewValue)
		{
			//Shouldn't be called
		}

		[Declared]
		public ScriptObject toString()
		{
			return new StringObject("[object Object]",engine);
		}

		[Declared]
		public ScriptObject toLocaleString()
		{
			return toString();
		}

		[Declared]
		public ScriptObject valueOf()
		{
			return this;
		}
		
		public bool defined
		{
			get {return true;}
			set {}
		}

		public void initialise(RunBlock RB)
		{
			//Do nothing
		}

		public bool isError
		{
			get { return false;}
		}

		public ScriptObject Operate(ElementTypes E)
		{
			return Operate(E,null);
		}

		public ScriptObject Operate(ElementTypes E,ScriptObject A)
		{
			if (A != null)
			{
				if ((E == ElementTypes.Plus)&&(!defined))
					return A;
				else if ((E == ElementTypes.Plus)&&(defined&(A.className == "String")))
					return new StringObject(ToString()+A.ToString(),engine);
				else if (E == ElementTypes.CompareNotEquals)
					return new BooleanObject(!Object.Equals(GetValue(),A.GetValue()),engine);
				else if (E == ElementTypes.CompareEquals)
					return new BooleanObject(Object.Equals(GetValue(),A.GetValue()),engine);
				// Any other binary operator is an error.
				throw new ErrorException(new ErrorObject(new LangText("~ErrorRunScript"),engine));
			}
			if (E == ElementTypes.TypeOf)
			{
				// defined is always true, so typeof gives "Prototype".
				if (defined)
					return new StringObject(className,engine);
				return new StringObject("undefined",engine);
			}
			else if (E == ElementTypes.Void) return engine.global.undefined;
			throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"),engine));
		}


		public bool remove(string Name)
		{
			// Fixed entries survive this, so getSubValue still finds a fixed value after a script
			// value with that name is removed.
			if (MyVariables.ContainsKey(Name)) 
			{
				MyVariables.Remove(Name);
				return true;
			}
			return false;
		}

		public ScriptObject prototype
		{
			// The prototype of a Prototype is always the engine's Null.
			get {return engine.global.Null;}
		}
		public override string ToString()
		{
			return toString().GetValue().ToString();
		}

		public bool hasProperty(string Name)
		{
			if (MyVariables.ContainsKey(Name)) 
			{
				return true;
			}
			if (MyFixedVariables.ContainsKey(Name))
			{
				return true;
			}
			return false;
		}

	}
}
