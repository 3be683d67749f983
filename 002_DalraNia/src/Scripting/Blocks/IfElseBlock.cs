/*
 * Parses an if statement with any number of else-if arms and an optional final else. Conditions
 * and bodies are kept in the parallel lists IfBracket and IfTrue. Position walks through 0
 * (condition), 1 (body), 2 (optional else), 3 (what follows else) and 4 (done). An else followed
 * by if resets Position to 0, so the next condition and body are appended to the lists, and
 * ToString rebuilds the chain by pairing the lists by index.
 */
using System.Collections.Generic;
using System.Text;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class IfElseBlock : BlockBase
	{
		/// <summary>
		/// The final else body; it stays null when no plain else follows.
		/// </summary>
		public Nest IfFalse;
		public List<Nest> IfTrue;
		/// <summary>
		/// CurrentIfTrue and CurrentIfBracket hold the parts of the most recent arm, while the
		/// lists hold all arms in order.
		/// </summary>
		Nest CurrentIfTrue;

		public List<BracketBlock> IfBracket;
		BracketBlock CurrentIfBracket;

		public IfElseBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (IfTrue != null)
				for (int loop = 0; loop < IfTrue.Count; loop++)
					IfTrue[loop].FixBrackets();
			if (IfFalse != null)
				this.IfFalse.FixBrackets();
			if (IfBracket != null)
				for (int loop = 0; loop < IfBracket.Count; loop++)
					IfBracket[loop].FixBrackets();
			base.FixBrackets();
		}

		public override bool CanEnd
		{
			get
			{
				// True only at Position 2, right after a body that could still be followed by
				// else.
				return (Position == 2);
			}
		}

		public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
		{
			switch (Position)
			{
				case 1:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					// An element that is not a brace or a line feed starts a single-statement
					// body. The list is created on first use, and the element is forwarded so that
					// body takes over.
					if (NewSE.ElementType != ElementTypes.LineFeed  )
					{
						CurrentIfTrue = new Block(this, true, engine, HelpfulName);
						if (IfTrue == null)
							IfTrue = new List<Nest>();
						IfTrue.Add(CurrentIfTrue);
						Position++;
						return CurrentIfTrue.AddElement(NewSE, ErrorText);
					}
					return this;

				case 2:
					// At Position 2, else moves on to 3, line feeds are skipped, and anything else
					// ends the statement by going to the parent.
					if (NewSE.ElementType == ElementTypes.Else)
					{
						Position++;
						return this;
					}
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					return Parent.AddElement(NewSE, ErrorText);

				case 3:
					if (NewSE.ElementType == ElementTypes.OpenBlock)
						return AddBlock(new Block(this, engine, HelpfulName));
					if (NewSE.ElementType == ElementTypes.LineFeed)
						return this;
					// For else if, resetting to 0 makes AddBlock expect another condition bracket,
					// which is appended as a new arm. For example, if(a){..}else if(b){..} leaves
					// two entries in each list.
					if (NewSE.ElementType == ElementTypes.If)
					{
						Position = 0;
						return this;
					}
					// Any other element begins a single-statement else body and moves straight to
					// Position 4.
					IfFalse = new Block(this, true, engine, HelpfulName);
					Position++;
					return IfFalse.AddElement(NewSE, ErrorText);
				
				case 4:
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
						CurrentIfBracket = (BracketBlock) NewNest;
						if (IfBracket == null)
							IfBracket = new List<BracketBlock>();
						IfBracket.Add(CurrentIfBracket);
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 1:
					if (NewNest is Block)
					{
						CurrentIfTrue = NewNest;
						if (IfTrue == null)
							IfTrue = new List<Nest>() ;
						IfTrue.Add( NewNest );
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 3:
					if (NewNest is Block)
					{
						IfFalse = (Block) NewNest;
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
			// Only the finished state hands control back to the parent; at earlier steps this
			// block stays current.
			if (Position == 4)
				return Parent;
			return this;
		}

		public override string ToString(int Indent)
		{
			string Results = null;
			if (IfBracket != null)
				if (IfTrue != null)
				{
					string IndentText = "";
					for (var loop = 0; loop < Indent; loop++)
						IndentText += "\t";

					// Arms are printed pairwise up to the shorter list, and each arm after the
					// first is preceded by a closing brace and else. For two arms, the second
					// prints as }else on one line followed by if(b){.
					for (var loop = 0; loop < IfBracket.Count && loop < IfTrue.Count; loop++)
					{
						if (loop > 0)
							Results += IndentText + "}else\r\n";
						Results += IndentText + "if" + IfBracket[loop] + "{\r\n";
						Results += IfTrue[loop].ToString(Indent);
					}
					if (IfFalse != null)
					{
						Results += IndentText + "}else{\r\n";
						Results += IfFalse.ToString(Indent);
					}
					Results += IndentText + "}\r\n";
				}
			return Results;
		}
	}
}
