/*
 * Defines a leaderboard sub-service contract and its online implementation, together with the
 * plain data classes that carry league, ranking, reward, promotion and payout results back to
 * callers. Each online method builds a typed request from a success delegate, the shared OnError
 * handler and, for most calls, a delegate that passes the parsed response to the player
 * inventory's cache update. It then submits that request through PepePlatformFacade. Success
 * delegates turn transport objects into the data classes below and invoke the caller's callback,
 * while errors go to OnError rather than to the caller. Initialize has to run before any of those
 * responses arrive, because the cache delegates dereference the inventory it fetches.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;
using Pepe.Client.Services.Transport.PlayerProfileAlliance;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services;
using Pepe.Client.Services;
using Pepe.Client.Services.Service.Leaderboards;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Branevia.Pepe.Common.MVVM.Bindings;

namespace Branevia.Pepe.Core.PepePlatform.Services.Leaderboards
{
    /// <summary>
    /// Every operation reports its result through a success callback instead of a return value, and
    /// none takes an error callback, so failures are handled inside the implementation and callers
    /// only hear about success.
    /// </summary>
    public abstract class BaseLeaderboardService : IClientSubService
    {
        #region Constructors

        protected BaseLeaderboardService(ClientServices pParent)
            : base(pParent) { }

        #endregion

        #region Abstract methods

        public abstract void GetMyLeague(Action<LeaderboardRankingInfo> successCallback);

        public abstract void GetLeagueTopPlayers(string leagueId, Action<LeaderboardRankingInfo> successCallback);

        public abstract void GetLeagues(string playerId, Action<LeaderboardLeagues> successCallback);

        public abstract void CheckPromotion(string playerId, Action<CheckPromotionResponse> successCallback);

        public abstract void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> successCallback);

        public abstract void GetMyLeagueRewards(Action<LeaderboardRewardsInfo> successCallback);

        public abstract void GetPayoutTime(string playerId, Action<LeaderboardPayoutSchedule> successCallback);

        /// <summary>
        /// The callback carries no data, so the caller learns only that the claim went through.
        /// </summary>
        public abstract void ClaimPromotionReward(string leagueId, string rewardId, Action successCallback);

        #endregion
    }

    //dados de busca de promocao do players
    public class CheckPromotionResponse
    {
        /// <summary>
        /// Current is filled from the server's current player league info and Previous from its
        /// previous one, each as a (current index, max index) pair.
        /// </summary>
        public PromotionLeagueInfo Current;
        public PromotionLeagueInfo Previous;

        public CheckPromotionResponse(PromotionLeagueInfo current, PromotionLeagueInfo previous)
        {
            Current = current;
            Previous = previous;
        }

        /// <summary>
        /// Prints Previous before Current, the reverse of field order, for example
        /// "CheckPromotionResponse [Previous:PromotionLeagueInfo [...]/ Current:PromotionLeagueInfo
        /// [...]]".
        /// </summary>
        public override string ToString()
        {
            return new StringBuilder("CheckPromotionResponse [")
                .Append("Previous:").Append(Previous).Append("/ Current:").Append(Current)
                .Append("]").ToString();
        }
    }

    //dados de busca de promocao de um league
    public class PromotionLeagueInfo
    {
        public Int32 MaxLeagueIndex;
        public Int32 CurrentLeagueIndex;

        /// <summary>
        /// Parameters come in (current, max) order, the opposite of the field declarations; because
        /// both are Int32, swapping them at a call site still compiles.
        /// </summary>
        public PromotionLeagueInfo(Int32 currentLeagueIndex, Int32 maxLeagueIndex)
        {
            CurrentLeagueIndex = currentLeagueIndex;
            MaxLeagueIndex = maxLeagueIndex;
        }

        public override string ToString()
        {
            return new StringBuilder("PromotionLeagueInfo [")
                .Append("CurrentLeagueIndex:").Append(CurrentLeagueIndex).Append("/ MaxLeagueIndex:").Append(MaxLeagueIndex)
                .Append("]").ToString();
        }
    }
    /// <summary>
    /// Both public constructors copy the same three values (Source, Palette and Name) from two
    /// different transport types, so the flag and name come out the same whichever type supplied
    /// them.
    /// </summary>
    public sealed class LeaderboardAllianceInfo
    {
        #region Fields


        public readonly AllianceFlagSourceAndPaletteAssetIds FlagAssetIds;

        public readonly String Name;

        #endregion

        #region Constructors

        public LeaderboardAllianceInfo(TAllianceInfo allianceInfo) : this(allianceInfo.Source, allianceInfo.Palette,allianceInfo.Name){}
        public LeaderboardAllianceInfo(TPlayerProfileAlliance allianceInfo) : this(allianceInfo.Source, allianceInfo.Palette, allianceInfo.Name) { }

        private LeaderboardAllianceInfo(string allianceInfoSource,string allianceInfoPalette, string allianceInfoName)
        {
            FlagAssetIds = new AllianceFlagSourceAndPaletteAssetIds(allianceInfoSource, allianceInfoPalette);
            Name = allianceInfoName;
        }

        #endregion
    }
    /// <summary>
    /// AllianceInfo stays null when no alliance is supplied, so readers must check it before
    /// building alliance visuals.
    /// </summary>
    public class LeaderboardCompetitorInfo
    {
        #region Fields

        public readonly String Id;

        public readonly Int32 Position;

        public readonly Int32 Level;

        public readonly string Name;

        public readonly int Score;

        public readonly bool IsCurrentPlayer;

        public readonly String Title;

        public readonly LeaderboardAllianceInfo AllianceInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Shared by the public constructors; it sets every field except AllianceInfo, which each
        /// public overload handles in its own way.
        /// </summary>
        private LeaderboardCompetitorInfo(String id, Int32 position, Int32 level, Int32 score, String name, String title, Boolean isCurrentPlayer)
        {
            Id = id;
            Position = position;
            Level = level;
            Name = name;
            Score = score;
            Title = title;
            IsCurrentPlayer = isCurrentPlayer;
        }
        public LeaderboardCompetitorInfo(String id, Int32 position, Int32 level, Int32 score, String name, String title, TPlayerProfileAlliance alliance, bool isCurrentPlayer)
            :this(id,position, level,score,name,title,isCurrentPlayer)
        {
            // Without this guard, a competitor with no alliance would throw inside
            // LeaderboardAllianceInfo, which reads Source, Palette and Name from its argument.
            if (alliance != null)
            {
                AllianceInfo = new LeaderboardAllianceInfo(alliance);
            }
        }

        public LeaderboardCompetitorInfo(String id, Int32 position, Int32 level, Int32 score, String name, String title, LeaderboardAllianceInfo alliance, bool isCurrentPlayer)
            : this(id, position, level, score, name, title, isCurrentPlayer)
        {
            // Stores the given object as is, null included, with no check.
            AllianceInfo = alliance;
        }

        /// <summary>
        /// Maps transport names onto this model: RankingPosition becomes Position, TrophyCount
        /// becomes Score and ActiveTitle becomes Title, and the alliance goes through the
        /// null-checking overload.
        /// </summary>
        public LeaderboardCompetitorInfo(TLeaderboardEntryInfo obj, Boolean isCurrentPlayer)
            : this(obj.Id, obj.RankingPosition, obj.Level, obj.TrophyCount, obj.Name, obj.ActiveTitle, obj.PlayerAlliance,isCurrentPlayer) { }

        #endregion
    }

    //dados da proxima data de pagamento de rewards
    public class LeaderboardPayoutSchedule
    { 
        /// <summary>
        /// Both values are copied unchanged from the server's PayoutSchedule and PayoutFrequency,
        /// and no unit conversion happens here.
        /// </summary>
        public long PayoutTime;
        public long PayoutInterval;

        public LeaderboardPayoutSchedule(long payoutTime, long payoutInterval)
        {
            PayoutTime = payoutTime;
            PayoutInterval = payoutInterval;
        }
    }
    //Dados dos leagues
    public class LeaderboardLeagues
    {
        #region Constructors

        /// <summary>
        /// The list reference is kept as passed, so its order is the server order that
        /// OnGetLeaguesResponse used to link neighbours.
        /// </summary>
        public LeaderboardLeagues(long lastLeagueInfoUpdate, List<LeaderboardLeagueInfo> leaderboardsLeagueInfo)
        {
            LastLeagueInfoUpdate = lastLeagueInfoUpdate;
            LeaderboardLeaguesInfo = leaderboardsLeagueInfo;
        }

        #endregion

        #region Properties

        public long LastLeagueInfoUpdate { get; private set; }

        public List<LeaderboardLeagueInfo> LeaderboardLeaguesInfo { get; private set; }

        #endregion
    }

    //Dados de um league
    public class LeaderboardLeagueInfo
    {
        #region Constructors

        /// <summary>
        /// The neighbour ids are not in the transport object; OnGetLeaguesResponse derives them
        /// from list order and passes null at either end.
        /// </summary>
        public LeaderboardLeagueInfo(TLeaderboardLeagueInfo obj, string previousLeagueId, string nextLeagueId)
        {
            AssetMap = obj.AssetsMap;
            MinRankTrophies = obj.MinTrophyThreshold;
            LeagueId = obj.LeagueIdentifier;
            NextLeagueId = nextLeagueId;
            PreviousLeagueId = previousLeagueId;
            LeagueNameLocalizationKey = obj.LeagueLocKey;

        }

        #endregion

        #region Properties

        public Dictionary<TEAssetType, string> AssetMap { get; private set; }

        /// <summary>
        /// Copied from MinTrophyThreshold, the trophy count the server gives as this league's
        /// threshold.
        /// </summary>
        public int MinRankTrophies { get; private set; }

        public string LeagueId { get; private set; }

        public string NextLeagueId { get; private set; }

        public string PreviousLeagueId { get; private set; }

        public string LeagueNameLocalizationKey { get; private set; }

        #endregion
    }
    //Dados do rankin do players
    public class LeaderboardRankingInfo
    {
        public readonly List<LeaderboardCompetitorInfo> Players;
        public readonly bool IsCurrentPlayerLeague;
        public readonly Int32 CurrentPlayerIndex;
        public readonly Int32 LeagueIndex;
        public readonly long LastLeagueDataUpdate;

        /// <summary>
        /// playerIndex is an index into playersList, or negative when the current player is not in
        /// it; IsCurrentPlayerLeague is derived from it, so index 0 still counts as present.
        /// </summary>
        public LeaderboardRankingInfo(long lastLeagueDataUpdate, int leagueIndex, List<LeaderboardCompetitorInfo> playersList, Int32 playerIndex)
        {
            Players = playersList;
            CurrentPlayerIndex = playerIndex;
            LastLeagueDataUpdate = lastLeagueDataUpdate;
            LeagueIndex = leagueIndex;
            IsCurrentPlayerLeague = CurrentPlayerIndex >= 0;
        }
    }

    //Dados de um reward
    public class LeaderboardReward
    {
        public LeaderboardReward(GIReward giReward)
        {
            Reward = giReward;
        }

        public GIReward Reward { get; private set; }
    }

    //Dados de um reward que pode ser coletado por um range de classificacao
    public class LeaderboardRewardsRange : LeaderboardReward
    {

        /// <summary>
        /// InitialBound becomes TopPosition and FinalBound becomes BottomPosition, and the range's
        /// reward list is wrapped in one GIReward.
        /// </summary>
        public LeaderboardRewardsRange(TLeaderboardRewardsRange scheduledRewardObj) : base(new GIReward(scheduledRewardObj.Rewards))
        {
            TopPosition = scheduledRewardObj.InitialBound;
            BottomPosition = scheduledRewardObj.FinalBound;
        }

        public int TopPosition { get; private set; }

        public int BottomPosition { get; private set; }
    }

    /// <summary>
    /// Rewards holds the single promotion reward first, if there is one, and then one
    /// LeaderboardRewardsRange per scheduled entry in server order; callers tell the two kinds
    /// apart by type. If both inputs are null the list is empty, not null.
    /// </summary>
    public class LeaderboardRewardsInfo
    {
        public List<LeaderboardReward> Rewards;

        public LeaderboardRewardsInfo(TReward promotionRewardObj, List<TLeaderboardRewardsRange> scheduledRewardsObj)
        {
            Rewards = new List<LeaderboardReward>();

            if (promotionRewardObj != null)
            {
                Rewards.Add(new LeaderboardReward(new GIReward(promotionRewardObj)));
            }

            if (scheduledRewardsObj != null)
            {
                for (int index = 0; index < scheduledRewardsObj.Count; index++)
                {
                    Rewards.Add(new LeaderboardRewardsRange(scheduledRewardsObj[index]));
                }
            }
        }
    }

    /// <summary>
    /// Holds no leaderboard state of its own, only the inventory reference used to refresh cached
    /// data after responses.
    /// </summary>
    public class LeaderboardServiceOnline : BaseLeaderboardService
    {
        private IPlayerInventory _inventory;

        public LeaderboardServiceOnline(ClientServices pParent)
            : base(pParent) { }

        #region BaseClientSubService implementation

        /// <summary>
        /// Must run before any response with a cache delegate arrives, since those delegates call
        /// _inventory directly; it then marks the sub-service Ready.
        /// </summary>
        public override void Initialize()
        {
            _inventory = _parent.Get<IPlayerInventory>();
            Status = EStatus.Ready;
        }

        public override void AfterInitialize() { }

        #endregion

        #region Interface methods

        public override void GetMyLeague(Action<LeaderboardRankingInfo> successCallback)
        {
            // The request carries no league id, so the league is chosen from the requesting
            // player.
            GetPlayerPosition request = new GetPlayerPosition(new TGetPlayerPositionRequest(),
                delegate (TGetPlayerPositionResponse response) { GetMyLeagueSuccess(response, successCallback); },
                OnError,
                delegate (ParsedServiceResponse<TGetPlayerPositionResponse> response) { _inventory.CacheUpdateCallback(response); }
            );
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void GetLeagueTopPlayers(string leagueId, Action<LeaderboardRankingInfo> successCallback)
        {
            // Shares the ranking builder with GetMyLeague, because both responses carry
            // LastLeaguesUpdate, CurrentLeagueIndex and Ranking.
            var request = new GetTopPlayers(new TGetTopPlayersRequest { LeagueId = leagueId },
                    delegate(TGetTopPlayersResponse response) { OnGetLeagueTopPlayersSuccess(response, successCallback); },
                    OnError,
                    delegate(ParsedServiceResponse<TGetTopPlayersResponse> response) { _inventory.CacheUpdateCallback(response); });
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void GetLeagues(string playerId, Action<LeaderboardLeagues> successCallback)
        {
            // No inventory cache delegate is registered here, unlike most of the other calls.
            var request = new GetLeaguesInformation(new TGetLeaguesInformationRequest(),
                delegate(TGetLeaguesInformationResponse response) { OnGetLeaguesResponse(response, successCallback); },
                OnError);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void CheckPromotion(string playerId, Action<CheckPromotionResponse> successCallback)
        {
            var callbackSuccessEvent = new Action<TGetCurrentLeagueResponse>(
                response =>
                {
                    // A missing piece drops the response silently: neither successCallback nor
                    // OnError runs, so a caller waiting on the callback never hears back.
                    if (response == null || response.CurrentPlayerLeaguesInfo == null || response.PreviousPlayerLeaguesInfo == null)
                    {
                        return;
                    }

                    var checkPromotionResponse = new CheckPromotionResponse(
                        new PromotionLeagueInfo(
                            response.CurrentPlayerLeaguesInfo.CurrentLeagueIndex,
                            response.CurrentPlayerLeaguesInfo.MaxLeagueIndex),
                        new PromotionLeagueInfo(
                            response.PreviousPlayerLeaguesInfo.CurrentLeagueIndex,
                            response.PreviousPlayerLeaguesInfo.MaxLeagueIndex)
                    );

                    successCallback(checkPromotionResponse);
                });

            var request = new GetCurrentLeague(
                new TGetCurrentLeagueRequest(),
                callbackSuccessEvent,
                OnError,
                response => { _inventory.CacheUpdateCallback(response); });

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> successCallback)
        {
            var request = new GetRewardsByLeague(new TGetRewardsByLeagueRequest {LeagueIdentifier = leagueId},
                response =>
                {
                    // A null PromotionRewards or ScheduledRewards is tolerated, because
                    // LeaderboardRewardsInfo skips null inputs.
                    successCallback(new LeaderboardRewardsInfo(response.PromotionRewards, response.ScheduledRewards));
                },
                OnError,
                response => { _inventory.CacheUpdateCallback(response); });

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void GetMyLeagueRewards(Action<LeaderboardRewardsInfo> successCallback)
        {
            // Takes no request object and no league id, unlike GetRewards.
            var request = new GetMyLeagueRewards(
                response =>
                {
                    successCallback(new LeaderboardRewardsInfo(response.PromotionRewards, response.ScheduledRewards));
                },
                OnError,
                response => { _inventory.CacheUpdateCallback(response); });

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void GetPayoutTime(string playerId, Action<LeaderboardPayoutSchedule> successCallback)
        {
            var callbackSuccessEvent = new Action<TGetPayoutTimeResponse>(response =>
            {
                // PayoutSchedule maps to PayoutTime and PayoutFrequency to PayoutInterval.
                successCallback(new LeaderboardPayoutSchedule(response.PayoutSchedule, response.PayoutFrequency));
            });

            // Built only from success and error delegates, with no request object and no cache
            // delegate.
            var request = new GetPayoutTime(callbackSuccessEvent, OnError);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void ClaimPromotionReward(string leagueId, string rewardId, Action successCallback)
        {
            var tReqClaimPromotionRewards = new TClaimPromotionRewardsRequest()
            {
                LeagueId = leagueId,
                RewardId = rewardId,
            };

            var request = new ClaimPromotionRewards(
                tReqClaimPromotionRewards,
                reponse => { successCallback(); },
                OnError,
                response => { _inventory.CacheUpdateCallback(response); });
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        #endregion

        #region Private Methods

        private void GetMyLeagueSuccess(TGetPlayerPositionResponse response, Action<LeaderboardRankingInfo> successCallback)
        {
            SetupLeagueResponseAndDispatch(response.LastLeaguesUpdate, response.CurrentLeagueIndex, response.Ranking, successCallback);
        }

        private void OnGetLeagueTopPlayersSuccess(TGetTopPlayersResponse response, Action<LeaderboardRankingInfo> successCallback)
        {
            SetupLeagueResponseAndDispatch(response.LastLeaguesUpdate, response.CurrentLeagueIndex, response.Ranking, successCallback);
        }

        /// <summary>
        /// Turns a transport ranking into LeaderboardRankingInfo and flags the current player. For
        /// example, with positions [41, 42, 43] and CurrentPlayerIndex 1, the player's position is
        /// 42, so the second entry is flagged and index 1 is passed on.
        /// </summary>
        private void SetupLeagueResponseAndDispatch(long lastLeagueDataUpdate, int leagueIndex, TLeaderboardRankingInfo ranking, Action<LeaderboardRankingInfo> successCallback)
        {
            var currentPlayerIndex = -1;
            // A value of -1 or lower means the current player is not in this ranking page.
            if (ranking.CurrentPlayerIndex > -1)
            {
                // Converts the list index into the player's ranking position, because entries are
                // matched by position below rather than by index.
                currentPlayerIndex = ranking.PlayersRanking[ranking.CurrentPlayerIndex].RankingPosition;
            }

            var playerRanking = ranking.PlayersRanking;
            var leaderboardRankingInfo = new List<LeaderboardCompetitorInfo>(ranking.PlayersRanking.Count);
            for (int i = 0; i < playerRanking.Count; i++)
            {
                // Flags each entry whose position equals that value; with no current player the
                // value stays -1, so only an entry reporting position -1 would match.
                leaderboardRankingInfo.Add(new LeaderboardCompetitorInfo(playerRanking[i],playerRanking[i].RankingPosition == currentPlayerIndex));
            }

            // Passes the raw list index rather than the position, so
            // LeaderboardRankingInfo.CurrentPlayerIndex indexes into Players.
            successCallback(new LeaderboardRankingInfo(lastLeagueDataUpdate, leagueIndex, leaderboardRankingInfo, ranking.CurrentPlayerIndex));
        }

        private void OnGetLeaguesResponse(TGetLeaguesInformationResponse response, Action<LeaderboardLeagues> successCallback)
        {
            // When the server sends no league list, successCallback is never invoked and no error
            // is reported.
            if (response.LeaderboardLeagueInfo != null)
            {
                int count = response.LeaderboardLeagueInfo.Count;
                List<LeaderboardLeagueInfo> list = new List<LeaderboardLeagueInfo>(count);
                for (int i = 0; i < count; i++)
                {
                    TLeaderboardLeagueInfo tLeaderboardLeagueInfo = response.LeaderboardLeagueInfo[i];

                    // Links neighbours by list position. For leagues [A, B, C], B gets previous A
                    // and next C, A gets a null previous and C a null next.
                    var previousLeagueId = (i - 1 >= 0 ? response.LeaderboardLeagueInfo[i - 1].LeagueIdentifier : null);
                    var nextLeagueId = (i + 1 < count ? response.LeaderboardLeagueInfo[i + 1].LeagueIdentifier : null);
                    list.Add(new LeaderboardLeagueInfo(tLeaderboardLeagueInfo, previousLeagueId, nextLeagueId));
                }

                successCallback(new LeaderboardLeagues(response.LastLeaguesUpdate, list));
            }
        }

        private void OnError(ErrorResponse response)
        {
            // Logs the custom error type when present and otherwise the response code.
            var errorType = response.customError != null ? response.customError.Type.ToString() : response.Code.ToString();
            Debug.LogWarning(string.Format("[Leaderboard Error]: {0}", errorType));
            // Every failure is mapped in the Leaderboard error group and reported through
            // NotifyCriticalError.
            var serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Leaderboard, response);
            NotifyCriticalError(serviceError);
        }

        #endregion
    }
}
