using System;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    /// <summary>
    /// The persistent version is read synchronously; the streaming-assets version arrives through a
    /// callback.
    /// </summary>
    public interface IContentVersionFileIO
    {
        string GetPersistentVersion();
        void GetStreamingAssetsVersion(Action<string> resultCallback);
        void CreatePersistenceVersionFile(string version);
        void DeletePersistenceVersionFile();
    }
}
