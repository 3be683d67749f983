/*
 * Collects the parsed contents of an array literal and prints them back inside square brackets.
 */
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Blocks
{
	public sealed class ArrayBlock : BlockBase
	{
		public ArrayBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}
		public override string ToString(int Indent)
		{
			return "[" + base.ToString(Indent) + "]";
		}
	}
}
