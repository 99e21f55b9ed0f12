using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Bank;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The bank and its crates (delivery, assign with defenders, instant open), the home screen's bank slot, the solo star crate.</summary>
    [Collection("Engine")]
    public class BankTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public BankTests(GameFixture game)
        {
            _game = game;
        }

        private const int Popups = (int)UILayerEnum.Popups;

        private static InventoryFacade Inventory => ServiceFactory.Instance.Resolve<InventoryFacade>();
        private static CrateFacade Crates => ServiceFactory.Instance.Resolve<CrateFacade>();
        private static BankDataInfo Bank => ServiceFactory.Instance.Resolve<BankFacade>().GetSelectedBank();
        private TPlayerBank ServerBank => _game.Player.Models.PlayerBankListResponse.PlayerBankList.Single();
        private List<TSharedCrate> ServerCrates => _game.Player.SharedModels.SharedCrateListResponse.SharedCrateList;

        [Fact]
        public void ADeliveredCrateGoesToTheBankWithItsDefender_SetDefendersWithTheCharacterListsFacadeCall()
        {
            // A bank card's assign takes the delivered crate (CratePopupItemViewModel.AssignCrate) and SET_DEFENDERS
            // shows for it; a character picked twice defends once.
            CrateDataInfo crate = DeliveredCrate();
            UIManager.Instance.ChangeState("SET_DEFENDERS", false, crate);
            var screen = View<SetDefendersBankViewModel>();
            CharacterDataInfo defender = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId("hero_brawler");
            int picked = _game.Messages.OfType<NewDefenderMessage>().Count();
            ServiceFactory.Instance.Resolve<BankFacade>().SetDefender(defender);
            ServiceFactory.Instance.Resolve<BankFacade>().SetDefender(defender);
            Assert.Equal(picked + 1, _game.Messages.OfType<NewDefenderMessage>().Count());
            Assert.True(screen.HasDefense.Value);

            screen.BtnDefend();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<AssignCrateMessage>().Any(m => m.Assigned && m.CratePlayerItem == crate.PlayerItemCrate)), "no AssignCrateMessage");
            Assert.Equal(ECrateState.Assigned, crate.PlayerItemCrate.State);
            Assert.Equal(BankSlotStatus.Busy, Bank.Status);
            Assert.True(UIManagerUtils.IsAtUIState("HOME"));
            TSharedCrate held = ServerCrates.Single(c => c.Id == crate.PlayerItemId);
            Assert.Equal(TECrateState.ASSIGNED, held.CrateState);
            Assert.Equal(ServerBank.Id, held.OwnerInfo.PlayerBankId);
            Assert.Equal(new[] { defender.PlayerItem.PlayerItemId }, ServerBank.Defenders);
            Assert.DoesNotContain(_game.Player.Models.PlayerDeliverySlotListResponse.PlayerDeliverySlotList, s => s.StoredCrate == crate.PlayerItemId);

            // It opens only once its hour is over: an hour later on the server, the crate list shows it ready, and BANK_INFO opens it.
            Assert.False(crate.OpenCrate(false));
            held.ReadyAtMillis = _game.Server.State.Now();
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().UpdateCrates(null);
            Assert.True(_game.RunUntil(() => crate.TimeToOpenInSeconds == 0), "not ready");
            UIManager.Instance.ChangeState("BANK_INFO", Bank);
            Assert.True(View<BankViewModel>().OpemButtonAvailable.Value);
            View<BankViewModel>().OpenCrateCommand();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<RewardDropMessage>().Any(m => m.RewardId == crate.PlayerItemId)), "not opened");
            Assert.DoesNotContain(ServerCrates, c => c.Id == crate.PlayerItemId);
            Assert.Equal(BankSlotStatus.Available, Bank.Status);
            UIManager.Instance.DisableLayer(Popups);
        }

        [Fact]
        public void TheBanksCrateOpensInstantlyForGemsTheNextOneNotWithoutThemAndIsDiscarded_BankInfoThenTheBankManagersFacadeCalls()
        {
            if (Bank.GetCrate() == null) Assign(DeliveredCrate());
            string opened = Bank.GetCrate().PlayerItemId;
            int coins = Inventory.GetItemQuantity(Inventory.Currency.GoldId);
            UIManager.Instance.ChangeState("BANK_INFO", Bank);
            var bankInfo = View<BankViewModel>();
            Assert.Equal(60, bankInfo.TextGems.Value);

            bankInfo.OpenInstantCrateCommand();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<RewardDropMessage>().Any(m => m.RewardId == opened)), "no RewardDropMessage");
            Assert.Equal("coins", _game.Messages.OfType<RewardDropMessage>().Single(m => m.RewardId == opened).Drops.Single().ItemId);
            Assert.Equal(40, Inventory.GetItemQuantity(Inventory.Currency.GemId));
            Assert.Equal(coins + 50, Inventory.GetItemQuantity(Inventory.Currency.GoldId));
            Assert.DoesNotContain(ServerCrates, c => c.Id == opened);
            Assert.Empty(ServerBank.PlayerCrateSlots);
            Assert.Equal(40, Models.Quantity(_game.Player, "gems"));
            UIManager.Instance.DisableLayer(Popups);

            // The next delivered crate costs 60 gems too: the code refuses it with 40 and sends nothing; it is discarded.
            CrateDataInfo next = DeliveredCrate();
            Assert.False(next.OpenCrate(true));
            _game.RunUntil(() => false, 1);
            Assert.DoesNotContain(_game.Messages.OfType<RewardDropMessage>(), m => m.RewardId == next.PlayerItemId);
            Assert.Equal(40, Models.Quantity(_game.Player, "gems"));
            Crates.DiscardCrate(next.PlayerItemId);
            Assert.True(_game.RunUntil(() => Inventory.GetItemsByType(EPlayerItemType.Crate).Count == 0), "not discarded");
            Assert.DoesNotContain(ServerCrates, c => c.Id == next.PlayerItemId);

            // With no crate left, the home screen's bank slot opens the bank manager on the bank and the next delivery's countdown.
            var slot = UnityEngine.Object.FindObjectOfType<HomeScreenBankSlot>();
            Assert.True(slot.IsUnlocked());
            slot.NotifyClick();
            var manager = View<BankManagerPopupViewModel>();
            Assert.True(UIManagerUtils.IsAtUIState("BANK_MANAGER_POPUP"));
            Assert.False(manager.CrateSlotAvailable.Value);
            Assert.Equal(Bank, manager.BanksList.Value.Single().BankData);
            Assert.True(_game.RunUntil(() => manager.TextTopTimer.Value == "3h 59m"), "no countdown: " + manager.TextTopTimer.Value);
            UIManager.Instance.ChangeState("HOME");
        }

        [Fact]
        public void TheSoloStarCratesInfoShowsThePlayersStarsAndTheTimeLeft()
        {
            // The stars that the player's battles earned in this round, which ends in 2h 30m, on the server.
            var round = GameServer.Bank.SoloCrateStatus(_game.Server.State, _game.Player);
            round.CurrentStars = 7;
            round.NextReset = _game.Server.State.Now() + (2 * 3600 + 30 * 60 + 30) * 1000L;
            var solo = ServiceFactory.Instance.Resolve<SoloStarCrateFacade>();
            solo.GetSoloStarCrateInfo();
            Assert.True(_game.RunUntil(() => solo.CurrentSoloStarCrateInfo != null), "no solo star crate info");
            SoloStarCrateInfo info = solo.CurrentSoloStarCrateInfo;
            Assert.Equal(7, info.CurrentStars);
            Assert.Equal(ESoloStarCrateFeatureState.ReadyToOpen, info.CurrentState);

            UIManager.Instance.ChangeState("GENERIC_INFO_POPUP_SOLO_STAR_CRATE", info);
            Assert.True(_game.RunUntil(() => !string.IsNullOrEmpty(View<LargeInfoPopupViewModel>().Timer.Value)));
            Assert.Equal("2h 30m", View<LargeInfoPopupViewModel>().Timer.Value);
            UIManager.Instance.DisableLayer(Popups);
        }

        /// <summary>
        /// The player's first delivered crate (the delivery service's refresh brought it); when none is left, an
        /// empty delivery slot is due again on the server and the service's refresh asks for them.
        /// </summary>
        private CrateDataInfo DeliveredCrate()
        {
            var delivery = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
            var empty = _game.Player.Models.PlayerDeliverySlotListResponse.PlayerDeliverySlotList.FirstOrDefault(s => s.StoredCrate == null);
            if (!delivery.HasCrateAvailable && empty != null)
            {
                empty.NextDeliveryTime = 0;
                ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().RefreshCrateSlots();
            }

            Assert.True(_game.RunUntil(() => delivery.HasCrateAvailable), "no crate delivered");

            Crates.GetFromDeliverySystem();
            return Crates.NewCrate;
        }

        /// <summary>The crate in the bank, defended by the player's first character (BankDataInfo.AssignCrate, as SET_DEFENDERS calls it).</summary>
        private void Assign(CrateDataInfo crate)
        {
            var defender = Inventory.GetItemsByType(EPlayerItemType.Character).OfType<PlayerItemCharacter>().First();
            Bank.AssignCrate(new List<LocalTownRaidCharAttribs> { new LocalTownRaidCharAttribs(defender) });
            Assert.True(_game.RunUntil(() => crate.PlayerItemCrate.State == ECrateState.Assigned && Bank.GetCrate() != null), "not assigned");
        }

        private static T View<T>() where T : UnityEngine.Component
        {
            return UIManager.Instance.GetComponentInChildren<T>(true);
        }
    }
}
