using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using Frictionless;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Leanplum;
using Branevia.Pepe.Business.UI.Common.Dialog;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.AssetBundleSystem.Variants;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Pepe.Common.Localization;
using Branevia.Util;

/// <summary>
/// Main asset bundle class, responsible for the local file system and new asset detection, also handling bundle download integrity.
/// </summary>
namespace Branevia.Pepe.Common.AssetFileSystem
{
    /// <summary>
    /// Plain (non-MonoBehaviour) singleton that turns the server bundle list into downloads, checks
    /// each finished download against its server hash, and keeps the disclosure-popup decision in
    /// PlayerPrefs.
    /// </summary>
    public class AssetBundleManager : IAssetBundleManager
    {

        private const string _descriptionLocKey = "download_warning_description";
        private const string _titleLocKey = "download_warning_title";
        private const string _buttonTextLocKey = "download_warning_ok_button";
        private const string _approvedBundleDownloadKey = "approvedBundleDownload";
        private const bool _leanplumEnableDownloadSizePopupFallback = false;
        private const bool _leanplumEnablePopupRecurrenceFallback = false;
        private const bool _leanplumEnablePopupOnWiFiFallback = false;
        private const bool _leanplumEnablePopupOnAndroidFallback = false;

        /// <summary>
        /// These numbers are what gets written to PlayerPrefs under _approvedBundleDownloadKey, so
        /// renumbering changes the meaning of choices already stored on devices.
        /// </summary>
        public enum EDiscloseSizePopupState
        {
            Seen = -1,
            Accepted = 0,
            DontShowAgain = 1
        }
        /// <summary>
        /// Set only when the player confirms the dialog; being an instance field, it stops the
        /// popup for the rest of the session but not after a restart.
        /// </summary>
        private bool _downloadSizePopupShown = false;
        /// <summary>
        /// Event fired when the initial content has been downloaded.
        /// </summary>
        public event Action OnInitialContentDownloaded;

        /// <summary>
        /// Event fired when the higher priority graphics have been downloaded.
        /// </summary>
        public event Action OnBlockingContentDownloaded;

        //Singleton Instance
        private static AssetBundleManager _instance;

        //File Entry Download Queue
        private List<BundleEntry> _downloadQueue;

        /// <summary>
        /// Auto-Initializes the Asset Bundle Vars, including referencing the right AssetTable file.
        /// </summary>
        public AssetBundleManager()
        {
            if (_instance != null)
            {
                Debug.LogError("Only one instance of the AssetBundleManager is allowed.");
            }
            else
            {
                // The queue events are subscribed only here, so only the first instance ever
                // receives download callbacks.
                _instance = this;
                FileSystem = new AssetFileSystem();
                _downloadQueue = new List<BundleEntry>();

                AssetBundleDownloadQueue.Instance.OnDownloadComplete += this.OnDownloadComplete;
                AssetBundleDownloadQueue.Instance.OnInitialContentDone += this.OnInitialContentDone;
                AssetBundleDownloadQueue.Instance.OnBlockingContentDone += this.OnBlockingContentDone;
            }
        }

        /// <summary>
        /// The internal singleton instance.
        /// </summary>
        public static AssetBundleManager Instance
        {
            get
            {
                return _instance ?? (_instance = new AssetBundleManager());
            }
        }

