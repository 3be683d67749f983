/*
 * Parses a continue statement, gathering any words after the keyword into Value and turning a lone
 * valid name into Label when the statement ends.
 */
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public sealed class ContinueBlock : BlockBase
	{
		public Nest Value;
		private Nest CurrentExpression;
		public ContinueBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName);
			CurrentExpression = Value;
		}
		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText)
		{
			// Line breaks and terminators are checked here only while Value is still the receiving
			// nest.
			if(CurrentExpression == Value){
				// A line break before ';' is reported and skipped.
				if(NewSE.ElementType == ElementTypes.LineFeed){
					ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorSemiColonNotFound"));
					return this;
				}				
				if(
					NewSE.ElementType == ElementTypes.EndOfLine 
					|| NewSE.ElementType == ElementTypes.CloseBlock 
					|| NewSE.ElementType == ElementTypes.CloseBracket
					){
                    // An empty Value means no label; more than one element, or a name failing
                    // TestName, throws a bad-label error.
                    if (CurrentExpression.Count > 0)
                    {
                        if (CurrentExpression.Count != 1)
                        {
                            throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadLabel"), engine));
                        }
                        else if (!Evaluate.TestName(CurrentExpression.Element(0)))
                        {
                            throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadLabel"), engine));
                        }
                        else
                        {
                            Label = ((ScriptElement)CurrentExpression.Element(0)).Value;
                        }
                    }
                    // The ';' is consumed and ends the statement; '}' or ')' is handed to the
                    // parent so it can close its own block.
                    if (NewSE.ElementType == ElementTypes.EndOfLine)
                    {
                        return (Parent.EndOfBlock());
                    }
                    else
                    {
                        return (Parent.AddElement(NewSE, ErrorText));
                    }
				}
			}
			CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
			return this;
		}
		public override string ToString(int Indent)
		{
			string t = null;
			string s = null;
			for(int i=0; i<Indent;i++){
				s+="\t";
			}
			if(Value==null){
				t = s + "continue;\r\n";
			}else{
				// Value is concatenated through its ToString, which yields 'continue ;' when no
				// label was given.
				t = s + "continue " + Value + ";\r\n";
			}
			return t;
		}
	}
}
