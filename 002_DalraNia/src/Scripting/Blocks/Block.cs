/*
 * Represents a scope in the parse tree: it routes incoming script elements like any block and also
 * owns a table of named variables and functions. Function lookups and variable-kind checks climb
 * through ParentBlock to enclosing scopes, while GetVariable reads only this scope. A single-line
 * block hands control back to its parent once one child ends, while a braced block stays current
 * until its closing brace.
 */
using System;
using System.Collections;

using DalraNia.Scripting.Objects.Errors;
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Blocks
{
	public sealed class Block : BlockBase
	{
		private bool MySingleLine;
		/// <summary>
		/// Keyed by name; AddVariable checks for an existing key first so a duplicate raises a
		/// script error.
		/// </summary>
		private Hashtable MyVariables = new Hashtable();
		
		public override void Dispose(){
			IDictionaryEnumerator en = MyVariables.GetEnumerator();
			while(en.MoveNext()){
				if(en.Value is IDisposable){
					((IDisposable)en.Value).Dispose();
				}
			}
			MyVariables.Clear();
			base.Dispose();
		}
		public override void FixBrackets(){
			IDictionaryEnumerator en = MyVariables.GetEnumerator();
			while(en.MoveNext()){
				if(en.Value is ObjectBase){
					((ObjectBase)en.Value).FixBrackets();
				}
			}
			base.FixBrackets();
		}
		public bool SingleLine{
			get{
				return MySingleLine;
			}
		}
        /// <summary>
        /// Called when a child nest finishes: a single-line body ends with its one statement, so
        /// control returns to Parent; otherwise this block keeps receiving elements.
        /// </summary>
        public override Nest EndOfBlock()
        {
            if (SingleLine)
            {
                return Parent;
            }
            else
            {
                return (this);
            }
        }

		public Block(Nest NewParent, bool NewSingleLine, Engine NewEngine, string HelpfulName):base(NewParent, NewEngine, HelpfulName)
		{
			MySingleLine=NewSingleLine;
		}
		public Block(Nest NewParent, Engine NewEngine, string HelpfulName):base(NewParent, NewEngine, HelpfulName)
		{
		}
		public override Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorText)
		{
            // These elements start a new UnknownBlock, which is handed the same element as its
            // first input; Block handles OpenBracket here instead of the bracket case in
            // BlockBase.
            if ((NewSE.ElementType == ElementTypes.Unknown) || (NewSE.ElementType == ElementTypes.OpenBracket) || (NewSE.ElementType == ElementTypes.Delete))
            {
                return AddBlock(new UnknownBlock(this, HelpfulName)).AddElement(NewSE, ErrorText);
            }
            else if (NewSE.ElementType == ElementTypes.CloseBlock)
            {
                if (Parent == null)
                {
                    ErrorText.Append(new ZalneMex.Languages.LangText("~ErrorUnexpected,}"));
                    return this;
                }
                else
                {
                    // A closing brace ends this block, and the parent decides where parsing
                    // continues.
                    return (Parent.EndOfBlock());
                }
            }
            else
            {
                return base.AddElement(NewSE, ErrorText);
            }
		}

		public void AddVariable(string Name, ScriptObject NewVariable){
			AddVariable(Name, NewVariable, -1);
		}
		
		public void AddVariable(string Name, ScriptObject NewVariable, int LineNumber){
			// The name is validated before duplicates are checked; a duplicate gets a
			// function-specific message when the new value is a FunctionObject.
			if(!Evaluate.TestName(Name)){
				throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadVariable," + Name), engine));
			}
			if(MyVariables.ContainsKey(Name)){
                if (NewVariable is FunctionObject)
                {
                    throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorFunctionExists," + Name), engine));
                }
                else
                {
                    throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorVariableExists," + Name), engine));
                }
			}
			MyVariables.Add(Name, NewVariable);
		}
		
		public HasVariableTypes HasVariableName(string NewName, bool Local){
			if(MyVariables.ContainsKey(NewName)){
				ScriptObject so = (ScriptObject)MyVariables[NewName];
				if(so is FunctionObject){
					return(HasVariableTypes.Function);
				}else if(so is PropertyObject){
					return HasVariableTypes.Property;
				}else if(so is LinkPropertyObject){
                    return HasVariableTypes.Property;
				}else{
					return HasVariableTypes.Variable;
				}
			}
			// With Local false, the search recurses up the scope chain and reports the kind found
			// in the nearest scope holding the name.
			if(ParentBlock!=null & !Local){
				return ParentBlock.HasVariableName(NewName, Local);
			}
			return HasVariableTypes.None;
		}
		public Hashtable GetVariables(){
			// Returns a shallow copy of this scope's table only.
			Hashtable NewHt = new Hashtable();
			IDictionaryEnumerator en=MyVariables.GetEnumerator();
			while(en.MoveNext()){
				NewHt.Add(en.Key, en.Value);
			}
			return NewHt;
		}
		public ScriptObject GetFunction(string VariableName){
			// Unlike GetVariable, a miss continues in enclosing scopes and falls back to the
			// engine's undefined value only at the outermost one.
			if(MyVariables.ContainsKey(VariableName)){
				return (ScriptObject)MyVariables[VariableName];
			}
			if(ParentBlock!=null){
				return (ParentBlock.GetFunction(VariableName));
			}
			return engine.global.undefined;
		}
		public ScriptObject GetVariable(string VariableName){
			if(MyVariables.ContainsKey(VariableName)){
				return (ScriptObject)MyVariables[VariableName];
			}
			return engine.global.undefined;
		}
		public override string ToString()
		{
			return ToString(0); 
		}
		public override string ToString(int Indent){
			string s = null;
			for(int i=0; i<Indent;i++){
				s+="\t";
			}
			string Cur = base.ToString(Indent);
			IDictionaryEnumerator en = MyVariables.GetEnumerator();	
			while(en.MoveNext()){
				// Only script-defined functions are printed after the elements, in hashtable
				// enumeration order rather than declaration order.
				if(en.Value is FunctionObject && !((FunctionObject)en.Value).InBuilt){
					Cur+=s + en.Value.ToString()+"\r\n";
				}
			}
			return Cur;
		}
	}
}
