/*
 * Holds a bracketed sub-expression that passes comparison and logical operators up to its parent
 * instead of keeping them, so each operator joins the enclosing expression. Its end of block is
 * also the parent's, and it prints its base text wrapped in parentheses.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class EBracketBlock : BlockBase
	{
		public EBracketBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (NewSE.ElementType)
			{
				case ElementTypes.CompareEquals: // compare ==
				case ElementTypes.CompareLessThan: // compare <
				case ElementTypes.CompareLessThanEquals: // compare <=
				case ElementTypes.CompareMoreThan: // compare >
				case ElementTypes.CompareMoreThanEquals: // compare >=
				case ElementTypes.CompareNotEquals: // compare !=
				case ElementTypes.CompareBitwiseAnd:
				case ElementTypes.CompareLogicalAnd:
				case ElementTypes.CompareLogicalOr:
				case ElementTypes.CompareBitwiseOr:
					// Each of these operator types ends this sub-expression: the element is
					// forwarded to Parent, and the nest the parent returns becomes current.
					return Parent.AddElement(NewSE, ErrorText);

				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest EndOfBlock()
		{
			return Parent.EndOfBlock();
		}

		public override string ToString()
		{
			return "(" + base.ToString() + ")";
		}
	}
}
