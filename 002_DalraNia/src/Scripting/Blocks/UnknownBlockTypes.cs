/*
 * Three kinds for a block not yet classified; SetVariable is zero.
 */
namespace DalraNia.Scripting.Blocks
{
	public enum UnknownBlockTypes
	{
		SetVariable,Expression,Label
	}
}
