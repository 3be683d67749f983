/*
 * Parses a var declaration, records the variable in the enclosing block, and prints it back as
 * source. AddElement walks Position from 0 to 3. It reads the name, then an optional "=", then the
 * first and following initializer elements. Commas start a sibling declaration under the same
 * parent, and the terminator closes the statement. AddBlock sends nested blocks into the
 * initializer once the "=" has been read. ToString prints inline or as an indented line, depending
 * on whether the declaration sits in a for bracket.
 */
using System.Text;

using DalraNia.Scripting;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
    public sealed class VariableDeclaration : BlockBase
    {
        /// <summary>
        /// Set from the single name token at Position 0.
        /// </summary>
        public string VariableName;
        /// <summary>
        /// Receives the initializer expression. CurrentExpression follows whatever nest the last
        /// AddElement or AddBlock returned, starting here.
        /// </summary>
        public Nest InitialValue;
        private Nest CurrentExpression;
        public VariableDeclaration(Nest NewParent , string NewHelpfulName) : base(NewParent , NewParent.engine , NewHelpfulName)
        {
            InitialValue = new BlockBase(this , NewParent.engine  , NewHelpfulName);
            CurrentExpression = InitialValue;
        }
        public override void FixBrackets()
        {
            if (InitialValue != null)
            {
                InitialValue.FixBrackets();
            }
        }

        public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
        {
            Nest Result = this;
            // A comma splits the declaration only when no deeper nest is open. "var a = 1, b;"
            // yields two declarations under the same parent, and later tokens go to the new one. A
            // comma inside an open nested expression is passed on instead.
            if(NewSE.ElementType == ElementTypes.Comma && CurrentExpression == InitialValue )
            {
                VariableDeclaration NewDeclaration = new VariableDeclaration(Parent , HelpfulName);
                Parent.AddBlock(NewDeclaration);
                return NewDeclaration;
            }
            else if (NewSE.ElementType == ElementTypes.EndOfLine)
            {
                // Reaching the terminator while a non-for bracket is still current means a bracket
                // was left open; this is reported without stopping.
                if(CurrentExpression is BracketBlock && ((BracketBlock )CurrentExpression ).BracketBlockType !=  BracketBlockTypes.For)
                {
                    ErrorText.Append((string)new LangText("~ErrorUnexpectedInBracket,;"));
                }
       
                // Only "var x;" (Position 1) and "var x = something;" (Position 3) are complete;
                // "var;" or "var x =;" throws.
                if(Position!=1 && Position!=3)
                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadVariable") , engine));
                return Parent.EndOfBlock();
            }
            else if (NewSE.ElementType == ElementTypes.LineFeed)
            {
                ErrorText.Append((string)new LangText("~ErrorSemiColonNotFound"));
                return this;
            }

            switch (Position)
            {
                // The name is registered with the undefined value as soon as it is read, before
                // any initializer is parsed.
                case 0:
                    if (ElementTypes.Unknown == NewSE.ElementType)
                    {
                        VariableName = NewSE.Value;
                        ParentBlock.AddVariable(VariableName , engine.global.undefined);
                        Position++;
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadVariable") , engine));
                    }
                    break;
                // Here only "=" advances. A bracket right after the name throws. Any other token
                // leaves Position at 1.
                case 1:
                    if (NewSE.ElementType == ElementTypes.SetVariable)
                    {
                        Position++;
                    }
                    else
                    {
                        if(NewSE.ElementType ==  ElementTypes.OpenBracket)
                        {
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorUnexpected,(") , engine));
                        }

                        if(NewSE.ElementType == ElementTypes.CloseBracket)
                        {
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorUnexpected,)") , engine));
                        }
                    }
                    break;
                // The first initializer element moves to Position 3; later ones are added there
                // without changing Position.
                case 2:
                    CurrentExpression = CurrentExpression.AddElement(NewSE , ErrorText);                                       
                    Position++;
                    break;
                case 3:
                    CurrentExpression = CurrentExpression.AddElement(NewSE , ErrorText);
                    break;

            }            
            return Result;
        }
        /// <summary>
        /// A block arriving at Position 2 is added and advances to 3; later blocks are passed on at 3,
        /// so one call enters only one branch.
        /// </summary>
        public override Nest AddBlock(Nest NewBlock)
        {
            // At Positions 0 and 1 a nested block is not stored; the declaration returns itself
            // either way.
            if(Position ==2)
            {
                CurrentExpression = CurrentExpression.AddBlock(NewBlock);
                Position++;
            }
            else if(Position == 3)
            {
                CurrentExpression = CurrentExpression.AddBlock(NewBlock);
            }

            return this;
        }
        public override string ToString()
        {
            return ToString(0);
        }
        public override string ToString(int Indent)
        {
            string Value = InitialValue.ToString();
                        
            // "&&" binds tighter than "||". Inline form is used when the parent is a for bracket,
            // or when the grandparent is a bracket whose own parent is a for block.
            if (Parent is BracketBlock && Parent.Parent is ForBlock || Parent.Parent is BracketBlock && Parent.Parent.Parent is ForBlock)
            {
                if(Value==null)
                return "var " + VariableName;
            
                return "var " + VariableName + "=" + Value;
            }

            // Outside a for bracket the declaration is a full line, with tab indentation, ";" and
            // CRLF.
            string IndentString = null;
            for (int i = 0; i < Indent; i++) IndentString += "\t";
            if (Value == null)
                return IndentString + "var " + VariableName + ";\r\n";
            return IndentString + "var " + VariableName + "=" + Value + ";\r\n";
        }
   
    }
}
