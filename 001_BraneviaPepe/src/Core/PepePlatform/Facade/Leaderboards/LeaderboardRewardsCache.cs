/*
 * Keeps leaderboard reward info in memory, keyed by league id. The first entry stored for an id is
 * kept and later adds for that id are ignored, and lookups of unknown ids return null.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaderboardRewardsCache
    {
        private readonly Dictionary<string, LeaderboardRewardsInfo> _rewards;

        public LeaderboardRewardsCache()
        {
            _rewards = new Dictionary<string, LeaderboardRewardsInfo>();
        }

        public void AddRewards(string leagueId, LeaderboardRewardsInfo rewardsInfo)
        {
            // A null leagueId makes ContainsKey throw ArgumentNullException instead of being
            // stored.
            if (!_rewards.ContainsKey(leagueId))
            {
                _rewards.Add(leagueId, rewardsInfo);
            }
        }

        public LeaderboardRewardsInfo GetRewards(string leagueId)
        {
            LeaderboardRewardsInfo info = null;
            _rewards.TryGetValue(leagueId, out info);
            return info;
        }
    }
}
