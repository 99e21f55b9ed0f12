using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CharacterMission;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using UnityEngine;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The city builder: houses bought from the shop and placed in the city, moved by dragging them (CityEdit, with what
    /// the city's input reports), upgraded from the house tapped in the city, the player's level up, and a character's
    /// task in its house, started and collected from its task screen.
    /// </summary>
    [Collection("Engine")]
    public class CityTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;
        private readonly InventoryFacade _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

        public CityTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheShopsBuildPlacedAndConfirmedInTheCity_BuysTheHouseWhereItStandsForItsCoins_AndNotWithoutThem()
        {
            int coins = _inventory.GetItemQuantity("coins"), serverCoins = Coins();
            UIManager.Instance.ChangeState("CITY_BUILDER");
            ServiceFactory.Instance.Resolve<ShopFacade>().SelectShopBuildingsRegion("region_city");
            UIManager.Instance.ChangeState("SHOP_BUILDINGS");

            ShopBuildingItemViewModel sneak = null;
            Assert.True(_game.RunUntil(() => (sneak = Card("Sneak house")) != null), "the shop never listed its buildings");
            Assert.False(sneak.HasEnoughGold.Value);
            sneak.Buy();
            Assert.DoesNotContain("PLACEMENT_CONFIRMATION", UIManager.Instance.CurrentStates);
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
            UIManager.Instance.ChangeState("CITY_BUILDER");
            Assert.True(_game.RunUntil(() => City.Find("house_brawler") != null), "the house is not placed");
            Coord from = City.Find("house_brawler").Collision.Cell;

            // Held on the house until it is taken up, then dragged by (-10, +10) cells and let go, as CityInput reports it.
            _game.RunUntil(() => false, 0.5f);
            MessageRouter.RaiseMessage(new EventStartDragging { ScreenCoord = OnScreen(from.X + 3.5f, from.Z + 3.5f) });
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PLACEMENT_CONFIRMATION")), "not taken up");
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
            UIManager.Instance.ChangeState("CITY_BUILDER");
            Assert.True(_game.RunUntil(() => City.Find("house_brawler") != null), "the house is not placed");
            MessageRouter.RaiseMessage(new EventTapping { ItemId = "house_brawler" });
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_SELECTED")));
            View<BuildingSelectedViewModel>().OpenUpgradeScreen();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BUILDING_UPGRADE")));
            var upgrade = View<BuildingUpgradeViewModel>();
            Assert.True(upgrade.CanUpgrade.Value);

            upgrade.UpgradeBuilding();
            Assert.False(upgrade.CanUpgrade.Value);
            Assert.False(_inventory.UpgradeBuilding(house.PlayerItemId));

            Assert.True(_game.RunUntil(() => house.Level == 2));
            Assert.Equal(2, Houses().Single(h => h.Id == house.PlayerItemId).Level);
            Assert.Equal(serverCoins - 200, Coins());
            // The level up waits in the queue while the upgrade screen is up, until the player is back in the city.
            _game.RunUntil(() => false, 0.5f);
            Assert.DoesNotContain(_game.Messages, m => m is LevelUpMessage);
            UIManager.Instance.ChangeState("CITY_BUILDER");
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<LevelUpMessage>().Any()), "no LevelUpMessage");
            TPlayerAccountProgression progression = _game.Player.Models.PlayerAccountProgressionListResponse.PlayerAccountProgressionList.Single();
            Assert.Equal((2, 50), (progression.Level, progression.CurrentLevelExperience));
            Assert.Equal(2, _game.Messages.OfType<LevelUpMessage>().Single().Experience.Level);
            Assert.Contains("LEVEL_UP_POPUP", UIManager.Instance.CurrentStates);
            Assert.Equal("2", View<LevelUpPopupViewModel>().Level.Value);
            Assert.True(View<LevelUpPopupViewModel>().ContinueTrigger.Value);
            // The level's reward, paid by the server, and the action points that the level raises, shown on the popup.
            Assert.Equal(new[] { ("action_points", 1), ("coins", 100) }, View<LevelUpPopupViewModel>().LevelUpRewards.Value.Select(r => (r.ItemDropEntity.ItemId, r.ItemDropEntity.Amount)));
            Assert.Equal((3, 4), (_game.Messages.OfType<LevelUpMessage>().Single().PreviousActionPoints, _game.Messages.OfType<LevelUpMessage>().Single().CurrentActionPoints));
            Assert.Equal(serverCoins - 100, Coins());
            Assert.True(_game.RunUntil(() => _inventory.GetItemQuantity("coins") == serverCoins - 100), "the level's coins are not the player's");
            Assert.Equal(2, _inventory.PlayerExperience.Level);
            Assert.False(_inventory.PlayerLevelUp(_inventory.GetItem("account_progression")));
        }

        [Fact]
        public void TheTaskScreensStartAndCollectOfTheBrawlersTask_WorksItInItsHouse_ClaimsItsRewardOnceDone_AndGoesBackToTheCity()
        {
            var tasks = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            int slots = tasks.AvailableSlotsCount;
            UIManager.Instance.ChangeState("CITY_BUILDER");
            // The brawler's tasks, drawn as his marker in the city asks for them (CityEventStatusItemCharacter).
            Assert.True(_game.RunUntil(() => tasks.GetCharacterTasks("hero_brawler").Count > 0));
            // The brawler tapped in the city, as its CityCharacterControl selects it and opens its tasks.
            ServiceFactory.Instance.Resolve<CityFacade>().SelectCityItemByGameItemId("hero_brawler");
            UIManager.Instance.ChangeState("CHARACTER_MISSIONS", "hero_brawler");
            var screen = View<CharacterMissionViewModel>();
            CharacterMissionItemViewModel patrol = null;
            Assert.True(_game.RunUntil(() => (patrol = UIManager.Instance.GetComponentsInChildren<CharacterMissionItemViewModel>(false).SingleOrDefault()) != null), "no task listed");
            Assert.False(screen.ThinView.Value);

            patrol.CollectReward();
            Assert.Empty(Actions());
            patrol.StartMission();
            Assert.True(screen.ThinView.Value);
            Assert.True(_game.RunUntil(() => patrol.CanSpeedUp.Value), "the start not shown");
            Assert.Equal("hero_brawler", Actions().Single().PlayerCharacterId);
            Assert.Equal(slots - 1, tasks.AvailableSlotsCount);
            Assert.Contains("CHARACTER_MISSIONS", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => patrol.CanCollect.Value), "the task never done");
            int coins = Coins();
            patrol.CollectReward();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CITY_BUILDER")), "not back to the city");
            Assert.False(screen.ActionFeedback.Value);
            Assert.True(_game.RunUntil(() => Coins() == coins + 50 && _inventory.GetItemQuantity("coins") == coins + 50), "no reward");
            Assert.Empty(Actions());
            Assert.Contains(_game.Messages.OfType<CharacterCollectPrizeMessage>(), m => m.CharacterItem.ItemId == "hero_brawler");
            Assert.True(_game.RunUntil(() => tasks.AvailableSlotsCount == slots));
        }

        private static CityManager City => Object.FindObjectOfType<CityManager>();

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
