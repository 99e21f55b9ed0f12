/*
 * Carries what a promotion popup shows for one league: the league info passed to the demotion
 * message base, its downloaded image, its rewards, whether it is the last popup in the series and
 * whether the series reached a new max league.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaguePromotionMessage : LeagueDemotionMessage
    {
        public Texture2D LeagueImage
        {
            get;
            private set;
        }

        public LeaderboardRewardsInfo Rewards
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by the queue when no promotion indices remain after this league.
        /// </summary>
        public bool IsLastPromotion
        {
            get;
            private set;
        }
        public bool IsNewMaxLeague
        {
            get;
            private set;
        }

        public LeaguePromotionMessage(LeaderboardLeagueInfo info, Texture2D leagueImage, LeaderboardRewardsInfo rewards, bool isLastPromotion, bool isNewMaxLeague)
            : base(info)
        {
            LeagueImage = leagueImage;
            Rewards = rewards;
            IsLastPromotion = isLastPromotion;
            IsNewMaxLeague = isNewMaxLeague;
        }
    }
}
