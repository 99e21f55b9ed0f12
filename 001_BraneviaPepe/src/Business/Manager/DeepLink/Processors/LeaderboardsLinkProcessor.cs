/*
 * Opens the LEADERBOARDS state, passing as payload the leaderboard info that
 * EventLeaderboardFacade returns for the link's "eventid" query value, or null when the link has
 * none.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class LeaderboardsLinkProcessor : IDeepLinkProcessor
    {
        public LeaderboardsLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            object payload = null;

            if (url.Query.TryGetValue("eventid", out var eventId))
            {
                payload = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>().GetEventLeaderboardInfo(eventId);
            }

            return new SetUiStatesCommand("LEADERBOARDS", null, payload);
        }
    }
}
