using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CharacterMission;
using Branevia.Pepe.Business.UI.CharacterTasks;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.Materials;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The game of a new player whose guard is unlocked in its house beside the brawler's; the sneak is locked.</summary>
    public class GuardAtHomeFixture : GameFixture
    {
        public GuardAtHomeFixture() : base(player =>
        {
            Models.Set(Models.Add(player, typeof(TPlayerCharacter), "hero_guard"), "Quantity", 1);
            var house = (TPlayerHouse)Models.Add(player, typeof(TPlayerHouse), "house_guard");
            house.Quantity = house.Level = 1;
            house.CoordX = 40;
            house.CoordZ = 20;
            house.ClientData = "placed";
        })
        {
        }
    }

    /// <summary>The game of a new player who owns the guard and the sneak too, with no house of theirs yet (the shop builds an owner's house).</summary>
    public class HomelessGuardAndSneakFixture : GameFixture
    {
        public HomelessGuardAndSneakFixture() : base(player =>
        {
            foreach (string character in new[] { "hero_guard", "hero_sneak" }) Models.Set(Models.Add(player, typeof(TPlayerCharacter), character), "Quantity", 1);
        })
        {
        }
    }

    /// <summary>The tasks of two characters in their houses, in the task slots at once, while a character is locked.</summary>
    [Collection("Engine")]
    public class CityTaskSlotsTests : IClassFixture<GuardAtHomeFixture>
    {
        private readonly GuardAtHomeFixture _game;

        public CityTaskSlotsTests(GuardAtHomeFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheTaskScreensStartOfTheGuardsTask_WhileTheBrawlersIsDoneInItsSlot_ShowsItStarted()
        {
            CharacterMissionItemViewModel patrol = CityTests.ShowTask(_game, "hero_brawler");
            patrol.StartMission();
            Assert.True(_game.RunUntil(() => patrol.CanCollect.Value), "the brawler's task never done");
            var slots = ServiceFactory.Instance.Resolve<CharacterTaskSystem>().TaskSlots;
            Assert.True(_game.RunUntil(() => slots.Any(slot => slot.CurrentState == CharacterTaskSlot.EStates.Complete)), "its slot not complete");

            CharacterMissionItemViewModel watch = CityTests.ShowTask(_game, "hero_guard");
            int started = _game.Messages.Count;
            watch.StartMission();
            Assert.True(_game.RunUntil(() => _game.Messages.Skip(started).OfType<MissionStartActionEvent>().Any() && watch.CanSpeedUp.Value), "the start not shown");
            Assert.Contains(_game.Player.Models.PlayerActionListResponse.PlayerActionList, a => a.PlayerCharacterId == "hero_guard");

            // Back in the city, the slots' panel counts both tasks; the brawler's slot, tapped, goes to the brawler's tasks.
            CityTests.ToTheCity(_game);
            Assert.True(_game.RunUntil(() => UIManager.Instance.GetComponentInChildren<CharacterTaskManagerViewModel>().ActionPoints.Value == "1/3"), "the action points not shown");
            CharacterTaskSlotViewModel brawlers = UIManager.Instance.GetComponentsInChildren<CharacterTaskSlotViewModel>().Single(s => s.ActionCharacter.Value?.Id == "hero_brawler");
            Assert.Equal((int)CharacterTaskSlot.EStates.Complete, brawlers.CurrentState.Value);
            Assert.Equal("hero_guard", ServiceFactory.Instance.Resolve<CityFacade>().GetSelectedItem().GameItem.Id);
            brawlers.OnClicked();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CHARACTER_MISSIONS")), "the brawler's tasks not opened");
            Assert.Equal("hero_brawler", ServiceFactory.Instance.Resolve<CityFacade>().GetSelectedItem().GameItem.Id);
        }
    }

    /// <summary>
    /// The city builder, reached from home by its city button: houses bought from the shop that the city's shop button
    /// opens and placed in the city, moved by dragging them (CityEdit, with what the city's input reports), upgraded from
    /// the house tapped in the city, the player's level up, and a character's task in its house, started and collected
    /// from the task screen that a tap on the character opens.
    /// </summary>
    [Collection("Engine")]
    public class CityTests : IClassFixture<HomelessGuardAndSneakFixture>
    {
        private readonly GameFixture _game;
        private readonly InventoryFacade _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

        public CityTests(HomelessGuardAndSneakFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheShopsBuildPlacedAndConfirmedInTheCity_BuysTheHouseWhereItStandsForItsCoins_AndNotWithoutThem()
        {
            int coins = _inventory.GetItemQuantity("coins"), serverCoins = Coins();
            ToTheCity(_game);
            Tap(_game, "ShopButton");
            // The city's region tab tapped: the shop lists that region's buildings once its list's change of data ends.
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SHOP_BUILDINGS")), "the shop not opened");
            _game.RunUntil(() => false, 0.3f);
            Assert.Null(Card("Guard house"));
            View<ShopBuildingsRegionItemViewModel>().OnSelect();

            ShopBuildingItemViewModel sneak = null;
            Assert.True(_game.RunUntil(() => (sneak = Card("Sneak house")) != null), "the shop never listed its buildings");
            Assert.False(sneak.HasEnoughGold.Value);
            Assert.True(sneak.ShowBuildButton.Value);
            sneak.Buy();
            Assert.DoesNotContain("PLACEMENT_CONFIRMATION", UIManager.Instance.CurrentStates);
            // The offer of the gold store that a lack of coins shows, declined by its no.
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("INSUFFICIENT_GEMS")), "no offer of the gold store");
            View<InsufficientPopupViewModel>().NoButton();
            Assert.True(_game.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("INSUFFICIENT_GEMS")), "the offer not closed");
            // Closed, back to the city, and opened again by the city's shop button.
            Tap(_game, "CloseButton");
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CITY_BUILDER")), "the shop not closed");
            Tap(_game, "ShopButton");
            Assert.True(_game.RunUntil(() => Card("Guard house") != null), "the shop not opened again");
            Assert.True(Card("Guard house").ShowBuildButton.Value);
            Card("Guard house").Buy();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PLACEMENT_CONFIRMATION")), "no placement");
            Assert.True(View<PlacementConfirmationViewModel>().HasValidPosition.Value);
            View<PlacementConfirmationViewModel>().PlacementConfirmOk();

            Assert.Equal(coins - 300, _inventory.GetItemQuantity("coins"));
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<NewBuildingMessage>().Any(m => m.NewItem.ItemId == "house_guard")));
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_guard");
            Assert.Equal(new Coord(40, 20), house.Coord);
            Assert.Equal(house.Coord, City.Find("house_guard").Collision.Cell);
            TPlayerHouse served = Houses().Single(h => h.ItemId == "house_guard");
            Assert.Equal(house.PlayerItemId, served.Id);
            Assert.Equal((40, 20), (served.CoordX, served.CoordZ));
            Assert.Equal(serverCoins - 300, Coins());
            Assert.Equal(serverCoins - 300, _inventory.GetItemQuantity("coins"));
            Assert.DoesNotContain(Houses(), h => h.ItemId == "house_sneak");
        }

        [Fact]
        public void AHouseDraggedInTheCityAndConfirmed_KeepsItsNewPosition()
        {
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_brawler");
            ToTheCity(_game);
            Assert.True(_game.RunUntil(() => City.Find("house_brawler") != null), "the house is not placed");
            Coord from = City.Find("house_brawler").Collision.Cell;

            // Held on the house until it is taken up, then dragged by (-10, +10) cells and let go, as CityInput reports it;
            // taken up, its own place is free for it.
            _game.RunUntil(() => false, 0.5f);
            MessageRouter.RaiseMessage(new EventStartDragging { ScreenCoord = OnScreen(from.X + 3.5f, from.Z + 3.5f) });
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PLACEMENT_CONFIRMATION")), "not taken up");
            Assert.True(View<PlacementConfirmationViewModel>().HasValidPosition.Value);
            MessageRouter.RaiseMessage(new EventBeginTouch { ScreenCoord = OnScreen(from.X + 3.5f, from.Z + 3.5f) });
            MessageRouter.RaiseMessage(new EventDragging { ScreenCoord = OnScreen(from.X - 6f, from.Z + 14f) });
            MessageRouter.RaiseMessage(new EventEndDragging());
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PLACEMENT_CONFIRMATION")));
            View<PlacementConfirmationViewModel>().PlacementConfirmOk();

            var to = new Coord(from.X - 10, from.Z + 10);
            Assert.Equal(to, City.Find("house_brawler").Collision.Cell);
            Assert.True(_game.RunUntil(() => house.Coord == to), "not moved");
            TPlayerHouse served = Houses().Single(h => h.Id == house.PlayerItemId);
            Assert.Equal((to.X, to.Z), (served.CoordX, served.CoordZ));
        }

        [Fact]
        public void TheUpgradeScreensUpgradeOfTheHouseTappedInTheCity_RaisesIt_AndItsXpPastTheLevelsNeedLevelsThePlayerUp()
        {
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_brawler");
            int serverCoins = Coins();
            ToTheCity(_game);
            Assert.True(_game.RunUntil(() => City.Find("house_brawler") != null), "the house is not placed");
            TapOnScreen(_game, City.Find("house_brawler").Target.position);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_SELECTED")));
            // Its resident, the brawler, at level 1.
            Assert.Equal(("hero_brawler", 1), View<BuildingSelectedViewModel>().GetComponentsInChildren<TappableCharacterTazoViewModel>().Select(c => (c.CharacterGameItem.Value.Id, c.Level.Value)).Single());
            View<BuildingSelectedViewModel>().OpenUpgradeScreen();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_UPGRADE")));
            var upgrade = View<BuildingUpgradeViewModel>();
            Assert.True(upgrade.CanUpgrade.Value);
            // Its level rows, the first done and the next highlighted, its resident and the next level's cost: 200 coins, which the player has.
            Assert.Equal(new[] { ("1", 0, "The Brawler moves in."), ("2", 2, "More tasks for the Brawler.") },
                upgrade.GetComponentsInChildren<BuildingUpgradeItemViewModel>().Take(2).Select(r => (r.Level.Value, r.CurrentUpgradeState.Value, r.BonusThePlayerGetsByUpgrading.Value)));
            Assert.Equal("hero_brawler", upgrade.GetComponentsInChildren<BuildingUpgradeCharacterTazoViewModel>().Single().GameItem.Value.Id);
            MaterialRequirementItemViewModel cost = upgrade.GetComponentsInChildren<MaterialRequirementItemViewModel>().Single();
            Assert.Equal(("200", true), (cost.MaterialAmount.Value, cost.MaterialAvailable.Value));

            upgrade.UpgradeBuilding();
            Assert.False(upgrade.CanUpgrade.Value);

            Assert.True(_game.RunUntil(() => house.Level == 2));
            Assert.Equal(2, Houses().Single(h => h.Id == house.PlayerItemId).Level);
            Assert.Equal(serverCoins - 200, Coins());
            // The screen follows the answer: the next level, 3, its rows and its cost, 300 coins, which the player has.
            Assert.Equal(("Brawler house - Level 3", "Level 3 gives the Brawler even more tasks.", true), (upgrade.BuildingNameAndNextLevel.Value, upgrade.NextUpgradeDescription.Value, upgrade.CanUpgrade.Value));
            Assert.Equal(new[] { ("2", 1), ("3", 3) }, upgrade.GetComponentsInChildren<BuildingUpgradeItemViewModel>().Skip(1).Take(2).Select(r => (r.Level.Value, r.CurrentUpgradeState.Value)));
            cost = upgrade.GetComponentsInChildren<MaterialRequirementItemViewModel>().Single();
            Assert.Equal(("300", true), (cost.MaterialAmount.Value, cost.MaterialAvailable.Value));
            // The level up waits in the queue while the upgrade screen is up, until the player is back in the city by its close.
            _game.RunUntil(() => false, 0.5f);
            Assert.DoesNotContain(_game.Messages, m => m is LevelUpMessage);
            upgrade.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Contains("CITY_BUILDER", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<LevelUpMessage>().Any()), "no LevelUpMessage");
            TPlayerAccountProgression progression = _game.Player.Models.PlayerAccountProgressionListResponse.PlayerAccountProgressionList.Single();
            Assert.Equal((2, 50), (progression.Level, progression.CurrentLevelExperience));
            Assert.Equal(2, _game.Messages.OfType<LevelUpMessage>().Single().Experience.Level);
            Assert.Contains("LEVEL_UP_POPUP", UIManager.Instance.CurrentStates);
            Assert.Equal("2", View<LevelUpPopupViewModel>().Level.Value);
            Assert.True(View<LevelUpPopupViewModel>().ContinueTrigger.Value);
            // The level's reward, paid by the server, and the action points that the level raises, shown on the popup.
            Assert.Equal(new[] { ("action_points", 1), ("coins", 100) }, View<LevelUpPopupViewModel>().LevelUpRewards.Value.Select(r => (r.ItemDropEntity.ItemId, r.ItemDropEntity.Amount)));
            GIItemDropIconViewModel[] drops = View<LevelUpPopupViewModel>().transform.Find("LevelUpRewards").GetComponentsInChildren<GIItemDropIconViewModel>();
            Assert.Equal((true, 3, 4, "coins"), (drops[0].ShowActionPoints.Value, drops[0].CurrentActionPoints.Value, drops[0].NextActionPoints.Value, drops[1].GameItem.Value.Id));
            Assert.True(View<LevelUpPopupViewModel>().OnlyRewards.Value);
            // A tap on its background skips its clip.
            View<LevelUpPopupViewModel>().GetComponentInChildren<RewardScreenBackgroundBlocker>().HandleBackgroundClick();
            Assert.True(View<LevelUpPopupViewModel>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("skip"));
            Assert.Equal((3, 4), (_game.Messages.OfType<LevelUpMessage>().Single().PreviousActionPoints, _game.Messages.OfType<LevelUpMessage>().Single().CurrentActionPoints));
            Assert.Equal(serverCoins - 100, Coins());
            Assert.True(_game.RunUntil(() => _inventory.GetItemQuantity("coins") == serverCoins - 100), "the level's coins are not the player's");
            Assert.Equal(2, _inventory.PlayerExperience.Level);
            Assert.False(_inventory.PlayerLevelUp(_inventory.GetItem("account_progression")));
            // The popup's continue closes it, back to the city alone.
            View<LevelUpPopupViewModel>().Continue();
            Assert.True(_game.RunUntil(UIManagerUtils.IsAtCityBuilderUIStateOnly), "the level up not closed");
            // Tapped again, upgraded to its top level (3): the upgrade screen leaves for the house, which tells so; left by its close.
            TapOnScreen(_game, City.Find("house_brawler").Target.position);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_SELECTED")));
            View<BuildingSelectedViewModel>().OpenUpgradeScreen();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_UPGRADE")));
            upgrade.UpgradeBuilding();
            Assert.True(_game.RunUntil(() => house.Level == 3 && !UIManager.Instance.CurrentStates.Contains("BUILDING_UPGRADE")), "the upgrade screen not left");
            Assert.Equal(3, Houses().Single(h => h.Id == house.PlayerItemId).Level);
            Assert.Contains("BUILDING_SELECTED", UIManager.Instance.CurrentStates);
            Assert.Equal((true, "This house is at its highest level."), (View<BuildingSelectedViewModel>().IsHouseMaxLevel.Value, View<BuildingSelectedViewModel>().DescriptionText.Value));
            View<BuildingSelectedViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(UIManagerUtils.IsAtCityBuilderUIStateOnly());
        }

        [Fact]
        public void TheTaskScreensStartAndCollectOfTheBrawlersTask_WorksItInItsHouse_ClaimsItsRewardOnceDone_AndGoesBackToTheCity()
        {
            var tasks = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            int slots = tasks.AvailableSlotsCount;
            CharacterMissionItemViewModel patrol = ShowTask(_game, "hero_brawler");
            var screen = View<CharacterMissionViewModel>();
            Assert.False(screen.ThinView.Value);
            // The task's rewards on its row: the coins of its reward.
            Assert.True(_game.RunUntil(() => patrol.GetComponentInChildren<SmallIconViewModel>() != null), "the task's rewards not shown");
            Assert.Equal("coins", patrol.GetComponentsInChildren<SmallIconViewModel>().Single().GameItem.Value.Id);

            patrol.CollectReward();
            Assert.Empty(Actions());
            patrol.StartMission();
            Assert.True(screen.ThinView.Value);
            // Its action point flies from the screen to the top bar's points.
            Assert.False(screen.GetComponentsInChildren<ActionFeedbackViewModel>().Single().Reverse.Value);
            Assert.True(_game.RunUntil(() => patrol.CanSpeedUp.Value), "the start not shown");
            Assert.Equal("hero_brawler", Actions().Single().PlayerCharacterId);
            Assert.Equal(slots - 1, tasks.AvailableSlotsCount);
            Assert.Contains("CHARACTER_MISSIONS", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => patrol.CanCollect.Value), "the task never done");
            int coins = Coins();
            patrol.CollectReward();
            // Its action point goes back from the top bar.
            Assert.True(screen.GetComponentsInChildren<ActionFeedbackViewModel>().Single().Reverse.Value);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CITY_BUILDER")), "not back to the city");
            Assert.False(screen.ActionFeedback.Value);
            Assert.True(_game.RunUntil(() => Coins() == coins + 50 && _inventory.GetItemQuantity("coins") == coins + 50), "no reward");
            Assert.Empty(Actions());
            Assert.Contains(_game.Messages.OfType<CharacterCollectPrizeMessage>(), m => m.CharacterItem.ItemId == "hero_brawler");
            Assert.True(_game.RunUntil(() => tasks.AvailableSlotsCount == slots));
        }

        [Fact]
        public void TheTaskScreensUpgradeButton_OpensTheCharactersHouse_AsTheSessionsFirstUpgradeScreenToo_WhoseTopLevelGoesBackToTheCharactersTasks()
        {
            // A new session of the game (the upgrade screen not yet shown), the brawler's house one level short of its top (3).
            _game.Server.Change(() => Houses().Single(h => h.ItemId == "house_brawler").Level = 2);
            _game.Restart(_game.Server);
            var house = (PlayerItemBuildingHouse)ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem("house_brawler");
            ShowTask(_game, "hero_brawler");
            var screen = View<CharacterMissionViewModel>();
            Assert.True(screen.IsUpgradeBuildingActive.Value);
            screen.UpgradeBuilding();
            Assert.Contains("BUILDING_UPGRADE", UIManager.Instance.CurrentStates);
            var upgrade = View<BuildingUpgradeViewModel>();
            Assert.Equal(("Brawler house - Level 3", true), (upgrade.BuildingNameAndNextLevel.Value, upgrade.CanUpgrade.Value));

            // Upgraded to its top: the upgrade screen leaves for the brawler's tasks, which show the brawler and its task again.
            upgrade.UpgradeBuilding();
            Assert.True(_game.RunUntil(() => house.Level == 3 && UIManager.Instance.CurrentStates.Contains("CHARACTER_MISSIONS")), "not back to the tasks");
            Assert.Equal(("THE BRAWLER'S TASKS", false), (screen.CharacterName.Value, screen.IsUpgradeBuildingActive.Value));
            Assert.True(_game.RunUntil(() => UIManager.Instance.GetComponentsInChildren<CharacterMissionItemViewModel>(false).SingleOrDefault()?.MissionName.Value == "Patrol"), "its task not listed");
        }

        [Fact]
        public void TheTaskScreensSpeedUpOfTheBrawlersStartedTask_ClaimsItAtOnceForTheGemsItShows_ItsShareOfTheTimeLeft()
        {
            CharacterMissionItemViewModel patrol = ShowTask(_game, "hero_brawler");
            patrol.StartMission();
            Assert.True(_game.RunUntil(() => patrol.CanSpeedUp.Value && patrol.SpeedUpGems.Value < 10), "the start not shown");
            int gems = Models.Quantity(_game.Player, "gems"), coins = Coins(), price = patrol.SpeedUpGems.Value;

            patrol.SpeedUpMission();
            Assert.True(_game.RunUntil(() => Actions().Count == 0 && Coins() == coins + 50), "not claimed");
            // The server's price is the screen's rule at the server's time, a moment later: one gem less at most.
            Assert.InRange(gems - Models.Quantity(_game.Player, "gems"), price - 1, price);
            Assert.True(_game.RunUntil(() => _inventory.Currency.Gem == Models.Quantity(_game.Player, "gems")));
        }

        [Fact]
        public void TheBrawlersMarkerInTheCity_ShowsItsTaskInProgressThenToCollect_AndTappedClaimsIt_WhileTheSlotsPanelCountsItsActionPoint()
        {
            // The action points: as many free as the player's level unlocks (3 at level 1, 4 once a test levelled it up).
            int points = ServiceFactory.Instance.Resolve<CharacterTaskSystem>().AvailableSlotsCount;
            string free = points + "/" + points, oneUsed = points - 1 + "/" + points;
            ToTheCity(_game);
            var panel = View<CharacterTaskManagerViewModel>();
            Assert.True(_game.RunUntil(() => panel.ActionPoints.Value == free), "the action points not shown");
            CharacterMissionItemViewModel patrol = ShowTask(_game, "hero_brawler");
            var marker = Character("hero_brawler").GetComponentInChildren<CityEventStatusItemCharacter>();
            Assert.Equal(ECityEventStatus.Available, marker.EventType.Value);
            patrol.StartMission();
            Assert.True(_game.RunUntil(() => marker.EventType.Value == ECityEventStatus.InProgress && marker.IsCharacterNotificationActive.Value), "not in progress");

            ToTheCity(_game);
            Assert.Equal(oneUsed, panel.ActionPoints.Value);
            Assert.True(_game.RunUntil(() => marker.EventType.Value == ECityEventStatus.Collect && marker.IsCharacterNotificationActive.Value), "never to collect");
            Assert.Equal(oneUsed, panel.ActionPoints.Value);
            int coins = Coins();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtCityBuilderUIStateOnly() && !SpamBlocker.IsBlocking));
            int claim = _game.Messages.Count;
            marker.OnClick();
            Assert.True(_game.RunUntil(() => Coins() == coins + 50 && Actions().Count == 0), "not claimed");
            // The reward flies up from the brawler into the top bar's coins, once the game has the server's answer.
            CityPrizeGenericItemViewModel prize = null;
            Assert.True(_game.RunUntil(() => (prize = View<CityPrizeGenericViewModel>().GetComponentsInChildren<CityPrizeGenericItemViewModel>(true).SingleOrDefault(p => p.GameItem.Value != null)) != null), "no reward shown");
            Assert.Equal(("Coins", 50), (prize.ItemName.Value, prize.ItemAmount.Value));
            Assert.True(_game.RunUntil(() => !prize.gameObject.activeSelf), "the reward never reached the top bar");
            Assert.Contains(_game.Messages.Skip(claim).OfType<HUDInfoConfirmationMessage>(), m => m.PreviewType == UIRewardType.Gold && m.Amount == 50);
            Assert.True(_game.RunUntil(() => panel.ActionPoints.Value == free && marker.EventType.Value == ECityEventStatus.Available), "the action point not freed");
            Assert.True(_game.RunUntil(() => _inventory.GetItemQuantity("coins") == coins + 50), "no reward");
        }

        [Fact]
        public void TheCityEditingsCameraBlock_LocksTheCamerasInputAndThenUnlocksIt()
        {
            ToTheCity(_game);
            var locked = new List<bool>();
            System.Action<EventLockCameraInput> listener = e => locked.Add(e.isLocked);
            MessageRouter.AddListener(listener);
            var block = new GameObject("CityEditCameraBlock").AddComponent<CityEditCameraBlock>();
            block.LockCamera();
            block.UnlockCamera();
            MessageRouter.RemoveListener(listener);
            Object.Destroy(block.gameObject);
            Assert.Equal(new[] { true, false }, locked);
        }

        /// <summary>The one task of the character listed on its task screen, which a tap on the character in the city opens.</summary>
        internal static CharacterMissionItemViewModel ShowTask(GameFixture game, string character)
        {
            var tasks = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            ToTheCity(game);
            // The character's tasks, drawn as its marker in the city asks for them (CityEventStatusItemCharacter).
            Assert.True(game.RunUntil(() => tasks.GetCharacterTasks(character).Count > 0));
            // The character tapped where it stands in the city: its CityCharacterControl selects it and opens its tasks.
            CityCharacterControl tapped = null;
            Assert.True(game.RunUntil(() => (tapped = Character(character)) != null), character + " not in the city");
            // Where the player sees it: the part of it that no other character in front hides.
            Collider body = tapped.GetComponent<BoxCollider>();
            Vector3 seen = Vector3.zero;
            Assert.True(game.RunUntil(() => UIManagerUtils.IsAtCityBuilderUIStateOnly() && !SpamBlocker.IsBlocking && Visible(body, out seen)), character + " hidden");
            TapOnScreen(game, seen);
            Assert.True(game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CHARACTER_MISSIONS")), "its tasks not opened");
            Assert.Equal(character, ServiceFactory.Instance.Resolve<CityFacade>().GetSelectedItem().GameItem.Id);
            CharacterMissionItemViewModel task = null;
            Assert.True(game.RunUntil(() => (task = UIManager.Instance.GetComponentsInChildren<CharacterMissionItemViewModel>(false).SingleOrDefault()) != null), "no task listed");
            return task;
        }

        private static CityManager City => Object.FindObjectOfType<CityManager>();

        /// <summary>
        /// Into the city by home's city button, through the camera's flight (HOME_CITY_TRANSITION); where a test left the
        /// player in the city, back home first by the same button, and from the task screen back to the city by its close.
        /// </summary>
        internal static void ToTheCity(GameFixture game)
        {
            if (UIManager.Instance.CurrentStates.Contains("CHARACTER_MISSIONS")) Tap(game, "CloseButton");
            Assert.True(game.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("CHARACTER_MISSIONS")), "the task screen not closed");
            var button = View<HomeWorldButtonsViewModel>();
            foreach (string state in new[] { "HOME", "CITY_BUILDER" })
            {
                if (UIManager.Instance.CurrentStates.Contains(state)) continue;
                Assert.True(game.RunUntil(() => button.CityBuilderReady.Value && !button.DisableHomeCityButton.Value), "the city button disabled");
                // Tapped a moment after the screen shows, as a player does (its cameras are handed over the frame after).
                game.RunUntil(() => false, 0.25f);
                button.SwitchHomeCity();
                Assert.Contains("HOME_CITY_TRANSITION", UIManager.Instance.CurrentStates);
                Assert.True(game.RunUntil(() => UIManager.Instance.CurrentStates.Contains(state)), "not at " + state);
            }
        }

        /// <summary>A tap on a button of the screens shown (a state's button), once the spam blocker lets a next tap through.</summary>
        private static void Tap(GameFixture game, string button)
        {
            game.RunUntil(() => !SpamBlocker.IsBlocking);
            UIManager.Instance.GetComponentsInChildren<PepeChangeStateComponent>(false).Single(b => b.name == button).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>A tap on the city where a point of it is on the screen, as the city's input reports it: at the city alone, past the spam blocker.</summary>
        private static void TapOnScreen(GameFixture game, Vector3 point)
        {
            Assert.True(game.RunUntil(() => UIManagerUtils.IsAtCityBuilderUIStateOnly() && !SpamBlocker.IsBlocking), "the city is not alone on the screen: " + string.Join(", ", UIManager.Instance.CurrentStates));
            Vector3 screen = TouchCamera.TouchCameraInst.TargetCamera.WorldToScreenPoint(point);
            MessageRouter.RaiseMessage(new EventTapping { ScreenCoord = new Vector2(screen.x, screen.y) });
        }

        /// <summary>A point of the collider's box that the city's camera sees first, where one is.</summary>
        private static bool Visible(Collider body, out Vector3 point)
        {
            Camera camera = TouchCamera.TouchCameraInst.TargetCamera;
            Bounds box = body.bounds;
            for (int i = 0; i < 27; i++)
            {
                point = box.center + Vector3.Scale(box.extents, new Vector3(i % 3 - 1, i / 3 % 3 - 1, i / 9 - 1) * 0.9f);
                if (Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(point)), out RaycastHit hit, 500) && hit.collider == body) return true;
            }

            point = box.center;
            return false;
        }

        /// <summary>The player's character that the city spawned, by its game item id.</summary>
        private static CityCharacterControl Character(string id)
        {
            return City.GetComponentsInChildren<CityCharacterControl>().SingleOrDefault(c => c.CharacterPlayerItem?.ItemId == id);
        }

        /// <summary>Where a point of the ground is on the screen, through the city's camera.</summary>
        private static Vector2 OnScreen(float x, float z)
        {
            Vector3 point = TouchCamera.TouchCameraInst.TargetCamera.WorldToScreenPoint(new Vector3(x, 0, z));
            return new Vector2(point.x, point.y);
        }

        /// <summary>A building's card in the shop's list, by the building's name.</summary>
        private static ShopBuildingItemViewModel Card(string building)
        {
            return UIManager.Instance.GetComponentsInChildren<ShopBuildingItemViewModel>(false).SingleOrDefault(c => c.GameItemName.Value == building);
        }

        private static T View<T>() where T : Component
        {
            return UIManager.Instance.GetComponentInChildren<T>(true);
        }

        private int Coins()
        {
            return _game.Player.Models.PlayerCurrencyListResponse.PlayerCurrencyList.Single(c => c.ItemId == "coins").Quantity;
        }

        private List<TPlayerHouse> Houses()
        {
            return _game.Player.Models.PlayerHouseListResponse.PlayerHouseList;
        }

        private List<TPlayerAction> Actions()
        {
            return _game.Player.Models.PlayerActionListResponse?.PlayerActionList ?? new List<TPlayerAction>();
        }
    }
}
