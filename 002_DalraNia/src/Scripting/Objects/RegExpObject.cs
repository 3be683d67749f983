/*
 * Wraps a .NET Regex as a script RegExp object. The constructor turns the flag letters into
 * booleans and RegexOptions, then stores the built Regex as the object's value. exec matches from
 * MyLastIndex and returns an array of the whole match and its groups, with index, input and
 * lastIndex attached. It also records that array in the static LastSearch, which is shared by
 * every instance and read by $1 to $9. test, and the String methods match, replace, search and
 * split, all work through exec and rely on lastIndex moving forward when global is set.
 */
using System;
using DalraNia.Scripting.Objects;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Objects
{
	public sealed class RegExpObject :  ObjectBase
	{
		private bool MyGlobal;
		private bool MyIgnoreCase;
		private bool MyMultiline;
		/// <summary>
		/// Start offset for the next exec. It is kept between calls only when global is set;
		/// otherwise exec resets it to 0 before every match.
		/// </summary>
		private int MyLastIndex;

		// Used by exec to record last match
		public static ScriptObject LastSearch;

		// Constructor
		public RegExpObject(string Pattern, string Flags, Engine NewEngine) : base ("RegExp", NewEngine)
		{
			System.Text.RegularExpressions.RegexOptions MyOptions = System.Text.RegularExpressions.RegexOptions.None;
			// Letters other than g, i and m are ignored, and a repeated letter just sets the same
			// flag again. For example, "gi" sets MyGlobal and adds only IgnoreCase to the options.
			for(int i = 0; i < Flags.Length; i++)
				switch(Flags[i])
				{
					// g adds no RegexOptions; it only changes how exec treats lastIndex.
					case 'g' :
						MyGlobal = true;
						break;
					case 'i' :
						MyIgnoreCase = true;
						// None is zero, so both branches produce the same combined options as a
						// plain OR would.
						if(MyOptions == System.Text.RegularExpressions.RegexOptions.None)
							MyOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
						else
							MyOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
						break;
					case 'm' :
						MyMultiline = true;
						if(MyOptions == System.Text.RegularExpressions.RegexOptions.None)
							MyOptions = System.Text.RegularExpressions.RegexOptions.Multiline;
						else
							MyOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
						break;
				}

			// An invalid pattern makes the Regex constructor throw ArgumentException, so the
			// object never gets a value.
			System.Text.RegularExpressions.Regex R;
			if(MyOptions == System.Text.RegularExpressions.RegexOptions.None)
				R = new System.Text.RegularExpressions.Regex(Pattern);
			else R = new System.Text.RegularExpressions.Regex(Pattern, MyOptions);

			// The Regex becomes the object's value; source, toString and exec cast GetValue back
			// to Regex.
			SetValue(R);
		}
	
		// Constructor - RegExp()
		[Declared(DeclaredTypes.Constructor)] public static ScriptObject RegExp(RunBlock RB, ScriptObject pattern, ScriptObject flags)
		{
			// Both arguments go through Evaluate.GetString, so the flags text is read letter by
			// letter as above.
			return new RegExpObject(Evaluate.GetString(pattern), Evaluate.GetString(flags), RB.engine);
		}

		#region Properties

		// source
		[Declared] public ScriptObject source
		{
			get
			{
				// Regex.ToString returns the pattern given to the constructor, so source has no
				// slashes or flags.
				return new StringObject(((System.Text.RegularExpressions.Regex)GetValue()).ToString(), engine);
			}
		}


		// toString
		[Declared] public override ScriptObject toString()
		{
			// Flags are always written in g, i, m order whatever order they were given in. For
			// example, pattern a+ with flags "mg" gives "/a+/gm".
			string MyString = "/" + ((System.Text.RegularExpressions.Regex)GetValue()).ToString() + "/";
			if(MyGlobal) MyString+= "g";
			if(MyIgnoreCase) MyString+= "i";
			if(MyMultiline) MyString+= "m";
			return new StringObject(MyString, engine);
		}

		// global
		public bool GlobalValue
		{
			// This setter lets split force global mode for a while and then restore it.
			get { return MyGlobal; }
			set { MyGlobal = value; }
		}
		
		[Declared] public ScriptObject global
		{
			get
			{
				return new BooleanObject(MyGlobal, engine);
			}
		}


		// ignoreCase
		[Declared] public ScriptObject ignoreCase
		{
			get
			{
				return new BooleanObject(MyIgnoreCase, engine);
			}
		}
		

		// multiline
		[Declared] public ScriptObject multiline
		{
			get
			{
				return new BooleanObject(MyMultiline, engine);
			}
		}
		
		
		// lastIndex
		[Declared] public ScriptObject lastIndex
		{
			get
			{
				return new NumberObject(MyLastIndex, engine);
			}
			set
			{
				// The value is only converted; exec checks its range later, and only in global
				// mode.
				MyLastIndex = Evaluate.GetInt(value);
			}
		}
		#endregion
		#region Methods

		// exec
		[Declared] public ScriptObject exec(ScriptObject text)
		{
			// Get string from text
			string MyString = Evaluate.GetString(text);

			// Cast to Regex
			System.Text.RegularExpressions.Regex R = (System.Text.RegularExpressions.Regex)GetValue();

			// Create Array object to return
			ArrayObject O = new ArrayObject(engine);

			// Check for limits
			if(MyGlobal)
			{
				// In global mode, a lastIndex outside 0..length ends the search: the index goes
				// back to 0 and undefined is returned, which stops the loops in the String
				// methods.
				if(MyLastIndex < 0 || MyLastIndex > MyString.Length)
				{
					MyLastIndex = 0;
					return LastSearch = engine.global.undefined;
				}
			}			
			else MyLastIndex = 0;

			// Perform the matches
			System.Text.RegularExpressions.Match M = R.Match(MyString, MyLastIndex);
			if(M.Success)
			{
				O.displayContents = true;
				// The next global exec continues right after this match. For example, "b+" on
				// "abbc" from 0 gives index 1 and a new lastIndex of 3.
				MyLastIndex = M.Index + M.Length;
				// Group 0 is the whole match. A group that did not take part gives an empty Value,
				// so every slot is filled.
				for(int i = 0; i < M.Groups.Count; i++)
				{
					O.push(new StringObject(M.Groups[i].Value, engine));
				}

				// Set up parameters for the Array object
				O.setSubValue("index", null, new NumberObject(M.Index, engine));
				O.setSubValue("input", null, text);
				// The lastIndex getter builds a NumberObject from the value just updated, so the
				// array carries the match's end offset.
				O.setSubValue("lastIndex", null, lastIndex);
				return LastSearch = O;
			}
			else
			{
				// A failed match does not reset MyLastIndex in global mode; callers such as match
				// and replace set lastIndex to 0 before they loop.
				return LastSearch = engine.global.undefined;
			}
		}

		// test
		[Declared] public ScriptObject test(ScriptObject text)
		{
			// Success is detected by the result's className. The call also moves lastIndex and
			// replaces LastSearch, just as exec does.
			return new BooleanObject(exec(text).className == "Array", engine);
		}

		#endregion
		#region More properties

		// $1 - $9
		// Text captured, back reference numbers 1 - 9
		[Declared("$1")] public static object String1
		{
			get
			{
				// $1 reads element 1, the first capture group (element 0 is the whole match), and
				// $2-$9 likewise. Before any exec has run, or without that group, it is empty.
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 2)
					return new StringObject(((ArrayObject)LastSearch).GetValue(1).ToString(), LastSearch.engine);
				return "";
			}
		}
		
		/// <summary>
		/// Works like $1 but for element 2, so the array needs at least three elements; $3 to $9
		/// follow the same rule.
		/// </summary>
		[Declared("$2")] public static object String2
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 3)
					return new StringObject(((ArrayObject)LastSearch).GetValue(2).ToString(), LastSearch.engine);
				return "";
			}
		}
		
		[Declared("$3")] public static object String3
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 4)
					return new StringObject(((ArrayObject)LastSearch).GetValue(3).ToString(), LastSearch.engine);
				return "";
			}
		}
		
		[Declared("$4")] public static object String4
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 5)
					return new StringObject(((ArrayObject)LastSearch).GetValue(4).ToString(), LastSearch.engine);
				return "";
			}
		}
		[Declared("$5")] public static object String5
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 6)
					return new StringObject(((ArrayObject)LastSearch).GetValue(5).ToString(), LastSearch.engine);
				return "";
			}
		}
		[Declared("$6")] public static object String6
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 7)
					return new StringObject(((ArrayObject)LastSearch).GetValue(6).ToString(), LastSearch.engine);
				return "";
			}
		}
		[Declared("$7")] public static object String7
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 8)
					return new StringObject(((ArrayObject)LastSearch).GetValue(7).ToString(), LastSearch.engine);
				return "";
			}
		}
		[Declared("$8")] public static object String8
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 9)
					return new StringObject(((ArrayObject)LastSearch).GetValue(8).ToString(), LastSearch.engine);
				return "";
			}
		}
		[Declared("$9")] public static object String9
		{
			get
			{
				if(LastSearch is ArrayObject && Evaluate.GetInt(((ArrayObject)LastSearch).length) >= 10)
					return new StringObject(((ArrayObject)LastSearch).GetValue(9).ToString(), LastSearch.engine);
				return "";
			}
		}
		#endregion
	}
}
