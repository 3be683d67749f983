/*
 * Forms the generic parse-tree node and the incremental parser that fills it. Each AddElement call
 * takes one script element and returns the nest that should receive the next one, so the caller
 * keeps replacing its current nest with the return value. Openers create a child nest and make it
 * current; closers ask the parent's EndOfBlock where to continue; comparison operators stay in the
 * element list while their right operand goes into a new child. After parsing, FixBrackets
 * regroups mixed and/or lists, and ToString rebuilds script text from the tree.
 */
using System;
using System.Collections;

using DalraNia.Scripting.Objects.Errors;
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting.Blocks
{
	public class BlockBase : Nest, IDisposable
	{
		/// <summary>
		/// Holds ScriptElement tokens and child Nest objects in source order; FixBrackets may
		/// replace the whole list.
		/// </summary>
		private ArrayList Elements;
		private Nest MyParent;
		/// <summary>
		/// Nearest enclosing Block, recomputed when Parent changes; null when no Block lies above.
		/// </summary>
		private Block MyParentBlock;
		private int MyPosition;
		private string MyLabel;
		/// <summary>
		/// Most recent child nest; AddBlock reads it to pick up a preceding label.
		/// </summary>
		private Nest LastBlock;    
		private string MyHelpfulName;
		private Engine MyEngine;

		public string HelpfulName{
			get{
				return MyHelpfulName;
			}
		}
		public int Position{
			get{
				return MyPosition;
			}
			set{
				MyPosition = value;
			}
		}
		public virtual bool CanEnd{
			get{
				return false;
			}
		}
		
		public string Label{
			get{
				return MyLabel;
			}
			set{
				MyLabel = value;
			}
		}
		public int Count{
			get{
				return Elements.Count;
			}
		}
		public virtual Nest EndOfBlock(){
			return this;
		}
		public object Element(int Index){
			return Elements[Index];
		}
		public BlockBase(Nest NewParent, Engine NewEngine, string NewHelpfulName){
			MyEngine = NewEngine;
			MyHelpfulName=NewHelpfulName;
			Elements = new ArrayList();
			MyParent = NewParent;
			// MyParent must be set before this walk because the first step reads this.Parent; the
			// loop stops at the first Block ancestor or at the root.
			Nest i = this;
			do{
				i = i.Parent;
			}while(i!=null && !(i is Block));
			MyParentBlock = (Block)i;
		}

		/// <summary>
		/// Children are fixed first; this level is regrouped only when it mixes and/or operators
		/// with other plain script elements, and child nests do not count as plain.
		/// </summary>
		public virtual void FixBrackets(){
			object obj;
			ScriptElement se;
			bool HasLogic = false;
			bool HasNormal = false;
			for(int i=0; i<Elements.Count; i++){
				obj = Elements[i];
				if(obj is ScriptElement){
					se = (ScriptElement)obj;
					if(se.ElementType==ElementTypes.CompareLogicalAnd || se.ElementType == ElementTypes.CompareLogicalOr || se.ElementType == ElementTypes.CompareBitwiseAnd || se.ElementType == ElementTypes.CompareBitwiseOr){
						HasLogic = true;
					}else{
						HasNormal = true;
					}
				}else if(obj is Nest){
					((Nest)obj).FixBrackets();
				}
			}
			if(HasLogic){
				if(HasNormal){
					ZalneMex.Tools.WriteLine("Logic Fix " + this.GetType().Name);
				// Each operator stays at this level and each run of operands between operators
				// moves into a fresh BlockBase, so [x, &&, N] becomes [B1(x), &&, B2(N)]; moved
				// nests get their new group as Parent.
				ArrayList NewArray = new ArrayList();
				BlockBase LastBracket = new BlockBase(this, engine, HelpfulName);
					NewArray.Add(LastBracket);
					LastBlock=LastBracket;
					for(int i=0; i<Elements.Count; i++){
						obj = Elements[i];
						if(obj is ScriptElement){
							se = (ScriptElement)obj;
							if(se.ElementType==ElementTypes.CompareLogicalAnd ||se.ElementType == ElementTypes.CompareLogicalOr || se.ElementType == ElementTypes.CompareBitwiseAnd || se.ElementType == ElementTypes.CompareBitwiseOr){
						
								NewArray.Add(se);
								LastBracket = new BlockBase(this, engine, HelpfulName);
								NewArray.Add(LastBracket);
								LastBlock=LastBracket;
								
							}else{
								LastBracket.Add(se);
							}
						}else{
							((Nest)obj).Parent = LastBracket;
							LastBracket.Add(obj);
						}
					}
					Elements=NewArray;
				}
			}
		}
		public Engine engine{
			get{
				return MyEngine;
			}
		}
		public Nest Parent{
			get{
				return MyParent;
			}
			set{
				// The ParentBlock cache is refreshed only on an actual change, using the same
				// upward walk as the constructor.
				if(MyParent!=value){
					MyParent = value;
					Nest i = this;
					do{
						i = i.Parent;
					}while(i!=null && !(i is Block));
					MyParentBlock=(Block)i;
				}
			}
		}
		public Block ParentBlock{
			get{
				return MyParentBlock;
			}
		}
		public void Remove(int Index){
			// Out-of-range indexes are ignored rather than throwing.
			if(Index>=0 && Index< Elements.Count){
				Elements.RemoveAt(Index);
			}
		}
		public virtual Nest AddElement(ScriptElement NewSE, System.Text.StringBuilder ErrorString){
			// Returns the nest that is current after this element: a new child for openers, this
			// block for plain tokens and reported errors, or the parent's continuation for a
			// closing array bracket.
			switch(NewSE.ElementType){
				case ElementTypes.OpenBlock:
					return (AddBlock(new Block(this, engine, HelpfulName)));
				case ElementTypes.OpenBracket:
					return (AddBlock(new BracketBlock(this, HelpfulName)));
				case ElementTypes.OpenArray:
					return (AddBlock(new ArrayBlock(this, HelpfulName)));
				case ElementTypes.Variable:
					return (AddBlock(new VariableDeclaration(this, HelpfulName)));
				case ElementTypes.Function:
					// The function declaration becomes current but is not put into Elements here.
					return new FunctionDeclaration(this, HelpfulName);
				case ElementTypes.New:
					return (AddBlock(new NewDeclaration(this, HelpfulName)));
				case ElementTypes.Return:
					return (AddBlock(new ReturnBlock(this, HelpfulName)));
				case ElementTypes.Continue:
					return (AddBlock(new ContinueBlock(this, HelpfulName)));
				case ElementTypes.Break:
					return (AddBlock(new BreakBlock(this, HelpfulName)));
				case ElementTypes.Throw:
					return (AddBlock(new ThrowBlock(this, HelpfulName)));
				case ElementTypes.If:
					return (AddBlock(new IfElseBlock(this, HelpfulName)));
				case ElementTypes.While:
					return (AddBlock(new WhileBlock(this, HelpfulName)));
				case ElementTypes.Do:
					return (AddBlock(new DoBlock(this, HelpfulName)));
				case ElementTypes.With:
					return (AddBlock(new WithBlock(this, HelpfulName)));
				case ElementTypes.For:
					return (AddBlock(new ForBlock(this, HelpfulName)));
				case ElementTypes.Try:
					return (AddBlock(new TryCatchBlock(this, HelpfulName)));
				case ElementTypes.Switch:
					return (AddBlock(new SwitchBlock(this, HelpfulName)));
				case ElementTypes.Case:
					return (AddBlock(new CaseBlock(this, HelpfulName)));
				case ElementTypes.DefaultCase:
					return (AddBlock(new DefaultBlock(this, HelpfulName)));
				case ElementTypes.CloseArray:
					if(Parent==null){
						ErrorString.Append(new ZalneMex.Languages.LangText("~ErrorUnexpected,]"));
						return this;
					}else{
                        return (Parent.EndOfBlock());

					}
				// A stray closing brace or bracket is reported and ignored, and this block stays
				// current.
				case ElementTypes.CloseBlock:
					ErrorString.Append(new ZalneMex.Languages.LangText("~ErrorUnexpected,}"));
					return this;
				case ElementTypes.CloseBracket:
					ErrorString.Append(new ZalneMex.Languages.LangText("~ErrorUnexpected,)"));
					return this;
				// Line feeds are dropped without being stored.
				case ElementTypes.LineFeed:
					return this;
				// The operator is stored here and its right operand is parsed into a new child:
				// equality and ordering use EBracketBlock, and/or operators use BoolBracketBlock.
				case ElementTypes.CompareBitwiseAnd:
					Elements.Add(NewSE);
					return (AddBlock(new BoolBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareEquals:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareLessThan:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareLessThanEquals:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareLogicalAnd:
					Elements.Add(NewSE);
					return (AddBlock(new BoolBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareLogicalOr:
					Elements.Add(NewSE);
					return (AddBlock(new BoolBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareMoreThan:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareMoreThanEquals:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareNotEquals:
					Elements.Add(NewSE);
					return (AddBlock(new EBracketBlock(this, HelpfulName)));
				case ElementTypes.CompareBitwiseOr:
					Elements.Add(NewSE);
					return (AddBlock(new BoolBracketBlock(this, HelpfulName)));
				default:
					Elements.Add(NewSE);
					return this;
			}
		}
		public virtual Nest AddBlock(Nest NewNest){
			// If the previous child was a label, the label moves onto the new nest and the label
			// block, taken to be the last element, is removed.
			if(LastBlock is UnknownBlock){
				if(((UnknownBlock)LastBlock).UnknownType == UnknownBlockTypes.Label){
					NewNest.Label=((UnknownBlock)LastBlock).Label;
					Elements.RemoveAt(Elements.Count-1);
				}
			}
			Elements.Add(NewNest);
			LastBlock = NewNest;
			return NewNest;
		}
		public virtual void Add(object NewValue){
			Elements.Add(NewValue);
			if(NewValue is Nest){
				LastBlock = (Nest)NewValue;
			}
		}
		public virtual void Dispose(){
			for(int i=0; i<Elements.Count;i++){
				if(Elements[i] is IDisposable){
					((IDisposable)Elements[i]).Dispose();
				}
			}
			Elements.Clear();
		}
		public override string ToString(){
			return ToString(0);
		}
		/// <summary>
		/// Returns null when there are no elements, since t starts as null.
		/// </summary>
		public virtual string ToString(int Indent){
			string t = null;
			string s = null;
			for(int i=0; i<Indent;i++){
				s+="\t";
			}
			
			for(int i=0;i<Elements.Count;i++){
				if(Elements[i] is BlockBase){
					t+=((BlockBase)Elements[i]).ToString(Indent+1);
					// Inside the bracket of a for statement, a semicolon follows each nested block
					// child to separate the clauses.
					if(Parent is BracketBlock && Parent.Parent is ForBlock){
						t+=";";
					}
				}else{
					t+=Elements[i].ToString();
				}
			}
			return t;
		}
	}
}
