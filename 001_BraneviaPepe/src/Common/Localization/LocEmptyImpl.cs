/*
 * Implements ILocale so that nothing is translated: every key comes back unchanged, every key
 * counts as present, and the locale reports itself initialized at once. Reload ignores its input.
 * Only CurrentLanguage carries real data, which it reads from the localization content manager.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.Localization.StaticContent;

namespace Branevia.Pepe.Common.Localization
{
    public class LocEmptyImpl : ILocale
    {
        private Dictionary<string, string> _data;
        private readonly ILocalizationContentManager _manager;

        public LocEmptyImpl()
        {
            // The manager is fetched once here, so CurrentLanguage always reflects that instance's
            // Language.
            _manager = PepeStaticContentManager.Instance.GetManager<ILocalizationContentManager>();
        }

        public bool Initialized { get { return true; } }
        public string GetLocalizedString(string key) { return key; }
        public bool HasLocalizedString(string key) { return true; }
        public Action OnReady { get; set; }

        public LanguageConfig CurrentLanguage { get { return _manager.Language; } }

        public void Reload(string content) { }
    }
}
