// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.PlayerProfileAlliance;

namespace Pepe.Client.Services.Transport.Leaderboards
{
    /// <summary>
    /// Holds the league-leaderboard messages: empty requests for the current league, league info
    /// and player position, keyed requests for rewards and top players, and the responses and
    /// nested records they return. Two pairs of types repeat the same layout.
    /// TCurrentPlayerLeaguesInfo and TPreviousPlayerLeaguesInfo share names, types and ids, as do
    /// TGetPlayerPositionResponse and TGetTopPlayersResponse, so their bytes are identical and only
    /// the enclosing field tells them apart. The ranking entries and reward ranges defined here are
    /// also reused by the event-leaderboard structs.
    /// </summary>
    public class TClaimPromotionRewardsRequest : ThriftStruct
    {
        [ThriftField(1)] public string LeagueId { get; set; }
        [ThriftField(2)] public string RewardId { get; set; }
    }

    public class TCurrentPlayerLeaguesInfo : ThriftStruct
    {
        [ThriftField(1)] public int CurrentLeagueIndex { get; set; }
        [ThriftField(2)] public int MaxLeagueIndex { get; set; }
    }

    /// <summary>
    /// An empty struct still encodes in binary Thrift as the stop marker alone, so this request
    /// body is never zero bytes.
    /// </summary>
    public class TGetCurrentLeagueRequest : ThriftStruct
    {
    }

    public class TGetCurrentLeagueResponse : ThriftStruct
    {
        [ThriftField(1)] public TCurrentPlayerLeaguesInfo CurrentPlayerLeaguesInfo { get; set; }
        [ThriftField(2)] public TPreviousPlayerLeaguesInfo PreviousPlayerLeaguesInfo { get; set; }
    }

    public class TGetLeaguesInformationRequest : ThriftStruct
    {
    }

    public class TGetLeaguesInformationResponse : ThriftStruct
    {
        [ThriftField(1)] public long LastLeaguesUpdate { get; set; }
        [ThriftField(2)] public List<TLeaderboardLeagueInfo> LeaderboardLeagueInfo { get; set; }
    }

    public class TGetPayoutTimeResponse : ThriftStruct
    {
        [ThriftField(1)] public long PayoutFrequency { get; set; }
        [ThriftField(2)] public long PayoutSchedule { get; set; }
    }

    public class TGetPlayerPositionRequest : ThriftStruct
    {
    }

    public class TGetPlayerPositionResponse : ThriftStruct
    {
        [ThriftField(1)] public int CurrentLeagueIndex { get; set; }
        [ThriftField(2)] public long LastLeaguesUpdate { get; set; }
        [ThriftField(3)] public TLeaderboardRankingInfo Ranking { get; set; }
    }

    public class TGetRewardsByLeagueRequest : ThriftStruct
    {
        /// <summary>
        /// This request names its key LeagueIdentifier, while TGetTopPlayersRequest and
        /// TClaimPromotionRewardsRequest use LeagueId. Only the id 1 matters on the wire, so the
        /// names need not agree.
        /// </summary>
        [ThriftField(1)] public string LeagueIdentifier { get; set; }
    }

    public class TGetRewardsByLeagueResponse : ThriftStruct
    {
        [ThriftField(1)] public TReward PromotionRewards { get; set; }
        [ThriftField(2)] public List<TLeaderboardRewardsRange> ScheduledRewards { get; set; }
    }

    public class TGetTopPlayersRequest : ThriftStruct
    {
        [ThriftField(1)] public string LeagueId { get; set; }
    }

    public class TGetTopPlayersResponse : ThriftStruct
    {
        [ThriftField(1)] public int CurrentLeagueIndex { get; set; }
        [ThriftField(2)] public long LastLeaguesUpdate { get; set; }
        [ThriftField(3)] public TLeaderboardRankingInfo Ranking { get; set; }
    }

    public class TLeaderboardEntryInfo : ThriftStruct
    {
        [ThriftField(1)] public string ActiveTitle { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public int Level { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int RankingPosition { get; set; }
        [ThriftField(6)] public int TrophyCount { get; set; }
        /// <summary>
        /// Ids 1 to 6 run in name order and PlayerAlliance breaks that run at 7, so a new field's
        /// id cannot be inferred from its name.
        /// </summary>
        [ThriftField(7)] public TPlayerProfileAlliance PlayerAlliance { get; set; }
    }

    public class TLeaderboardLeagueInfo : ThriftStruct
    {
        /// <summary>
        /// AssetsMap keys are TEAssetType values, which binary Thrift carries as 32-bit integers. A
        /// C# enum variable can hold an integer the enum does not declare, so lookups should not
        /// assume only named keys.
        /// </summary>
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string LeagueIdentifier { get; set; }
        [ThriftField(3)] public string LeagueLocKey { get; set; }
        [ThriftField(4)] public int MinTrophyThreshold { get; set; }
    }

    public class TLeaderboardRankingInfo : ThriftStruct
    {
        [ThriftField(1)] public int CurrentPlayerIndex { get; set; }
        [ThriftField(2)] public List<TLeaderboardEntryInfo> PlayersRanking { get; set; }
    }

    public class TLeaderboardRewardsRange : ThriftStruct
    {
        /// <summary>
        /// FinalBound has id 1 and InitialBound id 2, the reverse of reading order. Nothing here
        /// checks that InitialBound is not above FinalBound.
        /// </summary>
        [ThriftField(1)] public int FinalBound { get; set; }
        [ThriftField(2)] public int InitialBound { get; set; }
        [ThriftField(3)] public TReward Rewards { get; set; }
    }

    public class TPreviousPlayerLeaguesInfo : ThriftStruct
    {
        [ThriftField(1)] public int CurrentLeagueIndex { get; set; }
        [ThriftField(2)] public int MaxLeagueIndex { get; set; }
    }
}
