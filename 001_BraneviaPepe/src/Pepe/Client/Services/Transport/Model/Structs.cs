// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Game.Config.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Config.Battle.Competitive;
using Pepe.Client.Services.Transport.Data.Game.Config.Character;
using Pepe.Client.Services.Transport.Data.Game.Config.Chat;
using Pepe.Client.Services.Transport.Data.Game.Config.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Game.Config.Notification.Local;
using Pepe.Client.Services.Transport.Data.Game.Config.Tutorial;
using Pepe.Client.Services.Transport.Data.Game.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using Pepe.Client.Services.Transport.Data.Game.Item.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Experience.Account;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.CharacterPiece;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.Material;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Token;
using Pepe.Client.Services.Transport.Data.Game.Item.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.Bank;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.Battle.Competitive;
using Pepe.Client.Services.Transport.Data.Game.Item.Feature.SoloCrate;
using Pepe.Client.Services.Transport.Data.Game.Item.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve.Rewarded;
using Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising;
using Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Notification;
using Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.Data.Game.Item.Pvp.Component.Raid;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Player;
using Pepe.Client.Services.Transport.Data.Game.Item.Region;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.External;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;
using Pepe.Client.Services.Transport.Data.Game.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;

namespace Pepe.Client.Services.Transport.Model
{
    /// <summary>
    /// Groups the client's game-model catalog. Each model kind has one wrapper struct holding a
    /// single list of that kind at field 1, and TListModelsResponse gathers 65 of these wrappers
    /// plus a data-model version string into one reply to the empty TListModelsRequest. In binary
    /// Thrift each nested struct is read whole inside its parent, so the aggregate decodes into
    /// wrappers and each wrapper into its list of items. After decoding, each model kind has three
    /// possible states: a null wrapper, a wrapper whose list is null, or a list of items. A
    /// separate shared-models reply and one liveops event record close the file.
    /// </summary>
    public class TListAccountExperienceResponse : ThriftStruct
    {
        /// <summary>
        /// This list has id 1 inside its wrapper, and the wrapper has its own id 1 in
        /// TListModelsResponse. The two numbers are independent of each other.
        /// </summary>
        [ThriftField(1)] public List<TAccountExperience> AccountExperienceList { get; set; }
    }

    public class TListAccountProgressionResponse : ThriftStruct
    {
        /// <summary>
        /// Every wrapper here puts its only list at id 1, so a wrapper's bytes alone do not tell
        /// which model kind they hold. Only the aggregate field they arrive in does.
        /// </summary>
        [ThriftField(1)] public List<TAccountProgression> AccountProgressionList { get; set; }
    }

