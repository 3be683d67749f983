/*
 * Names four stages of an install run: warning, installing, finished and failed.
 */
namespace Uninstall
{
    internal enum InstallStates
    {
        Warning, Installing, Finished, Failed
    }
}
