/*
 * Data for one reward card: the reward, its league id and whether the player's league is selected.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public sealed class LeaderboardRewardItemContext
    {
        public LeaderboardReward Reward;
        public bool IsPlayerLeagueSelected;
        public string LeagueId;
    }
}
