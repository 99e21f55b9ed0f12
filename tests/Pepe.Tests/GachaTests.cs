using System.Linq;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Object = UnityEngine.Object;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The prize wheel (the gacha screen's spin button: GachaFacade, GachaService, ProcessOpenGachaRecipe).</summary>
    [Collection("Engine")]
    public class GachaTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public GachaTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ASpinTakesTheTicketAndGivesTheDrawnWedgesItemAndWithNoTicketLeftNothingIsSent()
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

            // What the wheel's info button shows: its items, the jackpot wedge's apart.
            screen.OnInfoButtonClick();
            Assert.Contains("GENERIC_INFO_POPUP_GACHA_WHEEL", UIManager.Instance.CurrentStates);
            var info = Object.FindObjectOfType<LargeInfoPopupViewModel>();
            Assert.True(_game.RunUntil(() => info.IsRewardLoaded.Value), "no reward info");
            Assert.Equal(new[] { "piece_hero_sneak" }, info.JackpotRewards.Value.Select(i => i.Drop.ItemId));
            Assert.Equal(new[] { "coins", "gems" }, info.PossibleRewards.Value.Select(i => i.Drop.ItemId));
            info.ClosePopup();

            // No ticket left: the store link prompt instead of a spin; nothing is sent.
            button.SpinGacha();
            _game.RunUntil(() => false, 0.5f);
            Assert.Contains("INSUFFICIENT_GEMS", UIManager.Instance.CurrentStates);
            Assert.Single(_game.Messages.OfType<GachaSpinMessage>());
            Assert.Single(_game.Messages.OfType<GachaDropMessage>());
            Assert.Equal(held, GameServer.Models.Quantity(_game.Player, drop.ItemId));

            // The prompt's yes: the store, whose back in the store link's session leads back to the wheel, whose close leads home.
            Object.FindObjectOfType<InsufficientPopupViewModel>().YesButton();
            Assert.Equal(new[] { "SHOP_GENERIC" }, UIManager.Instance.CurrentStates);
            var store = Object.FindObjectOfType<StoreGroupViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>();
            Assert.True(store.ActivateLeftDefender.Value);
            store.BtnBackDefender();
            Assert.Equal(new[] { "GACHA" }, UIManager.Instance.CurrentStates);
            screen.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }
    }
}
