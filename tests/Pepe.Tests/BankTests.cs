using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Branevia.Native;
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
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Service.Prank;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using UnityEngine.EventSystems;
using Xunit;
using BankCardViewModel = Branevia.Pepe.Business.UI.Gacha.Rewards.CratePopupItemViewModel;
using CratePopupViewModel = Branevia.Pepe.Business.UI.Bank.CratePopupViewModel;

namespace Pepe.Tests
{
    /// <summary>
    /// The bank and its crates (delivery, assign with defenders picked from the player's brawler and guard, instant open),
    /// the home screen's bank slot, the solo star crate.
    /// </summary>
    [Collection("Engine")]
    public class BankTests : IClassFixture<GuardAtHomeFixture>
    {
        private readonly GameFixture _game;

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public BankTests(GuardAtHomeFixture game)
        {
            _game = game;
        }

        private static InventoryFacade Inventory => ServiceFactory.Instance.Resolve<InventoryFacade>();
        private static CrateFacade Crates => ServiceFactory.Instance.Resolve<CrateFacade>();
        private static BankDataInfo Bank => ServiceFactory.Instance.Resolve<BankFacade>().GetSelectedBank();
        private TPlayerBank ServerBank => _game.Player.Models.PlayerBankListResponse.PlayerBankList.Single();
        private List<TSharedCrate> ServerCrates => _game.Player.SharedModels.SharedCrateListResponse.SharedCrateList;

        [Fact]
        public void ADeliveredCrateSentToTheBankFromTheBankManagerGoesThereWithTheDefenderPickedFromTheCharacters()
        {
            // The bank manager shows the delivered crate; its bank card sends it to the bank and SET_DEFENDERS shows for
            // it; a character picked twice from its list defends once.
            CrateDataInfo crate = DeliveredCrate();
            Assert.True(BankManager().CrateSlotAvailable.Value);
            Visible<BankCardViewModel>().Single().AssignCrate();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("SET_DEFENDERS")), "no SET_DEFENDERS");
            var screen = View<SetDefendersBankViewModel>();
            Assert.Equal(crate.GameItem.TierLocKey, screen.CrateTier.Value);
            CharacterDataInfo defender = ServiceFactory.Instance.Resolve<CharacterFacade>().GetCharacterByGameItemId("hero_brawler");
            // The list's order, which the dropdown beside it sets: by level (then rank, rarity, name from Z) the guard first,
            // by rarity (then name) the brawler.
            var sort = screen.GetComponentInChildren<UnityEngine.UI.Dropdown>();
            Assert.Equal(new[] { "Power", "Rank", "Level", "Tune-up", "Rarity" }, sort.options.Select(o => o.text));
            foreach ((BankFacade.ESortingOptions order, string[] names) in new[] { (BankFacade.ESortingOptions.LevelUp, new[] { "Guard", "Brawler" }), (BankFacade.ESortingOptions.Rarity, new[] { "Brawler", "Guard" }) })
            {
                sort.value = (int)order;
                ExecuteEvents.Execute(sort.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.selectHandler);
                Assert.True(_game.RunUntil(() => Visible<SetCharacterItemViewModel>().Select(c => c.GameItemName.Value).SequenceEqual(names)), order + " order");
            }

            int picked = _game.Messages.OfType<NewDefenderMessage>().Count();
            SetCharacterItemViewModel brawler = null;
            Assert.True(_game.RunUntil(() => (brawler = Visible<SetCharacterItemViewModel>().FirstOrDefault(c => c.GameItem.Value == defender.GameItem)) != null), "no brawler");
            brawler.OnSelect();
            _game.RunUntil(() => false, 0.1f);
            brawler.OnSelect();
            _game.RunUntil(() => false, 0.1f);
            Assert.Equal(picked + 1, _game.Messages.OfType<NewDefenderMessage>().Count());
            Assert.True(screen.HasDefense.Value);

