/*
 * Holds a switch statement. AddBlock stores the bracketed subject at Position 0 and the body block
 * at Position 1, throwing if the wrong kind of nest arrives, and ToString prints both at the given
 * indent.
 */
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
	public sealed class SwitchBlock : BlockBase
	{
		public BracketBlock SwitchBracket;
		public Block MainBlock;

		public SwitchBlock(Nest NewParent, string NewHelpfulName) : base(NewParent, NewParent.engine, NewHelpfulName)
		{
		}

		public override void FixBrackets()
		{
			if (SwitchBracket != null)
				SwitchBracket.FixBrackets();
			if (MainBlock != null)
				MainBlock.FixBrackets();
		}

		public override Nest AddBlock(Nest NewNest)
		{
			// Blocks arriving at Position 2 or later are returned without being stored.
			switch (Position)
			{
				case 0:
					if (NewNest is BracketBlock)
					{
						SwitchBracket = (BracketBlock) NewNest;
						Position++;
					}
					else
						throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
					break;

				case 1:
					if (NewNest is Block)
					{
						MainBlock = (Block) NewNest;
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
			// MainBlock's ToString is called directly, so the body must be set before printing.
			Results = IndentText + "switch" + SwitchBracket + "{\r\n" + MainBlock.ToString(Indent) + IndentText + "}\r\n";
			return Results;
		}
	}
}
