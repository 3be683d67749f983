/*
 * Lists the languages the program can name, one member per language, with US English among them.
 * Each member is a plain enum value numbered by its position, starting at zero. Inserting or
 * reordering members changes the number of every member after it.
 */
namespace Uninstall
{
    public enum LanguageNames
    {
        Arabic,
        Bulgarian,
        Catalan,
        ChineseSimplified,
        ChineseTraditional,
        Czech,
        Danish,
        Dutch,
        USEnglish,
        Estonian,
        Finnish,
        French,
        German,
        Greek,
        HaitianCreole,
        Hebrew,
        Hindi,
        HmongDaw,
        Hungarian,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Latvian,
        Lithuanian,
        Norwegian,
        Persian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        Slovak,
        Slovenian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
        Ukrainian,
        Vietnamese
    }
}
