/*
 * Copies one transport reward range, its initial and final bounds and its rewards wrapped in
 * GIReward, into the client model that EventLeaderboardTier lists.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Leaderboards;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardRewardRange
    {
        public readonly int InitialBound;
        public readonly int FinalBound;
        public readonly GIReward Rewards;

        public EventLeaderboardRewardRange(TLeaderboardRewardsRange rewardRange)
        {
            InitialBound = rewardRange.InitialBound;
            FinalBound = rewardRange.FinalBound;
            Rewards = new GIReward(rewardRange.Rewards);
        }
    }
}
