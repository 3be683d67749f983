/*
 * Declares the internal LPage enum of seven page identifiers, numbered 0 to 6 in order.
 */
using System.Windows.Forms;
using ZalneMex.Controls;
using ZalneMex.Help;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;

namespace ZalneMex.Forms
{
    #region ENUMS
    internal enum LPage { Warning, TChoice, LK, UpLK, T, AOffline, Interface };
    #endregion
}
