using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public class AssetDatabaseLoader : IAssetLoader, IDisposable
    {
        private List<string> _allPrefabs = new List<string>();
        
        public AssetDatabaseLoader()
        {
            
        }

        public void Initialize()
        {

        }

        public IEnumerable<string> GetPrefabsStartingWith(string prefix)
        {
            return _allPrefabs.Where(bundle => bundle.StartsWith(prefix));
        }

        public UnityEngine.Object LoadAsset(string assetPath, string assetBundleName = "", bool unloadBundle = true)
        {
            return LoadAssetFromAssetDatabase(assetPath, AssetBundlePaths.AssetPathToBundleName(assetPath));
        }

        public void LoadAssetAsync(string assetPath, Action<UnityEngine.Object> callback, string assetBundleName = "", bool unloadBundle = true, float delay = 0f)
        {
            Branevia.Util.EventProxy.StartCoroutine(LoadAssetFromBundleAsyncCoroutine(assetPath, !string.IsNullOrEmpty(assetBundleName) ? assetBundleName : AssetBundlePaths.AssetPathToBundleName(assetPath), callback, null, delay));
        }

        private System.Collections.IEnumerator LoadAssetFromBundleAsyncCoroutine(string assetPath, string assetBundleName, Action<UnityEngine.Object> callback, UnityEngine.Object placeHolder = null, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);

            var asset = LoadAssetFromAssetDatabase(assetPath, assetBundleName);
            callback(asset);
        }

        UnityEngine.Object LoadAssetFromAssetDatabase(string assetPath, string assetBundleName)
        {
#if UNITY_EDITOR
            var fileName = Path.GetFileNameWithoutExtension(assetPath);
            var assetBundlePath = AssetBundlePaths.BundleNameToDirPath(assetBundleName);
            var extensions = new string[] { ".prefab", ".asset", ".png" };

            foreach (var extension in extensions)
            {
                var finalAssetPath = assetBundlePath + fileName + extension;
                var loadedAsset = UnityEditor.AssetDatabase.LoadAssetAtPath(finalAssetPath, typeof(UnityEngine.Object));

                if (loadedAsset != null)
                {
                    Branevia.AQLogger.AQLogManager.Instance.Log($"[AssetDatabaseLoader] Loaded: {fileName} to memory.", Branevia.AQLogger.AQLogLevel.DEBUG, "Assets");
                    return loadedAsset;
                }
            }
            Branevia.AQLogger.AQLogManager.Instance.Log($"[AssetDatabaseLoader] Asset {fileName} not loaded correctly.", Branevia.AQLogger.AQLogLevel.ERROR, "Assets");
#endif
            return null;
        }

        private List<string> GetAllAssetBundlesFromPath(string path)
        {
#if UNITY_EDITOR
            var filePaths = System.IO.Directory.GetFiles(AssetBundlePaths.BundleNameToDirPath(path)).Where(s => s.EndsWith(".asset")).Select(s => System.IO.Path.GetDirectoryName(s).Replace(AssetBundlePaths.AssetBundlesPath, string.Empty) + '/' + System.IO.Path.GetFileNameWithoutExtension(s));
            return filePaths.ToList();
#else
            return new List<string>();
#endif
        }

        public System.Collections.IEnumerator LoadAllAsync(string path, Action<UnityEngine.Object[]> callback)
        {
            var filesPaths = GetAllAssetBundlesFromPath(path);
            var loadedAssets = new List<UnityEngine.Object>();
            string prefix = string.Empty;

            foreach (var filePath in filesPaths)
            {
                UnityEngine.Object loadedAsset = null;
                bool loadFinished = false;
                Branevia.Util.EventProxy.StartCoroutine(LoadAssetFromBundleAsyncCoroutine(prefix + filePath + ".asset", filePath, (obj)=> { loadedAsset = obj; loadFinished = true; }));

                yield return new WaitUntil(() => loadFinished);
                if (loadedAsset != null)
                    loadedAssets.Add(loadedAsset);
            }

            callback(loadedAssets.ToArray());
        }

        public System.Collections.IEnumerator LoadAllFromBundleAsync(string bundleName, Action<UnityEngine.Object[]> callback)
        {
            callback(null);
            yield break;
        }

        public void RemoveAssetReference(UnityEngine.Object asset)
        {
        }

        public IEnumerable<string> GetLoadedAssets()
        {
            var listWithLoadedAssets = new List<string>();
            return listWithLoadedAssets;
        }

        public void UnloadAllAssets()
        {
        }

        public void PushAssetReferenceCounts()
        {
        }

        public void PopAssetReferenceCounts()
        {
        }

        public bool IsAssetTracked(UnityEngine.Object asset)
        {
            return true;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
        }
    }
}
