/*
 * Converts one transport tier into a client model holding its title key, priority, background
 * color, rank bounds, its index within the league and the reward ranges converted from
 * RewardInfoMap. EventLeaderboardLeague supplies the index from the tier's position in its list.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardTier
    {
        public readonly string TierLocKey;
        public readonly int TierPriority;
        public readonly string BackgroundColor;
        public readonly int LowerBound;
        public readonly int UpperBound;
        public readonly int TierIndex;
        public readonly List<EventLeaderboardRewardRange> RewardInfoMap;

        public EventLeaderboardTier(TTier tier, int tierIndex)
        {
            TierLocKey = tier.TierLocalizedTitle;
            TierPriority = tier.TierPriority;
            BackgroundColor = tier.BackgroundColor;
            // Both bounds are shifted down by one, so a server range of 1 to 10 is stored as 0 to
            // 9. Code comparing against these bounds must use the shifted values.
            LowerBound = tier.LowerBound - 1;
            UpperBound = tier.UpperBound - 1;
            TierIndex = tierIndex;
            // A null RewardInfoMap yields an empty list rather than null.
            RewardInfoMap = new List<EventLeaderboardRewardRange>();
            if (tier.RewardInfoMap != null)
            {
                for (int i = 0; i < tier.RewardInfoMap.Count; i++)
                {
                    RewardInfoMap.Add(new EventLeaderboardRewardRange(tier.RewardInfoMap[i]));
                }
            }
        }
    }
}
