/*
 * Declares how a button arranges its content; only a text arrangement exists.
 */
namespace Uninstall.Controls
{
    public enum ButtonArrangements
    {
        Text
    }
}
