using UnityEngine;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// A language the texts are shown in, and the asset bundle path of the font mapping its
    /// script needs (none for languages the default fonts cover).
    /// </summary>
    public class LanguageConfig
    {
        public SystemLanguage Language;
        public string FontMappingBundlePath;

        /// <summary>
        /// Scripts that the default fonts lack.
        /// </summary>
        private static readonly string[] _exoticLanguages =
        {
            "Japanese", "Korean", "Chinese", "ChineseSimplified", "ChineseTraditional", "Russian", "Thai", "Arabic"
        };

        public static LanguageConfig For(SystemLanguage language)
        {
            string name = language.ToString();
            return new LanguageConfig
            {
                Language = language,
                FontMappingBundlePath = System.Array.IndexOf(_exoticLanguages, name) >= 0 ? "fonts/" + name.ToLowerInvariant() : null
            };
        }
    }
}