    public class TListAcquireBuildingRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// Fills aggregate field 3. Declaration order in this file does not always match the
        /// aggregate's id order, as the next two wrappers show.
        /// </summary>
        [ThriftField(1)] public List<TAcquireBuildingRecipe> AcquireBuildingRecipeList { get; set; }
    }

    public class TListActionResponse : ThriftStruct
    {
        /// <summary>
        /// TListActionResponse is declared before TListActResponse, yet the aggregate gives Act
        /// field 4 and Action field 5, because Act, the shorter name, sorts first.
        /// </summary>
        [ThriftField(1)] public List<TAction> ActionList { get; set; }
    }

    public class TListActResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TAct> ActList { get; set; }
    }

    public class TListAdvertisingProductResponse : ThriftStruct
    {
        /// <summary>
        /// Fills aggregate field 6. A decoded wrapper may still carry a null
        /// AdvertisingProductList, which differs from an empty list and needs its own guard.
        /// </summary>
        [ThriftField(1)] public List<TAdvertisingProduct> AdvertisingProductList { get; set; }
    }

    public class TListAllianceConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TAllianceConfig> AllianceConfigList { get; set; }
    }

    public class TListAllianceCrateLiveOpsEventResponse : ThriftStruct
    {
        /// <summary>
        /// The three alliance-prefixed wrappers fill aggregate fields 7, 8 and 9, and the plain
        /// alliance list fills field 10, in name order.
        /// </summary>
        [ThriftField(1)] public List<TAllianceCrateLiveOpsEvent> AllianceCrateLiveOpsEventList { get; set; }
    }

    public class TListAllianceFeatureResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TAllianceFeature> AllianceFeatureList { get; set; }
    }

    public class TListAllianceResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TAlliance> AllianceList { get; set; }
    }

    public class TListAssetResponse : ThriftStruct
    {
        /// <summary>
        /// Fills field 11. Each property in these wrappers is the element type's name without its T
        /// prefix, plus List, and the aggregate's property adds ListResponse instead.
        /// </summary>
        [ThriftField(1)] public List<TAsset> AssetList { get; set; }
    }

    public class TListBankFeatureResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TBankFeature> BankFeatureList { get; set; }
    }

    public class TListBankResponse : ThriftStruct
    {
        /// <summary>
        /// TBankFeature and TBank travel in separate wrappers at fields 12 and 13, so a reader
        /// needing both must check two members.
        /// </summary>
        [ThriftField(1)] public List<TBank> BankList { get; set; }
    }

    public class TListBattleModesResponse : ThriftStruct
    {
        /// <summary>
        /// TBattleModes keeps its plural element name, so the property is BattleModesList and the
        /// aggregate member is BattleModesListResponse at field 14.
        /// </summary>
        [ThriftField(1)] public List<TBattleModes> BattleModesList { get; set; }
    }

    public class TListCampaignLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCampaignLiveOpsEvent> CampaignLiveOpsEventList { get; set; }
    }

    public class TListCampaignV2Response : ThriftStruct
    {
        /// <summary>
        /// Fills field 16, right after the campaign liveops events at 15. The V2 suffix is part of
        /// the model name and is kept in both property names.
        /// </summary>
        [ThriftField(1)] public List<TCampaignV2> CampaignV2List { get; set; }
    }

    public class TListCarouselBannerLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCarouselBannerLiveOpsEvent> CarouselBannerLiveOpsEventList { get; set; }
    }

    public class TListChapterResponse : ThriftStruct
    {
        /// <summary>
        /// Chapters fill field 18 and are listed independently of the campaign and stage wrappers
        /// at 16 and 55; nothing here nests one inside another.
        /// </summary>
        [ThriftField(1)] public List<TChapter> ChapterList { get; set; }
    }

    public class TListCharacterConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCharacterConfig> CharacterConfigList { get; set; }
    }

    public class TListCharacterPieceResponse : ThriftStruct
    {
        /// <summary>
        /// TListCharacterPieceResponse is declared before TListCharacterResponse, but the aggregate
        /// gives characters field 20 and pieces field 21. The character config list takes 19.
        /// </summary>
        [ThriftField(1)] public List<TCharacterPiece> CharacterPieceList { get; set; }
    }

    public class TListCharacterResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCharacter> CharacterList { get; set; }
    }

    public class TListClaimActionRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// Claim-action recipes fill field 22, separate from the instant claim-action recipes at
        /// field 37.
        /// </summary>
        [ThriftField(1)] public List<TClaimActionRecipe> ClaimActionRecipeList { get; set; }
    }

    public class TListCompetitivePlayConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCompetitivePlayConfig> CompetitivePlayConfigList { get; set; }
    }

    public class TListCompetitivePlayFeatureResponse : ThriftStruct
    {
        /// <summary>
        /// The competitive-play config and feature wrappers fill fields 23 and 24.
        /// </summary>
        [ThriftField(1)] public List<TCompetitivePlayFeature> CompetitivePlayFeatureList { get; set; }
    }

    public class TListConsumePotionRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TConsumePotionRecipe> ConsumePotionRecipeList { get; set; }
    }

    public class TListConversionProductResponse : ThriftStruct
    {
        /// <summary>
        /// Fills field 26. Conversion, advertising and transaction products and external price
        /// references each have their own wrapper, at fields 26, 6, 58 and 32.
        /// </summary>
        [ThriftField(1)] public List<TConversionProduct> ConversionProductList { get; set; }
    }

    public class TListCrateInjectionLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCrateInjectionLiveOpsEvent> CrateInjectionLiveOpsEventList { get; set; }
    }

    public class TListCrateResponse : ThriftStruct
    {
        /// <summary>
        /// Crate items fill aggregate field 28. The shared crate list is not here but in
        /// TListSharedModelsResponse.
        /// </summary>
        [ThriftField(1)] public List<TCrate> CrateList { get; set; }
    }

    public class TListCreateAllianceRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCreateAllianceRecipe> CreateAllianceRecipeList { get; set; }
    }

    public class TListCurrencyResponse : ThriftStruct
    {
        /// <summary>
        /// Currencies fill field 30, the last wrapper before the aggregate's DataModelVersion
        /// string at 31.
        /// </summary>
        [ThriftField(1)] public List<TCurrency> CurrencyList { get; set; }
    }

    public class TListExternalPriceReferencesResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TExternalPriceReferences> ExternalPriceReferencesList { get; set; }
    }

    public class TListGachaPrioritizationResponse : ThriftStruct
    {
        /// <summary>
        /// Declared before TListGachaResponse, yet it fills field 34 while gachas fill field 33.
        /// </summary>
        [ThriftField(1)] public List<TGachaPrioritization> GachaPrioritizationList { get; set; }
    }

    public class TListGachaResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TGacha> GachaList { get; set; }
    }

    public class TListGenericItemResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TGenericItem> GenericItemList { get; set; }
    }

    public class TListHouseResponse : ThriftStruct
    {
        /// <summary>
        /// Houses fill field 36 and generic items field 35.
        /// </summary>
        [ThriftField(1)] public List<THouse> HouseList { get; set; }
    }

    public class TListInstantClaimActionRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TInstantClaimActionRecipe> InstantClaimActionRecipeList { get; set; }
    }

    public class TListInstantOpenCrateRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// Instant-open crate recipes fill field 38, separate from the open-crate recipes at field
        /// 45.
        /// </summary>
        [ThriftField(1)] public List<TInstantOpenCrateRecipe> InstantOpenCrateRecipeList { get; set; }
    }

    public class TListLevelCurveResponse : ThriftStruct
    {
        /// <summary>
        /// Level curves fill field 39. Rewarded level curves have their own wrapper at field 53.
        /// </summary>
        [ThriftField(1)] public List<TLevelCurve> LevelCurveList { get; set; }
    }

    public class TListLocalNotificationResponse : ThriftStruct
    {
        /// <summary>
        /// Local notifications fill field 40 and notification content fills field 44, in separate
        /// wrappers.
        /// </summary>
        [ThriftField(1)] public List<TLocalNotification> LocalNotificationList { get; set; }
    }

    public class TListMaterialResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TMaterial> MaterialList { get; set; }
    }

    public class TListMerchandisingLiveOpsEventResponse : ThriftStruct
    {
        /// <summary>
        /// Its element type, TMerchandisingLiveOpsEvent, is the record at the end of this file.
        /// This wrapper fills aggregate field 42.
        /// </summary>
        [ThriftField(1)] public List<TMerchandisingLiveOpsEvent> MerchandisingLiveOpsEventList { get; set; }
    }

    /// <summary>
    /// An empty request. In binary Thrift it still encodes as the struct stop marker alone, so even
    /// this body is never zero bytes.
    /// </summary>
    public class TListModelsRequest : ThriftStruct
    {
    }

    /// <summary>
    /// Ids 1 to 66 follow the order of the model names, with a shorter name ahead of one it
    /// prefixes, as with Act at 4 before Action at 5. A new member must take an unused id such as
    /// 67, because the ids, not the property order, pair each value with the server's field.
    /// </summary>
    public class TListModelsResponse : ThriftStruct
    {
        [ThriftField(1)] public TListAccountExperienceResponse AccountExperienceListResponse { get; set; }
        [ThriftField(2)] public TListAccountProgressionResponse AccountProgressionListResponse { get; set; }
        [ThriftField(3)] public TListAcquireBuildingRecipeResponse AcquireBuildingRecipeListResponse { get; set; }
        [ThriftField(4)] public TListActResponse ActListResponse { get; set; }
        [ThriftField(5)] public TListActionResponse ActionListResponse { get; set; }
        [ThriftField(6)] public TListAdvertisingProductResponse AdvertisingProductListResponse { get; set; }
        [ThriftField(7)] public TListAllianceConfigResponse AllianceConfigListResponse { get; set; }
        [ThriftField(8)] public TListAllianceCrateLiveOpsEventResponse AllianceCrateLiveOpsEventListResponse { get; set; }
        [ThriftField(9)] public TListAllianceFeatureResponse AllianceFeatureListResponse { get; set; }
        [ThriftField(10)] public TListAllianceResponse AllianceListResponse { get; set; }
        [ThriftField(11)] public TListAssetResponse AssetListResponse { get; set; }
        [ThriftField(12)] public TListBankFeatureResponse BankFeatureListResponse { get; set; }
        [ThriftField(13)] public TListBankResponse BankListResponse { get; set; }
        [ThriftField(14)] public TListBattleModesResponse BattleModesListResponse { get; set; }
        [ThriftField(15)] public TListCampaignLiveOpsEventResponse CampaignLiveOpsEventListResponse { get; set; }
        [ThriftField(16)] public TListCampaignV2Response CampaignV2ListResponse { get; set; }
        [ThriftField(17)] public TListCarouselBannerLiveOpsEventResponse CarouselBannerLiveOpsEventListResponse { get; set; }
        [ThriftField(18)] public TListChapterResponse ChapterListResponse { get; set; }
        [ThriftField(19)] public TListCharacterConfigResponse CharacterConfigListResponse { get; set; }
        [ThriftField(20)] public TListCharacterResponse CharacterListResponse { get; set; }
        [ThriftField(21)] public TListCharacterPieceResponse CharacterPieceListResponse { get; set; }
        [ThriftField(22)] public TListClaimActionRecipeResponse ClaimActionRecipeListResponse { get; set; }
        [ThriftField(23)] public TListCompetitivePlayConfigResponse CompetitivePlayConfigListResponse { get; set; }
        [ThriftField(24)] public TListCompetitivePlayFeatureResponse CompetitivePlayFeatureListResponse { get; set; }
        [ThriftField(25)] public TListConsumePotionRecipeResponse ConsumePotionRecipeListResponse { get; set; }
        [ThriftField(26)] public TListConversionProductResponse ConversionProductListResponse { get; set; }
        [ThriftField(27)] public TListCrateInjectionLiveOpsEventResponse CrateInjectionLiveOpsEventListResponse { get; set; }
        [ThriftField(28)] public TListCrateResponse CrateListResponse { get; set; }
        [ThriftField(29)] public TListCreateAllianceRecipeResponse CreateAllianceRecipeListResponse { get; set; }
        [ThriftField(30)] public TListCurrencyResponse CurrencyListResponse { get; set; }
        /// <summary>
        /// DataModelVersion is the only member that is not a list wrapper. It sits at 31, in name
        /// order between Currency and ExternalPriceReferences, and is null in a new instance.
        /// </summary>
        [ThriftField(31)] public string DataModelVersion { get; set; }
        [ThriftField(32)] public TListExternalPriceReferencesResponse ExternalPriceReferencesListResponse { get; set; }
        [ThriftField(33)] public TListGachaResponse GachaListResponse { get; set; }
        [ThriftField(34)] public TListGachaPrioritizationResponse GachaPrioritizationListResponse { get; set; }
        [ThriftField(35)] public TListGenericItemResponse GenericItemListResponse { get; set; }
        [ThriftField(36)] public TListHouseResponse HouseListResponse { get; set; }
        [ThriftField(37)] public TListInstantClaimActionRecipeResponse InstantClaimActionRecipeListResponse { get; set; }
        [ThriftField(38)] public TListInstantOpenCrateRecipeResponse InstantOpenCrateRecipeListResponse { get; set; }
        [ThriftField(39)] public TListLevelCurveResponse LevelCurveListResponse { get; set; }
        [ThriftField(40)] public TListLocalNotificationResponse LocalNotificationListResponse { get; set; }
        [ThriftField(41)] public TListMaterialResponse MaterialListResponse { get; set; }
        [ThriftField(42)] public TListMerchandisingLiveOpsEventResponse MerchandisingLiveOpsEventListResponse { get; set; }
        /// <summary>
        /// Fields 43 onward use wrapper types declared later in this file. C# allows that order,
        /// and only the ids fix the layout.
        /// </summary>
        [ThriftField(43)] public TListNewWheelsLiveOpsEventResponse NewWheelsLiveOpsEventListResponse { get; set; }
        [ThriftField(44)] public TListNotificationContentResponse NotificationContentListResponse { get; set; }
        [ThriftField(45)] public TListOpenCrateRecipeResponse OpenCrateRecipeListResponse { get; set; }
        [ThriftField(46)] public TListOpenGachaRecipeResponse OpenGachaRecipeListResponse { get; set; }
        [ThriftField(47)] public TListPeriodicRewardTypeResponse PeriodicRewardTypeListResponse { get; set; }
        [ThriftField(48)] public TListPotionResponse PotionListResponse { get; set; }
        [ThriftField(49)] public TListPusherConfigResponse PusherConfigListResponse { get; set; }
        [ThriftField(50)] public TListRaidResponse RaidListResponse { get; set; }
        [ThriftField(51)] public TListRegionResponse RegionListResponse { get; set; }
        [ThriftField(52)] public TListRewardResponse RewardListResponse { get; set; }
        [ThriftField(53)] public TListRewardedLevelCurveResponse RewardedLevelCurveListResponse { get; set; }
        [ThriftField(54)] public TListSoloCrateFeatureResponse SoloCrateFeatureListResponse { get; set; }
        [ThriftField(55)] public TListStageResponse StageListResponse { get; set; }
        [ThriftField(56)] public TListStoreOffersLiveOpsEventResponse StoreOffersLiveOpsEventListResponse { get; set; }
        [ThriftField(57)] public TListTokenResponse TokenListResponse { get; set; }
        [ThriftField(58)] public TListTransactionProductResponse TransactionProductListResponse { get; set; }
        [ThriftField(59)] public TListTutorialConfigResponse TutorialConfigListResponse { get; set; }
        [ThriftField(60)] public TListTutorialStepResponse TutorialStepListResponse { get; set; }
        [ThriftField(61)] public TListUnlockCharacterRecipeResponse UnlockCharacterRecipeListResponse { get; set; }
        [ThriftField(62)] public TListUpgradeBuildingRecipeResponse UpgradeBuildingRecipeListResponse { get; set; }
        [ThriftField(63)] public TListUpgradeCharacterEvolutionRecipeResponse UpgradeCharacterEvolutionRecipeListResponse { get; set; }
        [ThriftField(64)] public TListUpgradeCharacterLevelRecipeResponse UpgradeCharacterLevelRecipeListResponse { get; set; }
        [ThriftField(65)] public TListUpgradeCharacterQualityRecipeResponse UpgradeCharacterQualityRecipeListResponse { get; set; }
        /// <summary>
        /// Field 66 is the highest id in use, held by the player-level upgrade recipes.
        /// </summary>
        [ThriftField(66)] public TListUpgradePlayerLevelRecipeResponse UpgradePlayerLevelRecipeListResponse { get; set; }
    }

    public class TListNewWheelsLiveOpsEventResponse : ThriftStruct
    {
        /// <summary>
        /// New-wheels liveops events fill field 43, and this is the first wrapper declared after
        /// the aggregate.
        /// </summary>
        [ThriftField(1)] public List<TNewWheelsLiveOpsEvent> NewWheelsLiveOpsEventList { get; set; }
    }

    public class TListNotificationContentResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TNotificationContent> NotificationContentList { get; set; }
    }

    public class TListOpenCrateRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TOpenCrateRecipe> OpenCrateRecipeList { get; set; }
    }

    public class TListOpenGachaRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// Open-crate and open-gacha recipes fill fields 45 and 46.
        /// </summary>
        [ThriftField(1)] public List<TOpenGachaRecipe> OpenGachaRecipeList { get; set; }
    }

    public class TListPeriodicRewardTypeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPeriodicRewardType> PeriodicRewardTypeList { get; set; }
    }

    public class TListPotionResponse : ThriftStruct
    {
        /// <summary>
        /// Potions fill field 48, separate from the consume-potion recipes at field 25.
        /// </summary>
        [ThriftField(1)] public List<TPotion> PotionList { get; set; }
    }

    public class TListPusherConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPusherConfig> PusherConfigList { get; set; }
    }

    public class TListRaidResponse : ThriftStruct
    {
        /// <summary>
        /// Raids fill field 50 and regions field 51.
        /// </summary>
        [ThriftField(1)] public List<TRaid> RaidList { get; set; }
    }

    public class TListRegionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TRegion> RegionList { get; set; }
    }

    public class TListRewardedLevelCurveResponse : ThriftStruct
    {
        /// <summary>
        /// Declared before TListRewardResponse, yet rewards fill field 52 and rewarded level curves
        /// field 53, with the shorter Reward name first.
        /// </summary>
        [ThriftField(1)] public List<TRewardedLevelCurve> RewardedLevelCurveList { get; set; }
    }

    public class TListRewardResponse : ThriftStruct
    {
        /// <summary>
        /// TReward here is the same type held by the leaderboard milestone, reward-range and
        /// promotion-reward fields.
        /// </summary>
        [ThriftField(1)] public List<TReward> RewardList { get; set; }
    }

    /// <summary>
    /// Not a member of TListModelsResponse. Its one field holds a shared crate list wrapper, so
    /// shared crates cannot arrive inside that aggregate.
    /// </summary>
    public class TListSharedModelsResponse : ThriftStruct
    {
        [ThriftField(1)] public TListSharedCrateResponse SharedCrateListResponse { get; set; }
    }

    public class TListSoloCrateFeatureResponse : ThriftStruct
    {
        /// <summary>
        /// Solo-crate features fill field 54 and stages field 55.
        /// </summary>
        [ThriftField(1)] public List<TSoloCrateFeature> SoloCrateFeatureList { get; set; }
    }

    public class TListStageResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TStage> StageList { get; set; }
    }

    public class TListStoreOffersLiveOpsEventResponse : ThriftStruct
    {
        /// <summary>
        /// Store-offer liveops events fill field 56, tokens 57 and transaction products 58.
        /// </summary>
        [ThriftField(1)] public List<TStoreOffersLiveOpsEvent> StoreOffersLiveOpsEventList { get; set; }
    }

    public class TListTokenResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TToken> TokenList { get; set; }
    }

    public class TListTransactionProductResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TTransactionProduct> TransactionProductList { get; set; }
    }

    public class TListTutorialConfigResponse : ThriftStruct
    {
        /// <summary>
        /// Tutorial configs and tutorial steps fill fields 59 and 60, in separate wrappers.
        /// </summary>
        [ThriftField(1)] public List<TTutorialConfig> TutorialConfigList { get; set; }
    }

    public class TListTutorialStepResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TTutorialStep> TutorialStepList { get; set; }
    }

    public class TListUnlockCharacterRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// Unlock-character recipes fill field 61, and the five upgrade-recipe wrappers after it
        /// fill 62 to 66.
        /// </summary>
        [ThriftField(1)] public List<TUnlockCharacterRecipe> UnlockCharacterRecipeList { get; set; }
    }

    public class TListUpgradeBuildingRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TUpgradeBuildingRecipe> UpgradeBuildingRecipeList { get; set; }
    }

    public class TListUpgradeCharacterEvolutionRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TUpgradeCharacterEvolutionRecipe> UpgradeCharacterEvolutionRecipeList { get; set; }
    }

    public class TListUpgradeCharacterLevelRecipeResponse : ThriftStruct
    {
        /// <summary>
        /// The three character upgrade recipe kinds, evolution, level and quality, fill fields 63,
        /// 64 and 65 in name order.
        /// </summary>
        [ThriftField(1)] public List<TUpgradeCharacterLevelRecipe> UpgradeCharacterLevelRecipeList { get; set; }
    }

    public class TListUpgradeCharacterQualityRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TUpgradeCharacterQualityRecipe> UpgradeCharacterQualityRecipeList { get; set; }
    }

    public class TListUpgradePlayerLevelRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TUpgradePlayerLevelRecipe> UpgradePlayerLevelRecipeList { get; set; }
    }

    /// <summary>
    /// The only item record in this file. The aggregate carries its list wrapper at field 42.
    /// </summary>
    public class TMerchandisingLiveOpsEvent : ThriftStruct
    {
        /// <summary>
        /// Duration is a 64-bit long and Priority a 32-bit int, and the code gives Duration no
        /// unit.
        /// </summary>
        [ThriftField(1)] public long Duration { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        /// <summary>
        /// A C# Dictionary keeps each key once, so a decoded map with a repeated string key cannot
        /// keep both values.
        /// </summary>
        [ThriftField(3)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int Priority { get; set; }
    }
}
