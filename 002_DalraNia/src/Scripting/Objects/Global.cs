/*
 * Provides the script-visible global functions and constants: NaN, Infinity, undefined and null
 * are created once per engine and returned from properties, while parsing, URI escaping and the
 * dialog calls build fresh script objects. alert, confirm and prompt show nothing themselves; they
 * raise events for the host, and without a handler they answer undefined, false or a null string.
 * Encoding sends each character outside its kept set through EscapeChar, and decoding turns
 * percent escapes back with Uri.HexUnescape.
 */
using System;

using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	public sealed class Global : ObjectBase
	{
		public event ScriptAlertEventHandler ScriptAlert;

        public event ScriptConfirmEventHandler ScriptConfirm;

        public event ScriptPromptEventHandler ScriptPrompt;

		/// <summary>
		/// Single instances per engine; other code compares against them by reference, as
		/// FunctionObject.apply does with Null.
		/// </summary>
		private ScriptObject MyNaN;
		private ScriptObject MyInfinity;
		private ScriptObject MyUndefined;
		private ScriptObject MyNull;
		
		public Global(Engine NewEngine) : base("global", NewEngine)
		{
			MyNaN = new NumberObject(float.NaN, engine);
			MyInfinity = new NumberObject(double.PositiveInfinity, engine);
			MyUndefined = new ScriptObjectObject(engine);
			MyNull = new ForeignObject(engine);
		}

		[Declared]
		public ScriptObject NaN
		{
			get {return MyNaN;}
		}
    
		[Declared]
		public ScriptObject Infinity
		{
			get {return MyInfinity;}
		}
    
		[Declared]
		public ScriptObject undefined
		{
			get {return MyUndefined;}
		}
    
		[Declared("null")]
		public ScriptObject Null
		{
			get {return MyNull;}
		}

    
		[Declared]
		public ScriptObject parseInt(ScriptObject xVal, ScriptObject RadixVal)
		{
			if ((xVal == null) || (xVal == engine.global.Null)) // ECMA 15.1.2.3
			{
				return engine.global.NaN;
			}
			string input = Evaluate.GetString(xVal).Trim();
			int radix = Evaluate.GetInt(RadixVal);
			// A radix of zero falls back to ten.
			if (radix == 0) radix = 10;
    
			// Sign characters are stripped before the digits are read.
			bool neg = false;
			if (input.Length > 0 && input[0] == '-')
			{
				neg = true;
				input = input.Substring(1);
			}
			if (input.Length > 0 && input[0] == '+')
			{
				neg = false;
				input = input.Substring(1);
			}
    
			// Everything from the first dot on is dropped, so "12.9" parses as 12.
			int dotpoint = input.IndexOf('.');
			if (dotpoint >= 0)
			{
				input = input.Substring(0,dotpoint);
			}
    
			int val = 0;
			long multiply = 1;
			int digit = 0;
			// Digits are read right to left, each multiplied by the current power of the radix;
			// for "1f" in radix 16, f adds 15 and 1 adds 16, giving 31.
			for (int pind = input.Length - 1; pind >= 0; pind--)
			{
				char c = input[pind];
				digit = -1;
				if (c >= '0' && c <= '9') digit = c - '0';
				if (c >= 'A' && c <= 'Z') digit = c - 'A' + 10;
				if (c >= 'a' && c <= 'z') digit = c - 'a' + 10;
    
				if (digit >= 0 && digit < radix)
				{
					try
					{
						// Overflow beyond int range returns signed infinity instead of a wrapped
						// value.
						val = checked((int)(val + multiply * digit));
					}
					catch(Exception E)
					{
						Tools.WriteLine(E);
						if (neg)
						{
							return new NumberObject(double.NegativeInfinity, engine);
						}
						else  
						{
							return new NumberObject(double.PositiveInfinity, engine);
						}
					}
					// The power is capped just above int range so the long product cannot
					// overflow; any nonzero digit at that power then overflows val.
					multiply = Math.Min(multiply * radix, (long)int.MaxValue + 1);
				}
				else
				{
					// Any character that is not a digit of the radix raises an error rather than
					// ending the number.
					throw(new ErrorException(new ErrorObject(new LangText ("~ErrorInvalidInteger," + input), engine)));
				}
			}
			// Input with nothing left after signs and the fraction are removed, such as "-" or
			// ".5", yields NaN.
			if (input.Length == 0) return engine.global.NaN;
			if (neg)
			{
				return new NumberObject(-val, engine);
			}
			return new NumberObject(val, engine);
		}

		[Declared]
		public ScriptObject parseFloat(ScriptObject x) // Ecma 15.1.2.2
		{
			if ((x == null) || (x == engine.global.Null)) // ECMA 15.1.2.3
			{
				return engine.global.NaN;
			}
			try 
			{
				// The whole string must parse as a number in invariant culture; any conversion
				// failure returns NaN.
				return new NumberObject(Convert.ToDouble(Evaluate.GetString(x), System.Globalization.CultureInfo.InvariantCulture), engine);
			}
			catch (Exception E)
			{
				Tools.WriteLine(E);
				return engine.global.NaN;
			}
		}

		[Declared]
		public ScriptObject isNaN(ScriptObject VarVal) // Ecma 15.1.2.4
		{
			// A float or double is NaN only when its value is, an int never is, and null or any
			// other type counts as NaN.
			object Value = VarVal.GetValue();
			if (Value == null)
			{
				return new BooleanObject(true, engine);
			}
			else if (Value is Single)
			{
				return new BooleanObject(Single.IsNaN((Single)Value), engine);
			}
			else if (Value is Double)
			{
				return new BooleanObject(Double.IsNaN((Double)Value), engine);
			}
			else if (Value is Int32)
			{
				return new BooleanObject(false, engine);
			}
			return new BooleanObject(true, engine);
		}
    
		[Declared]
		public ScriptObject isFinite(ScriptObject VarVal)
		{
			object Value = VarVal.GetValue(); // Ecma 15.1.2.5
			// Ints are finite, floats and doubles unless infinite or NaN, and null or any other
			// type is not.
			if (Value == null)
			{
				return new BooleanObject(false, engine);
			}
			if (Value is Single)
			{
				if (Single.IsInfinity((Single)Value) || Single.IsNaN((Single)Value))
				{
					return new BooleanObject(false, engine);
				}
				return new BooleanObject(true, engine);
			}
			else if (Value is Double)
			{
				if (Double.IsInfinity((Double)Value) || Double.IsNaN((Double)Value))
				{
					return new BooleanObject(false, engine);
				}
				return new BooleanObject(true, engine);
			}
			else if (Value is Int32)
			{
				return new BooleanObject(true, engine);
			}
			return new BooleanObject(false, engine);
		}
    
		[Declared]
		public ScriptObject encodeURI(ScriptObject URIVal) // see ECMA 15.1.3.3
		{
			string OldURI = Evaluate.GetString(URIVal);
			string NewURI = null;

			int i;
			int AsciiOfString;
			bool Unescaped;

			// Characters in the ranges below are copied, all others, such as space and percent, go
			// through EscapeChar; "a b" becomes "a%20b".
			for(i=0; i<OldURI.Length; i++)
			{
				Unescaped = true;
				AsciiOfString = OldURI[i];
				if(AsciiOfString == 36 || ///$
					AsciiOfString == 33 || //!
					AsciiOfString == 61)   //=
					Unescaped = false; 
            
				if(AsciiOfString == 94 || //^
					AsciiOfString == 126) // ~
					Unescaped = false; 
            
				if(AsciiOfString >= 38 && //&
					AsciiOfString <= 59) //;
					Unescaped = false; 
            
				if(AsciiOfString >= 63 && //?
					AsciiOfString <= 90) // A-Z
					Unescaped = false;
            
				if(AsciiOfString >= 97 &&// a-z
					AsciiOfString <= 122) // a-z
					Unescaped = false;
            
				if(Unescaped) NewURI += EscapeChar( OldURI[i]);
				else NewURI += OldURI[i].ToString();
			}

			return new StringObject(NewURI, engine);
		}

		[Declared]
		public ScriptObject decodeURI(ScriptObject URIVal)
		{
			string OldURI = Evaluate.GetString(URIVal);
			string NewURI = null;

			for (int i=0; i < OldURI.Length; i++)
			{
				// HexUnescape reads a %XX sequence and moves i past it, so i is stepped back
				// because the loop increments it again; a percent without two hex digits is copied
				// as itself.
				if (OldURI[i] == '%')
				{
					NewURI += System.Uri.HexUnescape(OldURI, ref i).ToString();
					i--;
				}
				else
				{
					NewURI += OldURI[i].ToString();
				}
			}

			return new StringObject(NewURI, engine);
		}
    
		[Declared]
		public ScriptObject encodeURIComponent(ScriptObject URIVal) // see ECMA 15.1.3.3
		{
			string OldURIComponent = Evaluate.GetString(URIVal);
			string NewURIComponent = null;

			int i;
			int AsciiOfString;
			bool Unescaped;

			// Only letters, digits and the marks listed below are kept; reserved characters are
			// escaped, so "a/b" becomes "a%2Fb".
			for(i=0; i<OldURIComponent.Length; i++)
			{
				Unescaped = true;
				AsciiOfString = OldURIComponent[i];
				if(AsciiOfString == 33)//!
					Unescaped = false; 
            
				if(AsciiOfString == 94 || //^
					AsciiOfString == 126) // ~
					Unescaped = false; 
            
				if(AsciiOfString >= 39 && AsciiOfString <= 42) // '()*
					Unescaped = false; 
            
				if(AsciiOfString >= 45 && AsciiOfString <= 46) // -.
					Unescaped = false; 
            
				if(AsciiOfString >= 48 && AsciiOfString <= 57) // 0-9
					Unescaped = false; 
            
				if(AsciiOfString >= 65 && AsciiOfString <= 90) // A-Z
					Unescaped = false;
            
				if(AsciiOfString >= 97 && AsciiOfString <= 122) // a-z
					Unescaped = false;
            
				if(Unescaped) 
					NewURIComponent += EscapeChar( OldURIComponent[i]);
				else 
					NewURIComponent += OldURIComponent[i].ToString();
			}

			return new StringObject(NewURIComponent, engine);
		}
    
		[Declared]
		public ScriptObject decodeURIComponent(ScriptObject NewURI)
		{
			// Uses the same decoder as decodeURI.
			return decodeURI(NewURI);
		}

		[Declared]
		public ScriptObject alert(ScriptObject Message)
		{
			string Output;
			// A missing message is shown as the text null.
			if (Message == null)
			{
				Output = "null";
			}
			else
			{
				Output = Evaluate.GetString(Message);
			}
			// With no subscribed handler nothing is shown; the call still returns undefined.
			if (ScriptAlert != null)
			{
				ScriptAlert(Output);
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject confirm(ScriptObject Message)
		{
			string Output;
			if (Message == null)
			{
				Output = "null";
			}
			else
			{
				Output = Evaluate.GetString(Message);
			}
			bool Confirmed = false;
			// With no handler, confirm answers false.
			if (ScriptConfirm != null)
			{
				Confirmed = ScriptConfirm(Output);
			}
			return new BooleanObject(Confirmed, engine);
		}

		[Declared]
		public ScriptObject prompt(ScriptObject Message, ScriptObject DefaultValue)
		{
			string Output;
			string Default = null;
			if (Message == null)
			{
				Output = "null";
			}
			else
			{
				Output = Evaluate.GetString(Message);
			}
			if (DefaultValue != null)
			{
				Default = Evaluate.GetString(DefaultValue);
			}
			string Results = null;
			// With no handler, prompt returns a string object holding null.
			if (ScriptPrompt != null)
			{
				Results = ScriptPrompt(Output, Default);
			}
			return new StringObject(Results, engine);
		}
    
		[Declared]
		public ScriptObject escape(ScriptObject Val)
		{
			// escape and unescape reuse the component encoder and decoder.
			return encodeURIComponent(Val);
		}
    
		[Declared]
		public ScriptObject unescape(ScriptObject Val)
		{
			return decodeURIComponent(Val);
		}

		private static string EscapeChar(char c)
		{
			// Characters up to 255 become a single %XX of their code, so é gives %E9; higher
			// characters are UTF-8 encoded and each byte is escaped, so the euro sign gives
			// %E2%82%AC.
			if (c <= 255) return System.Uri.HexEscape(c);
			string s = "";
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(new char[] { c }))
			{
				s += System.Uri.HexEscape((char)b);
			}
			return s;
		}

	}
}
