/*
 * Collects bundle names into six lists as streaming-assets and downloaded bundles are classified,
 * and logs a coloured line for most categories as each name arrives. Log then prints every list
 * with a count summary. Each public method carries [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")],
 * so the compiler drops calls to it entirely unless that symbol is defined where the call is
 * compiled. Without the symbol, neither the logging nor the list growth costs anything. The colour
 * tags are Unity rich text, which the console renders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetFileSystemUpdaterDebugger
    {
        private List<string> _unusedStreamingAssetsList = new List<string>();
        private List<string> _outdatedStreamingAssetsList = new List<string>();
        private List<string> _upToDateStreamingAssetsList = new List<string>();

        /// <summary>
        /// Both the repeated-download method and the not-expected-download method fill this list,
        /// so Log reports their names together as deleted.
        /// </summary>
        private List<string> _oldDownloadedFiles = new List<string>();
        private List<string> _redownloadList = new List<string>();
        private List<string> _upToDateDownloadedFiles = new List<string>();

        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToUnusedStreamingAssets(string file)
        {
            Debug.LogFormat("<color=green>{0} is on streamingAssets but not on updatedEntries. Will be ignored.</color>", file);
            _unusedStreamingAssetsList.Add(file);
        }

        /// <summary>
        /// entry carries the name and the local hash, and hash is the expected one; both hashes go
        /// into the log line, but only the name is kept.
        /// </summary>
        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToOutdatedStreamingAssets(KeyValuePair<string, uint> entry, uint hash)
        {
            Debug.LogFormat("<color=magenta>{0} is on streamingAssets and on updatedEntries but with different hashes. Will be set for download.\nOldHash:{1} NewHash:{2}</color>", entry.Key, entry.Value, hash);
            _outdatedStreamingAssetsList.Add(entry.Key);
        }

        /// <summary>
        /// Records without logging, so up-to-date names appear only in the summary that Log prints.
        /// </summary>
        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToUpToDateStreamingAssets(string file)
        {
            _upToDateStreamingAssetsList.Add(file);
        }

        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToRepeatedDownloadedFiles(string file)
        {
            Debug.LogFormat("<color=magenta>{0} is on downloadedFiles and also on streamingAssets and updatedEntries. Will be deleted.</color>", file);
            _oldDownloadedFiles.Add(file);
        }

        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToOldDownloadedFiles(string file)
        {
            Debug.LogFormat("<color=magenta>{0} is on downloadedFiles but not on updatedEntries. Will be deleted.</color>", file);
            _oldDownloadedFiles.Add(file);
        }

        /// <summary>
        /// Has the same shape as the outdated streaming-assets method: the log shows the local hash
        /// from entry.Value and the expected hash from hash, and only the name is stored.
        /// </summary>
        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToRedownloadList(KeyValuePair<string, uint> entry, uint hash)
        {
            Debug.LogFormat("<color=magenta>{0} is on downloadedFiles and on updatedEntries but with different hashes. Will be deleted and set for re-download.\nOldHash:{1} NewHash:{2}</color>", entry.Key, entry.Value, hash);
            _redownloadList.Add(entry.Key);
        }

        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void AddFileToUpToDateDownloadedFiles(string file)
        {
            _upToDateDownloadedFiles.Add(file);
        }

        /// <summary>
        /// Emits six separate console messages, each a header with the list size over the size of
        /// the matching source collection, followed by one name per line; for example, 3 unused
        /// names out of 40 streaming files print a header ending in 3/40 and then those 3 names.
        /// </summary>
        [Conditional("ENABLE_DEBUG_BUNDLE_ENTRIES")]
        public void Log(ICollection streamingAssetsFiles, ICollection downloadedFiles)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"<color=orange>unused StreamingAssets' bundles: {_unusedStreamingAssetsList.Count}/{streamingAssetsFiles.Count}</color>");
            _unusedStreamingAssetsList.ForEach((item) => {sb.AppendLine(item);});
            Debug.Log(sb.ToString());


            // A fresh StringBuilder per block keeps each category in its own console entry.
            sb = new StringBuilder();
            sb.AppendLine($"<color=cyan>outdated StreamingAssets' bundles: {_outdatedStreamingAssetsList.Count}/{streamingAssetsFiles.Count}</color>");
            _outdatedStreamingAssetsList.ForEach((item) => {sb.AppendLine(item);});
            Debug.Log(sb.ToString());

            sb = new StringBuilder();
            sb.AppendLine($"<color=green>Up-to-date StreamingAssets' bundles: {_upToDateStreamingAssetsList.Count}/{streamingAssetsFiles.Count}</color>");
            _upToDateStreamingAssetsList.ForEach((item) => {sb.AppendLine(item);});
            Debug.Log(sb.ToString());

            sb = new StringBuilder();
            sb.AppendLine($"<color=orange>Deleted Downloaded bundles: {_oldDownloadedFiles.Count}/{downloadedFiles.Count}</color>");
            _oldDownloadedFiles.ForEach((item) => {sb.AppendLine(item);});
            Debug.Log(sb.ToString());

            sb = new StringBuilder();
            sb.AppendLine($"<color=red>Bundles to re-download: {_redownloadList.Count}/{downloadedFiles.Count}</color>");
            _redownloadList.ForEach((item) => { sb.AppendLine(item); });
            Debug.Log(sb.ToString());

            sb = new StringBuilder();
            sb.AppendLine($"<color=green>Up-to-date Downloaded bundles: {_upToDateDownloadedFiles.Count}/{downloadedFiles.Count}</color>");
            _upToDateDownloadedFiles.ForEach((item) => { sb.AppendLine(item); });
            Debug.Log(sb.ToString());
        }
    }
}
