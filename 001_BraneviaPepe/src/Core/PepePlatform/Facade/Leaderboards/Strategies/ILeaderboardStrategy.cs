/*
 * Leaderboard strategy contract covering league lookup by index or id, rank and top-player
 * queries, rewards, promotion claims, and payout timing with its local notification. Queries hand
 * their results to a success callback; none of the signatures has a failure callback.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards.Strategies
{
    public interface ILeaderboardStrategy
    {
        bool IsTrophyAmountDirty { get; }
        
        void Dispose();
        
        void GetMyLeagueRankInfo(Action<LeaderboardRankingInfo> successCallback);
        
        void GetLeagueTopPlayers(string leagueId, Action<LeaderboardRankingInfo> successCallback);
        
        string GetTopLeague();
        
        bool HasLeagues();
        
        LeaderboardLeagueInfo GetLeagueByIndex(int index);
        
        void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> successCallback);

        /// <summary>
        /// Returns the time until the next payout and sets isClaimPeriod through an out parameter,
        /// which every implementation must assign.
        /// </summary>
        TimeSpan GetNextPayoutTime(out bool isClaimPeriod);
        
        void UpdatePayoutLocalNotification(long lastPayoutArrivalTime);
        
        bool HasPlayerBeenPromotedTo(string leagueId);
        
        void ClaimPromotionReward(string leagueId, string rewardId, Action successCallback);
        
        int GetIndexByLeague(string id);
        
        LeaderboardLeagueInfo GetLeague(string leagueId);
    }
}
