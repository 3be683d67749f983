/*
 * Parses a statement whose kind is not known from its first token and prints it back as source
 * text. Elements arrive one at a time through AddElement, and a Position counter routes each one.
 * Position 0 puts the first element into LeftHandSide. Position 1 keeps adding to it until an
 * assignment operator or a colon appears. The operator moves parsing to Value; the colon turns the
 * statement into a label. UnknownType records which of these applies, and ToString uses it to
 * choose the terminator.
 */
using System.Text;

using DalraNia.Scripting;
using DalraNia.Scripting.Objects.Errors;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Blocks;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
    public sealed class UnknownBlock : BlockBase
    {
        /// <summary>
        /// Holds every token before the assignment operator or colon; for a plain expression
        /// statement it holds the whole statement.
        /// </summary>
        public Nest LeftHandSide;
        public ScriptElement SetVariable;
        public Nest Value;
        /// <summary>
        /// The next two fields track the nest that receives the next element, because AddElement
        /// can return a deeper nest. Storing that result lets later tokens reach it. They start at
        /// Value and LeftHandSide.
        /// </summary>
        private Nest CurrentExpression;
        private Nest CurrentLeftHandSide;

        public UnknownBlock(Nest NewParent , string NewHelpfulName) : base(NewParent , NewParent.engine , NewHelpfulName)
        {
            Value = new BlockBase(this , engine , NewHelpfulName);
            CurrentExpression = Value;

            LeftHandSide = new BlockBase(this , engine , NewHelpfulName);
            CurrentLeftHandSide = LeftHandSide;
        }
        /// <summary>
        /// Stays Expression unless Position 1 meets an assignment operator or a colon.
        /// </summary>
        public UnknownBlockTypes UnknownType = UnknownBlockTypes.Expression;
        public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
        {
            // The statement terminator closes this block at any Position; control goes back
            // through the parent's EndOfBlock.
            if (NewSE.ElementType == ElementTypes.EndOfLine)
            {
                return Parent.EndOfBlock();
            }
            else if (NewSE.ElementType == ElementTypes.LineFeed)
            {
                // A line feed before the terminator is reported as a missing semicolon, but this
                // block stays current so parsing can go on.
                ErrorText.Append((string)new LangText("~ErrorSemiColonNotFound"));
                return this;
            }
            else
            {
                switch (Position)
                {
                    // Only the first element advances from 0 to 1; the elements after it are
                    // handled at Position 1.
                    case 0:
                        CurrentLeftHandSide = CurrentLeftHandSide.AddElement(NewSE, ErrorText);                        
                        Position++;
                        break;
                    // Position stays 1 for any other token, so the operator or colon may follow
                    // any number of left-hand tokens.
                    case 1:
                        switch (NewSE.ElementType)
                        {
                            case ElementTypes.SetVariable:
                                SetVariable = NewSE;
                                Position++;
                                UnknownType = UnknownBlockTypes.SetVariable;
                                break;
                            case ElementTypes.Colon:                                
                                Position++;
                                UnknownType = UnknownBlockTypes.Label;
                                Tools.WriteLine("Found Label:");

                                // A label needs exactly one left-hand element that passes the name
                                // test; "start:" gives Label "start", while two tokens before the
                                // colon throw.
                                if (LeftHandSide.Count != 1)
                                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel") , engine));
                                if(!Evaluate.TestName(LeftHandSide.Element(0)))
                                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadLabel") , engine));
                                Label = ((ScriptElement)LeftHandSide.Element(0)).Value;
                                // A label ends at its colon and needs no terminator, so the parent
                                // takes over at once.
                                return Parent.EndOfBlock();
                            default:
                                CurrentLeftHandSide = CurrentLeftHandSide.AddElement(NewSE, ErrorText);
                                break;
                        }
                        break;
                    // After the assignment operator, every element up to the terminator builds the
                    // right-hand expression.
                    case 2:
                        CurrentExpression = CurrentExpression.AddElement(NewSE, ErrorText);               
                        break;
                }
            }
            return this;
        }
        public override void FixBrackets()
        {
            if (LeftHandSide!=null)
            {
                LeftHandSide.FixBrackets();
            }

            if (Value != null)
            {
                Value.FixBrackets();
            }
        }
        public override string ToString(int Indent)
        {
            string Result = null;

            // Inside the bracket of a for statement the text is inline: no indent and no line
            // break. Expression parts are joined with ",".
            if (Parent is BracketBlock && Parent.Parent is ForBlock)
            {
                switch (UnknownType)
                {
                    case UnknownBlockTypes.Expression:
                        Result = LeftHandSide + ",";
                        break;
                    case UnknownBlockTypes.Label:
                        Result = LeftHandSide + ":";
                        break;
                    case UnknownBlockTypes.SetVariable:
                        Result = LeftHandSide + SetVariable + Value + ";";                        
                        break;
                }
                return Result;
            }

            // One tab per level, so Indent 2 gives "\t\t". Indent 0 leaves null, which string
            // concatenation treats as empty.
            string IndentString = null;
            for (int i = 0; i < Indent; i++)
                IndentString += "\t";

            switch (UnknownType)
            {
                case UnknownBlockTypes.Expression:
                    Result = IndentString + LeftHandSide + ";\r\n";
                    break;
                case UnknownBlockTypes.Label:                    
                    Result = IndentString + LeftHandSide + ":\r\n";               
                    break;
                case UnknownBlockTypes.SetVariable:
                    Result = IndentString + LeftHandSide + SetVariable + Value + ";\r\n";
                    break;
            }
            return Result;
        }
    }
}
