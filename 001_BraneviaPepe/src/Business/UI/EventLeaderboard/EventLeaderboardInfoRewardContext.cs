/*
 * Data for one info-list row: a tier header when IsTierOnly is set, otherwise a rank range with
 * its rewards.
 */
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class EventLeaderboardInfoRewardContext
    {
        public bool HighlightReward;
        public bool IsTierOnly;
        public EventLeaderboardTier Tier;
        public EventLeaderboardRewardRange Reward;
    }
}
