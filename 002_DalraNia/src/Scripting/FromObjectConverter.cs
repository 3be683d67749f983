/*
 * Single-method contract for types that fill themselves from an arbitrary object.
 */
using DalraNia.Animation;

namespace DalraNia.Scripting
{
	public interface FromObjectConverter
	{
		void FromObject(object Obj);
	}
}
