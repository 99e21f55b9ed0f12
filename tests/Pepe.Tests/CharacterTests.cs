/*
 * Drives the character screens of a running game and checks both the screens' view models and the
 * player's state on the fixture's server. SneakPiecesFixture starts a new player who holds ten
 * sneak pieces, so CharacterUnlockTests can unlock the sneak; CharacterTests share a plain game
 * and cover quality upgrade, potion level up, evolution and the popup that finds pieces. ShowStats
 * opens a character's stats screen from the home collection and is shared by both classes; Back
 * and Home walk the UI back so each test ends at the home state the next one expects. Both classes
 * are in the Engine collection, so xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Business.UI.CharactersCollection;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Business.UI.CharacterStatus;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
using Branevia.Pepe.UI.CharactersCollection;
using Branevia.UI.Base;
using Branevia.UI.Base.Components;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.CharacterPiece;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The game of a new player who holds the sneak's pieces that its unlock takes.</summary>
    public class SneakPiecesFixture : GameFixture
    {
        /// <summary>
        /// The base fixture applies this change to the new player: it adds a sneak piece entry and
        /// sets its Quantity to 10, the amount the unlock takes.
        /// </summary>
        public SneakPiecesFixture() : base(player => Models.Set(Models.Add(player, typeof(TPlayerCharacterPiece), "piece_hero_sneak"), "Quantity", 10))
        {
        }
    }

    /// <summary>A locked character unlocked from its stats screen, and the unlocked character's screen.</summary>
    [Collection("Engine")]
    public class CharacterUnlockTests : IClassFixture<SneakPiecesFixture>
    {
        /// <summary>
        /// The fixture with the sneak pieces, created once for this class.
        /// </summary>
        private readonly SneakPiecesFixture _game;

        public CharacterUnlockTests(SneakPiecesFixture game)
        {
            _game = game;
        }

        [Fact]
        public void UpgradeQualityOnTheStatsFooterOfALockedCharacterWithItsPiecesUnlocksItAndThePrizeFooterFillsThePiecesBarAndShowsItUnlocked_ItsTasksDrawn()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            CharacterStatsFooterViewModel footer = CharacterTests.ShowStats(_game, "hero_sneak");
            // The sneak starts locked and the ten pieces already count as enough.
            Assert.False(footer.IsUnlocked.Value);
            Assert.True(footer.HasEnoughCharacterPieces.Value);

            // With the character locked, upgrading quality unlocks it and opens the prize screen.
            footer.UpgradeQuality();
            Assert.Contains("PRIZE_CHARACTER", UIManager.Instance.CurrentStates);
            var prize = UnityEngine.Object.FindObjectOfType<PrizeCharacterFooterViewModel>();
            // Waits for both the prize screen and the client inventory to show the character,
            // since the unlock reply arrives as the game runs.
            Assert.True(_game.RunUntil(() => prize.Unlocked.Value && inventory.GetItem("hero_sneak") != null), "the character is not shown unlocked");
            // The pieces bar reads ten held of ten needed, so Progress is a full 1.
            Assert.Equal("10/10", prize.TicketProgress.Value);
            Assert.Equal(1f, prize.Progress.Value);
            Assert.Equal(1, prize.Level.Value);
            var header = UnityEngine.Object.FindObjectOfType<PrizeCharacterHeaderViewModel>();
            // Both header values are compared in one tuple: name and unlocked quality index 0.
            Assert.Equal(("The Sneak", 0), (header.Name.Value, header.UnlockedQualityIndex.Value));
            Assert.Contains(_game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList, c => c.ItemId == "hero_sneak");
            // The pieces are spent on the server's player model and in the client inventory alike.
            Assert.Equal(0, Models.Quantity(_game.Player, "piece_hero_sneak"));
            Assert.Equal(0, inventory.GetItemQuantity("piece_hero_sneak"));
            // The new character's tasks, which the game asks the server for as it comes (its drawn actions).
            Assert.True(_game.RunUntil(() => ServiceFactory.Instance.Resolve<CharacterTaskSystem>().GetCharacterTasks("hero_sneak").Count > 0), "no task drawn");

            var ok = UnityEngine.Object.FindObjectOfType<PrizeCharacterOkViewModel>();
            Assert.True(ok.OkButtonEnabled.Value);
            // Closing the prize screen returns to the stats screen, whose footer then updates to
            // unlocked.
            ok.BtnOk();
            Assert.True(_game.RunUntil(() => footer.IsUnlocked.Value), "the stats footer does not show the character unlocked");
        }
    }

    /// <summary>A character's stats screen (CharacterStatsFooterViewModel): its quality, its level up with potions, and the popup that finds its pieces.</summary>
    [Collection("Engine")]
    public class CharacterTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public CharacterTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>The stats screen of the character, from home's collection button and a tap on the character's cell.</summary>
        internal static CharacterStatsFooterViewModel ShowStats(GameFixture game, string characterId)
        {
            // Opens the collection from home; the tests start from the home state for this.
            UIManager.Instance.GetComponentInChildren<HomeWorldButtonsViewModel>(true).OnCollectionButtonPressed();
            var collection = UnityEngine.Object.FindObjectOfType<CollectionViewModel>();
            // Single fails unless exactly one cell shows the character, then selects it.
            collection.GetComponentsInChildren<CollectionItemViewModel>().Single(cell => cell.GameItem.Value.Id == characterId).OnSelect();
            var footer = UnityEngine.Object.FindObjectOfType<CharacterStatsFooterViewModel>();
            // The footer's buttons show once the stats screen has loaded the character.
            Assert.True(game.RunUntil(() => footer.ShowFooterButtons.Value), "the stats footer is not shown");
            return footer;
        }

        [Fact]
        public void UpgradeQualityOnTheStatsFooterPaysPiecesAndCoinsForTheNextQualityAndAtTheTopQualitySendsNothing()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            CharacterStatsFooterViewModel footer = ShowStats(_game, "hero_brawler");
            // The coin count before the upgrade, used to check the 100 coin cost.
            int coins = Models.Quantity(_game.Player, "coins");
            Assert.Equal(1, footer.Quality.Value);
            Assert.True(footer.CanUpgradeQuality.Value);
            Assert.Equal(100, footer.QualityUpGoldCost.Value);

            footer.UpgradeQuality();
            // Quality 2 is the top here: after it CanUpgradeQuality turns false, which the second
            // upgrade below relies on.
            Assert.True(_game.RunUntil(() => ((PlayerItemCharacter)inventory.GetItem("hero_brawler")).Quality == 2 && !footer.CanUpgradeQuality.Value), "no quality 2");
            // The footer shows the new quality once the character's rank up has played (CharacterRankUpAnimationEnded).
            Assert.True(_game.RunUntil(() => footer.Quality.Value == 2), "the footer still shows quality " + footer.Quality.Value);
            Assert.Equal(2, _game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList.Single(c => c.ItemId == "hero_brawler").Quality);
            // The upgrade spent all of the brawler's pieces.
            Assert.Equal(0, Models.Quantity(_game.Player, "piece_hero_brawler"));
            // The cost comes off both the server's coins and the client's gold.
            Assert.Equal(coins - 100, Models.Quantity(_game.Player, "coins"));
            Assert.Equal(coins - 100, inventory.Currency.Gold);

            // At the top quality this call must send nothing.
            footer.UpgradeQuality();
            // Runs the game for a fixed span with a condition that never holds, so any reply to
            // the second upgrade would have arrived.
            _game.RunUntil(() => false, 1);
            // Only the first upgrade's rank up message exists, and the coins are unchanged.
            Assert.Single(_game.Messages.OfType<CharacterRankUpMessage>());
            Assert.Equal(coins - 100, Models.Quantity(_game.Player, "coins"));
            // The collection's sort: by rarity the rare sneak comes before the guard, by power after it.
            Back("COLLECTION");
            var collection = UnityEngine.Object.FindObjectOfType<CollectionViewModel>();
            var sort = collection.GetComponentInChildren<CollectionFilterViewModel>();
            Func<string> cells = () => string.Join(" ", collection.GetComponentsInChildren<CollectionItemViewModel>().Select(cell => cell.GameItem.Value.Id));
            // The collection opens sorted by power.
            Assert.Equal(("Power", "hero_brawler hero_guard hero_sneak"), (sort.SelectedFilter.Value, cells()));
            sort.ToggleMenu();
            Assert.True(sort.DropDownIsActive.Value);
            sort.SortByRarity();
            // Choosing a sort closes the dropdown and reorders the cells.
            Assert.Equal(("Rarity", false, "hero_brawler hero_sneak hero_guard"), (sort.SelectedFilter.Value, sort.DropDownIsActive.Value, cells()));
            sort.SortByPower();
            Assert.Equal("hero_brawler hero_guard hero_sneak", cells());
            collection.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            // Closing the collection leaves home as the only state.
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void LevelUpOnTheStatsFooterWithPotionsAllocatedFromTheirRows_GivesTheirExperience_ThenTheLevelRecipeRaisesTheLevelItReaches()
        {
            CharacterStatsFooterViewModel footer = ShowStats(_game, "hero_brawler");
            CharacterStatsXpPotionViewModel potion = null;
            // Waits for a potion row to appear and keeps it in potion.
            Assert.True(_game.RunUntil(() => (potion = UnityEngine.Object.FindObjectOfType<CharacterStatsXpPotionViewModel>()) != null), "no potion listed");
            // Coins and potion counts before the level up, for the checks below.
            int coins = Models.Quantity(_game.Player, "coins"), potions = Models.Quantity(_game.Player, "potion_small");
            // Three potions of 20: the 50 of level 1 and 10 into level 2, each point for 2 coins.
            for (int i = 0; i < 3; i++) potion.AllocateOne();
            Assert.True(footer.WillLevelUp.Value);
            // The cost matches the trace above: 60 experience at 2 coins each.
            Assert.Equal(120, footer.LevelUpGoldCost.Value);

            footer.ExecuteLevelUp();
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<CharacterLevelUpMessage>().Any()), "no level up shown");
            // Coins fall by the 120 of the potions plus 50 more once the level recipe is sent, so
            // the wait checks both.
            Assert.True(_game.RunUntil(() => footer.Level.Value == 2 && Models.Quantity(_game.Player, "coins") == coins - 120 - 50), "the level recipe not sent");
            TPlayerCharacter brawler = _game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList.Single(c => c.ItemId == "hero_brawler");
            // Level 2 with 10 experience into it: 60 total minus the 50 that level 1 took.
            Assert.Equal((2, 10, 60), (brawler.Level, brawler.CurrentLevelExperience, brawler.TotalExperience));
            // Each allocated potion is consumed.
            Assert.Equal(potions - 3, Models.Quantity(_game.Player, "potion_small"));
            // Returns home for the next test on the shared fixture.
            Home();
        }

        [Fact]
        public void TheTuneUpScreensNextEvolutionCardShowsWhatItUnlocksAndItsEvolvePaysTheGearsForTheNextEvolution()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            CharacterStatsFooterViewModel stats = ShowStats(_game, "hero_brawler");
            // The stats screen's skills, the unlocked first; the third comes with evolution 2. A skill's tap opens its description, closed by its close.
            var skills = UnityEngine.Object.FindObjectOfType<CharacterStatsSkillsViewModel>();
            // Reads each listed skill as name, type and whether it is unlocked.
            Func<(string, string, bool)[]> listed = () => skills.GetComponentsInChildren<CharacterStatsSkillsItemViewModel>().Select(s => (s.Name.Value, s.SkillType.Value, s.IsUnlocked.Value)).ToArray();
            Assert.True(_game.RunUntil(() => listed().Length == 3), "the skills are not listed");
            // The third skill is locked until evolution 2.
            Assert.Equal(new[] { ("Punch", "Basic attack", true), ("Uppercut", "Special attack", true), ("Brawl", "Special attack", false) }, listed());
            skills.GetComponentsInChildren<CharacterStatsSkillsItemViewModel>().First().ShowDetails();
            var description = UnityEngine.Object.FindObjectOfType<SkillsDescriptionPopupViewModel>();
            Assert.Equal(("Punch", "Punches one enemy.", "Basic attack"), (description.Name.Value, description.Description.Value, description.SkillType.Value));
            // Clicking the popup's disable layer closes it and leaves only the stats screen.
            description.GetComponentInChildren<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(new[] { "COLLECTION_STATS" }, UIManager.Instance.CurrentStates);
            // Opens the evolution screen on top of the stats screen.
            stats.TuneUp();
            Assert.Contains("CHARACTER_EVOLUTION", UIManager.Instance.CurrentStates);
            CharacterEvolutionItemViewModel card = UnityEngine.Object.FindObjectOfType<CharacterEvolutionViewModel>().NextEvolutionViewModel;
            // Waits until the next evolution card has its data.
            Assert.True(_game.RunUntil(() => card.HasData.Value), "the screen lists no evolution");
            // The next evolution is level 2, and the player has enough to evolve.
            Assert.Equal((2, true, true), (card.EvolutionLevel.Value, card.IsNextEvolution.Value, card.CanEvolve.Value));
            Assert.Equal("brawler_3", card.UnlockedSkill.Value.Id);
            // One requirement: 3 needed, 3 owned.
            Assert.Equal((3, 3), (card.Requirements.Value.Single().RequiredAmount, card.Requirements.Value.Single().OwnedAmount));
            // The card's requirement, whose tap, with enough of it, shows the item's info, closed by its close.
            var gears = card.GetComponentInChildren<CharacterEvolutionRequirementViewModel>();
            Assert.Equal(("material_gear", "3/3", true), (gears.GameItem.Value.Id, gears.AmountLabel.Value, gears.HasEnough.Value));
            // With enough of the item, the requirement opens the item's info popup over the
            // evolution screen.
            gears.FindMaterial();
            var info = UnityEngine.Object.FindObjectOfType<InfoRewardsPopupViewModel>();
            Assert.Equal(new[] { "CHARACTER_EVOLUTION", "INFO_REWARDS_POPUP" }, UIManager.Instance.CurrentStates);
            Assert.Equal("material_gear", info.GameItem.Value.Id);
            info.ClosePopup();
            // The card's find resources: the popup of its gears, left by its close.
            card.FindResources();
            var popup = UnityEngine.Object.FindObjectOfType<FindResourcesPopupViewModel>();
            Assert.Equal("Get Gear from:", popup.NameBasedDescription.Value);
            // Its close button closes it through its disable layer component.
            popup.transform.Find("CloseButton").GetComponent<DisableLayerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(new[] { "CHARACTER_EVOLUTION" }, UIManager.Instance.CurrentStates);

            // Evolving spends the three gears and raises the brawler to evolution 2.
            card.Evolve();
            Assert.True(_game.RunUntil(() => ((PlayerItemCharacter)inventory.GetItem("hero_brawler")).EvolutionLevel == 2), "no evolution 2");
            Assert.Equal(2, _game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList.Single(c => c.ItemId == "hero_brawler").Evolution);
            // The gears are spent on the server and in the client inventory alike.
            Assert.Equal(0, Models.Quantity(_game.Player, "material_gear"));
            Assert.Equal(0, inventory.GetItemQuantity("material_gear"));
            // At the top evolution the card has nothing left to evolve.
            card.UpdateEvolutionAndSkill();
            Assert.True(_game.RunUntil(() => !card.gameObject.activeSelf), "the card still offers an evolution");
            Back("COLLECTION_STATS");
            // Back on the stats screen the list refreshes until all three skills show unlocked.
            Assert.True(_game.RunUntil(() => listed().Length == 3 && listed().All(skill => skill.Item3)), "the third skill is not unlocked");
            Home();
        }

        [Fact]
        public void FindPiecesOnTheStatsFooterOfALockedCharacterOpensThePopupListingTheProductThatGivesThem_ACardsGoLeadsToItsSource()
        {
            // The guard starts locked.
            CharacterStatsFooterViewModel footer = ShowStats(_game, "hero_guard");
            Assert.False(footer.IsUnlocked.Value);

            footer.FindPieces();
            var popup = UnityEngine.Object.FindObjectOfType<FindResourcesPopupViewModel>();
            // The sources load as the game runs, so the test waits for at least one.
            Assert.True(_game.RunUntil(() => popup.SourcesList.Value != null && popup.SourcesList.Value.Any()), "no sources listed");
            // The guard has only one source, a product found by reverse lookup.
            ItemSource source = Assert.Single(popup.SourcesList.Value);
            Assert.Equal(ESourceType.ReverseLookupFallback, source.Type);
            Assert.Equal("Guard pieces", source.LocalizedTitle);
            Assert.Equal(4, popup.ItemCount.Value);
            Assert.Contains(UIStateConstants.FIND_RESOURCES_POPUP, UIManager.Instance.CurrentStates);
            // The source's card, made by the popup's list: the product's Go has no link to follow and closes the popup.
            FindResourcesPopupItemViewModel card = popup.GetComponentsInChildren<FindResourcesPopupItemViewModel>().Single();
            Assert.Equal("Guard pieces", card.Title.Value);
            // The product has no link to follow, so Go only closes the popup.
            card.OnClickGo();
            Assert.DoesNotContain(UIStateConstants.FIND_RESOURCES_POPUP, UIManager.Instance.CurrentStates);
            Home();

            // The sneak's pieces drop from the city's wheel: its card's Go shows that wheel.
            ShowStats(_game, "hero_sneak").FindPieces();
            // Reuses the popup found at the first opening and waits for a card with TypeIndex 3.
            Assert.True(_game.RunUntil(() => (card = popup.GetComponentsInChildren<FindResourcesPopupItemViewModel>().SingleOrDefault(c => c.TypeIndex.Value == 3)) != null), "no wheel's card");
            card.OnClickGo();
            Assert.Equal(new[] { UIStateConstants.GACHA }, UIManager.Instance.CurrentStates);
            // The wheel opened is the city's.
            Assert.Equal("city", ServiceFactory.Instance.Resolve<GachaFacade>().CurrentGachaTag);
            var wheel = UnityEngine.Object.FindObjectOfType<GachaViewModel>();
            Assert.True(_game.RunUntil(() => wheel.GachaReady.Value), "the wheel never loaded");
            // The wheels' close leads home.
            wheel.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);

            // An iron crate in the player's bank gives the brawler's pieces: its card's Go shows that bank in the city, whose
            // info's close leaves it there; home again by the city's home button.
            _game.Server.Change(() =>
            {
                var call = new Call { Player = _game.Player, Server = _game.Server };
                string crate = Models.Id(GameServer.Bank.GiveCrates(call, "crate_iron", 1));
                GameServer.Bank.Assign(call, new TAssignSharedCrateToPlayerBankRequest { SharedCrateId = crate, PlayerBankId = "pb_bank_city", PlayerCharacterIdSet = new List<string> { "hero_brawler" } });
            });
            // The client refreshes its crates so the new crate is known before the popup lists the
            // brawler's sources.
            ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.ClientServices>().Get<Branevia.Pepe.Core.PepePlatform.IPlayerInventory>().UpdateCrates(null);
            ShowStats(_game, "hero_brawler").FindPieces();
            // Waits for a card with TypeIndex 1, the crate's card by the message.
            Assert.True(_game.RunUntil(() => (card = popup.GetComponentsInChildren<FindResourcesPopupItemViewModel>().SingleOrDefault(c => c.TypeIndex.Value == 1)) != null), "no crate's card");
            card.OnClickGo();
            // Go opens the city builder with the bank's info on top of it.
            Assert.Equal(new[] { UIStateConstants.CITY_BUILDER, "BANK_INFO" }, UIManager.Instance.CurrentStates);
            // The city's selected item is that bank.
            Assert.Equal("bank_city", ServiceFactory.Instance.Resolve<CityFacade>().GetSelectedItem().GameItem.Id);
            // The bank's info shows its defender, the brawler, and again when the bank's marker in the city opens it again.
            for (int shown = 0; shown < 2; shown++)
            {
                // Waits until the bank's info lists exactly one defender named Brawler.
                Assert.True(_game.RunUntil(() => UIManager.Instance.transform.Find("BankViewModel").GetComponentsInChildren<TappableCharacterTazoViewModel>().SingleOrDefault()?.GameItemName.Value == "Brawler"), "no defender");
                // Closes the bank's info through its disable layer, leaving only the city builder.
                UIManager.Instance.GetComponentsInChildren<DisableLayerComponent>().Single(c => c.transform.parent.name == "BankViewModel").OnPointerClick(new PointerEventData(EventSystem.current));
                Assert.Equal(new[] { UIStateConstants.CITY_BUILDER }, UIManager.Instance.CurrentStates);
                // Stops after the second showing, so the marker is tapped only once.
                if (shown > 0) break;
                // The marker also taps the bank, whose info the city opens at the frame's end.
                UnityEngine.Object.FindObjectOfType<Branevia.Pepe.Business.UI.CityBuilding.CityEventStatusItemBuilding>().OnClick();
                // Runs the game briefly so the city opens the bank's info at the end of the frame.
                _game.RunUntil(() => false, 0.1f);
            }

            var homeButton = UIManager.Instance.GetComponentInChildren<HomeWorldButtonsViewModel>();
            // Waits until the city builder is ready and the home button is enabled.
            Assert.True(_game.RunUntil(() => homeButton.CityBuilderReady.Value && !homeButton.DisableHomeCityButton.Value), "the home button disabled");
            // Tapped a moment after the city shows, as a player does (its cameras are handed over the frame after).
            _game.RunUntil(() => false, 0.25f);
            // Switches from the city back home.
            homeButton.SwitchHomeCity();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.SequenceEqual(new[] { "HOME" })), "not home");
        }

        /// <summary>Back from the character's screen by its back button (once the spam blocker lets a next tap through), at the state.</summary>
        private void Back(string state)
        {
            // Waits until the spam blocker lets a tap through, or it would swallow the back tap.
            _game.RunUntil(() => !SpamBlocker.IsBlocking);
            // Single fails unless exactly one back button exists among the UI's state change
            // components.
            UIManager.Instance.GetComponentsInChildren<PepeChangeStateComponent>().Single(b => b.name == "BackButton").OnPointerClick(new PointerEventData(EventSystem.current));
            // Waits until the given state is the only current one.
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.SequenceEqual(new[] { state })), "not back at " + state);
        }

        /// <summary>Home again from the stats screen: its back to the collection, and the collection's close.</summary>
        private void Home()
        {
            // From the stats screen back to the collection, then closed, which must leave home as
            // the only state.
            Back("COLLECTION");
            UnityEngine.Object.FindObjectOfType<CollectionViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }
    }
}
