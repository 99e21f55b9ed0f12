using System.IO;
using System.Text;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    /// <summary>
    /// Folder and bundle naming rules for game content, and the conversion from an asset path to a
    /// bundle name.
    /// </summary>
    public class AssetBundlePaths
    {
        #region Constants
        public const string MainAssetBundleAndroidName = "android";
        
        public const string MainAssetBundleIosName = "ios";
        
        public const string MainAssetBundleStandaloneName = "standalone";

        // setup by hand for now
        public const string MainAssetBundleName = "android";

        public const string MainAssetBundleManifestName = "AssetBundleManifest";

        public const string InitialContentFolderName = "InitialContent";

        public const string AssetBundlesFolderName = "AssetBundles";

        public const string AssetsFolderName = "Assets";
        
        public const string AllianceFlagsBundlePath = "UI/Textures/Alliance/Flag_Source";
        /// <summary>
        /// Must equal AssetPathToBundleName("Assets/" + AllianceFlagsBundlePath), which drops
        /// "Assets/" and lowercases, so keep this pair in step.
        /// </summary>
        public const string AllianceFlagsBundleName = "ui/textures/alliance/flag_source";

        public const string AlliancePalettesBundlePath = "UI/Textures/Alliance/Flag_Palettes";
        /// <summary>
        /// Same pairing as the flags: the lowercased palettes path with the "Assets/" prefix
        /// removed.
        /// </summary>
        public const string AlliancePalettesBundleName = "ui/textures/alliance/flag_palettes";
        #endregion

        #region Static Properties
        /// <summary>
        /// Computed once, when the type is first used.
        /// </summary>
        public static string AssetBundlesDownloadPath = Path.Combine(Application.persistentDataPath, AssetBundlesFolderName);

        /// <summary>
        /// StreamingAssetsDescriptorName is declared further down, but it is a const, so it already
        /// has its value here.
        /// </summary>
        public static string StreamingAssetsDescriptorPath = Path.Combine(Application.streamingAssetsPath, StreamingAssetsDescriptorName);
        
        /// <summary>
        /// Static initializers run in textual order, so this line must stay after
        /// AssetBundlesDownloadPath. It copies the value at type initialization, so a later change
        /// to AssetBundlesDownloadPath does not reach BasePath.
        /// </summary>
        public static string BasePath = AssetBundlesDownloadPath;
        #endregion

        #region Constants
        /// <summary>
        /// The full on-disk path is built in StreamingAssetsDescriptorPath above.
        /// </summary>
        public const string StreamingAssetsDescriptorName = "streamingAssets.json";
        
        // Asset Paths

        public const string AssetsLocalPath = "Assets/";
        
        /* Inside assets folder */

        // building prefabs folder
        public const string BuildingPrefabsLocalPath = "Assets/buildings/";
        
        // character prefabs folder
        public const string CharacterPrefabsLocalPath = "Assets/characters/";
                
        // animation overrides prefabs folder
        public const string AnimationOverridesLocalPath = "Assets/animation_overrides/";

        // atlas prefabs folder
        public const string AtlasLocalPath = "Assets/UI/Atlas/";
        
        // character icon folder
        public const string CharacterIconsLocalPath = "Assets/UI/Icons/Characters/";

        // skill icon folder
        public const string SkillIconsLocalPath = "Assets/UI/Icons/Skills/";

        // material icon folder
        public const string MaterialIconsLocalPath = "Assets/UI/Icons/Materials/";
        
        //Small material icon folder
        public const string MaterialSmallIconsLocalPath = "Assets/UI/Atlas/Material_icons/";

        // shop icons folder
        public const string ShopIconsLocalPath = "Assets/UI/Textures/Shop/";
        
        //Campaign icons folder
        public const string CampaignIconsLocalPath = "Assets/UI/Textures/Campaign/";
                
        //Battle Modes icons folder
        public const string BattleModesIconsLocalPath = "Assets/UI/Textures/Battle_Modes/";
        
        // shop building icons folder
        public const string ShopBuildingIconLocalPath = "Assets/UI/Icons/Buildings/";
        
        // alliance icons folder
        public const string AllianceIconsLocalPath = "Assets/UI/Icons/Alliances/";

        // gacha icons folder
        public const string GachaIconsLocalPath = "Assets/UI/Icons/Find_Resources/";
        
        // leaderboards assets folder
        public const string LeaderboardsAssetsLocalPath = "Assets/UI/Textures/Leaderboards/Palettes/";
        
        // item groups icon folder
        public const string ItemGroupsIconsLocalPath = "Assets/UI/Textures/ItemGroups/";
        
        // miscellaneous folder
        public const string MiscellaneousLocalPath = "Assets/UI/Prefabs/Misc/";
        
        //home Screen prefabs folder
        public const string HomeScreenLeagueShieldLocalPath = "Assets/UI/Prefabs/Home/league";
        public const string HomeScreenPrefabsLocalPath = "Assets/home_screen/prefabs/ui_assets/";

        // crate prefabs folder
        public const string CratePrefabsLocalPath = "Assets/crates/prefabs/";

        // shop backgrounds
        public const string ShopBackgroundLocalPath = "Assets/UI/Materials/Shop_bgs/";

        // crate icons folder
        public const string CrateIconsLocalPath = "Assets/UI/Icons/Crates/";

        // wedge icons folder
        public const string WedgeIconsLocalPath = "Assets/UI/Textures/Wedges/";

        // Generic button icons folder
        public const string GenericButtonIconsLocalPath = "Assets/UI/Icons/Generic_Buttons/";

        // merchandising prefabs folder
        public const string MerchandisingPrefabsLocalPath = "Assets/UI/Prefabs/Merchandisings/";

        // gacha folder
        public const string GachaLocalPath = "Assets/gachas/";

        // ribbons folder
        public const string RibbonsLocalPath = "Assets/UI/Atlas/Promo/";

        // character animation overrides prefabs folder
        public const string CharacterAnimationOverridesLocalPath = "Assets/animation_overrides/characters/";

        // city builder character animation overrides prefabs folder
        public const string CityBuilderCharacterAnimationOverridesLocalPath = "Assets/animation_overrides/characters/city_builder/";

        // gacha character animation overrides prefabs folder
        public const string GachaCharacterAnimationOverridesLocalPath = "Assets/animation_overrides/characters/gacha/";

        // unlocking character animation overrides prefabs folder
        public const string UnlockingCharacterAnimationOverridesLocalPath = "Assets/animation_overrides/characters/unlocking/";

        // custom animation bundle folder
        public const string BaseCustomAnimationsBundleName = "custom_animations/";

        // character custom animation data path, formatted with the character name
        public const string CustomAnimationFullPath = "Assets/characters/{0}/_shared/animations/Exported/animations/CustomAnimationData.asset";

        // character animation bundle folder
        public const string BaseCharacterAnimationBundleName = "animations/";

        // city builder character animation bundle folder
        public const string CityBuilderCharacterAnimationBundleName = "animations/city_builder/";

        // gacha character animation bundle folder
        public const string GachaCharacterAnimationBundleName = "animations/gacha/";

        // unlocking character animation bundle folder
        public const string UnlockingCharacterAnimationBundleName = "animations/unlocking/";
        /* END of inside assets folder */

        /* Data Related Paths */

        // base data folder
        public const string DataLocalPath = "Assets/data/";
        // prank data folder
        public const string PrankDataLocalPath = "Assets/data/prank/";

        // character data folder
        public const string CharacterPrankDataLocalPath = "Assets/data/prank/characters/";
        // prank prop data folder
        public const string PrankPropsDataLocalPath = "Assets/data/prank/props/";

        // prank skill data folder
        public const string PrankSkillsDataLocalPath = "Assets/data/prank/skills/";

        // prank vfx data folder
        public const string PrankVfxsDataLocalPath = "Assets/data/prank/vfxs/";

        /* END Data Related Paths */

        // prank background scenes folder
        public const string PrankBackgroundScenesLocalPath = "Assets/scenes/prank/";

        // city background scenes folder
        public const string CityScenesLocalPath = "Assets/scenes/modular_citybuilder/";

        // City Notifications
        public const string CityNotificationsBundleName = "ui/prefabs/notifications";
        /// <summary>
        /// Folded at compile time into "Assets/UI/Prefabs/". The bundle name above is this folder
        /// without "Assets/", lowercased, plus "notifications".
        /// </summary>
        public const string CityNotificationsBasePath = AssetsLocalPath + "UI/Prefabs/";

        // Campaign special cover prefabs folder
        public const string CampaignCoversLocalPath = "Assets/UI/Prefabs/Battle_Modes/campaigns_side_cover/";
        #endregion
        
        #region Asset Path Utils
        /// <summary>
        /// These builders are shared by every call, so AssetPathToBundleName and
        /// RemoveAssetsLocalPath are not reentrant and must not run on several threads at once.
        /// </summary>
        private static readonly StringBuilder _assetPathSb = new StringBuilder();
        private static readonly StringBuilder _removeAssetsSb = new StringBuilder();

        /// <summary>
        /// Prefab folder prefixes, in the same "Assets/..." form as the constants above.
        /// </summary>
        public static string[] PrefabsLocalPaths =
        {
            // buildings
            BuildingPrefabsLocalPath,
            
            // characters
            CharacterPrefabsLocalPath,

            // merchandisings
            MerchandisingPrefabsLocalPath,
            
            // gachas
            GachaLocalPath,
            
            // crates
            CratePrefabsLocalPath,
            
            //campaign cover prefabs
            CampaignCoversLocalPath,
            
            // home screen
            HomeScreenPrefabsLocalPath
        };

        /// <summary>
        /// Non-prefab asset folder prefixes, in the same "Assets/..." form.
        /// </summary>
        public static string[] AssetsLocalPaths =
        {
            // data
            DataLocalPath,
            
            // character icon folder
            CharacterIconsLocalPath,

            // skill icon folder
            SkillIconsLocalPath,

            // material icon folder
            MaterialIconsLocalPath,
            
            // shop icons folder
            ShopIconsLocalPath,
            
            // shop building icons folder
            ShopBuildingIconLocalPath,
            
            // prank background scenes folder
            PrankBackgroundScenesLocalPath,
            
            // city background scenes folder
            CityScenesLocalPath,
            
            // Generic buttons
            GenericButtonIconsLocalPath,
            
            // Ribbons
            RibbonsLocalPath,
            
            // gacha icons folder
            GachaIconsLocalPath,
            
            // campaign icons folder
            CampaignIconsLocalPath,
            
            // Battle Modes icons folder
            BattleModesIconsLocalPath,
            
            // leaderboards assets folder
            LeaderboardsAssetsLocalPath,

            // prank prop data folder
            PrankPropsDataLocalPath,
            
            // prank skill data folder
            PrankSkillsDataLocalPath,
            
            // prank vfx data folder
            PrankVfxsDataLocalPath,
            
            // shop backgrounds
            ShopBackgroundLocalPath,

            // crate icons folder
            CrateIconsLocalPath,

            // wedge icons folder
            WedgeIconsLocalPath,

            // item groups icon folder
            ItemGroupsIconsLocalPath,

            // small material icons folder
            MaterialSmallIconsLocalPath,
            
            // misc folder
            MiscellaneousLocalPath,
            
            // league shield folder
            HomeScreenLeagueShieldLocalPath
        };

        /// <summary>
        /// Cuts the path at its first dot, strips one leading "Assets/" and lowercases the rest.
        /// For example, "Assets/UI/Icons/Skills/Fire.png" becomes "ui/icons/skills/fire". An empty
        /// path gives an empty name, and a null path throws.
        /// </summary>
        public static string AssetPathToBundleName(string assetPath)
        {
            _assetPathSb.Length = 0;

            // This is the first dot anywhere in the path, not just the extension. A dot inside a
            // folder name cuts the path at that folder, so "Assets/a.b/c.png" becomes "a".
            var index = assetPath.IndexOf('.');
            if (index < 0)
            {
                _assetPathSb.Append(assetPath);
            }
            else
            {
                _assetPathSb.Append(assetPath, 0, index);
            }
            
            // The prefix is removed before lowercasing, but the match ignores case, so "assets/"
            // is stripped too.
            return RemoveAssetsLocalPath(_assetPathSb.ToString()).ToLowerInvariant();
        }

        public static string GetPrankSceneBundleName(string sceneName)
        {
            // Pass the scene name without an extension. For example, "Beach" gives
            // "scenes/prank/beach".
            return AssetPathToBundleName(PrankBackgroundScenesLocalPath + sceneName);
        }

        public static string GetCitySceneBundleName(string regionName)
        {
            // For example, "Downtown" gives "scenes/modular_citybuilder/downtown".
            return AssetPathToBundleName(CityScenesLocalPath + regionName);
        }

        /// <summary>
        /// Drops a single leading "Assets/", ignoring case. Any other input is returned unchanged.
        /// </summary>
        private static string RemoveAssetsLocalPath(string assetsLocalPath)
        {
            _removeAssetsSb.Length = 0;
            _removeAssetsSb.Append(assetsLocalPath);
            if (assetsLocalPath.StartsWith(AssetsLocalPath, System.StringComparison.OrdinalIgnoreCase))
            {
                // Removes 7 characters, the length of "Assets/".
                _removeAssetsSb.Remove(0, AssetsLocalPath.Length);
            }

            return _removeAssetsSb.ToString();
        }
        #endregion
    }
}
