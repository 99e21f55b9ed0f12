/*
 * Carries an event's info and its top competitors to the claim-rewards screen; Finalists starts
 * empty and the screen reads at most four entries.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public sealed class EventLeaderboardClaimRewardsContext
    {
        public readonly List<BaseEventLeaderboardCompetitor> Finalists;
        public readonly EventLeaderboardInfo EventInfo;

        public EventLeaderboardClaimRewardsContext(EventLeaderboardInfo eventInfo)
        {
            this.EventInfo = eventInfo;
            Finalists = new List<BaseEventLeaderboardCompetitor>(4);
        }
    }
}
