/*
 * Coordinates five static content managers (localization, bundles, prank skills, prank stats,
 * tutorial) behind one lazily created singleton. Initialize starts every manager and reports a
 * single combined result through InitializeStaticContentFinished. Once that result is a success,
 * UpdateStaticContent asks the platform for the game content version config for a client version.
 * Each manager then checks its version against that config and downloads files only if it differs,
 * and UpdateStaticContentFinished reports the combined outcome and which managers downloaded. Two
 * private trackers count the outstanding managers and fire once the count reaches zero after
 * tracking starts.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Pepe.Common.FileManagement.Prank.Skills;
using Branevia.Pepe.Common.FileManagement.Prank.Stats;
using Branevia.Pepe.Common.Localization.StaticContent;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.content;
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Common.FileManagement
{
    public class PepeStaticContentManager : IPepeStaticContentManager
    {
        /// <summary>
        /// Set on first access of Instance; the constructor refuses to run once it is set.
        /// </summary>
        private static PepeStaticContentManager _instance;
        private readonly IStaticContentManager[] _staticContentManagers;
        /// <summary>
        /// True only after the last Initialize round finished with every manager succeeding;
        /// UpdateStaticContent depends on it.
        /// </summary>
        private bool _instanceInitialized;
        /// <summary>
        /// Caches a true result so the managers are no longer polled; nothing shown sets it back to
        /// false.
        /// </summary>
        private bool _isInitialized;
        private bool _isUpToDate;
        private UpdateTracker _updateTracker;

        private PepeStaticContentManager()
        {
            if (_instance != null)
                throw new InvalidOperationException(
                    "PepeStaticContentManager.Instance already exists");

            // The order here fixes the order of Initialize and MatchVersion calls and which
            // manager GetManager finds first.
            _staticContentManagers = new IStaticContentManager[5]
            {
                new OnlineLocalizationContentManager(),
                new OnlineBundleContentManager(Application.streamingAssetsPath, Application.persistentDataPath),
                new OnlinePrankSkillContentManager(),
                new OnlinePrankStatsContentManager(),
                new OnlineTutorialContentManager()
            };
        }

        public static PepeStaticContentManager Instance => _instance ?? (_instance = new PepeStaticContentManager());

        public event EventHandler<InitializeStaticContentEventArgs> InitializeStaticContentFinished;
        public event EventHandler<UpdateStaticContentEventArgs> UpdateStaticContentFinished;

        public bool IsInitialized
        {
            get
            {
                if (!_isInitialized)
                {
                    // Only a true result is kept, so a later call polls the managers again while
                    // any still reports false.
                    _isInitialized = Array.TrueForAll(_staticContentManagers, x => x.IsInitialized);
                }

                return _isInitialized;
            }
        }

        public bool IsUpToDate
        {
            get
            {
                if (!_isUpToDate)
                {
                    _isUpToDate = Array.TrueForAll(_staticContentManagers, x => x.IsUpToDate);
                }

                return _isUpToDate;
            }
        }

        /// <summary>
        /// Returns the first manager assignable to T, so a base type or interface matches the
        /// earliest entry in the array; throws ArgumentException when none matches.
        /// </summary>
        public T GetManager<T>() where T : class, IStaticContentManager
        {
            for (var i = 0; i < _staticContentManagers.Length; i++)
            {
                if (_staticContentManagers[i] is T result)
                {
                    return result;
                }
            }

            throw new ArgumentException(
                $"[PepeStaticContentManager::GetManager] IStaticContentManager type '{TypeFormat.GetBeautifiedTypeName(typeof(T))}' does not exist.");
        }

        public void Initialize()
        {
            // Each tracked manager is subscribed before its Initialize is called, so a manager
            // that finishes at once is still counted.
            var initializationTracker = new InitializationTracker(OnInitializationTrackingFinished);
            for (var i = 0; i < _staticContentManagers.Length; i++)
            {
                initializationTracker.Initialize(_staticContentManagers[i]);
            }

            // Called only after all managers are added, so a manager that finishes at once cannot
            // empty the set early and fire the result before the others are tracked.
            initializationTracker.StartTracking();
        }

        public void UpdateStaticContent(string clientVersion)
        {
            // A failed Initialize leaves this false, so the update path needs a fully successful
            // initialization first.
            if (!_instanceInitialized)
            {
                throw new InvalidOperationException(
                    "[PepeStaticContentManager::UpdateStaticContent] Instance not initialized!");
            }

            var request = new TGetGameContentVersionConfigRequest
            {
                ClientVersion = clientVersion
            };
            var getGameContentVersionConfig =
                new GetGameContentVersionConfig(request, OnGetContentConfigSuccess, OnGetContentConfigError);
            PepePlatformFacade.Instance().MakeRequest(getGameContentVersionConfig);
        }

        /// <summary>
        /// Turns the error into a service error of the Content group and hands it to the notifier;
        /// no UpdateStaticContentFinished event is raised on this path.
        /// </summary>
        private void OnGetContentConfigError(ErrorResponse errorResponse)
        {
            BaseServiceError serviceError =
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Content, errorResponse);

            ServiceFactory.Instance.Resolve<ServiceErrorNotifier>().NotifyServiceError(serviceError);
        }

        private void OnGetContentConfigSuccess(TGetGameContentVersionConfigResponse staticConfigResponse)
        {
            // A round left unfinished, as by a reset of the game after a failed download, no longer
            // reports, so its outcome does not end this one.
            _updateTracker?.Stop();
            var updateTracker = _updateTracker =
                new UpdateTracker(OnUpdateTrackingFinished);
            for (var i = 0; i < _staticContentManagers.Length; i++)
            {
                var staticContentManager = _staticContentManagers[i];
                // Each manager extracts its own CDN config from the shared response and is given
                // it through MatchVersion.
                var cdnConfig = staticContentManager.GetConfig(staticConfigResponse);
                updateTracker.Update(staticContentManager, cdnConfig);
            }

            updateTracker.StartTracking();
        }

        /// <summary>
        /// Counts outstanding manager initializations and reports once, with the AND of all their
        /// success flags.
        /// </summary>
        private class InitializationTracker
        {
            private readonly HashSet<IStaticContentManager> _initializationSet;

            private readonly Action<bool> _onFinished;
            private bool _isTrackingStarted;
            private bool _wasInitializationSuccessful;

            public InitializationTracker(Action<bool> onFinished)
            {
                _initializationSet = new HashSet<IStaticContentManager>();
                // Starts true so that a single failing manager turns the combined result false,
                // e.g. four successes and one failure report false.
                _wasInitializationSuccessful = true;
                _onFinished = onFinished;
            }

            public void Initialize(IStaticContentManager trackedManager)
            {
                _initializationSet.Add(trackedManager);
                trackedManager.InitializationFinished += OnInitializationFinished;
                trackedManager.Initialize();
            }

            public void StartTracking()
            {
                _isTrackingStarted = true;
                CheckInitializationFinished();
            }

            private void CheckInitializationFinished()
            {
                // Needs both conditions, so finishing before StartTracking does not report and
                // StartTracking reports at once if all are already done.
                if (_isTrackingStarted && _initializationSet.Count <= 0)
                {
                    _onFinished?.Invoke(_wasInitializationSuccessful);
                }
            }

            private void OnInitializationFinished(object sender, InitializationEventArgs e)
            {
                var trackedManager = (IStaticContentManager) sender;
                // Unsubscribes so a repeated event from the same manager is not handled by this
                // tracker again.
                trackedManager.InitializationFinished -= OnInitializationFinished;
                _initializationSet.Remove(trackedManager);
                _wasInitializationSuccessful &= e.Success;
                CheckInitializationFinished();
            }
        }

        /// <summary>
        /// Tracks one update round, where each manager first matches its version and then updates
        /// files only on a mismatch; it finishes when every manager has left the pending set.
        /// </summary>
        private class UpdateTracker
        {
            /// <summary>
            /// Holds each pending manager's config until UpdateFiles needs it; Dictionary.Add
            /// throws if the same manager is added twice.
            /// </summary>
            private readonly Dictionary<IStaticContentManager, IStaticContentCdnConfig> _cdnMap;

            private readonly Action<bool, List<IStaticContentManager>> _onFinished;
            private readonly HashSet<IStaticContentManager> _toUpdateSet;
            private readonly List<IStaticContentManager> _updatedList;
            private bool _isTrackingStarted;
            private bool _wasUpdateSuccessful;

            public UpdateTracker(Action<bool, List<IStaticContentManager>> onFinished)
            {
                _toUpdateSet = new HashSet<IStaticContentManager>();
                _updatedList = new List<IStaticContentManager>();
                _cdnMap = new Dictionary<IStaticContentManager, IStaticContentCdnConfig>(4);
                _wasUpdateSuccessful = true;
                _onFinished = onFinished;
            }

            public void StartTracking()
            {
                _isTrackingStarted = true;
                CheckUpdateFinished();
            }

            /// <summary>
            /// Detaches from managers still pending; those that finished already removed their own
            /// handlers.
            /// </summary>
            public void Stop()
            {
                foreach (var trackedManager in _toUpdateSet)
                {
                    trackedManager.MatchVersionFinished -= OnVersionMatchFinished;
                    trackedManager.UpdateFilesFinished -= OnUpdateFilesFinished;
                }
            }

            public void Update(IStaticContentManager trackedManager, IStaticContentCdnConfig cdnConfig)
            {
                _toUpdateSet.Add(trackedManager);
                _cdnMap.Add(trackedManager, cdnConfig);
                // Subscribed before MatchVersion for the same reason as in InitializationTracker:
                // a synchronous reply is still seen.
                trackedManager.MatchVersionFinished += OnVersionMatchFinished;
                trackedManager.MatchVersion(cdnConfig);
            }

            private void CheckUpdateFinished()
            {
                if (_isTrackingStarted && _toUpdateSet.Count <= 0)
                {
                    _onFinished?.Invoke(_wasUpdateSuccessful, _updatedList);
                }
            }

            private void OnVersionMatchFinished(object sender, MatchVersionEventArgs e)
            {
                var trackedManager = (IStaticContentManager) sender;
                trackedManager.MatchVersionFinished -= OnVersionMatchFinished;
                if (e.Success)
                {
                    // A matching version ends this manager's part without a download, so it is not
                    // placed in the updated list.
                    if (e.MatchesVersion)
                    {
                        _cdnMap.Remove(trackedManager);
                        _toUpdateSet.Remove(trackedManager);
                        // e.Success is true on this branch, so the combined flag is left
                        // unchanged.
                        _wasUpdateSuccessful &= e.Success;
                        CheckUpdateFinished();
                    }
                    else
                    {
                        // On a mismatch the manager stays pending and the stored config is passed
                        // to UpdateFiles; completion then comes from OnUpdateFilesFinished.
                        trackedManager.UpdateFilesFinished += OnUpdateFilesFinished;
                        trackedManager.UpdateFiles(_cdnMap[trackedManager]);
                    }
                }
                else
                {
                    // A failed version match ends the manager's part and makes the round's result
                    // false, without trying to update files.
                    _cdnMap.Remove(trackedManager);
                    _toUpdateSet.Remove(trackedManager);
                    _wasUpdateSuccessful &= e.Success;
                    CheckUpdateFinished();
                }
            }

            private void OnUpdateFilesFinished(object sender, UpdateFilesEventArgs e)
            {
                var trackedManager = (IStaticContentManager) sender;
                trackedManager.UpdateFilesFinished -= OnUpdateFilesFinished;
                _cdnMap.Remove(trackedManager);
                _toUpdateSet.Remove(trackedManager);
                _wasUpdateSuccessful &= e.Success;
                // Added whether or not the download succeeded, so the list names managers that
                // attempted an update. For example, with two matching versions and three downloads
                // of which one fails, the round reports false with three managers listed.
                _updatedList.Add(trackedManager);
                CheckUpdateFinished();
            }
        }

        private void OnInitializationTrackingFinished(bool wasSuccessful)
        {
            // Overwritten on each initialization result, so a later failed Initialize blocks
            // UpdateStaticContent again.
            _instanceInitialized = wasSuccessful;
            InitializeStaticContentFinished?.Invoke(this, new InitializeStaticContentEventArgs(wasSuccessful));
        }

        private void OnUpdateTrackingFinished(bool wasSuccessful,
            List<IStaticContentManager> updatedContentManagers)
        {
            // The list passed on is the tracker's own list, holding the managers that attempted a
            // file update in that round.
            UpdateStaticContentFinished?.Invoke(this,
                new UpdateStaticContentEventArgs(wasSuccessful, updatedContentManagers));
        }
    }
}
