/*
 * Contract for keeping content of type T in persistent data, filled either by a download using the
 * CDN settings given to SetConfig or by decompressing the StreamingAssets copy. Both fill methods
 * report a bool outcome to their callback.
 */
using System;
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    public interface IContentIO<T>
    {
        string ContentPath { get; }

        void DeletePersistenceContent();

        void DownloadContentToPersistentData(Action<bool> finishUpdateFiles);

        void DecompressContentFromStreamingAssetsToPersistentData(Action<bool> callback);

        void SetConfig(IStaticContentCdnConfig config);

        void CompressContentToPersistentData(T content);

        T GetContentFromPersistentData();
    }
}
