namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// Raised when the texts of the current language are loaded.
    /// </summary>
    public class LocalizationReadyMessage
    {
    }
}
