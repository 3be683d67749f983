/*
 * Four flow outcomes; None is zero and so the default.
 */
using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting
{
	public enum FlowTypes
	{
		None,
		Break,
		Continue,
		Return
	}
}
