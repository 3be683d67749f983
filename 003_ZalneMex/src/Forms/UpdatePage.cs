/*
 * Declares seven UpdatePage values, from Start at 0 to MajorUpdate at 6. With no access modifier,
 * the enum is internal to the assembly.
 */
using System.Windows.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Forms;

namespace ZalneMex.Forms
{
    #region UPDATE ENUMS and SETTINGS

    enum UpdatePage
    {
        Start,
        Checking,
        UpToDate,
        Downloading,
        Error,
        Install,
        MajorUpdate
    }

    #endregion
}
