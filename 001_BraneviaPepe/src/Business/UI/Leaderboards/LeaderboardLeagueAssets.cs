/*
 * Carries a loaded league palette together with the league's display name.
 */
namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public class LeaderboardLeagueAssets
    {
        public LeaderboardPaletteSO Pallete;
        public string LeagueName;
    }
}
