/*
 * Game item kinds with explicit numeric values, so each type keeps its number regardless of
 * declaration order. They cover buildings, characters, recipes, currencies, gacha, alliances,
 * notifications, campaigns and store items.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// Enumeration for the different types of GameItems.
    /// </summary>
    public enum GameItemType
    {
        /// <summary>
        /// Unknown is 0, so default(GameItemType) and any unset field read as Unknown.
        /// </summary>
        Unknown = 0,

        BattleItem = 1,
        Building = 2,
        BuildingBank = 3,
        BuildingHouse = 4,
        BuildingMission = 5,
        Character = 6,
        CharacterPiece = 7,
        Material = 8,
        Potion = 9,
        Region = 10,
        Skill = 11,
        Skin = 12,
        Token = 13,
        Currency = 14,
        /// <summary>
        /// Recipe kinds are spread across the range: 15 to 23 here, then 34, 35, 37, 47 and 61. A
        /// single numeric range check cannot identify all recipes.
        /// </summary>
        RecipeAcquireBuilding = 15,
        RecipeConsumePotion = 16,
        RecipeUnlockCharacter = 17,
        RecipeUpgradeBuilding = 18,
        RecipeUpgradeCharacterLevel = 19,
        RecipeUpgradeCharacterQuality = 20,
        RecipeInstantOpenCrate = 21,
        RecipeOpenCrate = 22,
        RecipeUpgradePlayerLevel = 23,

        // Actions
        Action = 24,

        // New Character Stuff
        CharacterGroup = 25,
        Crate = 26,
        Experience = 27,
        JobAction = 28,
        Job = 29,
        PlayerProgression = 30,
        Vanity = 31,
        Gacha = 32,
        AccountExperience = 33,
        RecipeClaimAction = 34,
        RecipeInstantClaimAction = 35,

        // Level Curve
        LevelCurve = 36,

        RecipeOpenGacha = 37,
        PeriodicReward = 38,
        TutorialConfig = 39,
        CharacterConfig = 40,
        CharacterEvolution = 41,
        GachaConfiguration = 42,

        /// <summary>
        /// Deprecated members keep their numbers, so later values from 44 on do not shift.
        /// </summary>
        DEPRECATED_Revenge = 43,

        ConversionProduct = 44,
        TransactionProduct = 45,
        ExternalPriceReferences = 46,

        RecipeCharacterEvolution = 47,
        GenericItem = 48,
        Reward = 49,
        BattleConfiguration = 50,
        Asset = 51,

        TutorialStep = 52,
        Raid = 53,
        LiveOpsEvent = 54,
        
        // Scriptables, don't change the numbers without migrating assets.
        StoreBadge_deprecated = 55,
        HomeIcon_deprecated = 56,
        Interstitial_deprecated = 57,

        /// <summary>
        /// The alliance, competitive play and bank unlockers sit together at 58 to 60, while
        /// SoloStarCrateUnlocker is at 81.
        /// </summary>
        AllianceUnlocker = 58,
        CompetitivePlayUnlocker = 59,
        BankUnlocker = 60,
        
        RecipeCreateAlliance = 61,
        Alliance = 62,
        AllianceConfig = 63,
        NotificationCategory = 64,
        NotificationContent = 65,
        LocalNotification = 66,

        // Scriptables, don't change the numbers without migrating assets.
        StoreRibbon_deprecated = 67,
        GachaBanner_deprecated = 68,
        AllianceEvent_deprecated = 69,

        PusherConfiguration = 70,
        BattleMode = 71,

        // Scriptables, don't change the numbers without migrating assets.
        CoreCampaign_deprecated = 72,
        /// <summary>
        /// Campaign structure types are Campaign and Stage at 73 and 74, and Chapter and Act at 78
        /// and 79.
        /// </summary>
        Campaign = 73,
        Stage = 74,
        QuickPlayConfiguration_deprecated = 75,
        QuickPlayUnlocker_deprecated = 76,
        QuickPlayBattle_deprecated = 77,

        Chapter = 78,
        Act = 79,
        OfferwallProduct = 80,
        SoloStarCrateUnlocker = 81,
        PlayerTitle = 82,
        LeaderboardPoint = 83,
        /// <summary>
        /// Values run from 0 to 84 with no gaps or repeats, so a new type takes 85.
        /// </summary>
        Store = 84,
    }
}
