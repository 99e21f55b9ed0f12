/*
 * Base for storing one content type. All relative paths are derived from the type's id and
 * resolved against the streaming-assets and persistent-data roots given at construction.
 * File-system calls go through IDirectory and IFile, which default to DefaultDirectory and
 * DefaultFile when not supplied, so they can be substituted. Deleting the persisted folder and
 * copying the compressed file into streaming assets are implemented here. Downloading,
 * decompressing, compressing, reading and configuring are left to subclasses.
 */
using System;
using System.IO;
using Branevia.Pepe.Common.Decoupling;
using Branevia.Pepe.Common.FileManagement;
using Pepe.Client.Services.Transport;
using GameContentVersion = Pepe.Client.Services.Transport.GameContentVersion;

namespace Branevia.Pepe.Common.FileManagement.GameContent
{
    public abstract class BaseContentIO<T> : Decoupling.IContentIO<T>
    {
        private const string _contentRootFolderName = "/game_content/";
        private const string _compressedExtention = ".gz";
        private const string _fileExtention = ".data";

        protected readonly GameContentVersion.TEGameContentType _contentType;
        protected readonly string _streamingAssetsPath;
        protected readonly string _persistentDataPath;
        protected readonly string _fileName;
        protected readonly string _filePath;
        protected readonly string _compressedFilePath;
        protected readonly string _contentPath;

        protected readonly IDirectory _directory;
        protected readonly IFile _file;

        public BaseContentIO(GameContentVersion.TEGameContentType contentType, string streamingAssetsPath,
            string persistentDataPath, IDirectory directory = null, IFile file = null
        )
        {
            _contentType = contentType;
            _streamingAssetsPath = streamingAssetsPath;
            _persistentDataPath = persistentDataPath;

            string id = contentType.ToId();
            // For an id of "x": _contentPath is "/game_content/x/", _fileName is "x.data",
            // _filePath is "/game_content/x/x.data", and _compressedFilePath is
            // "/game_content/x/x.data.gz".
            _contentPath = _contentRootFolderName + id + "/";
            _fileName = id + _fileExtention;
            _filePath = _contentPath + _fileName;
            _compressedFilePath = _filePath + _compressedExtention;

            _directory = directory ?? new DefaultDirectory();
            _file = file ?? new DefaultFile();
        }

        public string ContentPath => _contentPath;

        public void DeletePersistenceContent()
        {
            // Targets the whole per-type folder under persistent data, not just the data file, and
            // does nothing when the folder is absent.
            string persistenceContentFoldeName = _persistentDataPath + _contentPath;
            if (_directory.Exists(persistenceContentFoldeName))
            {
                _directory.Delete(persistenceContentFoldeName);
            }
        }

        public void CopyToStreamingAssets()
        {
            // Source and destination share the same relative compressed-file path under different
            // roots.
            string contentPath = _persistentDataPath + _compressedFilePath;
            string streamingAssetsPath = _streamingAssetsPath + _compressedFilePath;

            // Ensures the destination folder exists so the copy has somewhere to land.
            CheckPath(streamingAssetsPath);

            // Clears any previous copy first so the new file takes its place.
            if (_file.Exists(streamingAssetsPath))
            {
                _file.Delete(streamingAssetsPath);
            }

            _file.Copy(contentPath, streamingAssetsPath);
        }

        protected void CheckPath(string filePath)
        {
            // GetDirectoryName returns null for a root path; the empty string is then passed to
            // the directory checks.
            string directoryName = Path.GetDirectoryName(filePath) ?? string.Empty;
            if (!_directory.Exists(directoryName))
            {
                _directory.CreateDirectory(directoryName);
            }
        }

        public abstract void DownloadContentToPersistentData(Action<bool> callback);

        public abstract void DecompressContentFromStreamingAssetsToPersistentData(Action<bool> callback);
        public abstract void SetConfig(IStaticContentCdnConfig config);
        public abstract void CompressContentToPersistentData(T content);
        public abstract T GetContentFromPersistentData();
    }
}
