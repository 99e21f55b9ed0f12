/*
 * Plain data holder for the leaderboards UI: the selected, previous and next league ids, the
 * player-league and top-league flags, the selected league's info and the current UI state.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public sealed class CompetitiveLeaderboardInfoContext
    {
        public string NextLeagueId;
        public string PreviousLeagueId;
        public string SelectedLeagueId;
        public bool IsPlayerLeagueSelected;
        public bool IsTopLeagueSelected;
        public LeaderboardLeagueInfo SelectedLeaderboardInfo;
        public ELeaderboardsUIState CurrentLeaderboardsUIState;
    }
}
