/*
 * Holds one asset loaded asynchronously by path. Load unloads the previous handle, records the new
 * path and starts a request through the shared loader. The completion stores the result as T and
 * raises both callbacks.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public class BundleAssetContainer<T> where T : UnityEngine.Object
    {
        private IAssetHandle _assetHandle;
        
        public T Asset { get; private set; }
        
        public string CurrentAssetPath { get; private set; }

        public Action<T> OnAssetLoaded;
        public Action<T, string> OnAssetLoadedWithPath;

        public void Load(string assetPath)
        {
            // Calling Unload first releases the old handle and clears Asset before the new request
            // starts.
            Unload();
            CurrentAssetPath = assetPath;
            
            _assetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetPath,
            assetHandle =>
            {
                AssetLoaded(assetHandle, assetPath);
            }, string.Empty);
        }

        public void Unload()
        {
            if (_assetHandle != null)
            {
                Asset = null;
                _assetHandle.Unload();
                _assetHandle = null;
            }
            CurrentAssetPath = null;
        }

        private void AssetLoaded(IAssetHandle assetHandle, string assetPath)
        {
            // Prevent delayed assets to populate if we have requested another asset in the meantime
            if (_assetHandle == null) { return; }
            // Drops stale results. After Load("a") then Load("b"), a completion reporting path "a"
            // does not match CurrentAssetPath "b" and is ignored. A handle with an empty AssetPath
            // is accepted.
            if (_assetHandle != null && !string.IsNullOrEmpty(assetHandle.AssetPath) && !assetHandle.AssetPath.Equals(CurrentAssetPath, System.StringComparison.OrdinalIgnoreCase)) { return; }
            
            Asset = assetHandle.Asset as T;
            
            // A missing asset or one of another type unloads the container, clearing
            // CurrentAssetPath. Both callbacks still fire with null.
            if (Asset == null)
            {
                Unload();
            }
            
            if (OnAssetLoaded != null)
            {
                OnAssetLoaded.Invoke(Asset);
            }
            
            if (OnAssetLoadedWithPath != null)
            {
                OnAssetLoadedWithPath.Invoke(Asset, assetPath);
            }
        }
    }
}
