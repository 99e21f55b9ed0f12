// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Config.Counter;
using Pepe.Client.Services.Transport.Data.Player.Config.Gacha;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Config.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.CharacterPiece;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.Material;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Token;
using Pepe.Client.Services.Transport.Data.Player.Item.Counter.Payment;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Batttle.Competitive;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Batttle.Quickplay;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Coppa;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Leaderboards;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.SoloCrate;
using Pepe.Client.Services.Transport.Data.Player.Item.Goal;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Vanity;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Revenge;
using Pepe.Client.Services.Transport.Data.Player.Item.Region;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Item.Skill;
using Pepe.Client.Services.Transport.Data.Player.Item.Skin;
using Pepe.Client.Services.Transport.Data.Player.Item.Store;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Titles;
using Pepe.Client.Services.Transport.Model;

namespace Pepe.Client.Services.Transport.PlayerModel
{
    public class TClaimBattleLogRewardRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerDefenseLogEntryId { get; set; }
    }

    public class TCleanupResponse : ThriftStruct
    {
    }

    public class TListPlayerCrateResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerCrate> PlayerCrateList { get; set; }
    }

    public class TListPlayerDefenseLogEntryResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerDefenseLogEntry> PlayerDefenseLogEntryList { get; set; }
    }

    public class TListPlayerGoalResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerGoal> PlayerGoalList { get; set; }
    }

    public class TListPlayerModelsByIdsRequest : ThriftStruct
    {
        [ThriftField(1)] public List<string> PlayerModelIds { get; set; }
    }

    public class TListPlayerModelsByModelIdsRequest : ThriftStruct
    {
        [ThriftField(1)] public List<string> ModelIds { get; set; }
    }

    public class TListPlayerModelsRequest : ThriftStruct
    {
    }

    public class TListPlayerModelsResponse : ThriftStruct
    {
        [ThriftField(1)] public TListSharedModelsResponse ModifiedSharedModels { get; set; }
        [ThriftField(2)] public TListPlayerAccountProgressionResponse PlayerAccountProgressionListResponse { get; set; }
        [ThriftField(3)] public TListPlayerActionResponse PlayerActionListResponse { get; set; }
        [ThriftField(4)] public TListPlayerAllianceCrateLiveOpsEventResponse PlayerAllianceCrateLiveOpsEventListResponse { get; set; }
        [ThriftField(5)] public TListPlayerAllianceFeatureResponse PlayerAllianceFeatureListResponse { get; set; }
        [ThriftField(6)] public TListPlayerAllianceResponse PlayerAllianceListResponse { get; set; }
        [ThriftField(7)] public TListPlayerBankFeatureResponse PlayerBankFeatureListResponse { get; set; }
        [ThriftField(8)] public TListPlayerBankResponse PlayerBankListResponse { get; set; }
        [ThriftField(9)] public TListPlayerCharacterResponse PlayerCharacterListResponse { get; set; }
        [ThriftField(10)] public TListPlayerCharacterPieceResponse PlayerCharacterPieceListResponse { get; set; }
        [ThriftField(11)] public TListPlayerCompetitivePlayFeatureResponse PlayerCompetitivePlayFeatureListResponse { get; set; }
        [ThriftField(12)] public TListPlayerCoppaFeatureResponse PlayerCoppaFeatureListResponse { get; set; }
        [ThriftField(13)] public TListPlayerCounterPlayerPaymentResponse PlayerCounterPlayerPaymentListResponse { get; set; }
        [ThriftField(14)] public TListPlayerCrateInjectionLiveOpsEventResponse PlayerCrateInjectionLiveOpsEventListResponse { get; set; }
        [ThriftField(15)] public TListPlayerCrateResponse PlayerCrateListResponse { get; set; }
        [ThriftField(16)] public TListPlayerCurrencyResponse PlayerCurrencyListResponse { get; set; }
        [ThriftField(17)] public TListPlayerDefenseLogEntryResponse PlayerDefenseLogEntryListResponse { get; set; }
        [ThriftField(18)] public TListPlayerDeliveryAreaResponse PlayerDeliveryAreaListResponse { get; set; }
        [ThriftField(19)] public TListPlayerDeliverySlotResponse PlayerDeliverySlotListResponse { get; set; }
        [ThriftField(20)] public TListPlayerGachaPrioritizationResponse PlayerGachaPrioritizationListResponse { get; set; }
        [ThriftField(21)] public TListPlayerGoalResponse PlayerGoalListResponse { get; set; }
        [ThriftField(22)] public TListPlayerHouseResponse PlayerHouseListResponse { get; set; }
        [ThriftField(23)] public TListPlayerLeaderboardFeatureResponse PlayerLeaderboardFeatureListResponse { get; set; }
        [ThriftField(24)] public TListPlayerLiveOpsEventResponse PlayerLiveOpsEventListResponse { get; set; }
        [ThriftField(25)] public TListPlayerMaterialResponse PlayerMaterialListResponse { get; set; }
        [ThriftField(26)] public TListPlayerNpmtRaidResponse PlayerNpmtRaidListResponse { get; set; }
        [ThriftField(27)] public TListPlayerPaymentCounterResponse PlayerPaymentCounterListResponse { get; set; }
        [ThriftField(28)] public TListPlayerPotionResponse PlayerPotionListResponse { get; set; }
        [ThriftField(29)] public TListPlayerQuickPlayFeatureResponse PlayerQuickPlayFeatureListResponse { get; set; }
        [ThriftField(30)] public TListPlayerRaidResponse PlayerRaidListResponse { get; set; }
        [ThriftField(31)] public TListPlayerRegionResponse PlayerRegionListResponse { get; set; }
        [ThriftField(32)] public TListPlayerRevengeResponse PlayerRevengeListResponse { get; set; }
        [ThriftField(33)] public TListPlayerSkillResponse PlayerSkillListResponse { get; set; }
        [ThriftField(34)] public TListPlayerSkinResponse PlayerSkinListResponse { get; set; }
        [ThriftField(35)] public TListPlayerSoloCrateFeatureResponse PlayerSoloCrateFeatureListResponse { get; set; }
        [ThriftField(36)] public TListPlayerStoreResponse PlayerStoreListResponse { get; set; }
        [ThriftField(37)] public TListPlayerTitlesResponse PlayerTitlesListResponse { get; set; }
        [ThriftField(38)] public TListPlayerTokenResponse PlayerTokenListResponse { get; set; }
        [ThriftField(39)] public TListPlayerTutorialConfigResponse PlayerTutorialConfigListResponse { get; set; }
        [ThriftField(40)] public TListPlayerTutorialStepResponse PlayerTutorialStepListResponse { get; set; }
        [ThriftField(41)] public TListPlayerVanityResponse PlayerVanityListResponse { get; set; }
        [ThriftField(42)] public TListScheduledPeriodicRewardResponse ScheduledPeriodicRewardListResponse { get; set; }
    }

    public class TListPlayerNpmtRaidResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerNpmtRaid> PlayerNpmtRaidList { get; set; }
    }

    public class TListPlayerPaymentCounterResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerPaymentCounter> PlayerPaymentCounterList { get; set; }
    }

    public class TListPlayerRevengeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerRevenge> PlayerRevengeList { get; set; }
    }

    public class TListPlayerVanityResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerVanity> PlayerVanityList { get; set; }
    }

    public class TUpdatePlayerItemClientDataRequest : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string PlayerItemId { get; set; }
    }
}
