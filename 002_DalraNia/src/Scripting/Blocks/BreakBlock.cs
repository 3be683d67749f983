/*
 * Parses a break statement: elements after the keyword collect in Value until a terminator, and a
 * single valid name there becomes the block's Label.
 */
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public sealed class BreakBlock : BlockBase
	{
		public BlockBase Value;
		private Nest CurrentExpression;
		public BreakBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{
			Value = new BlockBase(this, NewParent.engine, NewHelpfulName);
			CurrentExpression = Value;
		}
		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText)
		{
			// Terminators count only while Value itself is current; once a deeper nest has taken
			// over, elements go to it.
			if(CurrentExpression == Value){
				// A line break before the terminator is reported as a missing semicolon and
				// skipped.
				if(NewSE.ElementType == ElementTypes.LineFeed){
					ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorSemiColonNotFound"));
					return this;
				}				
				if(
					NewSE.ElementType == ElementTypes.EndOfLine 
					|| NewSE.ElementType == ElementTypes.CloseBlock 
					|| NewSE.ElementType == ElementTypes.CloseBracket
					){
                    // Value must be empty or hold exactly one element that passes TestName;
                    // anything else throws a bad-label error.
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
                    // A ';' ends the statement through the parent's EndOfBlock, while '}' or ')'
                    // is passed on so the parent handles that close itself.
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
			// Prints 'break' followed by Value's text; an empty Value prints as 'break ;' because
			// BlockBase.ToString gives null.
			if(Value==null){
				t = s + "break;\r\n";
			}else{
				t = s + "break " + Value.ToString() + ";\r\n";
			}
			return t;
		}
	}
}
