/*
 * Downloads asset bundles one at a time with UnityWebRequest, driven by an Update method that is
 * subscribed to EventProxy.OnUpdate only while the queue is not Off. QueueDownload files each
 * BundleEntry into one of four AssetBundleQueues by its status and blocker flag. StartNextDownload
 * takes entries from the initial, blocking and background queues, in that order of priority.
 * Update moves between Waiting, Downloading and ExponentialBackoff: a finished request raises
 * completion or failure events, and a failure waits a growing backoff delay before retrying the
 * same bundle. A pending asset-unload request takes precedence in Waiting and backoff, so no new
 * request starts until Resources.UnloadUnusedAssets finishes.
 */
using System;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;
using Frictionless;
using UnityEngine;
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetBundleDownloadQueue
    {
        /// <summary>
        /// Off means Update is not subscribed; every other state keeps the per-frame listener
        /// attached.
        /// </summary>
        private enum AssetBundleQueueState
        {
            Downloading,
            Waiting,
            ExponentialBackoff,
            Off
        }

        public event Action<BundleEntry, byte[]> OnDownloadComplete;
        public event Action<BundleEntry, string> OnDownloadFailed;
        public event Action OnInitialContentDone;
        public event Action OnBlockingContentDone;
        public event Action OnBackgroundContentDone;
        public event Action OnOptionalContentDone;
        public event Action<BundleEntry> OnBundleQueued;

        /// <summary>
        /// Set by the first constructor call, either directly or through the lazy Instance getter.
        /// </summary>
        private static          AssetBundleDownloadQueue _instance;
        public readonly         AssetBundleQueue         InitialContent;
        public readonly         AssetBundleQueue         BlockingContent;
        public readonly         AssetBundleQueue         BackgroundContent;
        /// <summary>
        /// GetNextDownloadFromQueues never takes entries from this queue; they are only downloaded
        /// after QueueDownload moves them into the blocking or background queue.
        /// </summary>
        public readonly         AssetBundleQueue         OptionalContent;
        private                 AssetBundleQueueState    _state;
        /// <summary>
        /// The single request in flight; non-null means a download is running or has finished but
        /// not yet been processed.
        /// </summary>
        private                 UnityWebRequest          _webRequest;
        /// <summary>
        /// Kept through backoff so that a retry requests the same bundle; cleared after success or
        /// after the retry limit requeues it.
        /// </summary>
        private                 BundleEntry              _currentBundleEntry;
        /// <summary>
        /// Only stops new requests from starting; a request already sent keeps running and is still
        /// processed.
        /// </summary>
        private                 bool                     _paused;
        private readonly        FibonacciBackoff         _fibonacciBackoff;
        /// <summary>
        /// Frame time accumulated during backoff, compared against the backoff's
        /// CurrentWaitingTime.
        /// </summary>
        private                 float                    _waitingTime;
        private                 AsyncOperation           _unloadAssetOp;

        public AssetBundleDownloadQueue()
        {
            // A second construction logs an error and leaves _instance pointing at the first
            // object.
            if (_instance != null)
            {
                Debug.LogError("Only one instance of the AssetBundleDownloadQueue is allowed.");
                return;
            }

            _instance          = this;
            _paused            = false;
            _state             = AssetBundleQueueState.Off;
            _fibonacciBackoff  = new FibonacciBackoff();
            InitialContent     = new AssetBundleQueue();
            BlockingContent    = new AssetBundleQueue();
            BackgroundContent  = new AssetBundleQueue();
            OptionalContent    = new AssetBundleQueue();
        }

        public static AssetBundleDownloadQueue Instance
        {
            get { return _instance ?? (_instance = new AssetBundleDownloadQueue()); }
        }

        /// <summary>
        /// Set by RequestUnloadAssets and cleared by HandleAssetUnloading when the unload finishes;
        /// while it is true, Waiting and backoff frames unload instead of downloading.
        /// </summary>
        public bool WaitingToUnloadAssets { get; private set; }

        public void QueueDownload(BundleEntry bundleEntry, bool blocker = false)
        {
            if (bundleEntry == null)
            {
                return;
            }

            // Removing the entry from every queue first keeps it in at most one queue;
            // isInDownloads records whether it was already queued anywhere.
            bool isInDownloads  = InitialContent.RemoveFromQueue(bundleEntry);
            isInDownloads      |= BlockingContent.RemoveFromQueue(bundleEntry);
            isInDownloads      |= BackgroundContent.RemoveFromQueue(bundleEntry);
            isInDownloads      |= OptionalContent.RemoveFromQueue(bundleEntry);

            bundleEntry.ContainsBlocker = blocker;

            switch (bundleEntry.Status)
            {
                case BundleEntry.Statuses.OptionalContent:
                    if (blocker)
                    {
                        BlockingContent.AddToQueue(bundleEntry, isInDownloads);
                    }  
                    else
                    {
                        // An optional bundle queued for the first time waits in OptionalContent,
                        // but queuing it again while it is still there moves it into
                        // BackgroundContent, where it will actually be downloaded.
                        if (isInDownloads)
                        {
                            BackgroundContent.AddToQueue(bundleEntry, true);
                        }
                        else
                        {
                            OptionalContent.AddToQueue(bundleEntry);
                        }
                    }
                    
                    break;
                case BundleEntry.Statuses.MandatoryContent:
                    if (blocker)
                    {
                        BlockingContent.AddToQueue(bundleEntry, isInDownloads);
                    }
                    else
                    {
                        BackgroundContent.AddToQueue(bundleEntry, isInDownloads);
                    }
                    break;
                case BundleEntry.Statuses.InitialContent:
                    InitialContent.AddToQueue(bundleEntry);
                    break;
                // Any other status returns after the entry has already been removed from all
                // queues, with no event and no state change.
                default:
                    return;
            }

            OnBundleQueued?.Invoke(bundleEntry);
            // Going from Off to Waiting subscribes Update, which starts processing on the next
            // frame.
            SwitchToState(AssetBundleQueueState.Waiting);
        }

        private void SwitchToState(AssetBundleQueueState targetState)
        {
            if (_state == targetState)
            {
                return;
            }

            AssetBundleQueueState lastState = _state;
            _state = targetState;

            // Leaving Off only attaches the listener; changes between the other states need no
            // further work.
            if (lastState == AssetBundleQueueState.Off)
            {
                EventProxy.OnUpdate.AddListener(Update);
                return;
            }

            // If an unload is pending, the state falls back to Waiting and the listener stays
            // attached so HandleAssetUnloading can still run; after the unload, StartNextDownload
            // tries again and reaches Off once more if the queues are empty.
            if (_state == AssetBundleQueueState.Off)
            {
                if (!WaitingToUnloadAssets)
                {
                    EventProxy.OnUpdate.RemoveListener(Update);
                }
                else
                {
                    _state = AssetBundleQueueState.Waiting;
                }
            }
        }

        public void Reset()
        {
            // Unsubscribes directly and sets Off without going through SwitchToState, so the
            // pending-unload fallback does not apply here.
            if (_state != AssetBundleQueueState.Off)
            {
                EventProxy.OnUpdate.RemoveListener(Update);
            }

            if (_webRequest != null)
            {
                _webRequest.Abort();
                _webRequest.Dispose();
                _webRequest = null;
            }

            _currentBundleEntry = null;
            _waitingTime = 0;
            _paused = false;
            _state = AssetBundleQueueState.Off;
            _fibonacciBackoff.Reset();
            InitialContent.Reset();
            BlockingContent.Reset();
            BackgroundContent.Reset();
            OptionalContent.Reset();
        }

        public void PauseDownloads()
        {
            _paused = true;
        }

        public void ResumeDownloads()
        {
            _paused = false;
        }

        public void RequestUnloadAssets()
        {
            if (WaitingToUnloadAssets)
            {
                return;
            }

            WaitingToUnloadAssets = true;

            // Moving out of Downloading is safe because the running request is kept;
            // StartNextDownload sees it after the unload and switches back to Downloading. Backoff
            // already checks the flag every frame, so it is left alone.
            if (_state == AssetBundleQueueState.Downloading
                || _state == AssetBundleQueueState.Off)
            {
                SwitchToState(AssetBundleQueueState.Waiting);
            }
        }

        private void Update()
        {
            switch (_state)
            {
                case AssetBundleQueueState.Downloading:
                    ControlCurrentDownloadProgress();
                    break;
                case AssetBundleQueueState.Waiting:
                    if (WaitingToUnloadAssets)
                    {
                        HandleAssetUnloading();
                    }
                    else
                    {
                        StartNextDownload();
                    }

                    break;
                case AssetBundleQueueState.ExponentialBackoff:
                    if (WaitingToUnloadAssets)
                    {
                        HandleAssetUnloading();
                    }
                    else
                    {
                        _waitingTime += Time.deltaTime;
                        if (_waitingTime >= _fibonacciBackoff.CurrentWaitingTime)
                        {
                            // After the third failed attempt, the bundle is requeued with its own
                            // blocker flag, so other bundles can go first. ResetWaitingState then
                            // clears the current entry and the backoff.
                            if (_fibonacciBackoff.AttemptCount >= 3)
                            {
                                QueueDownload(_currentBundleEntry, _currentBundleEntry.ContainsBlocker);
                                ResetWaitingState();
                            }
                            else
                            {
                                // StartNextDownload reuses the non-null _currentBundleEntry, so
                                // the same bundle is retried. If it returns early because
                                // downloads are paused or there is no connection, the state stays
                                // ExponentialBackoff with the timer at zero, so it waits a full
                                // interval again.
                                _waitingTime = 0;
                                StartNextDownload();
                            }
                        }
                    }
                    break;
                case AssetBundleQueueState.Off:                                  //Do nothing
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void HandleAssetUnloading()
        {
            if (_unloadAssetOp == null)
            {
                _unloadAssetOp          = Resources.UnloadUnusedAssets();
                // The highest priority is set so the unload finishes as soon as possible; it is
                // polled once per frame until isDone.
                _unloadAssetOp.priority = int.MaxValue;
            }

            if (!_unloadAssetOp.isDone)
            {
                return;
            }

            WaitingToUnloadAssets = false;
            _unloadAssetOp        = null;
        }

        private void StartNextDownload()
        {
            // A request left running while an unload interrupted Downloading is resumed here
            // instead of starting a new one.
            if (_webRequest != null)
            {
                SwitchToState(AssetBundleQueueState.Downloading);
                return;
            }
            
            // Paused or offline: the state is left unchanged, so the check runs again on the next
            // Update.
            if (_paused)
            {
                return;
            }
            
            if (!CheckConnection())
            {
                return;
            }
            
            // A non-null current entry means this is a retry after backoff, so the queues are not
            // consulted.
            if (_currentBundleEntry == null && !GetNextDownloadFromQueues())
            {
                SwitchToState(AssetBundleQueueState.Off);
                return;
            }

            // For example, BundleBaseUrl "base" and LocalPath "ui/icons" give "base/ui/icons"
            // before escaping.
            var url = Uri.EscapeUriString(GetBundleUrl(_currentBundleEntry));
            
            _webRequest = UnityWebRequest.Get(url);
            
            _webRequest.SendWebRequest();
            
            SwitchToState(AssetBundleQueueState.Downloading);
        }

        private static string GetBundleUrl(BundleEntry bundleEntry)
        {
            var aqContent = Common.FileManagement.PepeStaticContentManager.Instance
                .GetManager<OnlineBundleContentManager>();

            return aqContent.BundleBaseUrl + "/" + bundleEntry.LocalPath;
        }

        private bool GetNextDownloadFromQueues()
        {
            // Initial entries always go before blocking ones, and blocking entries before
            // background ones.
            if (!InitialContent.IsEmpty())
            {
                _currentBundleEntry = InitialContent.GetNextBundleEntry();
            }
            else if (!BlockingContent.IsEmpty())
            {
                _currentBundleEntry = BlockingContent.GetNextBundleEntry();
            }
            else if (!BackgroundContent.IsEmpty())
            {
                _currentBundleEntry = BackgroundContent.GetNextBundleEntry();
            }
            else
            {
                _currentBundleEntry = null;
            }
            
            if (_currentBundleEntry == null)
            {
                return false;
            }
            
            // Start time for a blocker is stamped here and paired with EndTime on success for
            // analytics.
            if(_currentBundleEntry.ContainsBlocker)
            {
                _currentBundleEntry.StartTime = Time.realtimeSinceStartup;
                AnalyticsManager.Instance.TrackStartBlockingContentDownload(_currentBundleEntry);
            }
            
            LogProgress();
            return true;
        }

        private bool CheckConnection()
        {
            return ServiceFactory.Instance.Resolve<ConnectionStatus>().HasConnection;
        }

        private void ControlCurrentDownloadProgress()
        {
            // No request (for example after Reset, or when Update arrives in Downloading without
            // one) falls back to Waiting so a new download can start.
            if (_webRequest == null)
            {
                SwitchToState(AssetBundleQueueState.Waiting);
                return;
            }

            if (!_webRequest.isDone)
            {
                return;
            }

            // On failure the current entry is kept for the retry and the backoff interval grows
            // before the next attempt.
            if (_webRequest.isNetworkError || _webRequest.isHttpError)
            {
                NotifyError(_currentBundleEntry, _webRequest);
                _fibonacciBackoff.IncrementWaitingTime();
                SwitchToState(AssetBundleQueueState.ExponentialBackoff);
            }
            else
            {
                // The IsDone guard makes each done event fire only once. A queue that never had
                // entries also counts as empty, so the first successful download marks it done.
                // These events fire before the completion event of the bundle that emptied the
                // queue.
                if (!InitialContent.IsDone && InitialContent.IsEmpty())
                {
                    InitialContent.IsDone = true;
                    NotifyInitialContentDone();
                }

                if (!BlockingContent.IsDone && BlockingContent.IsEmpty())
                {
                    BlockingContent.IsDone = true;
                    NotifyBlockingContentDone();
                }

                if (!BackgroundContent.IsDone && BackgroundContent.IsEmpty())
                {
                    BackgroundContent.IsDone = true;
                    NotifyBackgroundContentDone();
                }

                if (!OptionalContent.IsDone && OptionalContent.IsEmpty())
                {
                    OptionalContent.IsDone = true;
                    NotifyOptionalContentDone();
                }
                
                if(_currentBundleEntry.ContainsBlocker)
                {
                    _currentBundleEntry.EndTime = Time.realtimeSinceStartup;
                    AnalyticsManager.Instance.TrackEndBlockingContentDownload(_currentBundleEntry, _webRequest);
                }

                NotifySuccess(_currentBundleEntry, _webRequest);
                ResetWaitingState();
            }

            // Runs after both the success and failure branches, so the next StartNextDownload
            // creates a new request instead of resuming this one.
            _webRequest.Dispose();
            _webRequest = null;
        }

        private void ResetWaitingState()
        {
            // Clears the retry count and timer so the next bundle starts with a fresh backoff.
            _fibonacciBackoff.Reset();
            _waitingTime = 0;
            
            SwitchToState(AssetBundleQueueState.Waiting);
            _currentBundleEntry = null;
        }

        private void NotifyError(BundleEntry bundleEntry, UnityWebRequest request)
        {
            Debug.LogErrorFormat("Attempt to download '{0}' caused error '{1}'", bundleEntry.LocalPath, request.error);
            OnDownloadFailed?.Invoke(bundleEntry, request.error);
        }

        private void NotifySuccess(BundleEntry bundleEntry, UnityWebRequest request)
        {
            // Subscribers receive the raw downloaded bytes; loading them into an asset bundle is
            // left to them.
            OnDownloadComplete?.Invoke(bundleEntry, request.downloadHandler.data);
        }

        private void NotifyInitialContentDone()
        {
            // Analytics end timing is only recorded if at least one initial bundle was actually
            // downloaded.
            if (InitialContent.DownloadedCount > 0)
            {
                InitialContent.EndTime = Time.realtimeSinceStartup;
                AnalyticsManager.Instance.TrackEndContentDownload(InitialContent);
            }

            // Background timing starts when the initial content finishes, because background
            // entries only download once the higher-priority queues are empty.
            if (!BackgroundContent.IsEmpty())
            {
                BackgroundContent.StartTime = Time.realtimeSinceStartup;
                AnalyticsManager.Instance.TrackStartContentDownload(BackgroundContent);
            }
            
            OnInitialContentDone?.Invoke();
        }

        private void NotifyBlockingContentDone()
        {
            OnBlockingContentDone?.Invoke();
        }

        private void NotifyBackgroundContentDone()
        {
            // As with initial content, the end is only tracked if something in this queue was
            // downloaded.
            if (BackgroundContent.DownloadedCount > 0)
            {
                BackgroundContent.EndTime = Time.realtimeSinceStartup;
                AnalyticsManager.Instance.TrackEndContentDownload(BackgroundContent);
            }

            OnBackgroundContentDone?.Invoke();
        }

        private void NotifyOptionalContentDone()
        {
            OnOptionalContentDone?.Invoke();
        }

        private void LogProgress()
        {
        }
    }
}
