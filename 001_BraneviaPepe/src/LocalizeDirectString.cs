/// <summary>
/// Carries one string entry: its key, default English text, localized value, language code, context
/// and an IsInLocalizeDirect flag.
/// </summary>
public class LocalizeDirectString
{
    public string Key { get; set; }
    public string EnglishDefaultText { get; set; }
    public string LocalizedValue { get; set; }
    public string LanguageCode { get; set; }
    public bool IsInLocalizeDirect { get; set; }
    public string Context { get; set; }
}
