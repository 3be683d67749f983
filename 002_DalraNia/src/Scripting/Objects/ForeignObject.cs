/*
 * Exposes an arbitrary .NET object to scripts. Member reads and writes are resolved by reflection:
 * first on the wrapped object's type, then on ForeignObject's own type, so members such as
 * toString and valueOf are reachable. Methods found this way are wrapped in FunctionObject and
 * cached in MyVariables. Names with no reflected member are stored there as script-side values.
 * When the wrapped type is marked Declared, only Declared members may be used. Arrays get indexed
 * access with element conversion, and Operate supports concatenation, equality, typeof, void and
 * delete.
 */
namespace DalraNia.Scripting.Objects
{
	using System;
	using System.Reflection;
	using System.Collections;

	[Declared]
	public sealed class ForeignObject : ScriptObject , IDisposable
	{
		object MyValue;
		/// <summary>
		/// Set only in the two-argument constructor, when the wrapped type or a base type carries
		/// Declared; SetValue leaves it unchanged.
		/// </summary>
		bool IsDeclared;
		Engine MyEngine;

		/// <summary>
		/// Keyed by name. Holds FunctionObjects cached by getSubValue and values scripts assign to
		/// names the reflected types lack.
		/// </summary>
		Hashtable MyVariables = new Hashtable();

		public ForeignObject(Engine NewEngine)
		{
			this.MyEngine = NewEngine;
		}

		public ForeignObject(object NewValue,Engine NewEngine)
		{
			this.MyEngine = NewEngine;
			MyValue = NewValue;

			// NewValue must be non-null, since GetType is called on it.
			object[] attrs = NewValue.GetType().GetCustomAttributes(typeof(Declared),true);

			if(attrs.Length > 0)
				IsDeclared = true;
		}

		#region MemberFunctions
		public Engine engine
		{
			get
			{
				return this.MyEngine;
			}
		}

		public bool native
		{
			get
			{
				return false;
			}
		}

		[Declared]
		public ScriptObject constructor
		{
			get
			{
				return this.engine.global.undefined;
			}
		}


		///<summary> Remove a local variable </summary>
		public bool remove(string Name)
		{
			if(this.MyVariables.ContainsKey(Name))
			{
				this.MyVariables.Remove(Name);
				return true;
			}
			else return false;
		}

		[Declared]
		public ScriptObject toString()
		{
			if(this.GetValue() == null)
				return new StringObject("null",this.engine);

			// Returns the wrapped object's own ToString text, unlike the ToString override, which
			// gives the "[object Name]" form.
			return new StringObject(MyValue.ToString(),this.engine);
		}
		public void initialise(RunBlock RB)
		{
		}

		public bool isError
		{
			get
			{
				return false;
			}
		}

		public bool defined
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public ScriptObject prototype
		{
			get
			{
				return (this.engine.global.Null);
			}
		}

		public string className
		{
			get
			{
				if(MyValue == null)
					return null;

				return MyValue.GetType().Name;
			}
			set
			{
			}
		}

		#region Array

		public bool isEnumerable
		{
			get
			{
				// This property and the indexed accessors call GetType on MyValue, so they need a
				// non-null wrapped value.
				return MyValue.GetType().IsArray;
			}
		}

		public ScriptObject GetValue(int index)
		{
			if(MyValue.GetType().IsArray)
			{
				return Evaluate.ToScriptObject(((Array)MyValue).GetValue(index),this.engine);
			}

			throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadArray"),this.engine));
		}

		public void SetValue(int index,ScriptObject NewValue)
		{
			if(MyValue.GetType().IsArray)
			{
				// The script value is converted to a .NET value and, if it is not already of the
				// element type, passed through Convert.ChangeType. For example, a double 2.5
				// stored into an int[] becomes 2, since Convert rounds ties to even.
				object val = Evaluate.FromScriptObject(NewValue);
				Type elemT = MyValue.GetType().GetElementType();

				if(val != null && !elemT.IsInstanceOfType(val))
					val = Convert.ChangeType(val,elemT);

				((Array)MyValue).SetValue(val,index);
			}
			else
				throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadArray"),this.engine));
		}

		#endregion

		public object GetValue()
		{
			return MyValue;
		}

		public void SetValue(object NewValue)
		{
			MyValue = NewValue;
		}

