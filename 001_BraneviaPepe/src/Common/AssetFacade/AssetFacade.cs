/*
 * Supplies item icons, mapped assets, character and building prefabs, animator overrides and asset
 * path strings, drawing on the asset bundle loader and the game item data. The constructor starts
 * a coroutine that loads the item setup, the local character list and all asset mappings in turn.
 * It then fills an icon table keyed by item id and only afterwards sets IsInitialized. The icon
 * lookups, GetCharacterDatabaseName and the mapped-asset methods read that loaded data. Character
 * prefabs, building prefabs and animator overrides arrive later through callbacks, and character
 * families are computed from bundle prefab paths and cached once found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Setup;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.CharacterBuild.Data;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Common.AssetFacade
{
    public class AssetFacade
    {
        /// <summary>
        /// Selects which of an item's two sprites GetIconById returns; Regular is the default.
        /// </summary>
        public enum EIconType
        {
            Regular,
            Small
        }

        /// <summary>
        /// One entry of the icon table; only region entries fill the three mesh material infos, so
        /// for every other item they stay null.
        /// </summary>
        public struct ItemIcons
        {
            public Sprite Regular;
            public Sprite Small;
            public MeshMaterialInfo IconMeshMaterialInfo;
            public MeshMaterialInfo TazoMeshMaterialInfo;
            public MeshMaterialInfo BaseMeshMaterialInfo;
        }

        /// <summary>
        /// Keyed by item id across all item categories, so ids must be unique across currencies,
        /// experiences, tokens and the rest; empty until InitIcons fills it.
        /// </summary>
        private readonly Dictionary<string, ItemIcons> _icons = new Dictionary<string, ItemIcons>();
        private GameItemSetup _gameItemSetup;
        /// <summary>
        /// Stays null until the asset_mapping bundle has loaded; InitIcons polls for the change
        /// from null to a list to know the load is done.
        /// </summary>
        private List<AssetMapping> _assetMappings = null;
        /// <summary>
        /// Lazily filled cache of character family folder names; see GetCharacterFamily.
        /// </summary>
        private List<string> _bundleCharacters = new List<string>();
        /// <summary>
        /// Null until InitIcons has loaded it; GetCharacterDatabaseName reads it.
        /// </summary>
        private LocalCharacterDataHolder _holder;
        private readonly GameItemFacade _gameItemFacade;
        private readonly AssetFileManager _assetFileManager;

        public AssetFacade()
        {
            _assetFileManager = ServiceFactory.Instance.Resolve<AssetFileManager>();
            _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            
            // The coroutine runs on EventProxy, so the constructor returns before any data is
            // loaded.
            EventProxy.StartCoroutine(InitIcons());
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The three loads run one after another, each waited on by polling until its callback has
        /// stored a non-null value; if a load never delivers one, the coroutine keeps waiting and
        /// IsInitialized stays false.
        /// </summary>
        IEnumerator InitIcons()
        {
            AssetBundleResources.LoadAsync<GameItemSetup>("data/GameItemSetupScriptableObject",
                (setup) => { _gameItemSetup = setup; });

            yield return new WaitUntil(()=> _gameItemSetup != null );
            
            // Deserialize runs before any of the setup's item lists are read below.
            _gameItemSetup.Deserialize();
            
            AssetBundleResources.LoadAsync<LocalCharacterDataHolder>("data/LocalCharacterDataHolder", (setup) => { _holder = setup; });
            yield return new WaitUntil(()=> _holder != null );

            AssetBundleResources.LoadAllFromBundleAsync<AssetMapping>("asset_mapping", (mappings) => { _assetMappings = mappings.ToList(); });

            yield return new WaitUntil( () => _assetMappings != null );
            
            // Add throws on a key already present, so an id repeated across two of the lists below
            // ends the coroutine before IsInitialized is set.
            _icons.Clear();

            foreach (var currency in _gameItemSetup.currencies)
            {
                _icons.Add(currency.Id, new ItemIcons
                {
                    Regular = currency.Icon,
                    Small = currency.SmallIcon
                });
            }

            foreach (var exp in _gameItemSetup.Experiences)
            {
                _icons.Add(exp.Id, new ItemIcons
                {
                    Regular = exp.Icon,
                    Small = exp.SmallIcon
                });
            }

            foreach (var token in _gameItemSetup.tokens)
            {
                _icons.Add(token.Id, new ItemIcons
                {
                    Regular = token.Icon,
                    Small = token.SmallIcon
                });
            }
            
            foreach (var potion in _gameItemSetup.potions)
            {
                _icons.Add(potion.Id, new ItemIcons
                {
                    Regular = potion.Icon,
                    Small = potion.SmallIcon
                });
            }
            
            // Regions are the only entries that carry mesh material infos besides their sprites.
            foreach (var region in _gameItemSetup.regions)
            {
                _icons.Add(region.Id, new ItemIcons
                {
                    Regular = region.Icon,
                    Small = region.SmallIcon,
                    IconMeshMaterialInfo = region.IconMeshMaterialInfo,
                    TazoMeshMaterialInfo = region.TazoMeshMaterialInfo,
                    BaseMeshMaterialInfo = region.BaseMeshMaterialInfo,
                });
            }
            
            foreach (var skill in _gameItemSetup.skills)
            {
                _icons.Add(skill.Id,new ItemIcons
                {
                    Regular = skill.Icon,
                    Small = skill.SmallIcon
                });
            }
            
            foreach (var crate in _gameItemSetup.crates)
            {
                _icons.Add(crate.Id,new ItemIcons
                {
                    Regular = crate.Icon,
                    Small = crate.SmallIcon
                });
            }
            
            foreach (var gacha in _gameItemSetup.Gachas)
            {
                _icons.Add(gacha.Id,new ItemIcons
                {
                    Regular = gacha.Icon,
                    Small = gacha.SmallIcon
                });
            }
            
            foreach (var action in _gameItemSetup.actions)
            {
                _icons.Add(action.Id, new ItemIcons
                {
                    Regular = action.Icon,
                    Small = action.SmallIcon
                });
            }
            
            // Set last, so true means every category above was added to the table.
            IsInitialized = true;
        }

        /// <summary>
        /// A null or empty id gives null; a known id gives its Small or Regular sprite, which may
        /// itself be null; any other id, including every id before InitIcons has filled the table,
        /// gives the under_dev sprite from Resources.
        /// </summary>
        public Sprite GetIconById(string itemId, EIconType type=EIconType.Regular)
        {

            if ( string.IsNullOrEmpty(itemId) ) 
            {
                return null;
            }
            
            if (_icons.TryGetValue(itemId, out var icon))
            {
                return type == EIconType.Small ? icon.Small : icon.Regular;
            }

            return Resources.Load<Sprite>("Icons/Characters/under_dev");
        }
        
        /// <summary>
        /// Returns null for an empty id, an unknown id, or any item that is not a region, since
        /// only region entries set this field.
        /// </summary>
        public MeshMaterialInfo GetIconMeshMaterialInfoById(string itemId)
        {
            if ( string.IsNullOrEmpty(itemId) ) 
            {
                return null;
            }
            if (_icons.TryGetValue(itemId, out var icon))
            {
                return icon.IconMeshMaterialInfo;
            }
            
            return null;
        }
        
        /// <summary>
        /// Same lookup as GetIconMeshMaterialInfoById, reading the tazo info instead.
        /// </summary>
        public MeshMaterialInfo GetTazoMeshMaterialInfoById(string itemId)
        {
            if ( string.IsNullOrEmpty(itemId) ) 
            {
                return null;
            }
            if (_icons.TryGetValue(itemId, out var icon))
            {
                return icon.TazoMeshMaterialInfo;
            }
            
            return null;
        }
        
        /// <summary>
        /// Same lookup again, reading the base info.
        /// </summary>
        public MeshMaterialInfo GetBaseMeshMaterialInfoById(string itemId)
        {
            if ( string.IsNullOrEmpty(itemId) ) 
            {
                return null;
            }
            if (_icons.TryGetValue(itemId, out var icon))
            {
                return icon.BaseMeshMaterialInfo;
            }
            
            return null;
        }

        /// <summary>
        /// Looks up the crate's Model asset id and resolves it through the asset mappings; returns
        /// null when the crate has no Model entry or the mapped object is not a GameObject, and
        /// throws when the id has no asset game item or no mapping.
        /// </summary>
        public GameObject GetCratePrefab(GICrate crate)
        {
            GameObject prefab = null;
            if (crate.AssetsMap.TryGetValue(EAssetType.Model, out var prefabId))
            {
                prefab = GetMappedAssetById(prefabId) as GameObject;
            }

            return prefab;
        }
        
        /// <summary>
        /// Works like GetCratePrefab with the Icon entry, returning null unless the mapped object
        /// is a Sprite.
        /// </summary>
        public Sprite GetCrateIcon(GICrate crate)
        {
            Sprite icon = null;
            if (crate.AssetsMap.TryGetValue(EAssetType.Icon, out var prefabId))
            {
                icon = GetMappedAssetById(prefabId) as Sprite;
            }

            return icon;
        }
        
        /// <summary>
        /// Builds the path from the character's Name: Name "Hero" gives
        /// "Assets/UI/Icons/Characters/Hero.png".
        /// </summary>
        public string GetCharacterIconPath(GICharacter character)
        {
            if (character == null)
            {
                return null;
            }
            
            return "Assets/UI/Icons/Characters/" + character.Name + ".png";
        }
        
        public string GetSkillIconPath(ISkill skill)
        {
            return GetSkillIconPath(skill.Icon);
        }

        /// <summary>
        /// Names starting with "skill_icon" get .tif and all others .png: "skill_icon_dash" gives
        /// "Assets/UI/Icons/Skills/skill_icon_dash.tif", while "dash" gives
        /// "Assets/UI/Icons/Skills/dash.png". A null name throws on StartsWith.
        /// </summary>
        public string GetSkillIconPath(string iconName)
        {
            var iconExtension = iconName.StartsWith("skill_icon") ?  ".tif" : ".png";
            return "Assets/UI/Icons/Skills/" + iconName + iconExtension;
        }

        public string GetMaterialIconPath(GIMaterial material)
        {
            return GetMaterialIconPath(material.Name);
        }

        public string GetMaterialIconPath(string iconName)
        {
            return "Assets/UI/Icons/Materials/" + iconName + ".png";
        }

        public string GetXpIconPath()
        {
            return "Assets/UI/Icons/Materials/xp.png";
        }

        /// <summary>
        /// Invokes callback twice: at once with an instance of the loading placeholder, and again
        /// with an instance of the real prefab when the async load reports. Each call carries a new
        /// instance that nothing here keeps, so the caller must deal with both.
        /// </summary>
        public void GetBuildingPrefab(string buildId,  System.Action<BuildingAssetInstance> callback)
        {
            // The cast gives null for an id that is not a building, and First throws when the
            // building lists no region; only the first related region names the folder.
            var buildingGameItem = _gameItemFacade.GetGameItemById(buildId) as GIBuilding;
            var regionId = buildingGameItem.RelatedRegionList.First();
            var regionGameItem = _gameItemFacade.GetGameItemById(regionId);
            var regionName = regionGameItem.Name;
            
            var assetName = buildingGameItem.Name;
            var built = LoadingGhosts.Instance.LoadingBuildingSmall;
            
            callback.Invoke(new BuildingAssetInstance()
            {
                Building = Object.Instantiate(built),
                GameItem = buildingGameItem
            });
            
            // The region name is lower-cased but the building name is not: region "Forest" with
            // building "Mill" gives "Assets/buildings/forest/prefabs/Mill_1.prefab".
            var path = "Assets/buildings/" + regionName.ToLower() + "/prefabs/" + assetName + "_1.prefab";

            void OnLoad(Object asset)
            {
                callback.Invoke(new BuildingAssetInstance()
                {
                    Building = Object.Instantiate((GameObject) asset),
                    GameItem = buildingGameItem
                });
            }
            AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(path, OnLoad, string.Empty, true, 3f);
        }
        
        /// <summary>
        /// Searches the local character list linearly by Hash; it needs InitIcons to have loaded
        /// the holder and throws ArgumentException for an unregistered id.
        /// </summary>
        public string GetCharacterDatabaseName( string characterId )
        {
            LocalCharacterData characterData = _holder.LocalCharacterList.FirstOrDefault(item => item.Hash == characterId);
            if (characterData == null)
            {
                throw new System.ArgumentException(characterId + " isn't a registered character.");
            }
            return characterData.DatabaseName;
        }
        
        public string GetStoreIconPath(GIStoreEntity storeEntity)
        {
            return GetShopIconPath(storeEntity.Name);
        }
        
        public string GetShopIconPath(string iconName)
        {
            return "Assets/UI/Textures/Shop/" + iconName + ".png";
        }

        /// <summary>
        /// Example: "Barn" gives "Assets/UI/Icons/Buildings/Barn.png".
        /// </summary>
        public string GetBuildingIconPath(string buildingName)
        {
            return string.Format("{0}{1}", "Assets/UI/Icons/Buildings/", buildingName + ".png");
        }

        /// <summary>
        /// Skin 0 tells the overload to pick the skin from the player's inventory.
        /// </summary>
        public void GetCharacterPrefab(string characterId, System.Action<Object> callback)
        {
            GetCharacterPrefab(characterId, 0, callback);
        }
        
        /// <summary>
        /// Throws when the id is not a character game item, and through GetCharacterFamily when no
        /// family matches; the loaded prefab reaches the caller later through callback.
        /// </summary>
        public void GetCharacterPrefab(string characterId, int skin, System.Action<Object> callback)
        {
            string database = string.Empty;
            
            GICharacter characterGameItem = _gameItemFacade.GetGameItemById(characterId) as GICharacter;
            if (characterGameItem == null)
            {
                throw new System.ArgumentException("No characterGameItem was found for " + characterId); 
            }

            // Only skin 0 is resolved here. An owned character with more than one evolution skin
            // gets the skin index for its evolution level, and any other character gets 1; a
            // non-zero skin is used unchanged.
            if (skin == 0)
            {
                var character =  ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(characterId) as PlayerItemCharacter;
                skin = characterGameItem.EvolutionSkinsMap != null && characterGameItem.EvolutionSkinsMap.Count > 1 && character != null ?
                    characterGameItem.RetrieveSkinIndex(character.EvolutionLevel) : 1;
            }
            
            database = characterGameItem.Name;
            var family = GetCharacterFamily(database);
            
            // Family "cat", name "catNinja" and skin 2 give
            // "Assets/characters/cat/catNinja/prefabs/catNinja_2.prefab".
            var path = "Assets/characters/" + family + "/" + database + "/prefabs/" + database + "_" + skin + ".prefab";
            AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(path, callback, string.Empty, true, 5f);
        }

        /// <summary>
        /// Maps a character name to the family folder whose name is a prefix of it.
        /// </summary>
        private string GetCharacterFamily(string characterName)
        {
            // The list is rebuilt only while it is empty, so it is computed once from the loader's
            // prefab paths; if the loader reports none, the next call tries again.
            if (!_bundleCharacters.Any())
            {
                // The third path segment is the family:
                // "Assets/characters/cat/catNinja/prefabs/catNinja_1.prefab" splits into Assets,
                // characters, cat and so on, giving "cat". Distinct keeps one entry per family.
                _bundleCharacters = AssetBundleLoadFacade.AssetLoader.GetPrefabsStartingWith("Assets/characters/")
                    .Select((bundle) => bundle.Split('/').ElementAt(2)).Distinct().ToList();
            }


            // The first family that prefixes the name wins, so when two families both prefix a
            // name, list order decides.
            var family = _bundleCharacters.FirstOrDefault( character => characterName.StartsWith(character));

            if (family == null)
            {
                throw new System.ArgumentException(characterName + " does not have a family.");
            }
            
            return family;
        }
        
        /// <summary>
        /// The three public setters differ only in the descriptor folder and in the Resources
        /// animator used as the base controller.
        /// </summary>
        public void SetCityBuilderCharacterAnimatorOverride( Animator anim, string characterId, System.Action callback )
        {
            SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/city_builder/", characterId,
                "CharacterCityBuilderAnimator", callback);
        }

        public void SetGachaCharacterAnimatorOverride(Animator anim, string characterId, System.Action callback)
        {
            SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/gacha/", characterId,
                "CharacterGachaAnimator", callback);
        }

        public void SetUnlockingCharacterAnimatorOverride(Animator anim, string characterId, System.Action callback)
        {
            SetCharacterAnimatorOverride(anim, "Assets/animation_overrides/characters/unlocking/", characterId,
                "CharacterUnlockAnimator", callback);
        }

        /// <summary>
        /// Names the descriptor after the family, so family "cat" with the gacha folder gives
        /// "Assets/animation_overrides/characters/gacha/cat.asset". The work continues in a
        /// coroutine, so this returns before the animator changes, and callback reports the end.
        /// </summary>
        private void SetCharacterAnimatorOverride(Animator anim, string path, string characterId, string animatorName,
            System.Action callback)
        {

            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var characterGameItem = gameItemFacade.GetGameItemById(characterId) as GICharacter;
            if (characterGameItem == null)
            {
                throw new System.ArgumentException("No characterGameItem was found for " + characterId); 
            }
            var shared = GetCharacterFamily(characterGameItem.Name);
            
            string exclusiveAnimOverridePath = path + shared + ".asset";
            EventProxy.StartCoroutine(CreateCharacterAnimatorOverrideCoroutine(
                anim, exclusiveAnimOverridePath, callback, shared, animatorName));
        }

        /// <summary>
        /// A null descriptor invokes callback from inside the load callback, and the coroutine then
        /// stops without touching the animator.
        /// </summary>
        private IEnumerator CreateCharacterAnimatorOverrideCoroutine(Animator anim, string exclusiveAnimOverridePath, System.Action callback, string sharedName, string animatorName)
        {
            AnimatorOverrideDescriptor animatorOverrideDescriptor = null;
            bool returned = false;

            AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(exclusiveAnimOverridePath, (descriptor =>
            {
                returned = true;
                if (descriptor == null)
                {
                    callback.Invoke();
                }
                animatorOverrideDescriptor = descriptor as AnimatorOverrideDescriptor;
            }), string.Empty, true, 0f);
            // Waits on the returned flag rather than on the descriptor, so a null result still
            // lets the coroutine move on.
            yield return new WaitUntil(() => returned);

            if (animatorOverrideDescriptor == null)
                yield break;

            // This is the same bundle name that CheckAssetBundleForCharacter requests and
            // LoadCharacterAnimationClip loads clips from.
            string bundle = "characters/" + sharedName + "/animations";
            var overrideController = new AnimatorOverrideController()
            {
                runtimeAnimatorController = Resources.Load(animatorName) as RuntimeAnimatorController
            };

            // The override controller is assigned before any clip is replaced, so the animator
            // plays the base controller's clips until each load below finishes.
            anim.runtimeAnimatorController = overrideController;
            // AlwaysAnimate keeps the animator updating even when its renderers are off screen.
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            // Sized to overridesCount; GetOverrides fills it with one pair per original clip of
            // the base controller.
            List<KeyValuePair<AnimationClip, AnimationClip>> clipOverrides =
                new List<KeyValuePair<AnimationClip, AnimationClip>>(overrideController.overridesCount);
            overrideController.GetOverrides(clipOverrides);

            foreach (var animationClipPair in clipOverrides)  
            {
                // Matches on the original clip name, ignoring case; clips without a description
                // keep the base clip.
                var description = animatorOverrideDescriptor.AnimationOverrideDescriptions.FirstOrDefault(
                    (item) => item.OriginalClipName.ToLower() == animationClipPair.Key.name.ToLower());

                if (description == null)
                {
                    continue;
                }

                AnimationClip animClip = null;
                bool clipReturned = false;
                // Clips load one at a time, each awaited before the next request starts.
                AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(GetClipPath(sharedName, description.OverrideClipName), (asset) =>
                {
                    animClip = asset as AnimationClip;
                    clipReturned = true;
                }, bundle, true, 0f);
                // This waits for the load to report, so a clip that fails to load leaves the base
                // clip in place instead of stalling the coroutine.
                yield return new WaitUntil(() => clipReturned);
                overrideController[animationClipPair.Key.name] = animClip;
            }
                
            // Releases the descriptor's reference only after every clip is assigned, and before
            // completion is reported.
            FreeAssetReference(animatorOverrideDescriptor);
            callback.Invoke();
        }
        
        /// <summary>
        /// Family "cat" and clip "run" give
        /// "assets/characters/cat/_shared/animations/exported/animations/run.anim", a path that
        /// callers pass along with the family animations bundle name.
        /// </summary>
        private string GetClipPath(string characterFamily, string clipName)
        {
            return "assets/characters/" + characterFamily + "/_shared/animations/exported/animations/" + clipName + ".anim";
        }

        /// <summary>
        /// This overload and the next discard the character name that the two-argument overloads
        /// report.
        /// </summary>
        public Object GetMappedAssetById(string assetId)
        {
            return GetMappedAssetById(assetId, out var charName);
        }

        public Object GetMappedAssetByName(string assetMappingName)
        {
            return GetMappedAssetByName(assetMappingName, out var charName);
        }

        /// <summary>
        /// Resolves the id to a GIAsset game item and uses its Label as the mapping name; throws
        /// when the id is not an asset item.
        /// </summary>
        public Object GetMappedAssetById(string assetId, out string characterName)
        {
            GIAsset gIAsset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(assetId, GameItemType.Asset) as GIAsset;
            if (gIAsset == null)
            {
                throw new System.ArgumentException("No asset found for assetId = " + assetId);
            }
            
            return this.GetMappedAssetByName(gIAsset.Label, out characterName);
        }
        
        /// <summary>
        /// Needs InitIcons to have loaded the mappings. Names are compared exactly, case included,
        /// with each mapping's object name; on a miss, every mapping is logged before the throw,
        /// which puts the available names in the log.
        /// </summary>
        public Object GetMappedAssetByName(string assetMappingName, out string characterName)
        {
            var assetMapping = _assetMappings.Find(mapping => mapping.name.Equals(assetMappingName));
            if (assetMapping == null)
            {
                _assetMappings.ForEach(Debug.Log);
                throw new System.ArgumentException("No mapping was found for asset = " + assetMappingName);
            }

            // A mapping either holds the asset directly or names a character; when it names a
            // character but holds no asset, null is returned along with characterName for the
            // caller to act on.
            Object asset = assetMapping.Asset;
            characterName = assetMapping.CharacterName;

            // With neither, the asset is found among the loader's loaded paths by file name:
            // AssetName "chest" gives the suffix "/chest.", which matches a path such as
            // "assets/props/chest.prefab". The first match is loaded synchronously, and no match
            // throws.
            if (asset == null && string.IsNullOrEmpty(characterName))
            {
                var suffix = "/" + assetMapping.AssetName + ".";
                var path = AssetBundleLoadFacade.AssetLoader.GetLoadedAssets().FirstOrDefault((item) => item.Contains(suffix));
                
                if (string.IsNullOrEmpty(path))
                {
                    throw new System.ArgumentException("No Asset was found for mapping = " + assetMapping.name + " for asset with suffix = " + suffix);
                }
                
                asset = AssetBundleLoadFacade.AssetLoader.LoadAsset(path, string.Empty, false);
            }

            return asset;
        }
        
        /// <summary>
        /// The family is resolved first, so an unknown database name throws even for smear clips.
        /// Any clip name containing "smear" returns the single shared smear clip from Resources;
        /// other clips load synchronously from the family animation bundle, with closeBundle passed
        /// through to the loader.
        /// </summary>
        public AnimationClip LoadCharacterAnimationClip(string databaseName, string clipName, bool closeBundle = false)
        {
            string family = GetCharacterFamily(databaseName);
            string bundle = "characters/" + family + "/animations";
            
            if (clipName.Contains("smear"))
            {
                return Resources.Load<AnimationClip>("characters/smear");
            }
            var clip = AssetBundleLoadFacade.AssetLoader.LoadAsset(GetClipPath(family, clipName), bundle, closeBundle) as AnimationClip;

            return clip;
        }

        public void FreeAssetReference(Object asset)
        {
            AssetBundleLoadFacade.AssetLoader.RemoveAssetReference(asset);
        }

        public void UnloadAllAssets()
        {
            AssetBundleLoadFacade.AssetLoader.UnloadAllAssets();    
        }

        public void PushAssetLoadingState()
        {
            AssetBundleLoadFacade.AssetLoader.PushAssetReferenceCounts();
        }

        public void PopAssetLoadingState()
        {
            AssetBundleLoadFacade.AssetLoader.PopAssetReferenceCounts();
        }

        /// <summary>
        /// Returns the Coroutine so a caller can yield on it until the download coroutine ends.
        /// </summary>
        public Coroutine StartBlockerDownloadCoroutine()
        {
            return EventProxy.StartCoroutine(_assetFileManager.BlockerDownloadCoroutine());
        }

        /// <summary>
        /// Requests up to three bundles the character needs: its prank data, its current skin
        /// prefab and its family animations. Each is requested only when the file manager does not
        /// already contain it.
        /// </summary>
        public void CheckAssetBundleForCharacter(string characterId)
        {
            GICharacter characterGameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId) as GICharacter;
            if (characterGameItem == null)
            {
                throw new System.ArgumentException("No characterGameItem was found for " + characterId); 
            }
            var family = GetCharacterFamily(characterGameItem.Name);

            // The Replace strips the "Assets/" prefix, leaving "data/prank/characters/" followed
            // by the character id rather than its name.
            var prankPath = "Assets/data/prank/characters/".Replace("Assets/", string.Empty) + characterId;
            if (!_assetFileManager.Contains(prankPath))
            {
                _assetFileManager.RequestBundle(prankPath, true);
            }
            
            var character =  ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(characterId) as PlayerItemCharacter;
            // The skin is chosen as in GetCharacterPrefab with skin 0, so the requested bundle
            // matches the prefab that overload would load.
            int skin = characterGameItem.EvolutionSkinsMap != null && characterGameItem.EvolutionSkinsMap.Count > 1 && character != null ?
                characterGameItem.RetrieveSkinIndex(character.EvolutionLevel) : 1;
            
            // Equals the GetCharacterPrefab path without "Assets/" and ".prefab", for example
            // "characters/cat/catNinja/prefabs/catNinja_1".
            var prefabPath = "Assets/characters/".Replace("Assets/", string.Empty) + family + "/" + characterGameItem.Name + "/prefabs/" + characterGameItem.Name + "_" + skin;
            if (!_assetFileManager.Contains(prefabPath))
            {
                _assetFileManager.RequestBundle(prefabPath, true);
            }
            
            // The animator override and LoadCharacterAnimationClip use this same bundle name.
            var animPath = "characters/" + family + "/animations";
            if (!_assetFileManager.Contains(animPath))
            {
                _assetFileManager.RequestBundle(animPath, true);
            }
        }

        /// <summary>
        /// Resets the loader before stopping the file manager's downloads.
        /// </summary>
        public void StopAllRequests()
        {
            AssetBundleLoadFacade.AssetLoader.Reset();
            _assetFileManager.StopAllDownloads();
        }
    }
}
