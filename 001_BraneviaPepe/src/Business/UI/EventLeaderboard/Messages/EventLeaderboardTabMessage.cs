/*
 * Message that carries one event leaderboard info object to its listeners.
 */
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard.Messages
{
    public class EventLeaderboardTabMessage
    {
        public EventLeaderboardInfo Info;
    }
}
