using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Business.UI.GameModes;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.Inbox;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Leaderboards.Promotions;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Branevia.UI.Base;
using Branevia.UI.Base.Components;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Player.Item.Goal;
using Pepe.Client.Services.Transport.Inbox;
using Pepe.Client.Services.Transport.quests;
using Pepe.Client.Services.Service.Quest;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Pepe.Tests
{
    /// <summary>A new player's daily quests, achievements, inbox, leaderboards and live-ops events, from home.</summary>
    [Collection("Engine")]
    public class GoalsInboxLeaderboardTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public GoalsInboxLeaderboardTests(GameFixture game)
        {
            _game = game;
        }

        private static T View<T>() where T : Component
        {
            return UIManager.Instance.GetComponentInChildren<T>(true);
        }

        private static void Click(GameObject control)
        {
            ExecuteEvents.Execute<IPointerClickHandler>(control, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
        }

        private int Quantity(string itemId)
        {
            return ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(itemId).Quantity;
        }

        [Fact]
        public void AClaimableDailyQuestClaimedOnItsCardIsClaimedOnTheServerItsRewardGivenAndTheBadgeGone()
        {
            // Home's task button leads to the goals (the tab of the first claimable kind), whose daily goals' tab to the daily goals.
            View<HomeWorldButtonsViewModel>().OnTaskButtonPressed();
            var goals = View<GoalsViewModel>();
            // Each tab's change of data ends in its title.
            foreach (var (tab, title) in new[] { ("ACHIEVEMENTS", "Achievements"), ("DAILY_GOALS", "Daily missions") })
            {
                Assert.True(_game.RunUntil(() => !Branevia.Pepe.Common.MVVM.Bindings.Util.SpamBlocker.IsBlocking), "taps blocked");
                Click(goals.transform.Find(tab).gameObject);
                Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains(tab) && goals.Title.Value == title), tab + "'s tab: " + goals.Title.Value);
            }
            Assert.True(_game.RunUntil(() => goals.GoalsList.Value != null && goals.GoalsList.Value.Any(q => q.State == EGoalQuestState.Claimable)), "no claimable daily quest");
            Assert.NotNull(goals.GoalsNotificationBinding.Value);
            DailyGoalOrQuestInfo quest = goals.GoalsList.Value.First(q => q.State == EGoalQuestState.Claimable);
            int coins = Quantity("coins");

            // The quest's card, as the screen's list made it, claimed.
            GoalsItemViewModel[] cards = goals.transform.Find("GoalsList").GetComponentsInChildren<GoalsItemViewModel>();
            Assert.Equal(goals.GoalsList.Value.Count, cards.Length);
            GoalsItemViewModel card = cards.Single(c => c.ClaimableAnimParam.Value);
            string claimedName = card.Name.Value;
            // A claim that the server answers with a plain HTTP 404: the ERROR popup, the quest still claimable.
            _game.Server.Handle<ClaimDailyQuest>(call => throw new ServiceError(404, "not found on purpose"));
            card.Claim();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ERROR")), "no ERROR");
            Assert.Equal(EGoalQuestState.Claimable, quest.State);
            var error = UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>();
            Assert.Equal(("Error", "Something went wrong. Please try again."), (error.ErrorTitle.Value, error.ErrorMessage.Value));
            GameServer.Goals.Register(_game.Server);
            // The error popup's close button.
            Click(UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject);
            Assert.DoesNotContain("ERROR", UIManager.Instance.CurrentStates);
            card.Claim();

            Assert.True(_game.RunUntil(() => quest.State == EGoalQuestState.Claimed && goals.GoalsNotificationBinding.Value == null), "quest not claimed or badge still there");
            Assert.Equal(coins + 100, Quantity("coins"));
            Assert.Equal(TEQuestState.CLAIMED, _game.Player.DailyQuests.Single(q => q.QuestIdentifer == quest.UniqueId).QuestState);
            // The card's claim animation ends: the card gone, the list the goals left, each on its card.
            Assert.True(_game.RunUntil(() => card == null && !goals.GoalsList.Value.Any(q => q.UniqueId == quest.UniqueId)), "the claimed card stayed");
            cards = goals.transform.Find("GoalsList").GetComponentsInChildren<GoalsItemViewModel>();
            Assert.Equal(goals.GoalsList.Value.Count, cards.Length);
            Assert.DoesNotContain(claimedName, cards.Select(c => c.Name.Value));
            // Beside the lists, the header's goal (all of them claimed) counts the one claimed, shown with the screen.
            var header = goals.GetComponentInChildren<GoalsHeaderViewModel>(true);
            Assert.True(_game.RunUntil(() => header.isActiveAndEnabled && header.Rate.Value == "1/2"), "the header's goal not shown: " + header.Rate.Value);

            // The quest claimed again, as a card left behind would still show it claimable: the server's "already
            // claimed" marks it claimed and gives nothing.
            var stale = new DailyGoalOrQuestInfo(quest, true) { State = EGoalQuestState.Claimable };
            bool answered = false;
            ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>().Claim(stale, next => answered = true);
            Assert.True(_game.RunUntil(() => answered), "no answer to the second claim");
            Assert.Equal(EGoalQuestState.Claimed, stale.State);
            Assert.Equal(coins + 100, Quantity("coins"));
            // The win battles' card's Go leads to the game modes, which tell the open competitive play; home by their close.
            cards.Single(c => c.Name.Value == "Win battles").Go();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("GAME_MODES")), "no GAME_MODES");
            var modes = View<GameModesViewModel>();
            Assert.Equal((false, "Battle other players, win trophies and climb the leagues."), (modes.CompetitivePlayLocked.Value, modes.CompetitivePlayDesc.Value));
            modes.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("HOME", UIManager.Instance.CurrentStates);

            // Its battles won (on the server), the daily goals asked for again as after a battle: home's task button leads to
            // the goals, their tab to the daily goals, where its card is claimed. The header's goal (all of them claimed) is then
            // claimable, and claimed on the header once: its cooldown ends the claim, and the daily goals' badge is gone, home's too.
            TQuestInfo battles = _game.Player.DailyQuests.Single(q => q.QuestIdentifer == "daily_win_battles");
            _game.Server.Change(() => { battles.CurrentProgress = 3; battles.QuestState = TEQuestState.CLAIMABLE; });
            var facade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            facade.ForceGetAllQuestsRequest();
            Assert.True(_game.RunUntil(() => facade.AllDailyGoalsCached.Any(q => q.UniqueId == "daily_win_battles" && q.State == EGoalQuestState.Claimable)), "battles not refreshed");
            View<HomeWorldButtonsViewModel>().OnTaskButtonPressed();
            // The tab tapped once taps are taken again (the spam blocker's half second after the task button's).
            _game.RunUntil(() => !SpamBlocker.IsBlocking);
            goals.transform.Find("DAILY_GOALS").GetComponent<ChangeStateComponent>().OnPointerClick(null);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("DAILY_GOALS")), "the daily goals' tab did not lead to them");
            goals.transform.Find("GoalsList").GetComponentsInChildren<GoalsItemViewModel>().Single(c => c.ClaimableAnimParam.Value).Claim();
            Assert.True(_game.RunUntil(() => header.isActiveAndEnabled && header.ClaimableAnimParam.Value && goals.GoalsNotificationBinding.Value != null), "the header is not claimable");
            Assert.Equal(("Finish all daily missions", "2/2"), (header.Name.Value, header.Rate.Value));
            Assert.Single(header.GetComponentsInChildren<RewardViewModel>());
            int gems = Quantity("gems");
            header.Claim();
            Assert.True(_game.RunUntil(() => header.InCooldown.Value && !header.Claimed.Value && goals.GoalsNotificationBinding.Value == null), "the header's claim did not end in its cooldown, or the badge stayed");
            Assert.Equal(gems + 10, Quantity("gems"));
            Assert.Equal((EGoalQuestState.Claimed, TEQuestState.CLAIMED), (facade.HeaderDailyGoal.State, _game.Player.DailyQuestHeader.QuestState));
            // Claimed, its claim does nothing; home's badge counts no daily goal (the data's claimable event quest lights it).
            header.Claim();
            _game.RunUntil(() => false, 0.5f);
            Assert.Equal(gems + 10, Quantity("gems"));
            Assert.Equal(0, NotificationBadgeManager.Instance.GetNotificationValue<DailyGoalsNotificationBadgeNode>());
            goals.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("HOME", UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void AnAchievementClaimedThroughTheGoalFacadeWhichNoScreenCallsIsClaimedOnTheServerWithItsReward()
        {
            var facade = ServiceFactory.Instance.Resolve<GoalFacade>();
            PlayerGoal achievement = facade.Achievements.Single(a => a.PlayerItemId == "pg_first_hero");
            int gems = Quantity("gems");

            facade.ClaimGoal(achievement);

            Assert.True(_game.RunUntil(() => achievement.State == EGoalState.Claimed && Quantity("gems") == gems + 5), "achievement not claimed");
            Assert.Equal(TEGoalState.CLAIMED, _game.Player.Models.PlayerGoalListResponse.PlayerGoalList.Single(g => g.Id == achievement.PlayerItemId).State);
        }

        [Fact]
        public void AnInboxMessageReadThenClaimedGivesItsRewardOnceAndASecondClaimIsRefused()
        {
            // The mail button of the home screen's top bar, whose badge counts the messages unread or with rewards (fetched
            // as the game starts), leads to the inbox, whose top message (the one with rewards) is selected and read as it shows.
            var mail = View<TopSettingsMailViewModel>();
            Assert.True(_game.RunUntil(() => mail.InboxNotificationRewards.Value != null), "no inbox badge");
            Assert.Equal(new[] { "2" }, mail.InboxNotificationRewards.Value);
            mail.GoToInbox();
            var inbox = View<InboxViewModel>();
            var content = View<InboxContentViewModel>();
            Assert.True(_game.RunUntil(() => !inbox.Loading.Value && inbox.InboxCountText.Value == "1/2"), "inbox not shown: " + inbox.InboxCountText.Value);
            var items = (List<InboxItem>)inbox.InboxItems.Value;
            InboxItem message = items[0];
            Assert.NotEmpty(message.ClaimableItems);
            Assert.Equal(EInboxMessageStatus.Read, message.MessageStatus);
            Assert.Equal(TEInboxMessageStatus.READ, _game.Player.Inbox.Single(m => m.Id == message.Id).Status);
            InboxMessageHeaderViewModel[] rows = inbox.GetComponentsInChildren<InboxMessageHeaderViewModel>();
            Assert.Equal(2, rows.Length);
            Assert.True(rows[0].Selected.Value && rows[0].ShowRewardBadge.Value);
            int gems = Quantity("gems");

            // The other message's row tapped: it is selected and read; then the first one's again, whose rewards are claimed.
            rows[1].OnClick();
            Assert.True(_game.RunUntil(() => items[1].MessageStatus == EInboxMessageStatus.Read && inbox.InboxCountText.Value == "0/2"), "message not read");
            Assert.False(rows[0].Selected.Value || content.HasRewards.Value);
            rows[0].OnClick();
            Assert.True(content.ShowFooterButton.Value && content.HasRewards.Value);

            content.Select();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("STORE_REWARDS_POPUP")), "no rewards popup");
            Assert.Equal(EInboxMessageStatus.Claimed, message.MessageStatus);
            Assert.False(content.ShowFooterButton.Value);
            Assert.False(rows[0].ShowRewardBadge.Value);
            Assert.Equal(gems + 50, Quantity("gems"));
            Assert.Equal(TEInboxMessageStatus.CLAIMED, _game.Player.Inbox.Single(m => m.Id == message.Id).Status);
            Object.FindObjectOfType<StoreRewardsPopupViewModel>().Close();
            // Back home by the inbox's close: no badge, as each message is read and the rewards claimed.
            inbox.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("HOME", UIManager.Instance.CurrentStates);
            Assert.Null(mail.InboxNotificationRewards.Value ?? mail.InboxNotificationMessages.Value);

            bool refused = false;
            ServiceFactory.Instance.Resolve<InboxFacade>().Claim(message, drops => { }, () => refused = true);
            Assert.True(_game.RunUntil(() => refused), "a second claim not refused");
            Assert.Equal(gems + 50, Quantity("gems"));

            // With no message left, the inbox tells it is empty.
            _game.Server.Change(() => _game.Player.Inbox.Clear());
            mail.GoToInbox();
            Assert.True(_game.RunUntil(() => inbox.IsEmpty.Value), "the inbox is not empty");
            Assert.Equal("No messages yet.", inbox.EmptyInboxText.Value);
            inbox.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("HOME", UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void TheLeaderboardOfAPlayerWithTrophiesShowsItsLeaguePlaceAmongTheServersPlayersPayoutTimeAndEventTabsAndAPromotionIsClaimedOnce()
        {
            // The player has 150 trophies, a rival of the same league 300, two others of it 100 and 50, another one of
            // the league above 500; the player looks a minute later (the game keeps the player's league for a minute).
            Registered("rival", 300);
            Registered("rookie", 100);
            Account novice = Registered("novice", 50);
            Registered("champion", 500);
            // The player comes home with its trophies, here from the leaderboards that the top bar's trophies' button opens,
            // closed before their league's rewards are in: the closed screen leaves that late answer alone (no exception).
            var exceptions = new List<string>();
            Application.LogCallback logged = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += logged;
            Object.FindObjectOfType<TopCurrenciesViewModel>().OnTrophyButtonPressed();
            BackHomeWithTrophies(150);
            Time.timeScale = 60 * 60;
            _game.RunUntil(() => false, 0.1f);
            Time.timeScale = 1;
            Application.logMessageReceived -= logged;
            Assert.Empty(exceptions);

            // At home, the top bar's trophies, the payout timer shown within the payout's last hour, and the trophies'
            // button, which opens the leaderboards.
            var topBar = Object.FindObjectOfType<TopCurrenciesViewModel>();
            Assert.True(_game.RunUntil(() => topBar.Trophy.Value == 150), "the top bar's trophies: " + topBar.Trophy.Value);
            TimeSpan payout = ServiceFactory.Instance.Resolve<LeaderboardFacade>().GetPayoutTime(out bool claimPeriod);
            Assert.Equal(!claimPeriod && payout.TotalSeconds <= 3600, topBar.ShowLeaderboardsPayoutTimer.Value);
            topBar.OnTrophyButtonPressed();
            var leaderboard = Object.FindObjectOfType<CompetitiveLeaderboardViewModel>();
            // The ranking's podium: the places of the leaderboard's competitors.
            Transform competitors = leaderboard.GetComponentInChildren<LeaderboardCompetitorsViewModel>().transform;
            LeaderboardItemViewModel[] places = new[] { "_first", "_second", "_third" }.Select(p => competitors.Find(p).GetComponent<LeaderboardItemViewModel>()).ToArray();
            Assert.True(_game.RunUntil(() => leaderboard.TrophyProgressionText.Value == "150/400"), "league not shown: " + leaderboard.TrophyProgressionText.Value);

            Assert.Equal("league_bronze", leaderboard.LeagueTitleLocalizationKey.Value);
            Assert.True(_game.RunUntil(() => leaderboard.LeagueName.Value == "league_bronze"), "the league's badge not loaded");
            Assert.True(_game.RunUntil(() => leaderboard.ShowRewardsBinding.Value), "the league's rewards not in");
            Assert.True(places[2].HasValidData.Value);
            Assert.Equal(2, places[1].PositionBinding.Value);
            Assert.Equal(_game.Player.Name, places[1].NameBinding.Value);
            Assert.True(places[1].ShowHighlightedBackgroundBinding.Value);
            Assert.Equal(1, places[0].PositionBinding.Value);
            Assert.Equal("300", places[0].TrophiesBinding.Value);
            // The players after the podium, each a row of the competitors' list: the novice's, tapped, shows its profile.
            LeaderboardItemViewModel row = Assert.Single(competitors.Find("RemainingPlayerList").GetComponentsInChildren<LeaderboardItemViewModel>());
            Assert.Equal(4, row.PositionBinding.Value);
            Assert.Equal(novice.Name, row.NameBinding.Value);
            row.OnPlayerNamePressed();
            var profile = View<PlayerProfileViewModel>();
            Assert.True(_game.RunUntil(() => profile.Name.Value == novice.Name && profile.ActivatorElements.Value == 1), "the novice's profile not shown");
            Assert.False(profile.CanEditName.Value);
            // Its league banner and standing: fourth of the bronze league with its 50 trophies, in no alliance.
            Assert.True(_game.RunUntil(() => profile.HasLeague.Value), "no league banner");
            Assert.Equal(("Bronze league", "50", "4", "50"), (profile.LeagueTitle.Value, profile.Trophies.Value, profile.Position.Value, profile.HighestTrophies.Value));
            Assert.Equal(("No alliance", "-"), (profile.AllianceName.Value, profile.AllianceRole.Value));
            // The popup's close button.
            profile.GetComponentInChildren<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.DoesNotContain("PLAYER_PROFILE", UIManager.Instance.CurrentStates);

            // The payout: weekly from a Monday at midnight (UTC) in the data, the next one ahead.
            payout = ServiceFactory.Instance.Resolve<LeaderboardFacade>().GetPayoutTime(out claimPeriod);
            DateTime now = DateTime.UtcNow;
            int days = (8 - (int)now.DayOfWeek) % 7;
            DateTime monday = now.Date.AddDays(days == 0 ? 7 : days);
            Assert.InRange((monday - now - payout).Duration().TotalSeconds, 0, 10);
            Assert.True(leaderboard.ShowRewardTimer.Value);
            Assert.False(string.IsNullOrEmpty(leaderboard.NextPayoutTime.Value));

            var tabs = Object.FindObjectOfType<EventLeaderboardTabGroupViewModel>();
            Assert.True(_game.RunUntil(() => tabs.EventLeaderboardTabs.Value.Count == 2), "no event tab");
            Assert.True(tabs.EventLeaderboardTabs.Value[0].IsCompetitive);
            Assert.Equal("event_weekly_brawl", tabs.EventLeaderboardTabs.Value[1].EventId);

            // With the trophies of two leagues up, back home: the promotions' popups one after the other, each reward claimed once.
            int gems = Quantity("gems");
            BackHomeWithTrophies(1000);
            for (int promotions = 1; promotions <= 2; promotions++)
            {
                Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("LEADERBOARDS_PROMOTION")), "no promotion popup " + promotions);
                // Its reward shown once the popup has come in (its animation's end).
                var promotion = Object.FindObjectOfType<LeaguePromotionViewModel>();
                Assert.True(_game.RunUntil(() => promotion.HasRewards.Value), "the promotion's reward not shown " + promotions);
                Assert.NotNull(promotion.GetComponentInChildren<RewardViewModel>());
                promotion.OnConfirmPressed();
                Assert.True(_game.RunUntil(() => _game.Player.ClaimedPromotions.Count == promotions && !UIManager.Instance.CurrentStates.Contains("LEADERBOARDS_PROMOTION")), "popup " + promotions + " stays");
            }

            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("LEADERBOARDS")), "the popups did not lead to the leaderboards");
            Assert.Equal(gems + 20, Quantity("gems"));
            Assert.Equal(new[] { "league_silver", "league_gold" }, _game.Player.ClaimedPromotions);
            bool claimed = false;
            ServiceFactory.Instance.Resolve<LeaderboardFacade>().ClaimPromotionReward("league_silver", "reward_league_promotion", () => claimed = true);
            _game.RunUntil(() => claimed, 2);
            Assert.False(claimed);
            Assert.Equal(gems + 20, Quantity("gems"));

            // Back down to the first league: the demotion's popup.
            BackHomeWithTrophies(100);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("LEADERBOARDS_DEMOTION")), "no demotion popup");
            // Its close leads on to the leaderboards, whose close leads home.
            View<LeagueDemotionViewModel>().GetComponentInChildren<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(new[] { "LEADERBOARDS" }, UIManager.Instance.CurrentStates);
            CloseLeaderboards();
        }

        [Fact]
        public void TheTopBarsEventButtonShowsTheWeeklyEventNewWithItsTimeLeftAndOpensTheLeaderboardsAtIt()
        {
            var button = Object.FindObjectOfType<TopLeaderboardEventsViewModel>();
            Assert.True(_game.RunUntil(() => button.ButtonState.Value == TopLeaderboardEventsViewModel.EButtonStates.NewEvent), "no new event on the button");
            EventLeaderboardInfo weekly = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>().GetEventLeaderboardInfo("event_weekly_brawl");
            Assert.True(button.Enabled.Value && button.NewEventGlow.Value && button.Notification.Value != null);
            int left = Mathf.CeilToInt(weekly.GetRemainingTimeAndRefreshState());
            Assert.Contains(button.EventTimer.Value, Enumerable.Range(left - 2, 4).Select(t => TimeFormat.FormatTime(t)));

            button.OnClick();
            Assert.Same(weekly, UIManager.Instance.CurrentStateContextMap["LEADERBOARDS"]);
            // The competitive tab, as the tabs' list made it, shows the player's league without an exception.
            var exceptions = new List<string>();
            Application.LogCallback logged = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += logged;
            Object.FindObjectOfType<EventLeaderboardTabGroupViewModel>().GetComponentsInChildren<EventLeaderboardTabItemViewModel>().Single(t => t.TabTitle.Value == "Competitive").OnClick();
            var leaderboard = Object.FindObjectOfType<CompetitiveLeaderboardViewModel>();
            bool shown = _game.RunUntil(() => leaderboard.ShowCompetitiveLeaderboard.Value && leaderboard.ShowRewardsBinding.Value);
            Application.logMessageReceived -= logged;
            Assert.Empty(exceptions);
            Assert.True(shown, "the competitive leaderboard not shown");
            // Its payout time, and its info button's popup: the payout's header, the description and the league's rewards, left by its close.
            int payout = (int)ServiceFactory.Instance.Resolve<LeaderboardFacade>().GetPayoutTime(out _).TotalSeconds;
            Assert.Contains(leaderboard.NextPayoutTime.Value, Enumerable.Range(payout - 2, 4).Select(t => TimeFormat.FormatTime(t)));
            leaderboard.OnInfoButtonClick();
            var info = Assert.Single(UIManager.Instance.GetComponentsInChildren<CompetitiveLeaderboardViewModel>(), v => v != leaderboard);
            Assert.Equal("Bronze league payout", info.InfoHeaderText.Value);
            Assert.Equal("Win battles for trophies and climb the leagues: at each payout, every player gets the rewards of their league.", info.DescriptionText.Value);
            Assert.True(_game.RunUntil(() => info.GetComponentsInChildren<LeaderboardRewardsItemViewModel>().Any(r => r.GetComponentInChildren<RewardViewModel>() != null)), "the league's rewards not shown");
            info.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "LEADERBOARDS" }, UIManager.Instance.CurrentStates);

            // Back home with 175 trophies, below another player's 250, and in again a minute later (the game keeps the player's
            // league for a minute) by the same button and tab: the player's own progress and rank as they are now, on the tab
            // and in its info popup (the Rank 1 card not highlighted).
            Account leader = Registered("leader", 250);
            BackHomeWithTrophies(175);
            Time.timeScale = 60 * 60;
            _game.RunUntil(() => false, 0.1f);
            Time.timeScale = 1;
            button.OnClick();
            Object.FindObjectOfType<EventLeaderboardTabGroupViewModel>().GetComponentsInChildren<EventLeaderboardTabItemViewModel>().Single(t => t.TabTitle.Value == "Competitive").OnClick();
            Assert.True(_game.RunUntil(() => leaderboard.TrophyProgressionText.Value == "175/400" && leaderboard.ShowRewardsBinding.Value), "own progress: " + leaderboard.TrophyProgressionText.Value);
            var rank = leaderboard.transform.Find("_rewardsItem").GetComponent<LeaderboardRewardsItemViewModel>();
            Assert.Equal((true, "Rank 2 - 100000"), (rank.IsHighlightedBinding.Value, rank.MyRankRangeText.Value));
            leaderboard.OnInfoButtonClick();
            Assert.Equal("175/400", info.TrophyProgressionText.Value);
            Assert.True(_game.RunUntil(() => !info.IsLoadingRewards.Value), "the league's rewards not shown");
            Assert.Equal("Rank 2 - 100000", info.GetComponentsInChildren<LeaderboardRewardsItemViewModel>().Single(r => r.IsHighlightedBinding.Value).MyRankRangeText.Value);
            info.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            // The other player leaves the server again: the class's other leaderboard test counts its league's players.
            _game.Server.Change(() => _game.Server.State.Accounts.Remove(leader));
            CloseLeaderboards();
        }

        [Fact]
        public void TheLiveOpsEventsOfTheDataAreThePlayersAtHomeAsTheServerEvaluatedThem()
        {
            var facade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            Assert.True(_game.RunUntil(() => facade.GetPlayerEvents().Any(e => e.ItemId == "event_launch_week")), "no live-ops event");

            Assert.Equal(ELiveOpsEventState.Started, facade.GetPlayerEvents().Single(e => e.ItemId == "event_launch_week").GetCurrentState());
            TPlayerLiveOpsEvent held = _game.Player.Models.PlayerLiveOpsEventListResponse.PlayerLiveOpsEventList.Single(e => e.LiveopsEventId == "event_launch_week");
            Assert.Equal(TELiveOpsEventState.STARTED, held.State);
            Assert.Equal(held.StartDate + 7 * 24 * 3600 * 1000L, held.EndDate);
        }

        /// <summary>Sets the account's trophies on the server, between two of the game's requests (a request's answer saves every account).</summary>
        private void Trophies(Account account, int quantity)
        {
            List<TPlayerCurrency> currencies = account.Models.PlayerCurrencyListResponse.PlayerCurrencyList;
            _game.Server.Change(() =>
            {
                currencies.RemoveAll(c => c.ItemId == "trophies");
                currencies.Add(new TPlayerCurrency { Id = "pcu_trophies", ItemId = "trophies", Quantity = quantity });
            });
        }

        /// <summary>Another player registered on the server with the trophies.</summary>
        private Account Registered(string deviceId, int trophies)
        {
            Account account = null;
            _game.Server.Change(() => account = _game.Server.State.Register(deviceId));
            Trophies(account, trophies);
            return account;
        }

        /// <summary>The player's trophies refreshed from the server, as after a battle.</summary>
        private void WithTrophies(int quantity)
        {
            Trophies(_game.Player, quantity);
            bool refreshed = false;
            ServiceFactory.Instance.Resolve<InventoryFacade>().RefreshItemByUniqueId("pcu_trophies", items => refreshed = true);
            Assert.True(_game.RunUntil(() => refreshed), "trophies not refreshed");
        }

        /// <summary>The player's trophies refreshed, then the player back home from the leaderboards by their close button.</summary>
        private void BackHomeWithTrophies(int quantity)
        {
            WithTrophies(quantity);
            CloseLeaderboards();
        }

        /// <summary>Home from the leaderboards by their close button.</summary>
        private static void CloseLeaderboards()
        {
            View<CompetitiveLeaderboardViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("HOME", UIManager.Instance.CurrentStates);
        }
    }
}
