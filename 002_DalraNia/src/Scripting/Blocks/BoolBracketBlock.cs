/*
 * Holds the right operand of an and/or operator. A further and/or operator is passed to the
 * parent, so a && b || c stays flat there as [a, &&, (b), ||, (c)]; EndOfBlock also defers to the
 * parent.
 */
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Blocks
{
	public sealed class BoolBracketBlock : BlockBase
	{
		public BoolBracketBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText){
			switch(NewSE.ElementType){
				case ElementTypes.CompareBitwiseAnd:
					return (Parent.AddElement(NewSE, ErrorText));
				case ElementTypes.CompareLogicalAnd:
					return (Parent.AddElement(NewSE, ErrorText));
				case ElementTypes.CompareLogicalOr:
					return (Parent.AddElement(NewSE, ErrorText));
				case ElementTypes.CompareBitwiseOr:
					return (Parent.AddElement(NewSE, ErrorText));
				default:
					return base.AddElement(NewSE, ErrorText);
					
			}
		}
		public override Nest EndOfBlock(){
			return (Parent.EndOfBlock());
		}

	}
}
