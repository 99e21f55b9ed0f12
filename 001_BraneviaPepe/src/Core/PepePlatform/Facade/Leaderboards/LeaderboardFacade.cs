using System;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards.Strategies;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    /// <summary>
    /// The competitive leaderboard: its leagues, the player's league and rank in it, the rewards of
    /// each league and the payout time. Until the player has the leaderboard feature it holds no
    /// leagues.
    /// </summary>
    public class LeaderboardFacade
    {
        private ILeaderboardStrategy _strategy = new LeaderboardStrategyEmpty();

        /// <summary>
        /// Called once the player's league is known after Initialize.
        /// </summary>
        public Action LeaderboardReadyCallback;

        public bool Initialized { get; private set; }

        public string PlayerLeagueId { get; private set; }

        /// <summary>
        /// The player's own entry in the league's ranking.
        /// </summary>
        public LeaderboardCompetitorInfo CompetitorInfo { get; private set; }

        public bool IsTrophyAmountDirty
        {
            get { return _strategy.IsTrophyAmountDirty; }
        }

        /// <summary>
        /// Starts the leaderboard for the player, when the player has it, and asks for the player's
        /// league.
        /// </summary>
        public void Initialize()
        {
            _strategy.Dispose();
            Initialized = false;
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            if (!inventory.IsPlayerFeatureAvailable(PlayerFeatureType.Leaderboards))
            {
                _strategy = new LeaderboardStrategyEmpty();
                return;
            }

            _strategy = new LeaderboardStrategy(AccountSystem.Instance.Owner);
            GetLeagueRankInfo(null, info =>
            {
                Initialized = true;
                if (LeaderboardReadyCallback != null)
                {
                    LeaderboardReadyCallback();
                }
            });
        }

        /// <summary>
        /// The ranking of the league; with no league id or the player's own league's, the ranking of the
        /// player's own league, which refreshes the player's league and entry.
        /// </summary>
        public void GetLeagueRankInfo(string leagueId, Action<LeaderboardRankingInfo> callback)
        {
            if (leagueId != null && leagueId != PlayerLeagueId)
            {
                _strategy.GetLeagueTopPlayers(leagueId, callback);
                return;
            }

            _strategy.GetMyLeagueRankInfo(info =>
            {
                if (info != null)
                {
                    var league = _strategy.GetLeagueByIndex(info.LeagueIndex);
                    if (league != null)
                    {
                        PlayerLeagueId = league.LeagueId;
                    }

                    if (info.CurrentPlayerIndex >= 0 && info.CurrentPlayerIndex < info.Players.Count)
                    {
                        CompetitorInfo = info.Players[info.CurrentPlayerIndex];
                    }
                }

                if (callback != null)
                {
                    callback(info);
                }
            });
        }

        public bool HasLeagues()
        {
            return _strategy.HasLeagues();
        }

        public string GetTopLeague()
        {
            return _strategy.GetTopLeague();
        }

        public LeaderboardLeagueInfo GetLeague(string leagueId)
        {
            return _strategy.GetLeague(leagueId);
        }

        public LeaderboardLeagueInfo GetLeagueByIndex(int index)
        {
            return _strategy.GetLeagueByIndex(index);
        }

        public int GetIndexByLeague(string leagueId)
        {
            return _strategy.GetIndexByLeague(leagueId);
        }

        public void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> callback)
        {
            _strategy.GetRewards(leagueId, callback);
        }

        public bool HasPlayerBeenPromotedTo(string leagueId)
        {
            return _strategy.HasPlayerBeenPromotedTo(leagueId);
        }

        public void ClaimPromotionReward(string leagueId, string rewardId, Action callback)
        {
            _strategy.ClaimPromotionReward(leagueId, rewardId, callback);
        }

        /// <summary>
        /// Time left until the next payout of the rewards.
        /// </summary>
        public TimeSpan GetPayoutTime(out bool isClaimPeriod)
        {
            return _strategy.GetNextPayoutTime(out isClaimPeriod);
        }

        /// <summary>
        /// True when the player's rank in the league shown falls in the reward range.
        /// </summary>
        public bool IsPlayerInsideRange(LeaderboardRewardsRange range, bool isPlayerLeagueSelected)
        {
            return isPlayerLeagueSelected && CompetitorInfo != null &&
                   CompetitorInfo.Position >= range.TopPosition && CompetitorInfo.Position <= range.BottomPosition;
        }

        public static void LoadLeaderboardLeagueAssets(LeaderboardLeaguePalleteLoader loader, LeaderboardLeagueInfo league,
            Action<LeaderboardLeagueAssets, string> onLoaded)
        {
            loader.LoadLeagueAssetsAsync(league.AssetMap, onLoaded);
        }
    }
}
