/*
 * Gathers the enums and small interfaces shared by the controls: addition kinds, button
 * arrangements, dialog button kinds, key control flags, keyboard kinds and scroll bar choices. It
 * also holds the contracts for key shortcuts, multi-choose nesting, size refresh and named
 * property input.
 */
using System;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    #region ENUMS

    public enum Additions
    {
        None, New, ContainsNew, Check, ActiveTick
    }

    public enum ButtonArrangements
    {
        Text, Symbol, SymbolLeftText, SubText, SubTextTopLeft, SymbolBottom, Left, Right, ImageOnly
    }

    public enum DialogButtonTypes
    {
        AutoOK, AutoCancel, AutoYes, AutoNo, OK, Cancel, Yes, No, Add, OpenOutputFolder, Export, Import, Close, Select, Browse, ShowList
    }

    /// <summary>
    /// Marked Flags so values combine with bitwise OR; each member is its own power of two, from 1
    /// up to 524288.
    /// </summary>
    [Flags]
    public enum KeyControlTypes
    {
        /// <summary>
        /// None is 1 rather than 0, so it is a real bit that can be set and tested alongside the
        /// others.
        /// </summary>
        None = 1,
        Move = 2,
        Resize = 4,
        Rotate = 8,
        Delete = 16,
        Rename = 32,
        Duplicate = 64,
        Menu = 128,
        Button = 256,
        Text = 512,
        SymbolsNoSpace = 1024,
        Basic = 2048,
        YesNo = 4096,
        Control = 8192,
        Letter = 16384,
        Number = 32768,
        Select = 65536,
        SelectNone = 131072,
        Shortcut = 262144,
        /// <summary>
        /// Shortcuts is the highest bit. For All, 1048575 is 2^20 - 1, covering every bit from 1
        /// through 524288; clearing the None bit from it gives 1048574.
        /// </summary>
        Shortcuts = 524288,
        /// <summary>
        /// Every key type except None.
        /// </summary>
        All = 1048575 & ~None
    }

    public enum KeyboardTypes
    {
        Full, Text, Name, EMail, Url, Number, Decimal, NumberPM, DecimalPM, Password, PhoneNumber, Postcode, Username, None, Variable
    }

    public enum ScrollControlBars
    {
        /// <summary>
        /// All and VScroll are aliases holding the same values as Both and Vertical, so they
        /// compare equal to them.
        /// </summary>
        None, Vertical, Horizontal, Both, All = Both, VScroll = Vertical
    }

    #endregion

    #region INTERFACES

    public interface IKeyControl
    {
        KeyControlTypes AllowedKeyTypes { get; }
        bool RunShortcut(string NewId);
    }

    public interface INestChoose
    {
        bool AllowMultiChoose { get; }
        bool Chosen { get; set; }
    }

    public interface IScrollControl
    {
        void Refresh(int NewParentWidth, int NewParentHeight);
    }

    internal interface PropertyInput
    {
        LangText Name { get; set; }
    }

    #endregion
}
