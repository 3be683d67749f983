/*
 * Implements the script String type around a .NET string held as the object's value. Its methods
 * read that string with GetValue and return new objects rather than changing this one. match,
 * replace, search and split with a RegExp argument call RegExpObject.exec in a loop, relying on
 * lastIndex moving forward under the global flag and on a non-Array result once no match is left.
 * They then cut the source using each result's index and lastIndex. Plain-text replace and split
 * walk the string with IndexOf instead. Operate supplies +, == and != and hands every other
 * operator to the base class.
 */
using System;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Objects
{
	public sealed class StringObject :  ObjectBase
	{
		public StringObject(Engine NewEngine) : base("String", NewEngine)
		{
			// A string created without a value holds "" rather than null.
			SetValue("");
		}

		public StringObject(string NewValue, Engine NewEngine) : 
			base("String", NewEngine)
		{
			SetValue(NewValue);
		}

		[Declared] public override ScriptObject toString() 
		{
			StringObject O = new StringObject(engine);
			// When the value is not defined, the copy keeps the "" set by its constructor.
			if(defined)
				O.SetValue(GetValue());
			return O;
		}

		[Declared(DeclaredTypes.Constructor)] public static ScriptObject String(RunBlock RB, ScriptObject NewValue)
		{
			// With a null or undefined argument V stays null, and that null is stored as the
			// value.
			string V = null;
			// A string argument is kept as is; any other defined value is converted to its text.
			if(NewValue is StringObject)
				V = (string)NewValue.GetValue();
			else if(NewValue != null && NewValue.defined)
				V = Evaluate.GetString(NewValue);

			return new StringObject(V, RB.engine);
		}

		/// <summary>
		/// Each argument's integer is cast to char, which keeps its low 16 bits, so 65 and 66 give
		/// "AB". The engine is taken from the first argument.
		/// </summary>
		[Declared(DeclaredTypes.Static)] public static ScriptObject fromCharCode(params ScriptObject[] Characters)
		{
			
			string V = null;
			for(int i = 0; i < Characters.Length; i++)
				V += ((char)Evaluate.GetInt(Characters[i])).ToString();

			StringObject SO;

			SO = new StringObject(V, Characters[0].engine);

			return SO;
		}

		[Declared] public ScriptObject charAt(ScriptObject pos)
		{
			int Position = Evaluate.GetInt(pos);
			// A position outside the string gives "" instead of throwing.
			if(Position < 0 || Position >= ((string)GetValue()).Length)
				return new StringObject("", engine);
			else
				return new StringObject(((string)GetValue())[Position].ToString(), engine);
		}

		[Declared] public ScriptObject charCodeAt(ScriptObject pos)
		{
			int Position = Evaluate.GetInt(pos);
			// A position outside the string gives 0.
			if(Position < 0 || Position >= ((string)GetValue()).Length)
				return new NumberObject(0, engine);
			else
				return new NumberObject((int)((string)GetValue())[Position], engine);
		}

		#region concat
		/// <summary>
		/// The arguments are joined in order; V starts null, which C# treats as empty when
		/// concatenating.
		/// </summary>
		[Declared] public static ScriptObject concat(params ScriptObject[] strings)
		{
			string V = null;
			for(int i = 0; i < strings.Length; i++)
				V += Evaluate.GetString(strings[i]);

			StringObject SO;

			SO = new StringObject(V, strings[0].engine);

			return SO;
		}
		#endregion
		
		[Declared] public ScriptObject indexOf(ScriptObject searchString, ScriptObject position)
		{
			// The position is clamped to the string bounds, as String.IndexOf throws outside them.
			int Pos = Math.Max(0, Math.Min(Evaluate.GetInt(position), ((string)GetValue()).Length));
			// String.IndexOf returns -1 when the text is not found.
			return new NumberObject(((string)GetValue()).IndexOf(Evaluate.GetString(searchString), Pos), engine);
		}

		[Declared] public ScriptObject lastIndexOf(ScriptObject searchString, ScriptObject position)
		{
			string S = Evaluate.GetString(searchString);
			int Pos = ((string)GetValue()).Length;
			// The position is used only when it is a Number; otherwise the search runs back from
			// the end of the string.
			if(position.className == "Number")
				Pos = Evaluate.GetInt(position);
			return new NumberObject(((string)GetValue()).LastIndexOf(S, Pos), engine);
		}

		[Declared] public ScriptObject localeCompare(ScriptObject that)
		{
			// string.CompareTo returns a negative, zero or positive value, and that value becomes
			// the Number.
			return new NumberObject(toLocaleString().ToString().CompareTo(Evaluate.GetString(that)), engine);
		}
		
		[Declared] public ScriptObject trim()
		{
			// .NET Trim removes white space from both ends.
			return new StringObject(toLocaleString().ToString().Trim(), engine);
		}

		[Declared] public ScriptObject match(ScriptObject SO)
		{
			// Prepare the regular expression search
			if(SO.className != "RegExp")
				SO = new RegExpObject(SO.ToString(), "", engine);
		
			RegExpObject RE = (RegExpObject)SO;

			// If RE.@global is true...
			if(Evaluate.GetBoolean(RE.@global))
			{
				ArrayObject MyArrayResult = new ArrayObject(engine);
				// Set up the regexp and get the first match
				RE.lastIndex = new NumberObject(0, engine);
				ScriptObject Result;
				
				
				do
				{
					Result = RE.exec(this);
					if(Result.className == "Array")
						MyArrayResult.push(Result);
				} while(Result.className == "Array");

				// Each element is a full exec result with its groups, index and lastIndex, not a
				// plain string; with no match the array is empty.
				return MyArrayResult;
			}
			
			// Without g, this returns one exec result, or undefined when nothing matches.
			return RE.exec(this);
		}

#region replace
		[Declared] public ScriptObject replace(ScriptObject searchValue, ScriptObject ReplaceValue)
		{
			// Prepare the regular expression search
			string MyResult = "";
			string MyString = (string)GetValue();

			if(searchValue.className == "RegExp")
			{
				RegExpObject F = (RegExpObject)searchValue;
				
				if(Evaluate.GetBoolean(F.@global))
				{
					ArrayObject MyArrayResult = new ArrayObject(engine);

					// Set up the regexp and get the first match
					F.lastIndex = new NumberObject(0, engine);
					ScriptObject Result;
				
					// Get all of the matches
					do
					{
						Result = F.exec(this);
						if(Result.className == "Array")
							MyArrayResult.push(Result);
					} while(Result.className == "Array");

					int MyResultLength = Evaluate.GetInt(MyArrayResult.length);
					// With no match, the same object is returned unchanged.
					if(MyResultLength == 0)
						return this;
					
					int MyLastSearch = 0;
					for(int i = 0, Length = Evaluate.GetInt(MyArrayResult.length); i < Length; i++)
					{
						// Copies the text between the end of the previous match and the start of
						// this one. For example, replacing /b/g with "X" in "abcb" (matches 1..2
						// and 3..4) gives "a"+"X"+"c"+"X" = "aXcX".
						MyResult += MyString.Substring(MyLastSearch, Evaluate.GetInt(((ArrayObject)MyArrayResult.GetValue(i)).getSubValue("index", null)) - MyLastSearch);
							
						if(ReplaceValue.className == "Function")
						{
							// The callback receives this match and its groups, then this match's
							// index, then the source string, e.g. 1 group gives 4 arguments.
							ArrayObject MyMatch = (ArrayObject)MyArrayResult.GetValue(i);
							int MatchLength = Evaluate.GetInt(MyMatch.length);
							ScriptObject[] MyParams = new ScriptObject[2 + MatchLength];
							for(int j = 0; j < MatchLength; j++)
								MyParams[j] = MyMatch.GetValue(j);

							MyParams[MatchLength] = MyMatch.getSubValue("index", null);
							MyParams[MatchLength+1] = this;

							// The callback is applied with a null this, and its result is added as
							// ToString text.
							MyResult += ((FunctionObject)ReplaceValue).apply(null, MyParams).ToString();
						}
						else
							MyResult += Replacement((ArrayObject)MyArrayResult.GetValue(i), ReplaceValue);

						// The next piece of source text starts where this match ended.
						MyLastSearch = Evaluate.GetInt(((ArrayObject)MyArrayResult.GetValue(i)).getSubValue("lastIndex", null));
					}
					MyResult += MyString.Substring(MyLastSearch);
					return new StringObject(MyResult, engine);
				}
				else
				{
					// Without g, exec resets lastIndex to 0, so this finds the first match only.
					ScriptObject Result = F.exec(this);
					if(Result.className != "Array")
						return this;

					MyResult = MyString.Substring(0, Evaluate.GetInt(Result.getSubValue("index", null)));

					if(ReplaceValue.className == "Function")
					{
						// This callback gets the matched text, index and string only; the global
						// branch also passes the groups.
						ScriptObject[] MyParams = new ScriptObject[3];
						MyParams[0] = new StringObject(MyString.Substring(Evaluate.GetInt(Result.getSubValue("index", null)), Evaluate.GetInt(Result.getSubValue("lastIndex", null)) - Evaluate.GetInt(Result.getSubValue("index", null))), engine);
						MyParams[1] = Result.getSubValue("index", null);
						MyParams[2] = this;

						MyResult += ((FunctionObject)ReplaceValue).apply(null, MyParams).ToString();
					}
					else
						MyResult += Replacement(Result, ReplaceValue);

					MyResult += MyString.Substring(Evaluate.GetInt(Result.getSubValue("lastIndex", null)));
					return new StringObject(MyResult, engine);
				}
			}
			else
			{
				// Plain-text search replaces every occurrence, not just the first: "a-b-c" with
				// "-" to "+" gives "a+b+c".
				int MyLastFind = 0;
				int MyNewFind = 0;
				string MyFindString = searchValue.ToString();

				do
				{
					MyNewFind = MyString.IndexOf(MyFindString, MyLastFind);
					if(MyNewFind < 0)
					{
						// With no further match, the rest of the string is copied and MyLastFind
						// moves to the end, which ends the loop.
						MyNewFind = MyString.Length;
						if(MyNewFind - MyLastFind > 0)
							MyResult += MyString.Substring(MyLastFind, MyNewFind - MyLastFind);
						MyLastFind = MyNewFind;
					}
					else
					{
						if(MyNewFind - MyLastFind > 0)
							MyResult += MyString.Substring(MyLastFind, MyNewFind - MyLastFind);
						if(ReplaceValue.className == "Function")
						{
							ScriptObject[] MyParams = new ScriptObject[3];
							// The callback receives the search text itself as the match.
							MyParams[0] = new StringObject(MyFindString, engine);
							MyParams[1] = new NumberObject(MyNewFind, engine);
							MyParams[2] = this;

							MyResult += ((FunctionObject)ReplaceValue).apply(null, MyParams).ToString();
						}
						else
							MyResult += ReplaceValue.ToString();
						// Skipping the full search text avoids overlapping finds; an empty search
						// text steps over one character each time.
						if(MyFindString.Length == 0)
						{
							// The character at the empty match is copied after the replacement so
							// no text is lost. For example, replacing "" with "-" in "ab" gives
							// "-a-b".
							if(MyNewFind < MyString.Length)
								MyResult += MyString[MyNewFind];
							MyLastFind = MyNewFind + 1;
						}
						else
							MyLastFind = MyNewFind + MyFindString.Length;
					}
				} while(MyLastFind < MyString.Length);
				return new StringObject(MyResult, engine);
			}
		}

		/// <summary>
		/// Expands the $ codes in the replacement text using one exec result: $$ gives $, $&amp;
		/// the whole match, $` the text before it, $' the text after it, and $n or $nn a group. A $
		/// before any other character stays as it is.
		/// </summary>
		private string Replacement(ScriptObject AO, ScriptObject ReplaceValue)
		{
			string MyResult = null;
			string MyString = Evaluate.GetString(ReplaceValue);
		
			int NewDollar = -1;
			int LastDollar = 0;
			do
			{
				NewDollar = MyString.IndexOf('$', LastDollar);
				if(NewDollar < 0)
				{
					MyResult += MyString.Substring(LastDollar);
					return MyResult;
				}
				else
				{
					if(NewDollar - LastDollar > 0)
						MyResult += MyString.Substring(LastDollar, NewDollar - LastDollar);

					// A $ at the very end has no code letter, so it is kept as is.
					if(NewDollar < MyString.Length - 1)
					{
						char C = MyString[NewDollar+1];
						if(C == '$')
						{
							NewDollar++;
							MyResult += "$";
						}
						else if(C == '&')
						{
							NewDollar ++;
							MyResult += (string)AO.GetValue(0).GetValue();
						}
						else if(C == '`')
						{
							NewDollar++;
							MyResult += Evaluate.GetString(AO.getSubValue("input", null)).Substring(0, Evaluate.GetInt(AO.getSubValue("index", null)));
						}
						else if(C == '\'')
						{
							NewDollar++;
							MyResult += Evaluate.GetString(AO.getSubValue("input", null)).Substring(Evaluate.GetInt(AO.getSubValue("lastIndex", null)));
						}
						else if(Char.IsNumber(C))
						{
							// If a second digit follows, both digits are read as one group number.
							// So "$12" means group 12, while "$1x" means group 1 followed by "x".
							int D = C - 0x30;
							if(NewDollar < MyString.Length - 2)
							{
								char A = MyString[NewDollar+2];
								if(Char.IsNumber(A))
								{
									D = Convert.ToInt32(MyString.Substring(NewDollar+1, 2));
									NewDollar ++;
								}
							}
							NewDollar++;
							// A reference to a group the result does not have adds nothing.
							if(Evaluate.GetInt(((ArrayObject)AO).length) > D)
								MyResult += AO.GetValue(D);
						}
						else
							MyResult += "$";
					}
					else
						MyResult+= "$";
					// NewDollar has already been moved past the code letter and any digits, so the
					// scan resumes right after them.
					LastDollar = NewDollar+1;
				}
			} while(LastDollar < MyString.Length);
			return MyResult;
		}
#endregion
		#region search
		[Declared] public ScriptObject search(ScriptObject SO)
		{
			// Prepare the regular expression search
			if(SO.className != "RegExp")
				SO = new RegExpObject(SO.ToString(), "", engine);
		
			RegExpObject RE = (RegExpObject)SO;

			// lastIndex is saved and restored around the call. search always matches from 0 and
			// leaves a global regex's position as it was.
			NumberObject MyStartIndex = (NumberObject)RE.lastIndex;
			RE.lastIndex = new NumberObject(0, engine);
			ScriptObject Result = RE.exec(this);
			RE.lastIndex = MyStartIndex;
			// Returns the first match's index, or -1 when nothing matches.
			if(Result.className == "Array")
				return Result.getSubValue("index", null);
			else
				return new NumberObject(-1, engine);
		}
		#endregion
		#region slice
		[Declared] public ScriptObject slice(ScriptObject start, ScriptObject end)
		{
			// Shares substring's rules, including negative positions counted from the end.
			return substring(start, end);
		}
		#endregion
		#region split
		[Declared] public ScriptObject split(ScriptObject separator, ScriptObject limit)
		{
			// Prepare the regular expression search
			ArrayObject Result = new ArrayObject(engine);

			string MyString = (string)GetValue();

			

			// -1 means no limit. A non-Number limit leaves it at -1, and any value below -1 is
			// raised to -1.
			int MyLimit = -1;
			int Splits = 0;
			if(limit.className == "Number")
			{
				MyLimit = Evaluate.GetInt(limit);
				if(MyLimit < -1)
					MyLimit = -1;
			}

			if(separator.className == "RegExp")
			{
				RegExpObject RE = (RegExpObject)separator;

				// Global is forced on so the exec loop walks every match; both return paths
				// restore the old value.
				bool OldGlobal = RE.GlobalValue;
				RE.GlobalValue = true;
		
				// Get search results			
				ArrayObject MyResults = new ArrayObject(engine);
				RE.lastIndex = new NumberObject(0, engine);
			
				ScriptObject MyResult;
				do
				{
					MyResult = RE.exec(this);
					if(MyResult.className == "Array")
						MyResults.push(MyResult);	
				} while(MyResult.className == "Array");
			
				
			
				int Length = Evaluate.GetInt(MyResults.length);
				if(Length == 0)
				{
					RE.GlobalValue = OldGlobal;
					// With no regex match an array holding the whole string is returned.
					Result.push(new StringObject(MyString, engine));
					return Result;
				}

				int LastStart = 0;
				for(int i = 0, L = Evaluate.GetInt(MyResults.length); i < L; i++)
				{
					// Pieces are added only while under the limit, but LastStart still moves on.
					// For example, "a1b2c" split on /\d/ with limit 2 gives "a","b".
					if(Splits < MyLimit && MyLimit >= 0 || MyLimit == -1)
					{
						Result.push(new StringObject(MyString.Substring(LastStart, Evaluate.GetInt(((ArrayObject)MyResults.GetValue(i)).getSubValue("index", null)) - LastStart), engine));
						Splits ++;
					}
					LastStart = Evaluate.GetInt(((ArrayObject)MyResults.GetValue(i)).getSubValue("lastIndex", null));
				}
				if(Splits < MyLimit && MyLimit >= 0 || MyLimit == -1)
				{
					// The text after the last match becomes the final piece if the limit allows
					// it.
					Result.push(new StringObject(MyString.Substring(LastStart), engine));
					Splits ++;
				}
				RE.GlobalValue = OldGlobal;
			}
			else
			{
				int LastSearch = 0;
				int NewSearch = 0;
				string MyFindString = separator.ToString();
				do
				{
					// An empty separator is searched from one place further on, capped at the
					// length, so each find moves one character: "abc" gives "a","b","c".
					NewSearch = MyString.IndexOf(MyFindString, MyFindString.Length == 0 ? Math.Min(LastSearch + 1, MyString.Length) : LastSearch);
					if(NewSearch < 0)
					{
						NewSearch = MyString.Length;
						// Empty pieces are dropped, so "a,,b" split on "," gives "a","b"; an empty
						// separator splits the string into single characters.
						if(NewSearch - LastSearch > 0)
							if(Splits < MyLimit & MyLimit >= 0 || MyLimit == -1)
							{
								Result.push(new StringObject(MyString.Substring(LastSearch, NewSearch - LastSearch), engine));
								Splits ++;
							}
						LastSearch = NewSearch;
					}
					else
					{
						if(NewSearch - LastSearch > 0)
							if(Splits < MyLimit & MyLimit >= 0 || MyLimit == -1)
							{
								Result.push(new StringObject(MyString.Substring(LastSearch, NewSearch - LastSearch), engine));
								Splits ++;
							}
						// The next piece starts after the separator text.
						LastSearch = NewSearch + MyFindString.Length;
					}
				} while(LastSearch < MyString.Length);
			}
			// On the plain-text path an empty source string gives an empty array.
			return Result;
		}
		#endregion
		#region substring
		/// <summary>
		/// Negative positions count from the end, both are clamped to 0..length, and reversed
		/// bounds are swapped. On "hello", (-3, 5) gives "llo" and (4, 1) gives "ell".
		/// </summary>
		[Declared] public ScriptObject substring(ScriptObject start, ScriptObject end)
		{
			int MyLength = ((string)GetValue()).Length;
			int StartRange = Evaluate.GetInt(start);
			// GetInt receives the string length as its second argument here.
			int EndRange = Evaluate.GetInt(end, MyLength);
		
			if(StartRange < 0)
				StartRange = MyLength + StartRange;

			if(EndRange < 0)
				EndRange = MyLength + EndRange;

			if(StartRange < 0) StartRange = 0;
			if(EndRange < 0) EndRange = 0;
			if(StartRange > MyLength) StartRange = MyLength;
			if(EndRange > MyLength) EndRange = MyLength;

			if(EndRange < StartRange)
			{
				int Swap = EndRange;
				EndRange = StartRange;
				StartRange = Swap;
			}

			return new StringObject(((string)GetValue()).Substring(StartRange, EndRange - StartRange), engine);
			
		}
		#endregion
		#region toLowerCase
		[Declared] public ScriptObject toLowerCase()
		{
			return new StringObject(ZalneMex.Tools.StringToLower((string)GetValue()), engine);
		}
		#endregion
		#region toLocaleLowerCase
		[Declared] public ScriptObject toLocaleLowerCase()
		{
			// The locale variants work on the toLocaleString text rather than on the raw value.
			return new StringObject(ZalneMex.Tools.StringToLower(toLocaleString().ToString()), engine);
		}
		#endregion
		#region toUpperCase
		[Declared] public ScriptObject toUpperCase()
		{
			return new StringObject(ZalneMex.Tools.StringToUpper((string)GetValue()), engine);
		}
		#endregion
		#region toLocaleUpperCase
		[Declared] public ScriptObject toLocaleUpperCase()
		{
			return new StringObject(ZalneMex.Tools.StringToUpper(toLocaleString().ToString()), engine);
		}
		#endregion
		#region length
		[Declared] public ScriptObject length
		{
			get
			{
				// The length counts UTF-16 code units of the .NET string.
				return new NumberObject(((string)GetValue()).Length, engine);
			}
		}
		#endregion
#region Operate
		public override ScriptObject Operate(ElementTypes E, ScriptObject A)
		{
			ScriptObject R;
			switch(E)
			{
				case ElementTypes.Plus :
					// The other operand's ToString text is appended, whatever its type.
					R = new StringObject(this.ToString() + A.ToString(), engine);
					return R;
				case ElementTypes.CompareNotEquals :
					// A non-string other value counts as unequal.
					R = new BooleanObject((string)GetValue() != (A.GetValue() as string), engine);
					break;
				case ElementTypes.CompareEquals :
					// A non-string operand's value becomes null through as, so it compares unequal
					// to a non-null string.
					R = new BooleanObject((string)GetValue() == (A.GetValue() as string), engine);
					break;
			
				default :
					// Every other operator is handled by ObjectBase.
					return base.Operate(E, A);
			}
			return R;
		}
#endregion
	}
}
