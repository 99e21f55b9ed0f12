using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Bank;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Battle;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.BattleLog;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.NewPrank;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Service.Prank;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Pepe.Client.Services.Transport.Data.Utils;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// PvP against a second player registered on the server: the battle screen's search and refresh, a raid from the
    /// opponent's crate info to its end, a revenge on the thief of the player's crate, and the battle log's claim.
    /// </summary>
    [Collection("Engine")]
    public class PvpTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public PvpTests(GameFixture game)
        {
            _game = game;
        }

        private static MatchMakingFacade MatchMaking => ServiceFactory.Instance.Resolve<MatchMakingFacade>();

        /// <summary>The second player, registered on the server as a new player (with its brawler) the first time.</summary>
        private Account Other
        {
            get
            {
                Account other = null;
                _game.Server.Change(() => other = _game.Server.State.Accounts.FirstOrDefault(a => a.DeviceId == "pvp-opponent") ?? _game.Server.State.Register("pvp-opponent"));
                return other;
            }
        }

        [Fact]
        public void TheBattleScreenListsTheOtherPlayerWithItsCrateButNotAPlayerWithoutOneAndARefreshCountsDown()
        {
            Account other = Other;
            TSharedCrate crate = CrateInBank(other);
            // A new player, whose bank holds no crate, first of the server's other players: no opponent to raid.
            List<Account> accounts = _game.Server.State.Accounts;
            _game.Server.Change(() =>
            {
                Account noCrate = _game.Server.State.Register("pvp-no-crate");
                accounts.Remove(noCrate);
                accounts.Insert(1, noCrate);
            });
            BattleViewModel battle = ShowBattle();
            MatchmakingEntry entry = battle.BankList.Value.Single();
            Assert.Equal(other.Owner, entry.PlayerId);
            Assert.Equal(crate.ItemId, entry.Crate.Id);
            PrizeBattleItemViewModel card = Card();
            Assert.Equal(other.Name, card.RevengeOpponentName.Value);
            Assert.Equal("hero_brawler", card.DefenderList.Value.Single().GameItemId);
            Assert.False(battle.NoOpponentFound.Value);
            int left = 3 - _game.Player.MatchmakingRefreshes;
            Assert.Equal(left, battle.RemainingCompetitivePlayRefreshes.Value);

            battle.SearchOpponent();
            Assert.True(_game.RunUntil(() => battle.BankList.Value != null && battle.BankList.Value.Count == 1), "no refresh");
            Assert.Equal(left - 1, battle.RemainingCompetitivePlayRefreshes.Value);
            Assert.Equal(4 - left, _game.Player.MatchmakingRefreshes);

            // With no refresh left before a battle, the server refuses one: no opponents shown.
            _game.Player.MatchmakingRefreshes = 3;
            battle.SearchOpponent();
            Assert.True(_game.RunUntil(() => battle.NoOpponentFound.Value), "a refresh past the most");
            Assert.Equal(3, _game.Player.MatchmakingRefreshes);
            Home<BattleViewModel>();
        }

        [Fact]
        public void ARaidFromTheOpponentsCrateInfoIsFoughtToItsEndWhichPaysTheWinnerAndLogsTheDefense()
        {
            Account player = _game.Player, other = Other;
            TSharedCrate crate = CrateInBank(other);
            ShowBattle();
            Card().OnInfoButtonClick();
            Assert.Contains("GENERIC_INFO_POPUP_MATCHMAKING_CRATE", UIManager.Instance.CurrentStates);
            View<LargeInfoPopupViewModel>().OnPrimaryAction();
            SetAttackers();
            int trophies = Models.Quantity(player, "trophies"), coins = Models.Quantity(player, "coins"), energy = Models.Quantity(player, "battle_energy");
            int logs = other.DefenseLogs.Count, start = _game.Messages.Count, soloStars = GameServer.Bank.SoloCrateStatus(_game.Server.State, player).CurrentStars;

            // Each turn, the defender's status bar follows the health that the battle's view shows for it, and its portrait
            // shows its health.
            bool damaged = false;
            EndMatchMessage result = _game.PlayBattle(turn: battle =>
            {
                PrankCharacter defender = battle.Team2.Single();
                int health = defender.Stats.Health.CurrentValue, max = defender.Stats.Health.BaseValue;
                HealthStatusBarMessage shown = _game.Messages.Skip(start).OfType<HealthStatusBarMessage>().Last(m => m.SceneObject.Identifier == defender.UniqueId);
                CharacterStatusBarViewModel bar = UIManager.Instance.GetComponentsInChildren<CharacterStatusBarViewModel>().Single(b => b.TutorialMarker.Value == "defender_brawler");
                Assert.True(_game.RunUntil(() => Math.Abs(bar.HealthFill.Value - (float)shown.Current / shown.Max) < 0.001f), "the bar does not follow the health");
                Assert.Equal(health + " / " + max, View<PrankDefenderAvatarViewModel>().HealthText.Value);
                damaged |= health < max;
            });
            Assert.True(damaged);
            Assert.DoesNotContain(View<PrankStatusBarViewModel>().GetComponentsInChildren<CharacterStatusBarViewModel>(true), b => b.TutorialMarker.Value != null);
            // The server's models read once its EndRaid is answered, not while it changes them.
            Assert.True(_game.RunUntil(() => _game.Messages.Skip(start).OfType<TownRaidStatusMessage>().Any(m => m.Status == EPlayerRaidState.Ended)), "no EndRaid");
            Assert.Equal(energy - 1, Models.Quantity(player, "battle_energy"));
            Assert.Equal(EPlayerRaidState.Started, _game.Messages.Skip(start).OfType<TownRaidStatusMessage>().First().Status);
            TownRaidStatusMessage ended = _game.Messages.Skip(start).OfType<TownRaidStatusMessage>().Last();
            Assert.True(ended.Success);
            Assert.Null(player.RaidTarget);
            TPlayerCompetitivePlayDefenseLogEntry log = other.DefenseLogs.Skip(logs).Single();
            Assert.Equal(player.Owner, log.AttackerPlayerId);
            Assert.Equal("hero_brawler", log.AttackerCharacters.Single().CharacterItemId);
            Assert.Equal(soloStars + (result.WonBattle ? result.Stars : 0), GameServer.Bank.SoloCrateStatus(_game.Server.State, player).CurrentStars);
            if (result.WonBattle)
            {
                Assert.Equal(20, ended.TrophiesEarned);
                Assert.Equal(trophies + 20, Models.Quantity(player, "trophies"));
                Assert.Equal(coins + 30, Models.Quantity(player, "coins"));
                Assert.Equal(player.Owner, crate.ContestantId);
                Assert.Equal(TECrateContestState.REVENGE_AVAILABLE, crate.ContestState);
                Assert.Contains(crate, player.SharedModels.SharedCrateListResponse.SharedCrateList);
            }
            else
            {
                Assert.Equal(20, log.EarnedTrophies);
                Assert.Null(crate.ContestantId);
            }

            // The end match screen's buttons once its trophies are shown; the right one leaves the battle for the battle
            // screen again, once home.
            var next = EndMatchButton<EndMatchRightButtonViewModel>();
            Assert.Equal(ended.TrophiesEarned, View<EndMatchViewModel>().Trophies.Value);
            next.Click();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PRIZE_BATTLE"), 30), "not back at the battle screen");
            Assert.Equal("CityBuilder", Start.GameStart.CurrentState);
            Assert.True(_game.RunUntil(() => !View<BattleViewModel>().IsSearching.Value), "no search");
            Home<BattleViewModel>();
        }

        [Fact]
        public void TheBattleLogsRowShowsItsCharactersAndItsDefenseRewardIsClaimedOnceEvenWithASecondTapInARow()
        {
            Account player = _game.Player;
            var log = new TPlayerCompetitivePlayDefenseLogEntry
            {
                Id = "dl_test", AttackerPlayerId = Other.Owner, AttackerName = Other.Name, AttackerLevel = 1, BankId = Bank(player).Id, NumberOfStars = 2,
                DefenderReward = new List<TItemDrop> { new TItemDrop { ItemId = "gems", Amount = 5 } },
                AttackerCharacters = new List<TPlayerCharacterSnapshot> { new TPlayerCharacterSnapshot { CharacterItemId = "hero_sneak", Level = 3, Quality = 2, Evolution = 1 } },
                DefenderCharacters = new List<TPlayerCharacterSnapshot> { new TPlayerCharacterSnapshot { CharacterItemId = "hero_brawler", Level = 1, Quality = 1, Evolution = 1 } }
            };
            _game.Server.Change(() => player.DefenseLogs.Add(log));
            int gems = Models.Quantity(player, "gems"), claims = _game.Messages.OfType<BattleLogClaimedMessage>().Count();
            // The bank manager (the home screen's bank slot) and its battle log button.
            UnityEngine.Object.FindObjectOfType<HomeScreenBankSlot>().NotifyClick();
            Assert.Contains("BANK_MANAGER_POPUP", UIManager.Instance.CurrentStates);
            UIManager.Instance.GetComponentsInChildren<PepeChangeStateComponent>().Single(b => b.name == "BattleLogButton").OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BATTLE_LOG")), "no BATTLE_LOG");
            BattleLogItemViewModel item = null;
            Assert.True(_game.RunUntil(() => (item = UIManager.Instance.GetComponentsInChildren<BattleLogItemViewModel>(false).FirstOrDefault()) != null), "no log entry");
            Assert.Equal(Other.Name, item.AttackerName.Value);
            Assert.Equal(5, item.RewardAmount.Value);
            // The row's characters, each a tile of its list: the attacker's sneak and the defending brawler.
            BattleLogItemTazoViewModel Tile(string list) => item.transform.Find(list).GetComponentsInChildren<BattleLogItemTazoViewModel>().Single();
            Assert.Equal(("hero_sneak", 3, 2), (Tile("AttackerCharacterList").Character.Value.Id, Tile("AttackerCharacterList").Level.Value, Tile("AttackerCharacterList").QualityIndex.Value));
            Assert.Equal(("hero_brawler", 1), (Tile("DefenderCharacterList").Character.Value.Id, Tile("DefenderCharacterList").Level.Value));

            item.ClaimDefenderReward();
            item.ClaimDefenderReward();
            Assert.True(_game.RunUntil(() => View<BattleLogViewModel>().NoRewardMessage.Value), "the claimed entry still listed");
            _game.RunUntil(() => false, 0.5f);
            Assert.Equal(claims + 1, _game.Messages.OfType<BattleLogClaimedMessage>().Count());
            Assert.Equal(5, _game.Messages.OfType<RewardDropMessage>().Last().Drops.Single().Amount);
            Assert.Equal(gems + 5, Models.Quantity(player, "gems"));
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            Assert.Equal(gems + 5, inventory.GetItemQuantity(inventory.Currency.GemId));
            Assert.Contains("dl_test", player.ClaimedDefenseLogs);
            Assert.DoesNotContain("ERROR", UIManager.Instance.CurrentStates);
            Home<BattleLogViewModel>();
        }

        [Fact]
        public void ARevengeFromTheBankOfTheStolenCrateFightsItsThiefByAutoBattle()
        {
            // The other player won a raid on the player's crate.
            Account player = _game.Player, other = Other;
            TSharedCrate crate = CrateInBank(player);
            GameServer.Pvp.Steal(new Call { Player = other, Server = _game.Server }, player, crate, Bank(other).Defenders);
            BankDataInfo bank = ServiceFactory.Instance.Resolve<BankFacade>().GetSelectedBank();
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().UpdateCrates(null);
            Assert.True(_game.RunUntil(() => bank.Status == BankSlotStatus.Revenge), "no revenge: " + bank.Status);

            // The bank manager (the home screen's bank slot): a lookup of the thief that the server answers with a plain
            // HTTP 404 shows ERROR; closed, and opened again, it shows the bank's card with its thief.
            _game.Server.Handle<GetBankStolenCrateEntry>(call => throw new ServiceError(404, "not found on purpose"));
            UnityEngine.Object.FindObjectOfType<HomeScreenBankSlot>().NotifyClick();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ERROR")), "no ERROR");
            GameServer.Pvp.Register(_game.Server);
            var error = UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>();
            Assert.Equal(("Error", "Something went wrong. Please try again."), (error.ErrorTitle.Value, error.ErrorMessage.Value));
            // The error popup's close button.
            ExecuteEvents.Execute<IPointerClickHandler>(UIManager.Instance.GetComponentInChildren<ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
            Assert.DoesNotContain("ERROR", UIManager.Instance.CurrentStates);
            View<BankManagerPopupViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome), "not home");
            UnityEngine.Object.FindObjectOfType<HomeScreenBankSlot>().NotifyClick();
            Assert.Contains("BANK_MANAGER_POPUP", UIManager.Instance.CurrentStates);
            var card = UIManager.Instance.GetComponentsInChildren<Branevia.Pepe.Business.UI.Gacha.Rewards.CratePopupItemViewModel>().Single();
            Assert.True(_game.RunUntil(() => card.RevengeOpponentName.Value == other.Name), "no thief");
            card.Revenge();
            SetAttackers();
            Assert.Equal(other.Owner, MatchMaking.SelectedRaidTarget.PlayerId);
            int logs = other.DefenseLogs.Count;
            EndMatchMessage result = _game.PlayBattle(autoBattle: true);
            Assert.True(_game.RunUntil(() => other.DefenseLogs.Count == logs + 1), "no EndRaid");
            Assert.Equal(player.Owner, other.DefenseLogs.Last().AttackerPlayerId);
            Assert.Equal(result.WonBattle ? null : other.Owner, crate.ContestantId);

            // Back home by the end match screen's leave button, the queue shows the bank manager after a revenge
            // (UIGameStateControl.CheckForRevenge), which its close button leaves for home.
            EndMatchButton<LeaveBattleButtonViewModel>().Click();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("BANK_MANAGER_POPUP"), 30), "no bank manager back home");
            View<BankManagerPopupViewModel>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome, 30), "not home");
        }

        [Fact]
        public void ARaidWhoseEndTheServerFailsGoesHomeAndTheNextRaidsEndMatchScreenStillShowsItsResult()
        {
            // A raid whose end the server answers with a plain HTTP 500: the game leaves the battle for home.
            CrateInBank(Other);
            ShowBattle();
            Card().OnInfoButtonClick();
            View<LargeInfoPopupViewModel>().OnPrimaryAction();
            SetAttackers();
            _game.Server.Handle<Pepe.Client.Services.Service.Prank.PlayerRaid.EndRaid>(call => throw new ServiceError(500, "failed on purpose"));
            _game.PlayBattle();
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome, 30), "not home");
            GameServer.Pvp.Register(_game.Server);

            // The next raid's end match screen shows its result once the end is answered, and its buttons.
            ShowBattle();
            Card().OnInfoButtonClick();
            View<LargeInfoPopupViewModel>().OnPrimaryAction();
            SetAttackers();
            EndMatchMessage result = _game.PlayBattle();
            var next = EndMatchButton<EndMatchRightButtonViewModel>();
            EndMatchViewModel endMatch = View<EndMatchViewModel>();
            Assert.True(endMatch.ResponseReceived.Value && endMatch.IsCompetitive.Value);
            Assert.Equal(result.WonBattle, endMatch.IsVictory.Value);
            next.Click();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("PRIZE_BATTLE"), 30), "not back at the battle screen");
            Assert.True(_game.RunUntil(() => !View<BattleViewModel>().IsSearching.Value), "no search");
            Home<BattleViewModel>();
        }

        [Fact]
        public void ARaidWhoseStartTheServerRefusesGoesHomeWithNoErrorRaised()
        {
            // The opponent's crate is gone by the battle button's tap: the server refuses the raid's start, which only
            // the facade's own error callback answers, by going home.
            CrateInBank(Other);
            ShowBattle();
            Card().OnInfoButtonClick();
            View<LargeInfoPopupViewModel>().OnPrimaryAction();
            SetAttackers();
            _game.Server.Handle<Pepe.Client.Services.Service.Prank.PlayerRaid.StartRaid>(call => throw new ServiceError(Pepe.Client.Services.Transport.error.TECustomErrorType.CRATE_NOT_AVAILABLE, "no crate to raid"));
            int tapped = _game.Messages.Count;
            UIManager.Instance.GetComponentsInChildren<Branevia.Pepe.Common.MVVM.ViewModel>().Single(v => v.GetType().Name == "SetAttackerPrankViewModel").SendMessage("GotoPrank");
            Assert.True(_game.RunUntil(() => Start.GameStart.AtHome, 30), "not home");
            GameServer.Pvp.Register(_game.Server);
            Assert.Empty(_game.Messages.Skip(tapped).OfType<Branevia.Pepe.Core.PepePlatform.Events.ErrorNotificationMessage>());
            Assert.Equal(EMatchmakingStatus.Idle, MatchMaking.Status);
        }

        /// <summary>The end match screen's button of that very type, once the screen's animation has shown its buttons.</summary>
        private T EndMatchButton<T>() where T : LeaveBattleButtonViewModel
        {
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("END_MATCH_COMPETITIVE"), 30), "no END_MATCH_COMPETITIVE");
            T button = View<T>();
            Assert.True(button.IsButtonVisible.Value);
            return button;
        }

        /// <summary>The player's crate in its bank (a new one assigned with its brawler defending when it holds none), as the server's bank does it.</summary>
        private TSharedCrate CrateInBank(Account player)
        {
            TPlayerBank bank = Bank(player);
            TSharedCrate held = GameServer.Bank.Crates(player).FirstOrDefault(c => c.OwnerId == player.Owner && c.CrateState == TECrateState.ASSIGNED && c.ContestantId == null);
            if (held != null) return held;
            var call = new Call { Player = player, Server = _game.Server };
            TSharedCrate crate = null;
            _game.Server.Change(() =>
            {
                bank.PlayerCrateSlots = new List<string>();
                crate = (TSharedCrate)GameServer.Bank.GiveCrates(call, "crate_wood", 1);
                GameServer.Bank.Assign(call, new TAssignSharedCrateToPlayerBankRequest { SharedCrateId = crate.Id, PlayerBankId = bank.Id, PlayerCharacterIdSet = new List<string> { "hero_brawler" } });
            });
            return crate;
        }

        private static TPlayerBank Bank(Account player)
        {
            return player.Models.PlayerBankListResponse.PlayerBankList.Single();
        }

        /// <summary>The battle screen, as the home screen's battle slot opens it (competitive play unlocked), once its search is in.</summary>
        private BattleViewModel ShowBattle()
        {
            var slot = UnityEngine.Object.FindObjectOfType<HomeScreenBattleSlot>();
            Assert.True(slot.IsUnlocked());
            slot.NotifyClick();
            Assert.Contains("PRIZE_BATTLE", UIManager.Instance.CurrentStates);
            var battle = View<BattleViewModel>();
            Assert.True(_game.RunUntil(() => battle.BankList.Value != null && battle.BankList.Value.Count > 0), "no opponents");
            return battle;
        }

        /// <summary>The battle screen's one opponent: the card that its list made.</summary>
        private static PrizeBattleItemViewModel Card()
        {
            return UIManager.Instance.GetComponentsInChildren<PrizeBattleItemViewModel>().Single();
        }

        /// <summary>At SET_ATTACKERS, the brawler picked to attack when it is not already.</summary>
        private void SetAttackers()
        {
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SET_ATTACKERS")), "no SET_ATTACKERS");
            _game.RunUntil(() => false, 0.25f);
            if (MatchMaking.Attackers.Count == 0)
            {
                UIManager.Instance.GetComponentsInChildren<SetCharacterItemViewModel>().Single(c => c.GameItemName.Value == "Brawler").OnSelect();
            }

            Assert.True(_game.RunUntil(() => MatchMaking.Attackers.Count == 1), "the brawler is not an attacker");
        }

        /// <summary>Home again by the close button of the screen of that view model.</summary>
        private static void Home<T>() where T : UnityEngine.Component
        {
            View<T>().GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        /// <summary>The screen's view model of that very type.</summary>
        private static T View<T>() where T : UnityEngine.Component
        {
            return UIManager.Instance.GetComponentsInChildren<T>(true).First(v => v.GetType() == typeof(T));
        }
    }
}
