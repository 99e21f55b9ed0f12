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

        public static LanguageConfig For(SystemLanguage language)
        {
            string fontMapping = null;
            switch (language)
            {
                case SystemLanguage.Japanese:
                case SystemLanguage.Korean:
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Russian:
                case SystemLanguage.Thai:
                case SystemLanguage.Arabic:
                    fontMapping = "fonts/" + language.ToString().ToLowerInvariant();
                    break;
            }

            return new LanguageConfig { Language = language, FontMappingBundlePath = fontMapping };
        }
    }
}
