/*
 * Makes the generic scroll-rect centralizer target the leaderboard row whose
 * highlighted-background binding is true.
 */
using Branevia.Pepe.Business.UI.Leaderboards;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public class EventLeaderboardCompetitorCentralizerComponent : GenericScrollRectItemCentralizerComponent<LeaderboardItemViewModel>
    {
        protected override bool Evaluate(LeaderboardItemViewModel item)
        {
            return item.ShowHighlightedBackgroundBinding.Value;
        }
    }
}
