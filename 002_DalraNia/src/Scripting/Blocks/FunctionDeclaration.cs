/*
 * Parses a named function declaration in three steps tracked by Position: the name element, the
 * bracketed parameter list, then the body block. When the body arrives, a FunctionObject built
 * from these three parts is registered as a variable of ParentBlock under the function name, so
 * the function exists as soon as parsing passes its body.
 */
using DalraNia.Scripting.Objects;
using ZalneMex.Languages;
using System.Text;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public sealed class FunctionDeclaration : BlockBase
	{
		public string FunctionName;
		public BracketBlock FunctionVariableList;
		public Block FunctionBlock;

		public FunctionDeclaration(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (FunctionVariableList != null)
				FunctionVariableList.FixBrackets();
			if (FunctionBlock != null)
				FunctionBlock.FixBrackets();
			base.FixBrackets();
		}

		public override Nest EndOfBlock()
		{
			if (Position == 3)
				return Parent;
			return this;
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (Position)
			{
				case 0:
					// The name must be an element of type Unknown, and any other type throws.
					if (NewSE.ElementType == ElementTypes.Unknown)
					{
						FunctionName = NewSE.Value;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBadFunction"), engine));
					break;

				// After the body, any further element is an error; EndOfBlock returns the parent
				// only at this step.
				case 3:
					throw new ErrorException(new ErrorObject(new LangText("~ErrorBadFunction"), engine));
				default:
					return base.AddElement(NewSE, ErrorText);
			}
			return this;
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 1:
					if (NewNest is BracketBlock)
					{
						FunctionVariableList = (BracketBlock) NewNest;
						// Tagging the list as Function marks it as a parameter list;
						// NewDeclaration tags its argument list as FunctionCall instead.
						FunctionVariableList.BracketBlockType = BracketBlockTypes.Function;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 2:
					if (NewNest is Block)
					{
						FunctionBlock = (Block) NewNest;
						Position++;
						var NewFunction = new FunctionObject(FunctionName, FunctionVariableList, FunctionBlock, engine);
						// Registration happens as soon as the body block is attached, before the
						// body's own elements are parsed into it.
						this.ParentBlock.AddVariable(this.FunctionName, NewFunction);
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;
			}
			return NewNest;
		}
	}
}
