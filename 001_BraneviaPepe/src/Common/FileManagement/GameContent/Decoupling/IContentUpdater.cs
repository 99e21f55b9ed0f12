/*
 * Updates content of type T from the persisted version, the StreamingAssets version or a received
 * version string, and reports a bool outcome through onFinish.
 */
using System;
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Common.FileManagement.GameContent.Decoupling
{
    public interface IContentUpdater<T>
    {
        void UpdateWithPersistentDataVersion(Action<bool> onFinish);

        void UpdateWithStreamingAssetsVersion(string version, Action<bool> onFinish);

        void UpdateFromReceivedVersion(string version, Action<bool> onFinish);
    }
}
