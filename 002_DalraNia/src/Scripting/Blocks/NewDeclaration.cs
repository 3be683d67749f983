/*
 * Parses an object-creation expression: the type name element, then a bracketed argument list
 * tagged FunctionCall. AddElement lets the base class handle each element first and records the
 * name only when the base keeps this nest current. EndOfBlock hands control to the parent once the
 * list is stored, and ToString prints new, the name and the list.
 */
using DalraNia.Scripting.Objects;
using ZalneMex.Languages;
using System.Text;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public sealed class NewDeclaration : BlockBase
	{
		public string NewObjectName;
		public BracketBlock NewObjectVariableList;

		public NewDeclaration(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override Nest EndOfBlock()
		{
			if (this.Position == 2)
				return Parent;
			return this;
		}

		public override void FixBrackets()
		{
			if (NewObjectVariableList != null)
				NewObjectVariableList.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			// The base handles the element first. The name is read only when the base returns this
			// nest; any other returned nest is passed through unchanged.
			var Them = base.AddElement(NewSE, ErrorText);
			if (Them == this)
				switch (Position)
				{
					case 0:
						if (NewSE.ElementType == ElementTypes.Unknown)
						{
							NewObjectName = NewSE.Value;
							Position++;
						}
						else
							throw new ErrorException(new ErrorObject(new LangText("~ErrorObjectTypeNotFound"), engine));
						break;
				}
			return Them;
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 1:
					if (NewNest is BracketBlock)
					{
						NewObjectVariableList =
							(BracketBlock) NewNest;
						NewObjectVariableList.BracketBlockType = BracketBlockTypes.FunctionCall;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				default:
					// A block at any position other than 1 throws, so a second bracket list is
					// refused.
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
			}
			return NewNest;
		}

		public override string ToString(int Indent)
		{
			return "new " + NewObjectName + NewObjectVariableList ;
		}
	}
}
