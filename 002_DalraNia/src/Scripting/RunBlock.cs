/*
 * Holds one runtime scope: a Hashtable of values for a Block definition, a link to the parent
 * scope, the current with-object and the program-flow state. Reads check this scope's table, then
 * the Block's declared names, and then the parent scopes. A name that is declared but has no value
 * yet is stored here as undefined. Writes go to the nearest scope that knows the name, or else to
 * this one. Setting Flow passes the same value to every ancestor.
 */
using System;
using System.Collections;
using ZalneMex.Languages;
using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting
{
	public sealed class RunBlock : IDisposable
	{
		public Engine engine
		{
			get
			{
				// Comes from the Block definition, so it needs a non-null BlockDef.
				return BlockDef.engine;
			}
		}


		private Hashtable Variables = null;
		private ScriptObject MyWith;

		public Block BlockDef;
		public RunBlock Parent;

		// Remove a variable - used by delete operator
		public bool remove(string Name)
		{
			if(Variables.ContainsKey(Name))
			{
				Variables.Remove(Name);
				return true;
			}
			else return false;
		}


		public ProgramFlow Flow
		{
			get { return MyFlow; }
			// Passing the value up the Parent chain lets a break or return state reach every
			// enclosing scope.
			set
			{
				MyFlow = value;
				if(Parent != null)
					Parent.Flow = value;
			}
		}
		public ProgramFlow MyFlow = new ProgramFlow();

		/// <summary>
		/// Parent and BlockDef are recorded only when B is not null. The with-object is taken from
		/// the parent.
		/// </summary>
		public RunBlock(Block B, RunBlock NewParent)
		{
			if(B != null)
			{
				Variables = new Hashtable();
				BlockDef = B;
				Parent = NewParent;
			}
			else Variables = new Hashtable();

			if(NewParent != null && NewParent.With != null)
			{
				MyWith = NewParent.With;
			}
		}

		/// <summary>
		/// This with-object replaces any the parent has.
		/// </summary>
		public RunBlock(Block B, RunBlock NewParent, ScriptObject NewWith)
		{
			if(B != null)
			{
				Variables = new Hashtable();
				BlockDef = B;
				Parent = NewParent;
			}
			else Variables = new Hashtable();

			MyWith = NewWith;
		}

		public ScriptObject With
		{
			get { return MyWith; }
		}

		public int VariableCount
		{
			get { return Variables.Count; }
		}

		// See if this variable exists in the Variables list
		public HasVariableTypes HasVariableName(string VariableName, bool Local)
		{
			// Runtime values are checked first; the Block's declared names are used only when no
			// scope holds the name.
			HasVariableTypes MyFound = HasRunVariableName(VariableName, Local);
			if(MyFound == HasVariableTypes.None)
				MyFound = BlockDef.HasVariableName(VariableName, Local);
				
			return MyFound;
		}

		public HasVariableTypes HasRunVariableName(string VariableName, bool Local)
		{
			if(VariableName == null)
				throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNameNotFound"), engine));

			if(Variables.ContainsKey(VariableName))
			{
				ScriptObject R = (ScriptObject)Variables[VariableName];
				if(R == null)
					return HasVariableTypes.Variable;

				switch(R.className)
				{
					case "Function" :
						return HasVariableTypes.RunFunction;
					case "Property" :
						return HasVariableTypes.Property;
				}
				
				return HasVariableTypes.Variable;
			}
			
			// With Local set, only this scope is checked; otherwise the whole parent chain is
			// searched.
			return (Parent != null && Local == false) ? 
				Parent.HasRunVariableName(VariableName, false) : HasVariableTypes.None;
		}

		// Get the value of this variable
		public ScriptObject this[string VariableName]
		{
			get
			{
				switch(HasVariableName(VariableName, false))
				{
					case HasVariableTypes.Variable :
						if(Variables.ContainsKey(VariableName))
						{
							return (ScriptObject)Variables[VariableName];
						}
						else if(BlockDef.GetVariables().ContainsKey(VariableName))
						{
							return (ScriptObject)BlockDef.GetVariables()[VariableName];
						}
						else if(Parent != null)
						{
							return Parent[VariableName];
						}
						break;
					case HasVariableTypes.Function :
						return BlockDef.GetFunction(VariableName);
					case HasVariableTypes.RunFunction :
						if(Variables.ContainsKey(VariableName))
						{
							return (ScriptObject)Variables[VariableName];
						}
						else if(Parent != null)
						{
							return Parent[VariableName];
						}			
						break;
					case HasVariableTypes.Property :
						if(Variables.ContainsKey(VariableName))
						{
							return (ScriptObject)Variables[VariableName];
						}
						else if(Parent != null && Parent.HasRunVariableName(VariableName, false) != HasVariableTypes.None)
						{
							return Parent[VariableName];
						}
						// A Property with no runtime value here or above falls back to the Block's
						// function lookup.
						return BlockDef.GetFunction(VariableName);
					case HasVariableTypes.None :
						ZalneMex.Tools.WriteLine("Search failed to find variable '" + VariableName + "'.");
						throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNotFound," + VariableName + "."), engine));
				}
				// This is reached when the name is declared but holds no value in any table;
				// storing undefined here lets the next read find it directly.
				ScriptObject V = engine.global.undefined;
				Variables.Add(VariableName, V);
				return V;
			}
			set
			{
				// Find where the variable is defined
				RunBlock R = this;
				// Each scope is checked with Local set, so the loop stops at the nearest scope
				// that knows the name.
				while(R != null)
					if(R.HasVariableName(VariableName, true) != HasVariableTypes.None)
						break;
					else R = R.Parent;

				// If not found, create it in this context
				if(R == null)
				{
					Variables.Add(VariableName, value);
				}
				else R.Set(VariableName, value);
			}
		}

		public void Set(string VariableName, ScriptObject Value)
		{
			// Remove the old one and replace it with this one...
			if(Variables.ContainsKey(VariableName))
				Variables.Remove(VariableName);
			Variables.Add(VariableName, Value);
		}

		public void Dispose()
		{
			// Only the values are cleared; Parent, BlockDef and the with-object stay in place.
			Variables.Clear();
		}
	}
}
