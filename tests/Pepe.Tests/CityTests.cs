using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.CityPrizes;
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
    /// The city builder: houses bought and moved (through the facade calls that CityEdit's confirm makes: the
    /// placement's preview needs the buildings' art) and upgraded from the upgrade screen, the player's level up, and a
    /// character's task in its house (through the task system that the task view's buttons call).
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
        public void AcquireBuildingAsThePlacementsConfirmCallsIt_BuysTheHouseWhereItStandsForItsCoins_AndNotWithoutThem()
        {
            int coins = _inventory.GetItemQuantity("coins"), serverCoins = Coins();

            Assert.False(_inventory.AcquireBuilding("house_sneak", 60, 0, 20));
            Assert.True(_inventory.AcquireBuilding("house_guard", 31, 0, 24));

            Assert.Equal(coins - 300, _inventory.GetItemQuantity("coins"));
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<NewBuildingMessage>().Any(m => m.NewItem.ItemId == "house_guard")));
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_guard");
            Assert.Equal(new Coord(31, 24), house.Coord);
            Assert.Equal(1, house.Level);
            TPlayerHouse served = Houses().Single(h => h.ItemId == "house_guard");
            Assert.Equal(house.PlayerItemId, served.Id);
            Assert.Equal((31, 24), (served.CoordX, served.CoordZ));
            Assert.Equal(serverCoins - 300, Coins());
            Assert.Equal(serverCoins - 300, _inventory.GetItemQuantity("coins"));
            Assert.DoesNotContain(Houses(), h => h.ItemId == "house_sneak");
        }

        [Fact]
        public void UpdatePlayerHousePositionAsCityEditsConfirmCallsIt_KeepsTheHousesNewPosition()
        {
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_brawler");
            bool moved = false;

            Assert.False(_inventory.UpdatePlayerHousePosition("house_nobody", 5, 0, 5));
            Assert.True(_inventory.UpdatePlayerHousePosition(house.PlayerItemId, 12, 0, 34, () => moved = true));

            Assert.True(_game.RunUntil(() => moved));
            Assert.Equal(new Coord(12, 34), house.Coord);
            TPlayerHouse served = Houses().Single(h => h.Id == house.PlayerItemId);
            Assert.Equal((12, 34), (served.CoordX, served.CoordZ));
        }

        [Fact]
        public void TheUpgradeScreensUpgradeOfTheSelectedHouse_RaisesIt_AndItsXpPastTheLevelsNeedLevelsThePlayerUp()
        {
            var house = (PlayerItemBuildingHouse)_inventory.GetItem("house_brawler");
            int serverCoins = Coins();
            ServiceFactory.Instance.Resolve<CityFacade>().SelectCityItemByGameItemId("house_brawler");
            UIManager.Instance.ChangeState("BUILDING_SELECTED", false, true);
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
            UIManager.Instance.ChangeState("HOME");
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<LevelUpMessage>().Any()), "no LevelUpMessage");
            TPlayerAccountProgression progression = _game.Player.Models.PlayerAccountProgressionListResponse.PlayerAccountProgressionList.Single();
            Assert.Equal((2, 50), (progression.Level, progression.CurrentLevelExperience));
            Assert.Equal(2, _game.Messages.OfType<LevelUpMessage>().Single().Experience.Level);
            Assert.Contains("LEVEL_UP_POPUP", UIManager.Instance.CurrentStates);
            Assert.Equal("2", View<LevelUpPopupViewModel>().Level.Value);
            Assert.True(View<LevelUpPopupViewModel>().ContinueTrigger.Value);
            Assert.Equal(2, _inventory.PlayerExperience.Level);
            Assert.False(_inventory.PlayerLevelUp(_inventory.GetItem("account_progression")));
        }

        [Fact]
        public void CharacterTaskSystemAsTheTaskViewCallsIt_StartsABrawlersTaskInItsHouse_AndClaimsItsRewardOnceDone()
        {
            var tasks = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            tasks.GetCharacterTasks("hero_brawler");
            Assert.True(_game.RunUntil(() => tasks.GetCharacterTasks("hero_brawler").Count > 0));
            CharacterTask task = tasks.GetCharacterTasks("hero_brawler").Single();
            Assert.Equal(CharacterTask.EState.Startable, task.CurrentState);
            int slots = tasks.AvailableSlotsCount;

            tasks.ClaimCharacterTask(task);
            Assert.Equal(CharacterTask.EState.Startable, task.CurrentState);
            tasks.StartCharacterTask(task);

            Assert.True(_game.RunUntil(() => task.CurrentState == CharacterTask.EState.Started));
            Assert.Equal(slots - 1, tasks.AvailableSlotsCount);
            Assert.Equal("hero_brawler", Actions().Single().PlayerCharacterId);
            Assert.True(_game.RunUntil(() => task.CurrentState == CharacterTask.EState.Claimable));
            int coins = Coins();
            tasks.ClaimCharacterTask(task);
            Assert.True(_game.RunUntil(() => task.CurrentState == CharacterTask.EState.Startable));
            Assert.Equal(slots, tasks.AvailableSlotsCount);
            Assert.Empty(Actions());
            Assert.Equal(coins + 50, Coins());
            Assert.Equal(coins + 50, _inventory.GetItemQuantity("coins"));
            Assert.Contains(_game.Messages.OfType<CharacterRewardDropMessage>(), m => m.CharacterId == "hero_brawler");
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
