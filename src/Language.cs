/// <summary>
/// The game's languages, in the order of LocalizedLanguageNames.NAMES (the options screen casts the
/// list index to this enum). English, 0, needs no translation table.
/// </summary>
public enum Language
{
    English,
    French,
    Italian,
    German,
    Spanish,
    BrazilianPortuguese,
    Turkish,
    Russian,
    Japanese,
    Korean,
    ChineseSimplified,
    ChineseTraditional
}
