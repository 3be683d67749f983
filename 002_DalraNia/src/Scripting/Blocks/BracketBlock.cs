/*
 * Parses a parenthesised list in one of four modes set by BracketBlockType: a single expression, a
 * function's parameter names, call arguments, or the clauses of a for or for-in statement.
 * Position is the state counter for the current mode, BaseExpression is the top nest of the
 * current slot, and CurrentExpression is the nest receiving the next element, which may sit deeper
 * inside that slot. A closing bracket ends the list only when no deeper nest is open, and control
 * then goes to the parent's EndOfBlock.
 */
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public sealed class BracketBlock : BlockBase
	{
		public BracketBlockTypes BracketBlockType = BracketBlockTypes.FunctionCall;
        public bool ForIn = false;
		/// <summary>
		/// Set to the nest returned by each forwarded AddElement; null before the first slot
		/// starts.
		/// </summary>
		private Nest CurrentExpression;
		private Nest BaseExpression;
		public BracketBlock(Nest NewParent, string NewHelpfulName): base(NewParent, NewParent.engine, NewHelpfulName)
		{

		}

        /// <summary>
        /// Only the most recent slot's expression is fixed from here.
        /// </summary>
        public override void FixBrackets()
        {
            if (BaseExpression != null)
            {
                BaseExpression.FixBrackets();
            }
        }
        private bool Current
        {
            get
            {
                // After skipping operand wrappers, true when parsing is back at the top of the
                // current slot; with no slot yet both sides are null, so an immediate ')' closes
                // the list.
                if (FindCurrent() == BaseExpression)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        private Nest FindCurrent()
        {
            Nest n = CurrentExpression;
            while ((n is EBracketBlock) || (n is BoolBracketBlock))
            {
                n = n.Parent;
            }
            return n;
        }
        private bool CurrentParent
        {
            get
            {
                // True when parsing is exactly one nest below the slot's top; the for clauses
                // accept this as well.
                if (FindCurrent().Parent == BaseExpression)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }		
		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText)
		{
			Nest RetValue=this;
			switch(BracketBlockType){
				case BracketBlockTypes.Normal:
					if(Current && NewSE.ElementType == ElementTypes.CloseBracket){
						RetValue = (Parent.EndOfBlock());
					}else{
						// Position 0 starts the expression in a new BlockBase slot; later elements
						// follow CurrentExpression.
						if(Position==0){
							BaseExpression = new BlockBase(this, engine, HelpfulName);
							CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
							AddBlock(BaseExpression);
							Position = 1;
						}else{
							CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
						}
						
					}
					break;
				case BracketBlockTypes.Function:
					if(Current && NewSE.ElementType == ElementTypes.CloseBracket){
						RetValue = (Parent.EndOfBlock());
					}else{
						if(Position==0){
							// Parameter lists alternate a name (an Unknown element) and a comma;
							// anything else throws a script error.
							if(NewSE.ElementType == ElementTypes.Unknown){
								Position = 1;
								base.AddElement(NewSE, ErrorText);
							}else{
								throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableNameNotFound"), engine));
							}
						}else{
							if(NewSE.ElementType == ElementTypes.Comma){
								Position = 0;
							}else{
								throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorCommaNotFound"), engine));
							}
						}
					}
					break;
				case BracketBlockTypes.FunctionCall:
					if(Current && NewSE.ElementType == ElementTypes.CloseBracket){
						// A ')' right after a comma, such as (a,), is reported; an empty () is
						// not, since Count is 0.
						if(Position==0 && Count>0){
							ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorUnexpected,)"));
						}
						RetValue = (Parent.EndOfBlock());
					}else{
						// Line ends inside a call are reported and dropped without closing the
						// bracket.
						if(NewSE.ElementType == ElementTypes.LineFeed){
							ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorUnexpectedEndOfLine"));
							return this;
						}
						if(NewSE.ElementType == ElementTypes.EndOfLine){
							ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorUnexpectedInBracket,;"));
							return this;
						}
						if(Position==0){
							BaseExpression = new BlockBase(this, engine, HelpfulName);
							CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
							AddBlock(BaseExpression);
							Position = 1;
						}else{
							// A comma separates arguments only at the slot's top, so commas inside
							// nested brackets stay with their argument.
							if(NewSE.ElementType == ElementTypes.Comma && Current){
								Position = 0;
							}else{
								CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
							}
						}
					}
					break;
				case BracketBlockTypes.For:
					if(Current && NewSE.ElementType == ElementTypes.CloseBracket){
						RetValue = (Parent.EndOfBlock());
					}else{
						// States: 0 before the initializer, 1 inside it, 2 before the condition, 3
						// inside it, 4 before an update expression, 5 inside it, 6 before a for-in
						// collection, 7 inside it. For (;;) the two semicolons move 0→2→4 and the
						// ')' closes with no slots.
						switch (Position){
							case 0:
								if(NewSE.ElementType == ElementTypes.EndOfLine){
									Position = 2;
								}else{
									if(NewSE.ElementType == ElementTypes.Unknown || NewSE.ElementType == ElementTypes.OpenBracket){
										BaseExpression = new UnknownBlock(this, HelpfulName);
									}else{
										BaseExpression = new BlockBase(this, engine, HelpfulName);
									}
									CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
									AddBlock(BaseExpression);
									Position = 1;
								}
								break;
							case 1:
								if(
									(NewSE.ElementType == ElementTypes.EndOfLine && (Current || CurrentParent))
									){	
									Position = 2;
								}else if((NewSE.ElementType == ElementTypes.In && (Current || CurrentParent))){
									Position = 6;
									ForIn = true;
								}else{
									CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								}
								break;
							case 2:
								if(NewSE.ElementType == ElementTypes.EndOfLine){
									Position = 4;
								}else{
									BaseExpression = new BlockBase(this, engine, HelpfulName);
									CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
									
									AddBlock(BaseExpression);
									Position = 3;
								}
								break;
							case 3:
								if(NewSE.ElementType == ElementTypes.EndOfLine && Current){
									Position = 4;
								}else{
									CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								}
								break;
							case 4:
								if(NewSE.ElementType == ElementTypes.Unknown || NewSE.ElementType == ElementTypes.OpenBracket){
									BaseExpression = new UnknownBlock(this, HelpfulName);
									CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
									// Here the slot's top becomes the nest returned by the first
									// element, and that returned nest is what is added to
									// Elements.
									BaseExpression = CurrentExpression;
								}else{
									BaseExpression = new BlockBase(this, engine, HelpfulName);
									CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
									BaseExpression = CurrentExpression;
								}
								AddBlock(BaseExpression);
								Position = 5;
								break;
							case 5:
								if(NewSE.ElementType == ElementTypes.Comma && Current){
									Position = 4;
								}else{
									CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								}
								break;
							case 6:
								BaseExpression = new BlockBase(this, engine, HelpfulName);
								CurrentExpression = BaseExpression.AddElement(NewSE, ErrorText);
								AddBlock(BaseExpression);
								Position = 7;
								break;
							case 7:
								CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);
								break;
						}
					}
					break;
			}
			return RetValue;
		}
		public override string ToString(int Indent)
		{
			string s;
			switch (BracketBlockType){
				case BracketBlockTypes.For:
					s = base.ToString(Indent);
					// A trailing comma is trimmed from the for-clause text.
					if(s.Length>0 && s[s.Length-1]==','){
						s = s.Substring(0, s.Length-1);
					}
					return ("(" + s + ")");
				case BracketBlockTypes.FunctionCall:
					// Arguments are joined with commas using each element's plain ToString,
					// without indentation.
					string t = "";
					for(int i = 0; i < this.Count; i++){
						t+=Element(i);
						if(i < this.Count-1){
							t+= ",";
						}
					}
					return ("(" + t + ")");
				default:
					return ("(" + base.ToString(Indent) + ")");
			}
		}
	}
}
