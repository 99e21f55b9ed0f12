// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;

namespace Pepe.Client.Services.Transport.Leaderboards.Event
{
    /// <summary>
    /// Defines the event-leaderboard messages as plain property bags: request and response pairs
    /// for listing events, viewing standings and claiming rewards, plus the nested records those
    /// responses carry. The number in each ThriftField attribute, not the property order, pairs a
    /// property with a field on the wire, so ids must stay fixed. Configs describe leagues, tiers
    /// and milestones. Event records and view rows embed competitor records that hold both an
    /// alliance slot and a player slot. No type here holds logic or shared state.
    /// </summary>
    public class TClaimLeaderboardRewardRequest : ThriftStruct
    {
        [ThriftField(1)] public string LeaderboardInstanceId { get; set; }
    }

    public class TClaimLeaderboardRewardResponse : ThriftStruct
    {
        /// <summary>
        /// A 64-bit long, matching the field of the same name at id 6 of TLeaderboardEventInfo. The
        /// int and long properties here stand for Thrift i32 and i64, so switching either one to
        /// int would change the wire type of that field.
        /// </summary>
        [ThriftField(1)] public long EventClaimedEndTimestamp { get; set; }
        /// <summary>
        /// A new response holds null here until the list is set, so readers should guard before
        /// iterating rather than assume an empty list.
        /// </summary>
        [ThriftField(2)] public List<TItemDrop> ItemDropList { get; set; }
    }

    public class TGetLeaderboardsRequest : ThriftStruct
    {
        [ThriftField(1)] public bool RetrieveConfigs { get; set; }
    }

