using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// The way into a battle: searching opponents, picking the target and the attacking team,
    /// starting the raid, revenge or campaign stage on the server and then the prank, and ending
    /// it with its result.
    /// </summary>
    public class MatchMakingFacade
    {
        private readonly BaseMatchmakingService _service;
        private readonly GameItemFacade _gameItemFacade;
        private readonly GlobalTimeFacade _globalTimeFacade;
        private readonly BattleModeFacade _battleModeFacade;
        private GIBattleConfig _battleConfig;
        private EMatchmakingStatus _status;

        public MatchMakingFacade(BaseMatchmakingService service, GameItemFacade gameItemFacade, GlobalTimeFacade globalTimeFacade, BattleModeFacade battleModeFacade)
        {
            _service = service;
            _gameItemFacade = gameItemFacade;
            _globalTimeFacade = globalTimeFacade;
            _battleModeFacade = battleModeFacade;
            Attackers = new List<LocalTownRaidCharAttribs>();
            Defenders = new List<BaseTownRaidCharAttribs>();
        }

        /// <summary>
        /// Raised with each search result; null when the search failed.
        /// </summary>
        public event Action<MatchmakingSearchResult> MatchmakingTargetUpdate;

        public GIBattleConfig BattleConfig
        {
            get { return _battleConfig ?? (_battleConfig = _gameItemFacade.GetGameItemsByType<GIBattleConfig>().FirstOrDefault()); }
        }

        public EMatchmakingStatus Status
        {
            get { return _status; }
            private set
            {
                PreviousStatus = _status;
                _status = value;
            }
        }

        public EMatchmakingStatus PreviousStatus { get; private set; }

        public MatchmakingEntry SelectedRaidTarget { get; private set; }

        public List<LocalTownRaidCharAttribs> Attackers { get; private set; }

        public List<BaseTownRaidCharAttribs> Defenders { get; private set; }

        /// <summary>
        /// The raid being fought, once the server has started it.
        /// </summary>
        public PlayerItemRaid CurrentRaid { get; private set; }

        /// <summary>
        /// The result of the last raid the server ended.
        /// </summary>
        public EndRaidResult LastRaidResult { get; private set; }

        public bool IsTutorialBattle
        {
            get { return !ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted(); }
        }

        /// <summary>
        /// The target's bank holds no crate: beating it wins a crate of the server's choosing.
        /// </summary>
        public bool IsAttackingSafe
        {
            get { return SelectedRaidTarget != null && SelectedRaidTarget.Crate == null; }
        }

        public string SafeReplacementCrateId
        {
            get { return LastRaidResult != null && LastRaidResult.Crate != null ? LastRaidResult.Crate.ItemId : null; }
        }

        /// <summary>
        /// True after a revenge battle, until ResetRevengeState.
        /// </summary>
        public bool IsReturningFromRevenge { get; private set; }

        public void ResetRevengeState()
        {
            IsReturningFromRevenge = false;
        }

        public void SearchMatch()
        {
            Status = EMatchmakingStatus.Search;
            _service.SearchMatch(OnSearchResult, error => OnSearchResult(null));
        }

        public void RefreshMatches()
        {
            Status = EMatchmakingStatus.Search;
            _service.RefreshMatches(OnSearchResult, error => OnSearchResult(null));
        }

        private void OnSearchResult(MatchmakingSearchResult result)
        {
            Status = EMatchmakingStatus.Idle;
            if (MatchmakingTargetUpdate != null)
            {
                MatchmakingTargetUpdate(result);
            }
        }

        /// <summary>
        /// Picks an opponent to raid. False when the player has too few characters to attack with.
        /// </summary>
        public bool SelectRaidTarget(MatchmakingEntry entry)
        {
            if (entry == null || !HasEnoughCharacters())
            {
                return false;
            }

            SelectedRaidTarget = entry;
            Defenders = new List<BaseTownRaidCharAttribs>(entry.DefendersList ?? new List<RemoteTownRaidCharAttribs>());
            return true;
        }

        /// <summary>
        /// Picks the thief of one of the player's crates for a revenge; the callback tells whether
        /// the thief could be fought.
        /// </summary>
        public void SelectRaidTarget(PlayerItemCrate crate, Action<bool> callback)
        {
            if (crate == null || !HasEnoughCharacters())
            {
                callback(false);
                return;
            }

            _service.GetRevengeInfo(crate.PlayerItemId, info =>
            {
                bool ready = SelectRaidTarget(new MatchmakingEntry(info, crate));
                callback(ready);
            }, error => callback(false));
        }

        /// <summary>
        /// The defenders of the campaign stage about to be fought.
        /// </summary>
        public void SelectCampaignDefenders(List<BaseTownRaidCharAttribs> defenders)
        {
            SelectedRaidTarget = null;
            Defenders = defenders;
        }

        /// <summary>
        /// Adds the character to the attacking team, or takes it out when it is already in.
        /// </summary>
        public void SetAttacker(CharacterDataInfo character)
        {
            var attacker = Attackers.FirstOrDefault(a => a.GameItemId == character.GameItem.Id);
            if (attacker != null)
            {
                Attackers.Remove(attacker);
                MessageRouter.RaiseMessage(new AttackerRemovedMessage { Attacker = attacker });
                return;
            }

            if (BattleConfig != null && Attackers.Count >= BattleConfig.MaxCharactersPerTeam)
            {
                return;
            }

            attacker = new LocalTownRaidCharAttribs(character);
            Attackers.Add(attacker);
            MessageRouter.RaiseMessage(new NewAttackerMessage { Attacker = attacker });
        }

        public void ClearAttackers()
        {
            Attackers.Clear();
        }

        public int GetCrateCostToOpen(string crateId)
        {
            return ServiceFactory.Instance.Resolve<CrateFacade>().GetCrateCostToOpen(crateId);
        }

        /// <summary>
        /// Starts the raid on SelectedRaidTarget on the server, then the prank.
        /// </summary>
        public void StartRaidAttack()
        {
            Status = EMatchmakingStatus.Raid;
            _service.StartPlayerRaid(SelectedRaidTarget, (raid, seed) =>
            {
                CurrentRaid = raid;
                MessageRouter.RaiseMessage(new TownRaidStatusMessage { Status = EPlayerRaidState.Started, Success = true });
                StartPrank(seed, SelectedRaidTarget.TargetRegionId);
            }, OnStartError);
        }

        /// <summary>
        /// Starts the revenge on the thief of a crate on the server, then the prank.
        /// </summary>
        public void StartRevenge(MatchmakingEntry target)
        {
            Status = EMatchmakingStatus.Revenge;
            _service.StartRevenge(target.PlayerId, target.SharedCrateId, result =>
            {
                CurrentRaid = result.Raid;
                IsReturningFromRevenge = true;
                MessageRouter.RaiseMessage(new TownRaidStatusMessage { Status = EPlayerRaidState.Started, Success = true });
                StartPrank(result.Seed, target.TargetRegionId);
            }, OnStartError);
        }

        /// <summary>
        /// Starts the selected campaign stage on the server, then the prank.
        /// </summary>
        public void StartCampaignStage()
        {
            var stage = _battleModeFacade.CurrentStage;
            _battleModeFacade.RequestStartStage(
                () => StartPrank(new Random().Next(), stage != null ? stage.GameItem.RelatedRegion : null),
                () => OnStartError(null));
        }

        private void OnStartError(ErrorResponse error)
        {
            Status = EMatchmakingStatus.Idle;
            MessageRouter.RaiseMessage(new TownRaidStatusMessage { Status = EPlayerRaidState.Ended, Success = false });
            ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.CityBuilder);
        }

        private void StartPrank(int seed, string regionId)
        {
            var input = new PrankMaestroInput
            {
                Seed = seed,
                AttackerIds = Attackers.Select(a => a.GameItemId).ToArray(),
                AttackerNames = Attackers.Select(a => a.GameItemName).ToArray(),
                AttackerSkins = Attackers.Select(a => a.Skin).ToArray(),
                DefenderIds = Defenders.Select(d => d.GameItemId).ToArray(),
                DefenderNames = Defenders.Select(d => d.GameItemName).ToArray(),
                DefenderLevels = Defenders.Select(d => d.Level).ToArray(),
                DefenderQualities = Defenders.Select(d => d.Quality).ToArray(),
                DefenderEvoLevels = Defenders.Select(d => d.Evolution).ToArray(),
                DefendersSkins = Defenders.Select(d => d.Skin).ToArray()
            };
            if (!string.IsNullOrEmpty(regionId))
            {
                input.Region = regionId;
            }

            ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.Pranking, input);
        }

        /// <summary>
        /// Ends the raid on the server with the battle's outcome and tells the screens with a
        /// TownRaidStatusMessage. Without a battle instance (the player left the crate screen) the
        /// raid ends as it stands.
        /// </summary>
        public void RaidEnd(BattleInstance endedBattleInstance, bool victory, int starCount = 0, List<string> attackerPlayerItemIds = null)
        {
            var raid = CurrentRaid;
            Status = EMatchmakingStatus.Idle;
            CurrentRaid = null;
            if (raid == null)
            {
                return;
            }

            _service.EndPlayerRaid(raid.PlayerItemId, endedBattleInstance, victory, starCount,
                attackerPlayerItemIds ?? Attackers.Select(a => a.PlayerItemId).ToList(),
                result =>
                {
                    LastRaidResult = result;
                    MessageRouter.RaiseMessage(new TownRaidStatusMessage
                    {
                        Status = EPlayerRaidState.Ended,
                        Success = result != null,
                        ItemDrops = result != null ? result.ItemDrops : new List<GIItemDropEntity>(),
                        TrophiesEarned = result != null ? result.Trophies : 0,
                        AtRewardLimit = result != null && result.AtRewardLimit,
                        NextRewardReset = result != null ? result.NextRewardReset : 0
                    });
                },
                error => MessageRouter.RaiseMessage(new TownRaidStatusMessage { Status = EPlayerRaidState.Ended, Success = false }));
        }

        /// <summary>
        /// Ends the campaign stage being fought on the server; its rewards go to the callback.
        /// </summary>
        public void NotifyEndCampaignStage(bool victory, int starCount, Action<List<GIItemDropEntity>> callback)
        {
            Status = EMatchmakingStatus.Idle;
            _battleModeFacade.RequestEndStage(Attackers.Select(a => a.PlayerItemId).ToList(), Defenders, starCount, victory, callback);
        }

        /// <summary>
        /// Asks the server who stole, or is stealing, the crate of a bank.
        /// </summary>
        public void GetBankStolenCrateEntry(BankSlotStatus bankSlotStatus, string playerId, string bankId,
            Action<BankStolenCrateEntryResult> callback, Action<ErrorResponse> errorCallback)
        {
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IRevengeService>()
                .GetBankStolenCrateEntry(bankSlotStatus, playerId, bankId, callback, errorCallback);
        }

        private bool HasEnoughCharacters()
        {
            int characters = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Character).Count;
            return BattleConfig == null || characters >= BattleConfig.MinCharactersPerTeam;
        }
    }
}
