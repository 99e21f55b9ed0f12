/*
 * Carries what a reward tooltip needs: the reward's rect for placement, the game item for its
 * text, and a side hint that defaults to Auto. All three fields are readonly and set at
 * construction.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Rewards
{
    public class ShowRewardTooltipMessage
    {
        public readonly RectTransform RewardRect;
        public readonly GIBaseItem GameItem;
        public readonly ETooltipPositionHint PreferredTooltipPosition;

        public ShowRewardTooltipMessage(RectTransform rect, GIBaseItem gameItem, ETooltipPositionHint preferredTooltipPosition = ETooltipPositionHint.Auto)
        {
            RewardRect = rect;
            GameItem = gameItem;
            PreferredTooltipPosition = preferredTooltipPosition;
        }
    }

}
