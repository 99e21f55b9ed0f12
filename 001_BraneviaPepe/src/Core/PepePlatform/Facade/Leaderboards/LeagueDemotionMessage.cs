using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    /// <summary>
    /// The player has moved down to the league of Info.
    /// </summary>
    public class LeagueDemotionMessage
    {
        public LeaderboardLeagueInfo Info { get; private set; }

        public LeagueDemotionMessage(LeaderboardLeagueInfo info)
        {
            Info = info;
        }
    }
}
