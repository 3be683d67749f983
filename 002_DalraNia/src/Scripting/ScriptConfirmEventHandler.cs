
/*
 * Callback that receives a message and returns a bool answer.
 */
namespace DalraNia.Scripting
{
	public delegate bool ScriptConfirmEventHandler(string Message);
}
