/*
 * Parses a do-while loop with Position as a step counter. At 0 it takes the body, either a braced
 * Block or a single statement; at 1 it waits for the while keyword; at 2 it takes the bracketed
 * condition through AddBlock; and at 3 it expects the terminating end of line. FixBrackets reaches
 * both parts before the base, and ToString prints the loop back as text.
 */
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class DoBlock : BlockBase
	{
		public Block WhileTrue;
		public BracketBlock WhileBracket;

		public DoBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (WhileTrue != null)
				WhileTrue.FixBrackets();
			if (WhileBracket != null)
				WhileBracket.FixBrackets();
			base.FixBrackets();
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			Tools.WriteLine("Add " + NewSE.ElementType + " " + Position);
			switch (Position)
			{
				case 0:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					// Without an open brace, the first element that is not a line feed starts a
					// single-statement body, built with the extra true argument. The element is
					// forwarded to that body, so the body's returned nest becomes current.
					if (NewSE.ElementType != ElementTypes.LineFeed)
					{
						WhileTrue = new Block(this, true, engine, HelpfulName);
						Position++;
						return WhileTrue.AddElement(NewSE, ErrorText);
					}
					return this;

				case 1:
					// Line feeds between the body and the while keyword are skipped, and any other
					// element there throws.
					if (NewSE.ElementType == ElementTypes.While)
						Position++;
					else
					if (NewSE.ElementType != ElementTypes.LineFeed)
						throw new ErrorException(new ErrorObject(new LangText("~ErrorWhileNotFound"), engine));
					return this;

				case 3:
					// At Position 3 an end of line closes the statement through the parent's
					// EndOfBlock. A bare line feed only records a missing-semicolon message in
					// ErrorText and keeps waiting instead of throwing.
					if (NewSE.ElementType == ElementTypes.EndOfLine)
						return Parent.EndOfBlock();
					else
					if (NewSE.ElementType == ElementTypes.LineFeed)
					{
						ErrorText.Append(new LangText("~ErrorSemiColonNotFound"));
						return this;
					}
					return base.AddElement(NewSE, ErrorText);

				default:
					return base.AddElement(NewSE, ErrorText);
			}
		}

		public override Nest AddBlock(Nest NewNest)
		{
			// Position 2 must receive a BracketBlock (the condition) and Position 0 a Block (the
			// body); anything else at those steps throws. At other positions the nest is returned
			// without being stored. Every path that does not throw returns the new nest, so it
			// becomes current.
			switch (Position)
			{
				case 2:
					if (NewNest is BracketBlock)
					{
						WhileBracket = (BracketBlock) NewNest;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 0:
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

		public override string ToString(int Indent)
		{
			string Results = null;
			string IndentText = "";
			for (var loop = 0; loop < Indent; loop++)
				IndentText += "\t";
			// WhileTrue and WhileBracket are both used directly here, so both must be set before
			// the loop is printed.
			Results = IndentText + "do{\r\n" + WhileTrue.ToString(Indent) + IndentText + "}while" + WhileBracket + "\r\n";
			return Results;
		}
	}
}
