/*
 * Parses a throw statement. The thrown value is built in a plain BlockBase, and every element
 * except an end of line goes to the current expression nest; an end of line ends the statement
 * through the parent's EndOfBlock.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class ThrowBlock : BlockBase
	{
		public Nest Value;

		Nest CurrentExpression;

		public ThrowBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName);
			CurrentExpression = Value;
		}

		public override void FixBrackets()
		{
			if (Value != null)
				Value.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			// This check runs whichever nest is current, unlike ReturnBlock, which checks only
			// while its value is current.
			if (NewSE.ElementType == ElementTypes.EndOfLine)
				return Parent.EndOfBlock();
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}

		public override string ToString(int Indent)
		{
			return "throw " + Value;
		}
	}
}
