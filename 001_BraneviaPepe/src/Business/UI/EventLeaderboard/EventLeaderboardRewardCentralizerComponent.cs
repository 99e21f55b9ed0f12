/*
 * Supplies the test the generic scroll-rect item centralizer applies to reward items: an item
 * qualifies when its highlight binding is true.
 */
using UnityEngine;
using UnityEngine.UI;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class EventLeaderboardRewardCentralizerComponent : GenericScrollRectItemCentralizerComponent<EventLeaderboardInfoRewardViewModel>
    {
        protected override bool Evaluate(EventLeaderboardInfoRewardViewModel item)
        {
            return item.IsHighlightedBinding.Value;
        }
    }
}
