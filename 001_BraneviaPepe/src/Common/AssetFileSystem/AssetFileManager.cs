/*
 * Keeps the local asset bundles in step with the server's bundle list. UpdateAvailableAssets
 * fetches the list, and HandleGetContentReceived drops entries already on disk or marked
 * DoNotDownload and sorts the rest into _downloadQueue. DownloadCoroutine then fetches the main
 * bundle and the initial content and raises OnUpdateRequiredAssetsFinished.
 * BackgroundDownloadCoroutine later drains mandatory and optional entries, while RequestBundle and
 * BlockerDownloadCoroutine move a named bundle to the front and fetch blocker entries first. All
 * of these share _downloadQueue, _currentDownload and the size counters, and a bundle leaves the
 * queue only after its bytes have been handed to the file system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Branevia.Util;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.AssetBundleSystem;
using Frictionless;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Bundle;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetFileManager : IDisposable
    {
        #region Declarations
        /// <summary>
        /// Stages reported through CurrentState; the blocker and background paths can set
        /// DownloadingMandatoryContent again after earlier stages.
        /// </summary>
        public enum UpdateAvailableAssetsStates
        {
            RequestingContent,
            CheckingReceivedContent,
            DownloadingMainBundle,
            DownloadingInitialContent,
            DownloadingMandatoryContent,
            DownloadingOptionalContent,
            FinishedDownloading,
            FinishedBackgroundDownloading
        }
        #endregion Declarations

        #region Public Events

        public event Action OnUpdateRequiredAssetsFinished;
        public event Action<UpdateAvailableAssetsStates> OnUpdateAvailableAssetsStateChanged;

        #endregion Public Events

        #region Private Properties

        /// <summary>
        /// Seconds with no rise in progress before DownloadFromUri drops the request and starts
        /// over.
        /// </summary>
        private const float _downloadTimeoutTime = 5;
        
        private UpdateAvailableAssetsStates _currentState;
        /// <summary>
        /// The operation currently being polled; DisposeDownload disposes it and sets it to null
        /// between bundles and on stops.
        /// </summary>
        private IFileDownloadOperation<byte[]> _currentDownload;
        
        private readonly AssetFileSystem _fileSystem;
        private readonly AssetDownloader _downloader;
        private readonly ConnectionStatus _connectionStatus;
        private readonly AssetBundleFacade _bundleFacade;
        /// <summary>
        /// Pending entries in download order; a new queue replaces it whenever an entry is removed
        /// or the order changes.
        /// </summary>
        private Queue<BundleEntry> _downloadQueue;
        
        private Coroutine _downloadCoroutine;
        private Coroutine _downloadNextBundleCoroutine;
        private Coroutine _backgroundDownloadCoroutine;

        /// <summary>
        /// Bytes of bundles finished in the current phase; each phase resets it to zero and sets
        /// CurrentQueueTotalSize to that phase's sum.
        /// </summary>
        private int _currentQueueCompletedSize;
        
        #endregion Private Properties

        #region Public Properties

        public UpdateAvailableAssetsStates CurrentState
        {
            get { return _currentState; }
            set
            {
                _currentState = value;
                if (OnUpdateAvailableAssetsStateChanged != null)
                {
                    OnUpdateAvailableAssetsStateChanged(_currentState);
                }
            }
        }

        public bool IsDownloading
        {
            get
            {
                // True while a download operation exists and the completed byte count has not
                // passed the phase total.
                return _currentDownload != null &&  !(CurrentQueueTotalSize < _currentQueueCompletedSize) ;
            }
        }

        public int CurrentQueueDownloadedSize
        {
            // Bytes received so far by the running request plus the sizes of the bundles finished
            // in this phase.
            get { return ((_currentDownload != null) ? (_currentDownload.DownloadedFile.Length)  : 0) + _currentQueueCompletedSize; }
        }
        public int CurrentQueueTotalSize { get; private set; }

        public bool IsInitialized { get; private set; }
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Services are resolved from ServiceFactory, and IsInitialized becomes true only after the
        /// file system reports that it is initialized.
        /// </summary>
        public AssetFileManager()
        {
            _fileSystem = new AssetFileSystem();
            _downloadQueue = new Queue<BundleEntry>();
            _downloader = ServiceFactory.Instance.Resolve<AssetDownloader>();
            _connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
            _bundleFacade = ServiceFactory.Instance.Resolve<AssetBundleFacade>();
            EventProxy.StartCoroutine(Initialize());
        }
        #endregion Constructors
        #region Coroutines

        private IEnumerator Initialize()
        {
            yield return new WaitUntil(() => { return _fileSystem.IsInitialized; });
            IsInitialized = true;
        }
        
        #endregion Coroutines
        #region Public Methods

        /// <summary>
        /// With an AssetBundleLoader the list is fetched from the server; any other loader is
        /// initialized at once and OnUpdateRequiredAssetsFinished fires without a download.
        /// </summary>
        public void UpdateAvailableAssets(Action<ErrorResponse> onContentError)
        {
            if (AssetBundleLoadFacade.AssetLoader is AssetBundleLoader)
            {
                CurrentState = UpdateAvailableAssetsStates.RequestingContent;

                // The handler is removed before it is added, so repeat calls run it only once.
                _bundleFacade.OnGetContentReceived -= HandleGetContentReceived;
                _bundleFacade.OnGetContentReceived += HandleGetContentReceived;
                _bundleFacade.GetContent(onContentError);
            }
            else
            {
                AssetBundleLoadFacade.AssetLoader.Initialize();
                if (OnUpdateRequiredAssetsFinished != null)
                {
                    OnUpdateRequiredAssetsFinished();
                }
            }
        }

        private void HandleGetContentReceived(List<BundleEntry> bundleEntries)
        {
            
            CurrentState = UpdateAvailableAssetsStates.CheckingReceivedContent;
            // The file system is given every entry's path and integrity check before the queue is
            // built, so ContainsEntry below is asked after that update.
            _fileSystem.UpdateAssetFileSystem(bundleEntries.Select(bundleEntry => new AssetFileSystemEntry(bundleEntry.LocalPath, bundleEntry.IntegrityCheck)).ToList());

            // Keeps entries that are not on disk and not marked DoNotDownload, sorted by Type,
            // then Status, then Priority, each descending; DownloadCoroutine fetches a main bundle
            // first only if this sort puts it at the head.
            _downloadQueue = new Queue<BundleEntry>(bundleEntries.Where(bundle => (bundle.Status != BundleEntry.Statuses.DoNotDownload) && !_fileSystem.ContainsEntry(bundle.LocalPath)).
                OrderByDescending(item=>item.Type).ThenByDescending(item=>item.Status).ThenByDescending(item=>item.Priority));

            EventProxy.StartCoroutine(DownloadCoroutine());
        }

        /// <summary>
        /// Polls _currentDownload once per frame until it finishes without error, replacing the
        /// request after a stall or a connection problem; there is no retry limit, so the loop ends
        /// only on success or when the coroutine is stopped.
        /// </summary>
        private IEnumerator DownloadFromUri(string assetUri, bool canRequestConnection, bool enableConnectionRequestLoop)
        {
            _currentDownload = _downloader.Download(assetUri);

            bool isDownloadComplete = false;
            float currentProgress = 0;
            // Stays 0 until progress first rises, so the stall timeout cannot fire on a request
            // that never reports progress.
            var lastProgressUpdate = 0f;

            while (!isDownloadComplete)
            {
                if (currentProgress < _currentDownload.Progress)
                {
                    currentProgress = _currentDownload.Progress;
                    lastProgressUpdate = Time.time;
                }
                else if (lastProgressUpdate > 0 && Time.time - lastProgressUpdate > _downloadTimeoutTime)
                {
                    // If progress last rose at time 10 and it is now 15.5, more than 5 seconds
                    // have passed, so the request is dropped, the connection is checked and a
                    // fresh request starts from zero.
                    currentProgress = 0;
                    lastProgressUpdate = 0;
                    DisposeDownload();
                    yield return _connectionStatus.CheckConnection(canRequestConnection, enableConnectionRequestLoop, assetUri);
                    _currentDownload = _downloader.Download(assetUri);
                }

                // A lost or changed connection or a request error also restarts the download after
                // CheckConnection has been awaited; this branch skips the per-frame yield below.
                if (!_connectionStatus.CanConnect || _connectionStatus.HasChangedConnection() || _currentDownload.IsError)
                {
                    DisposeDownload();
                    yield return _connectionStatus.CheckConnection(canRequestConnection, enableConnectionRequestLoop, assetUri);
                    _currentDownload = _downloader.Download(assetUri);
                }

                else
                {
                    if (_currentDownload.IsDone && !_currentDownload.IsError)
                    {
                        isDownloadComplete = true;
                    }
                    
                    yield return null;
                }
            }
        }

        
        /// <summary>
        /// Downloads the head of the queue; the downloadQueue argument is only peeked, while
        /// removal acts on the _downloadQueue field.
        /// </summary>
        private IEnumerator DownloadNextBundle(Queue<BundleEntry> downloadQueue, bool canRequestConnection, bool enableConnectionRequestLoop) 
        {
            var bundleToDownload = downloadQueue.Peek();

            _downloadCoroutine = EventProxy.StartCoroutine(DownloadFromUri(bundleToDownload.RemoteUrl, canRequestConnection, enableConnectionRequestLoop));
            yield return _downloadCoroutine;

            // On success the entry is removed and its file stored; on failure it stays in the
            // queue, so the caller's loop downloads it again.
            if (_currentDownload != null && _currentDownload.IsDone && !_currentDownload.IsError && _currentDownload.Progress >= 1 && _currentDownload.DownloadedFile != null)
            {
                // Builds a new queue without every entry that Equals the finished one and keeps
                // the order of the rest.
                _downloadQueue = new Queue<BundleEntry>(_downloadQueue.Where(item => !Equals(item, bundleToDownload)));
                _currentQueueCompletedSize += (int)bundleToDownload.Size;
                _fileSystem.AddFile(bundleToDownload.LocalPath, _currentDownload.DownloadedFile, bundleToDownload.IntegrityCheck, true);
            }

            DisposeDownload();
        }

        private IEnumerator DownloadCoroutine()
        {
            // The total for this phase is just the main bundle's size.
            if (_downloadQueue.Any() && _downloadQueue.Peek().Type == BundleEntry.Types.MainBundle)
            {
                var mainBundle = _downloadQueue.First(i => i.Type == BundleEntry.Types.MainBundle);

                _currentQueueCompletedSize = 0;
                CurrentQueueTotalSize = (int)mainBundle.Size;
                CurrentState = UpdateAvailableAssetsStates.DownloadingMainBundle;

                _downloadNextBundleCoroutine = EventProxy.StartCoroutine(DownloadNextBundle(_downloadQueue, true, false));
                yield return _downloadNextBundleCoroutine;
            }

            // Runs after the main bundle attempt, whether or not one was queued, and before the
            // initial content is fetched.
            AssetBundleLoadFacade.AssetLoader.Initialize();

            if (_downloadQueue.Any(item => item.Status == BundleEntry.Statuses.InitialContent))
            {
                _currentQueueCompletedSize = 0;
                CurrentQueueTotalSize = (int)_downloadQueue.Where(item => item.Status == BundleEntry.Statuses.InitialContent).Sum(item => item.Size);
                CurrentState = UpdateAvailableAssetsStates.DownloadingInitialContent;
                
                // Repeats DownloadNextBundle until no InitialContent entry remains, and each pass
                // downloads whichever entry is at the head.
                while (_downloadQueue.Any(item => item.Status == BundleEntry.Statuses.InitialContent))
                {
                    _downloadNextBundleCoroutine = EventProxy.StartCoroutine(DownloadNextBundle(_downloadQueue, true, false));
                    yield return _downloadNextBundleCoroutine;
                }
            }

            if (!_connectionStatus.CanConnect)
            {
                yield return _connectionStatus.ShowAndWaitMobileDataPermission();
            }

            // Fired before the state changes to FinishedDownloading, so listeners to this event
            // still see the previous state.
            if (OnUpdateRequiredAssetsFinished != null)
            {
                OnUpdateRequiredAssetsFinished();
            }

            CurrentState = UpdateAvailableAssetsStates.FinishedDownloading;
        }

        /// <summary>
        /// blocker, requests are made while showing a blocking UI and must try to request and request until connecting.
        /// </summary>
        /// <returns></returns>
        public IEnumerator BlockerDownloadCoroutine()
        {
            // Stops the background coroutine, downloads every blocker entry with the connection
            // request loop enabled, then starts background downloading again.
            if (_downloadQueue.Any(item => item.ContainsBlocker))
            {
                StopBackgroundDownload();
                _currentQueueCompletedSize = 0;
                CurrentQueueTotalSize = (int)_downloadQueue.Where(item => item.ContainsBlocker).Sum(item => item.Size);
                CurrentState = UpdateAvailableAssetsStates.DownloadingMandatoryContent;

                while (_downloadQueue.Any(item => item.ContainsBlocker))
                {
                    _downloadNextBundleCoroutine = EventProxy.StartCoroutine(DownloadNextBundle(_downloadQueue, true, true));
                    yield return _downloadNextBundleCoroutine;
                }
                StartBackgroundDownload();
            }

            // Raised even when no blocker entry was queued.
            if (OnUpdateRequiredAssetsFinished != null)
            {
                OnUpdateRequiredAssetsFinished();
            }

            CurrentState = UpdateAvailableAssetsStates.FinishedDownloading;
        }

        public IEnumerator BackgroundDownloadCoroutine()
        {
            // After both background phases have finished, later starts return at once until
            // another phase changes the state.
            if (CurrentState == UpdateAvailableAssetsStates.FinishedBackgroundDownloading)
                yield break;

            if (_downloadQueue.Any(item => item.Status == BundleEntry.Statuses.MandatoryContent))
            {
                _currentQueueCompletedSize = 0;
                CurrentQueueTotalSize = (int)_downloadQueue.Where(item => item.Status == BundleEntry.Statuses.MandatoryContent).Sum(item => item.Size);
                CurrentState = UpdateAvailableAssetsStates.DownloadingMandatoryContent;

                while (_downloadQueue.Any(item => item.Status == BundleEntry.Statuses.MandatoryContent))
                {
                    _downloadNextBundleCoroutine = EventProxy.StartCoroutine(DownloadNextBundle(_downloadQueue, false, false));
                    yield return _downloadNextBundleCoroutine;
                }
            }

            if (_downloadQueue.Any())
            {
                _currentQueueCompletedSize = 0;
                CurrentQueueTotalSize = (int)_downloadQueue.Sum(item => item.Size);
                CurrentState = UpdateAvailableAssetsStates.DownloadingOptionalContent;

                while (_downloadQueue.Any())
                {
                    _downloadNextBundleCoroutine = EventProxy.StartCoroutine(DownloadNextBundle(_downloadQueue, false, false));
                    yield return _downloadNextBundleCoroutine;
                }
            }

            CurrentState = UpdateAvailableAssetsStates.FinishedBackgroundDownloading;
        }
        #endregion Coroutines

        #region Other Methods

        public void StartBackgroundDownload()
        {
            // A running background coroutine is stopped together with the current download before
            // the new one starts.
            if (_backgroundDownloadCoroutine != null)
            {
                StopAllDownloads();
            }
            _backgroundDownloadCoroutine = EventProxy.StartCoroutine(BackgroundDownloadCoroutine());
        }
        private void StopBackgroundDownload()
        {
            if (_backgroundDownloadCoroutine != null)
            {
                EventProxy.StopCoroutine(_backgroundDownloadCoroutine);
                _backgroundDownloadCoroutine = null;
            }
        }

        /// <summary>
        /// With blocker set, this marks the requested entry as a blocker and leaves every coroutine
        /// running. Otherwise it stops the current download, then stops background downloading if
        /// any blocker entry remains and restarts it if none does.
        /// </summary>
        public void RequestBundle(string bundleName, bool blocker = false)
        {
            if (!blocker)
            {
                StopCurrentDownloads();
            }

            // Query de bundles para ordenar de acordo com o pedido

            _downloadQueue = new Queue<BundleEntry>(_downloadQueue.OrderByDescending(item => item.LocalPath == bundleName));

            if (_downloadQueue.Any())
            {
                // After the reorder the requested bundle, if it is queued, is at the head: A, B, C
                // with B requested becomes B, A, C, because the stable sort keeps the others in
                // order.
                var topOne = _downloadQueue.Peek();
                if (topOne.LocalPath == bundleName && !topOne.ContainsBlocker && blocker)
                {
                    topOne.ContainsBlocker = true;
                }
            }

            if (!blocker)
            {
                if (_downloadQueue.Any(item => item.ContainsBlocker))
                {
                    StopBackgroundDownload();
                }
                else
                {
                    StartBackgroundDownload();
                }
            }
        }

        public bool Contains(string bundlePath)
        {
            return _fileSystem.ContainsEntry(bundlePath);
        }
        public bool ContainsBlocker()
        {
            return _downloadQueue.Any(i => i.ContainsBlocker);
        }

        /// <summary>
        /// Stops the DownloadNextBundle and DownloadFromUri coroutines and disposes the request;
        /// the phase coroutine that started them is not stopped here.
        /// </summary>
        private void StopCurrentDownloads()
        {
            if (_downloadNextBundleCoroutine != null)
            {
                EventProxy.StopCoroutine(_downloadNextBundleCoroutine);
                _downloadNextBundleCoroutine = null;
            }

            if (_downloadCoroutine != null)
            {
                EventProxy.StopCoroutine(_downloadCoroutine);
                _downloadCoroutine = null;
            }
            DisposeDownload();
        }

        public void StopAllDownloads()
        {
            StopBackgroundDownload();
            StopCurrentDownloads();
        }

        private void DisposeDownload()
        {
            if (_currentDownload != null)
            {
                _currentDownload.Dispose();
                _currentDownload = null;
            }
        }

        /// <summary>
        /// Stops all downloads, unsubscribes from the facade and empties the queue; the coroutine
        /// started by HandleGetContentReceived is not kept in a field, so it is not stopped here.
        /// </summary>
        public void Dispose()
        {
            StopAllDownloads();
            _bundleFacade.OnGetContentReceived -= HandleGetContentReceived;
            _downloadQueue.Clear();
        }

        #endregion Other Methods

    }
}
