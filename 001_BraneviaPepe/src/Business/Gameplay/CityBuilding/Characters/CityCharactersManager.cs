/*
 * Spawns the player's unlocked characters into each city region as it loads, and keeps them in
 * step with later unlocks, evolutions, selections and taps. Each spawn shows a small loading
 * placeholder on the navmesh, records the character as pending, and asks CityFacade to build the
 * real prefab. When the facade calls back, the placeholder is destroyed and its position handed to
 * the configured character, and the entry moves to the spawned list. Only spawned characters can
 * be selected or freed to move. Listeners are registered in Start and removed in OnDestroy, so
 * messages raised before Start are not handled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.AI;
using Frictionless;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Characters
{
    /// <summary>
    /// Configures and manages lifecycle and actions of elements on
    /// <see cref="CityManager"/> space involving gameplay characters.
    /// 
    /// Tapping handler is implemented on this class since the required
    /// target is to handle any outside raycast data.
    /// 
    /// NOTE: Before any major attempt of modifications on this class
    /// take care of all conditions applied to tapping and navigation,
    /// specially since navigation system is different and not well
    /// supported all over project. It is a conjunction of navigation
    /// similar to runner and navigation mesh.
    /// </summary>
    [RequireComponent(typeof(CityManager))]
    public class CityCharactersManager : MonoBehaviour
    {
        #region >--------------------------------------------- INSPECTOR PROPERTIES
        /// <summary>
        /// Parent for both loading placeholders and finished characters.
        /// </summary>
        [SerializeField] [UsedImplicitly] private Transform _spawnedCharacterRoot;
        /// <summary>
        /// Uniform local scale applied to every loaded character, so the default 2 doubles the
        /// prefab size on all three axes.
        /// </summary>
        [SerializeField] [UsedImplicitly] private float _characterScale = 2.00f;
        /// <summary>
        /// Edge length of the cubic trigger collider placed on each character; the Y offset below
        /// raises its centre above the pivot.
        /// </summary>
        [SerializeField] [UsedImplicitly] private float _colliderScale = 1.50f;
        [SerializeField] [UsedImplicitly] private float _colliderOffsetY = 0.7f;
        [SerializeField] [UsedImplicitly] private float _baseOffset = 0.2f;
        /// <summary>
        /// Per-character positions used instead of navmesh spawning while the on-rails tutorial is
        /// not completed.
        /// </summary>
        [SerializeField] [UsedImplicitly] private TutorialSpawnPoint[] _tutorialSpawnPoints;
        #endregion

        /// <summary>
        /// Created on first use through _navMeshPath and then reused by every path query rather
        /// than allocated each time.
        /// </summary>
        private NavMeshPath _cachedPath = null;
        private NavMeshPath _navMeshPath => _cachedPath ?? (_cachedPath = new NavMeshPath());

        private CityManager _cityManager;
        private CharacterFacade _charFacade;
        private TutorialFacade _tutorialFacade;
        /// <summary>
        /// Single-bit mask for the "Tutorial Highlight" layer, so tutorial taps hit only
        /// highlighted objects.
        /// </summary>
        private int _tutorialLayerMask;
        /// <summary>
        /// Mask for normal taps: every layer except Unity's built-in Ignore Raycast layer (2) and
        /// the tutorial highlight layer.
        /// </summary>
        private int _currentTapLayerMask;

        /// <summary>
        /// Prefab copied for each loading placeholder.
        /// </summary>
        private GameObject _loadingObject;
        /// <summary>
        /// Characters whose prefab build was requested but whose callback has not arrived;
        /// OnCharacterLoaded matches against it by ItemId.
        /// </summary>
        private readonly List<CityCharacter> _tryingToLoadList = new List<CityCharacter>();
        /// <summary>
        /// Characters whose prefab is in place; selection, evolution and view-state handling work
        /// only on this list.
        /// </summary>
        private readonly List<CityCharacter> _spawnedCharacterList = new List<CityCharacter>();

        #region >--------------------------------------------- LIFECYCLE/STAGES METHODS

        /// <summary>
        /// Locates <see cref="CityManager"/> assigned to current context, also
        /// it is applied initialization of broadcast listeners that must handle
        /// all secondary Gameplay tasks over existent city platform.
        /// </summary>
        [UsedImplicitly]
        private void Start()
        {
            // RequireComponent guarantees a CityManager sits on the same object, so region lookups
            // below depend on this reference.
            _cityManager = GetComponent<CityManager>();

            _charFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            _loadingObject = LoadingGhosts.Instance.LoadingCharacterSmall;
            _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();

            _tutorialLayerMask = (1 << LayerMask.NameToLayer("Tutorial Highlight"));
            // For example, if the tutorial layer were 8, the mask clears bits 2 and 8 and keeps
            // every other layer.
            _currentTapLayerMask = ~(1 << 2) & ~_tutorialLayerMask;

            MessageRouter.AddListener<RegionLoadedMessage>(OnRegionLoaded);
            MessageRouter.AddListener<EventTapping>(HandleEventTapping);
            MessageRouter.AddListener<CityBuilderCharacterSelectedMessage>(OnCharacterSelected);
            MessageRouter.AddListener<NewCharacterUnlockedMessage>(HandleCharacterUnlocked);
            MessageRouter.AddListener<OnBeginCharacterEvolutionMessage>(HandleCharacterEvolution);
            UIManager.Instance.OnAfterViewStateChange += HandleOnAfterViewStateChange;
        }

        #endregion

        #region >--------------------------------------------- CHARACTERS SPAWN

        private void OnRegionLoaded(RegionLoadedMessage message)
        {
            StartCoroutine(SpawnCharacters(message.RegionManager.RegionId));
        }

        private IEnumerator SpawnCharacters(string regionId)
        {
            // Defers the work by at least one frame, then also waits until the asset facade
            // reports initialization before requesting any builds.
            yield return null;

            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            while (!assetFacade.IsInitialized)
            {
                yield return null;
            }

            var characters = ServiceFactory.Instance.Resolve<CollectionFacade>().GetCollectionList(regionId);
            // A null collection for the region spawns nothing; locked characters are skipped.
            if (characters != null)
            {
                for (var i = 0; i < characters.Count; i++)
                {
                    var character = characters[i];
                    if (character.Unlocked)
                    {
                        SpawnCharacter(character.PlayerItem, character.GameItem.RetrieveSkinIndex(character.PlayerItem.EvolutionLevel));
                        // Spreads spawn requests over frames, one unlocked character per frame.
                        yield return null;
                    }
                }
            }
        }

        #endregion

        #region >--------------------------------------------- SLEEP CYCLE

        /// <summary>
        /// Unregister all listeners initialized on context.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<RegionLoadedMessage>(OnRegionLoaded);
            MessageRouter.RemoveListener<EventTapping>(HandleEventTapping);
            MessageRouter.RemoveListener<CityBuilderCharacterSelectedMessage>(OnCharacterSelected);
            MessageRouter.RemoveListener<NewCharacterUnlockedMessage>(HandleCharacterUnlocked);
            MessageRouter.RemoveListener<OnBeginCharacterEvolutionMessage>(HandleCharacterEvolution);
            UIManager.Instance.OnAfterViewStateChange -= HandleOnAfterViewStateChange;
        }

        #endregion

        #region >--------------------------------------------- TAPPING

        private void HandleEventTapping(EventTapping tapping)
        {
            var tapped = GetTappedCharacter(tapping.ScreenCoord);
            // Because of the short-circuit, SpamBlocker is consulted only when a character was
            // actually hit.
            if (tapped != null && SpamBlocker.IsSpamFree())
            {
                tapped.SelectCharacter();
            }
        }

        private void OnCharacterSelected(CityBuilderCharacterSelectedMessage evt)
        {
            // A character still loading is not in the spawned list, so selecting it does nothing.
            var character = _spawnedCharacterList.Find(t => t.PlayerItem.ItemId == evt.ItemId);
            if (character == null)
                return;
            var control = character.GameObject.GetComponent<CityCharacterControl>();
            if (control != null)
            {
                control.SelectCharacter();
            }
        }

        #endregion

        #region >--------------------------------------------- HANDLE SPAWN

        /// <summary>
        /// Respawns a character only when evolving changes its skin; if both levels map to the same
        /// skin index, the existing object stays. On a change, the city entity is destroyed, the
        /// spawned entry dropped, and a fresh build requested with the future skin.
        /// </summary>
        private void HandleCharacterEvolution(OnBeginCharacterEvolutionMessage msg)
        {
            var gameItem = msg.Character.GameItem;
            var currentLevelIndex = msg.Character.PlayerItem.EvolutionLevel;
            var futureSkinIndex = gameItem.RetrieveSkinIndex(msg.TargetLevel);
            var currentSkinIndex = gameItem.RetrieveSkinIndex(currentLevelIndex);
            if (currentSkinIndex != futureSkinIndex)
            {
                ServiceFactory.Instance.Resolve<CityFacade>().DestroyCityEntity(gameItem.Id);
                _spawnedCharacterList.RemoveAll(t => t.PlayerItem.ItemId == msg.Character.PlayerItem.ItemId);
                SpawnCharacter(msg.Character.PlayerItem, futureSkinIndex);
            }
        }

        private void HandleCharacterUnlocked(NewCharacterUnlockedMessage newCharacter)
        {
            // Newly unlocked characters use the default skin index 0.
            SpawnCharacter(newCharacter.NewItem as PlayerItem);
        }

        /// <summary>
        /// On entering the "CITY_BUILDER" view state, every spawned character is allowed to move
        /// again; characters still loading are not touched because they are not in the list yet.
        /// </summary>
        private void HandleOnAfterViewStateChange(string old, string current, int layer, object context)
        {
            if (current != "CITY_BUILDER")
            {
                return;
            }

            for (int i = 0; i < _spawnedCharacterList.Count; i++)
            {
                _spawnedCharacterList[i].Control.FreeToMove = true;
            }
        }
        
        #endregion
        
        #region >--------------------------------------------- HELPER METHODS
        
        /// <summary>
        /// Raycasts only registered layered objects for <see cref="TouchCamera"/> instance
        /// and resend coordinates to cast on <see cref="TouchCamera"/>, for current <see cref="CityManager.Instance"/>.
        /// </summary>
        /// <returns>
        /// Locates first <see cref="CityCharacterControl"/> from current city intersection
        /// with touch/click provided unity coordinates.
        /// </returns>
        private CityCharacterControl GetTappedCharacter(Vector2 screenPosition)
        {
            // With no touch camera there is nothing to cast from, so no character is reported.
            if (TouchCamera.TouchCameraInst == null)
                return null;

            RaycastHit hit;
            Ray ray = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(screenPosition);
            // While a tutorial step is active or the on-rails tutorial is unfinished, only
            // tutorial-highlight colliders count; otherwise the normal mask applies. Rays reach
            // 500 units, and a hit without a CityCharacterControl yields null.
            return Physics.Raycast(ray, out hit, 500,
                   TutorialManagerV2.Instance.StepActive || !_tutorialFacade.OnRailsTutorialCompleted ? _tutorialLayerMask : _currentTapLayerMask) ?
                   hit.collider.GetComponent<CityCharacterControl>() : null;
        }

        /// <summary>
        /// Chooses a random spawn point in the character's region and registers the pending entry
        /// with its placeholder before requesting the build. That way the OnCharacterLoaded
        /// callback can always find it by ItemId.
        /// </summary>
        private void SpawnCharacter(PlayerItem playerCharacter, int skin = 0)
        {
            var dataInfo = _charFacade.GetCharacterByGameItemId(playerCharacter.ItemId);
            var spawnPoint = GetRandomizedSpawnPoint(dataInfo.RegionData.Id);

            _tryingToLoadList.Add(new CityCharacter
            {
                PlayerItem = playerCharacter,
                LoadingObject = InstantiateLoadingObject(dataInfo.RegionData.Id, spawnPoint),
                SpawnPoint = spawnPoint
            });

            ServiceFactory.Instance.Resolve<CityFacade>().BuildCharacter(dataInfo.GameItem, skin , OnCharacterLoaded);
        }

        private GameObject InstantiateLoadingObject(string regionId, Transform spawnPoint)
        {
            var loadingObject = Instantiate(_loadingObject);
            loadingObject.transform.SetParent(_spawnedCharacterRoot);

            var control = loadingObject.AddComponent<CityCharacterControl>();
            // The placeholder carries a CityCharacterControl but leaves it disabled.
            control.enabled = false;

            var agent = loadingObject.GetComponent<NavMeshAgent>();
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            // Warp places the agent directly at the position instead of pathing to it.
            agent.Warp(GetPositionOnNavmesh(regionId, spawnPoint));
            agent.baseOffset = _baseOffset;

            return loadingObject;
        }

        private void RemoveLoadingObject(GameObject loadingObject)
        {
            Destroy(loadingObject);
        }

        /// <summary>
        /// Completes a pending spawn: finds the pending entry, takes its position, configures the
        /// prefab and warps its agent, then moves the entry into the spawned list. Unknown item ids
        /// are logged and ignored.
        /// </summary>
        private void OnCharacterLoaded(string itemId, GameObject characterGameObject)
        {
            var loadedCharacter = _tryingToLoadList.Find(character => character.PlayerItem.ItemId == itemId);
            if (loadedCharacter == null)
            {
                Debug.LogWarning("[CityCharacterManager::OnCharacterLoaded] Error loading character prefab: ItemId = " + itemId);
                return;
            }

            var charInfo = _charFacade.GetCharacterByGameItemId(itemId);

            Vector3 position;
            // Unity's null check also treats an already destroyed placeholder as missing, in which
            // case a new navmesh position is computed.
            if (loadedCharacter.LoadingObject != null)
            {
                position = loadedCharacter.LoadingObject.transform.position;
                RemoveLoadingObject(loadedCharacter.LoadingObject);
            }
            else
            {
                position = GetPositionOnNavmesh(charInfo.RegionData.Id, loadedCharacter.SpawnPoint);
            }

            loadedCharacter.GameObject = characterGameObject;
            // Characters go on the "Character" layer, which the normal tap mask includes.
            loadedCharacter.GameObject.layer = LayerMask.NameToLayer("Character");
            loadedCharacter.GameObject.transform.SetParent(_spawnedCharacterRoot, false);
            loadedCharacter.GameObject.transform.localScale = new Vector3(_characterScale, _characterScale, _characterScale);
            // Random yaw between 170 and 220 degrees.
            loadedCharacter.GameObject.transform.localRotation = Quaternion.Euler(0, Random.Range(170f, 220f), 0);
            loadedCharacter.Control = loadedCharacter.GameObject.GetComponent<CityCharacterControl>();
            loadedCharacter.Control.Initialize(loadedCharacter.PlayerItem);

            var boxCollider = loadedCharacter.GameObject.GetComponent<BoxCollider>();
            // The collider is a trigger on a kinematic body, so it can be hit by tap raycasts
            // without physics pushing the character; the agent controls placement.
            boxCollider.size = new Vector3(_colliderScale, _colliderScale, _colliderScale);
            boxCollider.center = new Vector3(0, _colliderOffsetY, 0);
            boxCollider.isTrigger = true;
            loadedCharacter.GameObject.GetComponent<Rigidbody>().isKinematic = true;

            var spawnPositionCharacter = position;
            // During the on-rails tutorial, the first entry whose Character text occurs in the
            // game item name wins; for example, "Fox" matches an item named "RedFox". Without a
            // match, a fresh navmesh position is used instead of the placeholder's.
            if (!_tutorialFacade.OnRailsTutorialCompleted)
            {
                var spawn = _tutorialSpawnPoints.FirstOrDefault(i => charInfo.GameItem.Name.Contains(i.Character));
                spawnPositionCharacter = spawn == null
                    ? GetPositionOnNavmesh(charInfo.RegionData.Id, loadedCharacter.SpawnPoint)
                    : spawn.SpawnPoint.position;
            }

            var agent = loadedCharacter.GameObject.GetComponent<NavMeshAgent>();
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            agent.Warp(spawnPositionCharacter);
            agent.baseOffset = _baseOffset;
            // After the warp, the transform height is set to 5 while keeping X and Z.
            loadedCharacter.GameObject.transform.position = new Vector3(loadedCharacter.GameObject.transform.position.x, 5,
                loadedCharacter.GameObject.transform.position.z);

            // Only from here can the character be selected, evolved or freed to move.
            _spawnedCharacterList.Add(loadedCharacter);
            _tryingToLoadList.Remove(loadedCharacter);
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its upper bound, so with three non-default
        /// points the index is 0, 1 or 2; the "default" point is never chosen here.
        /// </summary>
        private Transform GetRandomizedSpawnPoint(string regionId)
        {
            Transform defaultSpawnPoint;
            var spawnPoint = GetRegionSpawnPoints(regionId, out defaultSpawnPoint);

            var randomizedSpawnPoint = Random.Range(0, spawnPoint.Count);
            return spawnPoint[randomizedSpawnPoint];
        }

        /// <summary>
        /// Returns a reachable spot near the given spawn point, falling back to the region's
        /// "default" point, or Vector3.zero if there is none. Up to the region's SpawnRetries
        /// random points within SpawnPointRadius are tried, and the first one with a computed path
        /// is used. The region's point list is only checked for emptiness.
        /// </summary>
        private Vector3 GetPositionOnNavmesh(string regionId, Transform spawnPoint)
        {
            Transform defaultSpawnPoint;

            var spawnPoints = GetRegionSpawnPoints(regionId, out defaultSpawnPoint);

            Vector3 finalPosition;
            if (defaultSpawnPoint == null)
            {
                Debug.LogWarningFormat("CityCharactersManager::GetPositionOnNavmesh(regionId={0}) >>> Default spawn point not defined for region.", regionId);
                finalPosition = Vector3.zero;
            }
            else
            {
                finalPosition = defaultSpawnPoint.position;
            }


            if (spawnPoints.Count <= 0)
            {
                Debug.LogErrorFormat("CityCharactersManager::GetPositionOnNavmesh(regionId={0}) >>> No spawn point defined for region.", regionId);
                return finalPosition;
            }

            var retries = 0;
            var range = 0f;

            var regionManager = _cityManager.GetRegion(regionId);
            // Without a region manager, retries stays 0 and the fallback position is returned.
            if (regionManager != null)
            {
                retries = regionManager.SpawnRetries;
                range = regionManager.SpawnPointRadius;
            }

            var randomizedPosition = spawnPoint.position;

            while (retries > 0)
            {
                var randomPoint = GetRandomPointInRange(randomizedPosition, range);
                // Area mask -1 allows every navmesh area.
                if (NavMesh.CalculatePath(randomizedPosition, randomPoint, -1, _navMeshPath))
                {
                    // The last path corner is where the path from the spawn point ends. Setting
                    // retries to 0 makes the decrement below push it to -1 and end the loop after
                    // the first success.
                    finalPosition = _navMeshPath.corners[_cachedPath.corners.Length - 1];
                    retries = 0;
                }
                retries--;
            }

            return finalPosition;
        }

        /// <summary>
        /// Offsets the position inside a flat disc on the XZ plane with Y unchanged; with range 2
        /// and unit-circle sample (0.5, -0.25) the result moves by (1, 0, -0.5).
        /// </summary>
        private static Vector3 GetRandomPointInRange(Vector3 position, float range)
        {
            var randomSpawnCircle = Random.insideUnitCircle * range;

            return position + new Vector3(randomSpawnCircle.x, 0, randomSpawnCircle.y);
        }

        /// <summary>
        /// Splits the region's SpawnPointRoot children: a child named "default" (any letter case)
        /// becomes the default point, and the others are returned in child order. If several are
        /// named default, the last one wins.
        /// </summary>
        private List<Transform> GetRegionSpawnPoints(string regionId, out Transform defaultSpawnPoint)
        {
            var listTransform = new List<Transform>();
            defaultSpawnPoint = null;

            var region = _cityManager.GetRegion(regionId);
            var spawnPoints = region.SpawnPointRoot;

            for (int i = 0; i < spawnPoints.childCount; i++)
            {
                var point = spawnPoints.GetChild(i);
                if (point.name.ToLower().Equals("default"))
                {
                    defaultSpawnPoint = point;
                }
                else
                {
                    listTransform.Add(point);
                }
            }

            return listTransform;
        }
        #endregion
    }

    /// <summary>
    /// Inspector pairing of a text fragment matched against a character's game item name with the
    /// position used for it during the on-rails tutorial.
    /// </summary>
    [System.Serializable]
    public class TutorialSpawnPoint
    {
        public string Character;
        public Transform SpawnPoint;
    }
}
