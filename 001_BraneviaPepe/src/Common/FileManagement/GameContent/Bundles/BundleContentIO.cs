/*
 * Fetches, unpacks, stores and reads back the compressed bundle entry list for the BUNDLES content
 * type. A download starts from the base URL built in SetConfig. A coroutine polls the web request,
 * then the bytes are decompressed and written as the plain file under persistent data before the
 * caller's callback gets true. The same decompress-and-write step handles the copy shipped in
 * streaming assets. GetContentFromPersistentData turns the stored file back into a
 * BundleEntryListContainer through JSON, and download or format failures are reported to the
 * service error notifier under the Content group.
 */
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;
using System;
using System.Collections;
using System.Text;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Bundles
{
    public class BundleContentIO : BaseContentIO<BundleEntryListContainer>
    {
        private readonly IUnityWebRequest _unityWebRequest;
        private readonly IEventProxy _eventProxy;
        private readonly IErrorNotifier _serviceErrorNotifier;
        private readonly IFileIO _fileIO;
        private readonly IJsonManager _jsonManager;
        private readonly IServiceErrorFactory _serviceErrorFactory;
        private readonly IPlatform _platform;
        private readonly ICompressionManager _compressionManager;

        public string BundleBaseUrl { get; private set; }

        /// <summary>
        /// Each collaborator left null falls back to a default implementation, except the error
        /// notifier, which is resolved from the shared service factory. The content type, paths,
        /// directory and file are passed to the base class.
        /// </summary>
        public BundleContentIO(
            string streamingAssetsPath,
            string persistentDataPath,
            IUnityWebRequest unityWebRequest = null,
            IEventProxy eventProxy = null,
            IFile file = null,
            IErrorNotifier serviceErrorNotifier = null,
            IFileIO fileIO = null,
            IJsonManager jsonManager = null,
            IServiceErrorFactory serviceErrorFactory = null,
            IPlatform platform = null,
            IDirectory directory = null,
            ICompressionManager compressionManager = null
            ) : base(GameContentVersion.TEGameContentType.BUNDLES, streamingAssetsPath, persistentDataPath, directory, file)
        {
            _unityWebRequest = unityWebRequest ?? new DefaultUnityWebRequest();
            _eventProxy = eventProxy ?? new DefaultEventProxy();
            _serviceErrorNotifier = serviceErrorNotifier ?? Frictionless.ServiceFactory.Instance.Resolve<ServiceErrorNotifier>();
            _fileIO = fileIO ?? new DefaultFileIO();
            _jsonManager = jsonManager ?? new DefaultJsonManager();
            _serviceErrorFactory = serviceErrorFactory ?? new DefaultServiceErrorFactory();
            _platform = platform ?? new DefaultPlatform();
            _compressionManager = compressionManager ?? new DefaultCompressionManager();
        }

        public override void SetConfig(IStaticContentCdnConfig config)
        {
            // Example: CdnBasePath P and Version V give PV/ followed by the platform name. No
            // separator is added between the base path and the version, so the base path must
            // carry its own trailing slash. SetConfig has to run before
            // DownloadContentToPersistentData, which appends the compressed file path to this URL.
            BundleBaseUrl = config.CdnBasePath + config.Version + "/" + _platform.GetPlatformName();
        }

        public override void DownloadContentToPersistentData(Action<bool> callback)
        {
            string url = BundleBaseUrl + _compressedFilePath;
            _eventProxy.StartCoroutine(DownloadBundleEntryListDescriptorFile(url, (file) =>
            {
                // A null file means the request failed, and the error was already reported inside
                // the coroutine.
                if (file == null)
                {
                    callback?.Invoke(false);
                    return;
                }
                DecompressContentToPersistentData(file, callback);
            })); ;
        }

        IEnumerator DownloadBundleEntryListDescriptorFile(string bundleCdnPath, Action<byte[]> onFileDownloadedCallback)
        {
            var url = Uri.EscapeUriString(bundleCdnPath);
            using (var request = _unityWebRequest.Get(url))
            {
                request.Send();

                // The request is polled once per frame until it is done. The result is handed on
                // inside the using block, so the data is read before the request is disposed.
                while (!request.isDone)
                {
                    yield return null;
                }

                // On error the error service is notified and the download callback receives null,
                // so the caller's callback is invoked with false.
                if (request.isError)
                {
                    HandleRequestError();
                    onFileDownloadedCallback(null);
                }
                else
                {
                    onFileDownloadedCallback(request.downloadHandler.data);
                }
            }
        }

        private void DecompressContentToPersistentData(byte[] compressedFile, Action<bool> callback)
        {
            byte[] decompressedBundleDescriptorFile = null;
            try
            {
                decompressedBundleDescriptorFile = _compressionManager.Decompress(compressedFile);
            }
            catch (FormatException formatException)
            {
                HandleRequestError();
                throw new ArgumentException("Invalid compressed bundle descriptor file: " + formatException.Message);
            }

            // Only the decompressed plain file is written here; the compressed bytes are not kept.
            string fullFilePath = _persistentDataPath + _filePath;
            CheckPath(fullFilePath);
            _file.WriteAllBytes(fullFilePath, decompressedBundleDescriptorFile);
            callback?.Invoke(true);
        }

        public override void DecompressContentFromStreamingAssetsToPersistentData(Action<bool> callback)
        {
            _eventProxy.StartCoroutine(DecompressContentFromStreamingAssetsToPersistentDataCR(callback));
        }

        private IEnumerator DecompressContentFromStreamingAssetsToPersistentDataCR(Action<bool> callback)
        {
            var streamingContentFileRequest = _fileIO.LoadFromStreamingAssets(_streamingAssetsPath + _compressedFilePath);

            // Waits for the streaming assets load to complete before its loaded bytes are
            // decompressed.
            yield return streamingContentFileRequest;

            DecompressContentToPersistentData(streamingContentFileRequest.LoadedFile, callback);
        }

        public override void CompressContentToPersistentData(BundleEntryListContainer content)
        {
            // Runs in the opposite direction from the download path: the container becomes JSON,
            // then UTF-8 bytes, then compressed bytes, which are stored under the compressed file
            // path rather than the plain one.
            var json = _jsonManager.ToJson(content);
            byte[] binaryContent = Encoding.UTF8.GetBytes(json);
            byte[] compressedContent = _compressionManager.Compress(binaryContent);

            var filePath = _persistentDataPath + _compressedFilePath;
            CheckPath(filePath);
            _file.WriteAllBytes(filePath, compressedContent);
        }

        public override BundleEntryListContainer GetContentFromPersistentData()
        {
            var filePath = _persistentDataPath + _filePath;
            string json = string.Empty;
            // The plain file is preferred when it is present. Otherwise the compressed file is
            // read and decompressed in memory, and the plain file is not written back.
            if (_file.Exists(filePath))
            {
                json = _file.ReadAllText(filePath);
            }
            else
            {
                var fileData = _file.ReadAllBytes(_persistentDataPath + _compressedFilePath);
                var fileDecompressed = _compressionManager.Decompress(fileData);
                json = Encoding.UTF8.GetString(fileDecompressed);
            }
            return _jsonManager.FromJson<BundleEntryListContainer>(json);
        }

        private void HandleRequestError()
        {
            var serviceError = _serviceErrorFactory.GetServiceError(
                EServiceErrorGroup.Content,
                EClientErrorType.BundleListDescriptorDownloadFailed);
            _serviceErrorNotifier.NotifyServiceError(serviceError);
        }
    }
}
