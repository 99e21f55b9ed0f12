using Branevia.Pepe.Common.AssetFileSystem;
using System;
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// Adapter that passes every call to the AssetBundleManager singleton, which is resolved
    /// lazily.
    /// </summary>
    public class DefaultAssetBundleManager : IAssetBundleManager
    {
        private AssetBundleManager _assetBundleManager;

        #region Public methods

        /// <summary>
        /// Is initialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return _instance.IsInitialized; }
        }

        /// <summary>
        /// Returns the file IO.
        /// </summary>
        public Branevia.Pepe.Common.AssetFileSystem.AssetFileSystem FileSystem
        {
            get { return _instance.FileSystem; }
        }

        /// <summary>
        /// Checks if the provided package exists.
        /// </summary>
        public bool Contains(string bundlePath)
        {
            return _instance.Contains(bundlePath);
        }

        /// <summary>
        /// Checks if current manifest contains bundles from the blocking content by comparing the data.
        /// </summary>
        public bool ContainsBlocker()
        {
            return _instance.ContainsBlocker();
        }

        /// <summary>
        /// Checks if current manifest contains initial content by comparing the data.
        /// </summary>
        public bool ContainsInitialContent()
        {
            return _instance.ContainsInitialContent();
        }

        /// <summary>
        /// Returns the manager's decision on whether to show the download disclosure popup.
        /// </summary>
        public bool ShouldDisplayDownloadDisclosurePopup()
        {
            return _instance.ShouldDisplayDownloadDisclosurePopup();
        }

        /// <summary>
        /// Gets the total downloaded size for background content.
        /// </summary>
        public long GetBackgroundContentTotalDownloadedSize()
        {
            return _instance.GetBackgroundContentTotalDownloadedSize();
        }

        /// <summary>
        /// Main download dialog logic.
        /// </summary>
        public IEnumerator DownloadDialogRoutine(float totalDownloadSize)
        {
            // Returns the manager's coroutine, which the caller must run.
            return _instance.DownloadDialogRoutine(totalDownloadSize);
        }

        /// <summary>
        /// Event to be invoked when initial content has been downloaded.
        /// </summary>
        public event Action OnInitialContentDownloaded
        {
            // Subscriptions go straight to the singleton, so handlers outlive this wrapper until
            // removed.
            add { _instance.OnInitialContentDownloaded += value; }
            remove { _instance.OnInitialContentDownloaded -= value; }
        }

        /// <summary>
        /// Event to be invoked when blocking content has been downloaded.
        /// </summary>
        public event Action OnBlockingContentDownloaded
        {
            add { _instance.OnBlockingContentDownloaded += value; }
            remove { _instance.OnBlockingContentDownloaded -= value; }
        }

        /// <summary>
        /// Gets the current download size for blocking content.
        /// </summary>
        public long GetBlockingContentCurrentDownloadedSize()
        {
            return _instance.GetBlockingContentCurrentDownloadedSize();
        }

        /// <summary>
        /// Gets the total download size for blocking content.
        /// </summary>
        public long GetBlockingContentTotalDownloadSize()
        {
            return _instance.GetBlockingContentTotalDownloadSize();
        }

        /// <summary>
        /// Gets the current download size for initial content.
        /// </summary>
        public long GetInitialContentCurrentDownloadedSize()
        {
            return _instance.GetInitialContentCurrentDownloadedSize();
        }

        /// <summary>
        /// Gets the total download size for initial content.
        /// </summary>
        public long GetInitialContentTotalDownloadSize()
        {
            return _instance.GetInitialContentTotalDownloadSize();
        }

        /// <summary>
        /// Request a package to be downloaded.
        /// </summary>
        public void RequestBundle(string bundleName, bool blocker = false)
        {
            _instance.RequestBundle(bundleName, blocker);
        }

        /// <summary>
        /// Resets and downloads the latest manifest.
        /// </summary>
        public void Reset()
        {
            _instance.Reset();
        }

        /// <summary>
        /// Stops manifest download & update routine.
        /// </summary>
        public void Stop()
        {
            _instance.Stop();
        }

        /// <summary>
        /// Downloads the latest manifest without resetting.
        /// </summary>
        public void UpdateAvailableAssets()
        {
            _instance.UpdateAvailableAssets();
        }

        /// <summary>
        /// Passes the request on to the manager to try downloading initial content.
        /// </summary>
        public void TryDownloadingInitialContent()
        {
            _instance.TryDownloadingInitialContent();
        }
        #endregion

        private AssetBundleManager _instance
        {
            get
            {
                // Cached on first use, so a singleton replaced later is not seen by this wrapper.
                return _assetBundleManager ?? (_assetBundleManager = AssetBundleManager.Instance);
            }
        }
    }
}
