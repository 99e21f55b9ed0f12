using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.UI.TopBar;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>Which of the top bar's items each state of the screens that show it shows (TopBarItemsConfig: states, items).</summary>
        private static readonly TopBarItemsConfig[] TopBarItems =
        {
            TopBarEntry("HOME", ECurrencyType.Gold, ECurrencyType.Gem, ECurrencyType.Trophy),
            TopBarEntry("CITY_BUILDER,SHOP_BUILDINGS", ECurrencyType.Gold, ECurrencyType.Gem),
            TopBarEntry("SHOP_GENERIC", ECurrencyType.Gold, ECurrencyType.Gem, ECurrencyType.Tickets),
            TopBarEntry("GACHA", ECurrencyType.Tickets, ECurrencyType.GoldenTickets, ECurrencyType.Gem),
            TopBarEntry("GAME_MODES,CHAPTERS,CAMPAIGN", ECurrencyType.Gold, ECurrencyType.Gem, ECurrencyType.CampaignEnergy),
            TopBarEntry("DAILY_CHALLENGES", ECurrencyType.Gem, ECurrencyType.ChallengeEnergy),
        };

        /// <summary>
        /// The top bar over the screens that its configuration names: the currencies (their amounts, the campaign
        /// energy's countdown, the payout timer, the stores' and the energy's buttons) and, at home beside the trophies,
        /// the leaderboards' event button; the event points that fly to it.
        /// </summary>
        private static void TopBarUi(SceneContent scene, GameObject ui)
        {
            string[] states = TopBarItems.SelectMany(entry => entry.States.Split(',')).ToArray();
            var currencies = scene.View(ui, "TopBar", states, typeof(TopCurrenciesViewModel)).GetComponent<TopCurrenciesViewModel>();
            scene.Set(currencies, "_topBarItemsConfiguration", TopBarItems.ToList());
            scene.Set(currencies, "_defaultConfiguration", TopBarEntry("", ECurrencyType.Gold, ECurrencyType.Gem));
            scene.View(ui, "TopLeaderboardEvents", new[] { "HOME" }, typeof(TopLeaderboardEventsViewModel));
            // The event points' feedback ("+N" of a win during an event, RewardDropFeedback): it listens from its Start to
            // its OnDisable, so it is no view that a state hides but stays active over all of them (END_MATCH_*, HOME).
            GameObject points = scene.Child(ui, "EventPointsFeedback", typeof(RectTransform), typeof(EventPointsFeedbackViewModel));
            scene.Serialized(points.GetComponent<EventPointsFeedbackViewModel>(), 0);
            ListOf(scene, points, "EventPoints", typeof(EventPointViewModel));
        }

        private static TopBarItemsConfig TopBarEntry(string states, params ECurrencyType[] items)
        {
            return new TopBarItemsConfig { States = states, ItemsToActivate = new List<ECurrencyType>(items) };
        }
    }
}
