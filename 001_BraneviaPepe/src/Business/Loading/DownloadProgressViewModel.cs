/*
 * Shows asset bundle download progress by listening to the shared download queue while the view is
 * visible. Each show clears its lists and subscribes. A queued bundle is recorded once, and a
 * finished download counts only if its bundle was queued since that show. UpdateDownloadProgress
 * then sums the sizes of both lists and writes a downloading flag, a normalized fraction, a size
 * text and a rounded percentage; hiding unsubscribes.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Loading
{
    public class DownloadProgressViewModel : ViewModel
    {
        public PropertyBinding<bool> IsDownloading;
        public PropertyBinding<string> ProgressInfo;
        public PropertyBinding<string> Progress;
        public PropertyBinding<float> NormalizedProgress;

        private AssetBundleDownloadQueue _assetBundleDownloadQueue;
        private List<BundleEntry> _queuedBundles;
        private List<BundleEntry> _downloadedBundles;

        public override void OnShow ()
        {
            base.OnShow ();

            if (_queuedBundles == null)
            {
                _queuedBundles = new List<BundleEntry> ();
            }
            // Clearing on every show makes progress count only bundles seen during the current
            // visible period.
            _queuedBundles.Clear ();

            if (_downloadedBundles == null)
            {
                _downloadedBundles = new List<BundleEntry> ();
            }
            _downloadedBundles.Clear ();

            if (_assetBundleDownloadQueue == null)
            {
                _assetBundleDownloadQueue = AssetBundleDownloadQueue.Instance;
            }

            IsDownloading.Value = false;

            // OnShow and OnHide must come in pairs; a second OnShow without OnHide would subscribe
            // both handlers twice.
            _assetBundleDownloadQueue.OnBundleQueued += OnBundleQueued;
            _assetBundleDownloadQueue.OnDownloadComplete += OnBundleDownloaded;

            UpdateDownloadProgress ();
        }

        public override void OnHide ()
        {
            base.OnHide ();

            if (_assetBundleDownloadQueue != null)
            {
                _assetBundleDownloadQueue.OnBundleQueued -= OnBundleQueued;
                _assetBundleDownloadQueue.OnDownloadComplete -= OnBundleDownloaded;
            }
        }

        private void OnBundleQueued (BundleEntry bundleEntry)
        {
            if (!_queuedBundles.Contains (bundleEntry))
            {
                _queuedBundles.Add (bundleEntry);
            }

            UpdateDownloadProgress ();
        }

        private void OnBundleDownloaded (BundleEntry bundleEntry, byte[] bytes)
        {
            // Downloads for bundles queued before this show, or by another path, are ignored so
            // they do not skew the ratio.
            if (!_queuedBundles.Contains (bundleEntry))
            {
                return;
            }

            _downloadedBundles.Add (bundleEntry);

            UpdateDownloadProgress ();
        }

        private void UpdateDownloadProgress ()
        {
            int totalQueueSize = GetBundleListSize (_queuedBundles);

            // With nothing queued the flag turns off and the text bindings keep whatever values
            // they last had.
            if (totalQueueSize <= 0)
            {
                IsDownloading.Value = false;
                return;
            }

            IsDownloading.Value = true;

            int downloadedAmount = GetBundleListSize (_downloadedBundles);
            // Example: 300 of 400 queued size units gives 0.75, and the "{0:0}" format then shows
            // 75 as "75%", rounded to a whole percent.
            float normalizedProgress = (float)downloadedAmount / totalQueueSize;
            float percentage = normalizedProgress * 100.0f;

            string downloadedSizeString = StringUtils.GetParsedSize(downloadedAmount);
            string totalSizeString = StringUtils.GetParsedSize(totalQueueSize);

            ProgressInfo.Value = string.Format ("{0} of {1}", downloadedSizeString, totalSizeString);
            NormalizedProgress.Value = normalizedProgress;
            Progress.Value = string.Format ("{0:0}%", percentage);
        }

        /// <summary>
        /// Adds up the Size of each entry as an int; an empty list gives 0.
        /// </summary>
        private int GetBundleListSize (List<BundleEntry> bundleQueue)
        {
            int downloadQueueSize = 0;

            for (int i = 0; i < bundleQueue.Count; ++i)
            {
                downloadQueueSize += bundleQueue[i].Size;
            }

            return downloadQueueSize;
        }
    }
}
