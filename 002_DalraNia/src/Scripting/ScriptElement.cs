using System.Collections;

namespace DalraNia.Scripting
{
	/// <summary>
	/// One token found by Parse: its kind and, for names, numbers, strings, Boolean literals and
	/// assignment operators, its text. Single tokens are emitted by the scanner at once. A value
	/// type, so an unset token (such as Parse's first LastElement) reads as Unknown, not null.
	/// </summary>
	public struct ScriptElement
	{
		private ElementTypes MyElementType;
		private string MyValue;
		private bool MySingle;

		public ScriptElement(ElementTypes NewElementType)
		{
			MyElementType = NewElementType;
			MyValue = null;
			MySingle = false;
		}

		public ScriptElement(ElementTypes NewElementType, bool NewSingle)
		{
			MyElementType = NewElementType;
			MyValue = null;
			MySingle = NewSingle;
		}

		public ScriptElement(ElementTypes NewElementType, string NewValue)
		{
			MyElementType = NewElementType;
			MyValue = NewValue;
			MySingle = false;
		}

		public ElementTypes ElementType { get { return MyElementType; } }

		public string Value { get { return MyValue; } }

		public bool Single { get { return MySingle; } }

		/// <summary>
		/// The token as script text, so a nest can be written back as source.
		/// </summary>
		public override string ToString()
		{
			if (MyElementType == ElementTypes.String)
				return "\"" + Parse.Encode(MyValue) + "\"";
			if (MyValue != null)
				return MyValue;
			if (Texts.ContainsKey(MyElementType))
				return (string)Texts[MyElementType];
			// Keywords are written as their lower-case name, e.g. If gives "if ".
			return MyElementType.ToString().ToLower() + " ";
		}

		public static implicit operator string(ScriptElement E)
		{
			return E.ToString();
		}

		static Hashtable Texts = GetTexts();

		private static Hashtable GetTexts()
		{
			Hashtable Out = new Hashtable();
			Out.Add(ElementTypes.Empty, " ");
			Out.Add(ElementTypes.LineFeed, "\r\n");
			Out.Add(ElementTypes.OpenBlock, "{");
			Out.Add(ElementTypes.CloseBlock, "}");
			Out.Add(ElementTypes.OpenBracket, "(");
			Out.Add(ElementTypes.CloseBracket, ")");
			Out.Add(ElementTypes.OpenArray, "[");
			Out.Add(ElementTypes.CloseArray, "]");
			Out.Add(ElementTypes.EndOfLine, ";");
			Out.Add(ElementTypes.Comma, ",");
			Out.Add(ElementTypes.Plus, "+");
			Out.Add(ElementTypes.Minus, "-");
			Out.Add(ElementTypes.Times, "*");
			Out.Add(ElementTypes.Divide, "/");
			Out.Add(ElementTypes.Colon, ":");
			Out.Add(ElementTypes.DefaultCase, "default");
			Out.Add(ElementTypes.Variable, "var ");
			Out.Add(ElementTypes.CompareEquals, "==");
			Out.Add(ElementTypes.CompareNotEquals, "!=");
			Out.Add(ElementTypes.CompareLessThan, "<");
			Out.Add(ElementTypes.CompareMoreThan, ">");
			Out.Add(ElementTypes.CompareLessThanEquals, "<=");
			Out.Add(ElementTypes.CompareMoreThanEquals, ">=");
			Out.Add(ElementTypes.CompareBitwiseAnd, "&");
			Out.Add(ElementTypes.CompareBitwiseOr, "|");
			Out.Add(ElementTypes.CompareLogicalAnd, "&&");
			Out.Add(ElementTypes.CompareLogicalOr, "||");
			Out.Add(ElementTypes.Conditional, "?");
			Out.Add(ElementTypes.LogicalNot, "!");
			Out.Add(ElementTypes.Not, "~");
			Out.Add(ElementTypes.Xor, "^");
			Out.Add(ElementTypes.Dot, ".");
			Out.Add(ElementTypes.Modulus, "%");
			Out.Add(ElementTypes.LeftShift, "<<");
			Out.Add(ElementTypes.RightShift, ">>");
			Out.Add(ElementTypes.RightShiftUnsigned, ">>>");
			Out.Add(ElementTypes.Decrement, "--");
			Out.Add(ElementTypes.Increment, "++");
			Out.Add(ElementTypes.Identity, "===");
			Out.Add(ElementTypes.NonIdentity, "!==");
			return Out;
		}
	}
}
