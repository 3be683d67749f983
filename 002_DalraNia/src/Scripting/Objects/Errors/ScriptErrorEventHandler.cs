/*
 * Event handler delegate taking a sender object and ScriptErrorEventArgs.
 */
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Objects.Errors
{
	public delegate void ScriptErrorEventHandler(object Sender,ScriptErrorEventArgs Error);
}
