namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// The root "this" of an engine: a plain object that scripts outside any function can hold
	/// values on.
	/// </summary>
	public sealed class ThisObject : ObjectBase
	{
		public ThisObject(Engine NewEngine) : base("Object", NewEngine)
		{
			defined = true;
		}
	}
}
