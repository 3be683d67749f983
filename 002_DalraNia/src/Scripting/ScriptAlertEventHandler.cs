
/*
 * Callback that receives a message and returns nothing.
 */
namespace DalraNia.Scripting
{
	public delegate void ScriptAlertEventHandler(string Message);
}
