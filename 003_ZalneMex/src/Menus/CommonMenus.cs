/*
 * Declares CommonMenus, twenty-one standard menu commands such as Quit, Open, Undo and Paste.
 */
namespace ZalneMex.Menus
{
    #region ENUMS

    public enum CommonMenus
    {
        Quit, New, Open, Save, SaveAs, Undo, Redo, Duplicate, SelectAll, SelectNone, Rename, Delete, Move, Resize, Rotate, Align, Transform, Cut, Copy, Paste, Close
    }

    #endregion
}
