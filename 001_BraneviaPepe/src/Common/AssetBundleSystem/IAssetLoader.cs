/*
 * Asset bundle loading: an Initialize step with a matching flag, asset and scene loads with
 * completion callbacks, registering and freeing spawned instances and scenes, a look at the bundle
 * list and tree, and Reset.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public interface IAssetLoader
    {
        void Initialize();
        bool IsInitialized { get; }

        /// <summary>
        /// Both load methods return an IAssetHandle and also take a callback that receives one;
        /// assetBundleName defaults to an empty string.
        /// </summary>
        IAssetHandle LoadAssetAsync(string assetPath, Action<IAssetHandle> callback, string assetBundleName = "");
        IAssetHandle LoadAsset(string assetPath, Action<IAssetHandle> callback, string assetBundleName = "");

        void LoadSceneAsync(string sceneName, LoadSceneMode mode, string sceneBundleName = "", Action onLoadCompleted = null);

        /// <summary>
        /// Links an instance to an asset handle; FreeInstance then needs only the instance.
        /// </summary>
        void RegisterInstance(IAssetHandle assetHandle, Object instance);

        void FreeInstance(Object instance);
        void FreeScene(string sceneName);

        string[] Bundles { get; }
        AssetBundleTreeNode BundleTree { get; }

        void Reset();
    }
}
