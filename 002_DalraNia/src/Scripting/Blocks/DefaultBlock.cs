/*
 * Parses the default section of a switch: it first requires a colon, then feeds each later element
 * into its body block, and prints itself as a default label followed by that body.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class DefaultBlock : BlockBase
	{
		/// <summary>
		/// The nest that receives the next element. It starts as IfBlock and then becomes whatever
		/// nest each AddElement call returns, so nested structures inside the body take over
		/// parsing.
		/// </summary>
		private Nest CurrentExpression;
		public Nest IfBlock;

		public DefaultBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
			IfBlock = new Block(this, engine, NewHelpfulName);
			CurrentExpression = IfBlock;
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (Position)
			{
				// Position 0 accepts only a colon, and anything else throws, so no body element is
				// read until the label is complete.
				case 0:
					if (NewSE.ElementType == ElementTypes.Colon)
						Position++;
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorColonNotFound"), engine));
					break;
				case 1:
					// Closing braces and case keywords are checked only while the body block
					// itself is current; once parsing has moved into a nested nest, that nest
					// receives them.
					if (CurrentExpression == IfBlock)
					{
						switch (NewSE.ElementType)
						{
							case ElementTypes.CloseBlock:
								// A closing brace returns the nest three Parent levels up, so the
								// next element is parsed there rather than in this block.
								return Parent.Parent.Parent;

							case ElementTypes.Case:
								throw new ErrorException(new ErrorObject(new LangText("~ErrorBadSwitch"), engine));

							default:
								CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								break;
						}
					}
					else
						CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
					break;
			}
			return this;
		}

		public override string ToString(int Indent)
		{
			string Results = null;
			var IndentText = "";
			for (var loop = 0; loop < Indent; loop++)
				IndentText += "\t";
			Results = IndentText + "default:\r\n" + IfBlock.ToString(Indent);
			return Results;
		}
	}
}
