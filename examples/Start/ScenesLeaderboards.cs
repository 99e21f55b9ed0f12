using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Business.UI.Inbox;
using Branevia.Pepe.Business.UI.Leaderboards;
using UnityEngine;

namespace Start
{
    /// <summary>scene_ui's content of the inbox and the leaderboards beyond their screens' view models.</summary>
    public static partial class Scenes
    {
        private static readonly string[] CompetitorPlaces = { "_first", "_second", "_third", "_tierFirst", "_tierSecond" };

        /// <summary>
        /// The inbox's content pane beside its list (INBOX), the leaderboards' tabs (LEADERBOARDS), and the
        /// competitors of the competitive leaderboard, its podium and tier places, where its ranking is shown.
        /// </summary>
        private static void LeaderboardsAndInboxUi(SceneContent scene, GameObject ui)
        {
            scene.View(ui, "InboxContent", new[] { "INBOX" }, typeof(InboxContentViewModel));
            scene.View(ui, "EventLeaderboardTabs", new[] { "LEADERBOARDS" }, typeof(EventLeaderboardTabGroupViewModel));
            var leaderboard = ui.GetComponentInChildren<CompetitiveLeaderboardViewModel>(true);
            var competitors = scene.Child(leaderboard.gameObject, "Competitors", typeof(LeaderboardCompetitorsViewModel)).GetComponent<LeaderboardCompetitorsViewModel>();
            foreach (string place in CompetitorPlaces)
            {
                scene.Set(competitors, place, scene.Child(competitors.gameObject, place, typeof(LeaderboardItemViewModel)).GetComponent<LeaderboardItemViewModel>());
            }

            scene.Set(leaderboard, "_competitorsViewModel", competitors);
        }
    }
}
