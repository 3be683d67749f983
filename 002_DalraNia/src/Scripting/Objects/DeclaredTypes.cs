/*
 * Three declaration kinds; Normal is zero and so the default.
 */
namespace DalraNia.Scripting.Objects
{
	public enum DeclaredTypes
	{
		Normal,Constructor,Static
	}
}
