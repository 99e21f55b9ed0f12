using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.Localization.LocDirect.LocalizeDirect;
using Branevia.Pepe.Common.Localization.StaticContent;
using LitJson;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// The locale of the downloaded localization content: the current language's file holds a
    /// LocalizeDirectToCsvMapper as JSON. It becomes ready when the content manager has the file,
    /// and again on every Reload.
    /// </summary>
    public class LocInternalImpl : ILocale
    {
        private readonly ILocalizationContentManager _manager;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public LocInternalImpl()
        {
            _manager = PepeStaticContentManager.Instance.GetManager<ILocalizationContentManager>();
            _manager.InitializationFinished += OnInitializationFinished;
            _manager.MatchVersionFinished += OnMatchVersionFinished;
            _manager.UpdateFilesFinished += OnUpdateFilesFinished;
            if (_manager.IsInitialized)
            {
                Reload();
            }
        }

        public Action OnReady { get; set; }

        public bool Initialized { get; private set; }

        public LanguageConfig CurrentLanguage
        {
            get { return _manager.Language; }
        }

        /// <summary>
        /// A key without text gives the key itself.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }

        public bool HasLocalizedString(string key)
        {
            return key != null && _texts.ContainsKey(key);
        }

        /// <summary>
        /// Reads the texts from the given JSON, or from the current language's file.
        /// </summary>
        public void Reload(string content = null)
        {
            content = content ?? _manager.GetLocalizationFile();
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            LocalizeDirectToCsvMapper mapper = JsonMapper.ToObject<LocalizeDirectToCsvMapper>(content);
            _texts = mapper.LocalizationKeyValue ?? new Dictionary<string, string>();
            Initialized = true;
            if (OnReady != null)
            {
                OnReady();
            }
        }

        private void OnInitializationFinished(object sender, InitializationEventArgs e)
        {
            if (e.Success)
            {
                Reload();
            }
        }

        private void OnMatchVersionFinished(object sender, MatchVersionEventArgs e)
        {
            if (e.Success && e.MatchesVersion)
            {
                Reload();
            }
        }

        private void OnUpdateFilesFinished(object sender, UpdateFilesEventArgs e)
        {
            if (e.Success)
            {
                Reload();
            }
        }
    }
}
