namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// Turns a localization key into the text of the current language.
    /// </summary>
    public abstract class BaseLocalizationService
    {
        public abstract string Localize(string key);
    }
}
