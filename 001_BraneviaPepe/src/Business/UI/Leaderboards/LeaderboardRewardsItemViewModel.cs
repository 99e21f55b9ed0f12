/*
 * Fills one reward card of a league's reward list from a LeaderboardRewardItemContext. A
 * LeaderboardRewardsRange becomes a rank-range card with localized rank text, highlighted when the
 * leaderboard facade places the player inside that range. Any other reward becomes a promotion
 * card. Both paths merge the reward's guaranteed and possible items into one list bound to the
 * view.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public class LeaderboardRewardsItemViewModel : ViewModel
    {
        public PropertyBinding<string> MyRankRangeText;

        public PropertyBinding<string> RankRangeText;

        public PropertyBinding<List<RewardDrop>> RewardsListBinding;

        public PropertyBinding<bool> IsHighlightedBinding;

        public PropertyBinding<bool> IsPromotionCard;

        private LeaderboardFacade _leaderboardFacade;

        private LocalizationService _localizationService;

        [Header("Localization Keys")]
        [SerializeField]
        private string _myRankLocKey = "leaderboard_panel_rank";

        /// <summary>
        /// Reused on every call; the binding holds this same instance, whose contents are replaced
        /// in place.
        /// </summary>
        private readonly List<RewardDrop> _rewardDrops = new List<RewardDrop>();

        public override void SetData(object data)
        {
            base.SetData(data);

            var context = data as LeaderboardRewardItemContext;
            // Data of any other type leaves the card unchanged after the base call.
            if (context == null)
            {
                return;
            }

            if (_leaderboardFacade == null)
            {
                _leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            }

            var rewardsRange = context.Reward as LeaderboardRewardsRange;
            if (rewardsRange != null)
            {
                SetupRewardsRange(rewardsRange);
                IsHighlightedBinding.Value =
                    _leaderboardFacade.IsPlayerInsideRange(rewardsRange, context.IsPlayerLeagueSelected);
            }
            else
            {
                SetupPromotionReward(context);
            }
        }

        public void OnBeforeSelectLeague()
        {
            RewardsListBinding.Value = null;
        }

        private void SetupRewardsRange(LeaderboardRewardsRange rewardsRange)
        {
            IsPromotionCard.Value = false;
            // Examples: top 5 and bottom 5 give 5; top 10 and bottom -1 give 10+; top 4 and bottom
            // 10 give 4 - 10.
            if (rewardsRange.TopPosition == rewardsRange.BottomPosition)
            {
                RankRangeText.Value = rewardsRange.BottomPosition.ToString();
            }
            else
            {
                RankRangeText.Value = rewardsRange.BottomPosition < 0
                    ? $"{rewardsRange.TopPosition}+"
                    : $"{rewardsRange.TopPosition} - {rewardsRange.BottomPosition}";
            }

            if (_localizationService == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            // The localized rank text is formatted with the rank range text as its argument.
            MyRankRangeText.Value =
                string.Format(_localizationService.Localize(_myRankLocKey), RankRangeText.Value);
            SetupRewardIcons(rewardsRange.Reward);
        }

        private void SetupPromotionReward(LeaderboardRewardItemContext context)
        {
            // The card hides its whole game object when the player was already promoted to that
            // league or is viewing their own league. SetData does not reactivate it.
            if (_leaderboardFacade.HasPlayerBeenPromotedTo(context.LeagueId) || context.IsPlayerLeagueSelected)
            {
                gameObject.SetActive(false);
                return;
            }

            IsHighlightedBinding.Value = false;
            SetupRewardIcons(context.Reward.Reward);
            IsPromotionCard.Value = true;
        }

        private void SetupRewardIcons(GIReward giRewards)
        {
            _rewardDrops.Clear();
            // Guaranteed items come first, then possible items.
            _rewardDrops.AddRange(giRewards.GuaranteedItems);
            _rewardDrops.AddRange(giRewards.PossibleItems);
            RewardsListBinding.Value = _rewardDrops;
        }
    }
}
