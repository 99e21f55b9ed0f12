/*
 * Gives the base content manager the localization files' names and folders. Answering the server's
 * version response also records the content version. GetLocalizationFile reads the device
 * language's file from the folder the base class unpacked into.
 */
using System.IO;
using Branevia.Pepe.Common.FileManagement;
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Common.Localization.StaticContent
{
    /// <summary>
    /// Localization content kept up to date by the base class's version check and download: one
    /// "&lt;Language&gt;.json" file per language in the content folder. The language is the
    /// device's.
    /// </summary>
    public class OnlineLocalizationContentManager : BaseStaticContentManager, ILocalizationContentManager
    {
        /// <summary>
        /// These folders are relative. The constructor puts them under the read-only streaming
        /// assets path and under the writable persistent data path.
        /// </summary>
        private const string _internalFolder = "LocalizationData/";
        private const string _contentFolder = "LocalizationData/Content/";

        public OnlineLocalizationContentManager()
            : base(new BaseStaticContentManagerCtorData
            {
                VersionFilename = "LocalizationVersion.data",
                StreamingVersionFolder = Application.streamingAssetsPath + "/" + _internalFolder,
                PersistentVersionFolder = Application.persistentDataPath + "/" + _internalFolder,
                CompressedContentFilename = "LocalizationCompressed.tgz",
                StreamingCompressedContentFolder = Application.streamingAssetsPath + "/" + _contentFolder,
                PersistentContentInflateFolder = Application.persistentDataPath + "/" + _contentFolder
            })
        {
            // The language is fixed once at construction from Application.systemLanguage, as
            // LanguageConfig.For maps it, and a later change on the device is not picked up.
            Language = LanguageConfig.For(Application.systemLanguage);
        }

        public override bool IsEssentialManager
        {
            get { return true; }
        }

        /// <summary>
        /// Stays null until GetConfig has run with a server response.
        /// </summary>
        public string ContentVersion { get; private set; }

        public LanguageConfig Language { get; private set; }

        /// <summary>
        /// The current language's file, or null while there is none.
        /// </summary>
        public string GetLocalizationFile()
        {
            // ContentFolder comes from the base class. While it is empty there is nothing to read.
            if (string.IsNullOrEmpty(ContentFolder))
            {
                return null;
            }

            // The file name is Language.Language plus ".json". A missing file also gives null, so
            // callers cannot tell it apart from having no folder.
            string path = Path.Combine(ContentFolder, Language.Language + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public override IStaticContentCdnConfig GetConfig(TGetGameContentVersionConfigResponse response)
        {
            // Stored as well as returned, so ContentVersion reports the version that was last
            // requested.
            ContentVersion = response.GameContentInfo.GameContentVersion[TEGameContentType.Localization];
            return new DefaultStaticContentCdnConfig("https://" + response.GameContentInfo.CdnPath + "/localization/", ContentVersion);
        }
    }
}
