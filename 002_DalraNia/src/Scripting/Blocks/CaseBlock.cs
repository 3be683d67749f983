/*
 * Parses one case of a switch: elements before the ':' form Value, and later ones fill IfBlock, a
 * Block holding the case's statements.
 */
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Blocks
{
	public sealed class CaseBlock : BlockBase
	{
		public Nest Value;
		private Nest CurrentExpression;
		public Nest IfBlock;
		
		public CaseBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName);
			CurrentExpression = Value;
			IfBlock = new Block(this, engine, NewHelpfulName);
		}
		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText)
		{
			// Position 0 gathers the case value until ':'; Position 1 feeds the body.
			switch(Position){
				case 0:
					if(NewSE.ElementType == ElementTypes.Colon){
						Position++;
						CurrentExpression = IfBlock;
					}else{
						
						CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
					}
					break;
				case 1:
					// At the top of the body, another case or default label is sent to the parent
					// so a sibling case starts, and '}' makes the nest three levels up current.
					if(CurrentExpression == IfBlock){
                        switch (NewSE.ElementType)
                        {
                            case ElementTypes.DefaultCase:
                                return (Parent.AddElement(NewSE, ErrorText));
                            case ElementTypes.CloseBlock:
                                return (Parent.Parent.Parent);
                            case ElementTypes.Case:
                                return (Parent.AddElement(NewSE, ErrorText));
                            default:
                                CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
                                break;
                        }
					}else{
						CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
					}
					break;
			}
			return this;
		}
		public override string ToString(int Indent)
		{
			string t = null;
			string s = null;
			int i;
			for(i=0; i<Indent;i++){
				s+="\t";
			}
			// The header and body are printed at the same indent.
			t = s + "case "  + Value + ":\r\n" + IfBlock.ToString(Indent);
			return t;
		}
	}
}
