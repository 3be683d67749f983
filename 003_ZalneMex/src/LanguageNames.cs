/*
 * Lists 39 languages in a public enum with implicit values in declaration order, from Arabic at 0
 * to Vietnamese at 38; USEnglish sits at 8, between Dutch and Estonian.
 */
using ZalneMex.Languages;

namespace ZalneMex
{
    #region ENUMS

    #region LANGUAGE NAMES

    public enum LanguageNames
    {
        Arabic,Bulgarian,Catalan,ChineseSimplified,ChineseTraditional,Czech,Danish,Dutch,USEnglish,Estonian,
        Finnish,French,German,Greek,HaitianCreole,Hebrew,Hindi,HmongDaw,Hungarian,Indonesian,Italian,Japanese,
        Korean,Latvian,Lithuanian,Norwegian,Persian,Polish,Portuguese,Romanian,Russian,Slovak,Slovenian,Spanish,Swedish,
        Thai,Turkish,Ukrainian,Vietnamese
    }

    #endregion

    #endregion
}
