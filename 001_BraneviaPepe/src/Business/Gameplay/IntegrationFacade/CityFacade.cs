/*
 * Builds and tracks the city scene's GameObjects (characters, crates and buildings) by string key,
 * and holds one selected item that the data getters read. Character and building loads are
 * deduplicated: the first request for an id starts an async load and stores its callback in a
 * pending list, later requests append to that list, and the completion handler stores the object
 * and invokes every queued callback once. A building completion that finds an entity already under
 * its id destroys the older objects and attaches a notification popup loaded from an asset bundle.
 * ReleaseCityEntities tears down all of this shared state at once.
 */
using UnityEngine;
using System;
using Pepe.Product;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Business.UI.BuildingPopup;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Util;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
	public class CityFacade
	{
		/// <summary>
		/// ReleaseCityEntities cancels every ActionScheduler action carrying this tag.
		/// </summary>
		private const string _schedulerTag = "city_builder";
		
		private const string _houseNotificationAssetPath = "Assets/UI/Prefabs/house_notifications.prefab";
		private const string _bankNotificationAssetPath = "Assets/UI/Prefabs/bank_notifications.prefab";
		private readonly AssetFacade _assetFacade;
		private readonly BuildingFacade _buildingFacade;
		private readonly CharacterFacade _characterFacade;
		private readonly InventoryFacade _inventoryFacade;
		private readonly GameItemFacade _gameItemFacade;
		private readonly CharacterObjectFactoryCityBuilder _characterFactory;
		/// <summary>
		/// Every built object by key: the character instance id, the crate key or the building id.
		/// A present key makes BuildCharacter and BuildCrate return the stored object without
		/// loading.
		/// </summary>
		private readonly Dictionary<string, GameObject> _cityEntities = new Dictionary<string,GameObject>();
		private readonly Dictionary<string, BuildingAssetInstance> _cityBuildingAssets = new Dictionary<string, BuildingAssetInstance>();
		/// <summary>
		/// A key here means a building load is in flight, and its list holds the callbacks waiting
		/// for that load.
		/// </summary>
		private readonly Dictionary<string, List<Action<string, BuildingAssetInstance>>> _buildingLoadRequests = new Dictionary<string, List<Action<string, BuildingAssetInstance>>>();
		/// <summary>
		/// Pending character callbacks keyed by game item id, with the same in-flight meaning as
		/// the building list above.
		/// </summary>
		private readonly Dictionary<string, List<Action<string, GameObject>>> _loadRequests = new Dictionary<string,List<Action<string,GameObject>>>();
		/// <summary>
		/// Building objects recorded the first time an id is built; they are destroyed if that id
		/// is later rebuilt over an existing entity.
		/// </summary>
		private readonly Dictionary<string, GameObject> _temporaryGameObjects = new Dictionary<string, GameObject>();
		/// <summary>
		/// Handles of character builds still pending; each completion removes its own handle, and
		/// ReleaseCityEntities frees the rest.
		/// </summary>
		private readonly List<ICharacterInstanceHandle> _charactersInstanceHandles = new List<ICharacterInstanceHandle>();
		/// <summary>
		/// Prefab handles of building loads still pending, removed on completion or unloaded on
		/// release.
		/// </summary>
		private readonly Dictionary<string, IAssetHandle> _buildingsAssetHandles = new Dictionary<string, IAssetHandle>();
		private CityItemData _selectedItem;

		/// <summary>
		/// Services are resolved once, here, so they must be registered with ServiceFactory before
		/// a CityFacade is created.
		/// </summary>
		public CityFacade()
		{
			_assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			_buildingFacade = ServiceFactory.Instance.Resolve<BuildingFacade>();
			_inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
			_characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
			_gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
			_characterFactory = ServiceFactory.Instance.Resolve<CharacterObjectFactoryCityBuilder>();
		}

        /// <summary>
        /// Scheduled city actions are cancelled and notifications cleared before anything is freed.
        /// The pending request lists are then cleared, so their queued callbacks are dropped
        /// without being invoked.
        /// </summary>
        public void ReleaseCityEntities()
        {
            ActionScheduler actionScheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
            actionScheduler.CancelScheduledActionsByTag(_schedulerTag);

            MessageRouter.RaiseMessage(new CityEventStatusMessage {Action = ECityEventAction.ClearNotifications});

            for (int i = 0; i < _charactersInstanceHandles.Count; ++i)
            {
                _charactersInstanceHandles[i].Free();
            }
            _charactersInstanceHandles.Clear();

            foreach (var handle in _buildingsAssetHandles.Values)
            {
                handle.Unload();
            }
            _buildingsAssetHandles.Clear();

			_cityBuildingAssets.Clear();
			_buildingLoadRequests.Clear();
            _loadRequests.Clear();

            foreach (var entity in _cityEntities)
            {
                UnityEngine.Object.Destroy(entity.Value);
            }
            _cityEntities.Clear();

            // With the selection cleared, GetBuildingData() and GetCharacterData() return null
            // until a Select method runs again.
            _selectedItem = null;
        }

        /// <summary>
        /// Example: two calls for id "a" before its build finishes start one factory build and
        /// leave a list of two callbacks, both run by BuildCharacterCallback. A call after
        /// completion runs its callback at once with the stored object.
        /// </summary>
        public void BuildCharacter(GICharacter item, int skin, Action<string, GameObject> callback)
        {
            GameObject character;
            if (_cityEntities.TryGetValue(item.Id, out character))
            {
				callback(item.Id, character);
            }
            else
            {
                if (_loadRequests.ContainsKey(item.Id))
                {
                    _loadRequests[item.Id].Add(callback);
                }
                else
                {
                    _loadRequests.Add(item.Id, new List<Action<string, GameObject>>{callback});

                    var charInstanceHandle = _characterFactory.BuildCharacter(item.Id, instanceHandle => BuildCharacterCallback(instanceHandle, item), null, skin: skin);
                    _charactersInstanceHandles.Add(charInstanceHandle);
                }
            }
        }

        private void BuildCharacterCallback(ICharacterInstanceHandle instanceHandle, GIModel giCharacter)
        {
            _charactersInstanceHandles.Remove(instanceHandle);

            GameObject newInstance = instanceHandle.Instance;
			var id = instanceHandle.Id;
            // The entity is stored under the handle's id, while the pending callbacks are read
            // below under the game item id.
            _cityEntities.Add(id, newInstance);

            var marker = newInstance.AddComponent<WorldTutorialMarker>();
            // Registers a tutorial marker named WORLD_ plus the upper-cased item name; for
            // example, the name Baker gives WORLD_BAKER.
            marker.Register($"WORLD_{giCharacter.Name.ToUpperInvariant()}");

            List<Action<string, GameObject>> requests = _loadRequests[giCharacter.Id];
            for (int i = 0; i < requests.Count; i++)
            {
                requests[i].Invoke(id, newInstance);
            }
            // Removing the list means the next BuildCharacter for this id no longer queues and
            // takes the cached path instead.
            _loadRequests.Remove(giCharacter.Id);
        }

        /// <summary>
        /// Crate loads are not deduplicated. Two calls before the first load finishes start two
        /// loads, and whichever completes later takes the dictionary slot.
        /// </summary>
        public void BuildCrate(string crateKey, string crateItemId, Action<string, GameObject> callback)
        {
            GameObject crateObj;
            if (_cityEntities.TryGetValue(crateKey, out crateObj))
            {
                callback(crateKey, crateObj);
            }
            else
            {
                // The crate id must name a GICrate, because the cast result is dereferenced
                // without a check.
                var crateItem = _gameItemFacade.GetGameItemById(crateItemId) as GICrate;
				_assetFacade.GetAssetFromAssetMapByType(crateItem.Name, crateItem.AssetsMap, asset =>
				{
					GameObject cityCrate = _assetFacade.SafeInstantiateCrate(asset.Asset);
					if (!_cityEntities.ContainsKey(crateKey))
					{
						_cityEntities.Add(crateKey, cityCrate);
					}
					else
					{
						_cityEntities[crateKey] = cityCrate;
					}
					callback(crateKey, cityCrate);
				}, EAssetType.Model);
            }
        }

		/// <summary>
		/// The bank flag and callback that reach the completion come from the request that started
		/// the load. Later requests for the same id only add their callbacks to the list.
		/// </summary>
		public void BuildBuildings(string id, Action<string, BuildingAssetInstance> callback, bool isBankBuilding = false)
		{
			BuildingAssetInstance instance;
			if (_cityBuildingAssets.TryGetValue(id, out instance))
			{
				callback(id, instance);
			}
			else
			{
				List<Action<string, BuildingAssetInstance>> requests;
				if (_buildingLoadRequests.TryGetValue(id, out requests))
				{
					requests.Add(callback);
				}
				else
				{
					requests = new List<Action<string, BuildingAssetInstance>> {callback};
					_buildingLoadRequests.Add(id, requests);

					var handle = _assetFacade.GetBuildingPrefab(id, obj =>
					{
						BuildBuildingsCallback(id, obj, isBankBuilding, callback);
					});
					// The handle stays here until BuildBuildingsCallback removes it or
					// ReleaseCityEntities unloads it.
					_buildingsAssetHandles.Add(id, handle);
				}
			}
		}

		/// <summary>
		/// If an entity already exists under the id, the temporary object, the entity and the
		/// earlier building object are all destroyed before the new one is stored. Otherwise the
		/// new object is only recorded as temporary. On both paths the object is then added to both
		/// dictionaries and each queued callback runs once.
		/// </summary>
		private void BuildBuildingsCallback(string id, BuildingAssetInstance obj, bool isBankBuilding, Action<string, BuildingAssetInstance> callback)
		{
			_buildingsAssetHandles.Remove(id);

			if (_cityEntities.ContainsKey(id))
			{
				if (_temporaryGameObjects.ContainsKey(id))
				{
					var buildGo = _temporaryGameObjects[id];
					if (buildGo != null)
					{
						UnityEngine.Object.Destroy(buildGo);
					}
					_temporaryGameObjects.Remove(id);
				}
				
				// DestroyCityEntity also cancels actions scheduled under this id and frees the
				// key, so the Add further down does not collide.
				DestroyCityEntity(id);
				
				if (_cityBuildingAssets.ContainsKey(id))
				{
					var buildInstance = _cityBuildingAssets[id].Building;
					if (buildInstance != null)
						UnityEngine.Object.Destroy(buildInstance);
					_cityBuildingAssets.Remove(id);
				}
				
				// A notification popup is attached only on this replacement path, never on the
				// first build of an id.
				if (isBankBuilding)
				{
					SetupBankNotificationPopup(id, obj);
				}
				else
				{
					SetupHouseNotificationPopup(id, obj);
				}
				
				// When no request list remains under this id, only the callback of the request that
				// started this load is queued again. Other callbacks may have been removed by
				// DestroyCityAsset or by a previous completion.
				if (!_buildingLoadRequests.ContainsKey(id))
				{
					_buildingLoadRequests.Add(id, new List<Action<string, BuildingAssetInstance>>{callback});
				}
			}
			else
			{
				if (!_temporaryGameObjects.ContainsKey(id))
				{
					_temporaryGameObjects.Add(id, obj.Building);
				}
			}

			_cityEntities.Add(id, obj.Building);
			_cityBuildingAssets.Add(id, obj);

            // The list is removed once its callbacks have run, so a later BuildBuildings call
            // finds the stored asset and returns it directly.
            if (_buildingLoadRequests.ContainsKey(id))
            {
                List<Action<string, BuildingAssetInstance>> requests = _buildingLoadRequests[id];
                for (int i = 0; i < requests.Count; i++)
                {
                    requests[i].Invoke(id, obj);
                }
                _buildingLoadRequests.Remove(id);
            }
		}

		private void SetupHouseNotificationPopup(string id, BuildingAssetInstance obj)
		{
			AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(_houseNotificationAssetPath, 
			assetHandle =>
			{
				if (assetHandle.Asset == null) 
				{
					UnityEngine.Debug.LogError("Could not load house notification popup prefab");
					assetHandle.Unload();
					return;
				}
				
				// A destroyed Unity object compares equal to null, so this catches a building
				// removed while the prefab was loading. The id's pending requests and handle are
				// dropped in that case.
				if (obj.Building == null)
				{
					assetHandle.Unload();
					if (_buildingLoadRequests.TryGetValue(id, out var loadRequest))
					{
						loadRequest.Clear();
						_buildingLoadRequests.Remove(id);
					}

					_buildingsAssetHandles.Remove(id);
					
					return;
				}

				var hpop = (GameObject) assetHandle.Asset;
				// The popup is created as a sibling of the building, under its parent, and
				// receives the building's transform. On this success path the handle is not
				// unloaded.
				var go = UnityEngine.Object.Instantiate(hpop, obj.Building.transform.parent);
				var viewModel = go.GetComponent<HouseNotificationViewModel>();
				viewModel.Initialize(id, obj.Building.transform);
			}, 
			"ui/prefabs/notifications");
		}

		private void SetupBankNotificationPopup(string id, BuildingAssetInstance obj)
		{
			AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(_bankNotificationAssetPath, 
			assetHandle =>
			{
				if (assetHandle.Asset == null) 
				{
					UnityEngine.Debug.LogError("Could not load character notification prefab");
					assetHandle.Unload();
					return;
				}
				
				if (obj.Building == null)
				{
					UnityEngine.Debug.LogWarningFormat(DebugLogHelper.FormatWithMethodCalls("Could not instantiate bank notification popup for bankId ({0}) because its GameObject could not be found during build setup."), id);
					assetHandle.Unload();
					return;
				}
				
				var nPrefab = (GameObject)assetHandle.Asset;
				// Prefabs that lack a CityEventStatusItem are rejected and unloaded before
				// anything is instantiated.
				if (nPrefab.GetComponent<CityEventStatusItem>() == null)
				{
					assetHandle.Unload();
					return;
				}
				
				var notificationEntity = UnityEngine.Object.Instantiate(nPrefab);
				var regionDefinitions = obj.Building.GetComponent<RegionDefinitions>();
				var notification = notificationEntity.GetComponent<CityEventStatusItem>();
				if (notification != null)
				{
					notification.SetEntityItemId(id);
					notification.RealtimeUpdate = false;
					// Passing false to SetParent keeps the prefab's local transform. The popup
					// goes under the building first and moves under NotificationOffset when the
					// building defines one.
					notificationEntity.transform.SetParent(obj.Building.transform, false);

					if (regionDefinitions.NotificationOffset != null)
					{
						notificationEntity.transform.SetParent(regionDefinitions.NotificationOffset.transform, false);
					}
				}
				else
				{
					UnityEngine.Object.Destroy(notificationEntity);
					assetHandle.Unload();
				}
			}, 
			"ui/prefabs/notifications");
		}

		/// <summary>
		/// Destroys the building object and drops the id's pending callbacks and temporary record,
		/// but leaves the _cityEntities entry in place. A later load of the same id therefore takes
		/// the replacement path in BuildBuildingsCallback. Returns whether an asset entry existed.
		/// </summary>
		public bool DestroyCityAsset(string id)
		{
			if (_cityBuildingAssets.TryGetValue(id, out var asset))
			{
				UnityEngine.Object.Destroy(asset.Building);
				_buildingLoadRequests.Remove(id);
				_temporaryGameObjects.Remove(id);
			}
			return _cityBuildingAssets.Remove(id);
		}
		
        /// <summary>
        /// Returns false and does nothing when the id is absent. Otherwise it cancels the actions
        /// scheduled under the id, destroys the object and removes the key.
        /// </summary>
        public bool DestroyCityEntity(string id)
        {
            GameObject entity;
			if (_cityEntities.TryGetValue(id, out entity))
            {
                ActionScheduler actionScheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
                actionScheduler.CancelScheduledActions(id);

                UnityEngine.Object.Destroy(entity);
                _cityEntities[id] = null;
                _cityEntities.Remove(id);
                return true;
            }
            return false;
        }

        public bool HasEntity(string key)
        {
            return _cityEntities.ContainsKey(key);
        }

        public GameObject GetEntity(string gameItemId)
        {
			// Returns null for an unknown key instead of throwing.
			return _cityEntities.ContainsKey(gameItemId) ? _cityEntities[gameItemId] : null;
        }

        public BuildingDataInfo GetBuildingData(string gameItemId)
        {
            return _buildingFacade.GetBuildingByGameItemId(gameItemId);
        }
        
        /// <summary>
        /// Returns data only when the selected item is one of the three building types; for no
        /// selection or any other type it returns null.
        /// </summary>
        public BuildingDataInfo GetBuildingData()
        {
            if (_selectedItem != null)
            {
                if (_selectedItem.GameItem.Type == GameItemType.Building || _selectedItem.GameItem.Type == GameItemType.BuildingBank || _selectedItem.GameItem.Type == GameItemType.BuildingHouse)
                {
                    return _buildingFacade.GetBuildingByGameItemId(_selectedItem.GameItem.Id);
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns data only when the selected item is a character; otherwise it returns null.
        /// </summary>
        public CharacterDataInfo GetCharacterData()
        {
            if (_selectedItem != null)
            {
                if (_selectedItem.GameItem.Type == GameItemType.Character)
                {
                    return _characterFacade.GetCharacterByGameItemId(_selectedItem.GameItem.Id);
                }
            }
            return null;
        }

	    public CityItemData GetSelectedItem()
	    {
		    return _selectedItem;
	    }

        /// <summary>
        /// If no entity is stored under the id, no message is raised.
        /// </summary>
        public void FocusCameraOnHouse(string houseId)
        {
            GameObject targetHouse;
            if (_cityEntities.TryGetValue(houseId, out targetHouse))
            {   
                MessageRouter.RaiseMessage(new FocusCameraOnHouseMessage
                {
                     TargetHouse = targetHouse
                });
            }
        }

        /// <summary>
        /// For an unknown id this returns false and keeps the previous selection unchanged.
        /// </summary>
        public bool SelectCityItemByGameItemId(string gameItemId)
        {
            GIModel gameItemModel = _gameItemFacade.GetGameItemById(gameItemId);
            if (gameItemModel == null)
            {
                return false;
            }

            _selectedItem = new CityItemData {GameItem = gameItemModel};
            return true;
        }
		
	    /// <summary>
	    /// For an unknown player item this returns false and keeps the previous selection
	    /// unchanged. Otherwise the selection stores the item's game item model.
	    /// </summary>
	    public bool SelectCityItemByPlayerItemId(string playerItemId)
	    {
		    PlayerItem playerItem = _inventoryFacade.GetItemByPlayerItemId(playerItemId);
		    if (playerItem == null)
		    {
			    return false;
		    }

		    _selectedItem = new CityItemData {GameItem = playerItem.GetGameItem<GIModel>()};
		    return true;
	    }
    }
}