		public ScriptObject getSubValue(string Name,RunBlock RB)
		{
			if(MyValue == null)
				throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableNull"),this.engine));

			// Cached and script-assigned entries are checked first, so they shadow reflected
			// members of the same name.
			if(this.MyVariables.ContainsKey(Name))
			{
				return (ScriptObject)(this.MyVariables[Name]);
			}

			///First, try to find the member in native property list
			object O = MyValue;
			// GetMember without binding flags finds public instance and static members. Only
			// Info[0] is used, which for an overloaded method is whichever overload reflection
			// lists first.
			MemberInfo[] Info = O.GetType().GetMember(Name);

			if(Info.Length == 0)
			{
				O = this;
				Info = O.GetType().GetMember(Name);
			}

			if(Info.Length == 0)
			{
				return (ScriptObject)(this.engine.global.undefined);
			}

			// The check also covers members found on ForeignObject itself, so only its Declared
			// members, such as toString and valueOf, pass.
			if(IsDeclared)
			{
				object[] attrs = Info[0].GetCustomAttributes(typeof(Declared),true);

				if(attrs.Length == 0)
					throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorPropertyNotFound," + Name),this.engine));
			}


			if(Info[0] is PropertyInfo)
			{
				if(((PropertyInfo)Info[0]).CanRead)
				{
					object val = ((PropertyInfo)Info[0]).GetValue(O,null);

					return Evaluate.ToScriptObject(val,this.engine);
				}

				throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableGet," + Name),this.engine));
			}
			else if(Info[0] is MethodInfo)
			{
			    
				// Only methods found on ForeignObject get this wrapper as Owner. The cache Add
				// below cannot meet a duplicate key, because an existing entry would already have
				// returned at the top.
				FunctionObject F = new FunctionObject((MethodInfo)Info[0],this.engine);

				///Bind it to 'this'
				if(O != MyValue)
					F.Owner = this;

				///Save it for later (dont want to check here every time, assuming variable is often accessed)
				this.MyVariables.Add(Name,F);

				return F;
			}
			else if(Info[0] is FieldInfo)
			{
				object val = ((FieldInfo)Info[0]).GetValue(O);

				return Evaluate.ToScriptObject(val,this.engine);
			}

			// Other member kinds, such as events or nested types, read as undefined.
			return this.engine.global.undefined;
		}

		public void setSubValue(string Name,RunBlock  RB,ScriptObject NewValue)
		{
			if(MyValue == null)
				throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableNull"),this.engine));

			///First, try to find the member in native property list
			object O = MyValue;
			// Unlike getSubValue, reflection is tried before MyVariables. A name with no reflected
			// member is stored in MyVariables as it is given.
			MemberInfo[] Info = O.GetType().GetMember(Name);

			if(Info.Length == 0)
			{
				O = this;
				Info = O.GetType().GetMember(Name);
			}

			if(Info.Length == 0)
			{
				if(this.MyVariables.ContainsKey(Name))
				{
					this.MyVariables[Name] = NewValue;
					return;
				}
				this.MyVariables.Add(Name,NewValue);
				return;
			}

			if(IsDeclared)
			{
				object[] attrs = Info[0].GetCustomAttributes(typeof(Declared),true);

				if(attrs.Length == 0)
					throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorPropertyNotFound," + Name),this.engine));
			}


			if(Info[0] is PropertyInfo)
			{
				if(((PropertyInfo)Info[0]).CanWrite)
				{
					// Undefined, and NaN or infinite double and float values, are refused before
					// any conversion.
					if(NewValue == this.engine.global.undefined)
						throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableSetTo,undefined"),this.engine));

					object val = Evaluate.FromScriptObject(NewValue);

					if(val is double && (double.IsNaN((double)val) || double.IsInfinity((double)val)))
						throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableSetTo," + val.ToString()),this.engine));
					else if(val is float && (float.IsNaN((float)val) || float.IsInfinity((float)val)))
						throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableSetTo," + val.ToString()),this.engine));

					Type PropT = ((PropertyInfo)Info[0]).PropertyType;

					// Any non-null value is turned into text for a string property.
					if((PropT == typeof(string)) && val != null)
						val = val.ToString();

					// On a type mismatch, a default instance of the target type is created from
					// its assembly. If it implements FromObjectConverter, it loads itself from the
					// value; otherwise Convert.ChangeType converts, so a double 3 for an int
					// property becomes 3. Null is assigned unchanged.
					if(val != null && val.GetType() != PropT)
					{
						Assembly TypeAssembly = Assembly.GetAssembly(PropT);
						object Val2 = TypeAssembly.CreateInstance(PropT.FullName);

						if(Val2 is FromObjectConverter)
						{
							((FromObjectConverter)Val2).FromObject(val);
							((PropertyInfo)Info[0]).SetValue(O,Val2,null);
						}
						else
						{
							Val2 = Convert.ChangeType(val,PropT);
							((PropertyInfo)Info[0]).SetValue(O,Val2,null);
						}
					}
					else
						((PropertyInfo)Info[0]).SetValue(O,val,null);
				}
				else
					throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorPropertySet," + Name),this.engine));
			}
			else if(Info[0] is FieldInfo)
			{
				///Public fields are supported as well, although properties are preferred.

				object val = Evaluate.FromScriptObject(NewValue);

				// Fields use the same conversion as properties, without the undefined and NaN
				// checks.
				Type fieldT = ((FieldInfo)Info[0]).FieldType;

				if(val != null && val.GetType() != fieldT)
				{
					Assembly TypeAssembly = Assembly.GetAssembly(fieldT);
					object Val2 = TypeAssembly.CreateInstance(fieldT.FullName);

					if(Val2 is FromObjectConverter)
					{
						((FromObjectConverter)Val2).FromObject(val);
						((FieldInfo)Info[0]).SetValue(O,Val2);
					}
					else
					{
						Val2 = Convert.ChangeType(val,fieldT);
						((FieldInfo)Info[0]).SetValue(O,Val2);
					}
				}
				else
					((FieldInfo)Info[0]).SetValue(O,val);
			}
			else if(this.MyVariables.ContainsKey(Name))
			{
				// Reached when the name matches a method or another member kind. Because
				// getSubValue checks MyVariables first, later reads return this value instead of
				// the method.
				this.MyVariables[Name] = NewValue;
			}
			else
				this.MyVariables.Add(Name,NewValue);
		}

