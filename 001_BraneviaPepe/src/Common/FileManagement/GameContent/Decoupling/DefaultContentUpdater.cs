/*
 * Carries out the update chosen by version matching: keep the persistent content, unpack the
 * shipped streaming assets copy, or download from the CDN. The two replacing paths clear the
 * persistent version file and content first, write the new version file only after success, and
 * then report the outcome through onFinish.
 */
using System;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    public class DefaultContentUpdater<T> : IContentUpdater<T>
    {
        private IContentVersionFileIO _versionFileIO;
        private IContentIO<T> _contentIO;

        public DefaultContentUpdater(IContentVersionFileIO versionFileIO, IContentIO<T> contentIO)
        {
            _versionFileIO = versionFileIO;
            _contentIO = contentIO;
        }

        public void UpdateWithPersistentDataVersion(Action<bool> onFinish)
        {
            // Persistent content already matches, so nothing is touched and success is reported at
            // once.
            onFinish(true);
        }

        public void UpdateWithStreamingAssetsVersion(string version, Action<bool> onFinish)
        {
            // The version file is removed before the old content is removed, and is only rewritten
            // once the shipped copy is unpacked.
            _versionFileIO.DeletePersistenceVersionFile();
            _contentIO.DeletePersistenceContent();
            _contentIO.DecompressContentFromStreamingAssetsToPersistentData((success) => { if (success) _versionFileIO.CreatePersistenceVersionFile(version); onFinish(success); });
        }

        public void UpdateFromReceivedVersion(string version, Action<bool> onFinish)
        {
            // With the version file gone, a failed download leaves GetPersistentVersion returning
            // null, so the next match cannot accept half-replaced content.
            _versionFileIO.DeletePersistenceVersionFile();
            _contentIO.DeletePersistenceContent();
            _contentIO.DownloadContentToPersistentData((success) => { if (success) OnDownloadContentToPersistentDataSuccess(version, onFinish); else onFinish(false); });
        }

        private void OnDownloadContentToPersistentDataSuccess(string version, Action<bool> onFinish)
        {
            _versionFileIO.CreatePersistenceVersionFile(version);
            onFinish(true);
        }
    }
}
