/*
 * Builds a with statement from a bracketed expression and a body, and prints it back as source.
 * Parsing follows the same Position steps as the while block. At Position 0 AddBlock accepts only
 * a bracket. At Position 1 it accepts a braced body, or AddElement starts an unbraced body from
 * the first token that is not a line feed. At Position 2 further elements pass to the parent.
 */
using System.Text;

using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex;
using ZalneMex.Languages;

namespace DalraNia.Scripting.Blocks
{
    public sealed class WithBlock : BlockBase
    {
        /// <summary>
        /// Despite the names, these two fields hold the body and the bracketed expression of a with
        /// statement.
        /// </summary>
        public Block WhileTrue;
        public BracketBlock WhileBracket;

        public WithBlock(Nest NewParent , string NewHelpfulName) : base( NewParent , NewParent.engine , NewHelpfulName )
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

        public override Nest AddElement(ScriptElement NewSE, StringBuilder ErrorText)
        {
            switch (Position)
            {
                // Every Position the cases below do not list, Position 0 included, uses
                // BlockBase's handling.
                default:
                    return base.AddElement(NewSE, ErrorText);
                case 1:
                    // A brace gives a braced body through AddBlock, which also advances Position.
                    if(NewSE.ElementType == ElementTypes.OpenBlock)
                    {
                        return AddBlock(new Block(this, engine, HelpfulName));                        
                    }
                    else
                    {
                        // Line feeds before the body do not count as the body.
                        if (NewSE.ElementType == ElementTypes.LineFeed)
                        {
                            return this;
                        }

                        // Any other first token starts a body built with the extra true argument,
                        // which receives that token.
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
                // Anything but a bracket here throws; the bracket's type is set to Normal.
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
            // The caller continues inside the nest it just added.
            return NewNest;
        }
        /// <summary>
        /// Stays current until the body exists, so nested blocks ending early do not close the
        /// statement.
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

            // The output is the keyword, the bracket text and a braced body at the caller's
            // Indent.
            str = Indented + "with" + WhileBracket + "{\r\n";            
            str += WhileTrue.ToString(Indent) + Indented + "}\r\n";            
            return str;
        }
    }
}
