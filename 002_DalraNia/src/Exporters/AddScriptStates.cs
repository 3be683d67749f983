/*
 * Five states named for plain text, comments and quoted strings; None is zero.
 */
namespace DalraNia.Exporters
{
	internal enum AddScriptStates
	{
		None,
		InComment,
		InMultiComment,
		InSingleQuote,
		InDoubleQuote
	}
}
