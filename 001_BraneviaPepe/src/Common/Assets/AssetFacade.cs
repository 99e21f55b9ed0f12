/*
 * Gives the game one place to look up and load item icons, region colors, character and building
 * prefabs, animator overrides and asset-bundle paths. Construction starts an asynchronous load of
 * the game item setup asset, and its callback fills an in-memory icon cache keyed by item id. Icon
 * lookups use that cache first and otherwise build a Unity asset path, usually by resolving the
 * item's asset map through the game item catalogue. Other loads build a path from fixed folder
 * prefixes and the character family, which is found in the loader's bundle tree. The load goes
 * through the shared asset loader, which hands back an asset handle and later calls the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Branevia.DataStructures;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.AssetFileSystem.Loaders;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;
using Branevia.Pepe.Common.CharacterPostprocessor.Components;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Frictionless;
using UnityEngine;
using Cymetec;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Common.Assets {
    /// <summary>
    /// Holds only the icon cache, region colors and default icon loader itself; item data,
    /// inventory and loading come from services resolved on each call.
    /// </summary>
    public class AssetFacade {
        /// <summary>
        /// Chooses between an item's full-size and small sprite; LoadIcon honours it only when both
        /// sprites exist.
        /// </summary>
        public enum EIconType {
            Regular,
            Small
        }

        /// <summary>
        /// Set once the setup asset arrives; stays null until then.
        /// </summary>
        private      GameItemSetup                              _gameItemSetup;
        /// <summary>
        /// Stays false until ProcessGameItemSetup has filled the caches, so callers can poll
        /// IsInitialized before relying on cached icons.
        /// </summary>
        private      bool                                       _iconsLoaded;
        /// <summary>
        /// Maps item id to its preloaded sprites and mesh materials; ids missing here make LoadIcon
        /// fall back to a path-based load.
        /// </summary>
        private readonly Dictionary<string, ItemIcons>          _icons       = new Dictionary<string, ItemIcons>();
        /// <summary>
        /// Filled only from regions in the setup asset and read by GetRegionColor.
        /// </summary>
        private      Dictionary<string, Color>                  _regionColor = new Dictionary<string, Color>();
        /// <summary>
        /// Used by LoadIcon whenever the caller passes no loader of its own.
        /// </summary>
        private      IIconLoader                                _defaultIconLoader;

        /// <summary>
        /// Cache entry per item; for currencies, tokens and potions only the two sprites are set
        /// and the three mesh material fields stay at their defaults.
        /// </summary>
        public struct ItemIcons {
            public Sprite             Regular;
            public Sprite             Small;
            public MeshMaterialInfo   IconMeshMaterialInfo;
            public MeshMaterialInfo   TazoMeshMaterialInfo;
            public MeshMaterialInfo   BaseMeshMaterialInfo;
        }

        /// <summary>
        /// The cache is empty until the asynchronous setup load completes, so icon requests made
        /// right after construction take the path-based branch of LoadIcon.
        /// </summary>
        public AssetFacade() {
            _defaultIconLoader = new IconLoader();
            // ProcessGameItemSetup runs as the completion callback of this load.
            AssetBundleResources.LoadAsync<GameItemSetup>("data/GameItemSetupScriptableObject", ProcessGameItemSetup);
        }

        public bool IsInitialized {
            get { return _iconsLoaded; }
        }

        /// <summary>
        /// Uses Dictionary.Add, so an id already in the cache throws; entries added before the
        /// setup asset arrives are wiped when ProcessGameItemSetup clears the cache.
        /// </summary>
        public void AddIconToCache(string id, ItemIcons icons) {
            _icons.Add(id, icons);
        }

        /// <summary>
        /// Adds one cache entry per currency, token, potion and region, in that order, then marks
        /// the facade initialized.
        /// </summary>
        void ProcessGameItemSetup(GameItemSetup setup) {
            _gameItemSetup = setup;

            // Clearing first lets a repeated setup load rebuild the icon cache instead of failing
            // on ids that are already there.
            _icons.Clear();

            // Every add goes through Dictionary.Add, so an id shared between any two entries, even
            // across categories, throws and leaves _iconsLoaded false.
            foreach (var currency in _gameItemSetup.currencies) {
                _icons.Add(currency.Id, new ItemIcons { Regular = currency.Icon, Small = currency.SmallIcon });
            }

            foreach (var token in _gameItemSetup.tokens) {
                _icons.Add(token.Id, new ItemIcons { Regular = token.Icon, Small = token.SmallIcon });
            }

            foreach (var potion in _gameItemSetup.potions) {
                _icons.Add(potion.Id, new ItemIcons { Regular = potion.Icon, Small = potion.SmallIcon });
            }

            // Regions are the only entries that also carry mesh material infos, which the three
            // Get…MeshMaterialInfoById methods read back.
            foreach (var region in _gameItemSetup.regions) {
                _icons.Add(region.Id, new ItemIcons {
                    Regular = region.Icon,
                    Small = region.SmallIcon,
                    IconMeshMaterialInfo = region.IconMeshMaterialInfo,
                    TazoMeshMaterialInfo = region.TazoMeshMaterialInfo,
                    BaseMeshMaterialInfo = region.BaseMeshMaterialInfo
                });
                // Region colors are not cleared with the icons, so the same region id arriving in
                // a second setup load would make this Add throw.
                _regionColor.Add(region.Id, region.RegionColor);
            }

            // Set last, so IsInitialized turns true only after every category was cached without
            // an exception.
            _iconsLoaded = true;
        }

        // Ribbons
        
        public void GetRibbonMaterial(string regionName, System.Action<IAssetHandle> callback) {
            // Lowercasing makes the name match the asset file, e.g. "Forest" loads
            // ".../ribbon_material_forest.asset".
            regionName = regionName.ToLower();

            var assetname = "Assets/ui/materials/gamemodes/ribbons/ribbon_material_" + regionName + ".asset";

            AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetname, callback);
        }
        
        /// <summary>
        /// Gets the color for a given region
        /// </summary>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public Color GetRegionColor(string regionId){
            // A missing region id logs a warning and yields magenta, a visibly wrong color,
            // instead of throwing.
            Color color;
            if (!_regionColor.TryGetValue(regionId, out color)){
                Debug.LogWarning("CAN'T GET REGION COLOR");
                return Color.magenta;
            }
            return color;
        }

        /// <summary>
        /// Loads an Icon Sprite from a GIModel.
        /// </summary>
        /// <param name="gameItem">The GameItem to retrieve the Icon for</param>
        /// <param name="callback">Callback for when the asset is loaded</param>
        /// <param name="type">Retrieves the normal icon or the small version</param>
        /// <param name="iconLoader">An object controlling how assets are loaded</param>
        /// <returns></returns>
        public IAssetHandle LoadIcon(GIBaseItem gameItem, Action<IAssetHandle> callback, EIconType type = EIconType.Regular, IIconLoader iconLoader = null) {
            // Callers can swap how a sprite becomes a handle; passing nothing uses the shared
            // IconLoader.
            if(iconLoader == null) {
                iconLoader = _defaultIconLoader;     
            }
            ItemIcons icons;
            // Cached items use their preloaded sprite; the lookup is by id, while the loader gets
            // the item name.
            if (_icons.TryGetValue(gameItem.Id, out icons))  {
                // Falls back to whichever sprite exists: Regular null gives Small, Small null
                // gives Regular, and only when both exist does type choose, so asking for Small on
                // an item with no small sprite still returns Regular.
                var localSprite = icons.Regular == null
                    ? icons.Small
                    : icons.Small == null
                        ? icons.Regular
                        : type == EIconType.Regular
                            ? icons.Regular
                            : icons.Small;

                return iconLoader.LoadIconFromIconsList(gameItem.Name, localSprite, callback);
            }

            string path = null;
            // Materials keep their regular icons under a fixed folder named after the item, e.g.
            // "Assets/UI/Icons/Materials/wood.png"; small icons and all other item types use the
            // asset map.
            if (gameItem is GIMaterial && type == EIconType.Regular) {
                path = "Assets/UI/Icons/Materials/" + gameItem.Name + ".png";
            }

            if (string.IsNullOrEmpty(path)) {
                // With the default empty folder, an icon with no usable mapping resolves to just
                // "<name>.png", and an item with no map at all yields its bare name.
                path = GetMappedAssetUnityPath(gameItem, EAssetType.Icon);
            }

            return iconLoader.LoadIconFromAssetPath(path, callback);
        }

        /// <summary>
        /// Prefers Regular, then Small; the type argument does not affect the choice. Unknown ids
        /// load a placeholder sprite from Resources rather than returning null.
        /// </summary>
        public Sprite GetGameItemSetupIconById(string itemId, EIconType type = EIconType.Regular) {
            Sprite result;
            ItemIcons icons;
            if (_icons.TryGetValue(itemId, out icons))  {
                result = icons.Regular != null ? icons.Regular : icons.Small;
            }
            else {
                result = Resources.Load<Sprite>("Icons/Characters/under_dev");
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null or empty id or an uncached id; only region entries set this
        /// field, so other cached ids give the field's default.
        /// </summary>
        public MeshMaterialInfo GetIconMeshMaterialInfoById(string itemId) {
            if (string.IsNullOrEmpty(itemId)) return null;
            if (_icons.TryGetValue(itemId, out var icons)) {
                return icons.IconMeshMaterialInfo;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Same lookup rules as GetIconMeshMaterialInfoById, reading the tazo material of region
        /// entries.
        /// </summary>
        public MeshMaterialInfo GetTazoMeshMaterialInfoById(string itemId) {
            if (string.IsNullOrEmpty(itemId)) return null;
            if (_icons.TryGetValue(itemId, out var icons)) {
                return icons.TazoMeshMaterialInfo;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Same lookup rules as GetIconMeshMaterialInfoById, reading the base material of region
        /// entries.
        /// </summary>
        public MeshMaterialInfo GetBaseMeshMaterialInfoById(string itemId) {
            if (string.IsNullOrEmpty(itemId)) return null;
            if (_icons.TryGetValue(itemId, out var icons)) {
                return icons.BaseMeshMaterialInfo;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Resolves the path through GetMappedAssetUnityPath with an empty folder, then starts an
        /// async load; no load is started when no path comes back.
        /// </summary>
        public IAssetHandle GetAssetFromAssetMapByType(string name, Dictionary<EAssetType, string> assetsMap, Action<IAssetHandle> callback, EAssetType type) {
            var unityPath = GetMappedAssetUnityPath(name, assetsMap, type);

            // For Icon requests the resolver always returns at least "<name>.png", so this branch
            // is reached mainly for other asset types without a usable mapping.
            if (string.IsNullOrEmpty(unityPath)) {
                Debug.LogWarning("No UnityPath found for asset = " + name);
                return null;
            }
            else {
                return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(unityPath, callback);
            }
        }

        /// <summary>
        /// Checks the handle's asset first so an empty handle gives null instead of reaching
        /// CreateSprite.
        /// </summary>
        public Sprite GetSpriteFromAssetHandle(IAssetHandle assetHandle) {
            return assetHandle.Asset == null ? null : CreateSprite(assetHandle);
        }

        // New asset related

        public void RegisterInstance(IAssetHandle assetHandle, UnityEngine.Object instance) {
            // Ties a created instance to its handle in the shared loader, so FreeInstance can
            // later release it through the same loader.
            AssetBundleLoadFacade.AssetLoader.RegisterInstance(assetHandle, instance);
        }

        public void FreeInstance(UnityEngine.Object instance) {
            AssetBundleLoadFacade.AssetLoader.FreeInstance(instance);
        }

        /// <summary>
        /// Null characters give a null path instead of throwing; otherwise the path is built from
        /// the name only.
        /// </summary>
        public string GetCharacterIconPath(GICharacter character) {
            return character == null ? null : "Assets/UI/Icons/Characters/" + character.Name + ".png";
        }

        /// <summary>
        /// Uses the skill's Icon name, so skill must not be null.
        /// </summary>
        public string GetSkillIconPath(ISkill skill) {
            return GetSkillIconPath(skill.Icon);
        }

        public string GetSkillIconPath(string iconName) {
            // Names starting with "skill_icon" are stored as TIFF, e.g. "skill_icon_fire" gives
            // "Assets/UI/Icons/Skills/skill_icon_fire.tif", while "heal" gives ".../heal.png".
            var image = iconName.StartsWith("skill_icon") ? ".tif" : ".png";
            return "Assets/UI/Icons/Skills/" + iconName + image;
        }

        public string GetIconPath(GIBaseItem material) {
            return GetIconPath(material.Name);
        }

        public string GetIconPath(string iconName) {
            return "Assets/UI/Icons/Materials/" + iconName + ".png";
        }

        public string GetXpIconPath() {
            return "Assets/UI/Icons/Materials/" + "xp" + ".png";
        }

        /// <summary>
        /// Invokes callback twice on success: first at once with a placeholder ghost instance, then
        /// again with the real building once its prefab loads.
        /// </summary>
        public IAssetHandle GetBuildingPrefab(string buildId, Action<BuildingAssetInstance> callback) {
            var facade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var buildingGameItem = facade.GetGameItemById(buildId) as GIBuilding;
            // An unknown id or a non-building item reports null to the callback and starts no
            // load.
            if (buildingGameItem == null) {
                Debug.LogError("buildingGameItem not found for buildId = " + buildId);
                callback(null);
                return null;
            }

            // The prefab folder is taken from the building's first related region, so the list
            // must hold at least one entry.
            var regionGameItem = facade.GetGameItemById(buildingGameItem.RelatedRegionList[0]);

            string regionFolderName = regionGameItem.Name;

            var loadingBuildingPrefab = LoadingGhosts.Instance.LoadingBuildingSmall;
            // The placeholder lets callers show something while the real prefab streams in;
            // replacing or destroying it on the second callback is left to the caller.
            callback(new BuildingAssetInstance {
                Building = UnityEngine.Object.Instantiate(loadingBuildingPrefab),
                GameItem = buildingGameItem
            });

            // Path example: region "Forest" and building "mill" load
            // "Assets/buildings/forest/prefabs/mill_1.prefab".
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync("Assets/buildings/" + regionFolderName.ToLower() + "/prefabs/" + buildingGameItem.Name + "_1.prefab", asset => {
                callback(new BuildingAssetInstance {
                    Building = UnityEngine.Object.Instantiate((GameObject) asset.Asset),
                    GameItem = buildingGameItem
                });
            });
        }

        public string GetStoreIconPath(PlayerItemStore store) {
            return GetStoreIconPath(store.Name);
        }

        public string GetStoreIconPath(string iconName) {
            return "Assets/UI/Textures/Shop/" + iconName + ".png";
        }

        /// <summary>
        /// Joins folder, name and ".png" with no separator, so a non-empty folder must end with a
        /// slash.
        /// </summary>
        private string GetIconPath(string path, string iconName) {
            return path + iconName + ".png";
        }

        /// <summary>
        /// The overloads on PlayerItemStore, GIBaseItem and IAssetMapHolder all pass a name and
        /// asset map to the string overload below.
        /// </summary>
        public string GetMappedAssetUnityPath(PlayerItemStore playerItem, EAssetType assetType, string folderPath = "") {
            return GetMappedAssetUnityPath(playerItem.Name, playerItem.AssetsMap, assetType, folderPath);
        }

        public string GetMappedAssetUnityPath(GIBaseItem gameItem, EAssetType assetType, string folderPath = "") {
            return GetMappedAssetUnityPath(gameItem.Name, gameItem.AssetsMap, assetType, folderPath);
        }

        public string GetMappedAssetUnityPath(IAssetMapHolder assetMapHolder, EAssetType assetType, string folderPath = "") {
            return GetMappedAssetUnityPath(assetMapHolder.ItemName, assetMapHolder.AssetsMap, assetType, folderPath);
        }

        public string GetGachaIconPathByTag(string gachaTag) {
            return "Assets/UI/Icons/Find_Resources/" + gachaTag + ".png";
        }
        
        /// <summary>
        /// Tries, in order: the map entry's mapped asset UnityPath, then for Icon type a
        /// "&lt;folder&gt;&lt;name&gt;.png" path; non-Icon types without a mapped UnityPath give
        /// null.
        /// </summary>
        public string GetMappedAssetUnityPath(string itemName, Dictionary<EAssetType, string> assetsMap, EAssetType assetType, string folderPath = "") {
            string assetname = itemName;

            // Assets can be mapped
            if (assetsMap == null) {
                // Without a map the item name itself is returned, not a path, for every asset
                // type.
                Debug.LogWarning("AssetMap == null for " + assetname + " and type " + assetType);
                return assetname;
            }
            // Player item asset.
            string assetId;
            // No entry for the type skips the lookup and goes straight to the Icon fallback with
            // the item name.
            if (assetsMap.TryGetValue(assetType, out assetId)) {
                // The map stores an asset id, which is resolved to an asset model in the game item
                // catalogue.
                var asset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;

                if (asset != null) {
                    if (!string.IsNullOrEmpty(asset.UnityPath)) {
                        return asset.UnityPath;
                    }
                    else {
                        Debug.LogWarning("Mapped Asset's UnityPath empty for " + assetname + " from Mapped Asset for type " + assetType);
                        // The fallback icon path then uses the mapped asset's name instead of the
                        // item name, e.g. folder "" and asset "coin_big" give "coin_big.png".
                        assetname = asset.Name;
                    }
                }
                else {
                    // export all assets info from GameItemFacade
                    var sb = new StringBuilder();
                    var log = "Mapped Asset not found for " + assetname + " from Mapped Asset for type " + assetType;
                    sb.AppendLine(log);
                    
                    // Lists every known asset as "id - name - UnityPath" in an error-reporting
                    // breadcrumb so an unresolved id can be checked against the full catalogue.
                    var assetsList = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType(GameItemType.Asset);
                    foreach (var model in assetsList) {
                        var asset2 = (GIAsset)model;
                        sb.AppendLine(asset2.Id + " - " + asset2.Name + " - " + asset2.UnityPath);
                    }

                    CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(sb.ToString());

                    Debug.LogWarning(log);
                }
            }


            // Icon requests always end with a path here, even when nothing was mapped.
            if (assetType == EAssetType.Icon) {
                return GetIconPath(folderPath, assetname);
            }
            return null;
        }

        /**
         * Live Ops
         * */
        public string GetMerchandisingAsset(Merchandising merchandising, EAssetType assetType) {
            // Resolves like GetMappedAssetUnityPath but returns string.Empty for every failure,
            // including a missing id, with no icon fallback.
            string assetId = merchandising.GetAssetId(assetType);
            if (!string.IsNullOrEmpty(assetId)) {
                var asset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;
                if (asset != null) {
                    if (!string.IsNullOrEmpty(asset.UnityPath)) {
                        return asset.UnityPath;
                    }
                    else {
                        Debug.LogWarning("Mapped Asset's UnityPath empty for type " + assetType);
                    }
                }
                else {
                    // export all assets info from GameItemFacade
                    var sb = new StringBuilder();
                    var log = "Mapped Asset not found from Mapped Asset for type " + assetType;
                    sb.AppendLine(log);
                    
                    var assetsList = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType(GameItemType.Asset);
                    foreach (var model in assetsList) {
                        var asset2 = (GIAsset)model;
                        sb.AppendLine(asset2.Id + " - " + asset2.Name + " - " + asset2.UnityPath);
                    }
                    
                    CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(sb.ToString());
                    
                    Debug.LogWarning(log);
                }
            }

            // Callers test for an empty string, not null.
            return string.Empty;
        }

        public GameObject GetCratePrefab(GICrate crate) {
            // Loaded at once, not async, so the caller can instantiate it right away; no Model asset gives null.
            var unityPath = GetMappedAssetUnityPath(crate.Name, crate.AssetsMap, EAssetType.Model);
            return string.IsNullOrEmpty(unityPath) ? null : AssetBundleLoadFacade.AssetLoader.LoadAsset(unityPath, null).Asset as GameObject;
        }

        public string GetBuildingIconPath(string buildingName) {
            return $"{"Assets/UI/Icons/Buildings/"}{buildingName}.png";
        }


        /// <summary>
        /// Skin 0 asks the overload below to pick the skin from the player's evolution level.
        /// </summary>
        public IAssetHandle GetCharacterPrefab(string characterId, Action<IAssetHandle> callback) {
            return GetCharacterPrefab(characterId, 0, callback);
        }

        /// <summary>
        /// Throws ArgumentException for an unknown id or a non-character item, unlike most lookups
        /// here, which log and return null.
        /// </summary>
        public IAssetHandle GetCharacterPrefab(string characterId, int skin, Action<IAssetHandle> callback) {
            var characterGameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId) as GICharacter;
            if (characterGameItem == null) {
                throw new ArgumentException("No characterGameItem was found for " + characterId);
            }

            // A non-zero skin is used as given; only 0 is resolved here.
            if (skin == 0) {
                var playerItem = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(characterId) as PlayerItemCharacter;
                // Uses the evolution skin only when the character has more than one skin and the
                // player owns it; otherwise skin 1.
                skin = characterGameItem.EvolutionSkinsMap != null && characterGameItem.EvolutionSkinsMap.Count > 1 && playerItem != null
                    ? characterGameItem.RetrieveSkinIndex(playerItem.EvolutionLevel)
                    : 1;
            }

            var bundleName = characterGameItem.Name;
            // Family comes from the bundle tree; if none is found it is null and appends as an
            // empty folder.
            var characterFamily = GetCharacterFamily(bundleName);
            var path = new StringBuilder(64);
            // Example: family "animals", name "cat", skin 2 gives
            // "Assets/characters/animals/cat/prefabs/cat_2.prefab".
            path.Append("Assets/characters/").Append(characterFamily).Append("/").Append(bundleName).Append("/prefabs/").Append(bundleName).Append("_").Append(skin.ToString()).Append(".prefab");
            var assetLoaded = path.ToString();
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetLoaded, callback);
        }

        /// <summary>
        /// Scans the family nodes under "characters" in the bundle tree and returns the local path
        /// of the first one with a child named characterName; null if none match.
        /// </summary>
        public string GetCharacterFamily(string characterName) {
            var bundleTree = AssetBundleLoadFacade.AssetLoader.BundleTree;
            // The pooled list is handed back when the using block ends, including on the early
            // return.
            using (PooledList<AssetBundleTreeNode> charactersNodes = PooledList<AssetBundleTreeNode>.Get()) {
                bundleTree.GetChildren("characters", charactersNodes);
                for (int i = 0; i < charactersNodes.Count; i++) {
                    // The child match is by dictionary key, so its case rules are those of the
                    // node's Children dictionary.
                    if (charactersNodes[i].Children.ContainsKey(characterName)) {
                        return charactersNodes[i].LocalPath;
                    }
                }
            }

            return null;
        }

        
        /// <summary>
        /// City builder overrides use culling so off-screen characters stop animating; the gacha
        /// and unlocking variants always animate.
        /// </summary>
        public IAssetHandle SetCityBuilderCharacterAnimatorOverride(Animator anim, string characterId, Action callback) {
            return SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/city_builder/", characterId, callback, 
                "animations/city_builder/", AnimatorCullingMode.CullCompletely);
        }
        
        public IAssetHandle SetGachaCharacterAnimatorOverride(Animator anim, string characterId, Action callback) {
            return SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/gacha/", characterId, callback, 
                "animations/gacha/", AnimatorCullingMode.AlwaysAnimate);
        }

        public IAssetHandle SetUnlockingCharacterAnimatorOverride(Animator anim, string characterId, Action callback) {
            return SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/unlocking/", characterId, callback,
                assetBundle: "animations/unlocking/", cullingMode: AnimatorCullingMode.AlwaysAnimate);
        }

        /// <summary>
        /// Picks a per-character override controller if a bundle leaf under assetBundle matches the
        /// character name, otherwise the family's shared one, then loads it and applies it to anim.
        /// </summary>
        IAssetHandle SetCharacterAnimatorOverride(Animator anim, string path, string characterId, Action callback, string assetBundle = "", 
            AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate) {
            var characterGameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId) as GICharacter;
            if (characterGameItem == null) {
                throw new ArgumentException("No characterGameItem was found for " + characterId);
            }

            string clipPath = null;
            // Leaves are compared case-insensitively, so a bundle "Cat" matches item name "cat"
            // and its own spelling is used in the path.
            using (PooledList<AssetBundleTreeNode> bundles = PooledList<AssetBundleTreeNode>.Get()) {
                AssetBundleLoadFacade.AssetLoader.BundleTree.GetLeaves(assetBundle, bundles);
                for (int i = 0; i < bundles.Count; i++) {
                    if (string.Equals(bundles[i].LocalPath, characterGameItem.Name, StringComparison.OrdinalIgnoreCase)) {
                        clipPath = bundles[i].LocalPath;
                        break;
                    }
                }
            }

            var bundleName = characterGameItem.Name;
            // With no character-specific bundle, e.g. family "animals" in gacha, the path becomes
            // ".../gacha/animals.overrideController" in bundle "animations/gacha/animals".
            if (string.IsNullOrEmpty(clipPath)) {
                clipPath = GetCharacterFamily(bundleName);
            }

            var path_override = path + clipPath + ".overrideController";
            // The bundle name is the prefix plus the chosen name, so each character or family
            // override sits in its own bundle.
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(path_override, (obj) => LoadAssetCallback(anim, obj, callback, cullingMode), assetBundle + clipPath);
        }

        /// <summary>
        /// Runs when the override loads; the Animator may have been destroyed by then, which
        /// Unity's null test catches.
        /// </summary>
        void LoadAssetCallback(Animator anim, IAssetHandle handle, System.Action callback, AnimatorCullingMode culling) {
            if (anim == null) {
                Debug.LogError("Animator is null when loading Animator Override on path: " + handle.AssetPath);
            } else {
                // A loaded asset of another type becomes a null controller through the as-cast.
                anim.runtimeAnimatorController = handle.Asset as RuntimeAnimatorController;
                anim.cullingMode = culling;
            }

            // Called in both branches, so waiting code continues even when the controller could
            // not be applied.
            callback.Invoke();
        }


        /// <summary>
        /// Loads the character family's shared animation data and hands it to the instance's
        /// EyeAnimationComponent, logging when either is missing.
        /// </summary>
        public IAssetHandle AttachEyeAnimation(string characterName, GameObject instance) {
            var characterFamily = GetCharacterFamily(characterName);
            // All characters of one family share this single data asset.
            string filename = string.Format("Assets/characters/{0}/_shared/animations/Exported/animations/CustomAnimationData.asset", characterFamily);

            // Loads synchronously from the "custom_animations/<family>" bundle; the callback
            // receives the handle.
            var handle = AssetBundleLoadFacade.AssetLoader.LoadAsset(filename, (so) => {
                // Stops quietly when the target object is gone before the data arrives.
                if (instance == null) {
                    return;
                }

                if (so.Asset == null) {
                    Debug.LogErrorFormat("{0} CustomAnimationDataHolder not found.", filename);
                } else {
                    var animationData = instance.GetComponent<EyeAnimationComponent>();
                    if (animationData != null) {
                        animationData.SetCustomAnimationData((so.Asset as CustomAnimationDataHolder));
                    } else {

                        Debug.LogErrorFormat("{0} eye animation component not found.", filename);
                    }
                }
            }, "custom_animations/" + characterFamily);

            return handle;
        }

        /// <summary>
        /// Builds a lowercase clip path in the family's shared exported animations folder, e.g.
        /// "assets/characters/animals/_shared/animations/exported/animations/idle.anim".
        /// </summary>
        string GetClipPath(string characterFamily, string clipName) {
            return "assets/characters/" + characterFamily + "/_shared/animations/exported/animations/" +
                   clipName + ".anim";
        }

        /// <summary>
        /// Loads straight from the asset's UnityPath; unknown ids and empty paths log a warning and
        /// return null without calling callback.
        /// </summary>
        public IAssetHandle GetWedgeIcon(string assetId, Action<IAssetHandle> callback) {
            var asset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;
            if (asset == null) {
                Debug.LogWarning("No asset found for assetId = " + assetId);
                return null;
            }

            if (string.IsNullOrEmpty(asset.UnityPath)) {
                Debug.LogWarning("No UnityPath found for asset = " + asset.Name);
                return null;
            }

            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(asset.UnityPath, callback);
        }

        /// <summary>
        /// Resolves the id to an asset model, then loads using the asset's name as the load path
        /// rather than its UnityPath.
        /// </summary>
        public IAssetHandle GetMappedAssetById(string assetId, Action<IAssetHandle> callback) {
            var asset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;
            if (asset == null) {
                Debug.LogWarning("No asset found for assetId = " + assetId);
                return null;
            }
            return GetMappedAssetByName(asset.Name, callback);
        }

        public IAssetHandle GetMappedAssetByName(string assetMappingName, Action<IAssetHandle> callback) {
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetMappingName, callback);
        }

        /// <summary>
        /// Asks the bundle manager for the character's prank data bundle and current skin prefab
        /// bundle, skipping any it already holds.
        /// </summary>
        public void CheckAssetBundleForCharacter(string characterId) {
            var characterGameItem = (GICharacter)ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId);
            // Direct casts throw InvalidCastException when the id maps to another type; a missing
            // inventory item stays null and selects skin 1.
            var charInventory = (PlayerItemCharacter)ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(characterId);

            string characterFamily = GetCharacterFamily(characterGameItem.Name);

            // ASSET DATA PRANK
            string newPath = "Assets/data/prank/characters/".Replace("Assets/", string.Empty) + characterGameItem.Name;
            // Bundle names drop the "Assets/" prefix, e.g. "data/prank/characters/cat".
            CheckBundle(newPath);

            // ASSET PREFAB
            var skin = characterGameItem.EvolutionSkinsMap != null && characterGameItem.EvolutionSkinsMap.Count > 1 && charInventory != null
                ? characterGameItem.RetrieveSkinIndex(charInventory.EvolutionLevel)
                : 1;

            // Example: family "animals", name "cat", skin 2 gives bundle
            // "characters/animals/cat/prefabs/cat_2".
            string newPath2 = "Assets/characters/".Replace("Assets/", string.Empty) + characterFamily + "/" + characterGameItem.Name + "/prefabs/" + characterGameItem.Name + "_" + skin;
            CheckBundle(newPath2);
        }

        /// <summary>
        /// A bundle is requested only when the manager does not already contain it, so repeated
        /// checks cause no repeated requests.
        /// </summary>
        void CheckBundle(string bundlePath) {
            AssetBundleManager bundleManager = AssetBundleManager.Instance;
            if (!bundleManager.Contains(bundlePath)) {
                bundleManager.RequestBundle(bundlePath, true);
            }
        }

        /// <summary>
        /// The forest region is skipped by case-insensitive name; other regions get their prank
        /// scene bundle requested.
        /// </summary>
        public void CheckAssetBundleForPrankBackground(string regionId) {
            var regionSetup = RegionSetup.Instance;
            var regionConfig = regionSetup.GetRegion(regionId);
            if (!regionConfig.RegionName.Equals("forest", StringComparison.OrdinalIgnoreCase)) {
                string bundleName = Branevia.Pepe.Common.AssetBundleSystem.AssetBundlePaths.GetPrankSceneBundleName(regionConfig.PrankSceneName);
                CheckBundle(bundleName);
            }
        }

        /// <summary>
        /// Looks up the asset's UnityPath by id and loads it; the callback receives the asset cast
        /// to T, or null when it is another type, plus the original id.
        /// </summary>
        public IAssetHandle GetAssetByIdAsync<T>(string assetId, Action<T, string> loadAssetCallback, string assetBundlePath = "") where T : UnityEngine.Object {
            string assetName = GetAssetUnityPath(assetId);
            if (string.IsNullOrEmpty(assetName)) {
                Debug.LogErrorFormat("giAsset.UnityPath cannot be null, assetId = {0}".FormatWithMethodCalls(), assetId);
                return null;
            }

            // The bundle path is lowercased before loading, so callers may pass it in any case.
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetName, handle => loadAssetCallback.Invoke(handle.Asset as T, assetId), assetBundlePath.ToLower());
        }

        /// <summary>
        /// Returns string.Empty, not null, for an empty id or an unknown asset, logging an error in
        /// both cases.
        /// </summary>
        public string GetAssetUnityPath(string assetId) {
            if(string.IsNullOrEmpty(assetId)) {
                Debug.LogError("assetId is null or empty!".FormatWithMethodCalls());
                return string.Empty;
            }

            var giAsset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;
            if (giAsset == null) {
                Debug.LogErrorFormat("giAsset cannot be null, assetId = {0}".FormatWithMethodCalls(), assetId);
                return string.Empty;
            }

            return giAsset.UnityPath;
        }

        /// <summary>
        /// Loads the asset as a Texture2D and wraps it in a sprite before calling back with the id.
        /// </summary>
        public void GetSpriteByAssetIdAsync(string assetId, Action<Sprite, string> loadAssetCallback, string assetBundlePath = "") {
            GetAssetByIdAsync<Texture2D>(assetId, (texture2D, id) => { loadAssetCallback.Invoke(texture2D.CreateSprite(), id); }, assetBundlePath);
        }

        /// <summary>
        /// Casts the handle's asset to Texture2D and turns it into a sprite with the CreateSprite
        /// extension.
        /// </summary>
        public Sprite CreateSprite(IAssetHandle assetHandle) {
            Texture2D tex = assetHandle.Asset as Texture2D;
            return tex.CreateSprite();
        }

        /// <summary>
        /// Safe call instantiate for SharedData from DLC iteracion 1
        /// </summary>
        /// <param name="sourceAsset"></param>
        /// <returns></returns>
        public GameObject SafeInstantiateCrate(UnityEngine.Object sourceAsset) {
            // The fallback crate prefab from Resources is used when no source object is passed; a
            // source that is not a GameObject makes the cast throw.
            var source = (GameObject) sourceAsset ?? Resources.Load<GameObject>("crates/crash_crate");
            return UnityEngine.Object.Instantiate(source);
        }

        /// <summary>
        /// Safe load sprite for SharedData from DLC iteracion 1
        /// </summary>
        /// <param name="sourceAsset"></param>
        /// <returns>Return default Sprite if sourceAsset is null.</returns>
        public Sprite SafeLoadCrateSprite(Sprite sourceAsset) {
            // Returns the given sprite, or the crate sprite from Resources when none is passed.
            return sourceAsset ?? Resources.Load<Sprite>("crates/crash_crate");
        }
    }
}
