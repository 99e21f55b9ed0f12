/*
 * Keeps one asset handle per home-screen item type. The constructor reads each type's asset path
 * from a resource-loaded ItemsFileScriptableObject, then unloads that object. Preload starts an
 * asynchronous load for every path, once per preloader. The load callback stores each returned
 * handle on the entry whose path matches, which is where GetAssetForHomeScreenItem reads it.
 */
using System;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Data;
using Branevia.Pepe.Common.AssetBundleSystem;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading.Steps
{
    public class HomeScreenAssetPreloader : IHomeScreenAssetPreloader
    {
        internal class HomeScreenPreloadedAsset
        {
            public EHomeScreenItemType Type;
            public IAssetHandle AssetHandle;
            public string Path;
            public int PathHash;
        }

        private bool _startedPreloading;
        private readonly HomeScreenPreloadedAsset[] _homeScreenPreloadedAssets;

        public HomeScreenAssetPreloader()
        {
            var itemsFileScriptableObject = Resources.Load<ItemsFileScriptableObject>("data/ItemsFileScriptableObject");
            
            var typeListSize = Enum.GetValues(typeof(EHomeScreenItemType)).Length;
            // Entries are indexed by casting the enum value to int, so this relies on
            // EHomeScreenItemType values running from 0 to count minus 1.
            _homeScreenPreloadedAssets = new HomeScreenPreloadedAsset[typeListSize];
            for (var i = 0; i < typeListSize; ++i)
            {
                var itemType = (EHomeScreenItemType)i;
                var filePath = itemsFileScriptableObject.GetAssetFile(itemType);
                
                _homeScreenPreloadedAssets[i] = new HomeScreenPreloadedAsset
                {
                    AssetHandle = null,
                    Path = filePath,
                    Type = itemType,
                    PathHash = filePath.GetHashCode()
                };
            }
            
            Resources.UnloadAsset(itemsFileScriptableObject);
        }
        
        public void Preload()
        {
	        // Later calls do nothing, so each path is requested only once.
	        if (_startedPreloading) return;
	        
	        _startedPreloading = true;
	        var assets = _homeScreenPreloadedAssets;
	        var assetsLength = assets.Length;
	        for (var i = 0; i < assetsLength; ++i)
	        {
		        var p = assets[i];
		        AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(p.Path, OnModelLoaded, string.Empty);
	        }
        }

        public IAssetHandle GetAssetForHomeScreenItem(EHomeScreenItemType type)
        {
            // Returns null until the load callback for that type's path has arrived.
            return _homeScreenPreloadedAssets[(int) type].AssetHandle;
        }

        private void OnModelLoaded(IAssetHandle obj)
        {
            var assets = _homeScreenPreloadedAssets;
            var assetsLength = assets.Length;
            var objPathHashCode = obj.AssetPath.GetHashCode();
            for (var i = 0; i < assetsLength; ++i)
            {
                var p = assets[i];
                // The hash is compared first as a cheap filter, and the string check settles
                // collisions. Only the first matching entry is filled, so if two types share a
                // path, the second never gets a handle.
                if (p.PathHash == objPathHashCode && p.Path == obj.AssetPath)
                {
                    p.AssetHandle = obj;
                    break;
                }
            }
        }
    }
}
