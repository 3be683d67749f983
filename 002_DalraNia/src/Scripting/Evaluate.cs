namespace DalraNia.Scripting
{
    using System;
    using System.Collections;
    using System.Data;
    using DalraNia.Scripting.Blocks;
    using DalraNia.Scripting.Objects;
    using DalraNia.Scripting.Objects.Errors;
    using ZalneMex;
    using ZalneMex.Languages;

    /// <summary>
    /// Evalulate parses the Scripts syntax tree and performs the instruction
    /// that are set in the syntactic tree.  The Nest class contains a "tree"
    /// of instructions which are carried out by Evalulate.
    /// </summary>
    public sealed class Evaluate
    {
        //Block Strings used to identify the syntax tree types
        private const String VariableDeclaration = "VariableDeclaration";
        private const String UnknownBlock = "UnknownBlock";
        private const String IfElseBlock = "IfElseBlock";
        private const String WhileBlock = "WhileBlock";
        private const String DoBlock = "DoBlock";
        private const String ForBlock = "ForBlock";
        private const String TryCatchBlock = "TryCatchBlock";
        private const String ThrowBlock = "ThrowBlock";
        private const String SwitchBlock = "SwitchBlock";
        private const String WithBlock = "WithBlock";
        private const String ContinueBlock = "ContinueBlock";
        private const String BreakBlock = "BreakBlock";
        private const String ReturnBlock = "ReturnBlock";
        private const String Block = "Block";
        private const String BlockBase = "BlockBase";


        private Evaluate()
        {
        }

        /// <summary>
        /// This function creates a new block processor and runs the block.
        /// Is used largely by the evalulator for laying out a new function.
        /// </summary>
        /// <param name="B">Script Nest to execute</param>
        /// <param name="RB">Parent RunBlock that is passed to the block processor.</param>
        /// <returns>ScriptObject containing the result of the package.</returns>
        public static ScriptObject RunNewBlock(Blocks.Nest B, RunBlock RB)
        {
            // Finish is inclusive. An empty nest gives Finish = -1, so no element runs and
            // undefined is returned.
            return RunNewBlock(B, RB, 0, B.Count - 1);
        }

        /// <summary>
        /// This function creates a new block processor and runs the block.
        /// Is used largely by the evalulator for laying out a new function.
        /// </summary>
        /// <param name="B">Script Nest to execute</param>
        /// <param name="RB">Parent RunBlock that is passed to the block processor.</param>
        /// <param name="Start">Start at this element in the block.</param>
        /// <param name="Finish">Finish the loop at this element in the block.</param>
        /// <returns>ScriptObject containing the result of the package.</returns>
        public static ScriptObject RunNewBlock(Blocks.Nest B, RunBlock RB, int Start, int Finish)
        {
            if (RB.With != null)
                Tools.WriteLine("With : " + RB.With.ToString());

            object CurrentElement;
            RunBlock newBlock;
            ScriptObject BlockResult;


            for (int j = Start; j <= Finish; j++)
            {
                CurrentElement = B.Element(j);


                // Dispatch is on the runtime class name, so each constant above must match a block
                // class name exactly. A subclass with any other name falls to the default case and
                // is rejected as a bad script.
                switch (CurrentElement.GetType().Name)
                {

                    case VariableDeclaration: //Variable Block
                        SetVariable((VariableDeclaration)CurrentElement, RB);
                        break;

                    case UnknownBlock: //Unknown Block / compare - assignment
                        RunUnknownBlock((UnknownBlock)CurrentElement, RB);
                        break;

                    case IfElseBlock: //IF Block
                        RunIfElseBlock((IfElseBlock)CurrentElement, RB);
                        break;

                    case WhileBlock: //While Block
                        RunWhileBlock((WhileBlock)CurrentElement, RB);
                        break;

                    case DoBlock: //Do Block
                        RunDoBlock((DoBlock)CurrentElement, RB);
                        break;

                    case ForBlock: //For Block
                        RunForBlock((ForBlock)CurrentElement, RB);
                        break;

                    case TryCatchBlock:
                        RunTryCatchBlock((TryCatchBlock)CurrentElement, RB);
                        break;

                    case ThrowBlock:
                        RunThrowBlock((ThrowBlock)CurrentElement, RB);
                        break;

                    case SwitchBlock:
                        RunSwitchBlock((SwitchBlock)CurrentElement, RB);
                        break;

                    case WithBlock:
                        RunWithBlock((WithBlock)CurrentElement, RB);
                        break;

                    case ContinueBlock: 
                        // Continue, Break and Return only record the flow here. The unwinding
                        // itself comes from the flow check after the switch and from the loop
                        // runners.
                        RB.Flow = new ProgramFlow(FlowTypes.Continue, ((ContinueBlock)CurrentElement).Label);
                        break;

                    case BreakBlock:
                        RB.Flow = new ProgramFlow(FlowTypes.Break, ((BreakBlock)CurrentElement).Label);
                        break;

                    case ReturnBlock: 
                        RB.Flow = new ProgramFlow(Expression(((ReturnBlock)CurrentElement).Value,RB));
                        break;

                    // A braced Block gets its own RunBlock scope, so variables declared inside it
                    // are set on the child and not on RB.
                    case Block: //To solve Nest { block }
                        newBlock = new RunBlock((Blocks.Block)CurrentElement, RB);
                        BlockResult = RunNewBlock((Blocks.Nest)CurrentElement, newBlock);

                        // Only Return is copied back to the parent scope. A Break or Continue left
                        // on the child is dropped when the child is disposed.
                        if (newBlock.Flow.FlowType == FlowTypes.Return)
                        {
                            RB.Flow = newBlock.Flow;
                            newBlock.Dispose();
                            return BlockResult;
                        }

                        newBlock.Dispose();
                        break;

                    // A bare BlockBase runs in the same scope as its parent. Its flow is already
                    // on RB, so only the early return of the value is needed here.
                    case BlockBase: //As is new Nest( blah, blah);
                        BlockResult = RunNewBlock((Blocks.Nest)CurrentElement, RB);
                        if (RB.Flow.FlowType == FlowTypes.Return)
                            return BlockResult;

                        break;

                    default:
                        Tools.WriteLine("*** Unknown Block Error *** " + CurrentElement);
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadScript"), B.engine));
                }

                // After every element, any pending Break, Continue or Return ends this nest at
                // once. The flow stays set on RB, so the enclosing loop or caller can decide
                // whether a label belongs to it and then clear it.
                switch (RB.Flow.FlowType)
                {
                    case FlowTypes.Break:
                        newBlock = null;
                        return RB.engine.global.undefined;

                    case FlowTypes.Continue:
                        newBlock = null;
                        return RB.engine.global.undefined;

                    case FlowTypes.Return:
                        newBlock = null;
                        return RB.Flow.ReturnValue;
                }
            }
            return RB.engine.global.undefined;
        }

        /// <summary>
        /// This function gets a value from a nest and if none is found returns this element.
        /// </summary>
        /// <param name="E">Blocks.Nest to search</param>
        /// <param name="i">Element to find, if not found an empty element is returned.</param>
        /// <returns></returns>
        public static object Element(Blocks.Nest E, int i)
        {
            // Reading past the end yields an Empty element instead of throwing. FollowChain and
            // Expression rely on this to look one element ahead safely.
            if (i < E.Count)
                return E.Element(i);
            else
                return new ScriptElement(ElementTypes.Empty);
        }

        /// <summary>
        /// Processes an expression and returns a ScriptObject containing the 
        /// result.  Will return the "undefined" object if an error occurs.
        /// </summary>
        /// <param name="E">Expression to process.</param>
        /// <param name="RB">RunBlock scope for that Expression.</param>
        /// <returns>ScriptObject with the expression.</returns>
        public static ScriptObject Expression(Blocks.Nest E, RunBlock RB)
        {
            ElementParent EP = new ElementParent();
            return Expression(E,ref EP,RB);
        }

        /// <summary>
        /// Processes an expression and returns a ScriptObject containing the result.  Will return the "undefined"
        /// object if an error occurs.
        /// </summary>
        /// <param name="E">Expression to process</param>
        /// <param name="RB">RunBlock scope for the expression.</param>
        /// <returns>ScriptObject with the expression.</returns>
        public static ScriptObject Expression(Blocks.Nest E, ref ElementParent Parent, RunBlock RB)
        {
            Engine engine = E.engine;

            if (E is NewDeclaration)
                return NewObject((NewDeclaration)(object)E, RB);

            // Total accumulates the result from left to right with no precedence. Each operator
            // applies to the running total and the next operand, so 1 + 2 * 3 gives 9, not 7.
            ScriptObject Total = engine.global.undefined; //The Evaluated output we call .operate to build this up.
            ScriptObject Operand = Total;//The object we create as we go along.
            ElementTypes Operator = ElementTypes.Empty;
            ElementTypes PreOperator = ElementTypes.Empty; 
            ScriptElement SE = new ScriptElement(ElementTypes.Empty);
            // Defined marks that this pass produced an Operand. Operator tokens only record
            // state and are applied on a later pass.
            bool Defined = false;

            for (int j = 0; j < E.Count; j++)
            {
                Defined = false;

                if (Element(E, j) is Nest) //Is a sub nest ie ( ) or [ ] or ?: or new
                {
                    Operand = Expression((Blocks.Nest)Element(E, j), RB);
                    Defined = true;
                    // j moves onto the element after the operand. FollowChain steps it back by one
                    // when no chain follows, so the loop's own j++ does not skip anything.
                    j++;
                    Operand = FollowChain(Operand, E, ref j,ref Parent, RB);
                }
                else
                {
                    SE = (ScriptElement)Element(E, j);
                    if (SE.ElementType == ElementTypes.String ||
                        SE.ElementType == ElementTypes.Number ||
                        SE.ElementType == ElementTypes.Boolean)
                    {
                        Operand = ElementToObject(SE, RB, engine);
                        j++;
                        Operand = FollowChain(Operand, E, ref j,ref Parent, RB);
                        Defined = true;
                    }
                    else
                    {
                        switch (SE.ElementType)
                        {
                            case ElementTypes.Unknown:
                                // A name token starts a lookup chain from the scope with no base
                                // object. FollowChain leaves j on the last element it consumed.
                                Operand = FollowChain(null, E, ref j,ref Parent, RB);
                                Defined = true;
                                break;
                            case ElementTypes.Minus:
                            case ElementTypes.LogicalNot:
                            case ElementTypes.Not:
                            case ElementTypes.Delete:
                            case ElementTypes.Void:
                            case ElementTypes.TypeOf:
                                PreOperator = SE.ElementType;
                                break;
                            case ElementTypes.Increment:
                                // ++ after an operand with no pending binary operator acts as a
                                // postfix increment. It writes value+1 back through Parent but
                                // leaves Total unchanged, so the expression sees the old value.
                                if(Total.defined && Operator == ElementTypes.Empty)
                                    Parent.Set ( Total.Operate(ElementTypes.Plus,new NumberObject(1,engine)), RB);
                                else if (PreOperator == ElementTypes.Empty)
                                    PreOperator = ElementTypes.PreIncrement;
                                else
                                    Tools.WriteLine("Unknown Increment");
                                break;
                            case ElementTypes.Decrement:
                                // Postfix decrement is done as adding -1 to the current value and
                                // writing it back through Parent.
                                if(Total.defined && Operator == ElementTypes.Empty)
                                    Parent.Set( Total.Operate(ElementTypes.Plus,new NumberObject(-1,engine)), RB);
                                else if (PreOperator == ElementTypes.Empty)
                                    PreOperator = ElementTypes.PreDecrement;
                                else
                                    Tools.WriteLine("Unknown Decrement");
                                break;
                            default:
                                Operator = SE.ElementType;
                                break;
                        }
                    }
                }

                if (Defined)
                {

                    if (PreOperator != ElementTypes.Empty)
                    {
                        // delete does not use the operand's value. It removes the slot that Parent
                        // recorded during the last chain lookup and yields whether that worked.
                        if (PreOperator == ElementTypes.Delete)
                            Operand = new BooleanObject(Parent.Remove(RB), engine);
                        else
                            Operand = Operand.Operate(PreOperator); 

                        // A prefix ++ or -- stores the changed value back into the slot Parent
                        // points at, and the new value is also used as the operand.
                        if(PreOperator == ElementTypes.PreIncrement || PreOperator == ElementTypes.PreDecrement)
                            Parent.Set(Operand,RB);

                        PreOperator = ElementTypes.Empty;
                    }

                    if (Operator == ElementTypes.Empty)
                    {
                        // Two operands with no operator between them are joined with Plus. The
                        // first operand simply becomes the total.
                        if (Total.defined)
                        {
                            Total = Total.Operate(ElementTypes.Plus, Operand);
                        }
                        else
                        {
                            Total = Operand;
                        }
                    }
                    else
                    {
                        Total = Total.Operate(Operator, Operand);
                        Operator = ElementTypes.Empty;
                        // After a binary operator Parent is cleared, because the result no longer
                        // comes from one assignable slot. A following ++, -- or delete has no
                        // target.
                        Parent = new ElementParent();
                    }
                    // Every intermediate result is bound to the current RunBlock before the next
                    // step uses it.
                    Total.initialise(RB);
                }
            }

            return Total;
        }

        /// <summary>
        /// Returned the ScriptObject being searched for, works like the eval
        /// command but with the ability to pass RunBlock scopes and returning
        /// a ScriptObject.  Follow chain is used by expression the ( A.B.(1+2) )
        /// stuff and also for ( new A ).B.(1+2) stuff.
        /// </summary>
        /// <param name="BaseObject">Base ScriptObject you need to search.</param>
        /// <param name="E">Expression to process.</param>
        /// <param name="i">Element the chain stops at</param>
        /// <param name="RB">RunBlock scope.</param>
        /// <returns>ScriptObject which your expression is pointed at.</returns>
        public static ScriptObject FollowChain(ScriptObject BaseObject, Nest E, ref int i, ref ElementParent Parent, RunBlock RB)
        {
            Engine engine = E.engine;
            // On entry i points at the first element of the chain. On exit it points at the last
            // element consumed, so the caller's loop increment moves past the chain.
            object I = Element(E, i);
            ScriptObject Holding = engine.global.undefined;

            bool IsArrayBlock = false;

            if (I is Nest)
            {
                // An index bracket may only follow a value that is already an array. Any other
                // nest at this position is a script error.
                if (I is ArrayBlock)
                {
                    if (BaseObject is ArrayObject)
                        IsArrayBlock = true;
                    else
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadScript"),engine));
                    
                }
                else
                {
                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadScript"), engine));
                }
            }
            ScriptElement SE = new ScriptElement();

            if (!IsArrayBlock )
            {
                SE = (ScriptElement)I;
                if (SE.ElementType != ElementTypes.Unknown)
                {
                    // No chain follows the literal or sub-expression. Stepping back by one cancels
                    // the caller's extra increment and returns the base object unchanged.
                    i--;
                    return BaseObject;
                }
            }
            bool NextSE = false;
            bool First = false;

            do
            {
                // First is true from the second pass onward. There the name is looked up on the
                // previous result instead of in the variable scope.
                First = NextSE;
                NextSE = false;
                if (!IsArrayBlock)
                {
                    String[] SA;

                    // A dotted path such as a.b.c arrives as one token and is split here. Each
                    // segment after the first is resolved on the previous value.
                    SA = SE.Value.Split('.');

                    // A path that starts with a dot (".x" after a call or index) has an empty
                    // first segment. The current base object is then used as the start.
                    if (SA[0].Trim().Length == 0)
                    {
                        Holding = BaseObject;
                    }
                    else if (First)//The Unknown Block isn't first use Base Object
                    {
                        Holding = BaseObject.getSubValue(SA[0], RB);
                        Parent = new ElementParent(BaseObject,SA[0]);
                    }
                    else//The Unknown block is first variable, look at variables.
                    {
                        // Inside a with block, a property of the with object hides a variable of
                        // the same name. Otherwise the scope chain in RB is searched.
                        if (RB.With == null)
                        {
                            Holding = RB[SA[0]];
                            // A null owner in ElementParent means the slot is a scope variable and
                            // not an object property. Assignment through Parent relies on this.
                            Parent = new ElementParent(null,SA[0]);
                        }
                        else
                        {
                            if (RB.With.hasProperty(SA[0]))
                            {
                                Holding = RB.With.getSubValue(SA[0], RB);
                                Parent = new ElementParent(RB.With,SA[0]);
                            }
                            else
                            {
                                Holding = RB[SA[0]];
                                Parent = new ElementParent(null,SA[0]);
                                
                            }
                        }
                    }
                    
                    if (!First)//Update the base object to the variable we have now
                        BaseObject = Holding;

                    // Property objects are unwrapped by calling their getter. A linked property
                    // needs no owner, but a plain property is read against the object that holds
                    // it.
                    if (Holding.className == "Property") //If the variable is a property then call the functions
                    {
                        if (Holding is Objects.LinkPropertyObject)
                            Holding = ((Objects.LinkPropertyObject)Holding).getPropertyValue();
                        else
                            Holding = ((Objects.PropertyObject)Holding).getPropertyValue(BaseObject);
                    }
                    Holding.initialise(RB);

                    for (int j = 1; j < SA.Length; j++) //Now cycle through the list.
                    {
                        BaseObject = Holding;
                        Holding = Holding.getSubValue(SA[j], RB);
                        Parent = new ElementParent(BaseObject,SA[j]);
                       

                        if (Holding.className == "Property") //If the variable is a property then call the functions
                        {
                            if (Holding is Objects.LinkPropertyObject)
                                Holding = ((Objects.LinkPropertyObject)Holding).getPropertyValue();
                            else
                                Holding = ((Objects.PropertyObject)Holding).getPropertyValue(BaseObject);
                        }
                        Holding.initialise(RB);
                    }
                }
                else
                {
                    // The array index is still unread. Stepping back makes the lookahead below see
                    // the ArrayBlock as the next element.
                    i--;
                    IsArrayBlock = false;
                    Holding = BaseObject;
                }




                object Next = Element(E, i + 1);
                switch (Holding.className)
                {
                    case "Function":
                        if (Next is BracketBlock) //Function
                        {
                            Objects.FunctionObject FO = (Objects.FunctionObject)Holding;
                            FO.CurrentRunBlock = RB;
                            
                            // A constructor function cannot be called directly and must be reached
                            // through new.
                            if(FO.IsConstructor)
                            {
                                throw new System.Exception((string)new LangText("~ErrorNewNotFound"));
                            }
                            
                            // A call on a lone function name gets global Null as its receiver. A
                            // call reached through a path gets the owning object.
                            if (BaseObject == Holding && !First)//Function all alone
                            {
                               // A name found on the with-object is called on that object.
                               Holding = FO.apply(Parent.Owner ?? engine.global.Null, BracketToObjects((BracketBlock)Next, RB));
                            }
                            else//Function with Base Object
                            {
                                Holding = FO.apply(BaseObject, BracketToObjects((BracketBlock)Next, RB));
                            }

                            Holding.initialise(RB);
                            // The argument bracket has been consumed, so the chain continues after
                            // it.
                            i++; //Keep looking after the bracket

                        }
                        break;
                 
                    case "Array": //Array
                        // Consecutive index brackets are applied in turn, so a[1][2] walks two
                        // levels. Each level updates Parent so the element can be assigned or
                        // deleted.
                        while(Next is ArrayBlock)
                        {
                            // The index goes through GetInt, so a non-numeric index becomes 0.
                            int ArrayIndex = GetInt(Expression((Blocks.Nest)Next, RB));
                            Holding = Holding.GetValue(ArrayIndex);
                            if (Holding == null)
                                Holding = engine.global.undefined;
                            Parent = new ElementParent(BaseObject,ArrayIndex);
                            // GetValue may return null for an index it does not hold. Such a
                            // null is replaced by undefined.
                            if(Holding != null)
                                Holding.initialise(RB);
                            
                            i++;
                            Next = Element(E,i+1);
                            BaseObject = Holding;
                        }

                        break;
                    default:
                        // A bracket or index after a value that is neither a function nor an array
                        // is reported with the path that led to it.
                        if (Next is ArrayBlock)
                        {
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorUnknownArray," + RemoveDot(Parent.ToString())), engine));
                        }
                        else if (Next is BracketBlock)
                        {
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorUnknownScript," + RemoveDot(Parent.ToString())), engine));
                        }
                        break;
                }

                BaseObject = Holding;

                Object OT = Element(E, i + 1);

                // A dot between links is optional. The chain continues only if the next element is
                // another name token.
                if (OT is ScriptElement)
                {
                    if (((ScriptElement)OT).ElementType == ElementTypes.Dot)
                    {
                        i++;
                        OT = Element(E, i + 1);
                    }

                    if (((ScriptElement)OT).ElementType == ElementTypes.Unknown)
                    {
                        NextSE = true;
                        SE = (ScriptElement)OT;
                        i++;
                    }
                }

            } while (NextSE);

            return Holding;
        }

        private static string RemoveDot(string Value)
        {
            // Only one leading dot is removed, so ".a.b" is reported as "a.b".
            if(String.IsNullOrEmpty(Value) || Value[0] != '.')
                return Value;
            else
                return Value.Substring(1);
        }

        /// <summary>
        /// Converts a ScriptElement into a ScriptObject.  ScriptElement are syntax building objects.
        /// ScriptObjects contain the data and the ability to perform functions on it.  ScriptElements
        /// have none of the functionality.
        /// </summary>
        /// <param name="SE">ScriptElement to convert to a ScriptObject</param>
        /// <param name="RB">RunBlock scope.</param>
        /// <param name="engine">Engine being used.</param>
        /// <returns>ScriptObject created by the ScriptElement</returns>
        public static ScriptObject ElementToObject(ScriptElement SE, RunBlock RB, Engine engine)
        {
            ScriptObject SO = engine.global.undefined;

            switch (SE.ElementType)
            {
                case ElementTypes.String:
                    SO = new StringObject(SE.Value, engine);
                    break;
                case ElementTypes.Number:
                    SO = new NumberObject(engine);
                    try
                    {
                        // A literal with a decimal point becomes a double, and any other literal
                        // becomes an Int32. "2.5" gives 2.5 and "7" gives 7. A value beyond Int32,
                        // such as "3000000000", throws, and the literal becomes NaN.
                        if (SE.Value.IndexOf('.') >= 0)
                            SO.SetValue(Convert.ToDouble(SE.Value, System.Globalization.CultureInfo.InvariantCulture));
                        else
                            SO.SetValue(Convert.ToInt32(SE.Value));
                    }
                    catch (Exception E)
                    {
                        Tools.WriteLine(E);
                        SO.SetValue((float.NaN));
                    }
                    break;
                case ElementTypes.Boolean:
                    // Only the exact text "true" is true. Every other Boolean literal is false.
                    SO = new BooleanObject(SE.Value == "true", engine);
                    break;
            }
            // Literals are bound to the running scope like any other computed value.
            SO.initialise(RB);
            return SO;
        }

        public static void SetVariable(VariableDeclaration VD, RunBlock RB)
        {
            // The initial value is evaluated before the name is bound, so it can still read an
            // outer variable of the same name.
            ScriptObject SO = Expression(VD.InitialValue, RB);
            RB[VD.VariableName] = SO;
        }

        public static ScriptObject NewObject(NewDeclaration E, RunBlock RB)
        {
            // The name must resolve to a function in scope. Any other kind of name fails with
            // ~ErrorBadCreate.
            HasVariableTypes HasVariableType = RB.HasVariableName(E.NewObjectName, false);

            if (HasVariableType == HasVariableTypes.Function || HasVariableType == HasVariableTypes.RunFunction)
            {
                // The constructor is taken from the prototype of the named value, not from the
                // value itself.
                Objects.FunctionObject FO = (Objects.FunctionObject)((Prototype)RB[E.NewObjectName].prototype).constructor;

                FO.CurrentRunBlock = RB;
                ScriptObject RT;
                if (FO.IsBlockFunction)
                {
                    //Create a blank object and call the function passing in that returned object.
                    RT = new ScriptObjectObject(((Prototype)FO.prototype).Name, E.engine);
                    FO.apply(RT, BracketToObjects(E.NewObjectVariableList, RB));
                    RT.defined = true;
                }
                else
                {
                    // Any other constructor is called with itself as the receiver, and whatever it
                    // returns is the new object.
                    RT = FO.apply(FO, BracketToObjects(E.NewObjectVariableList, RB));
                }
                return RT;
            }
            throw new ErrorException(new ErrorObject(new  LangText("~ErrorBadCreate," + E.NewObjectName),E.engine));
        }

        /// <summary>
        /// Creates an initialized array of ScriptObjects using the syntax block passed in.  Mainly this is used
        /// for us in functions to create the function parameter array.
        /// </summary>
        /// <param name="B">Syntax block to process.</param>
        /// <param name="RB">RunBlock information used to process the syntax block.</param>
        /// <returns>Array of processed and assigned ScriptObjects.</returns>
        public static ScriptObject[] BracketToObjects(BlockBase B, RunBlock RB)
        {
            // A missing argument bracket means a call with no arguments, not an error.
            if (B == null)
                return new ScriptObject[0];

            ScriptObject[] Objects = new ScriptObject[B.Count];
            for (int i = 0; i < B.Count; i++)
            {
                // Each argument is a separate expression nest, evaluated in order from left to
                // right in the caller's scope.
                Objects[i] = Expression((Nest)Element(B, i), RB);
            }
            return Objects;
        }

        /// <summary>
        /// Gets the float value of the Script Object.  Will return 0 if the conversion does not work.
        /// </summary>
        /// <param name="SO">ScriptObject to retrieve the value from.</param>
        /// <returns>Float value of a script object.</returns>
        public static float GetFloat(ScriptObject SO)
        {
            try
            {
                // Any conversion failure is logged and becomes 0. A script cannot tell a failed
                // conversion from a real zero.
                return (float)System.Convert.ToDouble(SO.GetValue());
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                return 0;
            }
        }

        /// <summary>
        /// Gets the int value of the Script Object.  Will return 0 if the conversion does not work.
        /// </summary>
        /// <param name="SO">ScriptObject to retrieve.</param>
        /// <returns>Integer value of a ScriptObject.</returns>
        public static int GetInt(ScriptObject SO)
        {
            try
            {
                // Convert.ToInt32 rounds a fractional value to the nearest integer (to even on a
                // tie). Failures give 0.
                return Convert.ToInt32(SO.GetValue());
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                return 0;
            }
        }

        /// <summary>
        /// This overload is the same as GetInt, but the caller picks the fallback value on failure.
        /// </summary>
        public static int GetInt(ScriptObject SO, int Default)
        {
            try
            {
                return Convert.ToInt32(SO.GetValue());
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                return Default;
            }

        }


        /// <summary>
        /// Gets the string value of the Script Object.  Will return "" if the conversion does not work.
        /// </summary>
        /// <param name="SO">Script Object to retrieve</param>
        /// <returns>String value of a ScriptObject.</returns>
        public static string GetString(ScriptObject SO)
        {
            try
            {
                return SO.ToString();
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                return "";
            }
        }


        /// <summary>
        /// Get the boolean value from a ScriptObject.  Will return false if the conversion does not work.
        /// </summary>
        /// <param name="SO">Script Object to retrieve</param>
        /// <returns>Boolean value fo a ScriptObject</returns>
        public static bool GetBoolean(ScriptObject SO)
        {
            try
            {
                // Conditions use Convert.ToBoolean on the raw value. A value it cannot convert
                // counts as false, so the branch or loop is skipped.
                return Convert.ToBoolean(SO.GetValue());
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                return false;
            }
        }

        public static void RunIfElseBlock(IfElseBlock B, RunBlock RB)
        {
            // An if statement needs at least one condition. IfBracket and IfTrue are parallel
            // lists of else-if conditions and their bodies.
            if (B.IfBracket == null || B.IfBracket.Count == 0)
            {
                throw new ErrorException(new ErrorObject(new LangText("~ErrorBracketNotFound"), B.engine));
            }

            ScriptObject Condition;

            bool Processed = false;
            for (int i = 0; i < B.IfBracket.Count && i < B.IfTrue.Count; i++)
            {
                Condition = Expression((Nest)B.IfBracket[i], RB);
                // The first true condition wins and the later ones are not evaluated. The else
                // body runs only when none matched.
                if (GetBoolean(Condition))
                {
                    RunBlock newBlock = new RunBlock((Blocks.Block)(B.IfTrue[i]), RB);
                    RunNewBlock(B.IfTrue[i], newBlock);
                    newBlock.Dispose();
                    Processed = true;
                    break;
                }
            }

            if (!Processed && B.IfFalse != null)
            {
                RunBlock newBlock = new RunBlock((Blocks.Block)B.IfFalse, RB);
                RunNewBlock(B.IfFalse, newBlock);
                newBlock.Dispose();
            }
        }

        public static void RunWithBlock(WithBlock B, RunBlock RB)
        {
            // The third argument makes the evaluated object the with target of the new scope.
            // FollowChain then checks it before variables.
            RunBlock newBlock = new RunBlock(B.WhileTrue, RB, Expression((Nest)B.WhileBracket, RB));
            RunNewBlock((Nest)B.WhileTrue, newBlock);
            newBlock.Dispose();
        }

        public static void RunWhileBlock(WhileBlock B, RunBlock RB)
        {
            bool FlowBroken = false;
            RunBlock newBlock = null;

            while (!FlowBroken)
            {
                // The condition is evaluated in the outer scope before each pass, so a false first
                // test runs the body zero times.
                if (GetBoolean(Expression((Nest)B.WhileBracket, RB)))
                {
                    newBlock = new RunBlock(B.WhileTrue, RB);
                    RunNewBlock((Nest)B.WhileTrue, newBlock);

                    switch (newBlock.Flow.FlowType)
                    {
                        case FlowTypes.Break:
                            FlowBroken = true;
                            // An unlabelled break, or one naming this loop, is consumed. Either
                            // kind of break always ends the loop.
                            if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                            {
                                newBlock.Flow = new ProgramFlow();
                            }
                            break;

                        case FlowTypes.Continue:
                            // A continue for this loop or without a label resumes the next pass. A
                            // continue naming another label ends this loop.
                            if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                            {
                                newBlock.Flow = new ProgramFlow();
                            }
                            else
                            {
                                FlowBroken = true;
                            }
                            break;
                        case FlowTypes.Return:
                            FlowBroken = true;
                            break;
                    }
                    newBlock.Dispose();
                } //If Expression Do Code
                else
                {
                    FlowBroken = true;
                } //If Expression

            } //While Loop
        }

        public static void RunThrowBlock(ThrowBlock B, RunBlock RB)
        {
            // The thrown value is the evaluated script object itself, so a catch clause receives
            // it unchanged.
            throw new ErrorException(Expression(B.Value, RB));
        }

        public static void RunSwitchBlock(SwitchBlock B, RunBlock RB)
        {
            ScriptObject SO = Expression((Nest)B.SwitchBracket, RB);

            // PrevCase records that some case matched. From then on a default clause is skipped.
            bool PrevCase = false;
            bool Finished = false;
            int j = 0;
            while (!Finished)
            {
                // Cases run in the outer scope RB, not in a child scope, so a break inside them
                // sets RB.Flow directly.
                switch (B.MainBlock.Element(j).GetType().Name)
                {
                    case "CaseBlock":
                        // Each case value is compared with CompareEquals. After a match the later
                        // cases are still tested, and only matching ones run.
                        if (GetBoolean(Expression(((CaseBlock)B.MainBlock.Element(j)).Value, RB).Operate(ElementTypes.CompareEquals, SO)))
                        {
                            RunNewBlock(((CaseBlock)B.MainBlock.Element(j)).IfBlock, RB);
                            PrevCase = true;
                            switch (RB.Flow.FlowType)
                            {
                                case FlowTypes.Break:
                                    Finished = true;
                                    // A break with a foreign label ends the switch but stays on RB
                                    // so an outer loop can act on it.
                                    if (!string.IsNullOrEmpty(RB.Flow.Label) && RB.Flow.Label != B.Label)
                                        break;
                                    RB.Flow = new ProgramFlow();
                                    break;
                                case FlowTypes.Continue:
                                    // A continue without a label, or one naming this switch, is
                                    // cleared and the remaining cases are checked.
                                    if (string.IsNullOrEmpty(RB.Flow.Label) || RB.Flow.Label == B.Label)
                                    {
                                        RB.Flow = new ProgramFlow();
                                        break;
                                    }
                                    Finished = true;
                                    break;
                                case FlowTypes.Return:
                                    Finished = true;
                                    break;
                            }
                        }
                        break;
                    case "DefaultBlock":
                        if (PrevCase)
                            break;
                        RunNewBlock(((DefaultBlock)B.MainBlock.Element(j)).IfBlock, RB);
                        switch (RB.Flow.FlowType)
                        {
                            case FlowTypes.Break:
                                Finished = true;
                                if (!string.IsNullOrEmpty(RB.Flow.Label) && RB.Flow.Label != B.Label)
                                    break;
                                RB.Flow = new ProgramFlow();
                                break;
                            case FlowTypes.Continue:
                                if (string.IsNullOrEmpty(RB.Flow.Label) || RB.Flow.Label == B.Label)
                                {
                                    RB.Flow = new ProgramFlow();
                                    break;
                                }
                                Finished = true;
                                break;
                            case FlowTypes.Return:
                                Finished = true;
                                break;
                        }
                        break;
                    default:
                        // Only case and default clauses are allowed in a switch body.
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorBadSwitch"), B.engine));
                }

                j++;

                // The walk stops after the last clause even when nothing matched.
                if (j >= B.MainBlock.Count)
                    Finished = true;
            }
        }

        public static void RunDoBlock(DoBlock B, RunBlock RB)
        {
            bool FlowBroken = false;
            RunBlock newBlock = null;
            do
            {
                // The body always runs once before the condition is tested.
                newBlock = new RunBlock(B.WhileTrue, RB);
                RunNewBlock((Nest)B.WhileTrue, newBlock);

                switch (newBlock.Flow.FlowType)
                {
                    case FlowTypes.Break:
                        FlowBroken = true;
                        if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                        {
                            newBlock.Flow = new ProgramFlow();
                        }
                        break;

                    case FlowTypes.Continue:
                        if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                        {
                            newBlock.Flow = new ProgramFlow();
                        }
                        else
                        {
                            FlowBroken = true;
                        }
                        break;
                    case FlowTypes.Return:
                        FlowBroken = true;
                        break;
                }

                newBlock.Dispose();

                if (!FlowBroken)
                {
                    // A missing while condition is only detected after the first pass of the body.
                    if (B.WhileBracket == null)
                    {
                        throw new ErrorException(new ErrorObject(new LangText("~ErrorWhileNotFound"), B.engine));
                    }
                    if (!GetBoolean(Expression((Nest)B.WhileBracket, RB)))
                    {
                        FlowBroken = true;
                    }

                }
            } while (!FlowBroken);

        }

        public static void RunForBlock(ForBlock B, RunBlock RB)
        {
            int KnowledgeBlocks = B.ForBracket.Count;
            bool FlowBroken = false;
            RunBlock newBlock = null;
            
            // for (x in list) needs exactly two parts: the target and the list.
            if (B.ForBracket.ForIn)
            {
                if (KnowledgeBlocks != 2)
                {
                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                }

                ElementParent Parent = new ElementParent();
                // The target is either an existing assignable expression, which only records
                // Parent, or a var declaration, which creates the variable first.
                if (B.ForBracket.Element(0) is UnknownBlock)
                {
                    Expression(((UnknownBlock)B.ForBracket.Element(0)).LeftHandSide, ref Parent, RB);
                }
                else if (B.ForBracket.Element(0) is BlockBase)
                {
                    if(((BlockBase)B.ForBracket.Element(0)).Element(0) is VariableDeclaration)
                    {
                        SetVariable((VariableDeclaration)((BlockBase)B.ForBracket.Element(0)).Element(0), RB);
                        Parent = new ElementParent(null, ((VariableDeclaration)((BlockBase)B.ForBracket.Element(0)).Element(0)).VariableName);
                    }
                }
                else
                {
                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                }

                ScriptObject SA = Expression((Nest)B.ForBracket.Element(1), RB);
                // Only enumerable values are accepted. The length is then read through
                // ArrayObject.
                if (SA.isEnumerable == false)
                {
                    throw new ErrorException(new ErrorObject(new LangText("~ErrorBadForIn"), B.engine));
                }
                else
                {
                    int i = 0;
                    while (!FlowBroken)
                    {
                        // The length is read again on every pass, so a body that changes the array
                        // changes how many passes run.
                        if (i >= (int)((ArrayObject)SA).length.GetValue())
                        {
                            FlowBroken = true;
                        }
                        else
                        {
                            //Do Loop

                            Parent.Set(SA.GetValue(i),RB);
                            newBlock = new RunBlock(B.WhileTrue, RB);
                            RunNewBlock((Nest)B.WhileTrue, newBlock);

                            switch (newBlock.Flow.FlowType)
                            {
                                case FlowTypes.Break:
                                    FlowBroken = true;
                                    if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                                    {
                                        newBlock.Flow = new ProgramFlow();
                                    }
                                    break;

                                case FlowTypes.Continue:
                                    if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                                    {
                                        newBlock.Flow = new ProgramFlow();
                                        // The index moves on only after a normal pass or a
                                        // continue for this loop. A break or return leaves it.
                                        i++;
                                    }
                                    else
                                    {
                                        FlowBroken = true;
                                    }
                                    break;
                                case FlowTypes.Return:
                                    FlowBroken = true;
                                    break;
                                case FlowTypes.None:
                                    i++;
                                    break;
                            }

                            newBlock.Dispose();
                        }

                    } //While !FlowBroken

                } //For in containig array or string
            }
               
            else if (KnowledgeBlocks > 0)
            {
                // Part 0 of a classic for is the initialiser. It runs once in the outer scope, so
                // its variables outlive the loop.
                RunNewBlock((Nest)B.ForBracket, RB, 0, 0);
            }


            // After a for-in, FlowBroken is already true, so this loop is skipped.
            if (KnowledgeBlocks > 1)
            {

                while (!FlowBroken)
                {
                    // Part 1 is the condition, tested before each pass.
                    if (GetBoolean(Expression((Nest)B.ForBracket.Element(1), RB)))
                    {
                        //Do Loop
                        newBlock = new RunBlock(B.WhileTrue, RB);
                        RunNewBlock((Nest)B.WhileTrue, newBlock);

                        switch (newBlock.Flow.FlowType)
                        {
                            case FlowTypes.Break:
                                FlowBroken = true;
                                // The label is checked for null first. A continue with a null
                                // label ends the loop.
                                if (newBlock.Flow.Label != null)
                                {
                                    if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                                    {
                                        newBlock.Flow = new ProgramFlow();
                                    }
                                }
                                break;

                            case FlowTypes.Continue:
                                if (newBlock.Flow.Label != null)
                                {
                                    if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                                    {
                                        newBlock.Flow = new ProgramFlow();

                                        //AS usual its back to square one
                                        //Bit of code to make sure they're are 3 knowledge blocks
                                        if (KnowledgeBlocks > 2)
                                            RunNewBlock((Nest)B.ForBracket, newBlock, 2, B.ForBracket.Count-1);
                                    }
                                    else
                                    {
                                        FlowBroken = true;
                                    }
                                }
                                else
                                {
                                    FlowBroken = true;
                                }
                                break;
                            case FlowTypes.Return:
                                FlowBroken = true;
                                break;
                            case FlowTypes.None:
                                // After a normal pass the update parts run in the body's scope
                                // before the scope is disposed.
                                if (KnowledgeBlocks > 2)
                                    RunNewBlock((Nest)B.ForBracket, newBlock, 2, B.ForBracket.Count - 1);
                                break;
                        }
                        newBlock.Dispose();
                    } //If Expression Do Code
                    else
                    {
                        FlowBroken = true;
                    }

                } //While !FlowBroken
            }
            else
            {
                // With one part or none there is no condition. Only a break, or a continue with a
                // foreign label, ends this loop.
                while (!FlowBroken)
                {
                    //Normal Do Loop
                    newBlock = new RunBlock(B.WhileTrue, RB);
                    RunNewBlock((Nest)B.WhileTrue, newBlock);

                    switch (newBlock.Flow.FlowType)
                    {
                        case FlowTypes.Break:
                            FlowBroken = true;
                            if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                            {
                                newBlock.Flow = new ProgramFlow();
                            }
                            break;

                        case FlowTypes.Continue:
                            if (newBlock.Flow.Label.Length == 0 || newBlock.Flow.Label == B.Label)
                            {
                                newBlock.Flow = new ProgramFlow();
                            }
                            else
                            {
                                FlowBroken = true;
                            }
                            break;
                        case FlowTypes.Return:
                            FlowBroken = true;
                            break;
                    }

                    newBlock.Dispose();
                }


            }
        }

        public static void RunTryCatchBlock(TryCatchBlock B, RunBlock RB)
        {
            Tools.WriteLine("Running Try Catch Block");

            try
            {
                RunBlock newBlock = new RunBlock(B.IfTry, RB);
                RunNewBlock((Nest)B.IfTry, newBlock);
                newBlock.Dispose();
            }
            catch (Exception E)
            {
                if (B.IfCatch != null)
                {
                    RunBlock newBlock = new RunBlock(B.IfCatch, RB);
                    // The catch variable is bound only when the catch bracket holds exactly one
                    // element, and it must be a plain name.
                    if (B.CatchBracket.Count == 1)
                    {
                        if (B.CatchBracket.Element(0) is ScriptElement)
                        {
                            ScriptElement setE = (ScriptElement)B.CatchBracket.Element(0);
                            if (setE.ElementType == ElementTypes.Unknown)
                            {
                                // A script throw keeps its value. A host exception is wrapped as
                                // an ErrorObject built from its message.
                                if (E is ErrorException)
                                {
                                    newBlock[setE.Value] = ((ErrorException)E).Value;
                                }
                                else
                                {
                                    newBlock[setE.Value] = new ErrorObject(new LangText(E.Message),B.engine);
                                }

                            }
                            else
                            {
                                throw new ErrorException(new ErrorObject(new LangText("~ErrorCatchVariableNameNotFound"), B.engine));
                            }

                        }
                        else
                        {

                            throw new ErrorException(new ErrorObject(new LangText("~ErrorCatchVariableNameNotFound"), B.engine));
                        }
                    }

                    // The catch body runs in a scope that already holds the caught value.
                    // Exceptions raised here propagate after the finally block.
                    RunNewBlock((Nest)B.IfCatch, newBlock);
                    newBlock.Dispose();
                }
            }
            finally
            {
                // The finally body runs whether the try finished, was caught, or the catch threw
                // again.
                if (B.IfFinally != null)
                {
                    RunBlock newBlock = new RunBlock(B.IfFinally, RB);
                    RunNewBlock((Nest)B.IfFinally, newBlock);
                }
            }
        }

        public static void RunUnknownBlock(UnknownBlock B, RunBlock RB)
        {
            ScriptObject Result = null;

            switch (B.UnknownType)
            {
                //Make it a variable (variable) = [operator] (variable)

                case UnknownBlockTypes.SetVariable: 
                {
                    ElementParent Parent = new ElementParent();
                    // The left side is evaluated first only to capture Parent, the slot that
                    // receives the result.
                    Expression(B.LeftHandSide,ref Parent, RB);

                    switch (B.SetVariable.Value)
                    {
                        case "=": //=	Assignment operator MATHS
                        {
                            Result = Expression(B.Value, RB);
                            break;
                        }
                        case "+=": //+=	Add assignment operator ADD
                        {
                            // Compound operators evaluate the left side a second time to get its
                            // current value. With a = 3, a += 2 stores 5.
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Plus, Expression(B.Value, RB));
                            break;
                        }
                        case "-=": //-=	Subtract assignment operator SUBTRACT
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Minus, Expression(B.Value, RB));
                            break;
                        }
                        case "*=": //*=	Multiply assignment operator MULTIPLY
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Times, Expression(B.Value, RB));
                            break;
                        }
                        case "%=": //%=	Modulus assignment operator MODULUS
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Modulus, Expression(B.Value, RB));
                            break;
                        }
                        case "<<=": //<<=	Left shift assignment LEFT SHIFT
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.LeftShift, Expression(B.Value, RB));
                            break;
                        }
                        case ">>=": //>>=	Right shift assignment RIGHT SHIFT
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.RightShift, Expression(B.Value, RB));
                            break;
                        }
                        case ">>>=": //>>>=	Unsigned right shift assignment UNSIGNED RIGHT SHIFT
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.RightShiftUnsigned, Expression(B.Value, RB));
                            break;
                        }
                        case "&=": //&=	Bitwise AND assignment operator BITWISE AND
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.CompareBitwiseAnd, Expression(B.Value, RB));
                            break;
                        }
                        case "|=": //|=	Bitwise inclusive OR assignment operator BITWISE INCLUSIVE OR
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.CompareBitwiseOr, Expression(B.Value, RB));
                            break;
                        }
                        case "^=": //^=	Bitwise exclusive OR assignment operator BITWISE EXCLUSIVE OR
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Xor, Expression(B.Value, RB));
                            break;
                        }
                        case "/=": //  "/="	Divide assignment operator DIVIDE
                        {
                            Result = Expression(B.LeftHandSide, RB).Operate(ElementTypes.Divide, Expression(B.Value, RB));
                            break;
                        }
                        default:
                        {
                            // An unrecognised assignment operator is a script error, and nothing
                            // is written.
                            throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSet"), B.engine));
                        }
                    }
                    // The result is written through the slot captured before the right side ran.
                    Parent.Set(Result, RB);
                    break;
                }
                case UnknownBlockTypes.Expression:
                {
                    //Something like a=5; without the assignment don't do anything its just a test line.
                    Expression(B.LeftHandSide, RB);
                    break;
                }
                default:
                    break;
            }
        }

        public static ScriptObject ToScriptObject(object Value, Engine engine)
        {
            // The order matters. Script objects pass through unchanged, and null is handled before
            // any GetType call.
            if (Value is ScriptObject) //Dalrania script object
                return (ScriptObject)Value;
            if (Value == null) //NULL
                return engine.global.Null;
            if (Value is String) //String
                return new StringObject((String)Value, engine);
            if (Value is Boolean) //Boolean
                return new BooleanObject((Boolean)Value, engine);
            // Only Int32 maps to an integer number. Other integer types such as Int64 fall through
            // to ForeignObject.
            if (Value is Int32) //Integer
                return new NumberObject((int)Value, engine); ;
            if (Value is Double || Value is Decimal || Value is Single)//Double, Decimal, Float
                return new NumberObject(Convert.ToDouble(Value), engine);
            if (Value is DateTime) //Date
                return new DateObject((DateTime)Value, engine);
            if (Value is System.Text.RegularExpressions.Regex) //Regex
                return new RegExpObject(((System.Text.RegularExpressions.Regex)Value).ToString(), ((System.Text.RegularExpressions.Regex)Value).Options.ToString(), engine);
            // Elements are converted one by one and recursively, so nested arrays become nested
            // ArrayObjects.
            if (Value.GetType().IsArray) //Array - Currently doesn't like 2D Arrays.  3rd Oct 2005
            {
                ArrayObject AO = new ArrayObject(engine);
                Array Value_Array = ((Array)Value);
                for (int i = 0; i < Value_Array.Length; i++)
                {
                    AO.push(ToScriptObject(Value_Array.GetValue(i), engine));
                }
                return AO;
            }
            // COM objects are refused outright instead of being wrapped.
            if (Value.GetType().Name == "__ComObject") //Com object (IE is a COM object)
            {
                throw new Exception("Unable to import com object. Try using a .net control instead.");
            }

            //Foreign Object - hope its got a .tostring
            return new ForeignObject(Value, engine);
        }

        /// <summary>
        /// Converts the script object to a system object.
        /// </summary>
        /// <param name="Value">Script Object to convert to an object.</param>
        /// <returns>Object Value of the ScriptObject</returns>
        public static object FromScriptObject(ScriptObject Value)
        {
            object ReturnObject = null;
            if (Value != null)
            {
                ReturnObject = Value.GetValue();
                // A script array's ArrayList is turned into a plain object[], with every element
                // converted recursively.
                if (ReturnObject is ArrayList) //Array
                {
                    object[] Objects = new object[((ArrayList)ReturnObject).Count];
                    for (int i = 0; i < Objects.Length; i++)
                    {
                        Objects[i] = FromScriptObject((ScriptObject)((ArrayList)ReturnObject)[i]);
                    }
                    return Objects;
                }
            }

            return ReturnObject;
        }

        /// <summary>
        /// Converts the script object to a system object.
        /// </summary>
        /// <param name="Value">Script Object to convert to an object.</param>
        /// <returns>Object Value of the ScriptObject</returns>
        public static object FromScriptObject(ScriptObject Value, Type NewType )
        {
            object ReturnObject = null;
            if (Value != null)
            {
                ReturnObject = Value.GetValue();
                if (ReturnObject is ArrayList) //Array
                {
                    object[] Objects = new object[((ArrayList)ReturnObject).Count];
                    for (int i = 0; i < Objects.Length; i++)
                    {
                        Objects[i] = FromScriptObject((ScriptObject)((ArrayList)ReturnObject)[i],NewType);
                    }
                    return Objects;
                }
                else
                {
                    // If it is an int and needs to be a double convert it
                    if (ReturnObject is int && NewType == typeof(double)) // If the expected type is a double
                        ReturnObject = Convert.ToDouble(ReturnObject);
                }
            }
            return ReturnObject;
        }


        /// <summary>
        /// Checks the element to see if it is a valid variable name.
        /// </summary>
        /// <param name="SE">Script Element to test</param>
        /// <returns>true if the name is valid.</returns>
        public static bool TestName(object SE)
        {
            bool NameIsValid = true;

            // A valid name must be a name token whose text passes the string check.
            if (!(SE is ScriptElement))
            {
                NameIsValid = false;
            }
            else if (((ScriptElement)SE).ElementType != ElementTypes.Unknown)
            {
                NameIsValid = false;
            }
            else if (!TestName(((ScriptElement)SE).Value))
            {
                NameIsValid = false;
            }

            return NameIsValid;
        }

        /// <summary>
        /// Test a string to see if it is a valid variable name.
        /// </summary>
        /// <param name="Name">String to test</param>
        /// <returns>true if the name is valid.</returns>
        public static bool TestName(String Name)
        {
            bool NameIsValid = true;
            int newChar;

            // An empty string has no characters to reject, so it passes.
            for (int c = 0; c < Name.Length; c++)
            {
                newChar = Name[c];

                // A name may not start with an ASCII digit. "1a" is rejected and "a1" is accepted.
                if (c == 0) //0 - 9 not vaild as the first item.
                {
                    if (newChar >= 48 && newChar <= 57)
                    {
                        NameIsValid = false;
                        c = Name.Length;
                    }
                }

                if (newChar != 95) //If isn't the _ character
                {
                    // Only ASCII letters, digits and underscore are allowed. "_x9" passes, while
                    // "a-b" and non-ASCII letters fail. Setting c to Name.Length stops the scan at
                    // the first bad character.
                    if (newChar < 48 || (newChar > 57 && newChar < 65) || (newChar > 90 && newChar < 97) || newChar > 122) //If it isn't the characters before or ar the cahracters after
                    {
                        NameIsValid = false;
                        c = Name.Length;
                    }
                }
            }
            return NameIsValid;
        }


    }
}