    public class TGetLeaderboardsResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TLeaderboardEventConfig> LeaderboardEventConfigs { get; set; }
        /// <summary>
        /// Event instances come separately from configs. An instance's EventId and a config's Id
        /// are both plain strings, and nothing in these types keeps them matched.
        /// </summary>
        [ThriftField(2)] public List<TLeaderboardEventInfo> LeaderboardEvents { get; set; }
    }

    public class TGetLeaderboardViewRequest : ThriftStruct
    {
        [ThriftField(1)] public string LeaderboardInstanceId { get; set; }
        [ThriftField(2)] public int League { get; set; }
        [ThriftField(3)] public int Size { get; set; }
        [ThriftField(4)] public int StartPoint { get; set; }
    }

    public class TGetLeaderboardViewResponse : ThriftStruct
    {
        /// <summary>
        /// The single CompetitorInformation reuses the type of each LeaderboardView item, so one
        /// record shape serves both the lone entry and the list.
        /// </summary>
        [ThriftField(1)] public TLeaderboardEventCompetitorInformation CompetitorInformation { get; set; }
        [ThriftField(2)] public List<TLeaderboardEventCompetitorInformation> LeaderboardView { get; set; }
    }

    public class TLeaderboardEventAllianceInformation : ThriftStruct
    {
        [ThriftField(1)] public TAllianceInfo AllianceInfo { get; set; }
        [ThriftField(2)] public bool Claimed { get; set; }
        [ThriftField(3)] public int League { get; set; }
        [ThriftField(4)] public int Position { get; set; }
        [ThriftField(5)] public int Score { get; set; }
        [ThriftField(6)] public int Tier { get; set; }
    }

    public class TLeaderboardEventCompetitorInformation : ThriftStruct
    {
        /// <summary>
        /// Both slots are references and either may be null after decoding, so callers should test
        /// each one rather than assume which is filled.
        /// </summary>
        [ThriftField(1)] public TLeaderboardEventAllianceInformation AllianceInformation { get; set; }
        [ThriftField(2)] public TLeaderboardEventPlayerInformation PlayerInformation { get; set; }
    }

    public class TLeaderboardEventConfig : ThriftStruct
    {
        [ThriftField(1)] public bool AllianceBased { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public List<TLeague> Leagues { get; set; }
        [ThriftField(4)] public Dictionary<string, string> LocalizationKeyMap { get; set; }
        [ThriftField(5)] public List<TMilestone> Milestones { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public int Priority { get; set; }
        [ThriftField(8)] public Dictionary<string, int> RewardScoreMap { get; set; }
        [ThriftField(9)] public string ScoreIcon { get; set; }
        [ThriftField(10)] public List<TScoreLocalization> ScoringRulesLocalization { get; set; }
        [ThriftField(11)] public int ViewSize { get; set; }
    }

    public class TLeaderboardEventInfo : ThriftStruct
    {
        [ThriftField(1)] public bool AllianceBased { get; set; }
        [ThriftField(2)] public long ClaimDate { get; set; }
        [ThriftField(3)] public bool Claimed { get; set; }
        [ThriftField(4)] public TLeaderboardEventCompetitorInformation CompetitorInformation { get; set; }
        [ThriftField(5)] public long EndDate { get; set; }
        [ThriftField(6)] public long EventClaimedEndTimestamp { get; set; }
        [ThriftField(7)] public string EventId { get; set; }
        [ThriftField(8)] public string InstanceId { get; set; }
        [ThriftField(9)] public int Priority { get; set; }
        [ThriftField(10)] public long StartDate { get; set; }
    }

    public class TLeaderboardEventPlayerInformation : ThriftStruct
    {
        [ThriftField(1)] public TAllianceInfo AllianceInfo { get; set; }
        [ThriftField(2)] public bool Claimed { get; set; }
        /// <summary>
        /// League, Position, Score and Tier sit at ids 3, 8, 9 and 10 here but at 3, 4, 5 and 6 in
        /// the alliance record, so a shared name never implies a shared id.
        /// </summary>
        [ThriftField(3)] public int League { get; set; }
        [ThriftField(4)] public string PlayerId { get; set; }
        [ThriftField(5)] public int PlayerLevel { get; set; }
        [ThriftField(6)] public string PlayerName { get; set; }
        [ThriftField(7)] public string PlayerTitle { get; set; }
        [ThriftField(8)] public int Position { get; set; }
        [ThriftField(9)] public int Score { get; set; }
        [ThriftField(10)] public int Tier { get; set; }
    }

    public class TLeague : ThriftStruct
    {
        [ThriftField(1)] public string AssetObject { get; set; }
        [ThriftField(2)] public Dictionary<string, string> LocalizationKeyMap { get; set; }
        [ThriftField(3)] public string RibbonColor { get; set; }
        [ThriftField(4)] public int Size { get; set; }
        [ThriftField(5)] public List<TTier> Tiers { get; set; }
        /// <summary>
        /// Ids 1 to 5 run in name order and ids 6 to 9 start a second run, so a new field's id
        /// cannot be derived from its name and must take the next unused number.
        /// </summary>
        [ThriftField(6)] public int CurrentTrophies { get; set; }
        [ThriftField(7)] public int HighestTrophies { get; set; }
        [ThriftField(8)] public string Id { get; set; }
        [ThriftField(9)] public int Position { get; set; }
    }

    public class TMilestone : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<string, string> LocalizationKeyMap { get; set; }
        /// <summary>
        /// TReward is the same reward type held by TLeaderboardRewardsRange.Rewards and
        /// TGetRewardsByLeagueResponse.PromotionRewards.
        /// </summary>
        [ThriftField(2)] public TReward MilestoneReward { get; set; }
        [ThriftField(3)] public int MilestoneScore { get; set; }
        [ThriftField(4)] public string RewardBanner { get; set; }
    }

    public class TScoreLocalization : ThriftStruct
    {
        [ThriftField(1)] public string LocalizationKey { get; set; }
        [ThriftField(2)] public string ScoreText { get; set; }
    }

    public class TTier : ThriftStruct
    {
        [ThriftField(1)] public string BackgroundColor { get; set; }
        [ThriftField(2)] public int LowerBound { get; set; }
        /// <summary>
        /// RewardInfoMap is a List, not a Dictionary. It holds the reward-range type from the
        /// Leaderboards namespace, the same type that ScheduledRewards lists there.
        /// </summary>
        [ThriftField(3)] public List<TLeaderboardRewardsRange> RewardInfoMap { get; set; }
        [ThriftField(4)] public string TierLocalizedTitle { get; set; }
        [ThriftField(5)] public int TierPriority { get; set; }
        [ThriftField(6)] public int UpperBound { get; set; }
    }
}
