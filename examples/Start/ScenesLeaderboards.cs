using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Business.UI.Inbox;
using UnityEngine;

namespace Start
{
    /// <summary>scene_ui's content of the inbox and the leaderboards beyond their screens' view models.</summary>
    public static partial class Scenes
    {
        /// <summary>The inbox's content pane beside its list (INBOX) and the leaderboards' tabs (LEADERBOARDS).</summary>
        private static void LeaderboardsAndInboxUi(SceneContent scene, GameObject ui)
        {
            scene.View(ui, "InboxContent", new[] { "INBOX" }, typeof(InboxContentViewModel));
            scene.View(ui, "EventLeaderboardTabs", new[] { "LEADERBOARDS" }, typeof(EventLeaderboardTabGroupViewModel));
        }
    }
}
