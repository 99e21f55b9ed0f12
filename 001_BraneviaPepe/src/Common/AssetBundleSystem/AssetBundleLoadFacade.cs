/*
 * Keeps one shared loader for the whole program, built on first read of AssetLoader.
 * ResetAssetLoader calls Reset on it and drops it, so the next read builds a fresh one; with no
 * loader it does nothing.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.AssetBundleSystem.Variants;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public class AssetBundleLoadFacade
    {
        private static IAssetLoader _assetLoader;

        public AssetBundleLoadFacade() { }
        
        public static IAssetLoader AssetLoader
        {
            get { return _assetLoader ?? (_assetLoader = new AssetBundleLoaderV2()); }
        }

        public static void ResetAssetLoader()
        {
            if (_assetLoader == null)
            {
                return;
            }

            _assetLoader.Reset();
            _assetLoader = null;
        }
    }
}