            BraneviaNotificationConfig earlier = CrateOpenNotification();
            screen.BtnDefend();
            // One defender where two characters could defend: the confirmation popup asks first.
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("CONFIRMATION_POPUP")), "no CONFIRMATION_POPUP");
            View<Branevia.Pepe.Business.UI.Notifications.ConfirmationPopupViewModel>().ConfirmAction();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<AssignCrateMessage>().Any(m => m.Assigned && m.CratePlayerItem == crate.PlayerItemCrate)), "no AssignCrateMessage");
            Assert.Equal(ECrateState.Assigned, crate.PlayerItemCrate.State);
            // The device keeps the crate's reminder for its hour.
            BraneviaNotificationConfig reminder = CrateOpenNotification();
            Assert.NotSame(earlier, reminder);
            Assert.Equal(3600 * 1000L, reminder.Timer);
            Assert.Equal("Your Wooden crate is ready to open!", reminder.Message);
            Assert.Equal(BankSlotStatus.Busy, Bank.Status);
            Assert.True(UIManagerUtils.IsAtUIState("HOME"));
            TSharedCrate held = ServerCrates.Single(c => c.Id == crate.PlayerItemId);
            Assert.Equal(TECrateState.ASSIGNED, held.CrateState);
            Assert.Equal(ServerBank.Id, held.OwnerInfo.PlayerBankId);
            Assert.Equal(new[] { defender.PlayerItem.PlayerItemId }, ServerBank.Defenders);
            Assert.DoesNotContain(_game.Player.Models.PlayerDeliverySlotListResponse.PlayerDeliverySlotList, s => s.StoredCrate == crate.PlayerItemId);

            // It opens only once its hour is over: an hour later on the server, the crate list shows it ready, and the
            // bank manager's bank card opens it; once the crate is at the centre, its rewards drop and the popup collects.
            Assert.False(crate.OpenCrate(false));
            held.ReadyAtMillis = _game.Server.State.Now();
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().UpdateCrates(null);
            Assert.True(_game.RunUntil(() => crate.TimeToOpenInSeconds == 0), "not ready");
            BankManagerPopupViewModel manager = BankManager();
            BankCardViewModel card = Visible<BankCardViewModel>().Single();
            Assert.True(card.OpemButtonAvailable.Value);
            int opening = _game.Messages.Count;
            card.OpenCrateCommand();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<RewardDropMessage>().Any(m => m.RewardId == crate.PlayerItemId)), "not opened");
            Assert.DoesNotContain(ServerCrates, c => c.Id == crate.PlayerItemId);
            Assert.Equal(BankSlotStatus.Available, Bank.Status);
            Assert.True(_game.RunUntil(() => manager.GetComponent<UnityEngine.Animator>().GetBool("collect")), "the rewards never dropped");
            Assert.Equal(50, manager.GetComponentsInChildren<CrateRewardItemViewModel>(true).Single(c => c.GameItem.Value?.Id == "coins").ItemAmount.Value);
            // The coins' card's clip ends as they reach the top bar (CollectHit), which then counts them in and follows the inventory again.
            Assert.True(_game.RunUntil(() => _game.Messages.Skip(opening).OfType<HUDInfoConfirmationMessage>().Any(m => m.PreviewType == UIRewardType.Gold && m.Amount == 50)), "the top bar still waits for the coins");
            Home(manager);
        }

        [Fact]
        public void TheHomeScreensBankItemShowsItsSlotBusyThenReadyThenEmptyAsItsCrateIsAssignedReadiedAndOpened_TheItemAloneAsNoSceneHoldsIt()
        {
            CrateDataInfo crate = DeliveredCrate();
            Assign(crate);
            // The home screen's featured bank (no scene of the start holds it), its one slot's animator for the one bank.
            var slot = new UnityEngine.GameObject("BankSlot", typeof(UnityEngine.Animator), typeof(UnityEngine.MeshRenderer));
            var slotAnimator = slot.GetComponent<UnityEngine.Animator>();
            slotAnimator.runtimeAnimatorController = new UnityEngine.RuntimeAnimatorController();
            var item = new UnityEngine.GameObject("HomeScreenBank", typeof(UnityEngine.Animator)).AddComponent<HomeScreenBankItem>();
            foreach ((string field, object value) in new (string, object)[] { ("_bankSlotAnimators", new[] { slotAnimator }), ("_bankSlotIndicatorRenderer", new[] { slot.GetComponent<UnityEngine.MeshRenderer>() }), ("_cratePivot", slot.transform) })
            {
                typeof(HomeScreenBankItem).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, value);
            }
            item.Initialize();
            item.SetUnlocked(true);
            item.OnShow();
            int SlotState() => slotAnimator.GetInteger("slot_state");
            Assert.True(_game.RunUntil(() => SlotState() == (int)BankSlotStatus.Busy), "not busy: " + SlotState());

            // Its hour over on the server, the crate list's refresh shows the slot ready; once the bank manager's bank card
            // has opened it, the slot is empty from the refresh that the crate's removal brings (before the bank tells it unassigned).
            ServerCrates.Single(c => c.Id == crate.PlayerItemId).ReadyAtMillis = _game.Server.State.Now();
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().UpdateCrates(null);
            Assert.True(_game.RunUntil(() => SlotState() == (int)EBankSlotAnimationState.ReadyToOpen), "not ready: " + SlotState());
            int atRemoval = -1;
            System.Action<InventoryItemsMessage> removal = m => { if (m.RemovedItemIds != null && m.RemovedItemIds.Contains(crate.PlayerItemId)) atRemoval = SlotState(); };
            Branevia.Messaging.MessageRouter.AddListener(removal);
            BankManagerPopupViewModel manager = BankManager();
            Visible<BankCardViewModel>().Single().OpenCrateCommand();
            Assert.True(_game.RunUntil(() => Bank.GetCrate() == null && manager.GetComponent<UnityEngine.Animator>().GetBool("collect")), "not opened");
            Branevia.Messaging.MessageRouter.RemoveListener(removal);
            Assert.Equal(((int)BankSlotStatus.Available, (int)BankSlotStatus.Available), (atRemoval, SlotState()));
            Home(manager);
            UnityEngine.Object.Destroy(item.gameObject);
            UnityEngine.Object.Destroy(slot);
        }

        [Fact]
        public void TheBanksCrateOpensInstantlyForGemsFromItsBankCardTheNextOneNotWithoutThemAndIsDiscarded_TheBankManagerAndTheCratePopup()
        {
            if (Bank.GetCrate() == null) Assign(DeliveredCrate());
            string opened = Bank.GetCrate().PlayerItemId;
            int coins = Inventory.GetItemQuantity(Inventory.Currency.GoldId);
            // The bank manager's card of the bank (the bank's own popup, BANK_INFO, is the city's bank building's).
            BankManagerPopupViewModel manager = BankManager();
            BankCardViewModel bankCard = Visible<BankCardViewModel>().Single();
            Assert.True(bankCard.InstantOpenButtonInteract.Value);
            Assert.Equal(60, bankCard.TextGems.Value);

            bankCard.OpenInstantCrateCommand();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<RewardDropMessage>().Any(m => m.RewardId == opened)), "no RewardDropMessage");
            Assert.Equal("coins", _game.Messages.OfType<RewardDropMessage>().Single(m => m.RewardId == opened).Drops.Single().ItemId);
            Assert.Equal(40, Inventory.GetItemQuantity(Inventory.Currency.GemId));
            Assert.Equal(coins + 50, Inventory.GetItemQuantity(Inventory.Currency.GoldId));
            Assert.DoesNotContain(ServerCrates, c => c.Id == opened);
            Assert.Empty(ServerBank.PlayerCrateSlots);
            Assert.Equal(40, Models.Quantity(_game.Player, "gems"));
            Assert.True(_game.RunUntil(() => manager.GetComponent<UnityEngine.Animator>().GetBool("collect")), "the rewards never dropped");
            Home(manager);

            // The next delivered crate costs 60 gems too: the bank manager's instant open refuses it with 40 and sends
            // nothing; the crate popup discards it.
            CrateDataInfo next = DeliveredCrate();
            manager = BankManager();
            Assert.Equal(60, manager.TextGems.Value);
            manager.OpenInstantCrate();
            _game.RunUntil(() => false, 1);
            Assert.DoesNotContain(_game.Messages.OfType<RewardDropMessage>(), m => m.RewardId == next.PlayerItemId);
            Assert.Equal(40, Models.Quantity(_game.Player, "gems"));
            // The crate popup for the delivered one, which leaves the delivery empty for its countdown below. Only the popup
            // discards, and no control of the code opens it for a crate that the delivery holds: home queues it for a crate
            // won outside the delivery (UIGameStateControl.CheckForOrphanCrates), the city's bank marker for the bank's
            // ready crate that it opens, the others for a crate of their own (a battle's, the store's, the inbox's).
            UIManager.Instance.ChangeState("CRATES_POPUP");
            Assert.Equal(60, View<CratePopupViewModel>().TextGems.Value);
            _game.RunUntil(() => false, 0.25f);
            View<CratePopupViewModel>().DiscardCrate();
            Assert.True(_game.RunUntil(() => Inventory.GetItemsByType(EPlayerItemType.Crate).Count == 0), "not discarded");
            Assert.DoesNotContain(ServerCrates, c => c.Id == next.PlayerItemId);

            // With no crate left, the bank manager shows the bank and the next delivery's countdown.
            manager = BankManager();
            Assert.False(manager.CrateSlotAvailable.Value);
            Assert.Equal(Bank, manager.BanksList.Value.Single().BankData);
            Assert.True(_game.RunUntil(() => manager.TextTopTimer.Value == "3h 59m"), "no countdown: " + manager.TextTopTimer.Value);
            Home(manager);
        }

        [Fact]
        public void ACrateWonOutsideTheDeliverySentToTheBankFromTheCratePopupGoesOnToSetItsDefenders()
        {
            // The crate popup that the code opens back home (here from the bank manager) for a crate won outside the
            // delivery: its bank card sends the crate off, and once it has gone, SET_DEFENDERS shows for it.
            string won = WinCrate();
            CratePopupViewModel popup = CratePopupBackHome(BankManager(), won);
            Assert.True(_game.RunUntil(() => !popup.ShowLoadingFeedback.Value), "the crate never came");
            // Its info button: the crate's time to open under its label. The info's close leaves the popups' layer, the
            // crate popup's too (both in layer 1): home, where the bank manager's close brings the crate popup back.
            popup.OnInfoButtonClick();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("GENERIC_INFO_POPUP_CRATE")), "no GENERIC_INFO_POPUP_CRATE");
            Assert.Equal(("Opens in", "1h 00m"), (View<LargeInfoPopupViewModel>().TimeLimitLabel.Value, View<LargeInfoPopupViewModel>().Timer.Value));
            View<LargeInfoPopupViewModel>().ClosePopup();
            Assert.True(UIManagerUtils.IsAtUIState("HOME"));
            popup = CratePopupBackHome(BankManager(), won);
            Assert.True(_game.RunUntil(() => !popup.ShowLoadingFeedback.Value), "the crate never came again");
            BankCardViewModel card = popup.GetComponentsInChildren<BankCardViewModel>().Single();
            card.AssignCrate();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("SET_DEFENDERS")), "no SET_DEFENDERS");
            var screen = View<SetDefendersBankViewModel>();
            Assert.Equal(Crates.GetPlayerCrateByPlayerItemId(won).GameItem.TierLocKey, screen.CrateTier.Value);

            // Left undefended by the screen's close, the crate is still the player's: home shows its popup again, whose
            // discard ends it.
            screen.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("CRATES_POPUP") && !popup.ShowLoadingFeedback.Value), "no CRATES_POPUP again");
            popup.DiscardCrate();
            Assert.True(_game.RunUntil(() => Inventory.GetItemByPlayerItemId(won) == null), "not discarded");
            Assert.DoesNotContain(ServerCrates, c => c.Id == won);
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

            // No control of the code opens the solo star crate's info popup: nothing changes to its state with a
            // SoloStarCrateInfo (InfoButtonFacade shows the other info popups, a PepeChangeStateComponent passes no
            // context, and neither home nor the bank has a solo star crate's slot or button): shown with the info.
            UIManager.Instance.ChangeState("GENERIC_INFO_POPUP_SOLO_STAR_CRATE", info);
            Assert.True(_game.RunUntil(() => !string.IsNullOrEmpty(View<LargeInfoPopupViewModel>().Timer.Value)));
            Assert.Equal("2h 30m", View<LargeInfoPopupViewModel>().Timer.Value);
            View<LargeInfoPopupViewModel>().ClosePopup();
        }

        [Fact]
        public void ABankThatHadItsCrateStolenAsksForItsThiefOnceWhenTheLookupFails_TheBankManagersCard()
        {
            // The player's bank had its crate stolen and holds none (the server's bank says so, the client's refresh of it
            // brings it); the thief lookup of the bank manager's card fails (a plain HTTP 404): it is sent once, not again
            // on each failure, and the error popup's close button leaves the bank manager's card without a thief.
            IPlayerInventory playerInventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            Assert.Null(Bank.GetCrate());
            _game.Server.Change(() => ServerBank.HadCrateStolen = true);
            playerInventory.RefreshItemByUniqueId(new List<string> { ServerBank.Id });
            Assert.True(_game.RunUntil(() => Bank.PlayerItem.HadCrateStolen), "the bank never had its crate stolen");
            int asked = 0;
            _game.Server.Handle<GetBankStolenCrateEntry>(call =>
            {
                System.Threading.Interlocked.Increment(ref asked);
                throw new ServiceError(404, "not found on purpose");
            });
            BankManagerPopupViewModel manager = BankManager();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ERROR")), "no ERROR");
            _game.RunUntil(() => false, 1);
            GameServer.Pvp.Register(_game.Server);
            Assert.Equal(1, System.Threading.Volatile.Read(ref asked));
            Assert.False(Visible<BankCardViewModel>().Single().IsLoadingData.Value);
            ExecuteEvents.Execute<IPointerClickHandler>(UIManager.Instance.GetComponentInChildren<Branevia.Pepe.Business.UI.Notifications.ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
            Assert.DoesNotContain("ERROR", UIManager.Instance.CurrentStates);
            Home(manager);

            // The crate stolen no more, as a bank's next crate leaves it.
            _game.Server.Change(() => ServerBank.HadCrateStolen = false);
            playerInventory.RefreshItemByUniqueId(new List<string> { ServerBank.Id });
            Assert.True(_game.RunUntil(() => !Bank.PlayerItem.HadCrateStolen), "the bank still had its crate stolen");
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

        /// <summary>The crate's reminder that the device keeps, if any.</summary>
        private static BraneviaNotificationConfig CrateOpenNotification()
        {
            return BraneviaNative.Scheduled.FirstOrDefault(n => n.Id == (int)ELocalNotificationCategory.CrateOpen);
        }

        /// <summary>A crate won outside the delivery (a reward's, as the server gives one), once the client's crate list holds it.</summary>
        private string WinCrate()
        {
            var crate = (TSharedCrate)GameServer.Bank.GiveCrates(new Call { Player = _game.Player, Server = _game.Server }, "crate_wood", 1);
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().UpdateCrates(null);
            Assert.True(_game.RunUntil(() => Inventory.GetItemByPlayerItemId(crate.Id) != null), "no crate won");
            return crate.Id;
        }

        /// <summary>
        /// Home again by the bank manager's close, where the code opens the crate popup for a crate won outside the
        /// delivery (UIGameStateControl.CheckForOrphanCrates).
        /// </summary>
        private CratePopupViewModel CratePopupBackHome(BankManagerPopupViewModel manager, string crateId)
        {
            manager.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(_game.RunUntil(() => UIManagerUtils.IsAtUIState("CRATES_POPUP")), "no CRATES_POPUP");
            Assert.Equal(crateId, Crates.NewCrate.PlayerItemId);
            return View<CratePopupViewModel>();
        }

        /// <summary>The crate in the bank, defended by the player's first character (BankDataInfo.AssignCrate, as SET_DEFENDERS calls it).</summary>
        private void Assign(CrateDataInfo crate)
        {
            var defender = Inventory.GetItemsByType(EPlayerItemType.Character).OfType<PlayerItemCharacter>().First();
            Bank.AssignCrate(new List<LocalTownRaidCharAttribs> { new LocalTownRaidCharAttribs(defender) });
            Assert.True(_game.RunUntil(() => crate.PlayerItemCrate.State == ECrateState.Assigned && Bank.GetCrate() != null), "not assigned");
        }

        /// <summary>Home again by the bank manager's close button.</summary>
        private static void Home(BankManagerPopupViewModel manager)
        {
            manager.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(UIManagerUtils.IsAtUIState("HOME"));
        }

        /// <summary>The bank manager, as the home screen's bank slot opens it.</summary>
        private static BankManagerPopupViewModel BankManager()
        {
            var slot = UnityEngine.Object.FindObjectOfType<HomeScreenBankSlot>();
            Assert.True(slot.IsUnlocked());
            slot.NotifyClick();
            Assert.True(UIManagerUtils.IsAtUIState("BANK_MANAGER_POPUP"));
            return View<BankManagerPopupViewModel>();
        }

        private static IEnumerable<T> Visible<T>() where T : UnityEngine.Component
        {
            return UIManager.Instance.GetComponentsInChildren<T>(false);
        }

        /// <summary>The screen's view model of that very type (the bank cards are bank views too).</summary>
        private static T View<T>() where T : UnityEngine.Component
        {
            return UIManager.Instance.GetComponentsInChildren<T>(true).First(v => v.GetType() == typeof(T));
        }
    }
}
