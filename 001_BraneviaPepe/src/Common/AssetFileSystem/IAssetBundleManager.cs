/*
 * Manages asset bundle downloads, with blocking, initial and background content tracked by size,
 * events for when blocking or initial content has downloaded, bundle requests, a download dialog
 * coroutine, and calls to reset, stop, refresh the available assets and try the initial download.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IAssetBundleManager
    {
        AssetFileSystem FileSystem { get; }
        bool IsInitialized { get; }

        event Action OnBlockingContentDownloaded;
        event Action OnInitialContentDownloaded;

        bool Contains(string bundlePath);
        bool ContainsBlocker();
        bool ContainsInitialContent();
        bool ShouldDisplayDownloadDisclosurePopup();

        long GetBackgroundContentTotalDownloadedSize();
        /// <summary>
        /// Takes the total download size as a float and returns an IEnumerator to run as a
        /// coroutine.
        /// </summary>
        IEnumerator DownloadDialogRoutine(float totalDownloadSize);

        long GetBlockingContentCurrentDownloadedSize();
        long GetBlockingContentTotalDownloadSize();
        long GetInitialContentCurrentDownloadedSize();
        long GetInitialContentTotalDownloadSize();
        /// <summary>
        /// blocker defaults to false, so a plain request is not marked as blocking content.
        /// </summary>
        void RequestBundle(string bundleName, bool blocker = false);

        void Reset();
        void Stop();
        void UpdateAvailableAssets();
        void TryDownloadingInitialContent();
    }
}
