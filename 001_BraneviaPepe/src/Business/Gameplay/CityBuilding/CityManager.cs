/*
 * Builds and tracks the city's buildings region by region. Region scenes announce themselves with
 * RegionLoadedMessage. Each new region id is queued, and a single coroutine works through the
 * queue: it finds the catalog buildings of that region that the player owns, picks a grid cell for
 * each, shows a loading ghost and asks CityFacade to build the model. The build callback places
 * the model, registers it in Buildings and marks its footprint in the region matrix, and for banks
 * it restores the crate shown on top. Crate messages add or remove that crate entity later, and
 * AddBuilding and RemoveBuilding keep Buildings and the matrix in step during edits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Util;
using JetBrains.Annotations;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Revenge;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityManager : MonoBehaviour
    {
        /// <summary>
        /// Placed buildings keyed by item id. Entries are added when a build finishes or
        /// AddBuilding runs, and are looked up by id in Find or by cell in GetBuildingByPosition.
        /// </summary>
        public readonly Dictionary<string, Building> Buildings = new Dictionary<string, Building>();

        /// <summary>
        /// Region ids already queued for building assembly. AssembleRegion checks this set, so a
        /// region is assembled at most once per manager even if its loaded message arrives again.
        /// </summary>
        private readonly HashSet<string> _loadedRegionsMap = new HashSet<string>();
        /// <summary>
        /// Region ids waiting for LoadRegionBuildings, handled first in, first out; 16 is only the
        /// initial capacity.
        /// </summary>
        private readonly Queue<string> _regionsToResolve = new Queue<string>(16);

        /// <summary>
        /// Side length, in matrix cells, of the square footprint used for house placement checks
        /// and for the loading ghost offset. It is cast to int wherever cells are counted, so 7.5
        /// checks a 7 by 7 area. FormerlySerializedAs keeps values saved under the old field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("HouseGridSize")] private float _houseGridSize = 7;

        /// <summary>
        /// Layer index returned by NameToLayer, assigned directly to GameObject.layer on buildings
        /// and ghosts.
        /// </summary>
        private int _laBuildingLayerMask;
        /// <summary>
        /// Region ids whose scene has reported loading. It is used only to decide when
        /// AllRegionsLoaded becomes true, and is set to null once that happens.
        /// </summary>
        private HashSet<string> _loadedRegionScenes = new HashSet<string>();
        /// <summary>
        /// RegionManagers keyed by RegionId, seeded from children in Awake and overwritten by each
        /// RegionLoadedMessage.
        /// </summary>
        private Dictionary<string, RegionManager> _regions;

        private GameObject _loadingObject;

        private CityFacade _cityFacade;
        private GameItemFacade _gameItemFacade;
        private InventoryFacade _inventory;

        public RegionSetup RegionSetup { get; private set; }
        public IEnumerable< RegionManager > Regions => _regions?.Values;
        /// <summary>
        /// Static, so it is shared across instances. It is set once every configured region has
        /// reported and cleared in OnDestroy.
        /// </summary>
        public static bool                  AllRegionsLoaded { get; private set; }

        /// <summary>
        /// True while LoadRegionBuildings runs, so AssembleRegion starts at most one coroutine and
        /// otherwise only enqueues.
        /// </summary>
        private bool _isResolvingRegion = false;

        public float GridSize => _houseGridSize;

        /// <summary>
        /// When non-zero, every placed building uses this world Y. At zero, the height from the
        /// matrix cell is kept.
        /// </summary>
        [SerializeField] private float                 _baseOffset;
        private                  GlobalTimeFacade      _serverTime;
        private static           bool                  _benchmarkOutput;

        [UsedImplicitly]
        private void Awake( )
        {
            _laBuildingLayerMask = LayerMask.NameToLayer("Building");

            // Regions already in the hierarchy are registered up front; Dictionary.Add throws if
            // two children share a RegionId.
            var regionManagers = GetComponentsInChildren<RegionManager>( );
            _regions = new Dictionary<string, RegionManager>(regionManagers.Length);
            for ( var i = 0; i < regionManagers.Length; i++ )
            {
                _regions.Add(regionManagers[i].RegionId, regionManagers[i]);
            }

            // Template cloned for each loading ghost in InstantiateLoadingObject.
            _loadingObject = LoadingGhosts.Instance.LoadingBuildingSmall;
        }

        [UsedImplicitly]
        private void Start( )
        {
            // The facades are resolved before the listeners below are added, because the handlers
            // use them.
            _gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            _cityFacade     = Frictionless.ServiceFactory.Instance.Resolve<CityFacade>();
            _inventory      = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
            _serverTime     = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            RegionSetup = RegionSetup.Instance;
            
            MessageRouter.AddListener<RegionLoadedMessage>(OnRegionLoaded);
            MessageRouter.AddListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
            MessageRouter.AddListener<CrateContestStateChangedMessage>(OnRevengeStateChangedReceived);
        }

        private void OnRegionLoaded( RegionLoadedMessage message )
        {
            // Uses the indexer rather than Add, so a region registered in Awake is replaced by the
            // announced instance instead of throwing.
            _regions[message.RegionManager.RegionId] = message.RegionManager;
            AssembleRegion(message.RegionManager.RegionId);

            _loadedRegionScenes.Add(message.RegionManager.RegionId);

            // when all regions are loaded set all buildings from previousFacadeLoad(if the facadeload is before scene load)
            if (_loadedRegionScenes.Count == RegionSetup.Regions.Length)
            {
                // We check all regions just in case somehow we have scene with a similar name
                foreach (RegionConfig region in RegionSetup.Regions)
                {
                    // RegionManager ids are compared against RegionConfig.RegionHash, so a
                    // matching count alone is not taken as proof. Any configured hash missing from
                    // the set logs an error and leaves AllRegionsLoaded false.
                    if (!_loadedRegionScenes.Contains(region.RegionHash))
                    {
                        Debug.LogErrorFormat("All regions should be loaded by now, but region '{0}' with hash '{1}' seems not to be loaded", region.RegionName, region.RegionHash);
                        return;
                    }
                }
                
                _loadedRegionScenes = null;
                AllRegionsLoaded    = true;
            }
        }

        [UsedImplicitly]
        private void OnDestroy( )
        {
            // Reset because the flag is static and would otherwise stay true for the next
            // CityManager.
            AllRegionsLoaded = false;

            MessageRouter.RemoveListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
            MessageRouter.RemoveListener<CrateContestStateChangedMessage>(OnRevengeStateChangedReceived);

            MessageRouter.RemoveListener<RegionLoadedMessage>(OnRegionLoaded);
            // Guarded because the facade is resolved in Start, which may not have run before
            // destruction.
            if (_cityFacade != null) _cityFacade.ReleaseCityEntities();
        }

        /// <summary>
        /// Returns null for an unknown id, since TryGetValue leaves the out value at its default.
        /// </summary>
        public RegionManager GetRegion( string regionId )
        {
            RegionManager region;
            _regions.TryGetValue(regionId, out region);
            return region;
        }

        private void OnRevengeStateChangedReceived( CrateContestStateChangedMessage obj )
        {
            // The as cast yields null for items that are not banks, and RestorePlayerCrate then
            // does nothing.
            var playerItem = _inventory.GetItemByPlayerItemId(@obj.LocalBankId);
            RestorePlayerCrate(playerItem as PlayerItemBuildingBank, obj.Crate);
        }

        private void OnAssignCrateMessageReceived( AssignCrateMessage obj )
        {
            if ( obj.BankPlayerItem != null )
            {
                // Any existing crate entity, keyed by the bank's PlayerItemId plus "_crate", is
                // removed first. An assignment then always rebuilds it with the new crate item,
                // and an unassignment just clears it.
                _cityFacade.DestroyCityEntity(obj.BankPlayerItem.PlayerItemId + "_crate");
                if (obj.Assigned)
                    AddCrate(obj.BankPlayerItem, obj.CratePlayerItem.ItemId);
            }
        }

        private void AssembleRegion(string regionId)
        {
            // Empty ids and regions already queued are ignored, so repeated load messages do not
            // build a region twice.
            if (string.IsNullOrEmpty(regionId) || _loadedRegionsMap.Contains(regionId))
            {
                return;
            }

            _regionsToResolve.Enqueue(regionId);
            _loadedRegionsMap.Add(regionId);

            if (!_isResolvingRegion)
                StartCoroutine(LoadRegionBuildings());
        }

        /// <summary>
        /// Drains the queue one region at a time, and regions enqueued while it runs are picked up
        /// by the same loop. The extra yield leaves a frame between regions.
        /// </summary>
        private IEnumerator LoadRegionBuildings()
        {
            _isResolvingRegion = true;
            while (_regionsToResolve.Count > 0)
            {
                var regionId = _regionsToResolve.Dequeue();
                yield return LoadBuildingsRoutine(regionId);
                yield return null;
            }
            _isResolvingRegion = false;
        }

        /// <summary>
        /// Assembles one region over several frames. It selects catalog buildings whose first
        /// RelatedRegionList entry equals this region, skips those missing from the inventory,
        /// resolves a cell for each house or bank, shows a loading ghost and requests the model.
        /// Buildings that are neither houses nor banks are skipped.
        /// </summary>
        private IEnumerator LoadBuildingsRoutine(string regionId)
        {
            // If this region has no buildings in the catalog we discard it
            var regionBuildings =
                _gameItemFacade.GetGameItemsByType<GIBuilding>(GameItemType.Building)
                               .FindAll(p => p.RelatedRegionList[0].Equals(regionId));

            yield return null;

            // Construimos buildings
            //Check uncollectable characters ownership people
            HashSet<string> uncollectableCharacters = new HashSet<string>();
            // Characters flagged IsUncollectableForPlayer are gathered by game item id so houses
            // can drop them from their owner lists.
            List<CharacterDataInfo> playerCharacters = Frictionless.ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharactersList();
            for (int i = 0; i < playerCharacters.Count; i++)
            {
                if (playerCharacters[i].IsUncollectableForPlayer)
                {
                    uncollectableCharacters.Add(playerCharacters[i].GameItem.Id);
                }
            }

            // Indexed without a check, because OnRegionLoaded registers the region in _regions
            // before queueing it.
            var matrix = _regions[regionId].RegionMatrix;
            for (int i = 0; i < regionBuildings.Count; i++)
            {
                // Yielding before each building spreads the work at one building per frame.
                yield return null;

                var gameItem = regionBuildings[i];
                var playerItem = _inventory.GetItem(gameItem.Id) as PlayerItemBuilding;
                // Buildings the player does not own are not built.
                if (playerItem == null)
                    continue;

                // Coord.Zero doubles as "no position yet". A house whose saved coord is zero falls
                // back to its default coord, and a bank keeps zero if its region has no config.
                Coord buildingCoord = Coord.Zero;

                GIHouseBuilding houseBuildingGI = gameItem as GIHouseBuilding;
                if (houseBuildingGI != null)
                {
                    //We remove all unbuilded characters from building ownerids
                    houseBuildingGI.OwnerIds.RemoveAll((arg) =>  uncollectableCharacters.Contains(arg));

                    // Owners are filtered in place on the game item, and a house left with none is
                    // skipped entirely.
                    if (houseBuildingGI.OwnerIds.Count == 0)
                    { 
                        continue; //If no owners, we don't build it (it's gonna be onlySitter)
                    }
                    
                    PlayerItemBuildingHouse playerItemHouse = playerItem as PlayerItemBuildingHouse;
                    if (playerItemHouse != null)
                        buildingCoord = playerItemHouse.Coord;

                    if (buildingCoord == Coord.Zero)
                        buildingCoord = houseBuildingGI.DefaultCoord;
                    
                    //Check if predefined position is OK, and if it woooorks find neighbourg slot
                    if (!matrix.CanPlace(buildingCoord.X, buildingCoord.Z, (int)_houseGridSize, (int)_houseGridSize))
                    {
                        // When the cell is blocked, CityEdit.Spiral searches for a free square of
                        // _houseGridSize cells, starting from the cell under the region's bank
                        // position. With no region config, the blocked coord is kept.
                        RegionConfig regionConfig = RegionSetup.GetRegion(regionId);
                        if (regionConfig != null)
                        {
                            Coord coordRegionCenter;
                            matrix.GetCellPosition(regionConfig.BankPosition, out coordRegionCenter);
                            buildingCoord = CityEdit.Spiral(matrix, coordRegionCenter.X, coordRegionCenter.Z, (int)_houseGridSize, (int)_houseGridSize);
                        }
                    }
                }
                else
                {
                    PlayerItemBuildingBank playerItemBank = playerItem as PlayerItemBuildingBank;
                    if (playerItemBank != null)
                    {
                        if (!_regions.ContainsKey(regionId))
                            continue;

                        RegionConfig regionConfig = RegionSetup.GetRegion(regionId);
                        if (regionConfig != null)
                        {
                            // Banks sit at the cell under the configured bank position, with no
                            // placement check.
                            matrix.GetCellPosition(regionConfig.BankPosition, out buildingCoord);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                // Loading your building
                var loadingObject = InstantiateLoadingObject(gameItem, buildingCoord);
                // A null ghost means the region is missing from _regions, so the building is not
                // requested.
                if (loadingObject == null)
                    continue;

                // The callback captures this iteration's gameItem, playerItem, coord and ghost.
                // The last argument passes whether the item is a bank.
                _cityFacade.BuildBuildings(gameItem.Id, (id, obj) =>
                {
                    OnBuildFinished(id, obj, gameItem, playerItem, buildingCoord, loadingObject);
                }, playerItem is PlayerItemBuildingBank);
            }
        }


        /// <summary>
        /// Completes a build started in LoadBuildingsRoutine. It removes the ghost, places and
        /// orients the model at the cell, tags banks with CityBankIdentifier, registers the
        /// Building under itemId and marks its footprint. For banks, it also restores the crate
        /// from BankFacade data.
        /// </summary>
        private void OnBuildFinished(string itemId, BuildingAssetInstance buildingInstance, GIBuilding gameItem, PlayerItemBuilding playerItem, Coord coord, GameObject loadingObject)
        {
            if (gameItem == null)
            {
                return;
            }


            if (loadingObject != null)
            {
                RemoveLoadingObject(loadingObject);
            }

            // The region comes from the game item's first related region, the same entry
            // LoadBuildingsRoutine used to select it.
            var matrix = _regions[gameItem.RelatedRegionList[0]].RegionMatrix;
            var transform = buildingInstance.Building.transform;
            transform.gameObject.layer = _laBuildingLayerMask;
            transform.parent = this.transform;
            // The cell center is shifted by the model's own definition offset, unlike the ghost,
            // which uses a fixed grid-size offset.
            transform.position = matrix.GetMatrixCellCenter(coord, buildingInstance.Definitions.Offset);
            if( gameItem.Type == GameItemType.BuildingBank )
            {
                var bankIdentifier = transform.gameObject.AddComponent<CityBankIdentifier>( );
                bankIdentifier.PlayerItemBankId = itemId;
            }

            // The epsilon comparison treats any non-zero _baseOffset as a fixed height. For
            // example, 0.5 puts every building at Y = 0.5 whatever the cell height.
            if ( System.Math.Abs(_baseOffset) > Mathf.Epsilon )
            {
                transform.position = new Vector3( transform.position.x, _baseOffset, transform.position.z );
            }
            // All buildings share the matrix orientation; the model's rotation is not used.
            transform.rotation = MatrixBase.MatrixOrientation.rotation;

            if ( transform.gameObject.GetComponent<BoxCollider>() == null )
            {
                //If we use this for buildings we gonna need a list of buildingComponents so we can copy more than 1
                transform.gameObject.AddComponent(buildingInstance.Building.GetComponent<BoxCollider>());
            }

            // An existing entry under the same id is dropped so the Add below does not throw on a
            // duplicate key.
            Building oldBuilding;
            Buildings.TryGetValue(itemId, out oldBuilding);
            if ( oldBuilding != null )
            {
                Buildings.Remove(itemId);
            }

            var building = new Building(playerItem)
            {
                Target = transform,
                GameItem = gameItem,
                Manager = _regions[gameItem.RelatedRegionList[0]],
                Meshdata = buildingInstance.Building,
                Collision = new BuildingCollider(coord, buildingInstance.Definitions.CollisionWidth, 
                                                    buildingInstance.Definitions.CollisionHeight)
            };

            Buildings.Add(itemId, building);

            // Set buildings and roads in the matrix
            matrix.MarkMatrix(building, true);

            //Check crate
            PlayerItemBuildingBank bankPlayerItem = playerItem as PlayerItemBuildingBank;
            if (bankPlayerItem != null)
            {
                // Bank crate state is read from BankFacade by the bank's ItemId, then applied
                // through the same path as a contest message.
                BankFacade bankFacade = Frictionless.ServiceFactory.Instance.Resolve< BankFacade >( );
                BankDataInfo bankDataInfoFacadeData = bankFacade.GetBankById(bankPlayerItem.ItemId);
                RestorePlayerCrate(bankPlayerItem, bankDataInfoFacadeData.GetCrate());
            }
        }

        /// <summary>
        /// Logs and returns null when the game item's first region is not registered. Otherwise it
        /// clones the ghost template under this transform, at the cell center shifted by
        /// _houseGridSize along forward and right, which is (7, 0, 7) with the default size of 7.
        /// </summary>
        private GameObject InstantiateLoadingObject(GIBuilding gameItem, Coord coord)
        {
            string regionId = gameItem.RelatedRegionList[0];
            if (!_regions.ContainsKey(regionId))
            {
                Debug.LogErrorFormat("Trying to instantiate a building '{0}' for a region not yet loaded.", gameItem.Name);
                return null;
            }

            var matrix = _regions[regionId].RegionMatrix;

            GameObject loadingObject = Object.Instantiate(_loadingObject);
            Transform newObjTransform = loadingObject.transform;
            newObjTransform.gameObject.layer = _laBuildingLayerMask;
            newObjTransform.SetParent(transform);
            newObjTransform.position = matrix.GetMatrixCellCenter(coord, (Vector3.forward * _houseGridSize) + (Vector3.right * _houseGridSize));
            newObjTransform.rotation = MatrixBase.MatrixOrientation.rotation;

            return loadingObject;
        }

        private void RemoveLoadingObject(GameObject loadingObject)
        {
            Object.Destroy(loadingObject);
        }

        /// <summary>
        /// Shows or hides the crate entity on a bank. The crate is hidden when it is unassigned
        /// without revenge available, fake, opened or NotContested. It is also hidden when it
        /// belongs to someone else and is assigned with revenge available, or assigned and past
        /// ReadyAtMillis on server time. Otherwise it is added if missing. Example: another
        /// player's assigned, contested crate with ReadyAtMillis 1000 stays at server time 900 and
        /// is removed at 1000. A null bank or crate does nothing.
        /// </summary>
        private void RestorePlayerCrate(PlayerItemBuildingBank bank, PlayerItemCrate crate = null)
        {
            if (crate != null && bank != null)
            {
                string playerCrateItemId = bank.PlayerItemId + "_crate";
                bool itsMyCrate;

                itsMyCrate = (AccountSystem.Instance.Owner == crate.OwnerId);

                if ( ( crate.State == ECrateState.Unassigned && crate.ContestState != ECrateContestState.RevengeAvailable ) ||
                       crate.State == ECrateState.Fake ||
                     crate.State == ECrateState.Opened ||
                     ( crate.ContestState == ECrateContestState.NotContested ) ||
                     !itsMyCrate && ( ( crate.ContestState == ECrateContestState.RevengeAvailable && crate.State == ECrateState.Assigned ) ||
                                      ( crate.State == ECrateState.Assigned && ( crate.ReadyAtMillis <= _serverTime.ServerTime() ) ) ) )
                {
                    // The HasEntity checks here and below make repeat calls harmless: removing an
                    // absent crate or adding a present one is skipped.
                    if (_cityFacade.HasEntity(playerCrateItemId))
                    {
                        _cityFacade.DestroyCityEntity(bank.PlayerItemId + "_crate");
                    }
                }
                else
                {
                    if (!_cityFacade.HasEntity(playerCrateItemId))
                    {
                        AddCrate(bank, crate.ItemId);
                    }
                }
            }
        }

        private void AddCrate( PlayerItemBuildingBank bank, string crateItemId )
        {
            // The bank model is looked up by the bank's ItemId, while the crate entity id uses its
            // PlayerItemId. Without the model, or its child named "crate", no crate is built.
            GameObject bankModel = _cityFacade.GetEntity(bank.ItemId);
            if ( bankModel != null )
            {
                Transform go = bankModel.transform.Find("crate");
                
                if ( go != null )
                {
                    // Once built, the crate is parented to the bank model at the anchor's local
                    // position and rotation. Its scale is doubled, and its layer is set
                    // recursively to the bank's layer.
                    _cityFacade.BuildCrate(bank.PlayerItemId + "_crate", crateItemId, (i, obj) =>
                    {
                        obj.transform.SetParent(bankModel.transform);
                        obj.transform.localPosition = go.localPosition;
                        obj.transform.localScale *= 2;
                        obj.transform.rotation = go.rotation;
                        obj.gameObject.name = "CrateBank";
                        GameObjectUtils.SetLayerRecursive(obj, bankModel.layer);
					});
				}
            }
        }

        /// <summary>
        /// Places an already built model at a cell. It activates and positions the model like
        /// OnBuildFinished and creates a Building keyed by its game item id. If an entry already
        /// exists under that id, the old footprint is unmarked before the swap, and then the new
        /// footprint is marked. Returns early when the id is not a building in the catalog.
        /// </summary>
        public void AddBuilding( Coord pCell, BuildingAssetInstance pModel, string playerItemId )
        {

            var gameItem = _gameItemFacade.GetGameItemById(pModel.GameItem.Id, GameItemType.Building) as GIBuilding;
            if (gameItem == null)
                return;

            var matrix = _regions[gameItem.RelatedRegionList[0]].RegionMatrix;

            pModel.Building.SetActive(true);
            var transform = pModel.Building.transform;
            transform.gameObject.layer = _laBuildingLayerMask;
            transform.parent = this.transform;
            transform.position = matrix.GetMatrixCellCenter(pCell, pModel.Definitions.Offset);
            if( gameItem.Type == GameItemType.BuildingBank )
            {
                var bankIdentifier = transform.gameObject.AddComponent<CityBankIdentifier>( );
                bankIdentifier.PlayerItemBankId = playerItemId;
            }

            if ( System.Math.Abs(_baseOffset) > Mathf.Epsilon )
            {
                transform.position = new Vector3( transform.position.x, _baseOffset, transform.position.z );
            }
            transform.rotation = MatrixBase.MatrixOrientation.rotation;

            if ( transform.gameObject.GetComponent<BoxCollider>() == null )
            {
                //If we use this for buildings we gonna need a list of buildingComponents so we can copy more than 1
                transform.gameObject.AddComponent(pModel.Building.GetComponent<BoxCollider>());
            }

            // The as cast gives null when the inventory item for this id is not a
            // PlayerItemBuilding, and that null is passed to Building as is.
            PlayerItemBuilding playerItem = _inventory.GetItem(pModel.GameItem.Id) as PlayerItemBuilding;

            var building = new Building(playerItem)
            {
                Target = transform,
                GameItem = gameItem,
                Manager = _regions[gameItem.RelatedRegionList[0]],
                Meshdata = pModel.Building,
                Collision = new BuildingCollider(pCell, pModel.Definitions.CollisionWidth,
                    pModel.Definitions.CollisionHeight)
            };

            Building oldBuilding;
            if (Buildings.TryGetValue(building.GameItem.Id, out oldBuilding))
            { // Destroy Old building.
                matrix.MarkMatrix(oldBuilding, false);
                Buildings[building.GameItem.Id] = building;
            }
            else
            {
                Buildings.Add(building.GameItem.Id, building);
            }

            // Set buildings and roads in the matrix
            matrix.MarkMatrix(building, true);
        }
        public Building Find(string itemId)
        {
            Building b;
            return Buildings.TryGetValue(itemId, out b) ? b : null;
        }

        /// <summary>
        /// Linear scan. With overlapping footprints, the first building in dictionary enumeration
        /// order wins.
        /// </summary>
        public Building GetBuildingByPosition( Coord coord )
        {
            foreach ( KeyValuePair<string, Building> buildingKeyValuePair in Buildings )
            {
                if ( buildingKeyValuePair.Value.HasInside(coord) )
                {
                    return buildingKeyValuePair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first building that contains the cell and still has a Target. Returning
        /// right after the removal stops enumeration of the dictionary it just changed. The out
        /// value is null when nothing matched.
        /// </summary>
        public bool RemoveBuilding( Coord coord, out Building building )
        {
            foreach ( KeyValuePair<string, Building> pair in Buildings)
            {
                building = pair.Value;
                if (building.HasInside(coord) && null != building.Target)
                {                    
                    RemoveBuildingFromCityBuilder(building );
                    return true;
                }
            }

            building = null;
            return false;
        }
        /// <summary>
        /// Returns false and a null building when the id is unknown.
        /// </summary>
        public bool RemoveBuilding(string id, out Building building)
        {
            if (Buildings.TryGetValue(id, out building))
            {
                RemoveBuildingFromCityBuilder(building );
            }

            return (null != building);
        }
        /// <summary>
        /// Removes the entry by GameItem.Id and clears its cells in the matrix. The GameObject
        /// itself is left untouched.
        /// </summary>
        private void RemoveBuildingFromCityBuilder(Building building )
        {
            var matrix = _regions[building.GameItem.RelatedRegionList[0]].RegionMatrix;
            Buildings.Remove(building.GameItem.Id);
            matrix.MarkMatrix( building, false );
        }
    }
}
