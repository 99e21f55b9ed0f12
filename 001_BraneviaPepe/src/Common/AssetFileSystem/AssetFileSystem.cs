/*
 * Keeps a persisted record of which asset bundles are on disk and the integrity value of each,
 * stored as name|value lines under the persistent data path. Construction starts a coroutine that
 * discards the record if its stored format version is not 1, loads it (migrating an older XML
 * record if needed), reads the bundle list shipped in streaming assets and scans the download
 * folder, and IsInitialized becomes true only after all of that. AddFile writes bundle bytes and
 * updates the record. Each change is saved through LazyContainerWriter, which serializes the
 * dictionary a slice per frame and then writes the file in one go.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Branevia.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetFileSystem
    {
        /// <summary>
        /// Base path without an extension. Initialize appends .data for the current record, and
        /// LoadAssetFileSystem appends .xml for the older one.
        /// </summary>
        private static readonly string _assetFileSystemPath = Path.Combine(Application.persistentDataPath, _assetFileSystemName);

        /// <summary>
        /// Maps bundle name to integrity value as listed by the streaming assets descriptor. It is
        /// null until the coroutine has read it, and null again after Stop.
        /// </summary>
        private Dictionary<string, uint> _streamingAssetsFiles;
        /// <summary>
        /// Maps bundle name to integrity value for every file found under the download folder at
        /// initialization. It is null after Stop.
        /// </summary>
        private Dictionary<string, uint> _downloadedFiles;

        private LazyContainerWriter<LazyWritableDictionary<string, uint>, string, uint> _lazyWriter;
        /// <summary>
        /// Persisted record of bundle name to integrity value. LazyContainerWriter binds to this
        /// instance when it is created, so Stop replaces the record and Initialize builds a new
        /// writer for it.
        /// </summary>
        private LazyWritableDictionary<string, uint> _files = new LazyWritableDictionary<string, uint>();
        /// <summary>
        /// Maps bundle name to the directory it was written to, and ResolveBundlePath joins the
        /// two.
        /// </summary>
        private Dictionary<string, string> _bundlesPath = new Dictionary<string, string>();

        private const string _assetFileSystemName = "availableAssets";

        public bool IsInitialized
        {
            get;
            private set;

        }

        /// <summary>
        /// Initialization runs as a coroutine, so callers should wait for IsInitialized before
        /// relying on the loaded lists.
        /// </summary>
        public AssetFileSystem()
        {
            EventProxy.StartCoroutine(Initialize());
        }

        public void Reset()
        {
            Stop();
            EventProxy.StartCoroutine(Initialize());
        }

        /// <summary>
        /// Does nothing unless initialization has finished. Invalidating the writer cancels any
        /// pending per-frame save, and fresh empty containers are installed so a following
        /// Initialize starts from scratch.
        /// </summary>
        public void Stop()
        {
            if (!IsInitialized) {
                return;
            }
            IsInitialized = false;
            _files.Clear();
            _streamingAssetsFiles.Clear();
            _downloadedFiles.Clear();
            _lazyWriter.Invalidate();

            _bundlesPath.Clear();

            _files = new LazyWritableDictionary<string, uint>();
            _streamingAssetsFiles = null;
            _downloadedFiles = null;
            _lazyWriter = null;

            _bundlesPath = new Dictionary<string, string>();
        }

        /// <summary>
        /// GetFileIntegrity returns the stored value for a known bundle, so this overload is true
        /// exactly when the bundle has any record, whatever its value.
        /// </summary>
        public bool ContainsEntry(string bundleName)
        {
            return ContainsEntry(bundleName, GetFileIntegrity(bundleName));
        }

        /// <summary>
        /// True only when the bundle is recorded with the same value; for example, stored 42 and
        /// asked 42 gives true. An unknown bundle gives false.
        /// </summary>
        public bool ContainsEntry(string bundleName, uint integrityCheck)
        {
            uint storedIntegrityCheck;
            return _files.TryGetValue(bundleName, out storedIntegrityCheck) && storedIntegrityCheck == integrityCheck;
        }

        /// <summary>
        /// Succeeds only for bundles with a known directory, and the result is that directory
        /// joined with the bundle name. On failure fullFilenamePath is null.
        /// </summary>
        public bool ResolveBundlePath(string bundle, out string fullFilenamePath)
        {
            bool found = false;
            if(_bundlesPath.TryGetValue(bundle, out fullFilenamePath))
            {
                found = true;
                fullFilenamePath = Path.Combine(fullFilenamePath, bundle);
            }

            return found;
        }

        /// <summary>
        /// Writes the bytes only when forced, when the bundle is unknown, or when its stored value
        /// differs. It returns false both when nothing needed writing and when the write failed,
        /// and a failed write leaves the record unchanged.
        /// </summary>
        public bool AddFile(string bundleName, byte[] fileBytes, uint integrityCheck, bool forceAdd = false)
        {
            uint storedIntegrityCheck;
            if (forceAdd || !_files.TryGetValue(bundleName, out storedIntegrityCheck) || storedIntegrityCheck != integrityCheck) {

                if (!CreateFile(AssetBundlePaths.AssetBundlesDownloadPath, bundleName, fileBytes)) {
                    return false;
                }

                // The record is updated only after the file is on disk, and then a lazy save is
                // scheduled.
                _files[bundleName] = integrityCheck;
                SaveAssetFileSystem();

                string oldRelativePath;
                // Points the bundle at the download directory, whether it was unknown or was
                // previously mapped to another directory.
                if(!_bundlesPath.TryGetValue(bundleName, out oldRelativePath))
                {
                    _bundlesPath.Add(bundleName, AssetBundlePaths.AssetBundlesDownloadPath);
                }
                else if(!AssetBundlePaths.AssetBundlesDownloadPath.Equals(oldRelativePath))
                {
                    _bundlesPath[bundleName] = AssetBundlePaths.AssetBundlesDownloadPath;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 0 for unknown bundles, so an unknown bundle cannot be told apart from a stored
        /// value of 0.
        /// </summary>
        public uint GetFileIntegrity(string bundleName)
        {
            uint value;
            return _files.TryGetValue(bundleName, out value) ? value : 0;
        }

        /// <summary>
        /// Creates the directory chain first, and FileMode.Create truncates any existing file. Any
        /// failure is reported through DispatchIOException and comes back as false rather than as
        /// an exception.
        /// </summary>
        private static bool CreateFile(string directory, string filename, byte[] data)
        {
            string fullFilenamePath = Path.Combine(directory, filename);
            string fullFilenameDirectory = Path.GetDirectoryName(fullFilenamePath);
            // A combined path with no directory part, such as a bare file name joined to an empty
            // directory, fails here before anything is created.
            if (string.IsNullOrEmpty(fullFilenameDirectory)) {
                return false;
            }

            try {
                Directory.CreateDirectory(fullFilenameDirectory);
                using (var stream = new FileStream(fullFilenamePath, FileMode.Create)) {
                    stream.Write(data, 0, data.Length);
                }
            } catch (Exception exception) {
                // Disk-full failures are reported as a storage error, and all other failures as
                // critical with the exception message.
                if (IsDiskFullException(exception)) {
                    // Dispatch error message signaling that io operation could not complete
                    DispatchIOException(EErrorBehaviour.StorageError, "Error: Disk Full");
                } else {
                    // Dispatch error message signaling that io operation could not complete for an unknown reason
                    DispatchIOException(EErrorBehaviour.CriticalError, exception.Message);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the exception's HResult against the two codes that this method treats as
        /// disk-full.
        /// </summary>
        private static bool IsDiskFullException(Exception exception)
        {
            int hResult = GetExceptionHResult(exception);
            return hResult == -2147024857 || hResult == -2147024784;
        }

        /// <summary>
        /// An exception thrown from here while CreateFile is handling a failure propagates out of
        /// its catch block.
        /// </summary>
        private static int GetExceptionHResult(Exception exception)
        {
            // protected property not accessible, using reflection
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            PropertyInfo property = typeof(Exception).GetProperty("HResult", flags);
            if (property != null) {
                MethodInfo getAccessor = property.GetGetMethod(true);
                return (int)getAccessor.Invoke(exception, new object[0]);
            } else {
                throw new MethodAccessException("Could not find HResult in exception");
            }
        }

        /// <summary>
        /// Writes the first of the two disk-full codes into HResult through the non-public setter.
        /// It does nothing when the property is not found.
        /// </summary>
        private static void SetDiskFullExceptionHResult(Exception exception)
        {
            // protected property not accessible, using reflection
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            PropertyInfo property = typeof(Exception).GetProperty("HResult", flags);
            if (property != null) {
                MethodInfo setAccessor = property.GetSetMethod(true);
                const int DiskFullHResult = -2147024857;
                setAccessor.Invoke(exception, new object[] { DiskFullHResult });
            }
        }

        /// <summary>
        /// The message text goes only to the log. The notification carries the behaviour, a fixed
        /// code of -1 and error severity.
        /// </summary>
        private static void DispatchIOException(EErrorBehaviour behaviour, string errorMessage)
        {
            Debug.LogErrorFormat("[IOException] - ERROR: {0}", errorMessage);
            var msg = new ErrorNotificationMessage {
                Behaviour = behaviour,
                Code = -1,
                Severity = EErrorSeverity.Error,
                ReturnToCityBuilder = false
            };
            Branevia.Messaging.MessageRouter.RaiseMessage(msg);
        }

        /// <summary>
        /// The writer must exist before LoadAssetFileSystem runs, because its migration path saves.
        /// The deprecated record is deleted before loading so it is not read. The download scan
        /// runs after loading because it reuses recorded values instead of hashing known files.
        /// </summary>
        private IEnumerator Initialize()
        {
            string availableAssetsFilePath = _assetFileSystemPath + ".data";

            _lazyWriter = new LazyContainerWriter<LazyWritableDictionary<string, uint>, string, uint>(_files, availableAssetsFilePath);

            DiscardDeprecatedAssetList(availableAssetsFilePath);
            LoadAssetFileSystem(availableAssetsFilePath);

            // Waits for the streaming assets descriptor. The callback stores the dictionary, which
            // is empty if the request failed.
            yield return EventProxy.StartCoroutine(GetStreamingAssetsFiles(((entries) => _streamingAssetsFiles = entries)));
            _downloadedFiles = GetDownloadedFiles();

            IsInitialized = true;
        }

        /// <summary>
        /// A request error leaves bytes null and produces an empty dictionary, and the callback
        /// runs in both cases. A duplicate bundle name in the JSON makes Dictionary.Add throw.
        /// </summary>
        private IEnumerator GetStreamingAssetsFiles(Action<Dictionary<string, uint>> callback)
        {
            byte[] bytes = null;

            using (var request = new WWW(AssetBundlePaths.StreamingAssetsDescriptorPath)) {
                yield return request;
                if (string.IsNullOrEmpty(request.error)) {
                    bytes = request.bytes;
                }
            }

            var files = new Dictionary<string, uint>();
            if (bytes != null) {
                var json = Encoding.UTF8.GetString(bytes);
                var assetFileSystemEntryListContainer = new DefaultJsonManager().FromJson<AssetFileSystemEntryListContainer>(json);

                foreach (var item in assetFileSystemEntryListContainer.List) {
                    files.Add(item.BundleName, item.IntegrityCheck);
                }
            }
            callback(files);
        }

        /// <summary>
        /// Example: with the folder at /data/AssetBundles, the file /data/AssetBundles/ui/menu
        /// becomes bundle name ui/menu. Backslashes become forward slashes, the folder prefix is
        /// removed, and Substring(1) drops the leading slash.
        /// </summary>
        private Dictionary<string, uint> GetDownloadedFiles()
        {
            string assetBundlesDownloadDir = Path.Combine(Application.persistentDataPath, "AssetBundles")
                .Replace("\\", "/");

            var entries = new Dictionary<string, uint>();
            if (Directory.Exists(assetBundlesDownloadDir)) {

                string[] downloadedEntries = Directory.GetFiles(assetBundlesDownloadDir, "*", SearchOption.AllDirectories);
                foreach (string entryPath in downloadedEntries) {
                    string normalizedPath = entryPath.Replace("\\", "/");
                    string bundleName = normalizedPath.Replace(assetBundlesDownloadDir, string.Empty).Substring(1);

                    uint integrityCheck;
                    // Bundles already in the record reuse their stored value, and only files
                    // missing from the record are read and hashed.
                    if(!_files.TryGetValue(bundleName, out integrityCheck))
                    {
                        // New file found
                        integrityCheck = AssetFileUtil.GetHashFromFile(File.ReadAllBytes(normalizedPath));
                    }

                    entries.Add(bundleName, integrityCheck);
                }
            }

            return entries;
        }

        private void SaveAssetFileSystem()
        {
            _lazyWriter.Save();
        }

        /// <summary>
        /// Any stored version other than 1, including the default 0 when nothing was saved, deletes
        /// the record file and stores 1, so this happens once per version change. File.Delete does
        /// not throw when the file is absent.
        /// </summary>
        private static void DiscardDeprecatedAssetList(string filename)
        {
            // delete old asset list
            int fileSystemVersion = PlayerPrefsPersistenceService.GetInt(EPersistentDataKey.AssetFileSystemVersion, 0);
            if (fileSystemVersion != 1) {
                PlayerPrefsPersistenceService.SetInt(EPersistentDataKey.AssetFileSystemVersion, 1);
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Each line is name|value, as written by LazyWritableDictionary.SerializeCurrent. Lines
        /// that do not split into exactly two parts, such as blank lines, are skipped, while a
        /// non-numeric value makes uint.Parse throw.
        /// </summary>
        private void LoadAssetFileSystem(string fileName)
        {
            if (File.Exists(fileName)) {
                var entries = File.ReadAllLines(fileName);
                for (int index = 0; index < entries.Length; index++) {
                    string[] entryContent = entries[index].Split(new[] { '|' });
                    if (entryContent.Length == 2) {
                        _files.Add(entryContent[0], uint.Parse(entryContent[1]));
                    }
                }
            } else {
                // migrate from old file system
                fileName = _assetFileSystemPath + ".xml";
                // With no line-format record, an older XML record is read if present. In either
                // case the XML file is deleted and a save is scheduled, so the record is rewritten
                // in the line format.
                if (File.Exists(fileName)) {
                    var serializer = new XmlSerializer(typeof(HashSet<AssetFileSystemEntry>));
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (var stream = new FileStream(fileName, FileMode.Open))
                    using (var reader = XmlReader.Create(stream, readerSettings)) {
                        var entries = ((HashSet<AssetFileSystemEntry>)serializer.Deserialize(reader)).ToArray();
                        for (int index = 0; index < entries.Length; index++) {
                            _files.Add(entries[index].BundleName, entries[index].IntegrityCheck);
                        }
                    }
                }
                File.Delete(fileName);
                SaveAssetFileSystem();
            }
        }

        /// <summary>
        /// Passes the incoming bundle list, the streaming and downloaded lists and the record to
        /// AssetFileSystemUpdater, which receives the record and path map by ref so it can replace
        /// them, then schedules a save. Before initialization completes, the streaming and
        /// downloaded dictionaries are null.
        /// </summary>
        public void UpdateAssetFileSystem(Dictionary<string, uint> updatedEntries)
        {
            var bundleDeleter = new BundleDeleter();
            var assetFileSystemUpdater = new AssetFileSystemUpdater(bundleDeleter);

            assetFileSystemUpdater.Update(updatedEntries, _streamingAssetsFiles, _downloadedFiles, ref _files, ref _bundlesPath);
            SaveAssetFileSystem();
        }
    }

    /// <summary>
    /// Saves a container to a file across frames: after Save, each OnUpdate callback serializes up
    /// to 125 entries into a buffer, and the frame after a short batch writes the whole buffer and
    /// unregisters.
    /// </summary>
    public class LazyContainerWriter<T, TK, TV> where T : ILazyWritableContainer<TK, TV>
    {
        public LazyContainerWriter(T container, string filename)
        {
            _running = false;
            _flush = false;
            _data = new StringBuilder(300000);
            _filename = filename;
            _container = container;
        }

        /// <summary>
        /// Unregisters the per-frame callback if a save was still in progress.
        /// </summary>
        ~LazyContainerWriter()
        {
            if (_running) {
                EventProxy.OnUpdate.RemoveListener(OnWriterUpdate);
            }
        }

        /// <summary>
        /// Each call restarts from the first entry with a fresh enumerator, so the saved file
        /// reflects the container as it is now. Changing the container mid-save makes the next
        /// MoveNext throw unless Save or Invalidate is called first.
        /// </summary>
        public void Save()
        {
            Invalidate();
            if (!_running) {
                EventProxy.OnUpdate.AddListener(OnWriterUpdate);
                _running = true;
            }
        }

        /// <summary>
        /// Cancels any pending write, discards buffered text and takes a new enumerator, so the
        /// next serialization starts from the first entry.
        /// </summary>
        public void Invalidate()
        {
            if (_running) {
                EventProxy.OnUpdate.RemoveListener(OnWriterUpdate);
                _running = false;
            }
            _writeEnum = _container.GetContentEnumerator();
            _data.Length = 0;
            _flush = false;
        }

        /// <summary>
        /// Example with 300 entries: frames one and two serialize 125 each, frame three gets 50,
        /// which is below 125 and sets _flush, and frame four writes the file. With exactly 250
        /// entries, frame three serializes nothing and sets _flush, so the write comes one frame
        /// later.
        /// </summary>
        private void OnWriterUpdate()
        {
            if (_flush) {
                using (var stream = new StreamWriter(_filename)) {
                    stream.Write(_data.ToString());
                }
                _data.Length = 0;
                _flush = false;
                EventProxy.OnUpdate.RemoveListener(OnWriterUpdate);
                _running = false;
            } else {
                int numItems = 0;
                while (numItems < _burst && _writeEnum.MoveNext()) {
                    _container.SerializeCurrent(_writeEnum.Current, _data);
                    numItems++;
                }

                _flush = numItems < _burst;
            }
        }

        private bool _running;
        private const int _burst = 125;

        /// <summary>
        /// This field is mutable because the dictionary enumerator is a struct. On a readonly
        /// field, MoveNext would advance a copy and never progress.
        /// </summary>
        private Dictionary<TK, TV>.Enumerator _writeEnum;
        private readonly StringBuilder _data;

        private readonly string _filename;
        private bool _flush;
        private readonly T _container;
    }

    /// <summary>
    /// Dictionary that supplies its enumerator and per-entry serializer to LazyContainerWriter.
    /// Each entry becomes a key|value line that LoadAssetFileSystem reads back.
    /// </summary>
    public class LazyWritableDictionary<TK, TV> : Dictionary<TK, TV>, ILazyWritableContainer<TK, TV>
    {
        public void SerializeCurrent(KeyValuePair<TK, TV> current, StringBuilder sb)
        {
            sb.Append(current.Key).Append("|").Append(current.Value).Append("\n");
        }

        public Dictionary<TK, TV>.Enumerator GetContentEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Shape of the JSON descriptor in streaming assets: a list of entries, each read for its
    /// bundle name and integrity value.
    /// </summary>
    public class AssetFileSystemEntryListContainer
    {
        public List<AssetFileSystemEntry> List;
    }
}