		#region EcmaScript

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

		[Declared]
		public ScriptObject hasOwnProperty(ScriptObject Name)
		{
			// Only public properties of the wrapped type count; fields, methods and MyVariables
			// entries do not.
			return new BooleanObject(MyValue.GetType().GetProperty(Evaluate.GetString(Name)) != null,this.engine);
		}

		public bool hasProperty(string Name)
		{
			// Unlike hasOwnProperty, this also counts cached and script-assigned names.
			if(this.MyVariables.ContainsKey(Name))
			{
				return true;
			}

			///First, try to find the member in native property list
			return MyValue.GetType().GetProperty(Name) != null;
		}


		[Declared]
		public ScriptObject isPrototypeOf(ScriptObject Val)
		{
			// Compares class names only, so wrappers around any two values whose types share a
			// short name give true.
			return new BooleanObject(Val.className == this.className,this.engine);
		}

		[Declared]
		public ScriptObject propertyIsEnumerable(ScriptObject Name)
		{
			PropertyInfo Info = MyValue.GetType().GetProperty(Evaluate.GetString(Name));

			if(Info == null)
				return new BooleanObject(false,this.engine);
			// ReflectedType is the wrapped type, so this is true only for properties of an array,
			// such as Length.
			return new BooleanObject(Info.ReflectedType.IsArray,this.engine);
		}

		#endregion

		#region Operations

		public ScriptObject Operate(ElementTypes E)
		{
			return Operate(E,null);
		}

		public ScriptObject Operate(ElementTypes E,ScriptObject A)
		{
			if(A != null)
			{
				if(E == ElementTypes.Plus && !this.defined)
					return A;

				// Concatenation uses the "[object Name]" text from ToString, not the toString
				// member.
				if(E == ElementTypes.Plus && this.defined && A.className == "String")
					return new StringObject(this.ToString() + A.ToString(),this.engine);

				// Equality compares the unwrapped values with Object.Equals, so boxed numbers of
				// the same type and value are equal, and other objects use their own Equals.
				if(E == ElementTypes.CompareNotEquals)
					return new BooleanObject(!Object.Equals(GetValue(),A.GetValue()),this.engine);

				if(E == ElementTypes.CompareEquals)
					return new BooleanObject(Object.Equals(GetValue(),A.GetValue()),this.engine);


				throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorRunScript"),this.engine));
			}

			///Unary Operators

			if(E == ElementTypes.TypeOf)
			{
				// typeof yields the wrapped value's .NET short type name, such as "StringBuilder".
				if(this.defined)
					return new StringObject(this.className,this.engine);

				return new StringObject("undefined",this.engine);
			}

			if(E == ElementTypes.Void)
				return this.engine.global.undefined;

			if(E == ElementTypes.Delete)
			{
				return new BooleanObject(false,this.engine);
			}

			throw new Scripting.Objects.Errors.ErrorException(new Scripting.Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableNull"),this.engine));
		}

		public override string ToString()
		{
			if(MyValue == null)
				return "null";

			// Types implementing IDeclaredName supply their own name for this text.
			if(MyValue is IDeclaredName)
				return "[object " + ((IDeclaredName)MyValue).Name + "]";

			return "[object " + MyValue.GetType().Name + "]";
		}

		public void Dispose()
		{
		}

		#endregion

		#endregion
	}

}
