/*
 * Loads prank tool assets (characters, skills, props, VFX) by id, building each path as
 * Assets/data/prank/<kind>/<id>.asset and loading it through the asset bundle loader. Each handle
 * obtained is kept so Dispose can unload them all together. Region configs are not loaded as
 * assets here; they come straight from RegionSetup.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Gameplay.Prank.Setup;
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader
{
    public class ToolDataLoader
    {
        const string _defaultRegion = "forest";

        readonly List<IAssetHandle> _loadedHandles;

        public ToolDataLoader()
        {
            _loadedHandles = new List<IAssetHandle>();
        }

        public void LoadCharacterImpl(string characterName, Action<CharacterImpl> callback)
        {
            var path = $"Assets/data/prank/characters/{characterName}.asset";

            // The character asset is a wrapper; callers receive only its Character payload.
            Action<CharacterImplScriptableObject> assetCallback = h => callback(h.Character);
            LoadAsset(path, assetCallback);
        }

        public void LoadSkill(string skillId, Action<SkillImplNew> callback)
        {
            var path = $"Assets/data/prank/skills/{skillId}.asset";
            LoadAsset(path, callback);
        }

        public void LoadProp(string propId, Action<PropImplNew> callback)
        {
            var path = $"Assets/data/prank/props/{propId}.asset";
            LoadAsset(path, callback);
        }

        public RegionConfig LoadRegion(string regionId)
        {
            // A null or empty id falls back to the forest region.
            if (string.IsNullOrEmpty(regionId)) { regionId = _defaultRegion; }

            return RegionSetup.Instance.GetRegion(regionId);
        }

        public void Dispose()
        {
            // Unloads every handle recorded by LoadAsset and LoadAssetAsync, then forgets them, so
            // a repeated call does nothing more.
            for (var i = 0; i < _loadedHandles.Count; i++)
            {
                _loadedHandles[i].Unload();
            }

            _loadedHandles.Clear();
        }

        public void LoadVfx(string vfxId, Action<VfxImplNew> callback)
        {
            var path = $"Assets/data/prank/vfxs/{vfxId}.asset";
            // Unlike the other kinds, VFX go through the loader's LoadAssetAsync.
            LoadAssetAsync(path, callback);
        }

        void LoadAsset<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            // The cast throws InvalidCastException if the asset at the path is of another type.
            Action<IAssetHandle> assetCallback = h => callback.Invoke((T)h.Asset);
            var handle = AssetBundleLoadFacade.AssetLoader.LoadAsset(path, assetCallback, string.Empty);

            _loadedHandles.Add(handle);
        }

        void LoadAssetAsync<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            Action<IAssetHandle> assetCallback = h => callback.Invoke((T)h.Asset);
            var handle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(path, assetCallback, string.Empty);

            _loadedHandles.Add(handle);
        }
    }
}
