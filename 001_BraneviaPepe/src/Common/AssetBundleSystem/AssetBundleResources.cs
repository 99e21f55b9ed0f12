/*
 * Starts an async load through the shared loader and hands the callback the loaded object cast to
 * T. The cast gives null when the asset is not a T.
 */
using System;
using Branevia.Pepe.Common.AssetBundleSystem.Variants;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public static class AssetBundleResources
    {
        public static IAssetHandle LoadAsync<T>(string path, Action<T> callback)
            where T : UnityEngine.Object
        {
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(AppendAssetPath(path), (asset) => callback(asset.Asset as T), string.Empty);
        }
        
        private static string AppendAssetPath(string path)
        {
            if (!path.StartsWith("Assets/")) {
                path = "Assets/" + path;
            }

            // A path with no dot gets ".asset", so "UI/Icons/x" becomes "Assets/UI/Icons/x.asset";
            // any dot counts as an extension.
            return path.Contains(".") ? path : path+".asset";
        }
    }
}
