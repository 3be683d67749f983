/*
 * Callback that takes a message and a default value and returns a string.
 */
using DalraNia.Animation;

namespace DalraNia.Scripting
{
	public delegate string ScriptPromptEventHandler(string Message,string DefaultValue);

}
