/*
 * Builds a while statement from its bracketed condition and its body, and prints it back as
 * source. AddBlock takes the condition bracket at Position 0 and a braced body at Position 1.
 * AddElement handles bodies: an open brace creates a braced body, and any other token starts an
 * unbraced body. Position 2 means the statement is complete. From then on, elements are forwarded
 * to the parent, and EndOfBlock hands control back.
 */
using System.Text;

using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
    public sealed class WhileBlock : BlockBase
    {
        public Block WhileTrue;
        public BracketBlock WhileBracket;

        public WhileBlock(Nest NewParent , string NewHelpfulName) : base( NewParent , NewParent.engine , NewHelpfulName )
        {
        }       
       
        public override void FixBrackets()
        {
            if (WhileTrue != null)
            {
                WhileTrue.FixBrackets();
            }
            if (WhileBracket != null)
            {
                WhileBracket.FixBrackets();
            }
            base.FixBrackets();
        }

        /// <summary>
        /// Position 0, and any value the cases below do not list, falls back to BlockBase, which is
        /// expected to build the condition bracket.
        /// </summary>
        public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
        {
            switch (Position)
            {
                default:
                    return base.AddElement(NewSE, ErrorText);
                case 1:
                    // An open brace creates the body and routes it through AddBlock, so the same
                    // Position 1 check and advance apply.
                    if(NewSE.ElementType == ElementTypes.OpenBlock)
                    {
                        return AddBlock(new Block(this, engine, HelpfulName));                        
                    }
                    else
                    {
                        // Line feeds between the condition and the body are skipped.
                        if (NewSE.ElementType == ElementTypes.LineFeed)
                        {
                            return this;
                        }

                        // Any other token starts a body created with the extra true argument,
                        // seeded with that token; later tokens go to whatever nest that call
                        // returns.
                        WhileTrue = new Block(this, true, engine, HelpfulName);                        
                        Position++;
                        return WhileTrue.AddElement(NewSE, ErrorText);
                    }
                case 2:
                    return Parent.AddElement(NewSE, ErrorText);

            }
        }

        public override Nest AddBlock(Nest NewNest)
        {
            switch (Position)
            {
                // The condition must arrive as a bracket; its type is forced to Normal before
                // Position moves to 1.
                case 0:
                    if (NewNest is BracketBlock)
                    {
                        WhileBracket = (BracketBlock)NewNest;
                        WhileBracket.BracketBlockType = BracketBlockTypes.Normal;
                        Position++;
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), engine));
                    }
                    break;
                case 1:
                    if (NewNest is Block)
                    {
                        WhileTrue = (Block)NewNest;
                        Position++;
                    }
                    else
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound") , engine ));
                    }
                    break;
            }            
            // The new nest is returned, so the parser continues inside the condition or body. From
            // Position 2 on, the nest is returned without being stored.
            return NewNest;
        }
        /// <summary>
        /// Control leaves this block only once the body is in place; before that, ending a nested
        /// block keeps the while current.
        /// </summary>
        public override Nest EndOfBlock()
        {
            if (Position == 2)
            { 
                return Parent;
            }
            return this;
        }

        public override string ToString(int Indent)
        {
            string str = null;
            string Indented = null;
            for (int i = 0; i < Indent; i++)
                Indented += "\t";

            // The body is printed at the same Indent as the while line. The bracket's own text
            // supplies the parentheses.
            str = Indented + "while" + WhileBracket + "{\r\n";            
            str += WhileTrue.ToString(Indent) + Indented + "}\r\n";            
            return str;
        }
    }
}
