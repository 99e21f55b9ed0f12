using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Service.Recipe.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The prize wheels (the gacha screen's spin button and side buttons: GachaFacade, GachaService, ProcessOpenGachaRecipe).</summary>
    [Collection("Engine")]
    public class GachaTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public GachaTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ASpinTakesTheTicketAndGivesTheDrawnWedgesItemShownOnTheTopBarWithNoTicketLeftNothingIsSentAndThePremiumWheelsSideButtonBringsItsSpinForGemsAndAFailedSpinGivesTheTicketBack()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var gacha = ServiceFactory.Instance.Resolve<GachaFacade>();
            Object.FindObjectOfType<HomeScreenGachaSlot>().NotifyClick();
            var screen = Object.FindObjectOfType<GachaViewModel>();
            Assert.True(_game.RunUntil(() => screen.GachaReady.Value), "the wheel never loaded");
            // The wheel's in-animation ends: its state's script lets it spin.
            var button = Object.FindObjectOfType<GachaSpinButtonViewModel>();
            Assert.True(_game.RunUntil(() => button.IsReadyToSpin.Value), "the wheel never came in");
            Assert.Equal("city", gacha.CurrentGachaTag);
            Assert.Equal("1", button.ResourceOwnedAmount.Value);
            // Each side button bears its wheel's name (the wheel's short description key, in the player's language).
            Assert.Equal(new[] { "City wheel", "Premium wheel" }, UIManager.Instance.GetComponentsInChildren<GachaRegionViewModel>().Select(side => side.RegionName.Value));

            button.SpinGacha();
            Assert.Equal(0, inventory.Token.Tickets);
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<GachaDropMessage>().Any()), "no GachaDropMessage");
            GachaDropMessage drop = _game.Messages.OfType<GachaDropMessage>().Single();
            Assert.True(drop.Success);
            TReward wheel = GameServer.Models.GameItem<TReward>(_game.Server.Content, "reward_gacha_city");
            Assert.Equal(wheel.PossibleItems[drop.Index].ItemId, drop.ItemId);
            Assert.Equal(0, GameServer.Models.Quantity(_game.Player, "spin_ticket"));
            int held = GameServer.Models.Quantity(_game.Player, drop.ItemId);
            Assert.Equal(held, inventory.GetItemQuantity(drop.ItemId));
            Assert.NotNull(gacha.GetLatestDropFeedbackConfig());
            Assert.Equal("0", button.ResourceOwnedAmount.Value);
            // The wheel stops on the drop's wedge and shows its prize, whose hit ends the top bar's wait: it shows what the
            // player holds.
            var topBar = Object.FindObjectOfType<TopCurrenciesViewModel>();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<HUDInfoConfirmationMessage>().Any(m => m.Amount == drop.Amount)), "no prize shown");
            Assert.Equal(new[] { inventory.Currency.Gem, inventory.Currency.Gold }, new[] { topBar.Gem.Value, topBar.Gold.Value });
            Assert.Equal(new[] { "Coins", "Gems", "The Sneak" }[drop.Index], UIManager.Instance.GetComponentsInChildren<CityPrizeGenericItemViewModel>(true).Single(p => p.GameItem.Value != null).ItemName.Value);

            // What the wheel's info button shows: its items, the jackpot wedge's apart.
            screen.OnInfoButtonClick();
            Assert.Contains("GENERIC_INFO_POPUP_GACHA_WHEEL", UIManager.Instance.CurrentStates);
            var info = Object.FindObjectOfType<LargeInfoPopupViewModel>();
            Assert.True(_game.RunUntil(() => info.IsRewardLoaded.Value), "no reward info");
            Assert.Equal(new[] { "piece_hero_sneak" }, info.JackpotRewards.Value.Select(i => i.Drop.ItemId));
            Assert.Equal(new[] { "coins", "gems" }, info.PossibleRewards.Value.Select(i => i.Drop.ItemId));
            // As the popup's lists made them: its rewards, and their odds, each as likely as the others, the jackpot's apart.
            Assert.Equal(new[] { "Coins_name", "Gems_name", "Sneak_name" }, info.GetComponentsInChildren<RewardViewModel>().Select(r => r.GameItemName.Value));
            Assert.Equal(new[] { ("Possible rewards", "100-100 Coins: 50.00%\n5-5 Gems: 50.00%"), ("Jackpot", "10-10 Character pieces: 100.00%") },
                info.GetComponentsInChildren<RewardChanceGroupViewModel>().Select(o => (o.Title.Value, o.OddString.Value.TrimEnd().Replace(System.Environment.NewLine, "\n"))));
            info.ClosePopup();

            // No ticket left: the store link prompt instead of a spin; nothing is sent.
            button.SpinGacha();
            _game.RunUntil(() => false, 0.5f);
            Assert.Contains("INSUFFICIENT_GEMS", UIManager.Instance.CurrentStates);
            Assert.Single(_game.Messages.OfType<GachaSpinMessage>());
            Assert.Single(_game.Messages.OfType<GachaDropMessage>());
            Assert.Equal(held, GameServer.Models.Quantity(_game.Player, drop.ItemId));

            // The prompt declined, the premium wheel's side button: the city's wheel goes out and the premium one comes
            // in, with its spin button, whose spin takes the gems and gives the drawn wedge's coins, on the top bar too.
            Object.FindObjectOfType<InsufficientPopupViewModel>().NoButton();
            Assert.True(_game.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("INSUFFICIENT_GEMS")), "the prompt stays");
            UIManager.Instance.GetComponentsInChildren<GachaRegionViewModel>().Single(side => side.GetGachaTag() == "gacha_premium").SelectGacha();
            Assert.True(_game.RunUntil(() => Object.FindObjectOfType<GachaSpinButtonViewModel>().IsReadyToSpin.Value), "the premium wheel never came in");
            Assert.Equal("gacha_premium", gacha.CurrentGachaTag);
            Assert.Equal("gacha_premium_wheel(Clone)", UIManager.Instance.GetComponentsInChildren<GachaWheelViewModel>().Single().name);
            var premium = Object.FindObjectOfType<GachaSpinButtonViewModel>();
            int gems = inventory.Currency.Gem, coins = inventory.Currency.Gold;
            Assert.Equal(new[] { "20", gems.ToString() }, new[] { premium.ResourceCostAmount.Value, premium.ResourceOwnedAmount.Value });
            premium.SpinGacha();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<GachaDropMessage>().Count() == 2), "no premium drop");
            GachaDropMessage coinsDrop = _game.Messages.OfType<GachaDropMessage>().Last();
            TReward premiumWheel = GameServer.Models.GameItem<TReward>(_game.Server.Content, "reward_gacha_premium");
            Assert.Equal(premiumWheel.PossibleItems[coinsDrop.Index].MinAmount, coinsDrop.Amount);
            Assert.Equal(new[] { gems - 20, coins + coinsDrop.Amount }, new[] { GameServer.Models.Quantity(_game.Player, "gems"), GameServer.Models.Quantity(_game.Player, "coins") });
            Assert.True(_game.RunUntil(() => inventory.Currency.Gem == gems - 20 && topBar.Gem.Value == gems - 20), "the gems not taken");
            Assert.True(_game.RunUntil(() => topBar.Gold.Value == coins + coinsDrop.Amount), "the top bar's coins");
            Assert.Equal(coins + coinsDrop.Amount, inventory.Currency.Gold);
            // Each amount that the top bar held back for a drop (a preview) is let go again, so it follows the inventory.
            Func<IEnumerable<HUDInfoMessage>, string> heldBack = messages => string.Join(",", messages.Select(m => m.PreviewType).Where(t => t != UIRewardType.Unknown).OrderBy(t => t));
            Assert.Equal(heldBack(_game.Messages.OfType<HUDInfoPreviewMessage>()), heldBack(_game.Messages.OfType<HUDInfoConfirmationMessage>()));

            // Back on the city's wheel, with no ticket, the prompt's yes: the store, whose back in the store link's session
            // leads back to the wheels, whose close leads home.
            UIManager.Instance.GetComponentsInChildren<GachaRegionViewModel>().Single(side => side.GetGachaTag() == "city").SelectGacha();
            Assert.True(_game.RunUntil(() => gacha.CurrentGachaTag == "city" && Object.FindObjectOfType<GachaSpinButtonViewModel>().IsReadyToSpin.Value), "the city's wheel never came in");
            Object.FindObjectOfType<GachaSpinButtonViewModel>().SpinGacha();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("INSUFFICIENT_GEMS")), "no prompt");
            Object.FindObjectOfType<InsufficientPopupViewModel>().YesButton();
            Assert.Equal(new[] { "SHOP_GENERIC" }, UIManager.Instance.CurrentStates);
            var store = Object.FindObjectOfType<StoreGroupViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>();
            Assert.True(store.ActivateLeftDefender.Value);
            store.BtnBackDefender();
            Assert.Equal(new[] { "GACHA" }, UIManager.Instance.CurrentStates);
            screen.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);

            // The wheels again from home, the premium one by its side button, whose wedges all give two tickets (on the server):
            // the prize, which counts them as no currency of the top bar, ends the top bar's wait with them, so it shows the
            // tickets the player holds (tapped a moment after home shows, as a player does).
            _game.RunUntil(() => false, 0.25f);
            Object.FindObjectOfType<HomeScreenGachaSlot>().NotifyClick();
            Assert.True(_game.RunUntil(() => Object.FindObjectOfType<GachaSpinButtonViewModel>()?.IsReadyToSpin.Value == true), "the wheels never came back");
            UIManager.Instance.GetComponentsInChildren<GachaRegionViewModel>().Single(side => side.GetGachaTag() == "gacha_premium").SelectGacha();
            Assert.True(_game.RunUntil(() => gacha.CurrentGachaTag == "gacha_premium" && Object.FindObjectOfType<GachaSpinButtonViewModel>().IsReadyToSpin.Value), "the premium wheel never came back");
            foreach (TRewardDrop wedge in premiumWheel.PossibleItems) (wedge.ItemId, wedge.MinAmount, wedge.MaxAmount) = ("spin_ticket", 2, 2);
            Object.FindObjectOfType<GachaSpinButtonViewModel>().SpinGacha();
            Assert.True(_game.RunUntil(() => inventory.Token.Tickets == 2 && topBar.Tickets.Value == 2), "the top bar's tickets: " + topBar.Tickets.Value);

            // The city's wheel by its side button: a spin that the server answers with a plain HTTP 500 shows the error popup,
            // which its close button leaves, and the ticket taken for the spin is the player's again, as the server holds it.
            UIManager.Instance.GetComponentsInChildren<GachaRegionViewModel>().Single(side => side.GetGachaTag() == "city").SelectGacha();
            Assert.True(_game.RunUntil(() => gacha.CurrentGachaTag == "city" && Object.FindObjectOfType<GachaSpinButtonViewModel>().IsReadyToSpin.Value), "the city's wheel never came back");
            _game.Server.Handle<ProcessOpenGachaRecipe>(call => throw new GameServer.ServiceError(500, "failed on purpose"));
            Object.FindObjectOfType<GachaSpinButtonViewModel>().SpinGacha();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ERROR")), "no ERROR");
            ExecuteEvents.Execute<IPointerClickHandler>(UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
            Assert.True(_game.RunUntil(() => inventory.Token.Tickets == 2 && topBar.Tickets.Value == 2), "the ticket not given back");
        }
    }
}
