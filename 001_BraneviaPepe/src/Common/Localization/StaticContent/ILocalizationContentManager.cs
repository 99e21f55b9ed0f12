/*
 * Adds the content version, the language and the localization file, returned as a string, to the
 * static content manager.
 */
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Common.Localization.StaticContent
{
    public interface ILocalizationContentManager : IStaticContentManager
    {
        string ContentVersion { get; }
        LanguageConfig Language { get; }
        string GetLocalizationFile();
    }
}