        /// <summary>
        /// Indicates if the AssetBundleManager has initiated the file table, even if empty.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return FileSystem.IsInitialized;
            }
        }

        /// <summary>
        /// Gets the file system.
        /// </summary>
        public AssetFileSystem FileSystem { get; private set; }

        /// <summary>
        /// Stop any downloads and reset the Asset Bundle system.
        /// </summary>
        public void Reset()
        {
            FileSystem.Reset();

            _downloadQueue.Clear();

            AssetBundleDownloadQueue.Instance.Reset();
        }

        /// <summary>
        /// Stop any downloads.
        /// </summary>
        public void Stop()
        {
            FileSystem.Stop();

            _downloadQueue.Clear();

            AssetBundleDownloadQueue.Instance.Reset();
        }

        /// <summary>
        /// Syncs with server, queues download requests for files in the content list and creates entries in the file table for online only content.
        /// </summary>
        public void UpdateAvailableAssets()
        {
            // Only the V2 loader syncs with the server list; otherwise listeners are released at
            // once so nothing waits on content that will never be queued.
            if (AssetBundleLoadFacade.AssetLoader is AssetBundleLoaderV2)
            {
                var manager = PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>();
                HandleContent(manager.GetContent().BundleEntryList);
            }
            else
            {
                //For V1 AssetBundle we skip this step, so we need to notify all of the listeners the initial content is downloaded
                OnInitialContentDone();
            }
        }

        /// <summary>
        /// Handles a list of asset bundle entries
        /// </summary>
        /// <param name="bundleEntries">List of entries to be handled.</param>
        private void HandleContent(List<BundleEntry> bundleEntries)
        {
            if (bundleEntries == null || bundleEntries.Count <= 0)
            {
                Debug.LogWarning("No bundles found. Is this right?");
                bundleEntries = bundleEntries ?? new List<BundleEntry>();
            }

            //Create a new empty file queue.
            _downloadQueue = new List<BundleEntry>();

            //Need to fill a dictionary with the bundle entries
            Dictionary<string, uint> assetBundleDictionary = new Dictionary<string, uint>();
            for (int i = 0; i < bundleEntries.Count; ++i)
            {
                // Add throws on a duplicate key, so the server list must hold each LocalPath at
                // most once.
                assetBundleDictionary.Add(bundleEntries[i].LocalPath, bundleEntries[i].IntegrityCheck);
            }
            // The file system is updated with the server paths and hashes before the ContainsEntry
            // check below, so that check runs against the current list.
            FileSystem.UpdateAssetFileSystem(assetBundleDictionary);

            //Iterate though the entire list and queue what is missing locally
            for (int i = 0; i < bundleEntries.Count; i++)
            {
                //If its a online file that's not downloaded we queue it for download.
                if (bundleEntries[i].Status != BundleEntry.Statuses.DoNotDownload && !FileSystem.ContainsEntry(bundleEntries[i].LocalPath))
                {
                    _downloadQueue.Add(bundleEntries[i]);
                }
            }

            //Sort the download queue.
            _downloadQueue.Sort(DownloadQueueComparer);

            for (int i = 0; i < _downloadQueue.Count; ++i)
            {
                AssetBundleDownloadQueue.Instance.QueueDownload(_downloadQueue[i], false);
            }
        }

        public void TryDownloadingInitialContent()
        {
            if (!ContainsInitialContent())
            {
                OnInitialContentDone();
            }
            else
            {
                // realtimeSinceStartup ignores Time.timeScale, so the analytics duration is
                // wall-clock even while the game is paused.
                AssetBundleDownloadQueue.Instance.InitialContent.StartTime = Time.realtimeSinceStartup;   //we have content to download on startup lets track start of download time
                AnalyticsManager.Instance.TrackStartContentDownload(AssetBundleDownloadQueue.Instance.InitialContent);
            }
        }

        /// <summary>
        /// Determines the sort order for two given item download entries.
        /// </summary>
        /// <param name="x">First Download.</param>
        /// <param name="y">Second Download.</param>
        /// <returns>The order of the given downloads expressed as a <see cref="int"/>.</returns>
        private int DownloadQueueComparer(BundleEntry x, BundleEntry y)
        {
            // 1. Sort by Type (InitialContent, Content)
            //Will put the initial content first
            if (x.Type > y.Type) return -1;
            if (x.Type < y.Type) return 1;

            // 2. Sort by Status (Missing, Updateble)
            // Will put the blocking downloads first
            if (x.Status > y.Status) return -1;
            if (x.Status < y.Status) return 1;

            // 3. Sort by Priority (Higher, Lower)
            if (x.Priority > y.Priority) return -1;
            if (x.Priority < y.Priority) return 1;

            return 0;
        }

        /// <summary>
        /// Adds a content entry to the blocking download queue. 
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        public void RequestBundle(string bundleName, bool blocker = false)
        {
            if(_downloadQueue == null)
            {
                return;
            }

            // Matched case-insensitively against the queue built in HandleContent, which holds
            // only bundles that were missing locally; asking for a bundle already on disk
            // therefore throws below.
            BundleEntry bundleEntry = _downloadQueue.Find(i => string.Equals(i.LocalPath, bundleName, StringComparison.OrdinalIgnoreCase));

            if (bundleEntry == null)
            {
                throw new FileNotFoundException("[AssetBundle::RequestBundle] Bundle does not exist: \"" + bundleName + "\"");
            }

            AssetBundleDownloadQueue.Instance.QueueDownload(bundleEntry, blocker);
        }

        /// <summary>
        /// Determines if an item has already been downloaded (checks the hash is the same as the latest version) and is in a live state on the file system.
        /// </summary>
        /// <returns><c>true</c>, if downloaded and live, <c>false</c> otherwise.</returns>
        /// <param name="bundlePath">Bundle path.</param>
        public bool Contains(string bundlePath)
        {
            return FileSystem.ContainsEntry(bundlePath);
        }

        /// <summary>
        /// Determines whether this instance contains blocking content.
        /// </summary>
        /// <returns><c>true</c> if this instance contains blocking content; otherwise, <c>false</c>.</returns>
        public bool ContainsBlocker()
        {
            return !AssetBundleDownloadQueue.Instance.BlockingContent.IsEmpty();
        }


        /// <summary>
        /// Determines whether this instance contains initial content.
        /// </summary>
        /// <returns><c>true</c> if this instance contains initial content; otherwise, <c>false</c>.</returns>
        public bool ContainsInitialContent()
        {
            return !AssetBundleDownloadQueue.Instance.InitialContent.IsEmpty();
        }

        /// <summary>
        /// Determines if the download should resume: no popup decision is stored yet and the tutorial is completed.
        /// </summary>
        /// <returns><c>true</c>, if the download should resume, <c>false</c> otherwise.</returns>
        public bool ShouldResumeDownload()
        {
            // Any stored decision, even Seen, means the player was already shown the dialog, so
            // the download is not resumed here.
            if (PlayerPrefs.HasKey(_approvedBundleDownloadKey))
            {
                return false;
            }

            bool tutorialCompleted = ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted();
            return tutorialCompleted;
        }

        public bool ShouldDisplayDownloadDisclosurePopup()
        {
            // Checks run cheapest-first; the first failing one hides the popup. Nothing to
            // download (total 0) never shows it.
            if (_downloadSizePopupShown)
            {
                return false;
            }

            var initialContentSize = GetInitialContentTotalDownloadSize();
            var backgroundContentSize = GetBackgroundContentTotalDownloadedSize();
            var total = initialContentSize + backgroundContentSize;

            if (total <= 0)
            {
                return false;
            }

            var enableDownloadSizePopupOnAndroid = (bool)LeanplumService.Instance.GetVariable("ENABLE_DISCLOSE_SIZE_ANDROID");
            if(Application.platform == RuntimePlatform.Android && !enableDownloadSizePopupOnAndroid)
            {
                return false;
            }

            var enableDownloadSizePopup = (bool)LeanplumService.Instance.GetVariable("ENABLE_DISCLOSE_SIZE");
            if (!enableDownloadSizePopup)
            {
                return false;
            }

            var showPopupOnWiFi = (bool)LeanplumService.Instance.GetVariable("ENABLE_DISCLOSE_SIZE_WIFI");
            // Anything other than carrier data, including no connection, counts as WiFi here.
            var isOnWifi = Application.internetReachability != NetworkReachability.ReachableViaCarrierDataNetwork;
            if (isOnWifi && !showPopupOnWiFi)
            {
                return false;
            }

            var recurrentPopup = (bool)LeanplumService.Instance.GetVariable("ENABLE_DISCLOSE_SIZE_RECURRENCE");

            // Stored Seen never suppresses the popup; Accepted suppresses it only while recurrence
            // is off; DontShowAgain always suppresses it.
            if (PlayerPrefs.HasKey(_approvedBundleDownloadKey))
            {
                int previousDecision = PlayerPrefs.GetInt(_approvedBundleDownloadKey);
                if (!recurrentPopup && previousDecision == (int)EDiscloseSizePopupState.Accepted)
                {
                    return false;
                }

                if (previousDecision == (int)EDiscloseSizePopupState.DontShowAgain)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sizes are in bytes: 1,500,000 bytes becomes 1464 KB for analytics through integer
        /// division. Downloads stay paused until the player confirms; there is no other path back
        /// to ResumeDownloads.
        /// </summary>
        public IEnumerator DownloadDialogRoutine(float totalDownloadSize)
        {
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            var totalDownloadSizeString = StringUtils.GetParsedSize((int)totalDownloadSize);
            AssetBundleDownloadQueue.Instance.PauseDownloads();

            bool hasApprovedContentDownload = false;
            var localizedMessage = localizationService.GetLocalizedString(_descriptionLocKey);
            var message = string.Format(localizedMessage, totalDownloadSizeString);

            int analyticsDownloadSizeInKb = (int)totalDownloadSize / 1024;

            // Writing Seen before the dialog opens means ShouldResumeDownload returns false from
            // now on, even if the app is closed before the player confirms.
            if (!PlayerPrefs.HasKey(_approvedBundleDownloadKey))
            {
                PlayerPrefs.SetInt(_approvedBundleDownloadKey, (int)EDiscloseSizePopupState.Seen);
            }

            // Starts true and is only flipped by the toggle, so the non-toggle dialog always
            // stores DontShowAgain on confirm.
            var neverShowAgain = true;
            Action toggleAction = () =>
            {
                neverShowAgain = !neverShowAgain;
            };
            Action confirmAction = () =>
            {
                hasApprovedContentDownload = true;
                _downloadSizePopupShown = true;

                if (neverShowAgain)
                {
                    PlayerPrefs.SetInt(_approvedBundleDownloadKey, (int)EDiscloseSizePopupState.DontShowAgain);
                }
                else
                {
                    PlayerPrefs.SetInt(_approvedBundleDownloadKey, (int)EDiscloseSizePopupState.Accepted);
                }
                AnalyticsManager.Instance.TrackDiscloseDownloadSizeClose(analyticsDownloadSizeInKb, true);
            };

            AnalyticsManager.Instance.TrackDiscloseDownloadSizeOpen(analyticsDownloadSizeInKb);

            var recurrentPopup = (bool)LeanplumService.Instance.GetVariable("ENABLE_DISCLOSE_SIZE_RECURRENCE");
            if (recurrentPopup) //this popup requires a toggle yes/no
            {
                ActionDialogHelper.ShowToggleDialog(toggleAction, confirmAction, EActionDialogueType.Confirm, localizationService.GetLocalizedString(_titleLocKey), message, localizationService.GetLocalizedString(_buttonTextLocKey), null, neverShowAgain);
            }
            else
            {
                ActionDialogHelper.ShowDialog(confirmAction, EActionDialogueType.Confirm, localizationService.GetLocalizedString(_titleLocKey), message, localizationService.GetLocalizedString(_buttonTextLocKey), null);
            }
            // Polled every frame until confirmAction runs.
            yield return new WaitUntil(() => hasApprovedContentDownload);
            AssetBundleDownloadQueue.Instance.ResumeDownloads();
        }

        /// <summary>
        /// Gets the initial content download size.
        /// </summary>
        /// <returns>The initial content download size.</returns>
        public long GetInitialContentTotalDownloadSize()
        {
            return AssetBundleDownloadQueue.Instance.InitialContent.TotalDownloadSize;
        }

        public long GetInitialContentCurrentDownloadedSize()
        {
            return AssetBundleDownloadQueue.Instance.InitialContent.CurrentDownloadedSize;
        }

        /// <summary>
        /// Gets the blocking content download size.
        /// </summary>
        /// <returns>The blocking content download size.</returns>
        public long GetBlockingContentTotalDownloadSize()
        {
            return AssetBundleDownloadQueue.Instance.BlockingContent.TotalDownloadSize;
        }

        public long GetBlockingContentCurrentDownloadedSize()
        {
            return AssetBundleDownloadQueue.Instance.BlockingContent.CurrentDownloadedSize;
        }

        public long GetBackgroundContentTotalDownloadedSize()
        {
            return AssetBundleDownloadQueue.Instance.BackgroundContent.TotalDownloadSize;
        }

        /// <summary>
        /// Adds the file to the table of contents.
        /// </summary>
        /// <param name="bundleEntry">Bundle entry.</param>
        /// <param name="downloadFile">Download file.</param>
        private void OnDownloadComplete(BundleEntry bundleEntry, byte[] downloadFile)
        {
            // Comparing the download integrity check against the value of the server so make sure we have a correct download
            uint fileHash = AssetFileUtil.GetHashFromFile(downloadFile);
            // On a hash mismatch the bytes are discarded and the bundle is re-requested through
            // RequestBundle, so the entry must still be in _downloadQueue or that call throws.
            if (!bundleEntry.IntegrityCheck.Equals(fileHash))
            {
                Debug.LogErrorFormat("File {0} integrity check failed, will try to download again. {1} != {2}", bundleEntry.LocalPath, bundleEntry.IntegrityCheck, fileHash);
                RequestBundle(bundleEntry.LocalPath, bundleEntry.ContainsBlocker);
            }
            else
            {
                // The class is not a MonoBehaviour, so the coroutine needs EventProxy as its host.
                EventProxy.StartCoroutine(AddFileCR(bundleEntry, downloadFile, _addFileAttempts, _addFileAttemptIntervalInSecs));
            }
        }

        //In pepe chances are we will have a bunch of streaming assets already, so its likely the asset bundle manager will initialize earlier than we hope.
        const int _addFileAttempts = 5;
        const float _addFileAttemptIntervalInSecs = 1f;

        /// <summary>
        /// Up to remainingTries writes spaced attemptInterval apart. With 5 and 1s, the last
        /// attempt is about 4s after the first, and the error comes about 1s after that because the
        /// wait also follows the final failure. A failed write is only logged; the bundle is not
        /// downloaded again.
        /// </summary>
        private IEnumerator AddFileCR(BundleEntry bundleEntry, byte[] downloadFile, int remainingTries, float attemptInterval)
        {
            int originalTries = remainingTries;
            // One WaitForSeconds instance is reused across iterations to avoid allocating a new
            // one on every retry.
            WaitForSeconds waitInterval = new WaitForSeconds(attemptInterval);
            bool success = false;
            while (remainingTries-- > 0)
            {
                if (FileSystem.AddFile(bundleEntry.LocalPath, downloadFile, bundleEntry.IntegrityCheck, true))
                {
                    success = true;
                    break;
                }
                else
                {
                    Debug.LogWarningFormat("File {0} failed to write, will try to write again.", bundleEntry.LocalPath);
                }
                yield return waitInterval;
            }

            if (!success)
            {
                Debug.LogErrorFormat("File {0} failed to write, even after {1} tries {2}s apart.", bundleEntry.LocalPath, originalTries, attemptInterval);
            }
        }

        /// <summary>
        /// Fires when the initial content files are all downloaded.
        /// </summary>
        private void OnInitialContentDone()
        {
            // The null check allows this to fire with no subscribers, as on the V1 path.
            if (OnInitialContentDownloaded != null)
            {
                OnInitialContentDownloaded();
            }
        }

        /// <summary>
        /// Fires when the higher priority content files are all downloaded.
        /// </summary>
        private void OnBlockingContentDone()
        {
            if (OnBlockingContentDownloaded != null)
            {
                OnBlockingContentDownloaded();
            }
        }

        private void DebugContentReceived(List<BundleEntry> bundleEntries)
        {
        }
    }
}
