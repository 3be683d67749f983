/*
 * Implements the script engine's base object and its array and boolean types. ObjectBase holds a
 * class name, a raw value, a named-variable table created on first write, a prototype link and a
 * defined flag. Property reads look at the object's own variables first, then follow the prototype
 * chain until the engine's global Null, and fall back to the engine's undefined. The defined flag,
 * set by SetValue, decides whether toString, typeof and the plus operator treat the object as a
 * real value. ArrayObject keeps its elements in an ArrayList, and BooleanObject stores a bool and
 * adds the logical operators.
 */
using System;
using System.Collections;
using ZalneMex;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	[Declared(DeclaredTypes.Normal)]
	public class ObjectBase: ScriptObject, IDisposable
		{
		private string MyClassName;
		private object MyValue;
		private Hashtable MyVariables;
		private bool MyDefined;
		private bool MyInitialised = false;
		private ScriptObject MyPrototype;
		private Engine MyEngine;
		
		/// <summary>
		/// The prototype starts as the engine's global Null only when the global object exists;
		/// otherwise it stays null until initialise replaces it. An empty name becomes "Object".
		/// </summary>
		public ObjectBase(string NewName, Engine NewEngine)
			{
			if (NewEngine.global != null)
				MyPrototype = NewEngine.global.Null;
			MyEngine = NewEngine;
			// create
			if (NewName.Length == 0)
				NewName = "Object";
			MyClassName = NewName;
			// value
			MyValue = null;
			}
		public Engine engine{get{return MyEngine;}}
		public virtual void FixBrackets()
			{
			}
		public virtual bool native{get{return true;}}
		/// <summary>
		/// Returns true only when the name was one of this object's own variables; the prototype
		/// chain is never changed.
		/// </summary>
		public bool remove(string Name)
			{
			if (MyVariables!= null && MyVariables.ContainsKey(Name))
				{
				MyVariables.Remove(Name);
				return true;
				}
			return false;
			}
		/// <summary>
		/// The first call looks up the class name in the run block and, if it is a FunctionObject,
		/// adopts that function's prototype. The flag is set either way, so later calls do nothing
		/// even when the first lookup found no function.
		/// </summary>
		public virtual void initialise(RunBlock RB)
			{
			if (!MyInitialised)
				{
				ScriptObject O = RB[className];
				if (O is FunctionObject)
					{
					FunctionObject F = O as FunctionObject;
					MyPrototype = F.prototype;
					}
				}
			MyInitialised = true;
			}
		public virtual bool isError{get{return false;}}
		public bool defined
			{
			get{return MyDefined;}
			set{MyDefined = value;}
			}
		#region "Data"
		public virtual ScriptObject prototype{get{return MyPrototype;}}
		[Declared]
		public virtual ScriptObject constructor{get{return(MyPrototype == engine.global.Null)?engine.global.undefined:MyPrototype.constructor;}}
		public string className
			{
			get{return MyClassName;}
			set{MyClassName = value;}
			}
		public virtual bool isEnumerable{get{return false;}}
		public virtual ScriptObject GetValue(int index)
			{
			// Plain objects have no indexed storage, so indexed access always throws
			// ErrorBadArray; ArrayObject overrides both methods.
			throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
			}
		public virtual void SetValue(int index, ScriptObject NewValue)
			{
			MyDefined = true;
			throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArray"), engine));
			}
		public virtual object GetValue()
			{
			return MyValue;
			}
		/// <summary>
		/// Storing any value, null included, marks the object defined, which changes what toString
		/// and typeof report.
		/// </summary>
		public void SetValue(object NewValue)
			{
			// set
			MyValue = NewValue;
			// declared
			MyDefined = true;
			}
		#endregion
		#region "Variables"
		/// <summary>
		/// Lookup order is own variables, then the direct prototype. A FunctionObject gets one more
		/// try through the virtual prototype property. An unknown name yields undefined and never
		/// an error.
		/// </summary>
		public virtual ScriptObject getSubValue(string Name, RunBlock RB)
			{
			if (MyVariables != null && MyVariables.ContainsKey(Name))
				return (ScriptObject)MyVariables[Name];
			if (MyPrototype == engine.global.Null)
				return engine.global.undefined;
			if (MyPrototype.hasProperty(Name))
				return MyPrototype.getSubValue(Name, RB);
			if (this is FunctionObject && prototype != engine.global.Null && prototype.hasProperty(Name))
				return prototype.getSubValue(Name, RB);
			// can't find it so return undefined
			return engine.global.undefined;
			}
		/// <summary>
		/// The old entry is removed before adding, because Hashtable.Add throws on a duplicate key;
		/// this makes assignment overwrite.
		/// </summary>
		public virtual void setSubValue(string Name, RunBlock RB, ScriptObject NewValue)
			{
			if (MyVariables == null)
				MyVariables = new Hashtable();
			else if (MyVariables.ContainsKey(Name))
				MyVariables.Remove(Name);
			MyVariables.Add(Name, NewValue);
			}
		#endregion
		[Declared]
		public virtual ScriptObject toString()
			{
			// A defined object of class "Foo" gives "[object Foo]"; an undefined one gives
			// "undefined".
			StringObject S = new StringObject(engine);
			if (defined)
				S.SetValue("[object " + className + "]");
			else
				S.SetValue("undefined");
			return S;
			}
		[Declared]
		public virtual ScriptObject toLocaleString()
			{
			return toString();
			}
		[Declared]
		public virtual ScriptObject valueOf()
			{
			return this;
			}
		[Declared]
		public ScriptObject hasOwnProperty(ScriptObject Name)
			{
			// The script value is turned into a string key first. This check stops at a null
			// prototype, not at global Null, and then asks the prototype.
			if (MyVariables != null && MyVariables.ContainsKey(Evaluate.GetString(Name)))
				return new BooleanObject(true, engine);
			if (MyPrototype == null)
				return new BooleanObject(false, engine);
			return MyPrototype.hasOwnProperty(Name);
			}
		/// <summary>
		/// Walks the chain recursively until global Null, which ends it with false.
		/// </summary>
		public bool hasProperty(string Name)
			{
			if (MyVariables != null && MyVariables.ContainsKey(Name))
				return true;
			if (MyPrototype == engine.global.Null)
				return false;
			return MyPrototype.hasProperty(Name);
			}
		[Declared]
		public ScriptObject isPrototypeOf(ScriptObject Val)
			{
			// Only the two class names are compared; the prototype chain is not examined.
			return new BooleanObject(className == Val.className, engine);
			}
		[Declared]
		public ScriptObject propertyIsEnumerable(ScriptObject Name)
			{
			return MyPrototype.propertyIsEnumerable(Name);
			}
		public virtual ScriptObject Operate(ElementTypes E)
			{
			return Operate(E, null);
			}
		/// <summary>
		/// Binary operators: plus on an undefined left side returns the right operand unchanged.
		/// Plus on a defined left side with a String right side joins the two display strings.
		/// Equality tests compare raw values with object.Equals. Every other binary operator
		/// throws.
		/// </summary>
		public virtual ScriptObject Operate(ElementTypes E, ScriptObject A)
			{
			Tools.WriteLine(E + " operate " + A);
			if (A != null)
				{
				if (E == ElementTypes.Plus && !defined)
					{
					return A;
					}
				else if (E == ElementTypes.Plus && defined & A.className == "String")
					{
					// For example, a defined object of class "Foo" plus the string "x" gives
					// "[object Foo]x".
					return new StringObject(ToString() + A.ToString(), engine);
					}
				else if (E == ElementTypes.CompareNotEquals)
					{
					return new BooleanObject(!Equals(GetValue(), A.GetValue()), engine);
					}
				else if (E == ElementTypes.CompareEquals)
					{
					return new BooleanObject(Equals(GetValue(), A.GetValue()), engine);
					}
				else
					{
					Tools.WriteLine(this + " " + E);
					switch(E)
						{
						case ElementTypes.CompareLogicalAnd:
						case ElementTypes.CompareLogicalOr:
						case ElementTypes.CompareBitwiseAnd:
						case ElementTypes.CompareBitwiseOr:
							// Logical and bitwise operators report a comparison error, and all
							// others an arithmetic error; both messages carry the two operands.
							throw new ErrorException(new ErrorObject(new LangText("~ErrorBadComparison," + this + "," + A), engine));
						default:
							throw new ErrorException(new ErrorObject(new LangText("~ErrorBadArithmetic," + this + "," + A), engine));
						}
					}
				}
			else
				{
				// Unary operators: typeof gives the class name or "undefined", and void gives
				// undefined. Any other unary operator throws ErrorVariableNull.
				if (E == ElementTypes.TypeOf)
					{
					return defined?new StringObject(className, engine):new StringObject("undefined", engine);
					}
				else if (E == ElementTypes.Void)
					return engine.global.undefined;
				throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableNull"), engine));
				}
			}
		/// <summary>
		/// Unwraps the script-level toString result into a .NET string, using an empty string when
		/// that result holds null.
		/// </summary>
		public override string ToString()
			{
			if (defined)
				{
				object o = toString().GetValue();
				return (o == null)?"":o.ToString();
				}
			return"undefined";
			}
		public virtual void Dispose() {}
		}


	/// <summary>
	/// Array elements are ScriptObjects in an ArrayList; every constructor marks the array defined.
	/// </summary>
	public sealed class ArrayObject: ObjectBase
		{
		private ArrayList Items = new ArrayList();
		private bool MyDisplayContents;
		public bool displayContents
			{
			set{MyDisplayContents = value;}
			}
		public ArrayObject(Engine NewEngine): base("Array", NewEngine)
			{
			defined = true;
			}
		/// <summary>
		/// Pre-fills Length slots with undefined; a zero or negative length gives an empty array.
		/// </summary>
		public ArrayObject(int Length, Engine NewEngine): base("Array", NewEngine)
			{
			// set
			if (Length > 0)
				for (int i = 0; i < Length; i++)
					Items.Add(engine.global.undefined);
			defined = true;
			}
		#region "Data"
		/// <summary>
		/// A single Number argument sets the length, so Array(3) gives three undefined slots. Any
		/// other arguments become the elements, so Array("a", 3) has two elements.
		/// </summary>
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Array(RunBlock RB,  params ScriptObject[] NewValue)
			{
			if (NewValue.Length == 1 && NewValue[0] is NumberObject)
				return new ArrayObject(Evaluate.GetInt(NewValue[0]), RB.engine);
			ArrayObject A = new ArrayObject(RB.engine);
			A.push(NewValue);
			return A;
			}
		[Declared]
		public override ScriptObject toString()
			{
			// With displayContents set, elements are joined with bare commas, as in "1,2";
			// otherwise the base "[object Array]" text is used.
			if (MyDisplayContents)
				{
				string S = null;
				for (int i = 0; i < Items.Count; i++)
					{
					S += Items[i].ToString();
					if (i < Items.Count - 1)
						S +=",";
					}
				return new StringObject(S, engine);
				}
			return base.toString ();
			}
		public override object GetValue()
			{
			return Items;
			}
		/// <summary>
		/// Out-of-range reads, negative ones included, give undefined instead of throwing.
		/// </summary>
		public override ScriptObject GetValue(int index)
			{
			if (index >=0 && index < Items.Count)
				return (ScriptObject)Items[index];
			return engine.global.undefined;
			}
		/// <summary>
		/// Writing past the end pads the gap with undefined. On a 2-element array, index 5 adds
		/// slots 2 to 5 and then overwrites slot 5. Negative indexes throw ErrorArraySet.
		/// </summary>
		public override void SetValue(int index, ScriptObject NewValue)
			{
			if (index >=0)
				{
				while(index >= Items.Count)
					Items.Add(engine.global.undefined);
				Items[index] = NewValue;
				}
			else
				throw new ErrorException(new ErrorObject(new LangText("~ErrorArraySet"), engine));
			}
		#endregion
		#region "Methods"
		[Declared]
		public StringObject join(ScriptObject separator)
			{
			// converts an array to a string, using separator for the comma.
			string S = null;
			// Any separator that is not a String falls back to a comma, so ["a","b"] joined with
			// "-" gives "a-b".
			string Sep = ",";
			if (separator.className == "String")
				Sep = separator.ToString();																			 
			for (int i = 0; i < Items.Count; i++)
				if(i >0)
					S = S + Sep + ((ScriptObject)Items[i]).ToString();
				else
					S += ((ScriptObject)Items[i]).ToString();
			return new StringObject(S, engine);
			}
		[Declared]
		public ScriptObject pop()
			{
			// removes and returns the last value
			if (Items.Count == 0)
				return engine.global.undefined;
			ScriptObject O = (ScriptObject)Items[Items.Count-1];
			Items.RemoveAt(Items.Count-1);																						
			return O;
			}
		[Declared]
		public ScriptObject insert(ScriptObject NewPosition, params ScriptObject[] NewValue)
			{
			// Values go in at consecutive positions, so they keep their argument order; the new
			// length is returned.
			int Length = Evaluate.GetInt(NewPosition);
			for (int i = 0; i < NewValue.Length; i++)
				Items.Insert(Length + i, NewValue[i]);
			return length;
			}
		[Declared]
		public ScriptObject push(params ScriptObject[] NewValue)
			{
			// adds a value to the end of the array 
			for (int i = 0; i < NewValue.Length; i++)
				Items.Add(NewValue[i]);
			return length;
			}
		[Declared]
		public ScriptObject length
			{
			get{return new NumberObject(Items.Count, engine);}
			}
		[Declared]
		public ScriptObject reverse()
			{
			// reverses the order of the array
			ArrayList A = new ArrayList();
			// A reversed copy replaces the list, and the same array object is returned, so callers
			// see it changed in place.
			for (int i = Items.Count - 1; i > -1; i--)
				A.Add(Items[i]);
			Items = A;
			return this;
			}
		[Declared]
		public ScriptObject shift()
			{
			if (Items.Count == 0)
				return engine.global.undefined;
			ScriptObject O = (ScriptObject)Items[0];
			Items.RemoveAt(0);
			return O;
			}
		[Declared]
		public ScriptObject slice(ScriptObject start, ScriptObject end)
			{
			// returns a part of the array
			ArrayObject A = new ArrayObject(engine);
			// With no Number arguments the whole array is taken; negative bounds count from the
			// end. On 5 elements, slice(-2, non-number) gives S=3, E=5 and copies items 3 and 4.
			int S = 0;
			int E = Items.Count;
			// get values
			if (start.className == "Number")
				{
				S = Evaluate.GetInt(start);
				if (S < 0)
					S = Items.Count + S;
				}
			if (end.className == "Number")
				{
				E = Evaluate.GetInt(end);
				if (E < 0)
					E = Items.Count + E;
				}
			// check bounds
			if (E < 0 || S < 0 || E < S || E > Items.Count || S >= Items.Count)
				throw new ErrorException(new ErrorObject(new LangText("~ErrorArrayGet"), engine));
			// get data
			for (int i = S; i < E; i++)
				A.push((ScriptObject)Items[i]);
			return A;
			}

		[Declared]
		public ScriptObject sort(ScriptObject comparefn)
			{
			// sorts the array using comparefn to decide on the ordering
			if (comparefn.className == "Function")
				{
				// Bubble sort: passes repeat until one makes no swap. Neighbours swap only when
				// the compare function returns a positive Number. Without a Function the array is
				// left unchanged and a message is written.
				bool Swap = false;
				ScriptObject Val;
				FunctionObject F = (FunctionObject)comparefn;
				do
					{
					Swap = false;
					for (int i = 0; i < Items.Count - 1; i++)
						{
						Val = F.call(this, (ScriptObject)Items[i], (ScriptObject)Items[i + 1]);
						if (Val.className == "Number" && Evaluate.GetInt(Val) > 0)
							{
							Val = (ScriptObject)Items[i];
							Items[i] = Items[i + 1];
							Items[i + 1] = Val;
							Swap = true;
							}
						}
					} while(Swap);
				}
			else
				Tools.WriteLine("Function required");																												 
			return this;
			}
		[Declared]
		public ScriptObject splice(ScriptObject start, ScriptObject deletecount, params ScriptObject[] item)
			{
			// returns a copy of the array with the contents changed
			ArrayObject A = new ArrayObject(engine);
			int S = 0;
			int E = Items.Count;
			// get values
			if (start.className == "Number")
				{
				S = Evaluate.GetInt(start);
				if (S < 0)
					S = Items.Count + S;
				}
			if (deletecount.className == "Number")
				{
				// E marks the first kept element after the deleted run, clipped to the array's
				// end; a non-Number deletecount deletes everything from S on.
				E = S + Evaluate.GetInt(deletecount);
				if (E > Items.Count)
					E = Items.Count;
				}
			// check bounds
			if (E < 0 || S < 0 || E < S || E > Items.Count || S >= Items.Count)
				throw new ErrorException(new ErrorObject(new LangText("~ErrorArrayGet"), engine));
			// get data
			int i;
			// Copies the head, then the new items, then the tail. [a,b,c,d] with splice(1,2,x)
			// gives [a,x,d].
			for (i = 0; i < S; i++)
				A.push((ScriptObject)Items[i]);
			A.push(item);
			for (i = E; i < Items.Count; i++)
				A.push((ScriptObject)Items[i]);
			return A;
			}
		[Declared]
		public ScriptObject unshift(params ScriptObject[] NewValue)
			{
			// adds values to the start of the array
			for (int i = NewValue.Length - 1; i > -1; i--)
				Items.Insert(0, NewValue[i]);
			return length;
			}
		#endregion
		public override bool isEnumerable{get{return true;}}
		/// <summary>
		/// Disposes every element that implements IDisposable before the base disposal.
		/// </summary>
		public override void Dispose()
			{
			for (int i = 0; i < Items.Count; i++)
				if (Items[i] is IDisposable)
					(Items[i] as IDisposable).Dispose();
			base.Dispose();
			}
		}

	public sealed class BooleanObject: ObjectBase
		{
		public BooleanObject(Engine NewEngine) : base("Boolean", NewEngine)
			{
			}
		public BooleanObject(bool NewValue, Engine NewEngine) : base("Boolean", NewEngine)
			{
			SetValue(NewValue);
			}
		#region "Data"
		/// <summary>
		/// Only a BooleanObject argument keeps its value; any other argument gives false, so
		/// Boolean(1) gives false.
		/// </summary>
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Boolean(RunBlock RB, ScriptObject NewValue)
			{
			bool B = false;
			if (NewValue is BooleanObject)
				B = (bool)NewValue.GetValue();
			return new BooleanObject(B, NewValue.engine);														
			}
		[Declared]
		public override ScriptObject toString()
			{
			if ((bool)GetValue())
				return new StringObject("true", engine);
			return new StringObject("false", engine);
			}
		#endregion
		#region "Methods"
		public override ScriptObject Operate(ElementTypes E)
			{
			if (E == ElementTypes.LogicalNot)
				return new BooleanObject(!((bool)GetValue()), engine);
			return base.Operate(E);
			}
		/// <summary>
		/// A defined right operand must hold a bool, or a comparison error is thrown. And, or,
		/// bitwise and/or and xor work on the two bools. Any other operator, such as equality,
		/// falls through to the base Operate.
		/// </summary>
		public override ScriptObject Operate(ElementTypes E, ScriptObject A)
			{
			if (A != null && A.defined)
				{
				if (!(A.GetValue() is bool))
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBadComparison," + this + "," + A), engine));
				switch(E)
					{
					case ElementTypes.CompareLogicalAnd:
						return new BooleanObject((bool)GetValue() && (bool)A.GetValue(), engine);
					case ElementTypes.CompareLogicalOr:
						return new BooleanObject((bool)GetValue() || (bool)A.GetValue(), engine);
					case ElementTypes.CompareBitwiseAnd:
						return new BooleanObject((bool)GetValue() & (bool)A.GetValue(), engine);
					case ElementTypes.CompareBitwiseOr:
						return new BooleanObject((bool)GetValue() | (bool)A.GetValue(), engine);
					case ElementTypes.Xor:
						return new BooleanObject((bool)GetValue() ^ (bool)A.GetValue(), engine);
					}
				}
			else
				{
				// With no right operand, or an undefined one, only LogicalNot is handled here;
				// everything else goes to the base.
				switch(E)
					{
					case ElementTypes.LogicalNot:
						return new BooleanObject(!((bool)GetValue()), engine);
					}
				}
			return base.Operate(E, A);
			}
		#endregion
		}
	}
