/*
 * Three tests drive the running game through a shared GameFixture and check the effects on the
 * fixture's server and on the device's scheduled notifications. The first test checks that
 * analytics events recorded on the client reach the server in batches tagged with the registered
 * device token once the app pauses. The second checks that the lapsed and idle-task notifications
 * are scheduled with their timers and that the settings toggle clears them. The third checks that
 * the home quest badge is shown while a goal is claimable and cleared after claiming. Each test
 * polls with RunUntil, whose boolean result is asserted, so a condition that never comes true
 * fails the test with the given message.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Native;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Transport.quests;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The maker's analytics (the device registered, events batched and posted to its stand-in, the device's token on the
    /// game's own server), the local notifications that the device keeps, and the home screen's quest badge.
    /// </summary>
    [Collection("Engine")]
    public class AnalyticsTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public AnalyticsTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheTopBarsAppOpenEventAndTheHomeVideoAdsLoadSteps_ReachTheAnalyticsStandInInTheRegisteredDevicesBatch_WhenTheAppPauses()
        {
            var analytics = Cymetec.AnalyticsService.Instance;
            // Waits until the player record on the server holds a device token, then requires it
            // to match the analytics token and to appear among the server's registered analytics
            // devices.
            Assert.True(_game.RunUntil(() => _game.Player.TitanDeviceToken != null), "no RegisterTitanDeviceToken");
            Assert.Equal(analytics.DeviceToken, _game.Player.TitanDeviceToken);
            Assert.Contains(analytics.DeviceToken, _game.Server.State.AnalyticsDevices.Values);

            // A registration request's timing, told apart from the get-player call's by its description.
            AnalyticsManager.Instance.TrackAuthenticationRegister(System.TimeSpan.FromMilliseconds(12.7), "Register");
            // Pausing the app is what sends the pending events, so nothing below is expected in a
            // batch before this call.
            analytics.HandleApplicationPaused(true);

            Assert.True(_game.RunUntil(() => Events().Any(e => e.Name == "app_open")), "no app_open batch");
            Assert.True(_game.RunUntil(() => Events().Any(e => e.Name == "server_call_series" && e.Parameters["server_call_id"].Equals("Register"))), "no registration timing");
            Cymetec.Event register = Events().First(e => e.Name == "server_call_series" && e.Parameters["server_call_id"].Equals("Register"));
            Assert.Equal("authentication_v1_register", register.Parameters["server_call_description"]);
            // The duration is kept in whole milliseconds, so the 12.7 ms passed above arrives as
            // 12, not 13.
            Assert.Equal(12L, System.Convert.ToInt64(register.Parameters["duration"]));
            Assert.Equal(_game.Player.Name, Events().First(e => e.Name == "app_open").Parameters["player_name"]);
            Assert.Contains(Events(), e => e.Name == "sys.app_open");
            // Every batch received so far must carry this device's token, not just the batches
            // from this test.
            Assert.All(_game.Server.State.AnalyticsBatches, b => Assert.Equal(analytics.DeviceToken, b.DeviceToken));

            // The home screen's video ads slot loads a rewarded video, which no ad network fills: each step of the load's
            // funnel is a "sys.ad" event, named also where the batch sends it collapsed onto the step before.
            Assert.True(_game.RunUntil(() => { analytics.HandleApplicationPaused(true); return Events().Any(e => e.Name == "sys.ad" && e.Parameters["ad_event"].Equals("AD_LOAD_FAILED")); }), "no AD_LOAD_FAILED");
            // The failed-load event is awaited first, pausing on each poll to flush new events, so
            // the earlier requested step is certainly present when it is looked up here.
            Cymetec.Event requested = Events().First(e => e.Name == "sys.ad" && e.Parameters["ad_event"].Equals("AD_LOAD_REQUESTED"));
            Assert.Equal("YOUR_TEST_AD_UNIT_ID", requested.Parameters["ad_unit_id"]);
            Assert.Equal("city_builder", requested.Parameters["placement"]);
            // Both steps share one funnel_id, which ties the failure to the request it belongs to.
            Assert.Contains(Events(), e => e.Name == "sys.ad" && e.Parameters["ad_event"].Equals("AD_LOAD_FAILED") && e.Parameters["funnel_id"].Equals(requested.Parameters["funnel_id"]));
            Assert.All(Events(), e => Assert.NotNull(e.Name));
        }

        [Fact]
        public void AtHomeTheLapsedAndIdleTaskNotificationsAreKeptByTheDeviceWithTheirTimes_AndTheSettingsToggleCancelsThem()
        {
            BraneviaNotificationConfig lapsed = Lapsed();
            Assert.NotNull(lapsed);
            // 24 × 60 × 60 × 1000 = 86,400,000 ms, one day in milliseconds; the idle reminder
            // below uses 12 hours, 43,200,000 ms.
            Assert.Equal(24 * 60 * 60 * 1000L, lapsed.Timer);
            Assert.Equal("Your city misses you: come back and play!", lapsed.Message);
            BraneviaNotificationConfig idle = BraneviaNative.Scheduled.Single(n => n.Id == (int)ELocalNotificationCategory.CharacterTaskIdle);
            Assert.Equal(12 * 60 * 60 * 1000L, idle.Timer);
            Assert.Equal("Your characters are idle: give them a task!", idle.Message);

            // The settings by the home screen header's button.
            UIManager.Instance.GetComponentInChildren<UIViewModel>(true).OnGameSettingsPressed();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("GAME_SETTINGS")));
            var settings = UIManager.Instance.GetComponentInChildren<GameSettingsViewModel>(true);
            // The first press turns notifications off, which removes the scheduled lapsed
            // reminder.
            settings.HandleNotificationButtonPressed();

            Assert.Null(Lapsed());
            // Scheduling while notifications are off is ignored, so the lapsed reminder stays
            // absent after this 60 call.
            ServiceFactory.Instance.Resolve<MobileFacade>().ScheduleNotification(ELocalNotificationCategory.Lapsed, 60);
            Assert.Null(Lapsed());
            // The disabled flag reaches the server's player only after a round trip, hence the
            // polling.
            Assert.True(_game.RunUntil(() => !_game.Player.NotificationsEnabled));
            // A second press turns notifications back on, leaving the player as later tests
            // expect.
            settings.HandleNotificationButtonPressed();
            Assert.True(_game.RunUntil(() => _game.Player.NotificationsEnabled));
        }

        [Fact]
        public void TheHomeButtonsQuestBadgeShowsWhileAGoalIsClaimable_AndGoesWhenTheyAreClaimedAsTheirCardsClaim()
        {
            var home = UIManager.Instance.GetComponentInChildren<HomeWorldButtonsViewModel>(true);
            var quests = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            Assert.True(_game.RunUntil(() => quests.AllDailyGoalsCached.Any(q => q.State == EGoalQuestState.Claimable) && quests.EventQuestItemsCached.Count > 0 && home.QuestsNotificationBinding.Value != null), "no badge");
            // With one claimable daily goal, the daily-goals badge node counts exactly 1.
            Assert.Equal(1, NotificationBadgeManager.Instance.GetNotificationValue<DailyGoalsNotificationBadgeNode>());
            List<DailyGoalOrQuestInfo> claimable = quests.AllDailyGoalsCached.Concat(quests.QuestsCached).Concat(quests.EventQuestItemsCached).Where(q => q.State == EGoalQuestState.Claimable).ToList();

            // The claim callback is ignored, so completion is detected by polling for the badge to
            // clear.
            claimable.ForEach(q => quests.Claim(q, next => { }));

            Assert.True(_game.RunUntil(() => home.QuestsNotificationBinding.Value == null), "the badge stays");
            Assert.Equal(0, NotificationBadgeManager.Instance.GetNotificationValue<DailyGoalsAndQuestsNotificationBadgeNode>());
            // claimable[0] is a daily goal, because the list starts with the daily goals and the
            // wait above required one of them to be claimable, so it matches a DailyQuests entry
            // on the server.
            Assert.Equal(TEQuestState.CLAIMED, _game.Player.DailyQuests.Single(q => q.QuestIdentifer == claimable[0].UniqueId).QuestState);
        }

        private IEnumerable<Cymetec.Event> Events()
        {
            // Flattens every batch the server has received since the fixture started, so events
            // from earlier tests in the shared fixture are included.
            return _game.Server.State.AnalyticsBatches.SelectMany(b => b.Events);
        }

        private static BraneviaNotificationConfig Lapsed()
        {
            // Returns null when no lapsed reminder is scheduled, which the settings test relies
            // on.
            return BraneviaNative.Scheduled.FirstOrDefault(n => n.Id == (int)ELocalNotificationCategory.Lapsed);
        }
    }
}
