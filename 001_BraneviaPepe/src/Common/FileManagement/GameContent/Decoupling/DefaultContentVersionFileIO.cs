/*
 * Keeps the version string of one content type in a small text file. One copy ships in streaming
 * assets, and a persistent copy records what was last installed. The persistent copy is read and
 * written synchronously through the file abstraction. The streaming copy is checked and loaded in
 * a coroutine whose result arrives through a callback.
 */
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Common.FileInputOutput;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;
using System;
using System.Collections;
using System.Text;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    public class DefaultContentVersionFileIO : IContentVersionFileIO
    {
        private const string _internalVersionFolder = "/GameContentVersions/";
        private const string _versionFileNameFormat = "{0}Version.data";

        private readonly string _streamingVersionFilePath;
        private readonly string _persistentVersionFilePath;
        private readonly string _persistentVersionFolder;

        private readonly IFile _file;
        private readonly IEventProxy _eventProxy;
        private readonly IFileIO _fileIO;
        private readonly IDirectory _directory;

        public DefaultContentVersionFileIO(
            GameContentVersion.TEGameContentType contentType, 
            string streamingAssetsPath,
            string persistentDataPath,
            IFile file = null,
            IEventProxy eventProxy = null,
            IFileIO fileIO = null,
            IDirectory directory = null)
        {
            // Example: BUNDLES has the id bundles, so with persistent path P the file is
            // P/GameContentVersions/bundlesVersion.data. Paths are joined by plain concatenation,
            // so a root that ends in a slash gives a double slash.
            var fileName = string.Format(_versionFileNameFormat, contentType.ToId());
            _streamingVersionFilePath = streamingAssetsPath + _internalVersionFolder + fileName;
            _persistentVersionFolder = persistentDataPath + _internalVersionFolder;
            _persistentVersionFilePath = _persistentVersionFolder + fileName;
            _file = file ?? new DefaultFile();
            _eventProxy = eventProxy ?? new DefaultEventProxy();
            _fileIO = fileIO ?? new DefaultFileIO();
            _directory = directory ?? new DefaultDirectory();
        }

        public string GetPersistentVersion()
        {
            // Returns null when no file exists, and null matches no non-null version in
            // MatchVersion. The text is returned untrimmed.
            return _file.Exists(_persistentVersionFilePath) ? _file.ReadAllText(_persistentVersionFilePath) : null;
        }

        public void GetStreamingAssetsVersion(Action<string> resultCallback)
        {
            _eventProxy.StartCoroutine(GetStreamingAssetsVersionCR(resultCallback));
        }

        public IEnumerator GetStreamingAssetsVersionCR(Action<string> resultCallback)
        {
            string streamingAssetsVersion = null;
            FileExistsOperation streamingVersionFileExists = _fileIO.FileExistsInStreamingAssets(_streamingVersionFilePath);
            yield return streamingVersionFileExists;

            if (streamingVersionFileExists.Exists)
            {
                FileLoadOperation streamingVersionFileLoad = _fileIO.LoadFromStreamingAssets(_streamingVersionFilePath);
                yield return streamingVersionFileLoad;

                if (streamingVersionFileLoad.LoadedFile != null)
                {
                    // Trailing carriage returns and line feeds are trimmed, so a shipped file that
                    // ends in a newline still matches. The persistent copy is written without a
                    // newline.
                    streamingAssetsVersion = Encoding.UTF8.GetString(streamingVersionFileLoad.LoadedFile).TrimEnd('\r', '\n');
                }
            }

            // The callback gets null when the file is missing or loaded no bytes, and it runs
            // exactly once either way.
            resultCallback(streamingAssetsVersion);
        }

        public void CreatePersistenceVersionFile(string version)
        {
            // The folder is created on the first write so that WriteAllText has a directory to
            // write into.
            if (!_directory.Exists(_persistentVersionFolder)) {
                _directory.CreateDirectory(_persistentVersionFolder);
            }
            _file.WriteAllText(_persistentVersionFilePath, version, Encoding.UTF8);
        }

        public void DeletePersistenceVersionFile()
        {
            if (_file.Exists(_persistentVersionFilePath))
            {
                _file.Delete(_persistentVersionFilePath);
            }
        }
    }
}
