/*
 * Fills one row of the event info reward list from an EventLeaderboardInfoRewardContext. SetData
 * ignores any other data, resolves the facade, localization service and LayoutElement the first
 * time it needs them, then sets up either a tier header (name and colour) or a reward row (rank
 * text, drops and highlight). It finishes by setting the row's minimum height to match the row
 * kind.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using ServiceFactory = Frictionless.ServiceFactory;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    [RequireComponent(typeof(LayoutElement))]
    public class EventLeaderboardInfoRewardViewModel : ViewModel
    {
        /// <summary>
        /// Minimum layout heights for reward rows and tier-only rows.
        /// </summary>
        public int RewardMinHeight = 192;
        public int TierMinHeight = 42;

        private EventLeaderboardFacade _eventLeaderboardFacade;
        private LocalizationService _localizationService;
        private LayoutElement _layoutElement;

        private const string _leaderboardPanelRank = "leaderboard_panel_rank";

        public PropertyBinding<bool> IsTierOnly;

        public PropertyBinding<string> TierName;
        public PropertyBinding<Color> TierColor;

        public PropertyBinding<string> RewardRank;
        public PropertyBinding<List<RewardDrop>> RewardDrops;

        public PropertyBinding<bool> IsHighlightedBinding;

        public override void SetData(object data)
        {
            base.SetData(data);
            // Data of any other type leaves all bindings unchanged.
            if (!(data is EventLeaderboardInfoRewardContext context))
            {
                return;
            }

            if (_eventLeaderboardFacade == null)
            {
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
            }

            if (_localizationService == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            if (_layoutElement == null)
            {
                _layoutElement = GetComponent<LayoutElement>();
            }

            IsTierOnly.Value = context.IsTierOnly;

            if (context.IsTierOnly)
            {
                SetupTier(context.Tier);
            }
            else
            {
                SetupReward(context.Reward);
                // The highlight is set only for reward rows, so tier rows keep whatever value they
                // had before.
                IsHighlightedBinding.Value = context.HighlightReward;
            }


            _layoutElement.minHeight = context.IsTierOnly ? TierMinHeight : RewardMinHeight;
        }

        private void SetupTier(EventLeaderboardTier tier)
        {
            // The tier's localized string is formatted with TierPriority as its first argument.
            TierName.Value = string.Format(_localizationService.Localize(tier.TierLocKey), tier.TierPriority);

            // A colour string that does not parse leaves the previous colour in place.
            if (ColorUtility.TryParseHtmlString(tier.BackgroundColor, out Color color))
            {
                TierColor.Value = color;
            }
        }

        private void SetupReward(EventLeaderboardRewardRange rewardRange)
        {
            // The rank label is the localized rank format filled with the facade's formatted rank
            // range.
            RewardRank.Value = string.Format(_localizationService.Localize(_leaderboardPanelRank), _eventLeaderboardFacade.GetFormattedRankRange(rewardRange));
            RewardDrops.Value = _eventLeaderboardFacade.GetRewardDrops(rewardRange.Rewards);
        }
    }
}
