/*
 * Caches one created instance per asset name, built on caller-supplied load, create, destroy and
 * free functions. LoadAsset answers from the cache, or else starts a load and records the callback
 * as pending. When the load returns, a callback that is still pending gets a new or existing
 * instance. If the callback was cleared in the meantime, the loaded handle is freed instead.
 * DestroyDisposableObjects empties the cache, except for one optional name, and drops every
 * pending callback.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;
using Branevia.Attributes;
using Branevia.DataStructures;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.CharacterBuild;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.Gacha {
	public class GachaAssetLoader<TAsset,THandle> where TAsset : UnityEngine.Object
	{
		public delegate THandle LoadAssetFunction(string assetPath, Action<THandle> callback);

		public delegate TAsset CreateNewInstanceFunction(THandle book);

		public delegate void DestroyInstanceFunction(TAsset instance);

		public delegate void FreeAssetFunction(THandle assetHandle);

		private readonly LoadAssetFunction _loadAssetFunction;
		private readonly CreateNewInstanceFunction _createNewInstanceFunction;
		private readonly DestroyInstanceFunction _destroyInstanceFunction;
		private readonly FreeAssetFunction _freeAssetFunction;
		private readonly Dictionary<string, DisposableAsset> _assetDictionary;
		private readonly List<Action<TAsset>> _validCallbacks;

		public GachaAssetLoader(LoadAssetFunction loadAssetFunction, CreateNewInstanceFunction createNewInstanceFunction,
			DestroyInstanceFunction destroyInstanceFunction, FreeAssetFunction freeAssetFunction)
		{
			_loadAssetFunction = loadAssetFunction;
			_createNewInstanceFunction = createNewInstanceFunction;
			_destroyInstanceFunction = destroyInstanceFunction;
			_freeAssetFunction = freeAssetFunction;
			_assetDictionary = new Dictionary<string, DisposableAsset>();
			_validCallbacks = new List<Action<TAsset>>();
		}

		public TAsset GetAsset(string assetName)
		{
			// A cached entry whose instance reads as null, as a destroyed Unity object does, is
			// evicted and its handle freed, so the next LoadAsset loads it again.
			if (_assetDictionary.TryGetValue(assetName, out var targetAsset))
			{
				var instance = targetAsset.Instance;
				if (instance != null)
				{
					return instance;
				}
				RemoveDisposableAsset(targetAsset);
			}
			return null;
		}

		public void LoadAsset(string assetName, Action<TAsset> callback)
		{
			var findAsset = GetAsset(assetName);
			if (findAsset != null)
			{
				callback(findAsset);
			}
			else
			{
				// Registered before the load starts, because a load function that completes at
				// once would otherwise find no pending callback.
				_validCallbacks.Add(callback);
				_loadAssetFunction(assetName, obj => OnAssetLoaded(assetName, obj, callback));
			}
		}

		private void OnAssetLoaded(string assetName, THandle obj, Action<TAsset> callback)
		{
			// A callback missing from the pending list was cleared by DestroyDisposableObjects;
			// its handle is freed unless a cached entry already exists for the name.
			if (!_validCallbacks.Contains(callback)) {
				if(!_assetDictionary.ContainsKey(assetName))
					_freeAssetFunction(obj);
				return;
			}
			_validCallbacks.Remove(callback);
			// Another load for the same name may have filled the cache first, and that instance is
			// handed out instead of creating a second one.
			var assetRecord = GetAsset(assetName);
			if (assetRecord != null)
			{
				callback(assetRecord);
			}
			else
			{
				var newRec = new DisposableAsset()
				{
					AssetPath = assetName,
					Instance = _createNewInstanceFunction(obj),
					AssetReference = obj
				};
				_assetDictionary[assetName] = newRec;
				callback(newRec.Instance);
			}
		}

		private void RemoveDisposableAsset(DisposableAsset asset)
		{
			_assetDictionary.Remove(asset.AssetPath);
			if (asset.Instance != null)
			{
				_destroyInstanceFunction(asset.Instance);
			}
			if (asset.AssetReference != null)
			{
				_freeAssetFunction(asset.AssetReference);
			}
		}

		public void DestroyDisposableObjects(string exception = null)
		{
			using (PooledList<DisposableAsset> recordsToDelete = PooledList<DisposableAsset>.Get())
			{
				foreach (var entry in _assetDictionary.Keys)
				{
					// The key named by exception survives, and with null every entry is removed.
					if (entry != default && !string.Equals(entry, exception))
					{
						recordsToDelete.Add(_assetDictionary[entry]);
					}
				}

				// Removal happens after the key scan because the dictionary cannot change while
				// its keys are being enumerated.
				for (int i = 0; i < recordsToDelete.Count; i++)
				{
					RemoveDisposableAsset(recordsToDelete[i]);
				}
			}

			_validCallbacks.Clear();
		}

		private class DisposableAsset
		{
			public string AssetPath;
			public THandle AssetReference;
			public TAsset Instance;
		}
	}
}
