/*
 * Copies the league name localization key and the player's position from the transport leaderboard
 * data.
 */
using Pepe.Client.Services.Transport.Inbox;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public class InboxMessageLeaderboardsData
    {
        public string LeagueNameLocKey;
        public int PlayerPosition;
        
        public InboxMessageLeaderboardsData(TInboxMessageLeaderboardsData data)
        {
            LeagueNameLocKey = data.LeagueLocKey;
            PlayerPosition = data.PlayerPosition;
        }
    }
}
