/*
 * Contract for a nested block of parsed script that belongs to an Engine and has a parent Nest and
 * a parent Block. AddElement takes a script element and a StringBuilder for error text, while
 * AddBlock and EndOfBlock handle child blocks; each of the three returns a Nest. Elements are read
 * by index up to Count.
 */
using System;
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Utilities;

namespace DalraNia.Scripting.Blocks
{
	public interface Nest : IDisposable
	{
		Engine engine { get;}
		Nest Parent { get; set; }
		Block ParentBlock { get;}
		Nest AddElement(ScriptElement NewSE,StringBuilder ErrorText);
		Nest AddBlock(Nest NewNest);
		Nest EndOfBlock();
		int Count { get;}
		int Position { get;set;}
		object Element(int Index);
		string Label { get;set;}
		string ToString(int Indent);
		void FixBrackets();
		bool CanEnd { get;}
		string HelpfulName { get;}
	}
}
