using DalraNia.Animation;
using DalraNia.Scripting.Brackets;

namespace DalraNia.Scripting
{
	/// <summary>
	/// Fills a script value from a .NET object.
	/// </summary>
	public interface FromObjectConverter
	{
		void FromObject(object Obj);
	}
}
