/*
 * Contract for anything that exposes a read-only Name string.
 */
namespace DalraNia.Scripting.Objects
{
	public interface IDeclaredName
	{
		string Name { get;}
	}
}
