/*
 * Implements the script Number value, which holds an int, float or double and coerces any other
 * input to int 0. The formatting methods read the value as a float through Evaluate and return
 * StringObjects. toString prints ints as they are, prints infinities and NaN by name, and prints
 * other numbers with twelve decimals and the trailing zeros removed. Operate carries out
 * arithmetic, comparison and bitwise operators: it keeps an int result when both sides are ints
 * and otherwise works in double. Cases it does not handle go to the base class, and caught
 * exceptions are logged and give NaN. The file also defines the Declared attribute.
 */
using System;
using System.Globalization;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// Summary description for NumberObject.
	/// </summary>
	public sealed class NumberObject : ObjectBase
	{
		public NumberObject(Engine NewEngine) : base("Number",NewEngine)
		{
			SetValue(0);
		}

		public NumberObject(object NewVal,Engine NewEngine) : base("Number",NewEngine)
		{
			// Only int, float and double are kept. A long, decimal, string or null becomes int 0,
			// so Number("5") yields 0.
			if ((NewVal is int) || (NewVal is float) || (NewVal is double))
				SetValue(NewVal);
			else
				SetValue(0);
		}


		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Number(RunBlock RB,ScriptObject NewValue)
		{
			// The argument is unwrapped with GetValue and filtered by the constructor above.
			return new NumberObject(NewValue.GetValue(),RB.engine);
		}

		[Declared]
		public ScriptObject toExponential(ScriptObject NewValue)
		{
			//This converts the Number object to value using exponential notation.
			float Val = Evaluate.GetFloat(this);
			// The argument is not read. The E specifier gives six digits after the point in the
			// current culture, so 1234.5 becomes "1.234500E+003".
			return new StringObject(String.Format("{0:E}",Val),engine);
		}

		[Declared]
		public ScriptObject toFixed(ScriptObject NewValue)
		{
			//This is used to format a number with a specific number of digits to the right of the decimal.
			int Decimals = Evaluate.GetInt(NewValue);
			float Val = Evaluate.GetFloat(this);
			if (Decimals > 0)
			{
				// The pattern for two decimals is "#0.00", which rounds 3.14159 to "3.14". Zero or
				// negative counts fall back to the plain float string.
				return new StringObject(Val.ToString("#0."+(new string('0',Decimals))),engine);
			}
			else
			{
				return new StringObject(Val.ToString(),engine);
			}
		}

		[Declared]
		public ScriptObject toPrecision(ScriptObject NewValue)
		{
			//This converts a Number object to a string, rounding to a precision or returning in exponential notation.
			int Decimals = Evaluate.GetInt(NewValue);
			float Val = Evaluate.GetFloat(this);
			if (Decimals > 0)
			{
				// The float's own string is walked character by character and digits are cut off
				// rather than rounded. For 123.456 with a precision of 2, the first two digits are
				// copied, the '3' is replaced by '0', and the loop stops at the point, giving
				// "120". For 1.2345 with a precision of 3, it copies up to three digits past the
				// point, giving "1.23".
				string NumberStr = Val.ToString();
				string ReturnValue = "";
				int NumberCount = 0;
				bool DotFound = false;
				for (int i=0;(i<NumberStr.Length)&&((NumberCount < Decimals)||(!DotFound));i++)
				{
					if (Char.IsNumber(NumberStr[i]))
						NumberCount ++;
					else if (NumberStr[i] == '.')
					{//count if not gt
						// Reaching the point after more digits than the precision ends the copy,
						// so no fractional part is added.
						if (NumberCount > Decimals) break;
						DotFound = true;
					}
					if ((!DotFound)&&(NumberCount > Decimals))
						ReturnValue += '0';
					else
						ReturnValue += NumberStr[i];
				}
				return new StringObject(ReturnValue,engine);
			}
			else
			{
				return new StringObject(Val.ToString(),engine);
			}
		}

		[Declared]
		public override ScriptObject toString()
		{
			// A stored value that is not numeric prints as "NaN".
			string ReturnValue = "NaN";
			if (GetValue() is int) 
				ReturnValue = GetValue().ToString();
			else if ((GetValue() is double)||(GetValue() is float))
			{
				double Temp = Convert.ToDouble(GetValue());
				if (Double.IsNegativeInfinity(Temp))
					ReturnValue = "-Infinity";
				else if (Double.IsPositiveInfinity(Temp))
					ReturnValue = "Infinity";
				else if (Double.IsNaN(Temp))
					ReturnValue = "NaN";
				else
				{
					// F12 gives twelve decimals with an invariant point and no group separators. Trailing zeros and then a
					// lone point are trimmed, so 2.0 becomes "2.000000000000" and then "2".
					ReturnValue = String.Format(CultureInfo.InvariantCulture,"{0:F12}",Temp);
					// The guard means trimming only happens when a zero exists. Since F12 rounds
					// to twelve places, 1e-13 becomes "0.000000000000", then "0.", then "0".
					if (ReturnValue.IndexOf('0') > -1)
					{
						while (ReturnValue.EndsWith("0"))
							ReturnValue = ReturnValue.Substring(0,ReturnValue.Length-1);
						if (ReturnValue.EndsWith("."))
							ReturnValue = ReturnValue.Substring(0,ReturnValue.Length-1);
					}
				}
			}
			return new StringObject(ReturnValue,engine);
		}

		public override ScriptObject Operate(ElementTypes E, ScriptObject A)
		{
			// NaN is the result for any case that does not assign, such as subtracting a
			// non-numeric operand.
			ScriptObject ReturnValue = engine.global.NaN;
			try
			{
				switch (E)
				{
					case ElementTypes.PreIncrement:
					{//++
						// Increment and decrement build a new object; this instance keeps its old
						// value.
						if (GetValue() is int) 
							ReturnValue = new NumberObject(((int)GetValue())+1,engine);
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue())+1,engine);
						break;
					}
					case ElementTypes.PreDecrement:
					{//--
						if (GetValue() is int) 
							ReturnValue = new NumberObject(((int)GetValue())-1,engine);
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue())-1,engine);
						break;
					}
					case ElementTypes.Plus: //Plus
					{
						// A string on the right turns + into concatenation of both ToString
						// results. Two ints give an int sum, and any other mix is added as
						// doubles.
						if (A is StringObject)
							ReturnValue = new StringObject(ToString()+A.ToString(),engine);
						else if ((GetValue() is int) && (A.GetValue() is int))
							ReturnValue = new NumberObject(((int)GetValue()) + Convert.ToInt32(A.GetValue()),engine);
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue()) + Convert.ToDouble(A.GetValue()),engine);
						break;
					}
					case ElementTypes.Times: //Multiplication Operator
					{
						if ((GetValue() is int) && (A.GetValue() is int))
						{
							// The product is formed in long so that it cannot overflow.
							// 65536*65536 = 4294967296 exceeds int.MaxValue and is stored as a
							// double, while 6*7 stays int 42.
							long Product = ((long)(int)GetValue()) * Convert.ToInt32(A.GetValue());
							ReturnValue = ((Product >= int.MinValue) && (Product <= int.MaxValue)) ? new NumberObject((int)Product,engine) : new NumberObject((double)Product,engine);
						}
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue()) * Convert.ToDouble(A.GetValue()),engine);
						break;
					}
					case ElementTypes.Minus: //Minus 
					{
						// A null operand marks unary minus.
						if (A == null)//unary
						{
							if (GetValue() is int) //Minus
								ReturnValue = new NumberObject(- (int)GetValue(),engine);
							else if (GetValue() is float) //Minus
								ReturnValue = new NumberObject(-Convert.ToDouble(GetValue()),engine);
							else if (GetValue() is double) //Minus
								ReturnValue = new NumberObject(-Convert.ToDouble(GetValue()),engine);
							else
								ReturnValue = new NumberObject(-Convert.ToDouble(GetValue()),engine);
						}
						else if ((GetValue() is int) && (A.GetValue() is int)) 
							ReturnValue = new NumberObject(((int)GetValue()) - Convert.ToInt32(A.GetValue()),engine);
						else if ((GetValue() is int) || (GetValue() is float) || (GetValue() is double))
						{
							// If the right side is not numeric, nothing is assigned and NaN is
							// returned.
							if ((A.GetValue() is int) || (A.GetValue() is float) || (A.GetValue() is double))
								ReturnValue = new NumberObject(Convert.ToDouble(GetValue()) - Convert.ToDouble(A.GetValue()),engine);
						}
						break;
					}
					case ElementTypes.Divide: 
					{
						// The divisor is converted to double, so 7/2 gives 3.5, not 3, and 1/0
						// gives Infinity rather than an exception.
						if (GetValue() is int) //Divide
							ReturnValue = new NumberObject(((int)GetValue()) / Convert.ToDouble(A.GetValue()),engine);
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue()) / Convert.ToDouble(A.GetValue()),engine);
						break;
					}
					case ElementTypes.Modulus: 
					{
						// Convert.ToInt32 rounds the divisor to even, so 7 % 2.5 becomes 7 % 2 =
						// 1. An int modulus by 0 throws, and the catch below turns that into NaN.
						if (GetValue() is int) //Modulus
							ReturnValue = new NumberObject(((int)GetValue()) % Convert.ToInt32(A.GetValue()),engine);
						else
							ReturnValue = new NumberObject(Convert.ToDouble(GetValue()) % Convert.ToDouble(A.GetValue()),engine);
						break;
					}
					case ElementTypes.LeftShift: //Shifting: <<
					{
						// Both sides are rounded to int first, and C# uses only the low five bits
						// of the shift count, so 1 << 33 gives 2.
						ReturnValue = new NumberObject(Convert.ToInt32(GetValue()) << Convert.ToInt32(A.GetValue()),engine);
						break;
					}
					case ElementTypes.RightShift: //Shifting: >>
					{
						ReturnValue = new NumberObject(Convert.ToInt32(GetValue()) >> Convert.ToInt32(A.GetValue()),engine);
						break;
					}
					case ElementTypes.RightShiftUnsigned: //Shifting: >>>
					{
						// The value is reinterpreted as unsigned before shifting. A result above
						// int.MaxValue, such as -1 >>> 0 = 4294967295, is stored as a double.
						uint Shifted = ((uint)Convert.ToInt32(GetValue())) >> Convert.ToInt32(A.GetValue());
						ReturnValue = (Shifted <= int.MaxValue) ? new NumberObject((int)Shifted,engine) : new NumberObject((double)Shifted,engine);
						break;
					}

					case ElementTypes.CompareMoreThan: 
						// Comparisons are made in double and return at once, so int 2 equals
						// double 2.0, and any comparison with NaN is false.
						return new BooleanObject(Convert.ToDouble(GetValue()) > Convert.ToDouble(A.GetValue()),engine);
					case ElementTypes.CompareMoreThanEquals: 
						return new BooleanObject(Convert.ToDouble(GetValue()) >= Convert.ToDouble(A.GetValue()),engine);
					case ElementTypes.CompareLessThan: 
						return new BooleanObject(Convert.ToDouble(GetValue()) < Convert.ToDouble(A.GetValue()),engine);
					case ElementTypes.CompareLessThanEquals: 
						return new BooleanObject(Convert.ToDouble(GetValue()) <= Convert.ToDouble(A.GetValue()),engine);
					case ElementTypes.CompareEquals: 
						return new BooleanObject(Convert.ToDouble(GetValue()) == Convert.ToDouble(A.GetValue()),engine);
					case ElementTypes.Not: 
					{//~
						// The ~ operator is defined here only for ints; other stored types go to
						// the base class.
						if (GetValue() is int) 
							return new NumberObject(~((int)GetValue()),engine);
						ReturnValue = base.Operate(E,A);
					} break;
					case ElementTypes.CompareLogicalAnd: 
					{//&&
						if ((GetValue() is int)&&(A.GetValue() is int)) 
						{
							// Only positive ints count as true, so -1 && 1 is false. The result is
							// a BooleanObject, not one of the operands.
							if (((int)GetValue() > 0)&&((int)A.GetValue() > 0))
								return new BooleanObject(true,engine);
							else
								return new BooleanObject(false,engine);
						}
						ReturnValue = base.Operate(E,A);
					} break;
					case ElementTypes.CompareLogicalOr: 
					{//||
						if ((GetValue() is int)&&(A.GetValue() is int)) 
						{
							if (((int)GetValue() > 0)||((int)A.GetValue() > 0))
								return new BooleanObject(true,engine);
							else
								return new BooleanObject(false,engine);
						}
						ReturnValue = base.Operate(E,A);
					} break;
					case ElementTypes.Xor: 
					{//^
						if ((GetValue() is int)&&(A.GetValue() is int)) 
							return new NumberObject(((int)GetValue())^((int)A.GetValue()),engine);
						ReturnValue = base.Operate(E,A);
					} break;
					case ElementTypes.CompareBitwiseOr: 
					{//|
						if ((GetValue() is int)&&(A.GetValue() is int)) 
							return new NumberObject(((int)GetValue())|((int)A.GetValue()),engine);
						ReturnValue = base.Operate(E,A);
					} break;
					case ElementTypes.CompareBitwiseAnd: 
					{//&
						if ((GetValue() is int)&&(A.GetValue() is int)) 
							return new NumberObject(((int)GetValue())&((int)A.GetValue()),engine);
						ReturnValue = base.Operate(E,A);
					} break;
					default: 
					{
						// An undefined result from the base class is replaced with NaN.
						ReturnValue = base.Operate(E,A);
						if (!ReturnValue.defined)
							ReturnValue = engine.global.NaN;
						break;
					}
				}
			}
			catch (Exception exp)
			{
				ZalneMex.Tools.WriteLine(exp);
				// The base result is discarded, so a caught exception returns NaN unless this call
				// itself throws; in that case its exception leaves Operate.
				base.Operate(E,A); //If this gets through it will be nonDefined
			}
			return ReturnValue;
		}
	}


	/// <summary>
	/// More than one Declared may sit on the same target. The constructors set only DeclaredType
	/// and Name; Foreign and HasScriptId stay false unless set as named arguments.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.All, 
		Inherited = true, 
		AllowMultiple = true)]
		public sealed class Declared : Attribute
	{
		public DeclaredTypes DeclaredType;
		public string Name;
		public bool Foreign;
		public bool HasScriptId;
		public Declared(DeclaredTypes NewDeclaredTypes)
		{
			DeclaredType = NewDeclaredTypes;
		}
		public Declared()
		{
			DeclaredType = DeclaredTypes.Normal;
		}
		public Declared(string NewName)
		{
			DeclaredType = DeclaredTypes.Normal;
			Name = NewName;
		}
	}
}
