/*
 * Parses a for loop. AddBlock first takes the bracketed header, tagged as a For bracket, and then
 * the body, which is either a braced Block or a single statement started in AddElement. Once both
 * are in place at Position 2, later elements and EndOfBlock pass to the parent, and ToString
 * prints the loop only after a body exists.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class ForBlock : BlockBase
	{
		public Block WhileTrue;
		public BracketBlock ForBracket;

		public ForBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (WhileTrue != null)
				WhileTrue.FixBrackets();
			if (ForBracket != null)
				ForBracket.FixBrackets();
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (Position)
			{
				// Position 1 waits for the body: line feeds are skipped, and any other element
				// starts a single-statement body that receives the element directly.
				case 1:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					if (NewSE.ElementType != ElementTypes.LineFeed)
					{
						WhileTrue = new Block(this, true, engine, HelpfulName);
						Position++;
						return WhileTrue.AddElement(NewSE, ErrorText);
					}
					return this;

				case 2:
					// With the body complete, this element belongs to the enclosing nest.
					return Parent.AddElement(NewSE, ErrorText);

				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			switch (Position)
			{
				case 0:
					if (NewNest is BracketBlock)
					{
						ForBracket = (BracketBlock) NewNest;
						// The bracket is tagged For at the moment it is stored as the header.
						ForBracket.BracketBlockType = BracketBlockTypes.For;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 1:
					if (NewNest is Block)
					{
						WhileTrue = (Block) NewNest;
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
			if (Position == 2)
				return Parent;
			return this;
		}

		public override string ToString(int Indent)
		{
			string Results = null;
			// Returns null until a body exists, for example when only the header has been parsed.
			if (WhileTrue != null)
			{
				string IndentText = "";
				for (int loop = 0; loop < Indent; loop++)
					IndentText += "\t";
				Results = IndentText + "for " + ForBracket + "{\r\n";
				Results += WhileTrue.ToString(Indent);
				Results += IndentText + "}\r\n";
			}
			return Results;
		}
	}
}
