/*
 * Declares the GridSizes enum with three named sizes for grids.
 */
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;

namespace ZalneMex.Controls
{
    #region ENUM

    public enum GridSizes
    {
        Symbol, Demo, EasingType
    }

    #endregion
}
