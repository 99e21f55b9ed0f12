using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.Inbox;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Store;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        // TEMP until ground-ui lands.
        private static void TempUi(SceneContent scene, GameObject ui)
        {
            scene.Layer(ui, 0, "DAILY_GOALS", "ACHIEVEMENTS", "EVENT_QUESTS", "INBOX", "LEADERBOARDS");
            scene.Layer(ui, Popups, "STORE_REWARDS_POPUP", "LEADERBOARDS_INFO", "LEADERBOARDS_PROMOTION", "LEADERBOARDS_DEMOTION");
            scene.Layer(ui, 6, "BLOCKER", "BLOCKER_LOADING");
            scene.View(ui, "GoalsViewModel", new[] { "DAILY_GOALS", "ACHIEVEMENTS", "EVENT_QUESTS" }, typeof(GoalsViewModel));
            scene.View(ui, "InboxViewModel", new[] { "INBOX" }, typeof(InboxViewModel));
            scene.View(ui, "CompetitiveLeaderboardViewModel", new[] { "LEADERBOARDS" }, typeof(CompetitiveLeaderboardViewModel));
            scene.View(ui, "StoreRewardsPopupViewModel", new[] { "STORE_REWARDS_POPUP" }, typeof(StoreRewardsPopupViewModel));
        }
    }
}
