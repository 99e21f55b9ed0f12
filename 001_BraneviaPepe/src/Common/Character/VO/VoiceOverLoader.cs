/*
 * Reference-counts voice-over prefabs per character family. A load resolves the family once
 * AssetFacade is initialized; the first request for a family starts an async asset load and stores
 * its handle, and later requests only raise the count. When the asset arrives, it is instantiated
 * once per family, cached and announced through OnVoiceOverLoaded, which VoiceOverHolder uses to
 * reparent it. An unload lowers the count, and at zero it unloads the handle and destroys the
 * instance. The three dictionaries share the family name as their key.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using UnityEngine;
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

namespace Branevia.Pepe.Common.Character.VO
{
    public class VoiceOverLoader
    {
        public Action<GameObject> OnVoiceOverLoaded;

        /// <summary>
        /// Holds the outstanding load requests per family; a key exists only while its count is
        /// above zero.
        /// </summary>
        private readonly Dictionary<string, int> _familyVoiceOversCount = new Dictionary<string, int>();
        private readonly Dictionary<string, GameObject> _loadedVoiceOvers = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, IAssetHandle> _loadedAssetHandles = new Dictionary<string, IAssetHandle>();

        public VoiceOverLoader()
        {
        }

		~VoiceOverLoader()
		{
			OnVoiceOverLoaded = null;
			_familyVoiceOversCount.Clear();
			_loadedVoiceOvers.Clear();
			_loadedAssetHandles.Clear();
		}

        public void LoadVoiceOver(string characterId)
        {
            EventProxy.StartCoroutine(LoadVoiceOverCoroutine(characterId));
        }

        private System.Collections.IEnumerator LoadVoiceOverCoroutine(string characterId)
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>(true);

            // Waits frame by frame, so the count changes only after the facade reports itself
            // initialized.
            yield return new WaitUntil(() => assetFacade.IsInitialized);

            string familyName = GetFamilyNameFromAssetFacade(characterId);

            if (!string.IsNullOrEmpty(familyName))
            {
                SetupDictionaries(familyName);
            }
        }

        private void SetupDictionaries(string familyName)
        {
            if (_familyVoiceOversCount.ContainsKey(familyName))
            {
                _familyVoiceOversCount[familyName]++;
            }
            else
            {
                _familyVoiceOversCount.Add(familyName, 1);

                // For a family "knight", the requested asset is data/vo/knight_vo.prefab.
                string vOPath = "data/vo/" + familyName + "_vo";
                IAssetHandle assetHandle = AssetBundleResources.LoadAsync<GameObject>(vOPath + ".prefab", obj => { OnVoiceOverLoadedAsync(obj, familyName); });
                _loadedAssetHandles.Add(familyName, assetHandle);
            }
        }

        private void OnVoiceOverLoadedAsync(GameObject obj, string familyName)
        {
            // A family unloaded before its asset arrived has no count left, so the result is
            // dropped and nothing is instantiated.
            if (!_familyVoiceOversCount.ContainsKey(familyName))
            {
                return;
            }

            // A family that is already instantiated reuses its instance, and the event is raised
            // again with it.
            if (!_loadedVoiceOvers.TryGetValue(familyName, out var vo))
            {
                vo = UnityEngine.Object.Instantiate(obj);
                _loadedVoiceOvers.Add(familyName, vo);
            }

            if (OnVoiceOverLoaded != null)
            {
                OnVoiceOverLoaded(vo);
            }
        }

        public void UnloadVoiceOver(string characterId)
        {
            // The family is looked up immediately here, with no wait for the facade's
            // initialization.
            string familyName = GetFamilyNameFromAssetFacade(characterId);

            if (string.IsNullOrEmpty(familyName))
            {
                return;
            }

            if (!_familyVoiceOversCount.ContainsKey(familyName))
            {
                return;
            }

            _familyVoiceOversCount[familyName]--;
            if (_familyVoiceOversCount[familyName] <= 0)
            {
                if (_loadedAssetHandles.TryGetValue(familyName, out var loadedHandle))
                {
                    loadedHandle.Unload();
                    _loadedAssetHandles.Remove(familyName);
                }
                else
                {
                    Debug.LogError("VoiceOver asset handle not set properly.");
                }

                _familyVoiceOversCount.Remove(familyName);

                // The instance is absent when the asset has not yet arrived; the handle above is
                // unloaded either way.
                if (_loadedVoiceOvers.ContainsKey(familyName))
                {
                    GameObject voiceOver = _loadedVoiceOvers[familyName];
                    _loadedVoiceOvers.Remove(familyName);

                    UnityEngine.Object.Destroy(voiceOver);
                }
            }
        }

        private string GetFamilyNameFromAssetFacade(string characterId)
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>(true);
            // Returns null when either facade cannot be resolved; both callers treat null or empty
            // as no family and do nothing.
            if (assetFacade != null)
            {
                GameItemFacade gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>(true);
                if (gameItemFacade != null)
                {
                    GICharacter character = gameItemFacade.GetGameItemById<GICharacter>(characterId, GameItemType.Unknown);
                    return assetFacade.GetCharacterFamily(character.Name);
                }
            }
            return null;
        }
    }
}
