using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Alliance;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Alliance;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Business.UI.Chat;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.UI.Base.Components;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using PusherClient;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Pepe.Tests
{
    /// <summary>
    /// The alliance's jobs, in their order (ByName): the player creates one, a second player (registered on the server,
    /// its requests made there) finds it and joins, they chat, the alliance's crate and its members' contributions,
    /// then the leader kicks the second player.
    /// </summary>
    [Collection("Engine")]
    [TestCaseOrderer("Pepe.Tests.ByName", "Pepe.Tests")]
    public class AllianceTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;
        private static Account _second;

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public AllianceTests(GameFixture game)
        {
            _game = game;
        }

        private static AllianceFacade Facade
        {
            get { return ServiceFactory.Instance.Resolve<AllianceFacade>(); }
        }

        private TPlayerAlliance Alliance => GameServer.Alliance.Of(_game.Player);

        [Fact]
        public void A_CreatesAnAllianceForItsCostAndAShortNameLeavesTheButtonOffAndTooFewCoinsShowTheError()
        {
            // Home's alliance slot leads a player outside an alliance to the recommended ones, whose header's tab to the create screen.
            Object.FindObjectOfType<HomeScreenAllianceSlot>().NotifyClick();
            var create = Tap<AllianceCreateViewModel>(Object.FindObjectOfType<AllianceHeaderViewModel>().OnSelectedCreate);
            Assert.Equal(500, create.RecipeIngredientQuantity.Value);
            create.AllianceName.Value = "ab";
            EngineLoop.Step();
            Assert.False(create.CreateButtonEnabled.Value);
            create.AllianceName.Value = " Pranksters ";
            EngineLoop.Step();
            Assert.True(create.CreateButtonEnabled.Value);
            Assert.True(_game.RunUntil(() => !create.IsLoadingAllianceFlagsOrPalettes.Value), "flags still loading");

            // With too few coins the server refuses the recipe: its error shows over the screen, and stays.
            TPlayerCurrency coins = _game.Player.Models.PlayerCurrencyListResponse.PlayerCurrencyList.Single(c => c.ItemId == "coins");
            coins.Quantity = 400;
            create.CreateAlliance();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ALLIANCE_ERROR")), "no error shown");
            var error = Object.FindObjectOfType<AllianceErrorPopupViewModel>();
            var texts = ServiceFactory.Instance.Resolve<LocalizationService>();
            Assert.Equal(("Alliance", "Something went wrong. Please try again."), (texts.Localize(error.HeaderTitleLocKey.Value), texts.Localize(error.ErrorMsgLocKey.Value)));
            _game.RunUntil(() => false, 0.5f);
            Assert.Contains("ALLIANCE_ERROR", UIManager.Instance.CurrentStates);
            Assert.True(create.CreateButtonEnabled.Value);
            CloseError();
            Assert.DoesNotContain("ALLIANCE_ERROR", UIManager.Instance.CurrentStates);
            coins.Quantity = 1000;

            create.CreateAlliance();
            Assert.True(_game.RunUntil(Facade.IsPlayerInAlliance), "not in an alliance");
            Assert.Contains(_game.Messages, m => m is AllianceUpdatedMessage);
            Assert.Contains("ALLIANCE_CREATED", UIManager.Instance.CurrentStates);
            Assert.Equal("Pranksters", Facade.PlayerItemAlliance.Name);
            Assert.Equal(500, ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.Gold);
            Assert.Equal(500, Models.Quantity(_game.Player, "coins"));
            Assert.Equal(TERoleInAlliance.TIRIA_LEADER, Alliance.Players.Single().Role);
            Assert.Equal(("flag_source_star", "flag_palette_red"), (Alliance.FlagSourceId, Alliance.FlagPaletteId));
            // The popup's line under the alliance's name; its continue leads to the alliance's activities, whose close leads home.
            var popup = Object.FindObjectOfType<AllianceCreatedJoinedPopupViewModel>();
            Assert.Equal(("Pranksters", "Alliance created!"), (popup.AllianceName.Value, texts.Localize(popup.AllianceCreatedJoinedLocKey.Value)));
            popup.Continue();
            Home<JoinedAllianceActivitiesViewModel>("ALLIANCE_JOINED_ACTIVITIES");

            // The player's profile, from the home screen's header: the alliance it leads, its flag, and the league banner; its close leads home.
            UIManager.Instance.GetComponentInChildren<UIViewModel>(true).OnPlayerNamePressed();
            var profile = Object.FindObjectOfType<PlayerProfileViewModel>();
            Assert.True(_game.RunUntil(() => profile.ActivatorElements.Value == 1 && profile.HasLeague.Value), "profile not loaded");
            Assert.Equal(("Pranksters", "Leader", false), (profile.AllianceName.Value, profile.AllianceRole.Value, profile.ShowDefaultFlag.Value));
            Assert.Equal(("flag_source_star", "flag_palette_red"), (profile.AllianceIcon.Value.FlagSourceAssetId, profile.AllianceIcon.Value.FlagPaletteAssetId));
            Assert.Equal("Bronze league", profile.LeagueTitle.Value);
            profile.GetComponentInChildren<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void B_ASecondPlayerFindsItBySearchAndJoinsAndASearchOfNoAllianceShowsTheEmptyState()
        {
            // The second player's requests made on the server between the game's own, each of which saves the whole state.
            _game.Server.Change(() =>
            {
                _second = _game.Server.State.Register("second-device");
                GameServer.Alliance.Join(_game.Server, _second, GameServer.Alliance.Search(_game.Server, _second, "prank").SearchedAllianceList.Single().Id);
            });
            Assert.Equal(2, Alliance.Players.Count);

            // No control of the code leads a member to the search: the header with its tabs shows to a player outside an
            // alliance, and home's alliance slot and chat button lead a member to its activities (GetAllianceUIState).
            var search = Show<AllianceSearchViewModel>("ALLIANCE_SEARCH");
            search.Query.Value = " nothing like it ";
            search.SearchAlliancesClick();
            Assert.True(_game.RunUntil(() => !search.IsLoadingAlliancesList.Value), "search still loading");
            Assert.True(search.NoAlliancesFound.Value);
            search.Query.Value = "PRANK";
            search.SearchAlliancesClick();
            Assert.True(_game.RunUntil(() => !search.IsLoadingAlliancesList.Value), "search still loading");
            Assert.False(search.NoAlliancesFound.Value);

            // Its row, selected first, fills the details beside the rows; their join, for a player in it already, is refused.
            var row = search.GetComponentsInChildren<AllianceSearchRowViewModel>().Single();
            Assert.Equal("Pranksters", row.AllianceName.Value);
            row.OnSelect();
            var details = search.GetComponentInChildren<AllianceSearchDetailsViewModel>();
            Assert.Equal(("Pranksters", "2/20"), (details.AllianceName.Value, details.NumberOfPlayers.Value));
            Assert.True(details.IsFreeToJoin.Value);
            details.OnJoinPressed();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ALLIANCE_ERROR")), "no error shown");
            Assert.Equal(Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_ALREADY_A_MEMBER, _game.Messages.OfType<AllianceErrorNotificationMessage>().Last().TECustomErrorType);
            Assert.DoesNotContain("BLOCKER_LOADING", UIManager.Instance.CurrentStates);
            Assert.Equal(2, Alliance.Players.Count);

            CloseError();
            var recommended = Tap<AllianceRecommendedViewModel>(Object.FindObjectOfType<AllianceHeaderViewModel>().OnSelectedRecommended);
            Assert.True(_game.RunUntil(() => !recommended.IsLoadingAlliancesList.Value), "recommended still loading");
            Assert.True(recommended.NoAlliancesFound.Value, "the player's own alliance is recommended");
            Home<AllianceHeaderViewModel>("ALLIANCE_RECOMMENDED");
        }

        [Fact]
        public void C_AMessageSentByOneMemberReachesTheOtherAndIsSavedForItAndAnEmptyOneIsNotSent()
        {
            string channel = "private-alliance-" + Alliance.AllianceId;
            var other = new Pusher(new PusherSettings("pepe", true, _game.Server.Endpoint + "/pusher/auth"));
            var received = new List<object>();
            other.Connect();
            other.Subscribe(channel).Bind("client-send-message", received.Add);

            // The home screen's chat subscribed to the channel and fetched its messages once the player was in the alliance.
            var stored = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseChatMessageStorageService>();
            Assert.True(_game.RunUntil(() => stored.GetMessages(channel) != null), "the home screen's chat has no messages");
            // Home's chat button leads a member to its alliance's activities, beside which its chat is.
            var chat = Tap<AllianceChatViewModel>(Object.FindObjectOfType<HomeWorldButtonsViewModel>().OnChatClick);
            // Loaded, and both members on its channel; the game's subscription, when its answer comes while the channel's
            // messages are asked for, asks for them again in the frame after, and each answer replaces the chat's rows:
            // the player writes once they are in.
            var facade = ServiceFactory.Instance.Resolve<ChatFacade>();
            Assert.True(_game.RunUntil(() => !chat.LoadingChat.Value && other.Channels[channel].IsSubscribed && facade.IsSubscribedToChannel(channel)), "chat still loading");
            EngineLoop.Step();
            Assert.True(_game.RunUntil(() => _game.RequestsAnswered), "the chat's messages still asked for");

            chat.OnSendChatMessageClick();
            chat.MessageFieldChanged("hi there");
            chat.OnSendChatMessageClick();
            Assert.True(_game.RunUntil(() => received.Count > 0), "the other member got nothing");
            Assert.Equal("hi there", ((Dictionary<string, object>)received.Single())["message"]);
            Assert.True(_game.RunUntil(() => Chat.Messages(_game.Server, _second, channel).Count > 0), "not saved");
            Assert.Equal(_game.Player.Owner, Chat.Messages(_game.Server, _second, channel).Single().PlayerIdentifier);

            other.Channels[channel].Trigger("client-send-message", PusherClient.MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "playerId", _second.Owner }, { "playerName", _second.Name }, { "message", "welcome" }, { "timestamp", _game.Server.State.Now() }
            }));
            Assert.True(_game.RunUntil(() => chat.ChatMessages.Value is ChatMessageData m && m.PlayerId == _second.Owner), "the player got nothing");
            // Each message a row of the chat, in the order sent, with its sender and text.
            Assert.Equal(new[] { ("<color=red>[" + _game.Player.Name + "]</color>", "[" + _game.Player.Name + "] hi there"), ("<color=blue>[" + _second.Name + "]</color>", "[" + _second.Name + "] welcome") },
                chat.GetComponentsInChildren<ChatMessageViewModel>().Select(r => (r.MessageOwner.Value, r.MessageBody.Value)));
            other.Disconnect();
            Home<JoinedAllianceActivitiesViewModel>("ALLIANCE_JOINED_ACTIVITIES");
        }

        [Fact]
        public void Ca_TheActivitiesCrateCardShowsTheCratesDropsMergedByItemEachTimeAndLeavesTheCratesOwnDropsAsTheyAre()
        {
            Assert.True(_game.RunUntil(() => AllianceFacade.GetPlayerAllianceEvents().Count > 0), "no alliance crate event");
            var crate = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById<GICrate>("crate_alliance");
            // Home's chat button leads a member to the activities, whose crate card shows the guaranteed 40 coins and the
            // possible 10 as one range of coins, each time it is shown; the crate's own drops stay as the game items give them.
            for (int shown = 0; shown < 2; shown++)
            {
                var card = Tap<AllianceCrateActivityViewModel>(Object.FindObjectOfType<HomeWorldButtonsViewModel>().OnChatClick);
                Assert.True(_game.RunUntil(() => card.PossibleRewards.Value != null), "no rewards on the card");
                Assert.Equal(new[] { ("coins", 10, 50) }, card.PossibleRewards.Value.Select(d => (d.ItemId, d.Min, d.Max)));
                Assert.Equal((40, 40, 10, 10), (crate.RewardReference.GuaranteedItems.Single().Min, crate.RewardReference.GuaranteedItems.Single().Max,
                    crate.RewardReference.PossibleItems.Single().Min, crate.RewardReference.PossibleItems.Single().Max));
                Home<JoinedAllianceActivitiesViewModel>("ALLIANCE_JOINED_ACTIVITIES");
            }

            // The joined alliance's activity view, which no screen of the code holds, given the event as a list would give it.
            var view = new GameObject("JoinedAllianceActivity").AddComponent<JoinedAllianceActivityViewModel>();
            view.OnShow();
            view.SetData(AllianceFacade.GetPlayerAllianceEvents().Single());
            Assert.Equal(new[] { ("coins", 10, 50) }, view.PossibleRewards.Value.Select(d => (d.ItemId, d.Min, d.Max)));
            Assert.Equal((40, 40), (crate.RewardReference.GuaranteedItems.Single().Min, crate.RewardReference.GuaranteedItems.Single().Max));
            view.OnHide();
            Object.Destroy(view.gameObject);
        }

        [Fact]
        public void D_TheAllianceCrateEventComesToTheMembersAndItsClaimIsRefusedBelowItsScoreAndGivesItsDropsOnceTheirRaidsReachIt_ThroughTheFacade()
        {
            // The live-ops evaluation that the alliance's creation asked for gave the player the event's round running now.
            Assert.True(_game.RunUntil(() => AllianceFacade.GetPlayerAllianceEvents().Count > 0), "no alliance crate event");
            string id = AllianceFacade.GetPlayerAllianceEvents().Single().PlayerItemId;
            var crateEvent = (TPlayerAllianceCrateLiveOpsEvent)Models.PlayerItem(_game.Player, id);

            // Its claim date come, with 5 of its 10 points (the second member's raid won): refused, the event stays claimable.
            var second = new Call { Player = _second, Server = _game.Server };
            _game.Server.Change(() =>
            {
                Models.GiveReward(second, "reward_raid_win");
                crateEvent.ClaimDate = _game.Server.State.Now();
            });
            PlayerItemAllianceEvent client = Refresh<PlayerItemAllianceEvent>(id);
            Assert.Equal(ELiveOpsEventState.Claim, client.GetCurrentState());
            int updates = _game.Messages.OfType<AllianceUpdatedMessage>().Count();
            Facade.ClaimReward(client);
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<AllianceUpdatedMessage>().Count() > updates), "no answer");
            Assert.NotEqual(TEAllianceCrateClaimState.Claimed, crateEvent.ClaimState);
            Assert.Equal(ELiveOpsEventState.Claim, client.GetCurrentState());

            _game.Server.Change(() => Models.GiveReward(second, "reward_raid_win"));
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            int gold = inventory.Currency.Gold;
            Facade.ClaimReward(client);
            Assert.True(_game.RunUntil(() => inventory.Currency.Gold == gold + 50), "no drops");
            Assert.Equal(TEAllianceCrateClaimState.Claimed, crateEvent.ClaimState);
            Assert.Equal(ELiveOpsEventState.End, client.GetCurrentState());
        }

        [Fact]
        public void E_TheMembersContributionsComeBestFirst_ThroughTheFacade()
        {
            Score("leaderboard_instance", 3, 8);
            List<BaseEventLeaderboardCompetitor> competitors = null;
            ServiceFactory.Instance.Resolve<EventLeaderboardFacade>().GetAllianceIndividualContribution(
                new GetAllianceIndividualContributionParams(Alliance.AllianceId, "leaderboard_instance", 2, true), (list, player) => competitors = list, null);
            Assert.True(_game.RunUntil(() => competitors != null), "no contributions");
            Assert.Equal(new[] { _second.Owner, _game.Player.Owner }, competitors.Cast<EventLeaderboardCompetitorPlayer>().Select(c => c.PlayerId));
            Assert.Equal(new[] { 8, 3 }, competitors.Select(c => c.Score));
            Assert.Equal(new[] { 1, 2 }, competitors.Select(c => c.Position));
        }

        [Fact]
        public void F_TheLeaderKicksTheSecondPlayerAndAKickOfOneGoneAlreadyCountsAsDoneAndAKickedPlayerSeesIt()
        {
            Facade.ForceRefreshAlliance();
            Assert.True(_game.RunUntil(() => Facade.PlayerItemAlliance.Players.Count == 2), "the second player is not seen");
            var member = Facade.PlayerItemAlliance.Players.Single(p => p.Id == _second.Owner);
            // No control of the code leads to the member's info (ALLIANCE_PLAYER_INFO): the members' rows that lead a leader
            // there (JoinedAllianceDetailsMemberViewModel) belong to a members' screen (ALLIANCE_JOINED_DETAILS) that no view
            // model of the code fills. The info's kick button leads to the kick's confirmation.
            var kick = Tap<AllianceKickOutViewModel>(Show<AlliancePlayerInfoViewModel>("ALLIANCE_PLAYER_INFO", member).KickOut);
            int updates = _game.Messages.OfType<AllianceUpdatedMessage>().Count(), start = _game.Messages.Count;
            kick.KickOutYes();
            Assert.True(_game.RunUntil(() => Facade.PlayerItemAlliance.Players.Count == 1), "still two members");
            Assert.Equal(TEStateInAlliance.TIA_KICKED, GameServer.Alliance.Of(_second).State);

            // Again from the member's info as it was shown before the kick.
            kick = Tap<AllianceKickOutViewModel>(Show<AlliancePlayerInfoViewModel>("ALLIANCE_PLAYER_INFO", member).KickOut);
            kick.KickOutYes();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<AllianceUpdatedMessage>().Count() > updates + 1), "the second kick did not end");
            Assert.DoesNotContain(_game.Messages.Skip(start), m => m is AllianceErrorNotificationMessage);

            // The second player back as an officer kicks the player: the player's refresh reads the kick.
            _game.Server.Change(() =>
            {
                GameServer.Alliance.Join(_game.Server, _second, Alliance.AllianceId);
                Alliance.Players.Single(p => p.Id == _second.Owner).Role = TERoleInAlliance.TIRIA_OFFICER;
                GameServer.Alliance.Kick(_game.Server, _second, _game.Player.Owner);
            });
            Facade.ForceRefreshAlliance();
            Assert.True(_game.RunUntil(() => !Facade.IsPlayerInAlliance()), "the player is still in the alliance");
            Assert.Equal(EStateInAlliance.Kicked, Facade.PlayerItemAlliance.State);
            Assert.Equal("ALLIANCE_RECOMMENDED", Facade.GetAllianceUIState());
        }

        /// <summary>The scores of the game's player and the second player in the alliance's event.</summary>
        private List<TPlayerScore> Score(string eventId, int player, int second)
        {
            var scores = new List<TPlayerScore> { new TPlayerScore { Id = _game.Player.Owner, Score = player }, new TPlayerScore { Id = _second.Owner, Score = second } };
            _game.Server.Change(() => Alliance.Events.Add(new TAllianceEvent { LiveOpsEventIdentifier = eventId, PlayersScore = scores }));
            return scores;
        }

        /// <summary>The client's copy of a model the server has made, asked for by its id.</summary>
        private T Refresh<T>(string playerItemId) where T : PlayerItem
        {
            var inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            List<PlayerItem> items = null;
            inventory.RefreshItemByUniqueId(new List<string> { playerItemId }, list => items = list);
            Assert.True(_game.RunUntil(() => items != null), "no model " + playerItemId);
            return items.OfType<T>().Single();
        }

        /// <summary>The screen's view model, once the UI has changed to its state (where no control of the code leads).</summary>
        private static T Show<T>(string state, object context = null) where T : Component
        {
            return Tap<T>(() => UIManager.Instance.ChangeState(state, false, context));
        }

        /// <summary>The screen's view model, once a tap on a control has changed the UI to its state.</summary>
        private static T Tap<T>(System.Action tap) where T : Component
        {
            tap();
            EngineLoop.Step();
            return Object.FindObjectOfType<T>();
        }

        /// <summary>Home from the alliance's screen in the state by the close button of the screen of that view model.</summary>
        private static void Home<T>(string state) where T : Component
        {
            Assert.Contains(state, UIManager.Instance.CurrentStates);
            Object.FindObjectOfType<T>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        /// <summary>Closes the alliance's error popup by its close button.</summary>
        private static void CloseError()
        {
            Object.FindObjectOfType<AllianceErrorPopupViewModel>().GetComponentInChildren<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    /// <summary>Runs a class's tests in the order of their names.</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name, System.StringComparer.Ordinal);
        }
    }
}
