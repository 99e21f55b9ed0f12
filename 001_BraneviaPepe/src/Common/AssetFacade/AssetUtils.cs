/*
 * Unloads a loaded asset from memory. Anything IDisposable is disposed first. A GameObject has the
 * meshes, materials and selected textures of its whole hierarchy unloaded, skipping those the
 * asset bundle loader still tracks, and its root is then destroyed. Any other object goes straight
 * to Resources.UnloadAsset.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Common.AssetFacade
{
    public class AssetUtils
    {
        #region Unload Utils
        public static void UnloadAsset(Object asset)
        {
            var disposableAsset = asset as IDisposable;
            if (disposableAsset != null)
                disposableAsset.Dispose();

            var go = asset as GameObject;
            if (go != null)
                UnloadPrefab(go);
            else
                Resources.UnloadAsset(asset);
        }
        
        /// <summary>
        /// Only textures bound to these shader property names are collected; textures under other
        /// names stay loaded.
        /// </summary>
        private static readonly string[] _knownTextureNames = new string[]
        {
            "_MainTex", 
            "_SplatTex",
            "_ToonShade1", 
            "_ToonShade2", 
            "_ToonShade3", 
            "_ToonShade4",
            "_EyeTex",
            "_EyeLid"
        };

        private static void UnloadPrefab(GameObject prefabRoot)
        {
            var unloadAssets = new List<Object>();

            // The true argument includes inactive children.
            var meshFilters = prefabRoot.GetComponentsInChildren<MeshFilter>(true);
            foreach (var filter in meshFilters)
                unloadAssets.Add(filter.sharedMesh);

            var skinnedMeshRenderers = prefabRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var smr in skinnedMeshRenderers)
                unloadAssets.Add(smr.sharedMesh);

            var renderers = prefabRoot.GetComponentsInChildren<Renderer>(true);
            foreach (var r in renderers)
            {
                var sharedMats = r.sharedMaterials;
                // Null material slots are added as well, and the null check in the final loop
                // drops them.
                unloadAssets.AddRange(sharedMats);
                
                foreach (var mat in sharedMats)
                {
                    if (mat == null)
                        continue;

                    for (var textureNameIndex = 0; textureNameIndex < _knownTextureNames.Length; ++textureNameIndex)
                    {
                        if (mat.HasProperty(_knownTextureNames[textureNameIndex]))
                        {
                            var tex = mat.GetTexture(_knownTextureNames[textureNameIndex]);
                            unloadAssets.Add(tex);
                        }
                    }
                }
            }
            
            foreach(var asset in unloadAssets)
            {
                if (asset == null)
                    continue;
                
                // Assets the loader tracks are skipped, so their unloading is left to the loader.
                if (AssetBundleLoadFacade.AssetLoader.IsAssetTracked(asset))
                    continue;

                Resources.UnloadAsset(asset);
            }
            
            // The true flag lets DestroyImmediate destroy the object even when it is an asset
            // rather than a scene instance.
            GameObject.DestroyImmediate(prefabRoot, true);
        }
        
        #endregion
    }
}
