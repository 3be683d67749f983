/*
 * Declares four delegate shapes that take a NestItem: one maps a string to a string, one tests a
 * string, one acts on the item alone, and one acts on it with X and Y.
 */
using System.Windows.Forms;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    #region DELEGATES

    public delegate string StringNestItemString(ZalneMex.Controls.NestItem Item, string Value);
    public delegate bool BoolNestItemString(ZalneMex.Controls.NestItem Item, string Value);
    public delegate void VNestItem(ZalneMex.Controls.NestItem Item);
    public delegate void VNestItemXY(ZalneMex.Controls.NestItem Item, int X, int Y);

    #endregion
}
