/*
 * Parses a return statement whose value expression is gathered in a plain BlockBase. While that
 * value is the current nest, an end of line ends the statement, a line feed records a
 * missing-semicolon message, and a closing brace or bracket goes up to the parent. All other
 * elements go to the current expression nest.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class ReturnBlock : BlockBase
	{
		public Nest Value;

		Nest CurrentExpression;

		public ReturnBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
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
			// These checks apply only while Value itself is current, so terminators met inside a
			// nested expression stay with that nest.
			if (CurrentExpression == Value)
			{
				if (NewSE.ElementType == ElementTypes.EndOfLine)
					return Parent.EndOfBlock();
				if (NewSE.ElementType == ElementTypes.LineFeed)
				{
					ErrorText.Append(new LangText("~ErrorSemiColonNotFound"));
					return this;
				}
				if ((NewSE.ElementType == ElementTypes.CloseBlock) || (NewSE.ElementType == ElementTypes.CloseBracket))
					//finish and get out of there
					return Parent.AddElement(NewSE, ErrorText);
			}

			// The returned nest replaces CurrentExpression, but this block stays the caller's
			// current nest.
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}

		public override string ToString(int Indent)
		{
			string Results = null;
			string IndentText = "";
			for (int loop = 0; loop < Indent; loop++)
				IndentText += "\t";
			if (Value == null)
				Results = IndentText + "return;\r\n";
			else
				Results = IndentText + "return " + Value + ";\r\n";
			return Results;
		}
	}
}
