/*
 * Carries script errors through the host. ErrorException wraps any thrown script value as a .NET
 * exception. ErrorObject is the script-side Error, whose value holds its message as a LangText or
 * as a plain string. ScriptErrorEventArgs reduces either a script throw or any other exception to
 * name, message and optional stack strings for reporting.
 */
namespace DalraNia.Scripting.Objects.Errors
{
	using System;

	public sealed class ErrorException : Exception
	{
		/// <summary>
		/// The thrown script value. It need not be an ErrorObject; a thrown number is also
		/// possible.
		/// </summary>
		ScriptObject MyValue;

		public ErrorException(ScriptObject NewValue)
		{
			MyValue = NewValue;
		}

		public ScriptObject Value
		{
			get
			{
				return MyValue;
			}
		}

		public override string Message
		{
			get
			{
				// ErrorObject stores either a LangText or a plain string, and Text gives the
				// LangText's message. Any other thrown value, such as a number, is converted.
				if(MyValue.GetValue() is ZalneMex.Languages.LangText)
					return ((ZalneMex.Languages.LangText)(MyValue.GetValue())).Text;

				return Convert.ToString(MyValue.GetValue());
			}
		}
	}


	public sealed class ErrorObject : ObjectBase
	{
		public override bool isError
		{
			get
			{
				return true;
			}
		}

		public ErrorObject(Engine NewEngine) : base("Error",NewEngine)
		{
			this.SetValue("");
		}

		public ErrorObject(ZalneMex.Languages.LangText NewMessage,Engine NewEngine) : base("Error",NewEngine)
		{
			this.SetValue(NewMessage);
		}

		public ErrorObject(object NewMessage,Engine NewEngine) : base("Error",NewEngine)
		{
			// Any other value is turned into text with Convert.ToString, which gives an empty
			// string for null, and then wrapped in a LangText.
			this.SetValue(new ZalneMex.Languages.LangText(Convert.ToString(NewMessage)));
		}

		#region Constructor
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Error(RunBlock RB,ScriptObject NewValue)
		{
			// GetValue has the static type object, so this always calls the object overload, even
			// when the value is a LangText.
			return new ErrorObject(NewValue.GetValue(),NewValue.engine);
		}

		#endregion

		#region MemberVariables
		[Declared]
		public ScriptObject name
		{
			get
			{
				return new StringObject(this.className,this.engine);
			}
		}

		[Declared]
		public ScriptObject message
		{
			get
			{
				return new StringObject(Convert.ToString(this.GetValue()),this.engine);
			}
			set
			{
				// The setter stores a plain string, not a LangText.
				this.SetValue(Evaluate.GetString(value));
			}
		}

		#endregion
	}

	public sealed class ScriptErrorEventArgs : EventArgs
	{
		string MyName;
		string MyMessage;
		string MyStack;

		public ScriptErrorEventArgs(Exception NewError)
		{
			if(NewError is ErrorException)
			{
				// A thrown Error object gives its class name and message. Any other value gets the
				// name "Error" and a quoting message; for example, a thrown 5 gives: The value "5"
				// was thrown and not caught. Stack stays null for script throws.
				if(((ErrorException)NewError).Value.isError)
				{
					this.MyName = ((ErrorException)NewError).Value.className;
					this.MyMessage = ((ErrorException)NewError).Value.GetValue().ToString();
				}
				else
				{
					this.MyName = "Error";
					this.MyMessage = "The value \"" + Convert.ToString(((ErrorException)NewError).Value.GetValue()) + "\" was thrown and not caught.";
				}
			}
			else
			{
				this.MyName = NewError.GetType().Name;
				this.MyMessage = NewError.Message;
				if(NewError.StackTrace != null)
				{
					this.MyStack = NewError.StackTrace;
				}
			}
		}

		public string Name
		{
			get
			{
				return this.MyName;
			}
		}

		public string Message
		{
			get
			{
				return this.MyMessage;
			}
			set
			{
				this.MyMessage = value;
			}
		}

		public string Stack
		{
			get
			{
				return this.MyStack;
			}
		}

		public override string ToString()
		{
			string Out = "[" + this.MyName +"] : " + this.MyMessage;

			return (Out);
		}
	}
}
