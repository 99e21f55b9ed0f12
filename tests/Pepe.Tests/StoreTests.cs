using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;
using UnityEngine;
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

        public StoreTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void AGemPurchasePaysItsPriceAndGivesItsItemsAndWithTooFewGemsIsRefusedWithNothingSent()
        {
            StoreCardViewModel card = Card(EStoreIdentifier.Gold);
            int gems = _inventory.Currency.Gem, coins = _inventory.Currency.Gold;
            card.OnPurchaseClicked();
            Assert.False(card.BuyButtonInteractive.Value);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("STORE_REWARDS_POPUP")), "no STORE_REWARDS_POPUP");
            Assert.True(card.BuyButtonInteractive.Value);
            Assert.Equal(gems - 60, _inventory.Currency.Gem);
            Assert.Equal(coins + 500, _inventory.Currency.Gold);
            Assert.Equal(gems - 60, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(coins + 500, GameServer.Models.Quantity(_game.Player, "coins"));

            // Too few gems left: the store link prompt; nothing is sent.
            card.OnPurchaseClicked();
            _game.RunUntil(() => false, 0.5f);
            Assert.True(card.BuyButtonInteractive.Value);
            Assert.Contains("INSUFFICIENT_GEMS", UIManager.Instance.CurrentStates);
            Assert.Single(_game.Player.ConversionLogs);
            Assert.Equal(gems - 60, GameServer.Models.Quantity(_game.Player, "gems"));
        }

        [Fact]
        public void ARealMoneyPurchaseGivesNothingUnpaidAndGivesItsItemsOnceTheTestPaysTheAppStore()
        {
            StoreCardViewModel card = Card(EStoreIdentifier.Gems);
            int gems = _inventory.Currency.Gem;
            card.OnPurchaseClicked();
            Assert.True(_game.RunUntil(() => card.BuyButtonInteractive.Value), "the purchase never ended");
            Assert.Equal(gems, _inventory.Currency.Gem);
            Assert.Equal(gems, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(TEStorePurchaseLogState.REQUESTED, _game.Player.PurchaseLogs.Single().StorePurchaseLogState);

            UnityPurchasing.TestPurchasesArePaid = true;
            card.OnPurchaseClicked();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("STORE_REWARDS_POPUP")), "no STORE_REWARDS_POPUP");
            Assert.Equal(gems + 80, _inventory.Currency.Gem);
            Assert.Equal(gems + 80, GameServer.Models.Quantity(_game.Player, "gems"));
            Assert.Equal(TEStorePurchaseLogState.DELIVERED, _game.Player.PurchaseLogs.Last().StorePurchaseLogState);
        }

        [Fact]
        public void AVideoAdsSlotWithNoFillGivesNoRewardAndSendsNoClaim()
        {
            var slot = new GameObject("VideoAdsSlot").AddComponent<HomeScreenVideoAdsSlot>();
            int coins = GameServer.Models.Quantity(_game.Player, "coins");
            Assert.True(_game.RunUntil(() => AdvertisementManager.RewardedVideo.State == EAdvertisementState.LoadFailed), "the ad never failed to load");
            slot.NotifyClick();
            _game.RunUntil(() => false, 0.5f);
            Assert.DoesNotContain("VIDEOS_ADS_POPUP", UIManager.Instance.CurrentStates);
            Assert.Equal(coins, GameServer.Models.Quantity(_game.Player, "coins"));
            Assert.Equal(coins, _inventory.Currency.Gold);
        }

        [Fact]
        public void AWatchedVideoAdIsClaimedAndGivesTheAdvertisingProductsReward()
        {
            int coins = GameServer.Models.Quantity(_game.Player, "coins");
            UIManager.Instance.ChangeState("VIDEOS_ADS_POPUP");
            AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Rewarded);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("OLD_STORE_REWARDS_POPUP")), "no OLD_STORE_REWARDS_POPUP");
            Assert.Equal(coins + 50, GameServer.Models.Quantity(_game.Player, "coins"));
            Assert.Equal(coins + 50, _inventory.Currency.Gold);
        }

        /// <summary>The store's card of its one product, as the store screen shows it once the store is selected.</summary>
        private StoreCardViewModel Card(EStoreIdentifier store)
        {
            var shop = ServiceFactory.Instance.Resolve<ShopFacade>();
            shop.SelectStore(store);
            UIManager.Instance.ChangeState("SHOP_GENERIC");
            var products = new List<StoreProductViewData>();
            ServiceFactory.Instance.Resolve<StoreFacade>().GetStoreProductList(shop.CurrentStore.PlayerItemId, products);
            var card = new GameObject("StoreCard").AddComponent<StoreCardViewModel>();
            card.SetData(products.Single());
            return card;
        }
    }
}
