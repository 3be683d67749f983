/*
 * Declares two callback signatures: one with no arguments and one taking a single object.
 */
namespace Uninstall
{
    public delegate void VEmpty();

    public delegate void VObject(object Value);
}
