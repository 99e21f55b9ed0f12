using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.HomeScreen.MarvinInvasion;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Business.UI.GameModes;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign.Stage;
using Branevia.Pepe.Business.UI.Prank;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Branevia.UI.Base;
using Branevia.UI.Base.Components;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Service.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The campaign from the home screen's campaigns slot, and a battle as the program plays it: from a campaign stage through
    /// the set-attackers screen and the battle's own input to its end and the stage's reward.
    /// </summary>
    [Collection("Engine")]
    public class CampaignTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public CampaignTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void AStageBattleIsPlayedThroughTheBattlesInputToItsEndFinishStagePaysTheWinnersRewardAndTheNextBattleBringsBackItsTeam()
        {
            Account player = _game.Player;
            int stars = Progress("stage_city_1").Stars;
            int energy = Models.Quantity(player, "campaign_energy"), coins = Models.Quantity(player, "coins"), points = player.EventPoints.Values.Sum();
            // The solo star crate's round a star short of its first tier (5 stars, data/solo-crate.json).
            GameServer.Bank.SoloCrateStatus(_game.Server.State, player).CurrentStars = 4;
            // The brawler at evolution 2, which unlocks its third skill (brawler_3): the battle taps it too.
            _game.Server.Change(() => player.Models.PlayerCharacterListResponse.PlayerCharacterList.Single(c => c.ItemId == "hero_brawler").Evolution = 2);
            bool refreshed = false;
            Resolve<InventoryFacade>().RefreshItemByUniqueId("hero_brawler", items => refreshed = true);
            Assert.True(_game.RunUntil(() => refreshed), "the brawler not refreshed");
            int battleStart = _game.Messages.Count;
            ShowStage("Stage 1").SelectStage();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SET_ATTACKERS")), "no SET_ATTACKERS");
            Visible<SetCharacterItemViewModel>().Single(c => c.GameItemName.Value == "Brawler").OnSelect();
            Assert.True(_game.RunUntil(() => Resolve<MatchMakingFacade>().Attackers.Count == 1), "the brawler is not an attacker");

            EndMatchMessage result = _game.PlayBattle();
            Assert.Contains(_game.Messages.Skip(battleStart).OfType<OnSelectedSkill>(), s => s.SkillId == "brawler_3");
            Assert.Equal(result.EndedBattleInstance.GetWinnerTeam() == EPrankTeam.Team1, result.WonBattle);
            Assert.True(_game.RunUntil(() => player.StartedStage == null && UIManager.Instance.CurrentStates.Contains("END_MATCH")), "no FinishStage");
            Assert.Equal(energy - 1, Models.Quantity(player, "campaign_energy"));
            TStage stage = Models.GameItem<TStage>(_game.Server.Content, "stage_city_1");
            int reward = result.WonBattle ? Coins(stars > 0 ? stage.SubsequentRewardReference : stage.InitialRewardReference) : 0;
            Assert.Equal(result.WonBattle ? Math.Max(stars, result.Stars) : stars, Progress("stage_city_1").Stars);
            Assert.Equal(coins + reward, Models.Quantity(player, "coins"));
            Assert.True(_game.RunUntil(() => Resolve<InventoryFacade>().Currency.Gold == coins + reward), "the client's coins");
            // A won battle's stars count into the solo star crate's round, whose first tier is then ready to open.
            var solo = Resolve<SoloStarCrateFacade>();
            bool answered = false;
            Action onAnswer = () => answered = true;
            solo.OnGetSoloStarCrateInfoSucess += onAnswer;
            solo.GetSoloStarCrateInfo();
            Assert.True(_game.RunUntil(() => answered), "no solo star crate info");
            solo.OnGetSoloStarCrateInfoSucess -= onAnswer;
            Assert.Equal(4 + (result.WonBattle ? result.Stars : 0), solo.CurrentSoloStarCrateInfo.CurrentStars);
            Assert.Equal(result.WonBattle ? ESoloStarCrateFeatureState.ReadyToOpen : ESoloStarCrateFeatureState.InProgress, solo.CurrentSoloStarCrateInfo.CurrentState);

            // The end match screen's buttons once its result is in; the right one leaves the battle for the campaign's act
            // again, once home, where the stage's set-attackers screen brings back the team of the last battle.
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("END_MATCH_CAMPAIGN")), "no END_MATCH_CAMPAIGN");
            EndMatchViewModel endMatch = Visible<EndMatchViewModel>().Single();
            Assert.Equal(result.WonBattle, endMatch.IsVictory.Value);
            // The points that a win scores in the weekly event, before its claim period, fly to the top bar: "+N" shows.
            string[] scored = player.EventPoints.Values.Sum() > points ? new[] { (player.EventPoints.Values.Sum() - points).ToString() } : new string[0];
            var eventPoints = UIManager.Instance.GetComponentInChildren<EventPointsFeedbackViewModel>();
            Assert.True(_game.RunUntil(() => eventPoints.GetComponentsInChildren<EventPointViewModel>().Where(p => p.ShowCard.Value).Select(p => p.PointAmount.Value).SequenceEqual(scored)), "no event points");
            Assert.Equal(result.Stars >= 1, endMatch.Star1.Value);
            Visible<EndMatchRightButtonViewModel>().Single().Click();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CAMPAIGN"), 30), "not back at the campaign");
            Assert.Equal("CityBuilder", Start.GameStart.CurrentState);
            Stage("Stage 1").SelectStage();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SET_ATTACKERS")), "no SET_ATTACKERS");
            Assert.Equal("hero_brawler", Resolve<MatchMakingFacade>().Attackers.Single().GameItemId);
            Assert.True(_game.RunUntil(() => Visible<AttackerButtonViewModel>().Any(a => a.CharacterId == "hero_brawler")), "the team is not in its slot");
            LeaveSetAttackers();
        }

        [Fact]
        public void TheCampaignsSlotOpensTheCampaignAutoWinPaysAStageWithoutEnergyOpensBuyEnergyAsTheTopBarsEnergyDoesWhichCountsDownOnceSpentAndOneWithEnergyGoesToSetAttackers()
        {
            // Stage 1 not won yet: stage 2's card is locked and tells the stars that unlock it.
            Account player = _game.Player;
            _game.Server.Change(() => player.Stages.Remove("stage_city_1"));
            var battleModes = Resolve<BattleModeFacade>();
            Resolve<ClientServices>().Get<BaseBattleModeService>().RequestUpdatedCampaignInfo("campaign_city");
            Assert.True(_game.RunUntil(() => !battleModes.Stages["stage_city_2"].Status.Enabled), "no campaign update");
            CampaignStageViewModel locked = ShowStage("Stage 2");
            Assert.Equal((false, "Stars needed on Stage 1: 1"), (locked.Enabled.Value, locked.LockedDescription.Value));

            // Stage 1 was won with three stars before; the client asks for the campaign again, as at a period's reset.
            _game.Server.Change(() => player.Stages["stage_city_1"] = new StageProgress { Stars = 3 });
            Resolve<ClientServices>().Get<BaseBattleModeService>().RequestUpdatedCampaignInfo("campaign_city");
            Assert.True(_game.RunUntil(() => battleModes.Stages["stage_city_1"].MaximumStarCount == 3), "no campaign update");
            int energy = Models.Quantity(player, "campaign_energy"), coins = Models.Quantity(player, "coins");

            // An auto win that the server answers with a plain HTTP 500: the loading blocker goes, nothing is paid.
            _game.Server.Handle<AutoWin>(call => throw new ServiceError(500, "failed on purpose"));
            Stage("Stage 1").AutoWin();
            Assert.True(_game.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("BLOCKER_LOADING")), "the blocker stays");
            Assert.Equal(coins, Models.Quantity(player, "coins"));
            GameServer.Campaign.Register(_game.Server);
            Stage("Stage 1").AutoWin();
            int reward = Coins(Models.GameItem<TStage>(_game.Server.Content, "stage_city_1").SubsequentRewardReference);
            Assert.True(_game.RunUntil(() => Resolve<InventoryFacade>().Currency.Gold == coins + reward), "no auto win reward");
            Assert.Equal(coins + reward, Models.Quantity(player, "coins"));
            Assert.Equal(energy - 1, Models.Quantity(player, "campaign_energy"));
            Assert.Equal(energy - 1, Resolve<InventoryFacade>().Token.CampaignEnergy);

            // Stage 2's card shows its defenders, each a character tile of its list.
            Assert.Equal(new[] { ("Guard", 2), ("Sneak", 2) }, Stage("Stage 2").GetComponentsInChildren<CharacterTazoViewModel>().Select(d => (d.GameItemName.Value, d.Level.Value)));
            // Stage 2 costs more energy than is left: the energy shop, and no stage started.
            Stage("Stage 2").SelectStage();
            _game.RunUntil(() => false, 0.5f);
            Assert.Contains("BUY_ENERGY_POPUP", UIManager.Instance.CurrentStates);
            Assert.Null(battleModes.CurrentStage);
            Assert.Null(player.StartedStage);
            Assert.Equal(energy - 1, Models.Quantity(player, "campaign_energy"));

            // The top bar over the campaign: its energy, whose button opens the energy shop too, and once spent the
            // countdown to its refill.
            TopCurrenciesViewModel topBar = Visible<TopCurrenciesViewModel>().Single();
            Assert.True(topBar.EnableCampaignEnergy.Value && !topBar.EnableTrophies.Value);
            Assert.Equal((energy - 1) + "/10", topBar.CampaignEnergy.Value);
            CloseEnergyShop();
            topBar.GoToBuyCampaignEnergyPopup();
            Assert.Contains("BUY_ENERGY_POPUP", UIManager.Instance.CurrentStates);
            CampaignEnergy(0);
            Assert.True(_game.RunUntil(() => !topBar.CampaignEnergy.Value.Contains("/")), "no countdown: " + topBar.CampaignEnergy.Value);
            string countdown = topBar.CampaignEnergy.Value;
            Assert.True(_game.RunUntil(() => topBar.CampaignEnergy.Value != countdown, 3), "the countdown stands at " + countdown);
            long refill = player.Models.ScheduledPeriodicRewardListResponse.ScheduledPeriodicRewardList.Single(r => r.ItemId == "campaign_energy_refill").LastUpdate + 1800000;
            int seconds = (int)((refill - _game.Server.State.Now()) / 1000);
            Assert.Contains(topBar.CampaignEnergy.Value, Enumerable.Range(seconds - 2, 4).Select(t => TimeFormat.FormatTime(t, Resolve<LocalizationService>())));
            CampaignEnergy(energy);
            Assert.True(_game.RunUntil(() => topBar.CampaignEnergy.Value == energy + "/10"), "the energy back: " + topBar.CampaignEnergy.Value);

            // With the energy shop closed, a stage with energy goes to SET_ATTACKERS.
            CloseEnergyShop();
            Stage("Stage 1").SelectStage();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SET_ATTACKERS")), "no SET_ATTACKERS");
            Assert.Equal("stage_city_1", battleModes.CurrentStage.StageId);
            // The game modes screen tells the level that competitive play unlocks at, from the experience curve's rewards.
            Assert.Equal(1, Resolve<GameItemFacade>().GetFeatureUnlockLevel(Branevia.Pepe.Core.PepePlatform.Services.GameItem.GameItemType.CompetitivePlayUnlocker));
            LeaveSetAttackers();
        }

        [Fact]
        public void ACampaignLinkOpensItsCampaignAndOneNamingNoCampaignOpensTheGameModes()
        {
            // A game modes link to the campaign by its name, followed at home: the campaign's one chapter.
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome, 30), "not home");
            DeepLinkManager.Instance.OpenInternalLink(DeepLinkConstants.BaseAppUri + "gamemodes/campaign?name=City");
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("CAMPAIGN"), 5), string.Join(",", UIManager.Instance.CurrentStates));
            Assert.Equal("chapter_city_1", Resolve<BattleModeFacade>().SelectedChapter.ChapterId);
            Visible<CampaignCollectionViewModel>().Single().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);

            // One naming a campaign that there is none of (an old link's): the game modes screen, whose close leads home.
            DeepLinkManager.Instance.OpenInternalLink(DeepLinkConstants.BaseAppUri + "gamemodes/campaign?name=Nowhere");
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("GAME_MODES"), 5), string.Join(",", UIManager.Instance.CurrentStates));
            Visible<GameModesViewModel>().Single().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        /// <summary>Home again by the set-attackers screen's close, which cancels the stage.</summary>
        private static void LeaveSetAttackers()
        {
            Visible<ButtonBackCloseViewModel>().Single().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
            Assert.Null(Resolve<BattleModeFacade>().CurrentStage);
        }

        /// <summary>The energy shop's close button tapped: the popup gone.</summary>
        private static void CloseEnergyShop()
        {
            UIManager.Instance.GetComponentsInChildren<DisableLayerComponent>().Single(c => c.transform.parent.name == "BuyEnergyPopup").OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.DoesNotContain("BUY_ENERGY_POPUP", UIManager.Instance.CurrentStates);
        }

        /// <summary>Sets the player's campaign energy on the server and refreshes it, as after a battle.</summary>
        private void CampaignEnergy(int quantity)
        {
            _game.Player.Models.PlayerTokenListResponse.PlayerTokenList.Single(t => t.ItemId == "campaign_energy").Quantity = quantity;
            bool refreshed = false;
            Resolve<InventoryFacade>().RefreshItemByUniqueId("pt_campaign_energy", items => refreshed = true);
            Assert.True(_game.RunUntil(() => refreshed), "energy not refreshed");
        }

        private static T Resolve<T>() where T : class
        {
            return ServiceFactory.Instance.Resolve<T>();
        }

        /// <summary>The active view models of the kind in the UI.</summary>
        private static IEnumerable<T> Visible<T>()
        {
            return UIManager.Instance.GetComponentsInChildren<T>();
        }

        private StageProgress Progress(string stageId)
        {
            return _game.Player.Stages.TryGetValue(stageId, out StageProgress progress) ? progress : new StageProgress();
        }

        private int Coins(string rewardId)
        {
            return Models.GameItem<TReward>(_game.Server.Content, rewardId).GuaranteedItems.Where(d => d.ItemId == "coins").Sum(d => d.MinAmount);
        }

        /// <summary>
        /// Goes to the campaign by the home screen's campaigns slot (HomeScreenMarvinInvasionSlot), which opens the
        /// one fixed campaign's chapter, and returns the card of its stage with the name.
        /// </summary>
        private CampaignStageViewModel ShowStage(string name)
        {
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome, 30), "not home");
            UnityEngine.Object.FindObjectOfType<HomeScreenMarvinInvasionSlot>().NotifyClick();
            Assert.Contains("CAMPAIGN", UIManager.Instance.CurrentStates);
            Assert.Equal("chapter_city_1", Resolve<BattleModeFacade>().SelectedChapter.ChapterId);
            return Stage(name);
        }

        /// <summary>The card of the campaign's stage with the name, as the act's list made it.</summary>
        private CampaignStageViewModel Stage(string name)
        {
            CampaignStageViewModel stage = null;
            Assert.True(_game.RunUntil(() => (stage = Visible<CampaignStageViewModel>().FirstOrDefault(s => s.GameItemName.Value == name)) != null), "no stage card " + name);
            return stage;
        }
    }
}
