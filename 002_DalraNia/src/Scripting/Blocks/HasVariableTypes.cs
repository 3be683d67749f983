
/*
 * Five variable kinds; None is zero and so the default.
 */
namespace DalraNia.Scripting.Blocks
{
	public enum HasVariableTypes
	{
		None,Variable,Function,Property,RunFunction
	}
}
