using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>A character's stats screen (CharacterStatsFooterViewModel) and the popup that finds its pieces.</summary>
    [Collection("Engine")]
    public class CharacterTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public CharacterTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>The stats screen of the character, as a tap on its collection cell opens it.</summary>
        private CharacterStatsFooterViewModel ShowStats(string characterId)
        {
            ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(characterId);
            UIManager.Instance.ChangeState("COLLECTION_STATS");
            var footer = UnityEngine.Object.FindObjectOfType<CharacterStatsFooterViewModel>();
            Assert.True(_game.RunUntil(() => footer.ShowFooterButtons.Value), "the stats footer is not shown");
            return footer;
        }

        [Fact]
        public void UpgradeQualityOnTheStatsFooterPaysPiecesAndCoinsForTheNextQualityAndAtTheTopQualitySendsNothing()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            CharacterStatsFooterViewModel footer = ShowStats("hero_brawler");
            Assert.Equal(1, footer.Quality.Value);
            Assert.True(footer.CanUpgradeQuality.Value);
            Assert.Equal(100, footer.QualityUpGoldCost.Value);

            footer.UpgradeQuality();
            Assert.True(_game.RunUntil(() => ((PlayerItemCharacter)inventory.GetItem("hero_brawler")).Quality == 2 && !footer.CanUpgradeQuality.Value), "no quality 2");
            Assert.Equal(2, _game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList.Single(c => c.ItemId == "hero_brawler").Quality);
            Assert.Equal(0, Models.Quantity(_game.Player, "piece_hero_brawler"));
            Assert.Equal(900, Models.Quantity(_game.Player, "coins"));
            Assert.Equal(900, inventory.Currency.Gold);

            footer.UpgradeQuality();
            _game.RunUntil(() => false, 1);
            Assert.Single(_game.Messages.OfType<CharacterRankUpMessage>());
            Assert.Equal(900, Models.Quantity(_game.Player, "coins"));
        }

        [Fact]
        public void FindPiecesOnTheStatsFooterOfALockedCharacterOpensThePopupListingTheProductThatGivesThem()
        {
            CharacterStatsFooterViewModel footer = ShowStats("hero_guard");
            Assert.False(footer.IsUnlocked.Value);

            footer.FindPieces();
            var popup = UnityEngine.Object.FindObjectOfType<FindResourcesPopupViewModel>();
            Assert.True(_game.RunUntil(() => popup.SourcesList.Value != null && popup.SourcesList.Value.Any()), "no sources listed");
            ItemSource source = Assert.Single(popup.SourcesList.Value);
            Assert.Equal(ESourceType.ReverseLookupFallback, source.Type);
            Assert.Equal("Guard pieces", source.LocalizedTitle);
            Assert.Equal(4, popup.ItemCount.Value);
            Assert.Contains(UIStateConstants.FIND_RESOURCES_POPUP, UIManager.Instance.CurrentStates);
        }
    }
}
