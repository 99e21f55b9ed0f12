using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using Xunit;
using Xunit.Abstractions;

namespace Pepe.Tests
{
    /// <summary>The bank and its crates, and the solo star crate.</summary>
    [Collection("Engine")]
    public class BankTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;
        private readonly ITestOutputHelper _out;

        public BankTests(GameFixture game, ITestOutputHelper output)
        {
            _game = game;
            _out = output;
        }

        [Fact]
        public void Explore()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var slot = UnityEngine.Object.FindObjectOfType<Branevia.Pepe.Business.Gameplay.HomeScreen.Bank.HomeScreenBankSlot>();
            _out.WriteLine("slot " + (slot != null) + " unlocked " + slot?.IsUnlocked() + " loader " + (slot?.GetComponent<Branevia.Pepe.Business.Gameplay.HomeScreen.HomeScreenItemLoader>() != null) + " children " + slot?.transform.childCount + " hub " + slot?.transform.parent.childCount);
            slot.NotifyClick();
            _out.WriteLine("states " + string.Join(",", Branevia.UI.Base.UIManager.Instance.CurrentStates));
            Assert.True(inventory.IsPlayerFeatureAvailable(PlayerFeatureType.Bank));
            Assert.True(_game.RunUntil(() => inventory.GetItemsByType(EPlayerItemType.Crate).Count == 2, 30), "no crates delivered");
            var crates = ServiceFactory.Instance.Resolve<CrateFacade>();
            crates.GetFromDeliverySystem();
            Assert.NotNull(crates.NewCrate);
            var banks = ServiceFactory.Instance.Resolve<BankFacade>();
            BankDataInfo bank = banks.GetSelectedBank();
            Assert.NotNull(bank);
            _out.WriteLine("status " + bank.Status);
            var character = inventory.GetItemsByType(EPlayerItemType.Character).OfType<PlayerItemCharacter>().First();
            bank.AssignCrate(new List<LocalTownRaidCharAttribs> { new LocalTownRaidCharAttribs(character) });
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<AssignCrateMessage>().Any(), 10), "no assign");
            _out.WriteLine("status " + bank.Status + " crate " + bank.GetCrate()?.State);
            var crate = new CrateDataInfo(bank.GetCrate());
            _out.WriteLine("cost " + crate.CostToOpen + " time " + crate.TimeToOpenInSeconds + " gems " + inventory.GetItemQuantity(inventory.Currency.GemId));
            Assert.True(crate.OpenCrate(true));
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<RewardDropMessage>().Any(), 10), "no drop");
            var drop = _game.Messages.OfType<RewardDropMessage>().First();
            _out.WriteLine("drops " + string.Join(",", drop.Drops.Select(d => d.ItemId + ":" + d.Amount)) + " gems " + inventory.GetItemQuantity(inventory.Currency.GemId) + " status " + bank.Status);
            var left = inventory.GetItemsByType(EPlayerItemType.Crate).OfType<PlayerItemCrate>().Single();
            crates.DiscardCrate(left.PlayerItemId);
            Assert.True(_game.RunUntil(() => inventory.GetItemsByType(EPlayerItemType.Crate).Count == 0, 10), "not discarded");
            _out.WriteLine("server crates " + _game.Player.SharedModels.SharedCrateListResponse.SharedCrateList.Count + " slots " + string.Join(",", _game.Player.Models.PlayerDeliverySlotListResponse.PlayerDeliverySlotList.Select(x => x.StoredCrate + "@" + x.NextDeliveryTime)));
            var solo = ServiceFactory.Instance.Resolve<SoloStarCrateFacade>();
            _game.Player.SoloCrate = null;
            solo.GetSoloStarCrateInfo();
            Assert.True(_game.RunUntil(() => solo.CurrentSoloStarCrateInfo != null, 10));
            _out.WriteLine("solo " + solo.CurrentSoloStarCrateInfo.CurrentStars + " " + solo.CurrentSoloStarCrateInfo.GetTimeToResetSoloStarCrateInSeconds() + " " + solo.CurrentSoloStarCrateInfo.CurrentState);
        }
    }
}
