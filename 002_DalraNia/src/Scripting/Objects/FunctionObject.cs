/*
 * Wraps a callable script function whose body is either a parsed Block or a reflected .NET
 * MethodInfo, and runs it through apply, which call forwards to. The constructors differ in which
 * of the body, parameter list, comma-joined parameter text and length they fill; toString and
 * length read those back. For a Block body, apply opens a new RunBlock in the declaring scope,
 * binds this, the named parameters and an arguments array, then runs the block. For a reflected
 * method it builds a .NET argument array, through GetArgs or by type conversion, and invokes it.
 * apply reads CurrentRunBlock for the scope search, for Declared constructor arguments and for
 * clearing a pending return.
 */
using System;
using System.Reflection;

using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	public sealed class FunctionObject : ObjectBase
	{
		// Ecma 10.1.1/8.6.2 NO
		private object Body; // [[Code]]
		/// <summary>
		/// Holds parameter names as strings for script bodies, or ParameterInfo entries for
		/// reflected methods; each branch of apply casts the elements to the type it expects.
		/// </summary>
		private object[] Parameters;
		/// <summary>
		/// Public and assigned from outside, including by apply itself when the this value is
		/// another FunctionObject.
		/// </summary>
		public RunBlock CurrentRunBlock;
		/// <summary>
		/// When true, apply converts arguments to the .NET parameter types itself and invokes the
		/// method directly instead of taking the Declared-attribute path.
		/// </summary>
		private bool Foreign;
		private bool MyCanConstruct; // [[Construct]]
		/// <summary>
		/// When set, apply refuses to run unless the engine's AllowScriptId is true.
		/// </summary>
		private bool MyHasScriptId;
		private string MyName;
		/// <summary>
		/// Comma-joined parameter names shown by toString.
		/// </summary>
		private string ParamString;
		private ScriptObject MyPrototype;
		/// <summary>
		/// Reported through the script-visible length property; for reflected methods it counts
		/// every .NET parameter, a RunBlock one included.
		/// </summary>
		private int Length;
		/// <summary>
		/// Target instance for a non-static foreign method; when null, the value of the this
		/// argument is used instead.
		/// </summary>
		public object Owner;
		public bool HasScriptId
		{
			get {return MyHasScriptId;}
			set {MyHasScriptId = value;}
		}
		public bool IsConstructor
		{
			get {return MyCanConstruct;}
			set {MyCanConstruct = value;}
		}
		
		public bool IsBlockFunction
		{
			get {return Body is Block;}
		}
		// runs function using ECMA syntax
		// MyCanConstruct is set to false!
		public FunctionObject(string NewName, BracketBlock NewParameters, Block FunctionBlock, Engine NewEngine) : base("Function", NewEngine)
		{
			// call through from constructors
			MyName = NewName;

			// Each parameter element is read as a ScriptElement whose Value is the name; for names
			// a and b, ParamString becomes "a,b" and Length 2.
			string[] NamedParameters = new string[NewParameters.Count];
			for (int i = 0; i < NewParameters.Count; i++)
			{
				NamedParameters[i] = ((ScriptElement)NewParameters.Element(i)).Value;
				ParamString += NamedParameters[i];
				if (i < NewParameters.Count - 1)
				{
					ParamString += ",";
				}
			}
			Length = NewParameters.Count;
			Body = FunctionBlock;
			Parameters = NamedParameters;
			// The prototype receives this function as its second argument, unlike the java-style
			// constructor, which passes the engine.
			MyPrototype = new Prototype(NewName, this);
			defined = true;
		}

		// eg Function("O"fun"string")
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Function(RunBlock RB, string NewHelpfulName, params ScriptObject[] NewParameters)
		{
			// Uses the definition block of the running scope as the parent Nest for the new body.
			return Function((Nest)RB.BlockDef, NewHelpfulName, NewParameters);
		}

		public static ScriptObject Function(Nest RB, string NewHelpfulName, params ScriptObject[] NewParameters)
		{
			Block NewFunction = new Block(RB, RB.engine, NewHelpfulName);
			// Every argument must be a StringObject, otherwise a bad-parameter error is thrown
			// before anything is parsed.
			if (NewParameters.Length > 0)
			{
				for (int i = 0; i < NewParameters.Length; i++)
				{
					if (!(NewParameters[i] is StringObject))
					{
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBadParameter"), RB.engine));
					}
				}
				// The last argument is the body source; a line break is appended before it is
				// parsed into the new Block.
				Parse.Script(NewFunction, (string)NewParameters[NewParameters.Length - 1].GetValue() + "\r\n", false, "Function");
			}
			// The leading arguments become parameter names: for ("a", "b", "return a+b") the names
			// are a and b and the body is the third string.
			string[] NamedParameters = new string[NewParameters.Length - 1];
			if (NewParameters.Length > 1)
			{
				for (int i = 0; i < NewParameters.Length - 1; i++)
				{
					NamedParameters[i] = (string)NewParameters[i].GetValue();
				}
			}

			// The java-style constructor builds the parameter list and text; the parsed body is
			// attached afterwards.
			FunctionObject NewF = new FunctionObject("", RB.engine, NamedParameters);
			NewF.Body = NewFunction;
			NewF.defined = true;
			return NewF;
		}

		// runs function using java style syntax
		// MyCanConstruct is set to false!
		public FunctionObject(string NewName, Engine NewEngine, params string[] NewParameters) : base("Function", NewEngine)
		{
			// call through from constructors
			MyName = NewName;

			// Names are joined with commas, spaces removed and doubled commas collapsed in a
			// single pass, then split again; ("a, b") gives ParamString "a,b" and Length 2.
			string PS = "";
			for (int i = 0; i < NewParameters.Length; i++)
			{
				PS += NewParameters[i];
				if (i < NewParameters.Length - 1)
				{
					PS += ",";
				}
			}
			PS = PS.Replace(" ", "");
			PS = PS.Replace(",,", ",");
			ParamString = PS;
			Parameters = PS.Split(',');
			Length = Parameters.Length;
			defined = true;
			MyPrototype = new Prototype(NewName, engine);
		}

		public string HelpfulName
		{
			get {return MyHelpfulName;}
		}

		private string MyHelpfulName;
		// Dummy contructor for reading MATLAB type variables
		public FunctionObject(Engine NewEngine, string NewHelpfulName) : base("Function", NewEngine)
		{
			// With no body and no parameter text, toString prints an empty header and apply
			// returns undefined.
			MyHelpfulName = NewHelpfulName;
			MyPrototype = NewEngine.global.Null;
			defined = true;
			Length = 0;
		}

		public FunctionObject(MemberInfo MI, Prototype NewPrototype, Engine NewEngine, bool NewForeign, bool NewHasScriptId) : base("Function", NewEngine)
		{
			// call through from constructors
			MyHasScriptId = NewHasScriptId;
			MyName = MI.Name;
			Body = MI;
			// Parameters are kept as ParameterInfo objects; a RunBlock parameter is left out of
			// ParamString but still counted in Length.
			Parameters = ((MethodInfo)MI).GetParameters();
			for (int i = 0; i < Parameters.Length; i++)
			{
				if (((ParameterInfo)Parameters[i]).ParameterType != typeof(RunBlock))
				{
					ParamString += ((ParameterInfo)Parameters[i]).Name;
					if (i < Parameters.Length - 1)
					{
						ParamString += ",";
					}
				}
			}
			MyPrototype = NewPrototype;
			defined = true;
			Foreign = NewForeign;
			Length = Parameters.Length;
		}

		// separated from above to allow ParamString = null[]
		public FunctionObject(MethodInfo MI, Engine NewEngine) : base("Function", NewEngine)
		{
			// call through from constructors
			MyPrototype = NewEngine.global.Null;
			MyName = MI.Name;
			Body = MI;
			// ParamString is not built here, so toString prints nothing between the brackets;
			// Foreign makes apply convert arguments itself.
			Parameters = MI.GetParameters();
			Length = Parameters.Length;
			Foreign = true;
			defined = true;
		}
		
		public FunctionObject(string NewName, Prototype NewPrototype, Engine NewEngine) : base("Function", NewEngine)
		{
			// Sets only name and prototype; body, parameters and Length stay at their defaults.
			MyName = NewName;
			MyPrototype = NewPrototype;
		}

		public override void FixBrackets()
		{
			// Only Nest bodies are passed on; reflected methods and empty bodies are ignored.
			if (Body != null && Body is Nest)
			{
				((Nest)Body).FixBrackets();
			}
		}

		[Declared]				// Ecma 8.6.2/15.3.5.1
		public override ScriptObject prototype
		{
			get {return MyPrototype;}
		}

		public void SetBody(Block B)
		{
			// Replacing the body clears the parameter names, so a later apply binds none;
			// ParamString and Length are left as they were.
			Body = B;
			Parameters = new object[0];
		}

		public bool InBuilt
		{
			get {return Body is MethodInfo;}
		}
		
		[Declared]				// Ecma 15.3.4.2
		public override ScriptObject toString()
		{
			StringObject SO = new StringObject(engine);

			string Output = null;

			if (defined)
			{
				Output = "function " + MyName + "(";

				// An empty ParamString prints the placeholder [parameters]; a null one prints
				// nothing.
				if (ParamString != null && ParamString.Length == 0)
					Output += "[parameters]";
				else
					Output += ParamString;

				Output += "){";
				// Reflected bodies show [script] in place of source; other bodies print their own
				// text on a new line.
				if (Body is MethodInfo)
				{
					Output += "[script]";
				}
				else if (Body != null)
				{
					Output = Output + "\r\n" + Body.ToString();
				}
				Output += "}";
			}
			else
			{
				Output = "undefined function";
			}
	
			SO.SetValue(Output);
			return SO;
		}

		public string ToInnerString()
		{
			// Gives only the body part of toString, without the header or braces.
			string Output = null;

			if (defined)
			{
				if (Body is MethodInfo)
				{
					Output += "[script]";
				}
				else if (Body != null)
				{
					Output += Body.ToString();
				}
			}
			else
			{
				Output = "undefined function";
			}
	
			return Output;
		}

		// See ecma 15.3.4.4
		[Declared]
		public ScriptObject apply(ScriptObject thisArg, ScriptObject[] argArray)
		{
			if (HasScriptId)
			{
				if (!engine.AllowScriptId)
				{
					throw(new Exception((string)new LangText("~ErrorScriptIdInGeneral," + MyName)));
				}
			}
			ScriptObject ReturnValue = engine.global.undefined;

			try
			{
				// A non-foreign reflected method must carry a Declared attribute; without one
				// nothing is invoked and undefined is returned.
				if (Body is MethodInfo && !Foreign)
				{
					MethodInfo MI = (MethodInfo)Body;
					object[] OA = MI.GetCustomAttributes(typeof(Declared), true);
					// make sure we've got something
					if (OA != null && OA.Length > 0)
					{
						// Declared constructors get CurrentRunBlock as their first argument, are
						// invoked without a target, and their result is initialised against the
						// running scope.
						if (((Declared)OA[0]).DeclaredType == DeclaredTypes.Constructor)
						{
							object[] Args = GetArgs(MI, argArray, true);
							ReturnValue = (ScriptObject)MI.Invoke(MI.DeclaringType, Args);
							ReturnValue.initialise(CurrentRunBlock);
						}
						else
						{
							object[] Args = GetArgs(MI, argArray, false);
							// With no this value, static methods run without a target and instance
							// methods run on the engine's global object for the declaring type.
							if (thisArg == (ScriptObject)engine.global.Null || thisArg == null)
							{
								if (MI.IsStatic)
								{
									ReturnValue = Evaluate.ToScriptObject(MI.Invoke(MI.DeclaringType, Args), engine);
								}
								else
								{
									ReturnValue = Evaluate.ToScriptObject(MI.Invoke(engine.GetGlobalObject(MI.DeclaringType), Args), engine);
								}
							}
							else
							{
								// A function passed as this inherits the caller's running scope so
								// its own apply can search from it.
								if (thisArg is FunctionObject)
								{
									((FunctionObject)thisArg).CurrentRunBlock = CurrentRunBlock;
								}
								ReturnValue = Evaluate.ToScriptObject(MI.Invoke(thisArg, Args), engine);
							}
							if (CurrentRunBlock != null)
							{
								ReturnValue.initialise(CurrentRunBlock);
							}
						}
					}
				}
				else if (Body is Block) // Ecma 13.2.1
				{
					// run the code
					// The body's scope is the running scope it was declared in, found up the caller's
					// chain; the caller's own scope only when that one is not running.
					RunBlock Scope = CurrentRunBlock;
					while (Scope != null && Scope.BlockDef != ((Block)Body).ParentBlock) Scope = Scope.Parent;
					RunBlock NewRunBlock = new RunBlock((Block)Body, Scope ?? CurrentRunBlock);

					// create "this" variable
					if (thisArg != (ScriptObject)engine.global.Null)
					{
						// setting "this" in the new RunBlock - Ecma 10.2.3
						NewRunBlock.Set("this", thisArg);
					}

					// A missing argument array counts as empty, so every parameter binds to
					// undefined.
					if (argArray == null)
					{
						argArray = new ScriptObject[0];
					}
				
					// setting parameters in the new RunBlock - Ecma 10.2.3
					for (int i = 0; i < Parameters.Length; i++)
					{
						// Parameters beyond the supplied arguments get undefined; for parameters
						// a, b and one argument 5, a is 5 and b is undefined.
						if (i < argArray.Length)
						{
							NewRunBlock.Set((string)Parameters[i], argArray[i]);
						}
						else
						{
							NewRunBlock.Set((string)Parameters[i], engine.global.undefined);
						}
					}

					// arguments is a fresh script array holding every passed value in order, extra
					// ones included.
					ArrayObject ArgArray = new ArrayObject(engine);
					for (int i = 0; i < argArray.Length; i++)
					{
						ArgArray.push(argArray[i]);
					}
					
					NewRunBlock.Set("arguments", ArgArray);
					
					ReturnValue = Evaluate.RunNewBlock((Block)Body, NewRunBlock);
					// A return reaches the declaring scope rather than the caller, so it is consumed there.
					if (NewRunBlock.Parent != null && NewRunBlock.Parent.Flow.FlowType == FlowTypes.Return) NewRunBlock.Parent.Flow = new ProgramFlow(FlowTypes.None);

					// The scope is disposed after the run; the return value is already held in
					// ReturnValue.
					NewRunBlock.Dispose();
				}
				else if (Foreign)
				{
					// bad parameters!
					if (argArray.Length != Parameters.Length)
					{
						// Foreign calls need the exact parameter count; missing arguments are not
						// padded with undefined.
						throw(new ErrorException(new ErrorObject(new LangText("~ErrorBadParameters," + MyName), engine)));
					}

					int i;
					object[] Params = new object[argArray.Length];
					ParameterInfo[] PInfo = new ParameterInfo[Parameters.Length];
					for (i = 0; i < PInfo.Length; i++)
					{
						PInfo[i] = (ParameterInfo)Parameters[i];
					}
	
					bool AllOkay = true;

					for (i = 0; i < argArray.Length; i++)
					{
						// Each argument is first converted by Evaluate toward the declared .NET
						// type.
						Params[i] = Evaluate.FromScriptObject(argArray[i], PInfo[i].ParameterType);
					}

					// get the method
					MethodInfo MI = ((MethodInfo)Body);

					// A value whose runtime type still differs is changed with Convert.ChangeType
					// when it is IConvertible; a failure ends the loop and raises a bad-parameters
					// error, while null values pass through unchanged.
					AllOkay = true;
					for (i = 0; i < PInfo.Length; i++)
					{
						if (Params[i] != null)
						{
							if (PInfo[i].ParameterType != Params[i].GetType())
							{
								try
								{
									if (Params[i] is IConvertible)
									{
										Params[i] = Convert.ChangeType(Params[i], PInfo[i].ParameterType);
									}
								}
								catch (Exception E)
								{
									Tools.WriteLine("Foriegn Param Conversion Error!\r\n" + E);
									AllOkay = false;
									i = PInfo.Length;
								}
							}
						}
					}
					if (AllOkay)
					{
						// Static methods run without a target, instance methods on Owner when set,
						// otherwise on the value of the this argument.
						if (MI.IsStatic)
						{
							ReturnValue = Evaluate.ToScriptObject(MI.Invoke(MI.DeclaringType, Params), engine);
						}
						else if (Owner != null)
						{
							ReturnValue = Evaluate.ToScriptObject(MI.Invoke(Owner, Params), engine);
						}
						else
						{
							ReturnValue = Evaluate.ToScriptObject(MI.Invoke(thisArg.GetValue(), Params), engine);
						}
					}
					else
					{
						throw(new ErrorException(new ErrorObject(new LangText("~ErrorBadParameters," + MyName), engine)));
					}
				}
				
				// A return flag left on the caller's scope is cleared so the caller keeps running
				// after the call.
				if (CurrentRunBlock != null && CurrentRunBlock.Flow.FlowType == FlowTypes.Return)
				{
					CurrentRunBlock.Flow = new ProgramFlow(FlowTypes.None);
				}
			}
			catch (TargetInvocationException E)
			{
				Tools.WriteLine(E);
				// Reflection wraps the method's own exception; the innermost message is the one
				// put into the script error.
				Exception KK = E;
				while (KK.InnerException != null)
					KK = KK.InnerException;
				throw new ErrorException(new ErrorObject(new LangText("~ErrorFunctionFailed," + MyName +","+ KK.Message), engine));
			}
			catch (TargetException E)
			{
				Exception KK = E;
				while (KK.InnerException != null)
					KK = KK.InnerException;
				throw new ErrorException(new ErrorObject(new LangText("~ErrorFunctionFailed," + MyName +","+ KK.Message), engine));
			}
			catch (System.Threading.ThreadAbortException E)
			{
				throw (new ErrorException(new ErrorObject(new LangText("~ErrorFunctionFailed," + MyName +","+ E.Message), engine)));
			}
			catch (System.NullReferenceException E)
			{
				Tools.WriteLine(E);
				throw (new ErrorException(new ErrorObject(new LangText("~ErrorFunctionFailed," + MyName +","+ E.Message), engine)));
			}
			return ReturnValue;
		}

		/// <summary>
		/// Maps script arguments onto a reflected method's parameters; with AddRB the first slot is
		/// CurrentRunBlock and script arguments start in the second. For parameters (RunBlock, a,
		/// params rest) and four arguments, a is argument 0 and rest holds arguments 1 to 3.
		/// </summary>
		private object[] GetArgs(MethodInfo M, ScriptObject[] argArray, bool AddRB)
		{
			ParameterInfo[] Parameters = M.GetParameters();

			int ParameterOffset = 0;
			string DebugSubArray = null;
			object[] Args = new object[Parameters.Length];
			if (AddRB)
			{
				ParameterOffset = 1;
				Args[0] = CurrentRunBlock;
			}
			// Fills every parameter except the last, which is handled below because it may be an
			// array; slots past the supplied arguments become undefined.
			for (int i = ParameterOffset; i < Parameters.Length - 1; i++)
			{
				if (i - ParameterOffset < argArray.Length)
				{
					Args[i] = argArray[i - ParameterOffset];
				}
				else
				{
					Args[i] = engine.global.undefined;
				}
			}

			if (Parameters.Length - ParameterOffset > 0)
			{
				if (Parameters[Parameters.Length - 1].ParameterType.IsArray)
				{
					// The rest count is arguments minus the fixed slots before the array; with
					// fewer arguments than fixed slots it is clamped to an empty array.
					int NewLength = Math.Max(0, argArray.Length - Args.Length + 1 + ParameterOffset);
					ScriptObject[] SubArray = new ScriptObject[NewLength];
					DebugSubArray = "\t Sub: " + SubArray.Length + "\r\n";
					for (int j = 0; j < SubArray.Length; j++)
					{
						SubArray[j] = argArray[Parameters.Length - 1 + j - ParameterOffset];
						DebugSubArray += "\t" + SubArray[j].className + "=" + SubArray[j].ToString() + "\r\n";
					}

					Args[Parameters.Length - 1] = SubArray;
				}
				else if (Parameters.Length - 1 < argArray.Length + ParameterOffset)
				{
					Args[Parameters.Length - 1] = argArray[Parameters.Length - 1 - ParameterOffset];
				}
				else
				{
					Args[Parameters.Length - 1] = engine.global.undefined;
				}
			}
			return Args;
		}
		
		// See ecma 15.3.4.4
		[Declared]
		public ScriptObject call(ScriptObject thisArg, params ScriptObject[] argArray)
		{
			// Passes the collected params straight on, so call(t, x, y) behaves as apply(t, [x,
			// y]).
			return apply(thisArg, argArray);
		}

		[Declared]
		public ScriptObject length
		{
			// A new NumberObject is created on each read.
			get {return new NumberObject(Length, engine);}
		}
		
		public override object GetValue()
		{
			// Returns the wrapper itself, so callers receive the FunctionObject rather than its
			// body.
			return this;
		}
	}
}
