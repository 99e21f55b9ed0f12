/*
 * Converts one transport milestone into a client model with its score threshold, banner, TITLE
 * localization key and rewards wrapped in GIReward. HasRewardBanner is fixed at construction by
 * whether the banner string has content. IsMilestoneAchieved is left for other code to set.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Leaderboards.Event;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardMilestone
    {
        public readonly int MilestoneScore;
        public readonly string RewardBanner;
        public readonly string TitleLocKey;
        public readonly GIReward Rewards;

        public EventLeaderboardMilestone(TMilestone milestone)
        {
            milestone.LocalizationKeyMap.TryGetValue("TITLE", out TitleLocKey);
            MilestoneScore = milestone.MilestoneScore;
            RewardBanner = milestone.RewardBanner;
            Rewards = new GIReward(milestone.MilestoneReward);
            HasRewardBanner = !string.IsNullOrEmpty(RewardBanner);
        }

        public bool IsMilestoneAchieved { get; set; }

        public bool HasRewardBanner { get; }
    }
}
