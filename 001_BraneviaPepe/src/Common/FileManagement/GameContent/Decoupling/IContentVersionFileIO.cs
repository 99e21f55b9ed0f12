/*
 * Reads and writes one content type's version marker: the persistent copy synchronously, the
 * streaming assets copy through a callback.
 */
using System;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    public interface IContentVersionFileIO
    {
        string GetPersistentVersion();

        void GetStreamingAssetsVersion(Action<string> resultCallback);

        void CreatePersistenceVersionFile(string version);

        void DeletePersistenceVersionFile();
    }
}
