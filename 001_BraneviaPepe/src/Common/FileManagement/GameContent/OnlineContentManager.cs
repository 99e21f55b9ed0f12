/*
 * Drives one content type through a fixed sequence. Initialize comes first, then GetConfig reads
 * this type's version and CDN path from the server response. MatchVersion then compares that
 * version with the persistent and streaming assets version files, and UpdateFiles acts on the
 * comparison. Each asynchronous stage ends by raising its event, and the match result is held in a
 * field between MatchVersion and UpdateFiles. TEGameContentTypeExtensions supplies the lowercase
 * id used in CDN paths and version file names.
 */
using Branevia.Pepe.Common.FileManagement.GameContent.Decoupling;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;
using System;

namespace Branevia.Pepe.Common.FileManagement.GameContent
{
    public class OnlineContentManager<T> : IStaticContentManager
    {
        protected GameContentVersion.TEGameContentType _type;

        protected IContentIO<T> _contentIO;
        protected IContentVersionFileIO _versionFileIO;
        protected IContentUpdater<T> _contentUpdater;

        public event EventHandler<InitializationEventArgs> InitializationFinished;
        public event EventHandler<MatchVersionEventArgs> MatchVersionFinished;
        public event EventHandler<UpdateFilesEventArgs> UpdateFilesFinished;

        public virtual bool IsEssentialManager { get { return false; } }
        public bool IsInitialized { get; private set; }
        public bool IsUpToDate { get; set; }

        private enum EMatchVersionResult
        {
            NoMatch,
            StreamingAssetsVersionMatched,
            PersistenceVersionMatched,
        }

        /// <summary>
        /// Set only by OnMatchResult and read by UpdateFiles. Before any match it holds NoMatch,
        /// the enum's zero value, so an early UpdateFiles call downloads.
        /// </summary>
        private EMatchVersionResult _matchResult;

        public string ContentFolder { get { return _contentIO.ContentPath; } } 
        public string ContentVersion { get; private set; }

        public OnlineContentManager(GameContentVersion.TEGameContentType type, string streamingAssetsPath, string persistentDataPath, IContentIO<T> contentIO, IContentVersionFileIO versionFileIO = null, IContentUpdater<T> contentUpdater = null)
        {
            _type = type;
            _contentIO = contentIO;
            _versionFileIO = versionFileIO ?? new DefaultContentVersionFileIO(type, streamingAssetsPath, persistentDataPath);
            _contentUpdater = contentUpdater ?? new DefaultContentUpdater<T>(_versionFileIO, _contentIO);
        }

        public void Initialize()
        {
            IsInitialized = true;
            if (InitializationFinished != null)
                InitializationFinished(this, new InitializationEventArgs(true));
        }

        public IStaticContentCdnConfig GetConfig(GameContentVersion.TGetGameContentVersionConfigResponse response)
        {
            var gameContentUrl = response.GameContentInfo.CdnPath;
            var version = response.GameContentInfo.GameContentVersion[_type]; 
            ContentVersion = version;
            if (string.IsNullOrEmpty(ContentVersion))
            {
                throw new ArgumentException("GameContentVersion not found for " + _type);
            }

            var cdnPath = string.Format("https://{0}/{1}/", gameContentUrl, _type.ToId());

            var cdnConfig = new DefaultStaticContentCdnConfig(cdnPath, version);
            _contentIO.SetConfig(cdnConfig);
            return cdnConfig;
        }

        public void MatchVersion(IStaticContentCdnConfig cdnConfig)
        {
            // The persistent version is checked first and synchronously, and the comparison
            // ignores case, so V1 and v1 match. Only when this check fails is the streaming assets
            // version loaded, and the event then fires from that callback. IsUpToDate is set here
            // only for a persistent match; other outcomes leave it until FinishUpdateFiles.
            if (string.Equals(_versionFileIO.GetPersistentVersion(), cdnConfig.Version, StringComparison.OrdinalIgnoreCase))
            {
                IsUpToDate = true;
                OnMatchResult(EMatchVersionResult.PersistenceVersionMatched);
            }
            else
            {
                _versionFileIO.GetStreamingAssetsVersion((streamingVersion) => { OnStreamingAssetsVersionLoaded(streamingVersion, cdnConfig.Version); });
            }
        }

        private void OnStreamingAssetsVersionLoaded(string streamingVersion, string receivedVersion)
        {
            // A missing streaming version file yields null, which gives NoMatch.
            OnMatchResult(string.Equals(streamingVersion, receivedVersion, StringComparison.OrdinalIgnoreCase) ? EMatchVersionResult.StreamingAssetsVersionMatched : EMatchVersionResult.NoMatch);
        }

        private void OnMatchResult(EMatchVersionResult matchResult)
        {
            _matchResult = matchResult;
            if (MatchVersionFinished != null)
                MatchVersionFinished(this, new MatchVersionEventArgs(true, _matchResult != EMatchVersionResult.NoMatch));
        }

        public void UpdateFiles(IStaticContentCdnConfig cdnConfig)
        {
            // A persistent match keeps the existing files, a streaming match unpacks the shipped
            // copy, and any other result downloads cdnConfig.Version from the CDN.
            switch (_matchResult)
            {
                case EMatchVersionResult.PersistenceVersionMatched:
                    _contentUpdater.UpdateWithPersistentDataVersion(FinishUpdateFiles);
                    break;

                case EMatchVersionResult.StreamingAssetsVersionMatched:
                    _contentUpdater.UpdateWithStreamingAssetsVersion(cdnConfig.Version, FinishUpdateFiles);
                    break;

                default:
                    _contentUpdater.UpdateFromReceivedVersion(cdnConfig.Version, FinishUpdateFiles);
                    break;
            }
        }

        private void FinishUpdateFiles(bool wasSuccessful)
        {
            // A failed update leaves the content out of date, so a later update round waits for it.
            IsUpToDate = wasSuccessful;
            if (UpdateFilesFinished != null)
                UpdateFilesFinished(this, new UpdateFilesEventArgs(wasSuccessful));
        }
    }

    public static class TEGameContentTypeExtensions
    {
        public static string ToId(this GameContentVersion.TEGameContentType type)
        {
            // BUNDLES maps explicitly to bundles. Every other type uses its enum name lowercased
            // with ToLower, which follows the current culture.
            if(type == GameContentVersion.TEGameContentType.BUNDLES)
            {
                return "bundles";
            }
            return type.ToString().ToLower();
        }
    }
}
