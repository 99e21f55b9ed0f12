/*
 * Asset kinds with explicit values, so each number stays fixed however the members are ordered.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// Defines and enumerates, for convenience, the resources provided for a defined item
    /// </summary>
    public enum EAssetType
    {
        /// <summary>
        /// Unknown is 0, so an uninitialized value reads as Unknown.
        /// </summary>
        Unknown = 0,

        Icon = 1,
        Model = 2,
        Tazo = 3,
        Particle = 4,
        Background = 5,
        DeepLink = 6,
        DescriptionKey = 7,
        Material = 8,
        Sound = 9,
        TitleKey = 10,

        /// <summary>
        /// Gacha-specific entries take the values 11 to 17.
        /// </summary>
        GachaRotationName = 11,
        GachaCharacterGameItemId = 12,
        GachaIsRegionalBool = 13,
        GachaButtonImage = 14,
        GachaSideButton = 15,
        GachaWheel = 16,
        GachaSpinButton = 17,

        RequiredCharactersKey = 18,

        CampaignCoverImage = 19,
        CampaignRegionImage = 20,

        UnlockDescriptionKey = 21,
        
        FindResources           = 22,

        CampaignBannerKey       = 23,
        /// <summary>
        /// Values run from 0 to 24 with no gaps or repeats, so the next entry takes 25.
        /// </summary>
        CampaignBannerAsset     = 24
    }
}
