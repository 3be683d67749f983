/*
 * Four bracket block kinds; Function is zero and so the default.
 */
using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Blocks
{
	public enum BracketBlockTypes
	{
		Function,FunctionCall,For,Normal
	}
}
