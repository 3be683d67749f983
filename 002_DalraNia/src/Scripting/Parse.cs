/*
 * Turns script source text into elements added to a tree of Nest blocks, reading one character at
 * a time. Script runs a state machine over the text, building words, numbers, operator runs and
 * string literals in one token buffer. Each finished element goes to AddElement, which passes it
 * to the current nest and then follows the nest that comes back. Spellings are looked up in a
 * static keyword table, and any unlisted text becomes an Unknown element carrying that text.
 * Errors are gathered as text rather than thrown, and the method returns them prefixed with a
 * readable name, or null on success.
 */
using System;
using System.Collections;
using System.Text;
using ZalneMex;
using ZalneMex.Languages;
using DalraNia.Scripting.Blocks;

namespace DalraNia.Scripting
{
    /// <summary>
    /// The base class that parses strings into Base classes.
    /// As well it interfaces in to run the functions in the base class.
    /// </summary>
    public sealed class Parse
    {
        /// <summary>
        /// Scanner states naming the kind of token the current character continues. Word, Number,
        /// Unknown and Quote gather into the token buffer, while the two comment states discard
        /// input.
        /// </summary>
        public enum InCode
        {
            None,
            Word,
            Number,
            Quote,
            Unknown,
            Comment,
            MultiComment,
        }
        /// <summary>
        /// Built once by the static initializer and shared by every call. It maps each keyword,
        /// operator and symbol spelling to its element.
        /// </summary>
        static Hashtable Keywords = GetKeywords();


        /// <summary>
        /// Private so that no instance is created; every member is static.
        /// </summary>
        private Parse() { }



