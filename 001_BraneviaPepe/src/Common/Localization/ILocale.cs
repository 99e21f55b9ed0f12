/*
 * Locale contract: keyed string lookup, readiness through Initialized and OnReady, and Reload with
 * optional content that defaults to null.
 */
using System;

namespace Branevia.Pepe.Common.Localization
{
    public interface ILocale
    {
        Action OnReady { get; set; }
        bool Initialized { get; }
        LanguageConfig CurrentLanguage { get; }
        string GetLocalizedString(string key);
        bool HasLocalizedString(string key);
        void Reload(string content = null);
    }
}
