using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Advertisements;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using UnityEngine.Purchasing;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The store's cards (StoreCardViewModel: StoreFacade, StoreServiceOnline, the billing stand-in) and the home screen's video ads slot.</summary>
    [Collection("Engine")]
    public class StoreTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;
        private readonly InventoryFacade _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public StoreTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void AGemPurchaseFromTheTopBarsGoldStorePaysItsPriceAndGivesItsItemsAndWithTooFewGemsIsRefusedWithNothingSent()
        {
            TopCurrenciesViewModel topBar = Visible<TopCurrenciesViewModel>().Single();
            StoreCardViewModel card = Card(topBar.GoToGoldStore, "Gold");
            Assert.Equal("Bag of coins", card.Title.Value);
            int gems = _inventory.Currency.Gem, coins = _inventory.Currency.Gold;
            Assert.Equal(new[] { gems, coins }, new[] { topBar.Gem.Value, topBar.Gold.Value });
            card.OnPurchaseClicked();
            Assert.False(card.BuyButtonInteractive.Value);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("STORE_REWARDS_POPUP")), "no STORE_REWARDS_POPUP");
            Assert.True(card.BuyButtonInteractive.Value);
            Assert.Equal(gems - 80, _inventory.Currency.Gem);
            Assert.Equal(coins + 500, _inventory.Currency.Gold);
            Assert.Equal(gems - 80, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(coins + 500, GameServer.Models.Quantity(_game.Player, "coins"));
            // The popup's reward, as its list made it, and the top bar's amounts; its continue closes it.
            Assert.True(_game.RunUntil(() => topBar.Gold.Value == coins + 500 && topBar.Gem.Value == gems - 80), "the top bar's amounts");
            var reward = Visible<StorePurchasedMaterialViewModel>().Single();
            Assert.Equal(new[] { "coins", "500" }, new[] { reward.MaterialIcon.Value.Id, reward.Amount.Value });
            Visible<StorePurchasedItemGroupViewModel>().Single().OnContinueClick();
            Assert.Equal(new[] { "SHOP_GENERIC" }, UIManager.Instance.CurrentStates);

            // Too few gems left: the store link prompt; nothing is sent.
            card.OnPurchaseClicked();
            _game.RunUntil(() => false, 0.5f);
            Assert.True(card.BuyButtonInteractive.Value);
            Assert.Contains("INSUFFICIENT_GEMS", UIManager.Instance.CurrentStates);
            Assert.Single(_game.Player.ConversionLogs);
            Assert.Equal(gems - 80, GameServer.Models.Quantity(_game.Player, "gems"));

            // The prompt, for the gems that the player lacks, declined; what the card's info button shows: the product's items.
            var prompt = Visible<InsufficientPopupViewModel>().Single();
            Assert.Equal(("Not enough gems", "Get more gems in the store?", true), (prompt.Title.Value, prompt.Message.Value, prompt.IsGems.Value));
            prompt.NoButton();
            Assert.True(_game.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("INSUFFICIENT_GEMS")), "the prompt stays");
            Assert.Contains("SHOP_GENERIC", UIManager.Instance.CurrentStates);
            card.OnInfoClicked();
            Assert.Contains("GENERIC_INFO_POPUP_STORE", UIManager.Instance.CurrentStates);
            var info = Visible<LargeInfoPopupViewModel>().Single();
            Assert.True(_game.RunUntil(() => info.IsRewardLoaded.Value), "no reward info");
            Assert.Equal(500, info.GuaranteedRewards.Value.Single(i => i.Drop.ItemId == "coins").Drop.Max);
            // The popup's lists, as they made them: the reward and its odds; the reward tapped shows its tooltip.
            RewardViewModel shown = info.GetComponentsInChildren<RewardViewModel>().Single();
            Assert.Equal(("Coins_name", "500"), (shown.GameItemName.Value, shown.Amount.Value));
            RewardChanceGroupViewModel odds = info.GetComponentsInChildren<RewardChanceGroupViewModel>().Single();
            Assert.Equal(("Guaranteed rewards", "500-500 Coins: 100.00%"), (odds.Title.Value, odds.OddString.Value.TrimEnd()));
            shown.OnTooltipClick((RectTransform)shown.transform);
            RewardTooltipViewModel tooltip = Visible<RewardTooltipViewModel>().Single();
            Assert.True(tooltip.ShowTooltip.Value);
            Assert.Equal(("Coins", "You own " + _inventory.Currency.Gold), (tooltip.TitleText.Value, tooltip.AmountText.Value));
            // Tapped again, it goes out and is put away.
            shown.OnTooltipClick((RectTransform)shown.transform);
            Assert.False(tooltip.ShowTooltip.Value);
            Assert.True(_game.RunUntil(() => !tooltip.gameObject.activeSelf), "the tooltip stays");
            info.ClosePopup();
            Home();
        }

        [Fact]
        public void ARealMoneyPurchaseFromTheGemsTabGivesNothingUnpaidAndGivesItsItemsOnceTheTestPaysTheAppStore()
        {
            // The top bar's tickets open the store at the tickets' tab; the gems' tab tapped shows the gems' card.
            Card(Visible<TopCurrenciesViewModel>().Single().GoToTicketStore, "Tickets");
            Visible<StoreTabViewModel>().Single(t => t.TabName.Value == "Gems").OnStoreClicked();
            Assert.True(_game.RunUntil(() => Visible<StoreTabViewModel>().Single(t => t.SelectedStoreToggle.Value).TabName.Value == "Gems"), "the gems' tab not selected");
            StoreCardViewModel card = null;
            Assert.True(_game.RunUntil(() => (card = Visible<StoreCardViewModel>().SingleOrDefault(c => c.IsTransaction.Value)) != null), "no gems' card");
            Assert.Equal("Pile of gems", card.Title.Value);
            int gems = _inventory.Currency.Gem;
            card.OnPurchaseClicked();
            Assert.True(_game.RunUntil(() => card.BuyButtonInteractive.Value), "the purchase never ended");
            Assert.Contains("ERROR", UIManager.Instance.CurrentStates);
            // The error popup's close button.
            ExecuteEvents.Execute<IPointerClickHandler>(UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
            Assert.Equal(new[] { "SHOP_GENERIC" }, UIManager.Instance.CurrentStates);
            Assert.Equal(gems, _inventory.Currency.Gem);
            Assert.Equal(gems, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(TEStorePurchaseLogState.REQUESTED, _game.Player.PurchaseLogs.Single().StorePurchaseLogState);

            UnityPurchasing.TestPurchasesArePaid = true;
            card.OnPurchaseClicked();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("STORE_REWARDS_POPUP")), "no STORE_REWARDS_POPUP");
            Assert.Equal(gems + 50, _inventory.Currency.Gem);
            Assert.Equal(gems + 50, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(TEStorePurchaseLogState.DELIVERED, _game.Player.PurchaseLogs.Last().StorePurchaseLogState);
            Visible<StorePurchasedItemGroupViewModel>().Single().OnContinueClick();
            Home();
        }

        [Fact]
        public void AVideoAdsSlotWithNoFillGivesNoRewardAndSendsNoClaim()
        {
            int coins = GameServer.Models.Quantity(_game.Player, "coins");
            Assert.True(_game.RunUntil(() => AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the ad never failed to load");
            Object.FindObjectOfType<HomeScreenVideoAdsSlot>().NotifyClick();
            _game.RunUntil(() => false, 0.5f);
            Assert.Contains("GENERIC_MESSAGE_POPUP", UIManager.Instance.CurrentStates);
            // The slot's message, its title and text in the player's language.
            var message = Visible<GenericMessagePopupViewModel>().Single();
            var texts = ServiceFactory.Instance.Resolve<LocalizationService>();
            Assert.Equal(("Free reward", "There is no video to watch right now. Please try again later."), (texts.Localize(message.Title.Value), texts.Localize(message.Message.Value)));
            Assert.Equal(coins, GameServer.Models.Quantity(_game.Player, "coins"));
            Assert.Equal(coins, _inventory.Currency.Gold);
            Visible<GenericMessagePopupViewModel>().Single().OnOkButtonClick();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void TheVideoAdsPopupOfALoadedAdShowsNoLoadFailureAndShowsOneWhenTheNextLoadFails()
        {
            // The ad network reports an ad loaded: the home screen's video ads slot opens its popup, the ad watchable.
            Assert.True(_game.RunUntil(() => AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the ad never failed to load");
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Loaded);
            Object.FindObjectOfType<HomeScreenVideoAdsSlot>().NotifyClick();
            Assert.Contains("VIDEOS_ADS_POPUP", UIManager.Instance.CurrentStates);
            VideoAdsViewModel popup = Visible<VideoAdsViewModel>().Single();
            Assert.Equal((true, false), (popup.Interactable.Value, popup.LoadFailed.Value));
            // The network then reports the ad's load failed (the slot reloads once, the stand-in fills none): the popup
            // shows the failure; its close leaves it.
            var states = new List<EAdvertisementState>();
            System.Action<EAdvertisementState> seen = states.Add;
            AdvertisementManager.RewardedVideo.OnChanged += seen;
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.LoadFailed);
            Assert.True(_game.RunUntil(() => states.Contains(EAdvertisementState.Loading) && AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the slot's reload did not fail");
            AdvertisementManager.RewardedVideo.OnChanged -= seen;
            Assert.Equal((false, true), (popup.Interactable.Value, popup.LoadFailed.Value));
            popup.ClosePopup();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void AWatchedVideoAdIsClaimedAndGivesTheAdvertisingProductsRewardAndHomesQuestClaimShowsItsRewardInTheSamePopup()
        {
            int coins = GameServer.Models.Quantity(_game.Player, "coins");
            // The ad network reports an ad loaded (the stand-in fills none): the home screen's video ads slot opens its popup.
            Assert.True(_game.RunUntil(() => AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the ad never failed to load");
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Loaded);
            Object.FindObjectOfType<HomeScreenVideoAdsSlot>().NotifyClick();
            Assert.Contains("VIDEOS_ADS_POPUP", UIManager.Instance.CurrentStates);
            Assert.True(Visible<VideoAdsViewModel>().Single().Interactable.Value);
            // The network shows the video and reports it watched to its end (there is none to show: its show is not tapped).
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Shown);
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Rewarded);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("OLD_STORE_REWARDS_POPUP")), "no OLD_STORE_REWARDS_POPUP");
            Assert.Equal(coins + 50, GameServer.Models.Quantity(_game.Player, "coins"));
            Assert.Equal(coins + 50, _inventory.Currency.Gold);
            // The popup shows the ad's reward under the ad's title, a card made from the drops, which the top bar counts in;
            // its close leaves it.
            var popup = Visible<StoreRewardsPopupViewModel>().Single();
            var reward = popup.GetComponentsInChildren<CrateRewardItemViewModel>().Single();
            Assert.Equal(("coins", 50, "Coins", "Free reward"), (reward.GameItem.Value.Id, reward.ItemAmount.Value, reward.ItemName.Value, popup.TextTopTitle.Value));
            TopCurrenciesViewModel topBar = Visible<TopCurrenciesViewModel>().Single();
            Assert.True(_game.RunUntil(() => topBar.Gold.Value == coins + 50), "the top bar's coins: " + topBar.Gold.Value);
            popup.Close();
            Assert.DoesNotContain("OLD_STORE_REWARDS_POPUP", UIManager.Instance.CurrentStates);

            // Home's quest, claimable on its HUD: its claim shows its reward in the same popup under the quest's title, and the
            // popup's close brings the next quest of its chain to the HUD.
            var home = Visible<HomeWorldButtonsViewModel>().Single();
            int gems = _inventory.Currency.Gem;
            Assert.True(_game.RunUntil(() => home.QuestHudIsClaimable.Value), "no claimable quest on the HUD");
            Assert.Equal("Heroes to collect: 1", home.QuestHudTitle.Value);
            int hits = _game.Messages.OfType<HUDInfoConfirmationMessage>().Count();
            home.OnQuestHudClicked();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("OLD_STORE_REWARDS_POPUP")), "no OLD_STORE_REWARDS_POPUP for the quest");
            popup = Visible<StoreRewardsPopupViewModel>().Single();
            reward = popup.GetComponentsInChildren<CrateRewardItemViewModel>().Single();
            Assert.Equal(("gems", 5, "Gems", "Collect heroes"), (reward.GameItem.Value.Id, reward.ItemAmount.Value, reward.ItemName.Value, popup.TextTopTitle.Value));
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<HUDInfoConfirmationMessage>().Count() > hits), "the card never reached the top bar");
            Assert.Equal((gems + 5, gems + 5), (_inventory.Currency.Gem, topBar.Gem.Value));
            popup.Close();
            Assert.DoesNotContain("OLD_STORE_REWARDS_POPUP", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => home.QuestHudTitle.Value == "Heroes to collect: 3" && !home.QuestHudIsClaimable.Value), "the HUD's next quest: " + home.QuestHudTitle.Value);
        }

        [Fact]
        public void AVideoAdWatchedAgainShowsItsRewardsCardOnAPointOfThePopupsRewardGridAgain()
        {
            // Two ads watched one after the other: each one's rewards popup stands its card on a point of its reward grid,
            // the second one's too, after the first popup's close.
            for (int watched = 0; watched < 2; watched++)
            {
                Assert.True(_game.RunUntil(() => AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the ad never failed to load");
                AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Loaded);
                Object.FindObjectOfType<HomeScreenVideoAdsSlot>().NotifyClick();
                Assert.Contains("VIDEOS_ADS_POPUP", UIManager.Instance.CurrentStates);
                AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Shown);
                AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Rewarded);
                Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("OLD_STORE_REWARDS_POPUP")), "no OLD_STORE_REWARDS_POPUP");
                var popup = Visible<StoreRewardsPopupViewModel>().Single();
                CrateRewardItemViewModel card = null;
                Assert.True(_game.RunUntil(() => (card = popup.GetComponentsInChildren<CrateRewardItemViewModel>().SingleOrDefault()) != null), "no reward card");
                RectTransform point = card.GetComponentInChildren<UIRewardCard>().gridPoint;
                Assert.True(point != null, "the card's point of the grid is gone, ad " + (watched + 1));
                popup.Close();
                Assert.DoesNotContain("OLD_STORE_REWARDS_POPUP", UIManager.Instance.CurrentStates);
                _game.RunUntil(() => false, 0.25f);
            }
        }

        /// <summary>The store opened by the top bar's button, at the store of its tab, which shows its name in the player's language; the card of that store's one product, as the store's list made it.</summary>
        private StoreCardViewModel Card(System.Action button, string store)
        {
            button();
            Assert.Contains("SHOP_GENERIC", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => Visible<StoreTabViewModel>().Any(t => t.SelectedStoreToggle.Value)), "no tab selected");
            Assert.Equal(store, Visible<StoreTabViewModel>().Single(t => t.SelectedStoreToggle.Value).TabName.Value);
            return Visible<StoreCardViewModel>().Single();
        }

        /// <summary>Home from the store by its close button.</summary>
        private static void Home()
        {
            Assert.Equal(new[] { "SHOP_GENERIC" }, UIManager.Instance.CurrentStates);
            Visible<ButtonBackCloseViewModel>().Single().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        /// <summary>The active view models of the kind in the UI.</summary>
        private static IEnumerable<T> Visible<T>()
        {
            return UIManager.Instance.GetComponentsInChildren<T>();
        }
    }
}
