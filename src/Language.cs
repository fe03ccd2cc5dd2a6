/// <summary>
/// Languages that LanguageUI passes to LocalizationManager.SetLanguage when a button is clicked.
/// </summary>
public enum Language
{
    Default,
    Chinese_TW,
    Chinese_CN,
    Japanese,
    English,
    Korean,
}