        /// <summary>
        /// Takes a string and parses it as script. returns a error message if it failes or null if successful. Does not run the code just sets it up
        /// </summary>
        /// <param name="Root">The base block</param>
        /// <param name="ExpressionText">The string to parse</param>
        /// <param name="BreakOnParse">If true breaks the debugger on a parse. Usefull to set false when loading from files</param>
        /// <param name="HelpfulName">A helpfull name for a user used in the Error message</param>
        /// <returns>null if the was no error. Error message if failure</returns>
        public static string Script(Block Root, string ExpressionText, bool BreakOnParse, string HelpfulName)
        {
            if (!String.IsNullOrEmpty(ExpressionText))
            {
                ExpressionText += "\r";  // End of file mark. very important to get the last line to parse correctly if it is not a command.
            }

            InCode Scanning = InCode.None;
            StringBuilder Token = new StringBuilder(); // for building up a word or number string
            Nest CurrentNest = Root;
            StringBuilder Error = new StringBuilder();
            // Ch lives outside the loop so the catch block can name the character that was being
            // read when the failure happened.
            char Ch = ' ';
            // NextIsEscaped marks that the previous literal character was a backslash.
            // IsDoubleQuote records which quote opened the literal, because only the same kind
            // closes it.
            bool NextIsEscaped = false;
            bool IsDoubleQuote = false;
            try
            {
                // Steps that re-read a character decrement Index so the loop's increment returns
                // to it, and the block-comment end advances Index itself.
                for (int Index = 0; Index < ExpressionText.Length; Index++)
                {
                    Ch = ExpressionText[Index];
                    switch (Scanning)
                    {
                        case InCode.None:
                            // A '.' joins a word only when a token is already in progress. A lone
                            // '.' falls to the number branch below, so ".5" scans as a number.
                            if (Char.IsLetter(Ch) || Ch == '_' || (Ch == '.' && Token.Length > 0))
                            {
                                Token.Append(Ch);
                                Scanning = InCode.Word;
                            }
                            else if (Char.IsNumber(Ch) || (Ch == '.' && Token.Length == 0))
                            {
                                // When the character comes right after ')' or ']', a Dot element
                                // is emitted instead and the character itself is not kept. In
                                // "a().b" the '.' becomes the Dot, and "b" then starts a word.
                                if (Index > 0)
                                {
                                    char PrevCh = ExpressionText[Index - 1];
                                    if (PrevCh == ')' || PrevCh == ']')
                                    {
                                        AddElement(ref CurrentNest, GetElement("."), Error);

                                        Token.Length = 0;
                                        Scanning = InCode.None;
                                        continue;
                                    }
                                    // After a string literal the dot starts a member path such as ".length".
                                    if ((PrevCh == '\'' || PrevCh == '"') && Ch == '.')
                                    {
                                        Token.Append(Ch);
                                        Scanning = InCode.Word;
                                        continue;
                                    }
                                }
                                Token.Append(Ch);
                                Scanning = InCode.Number;
                            }
                            else if (Ch == '/')
                            {
                                // The character after '/' decides its meaning and is not consumed
                                // here, so it is read next in the new state. A comment state
                                // ignores it, and the Unknown state adds '=' to make "/=". A '/'
                                // followed by anything else, or last in the text, becomes the
                                // Divide element.
                                if (ExpressionText.Length > Index + 1)
                                {
                                    if (ExpressionText[Index + 1] == '/')
                                    {
                                        Scanning = InCode.Comment;

                                        // single line comment
                                    }
                                    else if (ExpressionText[Index + 1] == '*')
                                    {
                                        Scanning = InCode.MultiComment;
                                        //multiline comment
                                    }
                                    else if (ExpressionText[Index + 1] == '=')
                                    {
                                        Token.Append(Ch);
                                        Scanning = InCode.Unknown;
                                    }
                                    else
                                    {
                                        AddElement(ref CurrentNest, (ScriptElement)Keywords[Ch.ToString()], Error);
                                    }
                                }
                                else
                                {
                                    AddElement(ref CurrentNest, (ScriptElement)Keywords[Ch.ToString()], Error);
                                }
                            }
                            else if (Keywords.ContainsKey(Ch.ToString()) && ((ScriptElement)Keywords[Ch.ToString()]).Single)
                            {
                                AddElement(ref CurrentNest, (ScriptElement)Keywords[Ch.ToString()], Error);
                            }
                            else if (Ch == '"')
                            {
                                IsDoubleQuote = true;
                                Scanning = InCode.Quote;
                            }
                            else if (Ch == '\'')
                            {
                                IsDoubleQuote = false;
                                Scanning = InCode.Quote;
                            }
                            else if (Ch == (char)19)
                            {
                                // do nothing. Linefeed removed after detection over characters in TextEditor
                            }
                            else
                            {
                                // Any other character starts an operator run in the Unknown state,
                                // where following operator characters gather, as in "<<=".
                                Token.Append(Ch);
                                Scanning = InCode.Unknown;
                            }
                            break;
                        case InCode.Word:
                            // Letters, digits, '_' and '.' extend the word, so a dotted path such
                            // as "a.b.c" is one token. When it ends, GetElement turns a listed
                            // word such as "if" into its keyword element and any other word into
                            // an Unknown element.
                            if (Char.IsLetterOrDigit(Ch) || Ch == '_' || Ch == '.')
                            {
                                Token.Append(Ch);
                            }
                            else
                            {
                                // GetElement(StringBuilder) also clears Token, so no separate reset
                                // is needed here. Index-- lets None handle the terminating
                                // character.
                                AddElement(ref CurrentNest, GetElement(Token), Error);

                                Index--;
                                Scanning = InCode.None;
                            }
                            break;
                        case InCode.Number:
                            // Digits and '.' extend the number, and any other character ends it.
                            // For example, "2px" gives the Number "2" and then the word "px".
                            if (Char.IsDigit(Ch) || Ch == '.')
                            {
                                Token.Append(Ch);
                            }
                            else
                            {
                                AddElement(ref CurrentNest, new ScriptElement(ElementTypes.Number, Token.ToString()), Error);

                                Token.Length = 0;
                                Index--;
                                Scanning = InCode.None;
                            }
                            break;
                        case InCode.Unknown:
                            // An operator run ends when a letter, digit, '.', '_' or quote
                            // arrives, and that character is then read again in None.
                            if (Char.IsLetterOrDigit(Ch) || Ch == '.' || Ch == '_' || Ch == '"' || Ch == '\'')
                            {
                                // The run "=!" is split into "=" then "!", so "a=!b" gives an
                                // assignment followed by a logical not.
                                if (Token.Length == 2 && Token.ToString() == "=!")
                                {
                                    AddElement(ref CurrentNest, GetElement("="), Error);
                                    AddElement(ref CurrentNest, GetElement("!"), Error);
                                }
                                else
                                {
                                    // A trailing '-' is split off and emitted on its own after the
                                    // rest, so "=-" in "a=-1" gives "=" then "-". The
                                    // two-character check keeps a lone "-" whole.
                                    if (Token.Length > 1 && Token[Token.Length - 1] == '-')
                                    {
                                        Token.Length -= 1;
                                        AddElement(ref CurrentNest, GetElement(Token), Error);
                                        Token.Length = 0;
                                        Token.Append('-');
                                    }

                                    AddElement(ref CurrentNest, GetElement(Token), Error);
                                }
                                Token.Length = 0;
                                Index--;
                                Scanning = InCode.None;
                            }
                            else if (Keywords.ContainsKey(Ch.ToString()) && ((ScriptElement)Keywords[Ch.ToString()]).Single)
                            {
                                AddElement(ref CurrentNest, GetElement(Token), Error);

                                Token.Length = 0;
                                AddElement(ref CurrentNest, (ScriptElement)Keywords[Ch.ToString()], Error);

                                Scanning = InCode.None;
                            }
                            else
                            {
                                // Other characters extend the run. A run that is not in the table
                                // still becomes an Unknown element with its text.
                                Token.Append(Ch);
                            }
                            break;
                        case InCode.Quote:
                            // An escaped character that is not listed below is kept as itself, so
                            // "\q" yields "q".
                            if (NextIsEscaped)
                            {
                                switch (Ch)
                                {
                                    case'b':
                                        Token.Append('\b');
                                        break;
                                    case 't':
                                        Token.Append('\t');
                                        break;
                                    case 'n':
                                        Token.Append('\n');
                                        break;
                                    case 'v':
                                        Token.Append('\v');
                                        break;
                                    case 'f':
                                        Token.Append('\f');
                                        break;
                                    case 'r':
                                        Token.Append('\r');
                                        break;
                                    case '"':
                                        Token.Append('"');
                                        break;
                                    case '\'':
                                        Token.Append('\'');
                                        break;
                                    case '\\':
                                        Token.Append('\\');
                                        break;
                                    case 'u':
                                        if (ExpressionText.Length > Index + 4)
                                        {
                                            Token.Append(GetUnicode(ExpressionText.Substring(Index + 1, 4)));
                                            Index += 4;
                                        }
                                        break;
                                    default:
                                        Token.Append(Ch);
                                        break;
                                }
                                NextIsEscaped = false;
                            }
                            else
                            {
                                // Only the quote kind that opened the literal closes it, so the
                                // other kind stays as text, as in "it's". The finished literal
                                // becomes a String element.
                                if (IsDoubleQuote && Ch == '"' || !IsDoubleQuote && Ch == '\'')
                                {
                                    AddElement(ref CurrentNest, new ScriptElement(ElementTypes.String, Token.ToString()), Error);

                                    Token.Length = 0;
                                    Scanning = InCode.None;
                                }
                                else if (Ch == '\\')
                                {
                                    NextIsEscaped = true;
                                }
                                else
                                {
                                    Token.Append(Ch);
                                }
                            }
                            break;
                        case InCode.Comment:
                            // A line comment ends on the line-feed character, which is handed
                            // back to None so a LineFeed element is emitted for that line.
                            if (Ch == '\r' || Ch == '\n')
                            {
                                Index--;
                                Scanning = InCode.None;
                            }
                            break;
                        case InCode.MultiComment:
                            if (Ch == '*' && Index + 1 < ExpressionText.Length && ExpressionText[Index + 1] == '/')
                            {
                                Index++;
                                Scanning = InCode.None;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception)
            {
                if (Error.Length == 0)
                {
                    string Val = Token.ToString();
                    if (Val.Length == 0)
                    {
                        Error.Append(new LangText("~ErrorUnexpected," + Ch));
                    }
                    else
                    {
                        Error.Append(new LangText("~ErrorUnexpected," + Token));
                    }
                }
            }

            if (Error.Length == 0 && (Scanning == InCode.Quote || Scanning == InCode.MultiComment))
            {
                Error.Append(new LangText("~ErrorUnexpected," + (Scanning == InCode.Quote ? (IsDoubleQuote ? "\"" : "'") : "/*")));
            }

            // With no scan errors, the bracket structure is checked. After FixBrackets, scanning
            // must have ended in Root itself or in a direct child of Root that reports CanEnd; any
            // other nest means a bracket was left open.
            if (Error.Length == 0)
            {
                Root.FixBrackets();
                if (Root != CurrentNest)
                {
                    if (CurrentNest.Parent!=Root || !CurrentNest.CanEnd)
                    {
                        Error.Append(new LangText("~ErrorBracketNotFound"));
                    }
                }
            }

            // The returned message is the readable name passed through Lang.Parse, then " : ",
            // then the collected errors. Empty text adds no elements and leaves CurrentNest at
            // Root.
            if (Error.Length > 0)
            {
                return Lang.Parse(HelpfulName) + " : " + Error.ToString();
            }
            return null;
        }

        /// <summary>
        /// Static, so it is shared by all calls and keeps its value from one Script call to the
        /// next. AddElement uses it so that two LineFeed elements in a row become one.
        /// </summary>
        static ScriptElement LastElement;


        /// <summary>
        /// Hands one element to the current nest. Empty elements are dropped, and a LineFeed right
        /// after a LineFeed is skipped. B is replaced by the nest that Nest.AddElement returns, so
        /// that nest receives the elements that follow. With no current nest, the element is
        /// reported as unexpected.
        /// </summary>
        private static void AddElement(ref Nest B, ScriptElement E, StringBuilder ErrorText)
        {
            if (E.ElementType != ElementTypes.Empty)
            {
                if (E.ElementType != ElementTypes.LineFeed || LastElement.ElementType != ElementTypes.LineFeed)
                {
                    if (B == null)
                    {
                        ErrorText.Append(new LangText("~ErrorUnexpected," + E));
                    }
                    else
                    {
                        try
                        {
                            B = B.AddElement(E, ErrorText);
                            // LastElement changes only after the nest accepts the element.
                            LastElement = E;
                        }
                        catch (Exception ex)
                        {
                            // The message is recorded before rethrowing, so the catch in Script
                            // sees a non-empty error and adds no message of its own.
                            ErrorText.Append(ex.Message);
                            throw (ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Escapes a string for a double-quoted script literal, the reverse of the Quote state's
        /// escapes. '"', backslash and the control characters b, t, n, v, f and r become backslash
        /// forms, so a"b becomes a\"b. A single quote is left unescaped, and each continue skips
        /// the plain append.
        /// </summary>
        public static string Encode(string Value)
        {
            StringBuilder Build = new StringBuilder();
            for (int Pos=0; Pos<Value.Length; Pos++) {
                char Text = Value[Pos];

                switch(Text){
                    case'"':
                        Build.Append("\\\"");
                        continue;
                    case'\b':
                        Build.Append("\\b");
                        continue;
                    case'\t':
                        Build.Append("\\t");
                        continue;
                    case'\n':
                        Build.Append("\\n");
                        continue;
                    case'\v':
                        Build.Append("\\v");
                        continue;
                    case'\f':
                        Build.Append("\\f");
                        continue;
                    case'\r':
                        Build.Append("\\r");
                        continue;
                    case'\\':
                        Build.Append("\\\\");
                        continue;
                }
                Build.Append(Value[Pos]);
            }
            
            return Build.ToString();
        }

        /// <summary>
        /// Reads the hex digits from the last one back, with place values 1, 16, 256 and 4096, so
        /// "00ff" gives 15 + 15 × 16 = 255. A character that is not a hex digit counts as 0.
        /// </summary>
        private static char GetUnicode(string Text)
        {
            int Val = 0;
            int Scale = 1;
            for (int Pos = 0; Pos < Text.Length; Pos++)
            {
                int Ch = Text[Text.Length - Pos - 1];
                int Num = 0;

                if (Ch >= '0' && Ch <= '9')
                {
                    Num = Ch - '0';
                }
                if (Ch >= 'A' && Ch <= 'F')
                {
                    Num = Ch - 'A' + 10;
                }
                if (Ch >= 'a' && Ch <= 'f')
                {
                    Num = Ch - 'a' + 10;
                }
                Val = Val + Scale * Num;
                Scale = Scale * 16;
            }
            return (char)Val;
        }

        /// <summary>
        /// Maps a spelling to its keyword element, or wraps any other text in an Unknown element.
        /// </summary>
        private static ScriptElement GetElement(string V)
        {
            if (Keywords.ContainsKey(V))
            {
                return (ScriptElement)Keywords[V];
            }
            else
            {
                return new ScriptElement(ElementTypes.Unknown, V);
            }
        }

        /// <summary>
        /// Same lookup as the string overload, but it empties the builder before returning, so
        /// callers can start the next token without resetting it.
        /// </summary>
        private static ScriptElement GetElement(StringBuilder Value)
        {
            string Val = Value.ToString();
            Value.Length = 0;
            if (Keywords.ContainsKey(Val))
            {
                return (ScriptElement)Keywords[Val];
            }
            else
            {
                return new ScriptElement(ElementTypes.Unknown, Val);
            }
        }

        /// <summary>
        /// Symbol spellings are looked up one character at a time or after an operator run ends,
        /// and word spellings after a word ends. Multi-character operators such as "&gt;&gt;&gt;="
        /// are reached only through the Unknown state's gathering. "\r" and "\n" both map to
        /// LineFeed, " " and "\t" both map to Empty, and "true" and "false" become Boolean elements
        /// carrying their text.
        /// </summary>
        private static Hashtable GetKeywords()
        {
            Hashtable Out = new Hashtable();
            Out.Add(" ",new ScriptElement(ElementTypes.Empty,true));
            Out.Add("\r",new ScriptElement(ElementTypes.LineFeed,true));
            Out.Add("\n",new ScriptElement(ElementTypes.LineFeed,true));
            Out.Add("\t",new ScriptElement(ElementTypes.Empty,true));
            Out.Add("{",new ScriptElement(ElementTypes.OpenBlock,true));
            Out.Add("}",new ScriptElement(ElementTypes.CloseBlock,true));
            Out.Add("(",new ScriptElement(ElementTypes.OpenBracket,true));
            Out.Add(")",new ScriptElement(ElementTypes.CloseBracket,true));
            Out.Add("[",new ScriptElement(ElementTypes.OpenArray,true));
            Out.Add("]",new ScriptElement(ElementTypes.CloseArray,true));
            Out.Add("=",new ScriptElement(ElementTypes.SetVariable,"="));
            Out.Add("+=",new ScriptElement(ElementTypes.SetVariable,"+="));
            Out.Add("-=",new ScriptElement(ElementTypes.SetVariable,"-="));
            Out.Add("*=",new ScriptElement(ElementTypes.SetVariable,"*="));
            Out.Add("%=",new ScriptElement(ElementTypes.SetVariable,"%="));
            Out.Add("<<=",new ScriptElement(ElementTypes.SetVariable,"<<="));
            Out.Add(">>=",new ScriptElement(ElementTypes.SetVariable,">>="));
            Out.Add(">>>=",new ScriptElement(ElementTypes.SetVariable,">>>="));
            Out.Add("&=",new ScriptElement(ElementTypes.SetVariable,"&="));
            Out.Add("|=",new ScriptElement(ElementTypes.SetVariable,"|="));
            Out.Add("^=",new ScriptElement(ElementTypes.SetVariable,"^="));
            Out.Add("/=",new ScriptElement(ElementTypes.SetVariable,"/="));
            Out.Add(";",new ScriptElement(ElementTypes.EndOfLine,true));
            Out.Add(",",new ScriptElement(ElementTypes.Comma, true));
            Out.Add("+",new ScriptElement(ElementTypes.Plus));
            Out.Add("-",new ScriptElement(ElementTypes.Minus));
            Out.Add("*",new ScriptElement(ElementTypes.Times));
            Out.Add("/",new ScriptElement(ElementTypes.Divide));
            Out.Add(":", new ScriptElement(ElementTypes.Colon, true));
            Out.Add("switch", new ScriptElement(ElementTypes.Switch));
            Out.Add("default", new ScriptElement(ElementTypes.DefaultCase));
            Out.Add("break", new ScriptElement(ElementTypes.Break));
            Out.Add("return", new ScriptElement (ElementTypes.Return));
            Out.Add("function", new ScriptElement(ElementTypes.Function));
            Out.Add("==", new ScriptElement(ElementTypes.CompareEquals));
            Out.Add("if", new ScriptElement(ElementTypes.If));
            Out.Add("&", new ScriptElement(ElementTypes.CompareBitwiseAnd));
            Out.Add("?", new ScriptElement(ElementTypes.Conditional, true)); // Ternary operator
            Out.Add("var", new ScriptElement(ElementTypes.Variable));
            Out.Add("<", new ScriptElement(ElementTypes.CompareLessThan));
            Out.Add(">", new ScriptElement(ElementTypes.CompareMoreThan));
            Out.Add("else", new ScriptElement(ElementTypes.Else));
            Out.Add("!=", new ScriptElement(ElementTypes.CompareNotEquals));
            Out.Add("<=", new ScriptElement(ElementTypes.CompareLessThanEquals));
            Out.Add(">=", new ScriptElement(ElementTypes.CompareMoreThanEquals));
            Out.Add("!", new ScriptElement(ElementTypes.LogicalNot));
            Out.Add("for", new ScriptElement(ElementTypes.For));
            Out.Add("new", new ScriptElement(ElementTypes.New));
            Out.Add("|", new ScriptElement(ElementTypes.CompareBitwiseOr));
            Out.Add(".", new ScriptElement(ElementTypes.Dot,true));
            Out.Add("with", new ScriptElement(ElementTypes.With));
            Out.Add("%", new ScriptElement(ElementTypes.Modulus));
            Out.Add("&&", new ScriptElement(ElementTypes.CompareLogicalAnd));
            Out.Add("||", new ScriptElement(ElementTypes.CompareLogicalOr));
            Out.Add("~", new ScriptElement(ElementTypes.Not,true));
            Out.Add("^", new ScriptElement(ElementTypes.Xor));
            Out.Add("<<", new ScriptElement(ElementTypes.LeftShift));
            Out.Add(">>", new ScriptElement(ElementTypes.RightShift));
            Out.Add(">>>", new ScriptElement(ElementTypes.RightShiftUnsigned));
            Out.Add("typeof", new ScriptElement(ElementTypes.TypeOf));
            Out.Add("delete", new ScriptElement(ElementTypes.Delete));
            Out.Add("void", new ScriptElement(ElementTypes.Void));
            Out.Add("--", new ScriptElement(ElementTypes.Decrement));
            Out.Add("++", new ScriptElement(ElementTypes.Increment));
            Out.Add("===", new ScriptElement(ElementTypes.Identity)); // strict equality
            Out.Add("!==", new ScriptElement(ElementTypes.NonIdentity)); // strict not-equal
            Out.Add("continue", new ScriptElement(ElementTypes.Continue)); // for continue to next loop
            Out.Add("do", new ScriptElement(ElementTypes.Do));
            Out.Add("while", new ScriptElement(ElementTypes.While)); // while statement
            Out.Add("in", new ScriptElement(ElementTypes.In)); // used to find in for loop
            Out.Add("throw", new ScriptElement(ElementTypes.Throw)); // throw a error statement
          
            Out.Add("undefined", new ScriptElement(ElementTypes.Undefined)); // undefined type
            Out.Add("try", new ScriptElement(ElementTypes.Try)); // try run a statement
            Out.Add("catch", new ScriptElement(ElementTypes.Catch)); // run this statement if catch error
            Out.Add("finally", new ScriptElement(ElementTypes.Finally)); // run this statement no matter what
            Out.Add("case", new ScriptElement(ElementTypes.Case)); // case of a switch

            Out.Add("true", new ScriptElement(ElementTypes.Boolean, "true"));
            Out.Add("false", new ScriptElement(ElementTypes.Boolean, "false"));

            return Out;
        }
    }
}
