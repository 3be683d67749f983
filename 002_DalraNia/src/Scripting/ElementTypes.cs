/*
 * Element kinds for the script language: brackets and blocks, assignment, arithmetic and bitwise
 * operators, comparisons, keywords such as if, for, switch and try, and literal kinds such as
 * String, Number and NaN. Unknown is zero and so the default, and ScriptObject.Operate takes one
 * of these to pick its operation.
 */
using System;
using System.Diagnostics;
using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting
{
	public enum ElementTypes
	{
		Unknown,Empty,OpenBlock,CloseBlock,OpenBracket,CloseBracket,OpenArray,CloseArray,
		SetVariable,EndOfLine,TypeOf,PreDecrement,PreIncrement,Plus,Minus,Times,Divide,
		String,Colon,Switch,DefaultCase,Break,True,False,Return,Function,Throw,LineFeed,
		CompareEquals,If,CompareLogicalAnd,Conditional,Variable,CompareMoreThan,CompareLessThan,
		Else,CompareNotEquals,CompareLessThanEquals,CompareMoreThanEquals,Not,For,New,Number,
		CompareLogicalOr,Dot,With,Modulus,CompareBitwiseAnd,CompareBitwiseOr,LogicalNot,Boolean,
		Case,Xor,LeftShift,RightShift,RightShiftUnsigned,Comma,Delete,Void,Decrement,Increment,
		Identity,NonIdentity,Continue,Do,While,In,NaN,Infinity,Undefined,Try,Catch,Finally
	}
}
