/*
 * Parses try, catch and finally sections, with Position as a step counter: 0 try body, 1 after
 * try, 2 catch bracket, 3 catch body, 4 after catch, 5 finally body, 6 done. Each body can be a
 * braced Block received through AddBlock or a single statement started in AddElement, which
 * forwards the element to the new body. After the try body, finally can jump straight to step 5,
 * so catch, finally or both can follow. ToString prints only the sections present.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class TryCatchBlock : BlockBase
	{
		public Block IfTry, IfCatch, IfFinally;
		public BracketBlock CatchBracket;

		public TryCatchBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (IfTry != null)
				IfTry.FixBrackets();
			if (IfCatch != null)
				IfCatch.FixBrackets();
			if (IfFinally != null)
				IfFinally.FixBrackets();
			if (CatchBracket != null)
				CatchBracket.FixBrackets();
			base.FixBrackets();
		}

		/// <summary>
		/// After the catch body (finally is optional) or the finally body, the statement may end
		/// the script.
		/// </summary>
		public override bool CanEnd
		{
			get { return Position == 4 || Position == 6; }
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (Position)
			{
				// At Position 0 an open brace hands a new Block to AddBlock; otherwise the first
				// element that is not a line feed starts a single-statement try body.
				case 0:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					if (NewSE.ElementType != ElementTypes.LineFeed)
					{
						IfTry = new Block(this, true, engine, HelpfulName);
						Position++;
						return IfTry.AddElement(NewSE, ErrorText);
					}
					return this;

				// At Position 1, catch advances to the bracket step and finally skips the catch
				// steps by jumping to 5. Line feeds are ignored, and any other element goes to the
				// parent.
				case 1:
					if (NewSE.ElementType == ElementTypes.Catch)
					{
						Position++;
						return this;
					}
					if (NewSE.ElementType == ElementTypes.Finally)
					{
						Position = 5;
						return this;
					}
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					return Parent.AddElement(NewSE, ErrorText);

				// At Position 3 the catch body is either a braced Block or a single statement that
				// starts with this element and moves the step on to 4.
				case 3:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					IfCatch = new Block(this, true, engine, HelpfulName);
					Position++;
					return IfCatch.AddElement(NewSE, ErrorText);

				// After the catch body, finally is still allowed, and any other element that is
				// not a line feed goes to the parent.
				case 4:
					if (NewSE.ElementType == ElementTypes.Finally)
					{
						Position++;
						return this;
					}
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					return Parent.AddElement(NewSE, ErrorText);

				// At Position 5 the finally body is taken the same way as the catch body, and the
				// step ends at 6.
				case 5:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					IfFinally = new Block(this, true, engine, HelpfulName);
					Position++;
					return IfFinally.AddElement(NewSE, ErrorText);

				case 6:
					// At Position 6 all sections are done, and every element belongs to the
					// enclosing nest.
					return Parent.AddElement(NewSE, ErrorText);

				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			// Each step accepts exactly one kind of nest and throws otherwise; at Positions 1, 4
			// and 6 the nest is returned without being stored.
			switch (Position)
			{
				case 0:
					if (NewNest is Block)
					{
						IfTry = (Block) NewNest;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 2:
					if (NewNest is BracketBlock)
					{
						// The catch bracket can arrive only at Position 2, which is reached
						// through the catch keyword, and it is tagged Function like a parameter
						// list.
						CatchBracket = (BracketBlock) NewNest;
						((BracketBlock) NewNest).BracketBlockType = BracketBlockTypes.Function;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 3:
					if (NewNest is Block)
					{
						IfCatch = (Block) NewNest;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 5:
					if (NewNest is Block)
					{
						IfFinally = (Block) NewNest;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;
			}
			return NewNest;
		}

		public override Nest EndOfBlock()
		{
			// Only after a finally body does EndOfBlock give control to the parent; after the
			// catch body alone it returns this block.
			if (Position == 6)
				return Parent;
			return this;
		}

		public override string ToString(int Indent)
		{
			string Results = null;
			string IndentText = "";
			for (var loop = 0; loop < Indent; loop++)
				IndentText += "\t";
			// The catch section is printed only when present, since a try may have only finally.
			Results = IndentText + "try{\r\n" + IfTry.ToString(Indent);
			if (IfCatch != null)
				Results += IndentText + "}catch" + CatchBracket + "{\r\n" + IfCatch.ToString(Indent);
			if (IfFinally != null)
				Results += IndentText + "}finally{\r\n" + IfFinally.ToString(Indent);
			Results += IndentText + "}\r\n";
			return Results;
		}
	}
}
