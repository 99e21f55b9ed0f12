/*
 * Keeps a persistent, unpacked copy of static content in step with a version taken from a CDN
 * config or bundled in streaming assets. Initialize trusts an existing persisted version file plus
 * content folder; otherwise it wipes any partial state and seeds both from the bundled archive.
 * MatchVersion compares the CDN version with the bundled and persisted versions. UpdateFiles
 * downloads the archive with retries. Seeding, matching and updating share one pipeline: a
 * subclass hook, gzip-tar extraction on a worker thread, then writing the version file. Each
 * operation runs as a coroutine through EventProxy, reports through its own event, and wipes the
 * persisted folders on failure.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine.Networking;
using Branevia.Pepe.Common.FileInputOutput;
using Cymetec;
using Branevia.Pepe.Common.Util;
using Branevia.Util;
using System.Diagnostics;

namespace Branevia.Pepe.Common.FileManagement
{
    /// <summary>
    /// Subclasses supply the CDN config through GetConfig and the IsEssentialManager flag, and may
    /// override BeforeUpdatingFile and CanHandleHttpError.
    /// </summary>
    public abstract class BaseStaticContentManager : IStaticContentManager
    {
        public event EventHandler<InitializationEventArgs> InitializationFinished;
        public event EventHandler<MatchVersionEventArgs> MatchVersionFinished;
        public event EventHandler<UpdateFilesEventArgs> UpdateFilesFinished;

        private BaseStaticContentManagerCtorData _data;
        /// <summary>
        /// Caps both retry loops, with different effects: HTTP failures give three download
        /// attempts in all, while failed extractions after a 200 response may be retried three
        /// times, four attempts in all.
        /// </summary>
        private const int _maxRetryCount = 3;

        /// <summary>
        /// Both counters are reset to zero at the start of every UpdateFilesCR run.
        /// </summary>
        private int _httpRetryCount;
        private int _persistenceRetryCount;

        public string ContentFolder { get; private set; }
        public bool IsInitialized { get; private set; }
        public bool IsUpToDate { get; private set; }
        public abstract bool IsEssentialManager { get; }

        /// <summary>
        /// Set here and cleared only in FinishInitialization, so Initialize can run again once the
        /// previous run has raised its event.
        /// </summary>
        private bool _isInitializing;

        public abstract IStaticContentCdnConfig GetConfig(
            GameContentVersion.TGetGameContentVersionConfigResponse response);

        protected BaseStaticContentManager(BaseStaticContentManagerCtorData ctorData)
        {
            _data = ctorData;
        }

        public void Initialize()
        {
            // A second call while a run is active is dropped and gets no InitializationFinished
            // event of its own.
            if (_isInitializing)
            {
                return;
            }

            _isInitializing = true;
            // ContentFolder is assigned before any work starts, so it holds the path even when
            // initialization later fails.
            ContentFolder = _data.PersistentContentInflateFolder;

            EventProxy.StartCoroutine(InitializeCR());
        }

        public void MatchVersion(IStaticContentCdnConfig cdnConfig)
        {
            EventProxy.StartCoroutine(MatchesVersionCR(cdnConfig));
        }

        public void UpdateFiles(IStaticContentCdnConfig cdnConfig)
        {
            EventProxy.StartCoroutine(UpdateFilesCR(cdnConfig));
        }

        private static string BuildUri(params string[] components)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < components.Length; ++i)
            {
                if (i > 0 && !components[i - 1].EndsWith("/") && !components[i].StartsWith("/"))
                {
                    builder.Append("/");
                }

                builder.Append(components[i]);
            }

            return Uri.EscapeUriString(builder.ToString());
        }

        /// <summary>
        /// The whole body runs on the first step of the enumerator, so it finishes within the frame
        /// that yields it.
        /// </summary>
        private IEnumerator CreateVersionFile(string version, SuccessInfo successInfo)
        {
            try
            {
                if (!Directory.Exists(_data.PersistentVersionFolder))
                {
                    Directory.CreateDirectory(_data.PersistentVersionFolder);
                }

                if (File.Exists(_data.PersistentVersionFilePath))
                {
                    File.Delete(_data.PersistentVersionFilePath);
                }

                File.WriteAllText(_data.PersistentVersionFilePath, version, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // The exception is logged through EventProxy.InvokeInMainThread; the failure is
                // recorded right after in successInfo.
                EventProxy.InvokeInMainThread(delegate { UnityEngine.Debug.LogError(ex); });

                successInfo.Failure();
            }

            yield break;
        }

        /// <summary>
        /// Extraction runs on a separate thread while this coroutine checks IsFinished once per
        /// frame. The caller's using block encloses this yield, so the stream is not disposed until
        /// extraction ends.
        /// </summary>
        private IEnumerator DecompressFiles(Stream compressedStream, SuccessInfo successInfo)
        {
            string decompressFolder = _data.PersistentContentInflateFolder;
            var decompressData = new DecompressData(decompressFolder, compressedStream, successInfo);

            var decompressThread = new Thread(new ParameterizedThreadStart(DecompressThreadMethod));
            decompressThread.Start(decompressData);

            while (!decompressData.IsFinished)
            {
                yield return null;
            }
        }

        private class DecompressData
        {
            public readonly SuccessInfo SuccessInfo;
            public readonly string TargetFolder;
            public readonly Stream CompressedStream;
            /// <summary>
            /// Written by the worker thread in its finally block and read by the polling coroutine.
            /// </summary>
            public bool IsFinished;

            public DecompressData(string targetFolder, Stream compressedStream, SuccessInfo successInfo)
            {
                SuccessInfo = successInfo;
                TargetFolder = targetFolder;
                CompressedStream = compressedStream;
            }
        }

        /// <summary>
        /// Example: bundled "1.4", CDN "1.4", persisted "1.3" reinflates the bundled archive and
        /// reports a match. Bundled "1.3", CDN "1.4" reports a match only if the persisted version
        /// is "1.4". All comparisons ignore case.
        /// </summary>
        private IEnumerator MatchesVersionCR(IStaticContentCdnConfig cdnConfig)
        {
            // Both sides are trimmed so a trailing newline or space in a version file does not
            // make equal versions differ.
            var trimChars = new[] {'\r', '\n', ' '};
            string streamingVersion = null;
            string persistentVersion = File.Exists(_data.PersistentVersionFilePath) 
                ? File.ReadAllText(_data.PersistentVersionFilePath).Trim(trimChars) 
                : null;

            var streamingVersionFileExists = FileIO.FileExistsInStreamingAssets(_data.StreamingVersionFilePath);
            yield return streamingVersionFileExists;

            if (streamingVersionFileExists.Exists)
            {
                var streamingVersionFileLoad = FileIO.LoadFromStreamingAssets(_data.StreamingVersionFilePath);
                yield return streamingVersionFileLoad;

                if (streamingVersionFileLoad.LoadedFile != null)
                {
                    streamingVersion = Encoding.UTF8.GetString(streamingVersionFileLoad.LoadedFile).Trim(trimChars);
                }
            }

            var successInfo = new SuccessInfo();
            bool matchesVersion;
            // The bundled archive is used only when its version is exactly the one the CDN asks
            // for.
            if (!string.IsNullOrEmpty(streamingVersion) && string.Equals(streamingVersion, cdnConfig.Version, StringComparison.OrdinalIgnoreCase))
            {
                if (!string.Equals(streamingVersion, persistentVersion, StringComparison.OrdinalIgnoreCase))
                {
                    string streamingContentFilePath = _data.StreamingCompressedFilePath;
                    var streamingContentFileRequest = FileIO.LoadFromStreamingAssets(streamingContentFilePath);
                    yield return streamingContentFileRequest;
                    if (streamingContentFileRequest.LoadedFile == null)
                    {
                        successInfo.Failure();
                    }
                    else
                    {
                        using (var compressedContent = new MemoryStream(streamingContentFileRequest.LoadedFile))
                        {
                            yield return UpdatePersistentFiles(cdnConfig.Version, compressedContent, successInfo);
                        }
                    }
                }

                // Reported as a match even if reinflation failed; that outcome is sent separately
                // through the success flag in the event args.
                matchesVersion = true;
            }
            else
            {
                // With no persisted version file, persistentVersion is null and any non-null CDN
                // version gives false.
                matchesVersion = string.Equals(persistentVersion, cdnConfig.Version, StringComparison.OrdinalIgnoreCase);
            }

            IsUpToDate = matchesVersion;

            if (MatchVersionFinished != null)
            {
                MatchVersionFinished(this, new MatchVersionEventArgs(successInfo.WasSuccessful, matchesVersion));
            }
        }

        /// <summary>
        /// Runs on the worker thread. The target folder is deleted first, so earlier content is
        /// gone even if extraction then fails. Setting IsFinished in finally lets the polling
        /// coroutine end when extraction throws.
        /// </summary>
        private static void DecompressThreadMethod(object decompressDataObj)
        {
            var decompressData = (DecompressData) decompressDataObj;

            try
            {
                if (Directory.Exists(decompressData.TargetFolder))
                {
                    Directory.Delete(decompressData.TargetFolder, true);
                }

                Directory.CreateDirectory(decompressData.TargetFolder);

                var gzipInputStream = new GZipInputStream(decompressData.CompressedStream);
                var tarInputStream = new TarInputStream(gzipInputStream);
                ExtractTarEntries(tarInputStream, decompressData.TargetFolder);

                tarInputStream.Dispose();
                gzipInputStream.Dispose();
            }
            catch (Exception ex)
            {
                // The failure is left as a breadcrumb through CymetecPlatform and recorded in
                // SuccessInfo.
                CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(ex.ToString());
                decompressData.SuccessInfo.Failure();
            }
            finally
            {
                decompressData.IsFinished = true;
            }
        }

        /// <summary>
        /// Each entry path is resolved against the target folder, and any entry that would land
        /// outside it raises IOException. DecompressThreadMethod catches that and marks the update
        /// as failed. Example: root "/data/c/" with entry "../x.txt" resolves to "/data/x.txt",
        /// which is rejected.
        /// </summary>
        private static void ExtractTarEntries(TarInputStream tarInputStream, string targetFolder)
        {
            char separator = Path.DirectorySeparatorChar;
            // The trailing separator keeps the prefix check from accepting a sibling folder such
            // as "/data/c2" for root "/data/c".
            string rootPath = Path.GetFullPath(targetFolder).TrimEnd(separator) + separator;

            TarEntry entry;
            while ((entry = tarInputStream.GetNextEntry()) != null)
            {
                // Leading separators are stripped so Path.Combine does not treat the name as
                // rooted and drop rootPath.
                string name = entry.Name.Replace('/', separator).Replace('\\', separator).TrimStart(separator);
                string destination = Path.GetFullPath(Path.Combine(rootPath, name));
                // Entries such as "./" resolve to the root itself; these are treated as
                // directories rather than written as files.
                bool isRoot = destination.TrimEnd(separator) + separator == rootPath;

                if (!isRoot && !destination.StartsWith(rootPath, StringComparison.Ordinal))
                {
                    throw new IOException("Tar entry '" + entry.Name + "' resolves outside of the target folder.");
                }

                if (entry.IsDirectory || isRoot)
                {
                    Directory.CreateDirectory(destination);
                    continue;
                }

                // Parent folders are created here because a file entry may come without an earlier
                // directory entry for its folder.
                string parentFolder = Path.GetDirectoryName(destination);
                if (!string.IsNullOrEmpty(parentFolder))
                {
                    Directory.CreateDirectory(parentFolder);
                }

                using (var fileStream = File.Create(destination))
                {
                    tarInputStream.CopyEntryContents(fileStream);
                }
            }
        }

        /// <summary>
        /// Each step runs only if every earlier step succeeded. The version file is written last,
        /// so it appears only after the content has been extracted. A successInfo that has already
        /// failed skips all three steps.
        /// </summary>
        private IEnumerator UpdatePersistentFiles(string version, Stream compressedStream, SuccessInfo successInfo)
        {
            if (successInfo.WasSuccessful)
            {
                BeforeUpdatingFile(_data, successInfo);
            }

            if (successInfo.WasSuccessful)
            {
                yield return DecompressFiles(compressedStream, successInfo);
            }

            if (successInfo.WasSuccessful)
            {
                yield return CreateVersionFile(version, successInfo);
            }
        }

        /// <summary>
        /// Runs before extraction. An override can call successInfo.Failure to stop the update
        /// before anything is deleted.
        /// </summary>
        protected virtual void BeforeUpdatingFile(BaseStaticContentManagerCtorData data, SuccessInfo successInfo)
        {
        }

        /// <summary>
        /// When a persisted version file and content folder both exist they are accepted without
        /// checking the version; that check is MatchVersion's job. When only one exists, both are
        /// removed so the two cannot disagree.
        /// </summary>
        private IEnumerator InitializeCR()
        {
            IsUpToDate = false;

            if (File.Exists(_data.PersistentVersionFilePath) && Directory.Exists(_data.PersistentContentInflateFolder))
            {
                FinishInitialization(true);
                yield break;
            }

            if (File.Exists(_data.PersistentVersionFilePath))
            {
                File.Delete(_data.PersistentVersionFilePath);
            }

            if (Directory.Exists(_data.PersistentContentInflateFolder))
            {
                Directory.Delete(_data.PersistentContentInflateFolder, true);
            }

            var streamingVersionFileExists = FileIO.FileExistsInStreamingAssets(_data.StreamingVersionFilePath);
            yield return streamingVersionFileExists;

            // Without a bundled version file, initialization succeeds with nothing on disk,
            // leaving content to come from UpdateFiles.
            if (! streamingVersionFileExists.Exists)
            {
                FinishInitialization(true);
                yield break;
            }

            var streamingVersionFileLoad = FileIO.LoadFromStreamingAssets(_data.StreamingVersionFilePath);
            yield return streamingVersionFileLoad;

            var streamingCompressedFileLoad = FileIO.LoadFromStreamingAssets(_data.StreamingCompressedFilePath);
            yield return streamingCompressedFileLoad;

            var successData = new SuccessInfo();
            if (streamingVersionFileLoad.LoadedFile != null && streamingCompressedFileLoad.LoadedFile != null)
            {
                var version = Encoding.UTF8.GetString(streamingVersionFileLoad.LoadedFile).TrimEnd('\r', '\n');
                using (var compressedData = new MemoryStream(streamingCompressedFileLoad.LoadedFile))
                {
                    yield return UpdatePersistentFiles(version, compressedData, successData);
                }
            }

            FinishInitialization(successData.WasSuccessful);
        }

        /// <summary>
        /// The failure cleanup runs before listeners are notified, so handlers see the persisted
        /// folders already removed.
        /// </summary>
        private void FinishInitialization(bool wasSuccessful)
        {
            _isInitializing = false;
            IsInitialized = wasSuccessful;

            if (!wasSuccessful)
            {
                CleanUpDueToErrors();
            }

            if (InitializationFinished != null)
            {
                InitializationFinished(this, new InitializationEventArgs(wasSuccessful));
            }
        }

        /// <summary>
        /// Each call counts one failed download. With a maximum of 3, the first two failures return
        /// true so the download is retried. The third logs the URL and last code and returns false.
        /// contentData is passed by ref from _data, so an override can replace the data that later
        /// steps use.
        /// </summary>
        protected virtual bool CanHandleHttpError(long errorCode, string url, ref BaseStaticContentManagerCtorData contentData)
        {
            _httpRetryCount++;
            if (_httpRetryCount >= _maxRetryCount)
            {
                UnityEngine.Debug.LogError(string.Format(
                    "[{0}::CanHandleHttpError] Unable to download static content after {1} tries.\nUrl: {2} - Last error code: {3}",
                    GetType().Name,
                    _httpRetryCount,
                    url,
                    errorCode));

                return false;
            }

            return true;
        }

        private IEnumerator UpdateFilesCR(IStaticContentCdnConfig cdnConfig)
        {
            string url = BuildUri(cdnConfig.CdnBasePath, cdnConfig.Version, _data.CompressedContentFilename);

            _httpRetryCount = 0;
            _persistenceRetryCount = 0;

            var successInfo = new SuccessInfo();
            bool retry;
            do
            {
                using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
                {
                    yield return webRequest.SendWebRequest();

                    // Only status 200 counts as a download; any other code goes through
                    // CanHandleHttpError.
                    if (webRequest.responseCode == 200)
                    {
                        // A fresh SuccessInfo per download keeps a failed HTTP attempt from
                        // marking a later good download as failed.
                        successInfo = new SuccessInfo();
                        using (var memStream = new MemoryStream(webRequest.downloadHandler.data))
                        {
                            yield return UpdatePersistentFiles(cdnConfig.Version, memStream, successInfo);
                        }

                        // The post-increment allows retries while the counter reads 0, 1 and 2.
                        // The folders are cleaned before each retry.
                        retry = !successInfo.WasSuccessful && _persistenceRetryCount++ < _maxRetryCount;
                        if (!successInfo.WasSuccessful)
                        {
                            CleanUpDueToErrors();
                        }
                    }
                    else
                    {
                        // Marked failed so the final result is a failure if CanHandleHttpError
                        // stops the loop.
                        successInfo.Failure();

                        retry = CanHandleHttpError(webRequest.responseCode, url, ref _data);
                    }
                }
            } while (retry);

            // IsUpToDate reflects only the last attempt.
            IsUpToDate = successInfo.WasSuccessful;
            if (!successInfo.WasSuccessful)
            {
                CleanUpDueToErrors();
            }

            if (UpdateFilesFinished != null)
            {
                UpdateFilesFinished(this, new UpdateFilesEventArgs(successInfo.WasSuccessful));
            }
        }

        /// <summary>
        /// Removes both persisted folders. Errors are logged rather than thrown, so callers still
        /// go on to raise their events.
        /// </summary>
        private void CleanUpDueToErrors()
        {
            try
            {
                if(Directory.Exists(_data.PersistentContentInflateFolder))
                {
                    Directory.Delete(_data.PersistentContentInflateFolder, true);
                }
                if(Directory.Exists(_data.PersistentVersionFolder))
                {
                    Directory.Delete(_data.PersistentVersionFolder, true);
                }
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("[{0}::CleanUpDueToErrors] Error while cleaning up. Exception:\n{1}", GetType().Name, e);
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed unless
        /// ENABLE_DEBUG is defined.
        /// </summary>
        [Conditional("ENABLE_DEBUG")]
        private void DebugLogWebRequestResult(UnityWebRequest webRequest, string url)
        {
            UnityEngine.Debug.LogFormat(DebugLogHelper.FormatWithColor(
                "{0}.UpdateFilesCR()] Finished! url = {1} | webRequest.downloadHandler.data.LongLength = {2} | webRequest.isError/webRequest.isNetworkError = {3} | webRequest.error = {4}"
                , UnityEngine.Color.yellow),
                GetType().Name, url, webRequest.downloadHandler.data.LongLength, webRequest.isNetworkError, webRequest.error);
        }

        #region SuccessInfo

        /// <summary>
        /// Starts out successful and can only be switched to failed. A single instance is passed
        /// through every pipeline step, including the worker thread, so any step can stop the steps
        /// after it.
        /// </summary>
        protected class SuccessInfo
        {
            public SuccessInfo()
            {
                WasSuccessful = true;
            }

            public bool WasSuccessful { get; private set; }

            public void Failure()
            {
                WasSuccessful = false;
            }
        }

        #endregion
    }
}
